using System;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher")]
    public interface IServiceFetcher
    {
        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IServiceFetcher/GetDLLList", ReplyAction = "http://tempuri.org/IServiceFetcher/GetDLLListResponse")]
        [FaultContract(typeof(FrameworkFault), Action = "http://tempuri.org/FrameworkFaultAction", Name = "FrameworkFault", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities")]
        IAsyncResult BeginGetDLLList(InstallType typeOfInstall, AsyncCallback callback, object asyncState);

        FileInfoData[] EndGetDLLList(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IServiceFetcher/GetDLL", ReplyAction = "http://tempuri.org/IServiceFetcher/GetDLLResponse")]
        [FaultContract(typeof(FrameworkFault), Action = "http://tempuri.org/FrameworkFaultAction", Name = "FrameworkFault", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities")]
        IAsyncResult BeginGetDLL(string name, InstallType typeOfInstall, AsyncCallback callback, object asyncState);

        FileData EndGetDLL(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IServiceFetcher/GetBindingDefinition", ReplyAction = "http://tempuri.org/IServiceFetcher/GetBindingDefinitionResponse")]
        [FaultContract(typeof(FrameworkFault), Action = "http://tempuri.org/FrameworkFaultAction", Name = "FrameworkFault", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities")]
        IAsyncResult BeginGetBindingDefinition(BindingType bindingType, AsyncCallback callback, object asyncState);

        BindingDefinition EndGetBindingDefinition(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IServiceFetcher/GetServiceUrl", ReplyAction = "http://tempuri.org/IServiceFetcher/GetServiceUrlResponse")]
        [FaultContract(typeof(FrameworkFault), Action = "http://tempuri.org/FrameworkFaultAction", Name = "FrameworkFault", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities")]
        IAsyncResult BeginGetServiceUrl(string ServiceContractName, string host, BindingType bindingType, AsyncCallback callback, object asyncState);

        string EndGetServiceUrl(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IServiceFetcher/GetAllServices", ReplyAction = "http://tempuri.org/IServiceFetcher/GetAllServicesResponse")]
        [FaultContract(typeof(FrameworkFault), Action = "http://tempuri.org/FrameworkFaultAction", Name = "FrameworkFault", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities")]
        IAsyncResult BeginGetAllServices(AsyncCallback callback, object asyncState);

        InstalledService[] EndGetAllServices(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IServiceFetcher/GetProxyInfo", ReplyAction = "http://tempuri.org/IServiceFetcher/GetProxyInfoResponse")]
        [FaultContract(typeof(FrameworkFault), Action = "http://tempuri.org/FrameworkFaultAction", Name = "FrameworkFault", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities")]
        IAsyncResult BeginGetProxyInfo(string portalUrl, BindingType bindingType, AsyncCallback callback, object asyncState);

        ProxyInfo EndGetProxyInfo(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IServiceFetcher/Warmup", ReplyAction = "http://tempuri.org/IServiceFetcher/WarmupResponse")]
        [FaultContract(typeof(FrameworkFault), Action = "http://tempuri.org/FrameworkFaultAction", Name = "FrameworkFault", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities")]
        IAsyncResult BeginWarmup(AsyncCallback callback, object asyncState);

        void EndWarmup(IAsyncResult result);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "InstallType", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.ServiceManagement")]
    public enum InstallType
    {
        [EnumMember]
        Service = 0,
        [EnumMember]
        WebLibrary = 2,
        [EnumMember]
        WebPages = 3,
        [EnumMember]
        SilverLightLibrary = 4,
        [EnumMember]
        CliLibrary = 5,
	    [EnumMember]
        AgentLibrary = 6,
        [EnumMember]
        JSProxies = 9,
        [EnumMember]
        DotNetFramework = 7,
        [EnumMember]
        SilverlightFramework = 8
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "BindingType", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.ServiceManagement")]
    public enum BindingType
    {
        [EnumMember]
        NetTCP,
        [EnumMember]
        NetNamedPipe,
        [EnumMember]
        BasicHTTPS,
        [EnumMember]
        BasicHTTP,
        [EnumMember]
        WSHTTPS,
        [EnumMember]
        WSHTTP,
        [EnumMember]
        WebHTTP
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "BasicHttpSecurityType", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.ServiceManagement")]
    public enum BasicHttpSecurityType
    {
        [EnumMember]
        None,
        [EnumMember]
        Transport,
        [EnumMember]
        Message,
        [EnumMember]
        TransportWithMessageCredential,
        [EnumMember]
        TransportCredentialOnly,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "SecurityType", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.ServiceManagement")]
    public  enum SecurityType
    {
        [EnumMember]
        None,
        [EnumMember]
        Transport,
        [EnumMember]
        Message,
        [EnumMember]
        TransportWithMessageCredential
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "NetNamedPipeSecurityType", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.ServiceManagement")]
    public enum NetNamedPipeSecurityType
    {
        [EnumMember]
        None,
        [EnumMember]
        Transport,
    }
}
