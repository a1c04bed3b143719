namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Minimal implementation of IConnectionStringHolder to be used for testing/PoCs that need
    /// to perform some DB interactions outside the context of TenancyInformantion (as it is not available)
    /// </summary>
    public class SingleConnectionStringHolder : IConnectionStringHolder
    {
        private readonly string _connString;

        /// <summary>
        /// The same string serves as the current connection string and as its key.
        /// </summary>
        public SingleConnectionStringHolder(string connString)
        {
            _connString = connString;
        }

        public string GetCurrentConnectionString()
        {
            return _connString;
        }

        public string GetConnectionStringKey()
        {
            return _connString;
        }

        /// <summary>
        /// Backup and recovery are always reported as unavailable, and switching to recovery mode
        /// does nothing.
        /// </summary>
        public bool CanUseBackupConnectionString()
        {
            return false;
        }

        public bool IsDisasterRecoveryMode()
        {
            return false;
        }

        public void SwitchToRecoveryMode()
        {
        }
    }
}
