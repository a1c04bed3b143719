/*
 * Runs truth-table flows and checks the shape and values of what they return. The first two tests
 * go through FlowExecutionService with the current user context and look up result pairs by name:
 * one expects a list of bools, the other a flattened list of mixed values. The third starts a flow
 * through FlowEngine.StartSyncFlow with a single Price input and reads its outputs by position,
 * comparing their text.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Design.Rule.TruthTable
{
    [FrameworkUnitTestCategory("Rule Core")]
    public class RunTruthTableInFlowTests : IUnitTest
    {
        public void ReturnsSingleList() {
            string flowId = "b575e6f2-9d97-11e9-bf79-9cb6d0e0433e";

            var result = FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);

            DataPair[] results = result.ResultData;
            FrameworkUnitTestAssertion.AssertNotNull(results.SingleOrDefault(dp => dp.Name == "singleList"), "There should be 'singleList' in result data");

            // The cast throws if the output is not exactly a bool[].
            bool[] singleList = (bool[])results.SingleOrDefault(dp => dp.Name == "singleList").OutputValue;
            // Three entries, all true; the length check keeps an empty array from passing.
            FrameworkUnitTestAssertion.Assert(
                (singleList.Length == 3) && singleList.All(b => b), "singleList is wrong");

        }

        public void ReturnsFlattenedList()
        {
            string flowId = "c8e2e0b2-9da8-11e9-bf79-9cb6d0e0433e";

            var result = FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);

            DataPair[] results = result.ResultData;
            FrameworkUnitTestAssertion.AssertNotNull(results.SingleOrDefault(dp => dp.Name == "flattenedList"), "There should be 'flattenedList' in result data");

            object[] flattenedList = (object[])results.SingleOrDefault(dp => dp.Name == "flattenedList").OutputValue;

            // object.Equals(v, 1) only matches a boxed int 1, so a long 1 or the string "1" is not
            // counted; the three counts add up to 9, so no other value may appear.
            FrameworkUnitTestAssertion.Assert(
                (flattenedList.Length == 9)
                && (flattenedList.Count(v => v is bool && (bool)v) == 3)
                && (flattenedList.Count(v => object.Equals(v, 1)) == 3)
                && (flattenedList.Count(v => object.Equals(v, "Y")) == 3),
                "flattenedList is wrong");

            // Positions 0, 1, 5, 7 and 8 are fixed: true at 0, "Y" at 1 and 7, 1 at 5 and 8. Given
            // the counts above, the free positions 2, 3, 4 and 6 must hold two true, one "Y" and
            // one 1, in any order.
            var v0 = flattenedList[0];
            FrameworkUnitTestAssertion.Assert(
                v0 is bool && ((bool)v0)
                && (object.Equals(flattenedList[1], "Y"))
                && (object.Equals(flattenedList[5], 1))
                && (object.Equals(flattenedList[7], "Y"))
                && (object.Equals(flattenedList[8], 1)),
                "flattenedList is wrong");
        }
        public void CreateCompositeTypePropertyTest()
        {
            string flowId = "e223bd80-bf88-11ea-aa40-408d5c973c5c";
            // The price is passed as an int; the flow returns three outputs read by index below.
            FlowCompletedInstruction flowResult = FlowEngine.StartSyncFlow(
                flowId,
                new DataPair("Price", 15000));

            // Comparing through ToString checks only the text, so the output may be a string or a
            // number; the order of ResultData matters because outputs are read by index.
            FrameworkUnitTestAssertion.Assert(flowResult.ResultData[0].OutputValue.ToString() == "30k", $"Wrong output is displayed expected: '30k' and getting: {flowResult.ResultData[0].OutputValue}");
            FrameworkUnitTestAssertion.Assert(flowResult.ResultData[1].OutputValue.ToString() == "10000", $"Wrong output is displayed expected: '10000' and getting: {flowResult.ResultData[1].OutputValue}");
            FrameworkUnitTestAssertion.Assert(flowResult.ResultData[2].OutputValue.ToString() == "20000", $"Wrong output is displayed expected: '20000' and getting: {flowResult.ResultData[2].OutputValue}");
        }
    }
}
