/*
 * Serializable context carrying only a flow session id; Flow resolves the flow from that session
 * on each read, or returns null for a blank id.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Hints.Flow
{
    [DataContract]
    public class FlowHintContext
    {
        [DataMember]
        public string FlowSessionId { get; set; }

        public TorveNor.Design.Flow.Flow Flow =>
            string.IsNullOrWhiteSpace(FlowSessionId) ? null : FlowEditService.GetFlowFromSession(FlowSessionId);
    }
}
