/*
 * User context that finds its account by matching the stored Facebook id against facebook_id in
 * the accounts table, caching the result per instance.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// This user context gets an account based on the facebook ID
    /// </summary>
    [Serializable()]
    [DataContract]
    [Writable]
    public class FacebookCredentialsUserContext : AbstractUserContext
    {

        /// <summary>
        /// The login setting of the user.
        /// </summary>
        [DataMember]
        [WritableValue]
        public String FacebookID
        {
            get { return facebookID;  }
            set { facebookID = value; }
        }
        [WritableValue]
        private String facebookID = null;

        /// <summary>
        /// Excluded from serialization, so a deserialized context queries again on first use.
        /// </summary>
        [NonSerialized] private Account fetchedAccount = null;

        private static Log log = new Log("Security");

        /// <summary>
        /// Only a successful lookup is cached; a miss throws InvalidUserAndPasswordException and
        /// the next call queries again, so callers get an account or an exception, never null.
        /// </summary>
        public override Account GetAccount()
        {
            if (fetchedAccount != null)
                return fetchedAccount;

            this.fetchedAccount = FetchAccount();

            if (fetchedAccount == null)
                throw new InvalidUserAndPasswordException("no account was found with facebookID = '" + facebookID + "'");

            return this.fetchedAccount;
        }

        private Account FetchAccount()
        {
            // A null id throws, while an empty string is still queried.
            if (this.facebookID == null)
                throw new LoggedException("error getting account, facebookID is null");

            ORM<Account> t_orm = new ORM<Account>();
            Account[] accts = t_orm.Fetch(
                new WhereCondition[] { new FieldWhereCondition("facebook_id", QueryMatchType.Equals, facebookID) }, false, false);

            if (accts == null)
                return null;

            // Two or more matches throw rather than picking one; zero matches and a null array
            // both return null to GetAccount.
            if (accts.Length > 1)
                throw new LoggedException("more than one account with facebookID " + facebookID + " was found");

            if (accts.Length == 0)
                return null;

            return (Account)accts[0];
        }
    }
}
