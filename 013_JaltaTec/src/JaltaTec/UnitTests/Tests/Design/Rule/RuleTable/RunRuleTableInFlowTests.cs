/*
 * Runs stored flows by id through the synchronous flow execution service under the current user
 * context, then checks the data pairs each run returns. One test runs a flow with no input; the
 * others pass a one-element DataPair array whose name the flow reads. Every test depends on a flow
 * with the given id existing in configuration, and each run builds its own input array, so runs
 * share no state.
 */
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Design.Rule.RuleTable
{
    [FrameworkUnitTestCategory("Rule Core")]
    public class RunRuleTableInFlowTests : IUnitTest
    {
        public void ReturnsSingleList()
        {
            string flowId = "988a6493-fe34-11ea-a71f-f8a9636c1d42";
            // The result is read right after this call, so the test relies on the call returning
            // only once the flow has produced its result data.
            var result = FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);

            DataPair[] results = result.ResultData;
            // SingleOrDefault returns null when no pair is named "boolList" (reported by this
            // assertion) and throws if two pairs share that name.
            FrameworkUnitTestAssertion.AssertNotNull(results.SingleOrDefault(dp => dp.Name == "boolList"), "There should be 'boolList' in result data");

            // The cast throws InvalidCastException if the output is any other array type, such as
            // object[], instead of failing an assertion.
            bool[] singleList = (bool[])results.SingleOrDefault(dp => dp.Name == "boolList").OutputValue;
            // The length check is what rules out an empty array, since All returns true for zero
            // elements.
            FrameworkUnitTestAssertion.Assert(
                (singleList.Length == 2) && singleList.All(b => b), "boolList is wrong");
        }
        public void ShouldReturnActionOutputs()
        {
            string flowId = "b2fb8885-361b-11eb-aaa6-f8633fd1a537";


            var inputData = new DataPair[]
                {
                        new DataPair() {Name = "name", OutputValue="alex"},
                };
            var result = FlowExecutionService.Instance.RunSyncFlowWithData(UserContextHolder.GetCurrent(), flowId, inputData);
            // Only the first result pair is read, so output order matters; if it is not an
            // object[], r1 is null and r1[0] throws NullReferenceException.
            object[] r1 = result.ResultData[0].OutputValue as object[];
            // The expected values are boxed to object, so an int 1 matches but a long or the
            // string "1" would not.
            FrameworkUnitTestAssertion.AssertEqual(r1[0], 1);
            FrameworkUnitTestAssertion.AssertEqual(r1[1], "alex1");

            inputData = new DataPair[]
                {
                        new DataPair() {Name = "name", OutputValue="oleg"},
                };
            // A different name gives a different first output (2 versus 1), so the matched row
            // decides Out1, while Out2 is the input with "1" appended.
            result = FlowExecutionService.Instance.RunSyncFlowWithData(UserContextHolder.GetCurrent(), flowId, inputData);
            object[] r2 = result.ResultData[0].OutputValue as object[];
            FrameworkUnitTestAssertion.AssertEqual(r2[0], 2);
            FrameworkUnitTestAssertion.AssertEqual(r2[1], "oleg1");

            /*Here we have case when no rows were matched. In default Action we can have any results Out1, Out2*/
            inputData = new DataPair[]
                {
                        new DataPair() {Name = "name", OutputValue="no match"},
                };
            result = FlowExecutionService.Instance.RunSyncFlowWithData(UserContextHolder.GetCurrent(), flowId, inputData);
            object[] r3 = result.ResultData[0].OutputValue as object[];
            // Here "1" comes before the input text, which tells the default action's output apart
            // from a matched row's.
            FrameworkUnitTestAssertion.AssertEqual(r3[0], 3);
            FrameworkUnitTestAssertion.AssertEqual(r3[1], "1no match");
        }

        public void RunEmptyRuleTable()
        {
            string flowId = "67ccbf7c-3613-11eb-aaa6-f8633fd1a537";


            var inputData = new DataPair[]
                {
                        new DataPair() {Name = "input", OutputValue="no match"},
                };
            // The input is named "input" rather than "name", matching this flow's own input.
            var result = FlowExecutionService.Instance.RunSyncFlowWithData(UserContextHolder.GetCurrent(), flowId, inputData);
            object[] r1 = result.ResultData[0].OutputValue as object[];
            // The expected outputs are fixed strings, whatever the input text was.
            FrameworkUnitTestAssertion.AssertEqual(r1[0], "Positive Output");
            FrameworkUnitTestAssertion.AssertEqual(r1[1], "changed value");
        }
    }
}
