/*
 * Builds a support report from the server's data and mails it, mails support tickets, and runs the
 * health checks for folders and the database. Both mail paths read the support address from the
 * support chat settings at call time and stop when it is empty. The folder and database checks
 * time their work with a stopwatch. They record failures in the returned object instead of
 * throwing. They share one static outage end time. While that time lies in the future, both checks
 * report "Simulated outage" without touching the disk or the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.DeploymentImage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Notification;

namespace TorveNor.ServiceLayer.Services.Support
{
    /// <summary>
    /// Gathers the server's support data and mails it to the support address of the support chat
    /// settings, and checks the health of the database and of the server's folders for the health
    /// page (which a simulated outage can make report a failure for a while).
    /// </summary>
    public class SupportService : AuthenticatedService
    {
        /// <summary>
        /// Shared by all instances; used for the missing-address warning, drive read failures and
        /// database check failures.
        /// </summary>
        private static Log log = new Log("Support Service");
        /// <summary>
        /// Static, so an outage set through any instance affects every health check; null means no
        /// outage has been set or it was cancelled.
        /// </summary>
        private static DateTime? simulatedOutageEnd;

        public static SupportService Instance
        {
            // The factory passed to ServicesHolder builds a plain SupportService with no
            // arguments.
            get { return ServicesHolder.GetService<SupportService>(() => new SupportService()); }
        }

        /// <summary>
        /// The server, its memory and its installed modules.
        /// </summary>
        public static SupportData GetSupportDataFromServer()
        {
            return BaseDeploymentImageService.GetSupportDataFromServer();
        }

        public void SendSupportData()
        {
            // With null info the mail body starts directly with the server lines.
            SendSupportDataWithSpecificInfo(null);
        }

        /// <summary>
        /// Mails the support data, with the given text above it, to the support address; without
        /// an address nothing is sent.
        /// </summary>
        public void SendSupportDataWithSpecificInfo(string specificInfo)
        {
            string supportAddress = ModuleSettingsAccessor<SupportChatSettings>.GetSettings().SupportEmailAdress;
            if (string.IsNullOrEmpty(supportAddress))
            {
                // Unlike SubmitSupportTicket, this path logs a warning instead of returning a
                // result, so callers cannot tell whether a mail went out.
                log.Warn("No support email address is set in the support chat settings, so the support data was not sent.");
                return;
            }
            SupportData data = GetSupportDataFromServer();
            StringBuilder body = new StringBuilder();
            if (!string.IsNullOrEmpty(specificInfo))
            {
                // The caller's text goes first, followed by two HTML breaks, and is inserted as
                // given.
                body.Append(specificInfo).Append("<br/><br/>");
            }
            body.AppendFormat("Server: {0}<br/>", data.ServerName);
            body.AppendFormat("OS: {0}<br/>", data.OSVersion);
            body.AppendFormat("Processors: {0}<br/>", data.ProcessorCount);
            body.AppendFormat("Used memory: {0} MB<br/>", data.UsedMemory);
            body.AppendFormat("Portal version: {0}<br/>", data.PortalVersion);
            // One line per installed module, in the order the support data lists them.
            foreach (SupportModuleData module in data.Modules)
            {
                body.AppendFormat("Module {0} {1}, built by {2} on {3}<br/>", module.ModuleName, module.ModuleVersion, module.BuiltBy, module.BuiltOn);
            }
            // The support address is passed as both address arguments, and the subject names the
            // server, e.g. "Support data from WEB01".
            MailHelper.SendHtmlMail(supportAddress, supportAddress, "Support data from " + data.ServerName, body.ToString(), null);
        }

        /// <summary>
        /// Mails the ticket to the support address; false when there is none.
        /// </summary>
        public bool SubmitSupportTicket(SupportChatTicket supportChatTicket)
        {
            string supportAddress = ModuleSettingsAccessor<SupportChatSettings>.GetSettings().SupportEmailAdress;
            // Returns false without logging for a missing address or a null ticket; true only
            // means the send call returned without throwing.
            if (string.IsNullOrEmpty(supportAddress) || supportChatTicket == null)
            {
                return false;
            }
            string body = string.Format("From: {0}<br/>Channel: {1}<br/><br/>{2}", supportChatTicket.Email, supportChatTicket.ChannelId, supportChatTicket.Message);
            MailHelper.SendHtmlMail(supportAddress, supportAddress, supportChatTicket.Subject, body, null);
            return true;
        }

        #region Health
        /// <summary>
        /// Writes, reads and deletes a probe file in each folder the server works in.
        /// </summary>
        public FSHealthCheckData GetFSHealth()
        {
            Settings settings = Settings.GetSettings();
            List<KeyValuePair<string, string>> folders = new List<KeyValuePair<string, string>>();
            // The base directory is only checked when instance settings exist.
            if (Settings.InstanceSettings != null)
            {
                folders.Add(new KeyValuePair<string, string>("Base Directory", Settings.InstanceSettings.BaseDirectory));
            }
            folders.Add(new KeyValuePair<string, string>("File Storage", settings.FileStorageLocation));
            folders.Add(new KeyValuePair<string, string>("Logs", settings.LogsDirectory));
            // Folders are checked in this order: base directory, file storage, logs, then the
            // system temp path.
            folders.Add(new KeyValuePair<string, string>("Temp", Path.GetTempPath()));

            List<FSUnitHealth> result = new List<FSUnitHealth>();
            foreach (KeyValuePair<string, string> folder in folders)
            {
                // A folder whose path is null or empty is left out of the result entirely, so the
                // array can hold fewer than four entries.
                if (!string.IsNullOrEmpty(folder.Value))
                {
                    result.Add(CheckFolder(folder.Key, folder.Value));
                }
            }
            return new FSHealthCheckData { FSHealth = result.ToArray() };
        }

        private static FSUnitHealth CheckFolder(string name, string path)
        {
            FSUnitHealth health = new FSUnitHealth { Name = name, Path = path, Exists = Directory.Exists(path) };
            // A missing folder always reports that it does not exist, even during a simulated
            // outage. In both early cases no probe is written, and no timing or drive figures are
            // set.
            if (!health.Exists || IsSimulatedOutageRunning())
            {
                health.Error = health.Exists ? "Simulated outage" : "The folder does not exist.";
                return health;
            }
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                // A fresh GUID in "N" form, 32 hex digits, gives each probe its own name, so
                // checks running at the same time never touch each other's file.
                string probe = Path.Combine(path, "healthcheck_" + Guid.NewGuid().ToString("N") + ".tmp");
                byte[] contents = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("o"));
                File.WriteAllBytes(probe, contents);
                // CanWrite is true only when the bytes read back match the written length. If the
                // delete then throws, CanWrite stays true while Error is also set.
                health.CanWrite = File.ReadAllBytes(probe).Length == contents.Length;
                File.Delete(probe);
            }
            catch (Exception ex)
            {
                health.Error = ex.Message;
            }
            // The time covers the write, read and delete, and is recorded even when one of them
            // failed.
            health.ResponseTimeMs = watch.ElapsedMilliseconds;
            try
            {
                // The drive is found from the root of the folder's full path, so a relative
                // setting is resolved against the current directory first.
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
                // Integer division truncates, e.g. 5,368,709,120 bytes of free space gives 5120
                // MB. If reading the drive fails, both sizes stay unset and only a warning is
                // logged.
                health.FreeSpaceMb = drive.AvailableFreeSpace / 1024 / 1024;
                health.TotalSpaceMb = drive.TotalSize / 1024 / 1024;
            }
            catch (Exception ex)
            {
                log.Warn(ex, "Could not read the drive of " + path);
            }
            return health;
        }

        /// <summary>
        /// Connects to the platform's database and counts the rows of each of its tables.
        /// </summary>
        public DatabaseHealthCheckData GetDBHealth()
        {
            DatabaseHealthCheckData health = new DatabaseHealthCheckData();
            // During an outage the method returns before connecting, so CanConnect and
            // ResponseTimeMs are left untouched.
            if (IsSimulatedOutageRunning())
            {
                health.Error = "Simulated outage";
                return health;
            }
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                var driver = DynamicORM.DatabaseDriver;
                string connectionString = DynamicORM.ConnectionString;
                List<DatabaseHealthTableData> tables = new List<DatabaseHealthTableData>();
                using (IDbConnection connection = driver.CreateConnection(connectionString))
                {
                    connection.Open();
                    // Set right after opening, so a failure in a later row count leaves CanConnect
                    // true while Error is also set.
                    health.CanConnect = true;
                    foreach (var table in driver.GetTables(connectionString))
                    {
                        using (IDbCommand command = connection.CreateCommand())
                        {
                            // Schema and table names each go through the driver's GetSafeTableName
                            // before being joined with a dot; a table without a schema uses its
                            // name alone.
                            string tableName = string.IsNullOrEmpty(table.SchemaName)
                                ? driver.GetSafeTableName(table.TableName, true)
                                : driver.GetSafeTableName(table.SchemaName, true) + "." + driver.GetSafeTableName(table.TableName, true);
                            command.CommandText = "SELECT COUNT(*) FROM " + tableName;
                            // Convert.ToInt64 takes the scalar whatever numeric type the driver
                            // returns for COUNT(*).
                            tables.Add(new DatabaseHealthTableData { SchemaName = table.SchemaName, TableName = table.TableName, RowCount = Convert.ToInt64(command.ExecuteScalar()) });
                        }
                    }
                }
                // Reached only when every count succeeded; any exception leaves TableData and
                // DatabaseSizeMb unset.
                health.TableData = tables.ToArray();
                health.DatabaseSizeMb = driver.GetDatabaseSizeMb(connectionString);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Database health check failed");
                health.Error = ex.Message;
            }
            // Recorded on success and on failure, covering the connect and all counts.
            health.ResponseTimeMs = watch.ElapsedMilliseconds;
            return health;
        }

        /// <summary>
        /// For the given number of seconds the health checks report a failure.
        /// </summary>
        public void SimulateOutageOnHealthCheckPage(AbstractUserContext userContext, int seconds)
        {
            // The end is measured from now in UTC. Zero or negative seconds give an end that has
            // already passed, so no outage starts; a new call replaces any running outage.
            simulatedOutageEnd = DateTime.UtcNow.AddSeconds(seconds);
        }

        public void CancelSimulatedOutageOnHealthCheck()
        {
            simulatedOutageEnd = null;
        }

        public bool IsSimulatedOutageActive()
        {
            return IsSimulatedOutageRunning();
        }

        private static bool IsSimulatedOutageRunning()
        {
            // The static is read once into a local, so HasValue and Value see the same value even
            // if the outage is cancelled between the two checks.
            DateTime? end = simulatedOutageEnd;
            return end.HasValue && end.Value > DateTime.UtcNow;
        }
        #endregion
    }
}
