/*
 * Implements OpenID Connect sign-in against the single primary provider from OpenIdSettings, using
 * IdentityModel's OidcClient with the authorization-code flow. RegisterNewAuthRequest builds the
 * provider's login URL and parks the client with its AuthorizeState in OpenIdRequestHolder.
 * GetSessionFromAuthResponse later finds that pair by the response's state, exchanges the code,
 * and maps a token claim to an account, creating one if allowed. It then optionally runs a flow,
 * logs the user in and records the id token against the session. GetEndSessionEndpointUrl uses
 * that record to build the logout URL, and GetRetryUrlFromAuthError reissues a request with forced
 * login.
 */
using Decisions.OpenId;
using Decisions.OpenId.Settings;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.ContextData;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Services.SSO;
using TorveNor.ServiceLayer.Utilities;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Web;

namespace Decisions.OpenId.Service
{
    /// <summary>
    /// Registered under the interface so callers reach it through the IOpenIdSsoService contract;
    /// IInitializableService supplies Initialize below.
    /// </summary>
    [AutoRegisterService("OpenIdSsoService", typeof(IOpenIdSsoService))]
    public class OpenIdSsoService : IOpenIdSsoService, IInitializableService
    {
        private static Log log = new Log("OpenIdSsoService");
        /// <summary>
        /// Shared by all calls: sessionOrm reads platform session rows and sessionInfoOrm stores
        /// and queries the id-token records linked to them.
        /// </summary>
        private static ORM<SessionDataStorage> sessionOrm = new ORM<SessionDataStorage>();
        private static ORM<OpenIdSessionInfo> sessionInfoOrm = new ORM<OpenIdSessionInfo>();

        /// <summary>
        /// Called to register a new openid authentication request.
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns>The URL to open to allow the user to log in</returns>
        public string RegisterNewAuthRequest(AbstractUserContext userContext) => RegisterNewAuthRequest(userContext, forcePromptLogin: false);

