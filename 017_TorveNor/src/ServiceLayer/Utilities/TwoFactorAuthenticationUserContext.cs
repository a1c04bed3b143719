/*
 * Resolves the session account by email address for a two-factor authentication session and caches
 * it on the instance. The cached account is not serialized and is fetched again after
 * deserialization.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable]
    [Writable]
    public class TwoFactorAuthenticationUserContext : AbstractUserContext
    {
        private static Log log = new Log("Security");
        [WritableValue]
        public string accountEmail;
        [NonSerialized]
        private Account fetchedAccount;
        private bool accountChecked;

        private static ORM<Account> orm = new ORM<Account>();

        [DataMember]
        public string AccountEmail
        {
            get { return accountEmail; }
            set { accountEmail = value; }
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
            Account[] account = null;

            // The lookup needs exactly one account with that email. No match throws, and two or
            // more matches throw as well, so a shared email address never resolves to an account.
            account = orm.Fetch(new WhereCondition[]
                                {new FieldWhereCondition("email_address", QueryMatchType.Equals, accountEmail)});

            int count = account.Length;

            if (count < 1)
                throw new LoggedException("No account with emailAddress " + accountEmail + " was found");
            if (count != 1)
                throw new LoggedException("more than one account with emailAddress " + accountEmail + " was found");

            // The single match is returned without the expiry or confirmation checks that
            // SsoUserContext runs.
            return account[0];
        }

        public override string GetCurrentUserString()
        {
            // Without a cached account this queries again and does not store the result. Because
            // FetchAccount throws when nothing matches, a missing account surfaces here as a
            // LoggedException.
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

                return accountEmail;
            }
        }
    }
}
