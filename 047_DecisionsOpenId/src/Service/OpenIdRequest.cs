/*
 * Keeps in-flight OpenID sign-in requests in time-bound caches keyed by their state value, so the
 * callback can find the original client and authorize state, and optionally which instance name
 * started the request.
 */
using IdentityModel.OidcClient;
using System;
using TorveNor;

namespace Decisions.OpenId.Service
{
    public class OpenIdRequest
    {
        public AuthorizeState AuthorizeState { get; set; }
        public OidcClient OidcClient { get; set; }
	}

    public static class OpenIdRequestHolder
    {
        /// <summary>
        /// Keyed by AuthorizeState.State; Register overwrites any entry with the same state.
        /// </summary>
        static TimeBoundCache<string, OpenIdRequest> pendingRequests = new TimeBoundCache<string, OpenIdRequest>(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5));
        static TimeBoundCache<string, string> instanceRequests;
        
        public static void Register(OpenIdRequest request)
        {
            pendingRequests[request.AuthorizeState.State] = request;
        }

        public static OpenIdRequest GetRequest(string state)
        {
            return pendingRequests[state];
        }
        
        public static void RegisterInstanceRequest(string instanceName, string state)
        {
            // Created on first registration; until then GetInstanceRequest returns null for every
            // state.
            if (instanceRequests == null) instanceRequests = new TimeBoundCache<string, string>(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(11));
            instanceRequests[state] = instanceName;
        }
        
        public static string GetInstanceRequest(string state)
        {
            if (instanceRequests == null) return null;
            return instanceRequests[state];
        }
    }
}
