/*
 * Renders the designer folder viewer. Building the model is left to
 * PageController.GetDesignerFilteredModel, which receives the component, folder and instance ids
 * and the designer-actions flag, and the result goes to the _DesignerFolderViewer partial.
 */
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Helpers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
	public class DesignerFolderView : ViewComponent
	{
		private ContextHolder contextHolder;
		private ConfigurationStorageService configurationStorageService;
		private PageController pageController;
		public DesignerFolderView(ContextHolder contextHolder, ConfigurationStorageService configurationStorageService, PageController pageController)
		{
			this.contextHolder = contextHolder;
			this.configurationStorageService = configurationStorageService;
			this.pageController = pageController;
		}
		/// <summary>
		/// hasDesignerActions defaults to true when the caller leaves it out.
		/// </summary>
		public async Task<IViewComponentResult> InvokeAsync(string componentId, string folderId, string instanceId, bool hasDesignerActions = true)
		{

		DesignerFilteredModel designerFilteredModel = pageController.GetDesignerFilteredModel(componentId, folderId, instanceId, hasDesignerActions);

			return View("~/Areas/HtmlPage/Views/Page/_DesignerFolderViewer.cshtml", designerFilteredModel);
		}
	}
}
