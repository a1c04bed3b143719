/*
 * Reset puts the static debugging flags and parameters of RuleEngine and FlowDebugService back to
 * off and null, so debug state set during one test does not carry into the next.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Utilities.Threading;

namespace Decisions.Tests.Frameworks.Design.Flow
{
    internal sealed class DebugEngineCleanup : AutoRegisteredAsyncResettable
    {
        public override void Reset()
        {
            RuleEngine.IsDebugging = false;
            RuleEngine.RunAllPhrases = false;
            RuleEngine.DebuggingParams = null;
            FlowDebugService.DebuggingParameters = null;
            FlowDebugService.DebuggingOnThread = false;
        }
    }
}
