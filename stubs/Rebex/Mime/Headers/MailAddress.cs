// Stand-in for Rebex (not served): one mail address, held as MimeKit parses it.
using MimeKit;

namespace Rebex.Mime.Headers
{
	public class MailAddress
	{
		public MailAddress(string address)
		{
			MailboxAddress mailbox;
			if (MailboxAddress.TryParse(address ?? string.Empty, out mailbox))
			{
				Address = mailbox.Address;
				DisplayName = mailbox.Name ?? string.Empty;
			}
			else
			{
				Address = (address ?? string.Empty).Trim();
				DisplayName = string.Empty;
			}
		}

		public MailAddress(string address, string displayName)
		{
			Address = address;
			DisplayName = displayName ?? string.Empty;
		}

		public string Address { get; set; }

		public string DisplayName { get; set; }

		internal MailboxAddress ToMailbox()
		{
			return new MailboxAddress(DisplayName ?? string.Empty, Address);
		}

		public override string ToString()
		{
			return ToMailbox().ToString();
		}
	}
}
