/*
 * Runs stored rules, truth tables and flows, each looked up by a fixed identifier, and checks what
 * they return, what they throw, which audit rows they write and what the rule editor shows. Most
 * tests call RuleEngine, TruthTableEngine, RuleExecutionService or FlowEngine directly and compare
 * the output against literal values. The editor tests open a RuleEditSession and change it through
 * RuleEditService or SequentialService. They then read back step display data or sampling
 * progress. Each assertion depends on the stored definition behind its identifier, so changing
 * that definition changes what the test must expect. Several editor tests end by cancelling their
 * session, and only FindDuplicatesRules calls SaveRule.
 */
using System;
using System.Diagnostics;
using System.Linq;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Events;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Design.Flow;
using JaltaTec.UnitTests.Tests.Design.Rule;
using JaltaTec.UnitTests.Web;

namespace JaltaTec.UnitTests.Design.Flow
{
    [FrameworkUnitTestCategory("Rule Core")]
    public class RuleTests : IUnitTest
    {
        /// <summary>
        /// AddAnyGroup and MoveStep both open this rule and sample from the same step id. Because
        /// it is a public const, it can also be read from outside this class.
        /// </summary>
        public const string MULTIPLE_ANY_RULE_ID = "df0fbac1-8f7d-4ce0-baae-77c996ab8724";
        /// <summary>
        /// Rule opened by each of the three unset-verb tests. Each of those tests first calls
        /// CheckInitialStepState, which expects the stored step to be anchored to Flow
        /// Data.InitiatingUserEmail with verb "is". Each test then ends by calling CancelRuleEdit
        /// on its session.
        /// </summary>
        private readonly string unsetVerbRuleId = "a8d05dd7-5c4e-11e9-b232-f8633fd1a537";
        /// <summary>
        /// Step inside the unset-verb rule whose anchor is edited through a sequence session and
        /// whose anchor and verb text are then read from the display data.
        /// </summary>
        private readonly string unsetVerbStepId = "e1eb7da8-baf0-4927-b498-a7f2706be02f";

        /// <summary>
        /// Runs the rule with no input data. It checks the type before calling Equals, so a
        /// non-string or null result fails the first assertion with a readable message.
        /// </summary>
        public void DataReturnRule()
        {
            var ruleId = "eb7b0a2b-7b27-47f2-8487-34ad2574e539";

            var resultSet = RuleEngine.RunRule(ruleId);

            FrameworkUnitTestAssertion.Assert(resultSet is string, "return should be string");
            FrameworkUnitTestAssertion.Assert(resultSet.Equals("trueval"), "return should be trueval");
        }

        /// <summary>
        /// Both rules run before either assertion. The (bool) casts unbox the returned object, so a
        /// null result or a non-boolean one throws at the cast instead of failing an assertion.
        /// </summary>
        public void EitherOrRule()
        {
            const string _FALSE_ID = "0e7cb8a6-3442-11e9-b468-000c296ee5e8";
            const string _TRUE_ID = "d0a245c0-343e-11e9-b468-000c296ee5e8";

            // Testing the TRUE
            var trueResult = (bool)RuleEngine.RunRule(_TRUE_ID);

            // Testing the FALSE
            var falseResult = (bool)RuleEngine.RunRule(_FALSE_ID);

            FrameworkUnitTestAssertion.Assert(trueResult, "There should be true - Either/Or");
            FrameworkUnitTestAssertion.Assert(falseResult == false, "There should be false - Either/Or");
        }

        /// <summary>
        /// The any-rule receives the data whose lists are uniform, and the all-rule receives the
        /// data whose lists each hold one differing element. Both results must be true.
        /// </summary>
        public void RuleListContains()
        {
            const string ANY_RULE_ID = "57da0580-36a0-11e9-b477-000c299a1a1c";
            const string ALL_RULE_ID = "49f0c8ae-3857-11e9-b47b-000c299a1a1c";

            // Every list here has identical elements: three trues, five tens and a single string.
            var trueData = new[] { new DataPair("boolarr", new bool[] { true, true, true }), new DataPair("intarr", new int[] { 10, 10, 10, 10, 10 }), new DataPair("strarr", new string[] { "string value" }) };
            // Each list breaks uniformity in one place: a true between two falses, an 11 among
            // tens, and one non-empty string between two empty ones.
            var falseData = new[] { new DataPair("boolarr", new bool[] { false, true, false }), new DataPair("intarr", new int[] { 10, 10, 11, 10, 10 }), new DataPair("strarr", new string[] { string.Empty, "string value", string.Empty }) };
            var anyListContainsOutput = (bool)RuleEngine.RunRule(ANY_RULE_ID, trueData);
            var allListContainsOutput = (bool)RuleEngine.RunRule(ALL_RULE_ID, falseData);

            FrameworkUnitTestAssertion.Assert(anyListContainsOutput, "There should be true");
            FrameworkUnitTestAssertion.Assert(allListContainsOutput, "There should be true");
        }

        /// <summary>
        /// Runs the same flow three times and compares the output pair named Result. Input "ok"
        /// must yield a, b, c, and input "not-ok" must yield x, y, z.
        /// </summary>
        public void ReturnIsAList()
        {
            var dataListResult = new[] { new DataPair("Result", new[] { "a", "b", "c" }) };
            var singleValueListResult = new[] { new DataPair("Result", new[] { "x", "y", "z" }) };
            // Expected output when the flow is started with no input pairs at all: Result is
            // present but holds null.
            var emptyResult = new[] { new DataPair("Result", null) };
            FlowAssertion.AssertFlowResult("d0f9d5d1-3b9d-11ea-b110-9078415702be", new[] { new DataPair("input", "ok") }, dataListResult);
            FlowAssertion.AssertFlowResult("d0f9d5d1-3b9d-11ea-b110-9078415702be", new[] { new DataPair("input", "not-ok") }, singleValueListResult);
            // An empty input array, not a missing "input" value, is what must produce the null
            // Result.
            FlowAssertion.AssertFlowResult("d0f9d5d1-3b9d-11ea-b110-9078415702be", Array.Empty<DataPair>(), emptyResult);
        }

        /// <summary>
        /// The same rule is run twice with the one input named value. "a" must give true and "d"
        /// must give false, and the object result is cast to bool at each assertion.
        /// </summary>
        public void NamingConflictInputRule()
        {
            var ruleId = "826a7be5-68d9-4213-80d2-a8ae623cc843";

            //should run true result
            var resultSet = RuleEngine.RunRule(ruleId, new DataPair("value", "a"));

            FrameworkUnitTestAssertion.Assert((bool)resultSet, "expected true result");

            resultSet = RuleEngine.RunRule(ruleId, new DataPair("value", "d"));

            FrameworkUnitTestAssertion.Assert(!(bool)resultSet, "expected false result");
        }

