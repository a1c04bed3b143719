/*
 * Resolves the shared guest account for anonymous callers. While the portal setting allows guests,
 * the account with the configured guest ID is loaded once and kept in a static field shared by all
 * instances. While the setting is off, every call throws, even if an account was cached earlier.
 */
#region using
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
#endregion

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable()]
	[DataContract()]
[Writable()]
	public class GuestUserContext : AbstractUserContext
	{
        private static Log log = new Log("Security");
        private static Account guestAccount = null;
        
        
        public override Account GetAccount()
		{

            // The setting is read again on every call, so turning guests off later stops the
            // cached account from being returned.
            if (guestAccount != null && ModuleSettingsAccessor<PortalSettings>.GetSettings().EnableGuestAccount)
            {
                return guestAccount;
            }
			if(!ModuleSettingsAccessor<PortalSettings>.GetSettings().EnableGuestAccount)
			{
                throw new LoggedException("Cannot login as GUEST");
			}
			else
			{
				
                    log.Debug("getting account for GUEST");
				try
				{
					ORM<Account> orm = new ORM<Account>();
                    Account account = orm.Fetch(Constants.GUEST_ACCOUNT_ID);
                    if (account == null)
                    {
                        throw new LoggedException("GUEST account does not exist");
                    }
					guestAccount = account;
					return guestAccount;
				}
				catch (System.Exception ex)
				{
                    // The not-found LoggedException thrown above is also caught here and wrapped,
                    // so callers always see this message with the cause as the inner exception.
                    throw new LoggedException("error getting account for GUEST",ex);
				}
			}

		}
        public override String ToString()
        {
            return "Guest";
        }
    }
}
