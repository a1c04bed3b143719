/*
 * Flow behavior for flows that serve as unit tests. It names the behavior, keeps such flows out of
 * recent results, hides their inputs, and tells users that an exception in the flow marks the test
 * as failed.
 */
using System;
using TorveNor.Design.Flow;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    public class UnitTestFlowBehavior : DefaultFlowBehavior
    {
        public override String Name
        {
            get { return "Unit Test Flow"; }
        }

        public override bool IncludeInRecentResults => false;

        public override String GetUserMessage(Flow f)
        {
            return "If this flow throws an exception, the unit test will show up as failed.";
        }

        public override bool ShowFlowInputs {
            get { return false; }
        }

        public override String GetDescription()
        {
            return "Only used with the Unit Test module. Neither used to create unit tests on an individual flow or rule. Using this behavior adds the flow to the list of system unit tests that are run by the unit test module.";
        }
    }
}
