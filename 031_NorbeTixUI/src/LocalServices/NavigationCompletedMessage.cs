namespace NorbeTix.UI.LocalServices
{
    using System;
    using TorveNor.ServiceLayer.Services.ContextData;

    /// <summary>
    /// Object that gets sent to the Notification Bus when the navigation service has finished navigating to a different page.
    /// </summary>
    public class NavigationCompletedMessage
    {
        /// <summary>
        /// Gets or sets the Folder Id  of the page that is being navigated to.
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// Gets or sets the Page Name of the page that is being navigated to.
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// Gets or sets whether the page should show in a browser.
        /// </summary>
        public bool ShowBrowser { get; set; }

        /// <summary>
        /// Gets or sets information that tells whether the page should show alternate views or not.
        /// </summary>
        public bool ShowAlternateViews { get; set; }

        /// <summary>
        /// Gets or sets whether the page should be shown in its own window.
        /// </summary>
        public bool ShowInWindow { get; set; }

        /// <summary>
        /// Gets the timestamp for the message. This is the date and time that the message was created
        /// so that listerners can discard old object.
        /// </summary>
        public DateTime Timestamp { get; private set; }

        /// <summary>
        /// Gets or sets the page parameters that the destination page should load with.
        /// </summary>
        public DataPair[] PageParameters { get; set; }

        /// <summary>
        /// Initializes a new instance of the NavigationCompletedMessage class.
        /// </summary>
        public NavigationCompletedMessage()
        {
            // DateTime.Now is local time captured at construction, so listeners comparing
            // timestamps should compare against local time; a message reused for a later
            // navigation keeps its first timestamp.
            this.Timestamp = DateTime.Now;
        }

        /// <summary>
        /// Gets a human readable description of the message.
        /// </summary>
        /// <returns>A string with the folder id and page name of the message.</returns>
        public override string ToString()
        {
            // Only folder id and page name are included; the flags and parameters are left out, so
            // two messages with different parameters print the same.
            return string.Format("FolderId: {0}, PageName: {1}", this.FolderId, this.PageName);
        }
    }
}
