/*
 * Fixes the shape of flows that use this behavior: one byte-typed Message input and a single Done
 * outcome with a byte-typed Key output. These flows are not user-settable, are left out of recent
 * results, and show their inputs.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace Decisions.Kafka
{
    public class KafkaKeyFlowBehavior : DefaultFlowBehavior
    {
        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done", new DataDescription(new QuameVex(typeof(byte)), "Key", true))
                };
            }
        }

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            // The same fixed declaration is returned whatever flow or inputData is passed, so
            // neither argument affects the result.
            return new DataDescription[]
                    {
                        new DataDescription(new QuameVex(typeof(byte)), "Message", true)
                    };
        }
 
        public override bool IncludeInRecentResults => false;

        public override bool IsUserSettable => false;
        public override bool ShowFlowInputs => true;
    }
}
