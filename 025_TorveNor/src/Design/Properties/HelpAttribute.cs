namespace TorveNor.Design.Properties
{
    #region

    using System;
    using System.Xml.Serialization;

    using Attributes;
    using Attributes.CoreImpl;
    using Extendable;
    #endregion

    /// <summary>
    /// Help specification for this entity.
    /// </summary>
    public class HelpAttribute : Attribute
    {
        /// <summary>
        /// All four values are stored as given, and null is allowed for each.
        /// </summary>
        private string shortHelp;
        private string longHelp;
        private string urlToExternalHelp;
        private string linkName;
        /// <summary>
        /// Initializes a new instance of the <see cref="HelpAttribute"/> class.
        /// </summary>
        /// <param name="shortHelp">The short help.</param>
        /// <param name="longHelp">The long help.</param>
        public HelpAttribute(string shortHelp, string longHelp)
        {
            // The external link and link name stay null with this constructor.
            this.shortHelp = shortHelp;
            this.longHelp = longHelp;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpAttribute"/> class.
        /// </summary>
        /// <param name="shortHelp">The short help.</param>
        /// <param name="longHelp">The long help.</param>
        /// <param name="urlToExternalHelp">The URL to external help.</param>
        /// <param name="linkName">Name of the link.</param>
        public HelpAttribute(string shortHelp, string longHelp, string urlToExternalHelp, string linkName)
        {
            this.shortHelp = shortHelp;
            this.longHelp = longHelp;
            this.urlToExternalHelp = urlToExternalHelp;
            this.linkName = linkName;
        }
        /// <summary>
        /// Gets the help data.
        /// </summary>
        /// <returns></returns>
        public HelpData GetHelpData()
        {
            // A new HelpData is built on every call, carrying all four values including nulls.
            return new HelpData(this.shortHelp, this.longHelp, this.urlToExternalHelp, this.linkName);
        }
        /// <summary>
        /// Gets the short help.
        /// </summary>
        /// <value>
        /// The short help.
        /// </value>
        public string ShortHelp { get { return this.shortHelp; } }
        /// <summary>
        /// Gets the long help.
        /// </summary>
        /// <value>
        /// The long help.
        /// </value>
        public string LongHelp { get { return this.longHelp; } }
        /// <summary>
        /// Gets the URL to external help.
        /// </summary>
        /// <value>
        /// The URL to external help.
        /// </value>
        public string UrlToExternalHelp { get { return this.urlToExternalHelp; } }
        /// <summary>
        /// Gets the name of the link.
        /// </summary>
        /// <value>
        /// The name of the link.
        /// </value>
        public string LinkName { get { return this.linkName; } }
    }
}
