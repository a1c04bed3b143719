using TorveNor.Data.ORMapper;


namespace TorveNor.Design.Report
{
    /// <summary>
    /// All data sources must implement this interface so that
    /// the system knows what fields are valid for a data source.
    /// </summary>
    public interface IReportDataSource : IReportFilter
    {
        ReportFieldData[] ReportFields { get; }
        /// <summary>
        /// Fields used to order rows uniquely, which keeps paging stable.
        /// </summary>
        ReportFieldData[] OrderByUniqueFields { get; }
    }
}
