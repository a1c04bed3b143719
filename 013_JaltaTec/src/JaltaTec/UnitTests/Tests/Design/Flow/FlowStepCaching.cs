/*
 * Checks flow step caching by running the same flows repeatedly and comparing the OUTPUT token
 * each run writes to UnitTestController. Tokens are cleared before each rerun, so any token
 * present afterwards came from that run. UserBasedCaching expects eleven consecutive runs to
 * produce the same value. CacheTimeouts expects an immediate rerun to match but a run after a
 * six-second pause to differ.
 */
using System.Linq;

using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities.Logging;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Threading;
using TorveNor.Design.Flow.Mapping;

namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    public class FlowStepCaching : IUnitTest
    {
        public void UserBasedCaching()
        {
            string flowId = "6941f595-5f8b-11e4-beed-902b3460db21";

            FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());

            FrameworkUnitTestAssertion.Assert( UnitTestController.HasToken("OUTPUT"), "No Initial Token");
            string firstValue = UnitTestController.GetTokenValue("OUTPUT");

            // Ten reruns after the first; each must reproduce the first run's value, which holds
            // only if the cached step result is served instead of a new one.
            for(int i=0;i<10;i++)
            {
                UnitTestController.ClearTokens();

                FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());

                FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("OUTPUT"), "No Token");
                FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("OUTPUT") == firstValue, "Value should not have changed");
            }
        }

        public void GlobalBasedCaching()
        {
            // Placeholder that reports the test as not yet written.
            FrameworkUnitTestAssertion.AssertTestMissing("dana");
        }

        public void CacheTimeouts()
        {
            string flowId = "f9529d43-8b00-49bf-a218-80443ba1e5c4";
            
            FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());

            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("OUTPUT"), "No Initial Token");
            string firstValue = UnitTestController.GetTokenValue("OUTPUT");

            UnitTestController.ClearTokens();
            
            //Should pull from cache
            FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());

            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("OUTPUT"), "No Token");
            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("OUTPUT") == firstValue, "Value should not have changed");
                
            // The last assertion holds only if the cached entry expires within these six seconds;
            // a longer timeout on the flow's cache would leave the value unchanged and fail the
            // test.
            Thread.Sleep(6000);
            
            UnitTestController.ClearTokens();
            
            FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());

            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("OUTPUT"), "No Token");
            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("OUTPUT") != firstValue, "Value should have changed");
        }
    }
}
