/*
 * Defines the system folder that holds deployment images and its behavior. Administrators get a
 * create action whose callback stores the new image in this folder and at once builds its package
 * under the caller's user context. The folder also supplies one default report, refuses removal of
 * images still building, cannot be unset and has no view pages.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
namespace TorveNor.ServiceLayer.Services.DeploymentImage
{
	public class DeploymentImageFolder : SystemFolderBehavior
	{
		public const string FOLDER_ID = "DEPLOYMENT IMAGES";
		public const string FOLDER_NAME = "Deployment Images";
		public const string FOLDER_DESCRIPTION = "Contains Deployment Images";

		public const string EXPORT_DIRECTORY = "Deployment_Images";

		public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;
		public override bool CanBeRecent => true;

		public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			// Starts from the base actions, or from an empty list when the base returns null, so
			// the create action can be appended.
			List<BaseActionType> actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);
			Account account = UserContextHolder.GetCurrent().GetAccount();
			// Only accounts with the portal administrator module right or with administrator
			// status see the create action.
			if (account.GetUserRights<PortalAdministratorModuleRight>() != null || account.IsAdministrator())
			{
				actions.Add(new EditObjectAction(typeof(DeploymentImage), "Create Deployment Image", "Builds a Deployment Image", "Create Deployment Image", new DeploymentImage(), (SetValueDelegate)null, AddDeploymentImageActionCallback)
				{
					DisplayType = ActionDisplayType.Primary,
					RefreshScope = ActionRefreshScope.OwningFolder,
					OkActionName = "CREATE DEPLOYMENT IMAGE",
					CancelActionName = null
				});
			}
			return actions.ToArray();
		}

		public static void AddDeploymentImageActionCallback(AbstractUserContext usercontext, object obj)
		{
			// The context stays registered across the store and the build and is unregistered in
			// finally even if either throws. The folder ID is set before storing so the record
			// lands here and has its ID when the build is requested.
			UserContextHolder.Register(usercontext); 
			try
			{
				ORM<DeploymentImage> orm = new ORM<DeploymentImage>();
				DeploymentImage img = (DeploymentImage)obj;
				img.EntityFolderID = FOLDER_ID;
				orm.Store(img);
				BaseDeploymentImageService.Instance.BuildDeploymentImagePackage(usercontext, img.ID);
			}
			finally
			{
				UserContextHolder.UnRegister(usercontext, true);
			}

		}

		public override DefaultFolderReport[] GetFolderReports(Folder.Folder f)
		{
			return new DefaultFolderReport[] { new DefaultFolderReport() { Order = 0, ReportId = "0aa128f5-7301-42a5-8c46-f01d5b3f31f5", ReportName = "All Deployment Images" } };
		}

		public override bool CanRemoveEntity(AbstractFolderEntity folderEntity)
		{
			// The cast assumes the entity is a DeploymentImage.
			return !((DeploymentImage)folderEntity).IsBuilding;
		}

		public override bool CanBeUnset()
		{
			return false;
		}
		public override ViewPageData[] GetViewPages(Folder.Folder folder)
		{
			return new ViewPageData[0];
		}
	}
}
