/*
 * Test helpers for rules. They open edit sessions through RuleEditService, check a rule's
 * structure (behavior, declared inputs, outputs, steps) and run rules through RuleEngine to check
 * the logical result or output path. Failures are reported through FrameworkUnitTestAssertion, and
 * most messages name both the expected and the received values. One OpenRuleEditSession overload
 * returns only the session id and leaves the session open. The callback overload passes the
 * session and its rule to the action, then cancels the edit.
 */
using Decisions.UnitTests.Tests.Design;

using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Events;
using TorveNor.Design.Flow.Service.TruthTable;

using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

using System;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Design.Rule
{
    public class RuleAssertion
    {
        public const string RULES_TESTING_FOLDER_ID = "e210621f-52d4-11e4-ac01-80393ac54958";

        /// <summary>
        /// Returns only the session id. The session stays open, so the caller must end it.
        /// </summary>
        internal static string OpenRuleEditSession(AbstractUserContext userContext, string ruleId)
        {
            var dataPairs = RuleEditService.Instance.OpenAndGetAllRuleEntities(userContext, ruleId);
            // First throws if no data pair is named "session". If the pair holds another type, the
            // as cast gives null and reading RuleSessionId throws.
            var session = (dataPairs.First(dp => dp.Name == "session").OutputValue as RuleEditSession).RuleSessionId;
            return session;
        }

        internal static void OpenRuleEditSession(AbstractUserContext userContext, string ruleId, Action<RuleEditSession, TorveNor.Design.Flow.Rule> action)
        {
            var dataPairs = RuleEditService.Instance.OpenAndGetAllRuleEntities(userContext, ruleId);
            var session = dataPairs.First(dp => dp.Name == "session").OutputValue as RuleEditSession;

            // The rule is read back from the session by id, so the action works on the flow held
            // by this open session.
            var rule = RuleEditService.GetFlowFromSession(session.RuleSessionId);
            action(session, rule);

            // CancelRuleEdit is reached only after the action returns.
            RuleEditService.Instance.CancelRuleEdit(userContext, session.RuleSessionId);
        }

        /// <summary>
        /// Requires exactly expectedNumberOfProgress entries and at least one completion entry,
        /// then compares that entry's result.
        /// </summary>
        public static void AssertRuleProgress(RuleProgressDataHolder progressHolder, RuleExecutionResult expectedResult, int expectedNumberOfProgress)
        {
            FrameworkUnitTestAssertion.AssertNotNull(progressHolder, $"Progress holder is not returned");
            FrameworkUnitTestAssertion.AssertNotNull(progressHolder.Progress, $"Progress holder has no progresses");
            FrameworkUnitTestAssertion.Assert(progressHolder.Progress.Length == expectedNumberOfProgress, $"Expected {expectedNumberOfProgress} of progress data, but received - {progressHolder.Progress.Length}");
            FrameworkUnitTestAssertion.Assert(progressHolder.Progress.Any(p => p is RuleExecutionCompletedProgressData), "No completed progress");

            // Takes the first completion entry. If several exist, only the first one's Result is
            // checked.
            var lastProgress = progressHolder.Progress.FirstOrDefault(p => p is RuleExecutionCompletedProgressData) as RuleExecutionCompletedProgressData;
            FrameworkUnitTestAssertion.Assert(lastProgress.Result == expectedResult, $"Expected result - {expectedResult}, received - {lastProgress.Result}");
        }

        internal static void AssertRuleIsValid(string ruleId)
        {
            // The message reports the issue count so a failing test shows how many problems the
            // rule has.
            var rule = RuleEngine.LoadRuleByID(ruleId);

            var issues = rule.GetValidationIssues();
            FrameworkUnitTestAssertion.AssertIsEmpty(issues, $"{issues.Length} validation issues in rule: {ruleId}");
        }

        public static void AssertBehavior(TorveNor.Design.Flow.Rule rule, Type behaviorType)
        {
            // Compares exact runtime types, so a behavior subclassing behaviorType fails this
            // check.
            FrameworkUnitTestAssertion.Assert(behaviorType == rule.GetRuleBehavior().GetType(), $"Rule has an unexpected behavior type: {rule.BehaviorType}");
        }

        public static void AssertInputData(TorveNor.Design.Flow.Rule rule, DataDescription[] expectedInputs)
        {
            // Each expected input is checked on its own, so inputs the rule declares beyond these
            // are not detected. An empty array passes.
            foreach (var dd in expectedInputs)
                AssertInputData(rule, dd);
        }

        public static void AssertInputData(TorveNor.Design.Flow.Rule rule, DataDescription expectedInput)
        {
            var actualInput = rule.GetDeclaredInputData();

            // Matches by name only. The full description is then compared field by field through
            // DataDescriptionAssert.
            var input = actualInput.FirstOrDefault(i => i.Name == expectedInput.Name);
            FrameworkUnitTestAssertion.AssertNotNull(input, $"Expected input '{expectedInput.Name}' is not found");
            DataDescriptionAssert.AssertEqualTo(input, expectedInput, $"Input Data {expectedInput.Name} is different than expected");
        }

        public static void AssertOutputData(TorveNor.Design.Flow.Rule rule, DataDescription[] expectedOutputData)
        {
            // Only the first outcome scenario's output data is compared.
            FrameworkUnitTestAssertion.Assert(ArrayUtilities.AreArraysEqual(rule.OutcomeScenarios[0].OutputData, expectedOutputData, false), "Rule has different output data");
        }

        public static void AssertRuleStepWithInputValues(RuleStep step, Type stepType, string anchorName, params object[] expectedInputValues)
        {
            // EvaluateWithNot is fixed to false here, so a negated step fails this helper.
            AssertRuleStep(step, stepType, anchorName, false);
            AssertRuleStepConstantVaues(step, expectedInputValues);
        }

        public static void AssertRuleStep(RuleStep step, Type stepType, string anchorName, bool evaluateWithNot = false)
        {
            FrameworkUnitTestAssertion.Assert(step.WrappedStep.GetType() == stepType, "Step type is wrong");
            // With null AnchorData the left side is null, so passing a null anchorName matches a
            // step without an anchor.
            FrameworkUnitTestAssertion.Assert(step.AnchorData?.Name == anchorName, "Anchor name is wrong");
            FrameworkUnitTestAssertion.Assert(step.EvaluateWithNot == evaluateWithNot, "EvaluateWithNot is wrong");
        }

        public static void AssertRuleStepConstantVaues(RuleStep step, params object[] expectedInputValues)
        {
            // Constant values are compared against the expected values as a whole sequence.
            var constantValues = TruthTableHelper.GetRuleStepConstantValues(step);
            FrameworkUnitTestAssertion.AssertEqual(constantValues, expectedInputValues);
        }

        internal static void AssertRuleLogicalResult(string ruleId, DataPair[] inputData, bool expectedResult, string wrongResultMessage = null)
        {
            // The message is built from the actual and expected values only when
            // wrongResultMessage is null.
            var result = RuleEngine.RunRule(ruleId, inputData);
            FrameworkUnitTestAssertion.AssertEqual(result, expectedResult, wrongResultMessage ?? $"Rule result is {result}, but expected value is {expectedResult}");
        }

        internal static void AssertOutputPath(string ruleId, DataPair[] inputData, RuleOutputPath expectedPath, string wrongResultMessage = null)
        {
            // The rule is loaded by id and run with outcome evaluation. Only the resulting
            // OutputPath is compared.
            var output = RuleEngine.RunRuleWithOutcomeAndRuleEvaluation(RuleEngine.LoadRuleByID(ruleId), inputData);
            FrameworkUnitTestAssertion.AssertEqual(output.OutputPath, expectedPath, wrongResultMessage ?? $"Rule output path is {output.OutputPath}, but expected is {expectedPath}");
        }
    }
}
