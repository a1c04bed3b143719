/*
 * Holds in-progress OpenID logins in two time-bound caches keyed by the authorization state
 * string. One cache maps state to the request with its authorize state and OIDC client. The other
 * maps state to an instance name and is created lazily on first registration; until then, lookups
 * return null.
 */
using TorveNor;
using IdentityModel.OidcClient;
using System;

namespace Decisions.OpenId.Service
{
    public static class OpenIdRequestHolder
    {
        private static TimeBoundCache<string, OpenIdRequest> pendingRequests = new TimeBoundCache<string, OpenIdRequest>(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5));
        public static void Register(OpenIdRequest request)
        {
            // The key comes from the request's own AuthorizeState.State, so GetRequest with that
            // string finds it. Registering the same state again overwrites the entry.
            pendingRequests[request.AuthorizeState.State] = request;
        }
        public static OpenIdRequest GetRequest(string state)
        {
            return pendingRequests[state];
        }

        private static TimeBoundCache<string, string> instanceRequests;
        public static void RegisterInstanceRequest(string instanceName, string state)
        {
            if (instanceRequests == null)
                instanceRequests = new TimeBoundCache<string, string>(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(11));
            instanceRequests[state] = instanceName;
        }
        public static string GetInstanceRequest(string state)
        {
            return instanceRequests == null ? null : instanceRequests[state];
        }

    }
    public class OpenIdRequest
    {
        public AuthorizeState AuthorizeState { get; set; }
        public OidcClient OidcClient { get; set; }
    }
}
