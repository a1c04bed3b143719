// Stand-in for a mail server: receives SMTP on loopback and keeps each message as a .eml file in a folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace SmtpReceiver
{
	/// <summary>
	/// Listens on a free loopback port; every message a client sends (MAIL FROM, RCPT TO, DATA) is
	/// written whole to Folder as "&lt;n&gt;.eml".
	/// </summary>
	public class Receiver : IDisposable
	{
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		private int count;

		public Receiver(string folder)
		{
			Folder = folder;
			Directory.CreateDirectory(folder);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Task.Run(Accept);
		}

		public string Folder { get; }

		public int Port { get; }

		private async Task Accept()
		{
			while (true)
			{
				TcpClient client;
				try { client = await listener.AcceptTcpClientAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Serve(client));
			}
		}

		private void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
			using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
			{
				writer.WriteLine("220 localhost SMTP ready");
				StringBuilder envelope = new StringBuilder();
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string command = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
					switch (command)
					{
						case "EHLO":
							writer.WriteLine("250-localhost");
							writer.WriteLine("250 8BITMIME");
							break;
						case "HELO":
							writer.WriteLine("250 localhost");
							break;
						case "MAIL":
							envelope.Clear().Append("X-Envelope-From: ").Append(line.Substring(line.IndexOf(':') + 1).Trim()).Append("\r\n");
							writer.WriteLine("250 OK");
							break;
						case "RCPT":
							envelope.Append("X-Envelope-To: ").Append(line.Substring(line.IndexOf(':') + 1).Trim()).Append("\r\n");
							writer.WriteLine("250 OK");
							break;
						case "DATA":
							writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
							StringBuilder data = new StringBuilder(envelope.ToString());
							while ((line = reader.ReadLine()) != null && line != ".")
							{
								data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
							}
							int number = System.Threading.Interlocked.Increment(ref count);
							File.WriteAllText(Path.Combine(Folder, number + ".eml"), data.ToString());
							writer.WriteLine("250 OK queued as " + number);
							break;
						case "QUIT":
							writer.WriteLine("221 Bye");
							return;
						case "RSET":
							envelope.Clear();
							writer.WriteLine("250 OK");
							break;
						case "NOOP":
							writer.WriteLine("250 OK");
							break;
						default:
							writer.WriteLine("502 Command not implemented");
							break;
					}
				}
			}
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}
}
