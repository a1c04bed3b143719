/*
 * Computes an optional next run time from an untyped schedule and an optional last run date.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Schedules {
    [Writable]
    public interface IDynamicScheduler  {
        
        public DateTime? ComputeNextRunTime(Object schedule, DateTime? lastRunDate);
    }
}
