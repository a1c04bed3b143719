using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    /// <summary>
    /// The system folder that holds the tag lists (TagList).
    /// </summary>
    public class TagsFolderBehavior : SystemFolderBehavior
    {
        public override string GetFolderShortTypeName(Folder.Folder f)
        {
            return "Tags";
        }
    }
}
