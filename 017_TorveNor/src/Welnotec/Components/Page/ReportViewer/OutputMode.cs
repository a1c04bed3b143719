namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// The single output a report viewer part had before it could show several views. Read only from older saved parts.
    /// </summary>
    public enum OutputMode
    {
        Grid,
        Blurb,
        Text
    }
}
