/*
 * When a form assignment is reused: never, always, or only for the same assignee.
 */
using System.ComponentModel;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum FormAssignmentReuse
    {
        No,
        Always,

        [Description("If Same Assignee")]
        IfSameAssignee
    }
}
