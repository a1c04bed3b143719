using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class EditFlowInputModel
    {
        public IDictionary<string, object> Parameters;
        public string FlowId;
        public string FolderId;
        public DataDescription[] FlowInputs;
        public string SelectedInputId;
        public string SelectedInputName;
        public bool IsInputListVisible;
        public bool AllowSaving = false;

        /// <summary>
        /// This serialized EditingContext is sent to the form, as well as returned back when user hits Run/Save.
        /// </summary>
        public string EditingContext;
        public string TopFlowInstanceID { get; set; }

        /// <summary>
        /// The dialog profiles the flow on submit instead of running it.
        /// </summary>
        public bool ForProfiler { get; set; }

        /// <summary>
        /// Readonly shared lock object for code that works on the inputs of this model.
        /// </summary>
        public readonly object InputsLock = new object();

        public string SaveAndRunButtonContent = string.Empty;
        public string RunButtonContent = string.Empty;
    }
}
