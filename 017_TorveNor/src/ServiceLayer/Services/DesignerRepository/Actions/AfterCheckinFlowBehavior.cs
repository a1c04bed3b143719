/*
 * Declares the behavior for flows run after a check-in. Such a flow hides its inputs, sits in the
 * repository actions category, is listed in recent results and receives the project name, branch
 * name and check-in revision ID as strings.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.DesignerRepository.Actions
{
	public class AfterCheckinFlowBehavior : DefaultFlowBehavior
	{
		public const string PROJECT_INPUT = "ProjectName";
		public const string BRANCH_INPUT = "BranchName";
		public const string CHECKIN_REVISION_INPUT = "RevisionId";

		public override string Name
		{
			get
			{
				return "After Checkin Handler Flow";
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
		/// Ignores the flow and the proposed inputs and always returns these three string inputs,
		/// so callers must supply values under these constant names.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			return new DataDescription[]{
				new DataDescription(typeof(string), PROJECT_INPUT),
				new DataDescription(typeof(string), BRANCH_INPUT),
				new DataDescription(typeof(string), CHECKIN_REVISION_INPUT),
			};
		}
	}
}
