namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// The folders the user may pick a report from.
    /// </summary>
    [System.Flags]
    public enum PickReportSource
    {
        CurrentFolder = 1,
        DefaultFolder = 2,
        RootFolder = 4
    }
}
