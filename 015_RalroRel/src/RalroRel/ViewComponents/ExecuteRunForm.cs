/*
 * Runs a form by id and renders it. The arguments are copied into a FormExecutionData,
 * FormService.ExecuteForm turns it into an instruction, and the instruction is mapped to the
 * FormRenderer model under the given instance id.
 */
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Helpers;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
    public class ExecuteRunForm : ViewComponent
    {
        private readonly ContextHolder contextHolder;
        private readonly FormService formService;

        public ExecuteRunForm(ContextHolder contextHolder, FormService formService)
        {
            this.contextHolder = contextHolder;
            this.formService = formService;
        }

        public async Task<IViewComponentResult> InvokeAsync(string instanceID, string formid, string inputdataFlowId = null, string outputDataFlowId = null, string currentFolderId = null, string pageContextid = null)
        {
            // Optional ids that are not passed stay null in the execution data.
            var stuff = new FormExecutionData();
            stuff.FormId = formid;
            stuff.InputFlowId = inputdataFlowId;
            stuff.OutputFlowId = outputDataFlowId;
            stuff.CurrentFolderId = currentFolderId;
            stuff.PageContextid = pageContextid;
            var instruction = this.formService.ExecuteForm(this.contextHolder.GetCurrentUserContext(), stuff);
            // Each call sets a fresh GUID as the tracking id, replacing any value ExecuteForm
            // returned, so two renders of the same form carry different ids.
            instruction.FlowTrackingId = Guid.NewGuid().ToString();
            var model = RalroRel.Areas.HtmlPage.Controllers.FormController.GetFormSurfaceModel<ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.FormSurfaceModel>(instruction, instanceID);

            return this.View("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml",
                model);
        }
    }
}
