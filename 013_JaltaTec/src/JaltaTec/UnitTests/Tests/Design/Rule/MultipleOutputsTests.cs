/*
 * Exercises rules in two ways, each starting from the root user context. The loading tests open a
 * stored rule for editing by id, fetch the flow from that edit session and assert its rule type.
 * The execution tests run a rule with one input named test and read two outputs, First and Second,
 * from the result. In every case shown, First echoes the input string, while Second is a decimal
 * that depends on both the rule and the input.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace JaltaTec.UnitTests.Tests.Design.Rule
{
    [FrameworkUnitTestCategory("Rule Core")]
    public class MultipleOutputsTests : IUnitTest
    {
        public void TestLoadingOldRuleLogical()
        {
            // The three loading tests differ only in the rule id. All three expect ActionRule as
            // the type of the loaded rule.
            string oldRuleLogicalId = "4460528e-98a9-4458-b30a-013e4f3f3411";

            var session = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext();
            // OpenRuleForEditing returns an object whose RuleSessionId is the key passed to
            // GetFlowFromSession, so the rule is opened before its flow can be fetched.
            var ruleLogicalSession = RuleEditService.Instance.OpenRuleForEditing(session, oldRuleLogicalId).RuleSessionId;
            var rule = RuleEditService.GetFlowFromSession(ruleLogicalSession, true);
            RuleType expected = RuleType.ActionRule;

            // RuleType is compared with ==, and the message shows both values, so a failure names
            // the type that was actually found.
            FrameworkUnitTestAssertion.Assert(rule.RuleType == expected, String.Format("Invalid rule type. Expected '{0}', found '{1}'", expected, rule.RuleType));
        }

        public void TestLoadingOldRuleSimpleData()
        {
            string ruleSimpleDataId = "708185c6-9775-4716-b468-b36e33389573";

            var session = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext();
            var ruleSimpleDataSession = RuleEditService.Instance.OpenRuleForEditing(session, ruleSimpleDataId).RuleSessionId;
            var rule = RuleEditService.GetFlowFromSession(ruleSimpleDataSession, true);
            RuleType expected = RuleType.ActionRule;

            FrameworkUnitTestAssertion.Assert(rule.RuleType == expected, String.Format("Invalid rule type. Expected '{0}', found '{1}'", expected, rule.RuleType));
        }

        public void TestLoadingOldRuleAction()
        {
            string oldRuleActionId = "6c9573a3-6ef1-4dcc-97e4-8df889754465";

            var session = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext();
            var ruleActionSession = RuleEditService.Instance.OpenRuleForEditing(session, oldRuleActionId).RuleSessionId;
            var rule = RuleEditService.GetFlowFromSession(ruleActionSession, true);
            RuleType expected = RuleType.ActionRule;

            FrameworkUnitTestAssertion.Assert(rule.RuleType == expected, String.Format("Invalid rule type. Expected '{0}', found '{1}'", expected, rule.RuleType));
        }
        
        #region Multiple Output Tests

        public void TestExecutionTrueNoOverrides()
        {
            // This id is shared with TestExecutionFalseNoOverrides: input VALID must give Second
            // 42, and input Gigi gives 5.
            string RuleId = "0059eed2-1401-4f81-b97e-6e7fee64d96f";

            var session = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext();
            var inputData = new DataPair("test", "VALID");
            // Each run passes a freshly generated Guid string, so no two runs share that argument.
            // The last argument is false in every run in this file.
            var result = RuleExecutionService.RunRule(session, RuleId, new[] { inputData }, Guid.NewGuid().ToString(), false);
            FrameworkUnitTestAssertion.AssertNotNull(result, "Rule execution didn't return a result.");
            // The static object.Equals returns false when either side is null, so a missing First
            // output fails the assertion instead of throwing.
            FrameworkUnitTestAssertion.Assert(Equals("VALID", DataUtilities.GetValue(result.OutputValue, "First")), "'First' variable had an incorrect value.");
            // The expected value is a decimal literal because Equals on boxed values also compares
            // types. A boxed int 42 would not equal a boxed decimal 42, while 42m does equal
            // 42.0m, since decimal equality ignores scale.
            FrameworkUnitTestAssertion.Assert(Equals(42m, DataUtilities.GetValue(result.OutputValue, "Second")), "'Second' variable had an incorrect value.");
        }

        public void TestExecutionFalseNoOverrides()
        {
            string RuleId = "0059eed2-1401-4f81-b97e-6e7fee64d96f";

            var session = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext();

            // Gigi is not VALID. The rule is expected to return it unchanged as First and to give
            // Second 5.
            var inputData = new DataPair("test", "Gigi");
            var result = RuleExecutionService.RunRule(session, RuleId, new[] { inputData }, Guid.NewGuid().ToString(), false);
            FrameworkUnitTestAssertion.AssertNotNull(result, "Rule execution didn't return a result.");
            FrameworkUnitTestAssertion.Assert(Equals("Gigi", DataUtilities.GetValue(result.OutputValue, "First")), "'First' variable had an incorrect value.");
            FrameworkUnitTestAssertion.Assert(Equals(5m, DataUtilities.GetValue(result.OutputValue, "Second")), "'Second' variable had an incorrect value.");
        }
        

        public void TestExecutionTrueWithOverrides1()
        {
            // For OVERRIDE, this second rule is expected to give Second 425, a value the first
            // rule's tests never produce.
            string RuleId = "66f9d971-4a97-4aa2-99a6-1e3aa539cfff";

            var session = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext();

            var inputData = new DataPair("test", "OVERRIDE");
            var result = RuleExecutionService.RunRule(session, RuleId, new[] { inputData }, Guid.NewGuid().ToString(), false);
            FrameworkUnitTestAssertion.AssertNotNull(result, "Rule execution didn't return a result.");
            FrameworkUnitTestAssertion.Assert(Equals("OVERRIDE", DataUtilities.GetValue(result.OutputValue, "First")), "'First' variable had an incorrect value.");
            FrameworkUnitTestAssertion.Assert(Equals(425m, DataUtilities.GetValue(result.OutputValue, "Second")), "'Second' variable had an incorrect value.");
        }

        public void TestExecutionTrueWithOverrides2()
        {
            string RuleId = "66f9d971-4a97-4aa2-99a6-1e3aa539cfff";

            var session = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext();

            // This is the same input as TestExecutionTrueNoOverrides, run against the second rule.
            // The matching 42 checks that the two rules agree on VALID.
            var inputData = new DataPair("test", "VALID");
            var result = RuleExecutionService.RunRule(session, RuleId, new[] { inputData }, Guid.NewGuid().ToString(), false);
            FrameworkUnitTestAssertion.AssertNotNull(result, "Rule execution didn't return a result.");
            FrameworkUnitTestAssertion.Assert(Equals("VALID", DataUtilities.GetValue(result.OutputValue, "First")), "'First' variable had an incorrect value.");
            FrameworkUnitTestAssertion.Assert(Equals(42m, DataUtilities.GetValue(result.OutputValue, "Second")), "'Second' variable had an incorrect value.");
        }


        public void TestExecutionFalseWithOverrides()
        {
            string RuleId = "66f9d971-4a97-4aa2-99a6-1e3aa539cfff";

            var session = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext();

            // This checks that the second rule also agrees with the first on Gigi, expecting
            // Second 5.
            var inputData = new DataPair("test", "Gigi");
            var result = RuleExecutionService.RunRule(session, RuleId, new[] { inputData }, Guid.NewGuid().ToString(), false);
            FrameworkUnitTestAssertion.AssertNotNull(result, "Rule execution didn't return a result.");
            FrameworkUnitTestAssertion.Assert(Equals("Gigi", DataUtilities.GetValue(result.OutputValue, "First")), "'First' variable had an incorrect value.");
            FrameworkUnitTestAssertion.Assert(Equals(5m, DataUtilities.GetValue(result.OutputValue, "Second")), "'Second' variable had an incorrect value.");
        }


        public void TestExecutionTruthTable1()
        {
            // In this rule's tests, FIRST gives Second 1, SECOND gives 2, and Gigi gives 42.
            string RuleId = "23c3686d-d6c8-4fa4-8c15-2bee6660e765";

            var session = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext();

            var inputData = new DataPair("test", "FIRST");
            var result = RuleExecutionService.RunRule(session, RuleId, new[] { inputData }, Guid.NewGuid().ToString(), false);
            // Only the failure message differs from the other execution tests; the result is read
            // the same way.
            FrameworkUnitTestAssertion.AssertNotNull(result, "TruthTable execution didn't return a result.");
            FrameworkUnitTestAssertion.Assert(Equals("FIRST", DataUtilities.GetValue(result.OutputValue, "First")), "'First' variable had an incorrect value.");
            FrameworkUnitTestAssertion.Assert(Equals(1m, DataUtilities.GetValue(result.OutputValue, "Second")), "'Second' variable had an incorrect value.");
        }

        public void TestExecutionTruthTable2()
        {
            string RuleId = "23c3686d-d6c8-4fa4-8c15-2bee6660e765";

            var session = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext();

            // The input value SECOND and the output name Second are separate strings. Only the
            // output name is used to look up the result.
            var inputData = new DataPair("test", "SECOND");
            var result = RuleExecutionService.RunRule(session, RuleId, new[] { inputData }, Guid.NewGuid().ToString(), false);
            FrameworkUnitTestAssertion.AssertNotNull(result, "TruthTable execution didn't return a result.");
            FrameworkUnitTestAssertion.Assert(Equals("SECOND", DataUtilities.GetValue(result.OutputValue, "First")), "'First' variable had an incorrect value.");
            FrameworkUnitTestAssertion.Assert(Equals(2m, DataUtilities.GetValue(result.OutputValue, "Second")), "'Second' variable had an incorrect value.");
        }

        public void TestExecutionTruthTable3()
        {
            string RuleId = "23c3686d-d6c8-4fa4-8c15-2bee6660e765";

            var session = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext();

            // Gigi gives 42 here, unlike the 5 it gives from the other two rules, which shows that
            // Second depends on the rule as well as the input.
            var inputData = new DataPair("test", "Gigi");
            var result = RuleExecutionService.RunRule(session, RuleId, new[] { inputData }, Guid.NewGuid().ToString(), false);
            FrameworkUnitTestAssertion.AssertNotNull(result, "TruthTable execution didn't return a result.");
            FrameworkUnitTestAssertion.Assert(Equals("Gigi", DataUtilities.GetValue(result.OutputValue, "First")), "'First' variable had an incorrect value.");
            FrameworkUnitTestAssertion.Assert(Equals(42m, DataUtilities.GetValue(result.OutputValue, "Second")), "'Second' variable had an incorrect value.");
        }
        #endregion
    }
}
