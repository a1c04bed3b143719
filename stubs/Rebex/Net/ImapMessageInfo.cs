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
			if (summary.Size.HasValue)
				Length = summary.Size.Value;
			if (summary.Envelope != null)
			{
				Subject = summary.Envelope.Subject;
				From = MailAddressCollection.From(summary.Envelope.From);
				To = MailAddressCollection.From(summary.Envelope.To);
				CC = MailAddressCollection.From(summary.Envelope.Cc);
				if (summary.Envelope.Date.HasValue)
					Date = new MailDateTime(summary.Envelope.Date.Value);
			}
		}

		public int SequenceNumber { get; private set; }

		public string UniqueId { get; private set; }

		public MailDateTime ReceivedDate { get; private set; }

		public long Length { get; private set; }

		public string Subject { get; private set; }

		public MailAddressCollection From { get; private set; }

		public MailAddressCollection To { get; private set; }

		public MailAddressCollection CC { get; private set; }

		public MailDateTime Date { get; private set; }
	}
}
