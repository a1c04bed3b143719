using System;
using TorveNor.ServiceLayer.Services.Folder;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ObjectLockService
{
    /// <summary>
    /// WCF contract for time-limited edit locks on objects, keyed by object ID string. Every lock
    /// operation takes a TimeSpan duration rather than an absolute expiry. The ForSpecifiedUser
    /// variants name the lock owner by user ID and e-mail address explicitly. They exist so that a
    /// caller holding a system context can act for a real user; without them, the lock would belong
    /// to the system context. LockedUntil returns a nullable DateTime, so callers must handle the
    /// null case. ExtendLockObjectForSpecifiedUser is documented to do nothing when no lock exists,
    /// so it cannot be used to create a lock. CanBeLockedByMe is documented to return false
    /// whenever any lock is in place, so a caller's own lock also yields false. To check for that
    /// case, use IsLockedByMe.
    /// </summary>
    [ServiceContractAttribute]
    public interface IObjectLockService : IAuthenticatedService
    {
        /// <summary>
        /// Locks the platform object for a special user. This is needed when callers use a system context to 
        /// call this method.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="userId"></param>
        /// <param name="emailAddress"></param>
        /// <param name="data"></param>
        /// <param name="lockForTime"></param>
        [OperationContract]
        void LockPlatformObjectForSpecifiedUser(AbstractUserContext context, string userId, string emailAddress, PlatformEntityData data, TimeSpan lockForTime);

        /// <summary>
        /// Locks a platform object
        /// </summary>
        /// <param name="context"></param>
        /// <param name="data"></param>
        /// <param name="lockForTime"></param>
        [OperationContract]
        void LockPlatformObject(AbstractUserContext context, PlatformEntityData data, TimeSpan lockForTime);

        /// <summary>
        /// Locks an object
        /// </summary>
        /// <param name="context"></param>
        /// <param name="objectId"></param>
        /// <param name="lockForTime"></param>
        [OperationContract]
        void LockObject(AbstractUserContext context, string objectId, TimeSpan lockForTime);

        /// <summary>
        /// Locks the object for a particular user. This is needed when callers use a system context to 
        /// call this method.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="userId"></param>
        /// <param name="emailAddress"></param>
        /// <param name="objectId"></param>
        /// <param name="lockForTime"></param>
        [OperationContract]
        void LockObjectForSpecifiedUser(AbstractUserContext context, string userId, string emailAddress, string objectId, TimeSpan lockForTime);

        /// <summary>
        /// Extends the lock time for the current lock by the specified time. If the lock does 
        /// not exists this method will do nothing.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="userId"></param>
        /// <param name="emailAddress"></param>
        /// <param name="objectId"></param>
        /// <param name="lockForTime"></param>
        [OperationContract]
        void ExtendLockObjectForSpecifiedUser(AbstractUserContext context, string userId, string emailAddress, string objectId, TimeSpan lockForTime);

        /// <summary>
        /// Releases a lock
        /// </summary>
        /// <param name="context"></param>
        /// <param name="objectId"></param>
        [OperationContract]
        void ReleaseLock(AbstractUserContext context, string objectId);

        /// <summary>
        /// Releases the lock for a particular user. This is needed when callers use a system context to 
        /// call this method.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="userId"></param>
        /// <param name="emailAddress"></param>
        /// <param name="objectId"></param>
        [OperationContract]
        void ReleaseLockForSpecifiedUser(AbstractUserContext context, string userId, string emailAddress, string objectId);

        /// <summary>
        /// Checks to see if an object is locked
        /// </summary>
        /// <param name="context"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        [OperationContract]
        bool IsLocked(AbstractUserContext context, string objectId);

        /// <summary>
        /// Check to see if this object is locked for a specified user. This is needed when callers use a system context to 
        /// call this method.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="userId"></param>
        /// <param name="emailAddress"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        [OperationContract]
        bool IsLockedForSpecifiedUser(AbstractUserContext context, string userId, string emailAddress, string objectId);

        /// <summary>
        /// Checks to see if an object is locked by me.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        [OperationContract]
        bool IsLockedByMe(AbstractUserContext context, string objectId);

        /// <summary>
        /// Checks to see if an object can be locked by me. If no one has locked the object 
        /// then this methods returns true. If a lock is already in place then this method 
        /// returns false.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        [OperationContract]
        bool CanBeLockedByMe(AbstractUserContext context, string objectId);

        /// <summary>
        /// Checks to see if this object can be locked by a user. This is needed when callers use a system context to 
        /// call this method.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="userId"></param>
        /// <param name="emailAddress"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        [OperationContract]
        bool CanBeLockedForSpecifiedUser(AbstractUserContext context, string userId, string emailAddress, string objectId);

        /// <summary>
        /// Breaks a lock
        /// </summary>
        /// <param name="context"></param>
        /// <param name="objectId"></param>
        [OperationContract]
        void BreakLock(AbstractUserContext context, string objectId);

        /// <summary>
        /// Gets the details of the lock
        /// </summary>
        /// <param name="context"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        [OperationContract]
        LockDetails GetLockInfo(AbstractUserContext context, string objectId);

        /// <summary>
        /// Returns the last time the object is locked until.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        [OperationContract]
        DateTime? LockedUntil(AbstractUserContext context, string objectId);
    }
}
