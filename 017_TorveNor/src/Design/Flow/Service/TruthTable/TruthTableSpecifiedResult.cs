/*
 * Data contract with three serialized strings: a rule step id, a name and a value, all publicly
 * settable.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.TruthTable
{
    [DataContract]
    public class TruthTableSpecifiedResult
    {
        [DataMember]
        public string RuleStepId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
