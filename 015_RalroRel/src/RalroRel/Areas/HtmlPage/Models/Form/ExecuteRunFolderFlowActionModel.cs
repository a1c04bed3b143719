using TorveNor.ServiceLayer.Services.ContextData;

namespace RalroRel.Areas.HtmlPage.Models.Form
{
    /// <summary>
    /// The flow a folder action runs, the page instance it runs in, and the data it starts with.
    /// </summary>
    public class ExecuteRunFolderFlowActionModel
    {
        public string FlowId { get; set; }
        public string InstanceID { get; set; }
        public DataPair[] dataPair { get; set; }
    }
}
