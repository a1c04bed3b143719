namespace Decisions.AzureServices {
    using System.Runtime.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AzureDocumentDBSettings", Namespace="http://schemas.datacontract.org/2004/07/Decisions.AzureServices")]
    public class AzureDocumentDBSettings : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string AuthKeyField;
        
        private string CollectionField;
        
        private string DatabaseField;
        
        private string EndpointField;
        
        private System.Nullable<int> MaxItemsPerFetchField;
        
        private System.Nullable<int> TotalQueryLimitField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AuthKey {
            get {
                return this.AuthKeyField;
            }
            set {
                this.AuthKeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Collection {
            get {
                return this.CollectionField;
            }
            set {
                this.CollectionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Database {
            get {
                return this.DatabaseField;
            }
            set {
                this.DatabaseField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Endpoint {
            get {
                return this.EndpointField;
            }
            set {
                this.EndpointField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> MaxItemsPerFetch {
            get {
                return this.MaxItemsPerFetchField;
            }
            set {
                this.MaxItemsPerFetchField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> TotalQueryLimit {
            get {
                return this.TotalQueryLimitField;
            }
            set {
                this.TotalQueryLimitField = value;
            }
        }
        
    }
}
