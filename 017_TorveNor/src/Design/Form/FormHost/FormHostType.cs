namespace TorveNor.Design.Form.FormHost
{
    /// <summary>
    /// Where a form is shown when a flow runs it: in a dialog over the page (the host of forms
    /// made before the side panel existed), in the side panel, or in a new browser window.
    /// </summary>
    public enum FormHostType
    {
        Dialog,
        SidePanel,
        InNewWindow
    }
}
