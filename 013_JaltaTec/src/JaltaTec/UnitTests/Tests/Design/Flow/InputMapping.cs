/*
 * Runs a flow with a seven-element string array as stringArray and checks six named outputs that
 * select elements by position and by the flow's matching rules. The result must be a
 * CompletedResult, and each output is read by name from the first result's ResultData through
 * DataPair.GetValue.
 */
using System;
using System.Data;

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
	public class InputMapping : IUnitTest
	{
        public void MappingWithRulesTest()
        {
            // Worked case: first must be the element at index 0 and last the one at index 6. all
            // must keep all seven elements. firstMatched must be the element at index 1 and
            // lastMatched the one at index 5. allMatched must hold exactly two elements.
            var inputArray = new string[]{"alex", "first matched gigi", "all oleg", "last matched gigi", "all catface", "last sasha", "oleg"};
            FlowStateData flowData = new FlowStateData(new DataPair[] { new DataPair("stringArray", inputArray) });
            const string flowId = "4d2d4cc3-083a-11e9-939f-f8633fd1a537";
            PrimaryFlowTrackingData trackingData = FlowEngine.Start(FlowEngine.GetFlow(flowId), flowData, false, Guid.NewGuid().ToString());

            FrameworkUnitTestAssertion.Assert(trackingData.Result is CompletedResult, "return should be string");

            // The null-conditional gives null data when Result is not a CompletedResult, but the
            // assertion above has already failed in that case.
            var data = (trackingData.Result as CompletedResult)?.Results[0].ResultData;
            var first = DataPair.GetValue<string>(data, "first");
            FrameworkUnitTestAssertion.Assert(first == "alex", $"Should returns first element in array: alex, but returns {first}");

            var last = DataPair.GetValue<string>(data, "last");
            FrameworkUnitTestAssertion.Assert(last == "oleg", $"Should returns first element in array: oleg, but returns {last}");

            var allStringArray = DataPair.GetValue<string[]>(data, "all");
            // Only the count is compared here, so the worked case needs 7 out of 7 and the order
            // is not checked.
            FrameworkUnitTestAssertion.Assert(allStringArray.Length == inputArray.Length, $"Should returns all elements in array but returns {allStringArray.Length}/{inputArray.Length}");

            var firstMatchedString = DataPair.GetValue<string>(data, "firstMatched");
            FrameworkUnitTestAssertion.Assert(firstMatchedString == "first matched gigi", $"Should returns first matched element: \"first matched gigi\"");

            var lastMatchedString = DataPair.GetValue<string>(data, "lastMatched");
            FrameworkUnitTestAssertion.Assert(lastMatchedString == "last sasha", $"Should returns first matched element: \"last sasha\"");

            var allStringMatchedArray = DataPair.GetValue<string[]>(data, "allMatched");
            FrameworkUnitTestAssertion.Assert(allStringMatchedArray.Length == 2, $"Should returns all matched elements in array but returns {allStringMatchedArray.Length} instead of 2");
        }
	}
}
