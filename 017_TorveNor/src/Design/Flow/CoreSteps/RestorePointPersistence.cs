/*
 * When a restore point is persisted: immediately or on assignment.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum RestorePointPersistence
    {
        Immediately,
        OnAssignment
    }
}
