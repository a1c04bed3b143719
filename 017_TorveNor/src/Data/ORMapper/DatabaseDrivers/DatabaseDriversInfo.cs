/*
 * Central place to read database-driver settings and to get the driver for an engine. The two
 * logging settings are fetched through Settings.GetSettings() on every property read. GetDriver
 * maps a DataBaseTypeEnum to a shared instance per engine, except ODBC, whose drivers are kept per
 * connection string in a time-bound cache. The overload that takes a holder builds a new driver on
 * each call.
 */
using TorveNor.ServiceLayer;
using System;
using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;
using System.Security.Principal;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public static class DatabaseDriversInfo
    {
        public static string CurrentConnectionString
        {
            get { return DynamicORM.ConnectionString; }
        }

        public const int MAX_DATABASE_OBJECT_NAME_LENGTH = 30;
        /// <summary>
        /// Narrowed from the long setting to int; -1 is the value the command wrappers treat as
        /// disabled.
        /// </summary>
        public static int LogSqlStatementsTakingMoreThanSeconds
        {
            get { return (int)GetLogSqlStatementsTakingMoreThanSeconds(); }
        }

        public static bool OutputSqlProfile
        {
            get { return GetOutputSqlProfile();}
        }

        private static long GetLogSqlStatementsTakingMoreThanSeconds()
        {
            return Settings.GetSettings().LogSqlStatementsTakingMoreThanSeconds;
        }

        private static bool GetOutputSqlProfile()
        {
            return Settings.GetSettings().OutputSQLProfileLog;
        }

        static Log log = new Log("Database");

        /// <summary>
        /// A type with no case returns null; databaseFolderId is used only when a new ODBC driver
        /// is built.
        /// </summary>
        public static IORMDatabaseInterface GetDriver(DataBaseTypeEnum type, string connectionString, string databaseFolderId = null)
        {
            IORMDatabaseInterface ormDbInterface = null;
            
            switch(type)
            {
                case DataBaseTypeEnum.MSSQL:
                    ormDbInterface = MSSQLDatabaseInterface.GetInstance();
                    break;

                case DataBaseTypeEnum.AZURE:
                    ormDbInterface = AzureDatabaseInterface.GetInstance();
                    break;

                case DataBaseTypeEnum.MYSQL:
                    ormDbInterface = MYSQLDatabaseInterface.GetInstance();
                    break;

                case DataBaseTypeEnum.ORACLE:
                    ormDbInterface = OracleDatabaseInterface.GetInstance();
                    break;

                case DataBaseTypeEnum.POSTGRES:
                    ormDbInterface = PostgreSqlDatabase.GetInstance();
                    break;
                case DataBaseTypeEnum.AZURESYNAPSE:
                    ormDbInterface = SynapseDatabaseInterface.GetInstance();
                    break;

                case DataBaseTypeEnum.ODBC:
                    
                    // A cache miss is handled as null, after which a new driver is built and
                    // stored under the same connection string.
                    ormDbInterface = ODBCDriversCache[connectionString];
                    
                    if (ormDbInterface == null)
                    {
                        ormDbInterface = new ODBCDatabase(connectionString, databaseFolderId);
                        ODBCDriversCache[connectionString] = ormDbInterface;
                    }

                    break;
            }
            return ormDbInterface;
        }

        /// <summary>
        /// Builds a new instance bound to the holder on each call; ODBC, AZURESYNAPSE and any other
        /// type return null.
        /// </summary>
        public static IORMDatabaseInterface GetDriver(DataBaseTypeEnum type, IConnectionStringHolder connectionStringHolder)
        {
            switch (type)
            {
                case DataBaseTypeEnum.MYSQL:
                    return new MYSQLDatabaseInterface(connectionStringHolder);
                case DataBaseTypeEnum.MSSQL:
                    return new MSSQLDatabaseInterface(connectionStringHolder);
                case DataBaseTypeEnum.ORACLE:
                    return new OracleDatabaseInterface(connectionStringHolder);
                case DataBaseTypeEnum.AZURE:
                    return new AzureDatabaseInterface(connectionStringHolder);
                case DataBaseTypeEnum.POSTGRES:
                    return new PostgreSqlDatabase(connectionStringHolder);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Keyed by the exact connection string, so two strings that differ only in spacing or key
        /// order get separate drivers.
        /// </summary>
        private static readonly TimeBoundCache<string, IORMDatabaseInterface> ODBCDriversCache = new TimeBoundCache<string, IORMDatabaseInterface>(
            new TimeSpan(1,0,0,0),
            new TimeSpan(0,0,10,0));

        /// <summary>
        /// A fixed 6000 seconds (100 minutes), not read from settings.
        /// </summary>
        public static long GetAlterDBCommandTimeoutSeconds()
        {
            return 6000;
        }
    }
}
