/*
 * Configures how a score-computing flow behaves in the designer: it is kept out of recent results,
 * users cannot pick it, its inputs are hidden and its order is shown. Its outputs are limited to a
 * single "Done" outcome carrying a decimal "Score". Its inputs are always replaced by two fixed
 * declarations.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Utilities;


namespace Decisions.FlowSets
{
    public class ComputeScoringFlowBehavior : DefaultFlowBehavior
    {
        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        public override bool ShowFlowInputs
        {
            get
            {
                return false;
            }
        }

        public override bool ShowOrder
        {
            get
            {
                return true;
            }
        }

        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                return new OutcomeScenarioData[]
                    {
                        new OutcomeScenarioData("Done", new DataDescription[]{new DataDescription(typeof(decimal), "Score")})
                    };
            }
        }

        public override bool ConstrainFlowOutputs
        {
            get
            {
                return true;
            }
        }

        // Add standard inputs
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            // Whatever inputData holds, the flow gets exactly these two inputs, each wrapped in
            // QuameVex with the same flag pattern: AllValues, built from decimal, and AllResults,
            // built from DecimalFlowSetRunResult.
            return new DataDescription[]
            {
                new DataDescription(new QuameVex(typeof(decimal)), "AllValues", true, false, false),
                new DataDescription(new QuameVex(typeof(DecimalFlowSetRunResult)), "AllResults", true, false, false),
            };
        }
    }
}
