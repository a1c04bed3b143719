/*
 * Builds filters from a composite select statement or a report definition. Each call is given the
 * filters already present.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Report
{
    public interface IFilterFactory
    {
        IReportFilter[] GetFilters(CompositeSelectStatement compositeSelectStatement, IReportFilter[] currentFilters);
        ICustomFilter[] GetCustomFilters(ReportDefinition def, IReportFilter[] currentFilters); 
    }
}
