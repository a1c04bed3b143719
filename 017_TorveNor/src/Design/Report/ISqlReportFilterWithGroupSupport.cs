/*
 * SQL filter with an extra Apply overload that also takes an AbstractWhereSet alongside the
 * statement.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Report
{
    public interface ISqlReportFilterWithGroupSupport : ISqlReportFilter
    {
        void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet);
    }
}
