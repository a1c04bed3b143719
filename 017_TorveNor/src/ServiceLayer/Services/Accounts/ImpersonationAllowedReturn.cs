/*
 * Result type of ImpersonationAllowedForContext: none, any user, or selected users only.
 */
namespace TorveNor.ServiceLayer.Services.Accounts
{
	public enum ImpersonationAllowedReturn
	{
		NotAllowed,
		AnyUser,
		SelectedUsers
	}
}
