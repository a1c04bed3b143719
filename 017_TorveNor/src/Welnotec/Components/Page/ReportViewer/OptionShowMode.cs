namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// How a header button is shown. Hide is an older value and reads back as Show; Off removes the button.
    /// </summary>
    public enum OptionShowMode
    {
        Show,
        Hide,
        Off
    }
}
