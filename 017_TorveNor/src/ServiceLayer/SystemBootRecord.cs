/*
 * Records each platform start as a stored entity, filled in just before its first save.
 * WriteRebootReason leaves the user and reason in a file in the log directory before a restart.
 * BeforeSave on the next new record reads that file and deletes it, falls back to an upgrade note,
 * and stamps version, machine name and an IPv4 address. A single entity action lets a user set the
 * reason afterwards. The fetcher registers itself to resolve records by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using TorveNor.Data.ORMapper;
using TorveNor;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer
{
    [ORMEntity]
	public class SystemBootRecord : BaseORMEntity, IPlatformEntity
	{
		[ORMPrimaryKeyField]
        string ID;
        public string Id
        {
            get => ID;
            set => ID = value;
        }

        [ORMField]
		public DateTime WhenBooted = TorveNor.Utilities.DateUtilities.Now();
		[ORMField]
		public String RestartedBy;
		[ORMField]
		public String RestartedReason;
		[ORMField]
		public String IpAddress;
		[ORMField]
		public String MachineName;
        [ORMField]
        public string Version;

		/// <summary>
		/// Any earlier file is replaced, so only the latest pair survives. A user id or reason
		/// containing a line break yields more than two lines, and BeforeSave then ignores the
		/// file.
		/// </summary>
		public static void WriteRebootReason(string userid, string reason)
		{
			string path = System.IO.Path.Combine (Settings.InstanceSettings.LogToDirectory, "RestartReason");
			if (System.IO.File.Exists(path))
			{
				System.IO.File.Delete(path);
			}
			System.IO.File.WriteAllLines(path, new string[] {userid,reason});
		}
		public string GetEntityShortName()
		{
			return "Restart " + WhenBooted.ToString ();
		}	
		public string GetEntityDescription()
		{
			return "";
		}
		public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			return new BaseActionType[]{ new GetStringAction("Set Restart Reason", "", new InvokeServiceParamMethod<string>(SetRestartReason), "Restart Reason", "Reason", "", GetTextType.ShortText){ OkActionName = "SET REASON", CancelActionName = null }};
		}
		/// <summary>
		/// RestartedBy is only filled from the root account when empty, so a user read from the
		/// reason file is kept.
		/// </summary>
		void SetRestartReason(AbstractUserContext usercontext, string entityid,string answer)
		{	
			RestartedReason = answer;
			if (String.IsNullOrEmpty (RestartedBy)) {
				RestartedBy = UserContextHolder.GetRootUserContext().GetAccount().EmailAddress;
			}
			ORM<SystemBootRecord> orm = new ORM<SystemBootRecord> ();
			orm.Store (this);
		}
		public override void BeforeSave ()
		{
			base.BeforeSave ();
			// Only new records pull the reason file and stamp details, so a later store from
			// SetRestartReason leaves them untouched.
			if (!IsNew())
				return;
			try
			{
				string path = System.IO.Path.Combine(Settings.InstanceSettings.LogToDirectory, "RestartReason");
				if (System.IO.File.Exists(path))
				{
					string[] lines = System.IO.File.ReadAllLines(path);
					if (lines.Length == 2)
					{
						RestartedBy = lines[0];
						RestartedReason = lines[1];
					}
					// The file is deleted even when it is not exactly two lines, so it cannot
					// attach to a later boot. Read or delete errors are swallowed and the record
					// is still saved.
					System.IO.File.Delete(path);
				}
			}
			catch
			{

			}
			// The upgrade note is used only when no reason came from the file and the two
			// full-version constants differ.
			if (String.IsNullOrEmpty(RestartedReason) && !ZenriVia.FULL_VERSION.Equals(ZenriVia.UPGRADE_FULL_VERSION))
			{
				RestartedReason = "Upgrade from " + ZenriVia.UPGRADE_FROM_VERSION + " to " + ZenriVia.VERSION;
			}

            
            this.Version = ZenriVia.VERSION;
			MachineName = Environment.MachineName;
            ProfilerService.Increment(ProfilerType.Usage,"StartUp",Version);


			// Takes the first qualifying IPv4 address; IpAddress stays null when none is found.
			string ip = GetMachineIps ().FirstOrDefault ();
			if (ip != null) {
				IpAddress = ip.ToString ();
			}
		}
		string[] GetMachineIps()
		{
			List<string> ips = new List<string> ();
			foreach (NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces()) 
			{
				if (IsUsableNetworkType (network.NetworkInterfaceType) && network.OperationalStatus == OperationalStatus.Up)
				{
					IPInterfaceProperties ipInfo = network.GetIPProperties ();
					foreach (UnicastIPAddressInformation host in ipInfo.UnicastAddresses) {
						if (host.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
						{
							ips.Add(host.Address.ToString());
						}
					}
				}
			}
			return ips.ToArray ();
		}
		/// <summary>
		/// Accepts the listed Ethernet and wireless types plus Unknown; every other interface type
		/// is skipped.
		/// </summary>
		bool IsUsableNetworkType(NetworkInterfaceType networkInterfaceType)
		{
			switch (networkInterfaceType) {
			case NetworkInterfaceType.Ethernet:
			case NetworkInterfaceType.Ethernet3Megabit:
			case NetworkInterfaceType.FastEthernetFx:
			case NetworkInterfaceType.FastEthernetT:
			case NetworkInterfaceType.GigabitEthernet:
			case NetworkInterfaceType.Wireless80211:
				return true;
			default:
				return networkInterfaceType == NetworkInterfaceType.Unknown;
			}
		}
	}

	public class RestartPlatformEntityFetcher : IPlatformEntityFetcher, IInitializable
	{
		public IPlatformEntity GetPlatformEntity(string id, System.Type type)
		{
			SystemBootRecord boot = new ORM<SystemBootRecord>().Fetch(id);
			if (boot != null) {
				return boot;	
			}
			else {
				// A named null entity is returned instead of null when no record has this id.
				return new NamedNullEntity ("Entity Not Found");
			}
		}
		public void Initialize()
		{
			PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(SystemBootRecord), this);
		}
	}
}
