/*
 * Acts as the account with a given ID, with no rule or credential check. Every GetAccount call
 * fetches the account from the database again, with no caching, and throws
 * AccountNotFoundException naming the ID when no row exists.
 */
#region using
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
#endregion

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable()]
[Writable()]
	public class LocalImpersonationContext : AbstractUserContext
    {

        private string accountId;

        /// <summary>
        /// The parameterless constructor leaves accountId null; no property sets it, so only the
        /// other constructor gives it a value.
        /// </summary>
        public LocalImpersonationContext()
        {
        }

        public LocalImpersonationContext(string accountId)
        {
            this.accountId = accountId;
        }


        public override Account GetAccount()
        {
            ORM<Account> orm = new ORM<Account>();
            Account account = orm.Fetch(accountId);
            if (account == null)
            {
                throw new AccountNotFoundException(string.Format("account with id '{0}' was not found", accountId));
            }
            return account;
        }

    }
}
