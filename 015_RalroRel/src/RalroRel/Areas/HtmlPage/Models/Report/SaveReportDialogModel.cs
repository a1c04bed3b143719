/*
 * Holds the instance id, report name, report context id and an override flag for a save-report
 * dialog.
 */
namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class SaveReportDialogModel
    {
        public string InstanceId { get; set; }
        public string ReportName { get; set; }
        public string ReportContextId { get; set; }
        /// <summary>
        /// Starts false.
        /// </summary>
        public bool CanOverrideReport { get; set; }
        public SaveReportDialogModel()
        {
        }
    }
}
