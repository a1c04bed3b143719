/*
 * Builds the partial views for debugging and unit-testing a stored element. The element's
 * registration is looked up by id for the current user. Its element attributes select flow,
 * decision rule or matrix rule mode, and that mode is passed to the view model. Any other element
 * type throws instead of returning a view.
 */
using System.Linq;
using System.Web.Mvc;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Mapping;
using Debugger = ZalvoVia.Mvc.Host.Models.Debugger.DebuggerModel;
using ZalvoVia.Mvc.Host.Models.Debugger;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Flow.Service.Debugging;
using ZalvoVia.Security;
using System;
using UnitTestRunner = ZalvoVia.Mvc.Host.Models.Debugger.UnittestRunnerModel;

namespace ZalvoVia.Mvc.Host.Controllers
{
	public class DebuggerController : DecisionsController
	{
		public ActionResult CreateDebugger(string entityId)
		{
			// A new GUID is generated on every call, so each debugger view gets its own top
			// tracking id.
			Debugger model = new Debugger() { TopTrackingId = Guid.NewGuid().ToString() };


			AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
			ElementRegistration reg = ServiceHolder.ConfigurationStorageService.GetByID(userContext, entityId);

			model.EntityName = reg.EntityName;
			// True only when OutcomeData is not empty and at least one outcome has output data.
			// For example, outcomes with 0 and 2 outputs give true.
			model.HasOutputs = ArrayUtilities.IsNotEmpty(reg.OutcomeData) && reg.OutcomeData.Any(outcome => ArrayUtilities.IsNotEmpty(outcome.OutputData));
			// Checks run in the order Flow, DecisionRule, MatrixRule. A registration carrying
			// several types takes the first match.
			if (reg.ElementAttribute != null && reg.ElementAttribute.Contains(ElementType.Flow))
			{
				model.DebuggerType = DebuggerModelType.Flow;

				FlowDebugServiceClient client = new FlowDebugServiceClient();
				// Inputs declared on the registration are enough. Because of the short-circuit ||,
				// the flow debug service is asked only when there are none.
				if ((reg.InputData != null && reg.InputData.Length > 0) || client.FlowHasInputsForDebug(userContext, entityId))
				{
					model.HasInputs = true;
				}
			}
			else if (reg.ElementAttribute != null && reg.ElementAttribute.Contains(ElementType.DecisionRule))
			{
				model.DebuggerType = DebuggerModelType.Rule;

				RuleDebugServiceClient client = new RuleDebugServiceClient();
				if ((reg.InputData != null && reg.InputData.Length > 0) || client.RuleHasInputsForDebug(userContext, entityId))
				{
					model.HasInputs = true;
				}
			}
			else if (reg.ElementAttribute != null && reg.ElementAttribute.Contains(ElementType.MatrixRule))
			{
				model.DebuggerType = DebuggerModelType.MatrixRule;

				// Matrix rules rely only on the registered InputData; no debug service is
				// consulted.
				if (reg.InputData != null && reg.InputData.Length > 0)
				{
					model.HasInputs = true;
				}
			}
			else
				throw new InvalidOperationException("Unsupported element registration type.");
			
            return PartialView("Debugger", model);
		}

		public ActionResult GetUnitTestRunnerView(string topEntityId)
		{
			// A whitespace-only id is rejected as well, with ArgumentNullException.
			if (string.IsNullOrWhiteSpace(topEntityId)) throw new ArgumentNullException(nameof(topEntityId));
			ViewBag.IsDynamicObject = true;

			var elementRegistration = ServiceHolder.ConfigurationStorageService.GetByID(ContextHolder.GetCurrentUserContext(), topEntityId);
			if (elementRegistration == null) throw new Exception("ElementRegistration is not found by Id: " + topEntityId);

			UnittestRunnerModelType unitTestType;
			// Uses the same Flow, DecisionRule, MatrixRule priority as CreateDebugger.
			if (elementRegistration.ElementAttribute.Contains(ElementType.Flow)) unitTestType = UnittestRunnerModelType.Flow;
			else if (elementRegistration.ElementAttribute.Contains(ElementType.DecisionRule)) unitTestType = UnittestRunnerModelType.Rule;
			else if (elementRegistration.ElementAttribute.Contains(ElementType.MatrixRule)) unitTestType = UnittestRunnerModelType.MatrixRule;
			else throw new Exception("ElementRegistration '" + topEntityId + "' does not support UnitTests");

			return PartialView("~/Views/Debugger/UnitTestRunner.cshtml", new UnitTestRunner(topEntityId, unitTestType));
		}

        public ActionResult DebuggerScripts()
        {
            return PartialView("Debugger_Scripts");
        }
    }
}
