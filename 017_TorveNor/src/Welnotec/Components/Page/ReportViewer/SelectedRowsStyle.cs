namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// How a grid marks its selected rows.
    /// </summary>
    public enum SelectedRowsStyle
    {
        PrimaryColor,
        IndicatorColor,
        NewIndicatorColor
    }
}
