using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using RalroRel.Helpers;
using RalroRel.Security;

namespace RalroRel.Middlewares
{
    /// <summary>
    /// Puts the Decisions User Context of a signed-in request on its identity: the authentication
    /// cookie only carries the claims that AccountUtilities.SignIn wrote, so the context is built again
    /// from them (the session id, or the impersonation context) and the request's user becomes a
    /// DecisionsPrincipal whose DecisionsIdentity holds it.
    /// </summary>
    public class SetUserContext
    {
        private readonly RequestDelegate _next;

        public SetUserContext(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            ClaimsIdentity identity = context.User?.Identity as ClaimsIdentity;
            if (identity != null && identity.IsAuthenticated && !(identity is DecisionsIdentity))
            {
                AbstractUserContext userContext = GetUserContext(identity);
                if (userContext != null)
                {
                    context.User = new DecisionsPrincipal(new DecisionsIdentity(identity.Claims, identity.AuthenticationType, userContext));
                }
            }
            await _next(context);
        }

        /// <summary>
        /// Null when the claims hold neither an impersonation context nor a session id.
        /// </summary>
        private static AbstractUserContext GetUserContext(ClaimsIdentity identity)
        {
            string sessionId = identity.Claims.FirstOrDefault(c => c.Type == "SessionId")?.Value;
            string impersonation = identity.Claims.FirstOrDefault(c => c.Type == ContextHolder.IMPERSONATION_CONTEXT)?.Value;

            if (!string.IsNullOrEmpty(impersonation))
            {
                // The claim is the impersonation context as JSON; its real user context is the
                // session of the user who started the impersonation.
                JObject data = JObject.Parse(impersonation);
                ImpersonateUserContext impersonateUserContext = new ImpersonateUserContext(
                    data["Type"]?.ToObject<UserIdentifierType>() ?? UserIdentifierType.AccountID,
                    (string)data["Identifier"],
                    new SessionUserContext { SessionValue = (string)data["RealUserContext"]?["SessionValue"] });
                impersonateUserContext.ClientEventSessionId = (string)data["ClientEventSessionId"];
                impersonateUserContext.DisplayType = data["DisplayType"]?.ToObject<DisplayType>() ?? DisplayType.Unknown;
                impersonateUserContext.SessionId = sessionId;
                return impersonateUserContext;
            }

            if (string.IsNullOrEmpty(sessionId))
            {
                return null;
            }
            return new SessionUserContext { SessionValue = sessionId };
        }
    }
}
