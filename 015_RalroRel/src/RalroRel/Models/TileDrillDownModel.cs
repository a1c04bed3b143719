namespace RalroRel.Models
{
    /// <summary>
    /// Model for the tile drilldown page which executes the report and displays it in a dialog
    /// </summary>
    public class TileDrillDownModel
    {
        /// <summary>
        /// The full path id of the tile
        /// </summary>
        public string TileId { get; set; }
        /// <summary>
        /// Name of the tile
        /// </summary>
        public string TileName { get; set; }
        /// <summary>
        /// Id of the report element
        /// </summary>
        public string ReportId { get; set; }
        /// <summary>
        /// The id of the folder the tile belongs to
        /// </summary>
        public string FolderId { get; set; }
        /// <summary>
        /// The tile type serialized as string
        /// </summary>
        public string TileType { get; set; }
        /// <summary>
        /// The report context
        /// </summary>
        public string ReportContextId { get; set; }
        /// <summary>
        /// The tile component id
        /// </summary>
        public string ComponentId { get; set; }
        /// <summary>
        /// Grouping fields to be used
        /// </summary>
        public string GroupingFields { get; set; }
        /// <summary>
        /// The sort style to use
        /// </summary>
        public string SortStyle { get; set; }
    }
}
