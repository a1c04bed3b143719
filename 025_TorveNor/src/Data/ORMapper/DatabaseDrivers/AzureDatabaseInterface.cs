/*
 * Azure SQL driver built on the MSSQL driver, replacing its script source, connection string
 * parsing, database copy and size lookup. SqlConnectionStringBuilder splits a connection string
 * into a database name and a server string, and adds a 120 second timeout when none is given.
 * CopyDatabase and GetDatabaseSizeMb use the variant that drops the database from that string.
 * They then run statements that name the database through a server-level ServerInfo. GetInstance
 * shares one instance, and restoring from a backup file always throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	/// <summary>
	/// Database driver for Azure SQL databases.
	/// </summary>
	internal class AzureDatabaseInterface : MSSQLDatabaseInterface
	{
		#region Constructors

	    private static AzureDatabaseInterface _driver;

	    public AzureDatabaseInterface()
	    {
	    }

	    /// <summary>
	    /// Constructor added for testing / poc purposes
	    /// </summary>
	    /// <param name="connectionStringHolder"></param>
	    public AzureDatabaseInterface(IConnectionStringHolder connectionStringHolder) : base(connectionStringHolder)
	    {
	    }
            #endregion

		public override DataBaseTypeEnum DatabaseType
		{
			get { return DataBaseTypeEnum.AZURE; }
		}

		/// <summary>
		/// Builds the shared driver with the parameterless constructor on the first call; later
		/// calls return that same object.
		/// </summary>
		public static AzureDatabaseInterface GetInstance()
		{
			if (_driver != null)
				return _driver;
			return _driver ?? (_driver = new AzureDatabaseInterface());
		}

#region ParseConnectionString
		/// <summary>
		/// Keeps Initial Catalog in the returned string, so serverConnectionString still targets
		/// the database itself. For example "Server=s;Initial Catalog=db" yields dbName "db" and a
		/// string that also carries Connect Timeout=120.
		/// </summary>
		public override void ParseConnectionString(string connectionString, out string dbName, out string serverConnectionString)
		{
            try
            {
                var cb = new SqlConnectionStringBuilder(connectionString);
                if (!cb.ContainsKey("Initial Catalog"))
                    throw new Exception("Invalid Connection String. Initial Catalog is not specified.");

                // ShouldSerialize is true only when the caller set a timeout, so an explicit value
                // is kept and a missing one becomes 120 seconds.
                if (!cb.ShouldSerialize("Connection Timeout"))
                    cb.ConnectTimeout = 120;

                dbName = cb.InitialCatalog;
                serverConnectionString = cb.ConnectionString;
            }
            catch (KeyNotFoundException krn)
            {
				// Builder parse failures are logged and rethrown as a plain Exception with the
				// original as InnerException; the two catches below do the same.
				if (log.IsErrorEnabled)
					log.Error(krn, "error parsing connection string");
	            throw new Exception("error parsing connection string", krn);
            }
            catch (FormatException fe)
            {
				if (log.IsErrorEnabled)
					log.Error(fe, "error parsing connection string");
				throw new Exception("error parsing connection string", fe);
            }
            catch (ArgumentException ae)
            {
				if (log.IsErrorEnabled)
					log.Error(ae, "error parsing connection string");
				throw new Exception("error parsing connection string", ae);
            }
		}

        /// <summary>
        /// Same parsing as ParseConnectionString, except Initial Catalog is removed after it is
        /// read. The returned string therefore opens the server's default database, which
        /// CopyDatabase and GetDatabaseSizeMb need because their statements name the database
        /// themselves.
        /// </summary>
        public void ParseAzureConnectionString(string connectionString, out string dbName, out string serverConnectionString)
        {
            try
            {
                var cb = new SqlConnectionStringBuilder(connectionString);
                if (!cb.ContainsKey("Initial Catalog"))
                    throw new Exception("Invalid Connection String. Initial Catalog is not specified.");

                if (!cb.ShouldSerialize("Connection Timeout"))
                    cb.ConnectTimeout = 120;

                dbName = cb.InitialCatalog;
                cb.Remove("Initial Catalog");
                serverConnectionString = cb.ConnectionString;
            }
            catch (KeyNotFoundException krn)
            {
                if (log.IsErrorEnabled)
                    log.Error(krn, "error parsing connection string");
                throw new Exception("error parsing connection string", krn);
            }
            catch (FormatException fe)
            {
                if (log.IsErrorEnabled)
                    log.Error(fe, "error parsing connection string");
                throw new Exception("error parsing connection string", fe);
            }
            catch (ArgumentException ae)
            {
                if (log.IsErrorEnabled)
                    log.Error(ae, "error parsing connection string");
                throw new Exception("error parsing connection string", ae);
            }
        }
#endregion
        private Log log = new Log("Database");

        public override void RestoreDatabaseWithNewName(string connectionString, string backupFilePath, string newDatabaseName)
        {
            throw new NotImplementedException("RestoreDatabaseWithNewName is not implemented for current database driver");
        }

        public override void CopyDatabase(string connectionString, string newDatabaseName)
        {
            string serverConnectionString;
            string databaseName;
            ParseAzureConnectionString(connectionString, out databaseName, out serverConnectionString);

            // When either name is null or empty nothing runs and the method returns without error.
            if (!string.IsNullOrEmpty(databaseName) && !string.IsNullOrEmpty(newDatabaseName))
            {
                using (ServerInfo serverInfo = GetDatabase(serverConnectionString))
                {
                    // Closing brackets are doubled so each name stays one bracketed identifier,
                    // e.g. "a]b" becomes [a]]b].
                    string command = string.Format("CREATE DATABASE [{0}] AS COPY OF [{1}]", newDatabaseName.Replace("]", "]]"), databaseName.Replace("]", "]]"));

                    serverInfo.ExecuteNonQuery(command, 0);

                    // wait till database will be ready for using
                    string checkDatabaseIsAvailableCommand =
                        String.Format(@"declare @iState int, @sDbName varchar(50), @iDBCount int, @iDBAttemptCount int set @sDbName = '{0}' set @iState = 7 set @iDBCount = 1 set @iDBAttemptCount = 60 while (@iState = 7 AND @iDBCount > 0 AND @iDBAttemptCount > 0) begin  WAITFOR DELAY '00:00:05'  SELECT @iDBCount=count(*) FROM sys.databases WHERE name = @sDbName  SELECT @iState = state, @iDBAttemptCount = @iDBAttemptCount-1 FROM sys.databases WHERE name = @sDbName end ", 
                            newDatabaseName.Replace("'", "''"));

                    // Blocks after the copy starts. The batch sleeps 5 seconds per pass and stops
                    // when the database row is gone, its state is no longer 7, or 60 passes (about
                    // 300 seconds) are used. Single quotes in the name are doubled because it sits
                    // in a string literal.
                    serverInfo.ExecuteNonQuery(checkDatabaseIsAvailableCommand, 0);
                }
            }
        }

        /// <summary>
        /// A first cell of 2048 returns 2048; a result with no table or no rows returns 0.
        /// </summary>
        public override int GetDatabaseSizeMb(string connectionString)
        {
            string dbName;
            string serverConnectionString;

            ParseAzureConnectionString(connectionString, out dbName, out serverConnectionString);

            using (ServerInfo serverInfo = GetDatabase(serverConnectionString))
            {
                var cmd = ScriptStorage.GetDatabaseSizeScript(dbName);
                // A storage that yields an empty script is reported as NotImplementedException.
                if (string.IsNullOrWhiteSpace(cmd))
                    throw new NotImplementedException("Get Database Size is not implemented for current database driver");

                DataSet ds = serverInfo.ExecuteWithResults(cmd);
                try
                {
                    return
                        ds.Tables.Count == 0
                            ? 0
                            : ds.Tables[0].Rows.Count != 0
                                ? Convert.ToInt32(ds.Tables[0].Rows[0][0])
                                : 0;
                }
                catch (Exception e)
                {
                    // Conversion errors, such as a null or non-numeric first cell, are logged with
                    // the database name and rethrown unchanged.
                    log.Error(e, "Error getting size of database [" + dbName + "]");
                    throw;
                }
            }
        }
        /// <summary>
        /// One static AzureScriptStorage is shared by all instances. Because the ScriptStorage
        /// property is overridden, calls through the base type's virtual property also get the
        /// Azure scripts.
        /// </summary>
        private static IScriptStorage scriptStorage = new AzureScriptStorage();
        public override IScriptStorage ScriptStorage { get { return scriptStorage; } }
	}
}
