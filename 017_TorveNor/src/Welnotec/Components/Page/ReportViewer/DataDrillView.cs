namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// How the data behind a chart, matrix or report selection is shown when the user drills
    /// into it: as the part's default, in a grid, as rich text blurbs or a text list, by moving
    /// to the report, or on a selected column only.
    /// </summary>
    public enum DataDrillView
    {
        Default,
        Grid,
        Blurb,
        Text,
        RedirectMove,
        OnSelectionColumnOnly
    }
}
