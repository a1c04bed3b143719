/*
 * Declares the behavior for a check-in gate flow. The flow takes project and branch names, may use
 * only synchronous steps, and ends in either Allowed or Not Allowed, the latter carrying a string
 * message. When the behavior is assigned, the flow's start and end steps are brought into line
 * with those two outcomes before the base behavior runs.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using System.Linq;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.ServiceLayer.Services.DesignerRepository.Actions
{
	public class BeforeCheckinFlowBehavior : DefaultFlowBehavior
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
				return "Before Checkin Handler Flow";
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
			return "Repository Users Only: This flow runs after a project has been checked into the repository. It allows for automation of deployments, testing, or enforcement of business best practices.";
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
			// A start step is added at (100, 100) only when the flow has none.
			FlowStep[] steps = f.GetStepsOfType(typeof(StartStep));
			if (steps == null || steps.Length == 0)
			{
				f.AddStep(new FlowStep(new StartStep()) { X = 100, Y = 100 });
			}

			//Clean up any old outcomes and add any missing outcomes
			FlowStep[] endSteps = f.GetStepsOfType(typeof(EndStep));
			// If the lookup returns null, no end steps are removed or added.
			if (endSteps != null)
			{
				// Removes every end step whose outcome is neither Allowed nor Not Allowed. The
				// checks below read the same original array, which still holds removed steps, but
				// those never match either name, so the outcome is unaffected.
				foreach (FlowStep endFlowStep in endSteps.Where(s => ((s.WrappedStep as EndStep).OutcomeName != ALLOWED_OUTCOME) && (s.WrappedStep as EndStep).OutcomeName != NOT_ALLOWED_OUTCOME))
				{
					f.RemoveStep(endFlowStep);
				}
				if (!endSteps.Any(s => (s.WrappedStep as EndStep).OutcomeName == ALLOWED_OUTCOME))
				{
					f.AddStep(new FlowStep(new EndStep(ALLOWED_OUTCOME)) { Name = ALLOWED_OUTCOME, X = 500, Y = 100 });
				}
				if (!endSteps.Any(s => (s.WrappedStep as EndStep).OutcomeName == NOT_ALLOWED_OUTCOME))
				{
					// The added Not Allowed end step declares Message as its one string input and
					// sits below Allowed at (500, 200).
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
