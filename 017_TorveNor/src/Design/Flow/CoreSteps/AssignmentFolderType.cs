/*
 * Folder choice for an assignment: not specified, selected, or taken from the flow.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum AssignmentFolderType
    {
        NotSpecified,
        Select,
        FromFlow
    }
}
