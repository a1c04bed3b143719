namespace NorbeTix.UI.Utilities
{
    /// <summary>
    /// Where a list component takes its items from: items set in the designer, a form data name,
    /// or a flow.
    /// </summary>
    public enum ListInputTypeSource
    {
        Static,
        DataName,
        Flow
    }
}
