/*
 * Returns the app store entries and the current user's apps as JSON lists of AppJson built with
 * image information. Both actions query AppStoreService with the user context captured at
 * construction and convert each module detail separately. Any entry whose conversion throws is
 * logged and skipped, so one bad entry does not fail the whole list.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Decisions.DesignerRepository.Client.Service;
using RalroRel.Helpers;
using RalroRel.Models;
using TorveNor.ServiceLayer.Utilities;

namespace RalroRel.Controllers
{
    [Authorize]
    public class AppStoreController : Controller
    {
        static TorveNor.Log log = new TorveNor.Log(typeof(AppStoreController));
        private readonly AppStoreService appStoreService;
        /// <summary>
        /// Taken once in the constructor, so every action in a request uses the same user.
        /// </summary>
        private readonly AbstractUserContext userContext;
        private readonly ImageInfoExtension imageInfoExtension;

        public AppStoreController(ContextHolder contextHolder, AppStoreService appStoreService, ImageInfoExtension imageInfoExtension)
        {
            this.appStoreService = appStoreService;
            this.imageInfoExtension = imageInfoExtension;
            userContext = contextHolder.GetCurrentUserContext();
        }

        public JsonResult GetAppStore()
        {
            List<AppJson> apps = new List<AppJson>();

            foreach (var moduleDetail in appStoreService.GetAppsFromAppStore(userContext))
            {
                try
                {
                    // Details whose Category flag is true are left out; only those with it false
                    // become apps.
                    if (!moduleDetail.Category)
                    {
                        apps.Add(new AppJson(moduleDetail, imageInfoExtension));
                    }
                }
                catch (Exception e)
                {
                    log.Error(e, "Can't make json for app: $" + moduleDetail.ModuleName);
                }
            }

            return Json(apps);
        }
        
        public JsonResult GetMyApps(string folderId)
        {
            List<AppJson> apps = new List<AppJson>();

            // A null result from the service is replaced by an empty array, giving an empty JSON
            // list.
            foreach (var moduleDetail in appStoreService.GetMyApps(userContext, folderId) ?? new Decisions.DesignerRepository.ModuleDetails[] { })
            {
                try
                {
                    apps.Add(new AppJson(moduleDetail, imageInfoExtension));
                }
                catch (Exception e)
                {
                    log.Error(e, "Can't make json for my app: $" + moduleDetail.ModuleName);
                }
            }

            return Json(apps);
        }
    }
}
