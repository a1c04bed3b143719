namespace Welnotec.Components.Page.Charts
{
    /// <summary>
    /// Where a chart takes its data from: a report, a matrix report or a SQL report.
    /// </summary>
    public enum ChartDataSourceMode
    {
        Report,
        Matrix,
        SqlReport
    }
}
