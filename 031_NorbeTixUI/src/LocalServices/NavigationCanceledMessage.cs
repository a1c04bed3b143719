namespace NorbeTix.UI.LocalServices
{
    /// <summary>
    /// Object that gets sent to the Notification Bus when the navigation service has gotten a cancel request to stop navigating to a different page.
    /// </summary>
    public class NavigationCanceledMessage
    {
        /// <summary>
        /// Gets or sets the Folder Id that the Users is Navigating to or currently on if nothing else.
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// Gets or sets the Page Name that the Users is Navigating to or currently on if nothing else.
        /// </summary>
        public string PageName { get; set; }
    }
}
