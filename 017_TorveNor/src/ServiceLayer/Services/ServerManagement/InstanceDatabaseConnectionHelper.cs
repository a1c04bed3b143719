/*
 * Builds SQL connection strings for instance databases from a configured template, a hosting
 * configuration or an existing connection string. GetDefaultConnectionStringTemplate turns a
 * working connection string into a template by putting "[dbname]" and "[servername]" placeholders
 * in place of the catalog and server. BuildConnectionStringFromTemplate and the BuildFrom*Template
 * methods fill those placeholders back in, and GetDatabaseConnectionString chooses between a
 * hosting configuration's own string and the default template. The branches that depend on the
 * database type read it from the global settings on every call.
 */
using System;
using System.Collections.Generic;
using TorveNor;
using System.Data.SqlClient;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class InstanceDatabaseConnectionHelper
    {
        /// <summary>
        /// One static mapper is shared by every call to GetDatabaseConnectionString.
        /// </summary>
        private static ORM<HostingConfiguration> hostingConfigORM = new ORM<HostingConfiguration>();
        /// <summary>
        /// Parses the given string and keeps all its other keys, so only the catalog and server are
        /// replaced by placeholders; the Azure branch also sets a 120 second connection timeout and
        /// encryption. Any other database type throws NotSupportedException.
        /// </summary>
        public static string GetDefaultConnectionStringTemplate(string baseDatabaseConnectString)
        {
            var connectionStringBuilder = DatabaseDriver.CreateConnectionStringBuilder();
            connectionStringBuilder.ConnectionString = baseDatabaseConnectString;
            var dbType = Settings.GetSettings().DataBaseType;
            switch (dbType)
            {
                case DataBaseTypeEnum.MSSQL:
                    connectionStringBuilder["Initial Catalog"] = "[dbname]";
                    connectionStringBuilder["Data Source"] = "[servername]";
                    
                    return connectionStringBuilder.ToString();
                case DataBaseTypeEnum.AZURE:
                    connectionStringBuilder["Initial Catalog"] = "[dbname]";
                    connectionStringBuilder["Data Source"] = "[servername]";
                    connectionStringBuilder["Server"] = "[servername]";
                    connectionStringBuilder["Connection Timeout"] = "120";
                    connectionStringBuilder["Encrypt"] = "True";

                    return connectionStringBuilder.ToString();
                default:
                    throw new NotSupportedException(string.Format("Database Type {0} is not supported", Settings.GetSettings().DataBaseType));
            }

        }

        /// <summary>
        /// For MSSQL and Azure the template is parsed and the two keys are set directly, so the
        /// placeholders never need to match literally; e.g. dbName "Sales" and serverName "db01"
        /// give Initial Catalog=Sales;Data Source=db01. Other types fall back to plain text
        /// replacement of "[dbname]" and "[servername]".
        /// </summary>
        public static string BuildConnectionStringFromTemplate(string connectionStringTemplate, string dbName, string serverName)
        {
            var dbType = Settings.GetSettings().DataBaseType;
            switch (dbType)
            {
                case DataBaseTypeEnum.MSSQL:
                case DataBaseTypeEnum.AZURE:
                    var connectionStringBuilder = DatabaseDriver.CreateConnectionStringBuilder();
                    connectionStringBuilder.ConnectionString = connectionStringTemplate;            
                    connectionStringBuilder["Initial Catalog"] = dbName;
                    connectionStringBuilder["Data Source"] = serverName;

                    return connectionStringBuilder.ToString();
                default:
                    return connectionStringTemplate.Replace("[dbname]", dbName).Replace("[servername]", serverName);
            }
        }

        /// <summary>
        /// Throws LoggedException when the portal settings hold no instance template, whether it is
        /// null or empty.
        /// </summary>
        public static string BuildFromDefaultTemplate(string dbName, string serverName)
        {
            var connectionStringTemplate = Settings.GetSettings().GetInstanceDatabaseConnectionStringTemplate();

            if (string.IsNullOrEmpty(connectionStringTemplate))
            {
                throw new LoggedException("The database connectionstring template for instances is not provided in portal settings");
            }

            return BuildConnectionStringFromTemplate(connectionStringTemplate, dbName, serverName);
        }

        /// <summary>
        /// Unlike BuildFromDefaultTemplate, this always uses plain text replacement, whatever the
        /// database type.
        /// </summary>
        public static string BuildFromSecondaryTemplate(string dbName, string serverName)
        {
            var connectionStringTemplate = Settings.GetSettings().GetInstanceSecondaryDatabaseConnectionStringTemplate();

            if (string.IsNullOrEmpty(connectionStringTemplate))
            {
                throw new LoggedException("The database connectionstring template for instances is not provided in portal settings");
            }

            return connectionStringTemplate.Replace("[dbname]", dbName).Replace("[servername]", serverName);
        }

        /// <summary>
        /// Fills the template with an empty database name and then strips Initial Catalog, giving a
        /// connection to the server with no default database.
        /// </summary>
        public static string BuildServerConnectionStringFromTemplate(string serverName)
        {
            var templateConnection = BuildFromDefaultTemplate("", serverName);
            return RemoveDatabaseName(templateConnection);
        }

        /// <summary>
        /// SqlConnectionStringBuilder throws ArgumentException on a malformed string; this also
        /// holds for RemoveDatabaseName and GetDatabaseServerName.
        /// </summary>
        public static string SetDatabaseName(string connectionString, string dbName)
        {
            var cs = new SqlConnectionStringBuilder(connectionString);
            cs.InitialCatalog = dbName;
            return cs.ConnectionString;
        }

        public static string RemoveDatabaseName(string connectionString)
        {
            var cs = new SqlConnectionStringBuilder(connectionString);
            cs.Remove("Initial Catalog");
            return cs.ConnectionString;
        }

        public static string GetDatabaseServerName(string connectionString)
        {
            var cs = new SqlConnectionStringBuilder(connectionString);
            return cs.DataSource;
        }

        /// <summary>
        /// The hosting configuration's own string is used, with only its catalog swapped, when it
        /// exists, is non-empty and UseConnectionStringTemplate is false; databaseServerName is
        /// then ignored. In every other case, including a missing configuration, the default
        /// template is filled with both names.
        /// </summary>
        public static string GetDatabaseConnectionString(string hostingConfigurationId, string databaseName, string databaseServerName)
        {
            var hostingConfig = hostingConfigORM.Fetch(hostingConfigurationId, false, false);

            if (hostingConfig != null
                && !string.IsNullOrEmpty(hostingConfig.DatabaseConnectionString)
                && !hostingConfig.UseConnectionStringTemplate)
            {
                return InstanceDatabaseConnectionHelper.SetDatabaseName(hostingConfig.DatabaseConnectionString, databaseName);
            }
            else
            {
                return InstanceDatabaseConnectionHelper.BuildFromDefaultTemplate(databaseName, databaseServerName);
            }
        }


    }
}
