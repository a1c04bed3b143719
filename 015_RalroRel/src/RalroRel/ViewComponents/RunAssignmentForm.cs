/*
 * Opens the form attached to an assignment. The assignment is loaded for the current user; a
 * missing one, a completed one or one not effectively assigned to the current account renders a
 * close-form-session instruction through the form renderer instead, and the two flags can waive
 * the last two checks. Otherwise the assignment's form instruction is handed to the run-flow
 * action view component, whose result is returned as is, while any exception is returned as plain
 * text content.
 */
using RalroRel.Helpers;
using RalroRel.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
    public class RunAssignmentForm: ViewComponent
    {
        private readonly ContextHolder contextHolder;
        private readonly AccountService accountService;
        private readonly AssignmentService assignmentService;
        private readonly FormService formService;
        /// <summary>
        /// Another view component received by injection and called directly; its result becomes
        /// this component's result.
        /// </summary>
        private readonly ExecuteRunFlowActionViewComponent executeRunFlowActionViewComponent;

        public RunAssignmentForm(ContextHolder contextHolder, AccountService accountService, AssignmentService assignmentService, FormService formService, ExecuteRunFlowActionViewComponent executeRunFlowActionViewComponent)
        {
            this.contextHolder = contextHolder;
            this.accountService = accountService;
            this.assignmentService = assignmentService;
            this.formService = formService;
            this.executeRunFlowActionViewComponent = executeRunFlowActionViewComponent;
        }

        public async Task<IViewComponentResult> InvokeAsync(string assignmentId, string instanceId,bool showAssignedToOthers=false,bool showCompletedAssignment=false)
        {
            try
            {
                AbstractUserContext userContext = contextHolder.GetCurrentUserContext();
                Assignment assignment = assignmentService.GetByID(userContext, assignmentId);
                Account currentAccount = accountService.GetCurrentAccount(userContext);
                if (assignment == null)
                {
                    FormSurfaceModel standardError = FormController.GetFormSurfaceModel<FormSurfaceModel>(new CloseFormSessionInstruction(), instanceId);
                    return View("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml", standardError);
                }
                // For example, with both flags false a completed assignment closes the session at
                // once, and if the current account lookup returns null, a null account id is
                // passed to the assignment check.
                if ((!showCompletedAssignment && assignment.Completed) || (!showAssignedToOthers && !assignmentService.IsAccountEffectivelyAssignedTo(userContext, currentAccount?.AccountID, assignmentId)))
                {
                    FormSurfaceModel standardError = FormController.GetFormSurfaceModel<FormSurfaceModel>(new CloseFormSessionInstruction(), instanceId);
                    return View("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml", standardError);
                }
                
                
                var stateInstruction = formService.GetInstructionFromAssignment(userContext, assignmentId);
                var data = new Dictionary<string, object>();
                // The instruction is passed under the key "formInstruction" in a fresh dictionary
                // holding no other entries.
                data.Add("formInstruction", stateInstruction);
                return await executeRunFlowActionViewComponent.InvokeAsync(data, instanceId);
            }
            catch (Exception e)
            {
                return Content(e.Message);
            }
        }
    }
}
