/*
 * Static helpers that start the control instance through InstancesManager, as a ControlInstance on
 * multi-tenant servers or an UnmanagedInstance otherwise, and that stop or restart it by the
 * default instance name. A failure marks the settings status Failed, keeps the exception and
 * rethrows. A restart requested during boot sets RestartTriggered, which the start method reads
 * afterwards to stop and start again.
 */
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using System;
using TorveNor.ServiceLayer;
using RenroNix.Instances.Interfaces;
using System.Web;
using System.IO;
using System.Diagnostics;
using RenroNix.Instances;
using TorveNor.Data.Caching;
using RenroNix;

namespace RenroNix.Instances.Implementations
{
	/// <summary>
	/// Starts, stops and restarts the control instance. Its own boot runs only steps that list
	/// Host.
	/// </summary>
	internal class HostInstance: BaseInstance
	{
		static Log log = new Log("BootInitialization");

		/// <summary>
		/// Set by BaseInstance.RestartAppDomain for Control and Unmanaged instances.
		/// </summary>
		public static bool RestartTriggered = false;

		/// <summary>
		/// Holds the last exception from starting or stopping; nothing here clears it.
		/// </summary>
		public static Exception ControlInstanceError;

		public override InitializableHost Environment => InitializableHost.Host;

		public override InstanceType InstanceType => InstanceType.Host;

		internal static void StartControlInstance()
		{
			try
			{
				// Both branches use the same name, directory and connection string; only the
				// instance type and class differ.
				if (Settings.GetSettings().IsMultiTenantServer)
				{
					InstanceParameters InstanceParameters = new InstanceParameters(Settings.GetSettings().DefaultInstanceName,
						Path.Combine(Settings.GetSettings().InstanceBaseDirectory, "Control"),
						Settings.GetSettings().GetDatabaseConnectionString(),
						InstanceType.Control,
						Settings.GetSettings().VirtualDirectoryName,
						-1);

					log.Debug("Starting Control instance in Hosted mode");

					RalroRel.Instances.InstancesManager.Instance.Start<ControlInstance>(InstanceParameters);
				}
				else
				{
					InstanceParameters InstanceParameters = new InstanceParameters(
						Settings.GetSettings().DefaultInstanceName,
						Path.Combine(Settings.GetSettings().InstanceBaseDirectory, "Control"),
						Settings.GetSettings().GetDatabaseConnectionString(),
						InstanceType.Unmanaged,
						Settings.GetSettings().VirtualDirectoryName,
						-1);

					log.Debug("Starting Control instance in Unmanaged mode");

					RalroRel.Instances.InstancesManager.Instance.Start<UnmanagedInstance>(InstanceParameters);
				}

			}
			catch (Exception ex)
			{
				log.Error(ex, "Control instance failed on starting");

				Settings.InstanceSettings.Status = InstanceStatus.Failed;

				ControlInstanceError = ex;

				throw;
			}

			// Skipped when the start threw. The flag is cleared before restarting, so a flag set
			// during the restarted boot is handled by the nested start call.
			if (RestartTriggered)
			{
				log.Debug("Control instance restart triggered");
				RestartTriggered = false;

				RestartControlInstance();
			}
		}

		internal static void StopControlInstance()
		{
			try
			{
				log.Debug("Stoppping Control instance..");

				RalroRel.Instances.InstancesManager.Instance.Stop(Settings.GetSettings().DefaultInstanceName);

				log.Debug("Control instance has been stopped.");
			}
			catch (Exception ex)
			{
				log.Error(ex, "Control instance failed on stopping");

				Settings.InstanceSettings.Status = InstanceStatus.Failed;

				ControlInstanceError = ex;

				throw;
			}
		}

		internal static void RestartControlInstance()
		{
			log.Debug("Restarting Control instance..");

			// Stop runs first; both calls address the default instance name.
			StopControlInstance();

			StartControlInstance();
		}
	}
}
