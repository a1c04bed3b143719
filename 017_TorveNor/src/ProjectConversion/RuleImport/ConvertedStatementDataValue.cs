/*
 * Data-contract statement value: an optional name, a DataValueType, and its data as one optional
 * string or an optional string array.
 */
using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion.RuleImport
{
    [DataContract]
    public class ConvertedStatementDataValue
    {
        [DataMember]
        public string? ValueName { get; set; }
        [DataMember]
        public DataValueType ValueType { get; set; }
        [DataMember]
        public string? ValueData { get; set; }
        [DataMember]
        public string[]? ListValueData { get; set; }
    }
}
