using System.Linq;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This enum describes the actions a named state is specifically
    /// setting up for.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// If the ActionType is "RunStep", all valid incomming
        /// links will be taken
        /// </summary>
        RunStep,

        /// <summary>
        /// If the ActionType is "Save", the current state of the
        /// flow will be persisted to the Flow Tracking data store
        /// </summary>
        Save,

        /// <summary>
        /// If the ActionType is "Complete", all valid trigger states
        /// from the named action will cause the flow to complete.
        /// </summary>
        Complete
    }
}
