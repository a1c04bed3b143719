/*
 * Holds an instance id, a print context id, a download flag and a data string.
 */
namespace RalroRel.Areas.HtmlPage.Models.Page
{
    public class PrintExportModel
    {
        public string InstanceId { get; set; }
        public string PrintContextId { get; set; }
        public bool ForDownload { get; set; }
        public string Data { get; set; }
    }
}
