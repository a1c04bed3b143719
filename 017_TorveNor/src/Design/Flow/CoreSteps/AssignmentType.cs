/*
 * Kinds of assignee: an account, a group, or an assignment role.
 */
namespace TorveNor.Design.Flow.CoreSteps
{
    public enum AssignmentType
    {
        Account,
        Group,
        AssignmentRole
    }
}
