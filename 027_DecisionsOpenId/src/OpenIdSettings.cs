namespace Decisions.OpenId
{
    using System.Runtime.Serialization;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OpenIdSettings", Namespace="http://schemas.datacontract.org/2004/07/Decisions.OpenId")]
    public class OpenIdSettings : TorveNor.ServiceLayer.AbstractModuleSettings
    {
        
        private bool EnabledField;
        
        private OpenIdProvider[] IdentityProvidersField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Enabled
        {
            get
            {
                return this.EnabledField;
            }
            set
            {
                this.EnabledField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public OpenIdProvider[] IdentityProviders
        {
            get
            {
                return this.IdentityProvidersField;
            }
            set
            {
                this.IdentityProvidersField = value;
            }
        }
    }
}
