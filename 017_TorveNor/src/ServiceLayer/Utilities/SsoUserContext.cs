/*
 * Resolves the session account from a stored account id for a single sign-on session and caches
 * the Account on the instance. The admin, expiry and confirmation checks run only on the first
 * successful fetch.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Utilities
{
    using System;
    using TorveNor.ServiceLayer.Services.Accounts;
    using TorveNor.Data.ORMapper;
    using System.Runtime.Serialization;

    [Serializable]
    [Writable]
    public class SsoUserContext : AbstractUserContext
    {
        private static Log log = new Log("Security");
        [WritableValue]
        public string accountId;
        [NonSerialized]
        private Account fetchedAccount;
        /// <summary>
        /// This field is not marked NonSerialized, so a deserialized instance keeps it set and
        /// skips the checks when it fetches the account again.
        /// </summary>
        private bool accountChecked;

        private static ORM<Account> orm = new ORM<Account>();

        [DataMember]
        public string AccountID
        {
            get { return accountId; }
            set { accountId = value; }
        }

        public override Account GetAccount()
        {
            if (fetchedAccount != null)
            {
                return fetchedAccount;
            }
            else
            {
                fetchedAccount = FetchAccount();

                return fetchedAccount;
            }
        }

        private Account FetchAccount(bool checkLocalIPAddress = true)
        {
            Account account = orm.Fetch(AccountID);

            if (account == null)
            {
                throw new InvalidUserSessionException("Could not create session: Account is null.");
            }

            // The checks run before accountChecked is set, so if either one throws, the next fetch
            // repeats them.
            if (!accountChecked)
            {
                SetAdminAccountAndCheckExpires(account, log);
                CheckIsConfirmed(account, log);
                accountChecked = true;
            }

            return account;
        }

        public override string GetCurrentUserString()
        {
            // Without a cached account this fetches again but does not store the result, so
            // repeated calls query each time until GetAccount has run.
            if (fetchedAccount != null)
            {
                return fetchedAccount.EmailAddress;
            }
            else
            {
                // see if we can fetch the account.
                Account account = FetchAccount(false);

                if (account != null)
                    return account.EmailAddress;

                log.Error("Account was null in SSOUserContext, using AccountID '" + this.AccountID + "' instead");
                
                return AccountID;
            }
        }
    }
}
