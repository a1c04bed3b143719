/*
 * Tests that run stored rules and flows, picked by identifier, with chosen inputs, and check what
 * they return when input data is absent or null. Each test builds its input pairs, runs the rule
 * or flow through a service, and asserts on the output pairs or the outcome path. The tests share
 * no state apart from the output-name constant.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Design.Flow;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer.Services.UnitTesting;

namespace JaltaTec.UnitTests.Tests.Design.Rule {
    [FrameworkUnitTestCategory("Rule Core")]
    internal class RuleMissingDataTests : IUnitTest {
        /// <summary>
        /// Output pair name checked by both flow tests, each alongside an "OutcomePathName" pair.
        /// </summary>
        private const string RULE_SINGLE_OUTPUT = "Result";

        public void MissingDataResult() {
            var ruleFullname = "b1c5d4f8-a2e8-11e8-ae1c-9cb6d0e0433e"; // MissingData

            // The input named "acc" is passed with a null value instead of being left out, and the
            // rule is still expected to return a full three-pair result.
            var inputs = new[] { new DataPair("acc", null) };

            var result = RuleExecutionService.Instance.RunRuleWithData(UserContextHolder.GetCurrent(), ruleFullname, inputs);

            // The null checks come first so that, through short-circuiting, the type test and the
            // cast below only run on a non-null output.
            FrameworkUnitTestAssertion.Assert(result != null && result.OutputValue != null && result.OutputValue is DataPair[], "Output is not datapair array");
            var outputResult = result.OutputValue as DataPair[];
            // The indexing below reads elements 0 to 2, so it relies on exactly three pairs.
            FrameworkUnitTestAssertion.Assert(outputResult.Length == 3, "Output data is not 3 data pairs");

            // The static object.Equals compares the boxed value, so a boxed false matches false
            // where a reference comparison would not.
            FrameworkUnitTestAssertion.Assert(Equals(outputResult[0].OutputValue, false), "out1 is wrong");
            FrameworkUnitTestAssertion.Assert(Equals(outputResult[1].OutputValue, "missing data"), "out2 is wrong");
            FrameworkUnitTestAssertion.Assert(outputResult[2].OutputValue is Account, "the 3rd output data is wrong");
            FrameworkUnitTestAssertion.Assert(Equals(((Account)outputResult[2].OutputValue).EntityName, "jdoe"), "the output account is wrong");
        }


        /// <summary>
        /// The same flow runs three times: input "a" expects the True path with Result true, "_"
        /// expects the False path with Result false, and null inputs expect the MissingData path
        /// with Result false.
        /// </summary>
        public void RuleFlowStep_TrueFalseMissingData_Outcomes() {
            var flowFullname = "65604ccd-0625-11ea-b116-9078415702be";

            FlowAssertion.AssertFlowResult(flowFullname, new[] { new DataPair("d", "a") },
                new[] { new DataPair(RULE_SINGLE_OUTPUT, true), new DataPair("OutcomePathName", RuleOutputPath.True.ToString()), });
            FlowAssertion.AssertFlowResult(flowFullname, new[] { new DataPair("d", "_") },
                new[] { new DataPair(RULE_SINGLE_OUTPUT, false), new DataPair("OutcomePathName", RuleOutputPath.False.ToString()), });
            FlowAssertion.AssertFlowResult(flowFullname, null,
                new[] { new DataPair(RULE_SINGLE_OUTPUT, false), new DataPair("OutcomePathName", RuleOutputPath.MissingData.ToString()), });
        }
        /// <summary>
        /// The inputs are the same three cases, but this flow always ends on "Done", and Result
        /// carries the strings "true", "false" and "missing" in place of booleans.
        /// </summary>
        public void RuleFlowStep_Done_Outcome() {
            var flowFullname = "4eacbcd2-fbd9-11e9-b116-9078415702be";

            FlowAssertion.AssertFlowResult(flowFullname, new[] { new DataPair("d", "a") },
                new[] { new DataPair(RULE_SINGLE_OUTPUT, "true"), new DataPair("OutcomePathName", "Done"), });
            FlowAssertion.AssertFlowResult(flowFullname, new[] { new DataPair("d", "_") },
                new[] { new DataPair(RULE_SINGLE_OUTPUT, "false"), new DataPair("OutcomePathName", "Done"), });
            FlowAssertion.AssertFlowResult(flowFullname, null,
                new[] { new DataPair(RULE_SINGLE_OUTPUT, "missing"), new DataPair("OutcomePathName", "Done"), });
        }

        public void FalseOnMissingOnly() {
            // One variable holds the output of each run in turn.
            object outputData = null;

            var fullName = "11aeae97-5afe-11e9-a4d6-f8281989fd46"; // FalseOnMissingOnly
            outputData = RuleEngine.RunRule(fullName, new[] { new DataPair("a", "aa") });
            // The value is read from the pair named "output" and compared as a string.
            FrameworkUnitTestAssertion.Assert((outputData as DataPair[]).FirstOrDefault(r => r.Name == "output").OutputValue.ToString() == "true", "should be true");
            outputData = RuleEngine.RunRule(fullName, new[] { new DataPair("a", "bb") });
            FrameworkUnitTestAssertion.Assert((outputData as DataPair[]).FirstOrDefault(r => r.Name == "output").OutputValue.ToString() == "false", "should be false");
            // An empty input array, not null, is what leads to the "missing" output here.
            outputData = RuleEngine.RunRule(fullName, new DataPair[0]);
            FrameworkUnitTestAssertion.Assert((outputData as DataPair[]).FirstOrDefault(r => r.Name == "output").OutputValue.ToString() == "missing", "should be missing");

            // The second rule is checked only for its true and missing cases.
            fullName = "a4800df3-5afe-11e9-a4d6-f8281989fd46";  // FalseOnMissingOnly2
            outputData = RuleEngine.RunRule(fullName, new[] { new DataPair("aa", "aa") });
            FrameworkUnitTestAssertion.Assert((outputData as DataPair[]).FirstOrDefault(r => r.Name == "output").OutputValue.ToString() == "true", "should be true - 2");
            outputData = RuleEngine.RunRule(fullName, new DataPair[0]);
            FrameworkUnitTestAssertion.Assert((outputData as DataPair[]).FirstOrDefault(r => r.Name == "output").OutputValue.ToString() == "missing", "should be missing - 2");
        }

        public void CitiesTest() {
            var testCases = UnitTestService.Instance.ExecuteUnitTestsForFlow(UserContextHolder.GetCurrent(), "d01eeaea-fb62-11ea-a8e4-9cb6d0c4b8d3", false);
            // The test passes when no case has a result other than Pass, which includes an empty
            // list of cases.
            FrameworkUnitTestAssertion.Assert(testCases.Where(r => r.ResultType != TestResult.Pass).Count() == 0, "All the unit tests expected to be Passed, but there are some of them that were not");
        }

        public void ListChildInputShouldNotBeCheckedForMissingData() {
            // An explicit null list value and a missing list input must both lead to the
            // MissingData path.
            RuleAssertion.AssertOutputPath("da6abe06-fcde-11ea-9418-2cf05d3ce712",
                new[] { new DataPair("L", null) }, RuleOutputPath.MissingData);   
            RuleAssertion.AssertOutputPath("da6abe06-fcde-11ea-9418-2cf05d3ce712",
                new DataPair[0], RuleOutputPath.MissingData);     
        }
    }
}
