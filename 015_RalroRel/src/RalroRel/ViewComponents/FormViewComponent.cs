using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using Microsoft.AspNetCore.Mvc;
using RalroRel.Helpers;
using RalroRel.Models;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using RalroRel.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host;
using TorveNor.Utilities.Data;
		
namespace RalroRel.ViewComponents
{
    /// <summary>
    /// Picks how to start or resume a workflow from a loose parameter dictionary and renders the
    /// resulting instruction on a form surface. The order of the key checks in Invoke decides which
    /// path wins when several keys are present.
    /// </summary>
    public class FormViewComponent : ViewComponent
    {
        public static string FLOW_EXECUTION_CONTEXTID = "__FLOW_EXECUTION_CONTEXTID__";
        public const string GO_BACK_PATH = "GO_TO_PRIOR_STEP";
        public const string Parameter_FolderId = "FolderId";
        public const string Parameter_PageName = "PageName";
        public const string FLOW_TRACKING_ID = "_flowTrackingId_";
        public const string FORM_ID = "_formId_";
        public const string COMPONENT_CONTROLLER = "component-controller";
        public const string COMPONENT_CONTROLLER_ITEM = "component-controller-item";
        // this is the flow instance that triggered the form tracking id that was created.
        public const string FLOW_STEP_TRACKING_ID = "_flowStepTrackingId_";
        public const string INSTANCE_ID = "_instanceId_";
        public const string IS_VISIBLE = "_isVisible";
        public const string FORM_SESSION_INFO_ID = "FormSessionInfoId";

        private readonly ContextHolder _contextHolder;
        private readonly UserSpecificCache _userSpecificCache;
        private readonly TorveNor.Design.Flow.Service.Execution.FlowExecutionService _flowExecutionService;
        private readonly TorveNor.Design.Form.FormService _formService;
        private readonly ConfigurationStorageService _configurationStorageService;

        public FormViewComponent(ContextHolder contextHolder, UserSpecificCache userSpecificCache, FlowExecutionService flowExecutionService, FormService formService, ConfigurationStorageService configurationStorageService)
        {
            this._contextHolder = contextHolder;
            this._userSpecificCache = userSpecificCache;
            this._flowExecutionService = flowExecutionService;
            this._formService = formService;
            this._configurationStorageService = configurationStorageService;
        }

