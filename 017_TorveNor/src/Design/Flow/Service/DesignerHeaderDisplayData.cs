/*
 * Serializable header data for the designer: a title and a path of segments.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    public class DesignerHeaderDisplayData
    {
        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string[] Path { get; set; }
    }
}
