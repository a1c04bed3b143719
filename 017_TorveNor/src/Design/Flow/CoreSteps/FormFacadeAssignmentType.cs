/*
 * Form facade assignee kind: account, group, or Other, which covers swimlane, role or runtime.
 */
using System.ComponentModel;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum FormFacadeAssignmentType
    {
        Account,
        Group,
        [Description("Other [Swimlane, Role, Runtime]")]
        Other
    }
}
