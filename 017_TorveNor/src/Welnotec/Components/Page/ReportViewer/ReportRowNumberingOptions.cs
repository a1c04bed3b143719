namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// How report grids number their rows across pages: counting on from the previous page, or
    /// starting again at 1 on every page.
    /// </summary>
    public enum ReportRowNumberingOptions
    {
        Increment,
        Reset
    }
}
