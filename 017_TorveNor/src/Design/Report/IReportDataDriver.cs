/*
 * Pairs an ORM database driver with its connection string.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Design.Report
{
    public interface IReportDataDriver
    {
        IORMDatabaseInterface Driver { get; }
        string ConnectionString { get; }
    }
}
