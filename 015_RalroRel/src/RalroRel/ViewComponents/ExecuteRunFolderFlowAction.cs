/*
 * Starts a flow from a given array of data pairs and renders the form it returns. GetFlowInputs is
 * asked about the flow's inputs together with the supplied pairs. When both its result and its out
 * array are non-empty, the pairs are sent as positional data; otherwise they are sent as named
 * data. Either way the resulting instruction becomes a FormRenderer model.
 */
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Helpers;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
    public class ExecuteRunFolderFlowAction : ViewComponent
    {
        private readonly ContextHolder contextHolder;
        private readonly FlowExecutionService flowExecutionService;

        public ExecuteRunFolderFlowAction(ContextHolder contextHolder, FlowExecutionService flowExecutionService)
        {
            this.contextHolder = contextHolder;
            this.flowExecutionService = flowExecutionService;
        }

        public async Task<IViewComponentResult> InvokeAsync(string flowId, string instanceID, DataPair[] dataPair)
        {
            TorveNor.ServiceLayer.Utilities.AbstractUserContext context = this.contextHolder.GetCurrentUserContext();

            DataPair[] inputs = null;
            // Both tests must hold, so an empty result or an empty out array alone selects the
            // named start; the out array serves only this test.
            bool foldersRequired = !ArrayUtilities.IsEmpty(this.flowExecutionService.GetFlowInputs(this.contextHolder.GetCurrentUserContext(), flowId, dataPair, out inputs)) && !ArrayUtilities.IsEmpty(inputs);

            FlowExecutionStateInstruction flowInstruction = null;
            // The same dataPair array goes unchanged to whichever start method is chosen; only the
            // matching mode differs.
            if (foldersRequired)
            {
                // Positional
                flowInstruction = flowExecutionService.StartFlowWithPositionalData(context, flowId, dataPair);
            }
            else
            {
                // Named
                flowInstruction = flowExecutionService.StartFlowWithData(context, flowId, dataPair);
            }

            var form = RalroRel.Areas.HtmlPage.Controllers.FormController.GetFormSurfaceModel<ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.FormSurfaceModel>(flowInstruction, instanceID);

            return this.View("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml",
                form);
        }
    }
}
