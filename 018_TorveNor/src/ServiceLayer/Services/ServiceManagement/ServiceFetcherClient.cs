/*
 * Calls remote operations by describing each one as a WCFCallInfo (endpoint URL, operation name,
 * expected return type, named and typed arguments) and handing it to WCFCallHelper.MakeWCFCall,
 * then casting the returned object. Every method follows the same sequence: it registers a
 * profiler entry, resolves the endpoint, starts a timer, makes the call, logs and rethrows on
 * failure, and finally logs the elapsed seconds and closes the profiler entry. Url and Binding are
 * the only instance state the methods share. They are read again on each call, so changing them
 * affects later calls.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;

using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Security;
using TorveNor.Data.DataTypes;

using TorveNor.ServiceLayer.Services.ServiceManagement;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
	public  class ServiceFetcherClient 
	{
		/// <summary>
		/// Each client instance creates its own logger. All messages it writes carry the method
		/// name in brackets, so the start, error and end lines of one call can be matched.
		/// </summary>
		Log log = new Log("ServiceFetcherClient");
		
		private System.String url;
		/// <summary>
		/// When this is null, each method targets ServiceClientFactory.BaseUrl with
		/// "ServiceFetcher" appended directly. No separator is inserted, so BaseUrl has to end with
		/// one itself.
		/// </summary>
		public virtual System.String Url { get { return url; } set { url = value; } }


		private System.ServiceModel.Channels.Binding binding;
		/// <summary>
		/// When this is null, each method reads ServiceClientFactory.Binding into its local
		/// bindingUsed at call time.
		/// </summary>
		public virtual System.ServiceModel.Channels.Binding Binding { get { return binding; } set { binding = value; } }



		/// <summary>
		/// Sends typeOfInstall as the only argument and casts the reply to FileInfoData[]. A null
		/// reply passes through the cast as null. A reply of another type throws
		/// InvalidCastException, which is logged and rethrown like any other failure.
		/// </summary>
		public virtual TorveNor.Data.DataTypes.FileInfoData[] GetDLLList (TorveNor.ServiceLayer.Services.ServiceManagement.InstallType typeOfInstall)
		{
			// The profiler entry is created before the try block so that the finally block always
			// has a handle to pass to Done, even when CallingApi or the call itself throws.
			string profileApiCallInfo = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "GetDLLList");
			var bindingUsed = Binding ?? TorveNor.SL.ServiceClientFactory.Binding;
			// The + binds tighter than ??, so the expression reads as Url ?? (BaseUrl +
			// "ServiceFetcher"). A set Url is therefore used exactly as given, with nothing
			// appended.
			var urlUsed = Url ?? TorveNor.SL.ServiceClientFactory.BaseUrl + "ServiceFetcher";
			// The timer starts outside the try block so the logged duration covers failed calls
			// too, including the time until the exception surfaces.
			DateTime startTime = DateUtilities.Now();
			try
			{
				log.Debug("[CLIENT] [GetDLLList] calling");
				ClientsProfiler.CallingApi(profileApiCallInfo);
				
				var wcfInfo = new TorveNor.SL.WCFCallInfo();
				wcfInfo.ServiceUrl = urlUsed;
				wcfInfo.MethodName = "GetDLLList";
				wcfInfo.ReturnType = typeof(TorveNor.Data.DataTypes.FileInfoData[]);
				
				var paramList = new List<TorveNor.SL.WCFCallParameterInfo>();
				// The declared type is taken from the method signature rather than from the value,
				// so the operation's parameter type is stated explicitly whatever value is passed.
				var param_typeOfInstall = new TorveNor.SL.WCFCallParameterInfo("typeOfInstall", typeof(TorveNor.ServiceLayer.Services.ServiceManagement.InstallType), typeOfInstall);
				paramList.Add(param_typeOfInstall);
				
				wcfInfo.ParameterInfos = paramList.ToArray();
				// The helper returns object, and this cast supplies the static type. It must agree
				// with the ReturnType set above.
				return (TorveNor.Data.DataTypes.FileInfoData[])TorveNor.SL.WCFCallHelper.MakeWCFCall( wcfInfo );
			}
			catch (Exception ex)
			{
				log.Error(ex, "[CLIENT] [GetDLLList] error calling");
				// A bare throw rethrows the original exception with its stack trace intact. The
				// caller sees the same exception that was logged.
				throw;
			}
			finally
			{
				// The finally block runs after both success and failure. The duration is rounded
				// to two decimals, so an elapsed time of 1.23456 seconds is logged as "1.23s".
				log.Debug("[CLIENT] [GetDLLList] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds,2) + "s");
				ClientsProfiler.Done(profileApiCallInfo);
			}
		}


		/// <summary>
		/// Sends name and typeOfInstall in that order and casts the reply to FileData. It uses the
		/// same endpoint resolution and logging steps as GetDLLList.
		/// </summary>
		public virtual TorveNor.Data.DataTypes.FileData GetDLL (System.String name, TorveNor.ServiceLayer.Services.ServiceManagement.InstallType typeOfInstall)
		{
			string profileApiCallInfo = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "GetDLL");
			var bindingUsed = Binding ?? TorveNor.SL.ServiceClientFactory.Binding;
			var urlUsed = Url ?? TorveNor.SL.ServiceClientFactory.BaseUrl + "ServiceFetcher";
			DateTime startTime = DateUtilities.Now();
			try
			{
				log.Debug("[CLIENT] [GetDLL] calling");
				ClientsProfiler.CallingApi(profileApiCallInfo);
				
				var wcfInfo = new TorveNor.SL.WCFCallInfo();
				wcfInfo.ServiceUrl = urlUsed;
				wcfInfo.MethodName = "GetDLL";
				wcfInfo.ReturnType = typeof(TorveNor.Data.DataTypes.FileData);
				// Of the methods here, only GetDLL asks for a compressed reply.
				wcfInfo.CompressReply = true;

				
				var paramList = new List<TorveNor.SL.WCFCallParameterInfo>();
				var param_name = new TorveNor.SL.WCFCallParameterInfo("name", typeof(System.String), name);
				paramList.Add(param_name);
				var param_typeOfInstall = new TorveNor.SL.WCFCallParameterInfo("typeOfInstall", typeof(TorveNor.ServiceLayer.Services.ServiceManagement.InstallType), typeOfInstall);
				paramList.Add(param_typeOfInstall);
				
				wcfInfo.ParameterInfos = paramList.ToArray();
				return (TorveNor.Data.DataTypes.FileData)TorveNor.SL.WCFCallHelper.MakeWCFCall( wcfInfo );
			}
			catch (Exception ex)
			{
				log.Error(ex, "[CLIENT] [GetDLL] error calling");
				throw;
			}
			finally
			{
				log.Debug("[CLIENT] [GetDLL] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds,2) + "s");
				ClientsProfiler.Done(profileApiCallInfo);
			}
		}


		/// <summary>
		/// Sends a single bindingType argument and casts the reply to BindingDefinition. The object
		/// returned may be a subtype such as WSHttpBindingDefinition.
		/// </summary>
		public virtual TorveNor.ServiceLayer.Services.ServiceManagement.BindingDefinition GetBindingDefinition (TorveNor.ServiceLayer.Services.ServiceManagement.BindingType bindingType)
		{
			string profileApiCallInfo = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "GetBindingDefinition");
			var bindingUsed = Binding ?? TorveNor.SL.ServiceClientFactory.Binding;
			var urlUsed = Url ?? TorveNor.SL.ServiceClientFactory.BaseUrl + "ServiceFetcher";
			DateTime startTime = DateUtilities.Now();
			try
			{
				log.Debug("[CLIENT] [GetBindingDefinition] calling");
				ClientsProfiler.CallingApi(profileApiCallInfo);
				
				var wcfInfo = new TorveNor.SL.WCFCallInfo();
				wcfInfo.ServiceUrl = urlUsed;
				wcfInfo.MethodName = "GetBindingDefinition";
				wcfInfo.ReturnType = typeof(TorveNor.ServiceLayer.Services.ServiceManagement.BindingDefinition);
				
				var paramList = new List<TorveNor.SL.WCFCallParameterInfo>();
				var param_bindingType = new TorveNor.SL.WCFCallParameterInfo("bindingType", typeof(TorveNor.ServiceLayer.Services.ServiceManagement.BindingType), bindingType);
				paramList.Add(param_bindingType);
				
				wcfInfo.ParameterInfos = paramList.ToArray();
				return (TorveNor.ServiceLayer.Services.ServiceManagement.BindingDefinition)TorveNor.SL.WCFCallHelper.MakeWCFCall( wcfInfo );
			}
			catch (Exception ex)
			{
				log.Error(ex, "[CLIENT] [GetBindingDefinition] error calling");
				throw;
			}
			finally
			{
				log.Debug("[CLIENT] [GetBindingDefinition] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds,2) + "s");
				ClientsProfiler.Done(profileApiCallInfo);
			}
		}


		/// <summary>
		/// Passes three arguments in signature order: ServiceContractName, host, bindingType. The
		/// string reply is returned as is, and may be null.
		/// </summary>
		public virtual System.String GetServiceUrl (System.String ServiceContractName, System.String host, TorveNor.ServiceLayer.Services.ServiceManagement.BindingType bindingType)
		{
			string profileApiCallInfo = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "GetServiceUrl");
			var bindingUsed = Binding ?? TorveNor.SL.ServiceClientFactory.Binding;
			var urlUsed = Url ?? TorveNor.SL.ServiceClientFactory.BaseUrl + "ServiceFetcher";
			DateTime startTime = DateUtilities.Now();
			try
			{
				log.Debug("[CLIENT] [GetServiceUrl] calling");
				ClientsProfiler.CallingApi(profileApiCallInfo);
				
				var wcfInfo = new TorveNor.SL.WCFCallInfo();
				wcfInfo.ServiceUrl = urlUsed;
				wcfInfo.MethodName = "GetServiceUrl";
				wcfInfo.ReturnType = typeof(System.String);
				
				var paramList = new List<TorveNor.SL.WCFCallParameterInfo>();
				var param_ServiceContractName = new TorveNor.SL.WCFCallParameterInfo("ServiceContractName", typeof(System.String), ServiceContractName);
				paramList.Add(param_ServiceContractName);
				var param_host = new TorveNor.SL.WCFCallParameterInfo("host", typeof(System.String), host);
				paramList.Add(param_host);
				var param_bindingType = new TorveNor.SL.WCFCallParameterInfo("bindingType", typeof(TorveNor.ServiceLayer.Services.ServiceManagement.BindingType), bindingType);
				paramList.Add(param_bindingType);
				
				wcfInfo.ParameterInfos = paramList.ToArray();
				return (System.String)TorveNor.SL.WCFCallHelper.MakeWCFCall( wcfInfo );
			}
			catch (Exception ex)
			{
				log.Error(ex, "[CLIENT] [GetServiceUrl] error calling");
				throw;
			}
			finally
			{
				log.Debug("[CLIENT] [GetServiceUrl] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds,2) + "s");
				ClientsProfiler.Done(profileApiCallInfo);
			}
		}


		/// <summary>
		/// This operation takes no arguments, but the ParameterInfos array is still built from an
		/// empty list.
		/// </summary>
		public virtual TorveNor.ServiceLayer.Services.ServiceManagement.InstalledService[] GetAllServices ()
		{
			string profileApiCallInfo = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "GetAllServices");
			var bindingUsed = Binding ?? TorveNor.SL.ServiceClientFactory.Binding;
			var urlUsed = Url ?? TorveNor.SL.ServiceClientFactory.BaseUrl + "ServiceFetcher";
			DateTime startTime = DateUtilities.Now();
			try
			{
				log.Debug("[CLIENT] [GetAllServices] calling");
				ClientsProfiler.CallingApi(profileApiCallInfo);
				
				var wcfInfo = new TorveNor.SL.WCFCallInfo();
				wcfInfo.ServiceUrl = urlUsed;
				wcfInfo.MethodName = "GetAllServices";
				wcfInfo.ReturnType = typeof(TorveNor.ServiceLayer.Services.ServiceManagement.InstalledService[]);
				

				var paramList = new List<TorveNor.SL.WCFCallParameterInfo>();
				
				// ToArray on an empty list yields a zero-length array, so ParameterInfos is empty
				// rather than null.
				wcfInfo.ParameterInfos = paramList.ToArray();
				return (TorveNor.ServiceLayer.Services.ServiceManagement.InstalledService[])TorveNor.SL.WCFCallHelper.MakeWCFCall( wcfInfo );
			}
			catch (Exception ex)
			{
				log.Error(ex, "[CLIENT] [GetAllServices] error calling");
				throw;
			}
			finally
			{
				log.Debug("[CLIENT] [GetAllServices] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds,2) + "s");
				ClientsProfiler.Done(profileApiCallInfo);
			}
		}


		/// <summary>
		/// Sends portalUrl and bindingType and casts the reply to ProxyInfo.
		/// </summary>
		public virtual TorveNor.ServiceLayer.Services.ServiceManagement.ProxyInfo GetProxyInfo (System.String portalUrl, TorveNor.ServiceLayer.Services.ServiceManagement.BindingType bindingType)
		{
			string profileApiCallInfo = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "GetProxyInfo");
			var bindingUsed = Binding ?? TorveNor.SL.ServiceClientFactory.Binding;
			var urlUsed = Url ?? TorveNor.SL.ServiceClientFactory.BaseUrl + "ServiceFetcher";
			DateTime startTime = DateUtilities.Now();
			try
			{
				log.Debug("[CLIENT] [GetProxyInfo] calling");
				ClientsProfiler.CallingApi(profileApiCallInfo);
				
				var wcfInfo = new TorveNor.SL.WCFCallInfo();
				wcfInfo.ServiceUrl = urlUsed;
				wcfInfo.MethodName = "GetProxyInfo";
				wcfInfo.ReturnType = typeof(TorveNor.ServiceLayer.Services.ServiceManagement.ProxyInfo);
				
				var paramList = new List<TorveNor.SL.WCFCallParameterInfo>();
				var param_portalUrl = new TorveNor.SL.WCFCallParameterInfo("portalUrl", typeof(System.String), portalUrl);
				paramList.Add(param_portalUrl);
				var param_bindingType = new TorveNor.SL.WCFCallParameterInfo("bindingType", typeof(TorveNor.ServiceLayer.Services.ServiceManagement.BindingType), bindingType);
				paramList.Add(param_bindingType);
				
				wcfInfo.ParameterInfos = paramList.ToArray();
				return (TorveNor.ServiceLayer.Services.ServiceManagement.ProxyInfo)TorveNor.SL.WCFCallHelper.MakeWCFCall( wcfInfo );
			}
			catch (Exception ex)
			{
				log.Error(ex, "[CLIENT] [GetProxyInfo] error calling");
				throw;
			}
			finally
			{
				log.Debug("[CLIENT] [GetProxyInfo] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds,2) + "s");
				ClientsProfiler.Done(profileApiCallInfo);
			}
		}


		/// <summary>
		/// Warmup has no arguments and no result. It goes through the same profiling, logging and
		/// error path as the other methods, so its round-trip time is logged.
		/// </summary>
		public virtual void Warmup ()
		{
			string profileApiCallInfo = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "Warmup");
			var bindingUsed = Binding ?? TorveNor.SL.ServiceClientFactory.Binding;
			var urlUsed = Url ?? TorveNor.SL.ServiceClientFactory.BaseUrl + "ServiceFetcher";
			DateTime startTime = DateUtilities.Now();
			try
			{
				log.Debug("[CLIENT] [Warmup] calling");
				ClientsProfiler.CallingApi(profileApiCallInfo);
				
				var wcfInfo = new TorveNor.SL.WCFCallInfo();
				wcfInfo.ServiceUrl = urlUsed;
				// Warmup is the only method that leaves ReturnType unset, because nothing is read
				// from the reply.
				wcfInfo.MethodName = "Warmup";
				

				var paramList = new List<TorveNor.SL.WCFCallParameterInfo>();
				
				wcfInfo.ParameterInfos = paramList.ToArray();
				// The helper's return value is discarded. Only an exception reaches the caller.
				TorveNor.SL.WCFCallHelper.MakeWCFCall( wcfInfo );
				return ;
			}
			catch (Exception ex)
			{
				log.Error(ex, "[CLIENT] [Warmup] error calling");
				throw;
			}
			finally
			{
				log.Debug("[CLIENT] [Warmup] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds,2) + "s");
				ClientsProfiler.Done(profileApiCallInfo);
			}
		}


	}
}
