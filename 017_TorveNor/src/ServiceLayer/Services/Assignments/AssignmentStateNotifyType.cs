/*
 * Choices of state change to notify on, including any change.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
    public enum AssignmentStateNotifyType
    {
        AnyStateChange,
        OnAssignmentEscalated,
        OnAssignmentCompleted,
        OnAssignmentExpired
    }
}
