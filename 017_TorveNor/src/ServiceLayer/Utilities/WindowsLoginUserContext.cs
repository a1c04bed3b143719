/*
 * Resolves the account for a Windows login name. A name given as an email is first turned into the
 * account's user identifier. A name without a domain prefix gets the login prefix of the single
 * configured Active Directory server. The account is then found by exact user_identifier, passed
 * through the shared AbstractUserContext checks, and cached on the instance in a field that is not
 * serialized. These rewrites change the AccountName field itself, so after a lookup the stored
 * name can differ from what was set.
 */
#region using
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
#endregion

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable]
	[Writable()]
	public class WindowsLoginUserContext : AbstractUserContext
	{
        private static Log log = new Log("Security");

		[WritableValue()]
		private string accountName;
	
		[DataMember()]
		public string AccountName
		{
			get
			{
				return this.accountName;
			}
			set
			{
				this.accountName = value;
			}
		}

        [NonSerialized]
        private Account fetchedAccount;

        public override Account GetAccount()
        {
            if (fetchedAccount != null)
            {
                return fetchedAccount;
            }
            fetchedAccount =  this.FetchAccount(true);
            return fetchedAccount;
        }
        private Account FetchAccount(bool checkLocalIPAddress = true)
        {
            ORM<Account> orm = new ORM<Account>();
            // For Windows Login, we get the email address as the input parameter
            // The email address is translated into the correct userIdentifier so that the user account can be fetched.
            // This works for any member provider since the account is looked up directly in the database.
            if (accountName.Contains("@"))
            {
                Account account = AccountService.Instance.GetByEmail(new SystemUserContext(),this.accountName);
                if (account != null && !String.IsNullOrEmpty(account.UserIdentifier))
                    accountName = account.UserIdentifier;
            }

            Account orig = null;

            try
            {
                // Add default Ldap query scope in if this server doesn't contain DomainLoginPrefix
                if(!accountName.Contains("\\") && ActiveDirectorySettings.GetSettings().ActiveDirectoryServers.Length == 1 && !ActiveDirectorySettings.GetSettings().ActiveDirectoryServers[0].UseNoLoginPrefix)
                    accountName = $"{ActiveDirectorySettings.GetSettings().ActiveDirectoryServers[0].DomainLoginPrefix}\\{accountName}";

                // With exactly one server whose prefix is CORP and UseNoLoginPrefix off, "ann" has
                // become "CORP\ann" above; with two servers, or with a name that already contains
                // a backslash, the name is left as it was. The first exact user_identifier match
                // is taken.
                Account[] users = orm.Fetch(new FieldWhereCondition("user_identifier", QueryMatchType.Equals, this.accountName));
                if (users != null && users.Length > 0)
                {
                    orig = (Account)users[0];
                }
            }
            catch (Exception ex)
            {
                // Errors while reading the settings or querying the database both end up here as a
                // LoggedException that names the identifier.
                throw new LoggedException(string.Format("error fetching account. userIdentifier = '{0}'", this.accountName));
            }
            if (orig == null)
            {
                throw new InvalidUserSessionException(string.Format("Account '{0}' does not exist", this.accountName));
            }
            AbstractUserContext.SetAdminAccountAndCheckExpires(orig, WindowsLoginUserContext.log);
            AbstractUserContext.CheckIsConfirmed(orig, WindowsLoginUserContext.log);
            return orig;
        }

        /// <summary>
        /// Uses the cached account's email when GetAccount has already run; otherwise it performs a
        /// lookup without storing the result.
        /// </summary>
        public override String GetCurrentUserString()
        {
            if(fetchedAccount != null)
            {
                return fetchedAccount.EmailAddress;
            }
            Account account = this.FetchAccount(false);
            if(account != null)
            {
                return account.EmailAddress;
            }
            log.Error("Account was null in WindowsLoginUserContext, using account name '" + this.AccountName + "' instead");
            return this.AccountName;

        }


    }
}
