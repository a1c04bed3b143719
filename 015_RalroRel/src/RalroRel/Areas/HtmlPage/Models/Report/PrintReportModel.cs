/*
 * Holds report, folder, instance, Excel template and report context ids, plus the names of the
 * selected report views.
 */
namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class PrintReportModel
    {
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public string InstanceId { get; set; }
        public string DefaultExcelTemplateId { get; set; }
        public string ReportContextId { get; set; }
        /// <summary>
        /// Stays null until set; an empty selection has to be passed as an empty array.
        /// </summary>
        public string[] SelectedReportViews { get; set; }
        public PrintReportModel() { }
    }
}
