/*
 * Sets the rules for a system folder of flow restore points. It accepts only job schedules and
 * folder access rights as new entities, and it allows any entity to be removed.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.ServiceLayer.Utilities;


namespace TorveNor.Design.Flow.Service.Execution
{
	public class SystemFlowRestorePointsFolderBehavior : SystemFolderBehavior
	{
		public override bool CanRemoveEntity(AbstractFolderEntity folderEntity)
		{
			return true;
		}

		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
			if (folderEntity is JobSchedule || folderEntity is AbstractFolderAccessRight)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Users can neither set nor clear this behavior, and such a folder can never be a root.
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
		/// The folder is shown in both the tree and browse views, can be listed as recent, and
		/// inherits permissions.
		/// </summary>
		public override bool? ShowInTreeView()
		{
			return true;
		}

		public override bool? ShowBrowseView()
		{
			return true;
		}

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
