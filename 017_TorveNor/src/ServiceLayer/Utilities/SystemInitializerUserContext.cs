/*
 * Supplies an in-memory system account for initialization. The first call builds an Account with
 * email "SYSTEM", ID "SYSTEM ACCOUNT" and no expiry, without touching the database. It is kept in
 * a static field, so later calls and all instances share the same object.
 */
#region using
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.ConfigurationStorage.Attributes;
#endregion

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable()]
[Writable()]
	public class SystemInitializerUserContext : AbstractUserContext
    {
        private static Log log = new Log("Security");
        private static Account account;

		public override Account GetAccount()
		{
		    log.Debug("getting account for System Initializer");
            if (account == null)
            {
                account = new Account();
                account.EmailAddress = "SYSTEM";
                account.AccountID = "SYSTEM ACCOUNT";
                account.NeverExpires = true; 

                // Logged only when the account is built, which happens on the first call that
                // finds the static field empty.
                log.Debug("creating account for System Initializer with email address {0}", account.EmailAddress);
            }

			return account;
		}
		public override string ToString()
		{

			return "System Initializer";
		}
    }
}
