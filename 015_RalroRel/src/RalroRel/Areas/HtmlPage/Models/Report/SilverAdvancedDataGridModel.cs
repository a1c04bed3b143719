/*
 * Pairs an instance id and a report id with grid component info and a form session id.
 */
using RalroRel.Overrides;
using TorveNor.ServiceLayer.Services.ContextData;

namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class SilverAdvancedDataGridModel
    {
        public string InstanceId { get; set; }
        public string ReportId { get; set; }
        public SilverAdvancedDataGridInfo Component { get; set; }
        public string FormSessionInfoId { get; set; }
    }
}
