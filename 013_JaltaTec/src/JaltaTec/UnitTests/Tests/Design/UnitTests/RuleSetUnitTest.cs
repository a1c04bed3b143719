/*
 * Evaluates stored unit tests for rule-set flows. Each call passes the inherited userContext, a
 * flow module id and a unit test id to FlowDebugService.Instance.EvaluateUnitTestForFlow, then
 * asserts the returned Result. Most methods pair a test expected to Pass with one expected to Fail
 * on the same module, so each check covers both outcomes. All ids are fixed strings and must match
 * records in the environment the tests run against.
 */
using TorveNor.Design.Flow.Service.Debugging;
using JaltaTec.UnitTests.Tests;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.UnitTests
{
    /// <summary>
    /// Listed under both the "RuleSet" and "Unit Tests" categories; like FlowUnitTestsTests, it
    /// passes true to the AuthenticatedTest constructor.
    /// </summary>
    [FrameworkUnitTestCategory("RuleSet", "Unit Tests")]
    public class RuleSetUnitTest: AuthenticatedTest
    {
        public RuleSetUnitTest() : base(true)
        {
        }

        /// <summary>
        /// Pass/fail pair for a rule set given simple input; the Pass case runs first, and its
        /// assertion stops the method before the Fail case if it does not hold.
        /// </summary>
        public void UnitTestWithSimpleInput()
        {
            string flowModuleId = "1561d509-c2f2-4125-b00d-08e3bc93cdda";
            string unitTestIdPass = "df6edcd5-d0c0-11ea-aa49-408d5c973c5c";
            string unitTestIdFail = "70d4c7f0-d0c6-11ea-aa4a-408d5c973c5c";
            UnitTestResult status = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowModuleId, unitTestIdPass);
            FrameworkUnitTestAssertion.Assert(status.Result == TestResult.Pass, "Unit Test with id: " + unitTestIdPass + " should PASS for Rule Set");
            
            UnitTestResult status1 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowModuleId, unitTestIdFail);
            FrameworkUnitTestAssertion.Assert(status1.Result == TestResult.Fail, "Unit Test with id: " + unitTestIdFail + " should FAIL for Rule Set");
        }

        /// <summary>
        /// Same pass/fail pairing as UnitTestWithSimpleInput, against a module whose rule set takes
        /// complex input.
        /// </summary>
        public void UnitTestWithComplexInput()
        {
            string flowModuleId = "043462e0-23ac-420a-be87-5e0f76aee695";
            string unitTestIdPass = "8bd39f9e-d0c7-11ea-aa4a-408d5c973c5c";
            string unitTestIdFail = "db345199-d0c7-11ea-aa4a-408d5c973c5c";
            UnitTestResult status = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowModuleId, unitTestIdPass);
            FrameworkUnitTestAssertion.Assert(status.Result == TestResult.Pass, "Unit Test with id: " + unitTestIdPass + " should PASS for Rule Set");

            UnitTestResult status1 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowModuleId, unitTestIdFail);
            FrameworkUnitTestAssertion.Assert(status1.Result == TestResult.Fail, "Unit Test with id: " + unitTestIdFail + " should FAIL for Rule Set");
        }

        /// <summary>
        /// Same pass/fail pairing on the UnitTestFlowOnlySet module; the messages still say "for
        /// Rule Set", as in every method of this class.
        /// </summary>
        public void UnitTestFlowOnlySet()
        {
            string flowModuleId = "be6b6415-c786-480e-8027-8852287702e0";
            string unitTestIdPass = "17a5a71c-d0ca-11ea-aa4a-408d5c973c5c";
            string unitTestIdFail = "3e4c0d45-d0ca-11ea-aa4a-408d5c973c5c";
            UnitTestResult status = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowModuleId, unitTestIdPass);
            FrameworkUnitTestAssertion.Assert(status.Result == TestResult.Pass, "Unit Test with id: " + unitTestIdPass + " should PASS for Rule Set");

            UnitTestResult status1 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowModuleId, unitTestIdFail);
            FrameworkUnitTestAssertion.Assert(status1.Result == TestResult.Fail, "Unit Test with id: " + unitTestIdFail + " should FAIL for Rule Set");
        }

        /// <summary>
        /// Pass/fail pair for the UnitTestScoringAvg module, using the same call and assertion
        /// pattern as the methods above.
        /// </summary>
        public void UnitTestScoringAvg()
        {
            string flowModuleId = "0efe9b79-cdef-4b8e-a16c-0e0ff81f6b40";
            string unitTestIdPass = "d1364ce9-d0d2-11ea-aa4a-408d5c973c5c";
            string unitTestIdFail = "0f91c824-d0d3-11ea-aa4a-408d5c973c5c";
            UnitTestResult status = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowModuleId, unitTestIdPass);
            FrameworkUnitTestAssertion.Assert(status.Result == TestResult.Pass, "Unit Test with id: " + unitTestIdPass + " should PASS for Rule Set");

            UnitTestResult status1 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowModuleId, unitTestIdFail);
            FrameworkUnitTestAssertion.Assert(status1.Result == TestResult.Fail, "Unit Test with id: " + unitTestIdFail + " should FAIL for Rule Set");
        }
        /// <summary>
        /// Only a Pass case is checked for this run mode, so a wrongly reported failure is caught
        /// but a wrongly reported pass is not.
        /// </summary>
        public void UnitTestForStopOnFirstTrueRunMode()
        {
            string flowModuleId = "22555898-a438-4c4c-8026-43073b856865";
            string unitTestIdPass = "40f91e48-d0d6-11ea-aa4a-408d5c973c5c";
            UnitTestResult status = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowModuleId, unitTestIdPass);
            FrameworkUnitTestAssertion.Assert(status.Result == TestResult.Pass, "Unit Test with id: " + unitTestIdPass + " should PASS for Rule Set");

        }
        /// <summary>
        /// Three unit tests on one module: the test held in unitTestIdAgeFail must return Fail, and
        /// the other two must return Pass. Each assertion message embeds the matching id.
        /// </summary>
        public void UnitTestForConditionalRuleSet()
        {
            string flowModuleId = "84d426ea-86ca-48bb-89aa-441a6e6431b4";
            string unitTestIdPass = "c5b4d288-d582-11ea-aa4b-408d5c973c5c";
            string unitTestIdFail = "eb568316-d582-11ea-aa4b-408d5c973c5c";
            string unitTestIdAgeFail = "01909bce-d583-11ea-aa4b-408d5c973c5c";

            UnitTestResult status = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowModuleId, unitTestIdPass);
            FrameworkUnitTestAssertion.Assert(status.Result == TestResult.Pass, "Unit Test with id: " + unitTestIdPass + " should PASS for Rule Set");

            UnitTestResult status1 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowModuleId, unitTestIdAgeFail);
            FrameworkUnitTestAssertion.Assert(status1.Result == TestResult.Fail, "Unit Test with id: " + unitTestIdAgeFail + " should FAIL for Rule Set");

            UnitTestResult status2 = FlowDebugService.Instance.EvaluateUnitTestForFlow(userContext, flowModuleId, unitTestIdFail);
            FrameworkUnitTestAssertion.Assert(status2.Result == TestResult.Pass, "Unit Test with id: " + unitTestIdFail + " should PASS for Rule Set");
        }
    }
}
