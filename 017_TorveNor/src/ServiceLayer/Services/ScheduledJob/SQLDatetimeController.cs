using System;
using System.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// Compares the database's clock with the application server's at boot; scheduled jobs are
    /// stored with database times, so a difference makes them run at unexpected times.
    /// </summary>
    public static class SQLDatetimeController
    {
        /// <summary>
        /// Clocks that differ by less than this count as equal.
        /// </summary>
        private static readonly TimeSpan allowedDifference = TimeSpan.FromMinutes(1);
        private static Log log = new Log("Scheduled Jobs");

        /// <summary>
        /// True until a check finds the clocks apart.
        /// </summary>
        public static bool IsAppTimeEqualToDBTime { get; private set; } = true;

        public static void Check()
        {
            try
            {
                IORMDatabaseInterface driver = DynamicORM.DatabaseDriver;
                object result;
                using (IDbConnection connection = driver.CreateConnection(DynamicORM.ConnectionString))
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT " + driver.GetDateTimeFunction() + (driver is OracleDatabaseInterface ? " FROM DUAL" : string.Empty);
                        result = command.ExecuteScalar();
                    }
                }
                TimeSpan difference;
                if (result is DateTimeOffset offset)
                {
                    difference = offset.UtcDateTime - DateTime.UtcNow;
                }
                else
                {
                    DateTime dbTime = Convert.ToDateTime(result);
                    // A time without a zone is the database server's local time, read as ours.
                    difference = dbTime.Kind == DateTimeKind.Unspecified ? dbTime - DateUtilities.Now() : dbTime.ToUniversalTime() - DateTime.UtcNow;
                }
                IsAppTimeEqualToDBTime = difference.Duration() < allowedDifference;
                if (!IsAppTimeEqualToDBTime)
                {
                    log.Warn("The database time differs from the application server time by {0}.", difference);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Could not compare the database time with the application server time");
            }
        }
    }
}
