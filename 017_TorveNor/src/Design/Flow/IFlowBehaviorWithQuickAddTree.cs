using TorveNor.Design.Flow.QuickAdd;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This is an additional flow behavior interface that indicatres a flow that may use a QuickAddTree as its config window.
    /// </summary>
    public interface IFlowBehaviorWithQuickAddTree
    {
        /// <summary>
        /// This method is called in the UI for step mapping purposes.
        /// </summary>
        /// <param name="flow">the flow to return the QuickAddTree for</param>
        /// <returns>the indicated QuickAddTree for the flow</returns>
        QuickAddTree GetQuickAddTree(Flow flow);
    }
}
