namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Whether settings a user makes in the viewer are saved: not at all, per user, or for everyone.
    /// </summary>
    public enum SettingsSaveMode
    {
        None,
        Individual,
        Everyone
    }
}
