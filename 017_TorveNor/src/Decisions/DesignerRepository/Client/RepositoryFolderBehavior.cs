/*
 * Folder behavior for the repository root. The folder cannot be a root folder and cannot be
 * renamed, but it is shown in the tree. It adds four portal pages, with "Projects and Branches" as
 * the default page. Its action list starts with a primary "Checkout/Update Project" flow action
 * and keeps only the navigation and permissions actions from the base behavior.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using Decisions.DesignerRepository.Client.Service;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Utilities.Xml;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Decisions.DesignerRepository.Client
{
    class RepositoryFolderBehavior : DefaultFolderBehavior
    {
        public override bool? CanBeRootFolder()
        {
            return false;
        }

        public override bool CanChangeNameAndDescription()
        {
            return false;
        }

        public override bool? ShowInTreeView()
        {
            return true;
        }

        /// <summary>
        /// The base pages come first, followed by four portal pages numbered 1 to 4. Each page is
        /// identified by a fixed id and is offered in Silverlight, HTML and mixed display types.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> pages = new List<ViewPageData>();
            pages.AddRange(base.GetViewPages(folder));
            pages.Add(new SilverlightPortalPage("Projects and Branches", 1, null, "f69c71c2-6f90-43cf-b8d4-93235a2b019d", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            pages.Add(new SilverlightPortalPage("Resources by Project", 2, null, "7a6e6902-e581-47bb-a400-8191fbd2ba3b", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            pages.Add(new SilverlightPortalPage("Actions Log", 3, null, "d2356b73-81d2-4b13-b0ed-cf39be5f04a5", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            pages.Add(new SilverlightPortalPage("Project Differences", 4, null, "aa4dcbbd-59a9-45b2-8a54-72f5bf82f250", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));

            return pages.ToArray();            
        }

        /// <summary>
        /// This string must match the title of a page returned by GetViewPages, here the first
        /// portal page.
        /// </summary>
        public override string GetDefaultPageName(Folder folder)
        {
            return "Projects and Branches";
        }

        /// <summary>
        /// The list is built fresh. The checkout action goes first, then only those base actions
        /// that are folder navigations or whose name contains "Permissions". Every other proposed
        /// base action is left out.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            BaseActionType[] importActions = base.GetFolderActions(folder, proposedActions, types);

            List<BaseActionType> actions = new List<BaseActionType>();

            // The flow receives the current folder's id as parentFolderId, with module_name and
            // branch_name passed as empty strings.
            actions.Add(new RunFlowWithDataAction("Checkout/Update Project", "", "", "2fe4baff-522b-11e5-bf23-d850e6bbcdbe", new DataPair[] {
                new DataPair("parentFolderId", folder.FolderID),
                new DataPair("module_name", ""),
                new DataPair("branch_name", "")
            }, false) { DisplayType = TorveNor.ServiceLayer.Actions.ActionDisplayType.Primary });
            
            actions.AddRange(importActions.OfType<NavigateToFolderAction>());
            // The null check is needed because an action without a name would otherwise throw
            // inside Contains.
            actions.AddRange(importActions.Where(a => a.Name != null && a.Name.Contains("Permissions")));

            return actions.ToArray();
        }

    }
}
