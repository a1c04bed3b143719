namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    /// <summary>
    /// Names shared by the database integration and the rest of the platform.
    /// </summary>
    public static class DatabaseIntegrationConstants
    {
        /// <summary>
        /// Prefix of the flow constant that holds a connection's (encrypted) connection string;
        /// the local connection's is "DatabaseConnnectionString-LOCAL CONNECTION".
        /// </summary>
        public const string CONNECTION_CONSTANT_PREFIX = "DatabaseConnnectionString-";

        public static string GetConstantNameForConnection(string connectionName)
        {
            return CONNECTION_CONSTANT_PREFIX + connectionName;
        }
    }
}