        /// <summary>
        /// Truth-table counterpart of the naming-conflict rule test. Each run receives a fresh GUID
        /// string as its third argument. Both runs must return exactly one result, but only the
        /// second run's value is checked, and it must be false.
        /// </summary>
        public void NamingConflictInputTruthTable()
        {
            var ruleId = "f5a487a3-2e30-4bf8-a87c-e438e3877416";

            //should run true result
            var resultSet = TruthTableEngine.RunTruthTable(ruleId, new[] { new DataPair("value", "a") }, Guid.NewGuid().ToString());

            FrameworkUnitTestAssertion.Assert(resultSet.Length == 1, "expected one result");

            resultSet = TruthTableEngine.RunTruthTable(ruleId, new[] { new DataPair("value", "d") }, Guid.NewGuid().ToString());

            // object.Equals compares the boxed value, so a null Value or a boxed true both fail
            // this check.
            FrameworkUnitTestAssertion.Assert(resultSet.Length == 1 && object.Equals(resultSet[0].Value, false), "expected default result with false value");
        }

        /// <summary>
        /// The input array holds the name Uname twice. The test passes only if running the truth
        /// table throws a BusinessRuleException.
        /// </summary>
        public void DuplicateDataStartTruthTable()
        {
            var inputDPairs = new[] { new DataPair("Uname", "test"), new DataPair("Uname", "test"), new DataPair("PWD", "test") };

            try
            {
                TruthTableEngine.RunTruthTable("87af6084-a10e-4554-a5a7-2400194f2a08", inputDPairs.ToArray(), Guid.NewGuid().ToString());
                // If the run returns normally, this plain Exception is caught below. It is not a
                // BusinessRuleException, so it is rethrown and the test fails.
                throw new Exception("Expected Exception");
            }
            catch (Exception e)
            {
                // Any other exception type is rethrown with `throw;`, which keeps its original
                // stack trace. Only a BusinessRuleException is swallowed.
                if (!(e is BusinessRuleException))
                    throw;
                // else ... all is just dandy.
            }
        }

        /// <summary>
        /// Same duplicate-name input and same truth table as the previous test, sent through the
        /// multiple-results entry point. The same exception rule applies.
        /// </summary>
        public void DuplicateDataStartTruthTableMultipleResults()
        {
            var inputDPairs = new[] { new DataPair("Uname", "test"), new DataPair("Uname", "test"), new DataPair("PWD", "test") };

            try
            {
                // A normal return falls through to the throw on the next line, and the catch
                // rethrows that exception as a failure.
                TruthTableEngine.RunTruthTableForMultipleResults("87af6084-a10e-4554-a5a7-2400194f2a08", inputDPairs.ToArray(), Guid.NewGuid().ToString());
                throw new Exception("Expected Exception");
            }
            catch (Exception e)
            {
                if (!(e is BusinessRuleException))
                    throw;
                // else ... all is just dandy.
            }
        }

        /// <summary>
        /// Rule-engine version of the duplicate-input check: TestInputData is supplied twice, and
        /// only a BusinessRuleException lets the test pass.
        /// </summary>
        public void DuplicateDataStartRule()
        {
            var inputDPairs = new[] { new DataPair("TestInputData", "test"), new DataPair("TestInputData", "test") };

            try
            {
                // Unlike the other RunRule calls in this class, this one also passes a fresh GUID
                // string as a third argument.
                RuleEngine.RunRule("ac3adbb0-ee11-4abe-bcf2-cf0967a52e1e", inputDPairs.ToArray(), Guid.NewGuid().ToString());
                throw new Exception("Expected Exception");
            }
            catch (Exception e)
            {
                if (!(e is BusinessRuleException))
                    throw;
                // else ... all is just dandy.
            }
        }

        /// <summary>
        /// Uses the root user context to list every stored configuration of type Rule. Each one is
        /// opened for editing and its step display data and validation issues are requested. An
        /// exception from any rule is reported with that rule's name, id and folder.
        /// </summary>
        public void OpeningExistingRulesTest()
        {
            AbstractUserContext userContext = UserContextHolder.GetRootUserContext();
            ElementRegistration[] flows = ConfigurationStorageService.Instance.FindConfigurations(userContext, new ElementType[] { ElementType.Rule });
            // The count is only written out when at least one rule was found. Debug.WriteLine is
            // compiled only into DEBUG builds.
            if (ArrayUtilities.IsNotEmpty(flows))
            {
                Debug.WriteLine("Testing {0} entities of type {1}", flows.Length, ElementType.Rule);
            }
            foreach (ElementRegistration registration in flows)
            {
                try
                {
                    // Opening, display data and validation are all inside the try, so a failure at
                    // any of the three is reported against the same registration.
                    RuleEditSession session = RuleEditService.Instance.OpenRuleForEditing(userContext, registration.ComponentRegistrationId);
                    string sessionId = session.RuleSessionId;
                    RuleEditService.Instance.GetStepDisplayData(userContext, sessionId, false);
                    RuleEditService.Instance.GetValidationIssues(userContext, sessionId);
                }
                catch (Exception e)
                {
                    // The exception text is embedded in the message so the report shows which
                    // stage failed for which rule.
                    FrameworkUnitTestAssertion.AssertAlways($"Cannot testing rule '{registration.EntityName}/{registration.ComponentRegistrationId}' in folder '{registration.FolderFullPath}'. Exception {e}");
                }
            }
        }

