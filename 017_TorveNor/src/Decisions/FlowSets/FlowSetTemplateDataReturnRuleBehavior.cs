/*
 * Template data-return behavior that syncs outputs with the folder's data right after the base
 * setup, and lets users edit rule input data.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace Decisions.FlowSets
{
	public class FlowSetTemplateDataReturnRuleBehavior : FlowSetTemplateLogicalRuleBehavior
	{
		#region Basic Behavior

		public override void OnBehaviorAssigned(Rule r)
		{
			base.OnBehaviorAssigned(r);
            SyncRuleOutputs(r);
		}


		public override bool AllowUserToEditRuleInputData => true;

        #endregion
	}
}
