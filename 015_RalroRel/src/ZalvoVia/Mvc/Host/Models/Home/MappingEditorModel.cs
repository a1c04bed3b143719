/*
 * Settings for a mapping editor: flow session, step and component ids, plus input, custom and
 * save-confirmation flags.
 */
using System.Web;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class MappingEditorModel
    {
        public string FlowSessionId { get; set; }
        public string StepId { get; set; }

        public bool ForInput { get; set; }

        public string ComponentId { get; set; }

        public bool ForCustom { get; set; }

        public bool ShowConfirmationOnSave { get; set; }
    }
}
