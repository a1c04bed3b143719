namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Marks a folder behavior whose folders belong to the system (under System/).
    /// </summary>
    public interface ISystemFolderBehavior
    {
    }
}
