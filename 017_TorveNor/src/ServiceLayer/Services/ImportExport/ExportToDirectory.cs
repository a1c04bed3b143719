using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.ImportExport
{
    /// <summary>
    /// The server directory the objects of one module are exported to.
    /// </summary>
    [DataContract]
    public class ExportToDirectory
    {
        [DataMember]
        [PropertyClassification(new string[] { "Export To Directory" }, "Module Name", 0)]
        public string ModuleName { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Export To Directory" }, "Server Directory", 1)]
        public string ServerDirectory { get; set; }
    }
}
