namespace TorveNor.ServiceLayer.Services.ServiceManagement {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProxyInfo", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Servic" +
        "es.ServiceManagement")]
    public class ProxyInfo : object {
        
        private string BaseUrlField;
        
        private TorveNor.ServiceLayer.Services.ServiceManagement.BindingDefinition BindingDefintionField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BaseUrl {
            get {
                return this.BaseUrlField;
            }
            set {
                this.BaseUrlField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TorveNor.ServiceLayer.Services.ServiceManagement.BindingDefinition BindingDefintion {
            get {
                return this.BindingDefintionField;
            }
            set {
                this.BindingDefintionField = value;
            }
        }
    }
}
