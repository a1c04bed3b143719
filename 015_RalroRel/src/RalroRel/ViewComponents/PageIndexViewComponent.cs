using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Utilities;

namespace RalroRel.ViewComponents
{
    public class PageIndexViewComponent: ViewComponent
    {
        private readonly Helpers.ContextHolder contextHolder;
        private readonly FolderService folderService;
        private readonly PageController pageController;

        private readonly ShowPage showPage;
        private readonly IHttpContextAccessor contextAccessor;
        private readonly DeviceUtilities deviceUtilities;
        
        public PageIndexViewComponent(Helpers.ContextHolder contextHolder, FolderService folderService, PageController pageController, ShowPage showPage, IHttpContextAccessor contextAccessor, DeviceUtilities deviceUtilities)
        {
            this.contextHolder = contextHolder;
            this.folderService = folderService;
            this.pageController = pageController;
            this.showPage = showPage;
            this.contextAccessor = contextAccessor;
            this.deviceUtilities = deviceUtilities;
        }

        /// <summary>
        /// Shows one folder page, and the page tabs as well when more than one page applies to the
        /// user's display type. This component is awaited directly by PageViewComponent.
        /// </summary>
        public async Task<IViewComponentResult> InvokeAsync(string folderId, string defaultPageName, bool isSLPage = false, string navigationBehavior = "Default", bool isDrillView = false, bool isFromDialog = false)
	    {
		    AbstractUserContext userContext = contextHolder.GetCurrentUserContext();
		    // Without read (CanUse) access to the folder, the page list is empty.
		    bool userHasRead = this.folderService.VerifyIHavePermissionToFolder(this.contextHolder.GetCurrentUserContext(), folderId, FolderPermission.CanUse);
		    TorveNor.ServiceLayer.Services.Folder.ViewPageData[] pageDataArray = userHasRead ? this.folderService.GetFolderViewData(this.contextHolder.GetCurrentUserContext(), folderId, new EntityActionType[0]).Pages : new TorveNor.ServiceLayer.Services.Folder.ViewPageData[0];

		    string pageName = await this.pageController.GetPage(folderId, defaultPageName, isSLPage, navigationBehavior);

		    // Keeps only the pages marked for the user's display type, in ascending Order.
		    pageDataArray = System.Linq.Enumerable.ToArray<TorveNor.ServiceLayer.Services.Folder.ViewPageData>(System.Linq.Enumerable.OrderBy<TorveNor.ServiceLayer.Services.Folder.ViewPageData, int>(System.Linq.Enumerable.Where<TorveNor.ServiceLayer.Services.Folder.ViewPageData>(pageDataArray, s => System.Linq.Enumerable.Contains<TorveNor.ServiceLayer.Services.Folder.DisplayType>(s.DisplayType, userContext.DisplayType)), p => p.Order));
		    ViewPageData viewPageData;

		    // With no page name resolved, the first page is used. When the filtered list is
		    // empty, viewPageData and pageName stay null.
		    if (pageName == null)
		    {
			    viewPageData = System.Linq.Enumerable.FirstOrDefault<TorveNor.ServiceLayer.Services.Folder.ViewPageData>(pageDataArray);
			    if (viewPageData != null)
				    pageName = Helpers.Helpers.GetDecodedPageName(Helpers.Helpers.DecodeStyleAndScriptTag(viewPageData.ViewPageName));
		    }
		    else
		    {
			    // Names are compared after the same decoding used for display. When nothing
			    // matches, viewPageData stays null.
			    viewPageData = System.Linq.Enumerable.FirstOrDefault<TorveNor.ServiceLayer.Services.Folder.ViewPageData>(pageDataArray, p => Helpers.Helpers.GetDecodedPageName(Helpers.Helpers.DecodeStyleAndScriptTag(p.ViewPageName)) == pageName);
		    }

		    ViewBag.OverrideNavigation = isFromDialog;
		    object model = await this.showPage.GetModelFromPageAndFolderId(folderId, pageName);


		    if (model is ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.PageModel)
			    ((ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.PageModel) model).IsAnonymousUser = userContext.IsAnonymous;

		    ViewBag.InDesignMode = false;
		    ViewBag.CurrentFolderId = folderId;
		    ViewBag.IsSharepointSPA = isSLPage;
		    ViewBag.NavigationBehavior = navigationBehavior;
		    ViewBag.ShowReturnButton = isDrillView;
		    ViewBag.Pages = pageDataArray;

		    // A single page or no pages renders the plain page view without the index.
		    var returnValue = pageDataArray.Length > 1 ? View("PageIndexView", model) : View("PageView", model);
		    
		    return returnValue;
		}
	}
}
