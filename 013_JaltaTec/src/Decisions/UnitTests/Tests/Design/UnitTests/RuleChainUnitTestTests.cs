/*
 * Authenticated tests that run stored unit tests on rule-chain flows through FlowDebugService and
 * check each result. Most cases pair a unit test expected to pass with one expected to fail on the
 * same flow. Other cases copy a unit test through its Copy action, and run a rule chain directly
 * to check a step-level unit test failure.
 */
namespace Decisions.UnitTests.Tests.Design.UnitTests
{
    using System;
    using System.Linq;

    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.RuleChaining;
    using TorveNor.Design.Flow.Service.Debugging;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.Utilities.FrameworkUnitTests;
    using TorveNor.Utilities.Service;

    [FrameworkUnitTestCategory("Unit Tests")]
    public class RuleChainUnitTestTests : JaltaTec.UnitTests.Tests.Design.AuthenticatedTest
    {
        #region Constructors

        public RuleChainUnitTestTests()
            : base(true)
        {

        }

        #endregion

        #region Methods

        /// <summary>
        ///     A unit test for a flow with Rule chain step with Output  variable
        /// </summary>
        public void UnitTestForRuleChainStepOutput()
        {
            // Ids of stored flow and unit test entities; the first unit test must PASS and the
            // second must FAIL.
            string flowId = "495ad70a-cc0f-11ea-aa48-408d5c973c5c";
            string unitTestId = "a130b863-cc0f-11ea-aa48-408d5c973c5c";
            string unitTest2Id = "bbd98c2a-cc0f-11ea-aa48-408d5c973c5c";

            UnitTestResult unitTestResult = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowId, unitTestId);
            FrameworkUnitTestAssertion.Assert(unitTestResult.Result == TestResult.PASSED, "RuleChain Unit Test should PASS");

