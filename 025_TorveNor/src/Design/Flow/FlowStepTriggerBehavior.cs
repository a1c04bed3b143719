/*
 * What a step trigger does: nothing, store, or run a flow.
 */
namespace TorveNor.Design.Flow
{
	public enum FlowStepTriggerBehavior
	{
		None,
		Store,
		RunFlow
	}
}
