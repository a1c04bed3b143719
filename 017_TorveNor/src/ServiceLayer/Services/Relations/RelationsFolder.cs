using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Relations
{
    /// <summary>
    /// System folder holding the account and group relations.
    /// </summary>
    public class RelationsFolder : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is Relation;
        }
    }
}