            UnitTestResult unitTestResult2 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowId, unitTest2Id);
            FrameworkUnitTestAssertion.Assert(unitTestResult2.Result == TestResult.FAILED, "RuleChain Unit Test should FAIL");
        }

        /// <summary>
        ///     A unit test for a flow with Rule chain step with a single Rule
        /// </summary>
        public void UnitTestForRuleChainWithSingleRule()
        {
            string flowId = "495ad70a-cc0f-11ea-aa48-408d5c973c5c";
            string unitTestId = "757bcd52-d8aa-11ea-aa4d-408d5c973c5c";
            string unitTest2Id = "1a28f560-d8aa-11ea-aa4d-408d5c973c5c";

            UnitTestResult unitTestResult = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowId, unitTestId);
            FrameworkUnitTestAssertion.Assert(unitTestResult.Result == TestResult.PASSED, "RuleChain Unit Test should PASS");

            UnitTestResult unitTestResult2 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowId, unitTest2Id);
            FrameworkUnitTestAssertion.Assert(unitTestResult2.Result == TestResult.FAILED, "RuleChain Unit Test should FAIL");
        }

        /// <summary>
        ///     A unit test for a flow with Rule chain step with Multiple rules
        /// </summary>
        public void UnitTestForRuleChainWithMultipleRule()
        {
            // A different flow from the single-rule cases, holding the multiple-rule chain.
            string flowId = "419799c7-d893-11ea-aa4c-408d5c973c5c";
            string unitTestId = "5f391dfb-ddf6-11ea-aa4f-408d5c973c5c";
            string unitTest2Id = "b17a99d7-de04-11ea-aa4f-408d5c973c5c";

            UnitTestResult unitTestResult = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowId, unitTestId);
            FrameworkUnitTestAssertion.Assert(unitTestResult.Result == TestResult.PASSED, "RuleChain Unit Test should PASS");

            UnitTestResult unitTestResult2 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowId, unitTest2Id);
            FrameworkUnitTestAssertion.Assert(unitTestResult2.Result == TestResult.FAILED, "RuleChain Unit Test should FAIL");
        }

        /// <summary>
        ///     A unit test for copy Unit test created from a Rule chain step
        /// </summary>
        public void CopyUnitTest()
        {
            string flowId = "495ad70a-cc0f-11ea-aa48-408d5c973c5c";
            string unitTestId = "757bcd52-d8aa-11ea-aa4d-408d5c973c5c";
            // Folder id built from the flow id; for this flow it is
            // "495ad70a-cc0f-11ea-aa48-408d5c973c5c.unittestfolder".
            var unittestFolder = $"{flowId}.unittestfolder";
            var copiedUnitTestName = $"Copy_{Guid.NewGuid()}";
            UnitTest copiedUnitTest = null;
            // Snapshot of the folder contents before copying, used as the baseline for the count
            // check.
            var entityHeaderData = FolderService.Instance.GetAllEntities(userContext, unittestFolder);
            try
            {
                UnitTest unitTest = FlowDebugService.Instance.GetUnitTestsForFlow(userContext, flowId).FirstOrDefault(s => s.Id == unitTestId);
                // The Copy action is looked up among the unit test's TextInput actions, because it
                // takes the new name as text.
                BaseActionType copyAction = unitTest.GetActions(userContext, EntityActionType.TextInput).FirstOrDefault(s => s.Name == "Copy");
                // The action is invoked by a unique name built from the entity id, type name,
                // action name and category.
                string actionName = ActionIdentifierHelper.MakeEntityActionUniqueName(unitTest.Id, typeof(UnitTest).FullName, copyAction.Name, copyAction.Category);

                // Runs the Copy action, passing the generated name as its text input.
                CommonActionService.Instance.ProcessTextAction(userContext, actionName, unitTest.Id, copiedUnitTestName);

                // The GUID in the name makes this lookup match only the copy made by this run.
                copiedUnitTest = FlowDebugService.Instance.GetUnitTestsForFlow(userContext, flowId).FirstOrDefault(s => s.EntityName == copiedUnitTestName);
                UnitTestResult copiedUnitTestResult = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowId, copiedUnitTest.Id);
                FrameworkUnitTestAssertion.Assert(copiedUnitTestResult.Result == TestResult.PASSED, "Rule Chain Unit Test should PASS");
                var entityHeaderDataAFTER = FolderService.Instance.GetAllEntities(userContext, unittestFolder);

                // The copy must add exactly three entities to the folder compared with the
                // baseline.
                FrameworkUnitTestAssertion.Assert(entityHeaderDataAFTER.Count() == entityHeaderData.Count() + 3, "Copying a Unit Test creates 2 Evaluation Rule");
            }
            finally
            {
                // Deletes the copy only if it was found, so a failure before the lookup leaves
                // nothing to clean up.
                if (copiedUnitTest != null)
                    FlowDebugService.Instance.DeleteUnitTest(userContext, copiedUnitTest.Id);
            }

        }

        public void RunUnitTestRuleBeforeStep()
        {
            string ruleChainFlowId = "94b04dcc-e140-11ea-aa53-408d5c973c5c";
            // Runs the chain directly with Name "John" and Age 23; the expected outcome is a
            // single output named Result with the value "Ok".
            DataPair[] dataPairs = RuleChainEngine.RunRuleChain(ruleChainFlowId, new[] { new DataPair("Name", "John"), new DataPair("Age", 23) });

            FrameworkUnitTestAssertion.Assert(dataPairs != null && dataPairs.Length == 1, $"Result has {dataPairs.Length} items, but expected 1");
            // The null-conditional yields null when no pair is named Result, which then fails the
            // Equals check against "Ok".
            var result = dataPairs.FirstOrDefault(dp => dp.Name == "Result")?.OutputValue;
            FrameworkUnitTestAssertion.Assert(Equals(result, "Ok"), $"Result is {result}, but expected 'Ok'");

            try
            {
                // With Age 12, the step's unit test is expected to fail and abort the chain with
                // NonCatchableFlowException. Reaching the next line means no exception was thrown.
                dataPairs = RuleChainEngine.RunRuleChain(ruleChainFlowId, new[] { new DataPair("Age", 12), new DataPair("Name", "John") });
                FrameworkUnitTestAssertion.AssertAlways("NonCatchableFlowException should be thrown after Unit Test For Step is Failed");
            }
            catch (NonCatchableFlowException flowException)
            {
                // The expected text must match exactly, including the three spaces between "Step
                // 2" and "[Flow]". Exceptions of other types are not caught here.
                FrameworkUnitTestAssertion.Assert(flowException.Message.Contains("Unit Test For Step Failed - [Step] Step 2   [Flow] RunUnitTestRuleBeforeStep"), "Error message should contains Unit Test For Step Failed - [Step] Step 2 [Flow] RunUnitTestRuleBeforeStep");
            }


        }

        public void TestSimulationSelectedPathAsFixed()
        {
            string flowId = "90950ca5-e143-11ea-aa53-408d5c973c5c";
            string unitTestId = "0395c85a-e147-11ea-aa53-408d5c973c5c";
            string unitTest2Id = "27b357c5-e147-11ea-aa53-408d5c973c5c";

            // A unit test whose simulation uses a fixed selected path; it must PASS, and the
            // second one must FAIL.
            UnitTestResult unitTestResult = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowId, unitTestId);
            FrameworkUnitTestAssertion.Assert(unitTestResult.Result == TestResult.PASSED, "RuleChain Unit Test should PASS");

            UnitTestResult unitTestResult2 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowId, unitTest2Id);
            FrameworkUnitTestAssertion.Assert(unitTestResult2.Result == TestResult.FAILED, "RuleChain Unit Test should FAIL");
        }

        public void TestSimulationSelectedPathAsFromFlow()
        {
            string flowId = "dda8f9f8-e147-11ea-aa53-408d5c973c5c";
            string unitTestId = "f44a9181-e148-11ea-aa53-408d5c973c5c";
            string unitTest2Id = "18d3e4d1-e149-11ea-aa53-408d5c973c5c";

            // Same pattern as above, for a flow whose simulated path is taken from the flow.
            UnitTestResult unitTestResult = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowId, unitTestId);
            FrameworkUnitTestAssertion.Assert(unitTestResult.Result == TestResult.PASSED, "RuleChain Unit Test should PASS");

            UnitTestResult unitTestResult2 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowId, unitTest2Id);
            FrameworkUnitTestAssertion.Assert(unitTestResult2.Result == TestResult.FAILED, "RuleChain Unit Test should FAIL");
        }

        #endregion
    }
}
