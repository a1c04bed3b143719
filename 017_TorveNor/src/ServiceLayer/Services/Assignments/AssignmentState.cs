/*
 * Six assignment states, from Pending through Completed.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
	public enum AssignmentState
	{
		Pending,
		Current,
		Warn,
		Late,
		Escalated,
		Completed
	}
}
