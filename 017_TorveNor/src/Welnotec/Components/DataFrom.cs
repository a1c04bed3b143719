namespace Welnotec.Components
{
    /// <summary>
    /// Where a property grid takes the object it edits from: a form data name or the context.
    /// </summary>
    public enum DataFrom
    {
        DataName,
        Context
    }
}
