namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// What a click navigates to in the grid view.
    /// </summary>
    public enum NavigateBehavior
    {
        AllRowsAndColumns,
        Popup,
        Off
    }
}
