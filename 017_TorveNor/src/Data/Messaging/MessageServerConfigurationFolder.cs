using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Data.Messaging
{
	/// <summary>
	/// Settings folder holding the stored configuration of each message queue.
	/// </summary>
	public class MessageServerConfigurationFolder : SystemFolderBehavior
	{
		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
			return folderEntity is BaseMessageQueueConfiguration || base.CanAddEntity(folderEntity);
		}
	}
}
