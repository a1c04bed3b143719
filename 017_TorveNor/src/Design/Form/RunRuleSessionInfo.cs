/*
 * Serializable record of a component and its surface, a list of rule IDs, the component that
 * triggered them, and a trigger type that is nullable and so may be absent.
 */
using System.Runtime.Serialization;
using TorveNor.ComponentData;
using TorveNor.Data.Messaging;

namespace TorveNor.Design.Form
{
    [DataContract]
    public class RunRuleSessionInfo
    {
        [DataMember]
        public string ComponentId { get; set; }

        [DataMember]
        public string SurfaceId { get; set; }

        [DataMember]
        public string[] RuleIds { get; set; }

        [DataMember]
        public string TriggeredByComponentId { get; set; }

        [DataMember]
        public FormTriggerType? FormTriggerType { get; set; }
    }
}
