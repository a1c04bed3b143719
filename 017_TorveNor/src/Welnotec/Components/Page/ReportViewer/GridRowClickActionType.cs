namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// What a click on a grid row does.
    /// </summary>
    public enum GridRowClickActionType
    {
        NoAction,
        SelectRow,
        ShowActions,
        OpenDialog,
        OpenSlider,
        NavigateInLayer
    }
}
