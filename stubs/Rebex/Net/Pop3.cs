// Stand-in for Rebex (not served): a POP3 session, handing on to MailKit's Pop3Client. Sequence numbers
// start at 1, as in POP3 itself.
using System.Collections.Generic;
using MailKit.Net.Pop3;
using MimeKit;
using Rebex.Mail;

namespace Rebex.Net
{
	public class Pop3 : NetworkSession
	{
		private readonly Pop3Client client = new Pop3Client();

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

		public int GetMessageCount()
		{
			return client.GetMessageCount();
		}

		public Pop3MessageCollection GetMessageList(Pop3ListFields fields)
		{
			int count = client.GetMessageCount();
			IList<string> uids = (fields & Pop3ListFields.UniqueId) != 0 && count > 0 ? client.GetMessageUids() : null;
			IList<int> sizes = (fields & Pop3ListFields.Length) != 0 && count > 0 ? client.GetMessageSizes() : null;
			var list = new Pop3MessageCollection();
			for (int index = 0; index < count; index++)
			{
				HeaderList headers = (fields & Pop3ListFields.Headers) != 0 ? client.GetMessageHeaders(index) : null;
				list.Add(new Pop3MessageInfo(index + 1, uids?[index], sizes == null ? 0 : sizes[index], headers));
			}
			return list;
		}

		public Pop3MessageInfo GetMessageInfo(int sequenceNumber, Pop3ListFields fields)
		{
			int index = sequenceNumber - 1;
			string uid = (fields & Pop3ListFields.UniqueId) != 0 ? client.GetMessageUid(index) : null;
			long length = (fields & Pop3ListFields.Length) != 0 ? client.GetMessageSize(index) : 0;
			HeaderList headers = (fields & Pop3ListFields.Headers) != 0 ? client.GetMessageHeaders(index) : null;
			return new Pop3MessageInfo(sequenceNumber, uid, length, headers);
		}

		public MailMessage GetMailMessage(int sequenceNumber)
		{
			return MailMessage.FromMimeMessage(client.GetMessage(sequenceNumber - 1));
		}

		/// <summary>
		/// Marks the message deleted; the server removes it when the session ends with Disconnect.
		/// </summary>
		public void Delete(int sequenceNumber)
		{
			client.DeleteMessage(sequenceNumber - 1);
		}

		public override void Disconnect()
		{
			client.Disconnect(true);
		}

		public override void Dispose()
		{
			client.Dispose();
		}
	}
}
