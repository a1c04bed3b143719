/*
 * Bundles instance, flow and report context ids with a row number and a UI flag; RowId starts at 0
 * and ShowUI at false.
 */
namespace RalroRel.Areas.HtmlPage.Models.Form
{
    public class RunFlowInlineFieldModel
    {
        public string InstanceId { get; set; }
        public string FlowId { get; set; }
        public string ReportContextId { get; set; }
        public int RowId { get; set; }
        public bool ShowUI { get; set; }
    }
}
