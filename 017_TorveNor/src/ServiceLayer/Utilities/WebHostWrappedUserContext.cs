/*
 * A user context that wraps another context together with a recorded calling IP. GetAccount
 * accepts a call only when the current caller IP is empty or localhost. It then fetches the
 * wrapped context's account and refuses it when the recorded IP is not allowed for that account
 * or, for a session context, for that session. A refusal is written to the security log before
 * LoggedException is thrown. The current-user string comes straight from the wrapped context.
 */
using System;
using System.Security.Principal;
using System.Runtime.Serialization;
using System.ServiceModel;

using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;

using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities.Logging;

namespace TorveNor.ServiceLayer.Utilities
{
    [DataContract]
    [Serializable]
    [Writable]
    public class WebHostWrappedUserContext : AbstractUserContext
    {
        #region Constructors

        /// <summary>
        /// Leaves WrappedUserContext and CallingIP null. They must be filled, for example by
        /// deserialization, before GetAccount or GetCurrentUserString is called, since both
        /// dereference the wrapped context.
        /// </summary>
        public WebHostWrappedUserContext()
        {
        }

        public WebHostWrappedUserContext(AbstractUserContext realContext, string callingIP)
        {
            this.WrappedUserContext = realContext;
            this.CallingIP = callingIP;
        }

        #endregion

        #region Properties

        [DataMember]
        public AbstractUserContext WrappedUserContext { get; set; }

        [DataMember]
        public string CallingIP { get; set; }

        #endregion

        #region Methods

        public override Account GetAccount()
        {
            string callerIp = UserContextHolder.GetCallerIpAddress();
            // An empty or missing caller IP passes this check just as a localhost address does;
            // any other address throws before the wrapped account is touched.
            if(!String.IsNullOrEmpty(callerIp) && !IPVerifier.IPIsLocalHost(callerIp))
            {
                throw new LoggedException("This user context can only be used from localhost");
            }
            Account acc = this.WrappedUserContext.GetAccount();
            // The || short-circuits: the session check runs only when the account check passes and
            // the wrapped context is a SessionUserContext.
            if (!IPVerifier.IPAddressIsAllowed(this.CallingIP, acc) ||
                ((this.WrappedUserContext is SessionUserContext) &&
                    (!IPVerifier.IPAdressIsAllowedForSession(this.CallingIP, this.WrappedUserContext as SessionUserContext))))
            {
                // acc may be null here, so the log line substitutes a fixed marker for the account
                // id.
                LogConstants.SECURITY.Warn("Login denied for account id = {0} from IP {1} - shown as you cannot login from this ip on login page.", acc != null ? acc.AccountID : "WRAPPED ACCT NOT FOUND", this.CallingIP);
                throw new LoggedException("You cannot login from this IP Address.  Please contact a system administrator.");
            }
            return acc;
        }

        public override string GetCurrentUserString()
        {
            return this.WrappedUserContext.GetCurrentUserString();
        }
        #endregion
    }
}
