using System.Xml.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.BuildVersion
{
	/// <summary>
	/// Service that exposes build details. Every call returns the same cached BuildVersion.
	/// </summary>
	[RegisterUser]
	[AutoRegisterService("BuildVersionService", typeof(IBuildVersionService))]
	[RecordReplay]
	[HoldEvents]
	public class BuildVersionService : AuthenticatedService, IBuildVersionService
	{
		private static Log log = new Log("Server");

		public static IBuildVersionService Instance
		{
			get
			{
				// This service doesn't use the User Context for anything, so don't need to use it for the singleton.
				// If usage of this a service increases, you maybe want to switch to rely on the User Context.
				return ServicesHolder.GetService<IBuildVersionService>(() => new BuildVersionService());
			}
		}

		/// <summary>
		/// The user argument is not read, so every caller gets identical data.
		/// </summary>
		public ServiceLayer.Services.BuildVersion.BuildVersion GetBuildVersion(AbstractUserContext user)
		{
			return BuildVersion.GetSettings();
		}
	}
}
