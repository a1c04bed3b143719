namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Where a part shows its runtime filters.
    /// </summary>
    public enum ShowFiltersMode
    {
        Popout,
        Visible,
        Off
    }
}
