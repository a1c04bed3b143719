/*
 * Runs stored flows through FlowEngine and the form, assignment, folder and context-provider
 * services, then checks how they behaved. Most tests start a flow by a fixed ID and get its
 * tracking data in one of two ways: directly from the four-argument Start, or by passing the
 * string returned by the two-argument Start to GetTopFlowTrackingData. They then drive the flow
 * forward by completing its current steps with ProcessForm or Done. Outcomes are read back from
 * the tracking data, from Assignment and Folder records, or from named tokens held by
 * UnitTestController, which stay in the test context until cleared. Several tests depend on
 * elapsed time, sleeping or polling until timed state changes appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using JaltaTec.UnitTests.Tests.Portal;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
// ReSharper disable InconsistentNaming

namespace JaltaTec.UnitTests.Tests.Design.Flow {
	/// <summary>
	/// Every test asserts through FrameworkUnitTestAssertion. Several catch blocks rethrow
	/// FrameworkAssertion, so that a failing AssertAlways placed inside a try is not swallowed
	/// along with the error the test expects.
	/// </summary>
	[FrameworkUnitTestCategory("Flows (No Leasing)", "Flows")]
	public class FlowExecutionTests: IUnitTest {
		/// <summary>
		/// Starts the flow by ID alone and judges it only by tokens. The main flow must have left
		/// MAIN_COMPLETE under Main_Flow_Unit_Test, and the subflow SUB_COMPLETE under
		/// Sub_Flow_Unit_Test. The returned instruction is not inspected.
		/// </summary>
		public void RunSubFlowWithNothingThatNeedsToBeSaved() {
			string flowId = "57f6ddc8-496e-11e9-a39d-902b34bb47a3";
			FlowExecutionStateInstruction result = FlowEngine.Start(flowId);
			string mainflow_result = UnitTestController.GetTokenValue("Main_Flow_Unit_Test");
			FrameworkUnitTestAssertion.Assert(mainflow_result == "MAIN_COMPLETE", "Main flow did not complete");
			string subflow_result = UnitTestController.GetTokenValue("Sub_Flow_Unit_Test");
			FrameworkUnitTestAssertion.Assert(subflow_result == "SUB_COMPLETE", "Sub flow did not complete");
		}

		public void AsyncAndWaitRunTest() {
			string flowId = "0a2af2ce-5c96-11e9-a4d9-107b44f2d47c";
			// The four-argument Start, given a fresh GUID string as its last argument, returns
			// tracking data directly. The test expects its Result to already be a CompletedResult
			// when Start returns, with no sleep or polling in between.
			var ftd = FlowEngine.Start(FlowEngine.LoadFlowByID(flowId),new FlowStateData(), false, Guid.NewGuid().ToString());

			FrameworkUnitTestAssertion.Assert(ftd.Result is CompletedResult,"should be completed");

		}

		/// <summary>
		/// MAIN_COMPLETE must exist as soon as Start returns. The three-second sleep then gives a
		/// still-running subflow time to write SUB_COMPLETE, so the token being absent after the
		/// wait is what shows the subflow was cancelled.
		/// </summary>
		public void CancelFlowFromAnotherFlow() {
			FlowEngine.Start(FlowEngine.LoadFlowByID("55b620ee-b591-11e7-aada-a434d9a1cdb7"),new FlowStateData());
			FrameworkUnitTestAssertion.Assert( UnitTestController.HasToken("MAIN_COMPLETE"), "Main flow did not complete");
			Thread.Sleep(3000);
			FrameworkUnitTestAssertion.Assert( !UnitTestController.HasToken("SUB_COMPLETE"), "Sub flow completed");
		}

		/// <summary>
		/// Passes only if Start throws. If Start returns, the deliberate THROWN_ON_PURPOSE
		/// exception reaches the catch, matches the message, and AssertAlways fails the test. Any
		/// other exception from Start is swallowed as the expected outcome.
		/// </summary>
		public void CancelFlowThatIsBad() {
			try {
				FlowEngine.Start(FlowEngine.LoadFlowByID("6689b0c3-b5a9-11e7-aada-a434d9a1cdb7"),new FlowStateData());
				throw new Exception("THROWN_ON_PURPOSE");
			} catch (Exception e) {
				if (e.Message == "THROWN_ON_PURPOSE") {
					FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
				}
			}
		}

		/// <summary>
		/// Only NonCatchableFlowException is caught. If Start returns normally, the plain Exception
		/// thrown next escapes the method and fails the test; so does any other exception type
		/// coming from Start.
		/// </summary>
		public void NonCatchException() {
			try {
				FlowEngine.Start(FlowEngine.LoadFlowByID("db40e048-b282-11e7-aada-a434d9a1cdb7"),new FlowStateData());
				throw new Exception("Should have caught non catchable exception");
			} catch (NonCatchableFlowException) {
			}
		}
        

        public void RunFlowWithDuplicateInputs() {

            // Two DataPairs share the name TestInputData, so Start is handed duplicate inputs.
            DataPair[] inputs = new DataPair[]{new DataPair("TestInputData", "test"), new DataPair("TestInputData", "test")};

			try {
				FlowEngine.Start("bf6da92f-169d-11e5-a05d-902b3460db21", inputs);
				throw new Exception("Expected Exception");
			} catch(Exception e) {
				if (e.Message.ToUpper().Contains("DUPLICATE")) {
					// Good
				} else {
					throw;
				}
			}
		}
        /// <summary>
        /// Follows one assignment through its timed states: Pending Date, Current, Warn, Late,
        /// Escalated and finally Flow Completed. Along the way the WARN, LATE, ESCALATE and EXPIRE
        /// tokens must each appear.
        /// </summary>
        public void EscalationsAndTimeoutOfTask() {
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);

			string flowId = "676bf92f-e836-11e4-b613-40167ead40c2";
			var flow = FlowEngine.GetFlow(flowId);
			var ftd = FlowEngine.Start(flow, new FlowStateData(), false, Guid.NewGuid().ToString());
			FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 1, "Should only have one current step");
			// The assignment ID comes from the custom data of the single current form step. The
			// length check above must pass first, or index 0 would be out of range.
			string id = ftd.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId;
			Assignment ass = AssignmentService.Instance.GetByID(new SystemUserContext(), id);
			FrameworkUnitTestAssertion.Assert(ass.State == "Pending Date", "Assignment should be pending date");
			// WaitUntil re-evaluates its lambda against the one Assignment object fetched above,
			// so every wait depends on that instance reflecting later state changes. The assert
			// after each wait fails the test if the state was not reached.
			Helpers.WaitUntil(() => ass.State == "Current");
			FrameworkUnitTestAssertion.Assert(ass.State == "Current", "Assignment should be current state");
			Helpers.WaitUntil(() => ass.State == "Warn");
			FrameworkUnitTestAssertion.Assert(ass.State == "Warn", "Assignment should be warn state");
			FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("WARN"), "Warn flow should have run");
			Helpers.WaitUntil(() => ass.State == "Late");
			FrameworkUnitTestAssertion.Assert(ass.State == "Late", "Assignment should be late state");
			FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("LATE"), "Late flow should have run");
			Helpers.WaitUntil(() => ass.State == "Escalated");
			FrameworkUnitTestAssertion.Assert(ass.State == "Escalated", "Assignment should be escalated state");
			FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("ESCALATE"), "Escalated flow should have run");
			Helpers.WaitUntil(() => ass.State == "Flow Completed");
			FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("EXPIRE"), "Step should have expired");
			FrameworkUnitTestAssertion.Assert(ass.State == "Flow Completed", "Assignment should be completed as flow expired");
			FrameworkUnitTestAssertion.Assert(!ass.IsCurrent, "Assignment should not be current");
        }

		/// <summary>
		/// Passes as long as loading the flow returns. The returned flow is discarded, so only an
		/// exception during loading fails this test.
		/// </summary>
		public void OpenRecursiveFlow() {
			string flowId = "5c2e2b32-c1ad-11e4-9ada-902b3460db21";
			FlowEngine.GetFlow(flowId);
		}

		/// <summary>
		/// Covers three flows in turn. The first must complete at once. The second must stop with a
		/// null result and exactly one current step. The third, started through the two-argument
		/// Start, must throw BusinessRuleException.
		/// </summary>
		public void ExpiredDateInPast() {
			string flowId = "0c31d07a-384b-46c4-85fa-5751ef67071a";
			var flow = FlowEngine.GetFlow(flowId);
			var ftd = FlowEngine.Start(flow, new FlowStateData(), false, Guid.NewGuid().ToString());
			FrameworkUnitTestAssertion.Assert(ftd.Result is CompletedResult, "should be completed");

			flowId = "7fc448e5-46bf-4386-8e82-36426bc3faa0";
			flow = FlowEngine.GetFlow(flowId);
			ftd = FlowEngine.Start(flow, new FlowStateData(), false, Guid.NewGuid().ToString());
			FrameworkUnitTestAssertion.Assert(ftd.Result == null, "result should be null");
			FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 1, "should have a current step");

			try {
				flowId = "755aa7d7-c27e-11e4-ba4d-40167ead40c2";
				flow = FlowEngine.GetFlow(flowId);
				string result = FlowEngine.Start(flow, new FlowStateData());
				// Reaching this line means Start returned. The failure raised by AssertAlways is
				// not caught by the BusinessRuleException handler below, so it escapes and fails
				// the test.
				FrameworkUnitTestAssertion.AssertAlways("should have thrown exception");
			} catch (BusinessRuleException) {
				/* ok */
			}
		}

		/// <summary>
		/// Starts the flow and submits one form: the assignment step that lives in a flow whose
		/// name contains Branch. After that single submission, the top-level flow must have a
		/// CompletedResult.
		/// </summary>
		public void  MergeInSubflowTest() {
	        string flowId = "17725ff6-a579-11e4-bd05-902b3460db21";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
	        var flow = FlowEngine.GetFlow(flowId);
	        string result = FlowEngine.Start(flow, new FlowStateData());
	        // The string returned by Start is the key used with GetTopFlowTrackingData here, and
	        // with GetEngine and RestartAtStep in later tests.
	        var trackingData = FlowEngine.GetTopFlowTrackingData(result);

	        // FirstOrDefault yields null when no current step matches, and reading FlowTrackingId
	        // on the next line then throws, failing the test. The match tests WrappedStep for
	        // BaseAssignmentStep, not the step object itself.
	        var id = trackingData.GetCurrentSteps().FirstOrDefault(s => s.GetFlow().Name.Contains("Branch") &&
	                                                                    s.GetFlowStep(false).WrappedStep is BaseAssignmentStep);
	        FormService.Instance.ProcessForm(new SystemUserContext(), id.FlowTrackingId, id.StepTrackingId, "Button");
			FrameworkUnitTestAssertion.Assert(trackingData.Result != null && trackingData.Result is CompletedResult, "should be completed");
        }

		/// <summary>
		/// Traces a rollback. Submit a, remember the step that is then current, submit b, submit c;
		/// at that point dataValue is b and newDataValue is c. Restarting at the remembered step
		/// must leave it as the only current step, with two executed steps, no newDataValue, and
		/// dataValue back at a, the value present before that step ran.
		/// </summary>
		public void OnRollbackDataIntroducedAfterIsRolledBack() {
			string flowId = "2a05efaa-929d-11e4-828e-902b3460db21";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			var result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var trackingData = FlowEngine.GetTopFlowTrackingData(result);
			// The current steps are read again for every submission, because each ProcessForm
			// moves the flow and changes which step is last.
			FormService.Instance.ProcessForm(new SystemUserContext(), trackingData.GetCurrentSteps().LastOrDefault().FlowTrackingId, trackingData.GetCurrentSteps().LastOrDefault().StepTrackingId, "Button", new DataPair("dataValue", "a"));
			string rollbackId = trackingData.GetCurrentSteps().LastOrDefault().StepTrackingId;
			FormService.Instance.ProcessForm(new SystemUserContext(), trackingData.GetCurrentSteps().LastOrDefault().FlowTrackingId, trackingData.GetCurrentSteps().LastOrDefault().StepTrackingId, "Button", new DataPair("dataValue", "b"));
			FormService.Instance.ProcessForm(new SystemUserContext(), trackingData.GetCurrentSteps().LastOrDefault().FlowTrackingId, trackingData.GetCurrentSteps().LastOrDefault().StepTrackingId, "Button", new DataPair("dataValue", "c"));
			FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData["dataValue"].ToString() == "b", "data should be b");
			FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData["newDataValue"].ToString() == "c", "data should be c");

			FlowEngine.RestartAtStep(result, rollbackId);

			FrameworkUnitTestAssertion.Assert(trackingData.GetCurrentSteps().Length == 1, "Should be one step");
			FrameworkUnitTestAssertion.Assert(trackingData.GetAllExecutedSteps().Length == 2, "Historical steps should have 1");
			FrameworkUnitTestAssertion.Assert(trackingData.GetCurrentSteps()[0].StepTrackingId == rollbackId, "we should be on first step");
			FrameworkUnitTestAssertion.Assert(!trackingData.LastFlowStateData.DataNames.Contains("newDataValue"), "new data value should be missing");
			FrameworkUnitTestAssertion.Assert(trackingData.LastFlowStateData["dataValue"]?.ToString() == "a", "data should be a");
		}

		/// <summary>
		/// Here the rollback target is the first step, captured before any submission. Four
		/// submissions (a, b, c and c) then drive the flow on, and RestartAtStep must reject that
		/// target afterwards.
		/// </summary>
		public void RollbackShouldNotWorkOnCompletedFlows() {
			string flowId = "2a05efaa-929d-11e4-828e-902b3460db21";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			var result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var trackingData = FlowEngine.GetTopFlowTrackingData(result);
			string rollbackId = trackingData.GetCurrentSteps().LastOrDefault().StepTrackingId;
			FormService.Instance.ProcessForm(new SystemUserContext(), trackingData.GetCurrentSteps().LastOrDefault().FlowTrackingId, trackingData.GetCurrentSteps().LastOrDefault().StepTrackingId, "Button", new DataPair("dataValue", "a"));
			FormService.Instance.ProcessForm(new SystemUserContext(), trackingData.GetCurrentSteps().LastOrDefault().FlowTrackingId, trackingData.GetCurrentSteps().LastOrDefault().StepTrackingId, "Button", new DataPair("dataValue", "b"));
			FormService.Instance.ProcessForm(new SystemUserContext(), trackingData.GetCurrentSteps().LastOrDefault().FlowTrackingId, trackingData.GetCurrentSteps().LastOrDefault().StepTrackingId, "Button", new DataPair("dataValue", "c"));
			FormService.Instance.ProcessForm(new SystemUserContext(), trackingData.GetCurrentSteps().LastOrDefault().FlowTrackingId, trackingData.GetCurrentSteps().LastOrDefault().StepTrackingId, "Button", new DataPair("dataValue", "c"));

			try {
				// ClearEngine and RestartAtStep run in the same try, so an exception from either
				// one counts as the expected refusal. Only a FrameworkAssertion, such as the one
				// AssertAlways raises when nothing throws, is rethrown.
				FlowEngine.ClearEngine(result);
				FlowEngine.RestartAtStep(result, rollbackId);
				FrameworkUnitTestAssertion.AssertAlways("should have thrown an exception as flow is completed");
			} catch (Exception e) {
				if (e is FrameworkAssertion) {
					throw;
				}
				// we want to throw an error
			}
		}

		/// <summary>
		/// Starts a flow with one assignment step and finishes it with the Button outcome. The next
		/// current step must carry the same assignment ID, the REUSING_ASSIGNMENT token must
		/// appear, and the assignment must still be current.
		/// </summary>
		public void ReuseAssignment() {
			string flowId = "0a3f6f62-70b3-11e4-bef1-902b3460db21";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			var result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var trackingData = FlowEngine.GetTopFlowTrackingData(result);
			FrameworkUnitTestAssertion.Assert(trackingData.GetCurrentSteps().Length == 1, "Should only have one current step");
			var id = trackingData.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId;
			Assignment ass = AssignmentService.Instance.GetByID(new SystemUserContext(), id);
			FrameworkUnitTestAssertion.Assert(ass.IsCurrent, "Assignment should be current");

			// Done is called on the engine looked up by tracking ID, passing the step's tracking
			// ID and the Button outcome. This completes the step without going through the form
			// service.
			FlowEngine.GetEngine(result).Done(result, trackingData.GetCurrentSteps()[0].StepTrackingId, new ResultData("Button"));

			FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("REUSING_ASSIGNMENT"), "assignment should be reused");
			FrameworkUnitTestAssertion.Assert(id == trackingData.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId, "Assignment ID should be shared");

			id = trackingData.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId;
			// The assignment is fetched again by its shared ID instead of reusing the earlier
			// object, so IsCurrent reflects the state after Done.
			ass = AssignmentService.Instance.GetByID(new SystemUserContext(), id);
			FrameworkUnitTestAssertion.Assert(ass.IsCurrent, "Assignment should be current");
		}

		/// <summary>
		/// Follows the same sequence as ReuseAssignment with the opposite expectations. There must
		/// be no reuse token and a new assignment ID, and the earlier Assignment object must no
		/// longer be current.
		/// </summary>
		public void ReuseAssignmentWithDifferentSteps() {
			string flowId = "9727e546-d251-4cf9-a30e-3a7488e6121d";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			var result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var trackingData = FlowEngine.GetTopFlowTrackingData(result);
			FrameworkUnitTestAssertion.Assert(trackingData.GetCurrentSteps().Length == 1, "Should only have one current step");
			var id = trackingData.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId;
			Assignment ass = AssignmentService.Instance.GetByID(new SystemUserContext(), id);
			FrameworkUnitTestAssertion.Assert(ass.IsCurrent, "Assignment should be current");

			FlowEngine.GetEngine(result).Done(result, trackingData.GetCurrentSteps()[0].StepTrackingId, new ResultData("Button"));

			FrameworkUnitTestAssertion.Assert(!UnitTestController.HasToken("REUSING_ASSIGNMENT"), "assignment should not be reused");
			FrameworkUnitTestAssertion.Assert(id != trackingData.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId, "Assignment ID should not be shared");
			FrameworkUnitTestAssertion.Assert(!ass.IsCurrent, "Old assignment should NOT be current");
		}

		/// <summary>
		/// Same sequence again with a third flow. The expectations match
		/// ReuseAssignmentWithDifferentSteps, so reuse must not happen here either.
		/// </summary>
		public void ReuseAssignmentWithDifferentAssignments() {
			string flowId = "a356c412-e4e7-43a5-a102-b54bf5d74dfa";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			var result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var trackingData = FlowEngine.GetTopFlowTrackingData(result);
			FrameworkUnitTestAssertion.Assert(trackingData.GetCurrentSteps().Length == 1, "Should only have one current step");
			var id = trackingData.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId;
			Assignment ass = AssignmentService.Instance.GetByID(new SystemUserContext(), id);
			FrameworkUnitTestAssertion.Assert(ass.IsCurrent, "Assignment should be current");

			FlowEngine.GetEngine(result).Done(result, trackingData.GetCurrentSteps()[0].StepTrackingId, new ResultData("Button"));

			FrameworkUnitTestAssertion.Assert(!UnitTestController.HasToken("REUSING_ASSIGNMENT"), "assignment should not be reused");
			FrameworkUnitTestAssertion.Assert(id != trackingData.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId, "Assignment ID should not be shared");
			FrameworkUnitTestAssertion.Assert(!ass.IsCurrent, "Old assignment should NOT be current");
		}

		public void ReuseAssignmentAfterExpiration() {
			// ass is declared outside the try so the finally block can delete whichever assignment
			// was last fetched, including the one fetched again after expiry.
			Assignment ass = null;
			try { //to ensure cleanup occurs on exit		
			string recreateAssignment = "f95e014f-1c0c-11ea-9ed2-902b34b80ee3";
			// Waits for the assignment to expire on its own. The flow must then have reused the
			// same assignment ID and made that assignment current again.
			var result = FlowEngine.Start(FlowEngine.GetFlow(recreateAssignment), new FlowStateData());
			var trackingData = FlowEngine.GetTopFlowTrackingData(result);
			FrameworkUnitTestAssertion.Assert(trackingData.GetCurrentSteps().Length == 1, "Should only have one current step");
			var id = trackingData.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId;

			ass = AssignmentService.Instance.GetByID(new SystemUserContext(), id);

			FrameworkUnitTestAssertion.AssertNotNull(ass,"Assignment should not be null");
			FrameworkUnitTestAssertion.Assert(ass.IsCurrent, "Assignment should be current");

			// A fixed eight-second wait for the expiration to fire. The token checks that follow
			// do not poll, so expiry and reuse must both finish within this window.
			Thread.Sleep(TimeSpan.FromSeconds(8));

			FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("ASSIGNMENT_EXPIRED"), "Assignment should be expired after specified expired date");
			FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("REUSING_ASSIGNMENT"), "Assignment should be reused");
			FrameworkUnitTestAssertion.Assert(id ==
											  trackingData.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId,
											  "Assignment ID should be shared");

			id = trackingData.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId;
			ass = AssignmentService.Instance.GetByID(new SystemUserContext(), id);
			FrameworkUnitTestAssertion.Assert(ass.IsCurrent, "Assignment should be current");
			} finally {
				// Deletes through the ORM directly. If a line before the first fetch threw, ass is
				// still null when this runs.
				ORM<Assignment> orm = new ORM<Assignment>();
				orm.Delete(ass);
			}
		}        
		
		/// <summary>
		/// Starts a flow, then changes the TestType data structure mid-session by adding a
		/// property. It checks that the regenerated type exposes that property, then submits the
		/// form at the saved step so the flow continues with the changed type.
		/// </summary>
		public void RegenerateTypeOfUsedDataWhenInSessionFlow() {
			string typeName = "UnitTests.FlowTesting.DataTypeChangesInFlow.TestType";
		
			string startingFlowID = "5cc23e7b-5625-11e4-beea-902b3460db21";
			
			var result = FlowEngine.Start(FlowEngine.GetFlow(startingFlowID), new FlowStateData());
			var trackingData = FlowEngine.GetTopFlowTrackingData(result);

			string startAt = trackingData.GetCurrentSteps()[0].StepTrackingId;
			SimpleFlowStructure structure = EntityCache<SimpleFlowStructure>.GetCache().GetById(typeName);
			// change the type
			string customProperty = "P" + Guid.NewGuid().ToString().Replace("-", "");
			structure.Properties = structure.Properties.Concat(new DefinedMemberEditor[] {
				new DefinedMemberEditor() {RelationshipName = customProperty}
			}).ToArray();
		   DataStructureService.Instance.UpdateDataStructure(new SystemUserContext(),structure);
		   // The type is looked up by its full name only after UpdateDataStructure, so the
		   // property check below shows the type was rebuilt with the new member.
		   Type type = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(typeName, true);
		   FrameworkUnitTestAssertion.AssertNotNull(type, "type missing");
		   FrameworkUnitTestAssertion.Assert( type.GetProperty(customProperty) != null, "property missing");
		   FormService.Instance.ProcessForm(UserContextHolder.GetRootUserContext(), result, startAt, "Button");
		}

		/// <summary>
		/// Submitting the Error outcome must either return an ExceptionResultInstruction or throw.
		/// Either way the flow must then have no current steps and no step run data. A later
		/// submission of Two for the same step ID must still be accepted and move the flow to a
		/// different step.
		/// </summary>
		public void RedoFormAfterError() {
			string flowId = "fa4a4df0-5604-11e4-beea-902b3460db21";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			var result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var trackingData = FlowEngine.GetTopFlowTrackingData(result);
			string stepid = trackingData.GetCurrentSteps()[0].StepTrackingId;
			
			try {
			var res = FormService.Instance.ProcessForm(UserContextHolder.GetRootUserContext(), result, stepid, "Error");
			if (res is ExceptionResultInstruction) {
				// good
			}
			else {
				FrameworkUnitTestAssertion.AssertAlways("expected error");
			}
			} catch (Exception ex) {
				// Exceptions from ProcessForm count as the expected error. A FrameworkAssertion
				// raised by AssertAlways above is rethrown, so a missing error still fails the
				// test.
				if (ex is FrameworkAssertion) throw;
			}
			FrameworkUnitTestAssertion.Assert(trackingData.GetCurrentSteps().Length == 0, "Expect no current steps");
			FrameworkUnitTestAssertion.Assert(trackingData.StepRunData.Length == 0, "Expect no current steps");
			FormService.Instance.ProcessForm(UserContextHolder.GetRootUserContext(), result, stepid, "Two");
			FrameworkUnitTestAssertion.Assert(trackingData.GetCurrentSteps()[0].StepTrackingId != stepid, "Expected it to move on");
		}

		/// <summary>
		/// Posts two outcomes for the same step at once. A background thread sends One, and 150 ms
		/// later the main thread sends Two, which must fail with Currently Processing Form while
		/// the first post is still held.
		/// </summary>
		public void DoubleFormPost() {
			string flowId = "fa4a4df0-5604-11e4-beea-902b3460db21";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			string result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var trackingData = FlowEngine.GetTopFlowTrackingData(result);
			string stepid = trackingData.GetCurrentSteps()[0].StepTrackingId;
			// The test context is captured here and set inside the new thread. That way the thread
			// works in the same context as the main thread, including the WAIT token added later.
			var testContext = UnitTestController.GetTestContext();
			var checkThread = new Thread(() => {
				// Exceptions on the background thread are swallowed. Its outcome is judged only
				// through the tracking data checked at the end.
				try {
					UnitTestController.SetTestContext(testContext);
					using (UserContextHolder.Register(new SystemUserContext())) {
						FormService.Instance.ProcessForm(UserContextHolder.GetRootUserContext(), result, stepid, "One");
					}
				}
				catch (Exception) {
				}
			});
			checkThread.Start();
			// The 150 ms pause lets the first post start processing before the second one arrives;
			// the test relies on this timing.
			Thread.Sleep(150);
			try {
				FormService.Instance.ProcessForm(UserContextHolder.GetRootUserContext(), result, stepid, "Two");
				FrameworkUnitTestAssertion.AssertAlways("expected error");
			}
			catch (Exception e) {
				if (e is FrameworkAssertion) throw;
				FrameworkUnitTestAssertion.Assert(e.Message.Contains("Currently Processing Form"), "Expected error not thrown");
			}
			// release wait holding up thread that was first
			UnitTestController.AddToken("WAIT","WAIT");
			// After WAIT is added, another 150 ms lets the first post finish. The flow must then
			// be completed with no current steps.
			Thread.Sleep(150);
			FrameworkUnitTestAssertion.Assert(trackingData.GetCurrentSteps().Length == 0, "Expect no current steps");
			FrameworkUnitTestAssertion.Assert(trackingData.Result is CompletedResult, "Expect flow to be completed");

		}

		/// <summary>
		/// Submitting Error must leave no current steps and no step run data. The bare catch
		/// swallows every exception, including the failure from AssertAlways, so only the two
		/// checks at the end can fail this test.
		/// </summary>
		public void ExceptionRemovedAsCurrentStep() {
			string flowId = "fa4a4df0-5604-11e4-beea-902b3460db21";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			var result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var trackingData = FlowEngine.GetTopFlowTrackingData(result);
			string stepid = trackingData.GetCurrentSteps()[0].StepTrackingId;
			try {
				FormService.Instance.ProcessForm(UserContextHolder.GetRootUserContext(), result, stepid, "Error");
				FrameworkUnitTestAssertion.AssertAlways("expected error");

			}
			catch  {
				
			}
			FrameworkUnitTestAssertion.Assert(trackingData.GetCurrentSteps().Length == 0, "Expect no current steps");
			FrameworkUnitTestAssertion.Assert(trackingData.StepRunData.Length == 0, "Expect no current steps");
		}

		/// <summary>
		/// Submits Two once to finish the step, then submits Two again with the same, now stale,
		/// step ID. The second call must return an ExceptionResultInstruction or throw; a
		/// FrameworkAssertion is rethrown so the check cannot be swallowed.
		/// </summary>
		public void StaleFormTest() {
		
			string flowId = "fa4a4df0-5604-11e4-beea-902b3460db21";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			var result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var trackingData = FlowEngine.GetTopFlowTrackingData(result);
			string stepid = trackingData.GetCurrentSteps()[0].StepTrackingId;
			var res = FormService.Instance.ProcessForm(UserContextHolder.GetRootUserContext(), result, stepid, "Two");
			try {
			 res = FormService.Instance.ProcessForm(UserContextHolder.GetRootUserContext(), result, stepid, "Two");
				if (res is ExceptionResultInstruction) {
					// good
				}
				else {
					FrameworkUnitTestAssertion.AssertAlways("expected error");
				}
			} catch (Exception ex) {
				if (ex is FrameworkAssertion) throw;
			}
		}
        /// <summary>
        /// Only requires Start to run the flow without throwing; nothing else is checked.
        /// </summary>
        public void RunFlowWithRuntimeLinking() {
			string flowId = "f3768afa-48ac-11e4-93f3-00155d000516";
			FlowEngine.Start(FlowEngine.LoadFlowByID(flowId), new FlowStateData());
        }
        /// <summary>
        /// After Start there must be two current steps, and the last one's tracking ID must contain
        /// a dot, which the test takes as the mark of the subflow's tracking data. Submitting
        /// Button on that step, through its own tracking ID, must complete the top-level flow and
        /// leave no current steps.
        /// </summary>
        public void ProcessFormWhenFormIsInSubflow() {
			string flowId = "dc159edb-4edb-11e4-bee5-902b3460db21";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			var result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var ftd = FlowEngine.GetTopFlowTrackingData(result);
			FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 2, "should have 2 current steps");
			FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().LastOrDefault().FlowTrackingId.Contains("."), "child tracking data is not present");

			FormService.Instance.ProcessForm(new SystemUserContext(), ftd.GetCurrentSteps().LastOrDefault().FlowTrackingId, ftd.GetCurrentSteps().LastOrDefault().StepTrackingId, "Button");

			FrameworkUnitTestAssertion.Assert(ftd.Result is CompletedResult, "flow is complete");
			FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 0, "no current steps");
        }
		/// <summary>
		/// Checks the flow's persistent folder before and after the single assignment step. Before
		/// Done: 0 percent complete and a non-empty assigned user that does not start with a space.
		/// After Done: 100 percent and no assigned user. The assignment must sit in that folder and
		/// stop being current.
		/// </summary>
		public void AssignOnPersistentFolder() {
			string flowId = "63bad3c9-7e2e-444a-96f7-f05a61b97990";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			var result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var ftd = FlowEngine.GetTopFlowTrackingData(result);
			FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 1, "Should only have one current step");
			var id = ftd.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId;
			Assignment ass = AssignmentService.Instance.GetByID(new SystemUserContext(), id);

			Folder folder = new ORM<Folder>().Fetch(ftd.PersistentFolderId);
			FrameworkUnitTestAssertion.Assert(folder != null, "Folder missing");
			FrameworkUnitTestAssertion.Assert(ass.IsCurrent, "Assignment should be current");
			FrameworkUnitTestAssertion.Assert(ass.EntityFolderID == folder.FolderID, "Assignment should be current");
			FrameworkUnitTestAssertion.Assert(folder.GetExtensionData<FlowTrackingFolderData>() != null, "Extension data missing");
			FrameworkUnitTestAssertion.Assert(folder.GetExtensionData<FlowTrackingFolderData>().PercentComplete == 0, "Percent complete should be 0");
			FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(folder.GetExtensionData<FlowTrackingFolderData>().CurrentAssignedUser), "Assignment should be filled in");
			FrameworkUnitTestAssertion.Assert(!folder.GetExtensionData<FlowTrackingFolderData>().CurrentAssignedUser.StartsWith(" "), "Assignment should not begin with space");
			
			FlowEngine.GetEngine(result).Done(result, ftd.GetCurrentSteps()[0].StepTrackingId, new ResultData("Button"));

			// The folder is fetched again after Done, so the extension data reflects the stored
			// state after completion rather than the object read earlier.
			folder = new ORM<Folder>().Fetch(ftd.PersistentFolderId);
			FrameworkUnitTestAssertion.Assert( folder.GetExtensionData<FlowTrackingFolderData>().PercentComplete == 100, "Percent complete should be 100");
			FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(folder.GetExtensionData<FlowTrackingFolderData>().CurrentAssignedUser), "Should have no assignment");
			FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 0, "Should only have no steps");
			FrameworkUnitTestAssertion.Assert(!ass.IsCurrent, "Assignment should not be current");
		}

		/// <summary>
		/// With two branches open, the folder must hold two assignments and the flow must have two
		/// current steps. Completing the first matching assignment step still leaves two current
		/// steps; completing the next one leaves none. At the end, no assignment in the folder may
		/// be current.
		/// </summary>
		public void BranchAndMergeWithPersistentFolder() {
			string flowId = "a51a1b57-4d91-11e4-bee5-902b3460db21";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			var result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var ftd = FlowEngine.GetTopFlowTrackingData(result);

			Folder folder = new ORM<Folder>().Fetch(ftd.PersistentFolderId);
			FrameworkUnitTestAssertion.Assert(folder != null, "Folder missing");
			FrameworkUnitTestAssertion.Assert(folder.GetExtensionData<FlowTrackingFolderData>() != null, "Extension data missing");
			FrameworkUnitTestAssertion.Assert(folder.GetExtensionData<FlowTrackingFolderData>().PercentComplete == 0, "Percent complete should be 0");
			FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(folder.GetExtensionData<FlowTrackingFolderData>().CurrentAssignedUser), "Assignment should be filled in");
			FrameworkUnitTestAssertion.Assert(Folder.GetEntitiesInFolder<Assignment>(ftd.PersistentFolderId).Length == 2, "Should have 2 current assignments in folder");

			FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 2, "Should only have two current steps");

			// Each Done targets the first current step whose wrapped step is an assignment step,
			// so the second call picks whichever assignment step remains after the first
			// completion.
			FlowEngine.GetEngine(result).Done(result, ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep(false).WrappedStep is BaseAssignmentStep).StepTrackingId, new TorveNor.Design.Flow.ResultData("Button"));
			FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 2, "Should only have two current steps");
			FlowEngine.GetEngine(result).Done(result, ftd.GetCurrentSteps().FirstOrDefault(s => s.GetFlowStep(false).WrappedStep is BaseAssignmentStep).StepTrackingId, new TorveNor.Design.Flow.ResultData("Button"));
			FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 0, "Should only have two current steps");

			FrameworkUnitTestAssertion.Assert(Folder.GetEntitiesInFolder<Assignment>(ftd.PersistentFolderId).Where(ass => ass.IsCurrent).Count() == 0, "Should have no current assignments in folder");
		}

		/// <summary>
		/// The flow's catch path must have run, shown by the CAUGHT token, and Start itself must
		/// not throw. The three tests that follow check the same token against different flows.
		/// </summary>
		public void CatchPathStep() {
			string flowId = "77b8c407-442e-11e4-bee5-902b3460db21";
			FlowEngine.Start(FlowEngine.LoadFlowByID(flowId), new FlowStateData());
			FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("CAUGHT"), "Catch path worked fine");
		}

		public void TestCatchAllPaths() {
			string flowId = "7a39f681-d846-4b21-a006-5032223bea57";
			FlowEngine.Start(FlowEngine.LoadFlowByID(flowId), new FlowStateData());
			FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("CAUGHT"), "Catch path worked fine");
		}

        public void CatchErrorStep() {
			string flowId = "a3ab738a-e4f8-46e6-837d-b218fffb36b2";
			FlowEngine.Start(FlowEngine.LoadFlowByID(flowId), new FlowStateData());
			FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("CAUGHT"), "Catch path worked fine");
        }

		public void ThrowExceptionInSubFlow() {
			string flowId = "69747f23-4430-11e4-bee5-902b3460db21";
			FlowEngine.Start(FlowEngine.LoadFlowByID(flowId), new FlowStateData());
			FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("CAUGHT"), "Catch path worked fine");
		}

		/// <summary>
		/// Every exception lands in this catch, and it must be a NonCatchableFlowException. If
		/// Start returns, the AssertAlways failure also lands here and then fails the type check.
		/// </summary>
		public void RecursionCheck() {
			string flowId = "53bb8e78-4a35-11e4-bee5-902b3460db21";
			try {
				FlowEngine.Start(FlowEngine.LoadFlowByID(flowId), new FlowStateData());
				FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
			}catch(Exception e) {
				FrameworkUnitTestAssertion.Assert(e is NonCatchableFlowException, "Should have been non catchable flow exception");
			}
		}

		/// <summary>
		/// The BusinessRuleException must come out of Start, not be absorbed by a catch in the
		/// flow, and its message must be exactly [BusinessRule] Test.
		/// </summary>
		public void BusinessRuleExceptionsAvoidCatches() {
			string flowId = "1e9b0c82-965a-479e-ad54-49db8b4f1ad7";
			try {
				FlowEngine.Start(FlowEngine.LoadFlowByID(flowId), new FlowStateData());
				FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
			} catch (Exception e) {
				FrameworkUnitTestAssertion.Assert(e is BusinessRuleException, "Should have been business rule exception");
				FrameworkUnitTestAssertion.Assert(e.Message == "[BusinessRule] Test", "Should have had message of test");
			}
		}

		/// <summary>
		/// The exception must be a NonCatchableFlowException whose inner exception's inner
		/// exception has the message Test, so the original error sits two wrapping levels down. If
		/// either inner level is missing, the null access throws inside the catch and the test
		/// fails.
		/// </summary>
		public void ExceptionTriggerDoesNotRecurse() {
			string flowId = "d16eaa12-daf5-426f-b036-231e1804b54a";
			try {
				FlowEngine.Start(FlowEngine.LoadFlowByID(flowId), new FlowStateData());
				FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
			} catch (Exception e) {
				FrameworkUnitTestAssertion.Assert(e is NonCatchableFlowException, "Should have been non catchable flow exception");
				FrameworkUnitTestAssertion.Assert(e.InnerException.InnerException.Message == "Test", "Should have had message of test");
			}

		}

		/// <summary>
		/// Checks that parallel branches sharing a private flow do not share data. After a
		/// one-second wait, every token recorded in this test's context must have a distinct value,
		/// and there must be at least five tokens.
		/// </summary>
		public void TestBranchingWithPrivateSharedFlow() {
			// http://localhost:5678/Internal/Services/FlowExecution/unittest?flowId=953d5971-c81e-11e4-8d60-005056c00008
			string flowId = "953d5971-c81e-11e4-8d60-005056c00008";
			UnitTestController.TestContext context = new UnitTestController.TestContext();
			string id = Guid.NewGuid().ToString();
			context.Id = id;
			// we do this so that we can identify where they started and get the tokens properly
			UnitTestController.SetTestContext(context);
			// The same GUID that names the context is passed to the flow as the testContextId
			// input.
			KeyValuePairDataStructure[] results = new KeyValuePairDataStructure[] {new KeyValuePairDataStructure() {Key = "testContextId", Value = id}};
			string result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData(results));
			Thread.Sleep(1000);

			UnitTestController.TestContext ftc = UnitTestController.GetContextById(id);
			if (ftc == null) {
				FrameworkUnitTestAssertion.AssertAlways("Could not find text context.");
			}
			string[] tokenNames = ftc.GetAllTokenNames();
			List<string> tokenValues = new List<string>();
			// Names come from the looked-up context, while values are read through
			// UnitTestController.GetTokenValue. A repeated value fails immediately, with that
			// value attached to the failure.
			foreach (string tokenName in tokenNames) {
				string tokenValue = UnitTestController.GetTokenValue(tokenName);
				if (tokenValues.Contains(tokenValue)) {
					FrameworkUnitTestAssertion.AssertAlways("Two tokens with same value were found, and this is not ok because it means threads are sharing data.", tokenValue);
				}
				tokenValues.Add(tokenValue);
			}
			// Length > 4 means at least five tokens. Fewer means some branches had not written
			// their token when the check ran.
			FrameworkUnitTestAssertion.Assert(tokenNames.Length > 4, "There should have been 5 tokens in the final list unless threads were out of sync.");
		}

		public void TestCatchOutcomesWithData() {
			UnitTestController.AddBehavior(default(UnitTestBehavior));
			string flowId = "c678a616-586e-11e4-82c0-14feb59fb140";
			string result = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());
			var ftd = FlowEngine.GetTopFlowTrackingData(result);
			Dictionary<string, object> returnData = new Dictionary<string, object>();
			returnData["Data1"] = "My First Value";
			returnData["Data2"] = "My Second Value";
			// Finishes the last current step with Button plus two data values. Both values must
			// then reappear as the tokens Data Item 1 and Data Item 2.
			FlowEngine.GetEngine(result).Done(result, ftd.GetCurrentSteps().LastOrDefault().StepTrackingId, new TorveNor.Design.Flow.ResultData("Button", returnData));

			FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("Data Item 1").Equals("My First Value"), "First captured data value did not match.");
			FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("Data Item 2").Equals("My Second Value"), "Second captured data value did not match.");
		}

		/// <summary>
		/// Creates a throwaway internal portal account and starts the flow as that user with
		/// password credentials. The result must be an ExceptionResultInstruction whose message
		/// mentions 'Can Use'. Because the account ID is also the e-mail local part, each run gets
		/// a unique address.
		/// </summary>
		public void TestRunFlowWithoutPermissions() {
			string flowId = "c678a616-586e-11e4-82c0-14feb59fb140";
			Account account = new Account();
			account.AccountID = Guid.NewGuid().ToString();
			account.EmailAddress = account.AccountID + "@tests.example";
			account.EntityFolderID = "ACCOUNTS FOLDER";
			account.CanUsePortal = true;
			account.AuthenticationType = UserAuthenticationType.Internal;
			AccountService.Instance.AddNewAccount(
				new SystemUserContext(),
				account,
				null,
				"placeholder-password");
			var context = new PasswordCredentialsUserContext() {
				UserID = account.EmailAddress,
				Password = "placeholder-password"
			};

			try {
				var result = FlowExecutionService.Instance.StartFlow(context, flowId);
				FrameworkUnitTestAssertion.Assert(result is ExceptionResultInstruction, "Invalid Exception Result");
				var executionResult = (ExceptionResultInstruction) result;
				FrameworkUnitTestAssertion.Assert(executionResult.ExceptionMessage.Contains("'Can Use'"), "Invalid User able to run flows");
			}
			finally {
				// We don't want accounts to persist so we delete it after we are done
				AccountService.Instance.Delete(new SystemUserContext(), account.AccountID);
			}
		}

		/// <summary>
		/// Opens the flow session page twice, once with an input name containing a space and once
		/// without. Each time it extracts the form session ID from the response and requires the
		/// form surface JSON to contain the supplied value.
		/// </summary>
		public void FlowUIWithSpacesInInput() {
			var session = Helpers.LoginAndGetSessionUserContext();
			
			string flowSessionViewUrl = $"{Helpers.GetBaseUrl()}/Primary/H/?SessionId={session.SessionId}&FlowId=8dd90e3a-7c82-11e5-8602-14feb59c0057&ForceFormat=true&Location=Maximized&Chrome=Off";

			// The space in First Name is left unencoded in the query string.
			string flowSessionSpaceInputUrl = $"{flowSessionViewUrl}&First Name=DecisionsTestInput";
			string flowSessionSpaceInputUrlResponse = PortalURLTests.MakeGetRequestAndGetResponse(flowSessionSpaceInputUrl);

			string formSessionSpaceInput = TorveNor.Design.Form.FormService.Instance.GetFormSessionSurfaceJson(session, GetFormSessionIdFromResponseText(flowSessionSpaceInputUrlResponse));


			FrameworkUnitTestAssertion.Assert(formSessionSpaceInput.Contains("DecisionsTestInput"), "Input with Space was not processed correctly");


			string flowSessionNormalInputUrl = $"{flowSessionViewUrl}&FirstName=DecisionsTestInput";
			string flowSessionNormalInputUrlResponse = PortalURLTests.MakeGetRequestAndGetResponse(flowSessionNormalInputUrl);

			string formSessionNormalInput = TorveNor.Design.Form.FormService.Instance.GetFormSessionSurfaceJson(session, GetFormSessionIdFromResponseText(flowSessionNormalInputUrlResponse));


			FrameworkUnitTestAssertion.Assert(formSessionNormalInput.Contains("DecisionsTestInput"), "Input without Space was not processed correctly");


		}

		/// <summary>
		/// Returns the text between the first formSessionId: ' marker and the last single quote in
		/// the whole response. Example: if the marker starts at 10, index is 10 + 16 = 26; if the
		/// last quote is at 29, Substring(26, 3) returns the three characters between them. The
		/// result is only right when the ID's closing quote is the last quote anywhere in the
		/// response.
		/// </summary>
		string GetFormSessionIdFromResponseText(string responseText) {
			const string find = "formSessionId: '";

			var index = responseText.IndexOf(find) + find.Length;

			var endIndex = responseText.LastIndexOf("'");

			return responseText.Substring(index, endIndex - index);
		}

		public void FlowWithAllFutureDates() {
			string flowId = "7ebd023f-8963-11e7-b71b-9cb6d0e06c46";
			UnitTestController.AddBehavior(default(UnitTestBehavior), UnitTestBehavior.UpdateDatasources);
			// today is read before Start, and only Date parts are compared, so the time of day
			// does not matter. For a start on day D, the expected dates are D+2 for start, D+4 for
			// warn, D+6 for late and D+8 for escalate. The assignment must exist but not yet be
			// current.
			DateTime today = DateUtilities.Now();
			var ftd = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData(), false, Guid.NewGuid().ToString());
			FrameworkUnitTestAssertion.Assert(ftd.GetCurrentSteps().Length == 1, "Should only have one current step");
			string assignmentId = ftd.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId;
			Assignment resultAssignment = AssignmentService.Instance.GetByID(new SystemUserContext(), assignmentId);
			FrameworkUnitTestAssertion.AssertNotNull(resultAssignment, "Assignment should be created for Future Dates");
			FrameworkUnitTestAssertion.Assert(!resultAssignment.IsCurrent, "Assignment should not be current for Future Dates");
			FrameworkUnitTestAssertion.Assert(resultAssignment.StartDate.HasValue, "Assignment Start Date should be Set");
			FrameworkUnitTestAssertion.Assert(resultAssignment.StartDate.Value.Date == today.AddDays(2).Date, "Start Date should be 2 days from today");
			FrameworkUnitTestAssertion.Assert(resultAssignment.WarnDate.HasValue, "Assignment Warn Date should be Set");
			FrameworkUnitTestAssertion.Assert(resultAssignment.WarnDate.Value.Date == today.AddDays(4).Date, "Warn Date should be 2 days from today");
			FrameworkUnitTestAssertion.Assert(resultAssignment.LateDate.HasValue, "Assignment Late Date should be Set");
			FrameworkUnitTestAssertion.Assert(resultAssignment.LateDate.Value.Date == today.AddDays(6).Date, "Late Date should be 6 days from today");
			FrameworkUnitTestAssertion.Assert(resultAssignment.EscalateDate.HasValue, "Assignment Escalate Date should be Set");
			FrameworkUnitTestAssertion.Assert(resultAssignment.EscalateDate.Value.Date == today.AddDays(8).Date, "Escalate Date should be 2 days from today");
		}

		/// <summary>
		/// Runs two flows that each record a count under the Dates token: 4 for the first, 1 for
		/// the second. Tokens are cleared between the runs so the second read cannot see the first
		/// flow's value, and cleared again at the end.
		/// </summary>
		public void NullDateArrayTests() {
			string flowId = "3dab76ed-8c32-11e7-aad6-a434d9a1cdb7";
			FlowEngine.Start(FlowEngine.LoadFlowByID(flowId), new FlowStateData());
			FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("Dates") == "4", "Token should be 4, means it ran");
			UnitTestController.ClearTokens();
			flowId = "5cf7f5ff-8c30-11e7-aad6-a434d9a1cdb7";
			FlowEngine.Start(FlowEngine.LoadFlowByID(flowId), new FlowStateData());
			FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("Dates") == "1", "Token should be 1, means it ran");
			UnitTestController.ClearTokens();
		}

		public void AddOutcomeForExceptionTest() {
			string flowId = "7ae7dc4d-ec55-11ea-aa59-408d5c973c5c";
			// Checks immediately after StartSyncFlow returns, with no wait, that the exception
			// path left ExceptionPath holding exactly Value cannot be null.
			FlowEngine.StartSyncFlow(flowId);
			FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("ExceptionPath"), "On Exception path should execute");
			FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("ExceptionPath").Equals("Value cannot be null"), "On Exception path should execute");
		}

		/// <summary>
		/// Runs the same flow twice and reads only the first ResultData entry each time. With no
		/// input it must be admin; with Name set to john it must be John, capitalised.
		/// </summary>
		public void ShowNoDataAsPathTest() {
			string flowId = "b3ed5b14-ec57-11ea-aa59-408d5c973c5c";
			FlowCompletedInstruction data = FlowEngine.StartSyncFlow(flowId);
			FrameworkUnitTestAssertion.Assert((string)data.ResultData.FirstOrDefault().OutputValue == "admin", "No Data Result path should execute");
			data = FlowEngine.StartSyncFlow(flowId, new DataPair[] { new DataPair("Name", "john") });
			FrameworkUnitTestAssertion.Assert((string)data.ResultData.FirstOrDefault().OutputValue == "John", "Done path should execute");
		}

		public void OutputStepDataAsListTest() {
			string flowId = "534937b0-ec59-11ea-aa59-408d5c973c5c";
			FlowCompletedInstruction data = FlowEngine.StartSyncFlow(flowId);
			// The StepOutputDataList output is itself a DataPair array, from which Name, Age and
			// IsMarried are pulled and cast. If an entry is missing, FirstOrDefault returns null
			// and the cast or member access throws before any assert runs.
			DataPair[] result = data.ResultData.FirstOrDefault(s => s.Name == "StepOutputDataList").OutputValue as DataPair[];
			var name = (string)result.FirstOrDefault(s => s.Name == "Name").OutputValue;
			var age = (int)result.FirstOrDefault(s => s.Name == "Age").OutputValue;
			var isMarried = (bool)result.FirstOrDefault(s => s.Name == "IsMarried").OutputValue;
			FrameworkUnitTestAssertion.Assert(name == "John", $"Flow Output value does not matched, Expected: John and getting: {name}");
			FrameworkUnitTestAssertion.Assert(age == 34, $"Flow Output value does not matched, Expected: 34 and getting: {age}");
			FrameworkUnitTestAssertion.Assert(isMarried, $"Flow Output value does not matched, Expected: true and getting: {isMarried}");
		}
		
		public void OutputOutcomeNameTest() {
			string flowId = "a8ebbe68-ec59-11ea-aa59-408d5c973c5c";
			// Reads two named outputs from the synchronous run and expects Name to be John and
			// OutcomePathName to be Done.
			var flowOutput = FlowEngine.StartSyncFlow(flowId);
			var name = (string)flowOutput.ResultData.FirstOrDefault(s => s.Name == "Name").OutputValue;
			var outputPathName = (string)flowOutput.ResultData.FirstOrDefault(s => s.Name == "OutcomePathName").OutputValue;
			FrameworkUnitTestAssertion.Assert(name == "John", $"Flow Output value does not matched, Expected: John and getting: {name}");
			FrameworkUnitTestAssertion.Assert(outputPathName == "Done", $"Flow Output value does not matched, Expected: Done and getting: {outputPathName}");
        }

		/// <summary>
		/// Shared by the two context-provider tests below; it names the element by ID and asks for
		/// its inputs mapping context. Only the field reference is readonly, so the object's
		/// properties can still be changed and would then affect both tests.
		/// </summary>
		public readonly MappingContext ExcludedInputsMappingContext = new MappingContext() {
			ElementId = "d4251a15-a223-11e9-b273-f8633fd1a537",
			Type = MappingContextType.Inputs
		};

		/// <summary>
		/// Registers an inputs context that excludes intInput and opens an editor on it. Setting
		/// intInput must throw, while stringInput, dateTimeInput and accountInput must accept a
		/// null value without error. Null is passed where the next test passes a previous editor
		/// ID.
		/// </summary>
		public void ShouldExcludeInput() {
			var userContext = WebTestConstants.CreatePasswordCredentialsUserContext();
			string registeredContext = ExecutionService.Instance.RegisterContextProviderForInputsWithExclude(userContext, ExcludedInputsMappingContext, null, "intInput");

			string editorId = ContextProviderService.Instance.RegisterEditor(userContext, registeredContext);

			FrameworkUnitTestAssertion.AssertException(() => ContextProviderService.Instance.SetValue(userContext, editorId, new []{"Input Data", "intInput"}, new DataPair("value", null)));
			ContextProviderService.Instance.SetValue(userContext, editorId, new []{"Input Data", "stringInput"}, new DataPair("value", null));
			ContextProviderService.Instance.SetValue(userContext, editorId, new []{"Input Data", "dateTimeInput"}, new DataPair("value", null));
			ContextProviderService.Instance.SetValue(userContext, editorId, new []{"Input Data", "accountInput"}, new DataPair("value", null));
		}

		/// <summary>
		/// Trace: editor 1 receives 10, the string value, the fixed DateTime and the root user's
		/// account. A second context excluding accountInput is then registered from editorId1,
		/// editor 2 is opened on it, and editor 1 is unregistered. Cloning input data from editor 2
		/// without accountInput must give exactly three items holding the original three values.
		/// </summary>
		public void ShouldKeepValueAfterRecreatingContextWithExcludedInputs() {
			var userContext = WebTestConstants.CreatePasswordCredentialsUserContext();

			int intInputValue = 10;
			string stringInputValue = "string value";
			DateTime dateTimeInputValue = new DateTime(2019, 07, 09);
			var account = UserContextHolder.GetRootUserContext().GetAccount();

			string registeredContext1 = ExecutionService.Instance.RegisterContextProviderForInputs(userContext, ExcludedInputsMappingContext);
			string editorId1 = ContextProviderService.Instance.RegisterEditor(userContext, registeredContext1);

			ContextProviderService.Instance.SetValue(userContext, editorId1, new []{"Input Data", "intInput"}, new DataPair("value", intInputValue));
			ContextProviderService.Instance.SetValue(userContext, editorId1, new []{"Input Data", "stringInput"}, new DataPair("value", stringInputValue));
			ContextProviderService.Instance.SetValue(userContext, editorId1, new []{"Input Data", "dateTimeInput"}, new DataPair("value", dateTimeInputValue));
			ContextProviderService.Instance.SetValue(userContext, editorId1, new []{"Input Data", "accountInput"}, new DataPair("value", account));

			// create a new context that excludes `accountInput`, passing the previous editor id

			var excludedInputs = new[]{"accountInput"};

			// editorId1 is passed so the new context can take over the values set in the first
			// editor. The first editor is unregistered only after editor 2 exists.
			string registeredContext2 = ExecutionService.Instance.RegisterContextProviderForInputsWithExclude(userContext, ExcludedInputsMappingContext, editorId1, excludedInputs);

			string editorId2 = ContextProviderService.Instance.RegisterEditor(userContext, registeredContext2);

			// Now we have to unregister the previous editor, we want to keep just one editor
			ContextProviderService.Instance.UnregisterEditor(userContext, editorId1);

			var data = DebugParametersUtil.GetCloneInputDataFromEditingContext(editorId2, excludedInputs);

			// Let applies the lambda to the found item. First throws if an input is absent, and
			// the casts require each stored value to keep its original type.
			int intInputResultValue = data.First(item => item.Name == "intInput").Let(item => (int)item.OutputValue);
			string stringInputResultValue = data.First(item => item.Name == "stringInput").Let(item => (string)item.OutputValue);
			DateTime dateTimeInputResultValue = data.First(item => item.Name == "dateTimeInput").Let(item => (DateTime)item.OutputValue);

			FrameworkUnitTestAssertion.AssertEqual(data.Count(), 3);
			FrameworkUnitTestAssertion.AssertEqual(intInputResultValue, intInputValue);
			FrameworkUnitTestAssertion.AssertEqual(stringInputResultValue, stringInputValue);
			FrameworkUnitTestAssertion.AssertEqual(dateTimeInputResultValue, dateTimeInputValue);
		}
	}
}
