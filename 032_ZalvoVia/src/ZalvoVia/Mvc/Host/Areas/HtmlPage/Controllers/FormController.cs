/*
 * Controller actions that start, restart or resume flows and forms, and pass each resulting
 * FlowExecutionStateInstruction to DisplayFlowInstruction with a flag. ExecuteRunFlowAction reads
 * a loosely typed parameter dictionary and picks a start path from the keys it finds.
 * RunFlowOnPage, ExecuteReportDistributionFlow and RunAssignmentForm build such dictionaries and
 * route through it. When a flow's inputs cannot be filled from the parameters, it returns an input
 * dialog whose editing context can be passed to ConfirmFlowInputs to start the flow.
 * GetItemsFromFolder is separate: it returns a JSON list of folders and flows for a flow picker.
 * The class keeps no fields of its own, only shared string keys.
 */
using TorveNor.Type;
using Decisions.Website;
using Decisions.Website.Models;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Service.Tracking;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentControllers.Controls;
using TorveNor.Design.Form.Expressions;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using ZalvoVia.Mvc.Host.Areas.Form.Assets;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Security;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using ZalvoVia.Mvc.Host.Tree;
using ZalvoVia.Security;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class FormController : DecisionsController
    {
        /// <summary>
        /// Shared key strings. The methods below read Parameter_FolderId and Parameter_PageName
        /// both as parameter dictionary keys and as flow input names to match against.
        /// </summary>
        public const string GO_BACK_PATH = "GO_TO_PRIOR_STEP";
        public const string Parameter_FolderId = "FolderId";
        public const string Parameter_PageName = "PageName";
        public const string FLOW_TRACKING_ID = "_flowTrackingId_";
        public const string FORM_ID = "_formId_";
        public const string COMPONENT_CONTROLLER = "component-controller";
        public const string COMPONENT_CONTROLLER_ITEM = "component-controller-item";
        public const string FLOW_STEP_TRACKING_ID = "_flowStepTrackingId_";
        public const string INSTANCE_ID = "_instanceId_";
        public const string IS_VISIBLE = "_isVisible";
        public const string FORM_SESSION_INFO_ID = "FormSessionInfoId";
        /// <summary>
        /// Builds a parameter dictionary for UpdateRunFlowSilverpart. InputsFromParameters is
        /// stored as the inverse of updateOnReportRowSelection.
        /// </summary>
        public ActionResult RunFlowOnPage(string flowid, string instanceId, string folderId = null, string pageName = null, string pageContextId = null,
            bool updateOnReportRowSelection = false)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Every key, flowId included, is added only when folderId is non-empty. With no
            // folderId the flow is started with an empty DataPair array.
            if (!string.IsNullOrEmpty(folderId))
            {
                parameters.Add("flowId", flowid);
                if (!string.IsNullOrEmpty(folderId))
                    parameters.Add(FormController.Parameter_FolderId, folderId);
                if (!string.IsNullOrEmpty(pageName))
                    parameters.Add(FormController.Parameter_PageName, pageName);
                parameters.Add("InputsFromParameters", !updateOnReportRowSelection);
                if (!string.IsNullOrEmpty(pageContextId))
                {
                    parameters.Add("PageContextId", pageContextId);
                }
            }
            // The dictionary is flattened to DataPair entries and handed to the form service, not
            // to ExecuteRunFlowAction, so the key-based dispatch there is not applied.
            return UpdateRunFlowSilverpart(flowid, parameters.ToDataPairArray(), instanceId);
        }
        /// <summary>
        /// Starts the flow through FormService.StartFlowWithFormAndData for the current user and
        /// sends the returned instruction on to OnReceiveResult.
        /// </summary>
        public ActionResult UpdateRunFlowSilverpart(string flowId, DataPair[] parameters, string instanceID)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            FlowExecutionStateInstruction result = ServiceHolder.FormService.StartFlowWithFormAndData(userContext, flowId, parameters);
            return OnReceiveResult(result, instanceID);
        }
        /// <summary>
        /// Picks a start path from the first matching key, checked in this order: flowInputId,
        /// flowId, formInstruction, flowInstruction, flowTrackingId together with stepTrackingId or
        /// restart, then flowTrackingId alone. Any other dictionary throws
        /// InvalidOperationException, as a null dictionary does.
        /// </summary>
        public ActionResult ExecuteRunFlowAction(Dictionary<string, object> parameters, string instanceID = null)
        {
            try
            {

                if (parameters == null)
                    throw new InvalidOperationException("No parameters supplied.");

                // An explicit instanceID argument takes precedence. The __instanceId value is cast
                // to string, so a value of any other type throws.
                if(instanceID == null && parameters.ContainsKey("__instanceId"))
                {
                    instanceID = (string)parameters["__instanceId"];
                }

                FlowExecutionServiceClient flowExecutionService = ServiceHolder.FlowExecutionService;
                AbstractUserContext currentUserContext = ContextHolder.GetCurrentUserContext();
                // flowInputId names stored input data, so the flow is started from that stored
                // data with nothing else read.
                if (parameters.ContainsKey("flowInputId"))
                {
                    string flowInputId = (string)parameters["flowInputId"];
                    FlowExecutionStateInstruction result = flowExecutionService.StartFlowFromStoredData(currentUserContext, flowInputId);
                    return OnReceiveResult(result, instanceID);
                }
                else if (parameters.ContainsKey("flowId"))
                {
                    // For flowId, the flow's declared inputs decide the route. Each branch below
                    // returns as soon as its condition holds, so order matters: parameter inputs,
                    // flowData, positionalData, FolderId, folderId, FolderId/PageName, then the
                    // input dialog.
                    string flowID = (string)parameters["flowId"];
                    FlowExecutionServiceClient flowExecutionServiceClient = ServiceHolder.FlowExecutionService;
                    DataDescription[] flowInputs = flowExecutionServiceClient.GetFlowInputs(currentUserContext, flowID);
                    // A flow with no inputs starts at once. An optional flowTrackingId is passed
                    // through so the run uses that tracking id.
                    if (ArrayUtilities.IsEmpty((Array)flowInputs))
                    {
                        string flowTrackingId;
                        FlowExecutionStateInstruction result;
                        if (parameters.ContainsKey("flowTrackingId"))
                        {
                            flowTrackingId = (string)parameters["flowTrackingId"];
                            result = flowExecutionService.StartFlowWithTrackingId(currentUserContext, flowID, flowTrackingId);
                        }
                        else
                            result = flowExecutionService.StartFlow(currentUserContext, flowID);
                        return OnReceiveResult(result, instanceID);
                    }
                    // Stays null unless GetInputsFromParameters is called in the condition below;
                    // its result is used both for the length test and as the start data.
                    DataPair[] inputsFromParameters = null;
                    // When InputsFromParameters is false, inputsFromParameters stays null and the flow is
                    // started with null data. When it is true, the flow starts only if every
                    // declared input was resolved from the parameters. Otherwise control falls
                    // through to the later branches and, finally, to the input dialog.
                    if (parameters.ContainsKey("InputsFromParameters") && ((!(bool)parameters["InputsFromParameters"] || (inputsFromParameters = GetInputsFromParameters(flowInputs, parameters)).Length == flowInputs.Length)))
                    {
                        string flowTrackingId;
                        FlowExecutionStateInstruction result;
                        if (parameters.ContainsKey("flowTrackingId"))
                        {
                            flowTrackingId = (string)parameters["flowTrackingId"];
                            result = flowExecutionService.StartFlowWithDataAndTrackingId(currentUserContext, flowID, inputsFromParameters, flowTrackingId);
                        }
                        else
                            result = flowExecutionService.StartFlowWithData(currentUserContext, flowID, inputsFromParameters);
                        return OnReceiveResult(result, instanceID);
                    }
                    DataPair[] flowData;
                    FlowExecutionStateInstruction flowDataResult;
                    // Once flowData is present it always ends here. A value that is not a
                    // DataPair[] becomes null through the as cast and throws, so later branches
                    // are never tried.
                    if (parameters.ContainsKey("flowData"))
                    {
                        flowData = parameters["flowData"] as DataPair[];
                        if (flowData == null)
                            throw new Exception("Flow Data has not been specified");
                        flowDataResult = flowExecutionService.StartFlowWithData(currentUserContext, flowID, flowData);
                        return OnReceiveResult(flowDataResult, instanceID);
                    }
                    DataPair[] positionalData;
                    FlowExecutionStateInstruction positionalDataResult;
                    // Positional data is used only when it is a DataPair[] whose length equals the
                    // input count. For example, 2 entries against a 3-input flow skip this branch.
                    if (parameters.ContainsKey("positionalData") && parameters["positionalData"] is DataPair[] && (parameters["positionalData"] as DataPair[]).Length == flowInputs.Length)
                    {
                        positionalData = parameters["positionalData"] as DataPair[];
                        positionalDataResult = flowExecutionService.StartFlowWithPositionalData(currentUserContext, flowID, positionalData);
                        return OnReceiveResult(positionalDataResult, instanceID);
                    }
                    DataPair[] inputsData;
                    FlowExecutionStateInstruction folderIdResult;
                    // Applies when the flow has exactly one input, named FolderId, not a list,
                    // whose QuameVex type maps to string. The FolderId parameter value is passed
                    // as that input.
                    if (parameters.ContainsKey(FormController.Parameter_FolderId) && flowInputs.Length == 1 && (object)flowInputs[0] != null && (flowInputs[0].Name == FormController.Parameter_FolderId && !flowInputs[0].IsList) && (object)flowInputs[0].Type is QuameVex && ((QuameVex)(object)flowInputs[0].Type).ToNativeType() == typeof(string))
                    {
                        inputsData = new DataPair[1]
                        {
              new DataPair()
              {
                Name = flowInputs[0].Name,
                OutputValue = parameters[FormController.Parameter_FolderId]
              }
                        };
                        folderIdResult = flowExecutionService.StartFlowWithData(currentUserContext, flowID, inputsData);
                        return OnReceiveResult(folderIdResult, instanceID);
                    }

                    DataPair[] originalInputs;
                    FlowExecutionStateInstruction originalFlow;

                    // Same test as above but with the lowercase folderId key and no check on the
                    // input's name. The single string input receives the folderId value whatever
                    // that input is called.
                    if (parameters.ContainsKey("folderId") && flowInputs.Length == 1 && (object)flowInputs[0] != null && (!flowInputs[0].IsList && (object)flowInputs[0].Type is QuameVex) && ((QuameVex)(object)flowInputs[0].Type).ToNativeType() == typeof(string))
                    {
                        originalInputs = new DataPair[1]
                        {
                           new DataPair()
                           {
                               Name = flowInputs[0].Name,
                               OutputValue = parameters["folderId"]
                           }
                        };

                        originalFlow = flowExecutionService.StartFlowWithData(currentUserContext, flowID, originalInputs);
                        return OnReceiveResult(originalFlow, instanceID);
                    }

                    // Each flag needs the parameter to be a string and some flow input with the
                    // same name. The input's type is not checked here, so this can catch FolderId
                    // inputs the earlier string-only branch skipped.
                    bool hasFolderIdInput = parameters.ContainsKey(FormController.Parameter_FolderId) && parameters[FormController.Parameter_FolderId] is string && ((IEnumerable<DataDescription>)flowInputs).Any<DataDescription>((Func<DataDescription, bool>)(d => d.Name == FormController.Parameter_FolderId));
                    bool hasPageNameInput = parameters.ContainsKey(FormController.Parameter_PageName) && parameters[FormController.Parameter_PageName] is string && ((IEnumerable<DataDescription>)flowInputs).Any<DataDescription>((Func<DataDescription, bool>)(d => d.Name == FormController.Parameter_PageName));
                    FlowExecutionStateInstruction folderAndPageResult;
                    // && binds tighter than ||. This holds when exactly one of FolderId and
                    // PageName matches a lone input, or when both match and the flow has exactly
                    // two inputs. Only the keys that matched an input are read from parameters,
                    // and only their pairs are sent.
                    if (hasFolderIdInput != hasPageNameInput && flowInputs.Length == 1 || ((hasFolderIdInput ? 1 : 0) & (hasPageNameInput ? 1 : 0)) != 0 && flowInputs.Length == 2)
                    {
                        // Example: inputs FolderId and PageName, with both keys present as
                        // strings, gives both flags true and a length of 2, so two pairs are sent.
                        List<DataPair> matchedInputs = new List<DataPair>();
                        if (hasFolderIdInput)
                            matchedInputs.Add(new DataPair()
                            {
                                Name = FormController.Parameter_FolderId,
                                OutputValue = parameters[FormController.Parameter_FolderId]
                            });
                        if (hasPageNameInput)
                            matchedInputs.Add(new DataPair()
                            {
                                Name = FormController.Parameter_PageName,
                                OutputValue = parameters[FormController.Parameter_PageName]
                            });
                        DataPair[] matchedInputsData = matchedInputs.ToArray();
                        folderAndPageResult = flowExecutionService.StartFlowWithData(currentUserContext, flowID, matchedInputsData);
                        return OnReceiveResult(folderAndPageResult, instanceID);
                    }
                    // No route matched, so an editing context for the flow's inputs is registered
                    // and its id is put into the dialog model. ConfirmFlowInputs takes such a
                    // context id to start the flow.
                    string contextID = flowExecutionService.RegisterContextProviderForInputs(currentUserContext, flowID);
                    ElementRegistration flowRegistration = ServiceHolder.ConfigurationStorageService.GetByID(currentUserContext, flowID);
                    // The registration supplies the flow's folder for the dialog model; an unknown
                    // flowId throws here, after the context was registered.
                    if (flowRegistration == null)
                        throw new Exception(string.Format("flowId = '{0}' does not exist", flowID));
                    EditFlowInputModel editFlowInputModel = new EditFlowInputModel();
                    // Button captions are built from one word, giving "Run" and "Save & Run".
                    string runButtonText = "Run";
                    editFlowInputModel.AllowSaving = true;
                    editFlowInputModel.FlowId = flowID;
                    editFlowInputModel.FolderId = ((AbstractFolderEntity)flowRegistration).EntityFolderID;
                    editFlowInputModel.SaveAndRunButtonContent = "Save & " + runButtonText;
                    editFlowInputModel.RunButtonContent = runButtonText;
                    editFlowInputModel.EditingContext = contextID;
                    // The whole incoming dictionary and the calling instanceID travel with the
                    // model to the dialog view.
                    editFlowInputModel.Parameters = parameters;
                    editFlowInputModel.TopFlowInstanceID = instanceID;
                    return (ActionResult)PartialView("~/Areas/HtmlPage/Views/Form/EditFlowInputDialogView.cshtml", (object)editFlowInputModel);
                }
                else if (parameters.ContainsKey("formInstruction"))
                {
                    // Both instruction keys carry a ready instruction. The direct cast throws
                    // InvalidCastException if the stored object is of another type.
                    FlowExecutionStateInstruction formInstruction = (FlowExecutionStateInstruction)parameters["formInstruction"];
                    return OnReceiveResult(formInstruction, instanceID);
                }
                else if (parameters.ContainsKey("flowInstruction"))
                {
                    FlowExecutionStateInstruction flowInstruction = (FlowExecutionStateInstruction)parameters["flowInstruction"];
                    return OnReceiveResult(flowInstruction, instanceID);
                }
                else if (parameters.ContainsKey("flowTrackingId") && (parameters.ContainsKey("stepTrackingId") || parameters.ContainsKey("restart")))
                {
                    string flowTrackingId = (string)parameters["flowTrackingId"];
                    // With only restart present, an empty step id is sent to RestartAtStep.
                    string stepTrackingId = parameters.ContainsKey("stepTrackingId") ? (string)parameters["stepTrackingId"] : string.Empty;
                    FlowExecutionStateInstruction result = flowExecutionService.RestartAtStep(currentUserContext, flowTrackingId, stepTrackingId);
                    // A null instruction from the service yields a null ActionResult and nothing
                    // is displayed.
                    if(result == null)
                    {
                        return null;
                    }
                    return OnReceiveResult(result, instanceID);
                }
                else if (parameters.ContainsKey("flowTrackingId"))
                {
                    string trackingId = (string)parameters["flowTrackingId"];
                    // flowTrackingId alone fetches the current instructions of an existing run
                    // instead of starting anything.
                    FlowExecutionStateInstruction result = ServiceHolder.FormService.GetCurrentInstructions(currentUserContext, trackingId);

                    if(result == null)
                    {
                        return null;
                    }
                    return OnReceiveResult(result, instanceID);
                }
                else
                    throw new InvalidOperationException("Unknown parameters sent to host.");
            }
            catch (Exception)
            {
                throw;
            };
        }

        /// <summary>
        /// Forces InputsFromParameters to true and adds ReportViewerContextID, so a flow with a
        /// required input of that name can be filled from it. For example, a flow whose only input
        /// is a required string ReportViewerContextID gets one pair, matches its one input and
        /// starts; an extra required input without a value sends it on to the later branches.
        /// </summary>
        public ActionResult ExecuteReportDistributionFlow(string flowId, string reportViewerContextID, string instanceId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("flowId", flowId);
            parameters.Add("InputsFromParameters", true);
            parameters.Add("ReportViewerContextID", reportViewerContextID);
            return ExecuteRunFlowAction(parameters, instanceId);
        }

        /// <summary>
        /// Builds one pair per declared input, in declaration order. The caller starts the flow
        /// only if the count equals the input count, so a short array means some required input had
        /// no value.
        /// </summary>
        private DataPair[] GetInputsFromParameters(DataDescription[] flowInputs, Dictionary<string, object> parameters)
        {
            List<DataPair> dataPairList = new List<DataPair>();
            foreach (DataDescription flowInput in flowInputs)
            {
                // Stops at the first required input whose name is missing from the dictionary;
                // inputs after it are not examined, so the returned array is shorter than
                // flowInputs.
                if (!flowInput.CanBeNull && !parameters.ContainsKey(flowInput.Name))
                {
                    break;
                }
                QuameVex quameVex = flowInput.Type as QuameVex;
                // Only QuameVex-typed inputs can be converted from parameters; any other input
                // type throws, and the whole action fails.
                if (quameVex == null)
                    throw new Exception(string.Format("input from parameters must be a simple type input. Input Type = '{0}'", (object)flowInput.Type.Name));
                Type nativeType = quameVex.ToNativeType();
                // Values are cast to string before conversion, so a non-string parameter under an
                // input's name throws InvalidCastException.
                string rawValue = parameters.ContainsKey(flowInput.Name) ? (string)parameters[flowInput.Name] : null;
                object convertedValue;
                // A missing nullable input is sent as null. Example: required int A with parameter
                // "5" and nullable B absent gives A=5 and B=null, two pairs for two inputs.
                if (rawValue == null)
                    convertedValue = (object)null;
                else
                    convertedValue = Convert.ChangeType((object)rawValue, nativeType, (IFormatProvider)null);
                dataPairList.Add(new DataPair()
                {
                    Name = flowInput.Name,
                    OutputValue = convertedValue
                });
            }
            return dataPairList.ToArray();
        }

        /// <summary>
        /// Common exit for ExecuteRunFlowAction and the methods that route through it; these
        /// display with the flag false, while the direct actions below pass true.
        /// </summary>
        private ActionResult OnReceiveResult(FlowExecutionStateInstruction result, string instanceID)
        {
            return DisplayFlowInstruction(result, instanceID, false);
        }

        /// <summary>
        /// Starts a flow from data entered in a registered editing context. A non-blank tracking id
        /// is passed through so the run is tracked under it, otherwise the service starts without
        /// one.
        /// </summary>
        public ActionResult ConfirmFlowInputs(string flowId, string contextId, string parameter_FlowTrackingId, string instanceID)
        {
            FlowExecutionServiceClient flowExecutionService = ServiceHolder.FlowExecutionService;
            AbstractUserContext currentUserContext = ContextHolder.GetCurrentUserContext();
            FlowExecutionStateInstruction result;
            if (!string.IsNullOrWhiteSpace(parameter_FlowTrackingId))
            {
                result = flowExecutionService.StartFlowWithEditingDataAndTrackingId(currentUserContext, flowId, contextId, parameter_FlowTrackingId);
            }
            else
                result = flowExecutionService.StartFlowWithEditingData(currentUserContext, flowId, contextId);
            return OnReceiveResult(result, instanceID);
        }

        /// <summary>
        /// Returns the picker nodes under folderId, in this order: an optional current-folder node,
        /// an optional parent node, direct subfolders, then flows sorted by name. The filter limits
        /// both the picker nodes and the folder query to flows.
        /// </summary>
        public JsonResult GetItemsFromFolder(string folderId, string currentFolderId, bool isRoot, string folderFromValue, bool isParentLink)
        {
            ConfigurationStorageServiceClient configurationStorageService = ServiceHolder.ConfigurationStorageService;
            FolderServiceClient folderService = ServiceHolder.FolderService;
            DesignerSettings designerSettings = ServerCache.GetDesignerSettings();

            IntersectFilter intersectFilter = new IntersectFilter()
            {
                FilterList = new BaseElementRegistrationFilter[1]
              {
                (BaseElementRegistrationFilter) new ElementTypeFilter()
                {
                  Attributes = new ElementType[1]
                  {
                    ElementType.Flow
                  }
                }
              }
            };
            BaseElementRegistrationFilter filter = intersectFilter;
            ElementType[] types = new ElementType[1] { ElementType.Flow };
            // folderFromValue "0" selects RequestingFolder; any other value, null included, keeps
            // DemandingFolder.
            GetElementRegistrationFrom folderFrom = GetElementRegistrationFrom.DemandingFolder;
            if (folderFromValue == "0")
            {
                folderFrom = GetElementRegistrationFrom.RequestingFolder;
            }
            List<IHtmlNodeModel> source = new List<IHtmlNodeModel>();
            // The current-folder node is added only at the root level, when currentFolderId is
            // non-blank and the designer settings allow it; an unknown id adds nothing.
            if (!string.IsNullOrWhiteSpace(currentFolderId))
            {
                if (isRoot && designerSettings.ShowCurrentFolderInPickers)
                {
                    TorveNor.ServiceLayer.Services.Folder.Folder currentFolder = folderService.GetByID(ContextHolder.GetCurrentUserContext(), currentFolderId);
                    if (currentFolder != null)
                        source.Add((IHtmlNodeModel)new ElementRegistrationFolderNodeModel(currentFolder.FolderID, "Current: " + ((AbstractEntity)currentFolder).EntityName, false, types, folderFrom, filter));
                }
            }
            // The parent link needs folderId to resolve to a folder. A folder with a parent adds
            // the first entry from GetParentFolders when that entry is shown in the tree; a folder
            // without one gets a root entry instead.
            if (isParentLink && designerSettings.ShowParentFolderInPickers)
            {
              TorveNor.ServiceLayer.Services.Folder.Folder folder = folderService.GetByID(ContextHolder.GetCurrentUserContext(), folderId);
              if (folder != null)
              {
                if (!string.IsNullOrWhiteSpace(((AbstractFolderEntity)folder).EntityFolderID))
                {
                  ParentFolderData[] parentFolders = folderService.GetParentFolders(ContextHolder.GetCurrentUserContext(), folderId);
                  if (!ArrayUtilities.IsEmpty((Array)parentFolders) && parentFolders[0].ShowInTree)
                    source.Add((IHtmlNodeModel)new ElementRegistrationFolderNodeModel(((SubFolderData)parentFolders[0]).FolderId, "Parent: " + ((SubFolderData)parentFolders[0]).FolderDisplayName, true, types, folderFrom, filter));
                }
                else
                {
                  // The root entry has an empty folder id and always uses DemandingFolder,
                  // ignoring folderFromValue.
                  source.Add((IHtmlNodeModel)new ElementRegistrationFolderNodeModel(string.Empty, "Parent: [root]", false, types, GetElementRegistrationFrom.DemandingFolder, filter));
                }
              }
            }
                // Subfolders are kept only when non-null, shown in the tree and directly parented
                // by folderId.
                TorveNor.ServiceLayer.Services.Folder.Folder[] subFolders = folderService.GetSubFolders(ContextHolder.GetCurrentUserContext(), folderId);
                source.AddRange((IEnumerable<IHtmlNodeModel>)((IEnumerable<ElementRegistrationFolderNodeModel>)subFolders.Where<TorveNor.ServiceLayer.Services.Folder.Folder>((Func<TorveNor.ServiceLayer.Services.Folder.Folder, bool>)(f => f != null && ((AbstractFolderEntity)f).EntityFolderID == folderId && f.ShowInTree)).Select<TorveNor.ServiceLayer.Services.Folder.Folder, ElementRegistrationFolderNodeModel>((Func<TorveNor.ServiceLayer.Services.Folder.Folder, ElementRegistrationFolderNodeModel>)(f => new ElementRegistrationFolderNodeModel(f.FolderID, ((AbstractEntity)f).EntityName, false, types, folderFrom, filter)))).ToArray<ElementRegistrationFolderNodeModel>());
            // Flows are ordered by entity name and reduced to name and component registration id.
            ElementRegistration[] configuationsInFolder = configurationStorageService.FindConfigurationsInFolderByQuery(ContextHolder.GetCurrentUserContext(), folderId, filter);
            source.AddRange((IEnumerable<IHtmlNodeModel>)((IEnumerable<ElementRegistrationNode>)((IEnumerable<ElementRegistration>)configuationsInFolder.OrderBy<ElementRegistration, string>((Func<ElementRegistration, string>)(e => ((AbstractEntity)e).EntityName))).Select<ElementRegistration, ElementRegistrationNode>((Func<ElementRegistration, ElementRegistrationNode>)(r => new ElementRegistrationNode(((AbstractEntity)r).EntityName, r.ComponentRegistrationId)))).ToArray<ElementRegistrationNode>());
            // Json with no request behaviour argument uses the MVC default, which rejects GET
            // requests, so this action answers POST.
            return Json(source);
        }

        /// <summary>
        /// Starts the flow with no input data for the current user and displays the instruction
        /// with the flag true.
        /// </summary>
        public ActionResult ExecuteOpenFlowInNewWindowAction(OpenFlowInNewWindowAction action, string flowId, string instanceID)
        {

            FlowExecutionServiceClient flowExecutionService = ServiceHolder.FlowExecutionService;
            FlowExecutionStateInstruction result = flowExecutionService.StartFlow(ContextHolder.GetCurrentUserContext(), flowId);
            return DisplayFlowInstruction(result, instanceID, true);
        }

        /// <summary>
        /// When the instruction names an assignment form, that form is locked before the next form
        /// is fetched.
        /// </summary>
        public ActionResult ExecuteRunFlowWithFormAction(RunFlowWithFormAction action, string flowId, string instanceID)
        {
            RunFlowWithFormInstruction instruction = action.Intruction;
            if(!string.IsNullOrEmpty(instruction.FormForAssignmentId))
            {
                ServiceHolder.FormService.LockAssignedForm(ContextHolder.GetCurrentUserContext(), instruction.FormForAssignmentId);
            }
            try
            {
                var result = ServiceHolder.FormService.GetNextFormInInstructionForRunFlowWithFormInstruction(ContextHolder.GetCurrentUserContext(), instruction);
                return this.DisplayFlowInstruction(result, instanceID, true);
            }
            catch
            {
                if(instruction != null && !string.IsNullOrWhiteSpace(instruction.MessageIfFormOrFlowIsNotCurrent))
                {
                    return null;
                }
                throw;
            }
        }


        /// <summary>
        /// Packs the form id, optional input and output flow ids, folder and page context into
        /// FormExecutionData and runs the form without going through the flow dispatch.
        /// </summary>
        public ActionResult ExecuteRunForm(string instanceID, string formid, string inputdataFlowId=null, string outputDataFlowId=null, string currentFolderId=null, string pageContextid=null)
        {

            TorveNor.Design.Form.FormExecutionData execData = new TorveNor.Design.Form.FormExecutionData();
            execData.FormId = formid;
            execData.InputFlowId = inputdataFlowId;
            execData.OutputFlowId = outputDataFlowId;
            execData.CurrentFolderId = currentFolderId;
            execData.PageContextid = pageContextid;
            StandAloneFormInstruction result = ServiceHolder.FormService.ExecuteForm(ContextHolder.GetCurrentUserContext(), execData);
            // Each call gives the returned instruction a fresh GUID as its flow tracking id, so
            // two runs of the same form get different tracking ids.
            result.FlowTrackingId = Guid.NewGuid().ToString();
            return DisplayFlowInstruction(result, instanceID, true);
        }

        /// <summary>
        /// The caller's pairs are sent by name when the flow declares no inputs and by position
        /// when it does.
        /// </summary>
        public ActionResult ExecuteRunFolderFlowAction(string flowId, DataPair[] dataPair, string instanceID)
        {
            FlowExecutionServiceClient flowExecutionService = ServiceHolder.FlowExecutionService;
            DataDescription[] flowInputs = flowExecutionService.GetFlowInputs(ContextHolder.GetCurrentUserContext(), flowId);
            FlowExecutionStateInstruction result = ArrayUtilities.IsEmpty((Array)flowInputs) ?
                                                   flowExecutionService.StartFlowWithData(ContextHolder.GetCurrentUserContext(), flowId, dataPair) :
                                                   flowExecutionService.StartFlowWithPositionalData(ContextHolder.GetCurrentUserContext(), flowId, dataPair);

            return DisplayFlowInstruction(result, instanceID, true);
        }

        public ActionResult ExecuteFlowFromInstructionAction(string entityId, string actionUniqueName, string instanceID)
        {
            // The common action service resolves the action name and entity id into an
            // instruction, which is displayed with the flag true.
            FlowExecutionStateInstruction instruction = ServiceHolder.CommonActionService.ProcessRunFlowFromInstructionAction(ContextHolder.GetCurrentUserContext(), actionUniqueName, entityId);

            return DisplayFlowInstruction(instruction, instanceID, true);
        }

        /// <summary>
        /// Opens an assignment's form for the current account, or closes the form session when it
        /// cannot be used.
        /// </summary>
        public ActionResult RunAssignmentForm(string assignmentId, string instanceId)
        {
            var assignment = ServiceHolder.AssignmentService.GetByID(ContextHolder.GetCurrentUserContext(), assignmentId);

            // Missing, completed, or not effectively assigned to the current account all lead to
            // the same CloseFormSessionInstruction with null arguments.
            if(assignment == null || assignment.Completed || !ServiceHolder.AssignmentService.IsAccountEffectivelyAssignedTo(ContextHolder.GetCurrentUserContext(), UserSpecificCache.GetCurrentAccount(null).AccountID, assignmentId))
            {
                var takenAssignmentInstruction = new CloseFormSessionInstruction(null, null);
                return OnReceiveResult(takenAssignmentInstruction, instanceId);
            }
            FlowExecutionStateInstruction result = ServiceHolder.FormService.GetInstructionFromAssignment(ContextHolder.GetCurrentUserContext(), assignmentId);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Wrapped under formInstruction so ExecuteRunFlowAction hands it straight to
            // OnReceiveResult, with the flag false.
            parameters.Add("formInstruction", result);
            return ExecuteRunFlowAction(parameters, instanceId);
        }
        /// <summary>
        /// Passes the tracking ids and instance id unchanged to FillAssignmentInternal.
        /// </summary>
        public ActionResult FillAssignment(string flowtrackingId, string steptrackingId, string instanceID)
        {
            return FillAssignmentInternal(flowtrackingId, steptrackingId, instanceID);
        }
    }
}
