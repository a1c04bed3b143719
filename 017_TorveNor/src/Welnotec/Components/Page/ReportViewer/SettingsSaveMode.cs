namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Whether settings a user makes in the viewer are saved: not at all, per user, or for everyone.
    /// </summary>
    public enum SettingsSaveMode
    {
        None,
        Individual,
        Everyone,
        /// <summary>Nothing is saved and the current user's saved settings of the report are removed.</summary>
        RemoveCurrentUserReportSettings,
        /// <summary>Saved per user, one copy for the report in whatever folder it is shown.</summary>
        SaveForAnyFolder
    }
}
