namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// How a report grid is drawn: rendered on the server, on the client, by the Silverlight grid with its own settings, or not at all.
    /// </summary>
    public enum ReportGridStyles
    {
        Serverside,
        Clientside,
        CustomSilverlight,
        New,
        None
    }
}
