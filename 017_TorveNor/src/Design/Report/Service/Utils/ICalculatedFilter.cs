namespace TorveNor.Design.Report.Service.Utils
{
    /// <summary>
    /// Marks a filter on a calculated column. The column only exists once the rows are read, so
    /// such a filter is never applied in SQL; it keeps or drops each row in memory.
    /// </summary>
    public interface ICalculatedFilter
    {
    }
}
