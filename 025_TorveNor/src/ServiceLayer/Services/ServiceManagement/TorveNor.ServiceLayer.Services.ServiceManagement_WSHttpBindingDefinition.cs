namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name="WSHttpBindingDefinition", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Servi" +
        "ces.ServiceManagement")]
    public class WSHttpBindingDefinition : BindingDefinition {
        
        private SecurityType SecurityModeField;
        
        [DataMemberAttribute()]
        public SecurityType SecurityMode {
            get {
                return this.SecurityModeField;
            }
            set {
                this.SecurityModeField = value;
            }
        }
    }
}
