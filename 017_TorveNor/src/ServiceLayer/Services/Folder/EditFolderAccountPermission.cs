/*
 * Builds an edit action that shows one account's existing folder permission and saves changes
 * back. The constructor rejects a null access right or one without an account, then copies its
 * flags once into a private PermissionInfo subclass. getValue returns that same instance on every
 * read, so edits survive between reads. On save, the callback folds the flags into a
 * FolderPermission and calls FolderService.SetAccountPermission with the stored right's folder id
 * and account id.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
	[DataContract]
	public class EditFolderAccountPermission : Actions.Common.EditObjectAction
	{
		private AccountFolderAccessRight accessRight;

		public EditFolderAccountPermission(AccountFolderAccessRight accessRight, string name, string description, string category, string title)
			: base(name, description, category, title)
		{
			if (accessRight == null)
			{
				throw new ArgumentNullException("accessRight");
			}
			if (accessRight.Account == null)
			{
				throw new ArgumentException("invalid AccountFolderAccessRight. Account cannot be null.");
			}
			this.accessRight = accessRight;
			// Setup runs before any read, so the form opens with the stored flags and with IsDirty
			// false.
			EditAccountPermissionInfo info = new EditAccountPermissionInfo();
			info.Setup(accessRight);
			getValue = () => info;
			setValue = EditFolderAccountPermissionCallBack;
			SetHandlers();
			OkActionName = "SAVE PERMISSION";
			CancelActionName = null;
		}

		private void EditFolderAccountPermissionCallBack(AbstractUserContext userContext, object info)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			// Anything other than the form built here fails with InvalidCastException.
			EditAccountPermissionInfo permissionInfo = (EditAccountPermissionInfo)info;
			FolderService.Instance.SetAccountPermission(userContext, accessRight.EntityFolderID, accessRight.Account.AccountID, permissionInfo.GetPermission());
		}

		private void SetHandlers()
		{
		}

		#region Private Classes
		/// <summary>
		/// Adds no members of its own. It only gives this action a form type of its own.
		/// </summary>
		private class EditAccountPermissionInfo : PermissionInfo
		{
		}
		#endregion
	}
}
