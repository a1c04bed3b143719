namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Where a calendar view shows its navigation bar.
    /// </summary>
    public enum CalendarNavigationBarPosition
    {
        Top,
        Bottom
    }
}
