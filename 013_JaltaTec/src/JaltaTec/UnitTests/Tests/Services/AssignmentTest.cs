/*
 * Tests of assignment behaviour, run by the framework unit test harness. Each test either saves an
 * assignment directly or starts a flow through FlowEngine that creates one. It then reads the
 * results back through AssignmentService, FolderService or FormService and checks them with
 * FrameworkUnitTestAssertion. Setup logs in and stores the session context that most tests pass to
 * the services, so it has to run first. Records a test creates are deleted, or a configuration
 * checkpoint is restored, in finally blocks so leftovers do not pile up between runs.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using Welnotec.Components;


using TorveNor.Utilities.FrameworkUnitTests;


namespace JaltaTec.UnitTests.Tests.Services
{
    /// <summary>
    /// The category attribute places these tests in the "Assignment" group for the framework
    /// runner.
    /// </summary>
    [FrameworkUnitTestCategory(new[] { "Assignment" })]
    public class AssignmentTest : IUnitTest
    {
        // Filled by Setup and read by every test except AssignmentExtensionActionTest, which takes
        // its context from UserContextHolder.GetCurrent() instead.
        private SessionUserContext currentContext;
        
        [UnitTestSetupMethod()]
        public void Setup()
        {
            this.currentContext = Helpers.LoginAndGetSessionUserContext();
        }

        public void  StartDateAssignmentEscalationHandlerTest()
        {
            Assignment a = new Assignment();
            // A fresh GUID id keeps repeated runs from colliding with earlier records.
            a.AssignmentId = Guid.NewGuid().ToString();
            a.EntityName = "Test Assignment";
            a.EntityDescription = "Test Assignment";
            // The assignment is filed under a fixed folder id rather than a folder the test
            // creates.
            a.EntityFolderID = "ca788fa1-4e2e-11e4-bee5-902b3460db21";
            a.Priority = "High";
            // Local time plus 20 minutes: a run at 10:00 gives a start of 10:20, so the start date
            // is still in the future when Save runs.
            a.StartDate = (DateTime.Now.AddMinutes(20));
            a.Handler = new ToDoAssignmentHandler();
            AssignmentService.Instance.Save(currentContext, a);
            // Re-reading through the service makes the assertion check what Save stored, not the
            // in-memory object.
            Assignment assignment = AssignmentService.Instance.GetByID(currentContext, a.AssignmentId);
            FrameworkUnitTestAssertion.AssertNotNull(assignment.NextCheckTime, "Next Check time on the assignment has not been set");
        }

        // Starts a flow expected to create an assignment named assignmentName and a started
        // process folder, then checks that the custom action "EXTENSION ACTION" is offered on
        // both.
        public void AssignmentExtensionActionTest()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();
            string extensionFlowId = "892d3dca-b37e-11e9-a3ac-902b34bb47a3";
            var assignmentName = "AssignmentExtensionActionTest";
            // Declared outside the try so finally can delete whatever was found; either may still
            // be null if the flow or the lookups found nothing.
            Folder flowFolder = null;
            Assignment assignment = null;

            try
            {
                // The flow receives the current account's email address as its "UserEmailAddress"
                // input.
                DataPair[] contextData = new DataPair[]
                    {new DataPair("UserEmailAddress", context.GetAccount().EmailAddress)};
                FlowEngine.Start(extensionFlowId, contextData);

                // find out the assignment that create from this flow
                assignment = AssignmentService.Instance.GetMyAssignments(context).FirstOrDefault(s => s.EntityName == assignmentName);

                // find out the process folder that create from this flow
                flowFolder = FolderService.Instance.GetByFolderID(context, "bd1fce0a-2f2e-11e7-9bfb-902b34b80ee3")
                    .FirstOrDefault(s => s.FolderTypeName == "AssignementExtensionTestFlow" && s.State == "Started");


                // Test 1 will be extension action appear on an assignment
                FrameworkUnitTestAssertion.AssertNotNull(assignment, "Assignment can not be null");
                // Asks only for Custom actions, naming the entity by its type's full name and id;
                // the assertion above guarantees assignment is non-null before GetEntityId is
                // called.
                BaseActionType[] actions = FolderService.GetActionsForAnyEntity(context, new[] { EntityActionType.Custom, },
                    typeof(Assignment).FullName, assignment.GetEntityId());
                // Matches on the exact action name; FirstOrDefault yields null when it is missing,
                // which the next assertion reports.
                var action = actions.FirstOrDefault(s => s.Name == "EXTENSION ACTION");

                FrameworkUnitTestAssertion.AssertNotNull(action, "Assignment extension action not showing on current assignment");


                // Test 2 will be extension action appear on an process folder
                FrameworkUnitTestAssertion.AssertNotNull(flowFolder, "Process Folder can not be null");
                // Same lookup as for the assignment, this time on the process folder's entity id.
                actions = FolderService.GetActionsForAnyEntity(context, new[] { EntityActionType.Custom, },
                    typeof(Folder).FullName, flowFolder.GetEntityId());
                action = actions.FirstOrDefault(s => s.Name == "EXTENSION ACTION");

                FrameworkUnitTestAssertion.AssertNotNull(action, "Assignment extension action not showing on process folder that containing current assignment");
            }
            finally
            {
                // Cleanup runs even when an assertion above fails.
                ORM<Assignment> ormAssignment = new ORM<Assignment>();
                ormAssignment.Delete(assignment);
                ORM<Folder> ormFolder = new ORM<Folder>();
                ormFolder.Delete(flowFolder);
            }
        }

        // Starts a flow with no input and expects an assignment named "TestingAssignmentStartFlow"
        // among the user's current assignments. The "compName" token in UnitTestController, which
        // must equal "decisions", shows that the assignment's startup flow ran.
        public void AssignmentStartupFlowTest()
        {
            var flowId = "b075b870-7288-11ea-aa18-408d5c973c5c";
            // Starts empty so that finally has a value to pass to Delete if the flow or lookup
            // fails before an id is captured.
            var folderID = String.Empty;
            try
            {
                // The null is cast to DataPair[] to pick the overload that takes data pairs.
                FlowEngine.Start(flowId, (DataPair[])null);
                var currentAssignment = AssignmentService.Instance.GetMyCurrentAssignments(currentContext).FirstOrDefault(s => s.EntityName == "TestingAssignmentStartFlow");
                FrameworkUnitTestAssertion.AssertNotNull(currentAssignment, $"Assignment should be assign to {currentContext.GetAccount().EmailAddress}");
                // The assignment's id is kept here for the cleanup in finally.
                folderID = currentAssignment.AssignmentId;
                // The token's presence is asserted before its value is read, so a missing token
                // gives its own failure message.
                var result = UnitTestController.HasToken("compName");
                FrameworkUnitTestAssertion.Assert(result, "Assignment start flow do not run when an assignment is created.");
                string token = UnitTestController.GetTokenValue("compName");
                FrameworkUnitTestAssertion.Assert(token == "decisions", $"Token value does not matched, Expected: 'decisions' and Actual: '{token}' ");
            }
            finally
            {
                ORM<Assignment> ormAssignment = new ORM<Assignment>();
                ormAssignment.Delete(folderID);
            }
        }

        // Checks that a completed assignment keeps showing the form it was completed with. It
        // completes one assignment, removes the label from the form design, completes a second
        // one, and expects the label to be missing only from the second.
        private void ViewCompletedFormTest()
        {
            var formDesignerInstanceID = "25f5a9c3-573c-11ea-9826-441ca8e4147e";
            var checkpointName = Guid.NewGuid().ToString();
            // Saves a checkpoint under a fresh GUID name before the form is edited, so finally can
            // find it by name and roll back the edit.
            ConfigurationStorageService.Instance.CreateCheckpoint(currentContext, "5f2f4a9b-573c-11ea-9826-441ca8e4147e", checkpointName, null);

            try
            {
                // The first assignment is completed against the unchanged form.
                var assignmentId = CreateAndCompleteAssignment(formDesignerInstanceID);
                var setupViewOnlyInstructionForAssignment = FormService.Instance.GetViewOnlyFormInstruction(currentContext, assignmentId);
                var viewOnlyInstructionFormSessionInfo = FormService.GetFormSessionInfo(setupViewOnlyInstructionForAssignment.FormSessionId, true);
                var ageLabel =
                    viewOnlyInstructionFormSessionInfo.GetControlByComponentId<SilverLabel>(
                        "c778678d-65d5-4788-ab18-a9b598bac72d");
                FrameworkUnitTestAssertion.AssertNotNull(ageLabel, "Age label control should present on completed form");
                // Loads the form design for editing, separate from the view-only session above.
                FormDesignInfo formDesignInfo = FormDesignerService.Instance.Load(currentContext,
                    "5f2f4a9b-573c-11ea-9826-441ca8e4147e",
                    "dd704d94-573b-11ea-9826-441ca8e4147e");

                // The label object is removed from the child container with the given component
                // id, and the changed surface is then saved against its element registration.
                viewOnlyInstructionFormSessionInfo =
                    FormService.GetFormSessionInfo(formDesignInfo.FormSessionInfoId, true);
                (viewOnlyInstructionFormSessionInfo.FormSurface.RootContainer.Children.FirstOrDefault(s =>
                        s.ComponentId == "7153e4f0-f31a-4f69-87ed-e82d6dbff74e") as IFormContainerEx)
                    .RemoveChild(ageLabel);
                var element = new ORM<ElementRegistration>().Fetch(viewOnlyInstructionFormSessionInfo.FormSurface.RegistrationId);
                FormSurfaceHelpers.SaveSurface(viewOnlyInstructionFormSessionInfo.FormSurface, element);
                // A second checkpoint is taken after the edit.
                ConfigurationStorageService.Instance.CreateCheckpoint(currentContext, "5f2f4a9b-573c-11ea-9826-441ca8e4147e", Guid.NewGuid().ToString(), null);
                // The second assignment is completed after the edit, so its view-only form should
                // lack the label.
                var updatedAssignmentId = CreateAndCompleteAssignment(formDesignerInstanceID);
                setupViewOnlyInstructionForAssignment = FormService.Instance.GetViewOnlyFormInstruction(currentContext, updatedAssignmentId);
                viewOnlyInstructionFormSessionInfo = FormService.GetFormSessionInfo(setupViewOnlyInstructionForAssignment.FormSessionId, true);
                ageLabel =
                    viewOnlyInstructionFormSessionInfo.GetControlByComponentId<SilverLabel>(
                        "c778678d-65d5-4788-ab18-a9b598bac72d");
                FrameworkUnitTestAssertion.AssertIsNull(ageLabel, "Age label control should not be present on completed form");

                //check if previous completed assignment forms should not be change
                setupViewOnlyInstructionForAssignment = FormService.Instance.GetViewOnlyFormInstruction(currentContext, assignmentId);
                viewOnlyInstructionFormSessionInfo = FormService.GetFormSessionInfo(setupViewOnlyInstructionForAssignment.FormSessionId, true);
                ageLabel =
                    viewOnlyInstructionFormSessionInfo.GetControlByComponentId<SilverLabel>(
                        "c778678d-65d5-4788-ab18-a9b598bac72d");
                FrameworkUnitTestAssertion.AssertNotNull(ageLabel, "Completed forms should not be change after updates to their forms.");
            }
            finally
            {
                var orm = new ORM<ElementRegistration>();
                // Finds the first checkpoint by its entity_name and restores it, which undoes the
                // form edit whether or not the assertions passed.
                var existingConfig = orm.Fetch(new WhereCondition[]
                    { new FieldWhereCondition("entity_name", QueryMatchType.Equals, checkpointName) }).FirstOrDefault();
                ConfigurationStorageService.Instance.RestoreBackup(currentContext, existingConfig.ComponentRegistrationId);
            }
        }

        private string CreateAndCompleteAssignment(string flowId)
        {
            // Starts the flow with empty state data; the returned tracking id is used for every
            // later engine call.
            string flowTrackingId = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
            var primaryFlowTrackingData = FlowEngine.GetTopFlowTrackingData(flowTrackingId);
            // Precondition: the flow has stopped at exactly one step, the form step, which the
            // next lines index as element 0.
            FrameworkUnitTestAssertion.Assert(primaryFlowTrackingData.GetCurrentSteps().Length == 1,
                "Should only have one current step");
            // The id of the assignment the form step created is stored in that step's
            // FormWrapperStepData.
            string assignID = primaryFlowTrackingData.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId;
            var assignment = AssignmentService.Instance.GetByID(currentContext, assignID);
            FrameworkUnitTestAssertion.Assert(assignment.IsCurrent, "Assignment should be current");
            // Completes the waiting step with the outcome "End", ending the form step.
            FlowEngine.GetEngine(flowTrackingId).Done(flowTrackingId, primaryFlowTrackingData.GetCurrentSteps()[0].StepTrackingId, new ResultData("End"));
            FrameworkUnitTestAssertion.Assert(assignment.Completed, "Assignment should be completed");
            return assignment.AssignmentId;
        }
    }
}
