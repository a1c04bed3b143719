using TorveNor.Data.DataTypes;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Decisions.DesignerRepository
{
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ServerFileData", Namespace = "http://schemas.datacontract.org/2004/07/Decisions.DesignerRepository")]
    [DebuggerStepThrough]
    public class ServerFileData : FileData
    {
        private string FilePathField;

        private DateTime ServerFileTimeField;

        [DataMember]
        public string FilePath
        {
            get
            {
                return FilePathField;
            }
            set
            {
                FilePathField = value;
            }
        }

        [DataMember]
        public DateTime ServerFileTime
        {
            get
            {
                return ServerFileTimeField;
            }
            set
            {
                ServerFileTimeField = value;
            }
        }
    }

}
