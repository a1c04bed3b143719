// Stand-in for Rebex (not served): a list of mail addresses (From, To, CC, Bcc, Reply-To).
using System.Collections.Generic;
using MimeKit;

namespace Rebex.Mime.Headers
{
	public class MailAddressCollection : List<MailAddress>
	{
		/// <summary>
		/// Adds every address of a comma or semicolon separated list.
		/// </summary>
		public void Add(string addresses)
		{
			if (string.IsNullOrWhiteSpace(addresses))
				return;
			InternetAddressList list;
			if (InternetAddressList.TryParse(addresses.Replace(';', ','), out list))
			{
				foreach (var mailbox in list.Mailboxes)
					Add(new MailAddress(mailbox.Address, mailbox.Name));
			}
			else
			{
				Add(new MailAddress(addresses));
			}
		}

		public static implicit operator MailAddressCollection(MailAddress address)
		{
			var collection = new MailAddressCollection();
			if (address != null)
				collection.Add(address);
			return collection;
		}

		internal void CopyTo(InternetAddressList list)
		{
			foreach (var address in this)
				list.Add(address.ToMailbox());
		}

		internal static MailAddressCollection From(InternetAddressList list)
		{
			var collection = new MailAddressCollection();
			if (list != null)
			{
				foreach (var mailbox in list.Mailboxes)
					collection.Add(new MailAddress(mailbox.Address, mailbox.Name));
			}
			return collection;
		}

		public override string ToString()
		{
			return string.Join(", ", this);
		}
	}
}
