/*
 * Two designer styles for a flow: flexible or constrained.
 */
namespace TorveNor.Design.Flow
{
	public enum FlowDesignStyle
	{
		Flexible,
		Constrained
	}
}
