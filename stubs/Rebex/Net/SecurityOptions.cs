// Stand-in for Rebex (not served): maps Rebex's SslMode to MailKit's socket options.
using MailKit.Security;

namespace Rebex.Net
{
	internal static class SecurityOptions
	{
		internal static SecureSocketOptions From(SslMode security)
		{
			switch (security)
			{
				case SslMode.Implicit:
					return SecureSocketOptions.SslOnConnect;
				case SslMode.Explicit:
					return SecureSocketOptions.StartTls;
				default:
					return SecureSocketOptions.None;
			}
		}
	}
}
