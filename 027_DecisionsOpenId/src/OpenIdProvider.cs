namespace Decisions.OpenId
{
    using System.Runtime.Serialization;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OpenIdProvider", Namespace="http://schemas.datacontract.org/2004/07/Decisions.OpenId")]
    public class OpenIdProvider : TorveNor.Data.ORMapper.BaseORMEntity
    {
        
        private string[] AdditionalEndpointsField;
        
        private string AdditionalScopesField;
        
        private Decisions.OpenId.OpenIdTokenChoice AlternateTokenField;
        
        private string AlternateTokenFieldNameField;
        
        private bool CanCreateAccountsField;
        
        private string ClientIdField;
        
        private string ClientSecretField;
        
        private bool DisablePkceField;
        
        private string DiscoveryUrlField;
        
        private bool EmailAddressesTrustedField;
        
        private string EndSessionEndpointField;
        
        private string FlowIdField;
        
        private string IdField;
        
        private string NameField;
        
        private bool OmitClientSecretField;
        
        private bool OmitIdTokenHintForLogoutField;
        
        private string PostLogoutRedirectUriField;
        
        private bool PromptConsentField;
        
        private bool PromptLoginField;
        
        private bool PromptNoneField;
        
        private bool PromptSelectAccountField;
        
        private bool RetryAfterPromptNoneErrorField;
        
        private bool RunFlowOnLoginField;
        
        private bool SpecifyPromptBehaviorField;
        
        private bool UseAlternateTokenFieldField;
        
        private bool UseBasicAuthForTokenEndpointField;
        
        private bool UseEndSessionEndpointField;
        
        private bool VerifiedEmailOnlyField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] AdditionalEndpoints
        {
            get
            {
                return this.AdditionalEndpointsField;
            }
            set
            {
                this.AdditionalEndpointsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdditionalScopes
        {
            get
            {
                return this.AdditionalScopesField;
            }
            set
            {
                this.AdditionalScopesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Decisions.OpenId.OpenIdTokenChoice AlternateToken
        {
            get
            {
                return this.AlternateTokenField;
            }
            set
            {
                this.AlternateTokenField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AlternateTokenFieldName
        {
            get
            {
                return this.AlternateTokenFieldNameField;
            }
            set
            {
                this.AlternateTokenFieldNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CanCreateAccounts
        {
            get
            {
                return this.CanCreateAccountsField;
            }
            set
            {
                this.CanCreateAccountsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ClientId
        {
            get
            {
                return this.ClientIdField;
            }
            set
            {
                this.ClientIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ClientSecret
        {
            get
            {
                return this.ClientSecretField;
            }
            set
            {
                this.ClientSecretField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DisablePkce
        {
            get
            {
                return this.DisablePkceField;
            }
            set
            {
                this.DisablePkceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DiscoveryUrl
        {
            get
            {
                return this.DiscoveryUrlField;
            }
            set
            {
                this.DiscoveryUrlField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EmailAddressesTrusted
        {
            get
            {
                return this.EmailAddressesTrustedField;
            }
            set
            {
                this.EmailAddressesTrustedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EndSessionEndpoint
        {
            get
            {
                return this.EndSessionEndpointField;
            }
            set
            {
                this.EndSessionEndpointField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FlowId
        {
            get
            {
                return this.FlowIdField;
            }
            set
            {
                this.FlowIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Id
        {
            get
            {
                return this.IdField;
            }
            set
            {
                this.IdField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name
        {
            get
            {
                return this.NameField;
            }
            set
            {
                this.NameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool OmitClientSecret
        {
            get
            {
                return this.OmitClientSecretField;
            }
            set
            {
                this.OmitClientSecretField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool OmitIdTokenHintForLogout
        {
            get
            {
                return this.OmitIdTokenHintForLogoutField;
            }
            set
            {
                this.OmitIdTokenHintForLogoutField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PostLogoutRedirectUri
        {
            get
            {
                return this.PostLogoutRedirectUriField;
            }
            set
            {
                this.PostLogoutRedirectUriField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PromptConsent
        {
            get
            {
                return this.PromptConsentField;
            }
            set
            {
                this.PromptConsentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PromptLogin
        {
            get
            {
                return this.PromptLoginField;
            }
            set
            {
                this.PromptLoginField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PromptNone
        {
            get
            {
                return this.PromptNoneField;
            }
            set
            {
                this.PromptNoneField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PromptSelectAccount
        {
            get
            {
                return this.PromptSelectAccountField;
            }
            set
            {
                this.PromptSelectAccountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool RetryAfterPromptNoneError
        {
            get
            {
                return this.RetryAfterPromptNoneErrorField;
            }
            set
            {
                this.RetryAfterPromptNoneErrorField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool RunFlowOnLogin
        {
            get
            {
                return this.RunFlowOnLoginField;
            }
            set
            {
                this.RunFlowOnLoginField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SpecifyPromptBehavior
        {
            get
            {
                return this.SpecifyPromptBehaviorField;
            }
            set
            {
                this.SpecifyPromptBehaviorField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseAlternateTokenField
        {
            get
            {
                return this.UseAlternateTokenFieldField;
            }
            set
            {
                this.UseAlternateTokenFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseBasicAuthForTokenEndpoint
        {
            get
            {
                return this.UseBasicAuthForTokenEndpointField;
            }
            set
            {
                this.UseBasicAuthForTokenEndpointField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseEndSessionEndpoint
        {
            get
            {
                return this.UseEndSessionEndpointField;
            }
            set
            {
                this.UseEndSessionEndpointField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool VerifiedEmailOnly
        {
            get
            {
                return this.VerifiedEmailOnlyField;
            }
            set
            {
                this.VerifiedEmailOnlyField = value;
            }
        }
    }
}
