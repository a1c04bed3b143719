/*
 * Plain data for a designer header: the element name and type, a session id, and flags for save,
 * close, run and preview actions, layer display and debugger availability.
 */
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Utilities;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class DesignerHeaderModel
    {
        public string Name { get; set; }
        public bool CanSave { get; set; }
        public TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType ElementAttribute { get; set; }
        public bool CanClose { get; set; }
        public bool IsOpenInLayer { get; set; }
        public bool NoDebuggerAvailable { get; set; }
        public bool HasPreviewAction { get; set; }
        public bool CanRun { get; set; }
        public string SessionId { get; set; }
    }
}
