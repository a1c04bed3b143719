/*
 * Filter that supplies the group actions available on a report.
 */
namespace TorveNor.Design.Report
{
    public interface IReportFilterGroupActionProvider : IReportFilter
    {
        IReportGroupAction[] GetGroupActions();
    }
}
