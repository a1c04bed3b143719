/*
 * Serializable bundle of one rule's progress records, sent with the rule id, a truth-table flag
 * and the designer surface.
 */
namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    using System.Runtime.Serialization;

    [DataContract]
    public sealed class RuleProgressDataHolder
    {
        [DataMember]
        public string RuleId { get; set; }

        [DataMember]
        public AbstractRuleProgressData[] Progress { get; set; }

        [DataMember]
        public bool IsTruthTable { get; set; }

        [DataMember]
        public RuleDesignerSurface RuleDesignerSurface { get; set; }
    }

}
