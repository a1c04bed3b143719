/*
 * Persists the module-wide R executable path as a settings entity in the system settings folder.
 * RScript reads RPath when its location is Default. GetActions offers an Edit action only to
 * accounts that hold use permission on this entity's folder, have portal administrator rights or
 * are administrators; everyone else gets an empty list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.R
{
	[ORMEntity]
	[RestrictEntityFolder("SETTINGS_SYSTEM_FOLDER")]
	public class RModuleSettings : AbstractModuleSettings, INotifyPropertyChanged
	{
		[ORMField]
		string rPath;

		[PropertyClassification(new[] { "R" }, "Path", 1)]
		public string RPath
		{
			get
			{
				return rPath;
			}
			set
			{
				rPath = value;
				// Change notification lets bound editors refresh when the path is set.
				OnPropertyChanged("RPath");
			}
		}

		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			List<BaseActionType> actionList = new List<BaseActionType>();
			Account account = userContext.GetAccount();
			FolderPermission folderPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, account.AccountID);

			// The permission is a flag set, so masking with CanUse and comparing keeps the check
			// true even when other flags are combined with it.
			bool hasAdminOverride = (((int)folderPermission & (int)FolderPermission.CanUse) == (int)FolderPermission.CanUse
					|| account.GetUserRights<PortalAdministratorModuleRight>() != null) || account.IsAdministrator();

			if (hasAdminOverride)
				actionList.Add(new EditEntityAction(typeof(RModuleSettings), "Edit", "Edits R Module Settings") { IsDefaultGridAction = true });
			return actionList.ToArray();
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Notifies the NotifyPropertyChanged about a PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The property that changed.</param>
		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null) PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

	}
}
