namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// The views a report viewer part offers; a part may enable several at once.
    /// </summary>
    [System.Flags]
    public enum Views
    {
        None = 0,
        Tabular = 1,
        Matrix = 2,
        Charting = 4,
        Tiles = 8,
        Blurb = 16,
        Text = 32,
        Calendar = 64,
        Cells = 128,
        Hierarchical = 256,
        Columns = 512
    }
}