        /// <summary>
        /// When instanceID is not passed, it is taken from the "__instanceId" parameter. The key
        /// checks run in order: "flowInputId", then "flowId", then "formInstruction", then
        /// "flowInstruction", then "flowTrackingId". If none of these keys is present, an exception
        /// is thrown.
        /// </summary>
        public IViewComponentResult Invoke(Dictionary<string, object> parameters, string instanceID = null)
        {
            AbstractUserContext userContext = this._contextHolder.GetCurrentUserContext();

            if (parameters == null)
                throw new InvalidOperationException("No parameters supplied.");

            if (instanceID == null && parameters.ContainsKey("__instanceId"))
                instanceID = (string)parameters["__instanceId"];

            FlowExecutionStateInstruction result;
            DataPair[] dataPairs = null;

            var service = this._flowExecutionService;

            // A stored-data resume takes precedence over every other key, including "flowId".
            if (parameters.ContainsKey("flowInputId"))
            {
                string resumeFlowId = (string) parameters["flowInputId"];
                result = service.StartFlowFromStoredData(userContext, resumeFlowId);
                return OnReceiveResult(result, instanceID);
            }

            if (parameters.ContainsKey("flowId"))
            {
                string flowId = (string)parameters["flowId"];
                // Only the flow's declared inputs are fetched here. Each fallback below compares
                // its supplied data against this count or these names.
                DataDescription[] dataDescriptions = service.GetFlowInputsOnly(userContext, flowId);

                // A tracking id with a flowId starts the flow under that id, and every
                // input-matching branch below is skipped.
                if (parameters.ContainsKey("flowTrackingId"))
                {
                    string trackingId = (string)parameters["flowTrackingId"];
                    result = service.StartFlowWithTrackingId(userContext, flowId, trackingId);
                    return OnReceiveResult(result, instanceID);
                }
                else
                {
                    // This branch is taken when InputsFromParameters is false, or when every
                    // declared input was converted from a parameter. The assignment inside the
                    // condition runs only when the flag is true. Example: the flow has 3 inputs
                    // and only 2 convert, so the lengths differ and execution falls through.
                    if (parameters.ContainsKey("InputsFromParameters") &&
                        (!(bool) parameters["InputsFromParameters"] ||
                        (dataPairs = GetInputsFromParameters(dataDescriptions, parameters)).Length ==
                        dataDescriptions.Length))
                    {
                        // Inside this else-branch "flowTrackingId" was already ruled out, so the
                        // tracking-id path here is never reached. StartFlowWithData receives the
                        // converted pairs when the flag is true, else the whole parameter dictionary.
                        if (parameters.ContainsKey("flowTrackingId"))
                        {
                            string trackingId = (string) parameters["flowTrackingId"];
                            result = service.StartFlowWithDataAndTrackingId(userContext, flowId, dataPairs, trackingId);
                        }
                        else
                        {
                            result = service.StartFlowWithData(userContext, flowId, dataPairs ?? parameters.ToDataPairArray() ?? new DataPair[0]);
                        }

                        return OnReceiveResult(result, instanceID);
                    }

                    if (parameters.ContainsKey("flowData"))
                    {
                        DataPair[] flowData = parameters["flowData"] as DataPair[];

                        if (flowData == null)
                            throw new Exception("Flow Data has not been specified");

                        result = service.StartFlowWithData(userContext, flowId, flowData);

                        return OnReceiveResult(result, instanceID);
                    }

                    // Positional data is used only when its element count equals the number of
                    // declared inputs. A different count falls through to the later checks.
                    if (parameters.ContainsKey("positionalData") &&
                        parameters["positionalData"] is DataPair[] &&
                        (parameters["positionalData"] as DataPair[]).Length == dataDescriptions.Length)
                    {
                        DataPair[] flowData = parameters["positionalData"] as DataPair[];
                        result = service.StartFlowWithPositionalData(userContext, flowId, flowData);

                        return OnReceiveResult(result, instanceID);
                    }

                    // this is used when we have a page but also want to start it with a flow inputed FolderId
                    // all pages start with an input FolderId. 
                    if (parameters.ContainsKey(Parameter_FolderId)
                        && dataDescriptions.Length == 1
                        && dataDescriptions[0] != null
                        && dataDescriptions[0].Name == Parameter_FolderId
                        && !dataDescriptions[0].IsList
                        && dataDescriptions[0].Type is QuameVex
                        && ((QuameVex)dataDescriptions[0].Type).ToNativeType() == typeof(string))
                    {
                        DataPair[] flowData = new[]
                        {
                            new DataPair()
                            {
                                Name = dataDescriptions[0].Name,
                                OutputValue = parameters[Parameter_FolderId],
                            },
                        };
                        result = service.StartFlowWithData(userContext, flowId, flowData);

                        return OnReceiveResult(result, instanceID);
                    }

                    // this is used when we have a page but also want to start it with a flow inputed FolderId
                    // all pages start with an input FolderId. 
                    if (parameters.ContainsKey("folderId")
                        && dataDescriptions.Length == 1
                        && dataDescriptions[0] != null
                        && !dataDescriptions[0].IsList
                        && dataDescriptions[0].Type is QuameVex
                        && ((QuameVex)dataDescriptions[0].Type).ToNativeType() == typeof(string))
                    {
                        DataPair[] flowData = new[]
                        {
                            new DataPair()
                            {
                                Name = dataDescriptions[0].Name,
                                OutputValue = parameters["folderId"],
                            },
                        };
                        result = service.StartFlowWithData(userContext, flowId, flowData);

                        return OnReceiveResult(result, instanceID);
                    }

                    // Flows with no declared inputs skip the input dialog and start directly with
                    // the raw parameters, as does an input mismatch when there are no inputs.
                    if (dataDescriptions.Length > 0)
                    {
                        bool hasFolderIdInputs = parameters.ContainsKey(Parameter_FolderId)
                                                 && parameters[Parameter_FolderId] is string
                                                 && dataDescriptions.Any(d => d.Name == Parameter_FolderId);
                        bool hasPageNameInputs = parameters.ContainsKey(Parameter_PageName)
                                                 && parameters[Parameter_PageName] is string
                                                 && dataDescriptions.Any(d => d.Name == Parameter_PageName);

                        // The && operators bind tighter than ||. This matches exactly one of
                        // FolderId or PageName with one input, or both with two inputs. In the
                        // one-input case, only the present key is passed.
                        if (hasFolderIdInputs ^ hasPageNameInputs
                            && dataDescriptions.Length == 1
                            || hasFolderIdInputs && hasPageNameInputs
                            && dataDescriptions.Length == 2)
                        {
                            var flowDataList = new List<DataPair>();
                            if (hasFolderIdInputs)
                                flowDataList.Add(new DataPair() { Name = Parameter_FolderId, OutputValue = parameters[Parameter_FolderId] });
                            if (hasPageNameInputs)
                                flowDataList.Add(new DataPair() { Name = Parameter_PageName, OutputValue = parameters[Parameter_PageName] });
                            DataPair[] flowData = flowDataList.ToArray();
                            result = service.StartFlowWithData(userContext, flowId, flowData);

                            return OnReceiveResult(result, instanceID);
                        }

                        // the way this works is a context provider is registered and saved away in the user's session so the front end doesn't need to save this context. 
                        // only a small trackingid will be sent down to the client and the rest of the context will be saved on the server in session
                        // If we need multiple instances of this, we will have to change these calls.
                        string contextProviderId =
                            service.RegisterContextProviderForInputs(userContext, flowId);

                        // The stored entity is loaded to find its folder for the dialog. The check
                        // fails when the flowId is unknown to configuration storage.
                        var stateInstruction = _configurationStorageService.GetByID(userContext, flowId);
                        if (stateInstruction == null)
                            throw new Exception($"flowId = '{flowId}' does not exist");
                        var viewModel = new EditFlowInputModel();
                        const string RUN_BUTTON_CONTENT = "Run";
                        viewModel.AllowSaving = true;
                        viewModel.FlowId = flowId;
                        viewModel.FolderId = stateInstruction.EntityFolderID;
                        viewModel.SaveAndRunButtonContent = "Save & " + RUN_BUTTON_CONTENT;
                        viewModel.RunButtonContent = RUN_BUTTON_CONTENT;
                        viewModel.EditingContext = contextProviderId;
                        viewModel.Parameters = parameters;
                        viewModel.TopFlowInstanceID = instanceID;
                        return View("~/Areas/HtmlPage/Views/Form/EditFlowInputDialogView.cshtml", viewModel);
                    }
                }

                result = service.StartFlowWithData(userContext, flowId, parameters.ToDataPairArray());

                return OnReceiveResult(result, instanceID);
            }

            if (parameters.ContainsKey("formInstruction"))
            {
                var instruction = (FlowExecutionStateInstruction)parameters["formInstruction"];
                return OnReceiveResult(instruction, instanceID);
            }

            if (parameters.ContainsKey("flowInstruction"))
            {
                var instruction = (FlowExecutionStateInstruction)parameters["flowInstruction"];
                return OnReceiveResult(instruction, instanceID);
            }

            if (parameters.ContainsKey("flowTrackingId"))
            {
                // Either "stepTrackingId" or "restart" triggers a restart. Without a step id, an
                // empty string is passed to RestartAtStep.
                if (parameters.ContainsKey("stepTrackingId") || parameters.ContainsKey("restart"))
                {
                    var flowId = (string)parameters["flowTrackingId"];
                    var stepTrackingId = parameters.ContainsKey("stepTrackingId") ? (string)parameters["stepTrackingId"] : string.Empty;

                    var instructions = service.RestartAtStep(userContext, flowId, stepTrackingId);
                    // A null instruction renders nothing instead of throwing.
                    if (instructions == null)
                        return Content(string.Empty);
                    return OnReceiveResult(instructions, instanceID);
                }
            }

            // Reached only when no restart was requested. It resumes the instruction the form
            // service currently holds for this tracking id.
            if (parameters.ContainsKey("flowTrackingId"))
            {
                var trackingId = (string)parameters["flowTrackingId"];
                var instruction = this._formService.GetCurrentInstructions(userContext, trackingId);
                if (instruction == null)
                    return Content(string.Empty);

                return OnReceiveResult(instruction, instanceID);
            }
            throw new InvalidOperationException("Unknown parameters sent to host.");
        }

