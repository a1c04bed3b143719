using TorveNor.Design.Flow.Mapping;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// A defined type as a whole: its base classes, nearest first, and its members.
    /// </summary>
    [DataContract]
    public class DefinedTypeInfo
    {
        [DataMember]
        public string[] BaseClasses { get; set; }

        [DataMember]
        public DataDescription[] Properties { get; set; }
    }
}
