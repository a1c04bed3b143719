/*
 * Verifies that starting a flow whose form step is assigned creates one current assignment. That
 * assignment has already run its start flow and scheduled its auto-complete check. Two flows are
 * built in memory and saved through Save: a start flow that passes through
 * RecordAssignmentStartStep, and a flow whose form step names that start flow and a ten-minute
 * auto-complete span. The step's static Runs counter is the only channel from the engine back to
 * the test, so it is reset just before the flow starts.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class FormAssignmentEscalationTests
	{
		private readonly ServerFixture server;

		public FormAssignmentEscalationTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The assignment a form step makes carries the form escalation handler: being current
		/// as it is saved, the step's start flow runs at once, and its first auto-complete check
		/// is one check span ahead.
		/// </summary>
		[Fact]
		public void TheStepsAssignmentRunsItsStartFlowAndWaitsForItsAutoCompleteCheck()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				Flow startFlow = new Flow("Assignment Start");
				FlowStep start = new FlowStep(new StartStep());
				FlowStep record = new FlowStep(new RecordAssignmentStartStep()) { Name = "Record" };
				FlowStep end = new FlowStep(new EndStep { OutcomeName = "Done" });
				startFlow.AddStep(start);
				startFlow.AddStep(record);
				startFlow.AddStep(end);
				// Each connection names its source step's outcome: "done" for the start step and
				// "Done" as RecordAssignmentStartStep declares it.
				startFlow.AddStepConnection(start, "done", 0, record, 0);
				startFlow.AddStepConnection(record, "Done", 0, end, 0);
				string startFlowId = Save(system, startFlow);

				string formId = ConfigurationStorageService.Instance.CreateForm(system, "COMPONENTS FOLDER", "Assigned Form " + Guid.NewGuid());
				Flow flow = new Flow("Assigned Form");
				FlowStep flowStart = new FlowStep(new StartStep());
				// StartFlowToRunId ties this form step to the counting flow saved above; the
				// ten-minute AutoCompleteTimeSpan is what the NextCheckTime range below is
				// measured against.
				FlowStep form = new FlowStep(new FormWrapperStep { RegistrationId = formId, FormAssignmentType = FormAssignmentType.Assigned, StartFlowToRunId = startFlowId, AutoComplete = true, AutoCompleteTimeSpan = TimeSpan.FromMinutes(10) }) { Name = "Form" };
				flow.AddStep(flowStart);
				flow.AddStep(form);
				flow.AddStepConnection(flowStart, "done", 0, form, 0);
				string flowId = Save(system, flow);

				string flowTrackingId = SequentialGuid.NewGuid().ToString();
				RecordAssignmentStartStep.Runs = 0;
				// Runs the flow under a known tracking id so the assignment it creates can be
				// found by that id afterwards.
				FlowEngine.Start(FlowEngine.LoadFlowByID(flowId, false, true, false), new FlowStateData(), false, flowTrackingId);
				// Assert.Single also fails if the form step made no assignment or more than one.
				Assignment assignment = Assert.Single(new ORM<Assignment>().Fetch(new FieldWhereCondition("flow_tracking_id", QueryMatchType.Equals, flowTrackingId)));
				try
				{
					Assert.Equal(1, RecordAssignmentStartStep.Runs);
					Assert.Equal("Current", assignment.State);
					Assert.NotNull(assignment.NextCheckTime);
					// With a ten-minute span the next check lies about ten minutes from now. The
					// range 9 to 10.1 allows for time passing between the save and this line: a
					// check saved 30 seconds ago reads 9.5.
					Assert.InRange((assignment.NextCheckTime.Value - DateUtilities.Now()).TotalMinutes, 9, 10.1);
				}
				finally
				{
					// Removes the assignment even if an assertion failed, so no current assignment
					// is left on the shared server.
					AssignmentService.Instance.Delete(system, assignment.AssignmentId);
				}
			}
		}

		/// <summary>
		/// Registers an empty flow element under a new id in the components folder, then stores the
		/// serialized flow as its configuration data. It returns the id that LoadFlowByID and
		/// StartFlowToRunId refer to.
		/// </summary>
		private static string Save(SystemUserContext system, Flow flow)
		{
			string flowId = ConfigurationStorageService.Instance.CreateFlowWithId(system, SequentialGuid.NewGuid().ToString(), "COMPONENTS FOLDER", flow.Name);
			ConfigurationStorageService.Instance.SaveWithConfigurationData(system, ConfigurationStorageService.GetInternal(system, flowId), ObjectGraphSerializer.Serialize(flow));
			return flowId;
		}
	}

	/// <summary>
	/// Counts the runs of the flow it is in.
	/// </summary>
	[Writable]
	public class RecordAssignmentStartStep : ISyncStep
	{
		/// <summary>
		/// Static so the test can read it without a handle on the step instance the engine runs; it
		/// is shared by every run in the process, which is why the test resets it first.
		/// </summary>
		public static int Runs;

		public OutcomeScenarioData[] OutcomeScenarios
		{
			// The single outcome "Done" is the one the start flow's connection to its end step
			// names.
			get { return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") }; }
		}

		public ResultData Run(StepStartData data)
		{
			Runs++;
			return new ResultData("Done");
		}
	}
}
