/*
 * Gives the AbstractUserContext of the current request's authenticated DecisionsIdentity, or null
 * when there is no request or the user is not authenticated. When session state is available, it
 * first stamps the context with a client event session ID. That ID is kept in the session, so
 * every request in one session carries the same value.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using System.Web;

namespace ZalvoVia.Security
{
    public static class UserContextHolder
    {
        public const string CLIENT_EVENT_SESSION_ID = "ContextClientSessionID";

        public static AbstractUserContext GetCurrentUserContext()
        {
            if (HttpContext.Current != null && HttpContext.Current.User != null && HttpContext.Current.User.Identity.IsAuthenticated)
            {
                // Assumes an authenticated user is a DecisionsPrincipal with a DecisionsIdentity.
                // Any other type makes the cast throw InvalidCastException.
                DecisionsIdentity id = (DecisionsIdentity)((DecisionsPrincipal)HttpContext.Current.User).Identity;
                if (id.UserContext != null && HttpContext.Current.Session != null)
                {
                    // having a session returns more deterministic behavior and events communication with session
                    string sessionId = HttpContext.Current.Session[CLIENT_EVENT_SESSION_ID] as string;
                    // The first request in a session creates a GUID and stores it, and later
                    // requests in that session reuse it.
                    if (String.IsNullOrEmpty(sessionId))
                    {
                        sessionId = Guid.NewGuid().ToString();
                        HttpContext.Current.Session[CLIENT_EVENT_SESSION_ID] = sessionId;
                    }

                    // This changes the context object held by the identity, so later readers of
                    // id.UserContext see the same ID.
                    id.UserContext.ClientEventSessionId = sessionId;
                }
                return id.UserContext;
            }
            return null;
        }
    }
}
