/*
 * Loads the stored "SYSTEM ACCOUNT" account from the database once and caches it in a static field
 * shared by every instance. Later calls return the cached object. A missing row or any fetch error
 * comes out as a LoggedException wrapping the cause. RunImpersonateRule accepts any
 * SystemUserContext without calling this method.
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
	public class SystemUserContext : AbstractUserContext
    {

        private static Log log = new Log("Security");
        private static Account systemAccount = null;


		public override Account GetAccount()
		{
            if (systemAccount != null) {
                return systemAccount;
            }

            log.Debug("getting account for SYSTEM");
			try
			{
                ORM<Account> orm = new ORM<Account>();
                Account account = orm.Fetch("SYSTEM ACCOUNT");
                if (account == null)
                {
                    // This exception is caught just below and wrapped, so callers see the outer
                    // message with this one as its inner exception.
                    throw new LoggedException("SYSTEM account does not exist");
                }
				systemAccount = account;
                return systemAccount;
			}
			catch (Exception ex) 
			{
				throw new LoggedException("error getting account for SYSTEM", ex);
			}
		}
		public override string ToString()
		{

			return "System";
		}
    }
}
