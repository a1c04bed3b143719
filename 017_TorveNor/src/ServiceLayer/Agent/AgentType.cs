namespace TorveNor.ServiceLayer.Agent
{
    /// <summary>
    /// Specifies the type of the agent.
    /// </summary>
    public enum AgentType
    {
        /// <summary>
        /// A new member goes at the end, since reordering changes the underlying value of those
        /// after it.
        /// </summary>
        Infrastructure,
        Client
    }
}
