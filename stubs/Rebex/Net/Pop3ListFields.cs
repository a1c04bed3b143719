// Stand-in for Rebex (not served): which parts of the message list a POP3 listing fetches.
using System;

namespace Rebex.Net
{
	[Flags]
	public enum Pop3ListFields
	{
		SequenceNumber = 1,
		UniqueId = 2,
		Length = 4,
		Headers = 8
	}
}
