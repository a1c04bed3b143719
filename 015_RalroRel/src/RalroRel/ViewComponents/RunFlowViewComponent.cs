using RalroRel.Helpers;
using RalroRel.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;
using RalroRel.Utilities;

namespace RalroRel.ViewComponents
{
    /// <summary>
    /// Starts a flow with inputs gathered from explicit data, page values and the query string,
    /// then renders its first form.
    /// </summary>
    public class RunFlowViewComponent : ViewComponent
    {
        private ContextHolder contextHolder;
        private FlowExecutionService flowExecutionService;
        private readonly DeviceUtilities deviceUtilities;
        private readonly FolderService folderService;

        public RunFlowViewComponent(ContextHolder contextHolder, FlowExecutionService flowExecutionService, DeviceUtilities deviceUtilities, FolderService folderService)
        {
            this.contextHolder = contextHolder;
            this.flowExecutionService = flowExecutionService;
            this.deviceUtilities = deviceUtilities;
            this.folderService = folderService;
        }

        public async Task<IViewComponentResult> InvokeAsync(String flowId, String instanceId, Boolean flowAutoRun=false, string folderId = "",string pageName="",string pageContextId=null, DataPair[] inputData = null, Boolean ignoreMissingInputs = false)
        {
            if (string.IsNullOrEmpty(flowId))
            {
                throw new ArgumentNullException("flowId");
            }

            AbstractUserContext userContext = contextHolder.GetCurrentUserContext();

            DataDescription[] flowInputs = flowExecutionService.GetFlowInputsOnly(userContext, flowId);
            FlowExecutionStateInstruction stateInstruction = null;
            
            var finalInputs = new System.Collections.Generic.List<DataPair>();
            
            // Explicit inputData is added first, so it precedes the query-derived pairs and any
            // entries with the same name.
            if (ArrayUtilities.IsNotEmpty(inputData))
            {
                finalInputs.AddRange(inputData);
            }

            DataDescription[] missingInputs = null;

            // An empty folderId is replaced by the user's default folder before mapping, so a flow
            // input named folderid still gets a value.
            if (string.IsNullOrEmpty(folderId))
            {
                folderId = folderService.GetMyDefaultFolderID(userContext);
            }

            // Flows that have no inputs skip query mapping, which leaves missingInputs null; the
            // IsEmpty check below still handles that.
            if (!ArrayUtilities.IsEmpty(flowInputs))
            {
                // Turn query string parameters into actual inputs based on the names of the inputs on the flow
                finalInputs.AddRange(GetInputsFromParameters(flowInputs, folderId, pageName, pageContextId, out missingInputs));
            }
            
            // Only add the page context id if one isnt set, this way there is a default one already if one has not been seeded through
            if (!finalInputs.Any(s => s.Name == "PageContextId"))
                finalInputs.Add(new DataPair("PageContextId", pageContextId));

            // With ignoreMissingInputs set, the flow starts even though required inputs are
            // absent. For example, missing "A" and "B" gives the message Inputs 'A', 'B' are
            // required and were not passed in.
            if (ignoreMissingInputs == false)
            {
                // Throw an error if any missing inputs were found
                if (!ArrayUtilities.IsEmpty(missingInputs))
                {
                    throw new BusinessRuleException("Inputs '" + String.Join("', '", missingInputs.Select(x => x.Name)) + "' are required and were not passed in.");
                }
            }

            // Kick off the execution
            stateInstruction = flowExecutionService.StartFlowWithData(userContext, flowId, finalInputs.ToArray());

            if (stateInstruction == null)
            {
                throw new Exception("Instruction cannot be null");
            }

            // Get the highest level form surface from the instruction (navigation instruction can sometimes be included with the form instruction)
            ViewBag.IsMobile = deviceUtilities.IsMobileOrMobileTablet();
            FormSurfaceModel formSurfaceViewModel = FormController.GetFormSurfaceModel<FormSurfaceModel>(stateInstruction, instanceId);
            return View("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml", formSurfaceViewModel);
        }

        /// <summary>
        /// Look for any flow inputs in the request query parameters. 
        /// </summary>
        /// <param name="flowInputs">Inputs that are defined on the flow centers</param>
        /// <param name="missingInputs">The flow inputs from flowInputs that are not found in the querystring.</param>
        /// <returns>DataPairs that were found from the flow inputs</returns>
        private DataPair[] GetInputsFromParameters(DataDescription[] flowInputs,string folderId,string pageName,string pageContextId ,out DataDescription[] missingInputs)
        {
            // Now find and convert any parameters we can find to data pairs
            var dataPairsFromRequestParameters = new System.Collections.Generic.List<DataPair>();
            var missingRequiredInputs= new System.Collections.Generic.List<DataDescription>();
            // Each flow input is matched in this order: folderid, pagename, pagecontextid, all
            // case-insensitively; then the exact query key; then the key with its spaces removed.
            // For example, "Order Id" falls back to "OrderId".
            foreach (var flowInput in flowInputs)
            {
                if (!string.IsNullOrWhiteSpace(folderId) && string.Compare(flowInput.Name, "folderid", true) == 0)
                {
                    dataPairsFromRequestParameters.Add(new DataPair(flowInput.Name, folderId));
                    continue;
                }
                if (!string.IsNullOrWhiteSpace(pageName) && string.Compare(flowInput.Name, "pagename", true) == 0)
                {
                    dataPairsFromRequestParameters.Add(new DataPair(flowInput.Name, pageName));
                    continue;
                }
                if (!string.IsNullOrWhiteSpace(pageContextId) && string.Compare(flowInput.Name, "pagecontextId", true) == 0)
                {
                    dataPairsFromRequestParameters.Add(new DataPair(flowInput.Name, pageContextId));
                    continue;
                }
                // If the key appears more than once, the StringValues-to-string conversion joins
                // the values with commas.
                string rawValue = HttpContext.Request.Query[flowInput.Name];

                if (string.IsNullOrWhiteSpace(rawValue))
                {
                    rawValue = HttpContext.Request.Query[flowInput.Name.Replace(" ", "")];
                }

                // A blank value for a nullable input still passes through and is handled below;
                // only non-nullable inputs are reported as missing.
                if (string.IsNullOrWhiteSpace(rawValue) && !flowInput.CanBeNull)
                {
                    missingRequiredInputs.Add(flowInput);
                    continue;
                }

                QuameVex nativeType = flowInput.Type as QuameVex;

                if (nativeType == null)
                {
                    // Only native types can be converted from query text, so any other input type
                    // throws here.
                    throw new Exception(String.Format("input from parameters must be a simple type input. Input Type = '{0}'", flowInput.Type.Name));
                }

                // Convert.ChangeType throws on text that doesn't parse, for example "abc" for an
                // integer input; blank text for a non-text input is passed as null.
                dataPairsFromRequestParameters.Add(new DataPair(flowInput.Name, (rawValue == null || (string.IsNullOrWhiteSpace(rawValue) && nativeType.ToNativeType() != typeof(string))) ? null : Convert.ChangeType(rawValue, nativeType.ToNativeType())));
            }

            missingInputs = missingRequiredInputs.ToArray();
            return dataPairsFromRequestParameters.ToArray();
        }
    }
}
