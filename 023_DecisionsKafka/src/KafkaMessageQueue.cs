namespace Decisions.Kafka {
    using System.Runtime.Serialization;
    
    
    [System.Runtime.Serialization.DataContractAttribute(Name="KafkaMessageQueue", Namespace="http://schemas.datacontract.org/2004/07/Decisions.Kafka")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class KafkaMessageQueue : TorveNor.ServiceLayer.AbstractFolderEntity {
        
        private KafkaServerInfo[] BootstrapServersField;
        
        private string DisplayNameField;
        
        private int GetFromPartitionField;
        
        private bool GetMessagesFromSpecificPartitionField;
        
        private string GroupIDField;
        
        private string IdField;
        
        private string KeyFlowIdField;
        
        private KafkaMessageHandlingPreference MessageHandlingPreferenceField;
        
        private KafkaMessagePartitionPreference MessagePartitionPreferenceField;
        
        private bool OverrideConnectionField;
        
        private int PostToPartitionField;
        
        private bool ShowAdvancedField;
        
        private string SslFileCaField;
        
        private string SslFileCertField;
        
        private string SslFileKeyField;
        
        private string TopicField;
        
        private bool UseSslField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public KafkaServerInfo[] BootstrapServers {
            get {
                return this.BootstrapServersField;
            }
            set {
                this.BootstrapServersField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DisplayName {
            get {
                return this.DisplayNameField;
            }
            set {
                this.DisplayNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int GetFromPartition {
            get {
                return this.GetFromPartitionField;
            }
            set {
                this.GetFromPartitionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool GetMessagesFromSpecificPartition {
            get {
                return this.GetMessagesFromSpecificPartitionField;
            }
            set {
                this.GetMessagesFromSpecificPartitionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GroupID {
            get {
                return this.GroupIDField;
            }
            set {
                this.GroupIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Id {
            get {
                return this.IdField;
            }
            set {
                this.IdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string KeyFlowId {
            get {
                return this.KeyFlowIdField;
            }
            set {
                this.KeyFlowIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public KafkaMessageHandlingPreference MessageHandlingPreference {
            get {
                return this.MessageHandlingPreferenceField;
            }
            set {
                this.MessageHandlingPreferenceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public KafkaMessagePartitionPreference MessagePartitionPreference {
            get {
                return this.MessagePartitionPreferenceField;
            }
            set {
                this.MessagePartitionPreferenceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool OverrideConnection {
            get {
                return this.OverrideConnectionField;
            }
            set {
                this.OverrideConnectionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PostToPartition {
            get {
                return this.PostToPartitionField;
            }
            set {
                this.PostToPartitionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShowAdvanced {
            get {
                return this.ShowAdvancedField;
            }
            set {
                this.ShowAdvancedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SslFileCa {
            get {
                return this.SslFileCaField;
            }
            set {
                this.SslFileCaField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SslFileCert {
            get {
                return this.SslFileCertField;
            }
            set {
                this.SslFileCertField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SslFileKey {
            get {
                return this.SslFileKeyField;
            }
            set {
                this.SslFileKeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Topic {
            get {
                return this.TopicField;
            }
            set {
                this.TopicField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseSsl {
            get {
                return this.UseSslField;
            }
            set {
                this.UseSslField = value;
            }
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="KafkaMessageHandlingPreference", Namespace="http://schemas.datacontract.org/2004/07/Decisions.Kafka")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum KafkaMessageHandlingPreference {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("At Least Once")]
        AtLeastOnce = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("At Most Once")]
        AtMostOnce = 1,
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="KafkaMessagePartitionPreference", Namespace="http://schemas.datacontract.org/2004/07/Decisions.Kafka")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum KafkaMessagePartitionPreference {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("No Key")]
        NoKey = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("Post to Specific Partition")]
        SpecificPartition = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("Include Key (From Flow)")]
        IncludeKey = 2,
    }
}
