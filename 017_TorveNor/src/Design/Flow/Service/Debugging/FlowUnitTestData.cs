/*
 * Unit test data for flows. Inputs are wrapped in FlowUnitTestValues and serialized to the inputs
 * byte field. Tests run against the flow named by the owning UnitTest's ForElementRegistrationId,
 * and the edit action opens that same flow.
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
    public class FlowUnitTestData : AbstractUnitTestData
    {
        /// <summary>
        /// Wrapper serialized into the inputs byte field; Values holds the Inputs array.
        /// </summary>
        [Writable]
        public class FlowUnitTestValues
        {
            [WritableValue]
            public DataPair[] Values { get; set; }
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
            FlowUnitTestValues utr = new FlowUnitTestValues
            {
                Values = Inputs,
            };
            inputs = ObjectGraphSerializer.Serialize(utr);
        }

        /// <summary>
        /// If deserialization throws, the owning UnitTest is marked Invalid, Inputs is left as it
        /// was, and the exception is not rethrown.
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
                FlowUnitTestValues utr = ObjectGraphSerializer.Deserialize<FlowUnitTestValues>(inputs, ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                Inputs = utr.Values;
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
        /// Looks up the flow by the unit test's target id and evaluates this extension's entity
        /// against it.
        /// </summary>
        public override UnitTestResult RunTest()
        {
            string flowId = (GetEntity() as UnitTest).ForElementRegistrationId;
            Flow flow = FlowEngine.GetFlow(flowId);
            return UnitTestHelper.EvaluateUnitTestForFlow(EntityId, flow, false);
        }

        /// <summary>
        /// Opens the tested flow for editing, with the action's Order set to 3.
        /// </summary>
        public override BaseActionType GetEditTargetAction()
        {
            return new EditFlowAction((GetEntity() as UnitTest).ForElementRegistrationId) { Order = 3 };
        }

    }
}
