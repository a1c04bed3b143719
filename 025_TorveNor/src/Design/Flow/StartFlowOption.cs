/*
 * Sets whether a flow starts after a prompt or automatically.
 */
namespace TorveNor.Design.Flow
{
	public enum StartFlowOption
	{
		Prompt,
		Automatically
	}
}
