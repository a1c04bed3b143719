/*
 * Agent event kinds; PingAgent is the only member.
 */
namespace TorveNor.ServiceLayer.Services.Agent
{
	public enum AgentEvents
	{
		PingAgent
	}
}
