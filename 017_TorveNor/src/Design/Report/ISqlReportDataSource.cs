namespace TorveNor.Design.Report
{
    /// <summary>
    /// Sql based data sources have this interface to enable the system to do what it needs to do with this
    /// data source.  If you have a non-sql driver data source, you just need the IReportDataSource interface
    /// for it to work properly.
    /// </summary>
    /// <comment>
    /// Sql data sources, by default have this interface implemented, but if they need more direct control
    /// over the data retrieval process they can explicitly implement these interfaces and handle it differently.
    /// </comment>
    public interface ISqlReportDataSource : ISqlReportFilter, IReportFilter, IReportDataSource
    {
        /// <summary>
        /// The driver that the system uses to run the data source's SQL.
        /// </summary>
        IReportDataDriver Driver { get; }
    }
}