        /// <summary>
        /// Also called by GetRetryUrlFromAuthError; forcePromptLogin replaces any configured prompt
        /// values with a single "login".
        /// </summary>
        private string RegisterNewAuthRequest(AbstractUserContext userContext, bool forcePromptLogin = false)
        {
            OpenIdSettings settings = ModuleSettingsAccessor<OpenIdSettings>.GetSettings();
            // Most entry points repeat these two checks, so a disabled module or a missing primary
            // provider fails with InvalidOperationException before any call to the provider.
            if (!settings.Enabled) throw new InvalidOperationException("OpenID is not enabled in Settings");
            OpenIdProvider primaryIdp = settings.GetPrimaryIdentityProvider();
            if (primaryIdp == null) throw new InvalidOperationException("No primary OpenID provider found");

            // build our scope string
            string scopeString = "openid email";
            // Example: AdditionalScopes " profile groups " gives the scope "openid email profile
            // groups"; blank extra scopes leave just "openid email".
            if (!string.IsNullOrWhiteSpace(primaryIdp.AdditionalScopes))
                scopeString += " " + primaryIdp.AdditionalScopes.Trim();

            // The redirect goes back to the portal login page, where the provider returns the
            // browser with the code. Turning off RequireAccessTokenHash lets ID tokens without
            // at_hash pass validation. The additional endpoint bases, or an empty array when none
            // are set, let discovery accept endpoints outside the authority's address.
            var oidcOptions = new OidcClientOptions
            {
                Authority = primaryIdp.DiscoveryUrl,
                ClientId = primaryIdp.ClientId,
                ClientSecret = primaryIdp.ClientSecret,
                Scope = scopeString,
                RedirectUri = PortalHelper.MakePortalUrl("Login.aspx", true),
                Flow = OidcClientOptions.AuthenticationFlow.AuthorizationCode,
                Policy = new Policy
                {
                    RequireAccessTokenHash = false,
                    Discovery = new DiscoveryPolicy
                    {
                        AdditionalEndpointBaseAddresses = primaryIdp.AdditionalEndpoints ?? new string[] { }
                    }
                }
            };

            OidcClient oidcClient = new OidcClient(oidcOptions);

            // register prompt behavior if requested
            //https://openid.net/specs/openid-connect-core-1_0.html -> Even if a client sets a value for the prompt parameter in its Authentication Request, the OP MAY NOT honor it (for example, if the OP determines that the user has to log in to the OP even though the Client used prompt=none)
            //so its on consuming app to verify why prompting happened and error
            //some providers do respect the prompt value even when the user is not logged in (ie, Ping)
            object promptValue = null;
            // Prompt is only sent when SpecifyPromptBehavior is on. Forced login wins over
            // everything, and PromptNone excludes the other options.
            if (primaryIdp.SpecifyPromptBehavior)
            {
                List<string> promptBehaviors = new List<string>();
                if (forcePromptLogin)
                    promptBehaviors.Add("login");
                else
                {
                    if (primaryIdp.PromptNone)
                        promptBehaviors.Add("none");
                    else
                    {
                        if (primaryIdp.PromptLogin)
                            promptBehaviors.Add("login");
                        if (primaryIdp.PromptConsent)
                            promptBehaviors.Add("consent");
                        if (primaryIdp.PromptSelectAccount)
                            promptBehaviors.Add("select_account");
                    }
                }//end else

                // With nothing selected no prompt object is passed, so the URL carries no prompt
                // parameter. Example: PromptLogin and PromptConsent set gives prompt "login
                // consent".
                if (promptBehaviors.Count > 0)
                    promptValue = new { prompt = string.Join(" ", promptBehaviors) };
            }

            AuthorizeState authorizeState;

            // Blocks on the async call. The resulting AuthorizeState holds the start URL, state,
            // nonce and PKCE verifier that the code exchange later needs.
            authorizeState = oidcClient.PrepareLoginAsync(promptValue).GetAwaiter().GetResult();

            // modify url to remove pkce
            if (primaryIdp.DisablePkce)
            {
                // Rebuilds the start URL with only the two PKCE parameters removed; state and the
                // other parameters are kept.
                UriBuilder uri = new UriBuilder(authorizeState.StartUrl); //url to modify
                var query = HttpUtility.ParseQueryString(uri.Query); // modify the parameters

                //some providers complain if code_challenge and code_challenge_method are passed in, but don't have challenge computing enabled
                //If we update .Net framework use of oidcOptions.AuthorizeRequestCustomizer anyway this is mostly not needed, but still exists for use if PKCE wasn't disabled in the first place
                query.Remove("code_challenge");
                query.Remove("code_challenge_method");

                uri.Query = query.ToString(); //update url
                // -1 makes UriBuilder write no explicit port, so the default port does not appear
                // in the rebuilt URL.
                uri.Port = -1; //fix for uri adding 443
                authorizeState.StartUrl = uri.ToString();

                //the verifier is no longer needed and may be in the wrong format
                authorizeState.CodeVerifier = null;
            }
            else if (primaryIdp.OmitClientSecret)
            {
                // Only reached when PKCE stays on; it clears the secret on the client that is
                // later used for this request's code exchange.
                oidcClient.Options.ClientSecret = null;
            }

            // Copies a discovered end-session endpoint into the provider settings and stores them,
            // but only when it differs, so unchanged settings are not rewritten on every login.
            string endSessionEndpoint = oidcOptions.ProviderInformation?.EndSessionEndpoint;
            if (!string.IsNullOrEmpty(endSessionEndpoint) && primaryIdp.EndSessionEndpoint != endSessionEndpoint)
            {
                primaryIdp.EndSessionEndpoint = endSessionEndpoint;
                primaryIdp.Store();
            }

            // The client is kept together with its state because the response must be processed by
            // the same client and AuthorizeState to check state and nonce and to send the
            // verifier.
            OpenIdRequestHolder.Register(new OpenIdRequest { AuthorizeState = authorizeState, OidcClient = oidcClient });
            return authorizeState.StartUrl;
        }

