using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;
using System;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    /// <summary>
    /// Binding configuration, resembling a reflection of the XML element of binding settings for WCF services.
    /// </summary>
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="BindingDefinition", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.ServiceManagement")]
    [KnownTypeAttribute(typeof(NetNamedBindingDefinition))]
    [KnownTypeAttribute(typeof(BasicHttpBindingDefinition))]
    [KnownTypeAttribute(typeof(WSHttpBindingDefinition))]
    [KnownTypeAttribute(typeof(NetTcpBindingDefinition))]
    public class BindingDefinition : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int MaxArrayLengthField;
        
        private long MaxReceivedMessageSizeField;
        
        private int MaxStringContentLengthField;
        
        private System.TimeSpan ReceiveTimeoutField;
        
        private System.TimeSpan SendTimeoutField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [DataMemberAttribute()]
        public int MaxArrayLength {
            get {
                return this.MaxArrayLengthField;
            }
            set {
                this.MaxArrayLengthField = value;
            }
        }
        
        [DataMemberAttribute()]
        public long MaxReceivedMessageSize {
            get {
                return this.MaxReceivedMessageSizeField;
            }
            set {
                this.MaxReceivedMessageSizeField = value;
            }
        }
        
        [DataMemberAttribute()]
        public int MaxStringContentLength {
            get {
                return this.MaxStringContentLengthField;
            }
            set {
                this.MaxStringContentLengthField = value;
            }
        }
        
        [DataMemberAttribute()]
        public System.TimeSpan ReceiveTimeout {
            get {
                return this.ReceiveTimeoutField;
            }
            set {
                this.ReceiveTimeoutField = value;
            }
        }
        
        [DataMemberAttribute()]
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
