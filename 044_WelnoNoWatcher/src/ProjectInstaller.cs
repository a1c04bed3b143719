/*
 * Installer found by installation tools through RunInstaller; it registers this process as an
 * automatically started Windows service running as LocalSystem.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace WelnoNoWatcher
{
	[RunInstaller(true)]
	public class ProjectInstaller : System.Configuration.Install.Installer
	{
		/// <summary>
		/// Sets the account the service runs under; with LocalSystem the null Username and Password
		/// are not used.
		/// </summary>
		private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
		/// <summary>
		/// ServiceName set in InitializeComponent is the name registered with the control manager;
		/// DisplayName is only the listed text.
		/// </summary>
		private System.ServiceProcess.ServiceInstaller serviceInstaller1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public ProjectInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// serviceProcessInstaller1
			//
			this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
			this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			this.serviceProcessInstaller1.Password = null;
			this.serviceProcessInstaller1.Username = null;
			//
			// serviceInstaller1
			//
			this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
			this.serviceInstaller1.Description = "Start and Stops the Service Host Manager Win32 Service";
			this.serviceInstaller1.DisplayName = "WelnoNo Manager Watcher";
			this.serviceInstaller1.ServiceName = "WelnoNo Manager";
			this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
			//
			// ProjectInstaller
			//
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

		}
		#endregion
	}
}
