/*
 * Unit test data for matrix rules. Inputs are wrapped in UnitTestInputs and serialized to the
 * inputs byte field. Tests run against the matrix rule named by the owning UnitTest's
 * ForElementRegistrationId, and the edit action opens that same matrix rule.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service.Debugging
{
    [Writable]
    [ExtensionForType(typeof(UnitTest))]
    [Exportable]
    public class MatrixRuleUnitTestData : AbstractUnitTestData
    {
        [Writable]
        public class UnitTestInputs
        {
            [WritableValue]
            public DataPair[] Inputs { get; set; }
        }

        /// <summary>
        /// Null Inputs stores null rather than a wrapper, so ReadComplete restores null.
        /// </summary>
        public override void BeforeWrite()
        {
            inputs = Inputs == null ? null : ObjectGraphSerializer.Serialize(new UnitTestInputs()
            {
                Inputs = Inputs
            });
        }

        /// <summary>
        /// If deserialization throws, the owning UnitTest is marked Invalid and Inputs keeps its
        /// previous value.
        /// </summary>
        public override void ReadComplete()
        {
            try
            {
                Inputs = inputs == null ? null : ObjectGraphSerializer.Deserialize<UnitTestInputs>(inputs, ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate).Inputs;
            }
            catch (System.Exception)
            {
                if (GetEntity() is UnitTest ut)
                {
                    ut.Invalid = true;
                }
            }
        }

        /// <summary>
        /// Loads the matrix rule the unit test targets and evaluates this extension's entity
        /// against it.
        /// </summary>
        public override UnitTestResult RunTest()
        {
            string matrixRuleId = (GetEntity() as UnitTest).ForElementRegistrationId;
            MatrixRule matrixRule = MatrixRuleEngine.GetMatrixRuleById(matrixRuleId, true, false, false);
            return UnitTestHelper.EvaluateUnitTestForMatrix(EntityId, matrixRule);
        }

        /// <summary>
        /// Opens the tested matrix rule for editing, with the action's Order set to 3.
        /// </summary>
        public override BaseActionType GetEditTargetAction()
        {
            return new EditMatrixRuleAction((GetEntity() as UnitTest).ForElementRegistrationId) { Order = 3 };
        }
    }
}
