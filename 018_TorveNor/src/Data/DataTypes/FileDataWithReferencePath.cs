namespace TorveNor.Data.DataTypes {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FileDataWithReferencePath", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.Data.DataTypes")]
    public partial class FileDataWithReferencePath : TorveNor.Data.DataTypes.FileData {
        
        private string FilePathField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FilePath {
            get {
                return this.FilePathField;
            }
            set {
                this.FilePathField = value;
            }
        }
    }
}
