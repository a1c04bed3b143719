namespace TorveNor.ServiceLayer.Services.ServiceManagement {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="InstalledService", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Servic" +
        "es.ServiceManagement")]
    public class InstalledService : object {
        
        private string ContractNameField;
        
        private string InstanceTypeNameField;
        
        private TorveNor.ServiceLayer.Utilities.StartPolicy StartPolicyField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContractName {
            get {
                return this.ContractNameField;
            }
            set {
                this.ContractNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string InstanceTypeName {
            get {
                return this.InstanceTypeNameField;
            }
            set {
                this.InstanceTypeNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TorveNor.ServiceLayer.Utilities.StartPolicy StartPolicy {
            get {
                return this.StartPolicyField;
            }
            set {
                this.StartPolicyField = value;
            }
        }
    }
}
