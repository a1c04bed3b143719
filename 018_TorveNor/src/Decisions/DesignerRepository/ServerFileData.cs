namespace Decisions.DesignerRepository {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerFileData", Namespace="http://schemas.datacontract.org/2004/07/Decisions.DesignerRepository")]
    public class ServerFileData : TorveNor.Data.DataTypes.FileData {
        
        private string FilePathField;
        
        private System.DateTime ServerFileTimeField;
        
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
        public System.DateTime ServerFileTime {
            get {
                return this.ServerFileTimeField;
            }
            set {
                this.ServerFileTimeField = value;
            }
        }
    }
}
