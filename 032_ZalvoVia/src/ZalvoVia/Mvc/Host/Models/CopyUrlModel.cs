namespace ZalvoVia.Mvc.Host.Models
{
    /// <summary>
    /// CopyUrlModel
    /// </summary>
    public class CopyUrlModel : BaseIntegrationModel
    {
        /// <summary>
        /// Gets or sets the display page identifier.
        /// </summary>
        /// <value>
        /// The display page identifier.
        /// </value>
        public string DisplayPageId { get; set; }

        /// <summary>
        /// Gets or sets the heading.
        /// </summary>
        /// <value>
        /// The heading.
        /// </value>
        public string Heading { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show side bar].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show side bar]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowSideBar { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show top bar].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show top bar]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowTopBar { get; set; }
    }
}
