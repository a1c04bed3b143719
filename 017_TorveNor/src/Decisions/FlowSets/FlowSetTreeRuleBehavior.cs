/*
 * Matrix behavior that marks each assigned matrix as a Tree after the base assignment has run.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Edit;


namespace Decisions.FlowSets
{
	public class FlowSetTreeRuleBehavior : FlowSetMatrixRuleBehavior
	{

		public override void OnBehaviorAssigned(MatrixRule matrix)
		{
			base.OnBehaviorAssigned(matrix);
			matrix.MatrixRuleType = MatrixRuleType.Tree;
		}

	}
}
