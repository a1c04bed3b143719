/*
 * Renders a flow execution instruction as a form: FormController builds a FormSurfaceModel from
 * the instruction and the instance id, and the FormRenderer view draws it.
 */
using RalroRel.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.Design.Flow.Service.Execution;
using Microsoft.AspNetCore.Mvc;

namespace RalroRel.ViewComponents
{
	public class DisplayFlowInstruction : ViewComponent
	{
		public IViewComponentResult Invoke(FlowExecutionStateInstruction instruction, string instanceID)
		{
			FormSurfaceModel model = FormController.GetFormSurfaceModel<FormSurfaceModel>(instruction, instanceID);

			return View("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml", model);
		}
	}
}
