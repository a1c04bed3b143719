namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Marks an entity type, or a folder behavior, that lets entities be saved into a folder
    /// without the behavior's CanAddEntity check.
    /// </summary>
    public interface IAllowFolderSave
    {
    }
}
