namespace Welnotec.Components
{
    /// <summary>
    /// Where a data grid or report viewer shows the preview of a row.
    /// </summary>
    public enum PreviewDisplayMode
    {
        None,
        Dialog,
        Both,
        ActionsPopout,
        PreviewPanelPopout
    }
}
