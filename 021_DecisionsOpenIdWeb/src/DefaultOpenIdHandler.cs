/*
 * Runs the OpenID Connect sign-in and sign-out flow for incoming web requests.
 * GetSessionFromRequest branches on what the request carries. With no code and no error, it
 * registers a new auth request and redirects to the provider. With an error, it redirects to a
 * retry URL or throws a descriptive exception. With a code, it exchanges the raw response for a
 * session ID. On a multi-instance server, each request's state value is recorded on the control
 * instance so the callback can be routed back to the instance that started it, and
 * HandleLogoutRequest ends local sessions and cookies before redirecting to the provider's
 * end-session URL when one is found.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Specialized;
using System.Web;
using TorveNor;
using TorveNor.ServiceLayer.Services.SSO;
using TorveNor.ServiceLayer.Services.Accounts;

namespace Decisions.OpenId.Web
{
    public class DefaultOpenIdHandler : ISSOHandler
	{
        private Log log = new Log(typeof(DefaultOpenIdHandler));

        public SSOSessionLoginResult GetSessionFromRequest(HttpRequest request)
		{
    	    try
    	    {
    	    	// Returns null without reading the request when the service reports OpenID
    	    	// disabled for the local machine context.
    	    	if (!ServicesHolder.OpenIdSsoService.IsOpenIdEnabled(ServicesHolder.LocalUserContext))
    	    	{
                    log.Warn("OpenId SSO is not enabled");
    	    		return null;
    	    	}
                // Check for response code
                string code = request.Form["code"] ?? request.QueryString["code"];
                // No code means either a fresh visit that must start a login or a provider
                // callback reporting an error.
                if (code == null)
                {
                    // If there is an error, handle that first
                    string error = request.Form["error"] ?? request.QueryString["error"];
                    if (error != null)
                    {
                        // The raw post body, not the parsed fields, is what the service inspects
                        // to resolve the instance and retry URL.
                        string postBody = GetPostBody(request);
                        // The owning instance is looked up on the control instance, and the client
                        // then switches to that instance so the retry URL is produced there.
                        if (ServicesHolder.IsMultiInstances())
                        {
                            MultiInstanceHelper.ConnectToControlInstance();
                            string errorInstanceName = ServicesHolder.OpenIdSsoService.GetInstanceNameFromAuthResponse(ServicesHolder.LocalUserContext, postBody);
                            MultiInstanceHelper.ConnectToInstance(errorInstanceName);
                        }
                        string requestRetryUrl = ServicesHolder.OpenIdSsoService.GetRetryUrlFromAuthError(ServicesHolder.LocalUserContext, postBody);
                        if (requestRetryUrl != null)
                        {
                            // A retry carries its own state, so it is registered on the control
                            // instance like a fresh request; the current instance name is read
                            // before switching away.
                            if (ServicesHolder.IsMultiInstances())
                            {
                                // Register the retried request
                                string retryInstanceName = ZalvoVia.Host.Code.ServiceClientsAspNetHelper.GetCurrentInstanceName();
                                string retryState = GetStateFromUrl(requestRetryUrl);
                                MultiInstanceHelper.ConnectToControlInstance();
                                ServicesHolder.OpenIdSsoService.RegisterInstanceAuthRequest(ServicesHolder.LocalUserContext, retryInstanceName, retryState);
                                MultiInstanceHelper.ConnectToInstance(retryInstanceName);
                            }
                            // Response.Redirect ends the response by throwing
                            // ThreadAbortException, which the dedicated catch below keeps out of
                            // the error log.
                            HttpContext.Current.Response.Redirect(requestRetryUrl);
                        }
                        else
                        {
                            string errorMessage = "OpenID SSO login error: " + error;
                            string errorDescription = request.Form["error_description"] ?? request.QueryString["error_description"];
                            string errorUri = request.Form["error_uri"] ?? request.QueryString["error_uri"];
                            if (!string.IsNullOrEmpty(errorDescription)) errorMessage += "  -  Description: " + errorDescription;
                            if (!string.IsNullOrEmpty(errorUri)) errorMessage += "  -  More information: " + errorUri;
                            // For error=access_denied with a description, the message reads
                            // "OpenID SSO login error: access_denied  -  Description: ..."; the
                            // general catch logs and rethrows it.
                            throw new Exception(errorMessage);
                        }
                    }
                    else
                    {
                        log.Debug("No code found, registering new OpenID auth request.");
                        // The returned URL must carry a state query parameter, which
                        // GetStateFromUrl extracts to key the multi-instance registration.
                        string redirectUrl = ServicesHolder.OpenIdSsoService.RegisterNewAuthRequest(ServicesHolder.LocalUserContext);
                        if (ServicesHolder.IsMultiInstances())
                        {
                            // The instance name is captured while still connected here, before
                            // ConnectToControlInstance changes the client.
                            string instanceName = ZalvoVia.Host.Code.ServiceClientsAspNetHelper.GetCurrentInstanceName();
                            string state = GetStateFromUrl(redirectUrl);
                            MultiInstanceHelper.ConnectToControlInstance();
                            ServicesHolder.OpenIdSsoService.RegisterInstanceAuthRequest(ServicesHolder.LocalUserContext, instanceName, state);
                            MultiInstanceHelper.ConnectToInstance(instanceName);
                        }
                        HttpContext.Current.Response.Redirect(redirectUrl);
                    }
                }
                else
                {
                    log.Debug("Code found, checking for matching OpenID request.");
                    // A posted code means the whole body is forwarded; otherwise the query string
                    // without its leading '?' is used, e.g. "code=abc&state=xyz".
                    string responseQuery = request.Form["code"] != null ? GetPostBody(request) : request.Url.Query.TrimStart('?');
                    string instanceName = null;
                    // On a single-instance server instanceName stays null, and the result carries
                    // it unchanged.
                    if (ServicesHolder.IsMultiInstances())
                    {
                        MultiInstanceHelper.ConnectToControlInstance();
                        instanceName = ServicesHolder.OpenIdSsoService.GetInstanceNameFromAuthResponse(ServicesHolder.LocalUserContext, responseQuery);
                        MultiInstanceHelper.ConnectToInstance(instanceName);
                    }
                    string session = ServicesHolder.OpenIdSsoService.GetSessionFromAuthResponse(ServicesHolder.LocalUserContext, responseQuery);
                    // A null or empty session is treated as a failed login and goes through the
                    // logging catch.
                    if (string.IsNullOrEmpty(session)) throw new Exception("Unknown error while logging in");
                    return new SSOSessionLoginResult
                    {
                        SessionId = session,
                        InstanceName = instanceName
                    };
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // This is intentional, when using a Response.Redirect
            }
            catch (Exception e)
			{
                log.Error(e, "Error during OpenID sign on");
                // A bare throw keeps the original stack trace for the caller.
                throw;
			}
            // Reached only when a redirect path completes without producing a session.
            return null;
        }

        private string GetPostBody(HttpRequest request)
        {
            // Reads the whole body with the request's declared encoding; disposing the reader also
            // disposes the input stream.
            using (Stream stream = request.InputStream)
            {
                using (StreamReader reader = new StreamReader(stream, request.ContentEncoding))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Gets the state query parameter value from a URL.
        /// Used for registering with other instances.
        /// </summary>
        /// <param name="url">The URL with a state parameter</param>
        /// <returns>The state parameter value</returns>
        private string GetStateFromUrl(string url)
        {
            // UriBuilder's Query keeps a leading '?', which ParseQueryString skips; for
            // "...?client_id=a&state=xyz" this returns "xyz", and null when no state is present.
            UriBuilder uri = new UriBuilder(url);
            NameValueCollection queryParams = HttpUtility.ParseQueryString(uri.Query);
            return queryParams["state"];
        }

        /// <summary>
        ///  This function handles a log out request.
        /// This function should be called from a try/catch as it can send an exception, including
        /// a ThreadAbortException.
        /// </summary>
        /// <param name="request">The http request from the client.</param>
        /// <returns>True, as the logout request has been handled.</returns>
        public bool HandleLogoutRequest(HttpRequest request)
        {
            string decisionsSessionID = null;
            string originalSessionId = null;
            
            // The session cookie takes precedence over a SessionID query parameter.
            HttpCookie decisionsCookie = request.Cookies["DecisionsSessionID"];
            if (decisionsCookie != null)
            {
                decisionsSessionID = decisionsCookie.Value;
            }
            else
            {
                decisionsSessionID = request.QueryString["SessionID"];
            }

            // If impersonating, get the actual session ID from the impersonation cookie.
            string impersonationCookieValue = request.Cookies["ImpersonationKey"]?.Value;
            if (impersonationCookieValue != null)
            {
                // If impersonating, extract the signed-in user's session ID from the cookie.
                string[] parts = impersonationCookieValue.Split(new string[] { "--" }, StringSplitOptions.None);
                // Only a three-part value such as "sess--x--y" is used, taking its first part; any
                // other shape falls back to the current session below.
                if (parts.Length == 3)
                {
                    originalSessionId = parts[0];
                }
                else
                {
                    log.Warn("Impersonation session could not be used to log out");
                }
            }
            if (originalSessionId == null)
            {
                originalSessionId = decisionsSessionID;
            }

            // Get the end_session_endpoint (logout URL).
            string logoutRedirectUrl = null;
            // The end-session URL is looked up with the signed-in user's own session rather than
            // an impersonated one, and only when some session ID was found.
            if (!string.IsNullOrEmpty(originalSessionId))
            {
                logoutRedirectUrl = ServicesHolder.OpenIdSsoService.GetEndSessionEndpointUrl
                    (ServicesHolder.LocalUserContext, originalSessionId);
            }

            // Only the current, possibly impersonated, session is logged out here.
            if (!string.IsNullOrEmpty(decisionsSessionID))
            {
                // Destroy the session in DF.
                AccountServiceClient asc = new AccountServiceClient();
                asc.Logout(new TorveNor.ServiceLayer.Utilities.SessionUserContext() { SessionValue = decisionsSessionID });
            }

            // Expire all cookies.
            string[] cookies = request.Cookies.AllKeys;
            foreach (string cookieName in cookies)
                request.Cookies[cookieName].Expires = DateTime.Now.AddDays(-1);
            // In case we are using built in forms authentication.
            System.Web.Security.FormsAuthentication.SignOut();
            // Remove the session in .NET.
            if (HttpContext.Current.Session != null) HttpContext.Current.Session.Abandon();
            // End any impersonation.
            HttpContext.Current.Response.Cookies.Add(new HttpCookie("ImpersonationKey", null));

            // With no session or no end-session URL there is no redirect, and the method still
            // returns true.
            if (logoutRedirectUrl != null)
                HttpContext.Current.Response.Redirect(logoutRedirectUrl);

            return true;
        }
	}
}
