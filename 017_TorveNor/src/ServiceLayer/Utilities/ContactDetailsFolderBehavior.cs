/*
 * Behavior for a contact-details system folder: it inherits permissions, cannot be unset, can be
 * recent and otherwise keeps the SystemFolderBehavior defaults.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Utilities
{
	internal class ContactDetailsFolderBehavior : SystemFolderBehavior
	{
		public override FolderPermissionBehavior PermissionBehavior
		{
			get
			{
				return FolderPermissionBehavior.InheritPermissions;
			}
		}

		public override bool CanBeUnset()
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
