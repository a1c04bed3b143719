/*
 * Collects the server, database and credentials for a new MySQL connection through
 * attribute-driven editor properties. It turns them into a provider-specific connection string via
 * DatabaseDataService. The properties are plain auto-properties, so edits raise no change
 * notifications, and no custom validation is done here.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.Utilities.Data;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.ConnectionContext
{
    [ValidationRules]
    internal class MySqlConnectionContext : IDatabaseConnectionContext
    {
        [PropertyHidden]
        public string ConnectionString
        {
            get
            {
                // Rebuilt on every read, so it reflects the current values; null fields go in as
                // null under their keys.
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["Data Source"] = ServerName;
                data["Initial Catalog"] = DatabaseName;
                data["User Name"] = UserName;
                data["Password"] = Password;

                return DatabaseDataService.Instance.CreateConnectionString(DataBaseTypeEnum.MYSQL, data.ToDataPairArray());
            }
        }

        [PropertyClassification(new string[] { "New Connection", "MySQL  Server" }, "Server Name", 0)]
        [RequiredProperty("Server Name is Required Field")]
        public string ServerName { get; set; }

        [PropertyClassification(new string[] { "New Connection", "MySQL  Server" }, "Database Name", 1)]
        [RequiredProperty("Data Name is Required Field")]
        public string DatabaseName { get; set; }
        
        [PropertyClassification(new string[] { "New Connection", "MySQL  Server" }, "User Name", 3)]
        [RequiredProperty("User Name is Required Field")]
        public string UserName { get; set; }

        /// <summary>
        /// Unlike the other fields, Password carries no RequiredProperty, so it may be left empty.
        /// </summary>
        [PropertyClassification(new string[] { "New Connection", "MySQL  Server" }, "Password", 4)]
        [PasswordText]
        public string Password { get; set; }
    }
}
