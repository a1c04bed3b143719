/*
 * Runs a run-flow-from-instruction action for an entity and renders the form it produces. The
 * action service processes the action under the current user's context, FormController turns the
 * result into a FormSurfaceModel, and FormRenderer draws it.
 */
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Helpers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
	public class ExecuteFlowFromInstructionAction : ViewComponent
	{
		private readonly ContextHolder contextHolder;
		private readonly CommonActionService commonActionService;

		public ExecuteFlowFromInstructionAction(ContextHolder contextHolder, CommonActionService commonActionService)
		{
			this.contextHolder = contextHolder;
			this.commonActionService = commonActionService;
		}

		public async Task<IViewComponentResult> InvokeAsync(string entityId, string actionUniqueName, string instanceID)
		{
			AbstractUserContext userContext = contextHolder.GetCurrentUserContext();
			// The action is processed while the component renders, so every invocation of this
			// component runs the action again.
			FormSurfaceModel model = FormController.GetFormSurfaceModel<FormSurfaceModel>(commonActionService.ProcessRunFlowFromInstructionAction(userContext, actionUniqueName, entityId), instanceID);
			return View("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml", model);
		}
	}
}