		/// <summary>
		/// Converts string request parameters to each input's native type using Convert.ChangeType.
		/// Conversion stops at the first required input that has no parameter, so the result can be
		/// shorter than the inputs array. A missing optional key yields null.
		/// </summary>
		private DataPair[] GetInputsFromParameters(DataDescription[] flowInputs, Dictionary<string, object> parameters)
		{
			List<DataPair> pairs = new List<DataPair>();
			foreach (var flowInput in flowInputs)
			{
				if (!flowInput.CanBeNull && !parameters.ContainsKey(flowInput.Name)) { 
					break;
				}

				QuameVex dnt = flowInput.Type as QuameVex;

				if (dnt == null)
				{
					// Complex types cannot be built from a request string, so only native types
					// are accepted.
					throw new Exception($"input from parameters must be a simple type input. Input Type = '{flowInput.Type.Name}'");
				}
				Type nativeType = dnt.ToNativeType();
                string parameterString = parameters.ContainsKey(flowInput.Name) ? (string) parameters[flowInput.Name] : null;
				object parameter = parameterString == null ? null : Convert.ChangeType(parameterString, nativeType);

				pairs.Add(new DataPair() { Name = flowInput.Name, OutputValue = parameter });
			}
			return pairs.ToArray();
		}

		/// <summary>
		/// Results produced by Invoke are always rendered as not form-hosted.
		/// </summary>
		private IViewComponentResult OnReceiveResult(FlowExecutionStateInstruction result, string instanceID)
        {
            return DisplayFlowInstruction(result, instanceID, false);
        }

        public IViewComponentResult DisplayFlowInstruction(FlowExecutionStateInstruction instruction, string instanceID, bool isFormHosted = true)
        {
            var model = new FormSurfaceModel();

            model.FlowTrackingId = instruction.FlowTrackingId;
            // The step tracking id exists only on in-session form instructions. For all others it
            // is empty, never null.
            model.FlowStepTrackingId = instruction is BaseFormInSessionInstruction
                ? (instruction as BaseFormInSessionInstruction).StepTrackingId
                : String.Empty;
            model.Instruction = instruction;
            model.IsFormHosted = isFormHosted;
            ViewBag.IsMobileRequest = false;
            model.InstanceID = instanceID;

            return View("FormSurfaceView", model);
        }
    }
}
