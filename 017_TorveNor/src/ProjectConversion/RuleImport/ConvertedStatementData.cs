/*
 * Data-contract rule statement: an anchor name, a verb, a RuleVerbNot flag, a single Value and a
 * Values array of statement values.
 */
using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion.RuleImport
{
    [DataContract]
    public class ConvertedStatementData
    {
        [DataMember]
        public string AnchorName { get; set; }
        [DataMember]
        public string Verb { get; set; }
        [DataMember]
        public bool RuleVerbNot { get; set; }
        [DataMember]
        public ConvertedStatementDataValue Value { get; set; }
        [DataMember]
        public ConvertedStatementDataValue[] Values { get; set; }
    }
}
