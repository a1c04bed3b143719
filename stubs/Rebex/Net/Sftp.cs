// Stand-in for Rebex (not served): an SFTP session, handing on to SSH.NET. SSH.NET needs the login to
// open a connection, so Connect keeps the server and options and Login opens the session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renci.SshNet;

namespace Rebex.Net
{
	public class Sftp : NetworkSession
	{
		private static readonly Dictionary<SshKeyExchangeAlgorithm, string[]> keyExchangeNames = new Dictionary<SshKeyExchangeAlgorithm, string[]>
		{
			{ SshKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1, new[] { "diffie-hellman-group1-sha1" } },
			{ SshKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1, new[] { "diffie-hellman-group14-sha1" } },
			{ SshKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1, new[] { "diffie-hellman-group-exchange-sha1" } },
			{ SshKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA256, new[] { "diffie-hellman-group-exchange-sha256" } },
			{ SshKeyExchangeAlgorithm.EllipticCurveDiffieHellmanNistP256, new[] { "ecdh-sha2-nistp256" } },
			{ SshKeyExchangeAlgorithm.EllipticCurveDiffieHellmanNistP384, new[] { "ecdh-sha2-nistp384" } },
			{ SshKeyExchangeAlgorithm.EllipticCurveDiffieHellmanNistP521, new[] { "ecdh-sha2-nistp521" } },
			{ SshKeyExchangeAlgorithm.Curve25519, new[] { "curve25519-sha256", "curve25519-sha256@libssh.org" } },
			{ SshKeyExchangeAlgorithm.DiffieHellmanGroup14SHA256, new[] { "diffie-hellman-group14-sha256" } },
			{ SshKeyExchangeAlgorithm.DiffieHellmanGroup16SHA512, new[] { "diffie-hellman-group16-sha512" } }
		};

		private string serverName;
		private int serverPort;
		private SshParameters parameters;
		private SftpClient client;

		public Sftp()
		{
			TransferType = SftpTransferType.Binary;
		}

		/// <summary>
		/// No method reads TransferType, so an Ascii transfer is copied byte for byte, unlike
		/// Rebex, which converts its line endings.
		/// </summary>
		public SftpTransferType TransferType { get; set; }

		/// <summary>
		/// IsConnected stays false after Connect until a Login has opened the client, whereas in
		/// Rebex Connect alone opens the connection.
		/// </summary>
		public bool IsConnected
		{
			get { return client != null && client.IsConnected; }
		}

		public void Connect(string serverName, int serverPort)
		{
			Connect(serverName, serverPort, null);
		}

		public void Connect(string serverName, int serverPort, SshParameters parameters)
		{
			this.serverName = serverName;
			this.serverPort = serverPort;
			this.parameters = parameters ?? new SshParameters();
		}

		public void Login(string userName, string password)
		{
			Open(new ConnectionInfo(serverName, serverPort, userName, new PasswordAuthenticationMethod(userName, password ?? string.Empty)));
		}

		public void Login(string userName, SshPrivateKey privateKey)
		{
			Open(new ConnectionInfo(serverName, serverPort, userName, new PrivateKeyAuthenticationMethod(userName, privateKey.KeyFile)));
		}

		private void Open(ConnectionInfo connectionInfo)
		{
			if (serverName == null)
				throw new InvalidOperationException("Not connected.");
			// Only the key exchanges chosen in the parameters are offered to the server.
			foreach (var algorithm in keyExchangeNames)
			{
				if ((parameters.KeyExchangeAlgorithms & algorithm.Key) == 0)
				{
					foreach (var name in algorithm.Value)
						connectionInfo.KeyExchangeAlgorithms.Remove(name);
				}
			}
			// Without compression only "none" is offered.
			if (!parameters.Compression)
			{
				foreach (var name in connectionInfo.CompressionAlgorithms.Keys.Where(k => k != "none").ToList())
					connectionInfo.CompressionAlgorithms.Remove(name);
			}
			client = new SftpClient(connectionInfo);
			client.Connect();
		}

		public string CreateDirectory(string remotePath)
		{
			Client.CreateDirectory(remotePath);
			return remotePath;
		}

		public bool FileExists(string remotePath)
		{
			return Client.Exists(remotePath) && !Client.GetAttributes(remotePath).IsDirectory;
		}

		public void DeleteFile(string remotePath)
		{
			Client.DeleteFile(remotePath);
		}

		public void Rename(string fromPath, string toPath)
		{
			Client.RenameFile(fromPath, toPath);
		}

		public FtpItemCollection GetList(string remotePath)
		{
			var list = new FtpItemCollection();
			foreach (var item in Client.ListDirectory(remotePath).Where(i => i.Name != "." && i.Name != ".."))
				list.Add(new FtpItem(item.Name, item.IsDirectory, item.IsRegularFile, item.LastWriteTime, item.Length));
			return list;
		}

		public long GetFile(string remotePath, string localPath)
		{
			using (var stream = File.Create(localPath))
			{
				Client.DownloadFile(remotePath, stream);
				return stream.Length;
			}
		}

		public override void Disconnect()
		{
			if (client != null)
				client.Disconnect();
		}

		public override void Dispose()
		{
			if (client != null)
				client.Dispose();
		}

		private SftpClient Client
		{
			get
			{
				if (client == null || !client.IsConnected)
					throw new InvalidOperationException("Not connected.");
				return client;
			}
		}
	}
}
