/*
 * Enumerates cleaning an assignment by deleting it or moving it to a folder.
 */
namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    public enum MethodToCleanAssignment
    {
        Delete,
        MoveToFolder,
    }
}