        /// <summary>
        /// Called when we have received a response from a openid authentication request.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="authResponse">the raw openid auth response</param>
        /// <returns>The session ID</returns>
        public string GetSessionFromAuthResponse(AbstractUserContext userContext, string authResponse)
        {
            OpenIdSettings settings = ModuleSettingsAccessor<OpenIdSettings>.GetSettings();
            if (!settings.Enabled) throw new InvalidOperationException("OpenID is not enabled in Settings");
            OpenIdProvider primaryIdp = settings.GetPrimaryIdentityProvider();
            if (primaryIdp == null) throw new InvalidOperationException("No primary OpenID provider found");

            // the extension method takes any complete url that contains the response elements as query params
            // example: http://localhost/testresponse.html?id_token=123&state=123
            // if there is no URL in the response, it looks for query params, or a fragment
            AuthorizeResponse authorizeResponse = new AuthorizeResponse(authResponse);

            // A response without state cannot be matched to a pending request, so it is rejected
            // before any token exchange.
            if (string.IsNullOrEmpty(authorizeResponse.State))
            {
                throw new Exception("No valid state found in this response");
            }

            // Finds the client and AuthorizeState stored by RegisterNewAuthRequest; an unknown
            // state throws.
            var request = OpenIdRequestHolder.GetRequest(authorizeResponse.State);
            if (request == null)
            {
                throw new Exception("No matching request found for this response");
            }

            // Must be set before ProcessResponseAsync, which makes the token request with this
            // client's options.
            if (primaryIdp.UseBasicAuthForTokenEndpoint)
            {
                request.OidcClient.Options.TokenClientAuthenticationStyle = AuthenticationStyle.BasicAuthentication;
            }

            // Exchanges the code and validates the response against the saved AuthorizeState,
            // blocking on the async call.
            LoginResult loginResult = request.OidcClient.ProcessResponseAsync(authResponse, request.AuthorizeState).GetAwaiter().GetResult();

            if (loginResult.IsError)
            {
                log.Debug("Failed to log in. OpenID auth error: '" + loginResult.Error + "'");
                throw new Exception("Failed to log in. OpenID auth error: " + loginResult.Error);
            }

            // The key can be the email claim, an alternate claim, or "email (sub)" when emails are
            // not trusted. Because it is used both to find and to create accounts, these provider
            // settings decide which account a user signs in to.
            string email = GetEmailFromResult(loginResult, primaryIdp);

            log.Debug($"Checking for user account '{email}'");

            Account acc = AccountService.Instance.GetByEmail(userContext, email);

            // if account doesn't exist, create it
            bool newAccountCreated = false;
            // Unknown users are created only if the provider allows it; otherwise sign-in fails
            // with the key in the message.
            if (acc == null)
            {
                if (!primaryIdp.CanCreateAccounts)
                {
                    throw new InvalidOperationException($"No account exists for '{email}'. Automatic creation of accounts is currently disabled.");
                }

                log.Debug($"Creating user account '{email}'");

                string newAccID = CreateOpenIdAccountForPrimaryIdP(userContext, email);
                // Reads the account back by id so the rest of the method works with the stored
                // Account.
                acc = AccountService.Instance.GetByID(userContext, newAccID);

                if (acc == null) throw new Exception("Could not create account");
                newAccountCreated = true;
            }
            else
            {
                // An existing account with another authentication type is refused, while a missing
                // or different identity provider below is only logged and does not block sign-in.
                if (acc.AuthenticationType != UserAuthenticationType.OpenId)
                    throw new Exception($"Account '{acc.AccountID}'({acc.EmailAddress}) isn't configured to use OpenID");

                if (acc.IdentityProviderID == null)
                {
                    log.Debug($"Account '{acc.AccountID}'({acc.EmailAddress}) logging in but has no identity provider");
                }

                if (acc.IdentityProviderID != primaryIdp.Id)
                {
                    log.Debug($"Account '{acc.AccountID}'({acc.EmailAddress}) logging in but is configured to use a different identity provider ({acc.IdentityProviderID}) than the default ({primaryIdp.Id})");
                }
            }

            // invoke flow if settings say so
            if (primaryIdp.RunFlowOnLogin)
            {
                // parse token from result (parsed in GetEmailFromResult as well)
                JwtSecurityToken idToken = new JwtSecurityTokenHandler().ReadToken(loginResult.IdentityToken) as JwtSecurityToken;

                // Access tokens need not be JWTs, so a parse failure is swallowed, aToken stays
                // null, and the flow receives null for Access Token Pairs.
                JwtSecurityToken aToken = null;
                try
                {
                    aToken = new JwtSecurityTokenHandler().ReadToken(loginResult.AccessToken) as JwtSecurityToken;
                }
                catch { }

                // The flow reads these inputs by name, so renaming a key changes what the
                // configured flow sees.
                var sessionInfos = new DataPair[]{
                    new DataPair("New Account Created", newAccountCreated),
                    new DataPair("User Account", acc),
                    new DataPair("Raw Access Token", loginResult.AccessToken),
                    new DataPair("Raw Identity Token", loginResult.IdentityToken),
                    new DataPair("Access Token Pairs", aToken == null ? null : aToken.Claims.Select(claim => new TokenNameValuePair { Name = claim.Type, Value = claim.Value }).ToArray()),
                    new DataPair("Identity Token Pairs", idToken.Claims.Select(claim => new TokenNameValuePair { Name = claim.Type, Value = claim.Value }).ToArray())
                };

                // Runs before the session exists, so the flow gets the account and tokens ahead of
                // login.
                TorveNor.Design.Flow.FlowEngine.StartSyncFlow(primaryIdp.FlowId, sessionInfos);
            }

            // login user
            log.Debug($"Creating session for OpenID user {acc.EmailAddress}");

            // LoginUser creates the platform session for the account; its SessionValue is the id
            // returned to the caller.
            SessionUserContext newSessionContext = AccountService.Instance.LoginUser(new SsoUserContext { AccountID = acc.AccountID });
            string sessionId = newSessionContext.SessionValue;

            // once the user has been logged in, keep track of the ID Token for this session (if they're still logged in) so that we can invalidate the session later if the user is logged out for some reason
            if (!string.IsNullOrEmpty(sessionId))
            {
                // The record links the id token to this session through session_id, which
                // GetEndSessionEndpointUrl queries. If the session row cannot be read, nothing is
                // stored and logout will not call the provider.
                SessionDataStorage session = sessionOrm.Fetch(sessionId);
                if (session != null)
                    sessionInfoOrm.Store(new OpenIdSessionInfo { id_token = loginResult.IdentityToken, SessionDataStorage = session });
            }

            return sessionId;
        }

