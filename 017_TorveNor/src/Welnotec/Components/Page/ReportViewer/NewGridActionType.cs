namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Which actions a grid offers for a row.
    /// </summary>
    public enum NewGridActionType
    {
        FromReport,
        AllRules
    }
}
