using System;
using TorveNor.Design.Properties;
using TorveNor.Data.ORMapper;

namespace TorveNor.Data.Messaging
{
    /// <summary>
    /// Settings of a message queue that this server holds itself (LocalMessageQueue): where its
    /// messages are kept, how long stored messages may wait to be written in one batch, and how long
    /// a lease on a message lasts.
    /// </summary>
    [ORMEntity()]
    public class LocalMessageQueueConfiguration : BaseMessageQueueConfiguration
    {
        [ORMField()]
        private StorageType storageType = StorageType.Stored;

        /// <summary>
        /// Used only for Stored queues; ImmediateStored queues write each message at once.
        /// </summary>
        [ORMField()]
        private TimeSpan batchTime = TimeSpan.FromSeconds(1);

        [ORMField()]
        private int leaseTimeInSeconds = 60;

        [PropertyClassification(0, "Storage Type", new string[] { "Local Setup" })]
        public StorageType StorageType
        {
            get { return storageType; }
            set { storageType = value; }
        }

        [PropertyClassification(1, "Batch Time", new string[] { "Local Setup" })]
        public TimeSpan BatchTime
        {
            get { return batchTime; }
            set { batchTime = value; }
        }

        [PropertyClassification(2, "Lease Time (Seconds)", new string[] { "Local Setup" })]
        public int LeaseTimeInSeconds
        {
            get { return leaseTimeInSeconds; }
            set { leaseTimeInSeconds = value; }
        }
    }
}
