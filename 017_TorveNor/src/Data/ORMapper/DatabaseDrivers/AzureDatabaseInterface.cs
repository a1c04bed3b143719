/*
 * Adapts the MSSQL driver to Azure SQL Database by splitting connection strings into a database
 * name and a server-level string, copying databases with CREATE DATABASE AS COPY OF plus a polling
 * wait, and reading size scripts from a script store that all instances share. CopyDatabase and
 * GetDatabaseSizeMb both parse with ParseAzureConnectionString, open a ServerInfo on the
 * catalog-free server string, and run their SQL there. GetInstance hands out one lazily created
 * instance. Restoring from a backup file is not supported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;
using TorveNor;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    class AzureDatabaseInterface : MSSQLDatabaseInterface
    {
        private static AzureDatabaseInterface _driver;
        /// <summary>
        /// Static, so ScriptStorage returns this same store for every instance, including the one
        /// from GetInstance.
        /// </summary>
        private static IScriptStorage scriptStorage = new AzureScriptStorage();
        Log log = new Log("Database");

        public AzureDatabaseInterface(IConnectionStringHolder connectionStringHolder) : base(connectionStringHolder)
        {
        }

        public AzureDatabaseInterface()
        {

        }

        /// <summary>
        /// The first call builds the cached instance with the parameterless constructor, so that
        /// instance has no connection-string holder.
        /// </summary>
        public static AzureDatabaseInterface GetInstance()
        {
            if (_driver != null)
            {
                return _driver;
            }
            return _driver ?? (_driver = new TorveNor.Data.ORMapper.DatabaseDrivers.AzureDatabaseInterface());
        }

        public override TorveNor.ServiceLayer.DataBaseTypeEnum DatabaseType
        {
            get { return TorveNor.ServiceLayer.DataBaseTypeEnum.AZURE; }
        }

        /// <summary>
        /// Validates the string and adds a 120-second timeout when none was given, but unlike
        /// ParseAzureConnectionString it leaves Initial Catalog in serverConnectionString. Builder
        /// errors such as an unknown keyword or a bad value come out as LoggedException, with the
        /// original as the inner exception.
        /// </summary>
        public override void ParseConnectionString(string connectionString, out string dbName, out string serverConnectionString)
        {
            try
            {
                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
                if (String.IsNullOrEmpty(sqlConnectionStringBuilder.InitialCatalog))
                {
                    throw new LoggedException("Invalid Connection String. Initial Catalog is not specified.");
                }
                // ShouldSerialize is true only when the input set the timeout itself, so an
                // explicit value, even a short one, is kept.
                if (!sqlConnectionStringBuilder.ShouldSerialize("Connection Timeout"))
                {
                    sqlConnectionStringBuilder.ConnectTimeout = 120;
                }
                dbName                   = sqlConnectionStringBuilder.InitialCatalog;
                
                serverConnectionString   = sqlConnectionStringBuilder.ConnectionString;
            }
            catch (KeyNotFoundException ex)
            {
                throw new LoggedException("error parsing connection string", ex);
            }
            catch (FormatException ex)
            {
                throw new LoggedException("error parsing connection string", ex);
            }
            catch (ArgumentException ex)
            {
                throw new LoggedException("error parsing connection string", ex);
            }
        }

        /// <summary>
        /// Example: "Server=s;Initial Catalog=Shop" gives dbName "Shop" and a server string with
        /// Server=s and Connect Timeout=120 but no catalog. Connections opened from it are not
        /// bound to the database being copied or measured.
        /// </summary>
        public  void ParseAzureConnectionString(string connectionString, out string dbName, out string serverConnectionString)
        {
            try
            {
                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
                if (String.IsNullOrEmpty(sqlConnectionStringBuilder.InitialCatalog))
                {
                    throw new LoggedException("Invalid Connection String. Initial Catalog is not specified.");
                }
                if (!sqlConnectionStringBuilder.ShouldSerialize("Connection Timeout"))
                {
                    sqlConnectionStringBuilder.ConnectTimeout = 120;
                }
                dbName = sqlConnectionStringBuilder.InitialCatalog;
                sqlConnectionStringBuilder.Remove("Initial Catalog");
                serverConnectionString = sqlConnectionStringBuilder.ConnectionString;
            }
            catch (KeyNotFoundException ex)
            {
                throw new LoggedException("error parsing connection string", ex);
            }
            catch (FormatException ex)
            {
                throw new LoggedException("error parsing connection string", ex);
            }
            catch (ArgumentException ex)
            {
                throw new LoggedException("error parsing connection string", ex);
            }
        }

        public override void RestoreDatabaseWithNewName(string connectionString, string backupFilePath, string newDatabaseName)
        {
            throw new NotImplementedException("RestoreDatabaseWithNewName is not implemented for current database driver");
        }

        /// <summary>
        /// Does nothing when newDatabaseName is empty; an empty source name never gets here because
        /// parsing throws first.
        /// </summary>
        public override void CopyDatabase(string connectionString, string newDatabaseName)
        {
            string serverConnectionString;
            string dbName;
            ParseAzureConnectionString(connectionString, out dbName, out serverConnectionString);
            if (!String.IsNullOrEmpty(dbName) && !String.IsNullOrEmpty(newDatabaseName))
            {
                using (ServerInfo database = this.GetDatabase(serverConnectionString))
                {
                    // Doubling ']' keeps each name inside its bracketed identifier, so a]b becomes
                    // [a]]b].
                    string copyDatabaseQuery = String.Format(@"CREATE DATABASE [{0}] AS COPY OF [{1}]", newDatabaseName.Replace("]", "]]"), dbName.Replace("]", "]]"));
                    database.ExecuteNonQuery(copyDatabaseQuery, 0);
                    // Waits for the copy by rereading the new database's row in sys.databases
                    // every 5 seconds. It loops while the state stays 7, the row exists and fewer
                    // than 60 reads have run, which caps the wait at about 5 minutes. Single
                    // quotes are doubled because the name sits in a string literal.
                    string dbSyncQuery = String.Format(@"declare @iState int, @sDbName varchar(50), @iDBCount int, @iDBAttemptCount int set @sDbName = '{0}' set @iState = 7 set @iDBCount = 1 set @iDBAttemptCount = 60 while (@iState = 7 AND @iDBCount > 0 AND @iDBAttemptCount > 0) begin  WAITFOR DELAY '00:00:05'  SELECT @iDBCount=count(*) FROM sys.databases WHERE name = @sDbName  SELECT @iState = state, @iDBAttemptCount = @iDBAttemptCount-1 FROM sys.databases WHERE name = @sDbName end ", newDatabaseName.Replace("'", "''"));
                    database.ExecuteNonQuery(dbSyncQuery, 0);
                }   
            }
           
        }

        
        /// <summary>
        /// Returns the first column of the first row as an int, or 0 when there is no result table
        /// or no row. A missing script throws NotImplementedException unwrapped. A value that can't
        /// be converted is wrapped in a LoggedException that names the database.
        /// </summary>
        public override int GetDatabaseSizeMb(string connectionString)
        {
            string serverConnectionString;
            string dbName;
            
            this.ParseAzureConnectionString(connectionString, out dbName, out serverConnectionString);

            using (ServerInfo database = this.GetDatabase(serverConnectionString))
            {
                string queryStr = ScriptStorage.GetDatabaseSizeScript(dbName);
                if (string.IsNullOrWhiteSpace(queryStr))
                {
                    throw new NotImplementedException("Get Database Size is not implemented for current database driver");
                }
                DataSet retVal = database.ExecuteWithResults(queryStr);
                try
                {
                    if (retVal.Tables.Count == 0)
                    {
                        return 0;
                    }
                    if (retVal.Tables[0].Rows.Count == 0)
                    {
                        return 0;
                    }
                    return Convert.ToInt32(retVal.Tables[0].Rows[0][0]);
                }
                catch (Exception ex)
                {
                    throw new LoggedException("Error getting size of database [" + dbName + "]", ex);
                }
            }
        }

        public override IScriptStorage ScriptStorage
        {
            get
            {
                return scriptStorage;
            }
        }
    }
}
