/*
 * Carries a chart drill-down request as plain settable properties, with no logic of its own:
 * report view context, chart and instance ids, folder and report ids, previous context id, title,
 * and the PutAnyGroupOverXIntoOtherCategory and GroupsOverXCount options.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.SubcalcFields;
using System.Web;

namespace Decisions.Models
{
    public class ChartDrilldownModel
    {
        public ReportViewContext ReportContext { get; set; }
        public string ChardID { get; set; }
        public string ChartInstanceID { get; set; }
        public string FolderId { get; set; }
        public string ReportId { get; set; }
        public bool UseMatrixAsSource { get; set; }
        public string OldContextId { get; set; }
        public bool PutAnyGroupOverXIntoOtherCategory { get; set; }
        public int GroupsOverXCount { get; set; }
        public string Title { get; set; }
    }
}
