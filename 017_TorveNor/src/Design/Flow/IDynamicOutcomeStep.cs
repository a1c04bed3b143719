namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A step that is notified when its outcome connections change.
    /// </summary>
    public interface IDynamicOutcomeStep : IStep
    {
        /// <summary>
        /// Called when the outcome connections of the step change.
        /// </summary>
        void OutcomeConnectionsChanged();
    }
}
