using System;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// this class is used to set up the debug context for executing a matrix rule inside a flow
    /// it should be instantiated within a using statement
    /// </summary>
    public class DebugMatrixRuleContext : IDisposable
    {
        /// <summary>
        /// Stays null for a blank id, so Dispose then skips the pop and the flag restore.
        /// </summary>
        string debuggingId;
        bool? initialFlowDebugFlag;      // handle nesting of these things
        DebugParameters initialFlowDebugParams;

        /// <summary>
        /// Public constructor with no storage lookup; a blank id leaves the thread's debug state
        /// untouched.
        /// </summary>
        public DebugMatrixRuleContext(string matrixRuleDebuggingId)
        {

            if (string.IsNullOrWhiteSpace(matrixRuleDebuggingId))
            {
                return;
            }

            // Only flow debugging is changed here; rule debugging flags are left as the caller set
            // them.
            DebugDataStorage.PushDebuggingId(debuggingId = matrixRuleDebuggingId);
            initialFlowDebugFlag = FlowDebugService.DebuggingOnThread;      // handle nesting of these things
            initialFlowDebugParams = FlowDebugService.DebuggingParameters;
            FlowDebugService.DebuggingOnThread = true;
            FlowDebugService.DebuggingParameters = null;
        }


        public void Dispose()
        {
            if (!string.IsNullOrWhiteSpace(debuggingId))
            {

                DebugDataStorage.PopDebuggingId(debuggingId);

                debuggingId = null;
            }

            if (initialFlowDebugFlag != null)
            {
                FlowDebugService.DebuggingOnThread = (bool)initialFlowDebugFlag;

                initialFlowDebugFlag = null;
            }
            if (initialFlowDebugParams != null)
            {
                // A null saved parameter is not written back, so the null set above persists after
                // Dispose.
                FlowDebugService.DebuggingParameters = initialFlowDebugParams;
                initialFlowDebugParams = null;
            }
        }
    }
}
