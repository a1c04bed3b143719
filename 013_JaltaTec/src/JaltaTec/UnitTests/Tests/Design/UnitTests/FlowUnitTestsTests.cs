/*
 * Checks stored flow unit tests against expected outcomes. Most methods pass a user context, a
 * flow module id and a unit test id to FlowDebugService.Instance.EvaluateUnitTestForFlow, then
 * assert that the returned UnitTestResult.Result is Pass or Fail. The module and test ids are
 * fixed strings, so every case depends on those records existing in the environment the tests run
 * against. One method instead runs a flow directly through FlowEngine.StartSyncFlow. It expects a
 * step-level unit test to stop the second run with NonCatchableFlowException.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using JaltaTec.UnitTests.Tests;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.UnitTests
{
    /// <summary>
    /// Groups the class under the "Unit Tests" category and passes true to the AuthenticatedTest
    /// constructor, whose effect is decided there; most methods read the inherited userContext
    /// field.
    /// </summary>
    [FrameworkUnitTestCategory("Unit Tests")]
    public class FlowUnitTestsTests : AuthenticatedTest
    {
        public FlowUnitTestsTests() : base(true)
        {
        }

        /// <summary>
        /// Evaluates two unit tests of the same flow module, one recorded to pass and one to fail,
        /// so both outcomes of the evaluator are checked. The context comes from
        /// UserContextHolder.GetCurrent() on each call rather than from the inherited userContext
        /// field used by later methods.
        /// </summary>
        public void RunFlowDebugTest()
        {
            UnitTestResult statusPass = FlowDebugService.Instance.EvaluateUnitTestForFlow(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), "aae4461b-8871-11ea-81b3-9cb6d0e0433d", "29f51cee-8872-11ea-81b3-9cb6d0e0433d");
            FrameworkUnitTestAssertion.Assert(statusPass.Result == TestResult.Pass, "Flow Unit Test should PASS");

            UnitTestResult statusFail = FlowDebugService.Instance.EvaluateUnitTestForFlow(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), "aae4461b-8871-11ea-81b3-9cb6d0e0433d", "7eb6cf6f-8873-11ea-81b3-9cb6d0e0433d");
            FrameworkUnitTestAssertion.Assert(statusFail.Result == TestResult.Fail, "Flow Unit Test should FAIL");
        }

        /// <summary>
        /// Same pass/fail pairing as RunFlowDebugTest, but against a second flow module; the
        /// assertion messages embed the unit test id so a failure names the record to inspect.
        /// </summary>
        public void RunUnitTestForFlow()
        {
            UnitTestResult status = FlowDebugService.Instance.EvaluateUnitTestForFlow(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), "7706d14b-c5a7-11ea-aa42-408d5c973c5c", "3fcbf18a-c5a8-11ea-aa42-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(status.Result == TestResult.Pass, "Flow Unit Test with id: "+ "3fcbf18a-c5a8-11ea-aa42-408d5c973c5c" + " should PASS");

            UnitTestResult status1 = FlowDebugService.Instance.EvaluateUnitTestForFlow(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), "7706d14b-c5a7-11ea-aa42-408d5c973c5c", "fb2ed6ee-c5a8-11ea-aa42-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(status1.Result == TestResult.Fail, "Flow Unit Test with id: " + "fb2ed6ee-c5a8-11ea-aa42-408d5c973c5c" + " should FAIL");
        }

        /// <summary>
        /// Asserts that a unit test with empty evaluation rules evaluates to Fail instead of
        /// passing by default.
        /// </summary>
        public void RunUnitTestWithEmptyEvaluationRulesForFlow()
        {
            UnitTestResult status1 = FlowDebugService.Instance.EvaluateUnitTestForFlow(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), "7706d14b-c5a7-11ea-aa42-408d5c973c5c", "6d6d2c9f-c5a9-11ea-aa42-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(status1.Result == TestResult.Fail, "Flow Unit Test with empty evaluation rules with id: " + "6d6d2c9f-c5a9-11ea-aa42-408d5c973c5c" + " should FAIL");

        }

        /// <summary>
        /// A single Pass check on an input mapping result, so it detects a wrongly reported failure
        /// but not a wrongly reported pass.
        /// </summary>
        public void InputMappingResultUnitTest()
        {
            UnitTestResult status = FlowDebugService.Instance.EvaluateUnitTestForFlow(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), "7706d14b-c5a7-11ea-aa42-408d5c973c5c", "909739dc-c5ab-11ea-aa42-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(status.Result == TestResult.Pass, "Flow Unit Test with id: " + "909739dc-c5ab-11ea-aa42-408d5c973c5c" + " should PASS");
        }

        /// <summary>
        /// Same single Pass check as InputMappingResultUnitTest, for a unit test over a step's
        /// output mapping result.
        /// </summary>
        public void StepOutputMappingResultUnitTest()
        {
            UnitTestResult status = FlowDebugService.Instance.EvaluateUnitTestForFlow(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), "7706d14b-c5a7-11ea-aa42-408d5c973c5c", "cc0e2d7f-c5ab-11ea-aa42-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(status.Result == TestResult.Pass, "Flow Unit Test with id: " + "cc0e2d7f-c5ab-11ea-aa42-408d5c973c5c" + " should PASS");
        }

        /// <summary>
        /// Runs four unit tests on one module: the two that only select from a created entity must
        /// Fail, and the two that create and then select must Pass.
        /// </summary>
        public void UnitTestsForCompositeDataTypes()
        {
            string moduleId = "5b94c74c-cd79-11ea-aa48-408d5c973c5c";

            string unitTestId_SelectOnlyFirstNameOfCreaterdEntity = "ffb3c91a-cd79-11ea-aa48-408d5c973c5c";
            string unitTestId_SelectDetailsOfCreaterdEntity = "420a18a5-cd7a-11ea-aa48-408d5c973c5c";
            string unitTestId_CreateAndSelectDetailsOfCreaterdEntity = "21b29823-cd7a-11ea-aa48-408d5c973c5c";
            string unitTestId_CreateAndSelectOnlyFirstOfCreaterdEntity = "b77e2ebe-cd79-11ea-aa48-408d5c973c5c";

            UnitTestResult status = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, moduleId, unitTestId_SelectOnlyFirstNameOfCreaterdEntity);
            // AssertEqual takes the actual result first and the expected value second; the message
            // is formatted up front with both enum values, e.g. "Expected: Fail and getting:
            // Pass".
            FrameworkUnitTestAssertion.AssertEqual(status.Result, TestResult.Fail, String.Format("Unit Test result does not matched Expected: {0} and getting: {1}", TestResult.Fail, status.Result));

            UnitTestResult status1 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, moduleId, unitTestId_SelectDetailsOfCreaterdEntity);
            FrameworkUnitTestAssertion.AssertEqual(status1.Result, TestResult.Fail, String.Format("Unit Test result does not matched Expected: {0} and getting: {1}", TestResult.Fail, status1.Result));

            UnitTestResult status2 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, moduleId, unitTestId_CreateAndSelectDetailsOfCreaterdEntity);
            FrameworkUnitTestAssertion.AssertEqual(status2.Result, TestResult.Pass, String.Format("Unit Test result does not matched Expected: {0} and getting: {1}", TestResult.Pass, status2.Result));

            UnitTestResult status3 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, moduleId, unitTestId_CreateAndSelectOnlyFirstOfCreaterdEntity);
            FrameworkUnitTestAssertion.AssertEqual(status3.Result, TestResult.Pass, String.Format("Unit Test result does not matched Expected: {0} and getting: {1}", TestResult.Pass, status3.Result));
        }


        public void RunUnitTestRuleBeforeStep()
        {
            string flowModuleId = "8a809334-cd78-11ea-aa48-408d5c973c5c";
            string inputParamNameEntities = "FirstName";

            // Runs the flow synchronously with FirstName set to "Jane", and the first entry of
            // ResultData must carry that value back. String == is ordinal and case-sensitive, so
            // "jane" would not match. If ResultData were empty, FirstOrDefault would give null and
            // the member access would throw before the assertion ran.
            FlowCompletedInstruction flowCompletedInstruction = FlowEngine.StartSyncFlow(flowModuleId, new DataPair[] { new DataPair(inputParamNameEntities, "Jane") });
            FrameworkUnitTestAssertion.Assert((string)flowCompletedInstruction.ResultData.FirstOrDefault().OutputValue == "Jane", "Unit Test Rule Before Step should get pass after providing currect input");

            // A second run with "john" is expected to make the step-level unit test fail and abort
            // the flow with an exception.
            try
            {
                //It actually return NonCatchableFlowException
                FlowEngine.StartSyncFlow(flowModuleId, new DataPair[] { new DataPair(inputParamNameEntities, "john") });
                // Reached only when the run returns normally, which means the expected exception
                // was not raised.
                FrameworkUnitTestAssertion.AssertAlways("NonCatchableFlowException should be thrown after Unit Test For Step is Failed");
            }
            catch (NonCatchableFlowException e)
            {
                // Matches on a substring of the message naming the step "Fetch Entities", whose
                // unit test failed. Exceptions of any other type are not caught here and propagate
                // out of the method.
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("Unit Test For Step Failed - [Step] Fetch Entities"), "Error message should contains Unit Test For Step Failed - [Step] Fetch Entities ");
            }
        }

        /// <summary>
        /// Three unit tests on a module whose simulation uses a fixed selected path: the test on
        /// the wrong path must Fail, while the correct path and the default setting must Pass.
        /// </summary>
        public void TestSimulationSelectedPathAsFixed()
        {
            string moduleId = "a72aa863-cd70-11ea-aa48-408d5c973c5c";

            string unitTestId_FixedPath_WrongPath = "f0e63aa8-cd74-11ea-aa48-408d5c973c5c";
            string unitTestId_FixedPath_CorrectPath = "a3ba0618-cd74-11ea-aa48-408d5c973c5c";
            string unitTestId_FixedPath_Default = "1b8d872e-cd75-11ea-aa48-408d5c973c5c";

            UnitTestResult status = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, moduleId, unitTestId_FixedPath_WrongPath);
            FrameworkUnitTestAssertion.Assert(status.Result == TestResult.Fail, "Flow Unit Test with id: " + unitTestId_FixedPath_WrongPath + " should FAIL");


            UnitTestResult status1 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, moduleId, unitTestId_FixedPath_CorrectPath);
            FrameworkUnitTestAssertion.Assert(status1.Result == TestResult.Pass, "Flow Unit Test with id: " + unitTestId_FixedPath_CorrectPath + " should PASS");

            UnitTestResult status2 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, moduleId, unitTestId_FixedPath_Default);
            FrameworkUnitTestAssertion.Assert(status2.Result == TestResult.Pass, "Flow Unit Test with id: " + unitTestId_FixedPath_Default + " should PASS");
        }

        /// <summary>
        /// Mirrors TestSimulationSelectedPathAsFixed for a module where the selected path is taken
        /// from the flow. The local names keep the FixedPath prefix but hold this module's test
        /// ids.
        /// </summary>
        public void TestSimulationSelectedPathAsFromFlow()
        {
            string moduleId = "9cc8e946-cd77-11ea-aa48-408d5c973c5c";

            string unitTestId_FixedPath_WrongPath = "56450c7e-cd78-11ea-aa48-408d5c973c5c";
            string unitTestId_FixedPath_CorrectPath = "210835ba-cd78-11ea-aa48-408d5c973c5c";
            string unitTestId_FixedPath_Default = "60c65a73-cd78-11ea-aa48-408d5c973c5c";

            UnitTestResult status = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, moduleId, unitTestId_FixedPath_WrongPath);
            FrameworkUnitTestAssertion.Assert(status.Result == TestResult.Fail, "Flow Unit Test with id: " + unitTestId_FixedPath_WrongPath + " should FAIL");


            UnitTestResult status1 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, moduleId, unitTestId_FixedPath_CorrectPath);
            FrameworkUnitTestAssertion.Assert(status1.Result == TestResult.Pass, "Flow Unit Test with id: " + unitTestId_FixedPath_CorrectPath + " should PASS");

            UnitTestResult status2 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, moduleId, unitTestId_FixedPath_Default);
            FrameworkUnitTestAssertion.Assert(status2.Result == TestResult.Pass, "Flow Unit Test with id: " + unitTestId_FixedPath_Default + " should PASS");
        }

    }
}
