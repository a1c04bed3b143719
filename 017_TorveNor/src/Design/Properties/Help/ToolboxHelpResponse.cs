/*
 * Holds a version string alongside an array of ToolboxHelp records.
 */
using TorveNor.Design.ToolboxFilter;

namespace TorveNor.Design.Properties.Help
{
    internal class ToolboxHelpResponse
    {
        public string Version { get; set; }
        public ToolboxHelp[] HelpData { get; set; }
    }
}
