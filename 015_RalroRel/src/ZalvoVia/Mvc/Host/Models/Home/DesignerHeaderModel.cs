/*
 * Plain data holder for a designer's header: the element's name and type, flags for the save,
 * close, run, preview and debugger states, whether it opens in a layer, the session id and the
 * header display data.
 */
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class DesignerHeaderModel
    {
        public string Name { get; set; }
    
        public bool CanSave { get; set; }
    
        public ElementType ElementAttribute { get; set; }
    
        public bool CanClose { get; set; }
    
        public bool IsOpenInLayer { get; set; }
    
        public bool NoDebuggerAvailable { get; set; }

        public bool HasPreviewAction { get; set; }

        public bool CanRun { get; set; }

        public string SessionId { get; set; }

        public DesignerHeaderDisplayData DesignerHeaderDisplayData { get; set; }
    }
}
