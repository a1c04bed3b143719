using TorveNor.ServiceLayer.Actions;

namespace TorveNor.Design.Text
{
    /// <summary>
    /// Designer behavior for Contextual Value merge step, hides the is user settable property in the designer
    /// </summary>
    public class ContextualValueTextMergeFlowBehavior : Flow.DefaultFlowBehavior
    {
        /// <summary>
        /// If just property hide step were supported
        /// </summary>
        public override bool IsUserSettable => false;

        /// <summary>
        /// Contextual Value Merge should never show up in recent results
        /// </summary>
        public override bool IncludeInRecentResults => false;
    }
}
