/*
 * Folder behavior that accepts only CityInfo entities. When the current account holds CanAdd on
 * the folder, it adds a primary "Create City Info" form action, and saving that form passes the
 * new city to CityInfoService.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Organization
{
	public class CityInfoFolderBehavior : SystemFolderBehavior
	{
		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
			return folderEntity is CityInfo;
		}

		public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			// A null result from the base class is treated as an empty list, so the appended
			// action never meets a null.
			var items = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

			// Effective permission is computed under the system context for the current user's
			// account. The mask test passes only when the CanAdd bit is set.
			if ((FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, UserContextHolder.GetCurrent().GetAccount().AccountID) & FolderPermission.CanAdd) == FolderPermission.CanAdd)
			{
				// The new city is prefilled with this folder's ID, so a saved city belongs to the
				// folder the action was opened from.
				items.Add(new EditObjectAction(typeof(CityInfo), "Create City Info", "Creates City Info", null, "City Info", new CityInfo()
				{
					EntityFolderID = folder.FolderID
				}, AddCityInfo)
				{
					DisplayType = ActionDisplayType.Primary,
					OkActionName = "SAVE",
					CancelActionName = null
				});
			}

			return items.ToArray();
		}

		void AddCityInfo(AbstractUserContext usercontext, object obj)
		{
			// The direct cast throws for an object that is not a CityInfo; a null object is
			// skipped without saving.
			var cityInfo = (CityInfo)obj;
			if (cityInfo != null)
			{
				CityInfoService.Instance.Save(usercontext, cityInfo);
			}
		}
	}
}