        /// <summary>
        /// RunRule returns one DataPair whose OutputValue carries every returned pair. The checks
        /// are positional: DefaultOutputData, then output, then input1, then input2. Reordering the
        /// rule's outputs breaks the test even if the values stay right.
        /// </summary>
        public void ShouldReturnActionOutputs()
        {
            var ruleId = "0f2492f9-62b4-11e9-b239-f8633fd1a537";

            DataPair result = RuleExecutionService.Instance.RunRule(UserContextHolder.GetCurrent(), ruleId);

            // `as` gives null when OutputValue is not a DataPair[], and the indexing below then
            // throws NullReferenceException.
            var returnedData = result.OutputValue as DataPair[];

            FrameworkUnitTestAssertion.Assert(returnedData[0].Name == "DefaultOutputData", "Expected 'DefaultOutputData' but got '" + returnedData[0].Name + "'");
            FrameworkUnitTestAssertion.Assert((bool)returnedData[0].OutputValue, "Expected output is true");
            FrameworkUnitTestAssertion.Assert(returnedData[1].Name == "output", "Expected 'output' but got " + returnedData[1].Name);
            FrameworkUnitTestAssertion.Assert((string)returnedData[1].OutputValue == "TRUE", "Expected output is 'TRUE'");
            FrameworkUnitTestAssertion.Assert(returnedData[2].Name == "input1", "Expected 'input1' but got " + returnedData[2].Name);
            // input1 and input2 are expected back with the values the rule assigned, not the
            // values passed in.
            var input1 = (string)returnedData[2].OutputValue;
            FrameworkUnitTestAssertion.Assert(input1 == "changed input1", $"Expected output is 'changed input 1', but got '{input1}'");
            FrameworkUnitTestAssertion.Assert(returnedData[3].Name == "input2", "Expected 'input2', but got " + returnedData[3].Name);
            var input2 = (string)returnedData[3].OutputValue;
            FrameworkUnitTestAssertion.Assert(input2 == "changed input2", $"Expected output is 'changed input 2', but got '{input2}'");
        }

        /// <summary>
        /// Runs one rule three times with different text in the testee input. Only the first string
        /// must produce true, and the other two must produce false.
        /// </summary>
        public void TestExecutionOfRuleWithNot()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();

            DataPair result = RuleExecutionService.Instance.RunRuleWithData(
                userContext,
                "2f8daf71-ec46-4250-b255-fc9b636cfbc2",
                new DataPair("testee", "Gigi was here."));
            // Each run is checked in three steps: the result is not null, its output is a boolean,
            // and then its value is right. The cast on the third check therefore cannot throw.
            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert((bool)result.OutputValue, "Execution returned wrong value.");

            result = RuleExecutionService.Instance.RunRuleWithData(
                userContext,
                "2f8daf71-ec46-4250-b255-fc9b636cfbc2",
                new DataPair("testee", "Costel was here."));
            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert(!(bool)result.OutputValue, "Execution returned wrong value.");

            result = RuleExecutionService.Instance.RunRuleWithData(
                userContext,
                "2f8daf71-ec46-4250-b255-fc9b636cfbc2",
                new DataPair("testee", "Gigi ate Costel."));
            FrameworkUnitTestAssertion.AssertNotNull(result, "Null result received from server.");
            FrameworkUnitTestAssertion.Assert(result.OutputValue != null && result.OutputValue is bool, "Non-Boolean result received: '{0}'.", result.OutputValue);
            FrameworkUnitTestAssertion.Assert(!(bool)result.OutputValue, "Execution returned wrong value.");
        }

        /// <summary>
        /// Samples the shared rule from one step, adds three any-group steps at the same position,
        /// and samples again. Both samplings must report DataReturn with the same count argument of
        /// 5, so the added groups must leave the sampled outcome unchanged.
        /// </summary>
        public void AddAnyGroup()
        {
            string stepId = "0651f5b0-6f5f-4fa5-be37-beb158e2d018";

            AbstractUserContext ctx = UserContextHolder.GetCurrent();

            RuleEditSession session = RuleEditService.Instance.OpenRuleForEditing(ctx, RuleTests.MULTIPLE_ANY_RULE_ID);

            RuleProgressDataHolder progress = RuleEditService.Instance.StartSampling(ctx, session.RuleSessionId, stepId);

            RuleAssertion.AssertRuleProgress(progress, RuleExecutionResult.DataReturn, 5);
            // All three calls pass the same step id, so the groups are added at one place in the
            // rule.
            RuleEditService.Instance.AddAnyGroupStep(ctx, session.RuleSessionId, "334fe9ec-7f1b-4884-b062-67c4fe40ff82");
            RuleEditService.Instance.AddAnyGroupStep(ctx, session.RuleSessionId, "334fe9ec-7f1b-4884-b062-67c4fe40ff82");
            RuleEditService.Instance.AddAnyGroupStep(ctx, session.RuleSessionId, "334fe9ec-7f1b-4884-b062-67c4fe40ff82");

            progress = RuleEditService.Instance.StartSampling(ctx, session.RuleSessionId, stepId);

            RuleAssertion.AssertRuleProgress(progress, RuleExecutionResult.DataReturn, 5);
        }

        /// <summary>
        /// Samples from a fixed step and reads the anchor of the first progress entry, then moves
        /// another step down and samples again. It then moves that step back up and samples a third
        /// time. The anchor must change after the move down and return to its first value after the
        /// move up, which checks that down and up are inverses.
        /// </summary>
        public void MoveStep()
        {
            string stepId = "0651f5b0-6f5f-4fa5-be37-beb158e2d018";
            string moveId = "7804e8cd-f0e0-40a7-8eda-526e2f5a0a85";

            AbstractUserContext ctx = UserContextHolder.GetCurrent();

            RuleEditSession session = RuleEditService.Instance.OpenRuleForEditing(ctx, RuleTests.MULTIPLE_ANY_RULE_ID);

            RuleProgressDataHolder progress = RuleEditService.Instance.StartSampling(ctx, session.RuleSessionId, stepId);

            RuleAssertion.AssertRuleProgress(progress, RuleExecutionResult.DataReturn, 5);
            // The cast throws InvalidCastException if the first progress entry is not an
            // executed-step entry.
            var anchor = ((RuleStepExecutedProgressData) progress.Progress[0]).Evaluation.Anchor;
            FrameworkUnitTestAssertion.Assert(anchor == "carl", "Wrong anchor: " + anchor);

            // Moving this step down makes a different step's anchor appear first in the progress
            // list.
            RuleEditService.Instance.MoveStepDown(ctx, session.RuleSessionId, moveId);

            progress = RuleEditService.Instance.StartSampling(ctx, session.RuleSessionId, stepId);

            RuleAssertion.AssertRuleProgress(progress, RuleExecutionResult.DataReturn, 5);
            anchor = ((RuleStepExecutedProgressData) progress.Progress[0]).Evaluation.Anchor;
            FrameworkUnitTestAssertion.Assert(anchor == "hewitt", "Wrong anchor: " + anchor);

            // Moving the same step back up must restore the original first anchor.
            RuleEditService.Instance.MoveStepUp(ctx, session.RuleSessionId, moveId);

            progress = RuleEditService.Instance.StartSampling(ctx, session.RuleSessionId, stepId);

            RuleAssertion.AssertRuleProgress(progress, RuleExecutionResult.DataReturn, 5);
            anchor = ((RuleStepExecutedProgressData) progress.Progress[0]).Evaluation.Anchor;
            FrameworkUnitTestAssertion.Assert(anchor == "carl", "Wrong anchor: " + anchor);
        }

