using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Enumeration of the different types of assignment.
    /// </summary>
    public enum AssignmentType
    {
        /// <summary>
        /// Specific account
        /// </summary>
        Account,
        
        /// <summary>
        /// Group
        /// </summary>
        Group,

        /// <summary>
        /// Values are implicit by order, with Account 0, Group 1 and AssignmentRole 2, so
        /// reordering changes them.
        /// </summary>
        AssignmentRole,
    }
}
