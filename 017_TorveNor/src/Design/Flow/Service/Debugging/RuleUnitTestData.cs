/*
 * Unit test data for rules. Inputs are wrapped in RuleUnitTestInputs and serialized to the inputs
 * byte field. Tests run against the rule named by the owning UnitTest's ForElementRegistrationId,
 * and the edit action opens that same rule.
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
    public class RuleUnitTestData : AbstractUnitTestData
    {
        /// <summary>
        /// Wrapper serialized into the inputs byte field; its Inputs property holds the array.
        /// </summary>
        [Writable]
        public class RuleUnitTestInputs
        {
            [WritableValue]
            public DataPair[] Inputs { get; set; }
        }

        /// <summary>
        /// Null Inputs stores null rather than an empty wrapper, so ReadComplete restores null.
        /// </summary>
        public override void BeforeWrite()
        {
            if (Inputs == null)
            {
                inputs = null;
                return;
            }
            RuleUnitTestInputs utr = new RuleUnitTestInputs
            {
                Inputs = Inputs,
            };
            inputs = ObjectGraphSerializer.Serialize(utr);
        }

        /// <summary>
        /// If deserialization throws, the owning UnitTest is marked Invalid, Inputs is left
        /// unchanged, and the exception is not rethrown.
        /// </summary>
        public override void ReadComplete()
        {
            try
            {
                if (inputs == null)
                {
                    Inputs = null;
                    return;
                }
                RuleUnitTestInputs utr = ObjectGraphSerializer.Deserialize<RuleUnitTestInputs>(inputs, ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                Inputs = utr.Inputs;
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
        /// Loads the rule the unit test targets and evaluates this extension's entity against it.
        /// </summary>
        public override UnitTestResult RunTest()
        {
            string ruleId = (GetEntity() as UnitTest).ForElementRegistrationId;
            Rule rule = RuleEngine.LoadRuleByID(ruleId, false, true, false);
            return UnitTestHelper.EvaluateUnitTestForRule(EntityId, rule, false);
        }

        /// <summary>
        /// Opens the tested rule for editing, with the action's Order set to 3.
        /// </summary>
        public override BaseActionType GetEditTargetAction()
        {
            return new EditRuleAction((GetEntity() as UnitTest).ForElementRegistrationId) { Order = 3 };
        }
    }
}
