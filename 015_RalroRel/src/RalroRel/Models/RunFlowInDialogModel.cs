/*
 * Request data for running a flow in a dialog: the flow, instance, folder and page context, the
 * input data pairs, and whether missing inputs may be ignored.
 */
using TorveNor.ServiceLayer.Services.ContextData;

namespace RalroRel.Models
{
    public class RunFlowInDialogModel
    {
            public string FlowId { get; set; }
            public string InstanceId { get; set; }
            public string FolderId { get; set; }
            public string PageName { get; set; }
            public string PageContextId { get; set; }
            public DataPair[] InputData { get; set; }
            public bool IgnoreMissingInputs { get; set; }
            }
}
