/*
 * Signs in an unauthenticated request using credentials carried in the query string, then always
 * passes the request on to the next middleware. Each recognised parameter is checked in a fixed
 * order: Guest, SessionID or NamedSession, SecuredUserKey, AuthID, userid with password, and then,
 * when guest access is enabled in portal settings, assignmentid and folderid. Each check that runs
 * without throwing overwrites the shared suc, so the last parameter to succeed decides who is
 * signed in. Sign-in happens only once, at the end, and only if an account can be found for the
 * final context.
 */
using TorveNor;
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using RalroRel.Utilities;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Folder;

namespace JalroTia.Middlewares
{
    /// <summary>
    /// This middleware is intented to authenticate the current user based on parameters
    /// e.g https://localhost:44300/Public/Dashboard#showSignOutButton=true&SessionID=1604006879-84b525aad09b44eeb51c040b4030fdab
    /// The sessionid parameter could have been provided when making a post call to Common/NetWebProxy MessageType=LoginViaWeb and the response could be converted into json to get the SessionValue.
    /// </summary>
    public class AuthenticateByParametersMiddleware
    {
        /// <summary>
        /// Query-string keys read by Invoke; the lookups on Request.Query do not depend on key
        /// case.
        /// </summary>
        public const string GUEST_PARAM = "Guest";
        public const string NAMED_SESSION_PARAM = "NamedSession";
        public const string SESSION_ID_PARAM = "SessionID";

        public const string SECURED_USERKEY_PARAM = "SecuredUserKey";
        public const string AUTH_ID_PARAM = "AuthID";
        /// <summary>
        /// Hardcoded account id that represents the Guest account.
        /// </summary>
        public const string GUEST_ACCOUNT_ID = "GUEST ACCOUNT";
        /// <summary>
        /// The next component in the pipeline; Invoke calls it on every path that does not throw.
        /// </summary>
        private readonly RequestDelegate _next;
        private Log log = new Log("AuthenticateByParametersMiddleware");
        public AuthenticateByParametersMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// The service parameters are resolved per request by the middleware pipeline, not in the
        /// constructor.
        /// </summary>
        public async Task Invoke(HttpContext context, AccountService accountService, AccountUtilities accountUtilities, AssignmentService assignmentService, FolderService folderService)
        {
            // A request that is already authenticated skips every parameter check and goes
            // straight to the next middleware.
            if (!context.User.Identity.IsAuthenticated) // Check if the user is already signed in
            {
                string authentication = "SessionUserContext";
                SessionUserContext suc = null;
                // Only the key's presence matters, so ?Guest with any value, even an empty one,
                // starts from a guest session.
                if (context.Request.Query.ContainsKey(GUEST_PARAM)) // Check if Guest parameter exists ?Guest=1
                {
                    suc = accountUtilities.GetSessionForUserContext(new GuestUserContext(), true);
                }
                var currentSessionId = (string)context.Request.Query[SESSION_ID_PARAM];
                var tempSessionId = (string)context.Request.Query[NAMED_SESSION_PARAM];
                // NamedSession takes precedence over SessionID when both are present and
                // non-empty.
                if (!string.IsNullOrEmpty(tempSessionId))
                {
                    currentSessionId = tempSessionId;
                }

                if (!String.IsNullOrEmpty(currentSessionId))
                {
                    // A session value that fails validation throws and is swallowed, so suc keeps
                    // whatever the Guest check gave it.
                    try
                    {
                        SessionUserContext testContext = new SessionUserContext
                        {
                            SessionValue = currentSessionId,
                        };
                        suc = accountUtilities.CheckAndGetAuthenticationKey(testContext);
                    }
                    catch (Exception)
                    {
                    }
                }
                string securedUserKey = (string)context.Request.Query[SECURED_USERKEY_PARAM];
                if (!String.IsNullOrEmpty(securedUserKey))
                {
                    try
                    {
                        SecuredUserContext securedUserContext = new SecuredUserContext
                        {
                            SecuredKey = securedUserKey,
                        };
                        suc = accountUtilities.CheckAndGetAuthenticationKey(securedUserContext);
                    }
                    catch (Exception)
                    {
                    }
                }
                // This block has no try/catch, so a failing AuthID lookup escapes Invoke and the
                // next middleware is not reached.
                string authId = (string)context.Request.Query[AUTH_ID_PARAM];
                if (!String.IsNullOrEmpty(authId))
                {
                    var newSuc = accountUtilities.GetUserContextFromAuthId(authId);
                    suc = accountUtilities.CheckAndGetAuthenticationKey(newSuc);
                }

                string userID = (string)context.Request.Query["userid"];
                string password = (string)context.Request.Query["password"];
                // Both userid and password must be non-empty; a failed credential check is logged
                // and leaves suc unchanged.
                if (!String.IsNullOrEmpty(userID) && !String.IsNullOrEmpty(password))
                {
                    log.Info($"Found userid '{userID}' and password param in the url, signing in with the credentials passed in url");
                    try
                    {
                        PasswordCredentialsUserContext puc = new PasswordCredentialsUserContext
                        {
                            UserID = userID,
                            Password = password
                        };
                        suc = accountUtilities.CheckAndGetAuthenticationKey(puc);
                    }
                    catch (Exception ex)
                    {
                        log.Info(ex, $"Error signing in with the auth params userid: '{userID}' and password ");
                    }

                }
                // The assignment and folder checks below exist only when the portal's
                // guest-account setting is on.
                bool guestAccountEnabled = TorveNor.ServiceLayer.ModuleSettingsAccessor<PortalSettings>.GetSettings().EnableGuestAccount;
                if (guestAccountEnabled)
                {
                    string assignmentid = (string)context.Request.Query["assignmentid"];
                    if (!String.IsNullOrEmpty(assignmentid))
                    {
                        try
                        {
                            GuestUserContext userContext = new GuestUserContext();
                            // The guest is signed in for an assignment only if the guest account
                            // is effectively assigned to it.
                            if (assignmentService.IsAccountEffectivelyAssignedTo(userContext, GUEST_ACCOUNT_ID, assignmentid))
                            {
                                suc = accountUtilities.CheckAndGetAuthenticationKey(userContext);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    try
                    {
                        if (!String.IsNullOrWhiteSpace((string)context.Request.Query["folderid"]))
                        {
                            GuestUserContext userContext = new GuestUserContext();
                            string folderId = (string)context.Request.Query["folderid"];
                            var effectivePermissions = folderService.GetAccountEffectivePermission(userContext, folderId, GUEST_ACCOUNT_ID);
                            // Bitmask test: if the permissions combine CanView with other flags,
                            // the AND leaves exactly CanView and the test passes. If the CanView
                            // bit is absent, the result differs and the guest is not signed in.
                            if ((effectivePermissions & FolderPermission.CanView) == FolderPermission.CanView)
                            {
                                suc = accountUtilities.CheckAndGetAuthenticationKey(userContext);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // A context with no matching account causes no sign-in, and the request continues
                // unauthenticated.
                if (suc != null)
                {
                    // only sign in if a session is found
                    var desAccount = accountService.GetCurrentAccount(suc);
                    if (desAccount != null)
                    {
                        await accountUtilities.SignIn(suc, desAccount, false, authentication);
                    }
                }
            }
            await _next(context);
        }
    }

}
