/*
 * Keeps object locks in one of two stores, chosen on every call by the clustering setting: the
 * object_lock table through a shared ORM, or a process-wide concurrent dictionary. Every public
 * read and write goes through GetLock, which also deletes a lock that has run out. Expiry is
 * therefore enforced lazily when a lock is read, not by a timer. A holder is matched by account id
 * or by email. The ForSpecifiedUser methods take these values directly, while the others take them
 * from the caller's account.
 */
using System;
using System.Collections.Concurrent;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ObjectLockService
{
    /// <summary>
    /// Time-limited locks on objects (for example an assignment leased to a user). A lock is held
    /// by one user until its time runs out, it is released, or it is broken. Clustered servers
    /// share the locks through the database; a single server keeps them in memory.
    /// </summary>
    [AutoRegisterService("ObjectLockService", typeof(IObjectLockService))]
    public class ObjectLockService : AuthenticatedService, IObjectLockService
    {
        /// <summary>
        /// Both are static, so every instance of the service shares the same ORM and the same
        /// in-memory store. The dictionary lasts only as long as the process.
        /// </summary>
        internal static ORM<LockDetails> orm = new ORM<LockDetails>();
        internal static ConcurrentDictionary<string, LockDetails> cache = new ConcurrentDictionary<string, LockDetails>();

        public static IObjectLockService Instance
        {
            // Resolved through ServicesHolder, which receives this factory to build an instance
            // when it needs one.
            get { return ServicesHolder.GetService<IObjectLockService>(delegate { return new ObjectLockService(); }); }
        }

        private static bool IsClustered
        {
            // Read on every call. Locks written while clustering was off stay in memory and are
            // not seen once it is turned on, and locks in the table are not seen after it is
            // turned off.
            get { return ModuleSettingsAccessor<ClusteringSettings>.GetSettings().TurnOnClustering; }
        }

        #region storage

        /// <summary>
        /// The lock on the object, or null when there is none or it has run out (an expired lock
        /// is removed here).
        /// </summary>
        private static LockDetails GetLock(string objectId)
        {
            // A null or empty id throws before either store is touched, so every public method
            // that takes an objectId behaves the same way.
            if (string.IsNullOrEmpty(objectId))
                throw new ArgumentNullException("objectId");
            LockDetails details;
            if (IsClustered)
            {
                // Fetches the lock row by its primary key.
                details = orm.Fetch(objectId, false, false);
            }
            else
            {
                cache.TryGetValue(objectId, out details);
            }
            // An expired lock is deleted as soon as it is read. Callers never see it, and the
            // object becomes free to lock again.
            if (details != null && details.IsExpired)
            {
                RemoveLock(objectId);
                return null;
            }
            return details;
        }

        private static void StoreLock(LockDetails details)
        {
            // Writing by ObjectId replaces any existing lock for that object, in either store.
            if (IsClustered)
                orm.Store(details);
            else
                cache[details.ObjectId] = details;
        }

        private static void RemoveLock(string objectId)
        {
            if (IsClustered)
            {
                // Checks that the row exists first, so removing an absent lock does nothing, just
                // as TryRemove does for the dictionary.
                if (orm.Exists(objectId, false))
                    orm.Delete(objectId);
            }
            else
            {
                LockDetails removed;
                cache.TryRemove(objectId, out removed);
            }
        }

        private static bool IsHeldBy(LockDetails details, string userId, string emailAddress)
        {
            return details != null
                && ((!string.IsNullOrEmpty(userId) && details.LockedByUserId == userId)
                    || (!string.IsNullOrEmpty(emailAddress) && string.Equals(details.LockedByEmail, emailAddress, StringComparison.OrdinalIgnoreCase)));
        }

        private static string MyUserId(AbstractUserContext context)
        {
            // Both helpers need the context to have an account.
            return context.GetAccount().AccountID;
        }

        private static string MyEmail(AbstractUserContext context)
        {
            return context.GetAccount().EmailAddress;
        }

        /// <summary>
        /// Takes the lock for the user, or renews it when the user holds it already; throws when
        /// another user holds it.
        /// </summary>
        private static void Lock(string userId, string emailAddress, string objectId, string entityName, string entityType, TimeSpan lockForTime)
        {
            // GetLock has already removed an expired lock, so an expired lock of another user does
            // not block this call.
            LockDetails details = GetLock(objectId);
            // The exception message names the entity (or the id when no name is known), the
            // holder's email and the end time.
            if (details != null && !IsHeldBy(details, userId, emailAddress))
                throw new BusinessRuleException(string.Format("'{0}' is locked by {1} until {2}", entityName ?? objectId, details.LockedByEmail, details.LockedUntil));

            // On renewal, LockedOn is kept and LockedUntil restarts from now. For example, a lock
            // taken at 12:00 for 10 minutes runs 12:00–12:10; renewed at 12:05 for 10 minutes, it
            // runs 12:00–12:15. A null entity name or type keeps the earlier value. The holder
            // fields always take the values passed in, so a holder matched only by email gets its
            // user id replaced with the one given.
            DateTime now = DateTime.Now;
            // A new record is written in place of the old one instead of changing it.
            StoreLock(new LockDetails
            {
                ObjectId = objectId,
                LockedByUserId = userId,
                LockedByEmail = emailAddress,
                LockedOn = details != null ? details.LockedOn : now,
                LockedUntil = now.Add(lockForTime),
                EntityName = entityName ?? (details != null ? details.EntityName : null),
                EntityType = entityType ?? (details != null ? details.EntityType : null),
                ServerName = Settings.GetSettings().ServerName
            });
        }

        #endregion

        public void LockPlatformObjectForSpecifiedUser(AbstractUserContext context, string userId, string emailAddress, PlatformEntityData data, TimeSpan lockForTime)
        {
            // A null data object throws here. A null or empty data.Id throws later, in GetLock.
            if (data == null)
                throw new ArgumentNullException("data");
            // The entity's name and type are stored with the lock and appear in the message when
            // another user holds it.
            Lock(userId, emailAddress, data.Id, data.Name, data.Type, lockForTime);
        }

        public void LockPlatformObject(AbstractUserContext context, PlatformEntityData data, TimeSpan lockForTime)
        {
            LockPlatformObjectForSpecifiedUser(context, MyUserId(context), MyEmail(context), data, lockForTime);
        }

        public void LockObject(AbstractUserContext context, string objectId, TimeSpan lockForTime)
        {
            // No name or type is given, so a renewal keeps any recorded earlier and a new lock has
            // none.
            Lock(MyUserId(context), MyEmail(context), objectId, null, null, lockForTime);
        }

        public void LockObjectForSpecifiedUser(AbstractUserContext context, string userId, string emailAddress, string objectId, TimeSpan lockForTime)
        {
            Lock(userId, emailAddress, objectId, null, null, lockForTime);
        }

        /// <summary>
        /// Only the holder can extend a lock; the new time counts from now.
        /// </summary>
        public void ExtendLockObjectForSpecifiedUser(AbstractUserContext context, string userId, string emailAddress, string objectId, TimeSpan lockForTime)
        {
            // Null when there is no lock or it has expired. Then IsHeldBy is false and the call
            // throws.
            LockDetails details = GetLock(objectId);
            if (!IsHeldBy(details, userId, emailAddress))
                throw new BusinessRuleException(string.Format("'{0}' is not locked by {1}", objectId, emailAddress ?? userId));
            // The new end counts from now, not from the old end, so a short lockForTime can move
            // the end earlier. LockedOn and the holder fields stay as stored.
            details.LockedUntil = DateTime.Now.Add(lockForTime);
            StoreLock(details);
        }

        /// <summary>
        /// Releases the caller's own lock; a lock of another user stays.
        /// </summary>
        public void ReleaseLock(AbstractUserContext context, string objectId)
        {
            ReleaseLockForSpecifiedUser(context, MyUserId(context), MyEmail(context), objectId);
        }

        public void ReleaseLockForSpecifiedUser(AbstractUserContext context, string userId, string emailAddress, string objectId)
        {
            LockDetails details = GetLock(objectId);
            // When this user does not hold the lock, or there is no lock, nothing happens and no
            // error is raised.
            if (IsHeldBy(details, userId, emailAddress))
                RemoveLock(objectId);
        }

        public bool IsLocked(AbstractUserContext context, string objectId)
        {
            // True whoever holds the lock, the caller included.
            return GetLock(objectId) != null;
        }

        public bool IsLockedForSpecifiedUser(AbstractUserContext context, string userId, string emailAddress, string objectId)
        {
            return IsHeldBy(GetLock(objectId), userId, emailAddress);
        }

        public bool IsLockedByMe(AbstractUserContext context, string objectId)
        {
            return IsLockedForSpecifiedUser(context, MyUserId(context), MyEmail(context), objectId);
        }

        public bool CanBeLockedByMe(AbstractUserContext context, string objectId)
        {
            return CanBeLockedForSpecifiedUser(context, MyUserId(context), MyEmail(context), objectId);
        }

        public bool CanBeLockedForSpecifiedUser(AbstractUserContext context, string userId, string emailAddress, string objectId)
        {
            LockDetails details = GetLock(objectId);
            // True when the object is free or the user already holds it. These are exactly the
            // cases in which Lock does not throw.
            return details == null || IsHeldBy(details, userId, emailAddress);
        }

        /// <summary>
        /// Removes the lock whoever holds it.
        /// </summary>
        public void BreakLock(AbstractUserContext context, string objectId)
        {
            // Removes the lock without checking the holder, and does nothing when there is no
            // lock.
            RemoveLock(objectId);
        }

        public LockDetails GetLockInfo(AbstractUserContext context, string objectId)
        {
            // Null when there is no lock, or when it had expired and this read has just removed
            // it.
            return GetLock(objectId);
        }

        public DateTime? LockedUntil(AbstractUserContext context, string objectId)
        {
            LockDetails details = GetLock(objectId);
            // Null when the object is not locked; otherwise the end time, in local time.
            return details == null ? (DateTime?)null : details.LockedUntil;
        }
    }
}
