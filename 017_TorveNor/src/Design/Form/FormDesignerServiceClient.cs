/*
 * Forwards form designer operations to a remote REST service. Each operation joins the base-class
 * ServiceBaseUrl with a fixed path under /API/FormDesignerService/JS/. It packs its arguments into
 * named RestParameter entries, in the same order as the method's parameters, and passes them to
 * RestServiceHelper.Call: the generic form when a result is returned, the plain form for void
 * operations. The client keeps no state beyond what the constructor hands to its base class, so
 * the calls share only the ids the caller passes in. Most calls carry a user context plus a
 * designer session id; Load instead takes element, folder and flow ids, and three calls are keyed
 * by an editing context id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;
using TorveNor.Utilities.RESTServices;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Form
{
	/// <summary>
	/// Implements IFormDesignerService purely by remote calls. The string given to each
	/// RestParameter is the name the endpoint receives. Renaming a C# parameter changes nothing in
	/// the request, but editing one of those strings changes what is sent, so the strings and the
	/// endpoint paths are the contract to keep intact.
	/// </summary>
	public class FormDesignerServiceClient : BaseRestService, IFormDesignerService
	{

		/// <summary>
		/// Hands the base URL to BaseRestService unchanged; every method below builds its address
		/// from the base-class ServiceBaseUrl rather than from a field of its own.
		/// </summary>
		public FormDesignerServiceClient(string baseUrlWithInstanceName) : base(baseUrlWithInstanceName)
		{
		}  

		/// <summary>
		/// The only call here that takes no designer session id; it identifies the form through an
		/// element registration id, a folder id and a flow session and step id, and returns a
		/// FormDesignInfo.
		/// </summary>
		public FormDesignInfo Load(AbstractUserContext userContext, string elementRegistrationtID, string folderId, string flowSessionId, string flowStepId)
		{
			// The path starts with a slash and is appended as is, so if ServiceBaseUrl is X the
			// address is X/API/FormDesignerService/JS/Load; a base ending in a slash would produce
			// a double slash.
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/Load");

			List<RestParameter> parms = new List<RestParameter>();
			// The five wire names follow the parameter order, and elementRegistrationtID is sent
			// with exactly that spelling; the endpoint sees these strings, not the C# identifiers.
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("elementRegistrationtID", elementRegistrationtID));
			parms.Add(new RestParameter("folderId", folderId));
			parms.Add(new RestParameter("flowSessionId", flowSessionId));
			parms.Add(new RestParameter("flowStepId", flowStepId));

			// The generic argument fixes the result type as FormDesignInfo, the same type
			// GetFormDesignInfo returns for an already open session.
			return RestServiceHelper.Call<FormDesignInfo>(url, parms.ToArray());
		}

		/// <summary>
		/// Sends the user context and designer session id to the Close endpoint; nothing is
		/// returned, so the caller learns nothing back from this method.
		/// </summary>
		public void Close(AbstractUserContext userContext, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/Close");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			// The non-generic Call is used because the method is void; the same pattern recurs for
			// every void operation below.
			RestServiceHelper.Call(url, parms.ToArray());
		}

		/// <summary>
		/// Asks the service whether the session's form has changes and returns the boolean that
		/// Call&lt;bool&gt; yields.
		/// </summary>
		public bool FormHasChanges(AbstractUserContext userContext, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/FormHasChanges");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<bool>(url, parms.ToArray());
		}

		/// <summary>
		/// Saves the session's form with only the context and session id; the two variants below
		/// add a preview image and then a comment.
		/// </summary>
		public void Save(AbstractUserContext userContext, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/Save");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			RestServiceHelper.Call(url, parms.ToArray());
		}

		/// <summary>
		/// The preview byte array goes out as a single parameter named preview, alongside the
		/// context and session id.
		/// </summary>
		public void SaveWithPreview(AbstractUserContext userContext, string formDesignerSessionInfoId, byte[] preview)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/SaveWithPreview");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("preview", preview));

			RestServiceHelper.Call(url, parms.ToArray());
		}

		/// <summary>
		/// Same as SaveWithPreview plus a comment string, sent as a fourth parameter after preview.
		/// </summary>
		public void SaveWithPreviewAndComment(AbstractUserContext userContext, string formDesignerSessionInfoId, byte[] preview, string comment)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/SaveWithPreviewAndComment");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("preview", preview));
			parms.Add(new RestParameter("comment", comment));

			RestServiceHelper.Call(url, parms.ToArray());
		}

		/// <summary>
		/// Fetches the designer surface as a raw byte array typed by Call&lt;byte[]&gt;; this
		/// client does not interpret the bytes.
		/// </summary>
		public byte[] GetDesignerSurface(AbstractUserContext userContext, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetDesignerSurface");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<byte[]>(url, parms.ToArray());
		}

		/// <summary>
		/// Returns the session's element tree as an array of FormElementInfo, typed through the
		/// generic Call.
		/// </summary>
		public FormElementInfo[] GetDesignerTree(AbstractUserContext userContext, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetDesignerTree");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<FormElementInfo[]>(url, parms.ToArray());
		}

		/// <summary>
		/// Reads the FormDesignInfo for an open session; unlike Load it needs only the context and
		/// the session id.
		/// </summary>
		public FormDesignInfo GetFormDesignInfo(AbstractUserContext userContext, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetFormDesignInfo");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<FormDesignInfo>(url, parms.ToArray());
		}

		/// <summary>
		/// The whole componentIds array is sent as one parameter named componentIds, and the
		/// service's answer comes back as a single string.
		/// </summary>
		public string GetEditObjectContext(AbstractUserContext userContext, string formDesignerSessionInfoId, string[] componentIds)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetEditObjectContext");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentIds", componentIds));

			return RestServiceHelper.Call<string>(url, parms.ToArray());
		}

		/// <summary>
		/// Sends the context and session id to AddFormInputData and returns the string result
		/// unchanged.
		/// </summary>
		public string AddFormInputData(AbstractUserContext userContext, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/AddFormInputData");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<string>(url, parms.ToArray());
		}

		/// <summary>
		/// Four parameters are sent: context, session id, one component id and the genericComponent
		/// flag; the result is an array of DataPair.
		/// </summary>
		public DataPair[] GetQuickEditObjectContext(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, bool genericComponent)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetQuickEditObjectContext");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentId", componentId));
			parms.Add(new RestParameter("genericComponent", genericComponent));

			return RestServiceHelper.Call<DataPair[]>(url, parms.ToArray());
		}

		/// <summary>
		/// The new value is passed as a string for one component; the service replies with an
		/// EventsReturn, the result type most editing calls here share.
		/// </summary>
		public EventsReturn SetComponentQuickEditValue(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, string value)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/SetComponentQuickEditValue");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentId", componentId));
			parms.Add(new RestParameter("value", value));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// The replacement description travels as one parameter named replacement next to the id of
		/// the component being replaced.
		/// </summary>
		public EventsReturn ReplaceComponent(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, ControlReplacementInfo replacement)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/ReplaceComponent");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentId", componentId));
			parms.Add(new RestParameter("replacement", replacement));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// includeQuickAdd is sent as a boolean parameter; the reply is typed as an array of
		/// EditorInformation.
		/// </summary>
		public EditorInformation[] GetComponentEditors(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, bool includeQuickAdd)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetComponentEditors");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentId", componentId));
			parms.Add(new RestParameter("includeQuickAdd", includeQuickAdd));

			return RestServiceHelper.Call<EditorInformation[]>(url, parms.ToArray());
		}

		/// <summary>
		/// Adds a row to the given component through the AddGridRow endpoint; InsertRowAt below
		/// reaches a different endpoint that also takes a position.
		/// </summary>
		public EventsReturn AddGridRow(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/AddGridRow");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentId", componentId));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Column counterpart of AddGridRow, with the same three parameters and an EventsReturn
		/// result.
		/// </summary>
		public EventsReturn AddGridColumn(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/AddGridColumn");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentId", componentId));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// The recursive flag is forwarded as a boolean after the component id; how it is applied
		/// is up to the service.
		/// </summary>
		public EventsReturn ConvertToGridLayout(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, bool recursive)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/ConvertToGridLayout");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentId", componentId));
			parms.Add(new RestParameter("recursive", recursive));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Sends the component id and the new formId string for that component and returns the
		/// service's EventsReturn.
		/// </summary>
		public EventsReturn UpdateUserDefinedComponentFormId(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, string formId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/UpdateUserDefinedComponentFormId");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentId", componentId));
			parms.Add(new RestParameter("formId", formId));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Unlike most editing calls, AddComponent returns an EventsAndDataReturn; the creation
		/// details travel as one parameter named componentInfo.
		/// </summary>
		public EventsAndDataReturn AddComponent(AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentCreationInfo componentInfo)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/AddComponent");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentInfo", componentInfo));

			return RestServiceHelper.Call<EventsAndDataReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Sends both a label string and a FormComponentCreationInfo for the label, after the id of
		/// the component it belongs to.
		/// </summary>
		public EventsReturn CreateLabelForComponent(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, string label, FormComponentCreationInfo labelInfo)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/CreateLabelForComponent");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentId", componentId));
			parms.Add(new RestParameter("label", label));
			parms.Add(new RestParameter("labelInfo", labelInfo));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Single-component move; the batch form below uses its own endpoint and the plural name
		/// componentInfos.
		/// </summary>
		public EventsReturn MoveComponent(AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentMoveInfo componentInfo)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/MoveComponent");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentInfo", componentInfo));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Sends the whole array as one componentInfos parameter, so a batch costs one request
		/// rather than one per element.
		/// </summary>
		public EventsReturn MoveComponents(AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentMoveInfo[] componentInfos)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/MoveComponents");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentInfos", componentInfos));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Single-component update through UpdateComponent, with the info sent under the name
		/// componentInfo.
		/// </summary>
		public EventsReturn UpdateComponent(AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentInfo componentInfo)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/UpdateComponent");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentInfo", componentInfo));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Batch update through a separate endpoint; the array is one parameter named
		/// componentInfos.
		/// </summary>
		public EventsReturn UpdateComponents(AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentInfo[] componentInfos)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/UpdateComponents");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentInfos", componentInfos));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Removes several components in one request; there is no single-id variant here, so one id
		/// is sent as a one-element array.
		/// </summary>
		public EventsReturn RemoveComponents(AbstractUserContext userContext, string formDesignerSessionInfoId, string[] componentIds)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/RemoveComponents");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentIds", componentIds));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// The nodes array goes out whole under the name nodes, and the categories come back as a
		/// string array.
		/// </summary>
		public string[] GetToolboxCategories(AbstractUserContext userContext, string formDesignerSessionInfoId, string[] nodes)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetToolboxCategories");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("nodes", nodes));

			return RestServiceHelper.Call<string[]>(url, parms.ToArray());
		}

		/// <summary>
		/// Same inputs as GetToolboxCategories but hits GetToolboxInformation and returns
		/// FormToolboxInformation entries.
		/// </summary>
		public FormToolboxInformation[] GetToolboxInformation(AbstractUserContext userContext, string formDesignerSessionInfoId, string[] nodes)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetToolboxInformation");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("nodes", nodes));

			return RestServiceHelper.Call<FormToolboxInformation[]>(url, parms.ToArray());
		}

		/// <summary>
		/// Needs only the context and session id; the result type matches the other toolbox
		/// queries.
		/// </summary>
		public FormToolboxInformation[] GetToolboxRecent(AbstractUserContext userContext, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetToolboxRecent");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<FormToolboxInformation[]>(url, parms.ToArray());
		}

		/// <summary>
		/// Sends the search text unchanged as searchString to SearchToolboxInformation.
		/// </summary>
		public FormToolboxInformation[] SearchToolboxInformation(AbstractUserContext userContext, string formDesignerSessionInfoId, string searchString)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/SearchToolboxInformation");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("searchString", searchString));

			return RestServiceHelper.Call<FormToolboxInformation[]>(url, parms.ToArray());
		}

		/// <summary>
		/// The user context goes out under the wire name context, not userContext as in most calls
		/// above; the remaining calls that take a parameter named context follow the same rule.
		/// </summary>
		public FormToolboxInformation[] GetToolboxFavoriteSteps(AbstractUserContext context, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetToolboxFavoriteSteps");

			List<RestParameter> parms = new List<RestParameter>();
			// Changing this string to userContext would change the request the endpoint receives.
			parms.Add(new RestParameter("context", context));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<FormToolboxInformation[]>(url, parms.ToArray());
		}

		/// <summary>
		/// Data-oriented twin of GetToolboxInformation: same nodes parameter, different endpoint.
		/// </summary>
		public FormToolboxInformation[] GetToolboxDataInformation(AbstractUserContext userContext, string formDesignerSessionInfoId, string[] nodes)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetToolboxDataInformation");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("nodes", nodes));

			return RestServiceHelper.Call<FormToolboxInformation[]>(url, parms.ToArray());
		}

		/// <summary>
		/// Data-oriented twin of SearchToolboxInformation, with the search text sent as
		/// searchString.
		/// </summary>
		public FormToolboxInformation[] SearchToolboxDataInformation(AbstractUserContext userContext, string formDesignerSessionInfoId, string searchString)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/SearchToolboxDataInformation");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("searchString", searchString));

			return RestServiceHelper.Call<FormToolboxInformation[]>(url, parms.ToArray());
		}

		/// <summary>
		/// Returns the session's roll-back points as a string array; RollBack below takes a single
		/// string in its snapshootName parameter.
		/// </summary>
		public string[] GetRollBackPointsForSession(AbstractUserContext userContext, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetRollBackPointsForSession");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<string[]>(url, parms.ToArray());
		}

		/// <summary>
		/// The wire name is snapshootName, spelled exactly as here; nothing is returned.
		/// </summary>
		public void RollBack(AbstractUserContext userContext, string formDesignerSessionInfoId, string snapshootName)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/RollBack");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("snapshootName", snapshootName));

			RestServiceHelper.Call(url, parms.ToArray());
		}

		/// <summary>
		/// Roll-forward counterpart of GetRollBackPointsForSession, with the same two parameters
		/// and a string array result.
		/// </summary>
		public string[] GetRollForwardPointsForSession(AbstractUserContext userContext, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetRollForwardPointsForSession");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<string[]>(url, parms.ToArray());
		}

		/// <summary>
		/// Mirrors RollBack against the RollForward endpoint, with the same snapshootName wire
		/// name.
		/// </summary>
		public void RollForward(AbstractUserContext userContext, string formDesignerSessionInfoId, string snapshootName)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/RollForward");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("snapshootName", snapshootName));

			RestServiceHelper.Call(url, parms.ToArray());
		}

		/// <summary>
		/// Returns the boolean from CanPaste; the context is sent under the name context.
		/// </summary>
		public bool CanPaste(AbstractUserContext context, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/CanPaste");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("context", context));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<bool>(url, parms.ToArray());
		}

		/// <summary>
		/// Copy returns nothing, while Cut below returns an EventsReturn and Paste an
		/// EventsAndDataReturn.
		/// </summary>
		public void Copy(AbstractUserContext context, string formDesignerSessionInfoId, string componentId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/Copy");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("context", context));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentId", componentId));

			RestServiceHelper.Call(url, parms.ToArray());
		}

		/// <summary>
		/// Same three parameters as Copy, but the reply is kept and returned as an EventsReturn.
		/// </summary>
		public EventsReturn Cut(AbstractUserContext context, string formDesignerSessionInfoId, string componentId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/Cut");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("context", context));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentId", componentId));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Paste sends a FormComponentInfo rather than a component id and returns an
		/// EventsAndDataReturn.
		/// </summary>
		public EventsAndDataReturn Paste(AbstractUserContext context, string formDesignerSessionInfoId, FormComponentInfo componentInfo)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/Paste");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("context", context));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentInfo", componentInfo));

			return RestServiceHelper.Call<EventsAndDataReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// isSelected is forwarded as a boolean; the reply type is EventsAndDataReturn, like
		/// SetComponentsTabOrder.
		/// </summary>
		public EventsAndDataReturn SetResetComponentsTabOrder(AbstractUserContext context, string formDesignerSessionInfoId, bool isSelected)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/SetResetComponentsTabOrder");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("context", context));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("isSelected", isSelected));

			return RestServiceHelper.Call<EventsAndDataReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// The full set of tab entries goes out as one array named formElementTabInfos.
		/// </summary>
		public EventsAndDataReturn SetComponentsTabOrder(AbstractUserContext context, string formDesignerSessionInfoId, FormElementTabInfo[] formElementTabInfos)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/SetComponentsTabOrder");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("context", context));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("formElementTabInfos", formElementTabInfos));

			return RestServiceHelper.Call<EventsAndDataReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Keyed by an editing context id instead of a designer session id; the type name is sent
		/// as typeName and nothing is returned.
		/// </summary>
		public void SetDefinedColumnEditorValue(AbstractUserContext userContext, string editingContextId, string typeName)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/SetDefinedColumnEditorValue");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("editingContextId", editingContextId));
			parms.Add(new RestParameter("typeName", typeName));

			RestServiceHelper.Call(url, parms.ToArray());
		}

		/// <summary>
		/// tabIndex is declared as a string and sent unchanged; the context again travels under the
		/// name context.
		/// </summary>
		public void UpdateDesignTimeTabId(AbstractUserContext context, string formDesignerSessionInfoId, string componentId, string tabIndex)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/UpdateDesignTimeTabId");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("context", context));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("componentId", componentId));
			parms.Add(new RestParameter("tabIndex", tabIndex));

			RestServiceHelper.Call(url, parms.ToArray());
		}

		/// <summary>
		/// Returns the root data descriptions for a session as a DataDescription array.
		/// </summary>
		public DataDescription[] GetRootFormDataDescriptions(AbstractUserContext context, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetRootFormDataDescriptions");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("context", context));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<DataDescription[]>(url, parms.ToArray());
		}

		/// <summary>
		/// Takes no session id: only the context, a full name and a DataDescriptionType, sent as
		/// fullName and descriptionType.
		/// </summary>
		public DataDescription[] GetDataDescriptionsByFullName(AbstractUserContext context, string fullName, DataDescriptionType descriptionType)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetDataDescriptionsByFullName");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("context", context));
			parms.Add(new RestParameter("fullName", fullName));
			parms.Add(new RestParameter("descriptionType", descriptionType));

			return RestServiceHelper.Call<DataDescription[]>(url, parms.ToArray());
		}

		/// <summary>
		/// Returns the service's notes for the session as a single string; this client does not
		/// inspect them.
		/// </summary>
		public string GetBeforeSaveNotes(AbstractUserContext context, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetBeforeSaveNotes");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("context", context));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<string>(url, parms.ToArray());
		}

		/// <summary>
		/// The DesignerInfo object goes out as one parameter named info; the call is void.
		/// </summary>
		public void SetDesignerInfo(AbstractUserContext userContext, string formDesignerSessionInfoId, DesignerInfo info)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/SetDesignerInfo");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));
			parms.Add(new RestParameter("info", info));

			RestServiceHelper.Call(url, parms.ToArray());
		}

		/// <summary>
		/// Returns a string for the session's input data, sent with just the context and session
		/// id.
		/// </summary>
		public string GetEditInputDataContext(AbstractUserContext userContext, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/GetEditInputDataContext");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			return RestServiceHelper.Call<string>(url, parms.ToArray());
		}

		/// <summary>
		/// Sends only the context and session id; FormHasChanges above is the call that reads a
		/// changed state back.
		/// </summary>
		public void SetDesignerChanged(AbstractUserContext userContext, string formDesignerSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/SetDesignerChanged");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formDesignerSessionInfoId", formDesignerSessionInfoId));

			RestServiceHelper.Call(url, parms.ToArray());
		}

		/// <summary>
		/// The session id is sent under the wire name formSessionInfoId rather than
		/// formDesignerSessionInfoId.
		/// </summary>
		public bool IsFormDesignerSessionInfoOwner(AbstractUserContext userContext, string formSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/IsFormDesignerSessionInfoOwner");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formSessionInfoId", formSessionInfoId));

			return RestServiceHelper.Call<bool>(url, parms.ToArray());
		}

		/// <summary>
		/// Uses the same formSessionInfoId wire name and returns the boolean from the service.
		/// </summary>
		public bool RemoveFormDesignerSessionInfoOwner(AbstractUserContext userContext, string formSessionInfoId)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/RemoveFormDesignerSessionInfoOwner");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("formSessionInfoId", formSessionInfoId));

			return RestServiceHelper.Call<bool>(url, parms.ToArray());
		}

		/// <summary>
		/// The method name differs from its endpoint, AddGridRowAtSpecificPosition, and the session
		/// id is sent as sessionId. currentRowIndex is passed without a bounds check, so for index
		/// 2 the value 2 reaches the service together with insertAt.
		/// </summary>
		public EventsReturn InsertRowAt(AbstractUserContext userContext, string sessionId, int currentRowIndex, string componentId, InsertColumnRowAt insertAt)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/AddGridRowAtSpecificPosition");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("sessionId", sessionId));
			parms.Add(new RestParameter("currentRowIndex", currentRowIndex));
			parms.Add(new RestParameter("componentId", componentId));
			parms.Add(new RestParameter("insertAt", insertAt));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Column counterpart of InsertRowAt: it calls AddGridColumnAtSpecificPosition and sends
		/// currentColumnIndex and insertAt unchanged.
		/// </summary>
		public EventsReturn InsertColumnAt(AbstractUserContext userContext, string sessionId, int currentColumnIndex, string componentId, InsertColumnRowAt insertAt)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/AddGridColumnAtSpecificPosition");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("sessionId", sessionId));
			parms.Add(new RestParameter("currentColumnIndex", currentColumnIndex));
			parms.Add(new RestParameter("componentId", componentId));
			parms.Add(new RestParameter("insertAt", insertAt));

			return RestServiceHelper.Call<EventsReturn>(url, parms.ToArray());
		}

		/// <summary>
		/// Uses an editing context id and a path array instead of a session and component id,
		/// calling the ViaContextId endpoint; unlike InsertRowAt it returns nothing.
		/// </summary>
		public void InsertRowAtViaContextId(AbstractUserContext userContext, string editingContextId, int currentRowIndex, string[] path, InsertColumnRowAt insertAt)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/AddGridRowAtSpecificPositionViaContextId");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("editingContextId", editingContextId));
			parms.Add(new RestParameter("currentRowIndex", currentRowIndex));
			parms.Add(new RestParameter("path", path));
			parms.Add(new RestParameter("insertAt", insertAt));

			RestServiceHelper.Call(url, parms.ToArray());
		}

		/// <summary>
		/// Column counterpart of InsertRowAtViaContextId, with the same parameters except that the
		/// index is sent as currentColumnIndex; it also returns nothing.
		/// </summary>
		public void InsertColumnAtViaContextId(AbstractUserContext userContext, string editingContextId, int currentColumnIndex, string[] path, InsertColumnRowAt insertAt)
		{
			String url = ServiceBaseUrl + ("/API/FormDesignerService/JS/AddGridColumnAtSpecificPositionViaContextId");

			List<RestParameter> parms = new List<RestParameter>();
			parms.Add(new RestParameter("userContext", userContext));
			parms.Add(new RestParameter("editingContextId", editingContextId));
			parms.Add(new RestParameter("currentColumnIndex", currentColumnIndex));
			parms.Add(new RestParameter("path", path));
			parms.Add(new RestParameter("insertAt", insertAt));

			RestServiceHelper.Call(url, parms.ToArray());
		}
	}
}
