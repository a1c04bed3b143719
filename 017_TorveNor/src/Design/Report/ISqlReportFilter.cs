using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// Utility interface for a SQL backed data source....but then reuse this
    /// interface to build an actual filter that can be applied to a data source.
    /// </summary>
    public interface ISqlReportFilter : IReportFilter
    {
        void Apply(CompositeSelectStatement statement);
        /// <summary>
        /// FilterApplies reports whether Apply is relevant to the given statement.
        /// </summary>
        bool FilterApplies(CompositeSelectStatement jSelect);
    }
}
