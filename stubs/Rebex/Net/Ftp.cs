// Stand-in for Rebex (not served): an FTP/FTPS session, handing on to FluentFTP. FluentFTP connects and
// logs in in one call, so Connect keeps the server and Login opens the session.
using System.IO;
using System.Net;
using FluentFTP;

namespace Rebex.Net
{
	public class Ftp : NetworkSession
	{
		private readonly FtpClient client = new FtpClient();

		public void Connect(string serverName, int serverPort)
		{
			Connect(serverName, serverPort, SslMode.None);
		}

		public void Connect(string serverName, int serverPort, SslMode security)
		{
			client.Host = serverName;
			client.Port = serverPort;
			switch (security)
			{
				case SslMode.Implicit:
					client.Config.EncryptionMode = FtpEncryptionMode.Implicit;
					break;
				case SslMode.Explicit:
					client.Config.EncryptionMode = FtpEncryptionMode.Explicit;
					break;
				default:
					client.Config.EncryptionMode = FtpEncryptionMode.None;
					break;
			}
		}

		public void Login(string userName, string password)
		{
			client.Credentials = new NetworkCredential(userName, password);
			client.Connect();
		}

		/// <summary>
		/// IsConnected stays false after Connect until Login has run, whereas in Rebex Connect
		/// alone opens the connection.
		/// </summary>
		public bool IsConnected
		{
			get { return client.IsConnected; }
		}

		public string CreateDirectory(string remotePath)
		{
			client.CreateDirectory(remotePath);
			return remotePath;
		}

		public bool FileExists(string remotePath)
		{
			return client.FileExists(remotePath);
		}

		public void DeleteFile(string remotePath)
		{
			client.DeleteFile(remotePath);
		}

		public void Rename(string fromPath, string toPath)
		{
			client.Rename(fromPath, toPath);
		}

		public FtpItemCollection GetList(string remotePath)
		{
			var list = new FtpItemCollection();
			foreach (var item in client.GetListing(remotePath))
				list.Add(new FtpItem(item.Name, item.Type == FtpObjectType.Directory, item.Type == FtpObjectType.File, item.Modified, item.Size));
			return list;
		}

		public long GetFile(string remotePath, string localPath)
		{
			if (client.DownloadFile(localPath, remotePath, FtpLocalExists.Overwrite) == FtpStatus.Failed)
				throw new IOException("Could not download '" + remotePath + "'.");
			return new FileInfo(localPath).Length;
		}

		public override void Disconnect()
		{
			client.Disconnect();
		}

		public override void Dispose()
		{
			client.Dispose();
		}
	}
}
