// Stand-in for Rebex (not served): an SMTP session, handing on to MailKit's SmtpClient.
using MailKit.Net.Smtp;
using Rebex.Mail;

namespace Rebex.Net
{
	public class Smtp : NetworkSession
	{
		private readonly SmtpClient client = new SmtpClient();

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

		public void Send(MailMessage message)
		{
			client.Send(message.ToMimeMessage());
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
