using NorbeTix.UI.Forms;
using RalroRel.Helpers;
using RalroRel.Models;
using RalroRel.Overrides;
using RalroRel.Utilities;
using RalroRel.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TorveNor.Utilities.Data;
using System;

namespace RalroRel.ViewComponents
{
    [ViewComponent(Name = "ShowPage")]
    public class ShowPage : ViewComponent
    {
        private readonly ContextHolder contextHolder;
        private readonly PageService pageService;
        private readonly IHttpContextAccessor contextAccessor;
        private readonly DeviceUtilities deviceUtilities;
        private readonly IWebHostEnvironment hostingEnvironment;

        private static SyncDictionary<string, string> registeredView = new SyncDictionary<string, string>();
        public static SyncDictionary<string, string> availableViews = new SyncDictionary<string, string>();

        public ShowPage(ContextHolder contextHolder, PageService pageService, IHttpContextAccessor contextAccessor, DeviceUtilities deviceUtilities, IWebHostEnvironment hostingEnvironment)
        {
            this.contextHolder = contextHolder;
            this.pageService = pageService;
            this.contextAccessor = contextAccessor;
            this.deviceUtilities = deviceUtilities;
            this.hostingEnvironment = hostingEnvironment;
        }

        public async Task<IViewComponentResult> InvokeAsync(SilverlightPageViewModel model)
        {
            AbstractUserContext userContext = contextHolder.GetCurrentUserContext();

            ViewBag.IsMobileRequest = deviceUtilities.IsMobileOrMobileTablet();

            if (String.IsNullOrWhiteSpace(model.PageContextId))
            {
                model.PageContextId = pageService.CreatePageContext(userContext, String.Empty, model.FolderId, null, UriHelper.GetDisplayUrl(contextAccessor.HttpContext.Request));
            }

            var parameters = new List<DataPair>();

            parameters.AddRange(Helpers.Helpers.ConvertToDataPair(contextAccessor.HttpContext.Request.Query));

            pageService.SetPageParameters(userContext, model.PageContextId, parameters.ToArray());

            return View(Helpers.Helpers.GetView(deviceUtilities, @"~/Areas/HtmlPage/Views/Page/HtmlPageView.cshtml"), model);
        }

        /// <summary>
        /// The model of the folder's page with the given (decoded) name; for a portal page its surface is loaded
        /// and filled like any shown page. Null when the folder has no page of that name.
        /// </summary>
        public Task<object> GetModelFromPageAndFolderId(string folderId, string pageName)
        {
            AbstractUserContext userContext = contextHolder.GetCurrentUserContext();
            FolderViewData folderViewData = FolderService.Instance.GetFolderViewData(userContext, folderId, new EntityActionType[0]);
            ViewPageData page = (folderViewData?.Pages ?? new ViewPageData[0]).FirstOrDefault(p => Helpers.Helpers.GetDecodedPageName(Helpers.Helpers.DecodeStyleAndScriptTag(p.ViewPageName)) == pageName);
            if (page == null)
            {
                return Task.FromResult<object>(null);
            }

            PageModel model = new PageModel { FolderId = folderId, PageName = pageName, Page = page };
            SilverlightPortalPage portalPage = page as SilverlightPortalPage;
            // A page not designed yet (or the portal's default page when none is set) has no stored surface to show.
            byte[] data = string.IsNullOrEmpty(portalPage?.ConfigurationStorageID) ? null : ConfigurationStorageService.Instance.GetAnyConfigurationData(userContext, portalPage.ConfigurationStorageID);
            if (data != null)
            {
                SilverlightPageViewModel pageViewModel = new SilverlightPageViewModel();
                ObjectGraphSerializer.Deserialize<SilverlightPageViewModel>(data, pageViewModel);
                model.PageViewModel = PageController.FillSilverlightPageViewModel(pageViewModel, folderViewData, portalPage.ConfigurationStorageID, false, pageName, "Default");
            }

            return Task.FromResult<object>(model);
        }

        private void CheckMissingViews(SilverlightPageViewModel model)
        {
            var missingViews = new List<string>();
            foreach (IFormComponent formComponent in NorbeTix.UI.Forms.FormComponentExtenders.GetChildrenAndSelf<IFormComponent>(model.Root))
            {
                if (String.IsNullOrEmpty(GetViewName(formComponent)))
                {
                    model.HasAllViews = false;
                    missingViews.Add(formComponent.GetType().Name);
                }
            }
            model.MissingViewNames = missingViews.ToArray();
        }

        public string GetViewName(object model)
        {
            string lookupName = model.GetType().FullName;

            if (deviceUtilities.IsMobileOrMobileTablet())
            {
                lookupName += ".mobile";
            }

            if (availableViews.ContainsKey(lookupName))
            {
                return availableViews[lookupName];
            }

            var viewName = (model is SilverFormComponentBase viewModel
                ? viewModel.MVCViewName
                : $"{model.GetType().Name}View");

            if (System.IO.File.Exists(Path.Combine(hostingEnvironment.ContentRootPath, $@"Views\Shared\Components\DisplayComponent\{viewName}.cshtml")))
            {
                availableViews[lookupName] = viewName;
                return viewName;
            }

            //No other view present
            return null;
        }
    }
}
