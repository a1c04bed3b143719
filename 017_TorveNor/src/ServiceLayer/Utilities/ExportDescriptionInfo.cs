/*
 * Carries an exported file's name, length and export description as a data contract for
 * serialization.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Utilities
{
    [DataContract]
    public class ExportDescriptionInfo
    {
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public long FileLength { get; set; }
        [DataMember]
        public ExportDescription ExportDescription { get; set; }
    }
}
