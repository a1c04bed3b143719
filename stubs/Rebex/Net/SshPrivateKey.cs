// Stand-in for Rebex (not served): a private key for SSH login, read by SSH.NET.
using System.IO;
using Renci.SshNet;

namespace Rebex.Net
{
	public class SshPrivateKey
	{
		public SshPrivateKey(byte[] data, string password)
		{
			var stream = new MemoryStream(data);
			KeyFile = string.IsNullOrEmpty(password) ? new PrivateKeyFile(stream) : new PrivateKeyFile(stream, password);
		}

		internal PrivateKeyFile KeyFile { get; private set; }
	}
}
