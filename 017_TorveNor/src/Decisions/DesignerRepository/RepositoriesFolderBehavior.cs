/*
 * Controls the folder that lists repository projects. GetFolderActions replaces the base action
 * set with a "Create Project" action, followed only by the navigation and permission actions the
 * base returned. IsVisible always shows the folder on a repository server. On other servers it
 * shows the folder only inside the studio portal, and for a remote repository it hides the local
 * repository folder. The view pages add a "Repository Summary" page, and GetDefaultPageName
 * returns the same title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using Decisions.DesignerRepository;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.Utilities;
using System.Collections.Concurrent;
using Decisions.DesignerRepository.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;

namespace Decisions.DesignerRepository
{
	public class RepositoriesFolderBehavior : DefaultFolderBehavior
	{
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
			var actions = base.GetFolderActions(folder, proposedActions, types);


			// Create Project edits a fresh ModuleContext, and on OK the callback calls Create on
			// it; a null or other object is ignored.
			var proposedFolderLevelActions = new List<BaseActionType>()
			{
				new EditObjectAction(typeof(ModuleContext), 
				"Create Project",
				"Create a new project",
				"Create Project", new ModuleContext(), null, 
				(context, o) =>
				{
					var m = o as ModuleContext;
					if (m != null)
					{
						m.Create();
					}
				})
				{
					Order = 1,
					OkActionName = "CREATE",
					DisplayType = ActionDisplayType.Primary,
					CancelActionName = null
				}

			};

			// The result order is Create Project, then base navigation actions, then base actions
			// whose name contains "Permissions"; every other base action is dropped.
			var overideActions = 	new List<BaseActionType>();
			overideActions.AddRange(proposedFolderLevelActions);
			overideActions.AddRange(actions.OfType<NavigateToFolderAction>());
			overideActions.AddRange(actions.Where(a=>(a.Name !=null && a.Name.Contains("Permissions"))));

			return overideActions.ToArray();
        }

		protected override string GetDefaultCacheConfigurationName()
		{
			return "Default.MemoryCache";
        }

        public override bool IsVisible(Folder f)
        {
			if (Settings.GetSettings().GetServerType() == ServerType.Repository)
				return true;
	        // On any other server type, the root user context must be in the studio portal for the
	        // folder to show.
	        if (!UserContextHolder.GetRootUserContext().StudioPortal)
	        {
		        return false;
	        }

			if (ServiceRepositoryConstants.IsRemoteRepository && f.FolderID == "LOCAL_REPOSITORY_FOLDER_ID")
				return false;
			return true;
        }


        public override ViewPageData[] GetViewPages(Folder folder)
        {
			List<ViewPageData> result = new List<ViewPageData>();
			result.AddRange(base.GetViewPages(folder));
			result.Add(new SilverlightPortalPage("Repository Summary", 1, null,
													"0acfcf29-d3a8-4733-842d-a9c6cefcbc61", DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight
													 ));
	            return result.ToArray();
        }

        public override string GetDefaultPageName(Folder folder)
        {
            return "Repository Summary";
        }
    }
}
