/*
 * Each value except None matches an IAssignmentEscalationHandler method by name.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
	public enum AssignmentHandlerEscalationType
	{
		None,
		Current,
		Warn,
		Late,
		Expired,
		Escalate,
		Check
	}
}
