/*
 * Opens the rule designer page and its property-grid editor. RuleDesigner loads the rule's
 * registration, flags truth tables and builds a page model whose header marks the element as a
 * savable rule. GetContextEditorForRule resolves an editing context for a rule session when none
 * is given and hands it to GetProperyGridView. GetProperyGridView registers an editor and renders
 * that editor's snapshot.
 */
using System;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Controllers;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using ZalvoVia.Mvc.Host.Models.Home;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Security;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Controllers
{
    public class RuleDesignerController : DecisionsController
    {
        public ActionResult RuleDesigner(string ruleId, string instanceId, bool inLayer = false, string sampleId = null)
        {
            // A blank or whitespace ID throws before any lookup and an unknown ID throws after it,
            // so callers get an exception rather than an empty designer.
            if (string.IsNullOrWhiteSpace(ruleId))
                throw new ArgumentNullException(nameof(ruleId));
            ElementRegistration ruleRegistration = ServiceHolder.ConfigurationStorageService.GetByID(ContextHolder.GetCurrentUserContext(), ruleId);
            if (ruleRegistration == null)
                throw new Exception("Rule not found by Id: " + ruleId);
            
            RuleDesignerModel model = new RuleDesignerModel(instanceId)
            {
                RuleId = ruleId,
                ThemeFilePath = GenerateThemeData(null, null, null),
                IsTruthTable = (ruleRegistration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.TruthTable),
                SampleId = sampleId,
            };

            model.HeaderModel = new DesignerHeaderModel
            {
                Name = ruleRegistration.Name,
                ElementAttribute = ElementType.Rule,
                CanSave = true,
                IsOpenInLayer = inLayer
            };

            return View("RuleDesigner", model);
        }

        public ActionResult GetContextEditorForRule(string ruleSessionId, string contextId)
        {
            var user = ContextHolder.GetCurrentUserContext();
            if (string.IsNullOrWhiteSpace(contextId))
                contextId = ServiceHolder.RuleEditService.GetEditContextForRule(user, ruleSessionId);

            return GetProperyGridView(contextId);
        }

        public ActionResult GetProperyGridView(string contextId)
        {
            var user = ContextHolder.GetCurrentUserContext();
            // A new editor is registered on every call, and the snapshot is read with that
            // editor's ID, so the two calls cannot be swapped.
            var editorId = ServiceHolder.ContextProviderService.RegisterEditor(user, contextId);
            var snapshot = ServiceHolder.ContextProviderService.GetSnapshot(user, editorId);
            var model = new ContextProviderNodeModel
            {
                EditingContextID = editorId,
                ContextProviderNode = snapshot,
                HideOkCancelButtons = true
            };
            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
        }
    }
}
