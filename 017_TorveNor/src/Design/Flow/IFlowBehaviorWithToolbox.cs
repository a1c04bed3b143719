namespace TorveNor.Design.Flow
{
    /// <summary>
    /// An additional flow behavior interface for a flow that provides its own toolbox.
    /// </summary>
    public interface IFlowBehaviorWithToolbox
    {
        /// <summary>
        /// Returns the root toolbox for the flow.
        /// </summary>
        /// <param name="flow">the flow to return the toolbox for</param>
        /// <returns>the root toolbox of the flow</returns>
        IFlowEntityFactory GetRootToolbox(Flow flow);
    }
}
