/*
 * Overrides the default folder rules so this folder answers false to ShowInTreeView and
 * CanBeSetByUser, and accepts only RESTMethod entities.
 */
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public class RESTServiceFolderBehavior : DefaultFolderBehavior
    {
        public override bool? ShowInTreeView()
        {
            return false;
        }
        public override bool CanBeSetByUser()
        {
            return false;
        }
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // The type test is false for any other entity type and for null, so those are
            // rejected.
            return folderEntity is RESTMethod;
        }
    }
}
