/*
 * Report data driver that returns the application's global ORM database driver and connection
 * string.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Design.Report
{
    public class DefaultDataDriver : IReportDataDriver
    {
        public IORMDatabaseInterface Driver { get { return DynamicORM.DatabaseDriver; } }
        public string ConnectionString { get { return DynamicORM.ConnectionString; } }
    }
}
