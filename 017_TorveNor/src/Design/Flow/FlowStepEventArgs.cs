using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Defines a shared data class between the flow and the rule events.
    /// </summary>
    /// <typeparam name="StepType">The type of step that caused the event.</typeparam>
    public sealed class FlowStepEventArgs<StepType> : EventArgs where StepType : AbstractFlowStep
    {
        /// <summary>
        /// The reference to the flow containing this step
        /// </summary>
        public AbstractFlow<StepType> Flow { get; private set; }

        /// <summary>
        /// The reference to the step that caused the event.
        /// </summary>
        public StepType FlowStep { get; private set; }

        /// <summary>
        /// A shorthand constructor for the object defined by this event arg.
        /// </summary>
        public FlowStepEventArgs(AbstractFlow<StepType> flow, StepType flowStep)
        {
            // Both values are set only here and are read-only to handlers.
            Flow = flow;
            FlowStep = flowStep;
        }

        /// <summary>
        /// Stores the step in a public field.
        /// </summary>
        public FlowStepEventArgs(StepType step)
        {
            this.step = step;
        }

        public StepType step;
    }

    /// <summary>
    /// Defines a shared data class between the flow and the rule events.
    /// </summary>
    /// <typeparam name="StepType">The type of step link that caused the event.</typeparam>
    public sealed class FlowStepLinkEventArgs<StepType> : EventArgs where StepType : AbstractFlowStep
    {
        /// <summary>
        /// The reference to the flow containing this step link.
        /// </summary>
        public AbstractFlow<StepType> Flow { get; private set; }
        
        /// <summary>
        /// The step link that caused the event.
        /// </summary>
        public StepConnection Link { get; private set; }

        /// <summary>
        /// A shorthand constructor for the object defined by this event arg.
        /// </summary>
        public FlowStepLinkEventArgs(AbstractFlow<StepType> flow, StepConnection link)
        {
            // The link is the connection between steps that raised the event, not a step.
            Flow = flow;
            Link = link;
        }

        /// <summary>
        /// Any of the three values may be null; the constructor stores them as given.
        /// </summary>
        public FlowStepLinkEventArgs(StepType sourceStep, StepType newTargetStep, string transitionName)
        {
            this.sourceStep = sourceStep;
            this.newTargetStep = newTargetStep;
            this.transitionName = transitionName;
        }

        public StepType newTargetStep;

        public StepType sourceStep;

        public string transitionName;
    }

}
