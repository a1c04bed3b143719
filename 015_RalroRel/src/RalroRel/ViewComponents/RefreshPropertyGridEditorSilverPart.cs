using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
	public class RefreshPropertyGridEditorSilverPart: ViewComponent
	{
		private readonly Helpers.ContextHolder contextHolder;
		private readonly FolderService folderService;
		private readonly ContextProviderService contextProviderService;

		public RefreshPropertyGridEditorSilverPart(Helpers.ContextHolder contextHolder, FolderService folderService, ContextProviderService contextProviderService)
		{
			this.contextHolder = contextHolder;
			this.folderService = folderService;
			this.contextProviderService = contextProviderService;
		}

		/// <summary>
		/// folderid is accepted but not used. The page index view is rendered with no model.
		/// </summary>
		public async Task<IViewComponentResult> InvokeAsync(string folderid)
		{
			return View("~/Areas/HtmlPage/Views/Page/PageIndexView.cshtml");
		}
	}
}
