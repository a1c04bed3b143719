using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Threading.Tasks;
using RalroRel.Helpers;

namespace RalroRel.ViewComponents
{
	public class HorizontalTimelineViewComponent : ViewComponent
	{
        private readonly ContextHolder contextHolder;
		private readonly TorveNor.ServiceLayer.Services.Folder.FolderService folderService;

		public HorizontalTimelineViewComponent(ContextHolder contextHolder, TorveNor.ServiceLayer.Services.Folder.FolderService folderService)
		{
            this.contextHolder = contextHolder;
			this.folderService = folderService;
		}

		public async Task<IViewComponentResult> InvokeAsync(string folderId)
		{
			// An empty or missing folder id renders empty content, so no state query is made.
			if (string.IsNullOrEmpty(folderId))
				return Content(string.Empty);
			// States are shown oldest first, ordered by their StartDate.
			var states = folderService
				.GetFolderStates(contextHolder.GetCurrentUserContext(), folderId)
				.Select(s => new ZalvoVia.Mvc.Host.Models.FolderStateModel(s))
				.ToArray()
				.OrderBy(f => f.StartDate)
				.ToArray();
			return View("~/Areas/HtmlPage/Views/Page/HorizontalTimelineView.cshtml", states);
		}
	}
}
