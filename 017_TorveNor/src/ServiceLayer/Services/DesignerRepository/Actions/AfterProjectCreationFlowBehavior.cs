/*
 * Declares the behavior for flows run after project creation. These flows hide their inputs,
 * belong to the repository actions category and appear in recent results.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.DesignerRepository.Actions
{
	public class AfterProjectCreationFlowBehavior : DefaultFlowBehavior
	{
		public const string PROJECT_INPUT = "ProjectName";
		public const string BRANCH_INPUT = "BranchName";

		public override string Name
		{
			get
			{
				return "After Project Creation Handler Flow";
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

		/// <summary>
		/// Ignores the given flow and inputs and always declares only the project and branch names
		/// as strings; unlike the check-in variant there is no revision input.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			return new DataDescription[]{
				new DataDescription(typeof(string), PROJECT_INPUT),
				new DataDescription(typeof(string), BRANCH_INPUT)
			};
		}
	}
}
