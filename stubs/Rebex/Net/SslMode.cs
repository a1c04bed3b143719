// Stand-in for Rebex (not served): how a mail or FTP session is secured.
namespace Rebex.Net
{
	public enum SslMode
	{
		None,
		Implicit,
		Explicit
	}
}
