/*
 * Behavior for the themes system folder: it inherits permissions, cannot be unset, can be recent
 * and accepts only access rights, themes, documents and history folders. Portal administrators and
 * accounts with edit permission on the folder get two extra actions. One creates a theme; the
 * other builds a theme from an uploaded file. The upload goes from the CreateThemeActionData form
 * to SetValue, which deserializes the file and passes it to ThemeService under the
 * THEMES_SYSTEM_FOLDER key.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Utilities;
using static TorveNor.Utilities.Extenders;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace TorveNor.ServiceLayer.Utilities
{
	class ThemesFolderBehavior : SystemFolderBehavior
	{
		public override FolderPermissionBehavior PermissionBehavior
		{
			get
			{
				return FolderPermissionBehavior.InheritPermissions;
			}
		}

		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
			if (folderEntity == null)
			{
				throw new ArgumentNullException("folderEntity");
			}

			if (folderEntity is AbstractFolderAccessRight ||
                folderEntity is ThemeEntity ||
                folderEntity is Document)
            {
                return true;
            }

            if (folderEntity.IsHistoryFolder())
			{
				return true;
			}
			return false;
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

		public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			// A null base result is replaced by an empty array, so the list always starts from a
			// valid collection.
			List<BaseActionType> toRet = new List<BaseActionType>((base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]));

			var account = UserContextHolder.GetCurrent().GetAccount();
			bool isSystemAdmin = account.GetUserRights<PortalAdministratorModuleRight>() != null;
			var permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, account.AccountID);

			// Passes for portal administrator rights, or when every CanEdit bit is in the
			// account's effective permission on this folder.
			if (isSystemAdmin || (int)FolderPermission.CanEdit == ((int)permission & (int)FolderPermission.CanEdit))
			{
				toRet.Add(new CreateThemeAction("THEMES_SYSTEM_FOLDER"));
				// SetValue is passed as the handler that receives the edited CreateThemeActionData
				// when the user confirms with CREATE.
				toRet.Add(new EditObjectAction(this.GetType(), "Create Theme From XML", "creates a new theme from data", null, new CreateThemeActionData(), null, SetValue)
				{
					OkActionName = "CREATE",
					CancelActionName = null
				});
			}
			return toRet.ToArray();
		}

		/// <summary>
		/// If the bytes are not a valid serialized ThemeData, ReadObject throws before any theme is
		/// created. The cast of o assumes the form object from the action above.
		/// </summary>
		private void SetValue(AbstractUserContext userContext, object o)
		{
			CreateThemeActionData data = (CreateThemeActionData)o;
			DataContractSerializer ser = new DataContractSerializer(typeof(ThemeData));
			ThemeData themeData = (ThemeData)ser.ReadObject(new MemoryStream(data.File.Contents));
			ThemeService.Instance.CreateTheme(userContext, data.ThemeName, themeData, "THEMES_SYSTEM_FOLDER");
		}
	}
}
