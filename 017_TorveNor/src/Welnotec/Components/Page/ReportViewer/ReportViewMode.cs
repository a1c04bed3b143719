namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// The view mode older saved parts stored under "ViewMode".
    /// </summary>
    public enum ReportViewMode
    {
        Grid,
        Matrix,
        Charts,
        Tiles,
        Blurb,
        Text,
        Calendar,
        Cells,
        Hierarchical,
        Columns
    }
}
