/*
 * Persists a session as a row in entity_account_session, with the user context serialized to
 * bytes. BeforeSave stamps the update time, pushes the expiry forward to at least now plus the
 * configured session length, and records the caller IP unless ForceIP was called first. AfterSave
 * can purge other sessions once the license has expired, and it archives a history copy when
 * auditing is on. A nested job deletes expired rows every 30 minutes. StoreUpdateTime and
 * SetExpirationDate write only the expiry and update columns, asynchronously.
 */
namespace TorveNor.ServiceLayer.Services.Session
{
    using System;
    using System.Linq;

    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using static TorveNor.Design.ConfigurationStorage.DataGraph;
    using TorveNor.ServiceLayer.Services.Accounts;
    using TorveNor.ServiceLayer.Services.AuditService;
    using TorveNor.ServiceLayer.Services.Portal;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;

    [ORMEntity("entity_account_session")]
    public class SessionDataStorage : BaseORMEntity
    {
        /// <summary>
        /// The static constructor creates this log and the ORM below. Every instance and the nested
        /// cleanup job share them.
        /// </summary>
        private static readonly Log log;
        private static ORM<SessionDataStorage> orm;

        [ORMPrimaryKeyField]
        private string sessionId;

        [ORMField]
        private string accountId;

        [ORMField]
        private DateTime expireDate;

        [ORMField]
        private DateTime lastUpdateDate;

        /// <summary>
        /// Defaults to the moment the object is constructed.
        /// </summary>
        [ORMField]
        private DateTime createdDate = DateUtilities.Now();

        /// <summary>
        /// Holds the serialized bytes of the user context. SessionSource decodes them lazily and
        /// caches the result in _source.
        /// </summary>
        [ORMField]
        private byte[] sessionSource;

        [ORMField]
        private bool noTimeTranslate;

        [ORMField]
        private string machineName;

        [ORMField]
        private string os;

        [ORMField("ip_address")]
        private string _ipAddress;

        [ORMField]
        private string additionalData;

        [ORMField]
        private string server;

        /// <summary>
        /// Not persisted. It is set by ForceIP and consumed by the next BeforeSave, so that one
        /// save keeps the forced address instead of the caller's.
        /// </summary>
        private bool forceIp;
        private AbstractUserContext _source;
        /// <summary>
        /// Caches the portal's session length on first use. Settings changed after that do not
        /// affect this instance.
        /// </summary>
        private Nullable<TimeSpan> sessionTime;

        static SessionDataStorage()
        {
            orm = new ORM<SessionDataStorage>();
			log = new Log("Sessions");
        }

        public SessionDataStorage() { }

        public string SessionId
        {
            get { return this.sessionId; }
            set { this.sessionId = value; }
        }

        public string Server
        {
            get { return this.server; }
            set { this.server = value; }
        }

        public string AccountId
        {
            get { return this.accountId; }
            set { this.accountId = value; }
        }

        public string AdditionalData
        {
            get { return this.additionalData; }
            set { this.additionalData = value; }
        }

        public DateTime CreatedDate
        {
            get { return this.createdDate; }
            set { this.createdDate = value; }
        }

        public DateTime ExpireDate
        {
            get { return this.expireDate; }
            set { this.expireDate = value; }
        }

        public DateTime LastUpdateDate
        {
            get { return this.lastUpdateDate; }
            set { this.lastUpdateDate = value; }
        }

        public bool NoTimeTranslate
        {
            get { return this.noTimeTranslate; }
            set { this.noTimeTranslate = value; }
        }

        public string MachineName
        {
            get { return this.machineName; }
            set { this.machineName = value; }
        }

        public string Os
        {
            get { return this.os; }
            set { this.os = value; }
        }

        public string IpAddress
        {
            get { return this._ipAddress; }
            set { this._ipAddress = value; }
        }

        /// <summary>
        /// A localhost address is ignored completely: neither the flag nor the IP changes, so the
        /// next save takes the caller's IP as usual.
        /// </summary>
        internal void ForceIP(string ip)
        {
            if (!IPVerifier.IPIsLocalHost(ip))
            {
                forceIp = true;
                this.IpAddress = ip;
            }
        }

        public AbstractUserContext SessionSource
        {
            // Returns the cached context if there is one. Otherwise it deserializes the bytes once
            // with ForceUpdate. Missing or empty bytes give null, which is not cached, so every
            // later call checks again.
            get
            {
                if (_source != null)
                    return _source;

                if (sessionSource == null || sessionSource.Length == 0)
                    return null;

                _source = (AbstractUserContext)WritableHelper.Read(sessionSource, ReferenceUpdatePolicy.ForceUpdate);
                return _source;
            }
            set
            {
                _source = value;
                // A non-null value is serialized at once, so the stored bytes match the cached
                // object.
                if (_source != null)
                {
                    sessionSource = WritableHelper.Write(_source);
                }
            }
        }

        internal TimeSpan SessionTime
        {
            get
            {
                return (TimeSpan)(sessionTime ?? (sessionTime = ModuleSettingsAccessor<PortalSettings>.GetSettings().UserSessionLength));
            }
        }

