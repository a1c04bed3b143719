/*
 * Makes sure the application's database exists at system boot and creates it when it is missing.
 * Initialize chooses the Postgres or SQL Server path from the configured database type. Each path
 * connects to the server without the target database, runs the driver's existence-check script,
 * and runs the driver's create script when the check finds nothing. Initialize runs the driver's
 * post-create script only when a path reports that it created the database. The SQL Server path
 * can fall back to the secondary connection string by replacing Settings.InstanceSettings, so the
 * post-create script then runs against that string too.
 */
using System;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using System.Data;
using System.Data.Common;
using System.Data.Sql;
using System.Data.SqlClient;
using Npgsql;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System.Threading;

namespace RenroNix
{
    public class EnforceDBExists : IBootInitializable
    {
        /// <summary>
        /// Used by the SQL Server path, the connection helpers and CreateDatabase; the Postgres
        /// path's own messages and the post-create stage log through LogConstants.
        /// </summary>
        TorveNor.Log log = new TorveNor.Log("BootInitialization");

        public void Initialize()
        {
            // When this settings flag is set, no connection is made and no script runs.
            if (Settings.GetSettings().SkipEnforceDBExistsStep) return;

            // The driver comes from the configured type and the primary connection string, and
            // every helper below receives it. It supplies the check, create and post-create
            // scripts.
            IORMDatabaseInterface dbDriver = DatabaseDriversInfo.GetDriver(Settings.GetSettings().DataBaseType, Settings.InstanceSettings.DatabaseConnectString, null);
            bool isNewDatabase = false;

            // Any type other than POSTGRES takes the SQL Server path, but that path strips the
            // database name only when the type is MSSQL.
            if (Settings.GetSettings().DataBaseType == DataBaseTypeEnum.POSTGRES)
            {
                isNewDatabase = EnforcePostgresServerExists(dbDriver);
            }
            else
            {
                isNewDatabase = EnforceSQLServerExists(dbDriver);
            }

            // Nothing below runs for a database that already existed, so the post-create script
            // runs only on the boot that created it.
            if (isNewDatabase)
            {
                LogConstants.SYSTEM.Warn("Pause 3 seconds.");
                Thread.Sleep(3000);

                LogConstants.SYSTEM.Warn("Creating init scripts because database is brand new.");
                // Creation ends here for drivers that don't implement IRunScriptAfterCreate, and
                // for a null or empty script.
                if (dbDriver is IRunScriptAfterCreate)
                {
                    var script = ((IRunScriptAfterCreate)dbDriver).GetScriptToRun();

                    if (!string.IsNullOrEmpty(script))
                    {
                        try
                        {
                            LogConstants.SYSTEM.Warn($"We have init scripts that we need to run now.");
                            // This connection uses the full connection string, database name
                            // included, read again from Settings.InstanceSettings, so it targets
                            // the secondary database after a fallback in OpenDatabaseConnection.
                            using (var connection = dbDriver.CreateConnection(Settings.InstanceSettings.DatabaseConnectString))
                            {
                                LogConstants.SYSTEM.Warn("opening connection.");
                                connection.Open();
                                var cmd = connection.CreateCommand();
                                cmd.CommandText = script;
                                cmd.CommandType = CommandType.Text;
                                LogConstants.SYSTEM.Warn("Command: {0}", script);
                                // A failing script is logged and not rethrown, so boot continues.
                                try
                                {
                                    cmd.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    LogConstants.SYSTEM.Error(ex, "Could not run post initialization scripts for this database on create.  Problem creating database.");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures creating or opening the connection are logged as a warning
                            // rather than thrown.
                            LogConstants.SYSTEM.Warn("Exception prevented startup process: {0}", ex.ToString());
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns true only when this call created the database; it returns false when the
        /// database exists or the server could not be reached or checked.
        /// </summary>
        private bool EnforcePostgresServerExists(IORMDatabaseInterface dbDriver)
        {
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder(Settings.InstanceSettings.DatabaseConnectString);
            var dbName = builder.Database;
            // connect to the server's maintenance database to see if the server exists (without a
            // database name Npgsql would take the one named after the user, which may not exist).
            builder.Database = "postgres";

            using (var conn = new NpgsqlConnection(builder.ConnectionString))
            {
                // This flag is set just before creating, and the outer exception filter reads it.
                // Errors while opening or checking are logged and give false, while a failed
                // create leaves as the wrapped exception.
                bool creating = false;
                try
                {
                    LogConstants.BOOT_INIT.Error("Opening connection and testing to see if "+dbName+ " exists.");
                    conn.Open();
                    // IsDatabaseExists swallows its own errors and answers false, so a failing
                    // check leads straight into a create attempt.
                    var exists = IsDatabaseExists(dbDriver, conn, dbName);
                    LogConstants.BOOT_INIT.Error($"{dbName} exists = {exists}");
                    if (!exists)
                    {

                        LogConstants.BOOT_INIT.Error("Database does not exist and needs to be created using the credentials on the connection string.");
                        try
                        {
                            creating = true;
                            CreateDatabase(dbDriver, conn, dbName);
                            return true;
                        }
                        catch (Exception ex)
                        {
                            LogConstants.BOOT_INIT.Error(ex, "Error creating postgres database named '"+dbName+ "'");
                            throw new Exception("Error creating "+dbName+" in postgres database.", ex);
                        }
                    }
                }
                catch (Exception ex) when (!creating)
                {
                    LogConstants.BOOT_INIT.Error(ex, "Cannot open a connection to create a database in postgres.");
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when this call created the database. Unlike the Postgres path, a
        /// connection that can't be opened even with the secondary string throws out of here. The
        /// connection is closed on both branches.
        /// </summary>
        private bool EnforceSQLServerExists(IORMDatabaseInterface dbDriver)
        {
            string dbName;
            IDbConnection conn = OpenDatabaseConnection(dbDriver, out dbName);

            log.Debug("db name : " + dbName);
            if (!IsDatabaseExists(dbDriver, conn, dbName))
            {
                try
                {
                    CreateDatabase(dbDriver, conn, dbName);
                    return true;
                }
                catch (Exception ex)
                {
                    log.Error(ex, "error enforcing database  '" + dbName + "' existance");
                    throw new Exception("error enforcing database  '" + dbName + "' existance", ex);
                }
                finally
                {
                    // This closes the connection whether creation succeeds or throws; the else
                    // branch closes it when no creation was needed.
                    CloseDatabaseConnection(conn);
                }
            }
            else
            {
                CloseDatabaseConnection(conn);
            }
            return false;
        }


        /// <summary>
        /// Opens database connection, and if it fails, try backup database connection
        /// </summary>
        /// <returns></returns>
        private IDbConnection OpenDatabaseConnection(IORMDatabaseInterface dbDriver, out string dbName)
        {
            IDbConnection conn = null;
            string connectString;
            dbDriver.ParseConnectionString(Settings.InstanceSettings.DatabaseConnectString,out dbName, out connectString);
            
            // For MSSQL the database keyword is removed, so the connection uses the login's
            // default database and can run the check and create even when the target doesn't exist
            // yet.
            if(Settings.GetSettings().DataBaseType == DataBaseTypeEnum.MSSQL)
            {
                dbDriver.ParseConnectionString(Settings.InstanceSettings.DatabaseConnectString, out dbName, out connectString);
                var bd = new SqlConnectionStringBuilder(connectString);
                bd.Remove("database");
                connectString = bd.ConnectionString;
            }
            conn = dbDriver.CreateConnection(connectString);
            try
            {
                conn.Open();
            }
            catch (Exception exception)
            {
                log.Debug(exception.Message);

                // If the open fails, new instance settings are built around the secondary
                // connection string, keeping the current instance id and endpoints port. They then
                // replace Settings.InstanceSettings for every later reader.
                InstanceParameters instanceParams = new InstanceParameters(Settings.InstanceSettings.AppDomainName, Settings.InstanceSettings.BaseDirectory, Settings.GetSettings().GetSecondaryDatabaseConnectionString(), Settings.InstanceSettings.TypeOfInstance, Settings.GetSettings().VirtualDirectoryName, -1);
                instanceParams.InstanceId = Settings.InstanceSettings.InstanceId;
                instanceParams.BaseEndpointsPort = Settings.InstanceSettings.BaseEndpointsPort;

                log.Warn("Replace Instance Settings with Backup Database");
                Settings.InstanceSettings = instanceParams;

                OrmConnectionStringHolder.GetInstance().SwitchToRecoveryMode();

                // call ParseConnectionString once again
                dbDriver.ParseConnectionString(Settings.InstanceSettings.DatabaseConnectString, out dbName, out connectString);
                log.Debug("db name : " + dbName);
                conn = dbDriver.CreateConnection(connectString);
                // There is no further fallback; if this open fails, the exception leaves both this
                // method and EnforceSQLServerExists.
                conn.Open();
            }
            return conn;
        }


        /// <summary>
        /// Runs the driver's check script and reads its scalar as a count of matching databases. An
        /// empty script, a null result, zero, or any exception (logged at debug level) all give
        /// false.
        /// </summary>
        private bool IsDatabaseExists(IORMDatabaseInterface dbDriver, IDbConnection conn, string dbName)
        {
            bool result = false;
            string scriptExists = dbDriver.ScriptStorage.GetCheckDataBaseScript(dbName);
            if (!string.IsNullOrEmpty(scriptExists))
            {
                try
                {
                    IDbCommand cmdExists = conn.CreateCommand();
                    cmdExists.CommandType = CommandType.Text;
                    cmdExists.CommandText = scriptExists;

                    LogConstants.BOOT_INIT.Debug("Using Exists Script: " + scriptExists);
                    var objects = cmdExists.ExecuteScalar();
                    int countOfDB = 0;
                    if (objects != null)
                    {
                        // A long result is narrowed to int. A count too large for int, such as
                        // 3000000000, raises OverflowException and is taken as 1, so it still
                        // counts as existing. Any other type is cast straight to int, and a value
                        // that isn't an int lands in the catch below as false.
                        if (objects is long)
                        {
                            try
                            {
                                countOfDB = (int)Convert.ToInt32(objects);
                            }
                            catch (System.OverflowException)
                            {
                                countOfDB = 1;
                            }
                        }
                        else
                        {
                            countOfDB = (int)objects;
                        }
                        if (countOfDB > 0)
                        {
                            result = true;
                            LogConstants.BOOT_INIT.Debug("Database already exists.");
                        }
                        else
                        {
                            LogConstants.BOOT_INIT.Debug("Database does not exist, no rows returned.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogConstants.BOOT_INIT.Debug(ex.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Runs the driver's create script on the caller's open connection with a 120-second
        /// timeout. An empty script does nothing; a failing command propagates to the caller.
        /// </summary>
        private void CreateDatabase(IORMDatabaseInterface dbDriver, IDbConnection conn, string dbName)
        {
            string scriptCreate = dbDriver.ScriptStorage.GetCreateDataBaseScript(dbName);
            if (!string.IsNullOrEmpty(scriptCreate))
            {
                try
                {
                    IDbCommand cmdCreate = conn.CreateCommand();
                    cmdCreate.CommandType = CommandType.Text;
                    cmdCreate.CommandText = scriptCreate;
                    cmdCreate.CommandTimeout = 120; //secs
                    log.Debug("enforcing database '" + dbName + "' existance");
                    cmdCreate.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Closes only an open connection and logs close errors instead of throwing, so a close
        /// error never replaces an exception already leaving EnforceSQLServerExists.
        /// </summary>
        private void CloseDatabaseConnection(IDbConnection conn)
        {
            if (conn.State == ConnectionState.Open)
            {
                try
                {
                    conn.Close();
                }
                catch (Exception ex)
                {
                    log.Error(ex, "error closing connection");
                }
            }
        }
        public int Ordinal
        {
            get
            {
                return 200;
            }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new[] { InitializableHost.Control, InitializableHost.User, InitializableHost.Unmanaged };
            }
        }

        public InitializablePhase Phase
        {
            get
            {
                return InitializablePhase.SystemBoot;
            }
        }

        public string Name
        {
            get
            {
                return "Enforce Database Exists";
            }
        }
    }
}
