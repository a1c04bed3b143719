/*
 * Hint data types for the rule and truth table editors. Three of them carry the ID of the rule
 * step they point at. The others add nothing to the base hint fields.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints.RuleTruthTable
{
    [DataContract]
    public class SetDataHintData : AbstractHintData
    {
        /// <summary>
        /// The ID of the rule step this hint applies to.
        /// </summary>
        [DataMember]
        public string RuleStepId { get; set; }
    }

    [DataContract]
    public class SetRuleHintData : AbstractHintData
    {
        [DataMember]
        public string RuleStepId { get; set; }
    }

    [DataContract]
    public class SetValueHintData : AbstractHintData
    {
        [DataMember]
        public string RuleStepId { get; set; }
    }

    [DataContract]
    public class SetRowResultHintData : AbstractHintData
    {
    }

    [DataContract]
    public class AddRowHintData : AbstractHintData
    {
    }

    [DataContract]
    public class AddColHintData : AbstractHintData
    {
    }

    [DataContract]
    public class AddRuleHintData : AbstractHintData
    {
    }
}
