using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Controls whether a flow starts on its own or only after the user is prompted.
    /// </summary>
    public enum StartFlowOption
    {
        /// <summary>
        /// This indicates that the user must be prompted to start a flow.
        /// </summary>
        Prompt,
        /// <summary>
        /// This indicates that the flow should start up automatically.
        /// </summary>
        Automatically
    }
}
