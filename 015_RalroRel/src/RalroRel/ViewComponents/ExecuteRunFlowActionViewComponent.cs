/*
 * Turns a parameter dictionary into a started or resumed flow and renders the form the flow asks
 * for. InvokeAsync tests keys in a fixed order: flowInputId, flowId, formInstruction,
 * flowInstruction, then flowTrackingId. The first match decides the path, so a request holding
 * several of these keys is handled by the earliest. Under flowId it tries, in turn, a tracking id,
 * parameter-derived inputs, explicit flowData, positional data, a single folder input and a
 * FolderId/PageName pair, and otherwise shows the input-editing dialog. Every path that yields an
 * instruction ends in OnReceiveResult, which renders FormRenderer.
 */
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Helpers;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.Design.Form;
using TorveNor.Utilities.Data;

namespace RalroRel.ViewComponents
{
    public class ExecuteRunFlowActionViewComponent : ViewComponent
    {
        private readonly FlowExecutionService flowExecutionService;
        private readonly ConfigurationStorageService configurationStorageService;
        private readonly FormService formService;
        private readonly ContextHolder contextholder;

        /// <summary>
        /// These serve both as parameter keys and as the input names the flow must declare for the
        /// folder and page shortcuts below.
        /// </summary>
        public const string PARAMETER_FOLDERID = "FolderId";
        public const string PARAMETER_PAGE_NAME = "PageName";

        public ExecuteRunFlowActionViewComponent(ContextHolder contextholder, FlowExecutionService flowExecutionService, ConfigurationStorageService configurationStorageService, FormService formService)
        {
            this.contextholder = contextholder;
            this.flowExecutionService = flowExecutionService;
            this.configurationStorageService = configurationStorageService;
            this.formService = formService;
        }

