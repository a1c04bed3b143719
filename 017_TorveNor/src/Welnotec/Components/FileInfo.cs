/*
 * Holds a file's name, identifier and content length as a data contract, so all three properties
 * are serialized; the constructor just copies its arguments into them.
 */
using System.Runtime.Serialization;

namespace Welnotec.Components
{
    [DataContract]
    public class FileInfo
    {
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public int ContentLength { get; set; }

        public FileInfo()
        {
        }

        public FileInfo(string filename, string id, int contentLength)
            : this()
        {
            FileName = filename;
            Id = id;
            ContentLength = contentLength;
        }
    }
}
