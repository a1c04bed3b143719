using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Replay
{
    /// <summary>
    /// System folder of the automated testing tool; each recording is a sub folder of it.
    /// </summary>
    public class ReplaysFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is Folder.Folder;
        }
    }
}
