/*
 * Runs as a scheduled item that pulls changed directory users over LDAP into platform accounts.
 * RunScheduledItem picks the registered servers by domain, or all of them. For each server,
 * SyncServer builds an LDAP filter from its last update sequence number and sync option, reads the
 * matches page by page, and hands each entry to SyncUser, which finds the account by login name
 * and adds or updates it. The highest number seen is stored on the server registration, and the
 * settings are saved once after every chosen server is done, so the next run reads only newer
 * changes.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
	/// <summary>
	/// Scheduled job that syncs the directory users of one registered domain, or of every
	/// registered domain, into accounts. Only users changed since the server's last sync (by
	/// update sequence number) are read; new ones get the server's default groups.
	/// </summary>
	[Writable]
	public class ActiveDirectorySyncJob : IScheduledItem
	{
		/// <summary>
		/// One log shared by all instances.
		/// </summary>
		private static Log log = new Log("Active Directory Sync");

		[WritableValue]
		private string domain;

		[WritableValue]
		private bool allDomains;

		public ActiveDirectorySyncJob(string domain, bool allDomains)
		{
			this.domain = domain;
			this.allDomains = allDomains;
		}

		public ActiveDirectorySyncJob()
		{}

		[PropertyClassification(new string[] { "Active Directory Job Information" }, "Domain", 0)]
		public string Domain
		{
			get { return domain; }
			set { domain = value; }
		}

		[PropertyClassification(new string[] { "Active Directory Job Information" }, "All Domains", 1)]
		public bool AllDomains
		{
			get { return allDomains; }
			set { allDomains = value; }
		}

		/// <summary>
		/// With AllDomains set every registered server is synced and Domain is not used. The
		/// servers' new update sequence numbers are saved with the settings.
		/// </summary>
		public void RunScheduledItem()
		{
			// Domain names are compared without case; with AllDomains false and no match, nothing
			// is synced but the settings are still saved.
			foreach (ActiveDirectoryServerRegistation server in ActiveDirectorySettings.GetSettings().ActiveDirectoryServers.Where(s => allDomains || string.Equals(s.DomainName, domain, StringComparison.OrdinalIgnoreCase)))
			{
				log.Debug("Syncing users of {0}", server.DomainName);
				SyncServer(server);
			}
			// Saved once after the loop, so if a server throws, later servers are skipped and no
			// new sequence numbers are kept.
			ModuleSettingsAccessor<ActiveDirectorySettings>.SaveSettings();
		}

		private static void SyncServer(ActiveDirectoryServerRegistation server)
		{
			AbstractUserContext userContext = UserContextHolder.GetRootUserContext();
			// Starts at the stored number, so a run that finds no users leaves it unchanged.
			long lastUSN = server.LastUserUSN;
			// Asks only for users changed after the last run: LastUserUSN 1000 gives
			// uSNChanged>=1001. The "(&" stays open for the optional group clause.
			string filter = "(&(objectCategory=person)(objectClass=user)(uSNChanged>=" + (server.LastUserUSN + 1) + ")";
			string[] searchBases = new string[] { server.BaseDN };
			// SelectedOrgUnits searches each org unit instead of the base DN, while SelectedGroups
			// keeps the base DN and narrows the filter; a null list falls back to the whole base
			// DN with no narrowing.
			if (server.SyncOption == ActiveDirectorySyncOption.SelectedOrgUnits && server.SelectedOrgUnits != null)
			{
				searchBases = server.SelectedOrgUnits;
			}
			else if (server.SyncOption == ActiveDirectorySyncOption.SelectedGroups && server.SelectedGroups != null)
			{
				// Example with groups A and B, after the closing parenthesis is added:
				// (&(objectCategory=person)(objectClass=user)(uSNChanged>=1001)(|(memberOf=A)(memberOf=B))).
				filter += "(|" + string.Concat(server.SelectedGroups.Select(g => "(memberOf=" + g + ")")) + ")";
			}
			filter += ")";

			using (LdapConnection connection = new LdapConnection(server.Server))
			{
				connection.AuthType = AuthType.Basic;
				// Version 3 is needed for the paged results control used below.
				connection.SessionOptions.ProtocolVersion = 3;
				// Binds once with the elevated account, and every search base reuses this
				// connection.
				connection.Bind(new NetworkCredential(server.ElevatedUserName, server.ElevatedUserPassword));

				foreach (string searchBase in searchBases)
				{
					SearchRequest request = new SearchRequest(searchBase, filter, SearchScope.Subtree, UserProperties.SAMACCOUNTNAME, UserProperties.EMAILADDRESS, UserProperties.FIRSTNAME, UserProperties.LASTNAME, UserProperties.USN_CHANGED);
					// Pages hold up to 500 entries; the same control is sent again with the
					// server's cookie to get the next page.
					PageResultRequestControl paging = new PageResultRequestControl(500);
					request.Controls.Add(paging);
					while (true)
					{
						SearchResponse response = (SearchResponse)connection.SendRequest(request);
						foreach (SearchResultEntry entry in response.Entries)
						{
							// Keeps the largest number seen, whatever order the entries come in.
							lastUSN = Math.Max(lastUSN, SyncUser(userContext, server, entry));
						}
						PageResultResponseControl page = response.Controls.OfType<PageResultResponseControl>().FirstOrDefault();
						// A missing control or an empty cookie means the last page has been read.
						if (page == null || page.Cookie.Length == 0)
							break;
						paging.Cookie = page.Cookie;
					}
				}
			}
			// Set only after every search base was read; SaveSettings in RunScheduledItem stores
			// it.
			server.LastUserUSN = lastUSN;
		}

		/// <summary>
		/// Adds or updates the account of one directory user, found by its login name
		/// (DomainLoginPrefix\sAMAccountName), and returns the user's update sequence number.
		/// </summary>
		internal static long SyncUser(AbstractUserContext userContext, ActiveDirectoryServerRegistation server, SearchResultEntry entry)
		{
			string samAccountName = GetValue(entry, UserProperties.SAMACCOUNTNAME);
			// Example: prefix CORP and jdoe give CORP\jdoe, and with UseNoLoginPrefix just jdoe.
			string userIdentifier = server.UseNoLoginPrefix ? samAccountName : server.DomainLoginPrefix + "\\" + samAccountName;
			// The first account with that identifier is used.
			Account account = new ORM<Account>().Fetch(new FieldWhereCondition("user_identifier", QueryMatchType.Equals, userIdentifier)).FirstOrDefault();
			bool isNew = account == null;
			if (isNew)
			{
				// A new account is marked as a person authenticated by Active Directory and tied
				// to this server.
				account = new Account { UserIdentifier = userIdentifier, AuthenticationType = UserAuthenticationType.ActiveDirectory, UserType = AccountType.Person, IdentityProviderID = server.Id };
			}
			// Email falls back from the directory value to the stored one, then to
			// sam@DefaultEmailDomain; example: jdoe with no mail attribute on a new account gives
			// jdoe@ followed by the default domain.
			account.EmailAddress = GetValue(entry, UserProperties.EMAILADDRESS) ?? account.EmailAddress ?? samAccountName + "@" + server.DefaultEmailDomain;
			// Names are overwritten even when the attribute is missing, which sets them to null.
			account.FirstName = GetValue(entry, UserProperties.FIRSTNAME);
			account.LastName = GetValue(entry, UserProperties.LASTNAME);
			// A missing uSNChanged reaches long.Parse as null, which throws and ends the run.
			account.LastUSN = long.Parse(GetValue(entry, UserProperties.USN_CHANGED));

			if (isNew)
			{
				string accountId = AccountService.Instance.AddNewAccount(userContext, account, null, null);
				// Default groups are given only to new accounts; the groups of existing ones are
				// left as they are.
				if (server.DefaultGroups != null && server.DefaultGroups.Length > 0)
				{
					AccountService.Instance.AddAccountToGroups(userContext, accountId, server.DefaultGroups);
				}
			}
			else
			{
				AccountService.Instance.UpdateAccount(userContext, account);
			}
			return account.LastUSN;
		}

		private static string GetValue(SearchResultEntry entry, string attribute)
		{
			// Returns the first value of the attribute, or null when the entry lacks it.
			return entry.Attributes.Contains(attribute) ? (string)entry.Attributes[attribute][0] : null;
		}

		public override string ToString()
		{
			// Shows the domain, or "All Domains" when the flag is set.
			return string.Format("ActiveDirectorySyncJob: {0}", allDomains ? "All Domains" : domain);
		}

		public string ShortTypeName { get { return "Active Directory Sync Job"; } }
		public bool IsHidden { get { return false; } }
	}
}
