/*
 * Renders the next form of a run-flow-with-form action for the current user. When the action's
 * instruction names an assignment, that assigned form is locked first. FormService then supplies
 * the next form from the instruction, and FormController.GetFormSurfaceModel turns it into the
 * FormRenderer model.
 */
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Helpers;
using TorveNor.Design.Form;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
    public class ExecuteRunFlowWithFormAction : ViewComponent
    {
        private readonly ContextHolder contextHolder;
        private readonly FormService formService;

        public ExecuteRunFlowWithFormAction(ContextHolder contextHolder, FormService formService)
        {
            this.contextHolder = contextHolder;
            this.formService = formService;
        }

        public async Task<IViewComponentResult> InvokeAsync(RunFlowWithFormAction action, string flowId, string instanceID)
        {
            var instruction = action.Intruction;

            var context = this.contextHolder.GetCurrentUserContext();

            // The lock is taken before the next form is fetched; a null or empty
            // FormForAssignmentId skips locking.
            if (!string.IsNullOrEmpty(instruction.FormForAssignmentId))
            {
                this.formService.LockAssignedForm(context, instruction.FormForAssignmentId);
            }

            var model = RalroRel.Areas.HtmlPage.Controllers.FormController.GetFormSurfaceModel<ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.FormSurfaceModel>(this.formService.GetNextFormInInstructionForRunFlowWithFormInstruction(context, instruction), instanceID);

            return this.View("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml", model);
        }
    }
}
