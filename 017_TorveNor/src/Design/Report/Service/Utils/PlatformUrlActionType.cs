namespace TorveNor.Design.Report.Service.Utils
{
    /// <summary>
    /// What a report link (a "reportaction://" platform url in a cell) does when clicked: run a
    /// flow, open a url, or the default action of the row. Unkown until the url is read.
    /// </summary>
    public enum PlatformUrlActionType
    {
        Unkown,
        Default,
        RunFlow,
        OpenUrl
    }
}
