namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Marks a system record that may be saved into any folder, whatever the folder's behavior
    /// allows (see AbstractFolderEntity.BeforeSave).
    /// </summary>
    public interface ISystemFolderEntity
    {
    }
}
