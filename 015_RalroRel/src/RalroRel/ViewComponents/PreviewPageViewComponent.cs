using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Helpers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http.Extensions;
using RalroRel.Models;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace RalroRel.ViewComponents
{
	public class PreviewPageViewComponent : ViewComponent
	{
		private readonly ContextHolder contextHolder;
		private readonly FolderService folderService;
	    private readonly PageService pageService;
		private readonly AbstractUserContext userContext;
		private readonly PageController pageController;
		private readonly ShowPage showPage;

		public PreviewPageViewComponent(ContextHolder contextHolder, FolderService folderService, PageController pageController, ShowPage showPage, PageService pageService)
		{
			this.contextHolder = contextHolder;
			this.folderService = folderService;
			this.pageController = pageController;
			this.showPage = showPage;
			// The user context is captured once, at construction, and reused for every call.
			userContext = contextHolder?.GetCurrentUserContext();
            this.pageService = pageService;
        }

		public async Task<IViewComponentResult> InvokeAsync(string pageFolderId, string elementRegistrationId, string basePageContextId = null)
		{
			// The page element is shown in the folder as a window, like any shown page.
			FolderViewData folderData = string.IsNullOrWhiteSpace(pageFolderId) ? null : this.folderService.GetFolderViewData(userContext, pageFolderId, new EntityActionType[0]);
			if (folderData == null)
			{
				throw new Exception(string.Format("Folder not found with folderID={0}", pageFolderId));
			}
			SilverlightPageViewModel model = new SilverlightPageViewModel();
			ObjectGraphSerializer.Deserialize<SilverlightPageViewModel>(ConfigurationStorageService.Instance.GetAnyConfigurationData(userContext, elementRegistrationId), model);
			model = PageController.FillSilverlightPageViewModel(model, folderData, elementRegistrationId, false, null, "Window");
			// With a base context, the page context is made a child of it before ShowPage runs, so
			// ShowPage does not create another one.
			if (!string.IsNullOrWhiteSpace(basePageContextId))
			{
				model.PageContextId = this.pageService.CreatePageContext(userContext, string.Empty, model.FolderId, basePageContextId, UriHelper.GetDisplayUrl(HttpContext.Request));
			}
			return await this.showPage.InvokeAsync(model);
		}
	}
}
