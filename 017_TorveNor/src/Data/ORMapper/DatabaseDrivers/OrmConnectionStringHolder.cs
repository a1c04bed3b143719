/*
 * Holds the ORM's single connection-string source and manages failover to a secondary database.
 * Strings come from per-instance settings when they exist, otherwise from the global settings;
 * instance settings also decide where the failover marker file lives. SwitchToRecoveryMode drives
 * failover: it switches the settings to the backup string, writes a marker file describing both
 * connections without passwords, notifies administrators and, on the MSSQL driver, turns off
 * replication. IsDisasterRecoveryMode only checks whether that marker file exists, so recovery
 * mode lasts until someone deletes it.
 */
using System;
using System.Data.Common;
using System.IO;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class OrmConnectionStringHolder : IConnectionStringHolder
    {

        /// <summary>
        /// Shared instance, created on the first GetInstance call; the private constructor leaves
        /// GetInstance as the only way to get one.
        /// </summary>
        private static OrmConnectionStringHolder _holder;
        /// <summary>
        /// Static, so it covers every caller in the process and makes the check-then-create of the
        /// marker file happen once.
        /// </summary>
        private static readonly object FailoverFileLock = new object();
        private OrmConnectionStringHolder()
        {
            
        }

        public static OrmConnectionStringHolder GetInstance()
        {
            return _holder ?? (_holder = new OrmConnectionStringHolder());
        }

        public string GetCurrentConnectionString()
        {
            // With no instance settings, the global settings resolve the string; otherwise the
            // instance's own string is used as it is.
            if (TorveNor.ServiceLayer.Settings.InstanceSettings == null)
            {
                return TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString();
            }
            return TorveNor.ServiceLayer.Settings.InstanceSettings.DatabaseConnectString;
        }

        public string GetConnectionStringKey()
        {
            // Joins the raw primary and secondary strings, so a change to either one gives a
            // different key.
            return TorveNor.ServiceLayer.Settings.GetSettings().DatabaseConnectString + TorveNor.ServiceLayer.Settings.GetSettings().SecondaryDatabaseConnectString;
        }

        /// <summary>
        /// Determines if we can CanUseBackupConnectionString.
        /// </summary>
        /// <returns>true if we can and false if we cant.</returns>
        public bool CanUseBackupConnectionString()
        {
            // True only when the two resolved strings differ and the process is not a hosted
            // instance; identical strings give false, because switching would reach the same
            // database.
            return TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString() != TorveNor.ServiceLayer.Settings.GetSettings().GetSecondaryDatabaseConnectionString() && (TorveNor.ServiceLayer.Settings.InstanceSettings == null || TorveNor.ServiceLayer.Settings.InstanceSettings.TypeOfInstance != InstanceType.HostedInstance);
        }


        private static Log LOG = new Log("Database");

        private void NotifyAdminGroupAboutDisasterRecoveryMode()
        {
            // The text names the marker file so administrators know where to find the full
            // failover details.
            string notificationText = "Your platform is operating in disaster recovery mode and is communicating with a secondary database instead of the main database."
                + Environment.NewLine + String.Format("For more information look at {0}", FailoverConnectionFileName);

            NotificationService.Instance.SendPopupNotificationToGroup(UserContextHolder.GetCurrent(), "ADMINISTRATORS GROUP", GroupIdentifierType.GroupID, new NotificationMessage()
            {
                
                Text = notificationText,
            });
        }

        /// <summary>
        /// Full path of the marker file; it must stay inside the folder given by
        /// FailoverConnectionFilePath, or directory creation below would not cover it.
        /// </summary>
        private string FailoverConnectionFileName
        {
            get
            {
                if (TorveNor.ServiceLayer.Settings.InstanceSettings == null)
                {
                    return System.IO.Path.Combine(TorveNor.ServiceLayer.Settings.GetSettings().InstanceBaseDirectory, "Control", "Database", "UsingFailoverConnection.txt");
                }
                else
                {
                    return System.IO.Path.Combine(TorveNor.ServiceLayer.Settings.InstanceSettings.BaseDirectory, "Database", "UsingFailoverConnection.txt");
                }

            }
        }

        private string FailoverConnectionFilePath
        {
            get
            {
                if (TorveNor.ServiceLayer.Settings.InstanceSettings == null)
                {
                    return Path.Combine(TorveNor.ServiceLayer.Settings.GetSettings().InstanceBaseDirectory, "Control", "Database");
                }
                else
                {
                    return Path.Combine(TorveNor.ServiceLayer.Settings.InstanceSettings.BaseDirectory, "Database");
                }

            }
        }
        
        private void CreateFailoverConnectionInfoFile()
        {
            // Runs before the lock; creating a directory that already exists does no harm.
            if (!Directory.Exists(FailoverConnectionFilePath))
            {
                Directory.CreateDirectory(FailoverConnectionFilePath);
            }

            lock (FailoverFileLock)
            {
                FileInfo failoverInfoFile = new FileInfo(this.FailoverConnectionFileName);

                // An existing file means an earlier failover was already recorded, so the first
                // record and its timestamp are kept.
                if (failoverInfoFile.Exists)
                {
                    return;
                }


                DbConnectionStringBuilder primaryConnection = DynamicORM.DatabaseDriver.CreateConnectionStringBuilder();
                // Stored strings are encrypted; they are decrypted and parsed by the active
                // driver's builder so that key names match that driver.
                primaryConnection.ConnectionString = TorveNor.ServiceLayer.Settings.DecryptedString(TorveNor.ServiceLayer.Settings.GetSettings().DatabaseConnectString);
                // Password is removed before the string is written to the readable file.
                if (primaryConnection.ContainsKey("Password"))
                {
                    primaryConnection.Remove("Password");
                }
                string failedConnectionString = primaryConnection.ConnectionString;

                DbConnectionStringBuilder backupConnection = DynamicORM.DatabaseDriver.CreateConnectionStringBuilder();
                backupConnection.ConnectionString = TorveNor.ServiceLayer.Settings.DecryptedString(TorveNor.ServiceLayer.Settings.GetSettings().SecondaryDatabaseConnectString);
                if (backupConnection.ContainsKey("Password"))
                {
                    backupConnection.Remove("Password");
                }
                string failOverConnectionString = backupConnection.ConnectionString;

                // Without a secondary string, the method logs a fatal error and throws.
                // SwitchToRecoveryMode catches this and logs only the message, after the settings
                // were already switched.
                if (string.IsNullOrEmpty(failOverConnectionString))
                {
                    LOG.Fatal("Database connection failed and you have no SecondayConnectionString to fail back to.");

                    throw new BusinessRuleException("Cannot fail over to Seconday Database Connection because there is not one set in Settings.xml");
                }

                string failoverMessage = DateUtilities.Now().ToString()
                    + Environment.NewLine + String.Format("The database connection failed using the connection string: {0} ", failedConnectionString)
                    + Environment.NewLine + "Your platform is operating in disaster recovery mode and is communicating with a secondary database instead of the main database.  "
                    + Environment.NewLine + String.Format("The backup connection string: {0} ", failOverConnectionString)
                    + Environment.NewLine + "You need to restore connectivity to the main database and reconcile any data that is now in the secondary database but not in the primary.  "
                    + Environment.NewLine + "Once this is done please DELETE this file and restart Service Host Manager from windows services.";



                // The Exists check above means CreateText makes a new file here rather than
                // replacing a record.
                using (StreamWriter sw = failoverInfoFile.CreateText())
                {
                    sw.WriteLine(failoverMessage);
                    sw.Close();
                }
            }
        }

        public bool IsDisasterRecoveryMode()
        {
            // Only whether the file exists matters; its content is never read.
            return new FileInfo(this.FailoverConnectionFileName).Exists;
        }

        public void SwitchToRecoveryMode()
        {
            try
            {

                // Order matters: the settings switch first, then the file is written, then the
                // notification is sent, then replication is handled. An exception stops the later
                // steps and is only logged, so the caller is not told.
                TorveNor.ServiceLayer.Settings.GetSettings().UseBackupConnectionString();
                this.CreateFailoverConnectionInfoFile();
                this.NotifyAdminGroupAboutDisasterRecoveryMode();

                // Replication is turned off only when the active driver is the MSSQL one.
                if (DynamicORM.DatabaseDriver is MSSQLDatabaseInterface)
                {
                    MSSQLReplicationHelper.TurnOffReplication();
                }
            }
            catch(Exception e)
            {
                LOG.Error(e.Message);
            }
        }

    }
}
