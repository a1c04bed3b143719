/*
 * Two callbacks that each take an ElementRegistration checkpoint: one for when a backup is created
 * and one for when a backup is restored.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Utilities
{
    public interface IBackup
    {
        void BackupCreated(ElementRegistration checkpoint);
        void BackupRestored(ElementRegistration checkpoint);
    }
}
