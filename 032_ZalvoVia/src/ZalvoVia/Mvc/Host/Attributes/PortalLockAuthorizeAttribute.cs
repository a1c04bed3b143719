/*
 * Authorization filter that rejects unauthenticated users. When session state is available, it
 * also rejects users for whom the lock service reports the portal locked for the current session.
 * Every other request falls through to the base check.
 */
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.ServiceLayer;
using System;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Attributes
{
    public class PortalLockAuthorizeAttribute : AuthorizeAttribute
    {
        private Log log = new Log("PortalLockAuthorizeAttribute");

        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            log.LogDebug(this, "Checking if portal is locked");
            if (httpContext == null)
                throw new ArgumentNullException("httpContext");

            IPrincipal user = httpContext.User;

            if (!user.Identity.IsAuthenticated)
            {
                log.LogDebug(this, "User is not authenticated");
                return false;
            }

            // The lock is checked only if the request has a session and its handler requires
            // session state; otherwise only the base check decides.
            if (httpContext.Session != null && httpContext.Handler is System.Web.SessionState.IRequiresSessionState)
            {
                ServiceClientsAspNetHelper.Setup();
                var context = UserContextHolder.GetCurrent();
                bool isLocked = ServiceHolder.LockUtilsService.IsPortalLocked(context, httpContext.Session.SessionID);
                if (isLocked)
                {
                    log.LogDebug(this, "Portal is locked for the current user");
                    return false;
                }
            }

            return base.AuthorizeCore(httpContext);
        }
    }
}
