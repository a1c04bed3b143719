namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Marks an element behavior whose elements are told about their backups (see IBackup).
    /// </summary>
    public interface IBackupBehavior
    {
    }
}
