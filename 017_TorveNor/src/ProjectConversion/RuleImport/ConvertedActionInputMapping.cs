/*
 * Data-contract entry that maps one flow input parameter, given by name and type name, to a value
 * described by a DataValueType and optional string data.
 */
using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion.RuleImport
{
    [DataContract]
    public class ConvertedActionInputMapping
    {
        [DataMember]
        public DataValueType ValueType {get; set;}
        [DataMember]
        public string? ValueData { get; set; }
        [DataMember]
        public string ParameterName { get; set; } = null!;
        [DataMember]
        public string ParameterTypeName { get; set; } = null!;
    }
}