        public override void BeforeSave()
        {
            this.LastUpdateDate = DateUtilities.Now();

            // The expiry is only ever extended, never shortened. With a 20-minute session length,
            // a save at 10:00 moves an expiry of 10:05 to 10:20 but keeps an expiry of 11:00.
            if (ExpireDate < DateUtilities.Now().Add(SessionTime))
            {
                ExpireDate = DateUtilities.Now().Add(SessionTime);
            }

            // A forced IP survives exactly one save. When the caller is localhost, the stored
            // address is left untouched.
            if (forceIp)
            {
                forceIp = false;
            }
            else if (!IPVerifier.IPIsLocalHost(UserContextHolder.GetCallerIpAddress()))
            {
                this.IpAddress = UserContextHolder.GetCallerIpAddress();
            }

            base.BeforeSave();
        }

        public static SessionDataStorage[] GetSessionsForAccount(string accountId, string ipAddress)
        {
            // The account filter runs in the database and the IP filter in memory. A null
            // ipAddress returns all of the account's sessions.
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("account_id", QueryMatchType.Equals, accountId) }, false, false).Where(s => ipAddress == null || s.IpAddress == ipAddress).ToArray();
        }

        public bool IsValidForTime()
        {
            // The comparison is strict, so a session whose expiry equals the current time counts
            // as expired.
            return DateUtilities.Now() < this.expireDate;
        }

        public override void AfterSave()
        {
            base.AfterSave();
            // This applies only to DefaultLicensePolicy. If GetExpirationDate returns null, the
            // lifted comparison is false and nothing is deleted.
            if (LicensePolicyRegistry.GetLicensePolicy() is DefaultLicensePolicy)
            {
                DateTime? expiresOn = LicensePolicyRegistry.GetLicensePolicy().GetExpirationDate();
                if (expiresOn < DateUtilities.Now())
                {
                    // Loads every session, then keeps those from another account, not "SYSTEM
                    // ACCOUNT", and from a different IP. Sessions that share this session's
                    // account or IP survive.
                    SessionDataStorage[] sessions = orm.Fetch(false, false).Where(ss => ss.AccountId != this.AccountId
                        && ss.AccountId != "SYSTEM ACCOUNT" && ss.IpAddress != this.IpAddress).ToArray();
                    log.Warn("Sessions are being deleted as the Licence has expired");
                    Array.ForEach(sessions, a => a.Delete());
                }
            }

            // Both SessionAuditEnabled and UserLogin must be on. The copy is marked archived and
            // dated now plus the configured number of days.
            if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().SessionAuditEnabled && ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
            {
                var sessionHistory = new SessionDataStorageHistory(this) { Archived = true };
                sessionHistory.ArchivedDate = DateUtilities.FastNow().AddDays(ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().AutoArchiveSessionHistoryAfterDays);
                // SessionDataStorageHistory overrides AfterSave with an empty body, so storing the
                // copy cannot recurse or trigger the license purge.
                sessionHistory.Store();
            }
        }

        public void StoreUpdateTime()
        {
            // Throttles writes to one per 120 seconds after lastUpdateDate. With a last update at
            // 10:00:00, a call at 10:01:30 writes nothing, while one at 10:02:01 writes.
            if (DateUtilities.FastNow() > (lastUpdateDate.AddSeconds(120)))
            {
                //update at most every 120 seconds. If a user has too many requests browsing the website this can hit the database
                //too many times.
                orm.StoreAsync(this, false, true, "expire_date", "last_update_date");
            }
        }

        /// <summary>
        /// The date is not checked, so a past date makes IsValidForTime false and lets the cleanup
        /// job remove the row.
        /// </summary>
        public void SetExpirationDate(DateTime date)
        {
            this.expireDate = date;
            orm.StoreAsync(this, false, false, "expire_date", "last_update_date");
        }

        /// <summary>
        /// Initialize schedules the first run 30 minutes out, and each Run queues the next one. The
        /// result is a repeating 30-minute cycle.
        /// </summary>
        private class ClearOldSessionsJob : IThreadJob, IInitializable
        {
            public string Id
            {
                get { return "Clear Old Authentication Sessions"; }
            }

            public void Run()
            {
                try
                {
                    SessionDataStorage[] expired = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("expire_date", QueryMatchType.LessThan, DateUtilities.Now()) }, false, false);
                    if (expired != null)
                    {
                        foreach (SessionDataStorage session in expired)
                        {
                            // Every listener learns of the removal, with false as the third
                            // argument, before the row is deleted.
                            if (SessionService.GetInstance().SessionListeners.Length > 0)
                            {
                                foreach (ISessionListener iListen in SessionService.GetInstance().SessionListeners)
                                {
                                    iListen.SessionRemoved(session.sessionId, session.accountId, false);
                                }
                            }

                            orm.Delete(session);

                            // An audit message is posted per expired session whenever UserLogin is
                            // on, independently of SessionAuditEnabled.
                            if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
                            {
                                AuditSteps.PostAuditMessage(typeof(Account).FullName, session.AccountId, ChangeType.Activity, "Session Expired Logout");
                            }
                        }
                    }
                }
                finally
                {
                    // Because it sits in finally, the job is requeued even when the fetch, a
                    // listener or the delete throws.
                    ThreadJobService.AddToQueue(DateUtilities.Now().AddMinutes(30), this);
                }
            }

            public void Initialize()
            {
                ThreadJobService.AddToQueue(DateUtilities.Now().AddMinutes(30), this);
            }
        }

    }
}
