namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// Describes standard behavior of containers
    /// </summary>
    public interface IFormContainer : IFormComponent
    {
        /// <summary>
        /// Direct children only; nested containers hold their own children.
        /// </summary>
        IFormComponent[] Children { get; }
    }
}
