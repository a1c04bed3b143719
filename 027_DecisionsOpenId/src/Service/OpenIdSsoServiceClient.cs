namespace Decisions.OpenId.Service
{
    #pragma warning disable 1591
    
    public class OpenIdSsoServiceClient
    {
        
        private TorveNor.Log log = new TorveNor.Log("OpenIdSsoServiceClient");
        
        public virtual string Url {get;set;}
        
        public virtual System.ServiceModel.Channels.Binding Binding {get;set;}
        
        public virtual string RegisterNewAuthRequest(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext)
        {
            string ProfileContext = TorveNor.ClientsProfiler.CreateApiCall("Decisions.OpenId.Service.IOpenIdSsoService", "RegisterNewAuthRequest");
            
            System.ServiceModel.Channels.Binding BindingToUse;
            
            string UrlToUse;
            
            System.DateTime start_;

            if(this.Binding != null)
                BindingToUse = this.Binding; else BindingToUse = TorveNor.ServiceClientFactory.Binding;
            if(this.Url == null)
                UrlToUse = TorveNor.ServiceClientFactory.BaseUrl + "OpenIdSsoService"; else UrlToUse = this.Url;

            start_ = TorveNor.Utilities.DateUtilities.Now();
            try
            {
                log.Debug("[CLIENT] [RegisterNewAuthRequest] calling");
                TorveNor.ClientsProfiler.CallingApi(ProfileContext);
                
                TorveNor.Net.WCFCallInfo call_info = new TorveNor.Net.WCFCallInfo();
                call_info.ServiceUrl = UrlToUse;
                call_info.MethodName = "RegisterNewAuthRequest";
                call_info.ReturnType = typeof(string);
                System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo> parameter_info_list = new System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo>();
                TorveNor.Net.WCFCallParameterInfo userContextParam = new TorveNor.Net.WCFCallParameterInfo("userContext", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), (object) userContext);
                parameter_info_list.Add(userContextParam);
                call_info.ParameterInfos = parameter_info_list.ToArray();
                return ((string)(TorveNor.Net.WCFCallHelper.MakeWCFCall(call_info)));

            }
            catch (System.Exception e)
            {
                log.Error(e, "[CLIENT] [RegisterNewAuthRequest] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [RegisterNewAuthRequest] [END] : " + System.Math.Round((TorveNor.Utilities.DateUtilities.Now() - start_).TotalSeconds, 2) + "s");
                TorveNor.ClientsProfiler.Done(ProfileContext);
            }
        }
        
        public virtual string GetSessionFromAuthResponse(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string authResponse)
        {
            string ProfileContext = TorveNor.ClientsProfiler.CreateApiCall("Decisions.OpenId.Service.IOpenIdSsoService", "GetSessionFromAuthResponse");
            
            System.ServiceModel.Channels.Binding BindingToUse;
            
            string UrlToUse;
            
            System.DateTime start_;

            if(this.Binding != null)
                BindingToUse = this.Binding; else BindingToUse = TorveNor.ServiceClientFactory.Binding;
            if(this.Url == null)
                UrlToUse = TorveNor.ServiceClientFactory.BaseUrl + "OpenIdSsoService"; else UrlToUse = this.Url;

            start_ = TorveNor.Utilities.DateUtilities.Now();
            try
            {
                log.Debug("[CLIENT] [GetSessionFromAuthResponse] calling");
                TorveNor.ClientsProfiler.CallingApi(ProfileContext);
                
                TorveNor.Net.WCFCallInfo call_info = new TorveNor.Net.WCFCallInfo();
                call_info.ServiceUrl = UrlToUse;
                call_info.MethodName = "GetSessionFromAuthResponse";
                call_info.ReturnType = typeof(string);
                System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo> parameter_info_list = new System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo>();
                TorveNor.Net.WCFCallParameterInfo userContextParam = new TorveNor.Net.WCFCallParameterInfo("userContext", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), (object) userContext);
                parameter_info_list.Add(userContextParam);
                TorveNor.Net.WCFCallParameterInfo authResponseParam = new TorveNor.Net.WCFCallParameterInfo("authResponse", typeof(string), (object) authResponse);
                parameter_info_list.Add(authResponseParam);
                call_info.ParameterInfos = parameter_info_list.ToArray();
                return ((string)(TorveNor.Net.WCFCallHelper.MakeWCFCall(call_info)));

            }
            catch (System.Exception e)
            {
                log.Error(e, "[CLIENT] [GetSessionFromAuthResponse] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [GetSessionFromAuthResponse] [END] : " + System.Math.Round((TorveNor.Utilities.DateUtilities.Now() - start_).TotalSeconds, 2) + "s");
                TorveNor.ClientsProfiler.Done(ProfileContext);
            }
        }
        
        public virtual bool IsOpenIdEnabled(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext)
        {
            string ProfileContext = TorveNor.ClientsProfiler.CreateApiCall("Decisions.OpenId.Service.IOpenIdSsoService", "IsOpenIdEnabled");
            
            System.ServiceModel.Channels.Binding BindingToUse;
            
            string UrlToUse;
            
            System.DateTime start_;

            if(this.Binding != null)
                BindingToUse = this.Binding; else BindingToUse = TorveNor.ServiceClientFactory.Binding;
            if(this.Url == null)
                UrlToUse = TorveNor.ServiceClientFactory.BaseUrl + "OpenIdSsoService"; else UrlToUse = this.Url;

            start_ = TorveNor.Utilities.DateUtilities.Now();
            try
            {
                log.Debug("[CLIENT] [IsOpenIdEnabled] calling");
                TorveNor.ClientsProfiler.CallingApi(ProfileContext);
                
                TorveNor.Net.WCFCallInfo call_info = new TorveNor.Net.WCFCallInfo();
                call_info.ServiceUrl = UrlToUse;
                call_info.MethodName = "IsOpenIdEnabled";
                call_info.ReturnType = typeof(bool);
                System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo> parameter_info_list = new System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo>();
                TorveNor.Net.WCFCallParameterInfo userContextParam = new TorveNor.Net.WCFCallParameterInfo("userContext", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), (object) userContext);
                parameter_info_list.Add(userContextParam);
                call_info.ParameterInfos = parameter_info_list.ToArray();
                return ((bool)(TorveNor.Net.WCFCallHelper.MakeWCFCall(call_info)));

            }
            catch (System.Exception e)
            {
                log.Error(e, "[CLIENT] [IsOpenIdEnabled] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [IsOpenIdEnabled] [END] : " + System.Math.Round((TorveNor.Utilities.DateUtilities.Now() - start_).TotalSeconds, 2) + "s");
                TorveNor.ClientsProfiler.Done(ProfileContext);
            }
        }
        
        public virtual string CreateOpenIdAccountForPrimaryIdP(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string email)
        {
            string ProfileContext = TorveNor.ClientsProfiler.CreateApiCall("Decisions.OpenId.Service.IOpenIdSsoService", "CreateOpenIdAccountForPrimaryIdP");
            
            System.ServiceModel.Channels.Binding BindingToUse;
            
            string UrlToUse;
            
            System.DateTime start_;

            if(this.Binding != null)
                BindingToUse = this.Binding; else BindingToUse = TorveNor.ServiceClientFactory.Binding;
            if(this.Url == null)
                UrlToUse = TorveNor.ServiceClientFactory.BaseUrl + "OpenIdSsoService"; else UrlToUse = this.Url;

            start_ = TorveNor.Utilities.DateUtilities.Now();
            try
            {
                log.Debug("[CLIENT] [CreateOpenIdAccountForPrimaryIdP] calling");
                TorveNor.ClientsProfiler.CallingApi(ProfileContext);
                
                TorveNor.Net.WCFCallInfo call_info = new TorveNor.Net.WCFCallInfo();
                call_info.ServiceUrl = UrlToUse;
                call_info.MethodName = "CreateOpenIdAccountForPrimaryIdP";
                call_info.ReturnType = typeof(string);
                System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo> parameter_info_list = new System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo>();
                TorveNor.Net.WCFCallParameterInfo userContextParam = new TorveNor.Net.WCFCallParameterInfo("userContext", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), (object) userContext);
                parameter_info_list.Add(userContextParam);
                TorveNor.Net.WCFCallParameterInfo emailParam = new TorveNor.Net.WCFCallParameterInfo("email", typeof(string), (object) email);
                parameter_info_list.Add(emailParam);
                call_info.ParameterInfos = parameter_info_list.ToArray();
                return ((string)(TorveNor.Net.WCFCallHelper.MakeWCFCall(call_info)));

            }
            catch (System.Exception e)
            {
                log.Error(e, "[CLIENT] [CreateOpenIdAccountForPrimaryIdP] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [CreateOpenIdAccountForPrimaryIdP] [END] : " + System.Math.Round((TorveNor.Utilities.DateUtilities.Now() - start_).TotalSeconds, 2) + "s");
                TorveNor.ClientsProfiler.Done(ProfileContext);
            }
        }
        
        public virtual string GetRetryUrlFromAuthError(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string authError)
        {
            string ProfileContext = TorveNor.ClientsProfiler.CreateApiCall("Decisions.OpenId.Service.IOpenIdSsoService", "GetRetryUrlFromAuthError");
            
            System.ServiceModel.Channels.Binding BindingToUse;
            
            string UrlToUse;
            
            System.DateTime start_;

            if(this.Binding != null)
                BindingToUse = this.Binding; else BindingToUse = TorveNor.ServiceClientFactory.Binding;
            if(this.Url == null)
                UrlToUse = TorveNor.ServiceClientFactory.BaseUrl + "OpenIdSsoService"; else UrlToUse = this.Url;

            start_ = TorveNor.Utilities.DateUtilities.Now();
            try
            {
                log.Debug("[CLIENT] [GetRetryUrlFromAuthError] calling");
                TorveNor.ClientsProfiler.CallingApi(ProfileContext);
                
                TorveNor.Net.WCFCallInfo call_info = new TorveNor.Net.WCFCallInfo();
                call_info.ServiceUrl = UrlToUse;
                call_info.MethodName = "GetRetryUrlFromAuthError";
                call_info.ReturnType = typeof(string);
                System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo> parameter_info_list = new System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo>();
                TorveNor.Net.WCFCallParameterInfo userContextParam = new TorveNor.Net.WCFCallParameterInfo("userContext", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), (object) userContext);
                parameter_info_list.Add(userContextParam);
                TorveNor.Net.WCFCallParameterInfo authErrorParam = new TorveNor.Net.WCFCallParameterInfo("authError", typeof(string), (object) authError);
                parameter_info_list.Add(authErrorParam);
                call_info.ParameterInfos = parameter_info_list.ToArray();
                return ((string)(TorveNor.Net.WCFCallHelper.MakeWCFCall(call_info)));

            }
            catch (System.Exception e)
            {
                log.Error(e, "[CLIENT] [GetRetryUrlFromAuthError] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [GetRetryUrlFromAuthError] [END] : " + System.Math.Round((TorveNor.Utilities.DateUtilities.Now() - start_).TotalSeconds, 2) + "s");
                TorveNor.ClientsProfiler.Done(ProfileContext);
            }
        }
        
        public virtual string GetEndSessionEndpointUrl(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId)
        {
            string ProfileContext = TorveNor.ClientsProfiler.CreateApiCall("Decisions.OpenId.Service.IOpenIdSsoService", "GetEndSessionEndpointUrl");
            
            System.ServiceModel.Channels.Binding BindingToUse;
            
            string UrlToUse;
            
            System.DateTime start_;

            if(this.Binding != null)
                BindingToUse = this.Binding; else BindingToUse = TorveNor.ServiceClientFactory.Binding;
            if(this.Url == null)
                UrlToUse = TorveNor.ServiceClientFactory.BaseUrl + "OpenIdSsoService"; else UrlToUse = this.Url;

            start_ = TorveNor.Utilities.DateUtilities.Now();
            try
            {
                log.Debug("[CLIENT] [GetEndSessionEndpointUrl] calling");
                TorveNor.ClientsProfiler.CallingApi(ProfileContext);
                
                TorveNor.Net.WCFCallInfo call_info = new TorveNor.Net.WCFCallInfo();
                call_info.ServiceUrl = UrlToUse;
                call_info.MethodName = "GetEndSessionEndpointUrl";
                call_info.ReturnType = typeof(string);
                System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo> parameter_info_list = new System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo>();
                TorveNor.Net.WCFCallParameterInfo userContextParam = new TorveNor.Net.WCFCallParameterInfo("userContext", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), (object) userContext);
                parameter_info_list.Add(userContextParam);
                TorveNor.Net.WCFCallParameterInfo sessionIdParam = new TorveNor.Net.WCFCallParameterInfo("sessionId", typeof(string), (object) sessionId);
                parameter_info_list.Add(sessionIdParam);
                call_info.ParameterInfos = parameter_info_list.ToArray();
                return ((string)(TorveNor.Net.WCFCallHelper.MakeWCFCall(call_info)));

            }
            catch (System.Exception e)
            {
                log.Error(e, "[CLIENT] [GetEndSessionEndpointUrl] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [GetEndSessionEndpointUrl] [END] : " + System.Math.Round((TorveNor.Utilities.DateUtilities.Now() - start_).TotalSeconds, 2) + "s");
                TorveNor.ClientsProfiler.Done(ProfileContext);
            }
        }
        
        public virtual void RegisterInstanceAuthRequest(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string instanceName, string requestState)
        {
            string ProfileContext = TorveNor.ClientsProfiler.CreateApiCall("Decisions.OpenId.Service.IOpenIdSsoService", "RegisterInstanceAuthRequest");
            
            System.ServiceModel.Channels.Binding BindingToUse;
            
            string UrlToUse;
            
            System.DateTime start_;

            if(this.Binding != null)
                BindingToUse = this.Binding; else BindingToUse = TorveNor.ServiceClientFactory.Binding;
            if(this.Url == null)
                UrlToUse = TorveNor.ServiceClientFactory.BaseUrl + "OpenIdSsoService"; else UrlToUse = this.Url;

            start_ = TorveNor.Utilities.DateUtilities.Now();
            try
            {
                log.Debug("[CLIENT] [RegisterInstanceAuthRequest] calling");
                TorveNor.ClientsProfiler.CallingApi(ProfileContext);
                
                TorveNor.Net.WCFCallInfo call_info = new TorveNor.Net.WCFCallInfo();
                call_info.ServiceUrl = UrlToUse;
                call_info.MethodName = "RegisterInstanceAuthRequest";
                System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo> parameter_info_list = new System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo>();
                TorveNor.Net.WCFCallParameterInfo userContextParam = new TorveNor.Net.WCFCallParameterInfo("userContext", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), (object) userContext);
                parameter_info_list.Add(userContextParam);
                TorveNor.Net.WCFCallParameterInfo instanceNameParam = new TorveNor.Net.WCFCallParameterInfo("instanceName", typeof(string), (object) instanceName);
                parameter_info_list.Add(instanceNameParam);
                TorveNor.Net.WCFCallParameterInfo requestStateParam = new TorveNor.Net.WCFCallParameterInfo("requestState", typeof(string), (object) requestState);
                parameter_info_list.Add(requestStateParam);
                call_info.ParameterInfos = parameter_info_list.ToArray();
                 TorveNor.Net.WCFCallHelper.MakeWCFCall(call_info);

            }
            catch (System.Exception e)
            {
                log.Error(e, "[CLIENT] [RegisterInstanceAuthRequest] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [RegisterInstanceAuthRequest] [END] : " + System.Math.Round((TorveNor.Utilities.DateUtilities.Now() - start_).TotalSeconds, 2) + "s");
                TorveNor.ClientsProfiler.Done(ProfileContext);
            }
        }
        
        public virtual string GetInstanceNameFromAuthResponse(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string authResponse)
        {
            string ProfileContext = TorveNor.ClientsProfiler.CreateApiCall("Decisions.OpenId.Service.IOpenIdSsoService", "GetInstanceNameFromAuthResponse");
            
            System.ServiceModel.Channels.Binding BindingToUse;
            
            string UrlToUse;
            
            System.DateTime start_;

            if(this.Binding != null)
                BindingToUse = this.Binding; else BindingToUse = TorveNor.ServiceClientFactory.Binding;
            if(this.Url == null)
                UrlToUse = TorveNor.ServiceClientFactory.BaseUrl + "OpenIdSsoService"; else UrlToUse = this.Url;

            start_ = TorveNor.Utilities.DateUtilities.Now();
            try
            {
                log.Debug("[CLIENT] [GetInstanceNameFromAuthResponse] calling");
                TorveNor.ClientsProfiler.CallingApi(ProfileContext);
                
                TorveNor.Net.WCFCallInfo call_info = new TorveNor.Net.WCFCallInfo();
                call_info.ServiceUrl = UrlToUse;
                call_info.MethodName = "GetInstanceNameFromAuthResponse";
                call_info.ReturnType = typeof(string);
                System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo> parameter_info_list = new System.Collections.Generic.List<TorveNor.Net.WCFCallParameterInfo>();
                TorveNor.Net.WCFCallParameterInfo userContextParam = new TorveNor.Net.WCFCallParameterInfo("userContext", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), (object) userContext);
                parameter_info_list.Add(userContextParam);
                TorveNor.Net.WCFCallParameterInfo authResponseParam = new TorveNor.Net.WCFCallParameterInfo("authResponse", typeof(string), (object) authResponse);
                parameter_info_list.Add(authResponseParam);
                call_info.ParameterInfos = parameter_info_list.ToArray();
                return ((string)(TorveNor.Net.WCFCallHelper.MakeWCFCall(call_info)));

            }
            catch (System.Exception e)
            {
                log.Error(e, "[CLIENT] [GetInstanceNameFromAuthResponse] error calling");
                throw;
            }
            finally
            {
                log.Debug("[CLIENT] [GetInstanceNameFromAuthResponse] [END] : " + System.Math.Round((TorveNor.Utilities.DateUtilities.Now() - start_).TotalSeconds, 2) + "s");
                TorveNor.ClientsProfiler.Done(ProfileContext);
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class OpenIdSsoServiceWCFClient : System.ServiceModel.ClientBase<IOpenIdSsoService>, IOpenIdSsoService {
        
        public OpenIdSsoServiceWCFClient() {
        }
        
        public OpenIdSsoServiceWCFClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public OpenIdSsoServiceWCFClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OpenIdSsoServiceWCFClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OpenIdSsoServiceWCFClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string RegisterNewAuthRequest(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext) {
            return base.Channel.RegisterNewAuthRequest(userContext);
        }
        
        public string GetSessionFromAuthResponse(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string authResponse) {
            return base.Channel.GetSessionFromAuthResponse(userContext, authResponse);
        }
        
        public bool IsOpenIdEnabled(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext) {
            return base.Channel.IsOpenIdEnabled(userContext);
        }
        
        public string CreateOpenIdAccountForPrimaryIdP(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string email) {
            return base.Channel.CreateOpenIdAccountForPrimaryIdP(userContext, email);
        }
        
        public string GetRetryUrlFromAuthError(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string authError) {
            return base.Channel.GetRetryUrlFromAuthError(userContext, authError);
        }
        
        public string GetEndSessionEndpointUrl(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId) {
            return base.Channel.GetEndSessionEndpointUrl(userContext, sessionId);
        }
        
        public void RegisterInstanceAuthRequest(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string instanceName, string requestState) {
            base.Channel.RegisterInstanceAuthRequest(userContext, instanceName, requestState);
        }
        
        public string GetInstanceNameFromAuthResponse(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string authResponse) {
            return base.Channel.GetInstanceNameFromAuthResponse(userContext, authResponse);
        }
    }
}
#pragma warning restore 1591
