/*
 * Holds settable string properties only: report, folder, component, instance and report context
 * ids, plus a count-by field and a group-by value, with no logic.
 */
namespace RalroRel.Areas.HtmlPage.Models.Report
{
  public class AdHocChartModel
  {
    public string ReportId { get; set; }
    public string FolderId { get; set; }
    public string ComponentId { get; set; }
    public string InstanceId { get; set; }
    public string CountByField { get; set; }
    public string GroupBy { get; set; }
    public string ReportContextId { get; set; }
  }
}
