/*
 * Folder behavior for the projects folder. It extends the default behavior, blocks renaming and
 * use as a root folder, and keeps the folder visible in the tree. It adds a fixed Projects and
 * Resources portal page and makes it the default page. It also reduces the folder's actions to
 * navigation and permission-related actions only.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Folder behavior for folders that only hold projects
    /// </summary>
    internal class ProjectsFolderBehavior : DefaultFolderBehavior
    {
        /// <summary>
        /// Makes it so that this folder type cannot be a root folder
        /// </summary>
        /// <returns>False, this folder cannot be a root folder</returns>
        public override bool? CanBeRootFolder()
        {
            // A fixed false is returned rather than null, so this folder is never offered as a
            // root folder.
            return false;
        }

        /// <summary>
        /// Prevents the name and description from being changed
        /// </summary>
        /// <returns>False when cannot change name and description</returns>
        public override bool CanChangeNameAndDescription()
        {
            // The folder's name and description always stay fixed.
            return false;
        }

        /// <summary>
        /// Makes the folder show in the tree view
        /// </summary>
        /// <returns>True when show in tree view</returns>
        public override bool? ShowInTreeView()
        {
            // A fixed true is returned rather than null.
            return true;
        }

        /// <summary>
        /// Gets the view pages available for this folder in the web portal
        /// </summary>
        /// <param name="folder">The folder that with all of the views</param>
        /// <returns></returns>
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> viewPageDatas = new List<ViewPageData>();
            // The base pages are kept first, and the projects page is added after them.
            viewPageDatas.AddRange(base.GetViewPages(folder));
            // The page title must equal the string returned by GetDefaultPageName, or the default
            // page will not resolve to this page. The page can be shown in Silverlight, HTML and
            // mixed displays.
            viewPageDatas.Add(new SilverlightPortalPage("Projects and Resources", 1, null, "77cb98ad-f5ad-11e9-9bf6-28f10e26f2c1", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            return viewPageDatas.ToArray();
        }

        /// <summary>
        /// Gets the default page name for the folder view
        /// </summary>
        /// <param name="folder">The folder</param>
        /// <returns>The choose the default page</returns>
        public override string GetDefaultPageName(Folder folder)
        {
            // This must stay identical to the title of the page added in GetViewPages.
            return "Projects and Resources";
        }

        /// <summary>
        /// Defines the actions for the folder
        /// </summary>
        /// <param name="folder">The folder</param>
        /// <param name="proposedActions">The proposed actions for the folder</param>
        /// <param name="types">The types</param>
        /// <returns>The actions</returns>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The default actions are computed first and then filtered, so no new actions are
            // added here.
            var dpb = base.GetFolderActions(folder, proposedActions, types);
            List<BaseActionType> actions = new List<BaseActionType>();
            // Only navigation actions and actions whose name contains Permissions survive. Every
            // other default action, such as create or delete, is dropped.
            actions.AddRange(dpb.OfType<NavigateToFolderAction>());
            // The null check keeps Contains from being called on an action that has no name. The
            // match is case-sensitive.
            actions.AddRange(dpb.Where(a => a.Name != null && a.Name.Contains("Permissions")));
            return actions.ToArray();
        }
    }
}
