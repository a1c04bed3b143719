/*
 * Enumerates a job's last run outcome as initializing, failed or succeeded.
 */
namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    public enum LastRunResult
    {
        Initializing ,
        Failed ,
        Suceeded ,
    }
}
