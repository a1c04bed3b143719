// Stand-in for Rebex (not served): a POP3 message list.
using System.Collections.Generic;

namespace Rebex.Net
{
	public class Pop3MessageCollection : List<Pop3MessageInfo>
	{
		public Pop3MessageInfo Find(string uniqueId)
		{
			return base.Find(m => m.UniqueId == uniqueId);
		}
	}
}