        /// <summary>
        /// Starts the flow with empty state data, false and a fresh GUID string, and casts the
        /// tracking data to PrimaryFlowTrackingData. It then checks that the last state holds two
        /// composite values, each with two named fields.
        /// </summary>
        public void MultiRuleTest()
        {
            string flowId = "2bb3389c-53a7-11e8-ab02-a434d9a1cdb7";

            PrimaryFlowTrackingData trackingData = (PrimaryFlowTrackingData)FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData(), false, Guid.NewGuid().ToString());

            // The names checked here with ContainsValue are the same names read below with the
            // indexer.
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("aa"), "aa is not present");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("cc"), "cc is not present");
            object aa = trackingData.LastFlowStateData["aa"];
            // ToString is called on the value GetValue returns, so a missing field throws
            // NullReferenceException instead of failing the assertion.
            FrameworkUnitTestAssertion.Assert(DataUtilities.GetValue(aa, "a").ToString() == "aa", "aa does not have right value");
            FrameworkUnitTestAssertion.Assert(DataUtilities.GetValue(aa, "b").ToString() == "bb", "bb does not have right value");
            object cc = trackingData.LastFlowStateData["cc"];
            FrameworkUnitTestAssertion.Assert(DataUtilities.GetValue(cc, "c").ToString() == "cc", "cc does not have right value");
            FrameworkUnitTestAssertion.Assert(DataUtilities.GetValue(cc, "d").ToString() == "dd", "dd does not have right value");
        }

        /// <summary>
        /// Same structure as MultiRuleTest, run through the truth-table flow, with a third state
        /// entry ee that must hold an array.
        /// </summary>
        public void MultiTruthTableTest()
        {
            string flowId = "ba1255c5-53aa-11e8-ab02-a434d9a1cdb7";

            PrimaryFlowTrackingData trackingData = (PrimaryFlowTrackingData)FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData(), false, Guid.NewGuid().ToString());

            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("aa"), "aa is not present");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("cc"), "cc is not present");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("ee"), "cc is not present");
            object aa = trackingData.LastFlowStateData["aa"];
            FrameworkUnitTestAssertion.Assert(DataUtilities.GetValue(aa, "a").ToString() == "aa", "aa does not have right value");
            FrameworkUnitTestAssertion.Assert(DataUtilities.GetValue(aa, "b").ToString() == "bb", "bb does not have right value");
            object cc = trackingData.LastFlowStateData["cc"];
            FrameworkUnitTestAssertion.Assert(DataUtilities.GetValue(cc, "c").ToString() == "cc", "cc does not have right value");
            FrameworkUnitTestAssertion.Assert(DataUtilities.GetValue(cc, "d").ToString() == "dd", "dd does not have right value");
            object ee = trackingData.LastFlowStateData["ee"];
            // GetType is called on ee directly, so a null ee throws rather than failing the
            // assertion.
            FrameworkUnitTestAssertion.Assert(ee.GetType().IsArray, "ee is array");
        }

        /// <summary>
        /// Unlike the composite cases, this flow leaves four flat values in state: a through d must
        /// be "aa" through "dd".
        /// </summary>
        public void MultiRuleValueTest()
        {
            string flowId = "62781411-53ac-11e8-ab02-a434d9a1cdb7";

            PrimaryFlowTrackingData trackingData = (PrimaryFlowTrackingData)FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData(), false, Guid.NewGuid().ToString());

            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("a"), "a is not present");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("b"), "b is not present");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("c"), "c is not present");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("d"), "d is not present");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData["a"].ToString() == "aa", "a has wrong value");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData["b"].ToString() == "bb", "b has wrong value");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData["c"].ToString() == "cc", "c has wrong value");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData["d"].ToString() == "dd", "d has wrong value");
        }

        /// <summary>
        /// Two flat values are read back: a must be "aa" and b must be "bb".
        /// </summary>
        public void MultiTruthTableValueTest()
        {
            string flowId = "f849b7ed-53ad-11e8-ab02-a434d9a1cdb7";

            PrimaryFlowTrackingData trackingData = (PrimaryFlowTrackingData)FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData(), false, Guid.NewGuid().ToString());

            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("a"), "a is not present");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("b"), "b is not present");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData["a"].ToString() == "aa", "a has wrong value");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData["b"].ToString() == "bb", "b has wrong value");
        }

        /// <summary>
        /// Reads the same keys a and b as the previous test, but this flow must leave them as "cc"
        /// and "dd".
        /// </summary>
        public void MultiTruthTableValueMissTest()
        {
            string flowId = "d6b72508-53ae-11e8-ab02-a434d9a1cdb7";

            PrimaryFlowTrackingData trackingData = (PrimaryFlowTrackingData)FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData(), false, Guid.NewGuid().ToString());

            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("a"), "a is not present");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData.ContainsValue("b"), "b is not present");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData["a"].ToString() == "cc", "a has wrong value");
            FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData["b"].ToString() == "dd", "b has wrong value");
        }

        /// <summary>
        /// The rule is opened for editing only so that its Rule object is available for the failure
        /// message. Execution itself goes through RuleExecutionService with no data. The output
        /// must be an empty DataPair array, not null and not a single value.
        /// </summary>
        public void NoElseReturnsNothing()
        {
            string ruleId = "71d05863-af87-11e8-ae20-9cb6d0e0433e";

            string sessionId = RuleEditService.Instance.OpenRuleForEditing(UserContextHolder.GetCurrent(), ruleId).RuleSessionId;
            // Loaded before the try so that the catch can report the rule type and the input names
            // of its data-override step.
            Rule rule = RuleEditService.GetFlowFromSession(sessionId, true);

            try
            {
                var result = RuleExecutionService.Instance.RunRuleWithData(UserContextHolder.GetCurrent(), ruleId);
                FrameworkUnitTestAssertion.Assert(result != null
                    && result.OutputValue is DataPair[]
                    && ((DataPair[]) result.OutputValue).Length == 0,
                    "Null output expected, since End Result is hidden and multiple output");
            }
            catch (Exception e)
            {
                // Builds a diagnostic message from the exception, the rule type and a comma-joined
                // list of the override step's input names.
                FrameworkUnitTestAssertion.AssertAlways(
                    $"Rule Execution Failed due to an error: {e}. Rule has a rule type - {rule.RuleType}, rule dummy step has input data - {string.Join(", ", rule.GetDataOverrideStep().InputData.Select(d => d.Name))}");
            }
        }

        /// <summary>
        /// The output must be exactly a boxed false. object.Equals returns false for a null output
        /// and for a boxed true.
        /// </summary>
        public void NoElseReturnsFalse()
        {
            string ruleId = "2495faea-b038-11e8-ae21-9cb6d0e0433e";

            var result = RuleExecutionService.Instance.RunRuleWithData(UserContextHolder.GetCurrent(), ruleId);
            FrameworkUnitTestAssertion.Assert(result != null
                && object.Equals(result.OutputValue, false),
                "False output expected, since simple boolean result");
        }

        /// <summary>
        /// Counts rule audit rows, runs the audit flow with Year 2018, and counts again with
        /// refresh: true. It then loads the audit rows of one folder and takes the row with the
        /// latest ExecutionDateTime.
        /// </summary>
        public void CaptureAuditHistoryTest()
        {
            long countBefore = new ORM<RuleAuditHistory>().GetCount();

            DataPair[] inputPairs = new DataPair[]
            {
                new DataPair("Year", 2018)
            };
            FlowExecutionService.Instance.StartFlowWithData(UserContextHolder.GetCurrent(), "df309f27-cdec-11e8-a8e1-2016d8b5209f", inputPairs);

            // Only this second count passes refresh: true, and the first count does not.
            long countAfter = new ORM<RuleAuditHistory>().GetCount(refresh: true);

            // ToList loads the matching rows before OrderBy runs in memory. OrderBy is stable, so
            // among rows with equal timestamps the last one fetched is taken. LastOrDefault
            // returns null when the folder has no rows.
            RuleAuditHistory ra = new ORM<RuleAuditHistory>()
                .Fetch(new FieldWhereCondition("entity_folder_id", QueryMatchType.Exact, "TestRuleAuditFolderID"))
                .ToList()
                .OrderBy(a => a.ExecutionDateTime)
                .LastOrDefault();

            // Any growth in the count passes, so rows written by other activity between the two
            // counts would also satisfy this check.
            FrameworkUnitTestAssertion.Assert(countAfter - countBefore > 0, "Rule Audit not created");
            FrameworkUnitTestAssertion.Assert(ra != null, "Rule Audit not loaded");
            FrameworkUnitTestAssertion.Assert(ra.RuleName == "Audit Test Rule", "error RuleName");
        }

        /// <summary>
        /// Phrase-level counterpart of the audit test: same flow and same Year input. The newest
        /// phrase row of the folder must record the verb "is", the value "2018" and the value
        /// source "[Year]".
        /// </summary>
        public void CapturePhraseAuditHistory()
        {
            long countBefore = new ORM<RuleAuditPhraseHistory>().GetCount();

            DataPair[] inputPairs = new DataPair[]
            {
                new DataPair("Year", 2018)
            };
            FlowExecutionService.Instance.StartFlowWithData(UserContextHolder.GetCurrent(), "df309f27-cdec-11e8-a8e1-2016d8b5209f", inputPairs);

            long countAfter = new ORM<RuleAuditPhraseHistory>().GetCount(refresh: true);

            RuleAuditPhraseHistory ph = new ORM<RuleAuditPhraseHistory>()
                .Fetch(new FieldWhereCondition("entity_folder_id", QueryMatchType.Exact, "TestRuleAuditFolderID"))
                .ToList()
                .OrderBy(a => a.ExecutionDateTime)
                .LastOrDefault();

            FrameworkUnitTestAssertion.Assert(countAfter - countBefore > 0, "Audit History not created");
            FrameworkUnitTestAssertion.Assert(ph != null, "Audit History not loaded");
            FrameworkUnitTestAssertion.Assert(ph.VerbName == "is", "error VerbName");
            // The integer input 2018 is expected back in its string form.
            FrameworkUnitTestAssertion.Assert(ph.ValueData == "2018", "error ValueData");
            FrameworkUnitTestAssertion.Assert(ph.ValueInfo == "[Year]", "error ValueInfo: " + ph.ValueInfo);
            FrameworkUnitTestAssertion.Assert(ph.RuleName == "Audit Test Rule", "error RuleName");
        }

        /// <summary>
        /// Opens the rule with the current context and reads its display data. Two steps are picked
        /// by their anchor text, and each resolved value is compared with the root account's email
        /// address and AccountID.
        /// </summary>
        public void ShouldShowResolvedDataWhenConstantPicked()
        {
            const string ruleId = "b29461ef-4a64-11e9-b228-f8633fd1a537";
            RuleEditSession session = RuleEditService.Instance.OpenRuleForEditing(UserContextHolder.GetCurrent(), ruleId);
            RuleStepDisplayData[] stepsData = RuleEditService.Instance.GetStepDisplayData(UserContextHolder.GetCurrent(), session.RuleSessionId, false);

            string expectedConstantValue = UserContextHolder.GetRootUserContext().GetAccount().EmailAddress;

            // First throws InvalidOperationException when no step has this anchor text, so a
            // renamed anchor fails here rather than at the assertion.
            RuleStepDisplayData emailConstantInput = stepsData.First(item => item.AnchorInfo == "Flow Data.InitiatingUserEmail");
            FrameworkUnitTestAssertion.Assert(emailConstantInput.ResolvedAnchorData == expectedConstantValue, $"Expected {expectedConstantValue}, but got: {emailConstantInput.ResolvedAnchorData}");

            string expectedIntValue = UserContextHolder.GetRootUserContext().GetAccount().AccountID;
            RuleStepDisplayData idConstantInput = stepsData.First(item => item.AnchorInfo == "Flow Data.InitiatingUserId");
            FrameworkUnitTestAssertion.Assert(idConstantInput.ResolvedAnchorData == expectedIntValue, $"Expected {expectedIntValue}, but got: {idConstantInput.ResolvedAnchorData}");
        }

        /// <summary>
        /// Same rule as the previous test, but checks three steps whose anchors are inputs. The
        /// first is a string constant, the second a selected value that must resolve to the root
        /// account's email, and the third a boolean constant.
        /// </summary>
        public void ShouldShowResolvedDataWhenInputPicked()
        {
            const string ruleId = "b29461ef-4a64-11e9-b228-f8633fd1a537";
            RuleEditSession session = RuleEditService.Instance.OpenRuleForEditing(UserContextHolder.GetCurrent(), ruleId);
            RuleStepDisplayData[] stepsData = RuleEditService.Instance.GetStepDisplayData(UserContextHolder.GetCurrent(), session.RuleSessionId, false);

            var expectedStringData = "test string constant input";
            RuleStepDisplayData stringConstantInput = stepsData.First(item => item.AnchorInfo == "stringConstantInput");
            FrameworkUnitTestAssertion.Assert(stringConstantInput.ResolvedAnchorData == expectedStringData, $"Expected {expectedStringData}, but got: {stringConstantInput.ResolvedAnchorData}");

            string expectedEmailData = UserContextHolder.GetRootUserContext().GetAccount().EmailAddress;
            RuleStepDisplayData selectStringInput = stepsData.First(item => item.AnchorInfo == "selectStringInput");
            FrameworkUnitTestAssertion.Assert(selectStringInput.ResolvedAnchorData == expectedEmailData, $"Expected {expectedEmailData}, but got: {selectStringInput.ResolvedAnchorData}");

            // "True" is the text bool.ToString gives for true, which is how the resolved boolean
            // is expected to appear.
            string expectedBoolData = "True";
            RuleStepDisplayData boolConstantInput = stepsData.First(item => item.AnchorInfo == "boolConstantInput");
            FrameworkUnitTestAssertion.Assert(boolConstantInput.ResolvedAnchorData == expectedBoolData, $"Expected {expectedBoolData}, but got: {boolConstantInput.ResolvedAnchorData}");
        }

        /// <summary>
        /// Confirms that the Password constant really holds the digit string. Then it checks that
        /// the display data for the step anchored to that constant shows only "*****", so the
        /// masking is checked against a known unmasked value.
        /// </summary>
        public void ShouldHideValue_ResolvedAnchorData_WhenSelectedPasswordValue()
        {
            const string stepId = "6b30cb93-642a-4659-a64e-6c9472450370";
            const string filedName = "Password";
            const string ruleId = "5c097d11-bf37-11e9-b297-f8633fd1a537";

            RuleEditSession session = RuleEditService.Instance.OpenRuleForEditing(UserContextHolder.GetCurrent(), ruleId);
            RuleStepDisplayData[] stepsData = RuleEditService.Instance.GetStepDisplayData(UserContextHolder.GetCurrent(), session.RuleSessionId, false);

            RuleStepDisplayData stepData = stepsData.First(item => item.Id == stepId);

            // Searches every flow constant by EntityName; First throws if none is named Password.
            FlowConstant flowConstant = FlowConstant.GetAllConstants().First(item => item.EntityName == filedName);
            FrameworkUnitTestAssertion.AssertNotNull(flowConstant, $"Constant with name \"{filedName}\" is not found");
            FrameworkUnitTestAssertion.AssertEqual<object>(flowConstant.GetConstantValue(), "123456789");

            FrameworkUnitTestAssertion.Assert(stepData.AnchorInfo.EndsWith(filedName), $"Anchor should ends with \"{filedName}\", but got {stepData.AnchorInfo}");
            FrameworkUnitTestAssertion.AssertEqual(stepData.ResolvedAnchorData, "*****");
        }

        /// <summary>
        /// After the initial-state check, it opens a sequence session on the step, removes the
        /// first piece of its anchor path and completes the session. The step must then show both
        /// placeholders, for anchor and for verb. The edit is cancelled at the end.
        /// </summary>
        public void ShouldUnsetVerbWhenAnchorIsEmpty()
        {
            PasswordCredentialsUserContext userContext = WebTestConstants.CreatePasswordCredentialsUserContext();
            RuleEditSession session = RuleEditService.Instance
                .OpenRuleForEditing(userContext, unsetVerbRuleId);
            CheckInitialStepState(userContext, session);
            SequentialEditSession sequentialSession = RuleEditService.Instance
                .StartSequenceEditingSession(userContext, session.RuleSessionId, unsetVerbStepId);

            // Removing the first piece takes off the root of the path, which leaves no anchor.
            SequentialService.Instance
                .RemovePiece(userContext, sequentialSession.SessionId, sequentialSession.Sequence.First().Id);

            RuleEditService.Instance.CompleteSequenceEditingSession(userContext, sequentialSession.SessionId);

            RuleStepDisplayData[] stepsData =
                RuleEditService.Instance.GetStepDisplayData(userContext, session.RuleSessionId, false);
            // The display data is read only after CompleteSequenceEditingSession.
            RuleStepDisplayData step = stepsData.First(it => it.Id == unsetVerbStepId);
            FrameworkUnitTestAssertion.Assert(step.AnchorInfo == "[Select Data Element]",
                "Expected '[Select Data Element]' data");
            FrameworkUnitTestAssertion.Assert(step.VerbInfo == "[Pick Verb]", "Expected '[Pick Verb]' data");
            RuleEditService.Instance.CancelRuleEdit(userContext, session.RuleSessionId);
        }

        /// <summary>
        /// Removes the last piece of the path instead. Flow Data.InitiatingUserEmail becomes Flow
        /// Data, and the verb must be reset to the placeholder while the shortened anchor stays.
        /// </summary>
        public void ShouldUnsetVerbWhenAnchorTypeIsChanged()
        {
            PasswordCredentialsUserContext userContext = WebTestConstants.CreatePasswordCredentialsUserContext();
            RuleEditSession session = RuleEditService.Instance
                .OpenRuleForEditing(userContext, unsetVerbRuleId);
            CheckInitialStepState(userContext, session);
            SequentialEditSession sequentialSession = RuleEditService.Instance
                .StartSequenceEditingSession(userContext, session.RuleSessionId, unsetVerbStepId);

            SequentialService.Instance
                .RemovePiece(userContext, sequentialSession.SessionId, sequentialSession.Sequence.Last().Id);

            RuleEditService.Instance.CompleteSequenceEditingSession(userContext, sequentialSession.SessionId);

            RuleStepDisplayData[] stepsData =
                RuleEditService.Instance.GetStepDisplayData(userContext, session.RuleSessionId, false);
            RuleStepDisplayData step = stepsData.First(it => it.Id == unsetVerbStepId);
            // Tuple holding the expected anchor text and the expected verb text, read below as
            // Item1 and Item2.
            var result = ("Flow Data", "[Pick Verb]");
            FrameworkUnitTestAssertion.Assert(step.AnchorInfo == result.Item1,
                $"Expected '{result.Item1}' data, but got '{step.AnchorInfo}'");
            FrameworkUnitTestAssertion.Assert(step.VerbInfo == result.Item2,
                $"Expected '{result.Item2}' data, but got '{step.VerbInfo}'");
            RuleEditService.Instance.CancelRuleEdit(userContext, session.RuleSessionId);
        }

        /// <summary>
        /// Replaces the whole anchor path with another Flow Data field. The test expects the verb
        /// "is" to survive, in contrast to the two tests above where the verb is cleared.
        /// </summary>
        public void ShoudNotUnsetVerbWhenSelectedAnotherAnchorWithSameType()
        {
            PasswordCredentialsUserContext userContext = WebTestConstants.CreatePasswordCredentialsUserContext();
            RuleEditSession session = RuleEditService.Instance
                .OpenRuleForEditing(userContext, unsetVerbRuleId);
            CheckInitialStepState(userContext, session);
            string anchorInfo = "Flow Data.BaseUrlToPortal";
            SequentialEditSession sequentialSession = RuleEditService.Instance
                .StartSequenceEditingSession(userContext, session.RuleSessionId, unsetVerbStepId);

            SequentialService.Instance.ReplaceByPath(userContext, sequentialSession.SessionId, anchorInfo);

            RuleEditService.Instance.CompleteSequenceEditingSession(userContext, sequentialSession.SessionId);

            RuleStepDisplayData[] stepsData =
                RuleEditService.Instance.GetStepDisplayData(userContext, session.RuleSessionId, false);
            RuleStepDisplayData step = stepsData.First(it => it.Id == unsetVerbStepId);
            // Item1 takes the replacement path itself, so the anchor text must equal the path
            // passed to ReplaceByPath.
            var result = (anchorInfo, "is");
            FrameworkUnitTestAssertion.Assert(step.AnchorInfo == result.Item1,
                $"Expected '{result.Item1}' data, but got '{step.AnchorInfo}'");
            FrameworkUnitTestAssertion.Assert(step.VerbInfo == result.Item2,
                $"Expected '{result.Item2}' data, but got '{step.VerbInfo}'");
            RuleEditService.Instance.CancelRuleEdit(userContext, session.RuleSessionId);
        }

        /// <summary>
        /// Precondition shared by the three unset-verb tests. The step must start anchored to Flow
        /// Data.InitiatingUserEmail with verb "is", and the checks after an edit are compared
        /// against this state.
        /// </summary>
        private void CheckInitialStepState(AbstractUserContext userContext, RuleEditSession session)
        {
            RuleStepDisplayData[] stepsData =
                RuleEditService.Instance.GetStepDisplayData(userContext, session.RuleSessionId, false);
            RuleStepDisplayData step = stepsData.First(it => it.Id == unsetVerbStepId);
            var result = ("Flow Data.InitiatingUserEmail", "is");
            FrameworkUnitTestAssertion.Assert(step.AnchorInfo == result.Item1,
                $"Expected '{result.Item1}' data");
            FrameworkUnitTestAssertion.Assert(step.VerbInfo == result.Item2, $"Expected '{result.Item2}' data");
        }

        /// <summary>
        /// Loads the rule with the flags false, true, false and finds a child step by id. Asking
        /// the engine for that step's inputs with an empty string must yield an input named
        /// Element.
        /// </summary>
        public void ChildStepOfListRuleStep_HasElementInput()
        {
            string id = "b884df4f-b88b-11e9-842b-00155d0a0610";
            string childId = "6bbf3d06-6cc9-4a32-8576-dcce4ce4d64a";

            Rule rule = RuleEngine.LoadRuleByID(id, false, true, false);
            RuleStep firstStep = rule.GetStepById(childId);
            DataDescription[] inputs = RuleEngine.GetRuleStepInputs(firstStep, string.Empty);
            FrameworkUnitTestAssertion.Assert(inputs.Any(item => item.Name == "Element"),
                "Step should has 'Element' input");
        }

        /// <summary>
        /// Runs one flow with a true input and then a false input. Each run must return three named
        /// outputs: a boolean, a string and a decimal.
        /// </summary>
        public void SpecifyDifferentOutcomeOnStep()
        {
            DataPair[] trueResult = new []
            {
                new DataPair("DefaultOutputData", true),
                new DataPair("StringOutput", "specified output"),
                new DataPair("DecimalOutput", (decimal)100),
            };
            DataPair[] falseResult = new []
            {
                new DataPair("DefaultOutputData", false),
                new DataPair("StringOutput", "else"),
                new DataPair("DecimalOutput", (decimal)-10),
            };
            FlowAssertion.AssertFlowResult("c05349b2-3b9a-11ea-b110-9078415702be", new[] { new DataPair("input", true) }, trueResult);
            FlowAssertion.AssertFlowResult("c05349b2-3b9a-11ea-b110-9078415702be", new[] { new DataPair("input", false) }, falseResult);
        }

        /// <summary>
        /// The rule is run with only Age supplied. The test passes only if an exception is thrown
        /// whose message names the null parameter value2 of NumbersEqual.
        /// </summary>
        public void ThrowErrorIfNullIsNotExpected()
        {
            string id = "755997ed-8ba2-11ea-aa27-408d5c973c5c";
            try
            {
                RuleEngine.RunRule(id, new[] { new DataPair("Age", 23), });
                // Reached only when no exception was thrown. If AssertAlways reports by throwing,
                // the catch below receives that exception, and its message lacks the expected
                // text.
                FrameworkUnitTestAssertion.AssertAlways("Rule should throw error beacause null is not expected in input");
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("[BusinessRule] Parameter 'value2' of 'NumbersEqual' can not be null"),
                    "Rule should throw BusinessRuleException when null is not expected");
            }
        }

        /// <summary>
        /// Compares two arrays element by element on DisplayName and RuleId. Order matters: {sr1,
        /// sr2} against {sr2, sr1} returns false. Arrays of different lengths return false at once,
        /// and a null array throws.
        /// </summary>
        bool CompareSimilarRuleArrays(SimilarRule[] obj1, SimilarRule[] obj2)
        {
            if (obj1.Length != obj2.Length) return false;

            for (int i = 0; i < obj1.Length; i++)
            {
                if (obj1[i].DisplayName != obj2[i].DisplayName || obj1[i].RuleId != obj2[i].RuleId)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// First opens, saves and cancels six rules in a fixed order, so all of them are saved
        /// before any search runs. Each rule is then reopened and searched for similar rules. The
        /// result lists are compared in order: two rules find nothing, two find only each other,
        /// and one finds three.
        /// </summary>
        public void FindDuplicatesRules()
        {
            SimilarRule sr1 = new SimilarRule
            {
                DisplayName = "FindDuplicatesRules 2 [Unit Tests/Rules Testing/FindDuplicatesRules]",
                RuleId = "c4045d25-9c51-11ea-9407-f8633fdc1c65"
            };
            SimilarRule sr2 = new SimilarRule
            {
                DisplayName = "FindDuplicatesRules 22 [Unit Tests/Rules Testing/FindDuplicatesRules]",
                RuleId = "ee13722b-9c51-11ea-9407-f8633fdc1c65"
            };
            SimilarRule sr3 = new SimilarRule
            {
                DisplayName = "FindDuplicatesRules 3 [Unit Tests/Rules Testing/FindDuplicatesRules]",
                RuleId = "33bdfe6b-9c52-11ea-9407-f8633fdc1c65"
            };
            SimilarRule sr4 = new SimilarRule
            {
                DisplayName = "FindDuplicatesRules 31 [Unit Tests/Rules Testing/FindDuplicatesRules]",
                RuleId = "151c344e-9c56-11ea-9407-f8633fdc1c65"
            };

            AbstractUserContext ctx = UserContextHolder.GetCurrent();
            RuleEditSession session = null;
            SimilarRule[] result = null;

            // The save-and-cancel pass covers all six ids, including the two that are later
            // expected to have no similar rules.
            session = RuleEditService.Instance.OpenRuleForEditing(ctx, "57088622-9c51-11ea-9407-f8633fdc1c65");
            RuleEditService.Instance.SaveRule(ctx, session.RuleSessionId);
            RuleEditService.Instance.CancelRuleEdit(ctx, session.RuleSessionId);

            session = RuleEditService.Instance.OpenRuleForEditing(ctx, "c4045d25-9c51-11ea-9407-f8633fdc1c65");
            RuleEditService.Instance.SaveRule(ctx, session.RuleSessionId);
            RuleEditService.Instance.CancelRuleEdit(ctx, session.RuleSessionId);

            session = RuleEditService.Instance.OpenRuleForEditing(ctx, "ee13722b-9c51-11ea-9407-f8633fdc1c65");
            RuleEditService.Instance.SaveRule(ctx, session.RuleSessionId);
            RuleEditService.Instance.CancelRuleEdit(ctx, session.RuleSessionId);

            session = RuleEditService.Instance.OpenRuleForEditing(ctx, "17467594-9c52-11ea-9407-f8633fdc1c65");
            RuleEditService.Instance.SaveRule(ctx, session.RuleSessionId);
            RuleEditService.Instance.CancelRuleEdit(ctx, session.RuleSessionId);

            session = RuleEditService.Instance.OpenRuleForEditing(ctx, "33bdfe6b-9c52-11ea-9407-f8633fdc1c65");
            RuleEditService.Instance.SaveRule(ctx, session.RuleSessionId);
            RuleEditService.Instance.CancelRuleEdit(ctx, session.RuleSessionId);

            session = RuleEditService.Instance.OpenRuleForEditing(ctx, "151c344e-9c56-11ea-9407-f8633fdc1c65");
            RuleEditService.Instance.SaveRule(ctx, session.RuleSessionId);
            RuleEditService.Instance.CancelRuleEdit(ctx, session.RuleSessionId);

            session = RuleEditService.Instance.OpenRuleForEditing(ctx, "57088622-9c51-11ea-9407-f8633fdc1c65");
            result = RuleEditService.Instance.FindDuplicatesRules(ctx, session.RuleSessionId, "57088622-9c51-11ea-9407-f8633fdc1c65");
            // The first rule must have no similar rules, and the result is compared with an empty
            // array.
            FrameworkUnitTestAssertion.AssertEqual(result, new SimilarRule[0]);
            RuleEditService.Instance.CancelRuleEdit(ctx, session.RuleSessionId);

            session = RuleEditService.Instance.OpenRuleForEditing(ctx, "c4045d25-9c51-11ea-9407-f8633fdc1c65");
            result = RuleEditService.Instance.FindDuplicatesRules(ctx, session.RuleSessionId, "c4045d25-9c51-11ea-9407-f8633fdc1c65");
            // Rules 2 and 22 must each report only the other.
            FrameworkUnitTestAssertion.Assert(CompareSimilarRuleArrays(result, new SimilarRule[] { sr2 }), "FindDuplicatesRules2 - invalid result");
            RuleEditService.Instance.CancelRuleEdit(ctx, session.RuleSessionId);

            session = RuleEditService.Instance.OpenRuleForEditing(ctx, "ee13722b-9c51-11ea-9407-f8633fdc1c65");
            result = RuleEditService.Instance.FindDuplicatesRules(ctx, session.RuleSessionId, "ee13722b-9c51-11ea-9407-f8633fdc1c65");
            FrameworkUnitTestAssertion.Assert(CompareSimilarRuleArrays(result, new SimilarRule[] { sr1 }), "FindDuplicatesRules22 - invalid result");
            RuleEditService.Instance.CancelRuleEdit(ctx, session.RuleSessionId);

            session = RuleEditService.Instance.OpenRuleForEditing(ctx, "17467594-9c52-11ea-9407-f8633fdc1c65");
            result = RuleEditService.Instance.FindDuplicatesRules(ctx, session.RuleSessionId, "17467594-9c52-11ea-9407-f8633fdc1c65");
            // This id must also come back with no similar rules.
            FrameworkUnitTestAssertion.Assert(CompareSimilarRuleArrays(result, new SimilarRule[0]), "FindDuplicatesRules23 - invalid result");
            RuleEditService.Instance.CancelRuleEdit(ctx, session.RuleSessionId);

            session = RuleEditService.Instance.OpenRuleForEditing(ctx, "33bdfe6b-9c52-11ea-9407-f8633fdc1c65");
            result = RuleEditService.Instance.FindDuplicatesRules(ctx, session.RuleSessionId, "33bdfe6b-9c52-11ea-9407-f8633fdc1c65");
            // Rule 3 must report rules 2, 22 and 31, in that order. Rule 31, below, reports only
            // rule 3, so the matches are not symmetric.
            FrameworkUnitTestAssertion.Assert(CompareSimilarRuleArrays(result, new SimilarRule[] { sr1, sr2, sr4 }), "FindDuplicatesRules3 - invalid result");
            RuleEditService.Instance.CancelRuleEdit(ctx, session.RuleSessionId);

            session = RuleEditService.Instance.OpenRuleForEditing(ctx, "151c344e-9c56-11ea-9407-f8633fdc1c65");
            result = RuleEditService.Instance.FindDuplicatesRules(ctx, session.RuleSessionId, "151c344e-9c56-11ea-9407-f8633fdc1c65");
            // Rule 31 must report only rule 3.
            FrameworkUnitTestAssertion.Assert(CompareSimilarRuleArrays(result, new SimilarRule[] { sr3 }), "FindDuplicatesRules31 - invalid result");
            RuleEditService.Instance.CancelRuleEdit(ctx, session.RuleSessionId);
        }
    }
}
