using System;
using RalroRel.Middlewares;
using RalroRel.Security;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;

namespace RalroRel.Helpers
{
    /// <summary>
    /// Gives the Decisions User Context of the current request. The context comes from the
    /// DecisionsIdentity that SetUserContext puts on the request (an impersonation context included),
    /// else from the UserContextHolder of the current flow of execution.
    /// </summary>
    public class ContextHolder
    {
        public const string IMPERSONATION_CONTEXT = "IMPERSONATION_CONTEXT";
        public const string CONTEXT_DISPLAY_TYPE = "ContextDisplayType";

        private readonly IHttpContextAccessor contextAccessor;

        public ContextHolder(IHttpContextAccessor contextAccessor)
        {
            this.contextAccessor = contextAccessor;
        }

        /// <summary>
        /// Get the Decisions User Context for the current flow of execution
        /// </summary>
        public AbstractUserContext GetCurrentUserContext()
        {
            HttpContext httpContext = contextAccessor.HttpContext;
            AbstractUserContext context = (httpContext?.User?.Identity as DecisionsIdentity)?.UserContext;
            if (context == null)
            {
                context = UserContextHolder.GetCurrent();
            }

            if (context == null || httpContext == null)
            {
                return context;
            }

            context.BrowserUserAgent = httpContext.Request.Headers["User-Agent"];

            // pick up the client event session id sent by the client
            string headerVal = httpContext.Request.Headers[AuthenticateRequestMiddleware.JS_CLIENT_EVENT_SESSION_ID];
            if (!string.IsNullOrWhiteSpace(headerVal))
            {
                context.ClientEventSessionId = headerVal;
            }

            // The query string wins over the cookie that SetForceModeParameterRule keeps.
            string displayTypeString = httpContext.Request.Query[CONTEXT_DISPLAY_TYPE];
            if (string.IsNullOrEmpty(displayTypeString))
            {
                displayTypeString = httpContext.Request.Cookies[CONTEXT_DISPLAY_TYPE];
            }

            if (!string.IsNullOrEmpty(displayTypeString))
            {
                // A value that fails to parse still overwrites DisplayType with the type's default.
                DisplayType tempDisplayType;
                Enum.TryParse(displayTypeString, out tempDisplayType);
                context.DisplayType = tempDisplayType;
            }
            else if (context.DisplayType == DisplayType.Unknown)
            {
                //we always need to set the display type.
                context.DisplayType = DisplayType.Html;
            }

            // A Force-Studio header (AuthenticateRequestMiddleware turns the ForceStudio query key into
            // one) decides the studio portal. Convert.ToBoolean throws on a value other than true or false.
            string forceStudioHeader = httpContext.Request.Headers["Force-Studio"];
            if (!string.IsNullOrWhiteSpace(forceStudioHeader))
            {
                context.StudioPortal = Convert.ToBoolean(forceStudioHeader);
            }

            return context;
        }

        /// <summary>
        /// True when the current user works in the studio portal.
        /// </summary>
        public bool IsStudioPortal()
        {
            AbstractUserContext context = GetCurrentUserContext();
            return context != null && context.StudioPortal;
        }

        /// <summary>
        /// The email of the signed-in account: the name claim set at sign in, else the account of the
        /// current user context. Null when there is no user.
        /// </summary>
        public string GetCurrentAccountEmail()
        {
            string email = contextAccessor.HttpContext.GetCurrentUserName();
            if (string.IsNullOrEmpty(email))
            {
                email = GetCurrentUserContext()?.GetAccount()?.EmailAddress;
            }
            return email;
        }
    }
}
