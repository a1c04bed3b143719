// Stand-in for Rebex (not served): IMAP message flags used in searches.
using System;

namespace Rebex.Net
{
	[Flags]
	public enum ImapMessageFlags
	{
		Seen = 1
	}
}
