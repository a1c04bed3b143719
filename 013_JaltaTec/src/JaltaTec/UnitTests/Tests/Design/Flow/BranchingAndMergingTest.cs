/*
 * Exercises how the flow engine branches a flow into parallel paths and joins them again at merge
 * steps. Each test loads a stored flow by id, starts it, completes current steps through the
 * engine's Done with a "Button" result, and then checks the result. The checks cover the number of
 * current steps, whether a MergeStep is waiting, tokens recorded by UnitTestController, and
 * assignment state read from AssignmentService. The step-count checks read the same tracking data
 * object again after each Done, so they depend on that object reflecting the engine's progress.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Tests.Design;
using NUnit.Framework;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using JaltaTec.UnitTests;


namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    /// <summary>
    /// The category attribute files every FrameworkUnitTest method of this class under the given
    /// category names in the test framework.
    /// </summary>
    [FrameworkUnitTestCategory("Flows (No Leasing)", "Flows")]
    public class BranchingAndMergingTest : IUnitTest
    {
        [FrameworkUnitTest]
        public void MergeBranchingWithinBranching()
        {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        [FrameworkUnitTest]
        public void MergeOnePathDoesNotMergeValidation()
        {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        [FrameworkUnitTest]
        public void MergeOnePathDoesNotMergeRuntime()
        {
            FrameworkUnitTestAssertion.AssertTestMissing(); 
        }

        [FrameworkUnitTest]
        public void MergeTwoMergeStepsWhenOneIsCancelable()
        {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        [FrameworkUnitTest]
        public void MergeCancelCancelsAssignments()
        {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        [FrameworkUnitTest(Priority = "NotHealthCheck")]
        public void MergeCancelFormWorks()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("Priority");
        }

        [FrameworkUnitTest(Priority = "NotHealthCheck")]
        public void MergeWithForEachBranch()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("Priority");
        }

        [FrameworkUnitTest(Priority = "NotHealthCheck")]
        public void MergeWithForEachBranchAndNoSteps()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("Priority");
        }

        [FrameworkUnitTest]
        public void CancelMergeTest()
        {
            // The flow is looked up by this stored id; the step names searched for below belong to
            // that flow's design.
            var flowGuid = "58c59a9b-4f05-11e4-bee5-902b3460db21";
            // No Synchronize or RunSync behavior is added here, unlike most other tests in this
            // class.
            var trackingId = FlowEngine.Start(FlowEngine.GetFlow(flowGuid), new FlowStateData());

            var ftd = FlowEngine.GetTopFlowTrackingData(trackingId);

            

            // FirstOrDefault returns null when no current step's name contains "NonCancelForm",
            // and reading StepTrackingId on the next line then throws, which fails the test.
            var cancelStep = ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().Name.Contains("NonCancelForm"));
            // Completing this step must make a step whose name contains "Cancel Form" current,
            // because the next lookup depends on it.
            FlowEngine.GetEngine(trackingId).Done(trackingId, cancelStep.StepTrackingId, new ResultData("Button"));
            var cancelFormStep = ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().Name.Contains("Cancel Form"));
            FlowEngine.GetEngine(trackingId).Done(trackingId, cancelFormStep.StepTrackingId, new ResultData("Button"));

            // Once the cancel form is completed, no step may remain current anywhere in the flow.
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 0, "Flow should be done");

            // The flow must have recorded a "Cancel Form" token with the test controller, which
            // shows that the cancel path ran.
            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("Cancel Form"), "Form cancel should have been called");
        }

        [FrameworkUnitTest]
        public void MergeWithSubFlowAndMainFlow()
        {
            var flowGuid = "a18b4ce9-4ee9-11e4-bee5-902b3460db21";
            // The behaviors are added before Start so they are already in effect for the first
            // steps; each count below is checked right after Done, with no waiting.
            UnitTestController.AddBehavior(UnitTestBehavior.Synchronize, UnitTestBehavior.RunSync);
            var trackingId = FlowEngine.Start(FlowEngine.GetFlow(flowGuid), new FlowStateData());

            var ftd = FlowEngine.GetTopFlowTrackingData(trackingId);

            // The four current steps include the subflow's steps, read through the top flow's
            // tracking data.
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 4, "Should only have 4 current steps");

            // The SubForm step is completed with its own FlowTrackingId rather than the top
            // trackingId, because it belongs to the subflow's tracking; both arguments come from
            // the same FirstOrDefault query.
            FlowEngine.GetEngine(trackingId).Done(ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().Name.Contains("SubForm")).FlowTrackingId, ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().Name.Contains("SubForm")).StepTrackingId, new ResultData("Button"));
            // Finishing the subflow path first takes the count from 4 to 2, leaving the main path
            // and its merge.
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 2, "Should only have 2 current steps");
            // Completing the Main step releases the merge, so the count goes from 2 to 0.
            FlowEngine.GetEngine(trackingId).Done(trackingId, ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().Name.Contains("Main")).StepTrackingId, new ResultData("Button"));
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 0, "Should only have 0 current steps");

            // do another run
            trackingId = FlowEngine.Start(FlowEngine.GetFlow(flowGuid), new FlowStateData());
            // The second run uses a fresh tracking id, so its tracking data must be fetched again.
            ftd = FlowEngine.GetTopFlowTrackingData(trackingId);
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 4, "Should only have 4 current steps");
            
            // This run completes Main first, the reverse of the first run's order.
            FlowEngine.GetEngine(trackingId).Done(trackingId, ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().Name.Contains("Main")).StepTrackingId, new ResultData("Button"));
            // The count stays at 4 after Main is done, so the merge keeps waiting for the subflow;
            // in the first run the counts went 4, 2, 0, and here they go 4, 4, 0.
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 4, "Should only have 4 current steps");

            // Completing SubForm last joins both paths and ends the flow in one step.
            FlowEngine.GetEngine(trackingId).Done(ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().Name.Contains("SubForm")).FlowTrackingId, ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().Name.Contains("SubForm")).StepTrackingId, new ResultData("Button"));
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 0, "Should only have 0 current steps");
        }

        [FrameworkUnitTest]
        public void MergeWithDataOnEachPathCombines()
        {
            var flowGuid = "e04590ec-e22d-4a67-b5fa-e9d35b96ba0c";
            // With these behaviors the flow is expected to have finished by the time Start
            // returns, because the tokens are read at once.
            UnitTestController.AddBehavior(UnitTestBehavior.Synchronize, UnitTestBehavior.RunSync);
            var trackingId = FlowEngine.Start(FlowEngine.GetFlow(flowGuid), new FlowStateData());

            var ftd = FlowEngine.GetTopFlowTrackingData(trackingId);

            // Both tokens must exist after the merge, so data set on each separate path is
            // combined rather than one path's data replacing the other's.
            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("A"), "A should be present");
            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("B"), "B should be present");
            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("A") == "AValue", "A value is wrong");
            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("B") == "BValue", "B value is wrong");
        }

        [FrameworkUnitTest]
        public void MergingWithLastDataWinsPathTwo()
        {
            string delaySubFlowGuid = "b32aa6f6-38cb-49eb-bdf1-859280237ea6";
            // The context's id is passed into the flow so that tokens are recorded and read under
            // this context instead of a shared default.
            UnitTestController.TestContext context = UnitTestController.GetTestContext();
            UnitTestController.AddBehavior(UnitTestBehavior.Synchronize, UnitTestBehavior.RunSync);

            // The key "Unit Test Context" is the data name the flow uses to find the test context.
            var contextData = new[]
                                  {
                                      new DataPair("Unit Test Context", context.Id)
                                  };
            // This overload takes the flow id string and data pairs directly instead of a loaded
            // flow and a FlowStateData.
            FlowExecutionStateInstruction coreInstruction = FlowEngine.Start(delaySubFlowGuid, contextData);

            // WaitUntil polls until token A becomes "BValue" or its limit of 2 runs out; the
            // assertion that follows still checks the value, so a timeout shows up as a failure
            // with the value actually found.
            Helpers.WaitUntil(() => UnitTestController.GetTokenValue(context.Id, "A") == "BValue", 2);

            // Both paths write token A; this flow expects the value from path two to be the one
            // kept after the merge.
            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue(context.Id, "A") == "BValue", "Wrong data is there, expected: 'BValue' and getting " + UnitTestController.GetTokenValue(context.Id, "A"));
        }

        [FrameworkUnitTest]
        public void MergingWithLastDataWinsPathOne()
        {
            // This flow is the counterpart of MergingWithLastDataWinsPathTwo, and here the value
            // written on path one must be the one kept.
            string delaySubFlowGuid = "4998c83f-950c-11ea-aa28-408d5c973c5c";
            UnitTestController.TestContext context = UnitTestController.GetTestContext();
            UnitTestController.AddBehavior(UnitTestBehavior.Synchronize, UnitTestBehavior.RunSync);

            var contextData = new[]
                                  {
                                      new DataPair("Unit Test Context", context.Id)
                                  };
            FlowExecutionStateInstruction coreInstruction = FlowEngine.Start(delaySubFlowGuid, contextData);
            // The wait and the assertion both expect "AValue", the mirror image of the path-two
            // test.
            Helpers.WaitUntil(() => UnitTestController.GetTokenValue(context.Id, "A") == "AValue", 2);

            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue(context.Id, "A") == "AValue", "Wrong data is there, expected: 'AValue' and getting " + UnitTestController.GetTokenValue(context.Id, "A"));
        }

        [FrameworkUnitTest]
        public void MergingWithSessionForms()
        {
            var flowGuid = "62bd2bc0-64c3-4ac5-8dd8-067e366e4a8f";
            UnitTestController.AddBehavior(UnitTestBehavior.Synchronize, UnitTestBehavior.RunSync );
            var trackingId = FlowEngine.Start(FlowEngine.GetFlow(flowGuid), new FlowStateData());

            var ftd = FlowEngine.GetTopFlowTrackingData(trackingId);

            // The flow opens with three session form steps, one on each branch.
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 3, "Should only have 3 current steps");

            // All three steps are captured before any is completed, so later Done calls target the
            // original steps even after the current-step list changes.
            var firstStep = ftd.GetCurrentSteps()[0];
            var secondStep = ftd.GetCurrentSteps()[1];
            var thirdStep = ftd.GetCurrentSteps()[2];

            FlowEngine.GetEngine(trackingId).Done(trackingId, firstStep.StepTrackingId, new ResultData("Button"));

            // After the first form is done the count is still 3, because a MergeStep now waits in
            // its place: two forms and one merge.
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 3, "Should only have 3 current steps");
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().WrappedStep is MergeStep) != null , "Should have a merge step");

            FlowEngine.GetEngine(trackingId).Done(trackingId, secondStep.StepTrackingId, new ResultData("Button"));
            // After the second form the count drops to 2, one form and the waiting merge.
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 2, "Should only have 2 current steps");
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().WrappedStep is MergeStep) != null, "Should have a merge step");

            FlowEngine.GetEngine(trackingId).Done(trackingId, thirdStep.StepTrackingId, new ResultData("Button"));
            // The third form completes the merge, so the counts over the whole test run 3, 3, 2,
            // 0.
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 0, "Should only have 0 current steps");
        }

        [FrameworkUnitTest]
        public void MergeWithOnePath()
        {
            var flowGuid = "3395f158-4e2d-11e4-bee5-902b3460db21";
            UnitTestController.AddBehavior(UnitTestBehavior.Synchronize, UnitTestBehavior.RunSync);
            // StartSyncFlow runs the flow to the end and returns an instruction; a non-null
            // instruction is taken as proof that a merge with one incoming path did not block.
            var instruction = FlowEngine.StartSyncFlow(FlowEngine.GetFlow(flowGuid), new FlowStateData());
            FrameworkUnitTestAssertion.Assert(instruction != null, "Flow should have completed");
        }

        [FrameworkUnitTest]
        public void MergingWithAssignedForms()
        {
            var flowGuid = "30906916-cc4e-4660-a83a-eeaf61c3ee92";
            UnitTestController.AddBehavior(UnitTestBehavior.Synchronize, UnitTestBehavior.RunSync);
            var trackingId = FlowEngine.Start(FlowEngine.GetFlow(flowGuid), new FlowStateData());

            var ftd = FlowEngine.GetTopFlowTrackingData(trackingId);

            // The flow starts with three assigned form steps, captured below before any is
            // completed.
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 3, "Should only have 3 current steps");

            var firstStep = ftd.GetCurrentSteps()[0];
            var secondStep = ftd.GetCurrentSteps()[1];
            var thirdStep = ftd.GetCurrentSteps()[2];

            // Each form step keeps its assignment id in FormWrapperStepData, its custom step data.
            string firstAssignmentId = firstStep.GetStepCustomData<FormWrapperStepData>().AssignmentId;
            string secondAssignmentId = secondStep.GetStepCustomData<FormWrapperStepData>().AssignmentId;
            string thirdAssignmentId = thirdStep.GetStepCustomData<FormWrapperStepData>().AssignmentId;

            FrameworkUnitTestAssertion.AssertNotNull(firstAssignmentId, "assignment 1 should not be null");
            FrameworkUnitTestAssertion.AssertNotNull(secondAssignmentId, "assignment 2 should not be null");
            FrameworkUnitTestAssertion.AssertNotNull(thirdAssignmentId, "assignment 3 should not be null");

            // Before completion, each assignment must be assigned to "ADMINISTRATOR ACCOUNT" and
            // must be current; the same pair of checks is repeated for all three.
            bool isAssigned = AssignmentService.Instance.IsAccountEffectivelyAssignedTo(new SystemUserContext(), "ADMINISTRATOR ACCOUNT", firstAssignmentId);
            FrameworkUnitTestAssertion.Assert(isAssigned, "Assignment should be assigned to admin");
            bool current = AssignmentService.Instance.GetByID(new SystemUserContext(), firstAssignmentId).IsCurrent;
            FrameworkUnitTestAssertion.Assert(current, "Assignment should be current");

            isAssigned = AssignmentService.Instance.IsAccountEffectivelyAssignedTo(new SystemUserContext(), "ADMINISTRATOR ACCOUNT", secondAssignmentId);
            FrameworkUnitTestAssertion.Assert(isAssigned, "Assignment should be assigned to admin");
            current = AssignmentService.Instance.GetByID(new SystemUserContext(), secondAssignmentId).IsCurrent;
            FrameworkUnitTestAssertion.Assert(current, "Assignment should be current");

            isAssigned = AssignmentService.Instance.IsAccountEffectivelyAssignedTo(new SystemUserContext(), "ADMINISTRATOR ACCOUNT", thirdAssignmentId);
            FrameworkUnitTestAssertion.Assert(isAssigned, "Assignment should be assigned to admin");
            current = AssignmentService.Instance.GetByID(new SystemUserContext(), thirdAssignmentId).IsCurrent;
            FrameworkUnitTestAssertion.Assert(current, "Assignment should be current");

            // Completing the steps follows the same pattern as MergingWithSessionForms: 3 current
            // steps (two forms and a merge), then 2, then 0.
            FlowEngine.GetEngine(trackingId).Done(trackingId, firstStep.StepTrackingId, new ResultData("Button"));

            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 3, "Should only have 3 current steps");
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().WrappedStep is MergeStep) != null, "Should have a merge step");

            FlowEngine.GetEngine(trackingId).Done(trackingId, secondStep.StepTrackingId, new ResultData("Button"));
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 2, "Should only have 2 current steps");
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().WrappedStep is MergeStep) != null, "Should have a merge step");

            FlowEngine.GetEngine(trackingId).Done(trackingId, thirdStep.StepTrackingId, new ResultData("Button"));
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 0, "Should only have 0 current steps");

            // After the merge finishes, all three assignments must no longer be current, including
            // the two whose forms were completed earlier.
            current = AssignmentService.Instance.GetByID(new SystemUserContext(), firstAssignmentId).IsCurrent;
            FrameworkUnitTestAssertion.Assert(!current, "Assignment should not be current");
            current = AssignmentService.Instance.GetByID(new SystemUserContext(), secondAssignmentId).IsCurrent;
            FrameworkUnitTestAssertion.Assert(!current, "Assignment should not be current");
            current = AssignmentService.Instance.GetByID(new SystemUserContext(), thirdAssignmentId).IsCurrent;
            FrameworkUnitTestAssertion.Assert(!current, "Assignment should not be current");
        }

        [FrameworkUnitTest]
        public void MergingWithAssignedFormsWithDataClearing()
        {
            var flowGuid = "30906916-cc4e-4660-a83a-eeaf61c3ee92";
            UnitTestController.AddBehavior(UnitTestBehavior.Synchronize, UnitTestBehavior.RunSync);
            // The test creates the tracking id itself and passes it to Start, so it knows the id
            // even though this overload returns the tracking data rather than the id.
            string trackingId = Guid.NewGuid().ToString();
            var ftd = FlowEngine.Start(FlowEngine.GetFlow(flowGuid), new FlowStateData(), false, trackingId);

            // This test starts the same flow as MergingWithAssignedForms, so the same three
            // assigned forms are expected.
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 3, "Should only have 3 current steps");

            var firstStep = ftd.GetCurrentSteps()[0];
            var secondStep = ftd.GetCurrentSteps()[1];
            var thirdStep = ftd.GetCurrentSteps()[2];

            string firstAssignmentId = firstStep.GetStepCustomData<FormWrapperStepData>().AssignmentId;
            string secondAssignmentId = secondStep.GetStepCustomData<FormWrapperStepData>().AssignmentId;
            string thirdAssignmentId = thirdStep.GetStepCustomData<FormWrapperStepData>().AssignmentId;

            FrameworkUnitTestAssertion.AssertNotNull(firstAssignmentId, "assignment 1 should not be null");
            FrameworkUnitTestAssertion.AssertNotNull(secondAssignmentId, "assignment 2 should not be null");
            FrameworkUnitTestAssertion.AssertNotNull(thirdAssignmentId, "assignment 3 should not be null");

            bool isAssigned = AssignmentService.Instance.IsAccountEffectivelyAssignedTo(new SystemUserContext(), "ADMINISTRATOR ACCOUNT", firstAssignmentId);
            FrameworkUnitTestAssertion.Assert(isAssigned, "Assignment should be assigned to admin");
            bool current = AssignmentService.Instance.GetByID(new SystemUserContext(), firstAssignmentId).IsCurrent;
            FrameworkUnitTestAssertion.Assert(current, "Assignment should be current");

            isAssigned = AssignmentService.Instance.IsAccountEffectivelyAssignedTo(new SystemUserContext(), "ADMINISTRATOR ACCOUNT", secondAssignmentId);
            FrameworkUnitTestAssertion.Assert(isAssigned, "Assignment should be assigned to admin");
            current = AssignmentService.Instance.GetByID(new SystemUserContext(), secondAssignmentId).IsCurrent;
            FrameworkUnitTestAssertion.Assert(current, "Assignment should be current");

            isAssigned = AssignmentService.Instance.IsAccountEffectivelyAssignedTo(new SystemUserContext(), "ADMINISTRATOR ACCOUNT", thirdAssignmentId);
            FrameworkUnitTestAssertion.Assert(isAssigned, "Assignment should be assigned to admin");
            current = AssignmentService.Instance.GetByID(new SystemUserContext(), thirdAssignmentId).IsCurrent;
            FrameworkUnitTestAssertion.Assert(current, "Assignment should be current");

            FlowEngine.GetEngine(trackingId).Done(trackingId, firstStep.StepTrackingId, new ResultData("Button"));

            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 3, "Should only have 3 current steps");
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().WrappedStep is MergeStep) != null, "Should have a merge step");

            // ClearEngine is called before each later Done, and ftd is fetched again afterwards,
            // so the assertions that follow check state obtained after the clear rather than the
            // earlier object.
            FlowEngine.ClearEngine(trackingId, true);
            FlowEngine.GetEngine(trackingId).Done(trackingId, secondStep.StepTrackingId, new ResultData("Button"));

            // The old ftd reference is replaced, because it was taken before the clear.
            ftd = FlowEngine.GetTopFlowTrackingData(trackingId);
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 2, "Should only have 2 current steps");
            FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep().WrappedStep is MergeStep) != null, "Should have a merge step");

            FlowEngine.ClearEngine(trackingId, true);
            FlowEngine.GetEngine(trackingId).Done(trackingId, thirdStep.StepTrackingId, new ResultData("Button"));

            ftd = FlowEngine.GetTopFlowTrackingData(trackingId);
            // Unlike the test without clearing, which expects zero current steps, here the top
            // tracking data itself must be null once no steps remain.
            FrameworkUnitTestAssertion.AssertIsNull(ftd, "Flow Tracking Data should be cleared out as there are no steps");

            // Assignments must still leave the current state after the engine has been cleared
            // between steps.
            current = AssignmentService.Instance.GetByID(new SystemUserContext(), firstAssignmentId).IsCurrent;
            FrameworkUnitTestAssertion.Assert(!current, "Assignment should not be current");
            current = AssignmentService.Instance.GetByID(new SystemUserContext(), secondAssignmentId).IsCurrent;
            FrameworkUnitTestAssertion.Assert(!current, "Assignment should not be current");
            current = AssignmentService.Instance.GetByID(new SystemUserContext(), thirdAssignmentId).IsCurrent;
            FrameworkUnitTestAssertion.Assert(!current, "Assignment should not be current");
        }

        [FrameworkUnitTest]
        public void TestAsyncFlowCallToBranchMergeWithAssignmentsForTransactions()
        {
            var flowGuid = "d82b6c66-ffe7-11e4-bb93-d4bed9883bde";
            // A new context is made current, and its id goes into the flow's start data under
            // "Unit Test Context" so that tokens land under this context.
            var context = new UnitTestController.TestContext();
            UnitTestController.SetTestContext(context);

            var trackingId = FlowEngine.Start(FlowEngine.GetFlow(flowGuid),
                    new FlowStateData(new[] { new KeyValuePairDataStructure()
                        {
                            Key = "Unit Test Context",
                            Value = context.Id
                        }}));

            var ftd = FlowEngine.GetTopFlowTrackingData(trackingId);

            // Thread.Sleep blocks for 3000 milliseconds to give the flow time to run; the test
            // does not poll.
            System.Threading.Thread.Sleep(3000);

            // The flow is expected to write any transaction error text to the "TxnFailure" token.
            string exceptionText = UnitTestController.GetTokenValue(context.Id, "TxnFailure");
            // The test fails only when the token holds that specific message; an empty or missing
            // token, or any other text, lets the test pass.
            if (!string.IsNullOrEmpty(exceptionText) && exceptionText.Contains("cannot commit transaction because we are not in one currently"))
            {
                // AssertAlways is reached only under the condition above, and it reports the
                // captured text as the failure.
                FrameworkUnitTestAssertion.AssertAlways(exceptionText);
            }
        }

        [FrameworkUnitTest]
        public void TestFlowWithEmailAssignmentAllAssignedWork()
        {
            var flowGuid = "14f5832d-ff47-11e4-992f-d4bed9883bde";
            // As in the previous test, the context id is passed in the start data so that the flow
            // runs under this test context.
            var context = new UnitTestController.TestContext();
            UnitTestController.SetTestContext(context);

            var trackingId = FlowEngine.Start(FlowEngine.GetFlow(flowGuid),
                    new FlowStateData(new[] { new KeyValuePairDataStructure()
                        {
                            Key = "Unit Test Context",
                            Value = context.Id
                        }}));

            var ftd = FlowEngine.GetTopFlowTrackingData(trackingId);
            // The ORM fetches the Assignment rows whose flow_tracking_id column equals this run's
            // tracking id.
            var orm = new ORM<Assignment>();
            var assignments = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("flow_tracking_id", QueryMatchType.EqualTo, trackingId) });
            // If the fetch returns no rows, the loop body never runs and no assertion is made.
            foreach (Assignment assgn in assignments)
            {
                // Refetch reloads each assignment before its fields are checked.
                orm.Refetch(assgn);
                // With email handling on, every assignment must have a non-empty AllAssignments
                // value and must be marked assigned.
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(assgn.AllAssignments), "All assignments is empty with email handling on and should not be.");
                FrameworkUnitTestAssertion.Assert(assgn.IsAssigned, "Assignment is not assigned and should be.");
            }
        }

        [FrameworkUnitTest]
        public void MergeAndBranchStepsInsideAnotherMergeAndBranch()
        {
            var flowGuid = "fc6118fa-5724-11ea-80dd-00155d0a2c10";
            // The flow is started synchronously with null start data and without adding any
            // behaviors.
            FlowEngine.StartSyncFlow(flowGuid, null);

            // Both tokens are read without a context id, and each must hold its own value after
            // the nested branches and merges finish.
            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("A") == "AValue", "Wrong data is there, expected: 'AValue' and getting " + UnitTestController.GetTokenValue("A"));
            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("B") == "BValue", "Wrong data is there, expected: 'BValue' and getting " + UnitTestController.GetTokenValue("B"));
        }
    }
}
