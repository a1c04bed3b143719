/*
 * Starts, resumes and displays flows for the HTML form host, and feeds posted form values back
 * into the flow engine. Starting a flow gathers inputs from explicit data pairs, request values
 * and the user's cached folder and page, sends them to the flow execution service, and wraps the
 * returned instruction in a FormSurfaceModel. That model is rendered by the shared form surface
 * partial view, which is also where instructions obtained by tracking ids, JSON, a debugger id or
 * a report action end up. Several actions read the BaseFormRunSurface cached per user under a flow
 * tracking id, a form id and the key "BaseFormRunSurface", so they only work after that surface
 * has been stored; when it is absent they return null, throw or report the form as not alive.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Decisions;
using Decisions.Common;
using ZalvoVia.ViewModels;
using ZalvoVia.Exceptions;
using ZalvoVia.Extensions;
using ZalvoVia.Security;
using TorveNor;
using TorveNor.Data.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Runtime;
using TorveNor.Design.Flow.ServiceInterface;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.Analytics;
using TorveNor.ServiceLayer.Services.Analytics.Entities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.StartupService;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using NorbeTix.UI.Core.FormDesignerModel;
using Newtonsoft.Json;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.Controls;
using System.Runtime.Serialization.Json;
using ZalvoVia.Mvc.Host.Interfaces;
using Welnotec.Components;
using NorbeTix.UI.Core.Util;
using NorbeTix.UI.Forms;
using Services=ZalvoVia.Mvc.Host.Helpers.ServiceHolder;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class FormController : DecisionsController
    {
        /// <summary>
        /// Returns the issues of the cached surface for this flow and form as JSON, or null when no
        /// surface is cached for that pair of ids.
        /// </summary>
        public JsonResult GetPendingRulesData(string formId, string flowtrackingId)
        {
            // Checking the key first means an expired or never-stored surface gives a null result
            // instead of reaching GetFormIssues.
            if (UserDataCache.ContainsKey(flowtrackingId, formId, "BaseFormRunSurface"))
            {
                BaseFormRunSurface baseFormRunSurface = UserDataCache.GetValue<BaseFormRunSurface>(flowtrackingId, formId, "BaseFormRunSurface");
                return new DecisionsJsonResult(baseFormRunSurface.GetFormIssues());
            }
            return null;
        }

        /// <summary>
        /// Run a Flow
        /// </summary>
        public ActionResult RunFlow(string flowId, string instanceId, bool flowAutoRun = false, string folderId = null, string pageName = null, string pageContextId = null, DataPair[] inputData = null, bool ignoreMissingInputs = false)
        {
            // An empty string is rejected the same way as null.
            if (String.IsNullOrEmpty(flowId))
                throw new ArgumentNullException("flowId");

            var context = ContextHolder.GetCurrentUserContext();

            // The flow's declared inputs decide which request values are looked up; a flow with no
            // inputs skips that lookup, leaving missingInputs null.
            DataDescription[] flowInputs = Services.FlowExecutionService.GetFlowInputs(context, flowId);

            FlowExecutionStateInstruction instruction = null;
            List<DataPair> parameters = new List<DataPair>();
            // Explicit inputData pairs go in first; a value found again through the request lookup
            // is added as a second pair with the same name.
            if (ArrayUtilities.IsNotEmpty(inputData))
                parameters.AddRange(inputData);

            DataDescription[] missingInputs = null;
            if(!ArrayUtilities.IsEmpty(flowInputs))
            {
                // A blank or whitespace folderId or pageName falls back to the user's cached
                // CURRENT_FOLDERID or CURRENT_PAGENAME; pageContextId has no fallback.
                parameters.AddRange(GetInputsFromParameters(flowInputs, String.IsNullOrWhiteSpace(folderId) ? UserSpecificCache.GetValue("CURRENT_FOLDERID", null) as string : folderId, String.IsNullOrWhiteSpace(pageName) ? UserSpecificCache.GetValue("CURRENT_PAGENAME", null) as string : pageName, pageContextId, out missingInputs));
            }
            // the CURRENT_FOLDERID" may be false here but we won't know for a Folder-level RunAtStartup until this attempts to run.
            // Force the folderId into the parameters here anyway
            parameters.Add(new DataPair(Parameter_FolderId, UserSpecificCache.GetValue("CURRENT_FOLDERID", null)));
            // Like the folder id, this pair always takes the cached page name, so a pageName
            // argument reaches the flow only through a declared input that matches it.
            parameters.Add(new DataPair(Parameter_PageName, UserSpecificCache.GetValue("CURRENT_PAGENAME", null)));
            // The check is an exact, case-sensitive name match; when it fails the argument is
            // added even if it is null.
            if (!parameters.Any(s => s.Name == "PageContextId"))
            {
                parameters.Add(new DataPair("PageContextId", pageContextId));
            }

            // Runs after all pairs are built. For absent inputs "Customer Id" and "Amount" the
            // message reads: Inputs 'Customer Id', 'Amount' are required and were not passed in.
            // With ignoreMissingInputs the flow starts without them.
            if (!ignoreMissingInputs && !ArrayUtilities.IsEmpty(missingInputs))
                throw new BusinessRuleException("Inputs '" + string.Join("', '", missingInputs.Select(x => x.Name)) + "' are required and were not passed in.");

            instruction = Services.FlowExecutionService.StartFlowWithData(context, flowId, parameters.ToArray());

            if (instruction == null)
                throw new Exception("Instruction cannot be null");
            
            // FlowStepTrackingId is filled only for form-in-session instructions. IsFormHosted is
            // false here, while ResumeFlowWithInstruction sets it to true.
            FormSurfaceModel model = new FormSurfaceModel()
            {
                FlowTrackingId = instruction.FlowTrackingId,
                FlowStepTrackingId = instruction is BaseFormInSessionInstruction ? ((BaseFormInSessionInstruction)instruction).StepTrackingId : string.Empty,
                FlowId = flowId,
                Instruction = instruction as FlowExecutionStateInstruction,
                AutoRestartOnComplete = flowAutoRun,
                IsFormHosted = false,
                InstanceID = instanceId
            };

            ViewBag.IsMobile = isMobileRequest;

            return PartialView("~/Areas/HtmlPage/Views/Form/FormSurfaceView.cshtml", model);
        }

        /// <summary>
        /// Finds inputs of the flow that has a matching parameter in the sent requests.
        /// Flow inputs that don't match will be output as "missingInputs".
        /// </summary>
        private DataPair[] GetInputsFromParameters(DataDescription[] flowInputs, string folderId, string pageName, string pageContextId, out DataDescription[] missingInputs)
        {
            // Each declared input gets at most one pair: the folder, page or page-context value
            // when its name matches case-insensitively and the value is not blank, otherwise a
            // value read from the request.
            List<DataPair> retVal = new List<DataPair>();
            List<DataDescription> _missingInputs = new List<DataDescription>();

            foreach (DataDescription flowInput in flowInputs)
            {
                // When folderId is blank, an input named "folderid" is not skipped but falls
                // through to the request lookup, and the same holds for the page name and page
                // context.
                if (!String.IsNullOrWhiteSpace(folderId) && String.Compare(flowInput.Name, "folderid", true) == 0)
                    retVal.Add(new DataPair(flowInput.Name, folderId));
                else if (!String.IsNullOrWhiteSpace(pageName) && String.Compare(flowInput.Name, "pagename", true) == 0)
                    retVal.Add(new DataPair(flowInput.Name, pageName));
                else if (!String.IsNullOrWhiteSpace(pageContextId) && String.Compare(flowInput.Name, "pagecontextId", true) == 0)
                    retVal.Add(new DataPair(flowInput.Name, pageContextId));
                else
                {
                    // The HttpRequestBase indexer searches the query string, form fields, cookies
                    // and server variables, in that order.
                    var parameterValue = Request[flowInput.Name];
                    if (String.IsNullOrWhiteSpace(parameterValue))
                    {
                        // Retries with spaces removed, so an input named "Customer Id" also
                        // matches a request key "CustomerId".
                        parameterValue = Request[flowInput.Name.Replace(" ", "")];
                    }
                    // A blank value counts as missing only when the input cannot be null; a
                    // nullable input without a value still gets a pair below.
                    if (String.IsNullOrWhiteSpace(parameterValue) && !flowInput.CanBeNull)
                    {
                        _missingInputs.Add(flowInput);
                    }
                    else
                    {
                        // This type check also runs for a nullable input that has no value, so a
                        // blank input of any other type throws rather than passing null.
                        TorveNor.Design.Flow.Mapping.QuameVex dnt = flowInput.Type as TorveNor.Design.Flow.Mapping.QuameVex;

                        if(dnt == null)
                            throw new Exception(string.Format("input from parameters must be a simple type input. Input Type = '{0}'",flowInput.Type.Name));

                        // Convert.ChangeType throws FormatException for text that does not parse,
                        // such as "abc" for an Int32 input, and nothing here catches it.
                        Type nativeType = dnt.ToNativeType();
                        // Conversion uses the current culture, so "1,5" becomes 1.5 as a decimal
                        // under a comma-decimal culture; a blank value for a nullable non-string
                        // input is passed through as null, not converted.
                        retVal.Add(new DataPair(flowInput.Name, parameterValue == null || (nativeType != typeof(string) && String.IsNullOrWhiteSpace(parameterValue)) ? null : Convert.ChangeType(parameterValue, nativeType, CultureInfo.CurrentCulture)));
                    }
                }
            }
            // Always assigned here, possibly as an empty array, so RunFlow only sees null when the
            // flow declares no inputs.
            missingInputs = _missingInputs.ToArray();
            return retVal.ToArray();
        }

        /// <summary>
        /// Resumes a flow at a given step. If fetching the step's instruction fails, the error view
        /// is shown only when flowId resolves to a flow and the message carries the
        /// continue-not-allowed marker; every other failure is rethrown unchanged.
        /// </summary>
        public ActionResult ResumeFlowWithTrackingId(string flowTrackingId, string stepTrackingId, string flowId, string instanceID)
        {
            FlowExecutionStateInstruction instruction = null;
            var feService = Services.FlowExecutionService;
            try
            {
                instruction = feService.GetInstructionsForStep(ContextHolder.GetCurrentUserContext(), flowTrackingId, stepTrackingId);
            }
            catch (Exception e)
            {
                // A bare throw rethrows the original exception and keeps its stack trace.
                if (String.IsNullOrEmpty(flowId))
                    throw;
                
                FlowInfo flowInfo = Services.FlowEditService.GetFlowInfo(ContextHolder.GetCurrentUserContext(), flowId);

                if (flowInfo == null)
                    throw;

                // The case is recognised only by the marker text in the exception message.
                if (e.Message != null && e.Message.Contains("[ContinueNotAllowedException]"))
                {
                    FlowTrackingExceptionModel model = new FlowTrackingExceptionModel();
                    model.FlowInfo = flowInfo;
                    model.Exception = e;
                    model.FlowTrackingId = flowTrackingId;
                    model.FlowStepTrackingId = stepTrackingId;
                    return PartialView("~/Areas/HtmlPage/Views/Form/_invalidFlowTrackingID.cshtml", model);
                }
                throw;
            }
            
            // Rendered as a hosted surface with auto-restart turned off.
            return this.ResumeFlowWithInstruction<FormSurfaceModel>(instruction, instanceID);
        }

        /// <summary>
        /// A debugger variant of ResumeFlowWithTrackingId that also resolves a run-flow-with-form
        /// instruction into the next form-in-session instruction and renders a
        /// DebugFormSurfaceModel.
        /// </summary>
        public ActionResult ResumeFlowWithTrackingIdForDebug(string flowTrackingId, string stepTrackingId, string flowId, string instanceId)
        {
            FlowExecutionStateInstruction instruction = null;
            var feService = Services.FlowExecutionService;
            try
            {
                instruction = feService.GetInstructionsForStep(ContextHolder.GetCurrentUserContext(), flowTrackingId, stepTrackingId);

                // This second call sits inside the try block, so its failures get the same marker
                // handling as the first lookup.
                if (instruction is RunFlowWithFormInstruction)
                {
                    instruction = Services.FormService.GetNextFormInSessionInstruction(ContextHolder.GetCurrentUserContext(),
                                                                                         flowTrackingId, stepTrackingId);
                }
            }
            catch (Exception e)
            {
                if (String.IsNullOrEmpty(flowId))
                    throw;

                FlowInfo flowInfo = Services.FlowEditService.GetFlowInfo(ContextHolder.GetCurrentUserContext(), flowId);

                if (flowInfo == null)
                    throw;

                if (e.Message != null && e.Message.Contains("[ContinueNotAllowedException]"))
                {
                    FlowTrackingExceptionModel model = new FlowTrackingExceptionModel();
                    model.FlowInfo = flowInfo;
                    model.Exception = e;
                    model.FlowTrackingId = flowTrackingId;
                    model.FlowStepTrackingId = stepTrackingId;
                    return PartialView("~/Areas/HtmlPage/Views/Form/_invalidFlowTrackingID.cshtml", model);
                }
                throw;
            }

            // A suggest-next-form instruction is not rendered directly; the same tracking ids are
            // handed to FillAssignmentInternal instead.
            if ((instruction is SuggestNextFormInSessionInstruction))
            {
                return FillAssignmentInternal(flowTrackingId, stepTrackingId, instanceId);
            }

            return this.ResumeFlowWithInstruction<DebugFormSurfaceModel>(instruction, instanceId);
        }

        /// <summary>
        /// Loads the view-only instruction recorded under debuggingId and displays it, passing true
        /// where the report actions pass false.
        /// </summary>
        public ActionResult ViewCompletedFormForDebugger(string debuggingId, string instanceId)
        {
            DebugDataServiceClient ddService = new DebugDataServiceClient();
            ViewOnlyFormInstruction inst = ddService.GetViewFormInstruction(ContextHolder.GetCurrentUserContext(),
                                                                              debuggingId);
            if (inst == null)
                throw new BusinessRuleException("View form instruction not found.");
            return DisplayFlowInstruction(inst, instanceId, true);
        }

        /// <summary>
        /// The text is read as UTF-8 JSON in DataContractJsonSerializer's format; malformed input
        /// makes ReadObject throw a SerializationException.
        /// </summary>
        public ActionResult ResumeFlowWithJSONInstruction(string instruction, string instanceId)
        {
            using (MemoryStream ms = new MemoryStream(UTF8Encoding.UTF8.GetBytes(instruction)))
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(FlowExecutionStateInstruction));
                var fesi = (FlowExecutionStateInstruction)ser.ReadObject(ms);
                return this.ResumeFlowWithInstruction<FormSurfaceModel>(fesi, instanceId);
            }
        }

        /// <summary>
        /// The type parameter lets callers choose the model class, as the debugger does with
        /// DebugFormSurfaceModel; the new() constraint allows it to be built here.
        /// </summary>
        public ActionResult ResumeFlowWithInstruction<T>(FlowExecutionStateInstruction instruction, string instanceId) where T : FormSurfaceModel, new()
        {
            if (instruction == null)
                throw new Exception("Instruction cannot be null");
                        
            var model = new T()
            {
                FlowTrackingId = instruction.FlowTrackingId,
                FlowStepTrackingId = instruction is BaseFormInSessionInstruction ? ((BaseFormInSessionInstruction)instruction).StepTrackingId : string.Empty,
                Instruction = instruction,
                AutoRestartOnComplete = false,
                IsFormHosted = true,
                InstanceID = instanceId
            };
            ViewBag.IsMobile = isMobileRequest;
            return PartialView("~/Areas/HtmlPage/Views/Form/FormSurfaceView.cshtml", model);
        }

        /// <summary>
        /// Runs the flow linked from one report row; when the report service returns no
        /// instruction, nothing is rendered and the action returns null.
        /// </summary>
        public ActionResult RunReportLinkFlow(string instanceID, string flowid, string reportContextID,int rowID, bool showUI)
        {
            FlowExecutionStateInstruction inst = Services.ReportViewService.RunReportFlowLink(ContextHolder.GetCurrentUserContext(),  reportContextID, flowid, rowID, showUI);
            if (inst != null)
                return DisplayFlowInstruction(inst, instanceID, false);

            return null;
        }

        /// <summary>
        /// Like RunReportLinkFlow but for several selected rows at once; showUI defaults to true.
        /// </summary>
        public ActionResult RunGroupFlowReportAction(string instanceId, string flowid, string reportContextID, int[] rowIds, bool showUI = true)
        {
            FlowExecutionStateInstruction inst = Services.ReportViewService.RunReportFlowGroupAction(ContextHolder.GetCurrentUserContext(), reportContextID, flowid, rowIds, showUI);
            
            if (inst != null)
                return DisplayFlowInstruction(inst, instanceId, false);

            return null;
        }

        /// <summary>
        /// Starts a sub data flow for a form session and passes the instance id and the resulting
        /// instruction to the ExectueFlow view in a dictionary under "__instanceId" and
        /// "formInstruction".
        /// </summary>
        public ActionResult RunSubDataFlow(string formSessionInfoId, SurfaceComponentInfo surfaceComponentInfo, string instanceId)
        {
            Dictionary<string, object> tempData = new Dictionary<string, object>();
            tempData.Add("__instanceId", instanceId);

            FlowExecutionStateInstruction fsi = Services.FormService.StartSubDataFlow(ContextHolder.GetCurrentUserContext(), formSessionInfoId, surfaceComponentInfo);
            tempData.Add("formInstruction", fsi);

            return View("ExectueFlow", tempData);
        }

        /// <summary>
        /// Resolves the surface that a posted form belongs to: the cached parent surface, or a
        /// child surface when a controller component is named in the post.
        /// </summary>
        private BaseFormRunSurface GetFormRunSurfaceFromFormCollection(FormCollection formcollection)
        {
            string formId = GetInstanceSpecificValueFromFormCollection(formcollection, FORM_ID);
            string flowTrackingId = GetInstanceSpecificValueFromFormCollection(formcollection, FLOW_TRACKING_ID);
            string controllerComponentId = GetInstanceSpecificValueFromFormCollection(formcollection, COMPONENT_CONTROLLER);
            // Throws when the parent surface is no longer cached, telling the user to restart the
            // flow.
            if (!UserDataCache.ContainsKey(flowTrackingId, formId, "BaseFormRunSurface"))
            {
                throw new Exception("Parent data not found, please restart the flow");
            }

            BaseFormRunSurface parentBaseSurface = UserDataCache.GetValue<BaseFormRunSurface>(flowTrackingId, formId, "BaseFormRunSurface");
            BaseFormRunSurface surface = null;

            // For instances of forms inside of things like DRC
            string controllerComponentItemId = GetInstanceSpecificValueFromFormCollection(formcollection, COMPONENT_CONTROLLER_ITEM);
           
            surface = GetControllerFormSurface(formId, controllerComponentId, controllerComponentItemId, parentBaseSurface);
            // When no controller component is posted, the returned surface is the cached parent
            // itself, so these assignments change the cached object.
            surface.FormCollection = formcollection;
            surface.FormIssues.FormId = formId;
            return surface;
        }

        

        /// <summary>
        /// Returns the parent surface unchanged when no controller component id is given. Otherwise
        /// the item id is required, and the first child of the form root with that component id
        /// must implement IFormController, or an exception is thrown.
        /// </summary>
        internal static BaseFormRunSurface GetControllerFormSurface(string formId, string controllerComponentId, string controllerComponentItemId, BaseFormRunSurface baseFormRunSurface)
        {
            BaseFormRunSurface surface;
            if (!String.IsNullOrEmpty(controllerComponentId))
            {
                if(String.IsNullOrEmpty(controllerComponentItemId))
                    throw new Exception("For Controller Component, you need to pass its Item Id as well");

                SilverFormComponentBase comp = baseFormRunSurface.FormObject.Root.GetChildren<SilverFormComponentBase>().FirstOrDefault(c => c.ComponentId == controllerComponentId);

                if (comp != null && comp is IFormController)
                {
                    surface = AddChildFormSurface(formId, baseFormRunSurface, comp, controllerComponentItemId);
                }
                else
                {
                    throw new Exception(String.Format("Could not find FormControllerComponent for id {0}", controllerComponentId));
                }
            }
            else
            {
                surface = baseFormRunSurface;
            }
            return surface;
        }
        /// <summary>
        /// Renders ExectueFlow with only the tracking and instance ids, unlike RunSubDataFlow,
        /// which also passes an instruction.
        /// </summary>
        public ActionResult ResumeFlow(string flowTrackingId, string instanceId)
        {
            Dictionary<string, object> tempData = new Dictionary<string, object>()
                    {
                        {"flowTrackingId", flowTrackingId},
                        {"__instanceId",instanceId},
                    };
            return View("ExectueFlow", tempData);
        }

        /// <summary>
        /// Removes one item from a data repeater on the cached form and returns the removed id
        /// together with the ids reported by the repeater.
        /// </summary>
        public ActionResult RemoveDataFromDataRepeaterControl(FormCollection formCollection)
        {
            string formId = GetInstanceSpecificValueFromFormCollection(formCollection, FORM_ID);
            string flowTrackingId = GetInstanceSpecificValueFromFormCollection(formCollection, FLOW_TRACKING_ID);
            // Trailing double quotes are trimmed, so a posted value of abc" becomes abc.
            string repeaterId = formCollection["dataRepeaterComponentId"].TrimEnd('"');
            string selectionId = formCollection["selectedComponentId"].TrimEnd('"');

            // An empty flow tracking, form, repeater or selection id ends the request with a null
            // result.
            if (String.IsNullOrEmpty(flowTrackingId))
                return null;

            if (string.IsNullOrEmpty(formId))
                return null;
            if (string.IsNullOrEmpty(repeaterId))
                return null;
            if (string.IsNullOrEmpty(selectionId))
                return null;

            BaseFormRunSurface baseformRunSurface = null;
            if (formId != null && UserDataCache.ContainsKey(flowTrackingId, formId, "BaseFormRunSurface"))
            {
                string[] success = new string[]{};
                baseformRunSurface = UserDataCache.GetValue<BaseFormRunSurface>(flowTrackingId, formId, "BaseFormRunSurface");

                DataRepeater dataRep = baseformRunSurface.FormObject.Root.GetChildren<DataRepeater>().FirstOrDefault(item => item.ComponentId == repeaterId);
                if (dataRep != null)
                {
                    // success stays an empty array when no repeater with that id exists on the
                    // form.
                    success = dataRep.RemoveComponent(selectionId);


                    // Only child surfaces that have a controller component and do not belong to
                    // the removed item are kept.
                    baseformRunSurface.ChildFormSurfaces = baseformRunSurface.ChildFormSurfaces.Where(s => s.FormControllerComponent != null && s.ControllerComponentItemId != selectionId).ToList();
                }

                // SuccessId is echoed even when the repeater was not found, in which case Success
                // is empty.
                return new DecisionsJsonResult() { Data = new { SuccessId = selectionId, Success = success } };
            }

            return null;
        }
        
        /// <summary>
        /// Sent from the framework to check if the actual Form Data is still there -- maybe user left the page and waited 20-30 minutes and now their data is garbage collected
        /// </summary>
        public ActionResult KeepFormAlive(string flowTrackingId, string formid)
        {
            // Liveness is checked in two stages: the surface cached on this web server first, then
            // the flow engine's form session.
            if (String.IsNullOrEmpty(formid))
                return Json(new { Reason = "formid cannot be null" , Alive = false });
            if (String.IsNullOrEmpty(flowTrackingId))
                return Json(new { Reason = "flowTrackingId cannot be null", Alive = false });

            BaseFormRunSurface baseFormRunSurface = UserDataCache.GetValue<BaseFormRunSurface>(flowTrackingId, formid, "BaseFormRunSurface");

            // Reports Alive false without asking the flow engine once the cached surface is gone.
            if (baseFormRunSurface == null)
                return Json(new { Reason = "baseFormRunSurface on IIS has cleared", Alive = false});

            bool formLiveOnFlowEngine = ServiceHolder.FormService.KeepFormAlive(ContextHolder.GetCurrentUserContext(),
                                             flowTrackingId);

            // The Reason text is sent even when Alive is true, so callers must go by Alive alone.
            return Json(new { Reason = "FlowEngine has cleared", Alive = formLiveOnFlowEngine});
        }

        /// <summary>
        /// Collects every component of the cached form model, copies each data producer's posted
        /// value into it, and returns the data pairs the producers create for the given outcome
        /// path.
        /// </summary>
        private DataPair[] GetDataPairForFormCollection(FormCollection formCollection, string formId, string outcomePath)
        {
            SilverlightPageViewModel svm = UserDataCache.GetModelValue(formId);
            List<SilverFormComponentBase> allChildren = new List<SilverFormComponentBase>();
            // The tree is walked with an explicit stack, depth-first; children come off in reverse
            // order, so for a root with children A and B the visit order is root, B, A.
            Stack<SilverFormComponentBase> stack = new Stack<SilverFormComponentBase>();
            if (svm.Root != null)
                stack.Push(svm.Root);

            while (stack.Count > 0)
            {
                SilverFormComponentBase current = stack.Pop();
                // Null entries, including null children of a container, are skipped and not
                // collected.
                if (current == null)
                    continue;

                allChildren.Add(current);

                if (!(current is IFormContainer))
                    continue;

                foreach (SilverFormComponentBase child in ((IFormContainer)current).Children)
                    stack.Push(child);
            }

            List<DataPair> retVal = new List<DataPair>();
            foreach (var component in allChildren.Where(c => c is ISilverFormDataProducer))
            {
                // The posted value is looked up by component id; a component with no posted field
                // gets null.
                component.ValueObject = formCollection[component.ComponentId];
                ISilverFormDataProducer dataProducer = (ISilverFormDataProducer)component;
                Dictionary<string, object> outputs = dataProducer.ProduceData(outcomePath);
                if (outputs != null)
                {
                    // Pairs from all producers are appended as they are, so names produced by more
                    // than one component appear more than once.
                    retVal.AddRange(outputs.ToDataPairArray());
                }
            }

            return retVal.ToArray();
        }

        
        /// <summary>
        /// Accepts POST only; converts the posted component values into data pairs and stores them
        /// in the form session named by the form session info id, returning no content.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult PostComponentValuesToFormInfoSession(FormCollection data)
        {
            string formSessionInfoId = data[FORM_SESSION_INFO_ID];
            string formId = GetInstanceSpecificValueFromFormCollection(data, FORM_ID);
            string flowTrackingId = GetInstanceSpecificValueFromFormCollection(data, FLOW_TRACKING_ID);
            string instanceId = GetInstanceIdFromCollection(data);

            // The outcome path comes from the posted "_outcomePath" field and is handed to every
            // data producer.
            DataPair[] parameters = GetDataPairForFormCollection(data, formId, data["_outcomePath"]);

            Services.FormService.UpdateFormSessionData(ContextHolder.GetCurrentUserContext(), formSessionInfoId, parameters.ToArray());

            return null;
        }
    }
}
