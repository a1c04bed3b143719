/*
 * Five assignment date kinds, from Create through Escalate.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
    public enum AssignmentDateParms
    {
        Create,
        Start,
        Warn,
        Late,
        Escalate
    }
}
