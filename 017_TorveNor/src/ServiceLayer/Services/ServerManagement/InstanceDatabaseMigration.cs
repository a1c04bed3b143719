/*
 * Runs every public AbstractMigrator subclass against an instance's database. The static
 * constructor finds the types once. Migrate first tests the MSSQL connection, then drops the types
 * the options switch off. It builds each remaining migrator with the InstanceData and calls
 * Immigrate in the order the types were found. Any failure, from the connection test on, is
 * wrapped in a LoggedException and stops the remaining migrators. MigrateOptions holds the two
 * switches, both on by default.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public static class InstanceDatabaseMigration
    {
        static Log log = new Log(typeof(InstanceDatabaseMigration));

        static Type[] FoundMigratorTypes = null;

        static InstanceDatabaseMigration()
        {
            // Computed once and reused by every Migrate call.
            FoundMigratorTypes = TypeUtilities.FindAllPublicTypes(typeof(AbstractMigrator));
        }

        /// <summary>
        /// An extension method on InstanceData, so callers write instanceData.Migrate(options).
        /// </summary>
        internal static void Migrate(this InstanceData instanceData, MigrateOptions options)
        {
            try
            {
                //checking the connection is supported
                DatabaseDriversHelper.TestConnection(DataBaseTypeEnum.MSSQL, instanceData.GetDatabaseConnectionString());

                foreach (Type type in GetAllowedMigratorTypes(options))
                {
                    // Each migrator needs a public constructor taking an InstanceData; without
                    // one, Activator throws, and the catch below wraps that error.
                    AbstractMigrator migrator = Activator.CreateInstance(type, new object[] { instanceData }) as AbstractMigrator;
                    if (migrator == null)
                    {
                        // Reached only when the created object is not an AbstractMigrator.
                        throw new LoggedException("Could instantiate the migrator type: " + type.FullName);
                    }

                    // An exception out of any migrator aborts the loop, so migrators after it do
                    // not run.
                    migrator.Immigrate();
                }
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error in migrate", ex);
            }
        }

        private static IEnumerable<Type> GetAllowedMigratorTypes(MigrateOptions options)
        {
            List<Type> migratorTypes = new List<Type>();
            foreach (Type foundMigratorType in FoundMigratorTypes)
            {
                // The account migrator is matched by type, but the module migrator is matched by
                // its full name string, so renaming that class would stop this filter from
                // skipping it.
                if (!options.MigrateAccounts && foundMigratorType == typeof(AccountMigrator))
                {
                    continue;
                }

                if (!options.MigrateModules && foundMigratorType.FullName == "Decisions.Hosting.Service.Modules.ModuleMigrator")
                {
                    continue;
                }

                migratorTypes.Add(foundMigratorType);
            }

            return migratorTypes;
        }
    }

    public class MigrateOptions : INotifyPropertyChanged
    {
        /// <summary>
        /// Both switches default to true, so a fresh options object migrates everything found.
        /// </summary>
        private bool migrateAccounts = true;
        private bool migrateModules = true;

        [PropertyClassification(new[] { "Database Migration" }, "Migrate Accounts", 0)]
        public bool MigrateAccounts
        {
            get => this.migrateAccounts;
            set
            {
                this.migrateAccounts = value;
                OnPropertyChanged("Accounts");
            }
        }

        [PropertyClassification(new[] { "Database Migration" }, "Migrate Modules", 2)]
        public bool MigrateModules
        {
            get => this.migrateModules;
            set
            {
                this.migrateModules = value;
                OnPropertyChanged("Modules");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is subscribed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
