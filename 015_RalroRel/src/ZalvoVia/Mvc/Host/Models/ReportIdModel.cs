/*
 * Holds the identifiers that the report models share: instance, report and folder, default report
 * and folder, component and report context. PrintIdModel adds what a print request carries on top
 * of these: a page id, the printing and current page names, whether the target is a page or a
 * matrix part, a template id and the selected report views.
 */
using System.Security.Claims;
using Welnotec.Components.Page.ReportViewer;
using TorveNor.Design.Report.Service.Comunication;


namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportIdModel
    {
        public string InstanceId { get; set; }
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public string DefaultReportId { get; set; }
        public string DefaultFolderId { get; set; }
        public string ComponentId { get; set; }
        public string ReportContextId { get; set; }
    }

    public class PrintIdModel : ReportIdModel
    {
        public string PageId { get; set; }
        public string PrintingPageName { get; set; }
        public string CurrentPageName { get; set; }
        public bool IsPage { get; set; }
        public bool IsMatrixPart { get; set; }
        public string TemplateId { get; set; }
        public string[] SelectedReportViews { get; set; }
    }
}
