// Stand-in for the .NET Framework's service installers of System.ServiceProcess (not served for .NET): the
// account and the name, display name, description and start mode of a Windows service, kept for its installer.
using System.Configuration.Install;

namespace System.ServiceProcess
{
	public enum ServiceAccount
	{
		LocalService,
		NetworkService,
		LocalSystem,
		User
	}

	public class ServiceProcessInstaller : Installer
	{
		public ServiceAccount Account { get; set; } = ServiceAccount.User;

		public string Username { get; set; }

		public string Password { get; set; }
	}

	public class ServiceInstaller : Installer
	{
		public string ServiceName { get; set; }

		public string DisplayName { get; set; }

		public string Description { get; set; }

		public ServiceStartMode StartType { get; set; } = ServiceStartMode.Manual;
	}
}
