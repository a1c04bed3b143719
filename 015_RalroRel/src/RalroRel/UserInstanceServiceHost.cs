/*
 * Hosts one named user instance as a web host service. The constructor derives the service name
 * from the instance name. OnStarting prepares the process first: an optional start delay, the
 * working directory, assembly resolution and a per-instance log file. It then fetches the
 * instance's parameters from Control and starts the UserInstance through an app domain setup, and
 * only after that hands over to the base start. The base URL is never stored but read from
 * Control's instance parameters on each access, and on stop the instance reports a Stopped status
 * back to Control.
 */
using RalroRel.Instances;
using RalroRel.Utils;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.ServerManagement.Communication;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using RenroNix.Instances.Implementations;
using Microsoft.AspNetCore.Hosting;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace RalroRel
{
	public class UserInstanceServiceHost : DelayedWebHostService
	{

		private static Log log = new Log("UserInstanceServiceHost");
		private string instanceName;

		public UserInstanceServiceHost(Func<string, string[], IWebHost> hostCreator, string instanceName) : base(hostCreator)
		{
			this.instanceName = instanceName;
			ServiceName = InstanceServiceUtil.GetInstanceServiceName(instanceName);
		}

		/// <summary>
		/// Each read asks Control again, so the value is null whenever Control has no parameters
		/// for this instance.
		/// </summary>
		protected override string BaseUrl { get => ControlInstanceCommunicationProxy.GetInstanceParameters(instanceName)?.InstanceBaseUrl; }

		protected override void OnStarting(string[] args)
		{
			// Asks for 20 * 60 * 1000 = 1,200,000 ms (20 minutes) of extra start time, because the
			// optional sleep and all setup below run before starting returns.
			RequestAdditionalTime(20 * 60 * 1000);

			if (args != null && args.Length >= 2)
			{
				log.Debug("command line '{0}'", string.Join(" ", args));
				// The switch is matched case-insensitively and needs at least two arguments, so
				// "/DELAY 5000" sleeps 5 seconds while "/delay" alone is ignored.
				if (args[0].ToLower() == "/delay")
				{
					int delay = 0;
					try
					{
						delay = int.Parse(args[1]);
					}
					catch
					{
						// A non-numeric delay stops the start with this exception instead of
						// running without a delay.
						throw new Exception("error parsing delay from command line");
					}
					Thread.Sleep(delay);
				}
			}
			// Later relative paths resolve against the base directory rather than the directory
			// the service was launched from.
			Directory.SetCurrentDirectory(BaseDirectoryConstant.BaseDirectory);
			try
			{
				AppDomain.CurrentDomain.AssemblyResolve += AssemblyHandling.AssembyResolve;
			}
			catch (Exception ex)
			{
				log.Error(ex, "Error initializing assembly resolver");
				throw new Exception("Error initializing assembly resolver", ex);
			}
			string logsDir = Path.Combine(BaseDirectoryConstant.BaseDirectory, "Logs");
			if (!Directory.Exists(logsDir))
			{
				Directory.CreateDirectory(logsDir);
			}
			// Every instance logs to its own file, e.g. instance "Sales" writes to Logs/Sales.log.
			Log.LogFilePath = Path.Combine(logsDir, instanceName + ".log");
			if (TorveNor.ServiceLayer.Settings.GetSettings().WaitForDebugger)
			{
				Debugger.Launch();
			}

			InstanceParameters p = ControlInstanceCommunicationProxy.GetInstanceParameters(instanceName);
			if (p == null)
			{
				throw new Exception("Instance parameters are not fetched from Control");
			}
			// BaseUrl is read through the property, which fetches the parameters from Control a
			// second time.
			p.InstanceBaseUrl = BaseUrl;
			InstanceAppDomainSetup setup = new InstanceAppDomainSetup();
			setup.Setup(p);
			// The instance itself is started before base.OnStarting runs, so the web host comes up
			// only after the UserInstance is running.
			setup.Start(typeof(UserInstance).FullName);

			base.OnStarting(args);
		}

		protected override void OnStopped()
		{
			base.OnStopping();

			// The Stopped status is sent under the instance id from the instance settings, not
			// under instanceName.
			ControlInstanceCommunicationProxy.SetUserInstanceStatus(TorveNor.ServiceLayer.Settings.InstanceSettings.InstanceId, InstanceStatus.Stopped, string.Empty);
		}

	}
}
