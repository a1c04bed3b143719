namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// The layouts a calendar view can show.
    /// </summary>
    public enum CalendarViewMode
    {
        Month,
        Week,
        Day,
        List
    }
}
