using System.Linq;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Specifies what should happen to the trigger set after processing.
    /// </summary>
    public enum ActionResult
    {
        /// <summary>
        /// Remove the associated trigger keys/tasks from the list of tasks
        /// after completing their action
        /// </summary>
        Remove,

        /// <summary>
        /// Keep the associated trigger key/tasks in the list of tasks after
        /// completing their action
        /// </summary>
        Keep
    }
}
