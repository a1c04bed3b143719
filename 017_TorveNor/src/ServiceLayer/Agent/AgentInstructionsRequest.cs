using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Agent
{
    /// <summary>
    /// What an agent sends when it asks for its instructions or reports its status: which agent it
    /// is and the state it is in.
    /// </summary>
    [DataContract]
    public class AgentInstructionsRequest
    {
        [DataMember]
        public string AgentId { get; set; }

        [DataMember]
        public string AgentState { get; set; }
    }
}
