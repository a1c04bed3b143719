/*
 * Runs stored unit tests of rules and flows through the unit-test, debug, edit and action
 * services, and checks their pass or fail outcomes. Most rule checks go through
 * AssertUnitTestsEvaluation, which first validates the rule and then expects exactly one passing
 * test named "passes" and one failing test named "fails". Tests that edit a rule open an edit
 * session, work through context providers obtained from ContextProviderRegistration, and cancel
 * the session in a finally block. BuildMappingContext ties a mapping context to such a session so
 * later evaluation uses that session id; AddInputData adds an input definition inside a session.
 */
using JaltaTec.UnitTests.Tests.Design.Rule;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.UnitTesting;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities.Service;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Design.UnitTests
{
    [FrameworkUnitTestCategory("Rule Core", "Unit Tests")]
    class RuleUnitTestsTests : AuthenticatedTest
    {
        public RuleUnitTestsTests() : base(true)
        {
        }

        /// <summary>
        /// Each of the four createdIn5 tests only differs in the rule id given to the shared
        /// two-test check.
        /// </summary>
        public void Logical_createdIn5()
        {
            AssertUnitTestsEvaluation("450f10b5-1c2f-11ea-b49f-000c295ed398");
        }

        public void DataReturn_createdIn5()
        {
            AssertUnitTestsEvaluation("b10a8f09-1cdc-11ea-b49f-000c295ed398");
        }

        public void MultipleDataPairs_createdIn5()
        {
            AssertUnitTestsEvaluation("5c9b5c4e-1cdd-11ea-b49f-000c295ed398");
        } 
        
        public void MultipleCompositeData_createdIn5()
        {
            AssertUnitTestsEvaluation("fb382be3-1cdc-11ea-b49f-000c295ed398");
        }

        /// <summary>
        /// Validation runs before execution, so a broken rule fails here rather than as a wrong
        /// test count. The rule must have exactly two unit tests; if either expected name is
        /// absent, FirstOrDefault yields null and reading ResultType throws instead of reporting
        /// the assertion message.
        /// </summary>
        void AssertUnitTestsEvaluation(string ruleId)
        {
            RuleAssertion.AssertRuleIsValid(ruleId);

            var tests = UnitTestService.Instance.ExecuteUnitTestsForRule(UserContextHolder.GetCurrent(), ruleId);
            FrameworkUnitTestAssertion.Assert(tests.Length == 2, "Expecting rule to have 2 unit tests");
            FrameworkUnitTestAssertion.AssertEqual(tests.FirstOrDefault(ut => ut.UnitTestName == "passes").ResultType, TestResult.Pass, "Expected UnitTest with name 'passes' to pass");
            FrameworkUnitTestAssertion.AssertEqual(tests.FirstOrDefault(ut => ut.UnitTestName == "fails").ResultType, TestResult.Fail, "Expected UnitTest with name 'fails' to fail");
        }

        public void MultipleOutputRuleReturnsSingleValue() => AssertUnitTestsEvaluation("0e224566-1ccc-11ea-b10b-9078415702be");

        /// <summary>
        /// Evaluation rules are addressed as target rule id, then a unit-test id, then the suffix
        /// unit_test_rule; both such rules are validated after the target rule's tests run.
        /// </summary>
        public void TargetRuleInputsAvailableInEvaluationRule()
        {
            AssertUnitTestsEvaluation("eeea5ac4-32ca-11ea-b10e-9078415702be");
            RuleAssertion.AssertRuleIsValid("eeea5ac4-32ca-11ea-b10e-9078415702be.bfdcfc8c-66ff-4bb6-bb15-332531894e73.unit_test_rule");
            RuleAssertion.AssertRuleIsValid("eeea5ac4-32ca-11ea-b10e-9078415702be.8ba1ce24-2b5b-40b3-8992-842abb2906e2.unit_test_rule");
        }


        /// <summary>
        /// Results are checked by position, so this relies on the service returning the three tests
        /// in a stable order that matches the Result, Else and Missing paths named in the messages.
        /// </summary>
        public void ReturnsMultipleOutputData()
        {
            var tests = UnitTestService.Instance.ExecuteUnitTestsForRule(UserContextHolder.GetCurrent(), "e62a97b6-1cca-11ea-b10b-9078415702be");

            FrameworkUnitTestAssertion.Assert(tests.Length == 3, "Expecting rule to have 3 unit tests");
            FrameworkUnitTestAssertion.AssertEqual(tests[0].ResultType, TestResult.Pass, "Result path Unit Test is not Passed");
            FrameworkUnitTestAssertion.AssertEqual(tests[1].ResultType, TestResult.Pass, "Else path Unit Test is not Passed");
            FrameworkUnitTestAssertion.AssertEqual(tests[2].ResultType, TestResult.Pass, "Missing path Unit Test is not Passed");
        }
        /// <summary>
        /// Evaluates a single unit test, given by rule id and unit-test id, through the debug
        /// service instead of running all of the rule's tests.
        /// </summary>
        public void RunRuleDebugMultipleOutput() 
        { 
            var result = RuleDebugService.Instance.EvaluateUnitTestForRule(UserContextHolder.GetCurrent(), "b7f05a23-8625-11ea-81b2-9cb6d0e0433e", "9a1c327d-8626-11ea-81b2-9cb6d0e0433e");
            FrameworkUnitTestAssertion.Assert(result.Result == TestResult.Pass, "Matrix Rule Unit Test should PASS");
        }

        /// <summary>
        /// The unit test is expected to pass on the stored rule; renaming an output in an open
        /// session should make it not pass when evaluated against that session.
        /// </summary>
        public void RunUnitTestFromChangedSession()
        {
            var userContext = UserContextHolder.GetCurrent();
            var session = RuleEditService.Instance.OpenRuleForEditing(userContext, "18ead24f-ccfc-11ea-81cd-9eb6d0e0433d");
            try
            {
                // The returned id is looked up in the registry to get the provider for a new
                // output on the Result path.
                var contextId = RuleEditService.Instance.GetContextToAddOutputData(userContext, session.RuleSessionId, RuleOutputPath.Result);
                var context = ContextProviderRegistration.Get(contextId);
                context.SetValue(new[] { "Input Data", "Name" }, "Output1");
                // The change only takes effect after EditComplete, so it must come before the
                // mapping context is built and the test is evaluated.
                context.EditComplete(EditCompleteType.Full);
                var mappingContext = BuildMappingContext("18ead24f-ccfc-11ea-81cd-9eb6d0e0433d", session);
                var result = UnitTestService.Instance.EvaluateUnitTest(userContext, mappingContext, "6766d386-ccfc-11ea-81cd-9eb6d0e0433d");
                FrameworkUnitTestAssertion.Assert(result.Result != TestResult.Pass, "Test Should Fail");
            }
            finally
            {
                // Cancelling in finally runs even when the assertion throws, so the edit session
                // is closed on every path.
                RuleEditService.Instance.CancelRuleEdit(userContext, session.RuleSessionId);
            }
        }

        /// <summary>
        /// The mapping context is built from the rule's stored source and then given the session
        /// id, so callers evaluate against the open session rather than only the saved rule.
        /// </summary>
        static MappingContext BuildMappingContext(string ruleId, RuleEditSession session)
        {
            var mappingContext = MappingContext.CreateFromRegistration( RuleEngine.LoadRuleByID(ruleId).Source);
            mappingContext.SessionId = session.RuleSessionId;
            return mappingContext;
        }

        /// <summary>
        /// One input is added in the session, a unit-test edit context is registered for it, and
        /// the "Input Data" node of that context must then have exactly three children.
        /// </summary>
        public void CheckContextProvidersChangedForSession()
        {
            var session = RuleEditService.Instance.OpenRuleForEditing(UserContextHolder.GetCurrent(), "18ead24f-ccfc-11ea-81cd-9eb6d0e0433d");
            try
            {
                AddInputData(session);
                var mappingContext = BuildMappingContext("18ead24f-ccfc-11ea-81cd-9eb6d0e0433d", session);
                string registerContextForEditUnitTest = UnitTestService.Instance.RegisterContextForEditUnitTest(UserContextHolder.GetCurrent(), mappingContext, "6766d386-ccfc-11ea-81cd-9eb6d0e0433d");
                IContextProvider contextProvider = ContextProviderRegistration.Get(registerContextForEditUnitTest);
                ContextNode[] childrenNodes = contextProvider.GetChildrenNodes("Input Data");
                FrameworkUnitTestAssertion.Assert(childrenNodes.Length == 3, "Wrong Nodes count");
            }
            finally
            {
                RuleEditService.Instance.CancelRuleEdit(UserContextHolder.GetCurrent(), session.RuleSessionId);
            }
        }

        /// <summary>
        /// Works on the rule's input-data definition context: values are added under
        /// Default/InputDataDefinitions, the second call also opens a nested context where DataName
        /// and DataType are set. The nested context is completed before its parent. Defaults give
        /// an input called "test input" of type System.String.
        /// </summary>
        private static void AddInputData(RuleEditSession session, string name = "test input", string type = "System.String")
        {
            string dataDefinitionContextForRuleInputData = RuleEditService.Instance.GetEditContextForRuleInputData(UserContextHolder.GetCurrent(), session.RuleSessionId);
            IContextProvider contextProvider1 = ContextProviderRegistration.Get(dataDefinitionContextForRuleInputData);
            contextProvider1.AddValue(new[] { "Default", "InputDataDefinitions" }, string.Empty);
            IContextProvider contextProvider2 = contextProvider1.AddValueAndCreateContext(new[] { "Default", "InputDataDefinitions" }, string.Empty);
            contextProvider2.SetValue(new[] { "Data Definition", "DataName" }, name);
            contextProvider2.SetValue(new[] { "Data Definition", "DataType" }, type);
            contextProvider2.EditComplete(EditCompleteType.Full);
            contextProvider1.EditComplete(EditCompleteType.Full);
        }

        public void DebugWithoutSession()
        {
            // Inputs come from the rule's stored definition with no edit session, and the
            // registered context id is passed to the debugger as its inputs.
            var registerContextForInputs = ExecutionService.Instance.RegisterContextProviderForInputs(UserContextHolder.GetCurrent(), MappingContext.CreateFromRegistration(RuleEngine.LoadRuleByID("18ead24f-ccfc-11ea-81cd-9eb6d0e0433d").Source));
            // One GUID serves as the top tracking id, and with a "_debug" suffix as the debugging
            // id.
            var debugId = Guid.NewGuid().ToString();
            var startRuleDebug = RuleDebugService.Instance.StartRuleDebug(UserContextHolder.GetCurrent(), new DebugParameters
            {
                FlowDebugType = FlowDebugType.Rule,
                FlowOrRuleId = "18ead24f-ccfc-11ea-81cd-9eb6d0e0433d",
                InputsContextId = registerContextForInputs,
                RememberToRecents = false,
                SampleId = null,
                SendExceptionEvent = false,
                SendFlowDataUpdateEvent = false,
                SendFlowExecutionStateInstruction = false,
                SendFlowMessageEvent = false,
                SendFlowPausedEvent = false,
                SendFlowPersistenceFolderEvent = false,
                SendFlowStoppedWithInstructionsEvent = false,
                SendLinkedFlowRunEvent = false,
                SendOutcomeFollowedEvent = false,
                SendRuleCompletedEvent = false,
                SendRuleExceptionEvent = false,
                SendRuleStepExecutedEvent = false,
                SendRuleStepExecutingEvent = false,
                SendShortInstructionEvents = true,
                SendStepRunEvent = false,
                TopTrackingId = debugId,
                UnitTestId = null,
                DebuggingId = debugId + "_debug"
            });
            // Progress is read right after starting, so the assertion holds only if a completion
            // entry has already been recorded by the time StartRuleDebug returns.
            var dataHolder = DebugDataService.Instance.GetRuleProgress(UserContextHolder.GetCurrent(), startRuleDebug.DebugDataId);
            FrameworkUnitTestAssertion.Assert(dataHolder.Progress.Any(p => p is RuleExecutionCompletedProgressData), "Debug not finished");
        }

        /// <summary>
        /// Copies a unit test through its "Copy" entity action, runs the copy, and checks how many
        /// entities the rule's unit-test folder gains. The GUID in the new name keeps copies from
        /// separate runs distinct and lets the copy be found by name.
        /// </summary>
        public void CopyUnitTest()
        {
            var ruleId = "0e224566-1ccc-11ea-b10b-9078415702be";
            var unitTestId = "307ea19f-1ccc-11ea-b10b-9078415702be";
            var copiedUnitTestName = $"Copy_{Guid.NewGuid()}";
            UnitTest newTestUnit = null;
            // The folder is counted before the copy so the later count can be compared against it.
            var allEntitiesBefore = FolderService.Instance.GetAllEntities(userContext, ruleId + ".unittestfolder");
            try
            {
                var evaluationRules = RuleDebugService.Instance.GetUnitTestsForRule(userContext, ruleId);
                var evaluationRule = evaluationRules.FirstOrDefault(s => s.Id == unitTestId);
                var actions = evaluationRule.GetActions(userContext, EntityActionType.Action).FirstOrDefault(s => s.Name == "Copy");
                // The action is run by a unique name built from the unit test's id, the UnitTest
                // type name and the action's name and category; the new name is passed as the
                // action's text.
                string actionId = ActionIdentifierHelper.MakeEntityActionUniqueName(evaluationRule.Id, typeof(UnitTest).FullName, actions.Name, actions.Category);
                CommonActionService.Instance.ProcessTextAction(userContext, actionId, evaluationRule.Id, copiedUnitTestName);
                newTestUnit = RuleDebugService.Instance.GetUnitTestsForRule(userContext, ruleId).FirstOrDefault(s => s.EntityName == copiedUnitTestName);
                var unitTestResult = RuleDebugService.Instance.EvaluateUnitTestForRule(userContext, ruleId, newTestUnit.Id);
                FrameworkUnitTestAssertion.Assert(unitTestResult.Result == TestResult.Pass, "Rule Unit Test should PASS");
                var allEntitiesAfter = FolderService.Instance.GetAllEntities(userContext, ruleId + ".unittestfolder");
                // The copy must add exactly three entities to the rule's unit-test folder.
                FrameworkUnitTestAssertion.Assert(allEntitiesAfter.Count() == (allEntitiesBefore.Count() + 3), "Copying a Unit Test creates 2 Evaluation Rule ");
            }
            finally
            {
                // newTestUnit stays null if the copy was never found, so only a copy that was
                // located is deleted.
                if (newTestUnit != null)
                {
                    RuleDebugService.Instance.DeleteUnitTest(userContext, newTestUnit.Id);
                }
            }
        }


        public void UnitTestForVisibilityRule() => AssertUnitTestsEvaluation("158633ff-dca2-11ea-aa4d-408d5c973c5c");

        public void RunActionsForUnitTestAsFalse()
        {
            // The flow must have exactly one unit test, and that test must fail.
            var tests = UnitTestService.Instance.ExecuteUnitTestsForFlow(UserContextHolder.GetCurrent(), "5e895041-51b1-11eb-aa87-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(tests.Length == 1, "Expecting flow to have 1 unit tests");
            FrameworkUnitTestAssertion.AssertEqual(tests.FirstOrDefault().ResultType, TestResult.Fail, "Expected UnitTest with name 'value should not equals to 33' to fail");
        }

        public void RunActionsForUnitTestAsTrue()
        {
            // The flow must have exactly one unit test, and that test must pass.
            var tests = UnitTestService.Instance.ExecuteUnitTestsForFlow(UserContextHolder.GetCurrent(), "81dec6fc-51b2-11eb-aa87-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(tests.Length == 1, "Expecting flow to have 1 unit tests");
            FrameworkUnitTestAssertion.AssertEqual(tests.FirstOrDefault().ResultType, TestResult.Pass, "Expected UnitTest with name 'value should be 33' to pass");
        }
    }
}
