using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
	/// <summary>
	/// This chooses which directory attribute is matched against the login name.
	/// </summary>
	[DataContract]
	public enum LogonBy
	{
		[EnumMember]
		Uid,
		[EnumMember]
		EmailAddress,
	}

	/// <summary>
	/// This sets the scope of a directory sync: the whole domain or only the chosen units or
	/// groups.
	/// </summary>
	[DataContract]
	public enum ActiveDirectorySyncOption
	{
		[EnumMember]
		EntireDomain,
		[EnumMember]
		SelectedOrgUnits,
		[EnumMember]
		SelectedGroups,
	}

	/// <summary>
	/// The Active Directory servers users sign in against and are synced from, and whether
	/// Chrome single sign on is offered on the login page.
	/// </summary>
	[DataContract]
	[ORMEntity("active_directory_settings")]
	public class ActiveDirectorySettings : AbstractModuleSettings
	{
		[ORMField(typeof(ORMXmlSerializedFieldConverter))]
		private ActiveDirectoryServerRegistation[] activeDirectoryServers;

		[ORMField]
		private bool useChromeSSO;

		[ORMField]
		private bool autoSignIn;

		[DataMember]
		[PropertyClassification(new string[] { "Active Directory" }, "Servers", 0)]
		public ActiveDirectoryServerRegistation[] ActiveDirectoryServers
		{
			get { return activeDirectoryServers ?? new ActiveDirectoryServerRegistation[0]; }
			set { activeDirectoryServers = value; }
		}

		[DataMember]
		[PropertyClassification(new string[] { "Active Directory" }, "Use Chrome SSO", 1)]
		public bool USEChromeSSO
		{
			get { return useChromeSSO; }
			set { useChromeSSO = value; }
		}

		/// <summary>
		/// The login page signs the user in with Windows at once, without waiting for a click.
		/// </summary>
		[DataMember]
		[PropertyClassification(new string[] { "Active Directory" }, "Auto Sign In", 2)]
		public bool AutoSignIn
		{
			get { return autoSignIn; }
			set { autoSignIn = value; }
		}

		public static ActiveDirectorySettings GetSettings()
		{
			return ModuleSettingsAccessor<ActiveDirectorySettings>.GetSettings();
		}
	}
}
