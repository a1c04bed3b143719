namespace NorbeTix.UI.LocalServices
{
    /// <summary>
    /// A message that an Inline Commit Component loader has completed loading the commit component.
    /// Received on the Inline Commit Notification bus.
    /// </summary>
    public class InlineCommitLoadedMessage
    {
        /// <summary>
        /// Gets or sets if the commit component has just been successfully loaded.
        /// </summary>
        public bool IsCommitLoaded { get; set; }
    }
}
