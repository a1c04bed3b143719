using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.RootNodes
{
    /// <summary>
    /// System folder that holds the root node records naming the folders shown at the root.
    /// </summary>
    public class RootNodesFolderBehaviour : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is AbstractRootNode || base.CanAddEntity(folderEntity);
        }
    }
}
