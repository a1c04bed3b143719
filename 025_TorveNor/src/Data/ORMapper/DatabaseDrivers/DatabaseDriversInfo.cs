/*
 * Picks a database driver for a database type. The connection-string overload returns shared
 * instances from each driver's GetInstance, except ODBC, where one driver per connection string is
 * kept in a time-bound cache. The connection-string-holder overload builds a new driver on every
 * call and has no ODBC case. The class also exposes fixed timing and profiling settings through
 * getter methods.
 */
using TorveNor.ServiceLayer;
using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public static class DatabaseDriversInfo
    {
        /// <summary>
        /// Get driver for the correct underlying type
        /// </summary>
        public static IORMDatabaseInterface GetDriver(DataBaseTypeEnum type, string connectionString, string databaseFolderId = null)
        {
            IORMDatabaseInterface drv = null;

            // There is no default branch, so a type that matches no case returns null.
            switch (type)
            {
                case DataBaseTypeEnum.MSSQL:
                    drv = MSSQLDatabaseInterface.GetInstance();
                    break;
                case DataBaseTypeEnum.AZURE:
                    drv = AzureDatabaseInterface.GetInstance();
                    break;
                case DataBaseTypeEnum.MYSQL:
                    drv = MYSQLDatabaseInterface.GetInstance();
                    break;
                case DataBaseTypeEnum.ORACLE:
                    drv = OracleDatabaseInterface.GetInstance();
                    break;
                case DataBaseTypeEnum.POSTGRES:
                    drv = PostgreSqlDatabase.GetInstance();
                    break;

                case DataBaseTypeEnum.ODBC:
                    // A null lookup is taken as a miss. A new ODBC driver is then created with the
                    // folder id and stored under the same connection string, so later calls with
                    // that string reuse it.
                    drv = ODBCDriversCache[connectionString];
                    if (drv == null)
                    {
                        drv = new ODBCDatabase(connectionString, databaseFolderId);
                        ODBCDriversCache[connectionString] = drv;
                    }
                    break;
            }

            return drv;
        }

        /// <summary>
        /// Every call creates a new driver bound to the holder. ODBC and any other unlisted type
        /// fall to the default branch and return null.
        /// </summary>
        public static IORMDatabaseInterface GetDriver(DataBaseTypeEnum type, IConnectionStringHolder connectionStringHolder)
        {
            IORMDatabaseInterface drv = null;

            switch (type)
            {
                case DataBaseTypeEnum.MYSQL:
                    {
                        drv = new MYSQLDatabaseInterface(connectionStringHolder);
                        break;
                    }
                case DataBaseTypeEnum.MSSQL:
                    {
                        drv = new MSSQLDatabaseInterface(connectionStringHolder);
                        break;
                    }
                case DataBaseTypeEnum.ORACLE:
                    {
                        drv = new OracleDatabaseInterface(connectionStringHolder);
                        break;
                    }
                case DataBaseTypeEnum.AZURE:
                    {
                        drv = new AzureDatabaseInterface(connectionStringHolder);
                        break;
                    }
                case DataBaseTypeEnum.POSTGRES:
                    {
                        drv = new PostgreSqlDatabase(connectionStringHolder);
                        break;
                    }
                default:
                    break;
            }

            return drv;
        }

         
        /// <summary>
        /// The cache is built with spans of one day and ten minutes. Only the ODBC branch of the
        /// first GetDriver overload uses it.
        /// </summary>
        private static readonly TimeBoundCache<string, IORMDatabaseInterface> ODBCDriversCache =
            new TimeBoundCache<string, IORMDatabaseInterface>(new TimeSpan(1, 0, 0, 0),
                new TimeSpan(0, 0, 10, 0));

        public const int MAX_DATABASE_OBJECT_NAME_LENGTH = 30;

        public static int LogSqlStatementsTakingMoreThanSeconds
        {
            // The long getter is cast to int. The current value of 6000 fits without loss.
            get { return (int)DatabaseDriversInfo.GetLogSqlStatementsTakingMoreThanSeconds(); }
        }

        public static bool OutputSqlProfile
        {
            get { return DatabaseDriversInfo.GetOutputSqlProfile(); }
        }


        /// <summary>
        /// These getters return constants, so the properties above always read 6000 and false.
        /// </summary>
        public static long GetAlterDBCommandTimeoutSeconds()
        {
            return 6000;
        }

        public static long GetLogSqlStatementsTakingMoreThanSeconds()
        {
            return 6000;
        }

        public static bool GetOutputSqlProfile()
        {
            return false;
        }


    }
}
