/*
 * Resolves the account behind a session value. The registered custom session handlers are tried in
 * Order, and the first non-null account wins. Otherwise SessionService maps the session to an
 * account ID, and the account comes from the shared cache or the database. The result is kept on
 * the instance for later calls, and newly resolved accounts get the shared account checks and are
 * added to the shared cache.
 */
#region using
using System;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Session;
#endregion

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable()]
	[DataContract()]
[Writable()]
	public class SessionUserContext : AbstractUserContext
    {
        private static Log log = new Log("Service Layer");

        private static ORM<Account> orm = new ORM<Account>();
        

		[WritableValue()]
		private string sessionValue;
	
		[DataMember()]
		public string SessionValue
		{
			get
			{
				return this.sessionValue;
			}
			set
			{
				this.sessionValue = value;
                // Keeps the base SessionId in step with the value, so GetCurrentUserString can
                // compare this session with the one it was created from.
                this.SessionId = this.sessionValue;
			}
		}

        /// <summary>
        /// Once this field is set, FetchAccount returns it without asking the handlers or
        /// SessionService again, even if SessionValue changes afterwards.
        /// </summary>
        private Account account;

        public override Account GetAccount()
        {
            return this.FetchAccount();
        }

        public AbstractUserContext CreatedFromContext
        {
            // Asks SessionService for the context this session was created from; the result can be
            // null.
            get { return SessionService.GetInstance().GetSessionSourceContext(this.sessionValue); }
        }
        private Account FetchAccount()
		{
            if (account != null)
            {
                return this.account;
            }
            else if (String.IsNullOrEmpty(this.sessionValue))
            {
                throw new InvalidUserSessionException(string.Format("Invalid Session")) { SessionID = this.SessionValue};
            }

            // Each handler's result goes straight into the field, so a null leaves it null and the
            // loop moves on; the first non-null result stops the loop.
            foreach(ICustomSessionHandler handler in CustomSessionRegistration.GetCustomSessionHandlers())
            {
                account = handler.GetAccountFromSession(SessionValue);
                if(account != null)
                {
                    break;
                }
            }

            if(account != null)
            {
                SetAdminAccountAndCheckExpires(account, log);
                CheckIsConfirmed(account, log);

                // Accounts from a handler are cached under their AccountID.
                SessionService.fetchedAccountCache[account.AccountID] = account;
            }
            else
            {
                string accountId = SessionService.GetInstance().GetLoggedInUserID(this.sessionValue);
                if (accountId == null)
                {
                    log.Debug(string.Format("session '{0}' is not valid", this.sessionValue));
                    throw new InvalidUserSessionException { SessionID = this.sessionValue };
                }
                // An account taken from the shared cache is returned without running
                // SetAdminAccountAndCheckExpires and CheckIsConfirmed again here.
                this.account = SessionService.fetchedAccountCache[accountId];
                if (this.account != null)
                {
                    return this.account;
                }
                else
                {
                    try
                    {
                        // Any fetch failure is logged with its details and reported as a
                        // LoggedException that names the account ID.
                        this.account = orm.Fetch(accountId);
                    }
                    catch (Exception ex)
                    {
                        log.Debug(string.Format("error fetching account. Id = '{0}' {1}", accountId, ex.ToString()));
                        throw new LoggedException(string.Format("error fetching account. Id = '{0}'", accountId));
                    }
                    if (this.account == null)
                    {
                        log.Debug(string.Format("Account '{0}' does not exist", accountId));
                        throw new InvalidUserSessionException(string.Format("Account '{0}' does not exist", accountId)) { SessionID = this.SessionValue };
                    }
                    else
                    {
                        SetAdminAccountAndCheckExpires(account, log);
                        CheckIsConfirmed(account, log);
                    }

                    SessionService.fetchedAccountCache[accountId] = account;
                }
            }

			return this.account;
		}
		public override string ToString()
		{
            return $"Session {this.sessionValue ?? "<null>"}";
		}

        /// <summary>
        /// When the session was created from another context with a different SessionId, that
        /// context describes the user; otherwise the base description is used.
        /// </summary>
        public override string GetCurrentUserString()
        {
            AbstractUserContext context = this.CreatedFromContext;
            if(context != null && context.SessionId != this.SessionId)
            {
                return context.GetCurrentUserString();
            }
            return base.GetCurrentUserString();
        }
    }
}
