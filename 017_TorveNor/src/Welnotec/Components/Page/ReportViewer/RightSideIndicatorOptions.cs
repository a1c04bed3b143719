namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// What the indicator on the right side of a selected row shows.
    /// </summary>
    public enum RightSideIndicatorOptions
    {
        Image
    }
}
