// Stand-in for an OpenID Connect provider: serves on the given URL for one client and one user.
using System;
using System.Threading;

namespace OidcProvider
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string url = args.Length > 0 ? args[0] : "http://localhost:5092/";
			OpenIdClient client = new OpenIdClient(args.Length > 1 ? args[1] : "ralrorel", args.Length > 2 ? args[2] : "secret", args.Length > 3 ? args[3] : "http://localhost:5080/Login");
			OidcProviderServer server = new OidcProviderServer(url, client, new OpenIdUser(args.Length > 4 ? args[4] : "user@example.org", args.Length > 5 ? args[5] : "password", "User"));
			Console.WriteLine("OpenID provider listening on " + url + "; Ctrl+C stops it.");
			Thread.Sleep(Timeout.Infinite);
			GC.KeepAlive(server);
		}
	}
}
