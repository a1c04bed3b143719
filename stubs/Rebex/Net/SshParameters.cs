// Stand-in for Rebex (not served): the SSH options of an SFTP session.
namespace Rebex.Net
{
	public class SshParameters
	{
		public SshParameters()
		{
			KeyExchangeAlgorithms = (SshKeyExchangeAlgorithm)1023;
		}

		public SshKeyExchangeAlgorithm KeyExchangeAlgorithms { get; set; }

		public bool Compression { get; set; }
	}
}