        /// <summary>
        /// Called to check if OpenID is enabled for login.
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        public bool IsOpenIdEnabled(AbstractUserContext userContext)
        {
            OpenIdSettings settings = ModuleSettingsAccessor<OpenIdSettings>.GetSettings();
            return settings.Enabled;
        }

        /// <summary>
        /// Used by GetSessionFromAuthResponse and directly through the contract. Unlike the other
        /// methods it does not check the Enabled flag, and it stores the given string as both email
        /// address and user identifier, tied to the primary provider.
        /// </summary>
        public string CreateOpenIdAccountForPrimaryIdP(AbstractUserContext userContext, string email)
        {
            OpenIdSettings settings = ModuleSettingsAccessor<OpenIdSettings>.GetSettings();
            OpenIdProvider primaryIdp = settings.GetPrimaryIdentityProvider();
            if (primaryIdp == null) throw new Exception("Cannot create account: no primary identity provider set.");

            String newAccID = AccountService.AddNewAccount(userContext, new Account
            {
                AuthenticationType = UserAuthenticationType.OpenId,
                EmailAddress = email,
                UserIdentifier = email,
                IdentityProviderID = primaryIdp.Id,
                UserType = AccountType.User
            });

            // must be after account id created
            Group allGroup = GroupService.Instance.GetByGroupName(userContext, "All Users");
            // Membership is set to just "All Users" when that group exists, otherwise to no
            // groups; this needs the account id, hence after creation.
            List<Group> accountGroups = new List<Group>();
            if (allGroup != null)
                accountGroups.Add(allGroup);
            AccountService.Instance.SetAccountGroups(userContext, newAccID, accountGroups.Select(g => g.GroupId).ToArray());

            Account newAcc = AccountService.Instance.GetByID(userContext, newAccID);
            // Confirms the new account reads back before its id is returned.
            if (newAcc == null) throw new Exception("Could not create OpenID account");

            return newAccID;
        }

        /// <summary>
        /// Checks an authentication response to see if we can retry authentication.
        /// (the current use case for this is when auth fails due to a password expiring when using prompt=none setting)
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="authError"></param>
        /// <returns>If we can retry, the URL to open to retry authentication, or null if not</returns>
        public string GetRetryUrlFromAuthError(AbstractUserContext userContext, string authError)
        {
            OpenIdSettings settings = ModuleSettingsAccessor<OpenIdSettings>.GetSettings();
            if (!settings.Enabled) throw new InvalidOperationException("OpenID is not enabled in Settings");
            OpenIdProvider primaryIdp = settings.GetPrimaryIdentityProvider();
            if (primaryIdp == null) throw new InvalidOperationException("No primary OpenID provider found");

            // not set to check for this error or we disabled retry, return null
            if (!(primaryIdp.SpecifyPromptBehavior && primaryIdp.PromptNone) || !primaryIdp.RetryAfterPromptNoneError)
                return null;

            // determine if we can retry authentication

            // the extension method takes any complete url that contains the response elements as query params (eg url + query params == full response obj)
            //  don't think this would be an issue since we are parsing state
            AuthorizeResponse authorizeResponse = new AuthorizeResponse(authError);

            // Past the setting checks above, a retry also needs a state from a request this
            // service registered; every other case returns null.
            if (string.IsNullOrEmpty(authorizeResponse.State))
            {
                // no state, we won't be able to do anything if we got this far, so return null
                return null;
            }

            var request = OpenIdRequestHolder.GetRequest(authorizeResponse.State);
            if (request == null)
            {
                // no matching request for this state
                return null;
            }

            // Starts a fresh request with prompt forced to "login", so the provider shows its
            // login page instead of erroring as it may under prompt=none; the old pending request
            // is not removed here.
            return RegisterNewAuthRequest(userContext, forcePromptLogin: true);
        }

