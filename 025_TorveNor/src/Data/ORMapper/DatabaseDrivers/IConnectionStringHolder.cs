/*
 * Supplies the current connection string and its key, and can enter disaster-recovery mode.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public interface IConnectionStringHolder
    {
        string GetCurrentConnectionString();
        string GetConnectionStringKey();

        bool CanUseBackupConnectionString();
        bool IsDisasterRecoveryMode();
        void SwitchToRecoveryMode();
    }
}
