// Stand-in for the HubSpot API server: serves on the given prefix to callers with the given token.
using System;
using System.Threading;

namespace HubSpot.Api
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			using (new HubSpotApiServer(args.Length > 0 ? args[0] : "http://localhost:5090/", args.Length > 1 ? args[1] : "token"))
			{
				Console.WriteLine("HubSpot API stand-in listening; Ctrl+C stops it.");
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
