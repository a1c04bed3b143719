using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.SystemConstants;

namespace TorveNor.Design.Flow.RuleTable
{
    /// <summary>
    /// What the rule table designer shows in a column header: the anchor as text and its value
    /// resolved against the rule's current data.
    /// </summary>
    [DataContract]
    public class RuleTableHeaderDisplayData
    {
        /// <summary>
        /// Parameterless constructor for deserialization.
        /// </summary>
        public RuleTableHeaderDisplayData()
        {
        }

        public RuleTableHeaderDisplayData(RuleTableHeader header)
        {
            Id = header.Id;
            AnchorInfo = RuleUtilities.GetAnchorDisplayValue(header.Rule, new RuleTableHeaderMappingWrapper(header), header.AnchorDataMapping);

            // Values read through a password constant are never shown.
            var dataPath = (header.AnchorDataMapping as SelectValueInputMapping)?.DataPath;
            if (!string.IsNullOrWhiteSpace(dataPath) && FlowConstant.HasPasswordConstant(dataPath))
            {
                ResolvedAnchorValue = "*****";
            }
            else
            {
                ResolvedAnchorValue = RuleTableHelper.GetResolvedAnchorValue(header, header.Rule.GetResolvedStateData());
            }
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string AnchorInfo { get; set; }

        [DataMember]
        public string ResolvedAnchorValue { get; set; }
    }
}
