/*
 * Report data driver for an external database that returns the ORM driver and connection string
 * given to its constructor.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Design.Report
{
    public class ExternalDataDriver : IReportDataDriver
    {
        private IORMDatabaseInterface driver;
        private string connectionString;

        /// <summary>
        /// Both arguments are stored as given, with no checks.
        /// </summary>
        public ExternalDataDriver(IORMDatabaseInterface driver, string connectionString)
        {
            this.driver = driver;
            this.connectionString = connectionString;
        }
        public IORMDatabaseInterface Driver { get { return driver; } }
        public string ConnectionString { get { return connectionString; } }
    }
}
