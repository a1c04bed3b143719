/*
 * Base flow behavior for a flow that acts as a test data source. It hides flow inputs and
 * constrains flow outputs. The single Done outcome's data and the input declaration both come from
 * the subclass's GetInputs, which is called with the flow's own id. Subclasses differ only in how
 * they turn that id into data descriptions.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Service.Debugging
{
    public abstract class BaseFlowAsDataSourceForFlowBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// Receives the flow's id. The shown subclasses take the part before the first '.' as the
        /// id of the element under test.
        /// </summary>
        internal abstract DataDescription[] GetInputs(string flowAsDataSourceId);
        public override string Name
        {
            get
            {
                return "Flow As Data Source";
            }
        }

        /// <summary>
        /// Indicates if this Flow Behavior should appear in the Flow Behaviors list. This is only intended for internal use.
        /// </summary>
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

        public override bool ConstrainFlowOutputs
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Declares one outcome named Done. AbstractUnitTestData.GetInputs only uses the flow's
        /// result data when the run ends in this outcome.
        /// </summary>
        public override OutcomeScenarioData[] GetDefaultOutputs(Flow flow)
        {
            return new OutcomeScenarioData[] { new OutcomeScenarioData("Done", GetInputs(flow.Id)) };
        }

        /// <summary>
        /// Ignores the declared inputData and replaces it with the descriptions from GetInputs.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            return GetInputs(flow.Id);
        }



    }


}
