/*
 * Enumerates archiving, leaving active or deleting when no further schedule applies.
 */
namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    public enum NoAdditionalScheduleAction
    {
        Archive,
        LeaveActive,
        Delete,
    }
}
