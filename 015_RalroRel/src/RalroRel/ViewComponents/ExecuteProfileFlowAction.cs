/*
 * Handles a request to profile a flow and renders either the profiler result view or the flow
 * input dialog. It reads flowId from the parameters, asks FlowExecutionService which inputs the
 * flow declares, and picks one of three paths. When FolderId and PageName alone cover those
 * inputs, the flow is profiled at once; when other inputs are needed, EditFlowInputDialogView
 * opens in profiler mode; when the flow declares none, every parameter is sent as named data.
 * Profiling goes through FlowProfileService, and its tracking id is placed in the result model
 * with the flow and instance ids. A request without flowId ends in InvalidOperationException.
 */
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Helpers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorveNor.Utilities.Data;

namespace RalroRel.ViewComponents
{
    public class ExecuteProfileFlowAction : ViewComponent
    {
        private readonly ContextHolder contextHolder;

        private readonly FlowExecutionService flowExecutionService;

        private readonly ConfigurationStorageService configurationStorageService;

        private readonly FlowProfileService flowProfileService;

        public ExecuteProfileFlowAction(ContextHolder contextHolder, FlowExecutionService flowExecutionService, ConfigurationStorageService configurationStorageService, FlowProfileService flowProfileService)
        {
            this.contextHolder = contextHolder;
            this.flowExecutionService = flowExecutionService;
            this.configurationStorageService = configurationStorageService;
            this.flowProfileService = flowProfileService;
        }

        public async Task<IViewComponentResult> InvokeAsync(Dictionary<string, object> parameters, string instanceID = null)
        {
            // A null dictionary is refused at once because every branch below reads keys from it.
            if (parameters == null)
            {
                throw new InvalidOperationException("No parameters supplied.");
            }
            // The caller's instanceID wins; the "__instanceId" entry is read only when the
            // argument is null, and its cast throws if that entry holds a non-string.
            if (instanceID == null && parameters.ContainsKey("__instanceId"))
            {
                instanceID = (string)parameters["__instanceId"];
            }
            TorveNor.ServiceLayer.Utilities.AbstractUserContext context = this.contextHolder.GetCurrentUserContext();
            string profileTrackingId = null;
            // Only the flowId key selects a path, and its value must be a string or the cast
            // fails.
            if (parameters.ContainsKey("flowId"))
            {
                string flowId = (string)parameters["flowId"];
                var requiredInputs = flowExecutionService.GetFlowInputsOnly(context, flowId);
                    // A flow that declares no inputs skips this block and falls through to the
                    // profile call below.
                    if (requiredInputs.Length > 0)
                {
                    // Each flag needs the key present, a string value and a declared input of the
                    // same name, so a FolderId parameter counts for nothing when the flow has no
                    // FolderId input.
                    var hasFolderId = parameters.ContainsKey("FolderId") && parameters["FolderId"] is string && requiredInputs.Any(d => d.Name == "FolderId");
                    var hasPageName = parameters.ContainsKey("PageName") && parameters["PageName"] is string && requiredInputs.Any(d => d.Name == "PageName");
                    // ^ binds tighter than &&, so the first half means exactly one flag set with
                    // exactly one input. Example: inputs [FolderId] with FolderId="a" gives true ^
                    // false and length 1, so the flow is profiled directly. Inputs [FolderId,
                    // PageName] with only FolderId given fail both halves and open the dialog.
                    if ((hasFolderId ^ hasPageName && requiredInputs.Length == 1) || (hasFolderId && hasPageName && requiredInputs.Length == 2))
                    {
                        // Only the names whose key matched an input are sent.
                        TorveNor.ServiceLayer.Services.ContextData.DataPair[] inputs =
                        [
                            new()
                            {
                                Name = "FolderId",
                                OutputValue = parameters.GetValueOrDefault("FolderId"),
                            },

                            new()
                            {
                                Name = "PageName",
                                OutputValue = parameters.GetValueOrDefault("PageName"),
                            },
                        ];
                        // The filter keeps the FolderId pair when hasFolderId is true and the
                        // PageName pair when hasPageName is true, so with one input exactly one
                        // pair is sent.
                        profileTrackingId = this.flowProfileService.ProfileFlowWithDataAndTrackingId(context, new FlowProfileParameters() { FlowId = flowId, InputData = inputs.Where(p => p.Name == "FolderId" ? hasFolderId : hasPageName).ToArray() });
                        return this.View("~/Areas/HtmlPage/Views/Form/ShowProfilerResultView.cshtml", new FlowProfileRanModel() { FlowId = flowId, FlowTrackingId = profileTrackingId, InstanceId = instanceID});
                    }
                    else
                    {
                        // The context provider is registered before the flow's existence is
                        // checked, and its id is handed to the dialog as EditingContext.
                        string contextid = flowExecutionService.RegisterContextProviderForInputs(context, flowId);
                        var fe = this.configurationStorageService.GetByID(context, flowId);
                        // A null GetByID result means no stored flow has that id; the exception
                        // message carries the id.
                        if (fe == null)
                        {
                            throw new Exception(string.Format("flowId = '{0}' does not exist", flowId));
                        }
                        // ForProfiler and the "Profile" labels set this dialog apart from the run
                        // variant; the original parameters and instance id are put into its model.
                        return this.View("~/Areas/HtmlPage/Views/Form/EditFlowInputDialogView.cshtml", new EditFlowInputModel() { AllowSaving = true, FlowId = flowId, FolderId = fe.EntityFolderID, SaveAndRunButtonContent = "Save & Profile", RunButtonContent = "Profile", EditingContext = contextid, Parameters = parameters, TopFlowInstanceID = instanceID, ForProfiler = true });
                    }
                }
                // Reached only when requiredInputs is empty; the whole parameters dictionary is
                // converted into named pairs by ToDataPairArray.
                profileTrackingId = flowProfileService.ProfileFlowWithDataAndTrackingId(context, new FlowProfileParameters() { FlowId = flowId, InputData = parameters.ToDataPairArray() });

                return this.View("~/Areas/HtmlPage/Views/Form/ShowProfilerResultView.cshtml", new FlowProfileRanModel() { FlowId = flowId, FlowTrackingId = profileTrackingId, InstanceId = instanceID });
            }

            // Who knows how we got here
            throw new InvalidOperationException("Unknown parameters sent to host.");
        }
    }
}
