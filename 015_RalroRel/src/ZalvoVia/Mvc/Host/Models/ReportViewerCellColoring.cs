/*
 * Carries the colours and icon for one report cell, keyed by row ID and column name, with separate
 * colours for the selected state.
 */
namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportViewerCellColoring
    {
        public string RowID { get; set; }
        public string ColumnName { get; set; }
        public string BackGroundColor { get; set; }
        public string ForeGroundColor { get; set; }
        public string BackGroundSelectedColor { get; set; }
        public string ForeGroundSelectedColor { get; set; }
        public string IconImageUrl { get; set; }
    }
}
