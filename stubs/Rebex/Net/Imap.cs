// Stand-in for Rebex (not served): an IMAP session, handing on to MailKit's ImapClient.
using System;
using System.Collections.Generic;
using System.Linq;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using Rebex.Mail;

namespace Rebex.Net
{
	public class Imap : NetworkSession
	{
		private readonly ImapClient client = new ImapClient();
		private IMailFolder folder;

		public ImapFolder CurrentFolder { get; private set; }

		public void Connect(string serverName, int serverPort)
		{
			Connect(serverName, serverPort, SslMode.None);
		}

		public void Connect(string serverName, int serverPort, SslMode security)
		{
			client.Connect(serverName, serverPort, SecurityOptions.From(security));
		}

		public void Login(string userName, string password)
		{
			client.Authenticate(userName, password);
		}

		public void SelectFolder(string folderName)
		{
			folder = string.Equals(folderName, "Inbox", StringComparison.OrdinalIgnoreCase) ? client.Inbox : client.GetFolder(folderName);
			folder.Open(FolderAccess.ReadWrite);
			CurrentFolder = new ImapFolder(folder);
		}

		public ImapMessageCollection GetMessageList(ImapListFields fields)
		{
			var list = new ImapMessageCollection();
			if (SelectedFolder.Count == 0)
				return list;
			foreach (var summary in SelectedFolder.Fetch(0, -1, Items(fields)))
				list.Add(new ImapMessageInfo(summary));
			return list;
		}

		public ImapMessageCollection Search(ImapListFields fields, params ImapSearchParameter[] criteria)
		{
			SearchQuery query = SearchQuery.All;
			foreach (var criterion in criteria ?? new ImapSearchParameter[0])
				query = query.And(criterion.Query);
			var list = new ImapMessageCollection();
			IList<UniqueId> uids = SelectedFolder.Search(query);
			if (uids.Count == 0)
				return list;
			foreach (var summary in SelectedFolder.Fetch(uids, Items(fields)).OrderBy(s => s.Index))
				list.Add(new ImapMessageInfo(summary));
			return list;
		}

		public MailMessage GetMailMessage(int sequenceNumber)
		{
			return MailMessage.FromMimeMessage(SelectedFolder.GetMessage(sequenceNumber - 1));
		}

		public MailMessage GetMailMessage(string uniqueId)
		{
			return MailMessage.FromMimeMessage(SelectedFolder.GetMessage(ToUniqueId(uniqueId)));
		}

		/// <summary>
		/// Marks the message deleted; Purge removes it from the folder.
		/// </summary>
		public void DeleteMessage(string uniqueId)
		{
			SelectedFolder.Store(ToUniqueId(uniqueId), new StoreFlagsRequest(StoreAction.Add, MessageFlags.Deleted) { Silent = true });
		}

		public void Purge()
		{
			SelectedFolder.Expunge();
		}

		public override void Disconnect()
		{
			client.Disconnect(true);
		}

		public override void Dispose()
		{
			client.Dispose();
		}

		private IMailFolder SelectedFolder
		{
			get
			{
				if (folder == null)
					throw new InvalidOperationException("No folder is selected.");
				return folder;
			}
		}

		private static UniqueId ToUniqueId(string uniqueId)
		{
			return new UniqueId(uint.Parse(uniqueId));
		}

		/// <summary>
		/// Only the Envelope flag adds anything to the fetch, so other ImapListFields values bring
		/// back just the unique id, where Rebex fetches the fields they ask for.
		/// </summary>
		private static MessageSummaryItems Items(ImapListFields fields)
		{
			var items = MessageSummaryItems.UniqueId;
			if ((fields & ImapListFields.Envelope) != 0)
				items |= MessageSummaryItems.Envelope | MessageSummaryItems.InternalDate;
			return items;
		}
	}
}