        /// <summary>
        /// An initializer method that will check for "old" accounts and send out messages to create them as new
        /// </summary>
        public void Initialize()
        {
            // Only when enabled: registers the web SSO handler by its type name and handles old
            // accounts, passing true to clear them immediately.
            OpenIdSettings settings = ModuleSettingsAccessor<OpenIdSettings>.GetSettings();
            if (settings.Enabled)
            {
                SSOHandlerRegistry.RegisterHandler("Decisions.OpenId.Web.DefaultOpenIdHandler");

                // pass "false" if you don't want accounts to be cleared immediately
                settings.CheckForOldAccounts(true);
            }
        }

        /// <summary>
        /// Gets an email from an openid login result, looking at index to get idtoken or access token
        /// <para>If the email addresses are trusted and we are using id_token, this will also make sure the email is verified</para>
        /// <para>The debate was between if we should return a boolean saying if the email is verified, or check it, and
        /// if the email addresses are trusted this will do the check</para>
        /// </summary>
        /// <param name="result"></param>
        /// <param name="idp"></param>
        /// <returns></returns>
        private string GetEmailFromResult(LoginResult result, OpenIdProvider idp)
        {
            // The id token is always parsed, even when the claim comes from the access token,
            // because the verification and sub checks below read it.
            JwtSecurityToken idtoken = new JwtSecurityTokenHandler().ReadToken(result.IdentityToken) as JwtSecurityToken;

            // Defaults to the "email" claim of the id token; UseAlternateTokenField swaps in both
            // the token and the claim name.
            OpenIdTokenChoice tokenChoice = OpenIdTokenChoice.id_token;
            string tokenField = "email";
            if (idp.UseAlternateTokenField)
            {
                tokenChoice = idp.AlternateToken;
                tokenField = idp.AlternateTokenFieldName;
            }

            JwtSecurityToken token;
            switch (tokenChoice)
            {
                case OpenIdTokenChoice.access_token:
                    // A non-JWT access token makes ReadToken throw here; a token that parses to
                    // another type gives null and the claim error below.
                    token = new JwtSecurityTokenHandler().ReadToken(result.AccessToken) as JwtSecurityToken;
                    break;
                case OpenIdTokenChoice.id_token:
                    token = idtoken;
                    break;
                default:
                    throw new Exception("Invalid token type");
            }

            // SingleOrDefault throws if the token holds more than one claim of that name; a
            // missing claim or token leads to the descriptive exception.
            var email = token?.Claims.SingleOrDefault(x => x.Type == tokenField)?.Value;
            if (email == null) throw new Exception($"Error reading '{tokenField}' from {tokenChoice.ToString()}.");

            // Verification is enforced only for trusted emails read from the default field with
            // VerifiedEmailOnly on. The claim comes from the id token first, then from the user
            // claims in the result.
            if (idp.EmailAddressesTrusted && !idp.UseAlternateTokenField && idp.VerifiedEmailOnly)
            {
                // Even if the token type I just used is the access token, I want to check email verification from the id token.
                // The claims should be the same between these two, but some IDPs don't have this claim in access while others don't have it in id.
                // There is no context on whose responsible if one of the sources doesn't exist, but if it's the id source we will check from the access token.
                var emailVerifiedClaim = idtoken.Claims.FirstOrDefault(x => x.Type == "email_verified") ?? result.User?.Claims?.FirstOrDefault(x => x.Type == "email_verified");
                // A missing claim, or a value TryParse rejects such as "yes", counts as
                // unverified; "true" in any letter case passes.
                if (!bool.TryParse(emailVerifiedClaim?.Value, out var parsedEmailVerified))
                {
                    parsedEmailVerified = false;
                }

                if (!parsedEmailVerified)
                    throw new Exception($"Email address '{email}' is not verified.");
            }

            // if email is not trusted, then we need another way to uniquely identify the users, we add the sub (subject id) to this end.
            if (!idp.EmailAddressesTrusted)
            {
                // The sub must always be present in the id token
                var subId = idtoken?.Claims.SingleOrDefault(x => x.Type == "sub")?.Value;
                if (subId == null) throw new Exception($"Error reading 'sub' from id_token.");

                email = $"{email} ({subId})";
            }

            return email;
        }

