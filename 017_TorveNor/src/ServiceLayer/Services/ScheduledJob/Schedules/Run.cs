/*
 * Enumerates run timing: immediately, after a time span, or within a specified period.
 */
namespace TorveNor.ServiceLayer.Services.ScheduledJob.Schedules {
    public enum Run {
        Immediately,
        AfterTimeSpan,
        SpecifiedTimePeriod
    }
}
