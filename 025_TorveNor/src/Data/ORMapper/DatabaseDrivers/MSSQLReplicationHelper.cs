/*
 * Checks whether a SQL Server database takes part in a transactional publication and, when it
 * does, adds articles to or drops them from that publication after waiting for its snapshot agent
 * job to reach status 4. One static nullable flag is shared by every caller: null means not
 * checked yet, false means replication is off, and true means the database is published and the
 * publication exists. CheckPublication and DoesReplicationUse set the flag, and TurnOffReplication
 * forces it to false. Once it is false, the checks return at once. Every query goes through a
 * ServerInfo whose connection GetDatabase opens.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// All state lives in static fields, so one flag and one publication name serve the whole
    /// process.
    /// </summary>
    public class MSSQLReplicationHelper
    {
        private static readonly Log log = new Log("MSSQLReplicationHelper");

        private static string _publicationName;
        /// <summary>
        /// Null until a check runs. A check that finds no publication name, an unpublished database
        /// or an unknown publication leaves it false, and false makes every later check and article
        /// change skip its work.
        /// </summary>
        private static bool? _isTransactionPublication;
        public static string PublicationName
        {
            get
            {
                return _publicationName;
            }
        }
        /// <summary>
        /// After this call, both public checks return early and AddArticle and DropArticle return
        /// without touching the publication.
        /// </summary>
        public static void TurnOffReplication()
        {
            _isTransactionPublication = false;
        }
        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' T-SQL literal; for example,
        /// it's becomes it''s. Null stays null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Wraps the opened connection in DBConnectionLoggin and returns it in a ServerInfo
        /// together with a DBAdapterLoggin adapter. The Server property receives the connection's
        /// database name.
        /// </summary>
        private static ServerInfo GetDatabase(string connectionString)
        {
            // The connection is opened here and stored in the result. The callers in this class
            // close it after use.
            IDbConnection connectionTemp = new DBConnectionLoggin(new SqlConnection(connectionString));
            connectionTemp.Open();

            var result = new ServerInfo()
            {
                ServerConnection =  connectionTemp,
                Server = connectionTemp.Database
            };
            IDataAdapter dataAdapter = new DBAdapterLoggin(new SqlDataAdapter());
            result.Database = dataAdapter;
            return result;
        }
        public static void CheckPublication(string connectionString, string publicationName)
        {
            // A false flag, whether from TurnOffReplication or from an earlier failed or empty
            // check, skips the check without opening a connection. Null or true runs it again.
            if (_isTransactionPublication != null && !_isTransactionPublication.Value) return;
            ServerInfo server = GetDatabase(connectionString);
            try
            {
                CheckPublication(server, publicationName);
            }
            finally
            {
                // The connection opened by GetDatabase is closed here, even when the check throws.
                server.Dispose();
            }
        }
        public static void CheckTextReplSize(string connectionString)
        {
            // Same short-circuit as CheckPublication: with replication off, the server setting is
            // not read.
            if (_isTransactionPublication != null && !_isTransactionPublication.Value) return;
            ServerInfo server = GetDatabase(connectionString);
            DataSet ds;
            try
            {
                ds = server.ExecuteWithResults("EXEC sp_configure 'max text repl size' ");
            }
            finally
            {
                server.Dispose();
            }

            // run_value is read after disposal because the DataSet already holds the result. Since
            // size is an int, only -1 and Int32.MaxValue pass; any other value, for example 65536,
            // throws.
            int size = (int)ds.Tables[0].Rows[0]["run_value"];
            if (size != -1 && size < Int32.MaxValue)
                throw new Exception("You have to set 'max text replication size' value to maximum.");
        }
        /// <summary>
        /// Validates in order. An empty name turns replication off without error. Otherwise the
        /// database must be listed in sys.databases with is_published = 1, and the publication must
        /// exist in SysPublications. Each failure logs, leaves the flag false and throws, so the
        /// caller sees the exception while later calls skip replication.
        /// </summary>
        private static void CheckPublication(ServerInfo publisher, string publicationName)
        {
            if (String.IsNullOrEmpty(publicationName))
            {
                _isTransactionPublication = false;
                return;
            }
            // A query error inside IsTransactionPublishedDatabase also yields false, so it is
            // reported as a database that is not enabled for publication.
            _isTransactionPublication = IsTransactionPublishedDatabase(publisher);
            if(!_isTransactionPublication.Value)
            {
                log.Error($"Database {publisher.ServerConnection.Database} is not enabled for publication");
                throw new Exception($"Database {publisher.ServerConnection.Database} is not enabled for publication");
            }
            bool result = DoesPublicationExist(publisher, publicationName);
            if(!result)
            {
                _isTransactionPublication = false;
                log.Error($"The name of publication {publicationName} does not exist");
                throw new Exception($"The name of publication {publicationName} does not exist");
            }
            _isTransactionPublication = true;
        }
        /// <summary>
        /// Runs the check lazily the first time, using PublicationName; when that name is null or
        /// empty, the flag becomes false and replication is skipped. An exception from the check
        /// propagates into AddArticle or DropArticle.
        /// </summary>
        private static bool DoesReplicationUse(ServerInfo publisher)
        {
            if (_isTransactionPublication == null)
                CheckPublication(publisher, PublicationName);
            return _isTransactionPublication != null && _isTransactionPublication.Value;
        }
        /// <summary>
        /// Waits for the snapshot agent job, adds the object named articleName as an article with
        /// the same source object, then starts the snapshot agent. Every failure, including the
        /// wait running out, is logged and swallowed, so the caller continues without the article.
        /// </summary>
        public static void AddArticle(ServerInfo publisher, string articleName)
        {
            try
            {
                if (!DoesReplicationUse(publisher)) return;
                String snapshotAgentName = GetSnapshotAgentName(publisher, PublicationName);
                int status = GetAgetStatus(publisher, snapshotAgentName);
               
                // Polls the job every 3 seconds. counter starts at 1 and rises after each sleep,
                // so after 100 rounds (about 300 seconds) it is 101 and the method throws. A
                // status query that fails returns 0, which keeps the loop waiting.
                int counter = 1;
                while (status != 4 && counter <= 100)
                {
                    Thread.Sleep(3000);
                    status = GetAgetStatus(publisher, snapshotAgentName);
                    log.Warn("Waiting for finished job agent snapshot");
                    counter++;
                }
                if (counter > 100) throw new Exception("Can not add new article to publication " + PublicationName);

                // @force_invalidate_snapshot = 1 lets the article be added even though it makes
                // the existing snapshot invalid; RunSnapshotAgent then starts a new one.
                String script = String.Format("exec sp_addarticle @publication = {0}, @article = {1}, @source_object = {1}, @force_invalidate_snapshot = 1, @schema_option = 0x00000000080351DF", PublicationName, articleName);
                publisher.ExecuteNonQuery(script);
                RunSnapshotAgent(publisher, PublicationName);
            }
            catch (Exception ex)
            {
                log.Warn("The article {0} was not added to publication {1}. You have to add it manualy.", articleName, PublicationName );
                log.Error(ex);
            }
        }
        /// <summary>
        /// Uses the same wait as AddArticle, then removes the subscriptions to the article before
        /// dropping the article itself. Unlike AddArticle, a failure is logged and rethrown, and no
        /// new snapshot is started.
        /// </summary>
        public static void DropArticle(ServerInfo publisher, string articleName)
        {
            try
            {
                if (!DoesReplicationUse(publisher)) return;
                String snapshotAgentName = GetSnapshotAgentName(publisher, PublicationName);
                int status = GetAgetStatus(publisher, snapshotAgentName);

                int counter = 1;
                while (status != 4 && counter <= 100)
                {
                    Thread.Sleep(3000);
                    status = GetAgetStatus(publisher, snapshotAgentName);
                    log.Warn("Waiting for finished job agent snapshot");
                    counter++;
                }
                if (counter > 100) throw new Exception("Can not drop article from publication " + PublicationName);

                String script = String.Format("exec sp_dropsubscription @publication = {0}, @article = {1}, @subscriber =  N'all'", PublicationName, articleName);
                publisher.ExecuteNonQuery(script);
                script = String.Format("exec sp_droparticle @publication = {0}, @article = {1}, @force_invalidate_snapshot = 1", PublicationName, articleName);
                publisher.ExecuteNonQuery(script);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
        }
        private static void RunSnapshotAgent(ServerInfo publisher, string publicationName)
        {
            try
            {
                
                // Errors are only logged, so a failed snapshot start neither undoes nor fails the
                // AddArticle call.
                string spCall = String.Format(" exec sp_startpublication_snapshot  @publication =  '{0}' ", EscapeLiteral(publicationName));
                publisher.ExecuteNonQuery(spCall,-1);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }
        private static bool IsTransactionPublishedDatabase(ServerInfo publisher)
        {
            try
            {
                // Any returned row means the connection's current database is marked as published;
                // a query error counts as not published.
                string script = String.Format("SELECT * FROM sys.databases WHERE is_published = 1 and name  = '{0}' ", EscapeLiteral(publisher.ServerConnection.Database));
                DataSet published = publisher.ExecuteWithResults(script);
                return published.Tables[0].Rows.Count > 0;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }
        }
        private static bool DoesPublicationExist(ServerInfo publisher, string publicationName)
        {
            try
            {
                // A row with this name in SysPublications of the current database means the
                // publication exists; errors count as absent.
                string script = String.Format("Select * From SysPublications where name ='{0}' ", EscapeLiteral(publicationName));
                DataSet published = publisher.ExecuteWithResults(script);
                return published.Tables[0].Rows.Count > 0;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }
        }
        private static string GetSnapshotAgentName(ServerInfo publisher, string publicationName)
        {
            try
            {
                // Takes the name from the first matching row of MSsnapshot_agents in the
                // distribution database. An error, including finding no row, is logged and gives
                // an empty name.
                string script = String.Format("select name from distribution.dbo.MSsnapshot_agents where publication = '{0}' ", EscapeLiteral(publicationName));
                DataSet snapshotAgentName = publisher.ExecuteWithResults(script);

                var result = snapshotAgentName.Tables[0].Rows[0]["name"];
                return result as String;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return "";
            }
        }
        /// <summary>
        /// Reads current_execution_status from the first row that sp_help_job returns. Null, DBNull
        /// or any error gives 0, so callers keep polling.
        /// </summary>
        private static int GetAgetStatus(ServerInfo publisher, string jobName)
        {
            try
            {
                string script = String.Format("EXEC msdb.dbo.sp_help_job  @job_name = '{0}' ", EscapeLiteral(jobName));
                DataSet status = publisher.ExecuteWithResults(script);
                var result = status.Tables[0].Rows[0]["current_execution_status"];
                return (result != null && result != DBNull.Value) ? (int)Convert.ChangeType(result, typeof(int)) : 0;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return 0;
            }
        }

    }
}
