namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// How the user switches between the enabled views. Tabs is only read from older saved parts and becomes Buttons.
    /// </summary>
    public enum ViewSwitchMode
    {
        Buttons,
        Menu,
        Tabs
    }
}
