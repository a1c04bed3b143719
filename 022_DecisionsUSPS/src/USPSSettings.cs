namespace Decisions.USPS {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name="USPSSettings", Namespace="http://schemas.datacontract.org/2004/07/Decisions.USPS")]
    public partial class USPSSettings : global::TorveNor.ServiceLayer.AbstractModuleSettings {
        
        [global::TorveNor.Data.ORMapper.ORMField]
        [global::TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private string UserIdField;
        
        [DataMember]
        public string UserId {
            get {
                return this.UserIdField;
            }
            set {
                this.UserIdField = value;
            }
        }
    }
}
