/*
 * Sets the rules for a system folder of flow state. It accepts only folder access rights as new
 * entities, and it allows any entity to be removed.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service.Execution
{
	public class SystemFlowStateFolderBehavior : SystemFolderBehavior
	{
		public override bool CanRemoveEntity(AbstractFolderEntity folderEntity)
		{
			return true;
		}

		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
			if (folderEntity is AbstractFolderAccessRight)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Users can neither assign nor clear this behavior, and the folder cannot be a root.
		/// </summary>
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

		/// <summary>
		/// The folder is visible in the tree and browse views.
		/// </summary>
		public override bool? ShowInTreeView()
		{
			return true;
		}

		public override bool? ShowBrowseView()
		{
			return true;
		}

        /// <summary>
        /// The folder can be listed as recent and takes inherited permissions.
        /// </summary>
        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }

        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }
    }
}
