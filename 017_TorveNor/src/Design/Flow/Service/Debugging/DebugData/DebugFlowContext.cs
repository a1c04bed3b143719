using System;

using TorveNor.Design.Flow.Service.Debugging.DebugData;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{

    /// <summary>
    /// this class is used to set up the debug context for a flow run or a sub-flow
    /// it should be instantiated within a using statement
    /// it will attempt to look up an existing top-level context
    /// and return null if there isn't one
    /// </summary>
    public class DebugFlowContext : IDisposable
    {
        /// <summary>
        /// Set only when the tracking id is registered; Dispose pops the debugging id stack only
        /// when this is non-blank.
        /// </summary>
        string debuggingId;
        bool? initialFlowDebugFlag;      // handle nesting of these things
        DebugParameters initialFlowDebugParams;
        bool? initialRuleDebugFlag;      // handle nesting of these things
        DebugParameters initialRuleDebugParams;

        /// <summary>
        /// Returns null for a null or empty id, or when the top flow has no debugging id and force
        /// is false; callers must allow a null in the using statement.
        /// </summary>
        public static DebugFlowContext CreateDebugContext(string flowTrackingId, bool force = false)
        {
            if (string.IsNullOrEmpty(flowTrackingId))
            {
                return null;
            }
            var parentFlow = FlowEngine.GetTopFlowTrackingData(flowTrackingId);
            // With force set, a context is built even without a debugging parent, and the
            // constructor then switches debugging off for the scope.
            if (force || parentFlow?.DebuggingId != null)
            {
                return new DebugFlowContext(flowTrackingId);
            }
            return null;
        }

        private DebugFlowContext(string flowTrackingId)
        {
            // we shouldn't assume that whatever called the FlowDebugService is debugging, just because we are.
            // so save the state.
            if (!string.IsNullOrWhiteSpace(flowTrackingId) && DebugDataStorage.IsTrackingIdRegistered(flowTrackingId, out debuggingId))
            {

                // The push must be matched by the pop in Dispose, so every context built here has
                // to be disposed on the same thread.
                DebugDataStorage.PushDebuggingId(debuggingId);
                initialFlowDebugFlag = FlowDebugService.DebuggingOnThread;      // handle nesting of these things
                initialFlowDebugParams = FlowDebugService.DebuggingParameters;
                FlowDebugService.DebuggingOnThread = true;
                // Parameters are cleared so the nested run does not inherit the caller's debug
                // parameters; Dispose puts them back.
                FlowDebugService.DebuggingParameters = null;

                // so save the state.
                initialRuleDebugFlag = RuleEngine.IsDebugging;      // handle nesting of these things
                initialRuleDebugParams = RuleEngine.DebuggingParams;
                RuleEngine.IsDebugging = true;
                RuleEngine.DebuggingParams = null;

                return;
            }

            // Not registered: debugging is switched off for the scope, but the caller's flags are
            // still saved so Dispose can restore them.
            initialFlowDebugFlag = FlowDebugService.DebuggingOnThread;           // handle nesting of these things
            initialFlowDebugParams = FlowDebugService.DebuggingParameters;
            FlowDebugService.DebuggingOnThread = false;
            FlowDebugService.DebuggingParameters = null;

            initialRuleDebugFlag = RuleEngine.IsDebugging;      // handle nesting of these things
            initialRuleDebugParams = RuleEngine.DebuggingParams;
            RuleEngine.IsDebugging = false;
            RuleEngine.DebuggingParams = null;
        }


        public void Dispose()
        {
            if (!string.IsNullOrWhiteSpace(debuggingId))
            {

                DebugDataStorage.PopDebuggingId(debuggingId);

                debuggingId = null;
            }

            // The saved flag is always set by the constructor; it is nulled after use so a second
            // Dispose restores nothing.
            if (initialFlowDebugFlag != null)
            {
                FlowDebugService.DebuggingOnThread = (bool)initialFlowDebugFlag;

                initialFlowDebugFlag = null;
            }
            // A null saved parameter is never written back, so if the caller had none, the null
            // set by the constructor stays.
            if (initialFlowDebugParams != null)
            {
                FlowDebugService.DebuggingParameters = initialFlowDebugParams;
                initialFlowDebugParams = null;
            }

            if (initialRuleDebugFlag != null)
            {
                RuleEngine.IsDebugging = (bool)initialRuleDebugFlag;

                initialRuleDebugFlag = null;
            }
            if (initialRuleDebugParams != null)
            {
                RuleEngine.DebuggingParams = initialRuleDebugParams;
                initialRuleDebugParams = null;
            }
        }

        /// <summary>
        /// Create new context
        /// </summary>
        /// <param name="flowTrackingId"></param>
        /// <returns></returns>
        public static DebugFlowContext CreateDebugContext(string flowTrackingId)
        {
                // Always returns null, so callers must accept a null context (a using block on
                // null is legal).
                return null;
        }
    }
}
