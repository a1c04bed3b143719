namespace TorveNor.Design.Flow
{
    /// <summary>
    /// If a step consumes anchored data that is typically dropped into a flow, then this is used for the Add to Flow behavior in the designer.
    /// </summary>
    public interface IStepWithAnchorData
    {
        /// <summary>
        /// Name of the anchored input used by Add to Flow.
        /// </summary>
        string AnchorDataName { get; }
    }
}
