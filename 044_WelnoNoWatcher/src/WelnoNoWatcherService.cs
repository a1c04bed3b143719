/*
 * Windows service host for the watcher: on start it prepares process-wide settings, publishes the
 * ServiceHostManagerWatcher implementation over WCF and launches the ServiceWatcher thread; on
 * stop it undoes the last two. The order in OnStart matters because the endpoint URLs read
 * Settings.InstanceSettings and the endpoint list comes from WatcherSettings.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.ComponentModel;
using TorveNor;
using ZenreLia.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;

namespace WelnoNoWatcher
{
	public class WelnoNoWatcherService : System.ServiceProcess.ServiceBase
	{
		#region Private Members
		#region Constants
		const string SERVICE_NAME = "WelnoNoWatcherService";
		#endregion
		private Log log = new Log("WelnoNoWatcherService");
		private System.ComponentModel.IContainer components = null;
		#endregion
		
		#region Constructor
		public WelnoNoWatcherService()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion
		
		#region public methods

		#region methods to handle service start stop
		protected override void OnStart(string[] args)
		{
			// Must precede the WCF registration below, since HttpEndpoint and WSHttpEndpoint read
			// its VirtualDirectory when building URLs.
			Settings.InstanceSettings = new InstanceParameters(AppDomain.CurrentDomain.FriendlyName, AppDomain.CurrentDomain.BaseDirectory, null, TorveNor.ServiceLayer.Utilities.InstanceType.Service, null, null, -1);
			// Makes relative paths, such as the bare WatcherSettings.xml fallback, resolve in the
			// executable's folder.
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

			// make sure we delete the 'Settings.xml' file so we will not use whatever decision service has saved as it's own
			if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml")))
			{
				File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml"));
			}

			if (log.IsDebugEnabled) log.LogDebug(this, "starting ZALVOVEX Watcher Win32Service");

			// create an instance and register service
			if (log.IsDebugEnabled) log.LogDebug(this, "Registering ZALVOVEX Watcher WCF Service.");
			try
			{
				// The instance registered here is the one fetched back from ServicesHolder in the
				// next step for hosting.
				ServicesHolder.RegisterService<IServiceHostManagerWatcher>(new ServiceHostManagerWatcher());
			}
			catch(Exception e)
			{
				log.LogError(null, e, "error registering service instance for " + typeof(IServiceHostManagerWatcher).FullName);
				throw new Exception("error registering service instance for " + typeof(IServiceHostManagerWatcher).FullName, e);
			}

			try
			{
				// Exposed under SERVICE_NAME on every endpoint from WatcherSettings; with defaults
				// that is HTTP, WS-HTTP, named pipe and TCP on localhost.
				WCFServiceManager.GetInstance().RegisterService
					(
						SERVICE_NAME,
						ServicesHolder.GetService<IServiceHostManagerWatcher>(),
						typeof(IServiceHostManagerWatcher),
						WatcherSettings.GetSettings().ServicesEndPoints,
						true
					);
			}
			catch (Exception e)
			{
				if (log.IsErrorEnabled) log.LogError(this, e, "Error registering wcf service.");
				throw new Exception("Error registering wcf service.", e);
			}

			try
			{
				// Started last so the control endpoints are already up; it begins in
				// TryingToConnect, and an exception thrown here makes the service start fail.
				ServiceWatcher.Start();
			}
			catch (Exception e)
			{
				if (log.IsErrorEnabled) log.LogError(this, e, "Error starting watcher thread.");
				throw new Exception("Error starting watcher thread.", e);
			}
		}

		protected override void OnStop()
		{
			try
			{
				// Each shutdown step logs and swallows its own errors, so unregistering still runs
				// if stopping the watcher fails, and OnStop never throws.
				ServiceWatcher.Stop();
			}
			catch (Exception e)
			{
				if (log.IsErrorEnabled) log.LogError(this, e, "Error stopping watcher thread.");
			}

			try
			{
				WCFServiceManager.GetInstance().UnRegisterService(typeof(IServiceHostManagerWatcher).FullName);
			}
			catch (Exception e)
			{
				if (log.IsErrorEnabled) log.LogError(this, e, "Error closing wcf service.");
			}
		}
		#endregion

		#region methods used to manage service life time
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null ) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#endregion

		#region Windows Forms Designer generated code
		/// <summary>
		/// This method is required for Windows.Forms Designer support - do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ServiceName = "ServiceHostManagerWatcher";
		}
		#endregion
	}
}
