namespace TorveNor.ServiceLayer.Services.ServiceManagement {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BindingDefinition", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Servic" +
        "es.ServiceManagement")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(TorveNor.ServiceLayer.Services.ServiceManagement.NetNamedBindingDefinition))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpBindingDefinition))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(TorveNor.ServiceLayer.Services.ServiceManagement.WSHttpBindingDefinition))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(TorveNor.ServiceLayer.Services.ServiceManagement.NetTcpBindingDefinition))]
    public class BindingDefinition : object {
        
        private int MaxArrayLengthField;
        
        private long MaxReceivedMessageSizeField;
        
        private int MaxStringContentLengthField;
        
        private System.TimeSpan ReceiveTimeoutField;
        
        private System.TimeSpan SendTimeoutField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxArrayLength {
            get {
                return this.MaxArrayLengthField;
            }
            set {
                this.MaxArrayLengthField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long MaxReceivedMessageSize {
            get {
                return this.MaxReceivedMessageSizeField;
            }
            set {
                this.MaxReceivedMessageSizeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxStringContentLength {
            get {
                return this.MaxStringContentLengthField;
            }
            set {
                this.MaxStringContentLengthField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.TimeSpan ReceiveTimeout {
            get {
                return this.ReceiveTimeoutField;
            }
            set {
                this.ReceiveTimeoutField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.TimeSpan SendTimeout {
            get {
                return this.SendTimeoutField;
            }
            set {
                this.SendTimeoutField = value;
            }
        }
    }
}
