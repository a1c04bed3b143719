// Stand-in for Rebex (not served): an IMAP message list.
using System.Collections.Generic;

namespace Rebex.Net
{
	public class ImapMessageCollection : List<ImapMessageInfo>
	{
		public ImapMessageInfo Find(string uniqueId)
		{
			return base.Find(m => m.UniqueId == uniqueId);
		}
	}
}
