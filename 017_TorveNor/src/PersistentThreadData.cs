/*
 * Leased ORM record for a persisted thread job, holding its serialized job bytes, target queue,
 * next run time, job type name and a generation number, each behind a plain property. The loader
 * leases these records and rebuilds jobs from them; lease data comes from the base class.
 */
using TorveNor.Data.ORMapper;
using System;

namespace TorveNor
{
    [ORMEntity]
    public class PersistentThreadData: BaseLeasedORMEntity
    {
        [ORMPrimaryKeyField]
        string id;

        [ORMField]
        byte[] jobData;

        [ORMField]
        string queueName;

        [ORMField]
        DateTime nextRunTime;

        [ORMField]
        string threadJobType;

        [ORMField]
        int generation;

        public string Id { get => id; set => id = value; }
        public byte[] JobData { get => jobData; set => jobData = value; }
        public string QueueName { get => queueName; set => queueName = value; }
        public DateTime NextRunTime { get => nextRunTime; set => nextRunTime = value; }
        public string ThreadJobType { get => threadJobType; set => threadJobType = value; }
        public int Generation { get => generation; set => generation = value; }
    }
}
