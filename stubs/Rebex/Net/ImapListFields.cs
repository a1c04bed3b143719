// Stand-in for Rebex (not served): which parts of the message list an IMAP listing fetches.
using System;

namespace Rebex.Net
{
	[Flags]
	public enum ImapListFields
	{
		SequenceNumber = 1,
		UniqueId = 2,
		Envelope = 4
	}
}
