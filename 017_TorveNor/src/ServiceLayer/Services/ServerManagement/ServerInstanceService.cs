/*
 * REST clients and a proxy helper for two remote APIs. InterServerCommunicationServiceClient and
 * UserInstanceCommunicationServiceClient implement their service interfaces the same way. Each
 * builds the endpoint from ServiceBaseUrl plus "/API/<service>/JS/<method>", packs the arguments
 * as named RestParameters and passes them to RestServiceHelper.Call.
 * UserInstanceCommunicationProxy reaches a user instance by name. It looks up the instance's base
 * URL through ControlInstanceCommunicationProxy, creates a fresh client for every call and sends a
 * new SystemUserContext. Any failure of the call itself is wrapped in a LoggedException that names
 * the instance.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.ServiceLayer.Services.ServerManagement.Communication;
using TorveNor.ServiceLayer.Services.ServerManagement.Sync;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
	/// <summary>
	/// Each method makes exactly one request. The userContext goes first, then the remaining
	/// arguments in declaration order, each under a name string written out separately from the C#
	/// parameter name, so the two can drift apart unnoticed.
	/// </summary>
	public class InterServerCommunicationServiceClient : BaseRestService, IInterServerCommunicationService
	{
		/// <summary>
		/// The URL is stored by BaseRestService and read back as ServiceBaseUrl, and every endpoint
		/// below is appended to it.
		/// </summary>
		public InterServerCommunicationServiceClient(string baseUrlWithInstanceName) : base(baseUrlWithInstanceName)
		{
		}


		/// <summary>
		/// Sends only the caller's user context and returns whatever HostingServerInfo
		/// RestServiceHelper.Call&lt;T&gt; produces.
		/// </summary>
		public HostingServerInfo GetCurrentServerInfo(AbstractUserContext userContext)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/GetCurrentServerInfo";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			
			return RestServiceHelper.Call<HostingServerInfo>(url, parameters.ToArray());
		}
		/// <summary>
		/// GetLogFile and GetUsageFile differ only in endpoint. Both name the instance whose file
		/// is wanted and return FileData.
		/// </summary>
		public FileData GetLogFile(AbstractUserContext userContext, string instanceName)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/GetLogFile";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceName", instanceName));
			
			return RestServiceHelper.Call<FileData>(url, parameters.ToArray());
		}
		public FileData GetUsageFile(AbstractUserContext userContext, string instanceName)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/GetUsageFile";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceName", instanceName));
			
			return RestServiceHelper.Call<FileData>(url, parameters.ToArray());
		}
		public string GetPortalBaseUrl(AbstractUserContext userContext)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/GetPortalBaseUrl";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			
			return RestServiceHelper.Call<string>(url, parameters.ToArray());
		}
		/// <summary>
		/// StartInstance, StopInstance, RestartInstance and UninstallInstance share this shape.
		/// They identify the instance by instanceId rather than by name, and use the untyped Call,
		/// so nothing is returned to the caller.
		/// </summary>
		public void StartInstance(AbstractUserContext userContext, string instanceId)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/StartInstance";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceId", instanceId));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
		public void StopInstance(AbstractUserContext userContext, string instanceId)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/StopInstance";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceId", instanceId));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
		public void RestartInstance(AbstractUserContext userContext, string instanceId)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/RestartInstance";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceId", instanceId));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
		public void UninstallInstance(AbstractUserContext userContext, string instanceId)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/UninstallInstance";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceId", instanceId));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
		/// <summary>
		/// The status and statistics queries identify the instance by instanceName, unlike the
		/// start and stop calls, which take an id.
		/// </summary>
		public InstanceStatus GetInstanceStatus(AbstractUserContext userContext, string instanceName)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/GetInstanceStatus";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceName", instanceName));
			
			return RestServiceHelper.Call<InstanceStatus>(url, parameters.ToArray());
		}
		public ClientStatistic[] GetInstanceClientStatistics(AbstractUserContext userContext, string instanceName)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/GetInstanceClientStatistics";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceName", instanceName));
			
			return RestServiceHelper.Call<ClientStatistic[]>(url, parameters.ToArray());
		}
		/// <summary>
		/// Relays a sync payload to a named instance on the target server, sending the raw byte
		/// array together with its SyncOptions.
		/// </summary>
		public void SyncObjectToInstance(AbstractUserContext userContext, string instanceName, byte[] data, TorveNor.ServiceLayer.Services.ServerManagement.Sync.SyncOptions options)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/SyncObjectToInstance";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceName", instanceName));
			parameters.Add(new RestParameter("data", data));
			parameters.Add(new RestParameter("options", options));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
		public PlatformServerSettings GetInstancePlatformServerSettings(AbstractUserContext userContext, string instanceName)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/GetInstancePlatformServerSettings";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceName", instanceName));
			
			return RestServiceHelper.Call<PlatformServerSettings>(url, parameters.ToArray());
		}
		/// <summary>
		/// Sends a PlatformServerSettings object under the name "platformServerSettings" for the
		/// named instance, and gets nothing back.
		/// </summary>
		public void SetupPlatformServerToInstance(AbstractUserContext userContext, string instanceName, PlatformServerSettings platformServerSettings)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/SetupPlatformServerToInstance";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceName", instanceName));
			parameters.Add(new RestParameter("platformServerSettings", platformServerSettings));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
		/// <summary>
		/// Sends the DistributedInstanceSettings object under the name "settings" for the named
		/// instance on the target server.
		/// </summary>
		public void DistributeSettingsToInstance(AbstractUserContext userContext, string instanceName, DistributedInstanceSettings settings)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/DistributeSettingsToInstance";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceName", instanceName));
			parameters.Add(new RestParameter("settings", settings));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
		/// <summary>
		/// Sends the constants array exactly as given. No filtering happens at this layer.
		/// </summary>
		public void SetConstants(AbstractUserContext userContext, string instanceName, TorveNor.Design.Flow.SystemConstants.FlowConstant[] constants)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/SetConstants";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceName", instanceName));
			parameters.Add(new RestParameter("constants", constants));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
		public void InstallModuleToInstance(AbstractUserContext userContext, string instanceName, string moduleName)
		{
			string url = ServiceBaseUrl + "/API/InterServerCommunicationService/JS/InstallModuleToInstance";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("instanceName", instanceName));
			parameters.Add(new RestParameter("moduleName", moduleName));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
	}
	/// <summary>
	/// Static entry point for calling a user instance by name. Every operation goes through either
	/// InvokeProxy (no result) or GetFromProxy&lt;T&gt; (with a result). Both apply the same name
	/// check, client lookup and error wrapping.
	/// </summary>
	public static class UserInstanceCommunicationProxy
	{
		static Log log = new Log((typeof(UserInstanceCommunicationProxy)));
		static System.ServiceModel.Channels.IChannelFactory<IUserInstanceCommunicationService> userInstanceFactory;


		/// <summary>
		/// Each wrapper sends a newly created SystemUserContext rather than any caller's context.
		/// </summary>
		internal static InstanceStatus GetInstanceStatus(string instanceName)
		{
			return GetFromProxy(instanceName, (proxy) => proxy.GetInstanceStatus(new SystemUserContext()));
		}

		internal static void SyncObject(string instanceName, byte[] data, SyncOptions options)
		{
			InvokeProxy(instanceName, (proxy) => proxy.SyncObject(new SystemUserContext(), data, options));
		}

		internal static ClientStatistic[] GetClientStatistics(string instanceName)
		{
			return GetFromProxy(instanceName, (proxy) => proxy.GetClientStatistics(new SystemUserContext()));
		}
		internal static void DistributeSettings(string instanceName, DistributedInstanceSettings settings)
		{
			InvokeProxy(instanceName, (proxy) => proxy.DistributeSettings(new SystemUserContext(), settings));			
		}
		internal static void SetupPlatformServer(string instanceName, PlatformServerSettings platformServerSettings)
		{
			InvokeProxy(instanceName, (proxy) => proxy.SetupPlatformServer(new SystemUserContext(), platformServerSettings));
		}
		internal static PlatformServerSettings GetPlatformServerSettings(string instanceName)
		{
			return GetFromProxy(instanceName, (proxy) => proxy.GetPlatformServerSettings(new SystemUserContext()));
		}
		internal static void SetExtraConstants(string instanceName, TorveNor.Design.Flow.SystemConstants.FlowConstant[] constants)
		{
			InvokeProxy(instanceName, (proxy) => proxy.SetExtraConstants(new SystemUserContext(), constants));
		}
		
		internal static void InstallModule(string instanceName, string moduleName)
		{
			InvokeProxy(instanceName, (proxy) => proxy.InstallModule(new SystemUserContext(), moduleName));
		}
		
		/// <summary>
		/// Delegate shapes for the lambdas in the wrappers above: one with no result for
		/// InvokeProxy, and one generic over the result type for GetFromProxy.
		/// </summary>
		private delegate void InvokeProxyMethodDelegate(IUserInstanceCommunicationService proxy);
		private delegate T InvokeProxyMethodWithAnyReturnDelegate<T>(IUserInstanceCommunicationService proxy);
		/// <summary>
		/// A null or empty name throws ArgumentException before any lookup. The client is resolved
		/// outside the try, so an exception from GetUserInstanceProxy propagates unwrapped. Only an
		/// exception thrown by the remote call itself becomes a LoggedException that carries the
		/// instance name and keeps the original as the inner exception.
		/// </summary>
		private static void InvokeProxy(string instanceName, InvokeProxyMethodDelegate invoke)
		{
			if (String.IsNullOrEmpty(instanceName))
			{
				throw new ArgumentException("instanceName");
			}

			IUserInstanceCommunicationService proxy = GetUserInstanceProxy(instanceName);
			try
			{
				invoke(proxy);
			}
			catch (Exception ex)
			{
				throw new LoggedException(String.Format("error calling API on instance '{0}'", instanceName), ex);
			}
		}

		/// <summary>
		/// Follows the same steps as InvokeProxy but returns the call's result. For example,
		/// GetInstanceStatus("inst1") yields the InstanceStatus returned by the client, or a
		/// LoggedException mentioning 'inst1' if that request throws.
		/// </summary>
		private static T GetFromProxy<T>(string instanceName, InvokeProxyMethodWithAnyReturnDelegate<T> invoke)
		{
			if (String.IsNullOrEmpty(instanceName))
			{
				throw new ArgumentException("instanceName");
			}

			IUserInstanceCommunicationService proxy = GetUserInstanceProxy(instanceName);
			try
			{
				return invoke(proxy);
			}
			catch (Exception ex)
			{
				throw new LoggedException(String.Format("error calling API on instance '{0}'", instanceName), ex);
			}
		}
		/// <summary>
		/// Builds a new client for every call from the instance parameters held by Control. With
		/// InstanceBaseUrl "base" and name "inst1", the client's base URL becomes "base/inst1", so
		/// its endpoints resolve to "base/inst1/API/UserInstanceCommunicationService/JS/...". No
		/// client is cached or reused between calls.
		/// </summary>
		private static IUserInstanceCommunicationService GetUserInstanceProxy(string instanceName)
		{
			InstanceParameters sip = Communication.ControlInstanceCommunicationProxy.GetInstanceParameters (instanceName);
			// Missing parameters stop the call with a plain Exception. Because this runs before
			// the try blocks in InvokeProxy and GetFromProxy, the Exception is not turned into a
			// LoggedException.
			if (sip == null)
			{
				throw new Exception("Instance parameters are not fetched from Control");
			}
			return new UserInstanceCommunicationServiceClient(sip.InstanceBaseUrl + "/" + instanceName);
		}
	}

	/// <summary>
	/// Client for the API hosted by one user instance. Unlike the inter-server client, its methods
	/// take no instance name, because the instance is already part of the base URL passed to the
	/// constructor.
	/// </summary>
	public class UserInstanceCommunicationServiceClient : BaseRestService, IUserInstanceCommunicationService
	{
		public UserInstanceCommunicationServiceClient(string baseUrlWithInstanceName) : base(baseUrlWithInstanceName)
		{
		}


		/// <summary>
		/// The proxy's SyncObject wrapper lands here and passes the payload and options through
		/// unchanged.
		/// </summary>
		public void SyncObject(AbstractUserContext userContext, byte[] data, TorveNor.ServiceLayer.Services.ServerManagement.Sync.SyncOptions options)
		{
			string url = ServiceBaseUrl + "/API/UserInstanceCommunicationService/JS/SyncObject";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("data", data));
			parameters.Add(new RestParameter("options", options));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
		/// <summary>
		/// Returns the ClientStatistic array that RestServiceHelper.Call&lt;T&gt; produces from the
		/// instance's reply.
		/// </summary>
		public ClientStatistic[] GetClientStatistics(AbstractUserContext userContext)
		{
			string url = ServiceBaseUrl + "/API/UserInstanceCommunicationService/JS/GetClientStatistics";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			
			return RestServiceHelper.Call<ClientStatistic[]>(url, parameters.ToArray());
		}
		/// <summary>
		/// Receives the settings passed unchanged by the proxy's SetupPlatformServer. Its
		/// result-returning counterpart is GetPlatformServerSettings below.
		/// </summary>
		public void SetupPlatformServer(AbstractUserContext userContext, PlatformServerSettings platformServerSettings)
		{
			string url = ServiceBaseUrl + "/API/UserInstanceCommunicationService/JS/SetupPlatformServer";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("platformServerSettings", platformServerSettings));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
		/// <summary>
		/// Receives the DistributedInstanceSettings that the proxy's DistributeSettings forwards
		/// for this instance.
		/// </summary>
		public void DistributeSettings(AbstractUserContext userContext, DistributedInstanceSettings settings)
		{
			string url = ServiceBaseUrl + "/API/UserInstanceCommunicationService/JS/DistributeSettings";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("settings", settings));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
		public PlatformServerSettings GetPlatformServerSettings(AbstractUserContext userContext)
		{
			string url = ServiceBaseUrl + "/API/UserInstanceCommunicationService/JS/GetPlatformServerSettings";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			
			return RestServiceHelper.Call<PlatformServerSettings>(url, parameters.ToArray());
		}
		/// <summary>
		/// The proxy's SetExtraConstants maps onto this endpoint, which sends the array under the
		/// name "constants".
		/// </summary>
		public void SetExtraConstants(AbstractUserContext userContext, TorveNor.Design.Flow.SystemConstants.FlowConstant[] constants)
		{
			string url = ServiceBaseUrl + "/API/UserInstanceCommunicationService/JS/SetExtraConstants";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("constants", constants));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
		/// <summary>
		/// Called through GetFromProxy, so a failure here reaches the proxy's caller as a
		/// LoggedException naming the instance.
		/// </summary>
		public InstanceStatus GetInstanceStatus(AbstractUserContext userContext)
		{
			string url = ServiceBaseUrl + "/API/UserInstanceCommunicationService/JS/GetInstanceStatus";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			
			return RestServiceHelper.Call<InstanceStatus>(url, parameters.ToArray());
		}
		/// <summary>
		/// Asks the instance to install the named module. The untyped Call returns nothing, so
		/// success is known only by the absence of an exception.
		/// </summary>
		public void InstallModule(AbstractUserContext userContext, string moduleName)
		{
			string url = ServiceBaseUrl + "/API/UserInstanceCommunicationService/JS/InstallModule";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userContext", userContext));
			parameters.Add(new RestParameter("moduleName", moduleName));
			
			 RestServiceHelper.Call(url, parameters.ToArray());
		}
	}
}
