// Stand-in for Rebex (not served): one IMAP search criterion, held as a MailKit search query.
using MailKit;
using MailKit.Search;

namespace Rebex.Net
{
	public class ImapSearchParameter
	{
		private ImapSearchParameter(SearchQuery query)
		{
			Query = query;
		}

		internal SearchQuery Query { get; private set; }

		public static ImapSearchParameter HasFlagsNoneOf(ImapMessageFlags flags)
		{
			var messageFlags = MessageFlags.None;
			if ((flags & ImapMessageFlags.Seen) != 0)
				messageFlags |= MessageFlags.Seen;
			return new ImapSearchParameter(SearchQuery.NotFlags(messageFlags));
		}
	}
}
