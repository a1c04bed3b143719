namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Marks a flow behavior whose flows run synchronously: every step must be sync, and the flow
    /// must have a result once its queue is empty.
    /// </summary>
    public interface ISyncFlowBehavior : IFlowBehavior
    {
    }
}
