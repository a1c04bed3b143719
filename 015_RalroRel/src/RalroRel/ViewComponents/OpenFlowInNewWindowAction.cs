using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
	public class OpenFlowInNewWindowAction : ViewComponent
	{		
		private RalroRel.Helpers.ContextHolder contextholder;
		private FlowExecutionService flowExecutionService;

		public OpenFlowInNewWindowAction(RalroRel.Helpers.ContextHolder contextholder, TorveNor.Design.Flow.Service.Execution.FlowExecutionService flowExecutionService)
		{
			this.contextholder = contextholder;
			this.flowExecutionService = flowExecutionService;
		}

		/// <summary>
		/// Each call starts a new run of the flow and renders its first instruction with the form
		/// renderer.
		/// </summary>
		public async Task<IViewComponentResult> InvokeAsync(string flowId, string instanceID)
		{
			var instruction = this.flowExecutionService.StartFlow(this.contextholder.GetCurrentUserContext(), flowId);

			var model = RalroRel.Areas.HtmlPage.Controllers.FormController.GetFormSurfaceModel<ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.FormSurfaceModel>(instruction, instanceID);
			return View("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml", model);
		}


	}
}
