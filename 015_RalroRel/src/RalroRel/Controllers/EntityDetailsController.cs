/*
 * Serves the entity details page and redirects to a preview of an entity's details page. Index
 * hands the entity id, type name, current folder and device stylesheet path to the view through
 * ViewData. ShowDetailsPage picks a folder for the page and redirects to the page preview action.
 */
using RalroRel.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RalroRel.Helpers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace RalroRel.Controllers
{
    [Authorize]
    public class EntityDetailsController : Controller
    {
        private readonly AbstractUserContext userContext;
        private readonly DeviceUtilities deviceUtilities;

        public EntityDetailsController(ContextHolder contextHolder, DeviceUtilities deviceUtilities)
        {
            userContext = contextHolder.GetCurrentUserContext();
            this.deviceUtilities = deviceUtilities;
        }

        public ActionResult Index(string id, string typeName, string currentFolderId = "")
        {
            ViewData["entityId"] = id;
            ViewData["typeName"] = typeName;
            // Defaults to an empty string when the request omits it.
            ViewData["currentFolderId"] = currentFolderId;
            ViewData["Styles"] = deviceUtilities.GetStyleSheetPath();
            return View("~/Views/EntityDetails/EntityDetails.cshtml");
        }

        /// <summary>
        /// FolderService is resolved from the container for this call only, not through the
        /// constructor.
        /// </summary>
        public ActionResult ShowDetailsPage([FromServices] FolderService folderService, string pageFolderId, string elementRegistrationId)
        {
            // With no folder given, the user's default folder from the service is used, so the
            // redirect always carries a folder id.
            if (string.IsNullOrEmpty(pageFolderId))
            {
                pageFolderId = folderService.GetMyDefaultFolderID(userContext);
            }

            // The typeName of "HtmlPage" is fixed, so every redirect previews an HTML page built
            // for the chosen element registration.
            return RedirectToAction("PreviewPage", "page", new {
                typeName = "HtmlPage", 
                folderId = pageFolderId, 
                elementRegistrationId = elementRegistrationId
            });
        }
    }
}
