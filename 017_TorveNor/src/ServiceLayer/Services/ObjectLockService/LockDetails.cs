/*
 * Describes one lock as a persisted entity and as a serializable data object. Each private field
 * maps to a column of object_lock through ORMField, and each public property exposes it as a data
 * member and places it in the "Lock" property group at the given position. Because objectId is the
 * primary key, the table holds at most one lock per object, and storing a lock for the same object
 * replaces the row. ObjectLockService builds, stores and reads these records, and uses IsExpired
 * to drop stale ones.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.ObjectLockService
{
    /// <summary>
    /// A lock on one object: who holds it and until when. Kept in the shared table when the
    /// servers are clustered, else in the memory of this server.
    /// </summary>
    [DataContract]
    [ORMEntity("object_lock")]
    public class LockDetails : BaseORMEntity
    {
        /// <summary>
        /// Primary key, so there is one row per locked object.
        /// </summary>
        [ORMPrimaryKeyField]
        private string objectId;

        /// <summary>
        /// The holder is recorded both by account id and by email. When the service checks who
        /// holds the lock, a match on either one is enough.
        /// </summary>
        [ORMField]
        private string lockedByUserId;

        [ORMField]
        private string lockedByEmail;

        /// <summary>
        /// Set when the lock is first taken. The service carries it over unchanged when the same
        /// holder renews the lock.
        /// </summary>
        [ORMField]
        private DateTime lockedOn;

        /// <summary>
        /// Mapped to an explicitly named column. This is the end time that IsExpired compares with
        /// DateTime.Now.
        /// </summary>
        [ORMField("locked_until")]
        private DateTime lockedUntil;

        [ORMField]
        private string entityName;

        [ORMField]
        private string entityType;

        /// <summary>
        /// The server that last stored the lock, taken from that server's settings when the lock
        /// was written.
        /// </summary>
        [ORMField]
        private string serverName;

        [DataMember]
        [PropertyClassification(new string[] { "Lock" }, "Object Id", 0)]
        public string ObjectId
        {
            get { return objectId; }
            set { objectId = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Lock" }, "Locked By User Id", 1)]
        public string LockedByUserId
        {
            get { return lockedByUserId; }
            set { lockedByUserId = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Lock" }, "Locked By", 2)]
        public string LockedByEmail
        {
            get { return lockedByEmail; }
            set { lockedByEmail = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Lock" }, "Locked On", 3)]
        public DateTime LockedOn
        {
            get { return lockedOn; }
            set { lockedOn = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Lock" }, "Locked Until", 4)]
        public DateTime LockedUntil
        {
            get { return lockedUntil; }
            set { lockedUntil = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Lock" }, "Entity Name", 5)]
        public string EntityName
        {
            get { return entityName; }
            set { entityName = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Lock" }, "Entity Type", 6)]
        public string EntityType
        {
            get { return entityType; }
            set { entityType = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Lock" }, "Server", 7)]
        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        /// <summary>
        /// A lock past its time no longer holds.
        /// </summary>
        public bool IsExpired
        {
            // Compares with local time, so LockedUntil must also be local time. The comparison is
            // strict: a lock until 12:10:00 still holds at exactly 12:10:00 and is expired one
            // tick later.
            get { return LockedUntil < DateTime.Now; }
        }
    }
}
