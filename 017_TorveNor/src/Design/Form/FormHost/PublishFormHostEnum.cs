namespace TorveNor.Design.Form.FormHost
{
    /// <summary>
    /// How the forms of a published flow are hosted: as each form was designed, or all in a dialog
    /// or a side panel.
    /// </summary>
    public enum PublishFormHostEnum
    {
        AsDesigned,
        Dialog,
        SidePanel
    }
}
