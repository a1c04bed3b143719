using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Agent
{
	/// <summary>
	/// Extension data of an agent's folder; the folder itself (behavior AgentFolderBehavior) is
	/// what AgentService hands out as the agent.
	/// </summary>
	[ORMEntity]
	[ExtensionForType(typeof(Folder.Folder))]
	[Writable]
	[DataContract]
	public class AgentData : AbstractEntityExtensionData
	{
		public override bool IsUserSettable
		{
			get { return false; }
		}
	}
}
