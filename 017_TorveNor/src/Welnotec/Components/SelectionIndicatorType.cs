namespace Welnotec.Components
{
    /// <summary>
    /// How a data repeater marks its rows.
    /// </summary>
    public enum SelectionIndicatorType
    {
        None,
        LineNumber,
        VisualIndicator
    }
}
