namespace TorveNor.Data.DataTypes
{
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FileDataWithReferencePath", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.Data.DataTypes")]
    public class FileDataWithReferencePath : FileData, TorveNor.Design.ConfigurationStorage.IBeforeWrite {
        private int ContentLengthField;
        
        private string FilePathField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ContentLength {
            get {
                return this.ContentLengthField;
            }
            set {
                this.ContentLengthField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FilePath {
            get {
                return this.FilePathField;
            }
            set {
                this.FilePathField = value;
            }
        }

        /// <summary>
        /// Loads the contents from the stored file at FilePath when they are not set yet, and
        /// returns this same object.
        /// </summary>
        public object ConvertToServerValue()
        {
            if ((this.Contents == null || this.Contents.Length == 0) && !string.IsNullOrEmpty(this.FilePath) && System.IO.File.Exists(this.FilePath)) {
                this.Contents = System.IO.File.ReadAllBytes(this.FilePath);
            }
            return this;
        }

        /// <summary>
        /// Before the value is written, its contents are taken from the stored file when it exists.
        /// </summary>
        public void BeforeWrite()
        {
            ConvertToServerValue();
        }
    }
}
