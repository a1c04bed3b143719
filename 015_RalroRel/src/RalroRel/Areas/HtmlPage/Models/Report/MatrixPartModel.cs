/*
 * Holds settable string properties describing a matrix part: folder, component, report and context
 * ids, the part data, a search text, a load type, dimension id and name, and a cell type.
 */
namespace RalroRel.Areas.HtmlPage.Models.Report
{
  public class MatrixPartModel
  {
      public string FolderId { get; set; }
      public string ComponentId { get; set; }
        public string SelectedReportId { get; set; }
        public string MatrixPartData { get; set; }
        public string InstanceIdForReportHeader { get; set; }
        public string ReportId { get; set; }
        public string SearchText { get; set; }
        public string LoadType { get; set; }
        public string ReportContextId { get; set; }
        public string DimentionId { get; set; }
        public string DimentionName { get; set; }
        public string TypeOfCell { get; set; }
        /// <summary>
        /// These two flags are typed as strings, so whatever text the caller sends is kept as is
        /// and nothing here parses it to a boolean.
        /// </summary>
        public string KeepSearchOpen { get; set; }
        public string IsHide { get; set; }
    }
}
