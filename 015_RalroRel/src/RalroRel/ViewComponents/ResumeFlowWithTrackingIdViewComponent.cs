/*
 * Resumes a running flow at a tracked step and renders its form. The step's instruction is fetched
 * by flow and step tracking ids and, on success, becomes a form surface model for the form
 * renderer. When that fetch fails, an invalid-tracking-id view is shown only if a flow id was
 * given, its flow info can be loaded and the error message carries the continue-not-allowed
 * marker; every other failure is rethrown.
 */
using RalroRel.Helpers;
using RalroRel.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
    public class ResumeFlowWithTrackingIdViewComponent : ViewComponent
    {
        private FlowExecutionService flowExecutionService;
        private ContextHolder contextHolder;
        private FlowEditService flowEditService;

        public ResumeFlowWithTrackingIdViewComponent(ContextHolder contextHolder, FlowExecutionService flowExecutionService, FlowEditService flowEditService)
        {
            this.flowExecutionService = flowExecutionService;
            this.contextHolder = contextHolder;
            this.flowEditService = flowEditService;
        }

        public async Task<IViewComponentResult> InvokeAsync(String flowTrackingId, String stepTrackingId, String flowId, String instanceId)
        {
            FlowExecutionStateInstruction stateInstruction = null;

            AbstractUserContext userContext = contextHolder.GetCurrentUserContext();

            try
            {
                stateInstruction = flowExecutionService.GetInstructionsForStep(userContext, flowTrackingId, stepTrackingId);
            }
            catch (Exception e)
            {
                // If the flow is not going to allow this exception to be re-continued we can just
                // display the error message as standard
                if (string.IsNullOrEmpty(flowId))
                    throw;

                // Check to see if we have the flow info to make a more helpful error message
                FlowInfo flowInfo = flowEditService.GetFlowInfo(userContext, flowId);

                // Without flow info there is nothing to show on the invalid-tracking-id page, so
                // the original exception is rethrown.
                if (flowInfo == null)
                    throw;

                // This is a substring match on the message text, so the marker must appear
                // verbatim, brackets included.
                if (e.Message != null && e.Message.Contains("[ContinueNotAllowedException]"))
                {
                    return View("~/Areas/HtmlPage/Views/Form/_invalidFlowTrackingID.cshtml", new FlowTrackingExceptionModel()
                    {
                        FlowInfo = flowInfo,
                        Exception = e,
                        FlowTrackingId = flowTrackingId,
                        FlowStepTrackingId = stepTrackingId
                    });
                }
                // Any other failure propagates with its original stack trace, since a bare throw
                // rethrows the caught exception.
                throw;
            }

            FormSurfaceModel formSurfaceViewModel = FormController.GetFormSurfaceModel<FormSurfaceModel>(stateInstruction, instanceId);
            return View("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml", formSurfaceViewModel);
        }
    }
}
