using System;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
	/// <summary>
	/// One Active Directory server the platform signs users in against and syncs accounts from,
	/// kept in the Active Directory settings.
	/// </summary>
	[DataContract]
	public class ActiveDirectoryServerRegistation : IExtensibleDataObject
	{
		[DataMember]
		[PropertyHidden]
		public string Id { get; set; } = Guid.NewGuid().ToString();

		[DataMember]
		[PropertyHidden]
		public string ActiveDirectorySettingsId { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Server Settings" }, "Server", 0)]
		public string Server { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Server Settings" }, "Domain Name", 1)]
		public string DomainName { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Server Settings" }, "DomainLoginPrefix", 2)]
		public string DomainLoginPrefix { get; set; }

		/// <summary>
		/// When true, a login name without a domain prefix is used as typed.
		/// </summary>
		[DataMember]
		[PropertyClassification(new string[] { "Server Settings" }, "Use No Login Prefix", 3)]
		public bool UseNoLoginPrefix { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Server Settings" }, "Base DN", 4)]
		public string BaseDN { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Server Settings" }, "Elevated User Name", 5)]
		public string ElevatedUserName { get; set; }

		[DataMember]
		[PasswordText]
		[PropertyClassification(new string[] { "Server Settings" }, "Elevated User Password", 6)]
		public string ElevatedUserPassword { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Server Settings" }, "LDAP Schema", 7)]
		public LDAPSchema LDAPSchema { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Server Settings" }, "Logon By", 8)]
		public LogonBy LogonBy { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Accounts" }, "Default Email Domain", 0)]
		public string DefaultEmailDomain { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Accounts" }, "Default Groups", 1)]
		public string[] DefaultGroups { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Accounts" }, "Auto Create Users On Initial Login", 2)]
		public bool AutoCreateUsersOnInitialLogin { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Sync" }, "Sync Option", 0)]
		public ActiveDirectorySyncOption SyncOption { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Sync" }, "Selected Org Units", 1)]
		public string[] SelectedOrgUnits { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Sync" }, "Selected Groups", 2)]
		public string[] SelectedGroups { get; set; }

		[DataMember]
		[PropertyClassification(new string[] { "Sync" }, "Sync Only Users", 3)]
		public bool SyncOnlyUsers { get; set; }

		/// <summary>
		/// Highest update sequence numbers seen by the last sync, so the next sync reads only
		/// later changes.
		/// </summary>
		[DataMember]
		[PropertyHidden]
		public long LastUserUSN { get; set; }

		[DataMember]
		[PropertyHidden]
		public long LastGroupUSN { get; set; }

		[XmlIgnore]
		[PropertyHidden]
		public ExtensionDataObject ExtensionData { get; set; }

		/// <summary>
		/// Sets the password of the directory user with the given account name, bound to the
		/// server as the elevated user. Active Directory takes the new password as the quoted
		/// string in UTF-16 in the unicodePwd attribute.
		/// </summary>
		public bool SetUserPassword(string userName, string newPassword)
		{
			using (LdapConnection connection = new LdapConnection(Server))
			{
				connection.AuthType = AuthType.Basic;
				connection.SessionOptions.ProtocolVersion = 3;
				connection.Bind(new NetworkCredential(ElevatedUserName, ElevatedUserPassword));

				SearchRequest search = new SearchRequest(BaseDN, "(sAMAccountName=" + EscapeFilterValue(userName) + ")", SearchScope.Subtree, "distinguishedName");
				SearchResponse found = (SearchResponse)connection.SendRequest(search);
				if (found.Entries.Count == 0)
				{
					LogConstants.LDAP.Warn("Cannot set the password of '{0}': the user was not found.", userName);
					return false;
				}

				byte[] password = Encoding.Unicode.GetBytes("\"" + newPassword + "\"");
				ModifyRequest modify = new ModifyRequest(found.Entries[0].DistinguishedName, DirectoryAttributeOperation.Replace, "unicodePwd", password);
				connection.SendRequest(modify);
				return true;
			}
		}

		internal static string EscapeFilterValue(string value)
		{
			StringBuilder escaped = new StringBuilder();
			foreach (char c in value)
			{
				switch (c)
				{
					case '\\': escaped.Append("\\5c"); break;
					case '*': escaped.Append("\\2a"); break;
					case '(': escaped.Append("\\28"); break;
					case ')': escaped.Append("\\29"); break;
					case '\0': escaped.Append("\\00"); break;
					default: escaped.Append(c); break;
				}
			}
			return escaped.ToString();
		}
	}
}
