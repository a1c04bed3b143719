/*
 * Data-contract enum with two schema kinds; each is serialised by its member name.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
	[DataContract]
	public enum LDAPSchema
	{
		[EnumMember]
		ActiveDirectory,
		[EnumMember]
		OpenLDAP,
	}
}
