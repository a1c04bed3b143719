using System;

using TorveNor.Design.Flow.Service.Debugging.DebugData;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{

    /// <summary>
    /// this class is used to set up the debug context for a rule run
    /// it should be instantiated within a using statement
    /// it will attempt to look up existing debug data for the rule
    /// and return null if there isn't any
    /// </summary>
    public class DebugRuleContext : IDisposable
    {
        /// <summary>
        /// Always set by the constructor, so Dispose always pops the id pushed there.
        /// </summary>
        string debuggingId;
        bool? initialFlowDebugFlag;      // handle nesting of these things
        DebugParameters initialFlowDebugParams;
        bool? initialRuleDebugFlag;      // handle nesting of these things
        DebugParameters initialRuleDebugParams;

        /// <summary>
        /// Returns null for a blank id or when storage holds no data for it; callers must allow a
        /// null in the using statement.
        /// </summary>
        public static DebugRuleContext CreateDebugRuleContext(string ruleDebuggingId)
        {
            if (string.IsNullOrWhiteSpace(ruleDebuggingId))
            {
                return null;
            }
            if (DebugDataStorage.Retrieve(ruleDebuggingId, false) != null)
            {
                return new DebugRuleContext(ruleDebuggingId);
            }
            return null;
        }

        private DebugRuleContext(string ruleDebuggingId)
        {

            // The id is stored and pushed in one step, so Dispose pops exactly the id that was
            // pushed.
            DebugDataStorage.PushDebuggingId(debuggingId = ruleDebuggingId);
            initialFlowDebugFlag = FlowDebugService.DebuggingOnThread;      // handle nesting of these things
            initialFlowDebugParams = FlowDebugService.DebuggingParameters;
            // Unlike the flow context, both flow and rule debugging are switched on
            // unconditionally, because the factory has already checked that data exists.
            FlowDebugService.DebuggingOnThread = true;
            FlowDebugService.DebuggingParameters = null;

            initialRuleDebugFlag = RuleEngine.IsDebugging;      // handle nesting of these things
            initialRuleDebugParams = RuleEngine.DebuggingParams;
            RuleEngine.IsDebugging = true;
            RuleEngine.DebuggingParams = null;
        }


        public void Dispose()
        {

            if (!string.IsNullOrWhiteSpace(debuggingId))
            {

                DebugDataStorage.PopDebuggingId(debuggingId);

                debuggingId = null;
            }

            // Restored in the same order the constructor saved them; nulling each field makes a
            // second Dispose a no-op.
            if (initialFlowDebugFlag != null)
            {
                FlowDebugService.DebuggingOnThread = (bool)initialFlowDebugFlag;

                initialFlowDebugFlag = null;
            }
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
    }
}
