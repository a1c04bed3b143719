using System.Collections.Generic;
using System.Threading.Tasks;
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Helpers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;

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
			// The search asks for a preview of a single page, filtered by the element registration
			// id.
			var search = this.pageService.SearchPagePreview(userContext, 1, pageFolderId, new Dictionary<string, object>() { { "elementRegistrationId", elementRegistrationId } }, basePageContextId);
			// The generic view applies only when the search returns null. Otherwise the project
			// file named after the page id is rendered.
			IViewComponentResult returnValue = View("PageViewComponent", search);
			if (search != null)
			{
				returnValue = View("ProjectFiles/" + search.PageId + ".cshtml", search);
			}
            return returnValue;
		}
	}
}
