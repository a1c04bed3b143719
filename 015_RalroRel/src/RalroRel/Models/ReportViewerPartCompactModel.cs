/*
 * Model for a compact report viewer part. It wraps a ReportViewerPart together with the ids that
 * locate the report and its cell, the current and supported modes, drill-down and filter state,
 * and serialized filters. The constants name the three default views.
 */
using TorveNor.Design.Report.Service.Comunication;
using Welnotec.Components.Page.ReportViewer;

namespace RalroRel.Models
{
    public class ReportViewerPartCompactModel
    {
        public const string DEFAULT_TILES_VIEW_NAME = "Tiles";
        public const string DEFAULT_TEST_VIEW_NAME = "Text";
        public const string DEFAULT_CALANDER_VIEW_NAME = "Calendar";
        public ReportViewerPartCompactModel() { }

        /// <summary>
        /// Sets only ReportViewerPart; InitialData and the id fields stay null until they are
        /// assigned.
        /// </summary>
        public ReportViewerPartCompactModel(ReportViewerPart reportViewerPart)
        {
            ReportViewerPart = reportViewerPart;
        }

        public ReportViewerPart ReportViewerPart { get; set; }
        public string InstanceId { get; set; }
        public string FolderId { get; set; }
        public string ReportId { get; set; }
        public string ReportCellId { get; set; }
        public string Mode { get; set; }
        public string[] SupportedModes { get; set; }
        public bool IsDrillDownView { get; set; }
        public bool HasRuntimeFilters { get; set; }
        public string ReportName { get; set; }
        public string ContextId { get; set; }
        public ReportViewerPart InitialData { get; set; }
        public TileDrillDownModel TileDrillDownModel { get; set; }
        public bool IsFilteredData { get; set; }
        public string ComponentId { get; set; }
        public ReportViewContext ReportViewContext { get; set; }
        public string SerializedFilters { get; set; }

        /// <summary>
        /// Builds a new array on every read, so a caller can change the result without affecting
        /// later reads.
        /// </summary>
        public string[] DefaultSupportedViews => new string[]
            {DEFAULT_TILES_VIEW_NAME, DEFAULT_TEST_VIEW_NAME, DEFAULT_CALANDER_VIEW_NAME};
    }
}
