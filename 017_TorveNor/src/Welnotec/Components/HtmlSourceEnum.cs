namespace Welnotec.Components
{
    /// <summary>
    /// Where a component that shows HTML takes it from.
    /// </summary>
    public enum HtmlSourceEnum
    {
        Static,
        URL,
        Data,
        URLParameter,
        SelectionBus,
        Flow
    }
}
