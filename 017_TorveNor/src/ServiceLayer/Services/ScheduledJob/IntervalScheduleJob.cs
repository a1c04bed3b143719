/*
 * Job that reruns its flow every Interval, in Count parallel chains; saving it notifies the
 * cluster to reset interval jobs and queues fresh chains on this server.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    [ORMEntity]
    [Writable]
    [Exportable]
    public class IntervalScheduleJob : AbstractThreadBasedJob
    {

        [ORMField]
        [WritableValue]
        private int interval;


        [ORMField]
        [WritableValue]
        private int count = 1;
        [PropertyClassification(4, "Count", "Setup")]
        public int Count { get => count; set => count = value; }

        [PropertyClassification(5, "Interval", "Setup")]
        public TimeSpan Interval { get => TimeSpan.FromSeconds(interval); set => interval = (int)value.TotalSeconds; }

        public override void AfterSave()
        {
            base.AfterSave();
            NotifyClusterHelper.AddServerEventToList(new ResetIntervalEvent(), false);
            // Queues new chains for the saved state right away on this server.
            RunIntervalJob.QueueIntervalJobs(this);
        }
    }
}
