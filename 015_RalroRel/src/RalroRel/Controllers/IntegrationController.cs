/*
 * Serves the integration detail pages for an external form step, taken either from a flow being
 * edited in a session or from a stored flow. Both actions set the theme stylesheet, ask the flow
 * edit service for the step info, and choose the script-step view or the external-form view from
 * that info.
 */
using RalroRel.Helpers;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RalroRel.Utilities;

namespace RalroRel.Controllers
{
    [Authorize]
    public class IntegrationController : Controller
    {
        private readonly ContextHolder contextHolder;
        private readonly FlowEditService flowEditService;
        private readonly AbstractUserContext userContext;
        private readonly DeviceUtilities deviceUtilities;

        public IntegrationController(ContextHolder contextHolder, FlowEditService flowEditService, DeviceUtilities deviceUtilities)
        {
            this.contextHolder = contextHolder;
            this.flowEditService = flowEditService;
            // The user context is read once, when the controller is built. A null contextHolder
            // leaves it null instead of throwing, and both actions pass it on unchanged.
            this.userContext = contextHolder?.GetCurrentUserContext();
            this.deviceUtilities = deviceUtilities;
        }

        public ActionResult ExternalFormStepIntegrationDetailDesignTime(string flowsessionID, string stepID)
        {
            ViewData["ThemeFilePath"] = this.deviceUtilities.GetStyleSheetPath();
            var stepInfo = this.flowEditService.GetExternalFormStepInfoForFlowInSession(this.userContext, flowsessionID, stepID);
            // Script-based form steps get their own view. Every other step falls through to the
            // external-form view with the same model.
            if (stepInfo.IsAbstractFormScriptStep)
                return View("ScriptStepIntegrationDetail", stepInfo);

            return View("ExternalFormIntegrationDetail", stepInfo);
        }

        public ActionResult ExternalFormIntegrationDetail(string flowID, string stepID)
        {
            ViewData["ThemeFilePath"] = this.deviceUtilities.GetStyleSheetPath();
            var stepInfo = this.flowEditService.GetExternalFormStepInfoForFlow(this.userContext, flowID, stepID);
            if (stepInfo.IsAbstractFormScriptStep)
                return View("ScriptStepIntegrationDetail", stepInfo);

            return View("ExternalFormIntegrationDetail", stepInfo);
        }
    }
}
