/*
 * Serializable summary of a rule action type, holding its display title, category and full type
 * name, as produced by RuleActionTypeRegistry.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.RuleAction
{
    [DataContract]
    public class RuleActionTypeInfo
    {
        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Category { get; set; }

        [DataMember]
        public string TypeName { get; set; }

        public RuleActionTypeInfo() { }
    }
}
