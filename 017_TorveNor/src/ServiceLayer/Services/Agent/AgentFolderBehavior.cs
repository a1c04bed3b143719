using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.Agent
{
	/// <summary>
	/// Folder of one agent; AgentService finds the agents by this behavior type.
	/// </summary>
	public class AgentFolderBehavior : DefaultFolderBehavior
	{
	}
}