        public async Task<IViewComponentResult> InvokeAsync(Dictionary<string, object> parameters, string instanceID = null)
        {
            if (parameters == null)
            {
                throw new InvalidOperationException("No parameters supplied.");
            }
            // The caller's instanceID wins; the "__instanceId" entry is only a fallback and must
            // hold a string.
            if (instanceID == null && parameters.ContainsKey("__instanceId"))
            {
                instanceID = (string)parameters["__instanceId"];
            }
            TorveNor.ServiceLayer.Utilities.AbstractUserContext context = contextholder.GetCurrentUserContext();
            FlowExecutionStateInstruction instruction;

            // Filled only as a side effect of the InputsFromParameters test, and only when that
            // flag is true.
            DataPair[] flowData = null;
            // Checked before flowId, so stored input data is used even when a flowId is also sent.
            if (parameters.ContainsKey("flowInputId"))
            {
                string flowInputId = (string)parameters["flowInputId"];
                instruction = flowExecutionService.StartFlowFromStoredData(context, flowInputId);
                return OnReceiveResult(instruction, instanceID);
            }
            if (parameters.ContainsKey("flowId"))
            {
                string flowId = (string)parameters["flowId"];
                // The declared inputs are fetched once and reused by the length and name tests of
                // the branches below.
                var requiredInputs = this.flowExecutionService.GetFlowInputsOnly(context, flowId);
                // With flowId present, flowTrackingId starts the flow under that id and the
                // instruction is rendered here.
                if (parameters.ContainsKey("flowTrackingId"))
                {
                    string trackingId = (string)parameters["flowTrackingId"];
                    instruction = this.flowExecutionService.StartFlowWithTrackingId(context, flowId, trackingId);
                    return OnReceiveResult(instruction, instanceID);
                }
                else if (parameters.ContainsKey("InputsFromParameters") && ((bool)parameters["InputsFromParameters"] == false || ((flowData = RalroRel.Areas.HtmlPage.Controllers.FormController.GetInputsFromParameters(requiredInputs, parameters)).Length == requiredInputs.Length)))
                {
                    // Entered when InputsFromParameters is false, or when it is true and
                    // GetInputsFromParameters produced one pair per declared input. The flag's
                    // cast requires a bool. Example: three declared inputs with only two matched
                    // pairs skips to the next branch.
                    if (parameters.ContainsKey("flowTrackingId"))
                    {
                        string trackingId = (string) parameters["flowTrackingId"];
                        instruction = this.flowExecutionService.StartFlowWithDataAndTrackingId(context, flowId, flowData, trackingId);
                    }
                    else
                    {
                        // This call sends the whole parameters dictionary as named pairs, not the
                        // flowData gathered above.
                        instruction = this.flowExecutionService.StartFlowWithData(context, flowId, parameters?.ToDataPairArray() ?? new DataPair[] { });
                    }
                    return OnReceiveResult(instruction, instanceID);
                }
                else if (parameters.ContainsKey("flowData"))
                {
                    // `as` yields null for anything that is not a DataPair[], including a null
                    // entry, and that case throws.
                    DataPair[] inputs = parameters["flowData"] as DataPair[];
                    if (inputs == null)
                        throw new Exception("Flow Data has not been specified");

                    return await this.StartFlowWithData(context, flowId, instanceID, inputs);
                }
                else if (parameters.ContainsKey("positionalData") && parameters["positionalData"] is DataPair[] && (parameters["positionalData"] as DataPair[]).Length == requiredInputs.Length)
                {
                    // Entered only when positionalData is a DataPair[] whose length equals the
                    // number of declared inputs; a shorter or longer array falls to later
                    // branches.
                    var inputs = parameters["positionalData"] as DataPair[];
                    instruction = this.flowExecutionService.StartFlowWithPositionalData(context, flowId, inputs);
                    return OnReceiveResult(instruction, instanceID);
                }
                else if (parameters.ContainsKey(PARAMETER_FOLDERID) && requiredInputs.Length == 1 && requiredInputs[0] != null && requiredInputs[0].Name == PARAMETER_FOLDERID && !requiredInputs[0].IsList && requiredInputs[0].Type is QuameVex && ((QuameVex)requiredInputs[0].Type).ToNativeType() == typeof(string))
                {
                    // Entered when the flow has exactly one input, named FolderId, that is not a
                    // list and whose QuameVex type maps to string; the FolderId value is sent as
                    // stored.
                    DataPair[] inputs = [
                        new()
                        {
                            Name = requiredInputs[0].Name,
                            OutputValue = parameters[PARAMETER_FOLDERID]

                        }
                    ];
                    return await this.StartFlowWithData(context, flowId, instanceID, inputs);
                }
                else if (parameters.ContainsKey("folderId") && requiredInputs.Length == 1 && requiredInputs[0] != null && !requiredInputs[0].IsList && requiredInputs[0].Type is QuameVex && ((QuameVex)requiredInputs[0].Type).ToNativeType() == typeof(string))
                {
                    // The same single-string-input test, except the input may have any name and
                    // the lowercase folderId value is sent under that name. Example: input
                    // "Target" with folderId="f1" gives the pair Target="f1".
                    DataPair[] inputs = [
                        new()
                        {
                            Name = requiredInputs[0].Name,
                            OutputValue = parameters["folderId"]

                        }
                    ];

                    return await this.StartFlowWithData(context, flowId, instanceID, inputs);
                }
                else if (requiredInputs.Length > 0)
                {
                    // Each flag needs the key, a string value and a declared input of that name.
                    var hasFolderId = parameters.ContainsKey(PARAMETER_FOLDERID) && parameters[PARAMETER_FOLDERID] is string && requiredInputs.Any(d => d.Name == PARAMETER_FOLDERID);
                    var hasPageName = parameters.ContainsKey(PARAMETER_PAGE_NAME) && parameters[PARAMETER_PAGE_NAME] is string && requiredInputs.Any(d => d.Name == PARAMETER_PAGE_NAME);
                    // Example: inputs [PageName] with PageName="Home" and FolderId="x" give
                    // hasFolderId false (no FolderId input) and hasPageName true, so the XOR half
                    // holds with one input and only the PageName pair is sent. Inputs [FolderId,
                    // Other] never match, because length 2 needs both flags.
                    if ((hasFolderId ^ hasPageName && requiredInputs.Length == 1) || (hasFolderId && hasPageName && requiredInputs.Length == 2))
                    {
                        DataPair[] inputs = [
                            new()
                            {
                                Name = PARAMETER_FOLDERID,
                                OutputValue = parameters.GetValueOrDefault(PARAMETER_FOLDERID),
                            },

                            new()
                            {
                                Name = PARAMETER_PAGE_NAME,
                                OutputValue = parameters.GetValueOrDefault(PARAMETER_PAGE_NAME),
                            },

                        ];

                        // Only the pairs whose key matched an input are sent.
                        return await this.StartFlowWithData(context, flowId, instanceID, inputs.Where(p => p.Name == PARAMETER_FOLDERID ? hasFolderId : hasPageName).ToArray());
                    }
                    else
                    {
                        // Any other input set needs user entry, so a context provider is
                        // registered for the inputs and its id becomes EditingContext; this
                        // happens before the stored flow is looked up.
                        var contextid = flowExecutionService.RegisterContextProviderForInputs(context, flowId);
                        var fe = this.configurationStorageService.GetByID(context, flowId);
                        // A missing stored flow throws rather than producing a dialog model.
                        if (fe == null)
                        {
                            throw new Exception($"flowId = '{flowId}' does not exist");
                        }

                        // This is the same dialog the profiler path opens, but with run labels and
                        // without ForProfiler.
                        return this.View("~/Areas/HtmlPage/Views/Form/EditFlowInputDialogView.cshtml", new EditFlowInputModel()
                        {
                            AllowSaving = true,
                            FlowId = flowId,
                            FolderId = fe.EntityFolderID,
                            SaveAndRunButtonContent = "Save & Run",
                            RunButtonContent = "Run",
                            EditingContext = contextid,
                            Parameters = parameters,
                            TopFlowInstanceID = instanceID
                        });
                    }
                }

                // Reached when the flow has no inputs. All
                // parameters are sent as named data.
                return await this.StartFlowWithData(context, flowId, instanceID, parameters.ToDataPairArray());
            }
            // Reached only when neither flowInputId nor flowId is present. The entry must be a
            // FlowExecutionStateInstruction or the cast throws, and it is rendered without calling
            // the execution service.
            if (parameters.ContainsKey("formInstruction"))
            {
                instruction = (FlowExecutionStateInstruction)parameters["formInstruction"];
                return OnReceiveResult(instruction, instanceID);
            }
            // Handled like formInstruction, under a second key name.
            if (parameters.ContainsKey("flowInstruction"))
            {
                instruction = (FlowExecutionStateInstruction)parameters["flowInstruction"];
                return OnReceiveResult(instruction, instanceID);
            }
            if (parameters.ContainsKey("flowTrackingId"))
            {
                // With restart alone, an empty stepTrackingId goes to RestartAtStep; with
                // stepTrackingId, that id is passed instead. A null result renders empty content
                // rather than a form.
                if (parameters.ContainsKey("stepTrackingId") || parameters.ContainsKey("restart"))
                {
                    string flowTrackingId = (string)parameters["flowTrackingId"];
                    string stepTrackingId = parameters.ContainsKey("stepTrackingId") ? (string)parameters["stepTrackingId"] : string.Empty;
                    var restartInstruction = flowExecutionService.RestartAtStep(context, flowTrackingId, stepTrackingId);
                    if (restartInstruction == null) return Content(string.Empty);
                    return OnReceiveResult(restartInstruction, instanceID);
                }
            }
            // Reached for flowTrackingId without stepTrackingId or restart, since the block above
            // returns on every path. The tracked flow's current instruction is fetched, and a null
            // result renders empty content.
            if (parameters.ContainsKey("flowTrackingId")) {
                var flowTrackingId = (string)parameters["flowTrackingId"];
                instruction = this.formService.GetCurrentInstructions(context, flowTrackingId);
                if (instruction == null)
                {
                    return Content(string.Empty);
                }
                return OnReceiveResult(instruction, instanceID);
            }

            // Who knows how we got here
            throw new InvalidOperationException("Unknown parameters sent to host.");
        }
        /// <summary>
        /// The shared exit for every instruction path: FormController.GetFormSurfaceModel maps the
        /// instruction and instance id into the FormRenderer model.
        /// </summary>
        private IViewComponentResult OnReceiveResult(FlowExecutionStateInstruction instruction, string instanceID)
        {
            var viewModel = FormController.GetFormSurfaceModel<FormSurfaceModel>(instruction, instanceID);
            return this.View("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml", viewModel);
        }

        /// <summary>
        /// Starts the flow with named pairs and renders the result; nothing inside is awaited.
        /// </summary>
        private async Task<IViewComponentResult> StartFlowWithData(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string flowId, string instanceId, DataPair[] data)
        {
            var instruction = this.flowExecutionService.StartFlowWithData(context, flowId, data);
            return OnReceiveResult(instruction, instanceId);
        }
    }
}
