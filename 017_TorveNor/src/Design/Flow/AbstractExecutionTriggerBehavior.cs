/*
 * Defines the flow behaviors for trigger flows that attach to another flow and run before each
 * step, after each step, or when a step errors. The abstract base sets the shared entity name,
 * hides flow input data, and lets users choose the behavior. It also replaces whatever input the
 * flow declares with a single StepResultStorage input named by RUN_DATA. Each subclass supplies
 * only its display name and description, and the error variant also leaves its runs out of recent
 * results.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
    public abstract class AbstractExecutionTriggerBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// This is the input name under which the step record reaches the trigger flow.
        /// ProcessTriggers in StepResultStorage builds its DataPair with the same literal text, so
        /// the two must stay equal.
        /// </summary>
        public const string RUN_DATA = "StepRunData";

        public override string BaseEntityName { get { return "Flow Step Trigger"; } }

        public override bool ShowFlowInputData(Flow f) { return false; }

        public override bool IsUserSettable { get { return true; } }

        /// <summary>
        /// The inputData argument is ignored, so a trigger flow always declares exactly this one
        /// StepResultStorage input, whatever else the flow defines.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            return new DataDescription[] { new DataDescription(typeof(StepResultStorage), RUN_DATA) };
        }
    }

    public class BeforeStepTriggerBehavior : AbstractExecutionTriggerBehavior
    {
        public override string Name
        {
            get
            {
                return "Flow Step Trigger (Before)";
            }
        }

        public override string GetDescription()
        {
            return "This is a special type of flow that can be attached to another flow and will run before each step is executed." +
                "This can be useful for auditing, logging, or data manipulation.";
        }
    }

    public class ErrorTriggerBehavior : AbstractExecutionTriggerBehavior
    {
        public override string Name
        {
            get
            {
                return "Flow Step Trigger (Error)";
            }
        }

        /// <summary>
        /// Runs of error triggers are left out of recent results; the before and after variants do
        /// not override this property.
        /// </summary>
        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }

        public override string GetDescription()
        {
            return "This is a special type of flow that can be attached to another flow and will run when a step encounters an error. " +
                "This will not be \"triggered\" if the step in question has an outcome, or path, called \"Error\" and takes that path normally.";
        }
    }

    public class AfterStepTriggerBehavior : AbstractExecutionTriggerBehavior
    {
        public override string Name
        {
            get
            {
                return "Flow Step Trigger (After)";
            }
        }

        public override string GetDescription()
        {
            return "This is a special type of flow that can be attached to another flow and will run after every step is executed. " +
                "This can be useful for auditing, logging, or data manipulation.";
        }
    }  
}
