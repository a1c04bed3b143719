/*
 * User context that yields the account fetched by key SYSTEM ACCOUNT, allowed only when the caller
 * address is empty or localhost.
 */
using System;
using System.Linq;
using TorveNor.Utilities;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// This user context will get the system account as long as it is being ran from localhost
    /// </summary>
    [Serializable()]
    [DataContract]
    [Writable]
    public class LocalMachineUserContext : AbstractUserContext
    {
        private static Log log = new Log("Security");
        
        /// <summary>
        /// Shared by every instance once fetched; nothing in this class clears it.
        /// </summary>
        private static Account systemAccount = null;

        public override Account GetAccount()
        {

            String ipAddr = UserContextHolder.GetCallerIpAddress();
            // A null or empty caller address passes; the address is tested on every call, before
            // the cached account is returned.
            if (string.IsNullOrEmpty(ipAddr) == false && IPVerifier.IPIsLocalHost(ipAddr) == false)
            {
                throw new LoggedException("This user context can only be used from localhost");
            }

            if(systemAccount != null)
                return systemAccount;

            log.Debug("getting account for SYSTEM");
            try
            {
                ORM<Account> t_orm = new ORM<Account>();
                Account account = t_orm.Fetch("SYSTEM ACCOUNT");

                // Thrown inside the try, so the catch below wraps it in a second LoggedException.
                if(account == null)
                    throw new LoggedException("SYSTEM account does not exist");

                systemAccount = account;
                return systemAccount;

            }
            catch (Exception e)
            {

                throw new LoggedException("error getting account for SYSTEM", e);
            }
        }

        public override string ToString()
        {
            return "LocalMachineUser System";
        }
    }
}
