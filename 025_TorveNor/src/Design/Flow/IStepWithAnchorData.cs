namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Implement this interface on any flow step or rule step,
    /// instances of which can be anchor data rules.  The AnchorDataName
    /// property specifies the parameter name where the coupled
    /// input value from the user can be found.
    /// </summary>
    public interface IStepWithAnchorData
    {

        /// <summary>
        /// Gets the name of the anchor data.
        /// </summary>
        string AnchorDataName { get; }
    }
}
