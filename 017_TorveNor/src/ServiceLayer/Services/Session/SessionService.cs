namespace TorveNor.ServiceLayer.Services.Session
{
    using System;
    using System.Linq;

    using Newtonsoft.Json;
    using TorveNor.Data.ORMapper;
    using TorveNor.ServiceLayer.Services.Accounts;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;

    /// <summary>
    /// Keeps the login sessions of accounts: one stored SessionDataStorage row per session, found
    /// by its session id (the session value a SessionUserContext carries).
    /// </summary>
    public class SessionService
    {
        private static readonly Log log = new Log("Sessions");
        private static readonly SessionService instance = new SessionService();
        private static readonly ORM<SessionDataStorage> orm = new ORM<SessionDataStorage>();

        /// <summary>
        /// Accounts of recent sessions by account id (or the id or email they were looked up by),
        /// so a request does not fetch its account each time.
        /// </summary>
        internal static readonly TimeBoundCache<string, Account> fetchedAccountCache = new TimeBoundCache<string, Account>(TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(5));

        private ISessionListener[] sessionListeners;

        public static SessionService Instance
        {
            get { return instance; }
        }

        public static SessionService GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// One instance of each public type that implements ISessionListener, created on first use.
        /// </summary>
        public ISessionListener[] SessionListeners
        {
            get
            {
                if (sessionListeners == null)
                {
                    sessionListeners = TypeUtilities.FindAllPublicTypes(typeof(ISessionListener), true)
                        .Where(t => t.GetConstructor(Type.EmptyTypes) != null)
                        .Select(t => (ISessionListener)Activator.CreateInstance(t))
                        .ToArray();
                }
                return sessionListeners;
            }
        }

        /// <summary>
        /// Drops the cached account under both its id and its email address.
        /// </summary>
        public static void RemoveFromFetchedAccountCache(string accountId, string emailAddress)
        {
            if (!string.IsNullOrEmpty(accountId))
            {
                fetchedAccountCache.Remove(accountId);
            }
            if (!string.IsNullOrEmpty(emailAddress))
            {
                fetchedAccountCache.Remove(emailAddress);
            }
        }

        /// <summary>
        /// The session of the context: a session context gives its own session; any other context
        /// is resolved to its account (credentials are checked there) and gets that account's
        /// session, created when createSession is true. Null when there is none.
        /// </summary>
        public string GetSessionForUserContext(AbstractUserContext userContext, bool createSession = false)
        {
            if (userContext == null)
            {
                return null;
            }

            if (userContext is SessionUserContext sessionUserContext)
            {
                return IsValid(sessionUserContext.SessionValue) ? sessionUserContext.SessionValue : null;
            }

            Account account = userContext.GetAccount();
            if (account == null)
            {
                return null;
            }

            if (createSession)
            {
                return CreateSession(account.AccountID, userContext);
            }

            return SessionDataStorage.GetSessionsForAccount(account.AccountID, null)
                .Where(s => s.IsValidForTime())
                .OrderByDescending(s => s.LastUpdateDate)
                .Select(s => s.SessionId)
                .FirstOrDefault();
        }

        /// <summary>
        /// A valid session of the account, or a new one when it has none.
        /// </summary>
        public string GetOrCreateSessionForAccount(string accountId)
        {
            SessionDataStorage existing = SessionDataStorage.GetSessionsForAccount(accountId, null)
                .Where(s => s.IsValidForTime())
                .OrderByDescending(s => s.LastUpdateDate)
                .FirstOrDefault();
            if (existing != null)
            {
                existing.StoreUpdateTime();
                return existing.SessionId;
            }

            return CreateSession(accountId, null);
        }

        private string CreateSession(string accountId, AbstractUserContext source)
        {
            SessionDataStorage session = new SessionDataStorage
            {
                SessionId = Guid.NewGuid().ToString(),
                AccountId = accountId,
                Server = Environment.MachineName,
                MachineName = Environment.MachineName,
                Os = Environment.OSVersion.ToString(),
                SessionSource = source
            };
            orm.Store(session);

            foreach (ISessionListener listener in SessionListeners)
            {
                listener.SessionCreated(session.SessionId, accountId);
            }

            log.Debug(string.Format("session '{0}' created for account '{1}'", session.SessionId, accountId));
            return session.SessionId;
        }

        /// <summary>
        /// The system account's session, as a session context.
        /// </summary>
        public AbstractUserContext GetSystemUserContext()
        {
            return new SessionUserContext { SessionValue = GetOrCreateSessionForAccount(Account.SystemAccountID) };
        }

        public SessionDataStorage GetSessionData(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                return null;
            }
            return orm.Fetch(sessionId, false, false);
        }

        /// <summary>
        /// True when the session exists and has not expired; using it extends its time.
        /// </summary>
        public bool IsValid(string sessionValue)
        {
            SessionDataStorage session = GetSessionData(sessionValue);
            if (session == null || !session.IsValidForTime())
            {
                return false;
            }
            session.StoreUpdateTime();
            return true;
        }

        /// <summary>
        /// The account of a valid session; null when the session is unknown or expired.
        /// </summary>
        public string GetLoggedInUserID(string sessionValue)
        {
            return IsValid(sessionValue) ? GetSessionData(sessionValue).AccountId : null;
        }

        /// <summary>
        /// The number of sessions that have not expired (the user count of the heartbeat).
        /// </summary>
        public long GetSessionCount()
        {
            return orm.Fetch().LongCount(s => s.IsValidForTime());
        }

        public bool IsAccountLoggedIn(string accountId)
        {
            return SessionDataStorage.GetSessionsForAccount(accountId, null).Any(s => s.IsValidForTime());
        }

        /// <summary>
        /// The context the session was created from, when it was kept.
        /// </summary>
        public AbstractUserContext GetSessionSourceContext(string sessionValue)
        {
            return GetSessionData(sessionValue)?.SessionSource;
        }

        public string GetSessionMachineOS(string sessionValue)
        {
            return GetSessionData(sessionValue)?.Os;
        }

        public bool IsSessionNoTimeTranlate(string sessionValue)
        {
            return GetSessionData(sessionValue)?.NoTimeTranslate ?? false;
        }

        /// <summary>
        /// Dates of this session are shown as stored, without translating them to a user time zone.
        /// </summary>
        public void MarkSessionAsNoTimeTranslate(string sessionId)
        {
            SessionDataStorage session = GetSessionData(sessionId);
            if (session == null)
            {
                return;
            }
            session.NoTimeTranslate = true;
            orm.Store(session, false, false, "no_time_translate");
        }

        /// <summary>
        /// The additional data stored with the session, or the session's own details when none
        /// was stored; null for an unknown session.
        /// </summary>
        public AdditionalSessionData GetAdditionalSessionData(string sessionValue)
        {
            SessionDataStorage session = GetSessionData(sessionValue);
            if (session == null)
            {
                return null;
            }

            AdditionalSessionData data = string.IsNullOrEmpty(session.AdditionalData)
                ? new AdditionalSessionData()
                : JsonConvert.DeserializeObject<AdditionalSessionData>(session.AdditionalData);
            data.SessionId = session.SessionId;
            data.NoTimeTranslate = session.NoTimeTranslate;
            data.MachineName = session.MachineName;
            data.Os = session.Os;
            return data;
        }

        /// <summary>
        /// Ends the session; listeners are told it was a logout by the user.
        /// </summary>
        public void Logout(string sessionId)
        {
            SessionDataStorage session = GetSessionData(sessionId);
            if (session == null)
            {
                return;
            }

            foreach (ISessionListener listener in SessionListeners)
            {
                listener.SessionRemoved(session.SessionId, session.AccountId, true);
            }
            orm.Delete(session);
        }
    }
}
