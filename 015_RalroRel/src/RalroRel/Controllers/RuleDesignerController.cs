/*
 * Hosts the rule designer page and the property grid it uses to edit a rule's context.
 * RuleDesigner checks that the rule exists before it builds the page model.
 * GetContextEditorForRule resolves a context id, falling back to the rule session's own edit
 * context, and hands it to GetProperyGridView. That method registers an editor and renders a
 * snapshot of it as a partial view. Each action reads the current user context fresh from the
 * holder rather than caching it.
 */
using System;
using TorveNor.ServiceLayer;
using RalroRel.Helpers;
using ZalvoVia.Mvc.Host.Models.Home;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using RalroRel.Utilities;

namespace RalroRel.Controllers
{
    [Authorize]
    public class RuleDesignerController : Controller
    {
        private readonly ConfigurationStorageService configurationStorageService;
        private readonly ContextProviderService contextProviderService;
        private readonly RuleEditService ruleEditService;
        private readonly ContextHolder contextHolder;
        private readonly DeviceUtilities deviceUtilities;

        public RuleDesignerController(ConfigurationStorageService configurationStorageService, ContextProviderService contextProviderService, RuleEditService ruleEditService, ContextHolder contextHolder, DeviceUtilities deviceUtilities)
        {
            this.configurationStorageService = configurationStorageService;
            this.contextProviderService = contextProviderService;
            this.ruleEditService = ruleEditService;
            this.contextHolder = contextHolder;
            this.deviceUtilities = deviceUtilities;
        }

        public IActionResult RuleDesigner(string ruleId, string instanceId, bool inLayer = false, string sampleId = null, bool openTableAsStatementRule = false)
        {
            // A null, empty or whitespace id is rejected up front, so storage is never queried
            // with a blank id.
            if (string.IsNullOrWhiteSpace(ruleId))
                throw new ArgumentNullException("ruleId");

            var userContext = this.contextHolder.GetCurrentUserContext();

            var rule = this.configurationStorageService.GetByID(userContext, ruleId);
            // A missing rule ends the request with an exception rather than opening an empty
            // designer.
            if (rule == null)
                throw new Exception("Rule not found by Id: "+ruleId);

            var model = new RuleDesignerModel(instanceId) {
                RuleId = ruleId, 
                ThemeFilePath = this.deviceUtilities.GetStyleSheetPath(), 
                OpenTableAsStatementRule = openTableAsStatementRule,
                SampleId = sampleId };
            // Only a designer opened in a layer gets a full header, with the rule name, the rule
            // element type and saving enabled. Otherwise the header carries just the flag, which
            // is false here.
            if (inLayer)
            {
                model.HeaderModel = new DesignerHeaderModel() {
                    Name = rule.Name, 
                    ElementAttribute = ElementType.Rule, 
                    CanSave = true,
                    IsOpenInLayer = inLayer };
            }
            else
            {
                model.HeaderModel = new DesignerHeaderModel() { IsOpenInLayer = inLayer };
            }
            return this.View("RuleDesigner", model);
        }

        public IActionResult GetContextEditorForRule(string ruleSessionId, string contextId)
        {
            var userContext = this.contextHolder.GetCurrentUserContext();

            // An explicit contextId wins. A blank one is replaced by the edit context that the
            // rule edit service reports for this rule session.
            if (string.IsNullOrWhiteSpace(contextId))
            {
                contextId = this.ruleEditService.GetEditContextForRule(userContext, ruleSessionId);
            }

            return GetProperyGridView(contextId);
        }

        public IActionResult GetProperyGridView(string contextId)
        {
            var userContext = this.contextHolder.GetCurrentUserContext();
            // Registering comes first because the snapshot is read by the editing id that
            // registration returns, not by the id passed in.
            var editingContextId = contextProviderService.RegisterEditor(userContext, contextId);
            var contextProviderNode = this.contextProviderService.GetSnapshot(userContext, editingContextId);
            var contextProviderNodeModel = new ContextProviderNodeModel() { EditingContextID = editingContextId, ContextProviderNode = contextProviderNode, HideOkCancelButtons = true };

            return this.PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", contextProviderNodeModel);
        }
    }
}
