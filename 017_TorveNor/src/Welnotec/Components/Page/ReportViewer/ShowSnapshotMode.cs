namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Whether the viewer header offers report snapshots.
    /// </summary>
    public enum ShowSnapshotMode
    {
        None
    }
}
