/*
 * Base ORM entity and data contract for stored report snapshots, carrying ID, type, time and name.
 * ID and timestamp get defaults when the object is constructed, and callers may overwrite them.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
    [DataContract]
    public abstract class BaseReportSnapshot : BaseORMEntity
    {
        [ORMPrimaryKeyField("snapshot_id")]
        private string snapshotID = SequentialGuid.NewGuid().ToString();
        [ORMField]
        private string snapshotType;
        [ORMField]
        private DateTime snapshotDateTime = DateUtilities.Now();
        [ORMField]
        private string snapshotName;

        [DataMember]
        public string SnapshotID
        {
            get { return snapshotID; }
            set { snapshotID = value; }
        }

        [DataMember]
        public string SnapshotType
        {
            get { return this.snapshotType; }
            set { this.snapshotType = value; }
        }

        [DataMember]
        public DateTime SnapshotDateTime
        {
            get { return this.snapshotDateTime; }
            set { this.snapshotDateTime = value; }
        }

        [DataMember]
        public string SnapshotName
        {
            get { return this.snapshotName; }
            set { this.snapshotName = value; }
        }
    }
}
