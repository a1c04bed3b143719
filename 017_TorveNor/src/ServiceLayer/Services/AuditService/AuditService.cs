/*
 * Fans entity-change notifications out to registered audit listeners and turns audit requests into
 * AuditEntity records. Listeners live in a list guarded by listenersLock, and every register or
 * unregister rebuilds the notifyListeners array, which NotifyEntityChanged walks without the lock.
 * A ThreadVariable flag blocks nested notifications raised while listeners run. PostAudit,
 * PostAuditById and DoEntityAudit all end in StoreAuditMessage, which stores the record at once or
 * queues it, depending on the Process setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.AuditService
{
    public class AuditService : IAuditService, IInitializable
    {
        #region Singleton Property
        private static IAuditService instance;

        /// <summary>
        /// Creates the service lazily under lockInstance; the lock is taken on every read, not only
        /// the first.
        /// </summary>
        public static IAuditService Instance
        {
            get
            {
                lock (lockInstance)
                {
                    if (instance == null)
                    {
                        instance = new AuditService();
                    }
                    return instance;
                }


            }
        }
        #endregion

        #region Constants

        private Log log = new Log(typeof(AuditService));
        #endregion

        #region Public Methods
        public void NotifyEntityChanged(AbstractUserContext userContext, IORMEntity entity, ChangeType type)
        {
            // Drops the call while the notifying flag is set, and ignores audit records themselves
            // so storing one never notifies listeners.
            if (notifying.Value || entity is AuditEntity) return;

            // Set before the try so the finally block clears it on every exit, including the early
            // return when no listeners exist.
            notifying.Value = true;

            try
            {
                if (notifyListeners == null || notifyListeners.Length == 0)
                {
                    return;
                }
                foreach (IAuditListener listener in notifyListeners)
                {
                    if (listener == null) continue;

                    log.Debug("Notifying audit listener : {0}", listener);
                    // An exception from a listener ends the loop, so later listeners miss this
                    // change, and it propagates to the caller.
                    listener.EntityChanged(userContext, entity, type);
                }
            }
            finally
            {
                notifying.Value = false;
            }
        }

        public void RegisterListener(IAuditListener listener)
        {
            if (listener == null) throw new ArgumentNullException("listener");

            lock (listenersLock)
            {
                // Contains compares with Equals, so a listener equal to one already registered is
                // rejected rather than added twice.
                if (listeners.Contains(listener))
                {
                    throw new LoggedException("listener is already registered");
                }

                listeners.Add(listener);
                // Publishes a new array instead of changing the old one, so a notification loop
                // already running keeps an array that does not change under it.
                notifyListeners = listeners.ToArray();
            }
        }

        public void UnRegisterListener(IAuditListener listener)
        {
            if (listener == null) throw new ArgumentNullException("listener");

            lock (listenersLock)
            {
                listeners.Remove(listener);
                notifyListeners = listeners.ToArray();
            }
        }

        /// <summary>
        /// Call this method to add an audit message to the data store
        /// </summary>
        public void PostAudit(AbstractUserContext userContext, IORMEntity entity, ChangeType type, string notes)
        {
            if (entity == null)
            {
                return;
            }

            AuditEntity ae = new AuditEntity();
            // Account email and id are left unset here; BeforeSave fills them from this context
            // when the record is saved.
            ae.UserContext = userContext;

            ae.EntityId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity);
            ae.TimeOfChange = DateUtilities.Now();
            ae.EntityTypeName = entity.GetType().FullName;
            // Entities that are not AbstractEntity get the name "None"; EntityFolderId stays null
            // unless the entity is an AbstractFolderEntity.
            if (entity is AbstractEntity)
            {
                AbstractEntity ent = entity as AbstractEntity;
                ae.EntityName = ent.EntityName;
            }
            else
                ae.EntityName = "None";

            if (entity is AbstractFolderEntity)
            {
                AbstractFolderEntity ent = entity as AbstractFolderEntity;
                ae.EntityFolderId = ent.EntityFolderID;
            }

            ae.TypeOfChange = type;
            ae.Notes = notes;

            StoreAuditMessage(ae);
        }

        public void PostAuditById(AbstractUserContext userContext, string Id, string typeName, string entityName, ChangeType type, string notes)
        {
            // Unlike PostAudit, the account is resolved now and written directly, so BeforeSave
            // finds AccountId set and skips its lookup; a context without an account throws before
            // anything is stored. No folder id is recorded on this path.
            Accounts.Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException(string.Format("cannot get account from user context : {0}", userContext));
            }
            AuditEntity ae = new AuditEntity();
            ae.AccountEmail = account.EmailAddress;
            ae.AccountId = account.AccountID;

            ae.EntityId = Id;
            ae.TimeOfChange = DateUtilities.Now();
            ae.EntityTypeName = typeName;
            ae.EntityName = entityName;

            ae.TypeOfChange = type;
            ae.Notes = notes;

            StoreAuditMessage(ae);
        }
        #endregion

        #region IInitializable Methods
        /// <summary>
        /// The second registration reads the instance field directly, relying on the Instance call
        /// just before it to have created the service.
        /// </summary>
        public void Initialize()
        {
            Instance.RegisterListener(new DefaultAuditListener());
            // always update the Entity Cache be default
            instance.RegisterListener(new UpdateCacheAuditListener());
        }
        #endregion

        #region Helper Class
        class PostAuditThreadJob : IThreadJob
        {
            private AuditEntity auditEntity;

            public PostAuditThreadJob(AuditEntity auditEntity)
            {
                // we need to pre-assign id to make sure this job is can properly store
                // during view record processing, which might fail otherwise.
                if (auditEntity.id == null)
                {
                    auditEntity.id = SequentialGuid.NewGuid().ToString();
                }
                this.auditEntity = auditEntity;
            }
            /// <summary>
            /// The job id is the record's primary key, fixed in the constructor before the job is
            /// queued.
            /// </summary>
            public string Id
            {
                get { return auditEntity.id; }
            }

            public void Run()
            {
                orm.Store(auditEntity);
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Settings are read on every call: Queued puts the record on the job queue due
        /// immediately; any other value stores it synchronously on the calling thread.
        /// </summary>
        public static void StoreAuditMessage(AuditEntity ae)
        {
            var settings = ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings();
            if (settings.Process == AuditingProcess.Queued)
            {
                ThreadJobService.AddToQueue(DateUtilities.Now(), new PostAuditThreadJob(ae));
            }
            else
            {
                orm.Store(ae);
            }
        }

        /// <summary>
        /// Only IAuditEntity implementations are audited here, and only when AuditRecord returns
        /// true; that call also supplies the note text. Posting goes through AuditSteps, which
        /// attaches the root user context rather than a caller's.
        /// </summary>
        public static void DoEntityAudit(IORMEntity entityToAudit, ChangeType changeType)
        {
            if (entityToAudit is IAuditEntity)
            {
                IAuditEntity audit = entityToAudit as IAuditEntity;
                string message = "";
                if (audit.AuditRecord(changeType, out message))
                {
                    String typeId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entityToAudit, true);
                    // AbstractEntity instances keep their display name; other entities are posted
                    // without one.
                    if(entityToAudit is AbstractEntity)
                    {
                        AuditSteps.PostAuditMessageWithEntityName(entityToAudit.GetType().FullName, typeId, (entityToAudit as AbstractEntity).EntityName, changeType, message);
                    }
                    else
                        AuditSteps.PostAuditMessage(entityToAudit.GetType().FullName, typeId, changeType, message);
                }
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// Starts as an empty array, not null, so notifications can iterate before any listener is
        /// registered.
        /// </summary>
        private static IAuditListener[] notifyListeners = new IAuditListener[0];
        private static List<IAuditListener> listeners = new List<IAuditListener>();
        private static object listenersLock = new object();
        private static object lockInstance = new object();
        private static ThreadVariable<bool> notifying = new ThreadVariable<bool>("AuditNotifying");
        private static ORM<AuditEntity> orm = new ORM<AuditEntity>();
        #endregion
    }
}
