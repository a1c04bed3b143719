namespace TorveNor.ServiceLayer.Services.CodeBucket
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using TorveNor.Data.DataTypes;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name="CodeFileData", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services." +
        "CodeBucket")]
    public class CodeFileData : FileData {
        
        private string[] DependsOnField;
        private string Id1Field;
        private string TypeNameField;

        [DataMemberAttribute()]
        public string[] DependsOn {
            get {
                return this.DependsOnField;
            }
            set {
                this.DependsOnField = value;
            }
        }
        
        [DataMemberAttribute(Name="Id")]
        public string Id1 {
            get {
                return this.Id1Field;
            }
            set {
                this.Id1Field = value;
            }
        }

        [DataMemberAttribute()]
        public string TypeName {
            get {
                return this.TypeNameField;
            }
            set {
                this.TypeNameField = value;
            }
        }
    }
}
