using RalroRel.Controllers;
using RalroRel.Helpers;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.ServiceModel;

namespace RalroRel.Security
{
    public class InvalidUserSessionExceptionFilter : IExceptionFilter
    {
        private readonly IHttpContextAccessor contextAccessor;
        private Log log = new Log(typeof(InvalidUserSessionExceptionFilter));       

        public InvalidUserSessionExceptionFilter(IHttpContextAccessor contextAccessor)
        {
            this.contextAccessor = contextAccessor;
        }

        public void OnException(ExceptionContext context)
        {
            // Only framework faults are handled here. Other exceptions pass through untouched.
            if (context.Exception is FaultException<FrameworkFault> frameworkFault)
            {
                this.OnFrameworkFault(context, frameworkFault);
            }
        }

        public void OnFrameworkFault(ExceptionContext filterContext, FaultException<FrameworkFault> frameworkFault)
        {
            if (frameworkFault.Detail.ErrorCode == 30110) // change expired password fault code
                log.Debug("Must Change Password, we are signing it out: {0}", frameworkFault.Detail.ToString());
            if (frameworkFault.Detail.ErrorCode == 30003) // invalid session fault code
                log.Debug("Invalid Session, we are signing it out: {0}", frameworkFault.Detail.ToString());
            if (frameworkFault.Detail.ErrorCode == 30000) // null user context fault code
                log.Debug("Null User Context, we are signing it out: {0}", frameworkFault.Detail.ToString());

            // Only the expired-password, invalid-session and null-context codes end the session.
            // Other fault codes are left unhandled for later filters.
            if (frameworkFault.Detail.ErrorCode == 30110 || frameworkFault.Detail.ErrorCode == 30003 || frameworkFault.Detail.ErrorCode == 30000)
            {
                // The exception is marked handled before responding so MVC does not also produce
                // an error result.
                filterContext.ExceptionHandled = true;
                // Ajax callers get the account controller's unauthorized handling instead of a
                // redirect that a script would follow silently. Page requests go to the logout
                // route under the app's virtual path.
                if (contextAccessor.HttpContext.Request.IsAjaxRequest())
                    contextAccessor.HttpContext.RequestServices.GetRequiredService<AccountController>().OnUnAuthorizedUserException();
                else
                    contextAccessor.HttpContext.Response.Redirect(contextAccessor.HttpContext.Request.GetVirtualPath() + "/Account/Logout");
            }
        }
    }
}
