/*
 * Checks stored unit tests of rules by their results. One test runs all unit tests of a rule and
 * picks them by name, expecting exactly two, one named "ShouldPass" passing and one named
 * "ShouldFail" failing. The others evaluate single unit tests of one rule by rule id and unit-test
 * id.
 */
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer.Services.UnitTesting;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Design.UnitTests
{
    [FrameworkUnitTestCategory("Unit Tests")]
    public class TruthTableUnitTests : AuthenticatedTest
    {
        public TruthTableUnitTests() : base(true)
        {
        }

        public void SingleOutputReturnSingleValueRule()
        {
            var tests = UnitTestService.Instance.ExecuteUnitTestsForRule(userContext, "b223649e-cb35-11ea-aa48-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(tests.Length == 2, "Expecting rule to have 2 unit tests");
            FrameworkUnitTestAssertion.AssertEqual(tests.FirstOrDefault(ut => ut.UnitTestName == "ShouldPass").ResultType, TestResult.Pass, "Expected UnitTest with name 'ShouldPass' to pass");
            FrameworkUnitTestAssertion.AssertEqual(tests.FirstOrDefault(ut => ut.UnitTestName == "ShouldFail").ResultType, TestResult.Fail, "Expected UnitTest with name 'ShouldFail' to fail");
        }

        public void SingleOutputReturnMultipleValueRule()
        {
            // Two unit tests of the same rule are evaluated one after the other; the first must
            // pass and the second must fail.
            var result = RuleDebugService.Instance.EvaluateUnitTestForRule(userContext, "a8fb2c29-cb36-11ea-aa48-408d5c973c5c", "398a4e77-cb37-11ea-aa48-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(result.Result == TestResult.Pass, "TruthTable Unit Test should PASS");
            var result2 = RuleDebugService.Instance.EvaluateUnitTestForRule(userContext, "a8fb2c29-cb36-11ea-aa48-408d5c973c5c", "5001f142-cb37-11ea-aa48-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(result2.Result == TestResult.Fail, "TruthTable Unit Test should FAIL");
        }

        public void UnitTestForNoMatchOutcome()
        {
            // A third unit test of that rule, for the case where no row matches, must also pass.
            var result = RuleDebugService.Instance.EvaluateUnitTestForRule(userContext, "a8fb2c29-cb36-11ea-aa48-408d5c973c5c", "f5b5982d-cb36-11ea-aa48-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(result.Result == TestResult.Pass, "TruthTable Unit Test should PASS");
        }
    }
}
