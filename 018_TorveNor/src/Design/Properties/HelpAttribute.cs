using System;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// This defines a tooltip to use for a property.
    /// </summary>
    public class HelpAttribute : Attribute
    {
        /// <summary>
        /// All four fields are set only by the constructors, so the attribute is read-only after it
        /// is built.
        /// </summary>
        private string shortHelp;
        private string longHelp;
        private string urlToExternalHelp;
        private string linkName;

        /// <summary>
        /// Creates an instance of the Tooltip attribute.
        /// </summary>
        /// <param name="shortHelp">This is the short help text to show. It can contain HTML markup.</param>
        /// <param name="longHelp">This is the long tooltip text to show when the user views the fully expanded tooltip. It can contain HTML markup.</param>
        public HelpAttribute(string shortHelp, string longHelp) {
            // The two-argument form leaves the external link URL and the link name null.
            this.shortHelp = shortHelp;
            this.longHelp = longHelp;
        }

        /// <summary>
        /// Creates an instance of the Tooltip attribute.
        /// </summary>
        /// <param name="shortHelp">This is the short help text to show. It can contain HTML markup.</param>
        /// <param name="longHelp">This is the long tooltip text to show when the user views the fully expanded tooltip. It can contain HTML markup.</param>
        /// <param name="urlToExternalHelp">An external URL for an external help page to show</param>
        /// <param name="linkName">The name of the link to go to that help page</param>
        public HelpAttribute(string shortHelp, string longHelp, string urlToExternalHelp, string linkName) {
            this.shortHelp = shortHelp;
            this.longHelp = longHelp;
            this.urlToExternalHelp = urlToExternalHelp;
            this.linkName = linkName;
        }

        /// <summary>
        /// Creates a HelpData instance that can be passed across the wire using Builtin serialization.
        /// </summary>
        /// <returns></returns>
        public HelpData GetHelpData() {
            // Copies the raw fields into a HelpData, so a null URL or link name passes through
            // unchanged.
            return new HelpData(shortHelp, longHelp, urlToExternalHelp, linkName);
        }

        /// <summary>
        /// Returns the short help data
        /// </summary>
        public string ShortHelp {
            get { return shortHelp; }
        }

        /// <summary>
        /// Returns the longer help data
        /// </summary>
        public string LongHelp {
            get { return longHelp; }
        }

        /// <summary>
        /// Returns the URL to external help if needed.
        /// </summary>
        public string UrlToExternalHelp {
            get { return urlToExternalHelp; }
        }

        /// <summary>
        /// Returns the name of the link to the external help.
        /// </summary>
        public string LinkName {
            get { return linkName; }
        }
    }
}
