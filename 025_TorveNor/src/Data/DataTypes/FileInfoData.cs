namespace TorveNor.Data.DataTypes
{
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FileInfoData", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.Data.DataTypes")]
    public class FileInfoData : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.DateTime CreationTimeField;
        
        private string DirectoryNameField;
        
        private string FileExtensionField;
        
        private string FileNameField;
        
        private string FullNameField;
        
        private bool IsReadOnlyField;
        
        private System.DateTime LastAccessTimeField;
        
        private System.DateTime LastWriteTimeField;
        
        private long LengthField;
        
        public FileInfoData() {
        }
        
        /// <summary>
        /// Names a file by its file name; the extension is kept without its dot.
        /// </summary>
        public FileInfoData(string fileName) {
            this.FileName = fileName;
            this.FileExtension = System.IO.Path.GetExtension(fileName).TrimStart('.');
        }
        
        /// <summary>
        /// Takes the names from the file info, and its times, size and read-only flag when the
        /// file exists.
        /// </summary>
        public FileInfoData(System.IO.FileInfo fileInfo) : this(fileInfo.Name) {
            this.FullName = fileInfo.FullName;
            this.DirectoryName = fileInfo.DirectoryName;
            if (fileInfo.Exists) {
                this.CreationTime = fileInfo.CreationTime;
                this.LastAccessTime = fileInfo.LastAccessTime;
                this.LastWriteTime = fileInfo.LastWriteTime;
                this.Length = fileInfo.Length;
                this.IsReadOnly = fileInfo.IsReadOnly;
            }
        }
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CreationTime {
            get {
                return this.CreationTimeField;
            }
            set {
                this.CreationTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DirectoryName {
            get {
                return this.DirectoryNameField;
            }
            set {
                this.DirectoryNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileExtension {
            get {
                return this.FileExtensionField;
            }
            set {
                this.FileExtensionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileName {
            get {
                return this.FileNameField;
            }
            set {
                this.FileNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FullName {
            get {
                return this.FullNameField;
            }
            set {
                this.FullNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsReadOnly {
            get {
                return this.IsReadOnlyField;
            }
            set {
                this.IsReadOnlyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime LastAccessTime {
            get {
                return this.LastAccessTimeField;
            }
            set {
                this.LastAccessTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime LastWriteTime {
            get {
                return this.LastWriteTimeField;
            }
            set {
                this.LastWriteTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long Length {
            get {
                return this.LengthField;
            }
            set {
                this.LengthField = value;
            }
        }
    }
}
