/*
 * Handles OpenID single sign-on for a web request pipeline by handing protocol work to
 * OpenIdSsoService.Instance. GetSsoUrl registers a new auth request and returns where to send the
 * browser. GetSessionFromRequest turns the provider's callback, either a code or an error, into a
 * platform session id. GetLogoutUrl and HandleLogoutRequest end the platform session and hand back
 * the provider's end-session URL. Each service call passes one shared system user context. The
 * file also defines a name/value pair for token contents and a flow behavior declaring the inputs
 * an OpenID login flow receives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using System.Linq;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.SSO;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

using IdentityModel;
using Decisions.OpenId.Service;
using Microsoft.AspNetCore.Http;
using System.Security.Claims;
using System.Web;
using Microsoft.IdentityModel.Tokens;

namespace Decisions.OpenId
{
    public class DefaultOpenIdHandler : ISSOHandler
    {
        /// <summary>
        /// Created on first read and then reused by every handler instance, since the backing field
        /// is static.
        /// </summary>
        internal static SystemUserContext LocalUserContext
        {
            get { return localUserContext ?? (localUserContext = new TorveNor.ServiceLayer.Utilities.SystemUserContext()); }
        }
        private static TorveNor.ServiceLayer.Utilities.SystemUserContext localUserContext;
        private Log log = new Log(typeof(DefaultOpenIdHandler));

        /// <summary>
        /// Returns null in several cases: OpenID is disabled; the request has neither code nor
        /// error; an error led to a retry redirect; or the thread was aborted. A session result
        /// comes back only when the service maps the response to a session id.
        /// </summary>
        public SSOSessionLoginResult GetSessionFromRequest(HttpContext context)
        {
            try
            {
                if (!OpenIdSsoService.Instance.IsOpenIdEnabled(LocalUserContext))
                {
                    log.Warn("OpenId SSO is not enabled");
                    return null;
                }
                // retrieve our query parameters
                if (string.IsNullOrEmpty(GetValueFromRequest(context.Request, "code")))
                {
                    string error = GetValueFromRequest(context.Request, "error");

                    if (!string.IsNullOrEmpty(error))
                    {
                        // On POST, GetValueFromRequest resets Body.Position to 0 after reading the
                        // form, so this read still sees the whole body.
                        string postBody = GetPostBody(context.Request);
                        string url = OpenIdSsoService.Instance.GetRetryUrlFromAuthError(LocalUserContext, postBody);

                        if (!string.IsNullOrEmpty(url))
                        {
                            // Passing false means a temporary redirect; the method then returns
                            // null rather than a session.
                            context.Response.Redirect(url, false);
                        }
                        else
                        {
                            string message = "OpenID SSO login error: " + error;
                            string errorDescription = GetValueFromRequest(context.Request, "error_description");
                            string errorUrl = GetValueFromRequest(context.Request, "error_uri");

                            if (!string.IsNullOrEmpty(errorDescription))
                            {
                                message = message + "  -  Description: " + errorDescription;
                            }

                            if (!string.IsNullOrEmpty(errorUrl))
                            {
                                message = message + "  -  More information: " + errorUrl;
                            }
                            // With error=access_denied and a description, the message reads
                            // "OpenID SSO login error: access_denied  -  Description: ...". The
                            // outer catch logs it and rethrows it.
                            throw new Exception(message);
                        }
                    }
                }
                else
                {
                    log.Debug("Code found, checking for matching OpenID request.");
                    string postBody = string.Empty;

                    // For GET the service gets QueryString.ToString(), which keeps the leading
                    // '?', e.g. "?code=...&state=...". A POST hands it the raw form body instead.
                    if (context.Request.Method == "GET")
                    {
                        postBody = context.Request.QueryString.ToString();
                    }
                    else
                    {
                        postBody = GetPostBody(context.Request);
                    }
                    string sessionId = OpenIdSsoService.Instance.GetSessionFromAuthResponse(LocalUserContext, postBody);
                    if (string.IsNullOrEmpty(sessionId))
                    {
                        throw new Exception("Unknown error while logging in");
                    }
                    return new SSOSessionLoginResult { SessionId = sessionId };
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                //do nothing
            }
            catch (Exception ex)
            {
                log.Error(ex, "Error during OpenID sign on");
                throw;
            }

            return null;
        }

        /// <summary>
        /// The session is read from the DecisionsSessionID cookie, with the SessionID query value
        /// as fallback. A missing query value converts to an empty string, so no logout or
        /// end-session lookup happens.
        /// </summary>
        public string GetLogoutUrl(HttpContext context)
        {
            string decisionsSessionValue = null;
            string impersonationSessionValue = null;
            HttpRequest request = context.Request;
            string sessionID = request.Cookies["DecisionsSessionID"];//get regular session value
            if (sessionID != null)
            {
                decisionsSessionValue = sessionID;
            } else
            {
                decisionsSessionValue = request.Query["SessionID"].ToString();
            }


            string impersonationSessionId = request.Cookies["ImpersonationKey"];
            if (impersonationSessionId != null)
            {
                // The cookie must split into exactly three parts on "--". For "abc--def--ghi",
                // "abc" becomes the session used for the end-session URL, and any other count logs
                // a warning.
                string[] pieces = impersonationSessionId.Split(new[] { "--" }, StringSplitOptions.None); //get impersonation session value
                if (pieces.Length == 3)
                {
                    impersonationSessionValue = pieces[0];
                } else
                {
                    log.Warn("Impersonation session could not be used to log out");
                }
            }

            // With no usable impersonation value, the end-session URL is built from the regular
            // session instead.
            if(impersonationSessionValue == null)
            {
                impersonationSessionValue = decisionsSessionValue;
            }

            string url = null;
            if(!string.IsNullOrEmpty(impersonationSessionValue))
            {
                url = OpenIdSsoService.Instance.GetEndSessionEndpointUrl(LocalUserContext, impersonationSessionValue);
            }
            
            // Only the regular session is logged out; the impersonation value serves just to look
            // up the end-session URL.
            if (!string.IsNullOrEmpty(decisionsSessionValue))
            {
                // log out
                AccountService.Instance.Logout(new SessionUserContext() { SessionValue = decisionsSessionValue });
            }

            // Writing an empty value overwrites the impersonation cookie on every logout, whether
            // or not it existed.
            context.Response.Cookies.Append("ImpersonationKey", string.Empty);
            // Callers get an empty string rather than null when there is no end-session URL.
            if (url != null)
            {
                return url;
            }
            return string.Empty;
        }

        /// <summary>
        /// A null request or empty key gives an empty string. On POST the form value wins, and the
        /// query is the fallback. A key missing from both casts to null, so callers test with
        /// IsNullOrEmpty.
        /// </summary>
        private string GetValueFromRequest(HttpRequest request, string key)
        {
            string value = string.Empty;
            if (request == null || string.IsNullOrEmpty(key))
            {
                return value;
            }
            if (request.Method == "POST")
            {
                // EnableBuffering lets the form read be rewound to position 0, so GetPostBody can
                // read the body afterwards.
                request.EnableBuffering();
                value = (string)request.Form[key];
                request.Body.Position = 0;
            }
            if (string.IsNullOrEmpty(value))
            {
                value = (string)request.Query[key];
            }
            return value;
        }

        /// <summary>
        /// Reads from the body's current position to the end and disposes the request body stream,
        /// so a second read in the same request cannot succeed.
        /// </summary>
        private string GetPostBody(HttpRequest request)
        {
            using (Stream s = request.Body)
            {
                using (StreamReader sr = new StreamReader(s))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Does not check whether OpenID is enabled; that check lives only in
        /// GetSessionFromRequest.
        /// </summary>
        public string GetSsoUrl(HttpContext context)
        {
            log.Debug("No code found, registering new OpenID auth request.");
            return OpenIdSsoService.Instance.RegisterNewAuthRequest(LocalUserContext);
        }

        /// <summary>
        /// Logs the session out as GetLogoutUrl does (the platform session and any impersonation)
        /// and sends the browser on to the provider's end-session URL when there is one. The logout
        /// is complete, so this returns true.
        /// </summary>
        public bool HandleLogoutRequest(HttpRequest request)
        {
            string url = GetLogoutUrl(request.HttpContext);
            if (!string.IsNullOrEmpty(url))
            {
                request.HttpContext.Response.Redirect(url, false);
            }
            return true;
        }

    }

    #region model stuff
    /// <summary>
    /// Serializable pair carrying one entry from a token. ToString shows an empty value as
    /// "(empty)", e.g. Name "sub" with Value "" gives "sub:(empty)".
    /// </summary>
    [DataContract]
    [Writable]
    public class TokenNameValuePair
    {
        [DataMember]
        [WritableValue]
        public string Name { get; set; }
        [DataMember]
        [WritableValue]
        public string Value { get; set; }

        public override string ToString()
        {
            return this.Name + ":" + (string.IsNullOrEmpty(this.Value) ? "(empty)" : this.Value);
        }
    }
    #endregion
    /// <summary>
    /// Marks a flow as the OpenID login flow: its inputs are hidden from the designer, users cannot
    /// pick this behavior, and only synchronous steps are allowed.
    /// </summary>
    public class OpenIdFlowBehavior : TorveNor.Design.Flow.DefaultFlowBehavior
    {

        public override string Name
        {
            get { return "OpenID Login Flow"; }
        }

        public override bool ShowFlowInputs
        {
            get
            {
                return false;
            }
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        public override bool OnlySyncSteps
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// These strings are the input names the flow declares, so renaming one renames the flow
        /// input.
        /// </summary>
        public const string INPUT_ACCT_CREATED = "New Account Created";
        public const string INPUT_ACCT = "User Account";
        public const string INPUT_RAW_ACCESS_TOKEN = "Raw Access Token";
        public const string INPUT_RAW_ID_TOKEN = "Raw Identity Token";
        public const string INPUT_ACCESS_TOKEN_PAIRS = "Access Token Pairs";
        public const string INPUT_ID_TOKEN_PAIRS = "Identity Token Pairs";

        /// <summary>
        /// Keeps the base inputs and appends six more. The two token-pair inputs pass true as the
        /// third argument, while the account, flag and raw-token inputs pass false.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(TorveNor.Design.Flow.Flow flow, DataDescription[] inputData)
        {
            return new List<DataDescription>(base.ProcessInputDeclaration(flow, inputData))
            {
                new DataDescription(typeof(bool), INPUT_ACCT_CREATED, false),
                new DataDescription(typeof(Account), INPUT_ACCT, false),
                new DataDescription(typeof(string), INPUT_RAW_ACCESS_TOKEN, false),
                new DataDescription(typeof(string), INPUT_RAW_ID_TOKEN, false),
                new DataDescription(typeof(TokenNameValuePair), INPUT_ACCESS_TOKEN_PAIRS, true),
                new DataDescription(typeof(TokenNameValuePair), INPUT_ID_TOKEN_PAIRS, true)
            }.ToArray();
        }

    }

}