        /// <summary>
        /// Gets the URL to send to the end session endpoint if applicable, or null otherwise.
        /// Deletes the OpenId session data if we return a valid URL.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        public string GetEndSessionEndpointUrl(AbstractUserContext userContext, String sessionId)
        {
            OpenIdSettings settings = ModuleSettingsAccessor<OpenIdSettings>.GetSettings();
            if (!settings.Enabled) throw new InvalidOperationException("OpenID is not enabled in Settings");
            OpenIdProvider primaryIdp = settings.GetPrimaryIdentityProvider();
            if (primaryIdp == null) throw new InvalidOperationException("No primary OpenID provider found");

            // null means no provider logout: a missing session id, the feature off, no stored
            // endpoint, or below, no id token recorded for the session.
            if (string.IsNullOrEmpty(sessionId)) return null;
            if (!primaryIdp.UseEndSessionEndpoint || string.IsNullOrEmpty(primaryIdp.EndSessionEndpoint)) return null;

            // Only the first record for the session is used.
            OpenIdSessionInfo s = sessionInfoOrm.Fetch(new FieldWhereCondition("session_id", QueryMatchType.Equals, sessionId)).FirstOrDefault();
            if (s?.id_token == null) return null;

            string logoutUrl = primaryIdp.EndSessionEndpoint;

            // Example: an endpoint without "?" gets "?id_token_hint=T", then
            // "&post_logout_redirect_uri=R". Values are appended as stored.
            if (!primaryIdp.OmitIdTokenHintForLogout)
            {
                logoutUrl += logoutUrl.Contains("?") ? "&" : "?";
                logoutUrl += "id_token_hint=" + s.id_token;
            }

            if (!string.IsNullOrEmpty(primaryIdp.PostLogoutRedirectUri))
            {
                logoutUrl += logoutUrl.Contains("?") ? "&" : "?";
                logoutUrl += "post_logout_redirect_uri=" + primaryIdp.PostLogoutRedirectUri;
            }

            // Deleting the record makes a later call for the same session return null.
            s.Delete();
            return logoutUrl;
        }

        /// <summary>
        /// Any sub-instance can call to register itself before it calls the IDP, allowing for communication when the IDP call returns.
        /// <para>Note: If there is already a request registered under for that instance, it will be replaced.</para>
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="instanceName"></param>
        /// <param name="requestState"></param>
        [RestrictServerType(InstanceType.Primary)]
        public void RegisterInstanceAuthRequest(AbstractUserContext userContext, String instanceName, String requestState)
        {
            // Both values are required because GetInstanceNameFromAuthResponse later matches the
            // response's state against this pair.
            if (string.IsNullOrEmpty(instanceName)) throw new ArgumentException("Instance name missing");
            if (string.IsNullOrEmpty(requestState)) throw new ArgumentException("State missing");

            OpenIdRequestHolder.RegisterInstanceRequest(instanceName, requestState);
        }

        /// <summary>
        /// Parses an openid callback url to get the state and find the instance associated with it.
        /// If the instance is not specified at the state given, this will return null and remove the entry from the registry.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="authResponse"></param>
        /// <returns></returns>
        [RestrictServerType(InstanceType.Primary)]
        public string GetInstanceNameFromAuthResponse(AbstractUserContext userContext, String authResponse)
        {
            // Only the state is read from the response; the returned name is whatever
            // RegisterInstanceAuthRequest recorded for that state.
            if (string.IsNullOrEmpty(authResponse)) throw new ArgumentException("Auth response missing");

            AuthorizeResponse authorizeResponse = new AuthorizeResponse(authResponse);
            if (string.IsNullOrEmpty(authorizeResponse.State)) throw new Exception("Auth response contains no state");

            return OpenIdRequestHolder.GetInstanceRequest(authorizeResponse.State);
        }
    }
}
