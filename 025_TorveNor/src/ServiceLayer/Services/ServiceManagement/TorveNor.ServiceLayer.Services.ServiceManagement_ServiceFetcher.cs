namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    using System;
    using System.Collections.Generic;
    using TorveNor;
    using TorveNor.Net;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.Service;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services;
    using TorveNor.Design.Form;
    using TorveNor.Data.ORMapper;
    using TorveNor.Data.Messaging;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using System.Xml.Serialization;


    /// <summary>
    /// Generated client for the service server: 'ServiceFetcher'.
    /// </summary>
    public class ServiceFetcherClient
    {
        /// <summary>
        /// Gets or sets the URL of the service.
        /// </summary>
        /// <value>The URL.</value>
        public virtual string Url { get; set; }

        /// <summary>
        /// Gets or sets the binding.
        /// </summary>
        /// <value>The binding.</value>
        public virtual System.ServiceModel.Channels.Binding Binding { get; set; }

        /// <summary>
        /// Make call to: 'GetDLLList'
        /// </summary>
        public virtual TorveNor.Data.DataTypes.FileInfoData[] GetDLLList(InstallType typeOfInstall)
        {
            string apiName = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "GetDLLList");
            DateTime startTime = DateUtilities.Now();

            try
            {
                log.Debug("[CLIENT] [GetDLLList] calling");

                ClientsProfiler.CallingApi(apiName);
                var callInfo = new WCFCallInfo();
                callInfo.ServiceUrl = Url ?? ServiceClientFactory.BaseUrl + "ServiceFetcher";
                callInfo.MethodName = "GetDLLList";
                callInfo.ReturnType = typeof(TorveNor.Data.DataTypes.FileInfoData[] );
                var paramInfos = new List<WCFCallParameterInfo>();
                {
                    var paramInfo = new WCFCallParameterInfo("typeOfInstall", typeof(InstallType), typeOfInstall);
                    paramInfos.Add(paramInfo);
                }
                callInfo.ParameterInfos = paramInfos.ToArray();
                var resultValue = (TorveNor.Data.DataTypes.FileInfoData[] )WCFCallHelper.MakeWCFCall(callInfo);
                return resultValue;
            }
            catch (Exception ex)
            {
                log.Error(ex, "[CLIENT] [GetDLLList] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [GetDLLList] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds, 2).ToString() + "s");
                ClientsProfiler.Done(apiName);
            }
        }

        /// <summary>
        /// Make call to: 'GetDLL'
        /// </summary>
        public virtual TorveNor.Data.DataTypes.FileData GetDLL(string name, InstallType typeOfInstall)
        {
            string apiName = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "GetDLL");
            DateTime startTime = DateUtilities.Now();

            try
            {
                log.Debug("[CLIENT] [GetDLL] calling");

                ClientsProfiler.CallingApi(apiName);
                var callInfo = new WCFCallInfo();
                callInfo.ServiceUrl = Url ?? ServiceClientFactory.BaseUrl + "ServiceFetcher";
                callInfo.MethodName = "GetDLL";
                callInfo.ReturnType = typeof(TorveNor.Data.DataTypes.FileData);
                var paramInfos = new List<WCFCallParameterInfo>();
                {
                    var paramInfo = new WCFCallParameterInfo("name", typeof(string), name);
                    paramInfos.Add(paramInfo);
                    var paramInfo1 = new WCFCallParameterInfo("typeOfInstall", typeof(InstallType), typeOfInstall);
                    paramInfos.Add(paramInfo1);
                }
                callInfo.ParameterInfos = paramInfos.ToArray();
                var resultValue = (TorveNor.Data.DataTypes.FileData)WCFCallHelper.MakeWCFCall(callInfo);
                return resultValue;
            }
            catch (Exception ex)
            {
                log.Error(ex, "[CLIENT] [GetDLL] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [GetDLL] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds, 2).ToString() + "s");
                ClientsProfiler.Done(apiName);
            }
        }

        /// <summary>
        /// Make call to: 'GetBindingDefinition'
        /// </summary>
        public virtual BindingDefinition GetBindingDefinition(BindingType bindingType)
        {
            string apiName = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "GetBindingDefinition");
            DateTime startTime = DateUtilities.Now();

            try
            {
                log.Debug("[CLIENT] [GetBindingDefinition] calling");

                ClientsProfiler.CallingApi(apiName);
                var callInfo = new WCFCallInfo();
                callInfo.ServiceUrl = Url ?? ServiceClientFactory.BaseUrl + "ServiceFetcher";
                callInfo.MethodName = "GetBindingDefinition";
                callInfo.ReturnType = typeof(BindingDefinition);
                var paramInfos = new List<WCFCallParameterInfo>();
                {
                    var paramInfo = new WCFCallParameterInfo("bindingType", typeof(BindingType), bindingType);
                    paramInfos.Add(paramInfo);
                }
                callInfo.ParameterInfos = paramInfos.ToArray();
                var resultValue = (BindingDefinition)WCFCallHelper.MakeWCFCall(callInfo);
                return resultValue;
            }
            catch (Exception ex)
            {
                log.Error(ex, "[CLIENT] [GetBindingDefinition] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [GetBindingDefinition] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds, 2).ToString() + "s");
                ClientsProfiler.Done(apiName);
            }
        }

        /// <summary>
        /// Make call to: 'GetServiceUrl'
        /// </summary>
        public virtual string GetServiceUrl(string ServiceContractName, string host, BindingType bindingType)
        {
            string apiName = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "GetServiceUrl");
            DateTime startTime = DateUtilities.Now();

            try
            {
                log.Debug("[CLIENT] [GetServiceUrl] calling");

                ClientsProfiler.CallingApi(apiName);
                var callInfo = new WCFCallInfo();
                callInfo.ServiceUrl = Url ?? ServiceClientFactory.BaseUrl + "ServiceFetcher";
                callInfo.MethodName = "GetServiceUrl";
                callInfo.ReturnType = typeof(string);
                var paramInfos = new List<WCFCallParameterInfo>();
                {
                    var paramInfo = new WCFCallParameterInfo("ServiceContractName", typeof(string), ServiceContractName);
                    paramInfos.Add(paramInfo);
                    var paramInfo1 = new WCFCallParameterInfo("host", typeof(string), host);
                    paramInfos.Add(paramInfo1);
                    var paramInfo2 = new WCFCallParameterInfo("bindingType", typeof(BindingType), bindingType);
                    paramInfos.Add(paramInfo2);
                }
                callInfo.ParameterInfos = paramInfos.ToArray();
                var resultValue = (string)WCFCallHelper.MakeWCFCall(callInfo);
                return resultValue;
            }
            catch (Exception ex)
            {
                log.Error(ex, "[CLIENT] [GetServiceUrl] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [GetServiceUrl] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds, 2).ToString() + "s");
                ClientsProfiler.Done(apiName);
            }
        }

        /// <summary>
        /// Make call to: 'GetAllServices'
        /// </summary>
        public virtual InstalledService[] GetAllServices()
        {
            string apiName = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "GetAllServices");
            DateTime startTime = DateUtilities.Now();

            try
            {
                log.Debug("[CLIENT] [GetAllServices] calling");

                ClientsProfiler.CallingApi(apiName);
                var callInfo = new WCFCallInfo();
                callInfo.ServiceUrl = Url ?? ServiceClientFactory.BaseUrl + "ServiceFetcher";
                callInfo.MethodName = "GetAllServices";
                callInfo.ReturnType = typeof(InstalledService[] );
                var paramInfos = new List<WCFCallParameterInfo>();
                callInfo.ParameterInfos = paramInfos.ToArray();
                var resultValue = (InstalledService[] )WCFCallHelper.MakeWCFCall(callInfo);
                return resultValue;
            }
            catch (Exception ex)
            {
                log.Error(ex, "[CLIENT] [GetAllServices] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [GetAllServices] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds, 2).ToString() + "s");
                ClientsProfiler.Done(apiName);
            }
        }

        /// <summary>
        /// Make call to: 'GetProxyInfo'
        /// </summary>
        public virtual ProxyInfo GetProxyInfo(string portalUrl, BindingType bindingType)
        {
            string apiName = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "GetProxyInfo");
            DateTime startTime = DateUtilities.Now();

            try
            {
                log.Debug("[CLIENT] [GetProxyInfo] calling");

                ClientsProfiler.CallingApi(apiName);
                var callInfo = new WCFCallInfo();
                callInfo.ServiceUrl = Url ?? ServiceClientFactory.BaseUrl + "ServiceFetcher";
                callInfo.MethodName = "GetProxyInfo";
                callInfo.ReturnType = typeof(ProxyInfo);
                var paramInfos = new List<WCFCallParameterInfo>();
                {
                    var paramInfo = new WCFCallParameterInfo("portalUrl", typeof(string), portalUrl);
                    paramInfos.Add(paramInfo);
                    var paramInfo1 = new WCFCallParameterInfo("bindingType", typeof(BindingType), bindingType);
                    paramInfos.Add(paramInfo1);
                }
                callInfo.ParameterInfos = paramInfos.ToArray();
                var resultValue = (ProxyInfo)WCFCallHelper.MakeWCFCall(callInfo);
                return resultValue;
            }
            catch (Exception ex)
            {
                log.Error(ex, "[CLIENT] [GetProxyInfo] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [GetProxyInfo] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds, 2).ToString() + "s");
                ClientsProfiler.Done(apiName);
            }
        }

        /// <summary>
        /// Make call to: 'Warmup'
        /// </summary>
        public virtual void Warmup()
        {
            string apiName = ClientsProfiler.CreateApiCall("TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher", "Warmup");
            DateTime startTime = DateUtilities.Now();

            try
            {
                log.Debug("[CLIENT] [Warmup] calling");

                ClientsProfiler.CallingApi(apiName);
                var callInfo = new WCFCallInfo();
                callInfo.ServiceUrl = Url ?? ServiceClientFactory.BaseUrl + "ServiceFetcher";
                callInfo.MethodName = "Warmup";
                var paramInfos = new List<WCFCallParameterInfo>();
                callInfo.ParameterInfos = paramInfos.ToArray();
                WCFCallHelper.MakeWCFCall(callInfo);
            }
            catch (Exception ex)
            {
                log.Error(ex, "[CLIENT] [Warmup] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [Warmup] [END] : " + Math.Round((DateUtilities.Now() - startTime).TotalSeconds, 2).ToString() + "s");
                ClientsProfiler.Done(apiName);
            }
        }

        private Log log = new Log("ServiceFetcherClient");

        private System.ServiceModel.Channels.Binding binding;
    }


    /// <summary>
    /// Generated class for the WCF Service: 'ServiceFetcher'.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ServiceFetcherWCFClient : System.ServiceModel.ClientBase<IServiceFetcher>, IServiceFetcher
    {

        // Endpoints come from a binding and an address: the client has no configuration file to
        // name an endpoint configuration from.
        public ServiceFetcherWCFClient() 
        {
        }

        public ServiceFetcherWCFClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Make call to: 'GetDLLList'
        /// </summary>
        public TorveNor.Data.DataTypes.FileInfoData[] GetDLLList(InstallType typeOfInstall)
        {
            return Channel.GetDLLList(typeOfInstall);
        }

        /// <summary>
        /// Make call to: 'GetDLL'
        /// </summary>
        public TorveNor.Data.DataTypes.FileData GetDLL(string name, InstallType typeOfInstall)
        {
            return Channel.GetDLL(name, typeOfInstall);
        }

        /// <summary>
        /// Make call to: 'GetBindingDefinition'
        /// </summary>
        public BindingDefinition GetBindingDefinition(BindingType bindingType)
        {
            return Channel.GetBindingDefinition(bindingType);
        }

        /// <summary>
        /// Make call to: 'GetServiceUrl'
        /// </summary>
        public string GetServiceUrl(string ServiceContractName, string host, BindingType bindingType)
        {
            return Channel.GetServiceUrl(ServiceContractName, host, bindingType);
        }

        /// <summary>
        /// Make call to: 'GetAllServices'
        /// </summary>
        public InstalledService[] GetAllServices()
        {
            return Channel.GetAllServices();
        }

        /// <summary>
        /// Make call to: 'GetProxyInfo'
        /// </summary>
        public ProxyInfo GetProxyInfo(string portalUrl, BindingType bindingType)
        {
            return Channel.GetProxyInfo(portalUrl, bindingType);
        }

        /// <summary>
        /// Make call to: 'Warmup'
        /// </summary>
        public void Warmup()
        {
            Channel.Warmup();
        }
    }
}
