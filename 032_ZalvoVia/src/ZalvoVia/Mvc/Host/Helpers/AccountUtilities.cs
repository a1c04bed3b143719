/*
 * Turns an incoming user context into a session context. Credential, guest and impersonation
 * contexts are logged in through the account service along with the request's host address. Any
 * other context is cast directly to SessionUserContext. If the failure message says no account was
 * found for the user id, the user is signed out and redirected to the login page; any other
 * failure propagates.
 */
using System;
using System.Linq;
using System.Web;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.Web.Security;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public class AccountUtilities
    {

        public static SessionUserContext GetSessionValueForUserContext(AbstractUserContext userContext) 
        {
            try 
            {
                AccountServiceClient accountService = ServiceHolder.AccountService;
                SessionUserContext user = null;
                if (userContext is PasswordCredentialsUserContext || userContext is GuestUserContext || userContext is ImpersonateUserContext)
                {
                    user = accountService.LoginUserWithIP(userContext, System.Web.HttpContext.Current.Request?.UserHostAddress);
                }
                else
                {
                    // Any other context type must already be a SessionUserContext; otherwise the
                    // cast throws, and since that message does not match below, it is rethrown.
                    user = (SessionUserContext)userContext;
                }

                return user;
            }
            catch (Exception e)
            {
                // If no account is found, sign the user out and redirect them to the login page.
                if (e.Message.ToLower().Contains("no account was found with userid"))
                {
                    FormsAuthentication.SignOut();
                    FormsAuthentication.RedirectToLoginPage();
                }
                else
                {
                    throw;
                }
            }
            // Reached only after the sign-out and redirect branch, so callers must be ready for a
            // null result.
            return null;
            
        }
        
    }
}
