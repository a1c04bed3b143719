/*
 * Serves the HtmlPage area's form and flow endpoints for signed-in users. Actions start, resume
 * and confirm flows through the flow and form services, then turn the returned
 * FlowExecutionStateInstruction into a response. Most of them end in DisplayFlowInstruction, which
 * hands the instruction to a view component, or in the FormRenderer partial view built from
 * GetFormSurfaceModel. Before a flow starts, its inputs are gathered from request bodies, request
 * values and page context by the two GetInputsFromParameters helpers. The other actions build JSON
 * for folder and element pickers and render property grids. Service calls use the user context
 * captured at construction, except in FillAssignment, RunStartupInstruction and
 * FillAssignmentInternal, which ask the context holder again.
 */
using RalroRel.Areas.HtmlPage.Models.Form;
using RalroRel.Helpers;
using RalroRel.Models;
using RalroRel.Utilities;
using RalroRel.ViewComponents;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Tree;
using ZalvoVia.Mvc.Host.Models.Tree;
using ZalvoVia.Mvc.Host.Areas.Dialog.Models;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalroRel.Areas.HtmlPage.Controllers
{
    /// <summary>
    /// Every action requires an authenticated user and is routed under the HtmlPage area.
    /// </summary>
    [Authorize]
    [Area("HtmlPage")]
    public class FormController : Controller
    {
        private readonly ContextHolder contextHolder;
        private readonly FormService formService;
        private readonly FlowExecutionService flowExecutionService;
        private readonly ConfigurationStorageService configurationStorageService;
        private readonly ContextProviderService contextProviderService;
        /// <summary>
        /// Read once in the constructor and reused by most actions; it is null when no context
        /// holder was supplied.
        /// </summary>
        private AbstractUserContext userContext;
        private readonly DeviceUtilities deviceUtilities;

        /// <summary>
        /// Parameter names shared by RunFlow, RunFlowOnPage and ExecuteFlow. RunFlow sends them to
        /// the flow as data pairs, and the others put them in a parameter dictionary.
        /// </summary>
        public const string Parameter_FolderId = "FolderId";
        public const string Parameter_PageName = "PageName";

        /// <summary>
        /// Key under which RunFlowOnPage stores the page component id among the flow parameters.
        /// </summary>
        public static string FLOW_EXECUTION_CONTEXTID = "__FLOW_EXECUTION_CONTEXTID__";

        public FormController(
                ContextHolder contextHolder
                , FormService formService
                , FlowExecutionService flowExecutionService
                , ConfigurationStorageService configurationStorageService, 
                ContextProviderService contextProviderService, 
                DeviceUtilities deviceUtilities)
        {
            this.contextHolder = contextHolder;
            this.formService = formService;
            this.flowExecutionService = flowExecutionService;
            this.configurationStorageService = configurationStorageService;
            this.contextProviderService = contextProviderService;
            // The context is fetched here once. Actions that call the context holder themselves
            // get it at the time of the call instead.
            this.userContext = contextHolder?.GetCurrentUserContext();
            this.deviceUtilities = deviceUtilities;

        }

        /// <summary>
        /// Starts the flow with the posted parameters through the form service and renders the
        /// returned instruction in the caller's page instance.
        /// </summary>
        [HttpPost]
        public IActionResult UpdateRunFlowSilverpart([FromBody] RunFlowPartInputModel runFlowPartInputModel)
        {
            FlowExecutionStateInstruction flowExecutionStateInstruction =
                formService.StartFlowWithFormAndData(userContext, runFlowPartInputModel.FlowId, runFlowPartInputModel.Parameters);

            return DisplayFlowInstruction(flowExecutionStateInstruction, runFlowPartInputModel.InstanceId);
        }

        /// <summary>
        /// Common exit for most actions. It passes the instruction and instance id as named
        /// arguments to the DisplayFlowInstruction view component.
        /// </summary>
        public IActionResult DisplayFlowInstruction(FlowExecutionStateInstruction instruction, string instanceID)
        {
            return ViewComponent(typeof(RalroRel.ViewComponents.DisplayFlowInstruction),
                new { Instruction = instruction, instanceID = instanceID });
        }

        [Route("Form/ExecuteFlow")]
        public IActionResult ExecuteFlow(string flowId, string instanceId = null, string folderId = null)
        {
            // The flow id and folder id reach the view component in one dictionary; the folder
            // entry is stored even when folderId is null.
            var test = new Dictionary<string, object>()
            {
                { "flowId", flowId },
                { Parameter_FolderId, folderId}
            };

            return this.ExecuteRunFlowAction(test, instanceId);
        }

        public IActionResult ExecuteRunFlowAction(Dictionary<string, object> parameters, string instanceID = null)
        {
            return ViewComponent(typeof(ExecuteRunFlowActionViewComponent),
                new { parameters = parameters, instanceID = instanceID });
        }

        public IActionResult ShowFlowInputDialog(string flowId, string instanceId)
        {
            // The editing context is registered before the flow's existence is checked below, so
            // registration happens even for an unknown flowId.
            string editingContext = flowExecutionService.RegisterContextProviderForInputs(userContext, flowId);

            ElementRegistration flowRegistration = configurationStorageService.GetByID(userContext, flowId);
            if (flowRegistration == null)
            {
                throw new Exception($"flowId = '{flowId}' does not exist");
            }

            // The dialog is set up for profiling: ForProfiler is on, the buttons carry profiling
            // labels, saving is allowed, no parameters are preset, and the folder comes from the
            // flow's registration.
            var runFlowInDialogModel = new EditFlowInputModel()
            {
                AllowSaving = true,
                FlowId = flowId,
                FolderId = flowRegistration.EntityFolderID,
                SaveAndRunButtonContent = "Save & Profile",
                RunButtonContent = "Profile",
                EditingContext = editingContext,
                Parameters = new Dictionary<string, object>(),
                TopFlowInstanceID = instanceId,
                ForProfiler = true
            };

            return PartialView("~/Areas/HtmlPage/Views/Form/EditFlowInputDialogView.cshtml", runFlowInDialogModel);
        }

        public IActionResult ExecuteReportDistributionFlow(string flowId, string reportViewerContextID, string instanceId)
        {
            // Unlike ExecuteFlow, this sets InputsFromParameters to true and passes the report
            // viewer context id instead of a folder.
            var test = new Dictionary<string, object>()
            {
                { "flowId", flowId },
                { "InputsFromParameters", true },
                {"ReportViewerContextID",reportViewerContextID}
            };
            return ExecuteRunFlowAction(test, instanceId);
        }

        public IActionResult ConfirmFlowInputs(string flowId, string contextId, string parameter_FlowTrackingId, string instanceID)
        {
            FlowExecutionStateInstruction instruction;
            // A non-blank tracking id selects the service call that starts under that tracking id;
            // otherwise the flow starts from the editing data alone.
            if (!string.IsNullOrWhiteSpace(parameter_FlowTrackingId))
            {
                instruction = flowExecutionService.StartFlowWithEditingDataAndTrackingId(userContext, flowId, contextId, parameter_FlowTrackingId);
            }
            else
            {
                instruction = flowExecutionService.StartFlowWithEditingData(userContext, flowId, contextId);
            }

            return DisplayFlowInstruction(instruction, instanceID);
        }

        /// <summary>
        /// Builds the JSON node list for a flow picker at one folder level. Entries come in a fixed
        /// order: an optional "Current:" folder, an optional "Parent:" link, the visible direct
        /// subfolders, then the folder's flows sorted by name.
        /// </summary>
        public JsonResult GetItemsFromFolder([FromServices] FolderService folderService, [FromServices] PortalSettingsService portalSettingsService,
            string folderId, string currentFolderId, bool isRoot, string folderFromValue, bool isParentLink)
        {
            // Filter that keeps only flow registrations. The same instance is given to every
            // folder node and to the flow query below.
            var filter = new IntersectFilter(Array.Empty<BaseElementRegistrationFilter>())
            {
                FilterList = new BaseElementRegistrationFilter[]
                {
                    new ElementTypeFilter(Array.Empty<ElementType>())
                    {
                        Attributes = new[] { ElementType.Flow }
                    }
                }
            };

            var types = new[] { ElementType.Flow };
            GetElementRegistrationFrom folderFrom = GetElementRegistrationFrom.None;
            // Only the exact string "0" switches folder nodes to FoldersWithConfiguration; any
            // other value, including null, leaves None.
            if (folderFromValue == "0")
            {
                folderFrom = GetElementRegistrationFrom.FoldersWithConfiguration;
            }

            DesignerSettings designerSettings = portalSettingsService.GetDesignerSettings(userContext);
             List<IHtmlNodeModel> items = new List<IHtmlNodeModel>();

            if (!String.IsNullOrWhiteSpace(currentFolderId))
            {
                // The current folder is offered only at the root level, when a current folder id
                // is given and the designer settings allow it. An id that does not resolve to a
                // folder adds nothing.
                if (isRoot && designerSettings.ShowCurrentFolderInPickers)
                {
                    Folder currentFolder = folderService.GetByID(userContext, currentFolderId);
                    if (currentFolder != null)
                    {
                        items.Add(new ElementRegistrationFolderNodeModel(currentFolder.FolderID, $"Current: {currentFolder.EntityName}", false, types, folderFrom, filter));
                    }
                }
            }

            // The parent link depends on the designer setting and on folderId resolving to a
            // folder.
            if (isParentLink && designerSettings.ShowParentFolderInPickers)
            {
                Folder currentFolder = folderService.GetByID(userContext, folderId);
                if (currentFolder != null)
                {
                    // A folder with a parent folder id links to the first entry returned by
                    // GetParentFolders, and only when that entry is shown in the tree. A folder
                    // without one links to the root, which uses an empty id and None whatever
                    // folderFromValue was.
                    if (!string.IsNullOrWhiteSpace(currentFolder.EntityFolderID))
                    {
						var fullPath = folderService.GetParentFolders(userContext, folderId);
						if (!ArrayUtilities.IsEmpty(fullPath) && fullPath[0].ShowInTree)
						{
							items.Add(new ElementRegistrationFolderNodeModel(fullPath[0].FolderId, $"Parent: {fullPath[0].FolderDisplayName}", true, types, folderFrom, filter));
						}
                    }
                    else
                    {
						items.Add(new ElementRegistrationFolderNodeModel(String.Empty, "Parent: [root]", false, types, GetElementRegistrationFrom.None, filter));
                    }
                }
            }

            // Subfolders are fetched for folderId, not for currentFolderId.
            Folder[] subFolders = folderService.GetSubFolders(userContext, folderId);

            // Keeps only subfolders whose parent id equals folderId and that are shown in the
            // tree; null entries are dropped.
            items.AddRange(subFolders
                .Where(f => f != null && f.EntityFolderID == folderId && f.ShowInTree)
                .Select(f => new ElementRegistrationFolderNodeModel(f.FolderID, f.EntityName, false, types, folderFrom, filter))
                .ToArray()
            );
                
            ElementRegistration[] flows = configurationStorageService.FindConfigurationsInFolderByQuery(userContext, folderId, filter);
            // Flows are sorted by EntityName and become leaf nodes carrying the component
            // registration id.
            items.AddRange(flows.OrderBy(e => e.EntityName).Select(r => new ElementRegistrationNode(r.EntityName, r.ComponentRegistrationId)).ToArray());

            return Json(items);
        }

        /// <summary>
        /// Fetches the next form in the session for the given tracking ids, using a user context
        /// read at call time.
        /// </summary>
        public IActionResult FillAssignment(string flowtrackingId, string steptrackingId, string instanceID)
        {
            NextFormInSessionInstruction instruction = formService.GetNextFormInSessionInstruction(
               contextHolder.GetCurrentUserContext(),
               flowtrackingId,
               steptrackingId);

            return DisplayFlowInstruction(instruction, instanceID);
        }

        public IActionResult RunStartupInstruction([FromServices] PortalSettingsService portalSettingsService, string instanceID)
        {
            FlowExecutionStateInstruction instruction = portalSettingsService.GetStartupInstruction(
                contextHolder.GetCurrentUserContext());
            // When the portal settings hold no startup instruction for the user, an empty result
            // is returned instead of a rendered flow.
            if (instruction != null)
            {
                return DisplayFlowInstruction(instruction, instanceID);
            }
            else
            {
                return new EmptyResult();
            }
        }

        [Route("Form/RunFlow")]
        public IActionResult RunFlow([FromBody] RunFlowInDialogModel runFlowInDialogModel)
        {
            // A null or empty FlowId is rejected before any service call.
            if (string.IsNullOrEmpty(runFlowInDialogModel.FlowId))
            {
                throw new ArgumentNullException("flowId");
            }

            // Only the flow's declared inputs are resolved. When the flow declares none, no lookup
            // runs and missingInputs stays null.
            DataDescription[] inputsToPass = flowExecutionService.GetFlowInputsOnly(userContext, runFlowInDialogModel.FlowId);
            FlowExecutionStateInstruction stateInstruction = null;

            List<DataPair> dataPairs = new List<DataPair>();
            
            // Pairs sent in the body come first, then the inputs resolved from parameters and the
            // request, then the folder and page pairs.
            if (ArrayUtilities.IsNotEmpty(runFlowInDialogModel.InputData))
            {
                dataPairs.AddRange(runFlowInDialogModel.InputData);
            }

            DataDescription[] missingInputs = null;
            if (!ArrayUtilities.IsEmpty(inputsToPass))
            {
                dataPairs.AddRange(GetInputsFromParameters(inputsToPass, runFlowInDialogModel.FolderId, runFlowInDialogModel.PageName, runFlowInDialogModel.PageContextId, out missingInputs));
            }

            // FolderId and PageName are appended unconditionally, even when null or already
            // present. PageContextId is added only when no pair of that name exists yet.
            dataPairs.Add(new TorveNor.ServiceLayer.Services.ContextData.DataPair(Parameter_FolderId, runFlowInDialogModel.FolderId));
            dataPairs.Add(new TorveNor.ServiceLayer.Services.ContextData.DataPair(Parameter_PageName, runFlowInDialogModel.PageName));
            if (!dataPairs.Any(s => s.Name == "PageContextId"))
            {
                dataPairs.Add(new TorveNor.ServiceLayer.Services.ContextData.DataPair("PageContextId", runFlowInDialogModel.PageContextId));
            }

            // The required-input check runs after the list is built but before the flow starts, so
            // a missing input stops the run unless IgnoreMissingInputs is set. Example: missing
            // inputs A and B give "Inputs 'A', 'B' are required and were not passed in."
            if (!runFlowInDialogModel.IgnoreMissingInputs && !ArrayUtilities.IsEmpty(missingInputs))
            {
                throw new TorveNor.BusinessRuleException("Inputs '" + string.Join("', '", missingInputs.Select(x=>x.Name)) + "' are required and were not passed in.");
            }

            stateInstruction = flowExecutionService.StartFlowWithData(userContext, runFlowInDialogModel.FlowId, dataPairs.ToArray());
            if (stateInstruction == null)
            {
                throw new Exception("Instruction cannot be null");
            }

            // Set on ViewBag before rendering so the FormRenderer view has the device flag
            // available.
            ViewBag.IsMobile = deviceUtilities.IsMobileOrMobileTablet();

            FormSurfaceModel model = GetFormSurfaceModel<FormSurfaceModel>(stateInstruction, runFlowInDialogModel.InstanceId);
            
            return PartialView("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml", model);
        }

        /// <summary>
        /// Resumes a flow at a step and renders it in the FormRenderer view. If fetching the step
        /// throws, the error is rethrown unless three things hold: a flowId was given, the flow's
        /// info exists, and the message carries the [ContinueNotAllowedException] marker. Only then
        /// is the invalid-tracking-id view shown, with the flow info, the exception and both
        /// tracking ids.
        /// </summary>
        [Route("Form/ResumeFlowWithTrackingId")]
        public IActionResult ResumeFlowWithTrackingId([FromServices] FlowEditService flowEditService, string flowTrackingId, string stepTrackingId, string flowId, string instanceID)
        {
            FlowExecutionStateInstruction stateInstruction = null;
            try
            {
                stateInstruction = flowExecutionService.GetInstructionsForStep(userContext, flowTrackingId, stepTrackingId);
            }
            catch (Exception e)
            {
                if (string.IsNullOrEmpty(flowId))
                {
                    throw;
                }

                FlowInfo flowInfo = flowEditService.GetFlowInfo(userContext, flowId);
                if (flowInfo == null)
                {
                    throw;
                }

                if (e.Message != null && e.Message.Contains("[ContinueNotAllowedException]"))
                {
					return PartialView("~/Areas/HtmlPage/Views/Form/_invalidFlowTrackingID.cshtml", new FlowTrackingExceptionModel()
					{
						FlowInfo = flowInfo,
						Exception = e,
                        FlowTrackingId = flowTrackingId,
						FlowStepTrackingId = stepTrackingId
					});
                }
                else
                {
                    throw;
                }
            }

            return ResumeFlowWithInstruction<FormSurfaceModel>(stateInstruction, instanceID);
        }

        /// <summary>
        /// Debug variant of ResumeFlowWithTrackingId with the same error handling.
        /// </summary>
        [Route("Form/ResumeFlowWithTrackingIdForDebug")]
        public IActionResult ResumeFlowWithTrackingIdForDebug([FromServices] FlowEditService flowEditService,
            string flowTrackingId, string stepTrackingId, string flowId, string instanceId)
        {
            FlowExecutionStateInstruction stateInstruction = null;
            try
            {
                stateInstruction = flowExecutionService.GetInstructionsForStep(userContext, flowTrackingId, stepTrackingId);
                // A RunFlowWithFormInstruction is swapped for the next form in the session before
                // any rendering choice is made.
                if (stateInstruction is RunFlowWithFormInstruction)
                {
                    stateInstruction = formService.GetNextFormInSessionInstruction(userContext, flowTrackingId, stepTrackingId);
                }
            }
            catch (Exception e)
            {
                if (string.IsNullOrEmpty(flowId))
                {
                    throw;
                }

                FlowInfo flowInfo = flowEditService.GetFlowInfo(userContext, flowId);
                if (flowInfo == null)
                {
                    throw;
                }

                if (e.Message != null && e.Message.Contains("[ContinueNotAllowedException]"))
                {
					return PartialView("~/Areas/HtmlPage/Views/Form/_invalidFlowTrackingID.cshtml", new FlowTrackingExceptionModel()
					{
						FlowInfo = flowInfo,
						Exception = e,
                        FlowTrackingId = flowTrackingId,
						FlowStepTrackingId = stepTrackingId
					});
				}
                else
                {
                    throw;
                }
            }

            // An instruction that suggests a next form goes through FillAssignmentInternal, which
            // asks the form service again. Any other instruction is rendered with a
            // DebugFormSurfaceModel.
            if (stateInstruction is SuggestNextFormInSessionInstruction)
            {
                return this.FillAssignmentInternal(flowTrackingId, stepTrackingId, instanceId);
            }
            else
            {
                return ResumeFlowWithInstruction<DebugFormSurfaceModel>(stateInstruction, instanceId);
            }
        }

        /// <summary>
        /// Profiler variant. Like the debug path, it swaps a RunFlowWithFormInstruction for the
        /// next form in the session. It has no error handling and renders through the view
        /// component rather than the FormRenderer view.
        /// </summary>
        public IActionResult ResumeFlowForProfile(string flowTrackingId, string stepTrackingId, string instanceId)
        {
            FlowExecutionStateInstruction stateInstruction = null;

            stateInstruction = flowExecutionService.GetInstructionsForStep(userContext, flowTrackingId, stepTrackingId);

            if (stateInstruction is RunFlowWithFormInstruction)
            {
                stateInstruction = formService.GetNextFormInSessionInstruction(userContext, flowTrackingId, stepTrackingId);
            }

            return DisplayFlowInstruction(stateInstruction, instanceId);
        }

        /// <summary>
        /// Shared render path for resumed flows. T picks the surface model type, for example
        /// DebugFormSurfaceModel from the debug action.
        /// </summary>
        public IActionResult ResumeFlowWithInstruction<T>(FlowExecutionStateInstruction instruction, string instanceId) where T : FormSurfaceModel, new()
        {
            if (instruction == null)
            {
                throw new Exception("Instruction cannot be null");
            }

            ViewBag.IsMobile = deviceUtilities.IsMobileOrMobileTablet();

            FormSurfaceModel model = GetFormSurfaceModel<T>(instruction, instanceId);

            return PartialView("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml", model);
        }

        /// <summary>
        /// Loads the read-only form recorded for a debugging session. An id with no recorded form
        /// is rejected with a business rule error.
        /// </summary>
        public IActionResult ViewCompletedFormForDebugger([FromServices] DebugDataService debugDataService, string debuggingId, string instanceId)
        {
            ViewOnlyFormInstruction instruction = debugDataService.GetViewFormInstruction(userContext, debuggingId);

            if (instruction == null)
            {
                throw new TorveNor.BusinessRuleException("View form instruction not found.");
            }

            return DisplayFlowInstruction(instruction, instanceId);
        }

        public IActionResult RunReportLinkFlow([FromServices] ReportViewService reportViewService
            , [FromBody] RunFlowInlineFieldModel runFlowInlineFieldModel)
        {
            FlowExecutionStateInstruction stateInstruction = null;
            // A null body or a null instruction from the report service both end in an empty
            // content result rather than an error.
            if (runFlowInlineFieldModel != null)
            {
                stateInstruction = reportViewService.RunReportFlowLink(
                             userContext,
                            runFlowInlineFieldModel.ReportContextId,
                            runFlowInlineFieldModel.FlowId,
                            runFlowInlineFieldModel.RowId,
                            runFlowInlineFieldModel.ShowUI);
                if (stateInstruction != null)
                {
                    return DisplayFlowInstruction(stateInstruction, runFlowInlineFieldModel?.InstanceId);
                }
            }

            return Content("");
        }

        /// <summary>
        /// Runs a report group action over the selected row ids; showUI defaults to true, and a
        /// null instruction gives an empty result.
        /// </summary>
        public IActionResult RunGroupFlowReportAction([FromServices] ReportViewService reportViewService
            , string instanceId
            , string flowid
            , string reportContextID
            , int[] rowIds
            , bool showUI = true)
        {
            FlowExecutionStateInstruction stateInstruction = reportViewService.RunReportFlowGroupAction(
                         userContext,
                        reportContextID,
                        flowid,
                        rowIds,
                        showUI);

            if (stateInstruction != null)
            {
                return DisplayFlowInstruction(stateInstruction, instanceId);
            }

            return new EmptyResult();
        }

        public IActionResult RunSubDataFlow([FromBody] SubDataFlowInputModel subDataFlowInputModel)
        {
            // The instance id and the instruction reach the ExectueFlow view in one dictionary,
            // under the keys __instanceId and formInstruction. With a null body, every argument
            // passed to the service is null.
            var test = new Dictionary<string, object>() {
                    { "__instanceId",subDataFlowInputModel?.InstanceId}
                };

            FlowExecutionStateInstruction flowExecutionState = formService.StartSubDataFlow(userContext, subDataFlowInputModel?.FormSessionInfoId, subDataFlowInputModel?.SurfaceComponentInfo);
            test.Add("formInstruction", flowExecutionState);

            return View("ExectueFlow", test);
        }

        /// <summary>
        /// No service is called here. The tracking id and instance id go straight to the
        /// ExectueFlow view, under the same __instanceId key that RunSubDataFlow uses.
        /// </summary>
        public IActionResult ResumeFlow([FromBody] ResumeFlowModel resumeFlowModel)
        {
            var values = new Dictionary<string, object>()
            {
                {"flowTrackingId", resumeFlowModel.FlowTrackingId},
                {"__instanceId", resumeFlowModel.InstanceId}
            };
            return View("ExectueFlow", values);
        }

        /// <summary>
        /// Uses the injected contextProviderService parameter, not the field of the same name. A
        /// null or empty editingContextId gives an empty result. Otherwise the snapshot is shown as
        /// a dynamic property grid without OK and Cancel buttons.
        /// </summary>
        public IActionResult GetPropertyGridView([FromServices] ContextProviderService contextProviderService, string editingContextId)
        {
            if (!string.IsNullOrEmpty(editingContextId))
            {
                ContextProviderNode snapshot = contextProviderService.GetSnapshot(userContext, editingContextId);
                ContextProviderNodeModel model = new ContextProviderNodeModel
                {
                    ContextProviderNode = snapshot,
                    EditingContextID = editingContextId,
                    HideOkCancelButtons = true
                };

                ViewBag.IsDynamicObject = true;

                return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
            }
            else
            {
                return new EmptyResult();
            }
        }

        [Route("/Form/ExecuteRunForm")]
        public ActionResult ExecuteRunForm(string instanceID, string formid, string inputdataFlowId = null, string outputDataFlowId = null, string currentFolderId = null, string pageContextid = null)
        {
            // Forwards every query value, including the optional flow and folder ids, unchanged to
            // the ExecuteRunForm view component.
            return ViewComponent(typeof(ExecuteRunForm), new { instanceID = instanceID, formid = formid, inputdataFlowId = inputdataFlowId,
                outputDataFlowId = outputDataFlowId, currentFolderId= currentFolderId, pageContextid = pageContextid });
        }

        [Route("/Form/ExecuteRunFolderFlowAction")]
        public ActionResult ExecuteRunFolderFlowAction([FromBody] ExecuteRunFolderFlowActionModel executeRunFolderFlowActionModel)
        {
            return ViewComponent(typeof(ExecuteRunFolderFlowAction), new { flowId = executeRunFolderFlowActionModel.FlowId, instanceID = executeRunFolderFlowActionModel.InstanceID, dataPair = executeRunFolderFlowActionModel.dataPair});
        }

        /// <summary>
        /// Passes the assignment id, instance id and both visibility flags, which default to false,
        /// to the RunAssignmentForm view component.
        /// </summary>
        [Route("Form/RunAssignmentForm")]
        public IActionResult RunAssignmentForm([FromServices]AssignmentService assignmentService , [FromServices] AccountService accountService, string assignmentId, string instanceId, bool showAssignedToOthers = false, bool showCompletedAssignment = false)
        {
            return ViewComponent(typeof(RunAssignmentForm), 
                    new { assignmentId = assignmentId, instanceId = instanceId, showAssignedToOthers = showAssignedToOthers, showCompletedAssignment = showCompletedAssignment });
        }

        /// <summary>
        /// The instruction arrives as a JSON string and is handed to the view component as
        /// received.
        /// </summary>
        public IActionResult ResumeFlowWithJSONInstruction(string instruction, string instanceId)
        {
            return ViewComponent(typeof(ResumeFlowWithJsonInstructionViewComponent),
                new { instruction = instruction, instanceId = instanceId });
        }

        /// <summary>
        /// Collects every element reachable from the user's root folders for a picker. The editor
        /// configuration of the node at the given path picks the element types and filter. The
        /// comma-separated path "a,b" becomes ["a","b"], and a null path becomes an empty array.
        /// The JSON holds flowsAndIds: a pair of '#'-joined name and id strings built by
        /// GetChildItems, or null when no element is found.
        /// </summary>
        public async Task<JsonResult> LoadElementRegistrationPickerItems([FromServices] ContextProviderService contextProviderService, [FromServices] FolderService folderService, [FromBody] ElementRegistrationPickerInputModel elementRegistrationPickerModel)
        {
            List<string> rootFolderIds = new List<string>();
            string path = elementRegistrationPickerModel?.Path;
            string[] pathValue = path?.Split(',') ?? new string[0];
            string editingContextId = elementRegistrationPickerModel?.EditingContextId;
            ContextProviderNode partialSnapshot = contextProviderService.GetPartialSnapshot(userContext, editingContextId, pathValue);
            Folder[] myRootFolders = folderService.GetMyRootFolders(userContext);
            foreach (Folder folder in myRootFolders)
            {
                rootFolderIds.Add(folder.FolderID);
            }

            ContextProviderNodeModel model = new ContextProviderNodeModel
            {
                EditingContextID = editingContextId,
                ContextProviderNode = partialSnapshot,
                Path = pathValue
            };
            // Configuration value 0 holds the element types and value 1 holds the filter used by
            // the tree queries.
            ElementType[] elementTypes = (ElementType[])(model.ContextProviderNode?.EditorConfigurationValues[0]?.OutputValue);
            IntersectFilter elementTypeFilter = (IntersectFilter)(model.ContextProviderNode?.EditorConfigurationValues[1]?.OutputValue);

            // The tree starts from the ids of all the user's root folders. Each top-level item is
            // walked depth-first, and the same two-string array is threaded through every call.
            ElementForTree[] treeFolders =
            configurationStorageService.GetElementsForTree(userContext, rootFolderIds.ToArray(), false, true, elementTypes, elementTypeFilter);
            string[] flowsAndIds = null;
            if (treeFolders.Length != 0)
            {
                foreach (ElementForTree treeItem in treeFolders)
                {
                    flowsAndIds = GetChildItems(treeItem, flowsAndIds, editingContextId, path);
                }
            }

            return new JsonResult(new {flowsAndIds});

        }

        /// <summary>
        /// Builds the model read by the FormRenderer view. Step and form session ids are filled
        /// only for instructions deriving from BaseFormInSessionInstruction and are empty strings
        /// otherwise. The instruction must not be null, because its FlowTrackingId is read while
        /// the model is built.
        /// </summary>
        public static FormSurfaceModel GetFormSurfaceModel<T>(FlowExecutionStateInstruction instruction, string instanceId) where T : FormSurfaceModel, new()
        {
            T result = new T
            {
                FlowTrackingId = instruction.FlowTrackingId,
                FlowStepTrackingId = (instruction is BaseFormInSessionInstruction) ? (instruction as BaseFormInSessionInstruction).StepTrackingId : String.Empty,
                FormSessionId = (instruction is BaseFormInSessionInstruction) ? (instruction as BaseFormInSessionInstruction).FormSessionId : String.Empty,
                Instruction = instruction,
                AutoRestartOnComplete = false,
                IsFormHosted = true,
                InstanceID = instanceId
            };
            return result;
        }

        /// <summary>
        /// Public static variant that converts string values from a dictionary into typed data
        /// pairs. The native type from ToNativeType drives Convert.ChangeType; for example, when
        /// that type is Int32, the string "5" becomes 5.
        /// </summary>
        public static DataPair[] GetInputsFromParameters(DataDescription[] flowInputs, Dictionary<string, object> parameters)
        {
            List<DataPair> dataPairs = new List<DataPair>();

            foreach (DataDescription input in flowInputs)
            {
                if (!input.CanBeNull && !parameters.ContainsKey(input.Name))
                {
                    break;
                }

                QuameVex type = input.Type as QuameVex;
                // An input without a QuameVex type cannot be converted and aborts the whole call
                // with an exception.
                if (type == null)
                {
                    throw new Exception(String.Format("input from parameters must be a simple type input. Input Type = '{0}'", input.Type.Name));
                }
                Type nativeType = type.ToNativeType();

                // Throws InvalidCastException if the parameter value is not a string. A required
                // input with no key never reaches this line; an input that can be null and has no
                // key gets null here.
                string value = parameters.TryGetValue(input.Name, out object rawValue) ? (string)rawValue : null;
                object convertedValue = value == null ? null : Convert.ChangeType(value, nativeType);
                dataPairs.Add(new DataPair()
                {
                    Name = input.Name,
                    OutputValue = convertedValue
                });
            }

            return dataPairs.ToArray();
        }

        /// <summary>
        /// Resolves each declared flow input for RunFlow and reports required inputs without a
        /// value through missingInputs. Names are matched case-insensitively: folderid, pagename
        /// and pagecontextid take the given arguments when these are not blank. Every other input
        /// is read from the request.
        /// </summary>
        private DataPair[] GetInputsFromParameters(DataDescription[] flowInputs, string folderId, string pageName, string pageContextId, out DataDescription[] missingInputs)
        {
            List<DataPair> dataPairs = new List<DataPair>();
            List<DataDescription> missingParams = new List<DataDescription>();
            foreach (DataDescription input in flowInputs)
            {
                // Example: an input named FolderID matches "folderid" and receives folderId. With
                // a blank folderId, it falls through to the request lookup instead.
                if (!string.IsNullOrWhiteSpace(folderId) && string.Compare(input.Name, "folderid", true) == 0)
                {
                    dataPairs.Add(new DataPair(input.Name, folderId));
                }
                else if(!string.IsNullOrWhiteSpace(pageName) && string.Compare(input.Name, "pagename", true) == 0)
                {
                    dataPairs.Add(new DataPair(input.Name, pageName));
                }
                else if (!string.IsNullOrWhiteSpace(pageContextId) && string.Compare(input.Name, "pagecontextId", true) == 0)
                {
                    dataPairs.Add(new DataPair(input.Name, pageContextId));
                }
                else
                {
                    // When the lookup is blank, it retries with the spaces removed from the name.
                    // An input called "Order Count" therefore also matches a request value named
                    // OrderCount.
                    string value = this.HttpContext.Request.GetValue(input.Name);
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        value = this.HttpContext.Request.GetValue(input.Name.Replace(" ", ""));
                    }

                    // A blank value for an input that can be null becomes null, except for string
                    // inputs, which keep the value as it was received.
                    if (string.IsNullOrWhiteSpace(value) && !input.CanBeNull)
                    {
                        // Missing required inputs are collected rather than thrown, so the caller
                        // decides whether to fail.
                        missingParams.Add(input);
                    }
                    else
                    {
                        QuameVex type = input.Type as QuameVex;
                        if (type == null)
                        {
                            throw new Exception(String.Format("input from parameters must be a simple type input. Input Type = '{0}'", input.Type.Name));
                        }
                        Type nativeType = type.ToNativeType();

                        // Example: an input whose native type is Int32 with the value "42" becomes
                        // 42, while text that does not parse makes Convert.ChangeType throw.
                        object convertedValue = value == null || (string.IsNullOrWhiteSpace(value) && nativeType != typeof(string)) ? null : Convert.ChangeType(value, nativeType);
                        dataPairs.Add(new DataPair(input.Name, convertedValue));
                    }
                }
            }

            // Holds every required input left blank, and is empty when all were found.
            missingInputs = missingParams.ToArray();
            return dataPairs.ToArray();
        }

        /// <summary>
        /// Same as FillAssignment, but private; the debug resume path reaches it when the step
        /// suggests a next form.
        /// </summary>
        private IActionResult FillAssignmentInternal(string flowTrackingId, string stepTrackingId, string instanceID)
        {
            NextFormInSessionInstruction instruction = formService.GetNextFormInSessionInstruction(
               contextHolder.GetCurrentUserContext(),
               flowTrackingId,
               stepTrackingId);

            return DisplayFlowInstruction(instruction, instanceID);
        }

        /// <summary>
        /// Walks one tree item. A folder is expanded through GetSubElementsForTree, using the types
        /// and filter from the editor configuration, and each child is visited recursively. An
        /// element is appended to the two result strings.
        /// </summary>
        private string[] GetChildItems(ElementForTree treeItem, string[] elementRegistrationPickerItems, string editingContextId, string path)
        {
            if (!treeItem.IsElement)
            {
                // Each folder level reuses the same request path, not one derived from the folder.
                // As in the caller, a null path becomes an empty path array.
                string[] newPathArray = path?.Split(',') ?? new string[0];
                ContextProviderNode childPartialSnapshot = contextProviderService.GetPartialSnapshot(userContext, editingContextId, newPathArray);
                ContextProviderNodeModel childModel = new ContextProviderNodeModel
                {
                    EditingContextID = editingContextId,
                    ContextProviderNode = childPartialSnapshot,
                    Path = newPathArray
                };
                ElementType[] elementTypes = (ElementType[])(childModel.ContextProviderNode.EditorConfigurationValues[0].OutputValue);
                IntersectFilter elementTypeFilter = (IntersectFilter)(childModel.ContextProviderNode.EditorConfigurationValues[1].OutputValue);

                ElementForTree[] subelementRegistrationPickerItems = configurationStorageService.GetSubElementsForTree(
                    userContext,
                    treeItem.Id,
                    true,
                    elementTypes, elementTypeFilter);

                foreach (ElementForTree subItem in subelementRegistrationPickerItems)
                {
                    elementRegistrationPickerItems = GetChildItems(subItem, elementRegistrationPickerItems, editingContextId, path);
                }
            }
            else
            {
                // The first element creates the two-slot array, and appending to a null string
                // yields just the appended value. Later elements are joined with '#'. Example:
                // elements A with id 1, then B with id 2, give ["A#B", "1#2"].
                if (elementRegistrationPickerItems == null)
                {
                    elementRegistrationPickerItems = new string[2];
                    elementRegistrationPickerItems[0] += treeItem.Name;
                    elementRegistrationPickerItems[1] += treeItem.Id;
                }
                else
                {
                    elementRegistrationPickerItems[0] += "#" + treeItem.Name;
                    elementRegistrationPickerItems[1] += "#" + treeItem.Id;
                }
            }

            return elementRegistrationPickerItems;
        }

        /// <summary>
        /// Turns the page model into flow parameters and starts the flow through the
        /// RunFlowOnPageModel overload of UpdateRunFlowSilverpart. flowId is always present.
        /// Folder, page name, page context and component id are added only when not empty.
        /// InputsFromParameters is true unless the flow updates on report row selection.
        /// </summary>
        public IActionResult RunFlowOnPage([FromBody] RunFlowOnPageModel runFlowOnPageModel)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                    { "flowId", runFlowOnPageModel.FlowId }
            };

            if (!String.IsNullOrEmpty(runFlowOnPageModel.FolderId))
            {
                parameters.Add(Parameter_FolderId, runFlowOnPageModel.FolderId);
            }

            if (!String.IsNullOrEmpty(runFlowOnPageModel.PageName))
            {
                parameters.Add(Parameter_PageName, runFlowOnPageModel.PageName);
            }

            parameters.Add("InputsFromParameters", !runFlowOnPageModel.UpdateOnReportRowSelection);

            if (!String.IsNullOrEmpty(runFlowOnPageModel.PageContextId))
            {
                parameters.Add("PageContextId", runFlowOnPageModel.PageContextId);
            }

            if (!String.IsNullOrEmpty(runFlowOnPageModel.ComponentId))
            {
                // The component id is stored under FLOW_EXECUTION_CONTEXTID rather than under a
                // name of its own.
                parameters.Add(FLOW_EXECUTION_CONTEXTID, runFlowOnPageModel.ComponentId);
            }

            // Whatever Parameters the client posted are replaced by the pairs built from this
            // dictionary.
            runFlowOnPageModel.Parameters = parameters.ToDataPairArray();

            return UpdateRunFlowSilverpart(runFlowOnPageModel);
        }

        /// <summary>
        /// Same flow start as the RunFlowPartInputModel overload, here for models prepared by
        /// RunFlowOnPage.
        /// </summary>
        public IActionResult UpdateRunFlowSilverpart([FromBody] RunFlowOnPageModel runFlowOnPageModel)
        {
            FlowExecutionStateInstruction flowExecutionStateInstruction =
                formService.StartFlowWithFormAndData(userContext, runFlowOnPageModel.FlowId, runFlowOnPageModel.Parameters);

            return DisplayFlowInstruction(flowExecutionStateInstruction, runFlowOnPageModel.InstanceId);
        }

    }
}
