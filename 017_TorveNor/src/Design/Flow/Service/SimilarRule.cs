using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// A rule that shares index phrases with the rule being edited, as found by
    /// RuleEditService.FindDuplicatesRules; DisplayName is "name [folder path]".
    /// </summary>
    [DataContract]
    public class SimilarRule
    {
        [DataMember]
        public string RuleId { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        public override string ToString()
        {
            return DisplayName ?? RuleId;
        }
    }
}
