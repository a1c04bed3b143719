/*
 * Filter that states the categories it belongs to, as strings.
 */
namespace TorveNor.Design.Report
{
    public interface ISpecifiedCategoryReportFilter
    {
        string[] Category { get; }
    }
}
