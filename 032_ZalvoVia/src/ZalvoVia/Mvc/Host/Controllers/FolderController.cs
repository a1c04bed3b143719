/*
 * Renders the folder partial view for signed-in users, passing the folder ID, the decoded page
 * name and the navigation behaviour to the view through ViewBag.
 */
using ZalvoVia.Mvc.Host.Helpers;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Controllers;
using System;

using TorveNor;
using TorveNor.ServiceLayer.Services.Folder;
using ZalvoVia.Security;
using ZalvoVia.Mvc.Host.Models;
using Newtonsoft.Json;

namespace ZalvoVia.Mvc.Host.Controllers
{
    [Authorize]
    public class FolderController : DecisionsController
    {
        /// <summary>
        /// NoStore is set, the cache lasts two seconds and varies by every parameter, so a
        /// different id or pageName never gets another request's markup.
        /// </summary>
        [OutputCache(NoStore = true, Duration = 2, VaryByParam = "*")]
        public ActionResult Index(string id, string pageName, string navigationBehaviour = "Default")
        {
            pageName = ZalvoVia.MVC.Host.Controllers.HomeController.GetDecodedPageName(pageName);
            ViewBag.NavigationBehaviour = navigationBehaviour;

            ViewBag.CurrentFolderId = id;
            ViewBag.PageName = pageName;
            return PartialView(Helpers.Helpers.GetView("~/Views/Folder/Folder.cshtml"));
        }
    }
}
