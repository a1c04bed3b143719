/*
 * Exposes form and flow operations as plain client calls to a remote service, one method per
 * endpoint, with no logic beyond packing arguments. Every method takes the same path: it appends
 * the fixed segment "/API/FormService/JS/" plus its own method name to ServiceBaseUrl, wraps each
 * argument in a named RestParameter in signature order, and hands the URL and array to
 * RestServiceHelper.Call. Methods with a result use the generic Call typed to their return type,
 * and void methods use the untyped Call. The class keeps no state between calls, so the caller
 * must carry flow, step, assignment and form-session ids from one call into the next. Nothing here
 * validates arguments or catches exceptions, so any failure inside the helper reaches the caller
 * unchanged.
 */
namespace TorveNor.Design.Form{
    
    using TorveNor.Utilities.RESTServices;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.Service.Execution;
    
    /// <summary>
    /// Implements IFormService purely by forwarding each call. ServiceBaseUrl is never assigned in
    /// this class, so its value comes from the base type.
    /// </summary>
    public class FormServiceClient : BaseAuthenticatedRestServiceClient, IFormService {
        /// <summary>
        /// The constructor only passes the string on to the base constructor and sets nothing of
        /// its own.
        /// </summary>
        public FormServiceClient(string baseUrlWithInstanceName) 
                : base(baseUrlWithInstanceName) {
        }
        /// <summary>
        /// Sends a user context and a flow id and returns whatever FlowExecutionStateInstruction
        /// the helper yields. Unlike StartFlowWithFormAndData, it sends no data parameter at all
        /// rather than an empty one.
        /// </summary>
        public FlowExecutionStateInstruction StartFlowWithForm(AbstractUserContext userContext, string flowID) {
            // This is plain concatenation with no separator handling. A ServiceBaseUrl of "X"
            // gives "X/API/FormService/JS/StartFlowWithForm", and a base ending in "/" gives a
            // double slash before API. The same rule holds for every method below.
            string url = ServiceBaseUrl + @"/API/FormService/JS/StartFlowWithForm";
            // The list exists only to be turned into an array. Its order is the order of the
            // signature, and ToArray keeps that order.
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            // The key string is written separately from the C# parameter name. Renaming the
            // parameter leaves the key unchanged, and only editing this literal changes the name
            // the helper receives.
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowID", flowID));
            // The result comes straight from the helper, with no null check or conversion here.
            return RestServiceHelper.Call<FlowExecutionStateInstruction>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Same keys as StartFlowWithForm plus a DataPair array under "data". A null array is still
        /// added as a parameter, because nothing here filters out nulls.
        /// </summary>
        public FlowExecutionStateInstruction StartFlowWithFormAndData(AbstractUserContext userContext, string flowID, DataPair[] data) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/StartFlowWithFormAndData";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowID", flowID));
            __restParameters.Add(new RestParameter("data", data));
            return RestServiceHelper.Call<FlowExecutionStateInstruction>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Reads form data addressed by both a flow tracking id and a step tracking id, so the
        /// caller must supply both. The result is typed as DataPair[] and returned exactly as the
        /// helper produces it.
        /// </summary>
        public DataPair[] GetFormData(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetFormData";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowTrackingId", flowTrackingId));
            __restParameters.Add(new RestParameter("stepTrackingId", stepTrackingId));
            return RestServiceHelper.Call<DataPair[]>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Sends a result name and result data for one step, addressed by flow and step tracking
        /// ids, and returns a FlowExecutionStateInstruction. Five keys go out in this order:
        /// userContext, flowTrackingId, stepTrackingId, resultName, resultData.
        /// </summary>
        public FlowExecutionStateInstruction ProcessForm(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId, string resultName, DataPair[] resultData) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/ProcessForm";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowTrackingId", flowTrackingId));
            __restParameters.Add(new RestParameter("stepTrackingId", stepTrackingId));
            __restParameters.Add(new RestParameter("resultName", resultName));
            __restParameters.Add(new RestParameter("resultData", resultData));
            return RestServiceHelper.Call<FlowExecutionStateInstruction>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Needs only the flow tracking id. GetFormData and ProcessForm also need a step tracking
        /// id.
        /// </summary>
        public FlowExecutionStateInstruction GetCurrentInstructions(AbstractUserContext userContext, string flowTrackingId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetCurrentInstructions";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowTrackingId", flowTrackingId));
            return RestServiceHelper.Call<FlowExecutionStateInstruction>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// A void wrapper: it uses the untyped Call, so whatever the endpoint returns is not
        /// surfaced. The caller sees a failure only if the helper throws.
        /// </summary>
        public void SaveInProcessFormSession(AbstractUserContext userContext, string flowTrackingId, string notes) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/SaveInProcessFormSession";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowTrackingId", flowTrackingId));
            __restParameters.Add(new RestParameter("notes", notes));
            RestServiceHelper.Call(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Sends the same five keys in the same order as AssignForm, and the two differ only in the
        /// path segment. The userIDType enum goes into a RestParameter as is, so its encoding is
        /// left to the helper.
        /// </summary>
        public void SaveAndAssignInProcessFormSession(AbstractUserContext userContext, string flowTrackingId, string userIdentifer, UserIdentifierType userIDType, string notes) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/SaveAndAssignInProcessFormSession";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowTrackingId", flowTrackingId));
            // The key is spelled exactly as the parameter is. Changing this literal alters the
            // name sent, while renaming the parameter does not.
            __restParameters.Add(new RestParameter("userIdentifer", userIdentifer));
            __restParameters.Add(new RestParameter("userIDType", userIDType));
            __restParameters.Add(new RestParameter("notes", notes));
            RestServiceHelper.Call(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Has an argument list identical to SaveAndAssignInProcessFormSession. A change to the
        /// keys of one should be weighed against the other, since only the endpoint path tells them
        /// apart.
        /// </summary>
        public void AssignForm(AbstractUserContext userContext, string flowTrackingId, string userIdentifer, UserIdentifierType userIDType, string notes) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/AssignForm";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowTrackingId", flowTrackingId));
            __restParameters.Add(new RestParameter("userIdentifer", userIdentifer));
            __restParameters.Add(new RestParameter("userIDType", userIDType));
            __restParameters.Add(new RestParameter("notes", notes));
            RestServiceHelper.Call(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Returns the helper's bool. The third argument goes under "flowStepTrackingId", whereas
        /// RunComplexRuleOrFlow, with an otherwise matching signature, sends its third argument as
        /// "stepTrackingId".
        /// </summary>
        public bool RunRuleOrFlow(AbstractUserContext userContext, string flowTrackingId, string flowStepTrackingId, string ruleOrFlowId, DataPair[] inputData) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/RunRuleOrFlow";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowTrackingId", flowTrackingId));
            __restParameters.Add(new RestParameter("flowStepTrackingId", flowStepTrackingId));
            __restParameters.Add(new RestParameter("ruleOrFlowId", ruleOrFlowId));
            __restParameters.Add(new RestParameter("inputData", inputData));
            return RestServiceHelper.Call<bool>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Has the same argument shape as RunRuleOrFlow but asks the helper for DataPair[] instead
        /// of bool, so the caller gets data back rather than a flag.
        /// </summary>
        public DataPair[] RunComplexRuleOrFlow(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId, string ruleOrFlowId, DataPair[] inputData) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/RunComplexRuleOrFlow";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowTrackingId", flowTrackingId));
            __restParameters.Add(new RestParameter("stepTrackingId", stepTrackingId));
            __restParameters.Add(new RestParameter("ruleOrFlowId", ruleOrFlowId));
            __restParameters.Add(new RestParameter("inputData", inputData));
            return RestServiceHelper.Call<DataPair[]>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// The batch form: one RuleRunInfo array goes out as a single parameter and a
        /// RuleOrFlowReturn array comes back. Nothing here matches output entries to input entries
        /// by position or count.
        /// </summary>
        public RuleOrFlowReturn[] RunComplexRulesOrFlows(AbstractUserContext userContext, string flowTrackingId, string flowStepTrackingId, RuleRunInfo[] ruleRunInfo) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/RunComplexRulesOrFlows";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowTrackingId", flowTrackingId));
            __restParameters.Add(new RestParameter("flowStepTrackingId", flowStepTrackingId));
            __restParameters.Add(new RestParameter("ruleRunInfo", ruleRunInfo));
            return RestServiceHelper.Call<RuleOrFlowReturn[]>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Looks up by assignment id alone and asks for a BaseFormInSessionInstruction.
        /// GetAnyInstructionFromAssignment sends the same two keys but asks for a
        /// FlowExecutionStateInstruction.
        /// </summary>
        public BaseFormInSessionInstruction GetInstructionFromAssignment(AbstractUserContext userContext, string assignmentId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetInstructionFromAssignment";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("assignmentId", assignmentId));
            return RestServiceHelper.Call<BaseFormInSessionInstruction>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Has the same request shape as GetInstructionFromAssignment and hits a different endpoint
        /// with a different result type. The two cannot be swapped without changing the caller's
        /// handling.
        /// </summary>
        public FlowExecutionStateInstruction GetAnyInstructionFromAssignment(AbstractUserContext userContext, string assignmentId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetAnyInstructionFromAssignment";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("assignmentId", assignmentId));
            return RestServiceHelper.Call<FlowExecutionStateInstruction>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// All close information travels in one FormCloseData object. The method is void, so the
        /// caller receives nothing back.
        /// </summary>
        public void FormClosed(AbstractUserContext userContext, FormCloseData formCloseData) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/FormClosed";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formCloseData", formCloseData));
            RestServiceHelper.Call(url, __restParameters.ToArray());
        }
        /// <summary>
        /// The key "assigmentId" is spelled as this method's parameter is, which differs from the
        /// "assignmentId" key used by GetInstructionFromAssignment and GetViewOnlyFormInstruction.
        /// The two literals are not interchangeable.
        /// </summary>
        public void LockAssignedForm(AbstractUserContext userContext, string assigmentId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/LockAssignedForm";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("assigmentId", assigmentId));
            RestServiceHelper.Call(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Addresses the session by formSessionInfoId and returns the helper's bool directly. The
        /// class does no scheduling or repetition, so any periodic calling must come from the
        /// caller.
        /// </summary>
        public bool KeepFormAlive(AbstractUserContext userContext, string formSessionInfoId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/KeepFormAlive";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            return RestServiceHelper.Call<bool>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Takes a flow tracking id and asks for a FlowCompletedInstruction, the only method here
        /// typed to that result.
        /// </summary>
        public FlowCompletedInstruction GetSubDialogData(AbstractUserContext userContext, string flowTrackingId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetSubDialogData";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowTrackingId", flowTrackingId));
            return RestServiceHelper.Call<FlowCompletedInstruction>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// An assignment-id lookup typed to ViewOnlyFormInstruction, sending the same two keys as
        /// GetInstructionFromAssignment.
        /// </summary>
        public ViewOnlyFormInstruction GetViewOnlyFormInstruction(AbstractUserContext userContext, string assignmentId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetViewOnlyFormInstruction";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("assignmentId", assignmentId));
            return RestServiceHelper.Call<ViewOnlyFormInstruction>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// The user context here is named context, and that name is also the key sent. This is the
        /// one method whose user context does not travel under "userContext".
        /// </summary>
        public NextFormInSessionInstruction GetNextFormInSessionInstruction(AbstractUserContext context, string flowTrackingId, string stepTrackingId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetNextFormInSessionInstruction";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            // The key is "context", not "userContext". Matching the other methods would mean
            // editing this literal, not just the parameter.
            __restParameters.Add(new RestParameter("context", context));
            __restParameters.Add(new RestParameter("flowTrackingId", flowTrackingId));
            __restParameters.Add(new RestParameter("stepTrackingId", stepTrackingId));
            return RestServiceHelper.Call<NextFormInSessionInstruction>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Sends a whole RunFlowWithFormInstruction object instead of separate ids. It returns the
        /// same NextFormInSessionInstruction type as GetNextFormInSessionInstruction.
        /// </summary>
        public NextFormInSessionInstruction GetNextFormInInstructionForRunFlowWithFormInstruction(AbstractUserContext userContext, RunFlowWithFormInstruction instruction) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetNextFormInInstructionForRunFlowWithFormInstruction";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("instruction", instruction));
            return RestServiceHelper.Call<NextFormInSessionInstruction>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// A void push of DataPair values addressed by form session id. From here on, most methods
        /// address a form session by formSessionInfoId rather than by flow and step ids.
        /// </summary>
        public void UpdateFormSessionData(AbstractUserContext userContext, string formSessionInfoId, DataPair[] values) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/UpdateFormSessionData";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("values", values));
            RestServiceHelper.Call(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Returns raw bytes through Call&lt;byte[]&gt;. GetFormSessionSurfaceJson sends the same
        /// two keys to a separate endpoint and gets a string instead.
        /// </summary>
        public byte[] GetFormSessionSurface(AbstractUserContext userContext, string formSessionInfoId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetFormSessionSurface";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            return RestServiceHelper.Call<byte[]>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Differs from GetFormSessionSurface only in endpoint and result type: a string here, a
        /// byte array there.
        /// </summary>
        public string GetFormSessionSurfaceJson(AbstractUserContext userContext, string formSessionInfoId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetFormSessionSurfaceJson";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            return RestServiceHelper.Call<string>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Adds backgroundFormId as a third key. Otherwise it has the same shape and byte[] result
        /// as GetFormSessionSurface.
        /// </summary>
        public byte[] GetFormSessionBackgroundSurface(AbstractUserContext userContext, string formSessionInfoId, string backgroundFormId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetFormSessionBackgroundSurface";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("backgroundFormId", backgroundFormId));
            return RestServiceHelper.Call<byte[]>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Sends an outcome name, the current control values and an array of RunRuleSessionInfo,
        /// and returns EventsReturn. The five keys go in this order: userContext,
        /// formSessionInfoId, outcomeName, controlsData, ruleSessionInfos.
        /// </summary>
        public EventsReturn SelectPath(AbstractUserContext userContext, string formSessionInfoId, string outcomeName, DataPair[] controlsData, RunRuleSessionInfo[] ruleSessionInfos) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/SelectPath";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("outcomeName", outcomeName));
            __restParameters.Add(new RestParameter("controlsData", controlsData));
            __restParameters.Add(new RestParameter("ruleSessionInfos", ruleSessionInfos));
            return RestServiceHelper.Call<EventsReturn>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Takes a single RunRuleSessionInfo under "runRuleSession" plus a triggeredBy string.
        /// RunRulesForSurfaces below takes an array under "ruleSessionInfos" and has no trigger
        /// argument.
        /// </summary>
        public EventsReturn RunRulesOrFlows(AbstractUserContext userContext, string formSessionInfoId, RunRuleSessionInfo runRuleSession, string triggeredBy, DataPair[] controlsData) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/RunRulesOrFlows";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("runRuleSession", runRuleSession));
            __restParameters.Add(new RestParameter("triggeredBy", triggeredBy));
            __restParameters.Add(new RestParameter("controlsData", controlsData));
            return RestServiceHelper.Call<EventsReturn>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Places ruleSessionInfos before controlsData, the reverse of SelectPath. The array order
        /// follows this signature, not SelectPath's.
        /// </summary>
        public EventsReturn RunRulesForSurfaces(AbstractUserContext userContext, string formSessionInfoId, RunRuleSessionInfo[] ruleSessionInfos, DataPair[] controlsData) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/RunRulesForSurfaces";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("ruleSessionInfos", ruleSessionInfos));
            __restParameters.Add(new RestParameter("controlsData", controlsData));
            return RestServiceHelper.Call<EventsReturn>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Returns a string. Add and edit share this one endpoint, and rowId is forwarded exactly
        /// as given, including null, with no check here.
        /// </summary>
        public string GetContextForAddEditDataGridRow(AbstractUserContext userContext, string formSessionInfoId, string componentId, string rowId, DataPair[] data) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetContextForAddEditDataGridRow";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentId", componentId));
            __restParameters.Add(new RestParameter("rowId", rowId));
            __restParameters.Add(new RestParameter("data", data));
            return RestServiceHelper.Call<string>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Sends a form session id, a SurfaceComponentInfo and a flow tracking id, and returns
        /// EventsReturn. StartSubDataFlow sends the same first three keys without the flow id and
        /// gets a FlowExecutionStateInstruction back.
        /// </summary>
        public EventsReturn ProcessSubFlowData(AbstractUserContext userContext, string formSessionInfoId, SurfaceComponentInfo surfaceComponentInfo, string flowTrackingId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/ProcessSubFlowData";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("surfaceComponentInfo", surfaceComponentInfo));
            __restParameters.Add(new RestParameter("flowTrackingId", flowTrackingId));
            return RestServiceHelper.Call<EventsReturn>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Sends no user context; only the four keys below go into the array. The result is typed
        /// System.IO.Stream, and since nothing here disposes it, closing it falls to the caller.
        /// </summary>
        public System.IO.Stream GetFileStream(string formSessionInfoId, string componentId, string fileId, bool downloadFile) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetFileStream";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentId", componentId));
            __restParameters.Add(new RestParameter("fileId", fileId));
            // The bool is wrapped like the strings, so its encoding is left to the helper.
            __restParameters.Add(new RestParameter("downloadFile", downloadFile));
            return RestServiceHelper.Call<System.IO.Stream>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Starts from a form session and a component description rather than a flow id, and
        /// returns the same FlowExecutionStateInstruction type as StartFlowWithForm.
        /// </summary>
        public FlowExecutionStateInstruction StartSubDataFlow(AbstractUserContext userContext, string formSessionInfoId, SurfaceComponentInfo surfaceComponentInfo) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/StartSubDataFlow";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("surfaceComponentInfo", surfaceComponentInfo));
            return RestServiceHelper.Call<FlowExecutionStateInstruction>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Also sends no user context, only two keys. The returned Stream is not disposed here.
        /// </summary>
        public System.IO.Stream GetFileForCSVEditor(string formSessionInfoId, string componentId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetFileForCSVEditor";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentId", componentId));
            return RestServiceHelper.Call<System.IO.Stream>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// A void call that sends rows for one page. It names the component by "componentName",
        /// whereas GetCSVEditorRows and GetCSVEditorRowsFromFile use "componentId". No range check
        /// is made on pageIndex, so a negative index is forwarded unchanged.
        /// </summary>
        public void UpdateCSVEditorRows(AbstractUserContext userContext, string formSessionInfoId, string componentName, TorveNor.Data.DataTypes.CSVEditorRow[] rows, int pageIndex) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/UpdateCSVEditorRows";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentName", componentName));
            __restParameters.Add(new RestParameter("rows", rows));
            __restParameters.Add(new RestParameter("pageIndex", pageIndex));
            RestServiceHelper.Call(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Addresses the CSV editor by component id and file id, and returns a CSVEditorFileData
        /// object rather than the string that GetCSVEditorRows returns.
        /// </summary>
        public TorveNor.Data.DataTypes.CSVEditorFileData GetCSVEditorRowsFromFile(AbstractUserContext userContext, string formSessionInfoId, string componentId, string fileId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetCSVEditorRowsFromFile";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentId", componentId));
            __restParameters.Add(new RestParameter("fileId", fileId));
            return RestServiceHelper.Call<TorveNor.Data.DataTypes.CSVEditorFileData>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// The only method here that takes a form id and returns FormSessionInfoData. This class
        /// does not read that result, so extracting anything from it is up to the caller.
        /// </summary>
        public FormSessionInfoData RegisterFormSession(AbstractUserContext userContext, string formId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/RegisterFormSession";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formId", formId));
            return RestServiceHelper.Call<FormSessionInfoData>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// controlsToUpdate is a string array sent as one parameter. An empty array still triggers
        /// the call, because nothing here skips it.
        /// </summary>
        public void UpdateDataDependentControlsData(AbstractUserContext userContext, string formSessionInfoId, DataPair[] formData, string[] controlsToUpdate) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/UpdateDataDependentControlsData";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("formData", formData));
            __restParameters.Add(new RestParameter("controlsToUpdate", controlsToUpdate));
            RestServiceHelper.Call(url, __restParameters.ToArray());
        }
        /// <summary>
        /// fileIds is a single string here, not an array as in AddImagesForImageGallery, so the
        /// caller must put several ids into that one string. No user context is sent.
        /// </summary>
        public System.IO.Stream DownloadFilesAsZip(string formSessionInfoId, string componentId, string fileIds, string zipName) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/DownloadFilesAsZip";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentId", componentId));
            __restParameters.Add(new RestParameter("fileIds", fileIds));
            __restParameters.Add(new RestParameter("zipName", zipName));
            return RestServiceHelper.Call<System.IO.Stream>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Sends several file ids as a string array in one call and returns DataPair[] from the
        /// helper.
        /// </summary>
        public DataPair[] AddImagesForImageGallery(AbstractUserContext userContext, string formSessionInfoId, string componentId, string[] fileIds) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/AddImagesForImageGallery";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentId", componentId));
            __restParameters.Add(new RestParameter("fileIds", fileIds));
            return RestServiceHelper.Call<DataPair[]>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Removes one image per call by a single fileId. The method is void, so the caller learns
        /// of failure only through an exception.
        /// </summary>
        public void RemoveImageForImageGallery(AbstractUserContext userContext, string formSessionInfoId, string componentId, string fileId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/RemoveImageForImageGallery";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentId", componentId));
            __restParameters.Add(new RestParameter("fileId", fileId));
            RestServiceHelper.Call(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Sends one RunRuleSessionInfo under "ruleSessionInfo" in the singular, unlike
        /// SelectPath's "ruleSessionInfos" array.
        /// </summary>
        public EventsReturn RunStartupValidations(AbstractUserContext userContext, string formSessionInfoId, RunRuleSessionInfo ruleSessionInfo) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/RunStartupValidations";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("ruleSessionInfo", ruleSessionInfo));
            return RestServiceHelper.Call<EventsReturn>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Everything besides the user context travels in one FormExecutionData object. The result
        /// type StandAloneFormInstruction appears in no other method here.
        /// </summary>
        public StandAloneFormInstruction ExecuteForm(AbstractUserContext userContext, FormExecutionData executionData) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/ExecuteForm";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("executionData", executionData));
            return RestServiceHelper.Call<StandAloneFormInstruction>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Needs only the form session id and returns EventsReturn, like the rule-running methods
        /// above.
        /// </summary>
        public EventsReturn FormLoadComplete(AbstractUserContext userContext, string formSessionInfoId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/FormLoadComplete";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            return RestServiceHelper.Call<EventsReturn>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Several row ids go out as one string array, and a single bool comes back for the whole
        /// call rather than one per row.
        /// </summary>
        public bool DeleteAdvancedDataGridRow(AbstractUserContext userContext, string formSessionInfoId, string componentId, string[] rowIds) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/DeleteAdvancedDataGridRow";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentId", componentId));
            __restParameters.Add(new RestParameter("rowIds", rowIds));
            return RestServiceHelper.Call<bool>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// The path argument is sent as a plain string with no parsing or validation here. The
        /// result is typed as an array of the fully qualified Mapping.DataDescription.
        /// </summary>
        public TorveNor.Design.Flow.Mapping.DataDescription[] GetFormDataDescriptions(AbstractUserContext userContext, string formSessionInfoId, string componentId, string path) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetFormDataDescriptions";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentId", componentId));
            __restParameters.Add(new RestParameter("path", path));
            return RestServiceHelper.Call<TorveNor.Design.Flow.Mapping.DataDescription[]>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Sends no user context and returns a Stream the caller must close. propertyName is
        /// forwarded as given.
        /// </summary>
        public System.IO.Stream GetImageForFormControl(string formSessionInfoId, string componentId, string propertyName) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetImageForFormControl";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentId", componentId));
            __restParameters.Add(new RestParameter("propertyName", propertyName));
            return RestServiceHelper.Call<System.IO.Stream>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// The path segment uses the method name exactly as spelled, "SyncContolsWithSameDataName".
        /// Renaming the method does not change this literal.
        /// </summary>
        public EventsReturn SyncContolsWithSameDataName(AbstractUserContext userContext, string formSessionInfoId, string componentId, DataPair[] values) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/SyncContolsWithSameDataName";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentId", componentId));
            __restParameters.Add(new RestParameter("values", values));
            return RestServiceHelper.Call<EventsReturn>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Returns one page of rows as a string, selected by pageIndex, with no bounds check here.
        /// </summary>
        public string GetCSVEditorRows(AbstractUserContext userContext, string formSessionInfoId, string componentId, int pageIndex) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetCSVEditorRows";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentId", componentId));
            __restParameters.Add(new RestParameter("pageIndex", pageIndex));
            return RestServiceHelper.Call<string>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Combines an update and a read in one request: seven keys in order, including both
        /// componentName and componentId and two page indices. Neither index is checked for sign or
        /// relation to the other before it is forwarded.
        /// </summary>
        public string UpdateAndGetCSVEditorRows(AbstractUserContext userContext, string formSessionInfoId, string componentName, string componentId, TorveNor.Data.DataTypes.CSVEditorRow[] rows, int lastPageIndex, int currentPageIndex) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/UpdateAndGetCSVEditorRows";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            __restParameters.Add(new RestParameter("componentName", componentName));
            __restParameters.Add(new RestParameter("componentId", componentId));
            __restParameters.Add(new RestParameter("rows", rows));
            __restParameters.Add(new RestParameter("lastPageIndex", lastPageIndex));
            __restParameters.Add(new RestParameter("currentPageIndex", currentPageIndex));
            return RestServiceHelper.Call<string>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Returns the helper's bool for the given form session. The class caches nothing, so each
        /// call goes through the helper again.
        /// </summary>
        public bool IsFormSessionInfoOwner(AbstractUserContext userContext, string formSessionInfoId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/IsFormSessionInfoOwner";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            return RestServiceHelper.Call<bool>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Shares its two keys with IsFormSessionInfoOwner and is told apart only by its endpoint
        /// path.
        /// </summary>
        public bool RemoveFormSessionInfoOwner(AbstractUserContext userContext, string formSessionInfoId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/RemoveFormSessionInfoOwner";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
            return RestServiceHelper.Call<bool>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Sends the flow id under "flowId", while StartFlowWithForm and StartFlowWithFormAndData
        /// use "flowID". The key case differs between these literals.
        /// </summary>
        public string[] GetOfflineFormSurfacesForFlow(AbstractUserContext userContext, string flowId) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/GetOfflineFormSurfacesForFlow";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowId", flowId));
            return RestServiceHelper.Call<string[]>(url, __restParameters.ToArray());
        }
        /// <summary>
        /// Sends all offline submissions as one array in a single call and returns one EventsReturn
        /// for the batch.
        /// </summary>
        public EventsReturn SubmitOfflineForms(AbstractUserContext userContext, string flowId, OfflineFormSubmission[] formSubmissions) {
            string url = ServiceBaseUrl + @"/API/FormService/JS/SubmitOfflineForms";
            System.Collections.Generic.List<RestParameter> __restParameters = new System.Collections.Generic.List<RestParameter>();
            __restParameters.Add(new RestParameter("userContext", userContext));
            __restParameters.Add(new RestParameter("flowId", flowId));
            __restParameters.Add(new RestParameter("formSubmissions", formSubmissions));
            return RestServiceHelper.Call<EventsReturn>(url, __restParameters.ToArray());
        }
    }
}
