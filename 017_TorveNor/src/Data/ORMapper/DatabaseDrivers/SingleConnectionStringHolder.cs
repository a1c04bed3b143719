/*
 * Holds one fixed connection string that serves as both the current string and the key, with no
 * backup or disaster-recovery switching.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class SingleConnectionStringHolder : IConnectionStringHolder
    {
        private readonly string _connString;
        public SingleConnectionStringHolder(string connString)
        {
            this._connString = connString;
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
        /// Returning false here and in IsDisasterRecoveryMode leaves SwitchToRecoveryMode with
        /// nothing to do.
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
