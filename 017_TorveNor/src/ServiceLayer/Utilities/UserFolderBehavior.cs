/*
 * Behavior for a single user's folder: users cannot set or unset it, it is never a root folder and
 * it is hidden from the tree and browse views, yet it can still be recent.
 */
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Utilities
{
    public class UserFolderBehavior : SystemFolderBehavior
    {
        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }

        public override bool? CanBeRootFolder()
        {
            return false;
        }

        public override bool? ShowInTreeView()
        {
            return false;
        }

        public override bool? ShowBrowseView()
        {
            return false;
        }

        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }
    }
}
