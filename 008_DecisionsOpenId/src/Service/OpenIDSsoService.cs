/*
 * Drives OpenID Connect sign-in against the primary identity provider. RegisterNewAuthRequest
 * prepares an authorization request and returns its start URL. OpenIdRequestHolder keeps the
 * client and state, keyed by the state value, until GetSessionFromAuthResponse receives the
 * redirect. That method finishes the code exchange, derives the user identifier, finds or creates
 * the account, optionally runs a flow and opens a session. The id token saved per session lets
 * GetEndSessionEndpointUrl build a one-time logout URL, and GetRetryUrlFromAuthError reuses the
 * request path with a forced login prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using Decisions.OpenId;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using Account = TorveNor.ServiceLayer.Services.Accounts.Account;
using AccountType = TorveNor.ServiceLayer.Services.Accounts.AccountType;
using UserAuthenticationType = TorveNor.ServiceLayer.Services.Accounts.UserAuthenticationType;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Services.SSO;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.ServiceModel;
using System.Collections.Specialized;
using System.Web;
using IdentityModel.OidcClient.Results;
using System.IdentityModel.Tokens.Jwt;

namespace Decisions.OpenId.Service
{
    /// <summary>
    /// The redirect-handling operations take the raw authorization response or error string as it
    /// came back from the provider and read its state value to find the matching pending request.
    /// </summary>
    [ServiceContract]
    public interface IOpenIdSsoService
    {
        [OperationContract]
        string RegisterNewAuthRequest(AbstractUserContext userContext);

        [OperationContract]
        string GetSessionFromAuthResponse(AbstractUserContext userContext, string authResponse);

        [OperationContract]
        bool IsOpenIdEnabled(AbstractUserContext userContext);

        [OperationContract]
        string CreateOpenIdAccountForPrimaryIdP(AbstractUserContext userContext, string email);

        [OperationContract]
        string GetRetryUrlFromAuthError(AbstractUserContext userContext, string authError);


        [OperationContract]
        string GetEndSessionEndpointUrl(AbstractUserContext userContext, string sessionId);

        [OperationContract]
        void RegisterInstanceAuthRequest(AbstractUserContext userContext, string instanceName, string requestState);

        [OperationContract]
        string GetInstanceNameFromAuthResponse(AbstractUserContext userContext, string authResponse);
    }

    [AutoRegisterService("OpenIdSsoService", typeof(IOpenIdSsoService))]
    public class OpenIdSsoService : IOpenIdSsoService, IInitializableService
    {
        private static Log log = new Log("OpenIdSsoService");
        public static IOpenIdSsoService Instance => ServicesHolder.GetService(() => new OpenIdSsoService());

        /// <summary>
        /// The public entry never forces a login prompt; only GetRetryUrlFromAuthError calls the
        /// forced variant.
        /// </summary>
        public string RegisterNewAuthRequest(AbstractUserContext userContext)
        {
            return RegisterNewAuthRequest(userContext, false);
        }

        /// <summary>
        /// Builds an OidcClient from the primary provider's settings, prepares the authorization
        /// request and returns its start URL. The prepared state and the client are registered
        /// together, so the edits made to them below (PKCE removal, secret omission) carry over to
        /// the code exchange in GetSessionFromAuthResponse.
        /// </summary>
        private string RegisterNewAuthRequest(AbstractUserContext userContext, bool forcePromptLogin = false)
        {
            OpenIdSettings settings = OpenIdSettings.GetSettings();
            if (!settings.Enabled)
                throw new InvalidOperationException("OpenID is not enabled in Settings");
            OpenIdProvider idp = settings.GetPrimaryIdentityProvider();
            if (idp == null)
                throw new InvalidOperationException("No primary OpenID provider found");

            // The openid and email scopes are always requested and extra scopes are appended after
            // trimming; for example, AdditionalScopes " profile groups " gives "openid email
            // profile groups".
            string scope = "openid email";
            if (!String.IsNullOrWhiteSpace(idp.AdditionalScopes))
                scope = scope + " " + idp.AdditionalScopes.Trim();

            // The provider sends the user back to the portal's Login URL after authenticating.
            OidcClientOptions oidcSettings = new OidcClientOptions()
            {
                Authority = idp.DiscoveryUrl,
                ClientId = idp.ClientId,
                ClientSecret = idp.ClientSecret,
                Scope = scope,
                RedirectUri = PortalHelper.MakePortalUrl("Login", true),
            };
            // Discovery accepts endpoints on the extra base addresses the provider lists, and
            // issuer-name validation is switched off only when the provider is set to skip it.
            oidcSettings.Policy = new Policy
            {
                RequireAccessTokenHash = false, // See https://github.com/IdentityModel/IdentityModel.OidcClient2/issues/273
                Discovery = new DiscoveryPolicy
                {
                    AdditionalEndpointBaseAddresses = idp.AdditionalEndpoints ?? new string[]{},
                    ValidateIssuerName = !idp.SkipIssuerNameCheck
                }
            };
            // Without a userinfo endpoint, no profile request is made after the code exchange.
            oidcSettings.LoadProfile = !idp.NoUserInfoEndpoint;
            OidcClient client = new OidcClient(oidcSettings);

            // forcePromptLogin takes precedence, then PromptNone on its own, and otherwise any mix
            // of login, consent and select_account. For example, PromptLogin plus
            // PromptSelectAccount gives "login select_account". With SpecifyPromptBehavior off, no
            // prompt is sent.
            List<string> prompts = new();
            if (idp.SpecifyPromptBehavior)
            {
                if (forcePromptLogin)
                {
                    prompts.Add("login");
                }
                else if (idp.PromptNone)
                {
                    prompts.Add("none");
                }
                else
                {
                    if (idp.PromptLogin) prompts.Add("login");
                    if (idp.PromptConsent) prompts.Add("consent");
                    if (idp.PromptSelectAccount) prompts.Add("select_account");
                }
            }

            Dictionary<string, string> customParams = new();
            // The prompt parameter is set only when at least one prompt value is chosen.
            if (prompts.Count > 0)
                customParams["prompt"] = string.Join(" ", prompts);
            // PrepareLoginAsync builds the state, nonce, code verifier and start URL, running
            // discovery when needed. It is waited on synchronously because this operation returns
            // a plain string.
            IdentityModel.OidcClient.AuthorizeState state = client.PrepareLoginAsync(new Parameters(customParams)).GetAwaiter().GetResult();

            // The request is logged under its state so it can be paired with the response logged
            // under the same state in GetSessionFromAuthResponse.
            if (settings.LogOpenID)
            {
                OpenIDLogWriter.WriteAuthRequest(state.State, state.StartUrl);
            }
            

            // The query is reparsed and rewritten, not edited as text. The verifier is nulled on
            // the state object that gets registered, which is the one the code exchange later
            // reads.
            if (idp.DisablePkce)
            {
                // remove code_challenge/code_verifier or Google will raise an error that there is no matching authorization code
                UriBuilder startUrlBuilder = new(state.StartUrl);
                NameValueCollection queryParams = HttpUtility.ParseQueryString(startUrlBuilder.Query);
                queryParams.Remove("code_challenge");
                queryParams.Remove("code_challenge_method");
                startUrlBuilder.Query = queryParams.ToString();
                startUrlBuilder.Port = -1; // removes explicit port 80 / 443 from url if present
                state.StartUrl = startUrlBuilder.ToString();
                state.CodeVerifier = null;
            }
            else if (idp.OmitClientSecret)
            {
                // Clearing the secret on the client that gets registered makes the later token
                // request go without it; this branch is skipped when PKCE is disabled.
                client.Options.ClientSecret = null;
            }

            // After PrepareLoginAsync the options hold the discovered provider information. A
            // changed end-session endpoint is copied onto the provider and stored, so
            // GetEndSessionEndpointUrl can read it without running discovery.
            string idpEndSessionEndpoint = oidcSettings.ProviderInformation?.EndSessionEndpoint;
            if (!string.IsNullOrEmpty(idpEndSessionEndpoint) && idp.EndSessionEndpoint != idpEndSessionEndpoint)
            {
                idp.EndSessionEndpoint = idpEndSessionEndpoint;
                idp.Store();
            }

            // GetSessionFromAuthResponse and GetRetryUrlFromAuthError look this request up by the
            // state echoed in the provider's reply.
            OpenIdRequestHolder.Register(new OpenIdRequest() { AuthorizeState = state, OidcClient = client });
            return state.StartUrl;
        }

        /// <summary>
        /// After the user has been redirected to the frontend after authenticating via OpenID
        /// </summary>
        public string GetSessionFromAuthResponse(AbstractUserContext userContext, string authResponse)
        {
            OpenIdSettings settings = OpenIdSettings.GetSettings();
            if (!settings.Enabled)
                throw new InvalidOperationException("OpenID is not enabled in Settings");
            OpenIdProvider idp = settings.GetPrimaryIdentityProvider();
            if (idp == null)
                throw new InvalidOperationException("No primary OpenID provider found");

            // The parsed state selects the pending request; without it there is no client or
            // verifier to finish the exchange, so the method throws.
            AuthorizeResponse response = new(authResponse);
            if (String.IsNullOrEmpty(response.State))
                throw new Exception("No valid state found in this response");
            OpenIdRequest request = OpenIdRequestHolder.GetRequest(response.State);
            if (request == null)
                throw new Exception("No matching request found for this response");
            // Makes the stored client send its credentials in an Authorization header on the token
            // request.
            if (idp.UseBasicAuthForTokenEndpoint)
            {
                request.OidcClient.Options.TokenClientCredentialStyle = ClientCredentialStyle.AuthorizationHeader;
            }

            // ProcessResponseAsync exchanges the code and validates the result against the stored
            // state. An error is logged and rethrown, so no account lookup or session follows.
            LoginResult returnValue = request.OidcClient.ProcessResponseAsync(authResponse, request.AuthorizeState).GetAwaiter().GetResult();
            if (returnValue.IsError)
            {
                log.Debug("Failed to log in. OpenID auth error: '" + returnValue.Error + "'");
                throw new Exception("Failed to log in. OpenID auth error: " + returnValue.Error);
            }

            // The identifier is either the claim value itself or, for untrusted providers, the
            // value with the subject appended, and it is used as-is for the account lookup.
            string userEmail = GetEmailFromResult(returnValue, idp);

            if (settings.LogOpenID)
            {
                // The id token is logged in decoded form, keyed by the same state as the logged
                // request.
                OpenIDLogWriter.WriteAuthResponse(response.State, new JwtSecurityTokenHandler().ReadToken(returnValue.IdentityToken).ToString());
            }

            log.Debug($"Checking for user account '{userEmail}'");
            // A missing account is created only if the provider allows it. An existing account
            // must use OpenID authentication; a missing or different provider ID is only logged
            // and does not block login.
            Account account = AccountService.Instance.GetByEmail(userContext, userEmail);
            bool accountCreated = false;
            if (account == null)
            {
                if (!idp.CanCreateAccounts)
                {
                    throw new InvalidOperationException($"No account exists for '{userEmail}'. Automatic creation of accounts is currently disabled.");
                }
                log.Debug($"Creating user account '{userEmail}'");
                // The new account is reloaded by ID, and accountCreated is later handed to the
                // login flow.
                string accountID = CreateOpenIdAccountForPrimaryIdP(userContext, userEmail);

                account = AccountService.Instance.GetByID(userContext, accountID);
                if (account == null)
                {
                    throw new Exception("Could not create account");
                }
                accountCreated = true;
            }
            else
            {
                if (account.AuthenticationType != UserAuthenticationType.OpenID)
                    throw new Exception($"Account '{account.AccountID}'({account.EmailAddress}) isn't configured to use OpenID");

                if (account.IdentityProviderID == null)
                    log.Debug($"Account '{account.AccountID}'({account.EmailAddress}) logging in but has no identity provider");

                if (account.IdentityProviderID != idp.Id)
                    log.Debug($"Account '{account.AccountID}'({account.EmailAddress}) logging in but is configured to use a different identity provider ({account.IdentityProviderID}) than the default ({idp.Id})");
            }


            // The flow is started before the session is created, so an exception from it
            // propagates and no session is opened.
            if (idp.RunFlowOnLogin)
            {
                var idToken = new JwtSecurityTokenHandler().ReadToken(returnValue.IdentityToken) as JwtSecurityToken;
                JwtSecurityToken accessToken = null;
                // A read failure leaves the access token null, and the flow then receives null for
                // Access Token Pairs. The id token is read without that guard.
                try
                {
                    accessToken = new JwtSecurityTokenHandler().ReadToken(returnValue.AccessToken) as JwtSecurityToken;
                }
                catch
                {
                    // no token
                }
                
                // Flow inputs are passed by name. Each claim array flattens a token's claims into
                // type/value pairs in claim order, keeping repeated types.
                DataPair[] flowParam = {
                    new DataPair("New Account Created", accountCreated),
                    new DataPair("User Account", account),
                    new DataPair("Raw Access Token", returnValue.AccessToken),
                    new DataPair("Raw Identity Token", returnValue.IdentityToken),
                    new DataPair("Access Token Pairs", accessToken != null ? accessToken.Claims.Select(claim => new TokenNameValuePair() {Name = claim.Type, Value = claim.Value}).ToArray() : null),
                    new DataPair("Identity Token Pairs", idToken.Claims.Select(claim => new TokenNameValuePair() {Name = claim.Type, Value = claim.Value}).ToArray()),
                };

                // The flow runs under a system user context, and the using block removes that
                // registration when the flow returns.
                using (UserContextHolder.Register(new SystemUserContext()))
                {
                    FlowEngine.StartSyncFlow(idp.FlowId, flowParam);
                }
            }            
            
            log.Debug($"Creating session for OpenID user {account.EmailAddress}");

            // An SSO context carrying only the account ID is logged in, and the returned session
            // value becomes this method's result.
            SsoUserContext context = new SsoUserContext() { AccountID = account.AccountID };
            SessionUserContext loginResult = AccountService.Instance.LoginUser(context);
            string sessionId = loginResult.SessionValue;

            
            // The id token is saved against the session record so GetEndSessionEndpointUrl can
            // send it as id_token_hint at logout. With no session value or record, nothing is
            // saved and the session ID is still returned.
            if (!string.IsNullOrEmpty(sessionId))
            {
                var sessionData = sessionOrm.Fetch(sessionId);
                if (sessionData != null)
                {
                    var sessionInfo = new OpenIdSessionInfo();
                    sessionInfo.id_token = returnValue.IdentityToken;
                    sessionInfo.SessionDataStorage = sessionData;
                    sessionInfoOrm.Store(sessionInfo);
                }
            }
            
            
            return sessionId;
        }

        public bool IsOpenIdEnabled(AbstractUserContext userContext)
        {
            return OpenIdSettings.GetSettings().Enabled;
        }

        /// <summary>
        /// Creates a Person account that uses the email as both address and user identifier and
        /// points at the primary provider. Its groups are set to All Users if that group exists,
        /// otherwise to an empty set, and the new ID is returned only after the account reads back.
        /// </summary>
        public string CreateOpenIdAccountForPrimaryIdP(AbstractUserContext userContext, string email)
        {
            OpenIdProvider idp = OpenIdSettings.GetSettings().GetPrimaryIdentityProvider();
            if (idp == null)
                throw new Exception("Cannot create account: no primary identity provider set.");
            string accountId = AccountService.AddNewAccount(userContext, new Account()
            {
                AuthenticationType = UserAuthenticationType.OpenID,
                EmailAddress = email,
                UserIdentifier = email,
                IdentityProviderID = idp.Id,
                UserType = AccountType.Person
            });

            var defaultGroup = GroupService.Instance.GetByGroupName(userContext, "All Users");
            List<Group> groups = new();
            if (defaultGroup != null)
                groups.Add(defaultGroup);
            AccountService.Instance.SetAccountGroups(userContext, accountId, groups.Select(group => group.GroupId).ToArray());

            Account account = AccountService.Instance.GetByID(userContext, accountId);
            if (account == null)
            {
                throw new Exception("Could not create OpenID account");
            }
            return accountId;
        }

        /// <summary>
        /// Reads the login identifier from a token claim: by default the email claim of the id
        /// token, otherwise the provider's alternate claim from the chosen token. A missing claim
        /// throws, and so does more than one claim of that type, through SingleOrDefault.
        /// </summary>
        private string GetEmailFromResult(LoginResult result, OpenIdProvider idp)
        {
            var idToken = (JwtSecurityToken) (new JwtSecurityTokenHandler().ReadToken(result.IdentityToken));

            OpenIdTokenChoice tokenChoice = OpenIdTokenChoice.id_token;
            string tokenField = "email";
            if (idp.UseAlternateTokenField)
            {
                tokenChoice = idp.AlternateToken;
                tokenField = idp.AlternateTokenFieldName;
            }

            JwtSecurityToken tokenSource;
            switch (tokenChoice)
            {
                case OpenIdTokenChoice.id_token:
                    tokenSource = idToken;
                    break;
                case OpenIdTokenChoice.access_token:
                    // An access token that is not a JWT cannot be read here, and the read throws.
                    tokenSource = (JwtSecurityToken) (new JwtSecurityTokenHandler().ReadToken(result.AccessToken));
                    break;
                default:
                    throw new Exception("Invalid token type");
            }

            string userEmail = tokenSource?.Claims.SingleOrDefault(x => x.Type == tokenField)?.Value;
            if (userEmail == null)
                throw new Exception($"Error reading '{tokenField}' from {tokenChoice}.");

            // Verification applies only to trusted emails taken from the default claim.
            // email_verified is looked up in the id token first, then in the userinfo claims, and
            // anything but a parseable true (missing, "false", "yes") rejects the login.
            if (idp.EmailAddressesTrusted && !idp.UseAlternateTokenField)
            {
                if (idp.VerifiedEmailOnly)
                {
                    var emailVerifiedToken = idToken.Claims.FirstOrDefault(x => x.Type == "email_verified") ?? result.User?.Claims?.FirstOrDefault(x => x.Type == "email_verified");
                    if (!bool.TryParse(emailVerifiedToken?.Value, out bool isVerified))
                        isVerified = false;
                    if (!isVerified)
                        throw new Exception($"Email address '{userEmail}' is not verified.");
                }
            }
            
            // Untrusted addresses get the id token's subject appended; for example, claim "e" with
            // sub "123" becomes "e (123)".
            if (!idp.EmailAddressesTrusted)
            {
                string subject = idToken?.Claims.SingleOrDefault(x => x.Type == "sub")?.Value;
                if (subject == null)
                    throw new Exception("Error reading 'sub' from id_token.");
                userEmail = $"{userEmail} ({subject})";
            }

            return userEmail;
        }

        /// <summary>
        /// Shared across calls: sessionInfoOrm holds the id token saved per session, and sessionOrm
        /// reads the session record that entry links to.
        /// </summary>
        private static ORM<OpenIdSessionInfo> sessionInfoOrm = new();
        private static ORM<SessionDataStorage> sessionOrm = new();
        /// <summary>
        /// Builds the provider logout URL for a session. It returns null when there is no session
        /// ID, end-session use is off, no endpoint is known, or no id token was saved for that
        /// session.
        /// </summary>
        public string GetEndSessionEndpointUrl(AbstractUserContext userContext, string sessionId)
        {
            OpenIdSettings settings = OpenIdSettings.GetSettings();
            if (!settings.Enabled)
                throw new InvalidOperationException("OpenID is not enabled in Settings");
            OpenIdProvider idp = settings.GetPrimaryIdentityProvider();
            if (idp == null)
                throw new InvalidOperationException("No primary OpenID provider found");
            
            if (String.IsNullOrEmpty(sessionId))
                return null;
            if (!idp.UseEndSessionEndpoint)
                return null;
            if (String.IsNullOrEmpty(idp.EndSessionEndpoint))
                return null;
            
            // Entries are matched on the relationship's session_id field, and only the first match
            // is used.
            var oidSessionList = sessionInfoOrm.Fetch(new FieldWhereCondition("session_id", QueryMatchType.Equals, sessionId));
            
            
            var entry = oidSessionList.FirstOrDefault();
            if (entry == null || entry.id_token == null)
                return null;
            
            string assembledUrl = idp.EndSessionEndpoint;
            

            if (!idp.OmitIdTokenHintForLogout)
            {
                // Each parameter is joined with "?" unless the URL already has one; for example,
                // an endpoint without a query gives
                // endpoint?id_token_hint=T&post_logout_redirect_uri=U.
                assembledUrl += assembledUrl.Contains("?") ? "&" : "?";
                assembledUrl += "id_token_hint=" + entry.id_token;
            }

            if (!string.IsNullOrEmpty(idp.PostLogoutRedirectUri))
            {
                assembledUrl += assembledUrl.Contains("?") ? "&" : "?";
                assembledUrl += "post_logout_redirect_uri=" + idp.PostLogoutRedirectUri;
            }

            
            // Because the entry is deleted, a second call for the same session returns null.
            entry.Delete(); // id token has been consumed
            return assembledUrl;
        }

        /// <summary>
        /// Allowed only on a control instance. It records which instance started the request with
        /// this state, for GetInstanceNameFromAuthResponse to return when the reply arrives.
        /// </summary>
        [RestrictServerType(InstanceType.Control)]
        public void RegisterInstanceAuthRequest(AbstractUserContext userContext, string instanceName, string requestState)
        {
            if (String.IsNullOrEmpty(instanceName))
                throw new ArgumentException("Instance name missing");
            if (String.IsNullOrEmpty(requestState))
                throw new ArgumentException("State missing");
            OpenIdRequestHolder.RegisterInstanceRequest(instanceName, requestState);
        }

        /// <summary>
        /// Reads the state from the raw response and returns the instance name registered for it.
        /// </summary>
        [RestrictServerType(InstanceType.Control)]
        public string GetInstanceNameFromAuthResponse(AbstractUserContext userContext, string authResponse)
        {

            if (String.IsNullOrEmpty(authResponse))
                throw new ArgumentException("Auth response missing");
            AuthorizeResponse response = new AuthorizeResponse(authResponse);
            if (String.IsNullOrEmpty(response.State))
                throw new Exception("Auth response contains no state");
            return OpenIdRequestHolder.GetInstanceRequest(response.State);
        }

        /// <summary>
        /// Only when OpenID is enabled at initialization does this register the SSO handler by type
        /// name and run the old-account check.
        /// </summary>
        public void Initialize()
        {
            OpenIdSettings openIdSettings = OpenIdSettings.GetSettings();
            if (openIdSettings.Enabled)
            {
                SSOHandlerRegistry.RegisterHandler("Decisions.OpenId.DefaultOpenIdHandler");
                openIdSettings.CheckForOldAccounts(true);
            }
        }

        /// <summary>
        /// A retry is offered only when prompt none is configured with retry enabled and the
        /// error's state matches a pending request. The retry is a new request that forces the
        /// login prompt, and its start URL is returned; every other case returns null.
        /// </summary>
        public string GetRetryUrlFromAuthError(AbstractUserContext userContext, string authError)
        {
            OpenIdSettings settings = OpenIdSettings.GetSettings();
            if (!settings.Enabled)
                throw new InvalidOperationException("OpenID is not enabled in Settings");
            OpenIdProvider idp = settings.GetPrimaryIdentityProvider();
            if (idp == null)
                throw new InvalidOperationException("No primary OpenID provider found");

            if (!(idp.SpecifyPromptBehavior && idp.PromptNone && idp.RetryAfterPromptNoneError))
                return null;

            AuthorizeResponse errorObject = new AuthorizeResponse(authError);
            if (String.IsNullOrEmpty(errorObject.State))
                return null;
            if (OpenIdRequestHolder.GetRequest(errorObject.State) == null)
                return null;
            return RegisterNewAuthRequest(userContext, true);
        }

    }
}
