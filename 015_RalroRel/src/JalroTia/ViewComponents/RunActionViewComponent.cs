/*
 * Renders the view for a single action. It decodes the action's unique ID and entity ID, looks up
 * the action through the folder service for the current user, and wraps the result in
 * MvcExecuteActionModel. It then picks a Razor view under ~/Views/Action from the action type's
 * handler name, or falls back to a default view when no base action type is found.
 */
using RalroRel.Helpers;
using RalroRel.Utilities;
using ZalvoVia.Mvc.Host.Models;
using TorveNor;
using TorveNor.Utilities.Data;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using System;

namespace JalroTia.ViewComponents
{
    public class RunActionViewComponent : ViewComponent
    {
        private TorveNor.ServiceLayer.Services.Folder.FolderService folderService;
        private ContextHolder contextHolder;
        private IWebHostEnvironment hostingEnvironment;

        public RunActionViewComponent(ContextHolder contextHolder, TorveNor.ServiceLayer.Services.Folder.FolderService folderService, IWebHostEnvironment env)
        {
            this.folderService = folderService;
            this.contextHolder = contextHolder;
            hostingEnvironment = env;
        }
        static SyncDictionary<string, bool> isViewAvailable = new SyncDictionary<string, bool>();
        /// <param name="actionUniqueId">this is the unique id for the action type</param>
        public IViewComponentResult Invoke(string actionUniqueId, string entityId, string className, string folderId = null, string navigationBehavior = "Default")
        {
            // The IDs arrive URL-encoded, so the empty check below applies to the decoded value.
            actionUniqueId = System.Net.WebUtility.UrlDecode(actionUniqueId);
            entityId = System.Net.WebUtility.UrlDecode(entityId);
            if (String.IsNullOrEmpty(actionUniqueId))
                throw new ArgumentNullException(nameof(actionUniqueId));

            ViewBag.EntityID = entityId;
            ViewBag.NavigationBehavior = navigationBehavior;
            // The unique ID must contain at least two pipe characters; for "a|b|c" this stores
            // "c", and fewer pieces throw IndexOutOfRangeException.
            ViewBag.actionUniqueId = actionUniqueId.Split('|')[2]; // get the actionCategoryname

            var actionInstance = folderService.GetActionByUniqueName(this.contextHolder.GetCurrentUserContext(), actionUniqueId);

            var executableActionModel = new MvcExecuteActionModel(actionInstance, entityId, className);
            // Without a base action type, no handler view can be named, so the fallback view is
            // used with the same model.
            if (executableActionModel.BaseActionType != null)
            {
                // The folder ID is decoded and attached only on this path.
                executableActionModel.FolderId = System.Net.WebUtility.UrlDecode(folderId);
                // An explicit, non-empty handler name wins. Otherwise the type name is used, so a
                // type named FooAction renders ~/Views/Action/FooActionHandler.cshtml.
                string handler = executableActionModel.BaseActionType.MvcActionHandler != null && !String.IsNullOrEmpty(executableActionModel.BaseActionType.MvcActionHandler.HandlerName)
                                ? executableActionModel.BaseActionType.MvcActionHandler.HandlerName
                                : $"{executableActionModel.BaseActionType.GetType().Name}Handler";
                return View($"~/Views/Action/{handler}.cshtml", executableActionModel);
            } // display a message that the action type is invalid
            return View($"~/Views/Action/UnkownActionHandler.cshtml", executableActionModel);
        }
    }
}
