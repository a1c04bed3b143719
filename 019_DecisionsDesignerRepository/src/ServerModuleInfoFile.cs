namespace Decisions.DesignerRepository {
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerModuleInfoFile", Namespace="http://schemas.datacontract.org/2004/07/Decisions.DesignerRepository")]
    public class ServerModuleInfoFile : Decisions.DesignerRepository.ModuleInfoFile {
        
        private string FilePathField;
        
        private string ResourceTypeField;
        
        private System.Nullable<System.DateTime> ServerFileTimeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FilePath {
            get {
                return this.FilePathField;
            }
            set {
                this.FilePathField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ResourceType {
            get {
                return this.ResourceTypeField;
            }
            set {
                this.ResourceTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> ServerFileTime {
            get {
                return this.ServerFileTimeField;
            }
            set {
                this.ServerFileTimeField = value;
            }
        }
    }
}
