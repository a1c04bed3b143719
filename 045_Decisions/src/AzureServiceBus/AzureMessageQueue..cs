namespace Decisions.AzureServiceBus {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AzureMessageQueue", Namespace="http://schemas.datacontract.org/2004/07/Decisions.AzureServiceBus")]
    public class AzureMessageQueue : TorveNor.ServiceLayer.AbstractFolderEntity {
        
        private string CustomConnectionStringField;
        
        private string customConnStrField;
        
        private string displayNameField;
        
        private string idField;
        
        private AzureMessagingType messagingTypeField;
        
        private string queueNameField;
        
        private string subscriptionNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CustomConnectionString {
            get {
                return this.CustomConnectionStringField;
            }
            set {
                this.CustomConnectionStringField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string customConnStr {
            get {
                return this.customConnStrField;
            }
            set {
                this.customConnStrField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AzureMessagingType messagingType {
            get {
                return this.messagingTypeField;
            }
            set {
                this.messagingTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string queueName {
            get {
                return this.queueNameField;
            }
            set {
                this.queueNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string subscriptionName {
            get {
                return this.subscriptionNameField;
            }
            set {
                this.subscriptionNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AzureMessagingType", Namespace="http://schemas.datacontract.org/2004/07/Decisions.AzureServiceBus")]
    public enum AzureMessagingType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Queue = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("Subscription to Topic")]
        TopicSubscription = 1,
    }
}
