/*
 * Tags every request with a client event session id and, for requests whose user carries a
 * SessionId claim, copies that id into a cookie and lets a ForceStudio query value stand in for a
 * missing Force-Studio header. Values it creates are added to the request headers, so later
 * middleware and handlers read them as if the client had sent them. They are also added to the
 * response headers, so the client can send them back. All of this happens before the next delegate
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using RalroRel.Helpers;

namespace RalroRel.Middlewares
{
    public class AuthenticateRequestMiddleware
    {
        public const string JS_CLIENT_EVENT_SESSION_ID = "JS-Client-Event-Session-Id";
        private readonly RequestDelegate _next;

        public AuthenticateRequestMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            var clientSessionId = context.Request.Headers[JS_CLIENT_EVENT_SESSION_ID];
            // Only a missing or blank header triggers a new id: a parent of "abc" gives "abc|<new
            // guid>", and with no parent the id is just the guid.
            if (string.IsNullOrWhiteSpace(clientSessionId))
            {
                string parentClientSessionId = context.Request.Query["ParentClientEventSessionId"];
                clientSessionId = Guid.NewGuid().ToString();
                if (!string.IsNullOrEmpty(parentClientSessionId))
                    clientSessionId = $"{parentClientSessionId}|{clientSessionId}";
                ((IDictionary<string, Microsoft.Extensions.Primitives.StringValues>)context.Request.Headers).Add(JS_CLIENT_EVENT_SESSION_ID, clientSessionId);
                ((IDictionary<string, Microsoft.Extensions.Primitives.StringValues>)context.Response.Headers).Add(JS_CLIENT_EVENT_SESSION_ID, clientSessionId);
            }

            var currentUserSessionId = context.User.Claims.FirstOrDefault(a => a.Type == "SessionId")?.Value;
            if (currentUserSessionId != null)
            {
                // add {TorsanixSessionID} cookie
                context.AddCookie("TorsanixSessionID", currentUserSessionId);
                string forceStudio = context.Request.Headers["Force-Studio"];
                string forceStudioQueryKey = context.Request.Query["ForceStudio"];
                // The header wins when both are given; the query value is copied only when the
                // header is blank.
                if (string.IsNullOrWhiteSpace(forceStudio) && !string.IsNullOrWhiteSpace(forceStudioQueryKey))
                {
                    forceStudio = forceStudioQueryKey;
                    ((IDictionary<string, Microsoft.Extensions.Primitives.StringValues>)context.Request.Headers).Add("Force-Studio", forceStudio);
                    ((IDictionary<string, Microsoft.Extensions.Primitives.StringValues>)context.Response.Headers).Add("Force-Studio", forceStudio);
                }
            }
            await _next(context);
        }
    }
}
