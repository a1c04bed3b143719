/*
 * Data-contract group holding an array of statement data entries under one GroupType.
 */
using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion.RuleImport
{
    [DataContract]
    public class ConvertedRuleStatement
    {
        [DataMember]
        public GroupType GroupType { get; set; }
        [DataMember]
        public ConvertedStatementData[] GroupStatements { get; set; }
        
    }
}
