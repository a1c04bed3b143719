/*
 * Ways a form can be assigned, such as in session or anonymously.
 */
namespace TorveNor.Design.Flow.CoreSteps
{
    public enum FormAssignmentType
    {
        InSession,
        Assigned,
        AssignedToGuest,
        AssignedToNamedSession,
        Anonymous,
        Core
    }
}
