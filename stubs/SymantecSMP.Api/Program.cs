// Stand-in for the Symantec Management Platform's task service: serves on the given prefix, with one task.
using System;
using System.Threading;

namespace SymantecSMP.Api
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			using (TaskManagementServer server = new TaskManagementServer(args.Length > 0 ? args[0] : "http://localhost:5091/"))
			{
				Console.WriteLine("Task " + server.AddTask(args.Length > 1 ? args[1] : "Restart Computer") + " served; Ctrl+C stops it.");
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
