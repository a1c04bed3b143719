// Stand-in for Rebex (not served): one entry of a POP3 message list.
using MimeKit;
using MimeKit.Utils;
using Rebex.Mime.Headers;

namespace Rebex.Net
{
	public class Pop3MessageInfo
	{
		internal Pop3MessageInfo(int sequenceNumber, string uniqueId, long length, HeaderList headers)
		{
			SequenceNumber = sequenceNumber;
			UniqueId = uniqueId;
			Length = length;
			if (headers != null)
			{
				Subject = headers[HeaderId.Subject];
				From = ParseAddresses(headers[HeaderId.From]);
				To = ParseAddresses(headers[HeaderId.To]);
				CC = ParseAddresses(headers[HeaderId.Cc]);
				MessageId = headers[HeaderId.MessageId];
				System.DateTimeOffset date;
				string dateText = headers[HeaderId.Date];
				if (dateText != null && DateUtils.TryParse(dateText, out date))
					Date = new MailDateTime(date);
			}
		}

		public int SequenceNumber { get; private set; }

		public string UniqueId { get; private set; }

		public long Length { get; private set; }

		public string Subject { get; private set; }

		public MailAddressCollection From { get; private set; }

		public MailAddressCollection To { get; private set; }

		public MailAddressCollection CC { get; private set; }

		public string MessageId { get; private set; }

		public MailDateTime Date { get; private set; }

		private static MailAddressCollection ParseAddresses(string value)
		{
			InternetAddressList list;
			return value != null && InternetAddressList.TryParse(value, out list) ? MailAddressCollection.From(list) : new MailAddressCollection();
		}
	}
}
