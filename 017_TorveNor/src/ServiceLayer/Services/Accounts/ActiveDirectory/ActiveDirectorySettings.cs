using System.Runtime.Serialization;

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
}
