/*
 * Carries the values needed to create an instance, such as customer, name, database and hosting
 * configuration, and builds the database connection string from them.
 */
namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class CreateInstanceInfo
    {
        public string Id { get; set; }
        public string CustomerId { get; set; }
        public string Name { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseServerName { get; set; }
        public string HostingConfigurationId { get; set; }
        public string Description { get; set; }
        public bool? AutoStart { get; set; }
        public string InstanceBaseUrl { get; set; }

        public CreateInstanceInfo() { }
        public CreateInstanceInfo(string name, string dbName)
        {
            Name = name;
            DatabaseName = dbName;
        }

        /// <summary>
        /// Delegates to InstanceDatabaseConnectionHelper with the hosting configuration, database
        /// name and server name. No other field affects the result.
        /// </summary>
        public string GetDatabaseConnectionString() => InstanceDatabaseConnectionHelper.GetDatabaseConnectionString(HostingConfigurationId, DatabaseName, DatabaseServerName);
    }
}
