/*
 * Holds settings for a debugger view: top tracking id, debugger type, entity name, theme path, and
 * flags for inputs, outputs and header.
 */
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.Debugger;

namespace RalroRel.Models.Debugger
{
    public class DebuggerModel
    {
        public string TopTrackingId { get; set; }
        public DebuggerModelType DebuggerType { get; set; }
        public bool HasInputs { get; set; }
        public bool HasOutputs { get; set; }
        public string EntityName { get; set; }
        public string ThemeFilePath { get; set; }
        public bool ShowHeader { get; set; }
    }
}
