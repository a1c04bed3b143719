/*
 * Exposes a static flow step, registered under Integration, Internal Services, AccountService,
 * that ends the current user's session. It reads the current context and rejects a missing context
 * or the system context with BusinessRuleException. It then logs out by that context's session id.
 */
using TorveNor;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.Accounts
{
    [AutoRegisterMethodsOnClass(true, "Integration", "Internal Services", "AccountService")]
    public static class AdvancedAccountSteps
    {
        public static void LogoutCurrentUser()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            if (userContext == null)
                throw new BusinessRuleException("No user context is present to logout currently.");
            if (userContext is SystemUserContext)
                throw new BusinessRuleException("Cannot logout the System User Context using this flow step / API call.");
            AccountService.Instance.LogoutBySessionId(userContext.SessionId);
        }
    }
}
