// Stand-in for Rebex (not served): one entry of an IMAP message list.
using MailKit;
using Rebex.Mime.Headers;

namespace Rebex.Net
{
	public class ImapMessageInfo
	{
		internal ImapMessageInfo(IMessageSummary summary)
		{
			SequenceNumber = summary.Index + 1;
			UniqueId = summary.UniqueId.IsValid ? summary.UniqueId.Id.ToString() : null;
			if (summary.InternalDate.HasValue)
				ReceivedDate = new MailDateTime(summary.InternalDate.Value);
		}

		public int SequenceNumber { get; private set; }

		public string UniqueId { get; private set; }

		public MailDateTime ReceivedDate { get; private set; }
	}
}
