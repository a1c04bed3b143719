namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    using System;
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Runtime.Serialization;
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="InstallType", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.ServiceManagement")]
    public enum InstallType
    {
        [EnumMember()]
        Service = 0,
        [EnumMember()]
        WebLibrary = 2,
        [EnumMember()]
        WebPages = 3,
        [EnumMember()]
        SilverLightLibrary = 4,
        [EnumMember()]
        CliLibrary = 5,
        [EnumMember()]
        AgentLibrary = 6,
        [EnumMember()]
        JSProxies = 9,
        [EnumMember()]
        DotNetFramework = 7,
        [EnumMember()]
        SilverlightFramework = 8
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="SecurityType", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.S" +
        "erviceManagement")]
    public enum SecurityType
    {
        [EnumMember()]
        None = 0,
        [EnumMember()]
        Transport = 1,
        [EnumMember()]
        Message = 2,
        [EnumMember()]
        TransportWithMessageCredential = 3,
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="TorveNor.ServiceLayer.Services.ServiceManagement.IServiceFetcher")]
    public interface IServiceFetcher
    {
        
        [OperationContractAttribute(Action="http://tempuri.org/IServiceFetcher/GetDLLList", ReplyAction="http://tempuri.org/IServiceFetcher/GetDLLListResponse")]
        [FaultContract(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilitie" +
            "s")]
        TorveNor.Data.DataTypes.FileInfoData[] GetDLLList(TorveNor.ServiceLayer.Services.ServiceManagement.InstallType typeOfInstall);
        
        [OperationContractAttribute(Action="http://tempuri.org/IServiceFetcher/GetDLL", ReplyAction="http://tempuri.org/IServiceFetcher/GetDLLResponse")]
        [FaultContract(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilitie" +
            "s")]
        TorveNor.Data.DataTypes.FileData GetDLL(string name, TorveNor.ServiceLayer.Services.ServiceManagement.InstallType typeOfInstall);
        
        [OperationContractAttribute(Action="http://tempuri.org/IServiceFetcher/GetBindingDefinition", ReplyAction="http://tempuri.org/IServiceFetcher/GetBindingDefinitionResponse")]
        [FaultContract(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilitie" +
            "s")]
        TorveNor.ServiceLayer.Services.ServiceManagement.BindingDefinition GetBindingDefinition(TorveNor.ServiceLayer.Services.ServiceManagement.BindingType bindingType);
        
        [OperationContractAttribute(Action="http://tempuri.org/IServiceFetcher/GetServiceUrl", ReplyAction="http://tempuri.org/IServiceFetcher/GetServiceUrlResponse")]
        [FaultContract(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilitie" +
            "s")]
        string GetServiceUrl(string ServiceContractName, string host, TorveNor.ServiceLayer.Services.ServiceManagement.BindingType bindingType);
        
        [OperationContractAttribute(Action="http://tempuri.org/IServiceFetcher/GetAllServices", ReplyAction="http://tempuri.org/IServiceFetcher/GetAllServicesResponse")]
        [FaultContract(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilitie" +
            "s")]
        TorveNor.ServiceLayer.Services.ServiceManagement.InstalledService[] GetAllServices();
        
        [OperationContractAttribute(Action="http://tempuri.org/IServiceFetcher/GetProxyInfo", ReplyAction="http://tempuri.org/IServiceFetcher/GetProxyInfoResponse")]
        [FaultContract(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilitie" +
            "s")]
        TorveNor.ServiceLayer.Services.ServiceManagement.ProxyInfo GetProxyInfo(string portalUrl, TorveNor.ServiceLayer.Services.ServiceManagement.BindingType bindingType);
        
        [OperationContractAttribute(Action="http://tempuri.org/IServiceFetcher/Warmup", ReplyAction="http://tempuri.org/IServiceFetcher/WarmupResponse")]
        [FaultContract(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilitie" +
            "s")]
        void Warmup();
    }
}
