namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// The grid a report viewer draws its data view with.
    /// </summary>
    public enum ReportGridType
    {
        Basic,
        New
    }
}
