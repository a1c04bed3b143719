/*
 * Implements IFlowEditService as a remote client, so every interface method becomes an HTTP
 * request instead of running locally. Each method builds its URL from ServiceBaseUrl, which comes
 * from BaseAuthenticatedRestServiceClient, then the fixed prefix /API/FlowEditService/JS/, then
 * the method's own name. It wraps each argument in a RestParameter named by a string literal and
 * passes the URL and the array to RestServiceHelper.Call. Call is typed by the method's return
 * type, or untyped for void methods. The base URL fixed at construction is the only shared state,
 * and each call builds its own parameter list. No ordering between calls is enforced, identifiers
 * such as flowSessionId are passed through exactly as given, and no method catches exceptions, so
 * any failure from Call reaches the caller unchanged.
 */
using System;
using System.Collections.Generic;

using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

using TorveNor.Data.ORMapper;

using TorveNor.Utilities.Data;
using TorveNor.Utilities.RESTServices;
using TorveNor.Design.ConfigurationStorage.Attributes;

using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Annotations;


namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Declares no fields of its own, so an instance holds only what the base class keeps. Every
    /// method reads ServiceBaseUrl at call time and relies on it being set by the base constructor.
    /// </summary>
    public class FlowEditServiceClient : BaseAuthenticatedRestServiceClient, IFlowEditService
    {
        /// <summary>
        /// Does no work beyond forwarding the argument to the base constructor, which decides how
        /// the string becomes ServiceBaseUrl. Each endpoint path below is appended to that value by
        /// plain string concatenation, with no separator handling: a ServiceBaseUrl of X gives
        /// X/API/FlowEditService/JS/SaveFlow.
        /// </summary>
        public FlowEditServiceClient(String baseUrlWithInstanceName) : base(baseUrlWithInstanceName)
        {
            
        }


        /// <summary>
        /// Sends the two arguments as userContext and flowSessionId and returns whatever Call
        /// produces as String[]. There is no null check, copy or caching here, so an empty or
        /// missing response is returned just as Call hands it back.
        /// </summary>
        public String[] GetRollForwardPointsForSession(AbstractUserContext userContext, String flowSessionId)
        {
            // In every method of this class, the path segment after /JS/ is the method's own name.
            // The literal is separate from the method name, so renaming a method does not move its
            // endpoint and editing the literal does.
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetRollForwardPointsForSession";

            // The list is rebuilt on every call and turned into an array just before sending, so
            // parameters appear in the order they are added. Nothing survives from one call to the
            // next.
            var _params = new List<RestParameter>();
			// The quoted string, not the C# identifier, is the name the RestParameter carries.
			// Renaming a C# parameter leaves the request unchanged, while editing the literal
			// changes it.
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            // The explicit type argument String[] controls only how Call reads the response. It
            // has no effect on what is sent.
            return RestServiceHelper.Call<System.String[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Has the same request shape as GetRollForwardPointsForSession and differs only in the
        /// endpoint path. The two name lists come from separate requests and are never merged or
        /// compared in this class.
        /// </summary>
        public String[] GetRollBackPointsForSession(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetRollBackPointsForSession";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<System.String[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends userContext, flowSessionId and rollbackName and discards any reply by using the
        /// untyped Call. The rollbackName is forwarded as a plain String, with no check that it
        /// appeared in an earlier GetRollBackPointsForSession result.
        /// </summary>
        public void RollBack(AbstractUserContext userContext, String flowSessionId, String rollbackName)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/RollBack";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("rollbackName", rollbackName));
           
            // Every void method in this class uses the non-generic overload, so success shows only
            // as the absence of an exception thrown out of Call.
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }
        /// <summary>
        /// Has the same shape as RollBack and even uses the wire name rollbackName for its third
        /// value. The two requests are told apart only by their endpoint paths.
        /// </summary>
        public void RollForward(AbstractUserContext userContext, String flowSessionId, String rollbackName)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/RollForward";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("rollbackName", rollbackName));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }
        /// <summary>
        /// Names the flow by flowId and reads a FlowEditSession back. The methods that send flowId
        /// are this one, RollbackFlowEdits, PublishFlow, GetExternalFormStepInfoForFlow,
        /// GetAllExternalFormStepInfoForFlow, GetFlowInfo, OpenAndGetAllFlowEntities and
        /// CompareFlowVersions. The rest send a session, client or form identifier instead. Nothing
        /// from the returned object is stored by this client.
        /// </summary>
        public FlowEditSession OpenFlowForEditing(AbstractUserContext userContext, String flowId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/OpenFlowForEditing";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowId", flowId));
           
            return RestServiceHelper.Call<FlowEditSession>(_url, _params.ToArray());
        }

        /// <summary>
        /// Returns the Boolean read by Call&lt;System.Boolean&gt;. The value is not cached, so
        /// every call is a fresh request, and two calls in a row can disagree if the session
        /// changes between them.
        /// </summary>
        public Boolean FlowHasChanges(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/FlowHasChanges";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<System.Boolean>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends only the user context and the session id. The preview and comment variants below
        /// go to separate endpoints, so choosing among the three methods picks the server operation
        /// rather than filling optional arguments.
        /// </summary>
        public void SaveFlow(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SaveFlow";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }

        /// <summary>
        /// Both byte arrays are wrapped directly in RestParameter, with no length or null check.
        /// How they are encoded on the wire is decided by RestParameter and Call. The order
        /// preview, then thumbnail, follows the signature.
        /// </summary>
        public void SaveFlowWithPreview(AbstractUserContext userContext, String flowSessionId, Byte[] preview, Byte[] thumbnail)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SaveFlowWithPreview";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("preview", preview));
			_params.Add(new RestParameter("thumbnail", thumbnail));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }
        /// <summary>
        /// Sends SaveFlowWithPreview's four values plus comment as the fifth and last. An empty or
        /// whitespace comment is forwarded unchanged, because no trimming or check happens here.
        /// </summary>
        public void SaveFlowWithPreviewAndComment(AbstractUserContext userContext, String flowSessionId, Byte[] preview, Byte[] thumbnail, String comment)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SaveFlowWithPreviewAndComment";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("preview", preview));
			_params.Add(new RestParameter("thumbnail", thumbnail));
			_params.Add(new RestParameter("comment", comment));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }

        /// <summary>
        /// Paired with EnableStartupScreen: both send the same two parameters and differ only in
        /// the endpoint path. Which state is requested depends on which method is called, never on
        /// an argument.
        /// </summary>
        public void DisableStartupScreen(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/DisableStartupScreen";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }
        /// <summary>
        /// Mirrors DisableStartupScreen. Calling it twice sends two identical requests, because
        /// this client keeps no record of the current setting.
        /// </summary>
        public void EnableStartupScreen(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/EnableStartupScreen";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }
        /// <summary>
        /// Identifies the edit by flowSessionId. RollbackFlowEdits, further down, names the flow
        /// itself with flowId and reaches a different endpoint.
        /// </summary>
        public void CancelFlowEdit(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/CancelFlowEdit";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }

        /// <summary>
        /// Sends flowId rather than a session id, so the caller needs no session string to make
        /// this request. Any reply is discarded by the untyped Call.
        /// </summary>
        public void RollbackFlowEdits(AbstractUserContext userContext, String flowId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/RollbackFlowEdits";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowId", flowId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }

        /// <summary>
        /// Also addressed by flowId. It returns nothing, so a caller learns the outcome only from
        /// whether Call throws.
        /// </summary>
        public void PublishFlow(AbstractUserContext userContext, String flowId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/PublishFlow";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowId", flowId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }


        /// <summary>
        /// Sends five values in signature order. The step goes out under the name stepId, while
        /// most step-level methods in this class use flowStepId. Each method sends exactly the
        /// literal it lists, so the two names are not interchangeable.
        /// </summary>
        public void CreateFlowStepTemplate(AbstractUserContext userContext, String flowSessionId, String stepId, String folderId, String name)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/CreateFlowStepTemplate";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepId", stepId));
			_params.Add(new RestParameter("folderId", folderId));
			_params.Add(new RestParameter("name", name));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }

        /// <summary>
        /// The path is forwarded without normalization, so the same location written two ways
        /// produces two different requests. descriptionType is an enum value handed to
        /// RestParameter as is, and its wire form is decided by RestParameter.
        /// </summary>
        public DataDescription[] GetFlowDataDescriptions(AbstractUserContext userContext, String flowSessionId, String path, DataDescriptionType descriptionType)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetFlowDataDescriptions";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("path", path));
			_params.Add(new RestParameter("descriptionType", descriptionType));
           
            return RestServiceHelper.Call<DataDescription[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Unlike GetFlowDataDescriptions, this sends no path and reads DataDescriptionWithValue[].
        /// The three values go out as userContext, flowSessionId and descriptionType.
        /// </summary>
        public DataDescriptionWithValue[] GetDataDescriptionsWithValue(AbstractUserContext userContext, String flowSessionId, DataDescriptionType descriptionType)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetDataDescriptionsWithValue";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("descriptionType", descriptionType));
           
            return RestServiceHelper.Call<DataDescriptionWithValue[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Adds descriptionType before path, the reverse of GetFlowDataDescriptions and
        /// GetSubDataDescriptionsForStep. Each list follows its own method's signature order.
        /// </summary>
        public DataDescriptionWithValue[] GetSubDataDescriptionsWithValue(AbstractUserContext userContext, String flowSessionId, DataDescriptionType descriptionType, String path)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetSubDataDescriptionsWithValue";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("descriptionType", descriptionType));
			_params.Add(new RestParameter("path", path));
           
            return RestServiceHelper.Call<DataDescriptionWithValue[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Narrows the session-wide lookup by inserting flowStepId between the session id and
        /// descriptionType. The reply type, DataDescription[], is the same as
        /// GetFlowDataDescriptions.
        /// </summary>
        public DataDescription[] GetDataDescriptionsForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, DataDescriptionType descriptionType)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetDataDescriptionsForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("descriptionType", descriptionType));
           
            return RestServiceHelper.Call<DataDescription[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends the same four names in the same order as GetDataDescriptionsForStep. It reaches a
        /// separate endpoint whose reply is read as DataDescriptionWithValue[].
        /// </summary>
        public DataDescriptionWithValue[] GetDataDescriptionsWithValueForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, DataDescriptionType descriptionType)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetDataDescriptionsWithValueForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("descriptionType", descriptionType));
           
            return RestServiceHelper.Call<DataDescriptionWithValue[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends five values in this order: context, session, step, path, descriptionType. The path
        /// is a single String; GetSubDataDescriptionsForStepPaths below is the array form.
        /// </summary>
        public DataDescription[] GetSubDataDescriptionsForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String path, DataDescriptionType descriptionType)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetSubDataDescriptionsForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("path", path));
			_params.Add(new RestParameter("descriptionType", descriptionType));
           
            return RestServiceHelper.Call<DataDescription[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// The whole paths array goes out as one RestParameter named paths, not as one request per
        /// path, and the reply is read as DataPair[] rather than DataDescription[]. With three
        /// paths, one request carries all three.
        /// </summary>
        public DataPair[] GetSubDataDescriptionsForStepPaths(AbstractUserContext userContext, String flowSessionId, String flowStepId, String[] paths, DataDescriptionType descriptionType)
        {
            // The endpoint string here is the multi-path operation, distinct from GetSubDataDescriptionsForStep.
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetSubDataDescriptionsForStepPaths";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("paths", paths));
			_params.Add(new RestParameter("descriptionType", descriptionType));
           
            return RestServiceHelper.Call<DataPair[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Puts path before descriptionType, matching GetSubDataDescriptionsForStep. The
        /// session-level GetSubDataDescriptionsWithValue sends descriptionType first.
        /// </summary>
        public DataDescriptionWithValue[] GetSubDataDescriptionsWithValueForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String path, DataDescriptionType descriptionType)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetSubDataDescriptionsWithValueForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("path", path));
			_params.Add(new RestParameter("descriptionType", descriptionType));
           
            return RestServiceHelper.Call<DataDescriptionWithValue[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends criteria as free text, with no trimming or emptiness check. An empty string is
        /// forwarded and the endpoint decides what it matches. The reply is read as DataPair[], not
        /// DataDescription[].
        /// </summary>
        public DataPair[] SearchDataDescriptions(AbstractUserContext userContext, String flowSessionId, String criteria, DataDescriptionType descriptionType)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SearchDataDescriptions";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("criteria", criteria));
			_params.Add(new RestParameter("descriptionType", descriptionType));
           
            return RestServiceHelper.Call<DataPair[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends the same four names as SearchDataDescriptions and also reads DataPair[]. Only the
        /// endpoint path differs, so the two replies cannot be told apart by their C# type.
        /// </summary>
        public DataPair[] SearchDataDescriptionsWithValue(AbstractUserContext userContext, String flowSessionId, String criteria, DataDescriptionType descriptionType)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SearchDataDescriptionsWithValue";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("criteria", criteria));
			_params.Add(new RestParameter("descriptionType", descriptionType));
           
            return RestServiceHelper.Call<DataPair[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Inserts flowStepId before criteria. With the two session-level searches, this makes
        /// three search endpoints in the class, each read as DataPair[].
        /// </summary>
        public DataPair[] SearchDataDescriptionsForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String criteria, DataDescriptionType descriptionType)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SearchDataDescriptionsForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("criteria", criteria));
			_params.Add(new RestParameter("descriptionType", descriptionType));
           
            return RestServiceHelper.Call<DataPair[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends seven values in this order: context, session, flowStepId, outcomePath, dataPath,
        /// descriptionType and includeExisting. A RestParameter is created for includeExisting
        /// whether it is true or false.
        /// </summary>
        public DataDescription[] GetOutboundDataForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String outcomePath, String dataPath, DataDescriptionType descriptionType, Boolean includeExisting)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetOutboundDataForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("outcomePath", outcomePath));
			_params.Add(new RestParameter("dataPath", dataPath));
			_params.Add(new RestParameter("descriptionType", descriptionType));
			_params.Add(new RestParameter("includeExisting", includeExisting));
           
            return RestServiceHelper.Call<DataDescription[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// Its argument list and order are identical to GetOutboundDataForStep; only the endpoint
        /// and the DataDescriptionWithValue[] reply type differ. An edit to one of the two lists
        /// should be checked against the other.
        /// </summary>
        public DataDescriptionWithValue[] GetOutboundDataWithValueForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String outcomePath, String dataPath, DataDescriptionType descriptionType, Boolean includeExisting)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetOutboundDataWithValueForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("outcomePath", outcomePath));
			_params.Add(new RestParameter("dataPath", dataPath));
			_params.Add(new RestParameter("descriptionType", descriptionType));
			_params.Add(new RestParameter("includeExisting", includeExisting));
           
            return RestServiceHelper.Call<DataDescriptionWithValue[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// The Boolean goes out under the name incluseSelf, exactly as the literal reads. Renaming
        /// the C# parameter leaves the request unchanged, while editing the literal changes the
        /// name the value travels under.
        /// </summary>
        public PreviousStepInformation[] GetPreviousSteps(AbstractUserContext userContext, String flowSessionId, String flowStepId, Boolean incluseSelf)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetPreviousSteps";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("incluseSelf", incluseSelf));
           
            return RestServiceHelper.Call<PreviousStepInformation[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends an outcomePath where GetPreviousSteps sends a Boolean. It shares the
        /// PreviousStepInformation[] reply type, but it is a separate endpoint and not
        /// GetPreviousSteps with a flag set.
        /// </summary>
        public PreviousStepInformation[] GetPreviousStepsAndSelf(AbstractUserContext userContext, String flowSessionId, String flowStepId, String outcomePath)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetPreviousStepsAndSelf";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("outcomePath", outcomePath));
           
            return RestServiceHelper.Call<PreviousStepInformation[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Keys the request by dataPath alone, with no step id. The reply is read as
        /// StepDataInformation[].
        /// </summary>
        public StepDataInformation[] GetDataUsageInformation(AbstractUserContext userContext, String flowSessionId, String dataPath)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetDataUsageInformation";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("dataPath", dataPath));
           
            return RestServiceHelper.Call<StepDataInformation[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// Returns the same element type that SetStepDisplayData accepts, so an array read here can
        /// be changed and sent back. This client does no merging between the read and the write.
        /// </summary>
        public StepDisplayData[] GetStepDisplayData(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetStepDisplayData";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<StepDisplayData[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends the whole displayData array as one parameter. Nothing here compares it with an
        /// earlier read, so what happens to entries left out is decided by the endpoint.
        /// </summary>
        public void SetStepDisplayData(AbstractUserContext userContext, String flowSessionId, StepDisplayData[] displayData)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SetStepDisplayData";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("displayData", displayData));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }
        /// <summary>
        /// Has the same step id and ExternalFormStepInfo reply as GetExternalFormStepInfoForFlow,
        /// but names the flow by flowSessionId instead of flowId.
        /// </summary>
        public ExternalFormStepInfo GetExternalFormStepInfoForFlowInSession(AbstractUserContext userContext, String flowSessionId, String flowStepId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetExternalFormStepInfoForFlowInSession";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
           
            return RestServiceHelper.Call<ExternalFormStepInfo>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends flowId and flowStepId only. A caller without a session id can use this form.
        /// </summary>
        public ExternalFormStepInfo GetExternalFormStepInfoForFlow(AbstractUserContext userContext, String flowId, String flowStepId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetExternalFormStepInfoForFlow";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowId", flowId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
           
            return RestServiceHelper.Call<ExternalFormStepInfo>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends no step id and reads StepInfo[]. That element type differs from the
        /// ExternalFormStepInfo returned by the single-step variants.
        /// </summary>
        public StepInfo[] GetAllExternalFormStepInfoForFlow(AbstractUserContext userContext, String flowId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetAllExternalFormStepInfoForFlow";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowId", flowId));
           
            return RestServiceHelper.Call<StepInfo[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends newData as one DataPair[] and discards the reply. UpdateDisplayDatasWithEvents
        /// sends the same three names but reads a FlowEditServiceEventsReturn.
        /// </summary>
        public void UpdateDisplayDatas(AbstractUserContext userContext, String flowSessionId, DataPair[] newData)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/UpdateDisplayDatas";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("newData", newData));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;
        }
        /// <summary>
        /// Sends the step configuration nodes, the configuration id and four integer geometry
        /// values. None of the ints is checked, so zero or negative sizes reach the server as
        /// given: x=100, y=40, width=120, height=60 become four RestParameters holding exactly
        /// those numbers.
        /// </summary>
        public NewFlowEntityInfo AddStep(AbstractUserContext userContext, String flowSessionId, String[] stepConfigNodes, String stepConfigId, int x, int y, int width, int height)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/AddStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepConfigNodes", stepConfigNodes));
			_params.Add(new RestParameter("stepConfigId", stepConfigId));
			_params.Add(new RestParameter("x", x));
			_params.Add(new RestParameter("y", y));
			_params.Add(new RestParameter("width", width));
			_params.Add(new RestParameter("height", height));
           
            return RestServiceHelper.Call<NewFlowEntityInfo>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends only the x and y position of the copy; no width or height is part of this request.
        /// additionalInfo is wrapped without a null check.
        /// </summary>
        public NewFlowEntityInfo DuplicateStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, int x, int y, StepCreationInfo additionalInfo)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/DuplicateStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("x", x));
			_params.Add(new RestParameter("y", y));
			_params.Add(new RestParameter("additionalInfo", additionalInfo));
           
            return RestServiceHelper.Call<NewFlowEntityInfo>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends AddStep's eight values plus additionalInfo, added last, and still reads
        /// NewFlowEntityInfo. AddStepWithEvents sends the same nine names but reads
        /// FlowEditServiceEventsReturn.
        /// </summary>
        public NewFlowEntityInfo AddStepWithAdditionalInfo(AbstractUserContext userContext, String flowSessionId, String[] stepConfigNodes, String stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalInfo)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/AddStepWithAdditionalInfo";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepConfigNodes", stepConfigNodes));
			_params.Add(new RestParameter("stepConfigId", stepConfigId));
			_params.Add(new RestParameter("x", x));
			_params.Add(new RestParameter("y", y));
			_params.Add(new RestParameter("width", width));
			_params.Add(new RestParameter("height", height));
			_params.Add(new RestParameter("additionalInfo", additionalInfo));
           
            return RestServiceHelper.Call<NewFlowEntityInfo>(_url, _params.ToArray());            
        }
        /// <summary>
        /// Names the step being replaced as existingStepId and sends the new configuration's nodes
        /// and id. No geometry is sent, and any reply is discarded.
        /// </summary>
        public void ReplaceStep(AbstractUserContext userContext, String flowSessionId, String existingStepId, String[] stepConfigNodes, String stepConfigId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/ReplaceStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("existingStepId", existingStepId));
			_params.Add(new RestParameter("stepConfigNodes", stepConfigNodes));
			_params.Add(new RestParameter("stepConfigId", stepConfigId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }
        /// <summary>
        /// Sends ReplaceStep's values plus additionalInfo last. ReplaceStepWithEvents sends these
        /// same six names and returns FlowEditServiceEventsReturn instead of nothing.
        /// </summary>
        public void ReplaceStepWithAdditionalInfo(AbstractUserContext userContext, String flowSessionId, String existingStepId, String[] stepConfigNodes, String stepConfigId, StepCreationInfo additionalInfo)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/ReplaceStepWithAdditionalInfo";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("existingStepId", existingStepId));
			_params.Add(new RestParameter("stepConfigNodes", stepConfigNodes));
			_params.Add(new RestParameter("stepConfigId", stepConfigId));
			_params.Add(new RestParameter("additionalInfo", additionalInfo));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }

        /// <summary>
        /// Removes one step, identified by flowStepId, through the untyped Call.
        /// RemoveFlowEntitiesWithEvents is the batch form, taking arrays of step ids and link ids.
        /// </summary>
        public void RemoveStep(AbstractUserContext userContext, String flowSessionId, String flowStepId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/RemoveStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }
        /// <summary>
        /// Follows AddStepWithAdditionalInfo's list but inserts stepConnectionId right after the
        /// session id, for ten parameters in all. Every parameter is added even when additionalInfo
        /// is null.
        /// </summary>
        public NewFlowEntityInfo PlaceStepOnConnection(AbstractUserContext userContext, String flowSessionId, String stepConnectionId, String[] stepConfigNodes, String stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalInfo)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/PlaceStepOnConnection";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepConnectionId", stepConnectionId));
			_params.Add(new RestParameter("stepConfigNodes", stepConfigNodes));
			_params.Add(new RestParameter("stepConfigId", stepConfigId));
			_params.Add(new RestParameter("x", x));
			_params.Add(new RestParameter("y", y));
			_params.Add(new RestParameter("width", width));
			_params.Add(new RestParameter("height", height));
			_params.Add(new RestParameter("additionalInfo", additionalInfo));
           
            return RestServiceHelper.Call<NewFlowEntityInfo>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends imageName and uploadedDocumentId together with the x and y drop position, and
        /// reads the created entity as NewFlowEntityInfo. This client does not look up or validate
        /// the document id.
        /// </summary>
        public NewFlowEntityInfo ImageDropped(AbstractUserContext userContext, String flowSessionId, String imageName, String uploadedDocumentId, int x, int y)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/ImageDropped";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("imageName", imageName));
			_params.Add(new RestParameter("uploadedDocumentId", uploadedDocumentId));
			_params.Add(new RestParameter("x", x));
			_params.Add(new RestParameter("y", y));
           
            return RestServiceHelper.Call<NewFlowEntityInfo>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends userContext, flowSessionId and flowStepId and reads the step's default editor data
        /// as DataPair[].
        /// </summary>
        public DataPair[] GetDefaultEditorDataForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetDefaultEditorDataForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
           
            return RestServiceHelper.Call<DataPair[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// The first argument goes out as context rather than userContext. RunFlowValidations is
        /// the only other method in this class that sends that name.
        /// </summary>
        public DataPair[] GetDefaultHtmlEditorDataForStep(AbstractUserContext context, String flowSessionId, String flowStepId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetDefaultHtmlEditorDataForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("context", context));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
           
            return RestServiceHelper.Call<DataPair[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// Its StepConnectionData element type is the one SetStepConnectionDisplayData accepts, so
        /// the two move the same shape in opposite directions despite their different names.
        /// </summary>
        public StepConnectionData[] GetStepConnectionData(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetStepConnectionData";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<StepConnectionData[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends the complete displayData array as one parameter, with no comparison against an
        /// earlier GetStepConnectionData result.
        /// </summary>
        public void SetStepConnectionDisplayData(AbstractUserContext userContext, String flowSessionId, StepConnectionData[] displayData)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SetStepConnectionDisplayData";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("displayData", displayData));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }
        /// <summary>
        /// Describes a connection by its two ends: fromStepId with the named path fromStepPathName
        /// and port fromPortNumber, and toStepId with port toPortNumber. Ports are not
        /// range-checked, so a link from port 0 to port 1 is sent as fromPortNumber=0 and
        /// toPortNumber=1.
        /// </summary>
        public void AddStepConnection(AbstractUserContext userContext, String flowSessionId, String fromStepId, String fromStepPathName, int fromPortNumber, String toStepId, int toPortNumber)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/AddStepConnection";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("fromStepId", fromStepId));
			_params.Add(new RestParameter("fromStepPathName", fromStepPathName));
			_params.Add(new RestParameter("fromPortNumber", fromPortNumber));
			_params.Add(new RestParameter("toStepId", toStepId));
			_params.Add(new RestParameter("toPortNumber", toPortNumber));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }
        /// <summary>
        /// Sends AddStepConnection's seven values plus additionalInfo, a
        /// StepConnectionCreationInfo, last. AddStepConnectionWithEvents sends exactly these eight
        /// names and differs only in reading a FlowEditServiceEventsReturn.
        /// </summary>
        public void AddStepConnectionWithAdditionalInfo(AbstractUserContext userContext, String flowSessionId, String fromStepId, String fromStepPathName, int fromPortNumber, String toStepId, int toPortNumber, StepConnectionCreationInfo additionalInfo)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/AddStepConnectionWithAdditionalInfo";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("fromStepId", fromStepId));
			_params.Add(new RestParameter("fromStepPathName", fromStepPathName));
			_params.Add(new RestParameter("fromPortNumber", fromPortNumber));
			_params.Add(new RestParameter("toStepId", toStepId));
			_params.Add(new RestParameter("toPortNumber", toPortNumber));
			_params.Add(new RestParameter("additionalInfo", additionalInfo));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }

        /// <summary>
        /// Removes one connection by stepConnectionId. GetEditContextForConnection sends a
        /// connection id under the different wire name connectionId.
        /// </summary>
        public void RemoveStepConnection(AbstractUserContext userContext, String flowSessionId, String stepConnectionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/RemoveStepConnection";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepConnectionId", stepConnectionId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }
        /// <summary>
        /// Needs a session id. OpenAndGetAllFlowEntities reaches a different endpoint using flowId,
        /// and both are read as DataPair[].
        /// </summary>
        public DataPair[] GetAllFlowEntities(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetAllFlowEntities";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<DataPair[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends userContext and flowSessionId and reads the session's annotations as
        /// FlowAnnotation[].
        /// </summary>
        public FlowAnnotation[] GetAnnotations(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetAnnotations";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<FlowAnnotation[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends upserts and deletions in one request: new or changed annotations as
        /// FlowAnnotation[], and ids to delete as String[]. Both arrays are added whether or not
        /// they are null or empty.
        /// </summary>
        public void UpdateAnnotations(AbstractUserContext userContext, String flowSessionId, FlowAnnotation[] newOrUpdatedAnnotations, String[] annotationsToBeDeleted)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/UpdateAnnotations";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("newOrUpdatedAnnotations", newOrUpdatedAnnotations));
			_params.Add(new RestParameter("annotationsToBeDeleted", annotationsToBeDeleted));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }

        /// <summary>
        /// This and the other edit-context, mapping-context and custom mapping id methods all read
        /// a single String. This client treats it as opaque and passes it back untouched.
        /// </summary>
        public String GetEditContextForAnnotation(AbstractUserContext userContext, String flowSessionId, String annotationId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetEditContextForAnnotation";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("annotationId", annotationId));
           
            return RestServiceHelper.Call<String>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends only userContext and flowSessionId and returns the String read by Call.
        /// </summary>
        public String GetEditContextForFlow(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetEditContextForFlow";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<String>(_url, _params.ToArray());
        }
        /// <summary>
        /// includeMapping is always added, so the endpoint receives a value for it on every call,
        /// whether true or false.
        /// </summary>
        public String GetEditContextForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, Boolean includeMapping)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetEditContextForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("includeMapping", includeMapping));
           
            return RestServiceHelper.Call<String>(_url, _params.ToArray());
        }
        /// <summary>
        /// Takes outputMappingContextId as an extra String. GetOutputMappingContextForStep returns
        /// a String, but this client does not link the two, so any chaining between them is up to
        /// the caller.
        /// </summary>
        public String GetInputMappingContextForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String outputMappingContextId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetInputMappingContextForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("outputMappingContextId", outputMappingContextId));
           
            return RestServiceHelper.Call<String>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends the step id with no extra options and reads back a single String.
        /// </summary>
        public String GetOutputMappingContextForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetOutputMappingContextForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
           
            return RestServiceHelper.Call<String>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends the whole entityIds array as one parameter, so one request covers every listed id.
        /// An empty array is forwarded as is.
        /// </summary>
        public String GetEditContextForEntities(AbstractUserContext userContext, String flowSessionId, String[] entityIds)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetEditContextForEntities";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("entityIds", entityIds));
           
            return RestServiceHelper.Call<String>(_url, _params.ToArray());
        }

        /// <summary>
        /// The connection id goes out under the name connectionId, not stepConnectionId as in
        /// RemoveStepConnection.
        /// </summary>
        public String GetEditContextForConnection(AbstractUserContext userContext, String flowSessionId, String connectionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetEditContextForConnection";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("connectionId", connectionId));
           
            return RestServiceHelper.Call<String>(_url, _params.ToArray());
        }
        /// <summary>
        /// Has the same two-parameter shape as GetEditContextForFlow but reaches its own endpoint.
        /// </summary>
        public String GetEditContextForFlowInputData(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetEditContextForFlowInputData";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<String>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends session and step ids and reads a String. Nothing in this class stores or reuses
        /// the result.
        /// </summary>
        public String GetCustomInputMappingContextId(AbstractUserContext userContext, String flowSessionId, String flowStepId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetCustomInputMappingContextId";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
           
            return RestServiceHelper.Call<String>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends the same five names, in the same order, as GetSubDataDescriptionsForStep, but to a
        /// separate endpoint.
        /// </summary>
        public DataDescription[] GetCustomDataDescriptionsForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String path, DataDescriptionType descriptionType)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetCustomDataDescriptionsForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("path", path));
			_params.Add(new RestParameter("descriptionType", descriptionType));
           
            return RestServiceHelper.Call<DataDescription[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends only the session, so it covers the whole flow. GetValidationIssuesForStep below
        /// narrows the request by flowStepId.
        /// </summary>
        public ValidationIssue[] GetValidationIssues(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetValidationIssues";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<ValidationIssue[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// Reads the same ValidationIssue[] type as GetValidationIssues but adds flowStepId.
        /// </summary>
        public ValidationIssue[] GetValidationIssuesForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetValidationIssuesForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
           
            return RestServiceHelper.Call<ValidationIssue[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends a whole ValidationIssue object, the element type GetValidationIssues returns, so
        /// an element from that array can be passed back as is. The reply is a
        /// FlowEditServiceEventsReturn.
        /// </summary>
        public FlowEditServiceEventsReturn IgnoreValidationIssue(AbstractUserContext userContext, String flowSessionId, ValidationIssue issue)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/IgnoreValidationIssue";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("issue", issue));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }

        /// <summary>
        /// The counterpart to IgnoreValidationIssue, with the same three names and the same reply
        /// type; only the endpoint path differs.
        /// </summary>
        public FlowEditServiceEventsReturn UnignoreValidationIssue(AbstractUserContext userContext, String flowSessionId, ValidationIssue issue)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/UnignoreValidationIssue";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("issue", issue));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends the nodes array as one parameter and reads the categories as String[].
        /// </summary>
        public String[] GetToolboxCategories(AbstractUserContext userContext, String flowSessionId, String[] nodes)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetToolboxCategories";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("nodes", nodes));
           
            return RestServiceHelper.Call<System.String[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends the same nodes array as GetToolboxCategories and reads
        /// FlowStepToolboxInformation[].
        /// </summary>
        public FlowStepToolboxInformation[] GetToolboxStepsInformation(AbstractUserContext userContext, String flowSessionId, String[] nodes)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetToolboxStepsInformation";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("nodes", nodes));
           
            return RestServiceHelper.Call<FlowStepToolboxInformation[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// The step goes out as stepId, not flowStepId.
        /// </summary>
        public FlowStepToolboxInformation[] GetToolboxInformationForStep(AbstractUserContext userContext, String flowSessionId, String stepId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetToolboxInformationForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepId", stepId));
           
            return RestServiceHelper.Call<FlowStepToolboxInformation[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends the step as stepId and the text as searchString, forwarded without trimming.
        /// </summary>
        public FlowStepToolboxInformation[] SearchToolboxForStep(AbstractUserContext userContext, String flowSessionId, String stepId, String searchString)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SearchToolboxForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepId", stepId));
			_params.Add(new RestParameter("searchString", searchString));
           
            return RestServiceHelper.Call<FlowStepToolboxInformation[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Adds data before flowSessionId, unlike most methods here, where the session id comes
        /// second. The DataDescription object is wrapped whole.
        /// </summary>
        public FlowStepToolboxInformation[] GetToolboxStepsForDataDescription(AbstractUserContext userContext, DataDescription data, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetToolboxStepsForDataDescription";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("data", data));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<FlowStepToolboxInformation[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// The text goes out as searchText, while the other toolbox searches use searchString; each
        /// method sends only the literal it lists.
        /// </summary>
        public FlowStepToolboxInformation[] SearchToolboxStepsForDataDescription(AbstractUserContext userContext, DataDescription data, String flowSessionId, String searchText)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SearchToolboxStepsForDataDescription";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("data", data));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("searchText", searchText));
           
            return RestServiceHelper.Call<FlowStepToolboxInformation[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// maxRecords is an int forwarded without checks, so 0 or a negative number reaches the
        /// endpoint unchanged.
        /// </summary>
        public FlowStepToolboxInformation[] SearchToolboxStepsInformation(AbstractUserContext userContext, String flowSessionId, String searchString, int maxRecords)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SearchToolboxStepsInformation";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("searchString", searchString));
			_params.Add(new RestParameter("maxRecords", maxRecords));
           
            return RestServiceHelper.Call<FlowStepToolboxInformation[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends only userContext and flowSessionId and reads FlowStepToolboxInformation[].
        /// </summary>
        public FlowStepToolboxInformation[] GetToolboxFavoriteSteps(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetToolboxFavoriteSteps";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<FlowStepToolboxInformation[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Reads EntityHeaderData[], unlike the other toolbox lookups, which read
        /// FlowStepToolboxInformation[].
        /// </summary>
        public EntityHeaderData[] GetToolboxRecentSteps(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetToolboxRecentSteps";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<EntityHeaderData[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends flowStepId and registrationId and discards the reply.
        /// SetWrapperStepTargetWithEvents sends the same four names and reads
        /// FlowEditServiceEventsReturn.
        /// </summary>
        public void SetWrapperStepTarget(AbstractUserContext userContext, String flowSessionId, String flowStepId, String registrationId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SetWrapperStepTarget";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("registrationId", registrationId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }

        /// <summary>
        /// Sends registrationId without any step id, so the request is scoped by session and
        /// registration only.
        /// </summary>
        public void UpdateWrapperSteps(AbstractUserContext userContext, String flowSessionId, String registrationId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/UpdateWrapperSteps";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("registrationId", registrationId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }

        /// <summary>
        /// Sends every id in flowStepIds as one array parameter. GroupStepsWithEvents sends the
        /// same three names and returns the events object.
        /// </summary>
        public void GroupSteps(AbstractUserContext userContext, String flowSessionId, String[] flowStepIds)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GroupSteps";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepIds", flowStepIds));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }
        /// <summary>
        /// Has the same request as GroupSteps but reads FlowEditServiceEventsReturn instead of
        /// discarding the reply.
        /// </summary>
        public FlowEditServiceEventsReturn GroupStepsWithEvents(AbstractUserContext userContext, String flowSessionId, String[] flowStepIds)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GroupStepsWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepIds", flowStepIds));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }

        /// <summary>
        /// Identifies the group by groupId and discards the reply.
        /// </summary>
        public void UnGroupSteps(AbstractUserContext userContext, String flowSessionId, String groupId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/UnGroupSteps";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("groupId", groupId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }
        /// <summary>
        /// Has the same request as UnGroupSteps but reads FlowEditServiceEventsReturn.
        /// </summary>
        public FlowEditServiceEventsReturn UnGroupStepsWithEvents(AbstractUserContext userContext, String flowSessionId, String groupId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/UnGroupStepsWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("groupId", groupId));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends only userContext and clientId, with no session or flow id, and returns the Boolean
        /// read by Call.
        /// </summary>
        public Boolean CanPasteFlowStep(AbstractUserContext userContext, String clientId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/CanPasteFlowStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("clientId", clientId));
           
            return RestServiceHelper.Call<System.Boolean>(_url, _params.ToArray());
        }

        /// <summary>
        /// clientId is added before flowSessionId, the same order used by CutFlowStep and
        /// CutStepWithEvents.
        /// </summary>
        public void CopyFlowStep(AbstractUserContext userContext, String clientId, String flowSessionId, String flowStepId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/CopyFlowStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("clientId", clientId));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }

        /// <summary>
        /// Has the same four names and order as CopyFlowStep and differs only in the endpoint path.
        /// </summary>
        public void CutFlowStep(AbstractUserContext userContext, String clientId, String flowSessionId, String flowStepId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/CutFlowStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("clientId", clientId));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }
        /// <summary>
        /// Returns a Boolean, whereas PasteStepWithEvents sends the same three names and reads
        /// FlowEditServiceEventsReturn.
        /// </summary>
        public Boolean PasteFlowStep(AbstractUserContext userContext, String clientId, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/PasteFlowStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("clientId", clientId));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<System.Boolean>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends ruleName and the dataPaths array and reads a String. This client neither
        /// interprets nor keeps the returned value.
        /// </summary>
        public String CreateLinkedRuleForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String ruleName, String[] dataPaths)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/CreateLinkedRuleForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("ruleName", ruleName));
			_params.Add(new RestParameter("dataPaths", dataPaths));
           
            return RestServiceHelper.Call<System.String>(_url, _params.ToArray());
        }

        /// <summary>
        /// Same shape as CreateLinkedRuleForStep, with truthTableName in place of ruleName.
        /// </summary>
        public String CreateLinkedTruthTableForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String truthTableName, String[] dataPaths)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/CreateLinkedTruthTableForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("truthTableName", truthTableName));
			_params.Add(new RestParameter("dataPaths", dataPaths));
           
            return RestServiceHelper.Call<System.String>(_url, _params.ToArray());
        }

        /// <summary>
        /// Same shape again, with flowName as the name parameter.
        /// </summary>
        public String CreateLinkedFlowForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String flowName, String[] dataPaths)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/CreateLinkedFlowForStep";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("flowName", flowName));
			_params.Add(new RestParameter("dataPaths", dataPaths));
           
            return RestServiceHelper.Call<System.String>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends flowStepId and dataPath and discards the reply. SetAnchorDataWithEvents sends the
        /// same names and reads the events object.
        /// </summary>
        public void SetAnchorData(AbstractUserContext userContext, String flowSessionId, String flowStepId, String dataPath)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SetAnchorData";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("dataPath", dataPath));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }

        /// <summary>
        /// The unqualified FlowInfo return type is resolved through the using directives, while
        /// GetFlowInfoFromCache names BaseEditService&lt;Flow, FlowStep&gt;.FlowInfo explicitly.
        /// </summary>
        public FlowInfo GetFlowInfo(AbstractUserContext userContext, String flowId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetFlowInfo";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowId", flowId));
           
            return RestServiceHelper.Call<FlowInfo>(_url, _params.ToArray());
        }

        /// <summary>
        /// Addressed by flowId, whereas GetAllFlowEntities needs a session id. Both are read as
        /// DataPair[].
        /// </summary>
        public DataPair[] OpenAndGetAllFlowEntities(AbstractUserContext userContext, String flowId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/OpenAndGetAllFlowEntities";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowId", flowId));
           
            return RestServiceHelper.Call<DataPair[]>(_url, _params.ToArray());
        }

        /// <summary>
        /// Moves one step by stepId with four unchecked ints. UpdateStepPositionWithEvents takes an
        /// array of FlowStepPositionInfo instead.
        /// </summary>
        public void UpdateFlowStepPosition(AbstractUserContext userContext, String flowSessionId, String stepId, int x, int y, int width, int height)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/UpdateFlowStepPosition";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepId", stepId));
			_params.Add(new RestParameter("x", x));
			_params.Add(new RestParameter("y", y));
			_params.Add(new RestParameter("width", width));
			_params.Add(new RestParameter("height", height));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }
        /// <summary>
        /// Sends stepId and text with no trimming or length check, and discards the reply.
        /// </summary>
        public void UpdateFlowStepText(AbstractUserContext userContext, String flowSessionId, String stepId, String text)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/UpdateFlowStepText";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepId", stepId));
			_params.Add(new RestParameter("text", text));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }
        /// <summary>
        /// parent is a QuickAddTreeNode, the same type as the returned elements, so a returned node
        /// can be sent back as parent to fetch the next level.
        /// </summary>
        public QuickAddTreeNode[] GetQuickAddTreeNodes(AbstractUserContext userContext, String flowSessionId, String stepId, String outcomePath, QuickAddTreeNode parent)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetQuickAddTreeNodes";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepId", stepId));
			_params.Add(new RestParameter("outcomePath", outcomePath));
			_params.Add(new RestParameter("parent", parent));
           
            return RestServiceHelper.Call<QuickAddTreeNode[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// Adds flowDataPath between outcomePath and parent, giving six parameters in total.
        /// </summary>
        public QuickAddTreeNode[] GetQuickAddDataTreeNodes(AbstractUserContext userContext, String flowSessionId, String stepId, String outcomePath, String flowDataPath, QuickAddTreeNode parent)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetQuickAddDataTreeNodes";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepId", stepId));
			_params.Add(new RestParameter("outcomePath", outcomePath));
			_params.Add(new RestParameter("flowDataPath", flowDataPath));
			_params.Add(new RestParameter("parent", parent));
           
            return RestServiceHelper.Call<QuickAddTreeNode[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends criteria in the place where the tree lookups send parent, and reads the same
        /// QuickAddTreeNode[] type.
        /// </summary>
        public QuickAddTreeNode[] SearchQuickAddTree(AbstractUserContext userContext, String flowSessionId, String stepId, String outcomePath, String flowDataPath, String criteria)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SearchQuickAddTree";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepId", stepId));
			_params.Add(new RestParameter("outcomePath", outcomePath));
			_params.Add(new RestParameter("flowDataPath", flowDataPath));
			_params.Add(new RestParameter("criteria", criteria));
           
            return RestServiceHelper.Call<QuickAddTreeNode[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// The session goes out as sessionId, not flowSessionId, together with samplingId.
        /// </summary>
        public void StartSampling(AbstractUserContext userContext, String sessionId, String samplingId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/StartSampling";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("sessionId", sessionId));
			_params.Add(new RestParameter("samplingId", samplingId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }

        /// <summary>
        /// Sends no samplingId, only userContext and sessionId.
        /// </summary>
        public void StopSampling(AbstractUserContext userContext, String sessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/StopSampling";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("sessionId", sessionId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }

        /// <summary>
        /// Sends the same nine names as AddStepWithAdditionalInfo but reads
        /// FlowEditServiceEventsReturn instead of NewFlowEntityInfo.
        /// </summary>
        public FlowEditServiceEventsReturn AddStepWithEvents(AbstractUserContext userContext, String flowSessionId, String[] stepConfigNodes, String stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalInfo)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/AddStepWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepConfigNodes", stepConfigNodes));
			_params.Add(new RestParameter("stepConfigId", stepConfigId));
			_params.Add(new RestParameter("x", x));
			_params.Add(new RestParameter("y", y));
			_params.Add(new RestParameter("width", width));
			_params.Add(new RestParameter("height", height));
			_params.Add(new RestParameter("additionalInfo", additionalInfo));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends step ids and link ids as two separate arrays in one request. Removing two steps
        /// and one link sends both arrays together.
        /// </summary>
        public FlowEditServiceEventsReturn RemoveFlowEntitiesWithEvents(AbstractUserContext userContext, String flowSessionId, String[] flowStepIds, String[] flowLinkIds)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/RemoveFlowEntitiesWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepIds", flowStepIds));
			_params.Add(new RestParameter("flowLinkIds", flowLinkIds));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }

        /// <summary>
        /// Has DuplicateStep's six values but reads FlowEditServiceEventsReturn.
        /// </summary>
        public FlowEditServiceEventsReturn DuplicateStepWithEvents(AbstractUserContext userContext, String flowSessionId, String flowStepId, int x, int y, StepCreationInfo additionalInfo)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/DuplicateStepWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("x", x));
			_params.Add(new RestParameter("y", y));
			_params.Add(new RestParameter("additionalInfo", additionalInfo));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }
        /// <summary>
        /// Has PlaceStepOnConnection's ten values in the same order but reads
        /// FlowEditServiceEventsReturn.
        /// </summary>
        public FlowEditServiceEventsReturn PlaceStepOnConnectionWithEvents(AbstractUserContext userContext, String flowSessionId, String stepConnectionId, String[] stepConfigNodes, String stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalInfo)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/PlaceStepOnConnectionWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepConnectionId", stepConnectionId));
			_params.Add(new RestParameter("stepConfigNodes", stepConfigNodes));
			_params.Add(new RestParameter("stepConfigId", stepConfigId));
			_params.Add(new RestParameter("x", x));
			_params.Add(new RestParameter("y", y));
			_params.Add(new RestParameter("width", width));
			_params.Add(new RestParameter("height", height));
			_params.Add(new RestParameter("additionalInfo", additionalInfo));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }
        /// <summary>
        /// Has ReplaceStepWithAdditionalInfo's six values but reads FlowEditServiceEventsReturn.
        /// </summary>
        public FlowEditServiceEventsReturn ReplaceStepWithEvents(AbstractUserContext userContext, String flowSessionId, String existingStepId, String[] stepConfigNodes, String stepConfigId, StepCreationInfo additionalInfo)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/ReplaceStepWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("existingStepId", existingStepId));
			_params.Add(new RestParameter("stepConfigNodes", stepConfigNodes));
			_params.Add(new RestParameter("stepConfigId", stepConfigId));
			_params.Add(new RestParameter("additionalInfo", additionalInfo));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }
        /// <summary>
        /// Has the same names and order as CutFlowStep, with clientId ahead of the session id, but
        /// reads the events object.
        /// </summary>
        public FlowEditServiceEventsReturn CutStepWithEvents(AbstractUserContext userContext, String clientId, String flowSessionId, String flowStepId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/CutStepWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("clientId", clientId));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }
        /// <summary>
        /// Has the same request as PasteFlowStep but reads FlowEditServiceEventsReturn instead of a
        /// Boolean.
        /// </summary>
        public FlowEditServiceEventsReturn PasteStepWithEvents(AbstractUserContext userContext, String clientId, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/PasteStepWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("clientId", clientId));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends the same eight names as AddStepConnectionWithAdditionalInfo and reads the events
        /// object.
        /// </summary>
        public FlowEditServiceEventsReturn AddStepConnectionWithEvents(AbstractUserContext userContext, String flowSessionId, String fromStepId, String fromStepPathName, int fromPortNumber, String toStepId, int toPortNumber, StepConnectionCreationInfo additionalInfo)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/AddStepConnectionWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("fromStepId", fromStepId));
			_params.Add(new RestParameter("fromStepPathName", fromStepPathName));
			_params.Add(new RestParameter("fromPortNumber", fromPortNumber));
			_params.Add(new RestParameter("toStepId", toStepId));
			_params.Add(new RestParameter("toPortNumber", toPortNumber));
			_params.Add(new RestParameter("additionalInfo", additionalInfo));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }
        /// <summary>
        /// Has the same request as UpdateDisplayDatas but returns FlowEditServiceEventsReturn.
        /// </summary>
        public FlowEditServiceEventsReturn UpdateDisplayDatasWithEvents(AbstractUserContext userContext, String flowSessionId, DataPair[] newData)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/UpdateDisplayDatasWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("newData", newData));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends all positions as one FlowStepPositionInfo[], so moving three steps takes one
        /// request rather than three UpdateFlowStepPosition calls.
        /// </summary>
        public FlowEditServiceEventsReturn UpdateStepPositionWithEvents(AbstractUserContext userContext, String flowSessionId, FlowStepPositionInfo[] infos)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/UpdateStepPositionWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("infos", infos));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }
        /// <summary>
        /// Has the same request as UpdateFlowStepText but reads FlowEditServiceEventsReturn.
        /// </summary>
        public FlowEditServiceEventsReturn UpdateStepTextWithEvents(AbstractUserContext userContext, String flowSessionId, String stepId, String text)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/UpdateStepTextWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("stepId", stepId));
			_params.Add(new RestParameter("text", text));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends the same pair of arrays as UpdateAnnotations and returns the events object.
        /// </summary>
        public FlowEditServiceEventsReturn UpdateAnnotationsWithEvents(AbstractUserContext userContext, String flowSessionId, FlowAnnotation[] newOrUpdatedAnnotations, String[] annotationsToBeDeleted)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/UpdateAnnotationsWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("newOrUpdatedAnnotations", newOrUpdatedAnnotations));
			_params.Add(new RestParameter("annotationsToBeDeleted", annotationsToBeDeleted));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }

        /// <summary>
        /// Has the same request as SetAnchorData but reads FlowEditServiceEventsReturn.
        /// </summary>
        public FlowEditServiceEventsReturn SetAnchorDataWithEvents(AbstractUserContext userContext, String flowSessionId, String flowStepId, String dataPath)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SetAnchorDataWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("dataPath", dataPath));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }

        /// <summary>
        /// Has the same request as SetWrapperStepTarget but reads FlowEditServiceEventsReturn.
        /// </summary>
        public FlowEditServiceEventsReturn SetWrapperStepTargetWithEvents(AbstractUserContext userContext, String flowSessionId, String flowStepId, String registrationId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SetWrapperStepTargetWithEvents";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
			_params.Add(new RestParameter("flowStepId", flowStepId));
			_params.Add(new RestParameter("registrationId", registrationId));
           
            return RestServiceHelper.Call<FlowEditServiceEventsReturn>(_url, _params.ToArray());
        }

        /// <summary>
        /// leftVersionId and rightVersionId are sent under fixed names, so swapping the arguments
        /// swaps which id travels under each name.
        /// </summary>
        public DataPair[] CompareFlowVersions(AbstractUserContext userContext, String flowId, String leftVersionId, String rightVersionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/CompareFlowVersions";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowId", flowId));
			_params.Add(new RestParameter("leftVersionId", leftVersionId));
			_params.Add(new RestParameter("rightVersionId", rightVersionId));
           
            return RestServiceHelper.Call<DataPair[]>(_url, _params.ToArray());
        }
        /// <summary>
        /// The session goes out as sessionId, and the DesignerInfo object is wrapped whole without
        /// checks.
        /// </summary>
        public void SetDesignerInfo(AbstractUserContext userContext, String sessionId, DesignerInfo info)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SetDesignerInfo";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("sessionId", sessionId));
			_params.Add(new RestParameter("info", info));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }

        /// <summary>
        /// Sends only userContext and sessionId and discards the reply.
        /// </summary>
        public void SetDesignerChanged(AbstractUserContext userContext, String sessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/SetDesignerChanged";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("sessionId", sessionId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }

        /// <summary>
        /// Sends the context under the name context and the session as sessionId. It returns
        /// nothing, so no results come back through this method.
        /// </summary>
        public void RunFlowValidations(AbstractUserContext context, String sessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/RunFlowValidations";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("context", context));
			_params.Add(new RestParameter("sessionId", sessionId));
           
            RestServiceHelper.Call(_url, _params.ToArray());
            return;        
        }

        /// <summary>
        /// The return type names BaseEditService&lt;Flow, FlowStep&gt;.FlowInfo explicitly, and
        /// Call is given that same type to read the reply.
        /// </summary>
        public BaseEditService<Flow, FlowStep>.FlowInfo GetFlowInfoFromCache(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/GetFlowInfoFromCache";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<BaseEditService<Flow, FlowStep>.FlowInfo>(_url, _params.ToArray());
        }
        /// <summary>
        /// Sends flowSessionId and returns the Boolean read by Call, with no caching.
        /// </summary>
        public Boolean IsFlowInfoCacheOwner(AbstractUserContext userContext, String flowSessionId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/IsFlowInfoCacheOwner";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("flowSessionId", flowSessionId));
           
            return RestServiceHelper.Call<System.Boolean>(_url, _params.ToArray());
        }

        /// <summary>
        /// Sends formSessionInfoId, whereas IsFlowInfoCacheOwner sends flowSessionId. It returns a
        /// Boolean.
        /// </summary>
        public Boolean RemovesFlowInfoCacheOwner(AbstractUserContext userContext, String formSessionInfoId)
        {
            String _url = this.ServiceBaseUrl + "/API/FlowEditService/JS/RemovesFlowInfoCacheOwner";

            var _params = new List<RestParameter>();
			_params.Add(new RestParameter("userContext", userContext));
			_params.Add(new RestParameter("formSessionInfoId", formSessionInfoId));
           
            return RestServiceHelper.Call<System.Boolean>(_url, _params.ToArray());
        }
    }
}
