/*
 * Acts as the client-side proxy for a remote context-provider service: each method turns one
 * interface call into one REST request and hands back whatever that request yields. Every method
 * follows the same three steps: it appends a fixed endpoint path to the base URL, collects its
 * arguments as named RestParameter entries, and passes both to RestServiceHelper.Call, using the
 * generic overload when a value is returned. The class declares no fields, so nothing is cached
 * between calls. Identifiers returned by the context-creating and registering methods must be kept
 * by the caller and passed back into later calls. Any order in which calls must be made is
 * enforced by the remote side, not here.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Principal;
using TorveNor.Design.Properties;
using TorveNor.Utilities.RESTServices;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
namespace TorveNor.Design.Properties
{
	/// <summary>
	/// Implements IContextProviderService purely by forwarding, so its method signatures must stay
	/// in step with that interface. Connection details, including ServiceBaseUrl, come from
	/// BaseAuthenticatedRestServiceClient. No method does any work locally beyond building the
	/// request.
	/// </summary>
	public class ContextProviderServiceClient : BaseAuthenticatedRestServiceClient, IContextProviderService 
	{
		/// <summary>
		/// The URL string is handed to the base class unchanged, and every endpoint below is built
		/// from the base's ServiceBaseUrl. Each path starts with "/API", so a ServiceBaseUrl that
		/// already ends in a slash yields a double slash in every request.
		/// </summary>
		public ContextProviderServiceClient(string baseUrlWithInstanceName): base(baseUrlWithInstanceName) { }
		/// <summary>
		/// Sends the caller's user context and an entity id, and returns the string the endpoint
		/// produces. The client keeps no copy of that string, so the caller must hold on to it.
		/// </summary>
		public string CreateContext(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string entityId)
		{
			// The last path segment repeats the method name, for example ServiceBaseUrl "X" gives
			// "X/API/ContextProviderService/JS/CreateContext". The server binds to this literal,
			// not to the C# name, so renaming the method leaves the endpoint alone, while editing
			// the string changes which operation is called.
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/CreateContext";
			// Entries are added in a fixed order with userContext always first, and each key
			// string mirrors the C# parameter name. The keys are what the request carries, so a
			// key must not be changed without the matching change on the server.
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("entityId", entityId));
			// The generic overload deserializes the response into the requested type, here a
			// string. Nothing in this method catches failures, so any exception from the helper
			// reaches the caller.
			return RestServiceHelper.Call<string>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends the id under the key "contextProviderId", which differs from the
		/// "contextProviderRegistrationId" key most other methods use. It returns a string result.
		/// </summary>
		public string RegisterEditor(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/RegisterEditor";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderId", contextProviderId));
			return RestServiceHelper.Call<string>(url, restPars.ToArray());
		}
		/// <summary>
		/// Takes a registration id and returns nothing. It is one of many void methods that use the
		/// non-generic Call, so no response value is read.
		/// </summary>
		public void UnregisterEditor(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/UnregisterEditor";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends the same two parameters as UnregisterEditor but to its own endpoint. Nothing in
		/// this class schedules it, so any repeated calling is up to the caller.
		/// </summary>
		public void KeepContextAlive(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/KeepContextAlive";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Returns a ContextProviderNode deserialized from the response, covering the whole
		/// registration rather than a single path.
		/// </summary>
		public TorveNor.Design.Properties.ContextProviderNode GetSnapshot(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/GetSnapshot";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			return RestServiceHelper.Call<TorveNor.Design.Properties.ContextProviderNode>(url, restPars.ToArray());
		}
		/// <summary>
		/// Uses the same parameter key as GetSnapshot and returns the same node type, but hits a
		/// combined endpoint, so one round trip replaces two.
		/// </summary>
		public TorveNor.Design.Properties.ContextProviderNode RegisterEditorAndGetSnapshot(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/RegisterEditorAndGetSnapshot";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			return RestServiceHelper.Call<TorveNor.Design.Properties.ContextProviderNode>(url, restPars.ToArray());
		}
		/// <summary>
		/// The path is a string array passed as one parameter. No check is made here on its length
		/// or on null before it is wrapped.
		/// </summary>
		public TorveNor.Design.Properties.ContextProviderNode GetPartialSnapshot(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/GetPartialSnapshot";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			return RestServiceHelper.Call<TorveNor.Design.Properties.ContextProviderNode>(url, restPars.ToArray());
		}
		/// <summary>
		/// Each element of paths is a single string, whereas GetPartialSnapshot takes one path as
		/// an array of strings. Any joining of segments into one string must therefore be done by
		/// the caller. The result is an array of nodes.
		/// </summary>
		public TorveNor.Design.Properties.ContextProviderNode[] GetPartialSnapshots(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] paths)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/GetPartialSnapshots";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("paths", paths));
			return RestServiceHelper.Call<TorveNor.Design.Properties.ContextProviderNode[]>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends the target path together with a DataPair value. No response is read, so a failed
		/// write can only surface as an exception from the helper.
		/// </summary>
		public void SetValue(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path,TorveNor.ServiceLayer.Services.ContextData.DataPair value)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/SetValue";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			restPars.Add(new RestParameter("value", value));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// The same as SetValue plus an integer index, sent between path and value. No range check
		/// is made here, so a negative index is sent as given.
		/// </summary>
		public void SetListValue(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path,int index,TorveNor.ServiceLayer.Services.ContextData.DataPair value)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/SetListValue";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			restPars.Add(new RestParameter("index", index));
			restPars.Add(new RestParameter("value", value));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Returns object because the endpoint's result type is not fixed at compile time. Callers
		/// must inspect or cast whatever the deserializer produces for an object target.
		/// </summary>
		public object GetListValue(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path,int index)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/GetListValue";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			restPars.Add(new RestParameter("index", index));
			return RestServiceHelper.Call<object>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends the list path and an item type name and returns an int read from the response.
		/// Compare AddValueAndCreateContext, which sends the same parameters but returns a string.
		/// </summary>
		public int AddValue(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path,string itemType)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/AddValue";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			restPars.Add(new RestParameter("itemType", itemType));
			return RestServiceHelper.Call<int>(url, restPars.ToArray());
		}
		/// <summary>
		/// Like AddValue but adds an explicit index between path and itemType, and it also returns
		/// an int from the response.
		/// </summary>
		public int InsertValue(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path,int index,string itemType)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/InsertValue";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			restPars.Add(new RestParameter("index", index));
			restPars.Add(new RestParameter("itemType", itemType));
			return RestServiceHelper.Call<int>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends path and index to remove an entry and returns nothing.
		/// </summary>
		public void RemoveValue(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path,int index)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/RemoveValue";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			restPars.Add(new RestParameter("index", index));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends path and index and returns an int from the response. The client does not adjust
		/// any indexes it holds, so the caller must apply the returned value itself.
		/// </summary>
		public int MoveValueUp(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path,int index)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/MoveValueUp";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			restPars.Add(new RestParameter("index", index));
			return RestServiceHelper.Call<int>(url, restPars.ToArray());
		}
		/// <summary>
		/// Has the same parameters and return type as MoveValueUp but calls a separate endpoint.
		/// </summary>
		public int MoveValueDown(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path,int index)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/MoveValueDown";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			restPars.Add(new RestParameter("index", index));
			return RestServiceHelper.Call<int>(url, restPars.ToArray());
		}
		/// <summary>
		/// Returns an array of ValidationIssue for the whole registration. Whether an empty result
		/// comes back as an empty array or as null is decided by the deserializer.
		/// </summary>
		public TorveNor.ValidationIssue[] GetInvalidReasons(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/GetInvalidReasons";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			return RestServiceHelper.Call<TorveNor.ValidationIssue[]>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends only the user context and registration id, and reads no response.
		/// </summary>
		public void RemoveCommand(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/RemoveCommand";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Narrows GetInvalidReasons to one path, which it sends as a string array after the
		/// registration id.
		/// </summary>
		public TorveNor.ValidationIssue[] GetInvalidReasonsForPath(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/GetInvalidReasonsForPath";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			return RestServiceHelper.Call<TorveNor.ValidationIssue[]>(url, restPars.ToArray());
		}
		/// <summary>
		/// Passes an EditCompleteType value as a parameter. How that enum is encoded is left to
		/// RestParameter.
		/// </summary>
		public void EditComplete(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,TorveNor.Design.Properties.EditCompleteType completeType)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/EditComplete";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("completeType", completeType));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Unlike every other registration-based method, this one places eventId second and the
		/// registration id third. It returns a ResultWithEvents object where EditComplete returns
		/// nothing.
		/// </summary>
		public TorveNor.Design.Properties.ResultWithEvents EditCompleteWithEvents(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string eventId,string contextProviderRegistrationId,TorveNor.Design.Properties.EditCompleteType completeType)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/EditCompleteWithEvents";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("eventId", eventId));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("completeType", completeType));
			return RestServiceHelper.Call<TorveNor.Design.Properties.ResultWithEvents>(url, restPars.ToArray());
		}
		/// <summary>
		/// Takes no single registration id. Instead it sends an array of editing-context strings
		/// with one completion type that applies to all of them.
		/// </summary>
		public void AllEditComplete(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string[] editingContexts,TorveNor.Design.Properties.EditCompleteType completeType)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/AllEditComplete";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("editingContexts", editingContexts));
			restPars.Add(new RestParameter("completeType", completeType));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends the registration id and reads no response.
		/// </summary>
		public void Submit(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/Submit";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends a path within an existing registration and returns a string, which the caller must
		/// keep.
		/// </summary>
		public string CreateContextForProperty(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/CreateContextForProperty";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			return RestServiceHelper.Call<string>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends the same parameters as CreateContextForProperty plus an index placed after the
		/// path, for addressing one element of a list property.
		/// </summary>
		public string CreateContextForPropertyWithIndex(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path,int index)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/CreateContextForPropertyWithIndex";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			restPars.Add(new RestParameter("index", index));
			return RestServiceHelper.Call<string>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends the same parameters as AddValue, but its endpoint returns a string instead of an
		/// int.
		/// </summary>
		public string AddValueAndCreateContext(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] path,string itemType)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/AddValueAndCreateContext";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("path", path));
			restPars.Add(new RestParameter("itemType", itemType));
			return RestServiceHelper.Call<string>(url, restPars.ToArray());
		}
		/// <summary>
		/// Returns a single ObjectEditorInformation instance built from the response.
		/// </summary>
		public TorveNor.Design.Properties.ObjectEditorInformation GetObjectEditors(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/GetObjectEditors";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			return RestServiceHelper.Call<TorveNor.Design.Properties.ObjectEditorInformation>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends the registration id and reads no response. CanCancel is a separate call, and
		/// nothing here checks it first.
		/// </summary>
		public void Cancel(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/Cancel";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Has the same two parameters as Cancel and Submit and differs only in its endpoint path.
		/// </summary>
		public void CommitChanges(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/CommitChanges";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Returns a bool read from the response. Nothing here enforces calling it before Cancel.
		/// </summary>
		public bool CanCancel(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/CanCancel";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			return RestServiceHelper.Call<bool>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends six parameters in a fixed order. isList and index are always sent, even when
		/// isList is false, so callers must still supply some index.
		/// </summary>
		public void SetPropertyValueFromContext(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string propertyContextId,string[] propertyPath,bool isList,int index)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/SetPropertyValueFromContext";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("propertyContextId", propertyContextId));
			restPars.Add(new RestParameter("propertyPath", propertyPath));
			restPars.Add(new RestParameter("isList", isList));
			restPars.Add(new RestParameter("index", index));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Its parameter list and order are identical to SetPropertyValueFromContext, and only the
		/// endpoint path differs, so swapping the two methods silently changes which server
		/// operation runs.
		/// </summary>
		public void SetPropertyValueByEditingContext(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string propertyContextId,string[] propertyPath,bool isList,int index)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/SetPropertyValueByEditingContext";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("propertyContextId", propertyContextId));
			restPars.Add(new RestParameter("propertyPath", propertyPath));
			restPars.Add(new RestParameter("isList", isList));
			restPars.Add(new RestParameter("index", index));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Takes a type name instead of an entity id or registration and returns a string.
		/// </summary>
		public string CreateContextForType(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string typeName)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/CreateContextForType";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("typeName", typeName));
			return RestServiceHelper.Call<string>(url, restPars.ToArray());
		}
		/// <summary>
		/// Has the same parameters as CreateContextForEntity but calls its own endpoint.
		/// </summary>
		public string CreateContextForEntityClone(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string entityId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/CreateContextForEntityClone";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("entityId", entityId));
			return RestServiceHelper.Call<string>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends exactly the same two parameters as CreateContext, so the two methods differ only
		/// in the endpoint path they call.
		/// </summary>
		public string CreateContextForEntity(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string entityId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/CreateContextForEntity";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("entityId", entityId));
			return RestServiceHelper.Call<string>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends the property path under the key "propertyPath" rather than "path" and returns a
		/// bool.
		/// </summary>
		public bool ContextHasObjectInProperty(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string[] propertyPath)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/ContextHasObjectInProperty";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("propertyPath", propertyPath));
			return RestServiceHelper.Call<bool>(url, restPars.ToArray());
		}
		/// <summary>
		/// rootpath is a single string, not a string array like the other path parameters, and
		/// content is sent as given. Both the method name and the endpoint use this spelling, so
		/// they must stay matched.
		/// </summary>
		public void SetSerailizedData(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId,string rootpath,string content)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/SetSerailizedData";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			restPars.Add(new RestParameter("rootpath", rootpath));
			restPars.Add(new RestParameter("content", content));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Addresses a suggestion list by name instead of by registration, and the
		/// addPropertyToList flag is sent as a bool. It returns a ContextProviderNode.
		/// </summary>
		public TorveNor.Design.Properties.ContextProviderNode EditExistingSuggestionList(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string listName,string propertyName,bool addPropertyToList)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/EditExistingSuggestionList";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("listName", listName));
			restPars.Add(new RestParameter("propertyName", propertyName));
			restPars.Add(new RestParameter("addPropertyToList", addPropertyToList));
			return RestServiceHelper.Call<TorveNor.Design.Properties.ContextProviderNode>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends a list name and a property name and returns nothing. It is the counterpart of
		/// HookPropertyToSuggestions, which sends the same keys.
		/// </summary>
		public void UnHookPropertyFromSuggestions(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string listName,string propertyName)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/UnHookPropertyFromSuggestions";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("listName", listName));
			restPars.Add(new RestParameter("propertyName", propertyName));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Has the same two keys as UnHookPropertyFromSuggestions but calls a different endpoint.
		/// </summary>
		public void HookPropertyToSuggestions(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string listName,string propertyName)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/HookPropertyToSuggestions";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("listName", listName));
			restPars.Add(new RestParameter("propertyName", propertyName));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// The only method that sends the user context alone. It returns a string array.
		/// </summary>
		public string[] GetAllSuggestionsListNames(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/GetAllSuggestionsListNames";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			return RestServiceHelper.Call<string[]>(url, restPars.ToArray());
		}
		/// <summary>
		/// Sends a list name, a value string and a bool flag, and reads no response.
		/// </summary>
		public void AddValueToSuggestionList(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string listName,string value,bool suggestToAddNewValue)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/AddValueToSuggestionList";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("listName", listName));
			restPars.Add(new RestParameter("value", value));
			restPars.Add(new RestParameter("suggestToAddNewValue", suggestToAddNewValue));
			RestServiceHelper.Call(url, restPars.ToArray());
		}
		/// <summary>
		/// Returns a bool read from the response for the given registration id.
		/// </summary>
		public bool IsContextProviderCacheOwner(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/IsContextProviderCacheOwner";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			return RestServiceHelper.Call<bool>(url, restPars.ToArray());
		}
		/// <summary>
		/// Both the method name and the endpoint path use this spelling, so the two must stay
		/// matched. It returns a bool from the response.
		/// </summary>
		public bool RemovContextProviderCacheOwner(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/RemovContextProviderCacheOwner";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			return RestServiceHelper.Call<bool>(url, restPars.ToArray());
		}
		/// <summary>
		/// Returns a ContextProviderRegistrationInfo deserialized from the response for the given
		/// registration id.
		/// </summary>
		public TorveNor.Design.Properties.ContextProviderRegistrationInfo GetContextProvider(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string contextProviderRegistrationId)
		{
			string url = ServiceBaseUrl + "/API/ContextProviderService/JS/GetContextProvider";
			List<RestParameter> restPars = new List<RestParameter>();
			restPars.Add(new RestParameter("userContext", userContext));
			restPars.Add(new RestParameter("contextProviderRegistrationId", contextProviderRegistrationId));
			return RestServiceHelper.Call<TorveNor.Design.Properties.ContextProviderRegistrationInfo>(url, restPars.ToArray());
		}
	}
}
