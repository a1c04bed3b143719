namespace TorveNor.Design.Report
{
    /// <summary>
    /// Marks a filter that a report may hold more than once, so it stays on offer after it has
    /// been added.
    /// </summary>
    public interface IDuplicatableFilter
    {
    }
}
