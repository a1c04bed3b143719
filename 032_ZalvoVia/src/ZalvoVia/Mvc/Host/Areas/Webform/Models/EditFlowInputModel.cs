/*
 * Carries the state of a view that edits a flow's inputs: the parameters, flow and folder IDs,
 * input descriptions, the selected input, button captions and a serialized editing context.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Security;
using System.Collections.Generic;
using TorveNor.Design.Flow.MetaData;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;

namespace ZalvoVia.Mvc.Host.Areas.Webform.Models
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
        /// Asks the flow execution service for the input descriptions on each call, using the
        /// current user context; it neither reads nor fills FlowInputs.
        /// </summary>
        public DataDescription[] GetInputs(string flowId){
            FlowExecutionServiceClient flowExecutionService = ServiceHolder.FlowExecutionService;
            return flowExecutionService.GetFlowInputs(ContextHolder.GetCurrentUserContext(), flowId);
        }

        public readonly object InputsLock = new object();

        public string SaveAndRunButtonContent = string.Empty;
        public string RunButtonContent = string.Empty;
    }
}
