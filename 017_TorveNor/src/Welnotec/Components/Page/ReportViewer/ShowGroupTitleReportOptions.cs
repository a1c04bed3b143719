namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Whether a report viewer shows the title of a grouped report.
    /// </summary>
    public enum ShowGroupTitleReportOptions
    {
        UseReportConfiguration,
        Yes,
        AlwaysShow,
        ShowIfExpanded,
        NeverShow
    }
}
