/*
 * Turns session values that start with "NS-" into accounts through stored named sessions. On
 * Initialize it registers itself with CustomSessionRegistration at Order 100, so
 * SessionUserContext consults it. A value without the prefix yields null, which lets the next
 * handler or the normal session lookup try. The named session is looked up by ID and then by
 * entity name, and its account comes from the shared account cache or the database.
 */
#region using

using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Session;

#endregion using

namespace TorveNor.ServiceLayer.Utilities
{
    public class NamedSessionHandler : ICustomSessionHandler, IInitializable
    {
        public int Order => 100;

        public Account GetAccountFromSession(string sessionValue)
        {
            Account account = null;
            if (sessionValue.StartsWith("NS-"))
            {
                // Splitting on the prefix with empty entries removed keeps the text after it:
                // "NS-daily" gives ["daily"], so the name used is "daily".
                var sessionName = sessionValue.Split(new string[] {"NS-"}, StringSplitOptions.RemoveEmptyEntries)[0];
                var session = nsorm.Fetch(sessionName);
                if (session == null)
                {
                    // When no named session has that ID, the lookup falls back to an exact match
                    // on the entity_name column.
                    session = nsorm.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, sessionName)).FirstOrDefault();
                }
                if (session == null)
                {
                    throw new InvalidUserSessionException("Invalid Named Session: " + sessionValue);
                }

                var accountId = session.ForAccountId;
                // A cached account is returned as it is. An account fetched from the database
                // below is not cached here; SessionUserContext caches it after this handler
                // returns it.
                account = SessionService.fetchedAccountCache[accountId];
                if (account != null)
                {
                    return account;
                }

                try
                {
                    account = orm.Fetch(accountId);
                }
                catch (Exception)
                {
                    throw new LoggedException(string.Format("error fetching account. Id = '{0}'", accountId));
                }
                if (account == null)
                {
                    throw (new InvalidUserSessionException(string.Format("Account '{0}' does not exist", accountId)) { SessionID = sessionValue });
                }
            }

            return account;
        }

        private static ORM<Account> orm = new();
        private static ORM<NamedSession> nsorm = new();

        /// <summary>
        /// Each Initialize call adds this instance again, so calling it twice registers the handler
        /// twice.
        /// </summary>
        public void Initialize()
        {
            CustomSessionRegistration.AddSessionHandler(this);
        }
    }
}
