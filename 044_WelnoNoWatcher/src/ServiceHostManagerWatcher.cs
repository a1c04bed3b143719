/*
 * Implements the WCF control contract against the "Service Host Manager" Windows service and keeps
 * the static ServiceWatcher in step, so a requested stop is not taken for a crash. Stopping halts
 * the watcher, stops the service and waits, then parks the watcher in its waiting state; starting
 * only starts the service and leaves the parked watcher to notice it. Every failure is logged and
 * rethrown wrapped in a plain Exception.
 */
using System;
using System.ServiceModel;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceProcess;

namespace WelnoNoWatcher
{
	/// <summary>
	/// IncludeExceptionDetailInFaults returns the wrapped exception details to WCF callers inside
	/// the fault.
	/// </summary>
	[ServiceBehavior(IncludeExceptionDetailInFaults=true)]
	public class ServiceHostManagerWatcher : IServiceHostManagerWatcher
	{
		#region vars
		private static readonly Log log = new Log(typeof(ServiceHostManagerWatcher)); 
		#endregion

		#region IServiceHostManagerWatcher Members
		public void StopService(AbstractUserContext context)
		{
			#region validation
			// Only a Running service can be stopped; a stopped or pending one raises an exception
			// before the watcher is touched.
			if (!IsServiceRunning(context))
			{
				log.LogError(null, string.Format("win32 service '{0}' is already stopped", "Service Host Manager"));
				throw new Exception(string.Format("win32 service '{0}' is already stopped", "Service Host Manager"));
			} 
			#endregion

			#region logic
			log.LogDebug(null ,"stopping watcher");
			try
			{
				// Halted first so the watcher's connection probe does not see the dropped socket
				// and start the service again.
				ServiceWatcher.Stop();
			}
			catch(Exception e)
			{
				log.LogError(null, e, "error stopping watcher.");
				throw new Exception("error stopping watcher.", e);
			}

			log.LogDebug(null, "stopping win32 service '{0}'", "Service Host Manager");
			try
			{
				ServiceController sc = new ServiceController("Service Host Manager");
				sc.Stop();
				// With the default setting of 2 this waits two minutes; if Stopped is not reached
				// WaitForStatus throws, and the watcher stays stopped because Wait is never
				// reached.
				TimeSpan to = TimeSpan.FromMinutes(WatcherSettings.Win32ServiceOperationTimeoutInMinutes);
				log.LogDebug(null, "waiting for 'Stopped' status of win32 service '{0}'. TimeOut = '{1}'", "Service Host Manager", to);
				sc.WaitForStatus(ServiceControllerStatus.Stopped, to);
			}
			catch(Exception e)
			{
				log.LogError(null, e, "error stopping win32 service Service Host Manager");
				throw new Exception ("error stopping win32 service Service Host Manager", e);
			}

			log.LogDebug(null, "waiting for win32 service '{0}' is running to start watching. Putting watcher in 'wait'...", "Service Host Manager");
			try
			{
				// Leaves the watcher in WaitingForService, idling until the service runs again
				// rather than starting it.
				ServiceWatcher.Wait();
			}
			catch(Exception e)
			{
				log.LogError(null, e, "error putting watcher in 'wait'.");
				throw new Exception("error putting watcher in 'wait'.", e);
			} 
			#endregion
		}

		public void StartService(AbstractUserContext context)
		{
			log.LogDebug(null, "starting win32 service '{0}'", "Service Host Manager");
			#region validation
			if (IsServiceRunning(context))
			{
				log.LogError(null, string.Format("win32 service '{0}' is already running", "Service Host Manager"));
				throw new Exception(string.Format("win32 service '{0}' is already running", "Service Host Manager"));
			} 
			#endregion

			#region logic
			try
			{
				ServiceController sc = new ServiceController("Service Host Manager");
				// The watcher, parked by StopService, sees the Running status and resumes
				// connecting by itself.
				sc.Start();
				TimeSpan to = TimeSpan.FromMinutes(WatcherSettings.Win32ServiceOperationTimeoutInMinutes);
				log.LogDebug(null, "waiting for 'Running' status of win32 service '{0}'. TimeOut = '{1}'", "Service Host Manager", to);
				sc.WaitForStatus(ServiceControllerStatus.Running, to);
			}
			catch(Exception e)
			{
				log.LogError(null, e, "error starting win32 service Service Host Manager");
				throw new Exception ("error starting win32 service Service Host Manager", e);
			} 
			#endregion
		}

		public bool IsServiceRunning(AbstractUserContext context)
		{
			log.LogDebug(null, "checking if win32 service '{0}' is running", "Service Host Manager");
			try
			{
				ServiceController sc = new ServiceController("Service Host Manager");
				// A fresh controller reads the current status each call; any state but Running,
				// including StartPending, yields false.
				return (sc.Status == ServiceControllerStatus.Running);
			}
			catch(Exception e)
			{
				log.LogError(null, e, "Error checking if win32 service Service Host Manager is running");
				throw new Exception ("Error checking if win32 service Service Host Manager is running", e);
			}
		}
		#endregion
	}
}
