namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Allow FlowEntities to participate in special ways in creating a step, using the StelCreationInfo.
    /// The object determines its own instructions by implementing IHandlesCreationInfo.
    /// </summary>
    public interface IHandlesCreationInfo
    {
        /// <summary>
        /// Applies the creation info to this entity while the step is being created.
        /// </summary>
        void Handle(StepCreationInfo info);
    }
}
