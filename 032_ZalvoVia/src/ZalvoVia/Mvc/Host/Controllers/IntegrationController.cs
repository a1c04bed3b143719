/*
 * Renders the integration detail page for one external form step. It picks the script-step view
 * when the step is an abstract form script step and the external form view otherwise. The first
 * action reads the step from a flow editing session and the second from a saved flow. Both store
 * the generated theme path in ViewData before the view renders.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Controllers;

using TorveNor.ServiceLayer;
using ZalvoVia.Mvc.Host.Models.Home;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Security;


namespace ZalvoVia.Mvc.Host.Controllers
{
    public class IntegrationController : DecisionsController
    {
        public ActionResult ExternalFormStepIntegrationDetailDesignTime(string flowsessionID, string stepID)
        {
            ViewData["ThemeFilePath"] = GenerateThemeData(null, null, null);
            ExternalFormStepInfo info = ServiceHolder.FlowEditService.GetExternalFormStepInfoForFlowInSession(ContextHolder.GetCurrentUserContext(), flowsessionID, stepID);
            if (info.IsAbstractFormScriptStep)
            {
                return View("ScriptStepIntegrationDetail", info);
            }
            return View("ExternalFormIntegrationDetail", info);
        }

        public ActionResult ExternalFormIntegrationDetail(string flowID, string stepID)
        {
            ViewData["ThemeFilePath"] = GenerateThemeData(null, null, null);
            ExternalFormStepInfo info = ServiceHolder.FlowEditService.GetExternalFormStepInfoForFlow(ContextHolder.GetCurrentUserContext(), flowID, stepID);
            if (info.IsAbstractFormScriptStep)
            {
                return View("ScriptStepIntegrationDetail", info);
            }
            return View("ExternalFormIntegrationDetail", info);
        }
    }
}
