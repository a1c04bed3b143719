namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// The icon a grid shows beside each row.
    /// </summary>
    public enum GridIconType
    {
        Default,
        None,
        Image,
        Circle,
        GhostCircle,
        CloseFilled,
        Dot,
        Number
    }
}
