/*
 * Returns store apps and the user's own apps as JSON lists built from the current user context.
 * Each app is converted separately, so an app that fails conversion is logged and left out while
 * the rest are still returned.
 */
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Security;
using TorveNor;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ZalvoVia.Mvc.Host.Controllers
{
    public class AppStoreController : DecisionsController
    {
        private static Log log = new Log(typeof(AppStoreController));

        public JsonResult GetAppStore()
        {
            List<AppJson> apps = new List<AppJson>();
            var appStore = ServiceHolder.AppStoreService.GetAppsFromAppStore(ContextHolder.GetCurrentUserContext());
            foreach (var app in appStore)
            {
                try
                {
                    // Entries flagged as categories are skipped, so only actual apps reach the
                    // list.
                    if(!app.Category)
                        apps.Add(new AppJson(app));
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Can't make json for app: $" + app.ModuleName);
                }
            }
            // AllowGet is required because MVC otherwise refuses JSON responses to GET requests.
            return Json(apps, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetMyApps(String folderId)
        {
            List<AppJson> apps = new List<AppJson>();
            // A null result from the service becomes an empty array, so the response is an empty
            // JSON list.
            var appStore = ServiceHolder.AppStoreService.GetMyApps(ContextHolder.GetCurrentUserContext(), folderId) ?? new Decisions.DesignerRepository.ModuleDetails[0];
            foreach (var app in appStore)
            {
                try
                {
                    // Unlike GetAppStore, category entries are not filtered out here.
                    apps.Add(new AppJson(app));
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Can't make json for my app: $" + app.ModuleName);
                }
            }
            return Json(apps, JsonRequestBehavior.AllowGet);
        }
    }
}
