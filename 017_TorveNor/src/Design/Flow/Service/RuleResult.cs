/*
 * A data contract describing one rule result entry. It holds an index, name, data type, value as a
 * string, mapping text and mapping type, and whether the entry is a list.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    public class RuleResult
    {
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string DataType { get; set; }
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public string MappingText { get; set; }
        [DataMember]
        public string MappingType { get; set; }
        [DataMember]
        public bool IsList { get; set; }
    }
}
