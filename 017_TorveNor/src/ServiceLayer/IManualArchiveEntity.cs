namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Marks an entity that is archived only when a user archives it, never by the archive days
    /// of ArchiveSettings.
    /// </summary>
    public interface IManualArchiveEntity
    {
    }
}
