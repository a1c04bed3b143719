/*
 * Declares the behavior for a gate flow run before project creation, with project and branch names
 * as inputs and synchronous steps only. It ends in Allowed or in Not Allowed with a string
 * message. Assigning the behavior repairs the flow's start and end steps to match those outcomes,
 * then calls the base behavior.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using System.Linq;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.ServiceLayer.Services.DesignerRepository.Actions
{
	public class BeforeProjectCreationFlowBehavior : DefaultFlowBehavior
	{
		public const string PROJECT_INPUT = "ProjectName";
		public const string BRANCH_INPUT = "BranchName";

		public const string ALLOWED_OUTCOME = "Allowed";
		public const string NOT_ALLOWED_OUTCOME = "Not Allowed";
		public const string NOT_ALLOWED_MESSAGE_OUTPUT = "Message";

		public override string Name
		{
			get
			{
				return "Before Project Creation Handler Flow";
			}
		}



		public override bool ShowFlowInputs
		{
			get
			{
				return false;
			}
		}

		public override bool IncludeInRecentResults
		{
			get
			{
				return true;
			}
		}

		public override string Category => "Repository Actions";

		public override string GetDescription()
		{
			return "Repository Users Only: This flow runs after a project has been checked into the repository.  It allows for automation of deployments, testing, or enforcement of business best practices.";
		}


		public override bool OnlySyncSteps => true;

		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			return new DataDescription[]{
				new DataDescription(typeof(string), PROJECT_INPUT),
				new DataDescription(typeof(string), BRANCH_INPUT)
			};
		}

		public override OutcomeScenarioData[] GetDefaultOutputs(Flow f)
		{
			return new OutcomeScenarioData[]{
				new OutcomeScenarioData(ALLOWED_OUTCOME),
				new OutcomeScenarioData(NOT_ALLOWED_OUTCOME, new DataDescription(typeof(string), NOT_ALLOWED_MESSAGE_OUTPUT))
			};
		}

		public override void OnBehaviorAssigned(Flow f)
		{
			FlowStep[] steps = f.GetStepsOfType(typeof(StartStep));
			if (steps == null || steps.Length == 0)
			{
				// Adds a start step at (100, 100) only when the flow has none.
				f.AddStep(new FlowStep(new StartStep()) { X = 100, Y = 100 });
			}

			//Clean up any old outcomes and add any missing outcomes
			FlowStep[] endSteps = f.GetStepsOfType(typeof(EndStep));
			// A null lookup skips all end-step cleanup and creation.
			if (endSteps != null)
			{
				// End steps with any outcome name other than the two allowed ones are removed. The
				// existence checks below use the original array, but removed steps never match
				// those names, so no duplicates arise.
				foreach (FlowStep endFlowStep in endSteps.Where(s => ((s.WrappedStep as EndStep).OutcomeName != ALLOWED_OUTCOME) && (s.WrappedStep as EndStep).OutcomeName != NOT_ALLOWED_OUTCOME))
				{
					f.RemoveStep(endFlowStep);
				}
				if (!endSteps.Any(s => (s.WrappedStep as EndStep).OutcomeName == ALLOWED_OUTCOME))
				{
					// A missing Allowed end step is added at (500, 100) with no data; a missing
					// Not Allowed step goes at (500, 200) with the Message string as input.
					f.AddStep(new FlowStep(new EndStep(ALLOWED_OUTCOME)) { Name = ALLOWED_OUTCOME, X = 500, Y = 100 });
				}
				if (!endSteps.Any(s => (s.WrappedStep as EndStep).OutcomeName == NOT_ALLOWED_OUTCOME))
				{
					f.AddStep(new FlowStep(new EndStep(NOT_ALLOWED_OUTCOME)
					{
						InputDataDefinitions = new EndStepDataDescription[] {
						new EndStepDataDescription {Name = NOT_ALLOWED_MESSAGE_OUTPUT, Type = new QuameVex(typeof(string)), IsArray = false }
					}
					})
					{ Name = NOT_ALLOWED_OUTCOME, X = 500, Y = 200 });
				}
			}
			base.OnBehaviorAssigned(f);
		}
	}
}
