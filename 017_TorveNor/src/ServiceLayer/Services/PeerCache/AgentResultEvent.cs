/*
 * Carries an agent's instruction result from one node to a peer so the peer records it as though
 * the agent had posted it there. The sender fills InstructionId, ResultData and PeerAgentId. On
 * the receiving node, PeerCacheService.ServerEvent calls Apply, which passes all three to
 * AgentService.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Agent;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [Writable]
    [DataContract]
    public class AgentResultEvent : NotifyServerEvent
    {
        [WritableValue]
        [DataMember]
        public string InstructionId { get; set; }
        [WritableValue]
        [DataMember]
        public AgentInstructionsResult ResultData { get; set; }

        [WritableValue]
        [DataMember]
        public string PeerAgentId { get; set; }

        public override void Apply( string sourceIp )
        {
            // The result is posted under a new SystemUserContext, not under any context taken from
            // the sending node.
            LogConstants.AGENT.Debug("Applying result from forwarded node to this node. Instruction Id = [{0}]", this.InstructionId);
            SystemUserContext context = new SystemUserContext();
            AgentService.Instance.PostResult(context, this.PeerAgentId, this.InstructionId, this.ResultData);
        }

        public override string ToString()
        {
            return "Agent " + this.PeerAgentId + " Instructions " + this.InstructionId + " Result Peer Notification";
        }
    }
}
