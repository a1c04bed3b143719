/*
 * Renders the folder partial view, passing the folder id, decoded page name and navigation
 * behaviour through the ViewBag. The view path is resolved by a helper that receives the device
 * utilities.
 */
using RalroRel.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RalroRel.Helpers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace RalroRel.Controllers
{
    [Authorize]
    public class FolderController : Controller
    {
        private readonly AbstractUserContext userContext;
        private readonly DeviceUtilities deviceUtilities;

        public FolderController(ContextHolder contextHolder, DeviceUtilities deviceUtilities)
        {
            userContext = contextHolder.GetCurrentUserContext();
            this.deviceUtilities = deviceUtilities;
        }

        /// <summary>
        /// Lets the browser reuse the response for two seconds; VaryByHeader "*" adds a "Vary: *"
        /// header to the response.
        /// </summary>
        [ResponseCache(Duration = 2, Location = ResponseCacheLocation.Client, VaryByHeader = "*")]
        public IActionResult Index([FromQuery]string id, [FromQuery]string pageName, [FromQuery]string navigationBehaviour = "Default")
        {
            pageName = Helpers.Helpers.GetDecodedPageName(pageName);

            this.ViewBag.NavigationBehaviour = navigationBehaviour;
            this.ViewBag.CurrentFolderId = id;
            this.ViewBag.PageName = pageName;

            // Helpers.GetView receives the device utilities along with the default folder view
            // path and returns the view to render.
            return PartialView(Helpers.Helpers.GetView(deviceUtilities, "~/Views/Folder/Folder.cshtml"));
        }
    }
}
