using TorveNor.Design.Report.Tiles;

namespace RalroRel.Models
{
    /// <summary>
    /// The tiles of a report for the compact (mobile) tile view, with the ids of the report, its
    /// folder, its report context and its instance.
    /// </summary>
    public class CompactTileViewModel
    {
        public Tile[] Tiles { get; set; }
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public string ReportContextId { get; set; }
        public string InstanceId { get; set; }
        public string SortStyle { get; set; }

        public CompactTileViewModel(){}

        public CompactTileViewModel(Tile[] tiles, string sortStyle, ReportViewerPartCompactModel reportViewerPartCompactModel)
        {
            Tiles = tiles;
            ReportId = reportViewerPartCompactModel.ReportId;
            FolderId = reportViewerPartCompactModel.FolderId;
            ReportContextId = reportViewerPartCompactModel.ContextId;
            InstanceId = reportViewerPartCompactModel.InstanceId;
            SortStyle = sortStyle;
        }
    }
}
