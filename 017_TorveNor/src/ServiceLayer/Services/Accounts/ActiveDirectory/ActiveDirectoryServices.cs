using System;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
	/// <summary>
	/// The server side of the Active Directory services used at sign in: which registered server a
	/// directory user belongs to, and adding the account of a directory user on first login.
	/// </summary>
	public class ActiveDirectoryServices
	{
		private static readonly Log log = new Log("Active Directory");

		public static ActiveDirectoryServices Instance => ServicesHolder.GetService(() => new ActiveDirectoryServices());

		/// <summary>
		/// The registered server of a login name: DOMAIN\user matches a server by its login prefix
		/// or domain name, user@domain by its domain name or default email domain, and a name
		/// without domain the first server that takes names without a prefix. Null when none does.
		/// </summary>
		public ActiveDirectoryServerRegistation GetActiveDirectoryServerRegistationForUser(string adUser)
		{
			if (string.IsNullOrWhiteSpace(adUser))
			{
				return null;
			}
			ActiveDirectoryServerRegistation[] servers = ActiveDirectorySettings.GetSettings().ActiveDirectoryServers;
			int slash = adUser.IndexOf('\\');
			if (slash > 0)
			{
				string prefix = adUser.Substring(0, slash);
				return servers.FirstOrDefault(s => string.Equals(s.DomainLoginPrefix, prefix, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(s.DomainName, prefix, StringComparison.OrdinalIgnoreCase));
			}
			int at = adUser.LastIndexOf('@');
			if (at > 0)
			{
				string domain = adUser.Substring(at + 1);
				return servers.FirstOrDefault(s => string.Equals(s.DomainName, domain, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(s.DefaultEmailDomain, domain, StringComparison.OrdinalIgnoreCase));
			}
			return servers.FirstOrDefault(s => s.UseNoLoginPrefix);
		}

		/// <summary>
		/// Reads the directory user from its server (by account name, or by mail address for a
		/// server that logs on by email) and adds its account as the sync job would, with the
		/// server's default groups.
		/// </summary>
		public void AddActiveDirectoryAccount(string adUser)
		{
			ActiveDirectoryServerRegistation server = GetActiveDirectoryServerRegistationForUser(adUser);
			if (server == null)
			{
				throw new InvalidOperationException(string.Format("No Active Directory server is registered for '{0}'.", adUser));
			}

			string filter;
			int slash = adUser.IndexOf('\\');
			if (server.LogonBy == LogonBy.EmailAddress && adUser.IndexOf('@') > 0 && slash < 0)
			{
				filter = "(" + UserProperties.EMAILADDRESS + "=" + ActiveDirectoryServerRegistation.EscapeFilterValue(adUser) + ")";
			}
			else
			{
				string name = slash >= 0 ? adUser.Substring(slash + 1) : adUser;
				int at = name.LastIndexOf('@');
				if (at > 0)
				{
					name = name.Substring(0, at);
				}
				filter = "(" + UserProperties.SAMACCOUNTNAME + "=" + ActiveDirectoryServerRegistation.EscapeFilterValue(name) + ")";
			}
			filter = "(&(objectCategory=person)(objectClass=user)" + filter + ")";

			using (LdapConnection connection = new LdapConnection(server.Server))
			{
				connection.AuthType = AuthType.Basic;
				connection.SessionOptions.ProtocolVersion = 3;
				connection.Bind(new NetworkCredential(server.ElevatedUserName, server.ElevatedUserPassword));

				SearchRequest request = new SearchRequest(server.BaseDN, filter, SearchScope.Subtree, UserProperties.SAMACCOUNTNAME, UserProperties.EMAILADDRESS, UserProperties.FIRSTNAME, UserProperties.LASTNAME, UserProperties.USN_CHANGED);
				SearchResponse response = (SearchResponse)connection.SendRequest(request);
				if (response.Entries.Count == 0)
				{
					throw new InvalidOperationException(string.Format("The user '{0}' was not found in the directory of {1}.", adUser, server.DomainName));
				}
				log.Debug("Adding the account of directory user {0}", adUser);
				ActiveDirectorySyncJob.SyncUser(UserContextHolder.GetRootUserContext(), server, response.Entries[0]);
			}
		}
	}
}
