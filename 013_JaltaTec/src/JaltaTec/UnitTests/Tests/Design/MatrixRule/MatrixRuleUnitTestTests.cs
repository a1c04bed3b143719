/*
 * Runs matrix rule unit tests, edit sessions, debugging and unit-test copying against rules and
 * unit tests already stored under fixed ids, and checks each outcome with
 * FrameworkUnitTestAssertion. Most methods pass a rule id and one of its unit test ids to
 * MatrixRuleDebugService and expect Pass or Fail. The session-based methods open an edit session,
 * change the rule through context providers, and then build a MappingContext that carries the
 * session id so that later calls work against that session. Each session is disposed in a finally
 * block, and a copied unit test is deleted the same way, so these methods can run repeatedly.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Edit;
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

namespace JaltaTec.UnitTests.Tests.Design.MatrixRule
{
    /// <summary>
    /// Every public method is a test; each one depends on rules and unit tests that must already
    /// exist under the hard-coded ids.
    /// </summary>
    [FrameworkUnitTestCategory("Unit Tests")]
    public class MatrixRuleUnitTestTests : AuthenticatedTest
    {
        public MatrixRuleUnitTestTests() : base(true)
        {
        }

        /// <summary>
        /// Uses one rule with two of its unit tests, one expected to pass and one expected to fail.
        /// The rule id always comes first and the unit test id second.
        /// </summary>
        public void RunMatrixRuleDebugSingleOutput()
        {
            UnitTestResult result = MatrixRuleDebugService.Instance.EvaluateUnitTestForRule(UserContextHolder.GetCurrent(), "01fdc17e-8302-11ea-81b2-9cb6d0e0433e", "3f2dd63b-8302-11ea-81b2-9cb6d0e0433e");
            FrameworkUnitTestAssertion.Assert(result.Result == TestResult.Pass, "Matrix Rule Unit Test should PASS");

            UnitTestResult result1 = MatrixRuleDebugService.Instance.EvaluateUnitTestForRule(UserContextHolder.GetCurrent(), "01fdc17e-8302-11ea-81b2-9cb6d0e0433e", "830ddd91-8302-11ea-81b2-9cb6d0e0433e");
            FrameworkUnitTestAssertion.Assert(result1.Result == TestResult.Fail, "Matrix Rule Unit Test shoud FAIL");

        }

        /// <summary>
        /// Same pattern as the single-output case, using a different stored rule and unit test, and
        /// expects a pass.
        /// </summary>
        public void RunMatrixRuleDebugMultipleOutput()
        {
            UnitTestResult result = MatrixRuleDebugService.Instance.EvaluateUnitTestForRule(UserContextHolder.GetCurrent(), "6f1bc33f-8305-11ea-81b2-9cb6d0e0433e", "1a95e527-8306-11ea-81b2-9cb6d0e0433e");
            FrameworkUnitTestAssertion.Assert(result.Result == TestResult.Pass, "Matrix Rule Unit Test should PASS");
        }

        /// <summary>
        /// Same pattern again, with another stored rule and unit test, and expects a pass.
        /// </summary>
        public void RunMatrixRuleDebugArrayOutput()
        {
            UnitTestResult result = MatrixRuleDebugService.Instance.EvaluateUnitTestForRule(UserContextHolder.GetCurrent(), "ab671935-830b-11ea-81b2-9cb6d0e0433e", "7a201caf-8312-11ea-81b2-9cb6d0e0433e");
            FrameworkUnitTestAssertion.Assert(result.Result == TestResult.Pass, "Matrix Rule Unit Test should PASS");
        }

        /// <summary>
        /// Uses one rule with two unit tests, one expected to pass and one expected to fail.
        /// </summary>
        public void RunMatrixRuleDebugRuleTypeTreeOneAxis()
        {
            UnitTestResult result = MatrixRuleDebugService.Instance.EvaluateUnitTestForRule(UserContextHolder.GetCurrent(), "022b518d-cb48-11ea-aa48-408d5c973c5c", "5e5ddc37-cb48-11ea-aa48-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(result.Result == TestResult.Pass, "Matrix Rule Unit Test should PASS");

            UnitTestResult result1 = MatrixRuleDebugService.Instance.EvaluateUnitTestForRule(UserContextHolder.GetCurrent(), "022b518d-cb48-11ea-aa48-408d5c973c5c", "917a33ae-cb48-11ea-aa48-408d5c973c5c");
            FrameworkUnitTestAssertion.Assert(result1.Result == TestResult.Fail, "Matrix Rule Unit Test should FAIL");
        }

        public void RunUnitTestFromChangedSession()
        {
            // Takes the context once so that the session is opened and disposed under the same
            // user context.
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            MatrixRuleEditSessionCreated session = MatrixRuleEditService.Instance.StartEditSession(userContext, "55d32c61-d242-11ea-b4bf-000c29fdaac5");
            try
            {
                // The root edit context id is only valid while the session is open, so this lookup
                // must come after StartEditSession.
                string editContext = MatrixRuleEditService.Instance.GetRootEditContext(userContext, session.SessionId);
                IContextProvider provider = ContextProviderRegistration.Get(editContext, true, true);
                // Changes the rule's output type inside the session; the next line commits the
                // change to the provider before the unit test runs.
                provider.SetValue(new string[] {"Output Data", "OutputType"}, "System.String");
                provider.EditComplete();
                // The mapping context carries the session id, so the evaluation is tied to the
                // edited session rather than to the rule looked up by id alone.
                MappingContext mappingContext = BuildMappingContext("55d32c61-d242-11ea-b4bf-000c29fdaac5", session);
                UnitTestResult result = UnitTestService.Instance.EvaluateUnitTest(userContext, mappingContext, "196d75ce-d297-11ea-b4bf-000c29fdaac5");

                // The check only requires that the result is not Pass, so any result other than
                // Pass satisfies it.
                FrameworkUnitTestAssertion.Assert(result.Result != TestResult.Pass, "Test Should Fail");

            }
            finally
            {
                // Runs even when the assertion throws, so the edit session is always released.
                MatrixRuleEditService.Instance.DisposeEditSession(userContext, session.SessionId);
            }


        }

        /// <summary>
        /// Loads the rule by id, creates a mapping context from the rule's Source registration, and
        /// then stamps it with the session id.
        /// </summary>
        private static MappingContext BuildMappingContext(string ruleId, MatrixRuleEditSessionCreated session)
        {
            MappingContext mappingContext = MappingContext.CreateFromRegistration(MatrixRuleEngine.GetMatrixRuleById(ruleId, true, false, false).Source);
            mappingContext.SessionId = session.SessionId;
            return mappingContext;
        }

        public void CheckContextProvidersChangedForSession()
        {
            MatrixRuleEditSessionCreated session = MatrixRuleEditService.Instance.StartEditSession(UserContextHolder.GetCurrent(), "55d32c61-d242-11ea-b4bf-000c29fdaac5");
            try
            {
                // Inputs must be added before the unit-test edit context is registered, because
                // that registration reads the mapping context built afterwards.
                AddInputData(session);
                MappingContext mappingContext = BuildMappingContext("55d32c61-d242-11ea-b4bf-000c29fdaac5", session);
                string editContext = UnitTestService.Instance.RegisterContextForEditUnitTest(UserContextHolder.GetCurrent(), mappingContext, "196d75ce-d297-11ea-b4bf-000c29fdaac5");
                IContextProvider provider = ContextProviderRegistration.Get(editContext, true, true);
                ContextNode[] children = provider.GetChildrenNodes(new string[] {"Input Data"});
                // Requires exactly three children under Input Data. The lookup fails for any other
                // count.
                FrameworkUnitTestAssertion.Assert(children.Length == 3, "Wrong Nodes count");
            }
            finally
            {
                MatrixRuleEditService.Instance.DisposeEditSession(UserContextHolder.GetCurrent(), session.SessionId);
            }
        }

        /// <summary>
        /// Defaults give a string input named "test input" when the caller passes no name or type.
        /// </summary>
        private static void AddInputData(MatrixRuleEditSessionCreated session, string name="test input", string type = "System.String")
        {
            string editContext = MatrixRuleEditService.Instance.GetEditContextForRuleInputData(UserContextHolder.GetCurrent(), session.SessionId);
            IContextProvider provider = ContextProviderRegistration.Get(editContext, true, true);
            
            // Appends a blank entry to InputDataDefinitions without opening a context for it.
            provider.AddValue(new string[] {"Input Data", "InputDataDefinitions"}, "");
            // Appends a second entry and returns a provider scoped to that new definition, which
            // is then filled in through the lines that follow.
            IContextProvider newInput = provider.AddValueAndCreateContext(new string[]{"Input Data", "InputDataDefinitions"}, "");
            newInput.SetValue(new string[] {"Data Definition", "DataName"}, name);
            newInput.SetValue(new string[] {"Data Definition", "DataType"}, type);
            // The child provider is committed before its parent, so the parent's EditComplete runs
            // after the new definition is already complete.
            newInput.EditComplete();
            provider.EditComplete();
        }

        public void DebugWithoutSession()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            // Registers an inputs provider straight from the stored rule's registration, with no
            // edit session, and returns its id as a string.
            string inputsProvider = ExecutionService.Instance.RegisterContextProviderForInputs(UserContextHolder.GetCurrent(), MappingContext.CreateFromRegistration(MatrixRuleEngine.GetMatrixRuleById("55d32c61-d242-11ea-b4bf-000c29fdaac5", true, false, false).Source));
            
            // One random id serves as TopTrackingId and, with "_debug" appended, as DebuggingId.
            // For example, "x" would become "x_debug".
            string trackingId = Guid.NewGuid().ToString();
            // SendShortInstructionEvents is the only Send flag set to true; SampleId and
            // UnitTestId are left null.
            DebugDataInfo dataInfo = MatrixRuleDebugService.Instance.StartMatrixRuleDebug(UserContextHolder.GetCurrent(),
                new DebugParameters()
                {
                    FlowDebugType = FlowDebugType.FlowOnlyNoBreakpoints,
                    FlowOrRuleId = "55d32c61-d242-11ea-b4bf-000c29fdaac5",
                    InputsContextId = inputsProvider,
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
                    TopTrackingId = trackingId,
                    UnitTestId = null,
                    DebuggingId = trackingId + "_debug"
                });
            // The flag passed as true is forwarded as-is. The result is an array with one progress
            // entry per element.
            FlowProgressData[] el3Progress =
                DebugDataService.Instance.GetMatrixRuleProgress(UserContextHolder.GetCurrent(), dataInfo.DebugDataId, true);
                // Indexes the first two entries directly, so fewer than two entries throw instead
                // of failing the assertion. Each entry must contain at least one
                // FlowStepCompleteData.
                FrameworkUnitTestAssertion.Assert(el3Progress[0].Progress.Any(p=>p is FlowStepCompleteData), "Debug not finished");
                FrameworkUnitTestAssertion.Assert(el3Progress[1].Progress.Any(p=>p is FlowStepCompleteData), "Debug not finished");
        }

        public void CopyUnitTest()
        {
            string ruleId = "01fdc17e-8302-11ea-81b2-9cb6d0e0433e";
            string unitTestId = "3f2dd63b-8302-11ea-81b2-9cb6d0e0433e";
            // A random suffix makes the copy's name unique, so it can be found by EntityName after
            // the copy is made.
            string copiedUnitTestName = $"Copy_{Guid.NewGuid()}";
            // Stays null until the copy is found, which the finally block uses to decide whether
            // to delete anything.
            UnitTest copiedUnitTest = null;
            // Counts the unit test folder's entities before copying, as the baseline for the final
            // count check.
            var ruleEvaluationsBefore = FolderService.Instance.GetAllEntities(userContext, "01fdc17e-8302-11ea-81b2-9cb6d0e0433e.unittestfolder"); 
            try
            {
                var unitTest = MatrixRuleDebugService.Instance.GetUnitTests(userContext, ruleId).FirstOrDefault(s=>s.Id == unitTestId);
                // Picks the action named "Copy" among the Edit actions. If no such action exists,
                // copyAction is null and the next line throws.
                var copyAction = unitTest.GetActions(userContext, EntityActionType.Edit).FirstOrDefault(s=>s.Name == "Copy");
                // The action is addressed by a unique name built from the unit test id, the
                // UnitTest type's full name, and the action's name and category.
                var copyActionId = ActionIdentifierHelper.MakeEntityActionUniqueName(unitTest.Id,typeof(UnitTest).FullName, copyAction.Name, copyAction.Category);
                // Runs the copy as a text action, passing the new name as the text.
                CommonActionService.Instance.ProcessTextAction(userContext, copyActionId, unitTest.Id, copiedUnitTestName);

                // Re-reads the rule's unit tests to locate the copy by name. If the copy is not
                // found, the next line throws and the finally block skips deletion.
                copiedUnitTest = MatrixRuleDebugService.Instance.GetUnitTests(userContext, ruleId).FirstOrDefault(s=>s.EntityName == copiedUnitTestName);
                UnitTestResult unitTestResult = MatrixRuleDebugService.Instance.EvaluateUnitTestForRule(userContext, ruleId, copiedUnitTest.Id);
                FrameworkUnitTestAssertion.Assert(unitTestResult.Result == TestResult.Pass, "Rule Unit Test should PASS");
                var ruleEvaluationsAfter = FolderService.Instance.GetAllEntities(userContext, "01fdc17e-8302-11ea-81b2-9cb6d0e0433e.unittestfolder");
                // Requires exactly three more folder entities than before the copy.
                FrameworkUnitTestAssertion.Assert(ruleEvaluationsAfter.Count() == ruleEvaluationsBefore.Count() + 3,
                    $"Copying a Unit Test creates 2 Evaluation Rule ");    
                
            }
            finally
            {
                // Deletes only a copy that was actually found, so repeated runs do not leave
                // copies behind.
                if(copiedUnitTest!=null)
                    MatrixRuleDebugService.Instance.DeleteUnitTest(userContext, copiedUnitTest.Id);
            }
        }
    }
}
