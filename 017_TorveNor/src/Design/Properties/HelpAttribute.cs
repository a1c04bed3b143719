/*
 * Holds short and long help text, plus an optional external help link and its display name, for
 * the member it decorates. GetHelpData packages these four values into a ToolboxHelpDisplayData.
 * The two-argument constructor leaves the link and link name null.
 */
using System;

namespace TorveNor.Design.Properties
{
    public class HelpAttribute : Attribute
    {
        private string shortHelp;
        private string longHelp;
        private string urlToExternalHelp;
        private string linkName;

        public HelpAttribute(string shortHelp, string longHelp)
        {
            this.shortHelp = shortHelp;
            this.longHelp = longHelp;
        }

        public HelpAttribute(string shortHelp, string longHelp, string urlToExternalHelp, string linkName)
        {
            this.shortHelp = shortHelp;
            this.longHelp = longHelp;
            this.urlToExternalHelp = urlToExternalHelp;
            this.linkName = linkName;
        }

        /// <summary>
        /// Builds a new ToolboxHelpDisplayData on every call from the values stored at
        /// construction.
        /// </summary>
        public ToolboxHelpDisplayData GetHelpData()
        {
            return new ToolboxHelpDisplayData(shortHelp, longHelp, urlToExternalHelp, linkName);
        }

        public string ShortHelp
        {
            get { return shortHelp; }
        }


        public string LongHelp
        {
            get { return longHelp; }
        }

        public string UrlToExternalHelp
        {
            get { return urlToExternalHelp; }
        }

        public string LinkName
        {
            get { return linkName; }
        }
    }
}
