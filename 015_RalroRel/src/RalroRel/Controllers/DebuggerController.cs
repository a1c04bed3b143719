/*
 * Builds the partial views for the debugger and the unit test runner. CreateDebugger either
 * returns a fixed global model or looks up the element registration for the given id. From that
 * registration it fills a DebuggerModel with the name, whether there are outputs and inputs, and
 * which debugger type to use. The type comes from the registration's element attributes, checked
 * in the order Flow, Rule, MatrixRule, and each type asks its own debug service whether inputs
 * exist. GetUnitTestRunnerView uses the same order to pick the runner type and throws for ids that
 * are blank, unknown or of another kind.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RalroRel.Helpers;
using RalroRel.Models.Debugger;
using ZalvoVia.Mvc.Host.Models.Debugger;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using RalroRel.Utilities;

namespace RalroRel.Controllers
{
    [Authorize]
    public class DebuggerController : Controller
    {
        private readonly AbstractUserContext userContext;
        private readonly ConfigurationStorageService configurationStorageService;
        private readonly FlowDebugService flowDebugService;
        private readonly RuleDebugService ruleDebugService;
        private readonly MatrixRuleDebugService matrixruleDebugService;
        private readonly DeviceUtilities deviceUtilities;

        public DebuggerController(ContextHolder contextHolder, 
            ConfigurationStorageService configurationStorageService, 
            FlowDebugService flowDebugService, 
            RuleDebugService ruleDebugService, 
            MatrixRuleDebugService matrixruleDebugService,
            DeviceUtilities deviceUtilities)
        {
            this.userContext = contextHolder.GetCurrentUserContext();
            this.configurationStorageService = configurationStorageService;
            this.flowDebugService = flowDebugService;
            this.ruleDebugService = ruleDebugService;
            this.matrixruleDebugService = matrixruleDebugService;
            this.deviceUtilities = deviceUtilities;
        }

        /// <summary>
        /// entityType is compared exactly, so "global" in lower case takes the registration path
        /// rather than the global one.
        /// </summary>
        public ActionResult CreateDebugger(string entityId, string entityType)
        {
            DebuggerModel debugger;
            if (entityType != "Global")
            {
                // Each non-global debugger gets a fresh GUID string as its top tracking id.
                debugger = new DebuggerModel
                {
                    TopTrackingId = Guid.NewGuid().ToString()
                };

                var registration = configurationStorageService.GetByID(userContext, entityId);
                // HasOutputs below is true only when OutcomeData is non-empty and at least one
                // outcome has non-empty OutputData; outcomes that all lack output data leave it
                // false.
                debugger.EntityName = registration.EntityName;

                // Check "HasOutputs".
                debugger.HasOutputs = ArrayUtilities.IsNotEmpty(
                        registration.OutcomeData) && registration.OutcomeData.Any(
                        outcome => ArrayUtilities.IsNotEmpty(outcome.OutputData));

                // The first matching attribute wins, so a registration marked both Flow and Rule
                // is debugged as a Flow. HasInputs keeps its default unless the service reports
                // inputs.
                if (registration.ElementAttribute != null
                    && registration.ElementAttribute.Contains<ElementType>(
                        ElementType.Flow))
                {
                    debugger.DebuggerType = DebuggerModelType.Flow;

                    // "True" only if Flow contains InputMapper Element.
                    if (flowDebugService.FlowHasInputsForDebug(userContext, entityId))
                    {
                        debugger.HasInputs = true;
                    }
                }
                else if (registration.ElementAttribute != null
                    && registration.ElementAttribute.Contains<ElementType>(
                        ElementType.Rule))
                {
                    debugger.DebuggerType = DebuggerModelType.Rule;

                    // "True" only if Rule contains Input Variable.
                    if (ruleDebugService.RuleHasInputsForDebug(userContext, entityId))
                    {
                        debugger.HasInputs = true;
                    }
                }
                else if (registration.ElementAttribute != null
                         && registration.ElementAttribute.Contains<ElementType>(
                             ElementType.MatrixRule))
                {
                    debugger.DebuggerType = DebuggerModelType.MatrixRule;

                    // "True" only if Rule contains Input Variable.
                    if (matrixruleDebugService.MatrixRuleHasInputsForDebug(userContext, entityId))
                    {
                        debugger.HasInputs = true;
                    }
                }
                else
                {
                    // Registrations with no attributes, or none of the three kinds, fail here
                    // instead of producing a debugger without a type.
                    throw new InvalidOperationException("Unsupported element registration type.");
                }
            }
            else //global debuggr doesn't initiate any entity so we  just ivoke the  other logic path
            {
                debugger = GetGlobalDebuggerModel();
            }

            return PartialView("Debugger", debugger);
        }

        /// <summary>
        /// Shared by CreateDebugger and GlobalDebugger. Unlike the entity path, it sets a theme
        /// stylesheet path from the device utilities, reports no inputs or outputs, and ends with
        /// an empty top tracking id.
        /// </summary>
        private DebuggerModel GetGlobalDebuggerModel()
        {
            var model = new DebuggerModel();
            model.TopTrackingId = Guid.NewGuid().ToString();
            model.EntityName = "Global Debugger";
            model.HasInputs = false;
            model.HasOutputs = false;
            model.DebuggerType = DebuggerModelType.Global;
            model.TopTrackingId = string.Empty;
            model.ThemeFilePath = deviceUtilities.GetStyleSheetPath();
            return model;
        }

        public ActionResult GlobalDebugger()
        {
            var model = GetGlobalDebuggerModel();
            // Only the standalone global view shows a header; CreateDebugger leaves ShowHeader
            // unset.
            model.ShowHeader = true;
            return PartialView("GlobalDebugger", model);
        }

        public ActionResult GetUnitTestRunnerView(string topEntityId)
        {
            // Empty and whitespace-only ids are rejected too, with the same ArgumentNullException
            // as null.
            if (string.IsNullOrWhiteSpace(topEntityId))
            {
                throw new System.ArgumentNullException(nameof(topEntityId));
            }

            ViewBag.IsDynamicObject = true;

            // Validate entityIdToDebug
            var entityRegistration = configurationStorageService.GetByID(userContext, topEntityId);
            if (entityRegistration == null)
            {
                throw new System.Exception($"ElementRegistration is not found by Id: {topEntityId}");
            }

            UnittestRunnerModelType modelType;
            // Same Flow, Rule, MatrixRule priority as CreateDebugger, so both views classify a
            // registration alike.
            if (entityRegistration.ElementAttribute.Contains<ElementType>(ElementType.Flow))
            {
                modelType = UnittestRunnerModelType.Flow;
            }
            else if (entityRegistration.ElementAttribute.Contains<ElementType>(ElementType.Rule))
            {
                modelType = UnittestRunnerModelType.Rule;
            }
            else if (entityRegistration.ElementAttribute.Contains<ElementType>(ElementType.MatrixRule))
            {
                modelType = UnittestRunnerModelType.MatrixRule;
            }
            else
            {
                throw new System.Exception($"ElementRegistration '{topEntityId}' does not support UnitTests");
            }

            // The full view path is given because the view file name differs from the action name.
            return PartialView("~/Views/Debugger/UnitTestRunner.cshtml", new UnittestRunnerModel(topEntityId, modelType));
        }

        public ActionResult DebuggerScripts()
        {
            return PartialView("Debugger_Scripts");
        }
    }
}
