namespace Symantec.SMP
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name="SMPSettings", Namespace="http://schemas.datacontract.org/2004/07/Symantec.SMP")]
    public class SMPSettings : TorveNor.ServiceLayer.AbstractModuleSettings
    {
        private int AlternatePortField;
        
        private string IPOrFQDNField;
        
        private string PasswordField;
        
        private bool UseAlternatePortField;
        
        private bool UseHTTPSField;
        
        private string UserIDField;
        
        [DataMemberAttribute()]
        public int AlternatePort
        {
            get
            {
                return this.AlternatePortField;
            }
            set
            {
                this.AlternatePortField = value;
            }
        }
        
        [DataMemberAttribute()]
        public string IPOrFQDN
        {
            get
            {
                return this.IPOrFQDNField;
            }
            set
            {
                this.IPOrFQDNField = value;
            }
        }
        
        [DataMemberAttribute()]
        public string Password
        {
            get
            {
                return this.PasswordField;
            }
            set
            {
                this.PasswordField = value;
            }
        }
        
        [DataMemberAttribute()]
        public bool UseAlternatePort
        {
            get
            {
                return this.UseAlternatePortField;
            }
            set
            {
                this.UseAlternatePortField = value;
            }
        }
        
        [DataMemberAttribute()]
        public bool UseHTTPS
        {
            get
            {
                return this.UseHTTPSField;
            }
            set
            {
                this.UseHTTPSField = value;
            }
        }
        
        [DataMemberAttribute()]
        public string UserID
        {
            get
            {
                return this.UserIDField;
            }
            set
            {
                this.UserIDField = value;
            }
        }
    }
}
