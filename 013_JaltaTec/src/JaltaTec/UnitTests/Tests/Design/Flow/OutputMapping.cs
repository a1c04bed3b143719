/*
 * Checks how a flow's output mapping writes into a list by appending, prepending and replacing.
 * Each working test runs a stored flow with null input, compares its list output with an expected
 * array, then checks that the flow validates. Three reference tests only report themselves
 * missing.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities.Logging;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Mapping;


namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    [FrameworkUnitTestCategory("Flow")]
    public class OutputMapping: IUnitTest
    {

        public void ReferenceAddedAndRefetched()
        {
			FrameworkUnitTestAssertion.AssertTestMissing("dana");
        }

        public void ReferenceCouldNotBeRefetched()
        {
			FrameworkUnitTestAssertion.AssertTestMissing("dana");
        }

        public void ReferenceAddedInSubAndPassedToParent()
        {
			FrameworkUnitTestAssertion.AssertTestMissing("dana");
        }

        public void AddAtEnd()
        {
			// Expected case: a three-item list a, b, c gains last at the end, giving four items.
			// The insert and replace tests below follow the same pattern, with first prepended or
			// the list replaced by a single item.
			FlowAssertion.AssertFlowResult("5d4ce380-e9c8-11e9-b10d-9078415702be", null, new DataPair[] { new DataPair("list", new string[] { "a", "b", "c", "last" }) });
			FlowAssertion.AssertFlowIsValid("5d4ce380-e9c8-11e9-b10d-9078415702be");
        }

		public void AddAtEndWithForm()
		{
			FlowAssertion.AssertFlowIsValid("f6b65157-e453-11e9-9c65-902b34bb2efa");
		}

        public void InsertAtBeginning()
        {
			FlowAssertion.AssertFlowResult("33a42f9c-eaa6-11e9-b10d-9078415702be", null, new DataPair[] { new DataPair("list", new string[] { "first", "a", "b", "c" }) });
			FlowAssertion.AssertFlowIsValid("33a42f9c-eaa6-11e9-b10d-9078415702be");
        }

        public void Replace()
        {
			FlowAssertion.AssertFlowResult("70fd467e-eabd-11e9-b10d-9078415702be", null, new DataPair[] { new DataPair("list", new string[] { "replaced" }) });
			FlowAssertion.AssertFlowIsValid("70fd467e-eabd-11e9-b10d-9078415702be");
        }
    }
}
