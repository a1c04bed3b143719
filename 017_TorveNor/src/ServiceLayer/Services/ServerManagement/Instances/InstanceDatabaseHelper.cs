/*
 * Extension methods on InstanceData for checking, backing up, renaming and removing an instance's
 * database through the ORM's database driver. Backup path building and renaming work only with
 * MSSQL and throw NotImplementedException for other database types. DeleteDatabase combines them:
 * after an existence check it takes a uniquely named backup, then either drops the database or
 * renames it with a deleted- prefix. DatabaseExists is the shared guard for most of these steps.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System;
using System.IO;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Instances
{
    public static class InstanceDatabaseHelper
    {
        private static Log log = new Log(typeof(InstanceDatabaseHelper));

        /// <summary>
        /// Checks if database exists
        /// </summary>
        public static Boolean DatabaseExists(this InstanceData instance)
        {
            // Any driver error is logged at Info and reported as false, so an unreachable server
            // looks like a missing database to every caller.
            try
            {
                return DynamicORM.DatabaseDriver.CheckDatabaseExists(instance.GetDatabaseServerConnectionString(), instance.DatabaseName);
            }
            catch (Exception ex)
            {
                log.Info(ex);
                return false;
            }
        }

        public static Boolean IsAmazonRDSDatabase(this InstanceData instance)
        {
            var settings = Settings.GetSettings();

            // Non-MSSQL types are never treated as RDS, and the cast below relies on this check.
            if (settings.DataBaseType != DataBaseTypeEnum.MSSQL)
                return false;

            var dbDriver = (MSSQLDatabaseInterface)DynamicORM.DatabaseDriver;

            return dbDriver.IsAmazonRDS(instance.GetDatabaseServerConnectionString());
        }
        public static Boolean CanRestoreFromPrototype(this InstanceData instance)
        {
            // All four conditions must hold: prototypes are enabled, no database exists yet, the
            // instance is not itself the prototype, and a prototype is present.
            return Settings.GetSettings().UsePrototypeInstance
                && !instance.DatabaseExists()
                && !instance.IsPrototype()
                && PrototypeInstanceController.GetPrototypeInstanceData() != null;
        }
        public static Boolean CanDropDatabase(this InstanceData instance)
        {
            // A null HostingConfiguration compares unequal to SharedServer and gives false.
            return instance.HostingConfiguration?.HostingType == ConfigurationHostingType.SharedServer && Settings.GetSettings().DataBaseType == DataBaseTypeEnum.MSSQL;
        }
        /// <summary>
        /// Backs up the instance database to a file
        /// </summary>
        public static string BackupDatabaseToFile(this InstanceData instance, Boolean makeUniqueFileName, Boolean throwError = true)
        {
            try
            {
                string filePath = instance.GetBackupDatabaseFilePath(makeUniqueFileName, throwError);

                // Removes any file already at the path before the driver writes the backup there.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                log.Debug("Processing backup database operation for instance '{0}'...", instance.InstanceName);

                DynamicORM.DatabaseDriver.BackupDatabaseToFile(instance.GetDatabaseConnectionString(), filePath);

                return filePath;
            }
            catch (Exception ex)
            {
                log.Info(string.Format("Error processing backup database operation for an instance {0}: {1}", instance.InstanceName, ex));

                // With throwError false, failures yield null instead of an exception.
                if (throwError)
                    throw;

                return null;
            }
        }

        public static string GetBackupDatabaseFilePath(this InstanceData instance, Boolean makeUniqueFileName, Boolean throwError = true)
        {
            try
            {
                // For DatabaseName Sales this gives Sales.bak. With makeUniqueFileName it becomes
                // Sales_, then today's date as yyyy-MM-dd, an underscore, the current tick count
                // and .bak.
                var fileName = instance.DatabaseName + ".bak";
                if (makeUniqueFileName)
                {
                    fileName = instance.DatabaseName + "_" + DateTime.Today.ToString("yyyy-MM-dd") + "_" + DateUtilities.Now().Ticks + ".bak";
                }

                // Existence and database type are checked after the name is built. Either failure
                // goes through the catch, which logs and then rethrows or returns null depending
                // on throwError.
                if (!instance.DatabaseExists())
                {
                    throw new LoggedException(String.Format("Database '{0}' does not exist", instance.DatabaseName));
                }

                if (Settings.GetSettings().DataBaseType != DataBaseTypeEnum.MSSQL)
                {
                    throw new NotImplementedException();
                }

                return Path.Combine(GetParentBackupFolderPath(instance.GetDatabaseConnectionString()), fileName);
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Error getting backup database file path for an instance {0}: {1}", instance.InstanceName, ex));

                if (throwError)
                    throw;

                return null;
            }
        }

        /// <summary>
        /// Casts to the MSSQL driver; callers reach it only after their MSSQL check. If the backup
        /// directory lookup fails, the default data directory is used instead, and an error from
        /// that fallback propagates.
        /// </summary>
        private static string GetParentBackupFolderPath(string connectionString)
        {
            string filePath = null;

            try
            {
                var dbDriver = (MSSQLDatabaseInterface)DynamicORM.DatabaseDriver;
                filePath = dbDriver.GetBackupDirectoryPath(connectionString);
            }
            catch (Exception ex)
            {
                log.Warn("Error getting SQL Backup directory path due to an error: {0}", ex);
                var dbDriver = (MSSQLDatabaseInterface)DynamicORM.DatabaseDriver;
                filePath = dbDriver.GetDefaultDataDirectoryPath(connectionString);
            }

            return filePath;
        }

        /// <summary>
        /// Renames the instance database as deleted
        /// </summary>
        public static string RenameDatabaseAsDeleted(this InstanceData instance)
        {
            try
            {
                if (!instance.DatabaseExists())
                {
                    throw new LoggedException(string.Format("Database '{0}' does not exist", instance.DatabaseName));
                }

                if (Settings.GetSettings().DataBaseType != DataBaseTypeEnum.MSSQL)
                {
                    throw new NotImplementedException();
                }

                // The deleted- prefix and the current time, with invalid characters stripped, give
                // a fresh name, so the old database stays on the server under a marked name.
                var newName = "deleted-" + StringUtils.StripInvalidCharactersFromLanguageName(DateUtilities.Now().ToString()) + "-" + instance.DatabaseName;

                DynamicORM.DatabaseDriver.RenameDatabase(instance.GetDatabaseConnectionString(), instance.DatabaseName, newName);

                return newName;
            }

            catch (Exception ex)
            {
                log.Info(string.Format("Error renaming database as deleted for an instance {0}: {1}", instance.InstanceName, ex));
                // Unlike the backup helpers, errors here are always rethrown after logging.
                throw;
            }
        }

        /// <summary>
        /// Deletes database 
        /// </summary>
        public static void DeleteDatabase(this InstanceData instance)
        {
            // A missing database throws straight to the caller, since this check sits outside the
            // try.
            if (!instance.DatabaseExists())
                throw new LoggedException(string.Format("Database '{0}' does not exist", instance.DatabaseName));

            try
            {
                // The backup uses a unique name and throws on failure, so a failed backup skips
                // both the drop and the rename.
                instance.BackupDatabaseToFile(true);

                // Dropping needs both a shared-server configuration and the instance's
                // DropDatabaseAfterDelete flag; otherwise the database is only renamed.
                if (instance.HostingConfiguration?.HostingType == ConfigurationHostingType.SharedServer && instance.DropDatabaseAfterDelete)
                {
                    DynamicORM.DatabaseDriver.DropDataBase(instance.GetDatabaseServerConnectionString(), instance.DatabaseName);
                }
                else
                {
                    instance.RenameDatabaseAsDeleted();
                }
            }
            catch(Exception ex)
            {
                // Errors from the backup, drop or rename are logged as warnings and not rethrown,
                // so the caller sees the call complete.
                log.Warn(ex.ToString());
            }
        }
    }
}
