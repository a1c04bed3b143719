/*
 * Entry point that hands one WelnoNoWatcherService to the Windows service control manager and
 * blocks until it stops.
 */
using System.ServiceProcess;

namespace WelnoNoWatcher
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the process
		/// </summary>
		static void Main()
		{
			ServiceBase[] services;
			services = new ServiceBase[] { new WelnoNoWatcherService() };
			ServiceBase.Run(services);
		}
	}
}
