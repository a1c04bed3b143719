namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// The designer-wide default for group titles in report grids, used where neither the part nor
    /// the report sets one.
    /// </summary>
    public enum ShowGroupTitleDefaultOptions
    {
        ShowIfExpanded,
        AlwaysShow,
        NeverShow
    }
}
