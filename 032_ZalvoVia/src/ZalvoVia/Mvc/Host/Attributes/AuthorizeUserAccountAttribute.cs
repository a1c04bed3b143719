/*
 * Authorization filter that passes actions marked AllowAnonymous to the base check and, for all
 * other actions, requires an authenticated user whose current account may use the portal.
 * OnAuthorization runs first and stores in HttpContext.Items whether the action allows anonymous
 * users. base.OnAuthorization then calls AuthorizeCore, which reads that flag, so the flag must be
 * set before the base call.
 */
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.ServiceLayer;
using System;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;

namespace ZalvoVia.Mvc.Host.Attributes
{
    public class AuthorizeUserAccountAttribute : AuthorizeAttribute
    {
        private Log log = new Log("AuthorizeUserAccountAttribute");
        private const string AllowAnonymousItemKey = "AuthorizeUserAccountAttribute.AllowAnonymous";

        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            // true.Equals is false when the item is missing or null, so requests without the flag
            // go through the full check.
            if (httpContext != null && true.Equals(httpContext.Items[AllowAnonymousItemKey]))
            {
                log.LogDebug(this, "Method is allowed to Anonnymous user");
                return base.AuthorizeCore(httpContext);
            }
            log.LogDebug(this, "Method is not allowed to Anonymous user");

            if (httpContext == null)
                throw new ArgumentNullException("httpContext");

            IPrincipal user = httpContext.User;

            if (!user.Identity.IsAuthenticated)
                return false;
            log.LogDebug(this, "Doint setup of ServiceClients");
            ServiceClientsAspNetHelper.Setup();

            var currentAccount = UserSpecificCache.GetCurrentAccount(null);

            // A null account is not rejected here, while an account that cannot use the portal
            // raises BusinessRuleException instead of returning false.
            if (currentAccount != null && !currentAccount.CanUsePortal)
            {
                log.LogDebug(this, "User does not have permission to use Portal");
                throw new BusinessRuleException(string.Format("User {0} does not have Permissions to Use Portal", currentAccount.EmailAddress));
            }

            return base.AuthorizeCore(httpContext);
        }

        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            log.LogDebug(this, "Checking if method is allowed to Anonymous user");
            if (filterContext == null)
            {
                throw new ArgumentNullException("filterContext");
            }
            var actionDescriptor = filterContext.ActionDescriptor;
            var allowsAnonymousType = typeof(AllowAnonymousAttribute);
            // Only attributes on the action method are checked, not those on its controller.
            if (actionDescriptor.IsDefined(allowsAnonymousType, true))
            {
                filterContext.HttpContext.Items[AllowAnonymousItemKey] = true;
            }
            else
            {
                filterContext.HttpContext.Items[AllowAnonymousItemKey] = false;
            }

            base.OnAuthorization(filterContext);
        }
    }
}
