using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using Microsoft.AspNetCore.Http;
using ZalvoVia.Mvc.Host.Models.Home;

namespace ZalvoVia.Mvc.Host.Helpers
{
    /// <summary>
    /// Class that holds all the business logic related to getting action in a hierarchy, 
    /// and performing those action. 
    /// </summary>
    public static class ActionBarHelper
    {
        /// <summary>
        /// Prevents reloading the same folder that will end in a stack overflow exception when self-referencing inside the FolderActions module.
        /// </summary>
        /// <param name="actions">A ActionHeader collection with a mix of ActionHeaders and NavigateActionHeaders</param>
        /// <param name="folderId">The folder object Id of the current folder</param>
        /// <returns>A filtered ActionHeader collection that excludes NavigateActionHeaders that reference the current folder</returns>
        /// <remarks>Case: 29062</remarks>
        public static IEnumerable<ActionHeader> ExcludeNavigateToFolder(IEnumerable<ActionHeader> actions, string folderId)
        {
            // Null entries are dropped. Plain ActionHeaders always pass; a NavigateActionHeader is
            // kept only when its FolderId differs from folderId.
            return actions.Where(a => a != null && (!(a is NavigateActionHeader) || ((NavigateActionHeader)a).FolderId != folderId));
        }

        /// <summary>
        /// Keeps only actions that allow single actions and whose HT contains "H". A null array
        /// gives an empty array, not null.
        /// </summary>
        public static ActionHeader[] DoActionFiltering(ActionHeader[] actions)
        {
            List<ActionHeader> filteredActions = new List<ActionHeader>();
            if (actions != null) // Case 37990: Possibility to pass in loaded actions. 
            {
                foreach (ActionHeader action in actions)
                {
                    // Throws if an element of the array is null or its HT is null.
                    if (action.AllowSingleActions && action.HT.Contains("H"))
                    {
                        filteredActions.Add(action);
                    }
                }
            }
            return filteredActions.ToArray();
        }

        /// <summary>
        /// Keeps only actions that have an MVC handler. Unlike the ActionHeader overload, a null
        /// array throws here.
        /// </summary>
        public static BaseActionType[] DoActionFiltering(BaseActionType[] actions)
        {
            List<BaseActionType> filteredActions = new List<BaseActionType>();
            foreach (var action in actions)
            {
                if (action.MvcActionHandler != null)
                    filteredActions.Add(action);
            }
            return filteredActions.ToArray();
        }

        /// <summary>
        /// Returns null for null input, not an empty array. The result is sorted by Name.
        /// </summary>
        public static ActionHeader[] FilterActionsMobile(IEnumerable<ActionHeader> filterActions)
        {
            if (filterActions == null)
            {
                return null;
            }

            // The Flg test needs at least 3 characters, or Substring throws; a null Flg gives null
            // and the action is dropped. HT must be non-null.
            return filterActions.Where(action => !action.IsCreateElementAction 
                && !action.IsViewElementPreviewAction
                && action.HT.Contains("M") // Mobile
                && action.AllowSingleActions
                && action.Flg?.Substring(2, 1) == "1") // Go
                .OrderBy(s => s.Name)
                .ToArray();
        }
    }
}
