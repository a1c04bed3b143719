/*
 * Whether a flow runs in the background or within a session.
 */
namespace TorveNor.Design.Flow
{
	public enum FlowRunningMode
	{
		InBackground,
		InSession
	}
}
