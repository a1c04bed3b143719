/*
 * Builds an edit action that shows one group's existing folder permission and saves changes back.
 * The constructor rejects a null access right or one without a GroupValue, then copies its flags
 * once into a private PermissionInfo subclass. getValue returns that same instance on every read,
 * so edits survive between reads. On save, the callback folds the flags into a FolderPermission
 * and calls FolderService.SetGroupPermission with the stored right's folder id and group id.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
	[DataContract]
	public class EditFolderGroupPermission : Actions.Common.EditObjectAction
	{
		private GroupFolderAccessRight accessRight;

		public EditFolderGroupPermission(GroupFolderAccessRight accessRight, string name, string description, string category, string title)
			: base(name, description, category, title)
		{
			if (accessRight == null)
			{
				throw new ArgumentNullException("accessRight");
			}
			if (accessRight.GroupValue == null)
			{
				throw new ArgumentException("invalid GroupFolderAccessRight. GroupValue cannot be null.");
			}
			this.accessRight = accessRight;
			// Setup runs before any read, so the form opens with the stored flags and with IsDirty
			// false.
			EditGroupPermissionInfo info = new EditGroupPermissionInfo();
			info.Setup(accessRight);
			getValue = () => info;
			setValue = EditFolderGroupPermissionCallBack;
			SetHandlers();
			OkActionName = "SAVE PERMISSION";
			CancelActionName = null;
		}

		private void EditFolderGroupPermissionCallBack(AbstractUserContext userContext, object info)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			// Anything other than the form built here fails with InvalidCastException.
			EditGroupPermissionInfo permissionInfo = (EditGroupPermissionInfo)info;
			FolderService.Instance.SetGroupPermission(userContext, accessRight.EntityFolderID, accessRight.GroupValue.GroupId, permissionInfo.GetPermission());
		}

		private void SetHandlers()
		{
		}

		#region Private Classes
		/// <summary>
		/// Adds no members of its own. It only gives this action a form type of its own.
		/// </summary>
		private class EditGroupPermissionInfo : PermissionInfo
		{
		}
		#endregion
	}
}
