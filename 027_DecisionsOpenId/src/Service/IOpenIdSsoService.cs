namespace Decisions.OpenId.Service {
    
    
    [System.ServiceModel.ServiceContract(ConfigurationName="Decisions.OpenId.Service.IOpenIdSsoService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IOpenIdSsoService {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOpenIdSsoService/RegisterNewAuthRequest", ReplyAction="http://tempuri.org/IOpenIdSsoService/RegisterNewAuthRequestResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" )]
        string RegisterNewAuthRequest(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOpenIdSsoService/GetSessionFromAuthResponse", ReplyAction="http://tempuri.org/IOpenIdSsoService/GetSessionFromAuthResponseResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" )]
        string GetSessionFromAuthResponse(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string authResponse);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOpenIdSsoService/IsOpenIdEnabled", ReplyAction="http://tempuri.org/IOpenIdSsoService/IsOpenIdEnabledResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" )]
        bool IsOpenIdEnabled(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOpenIdSsoService/CreateOpenIdAccountForPrimaryIdP", ReplyAction="http://tempuri.org/IOpenIdSsoService/CreateOpenIdAccountForPrimaryIdPResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" )]
        string CreateOpenIdAccountForPrimaryIdP(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string email);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOpenIdSsoService/GetRetryUrlFromAuthError", ReplyAction="http://tempuri.org/IOpenIdSsoService/GetRetryUrlFromAuthErrorResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" )]
        string GetRetryUrlFromAuthError(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string authError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOpenIdSsoService/GetEndSessionEndpointUrl", ReplyAction="http://tempuri.org/IOpenIdSsoService/GetEndSessionEndpointUrlResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" )]
        string GetEndSessionEndpointUrl(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOpenIdSsoService/RegisterInstanceAuthRequest", ReplyAction="http://tempuri.org/IOpenIdSsoService/RegisterInstanceAuthRequestResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" )]
        void RegisterInstanceAuthRequest(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string instanceName, string requestState);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOpenIdSsoService/GetInstanceNameFromAuthResponse", ReplyAction="http://tempuri.org/IOpenIdSsoService/GetInstanceNameFromAuthResponseResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" )]
        string GetInstanceNameFromAuthResponse(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string authResponse);
    }
}
