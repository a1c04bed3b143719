/*
 * Data-contract action that names a flow by id, with an OnTrue flag and an array of input mappings
 * for that flow.
 */
using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion.RuleImport
{
    [DataContract]
    public class ConvertedRuleAction
    {
        [DataMember]
        public string FlowId { get; set; }
        [DataMember]
        public bool OnTrue { get; set; }
        [DataMember]
        public ConvertedActionInputMapping[] FlowInputs { get; set; }

    }
}
