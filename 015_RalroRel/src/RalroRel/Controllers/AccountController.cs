/*
 * Runs the account pages of a web portal: sign-in by password, Active Directory, single sign-on,
 * guest or an existing session id, plus sign-out, self-registration, account confirmation and
 * password recovery and change. Each sign-in path builds or obtains a SessionUserContext and ends
 * in LoginUsingSessionUserContextAndGetRetunUrl, which loads the account, signs the user in
 * through AccountUtilities and picks the destination with GetRedirectUrl. Service failures become
 * user-facing text in VerifyLogin and GetDisplayErrorMessage, and POST Login matches some of that
 * text again to send users to the change-password page. Injected services are only read. State
 * outside the request is the ASP.NET session entry for the SSO return URL and the cookies written
 * or deleted during sign-in and sign-out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading.Tasks;
using RalroRel.Models;
using RalroRel.Models.Account;
using RalroRel.Helpers;
using RalroRel.Utilities;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.SSO;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using System.Security.Claims;
using System.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.Primitives;
using QueryHelpers = Microsoft.AspNetCore.WebUtilities.QueryHelpers;

namespace RalroRel.Controllers
{
    /// <summary>
    /// Class-level Authorize means any action here without AllowAnonymous, such as
    /// OnUnAuthorizedUserException, requires an authenticated user; the sign-in, registration,
    /// confirmation and password actions opt out one by one.
    /// </summary>
    [Authorize]
    public class AccountController : Controller
    {
        /// <summary>
        /// Collaborators arrive through the constructor and are never reassigned. accountService
        /// performs logins, logouts, registration and password operations, and handlerHolder says
        /// whether SSO is enabled and supplies the SSO handler used by Login and Logout.
        /// </summary>
        private readonly AccountService accountService;
        private readonly PortalSettingsModel portalSettingsModel;
        private readonly GroupService groupService;
        private readonly AccountUtilities accountUtilities;
        private readonly SSOHandlerHolder handlerHolder;
        private readonly ContextHolder contextHolder;
        private readonly DeviceUtilities deviceUtilities;
        
        public AccountController(
            AccountService accountService,
            GroupService groupService,
            AccountUtilities accountUtilities,
            PortalSettingsModel portalSettingsModel,
            SSOHandlerHolder handlerHolder,
            DeviceUtilities deviceUtilities,
            ContextHolder contextHolder)
        {
            this.accountService = accountService;
            this.portalSettingsModel = portalSettingsModel;
            this.groupService = groupService;
            this.accountUtilities = accountUtilities;
            this.handlerHolder = handlerHolder;
            this.deviceUtilities = deviceUtilities;
            this.contextHolder = contextHolder;
        }

        #region Login/Logout

        /// <summary>
        /// Chooses, in this order: an automatic SSO redirect, a sign-in with a session id taken
        /// from the query or from the return URL, a redirect to Logout for a user who is already
        /// authenticated, and finally the login form showing any verification error.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public async Task<IActionResult> Login(
            string userId = null,
            string sessionId = null,
            string autoSignIn = null,
            string returnUrl = null)
        {
            LoginViewModel model = new LoginViewModel();
            model.UseChromSSO = ActiveDirectorySettings.GetSettings().USEChromeSSO;
            model.ReturnUrl = returnUrl;
			model = GetLoginViewModel( model );
            // AllowAutoSignIn is set only when the Active Directory AutoSignIn setting is on,
            // autoSignIn is absent or exactly "true", and no session id came in; autoSignIn=false
            // or any sessionId leaves it false.
            if (ActiveDirectorySettings.GetSettings().AutoSignIn)
            {
                if (string.IsNullOrWhiteSpace(autoSignIn) || autoSignIn == "true")
                {
                    if (string.IsNullOrWhiteSpace(sessionId))
                    {
                        model.AllowAutoSignIn = true;
                    }
                }
            }

            //setting autossosignin query parameter is only used in final stage of signing out and should not be used in any other place
            Boolean autoSSOSignIn = true;
            // Boolean.TryParse writes false into autoSSOSignIn when parsing fails, so
            // AutoSSOSignIn=yes disables automatic SSO just as AutoSSOSignIn=false does; only an
            // absent or empty value keeps the default of true.
            String autoSSOSignInString = HttpContext.Request.Query["AutoSSOSignIn"].ToString();
            if (!String.IsNullOrEmpty(autoSSOSignInString))
            {
                Boolean.TryParse(autoSSOSignInString, out autoSSOSignIn);
            }

            model.AutoSsoSignIn = autoSSOSignIn;

			//if sso mode is enabled then we try to sso sign in automatically and redirect user to decisions.
			//we do this only if this is the first time user landed on login page and sso-autosignin is allowed.
			//if autoSignin is disallowed then the login page will load and will show the sso sso sign in button.
			//if signout was performed and we send user back to the login page the autosso sign should be disallowed
			if (autoSSOSignIn && string.IsNullOrEmpty(sessionId) && handlerHolder.IsSSOEnabled && handlerHolder.Handler != null)
			{
                // SingleSignOn returns the handler's SSO URL when no SSO session exists, the
                // post-login URL after a successful session sign-in, or null. Only a null result
                // lets the page go on, and it also replaces returnUrl for the steps below.
                returnUrl = await SingleSignOn(returnUrl);
				if (!string.IsNullOrEmpty(returnUrl))
				{
					return Redirect(returnUrl);
                }
			}

			// A userId, which Logout forwards from appUserId, pre-fills the e-mail field and marks
			// the form as signing in with a different account.
			if (!string.IsNullOrEmpty(userId))
			{
				model.Email = userId;
				model.SignInWithDifferentAccount = true;
			}

			// Pulls a session id out of the return URL. For "/Home/Index?SessionID=abc&Tab=2" the
			// substring "SessionID=abc&Tab=2" parses to keys SessionID and Tab, so sessionId
			// becomes "abc". Whenever this branch runs it overwrites the sessionId argument.
			if (!string.IsNullOrEmpty(returnUrl) && returnUrl.Contains("SessionID", StringComparison.OrdinalIgnoreCase))
			{
				int index = returnUrl.IndexOf("SessionID", StringComparison.OrdinalIgnoreCase);
                var returnUrlSubstring = returnUrl.Substring(index);
                var query = QueryHelpers.ParseQuery(returnUrlSubstring);
                // If the text appears but not as a query key, FirstOrDefault yields a default pair
                // whose empty StringValues converts to a null string, so no session sign-in
                // follows.
                sessionId = query.FirstOrDefault(t => t.Key.Equals("SessionID", StringComparison.OrdinalIgnoreCase)).Value;
			}

			string error = string.Empty;
			// VerifyLogin runs the full check of the session with the caller's IP. On failure the
			// translated message stays in error and is shown on the form instead of being thrown.
			if (!string.IsNullOrEmpty(sessionId))
			{
				SessionUserContext sessionUserContext = new SessionUserContext { SessionValue = sessionId };
				if (VerifyLogin(
                        sessionUserContext,
                        out error))
				{
					return await LoginUsingSessionUserContext(
                        sessionUserContext,
                        false,
                        returnUrl);
				}
			}

            // An already authenticated user who got this far without a usable session is sent to
            // Logout first; the return URL goes along as appReturnUrl, so Logout can route back
            // here with it.
            if (HttpContext.User.Identity.IsAuthenticated)
            {
                return RedirectToAction(
                    "Logout",
                    new { appReturnUrl = returnUrl });
            }

			ViewData["ReturnUrl"] = returnUrl;
			model.Error = error;
            
            return View(model);
        }

		/// <summary>
		/// Tries the posted credentials as a password account first and then as an Active Directory
		/// user. Any failure, including "no session from either path", is caught and shown on the
		/// form or turned into a change-password redirect.
		/// </summary>
		[HttpPost, AllowAnonymous, ValidateAntiForgeryToken]
		public async Task<IActionResult> Login(LoginViewModel model, string returnUrl = null)
        {
            ViewData["ReturnUrl"] = returnUrl;
            
            if (ModelState.IsValid)
            {
                try
                {
                    SessionUserContext session = null;
                    PasswordCredentialsUserContext userContext = new PasswordCredentialsUserContext
                    {
                        UserID = model.Email,
                        Password = model.Password
                    };

                    string error = string.Empty;
                    // fullSignIn is false, so the credentials are checked with the caller's IP
                    // without creating a session; LoginUser creates the session on the next
                    // branch.
                    bool result = VerifyLogin(
                        userContext,
                        out error,
                        false);

                    if (result &&
                        userContext != null)
                    {
                        session = accountService.LoginUser(userContext);
                    }
                    else
                    {
                        // When the password check fails or throws, the same e-mail and password
                        // are validated against Active Directory, and a valid directory user is
                        // logged in by account name.
                        if (accountService.IsValidActiveDirectoryUser(
                                model.Email,
                                model.Password))
                        {
                            session = DoActiveDirectoryLogin(model.Email);
                        }
                    }

                    if (session == null)
                    {
                        // Thrown into the catch below, so both failed paths produce the same form
                        // error, "Invalid Username or Password".
                        throw new Exception("Invalid Username or Password");
                    }

                    return await LoginUsingSessionUserContext(session, model.RememberMe, returnUrl);
                }
                catch (Exception e)
                {
                    log.Error(e);
                    // The inner exception, when there is one, is what gets translated. For
                    // UserMustChangePassword GetDisplayErrorMessage returns exactly
                    // "MustChangePassword:You must change your password", which is one of the
                    // texts matched next.
                    model.Error = GetDisplayErrorMessage(e.InnerException ?? e);
                    if (model.Error.Contains("PasswordExpire") ||
                        model.Error.Contains("MustChangePassword:You must change your password"))
                    {
                        // The e-mail is URL-encoded here and decoded again by the GET
                        // ChangePassword action to pre-fill that form.
                        return RedirectToAction(
                            "ChangePassword",
                            new { userName = WebUtility.UrlEncode(model.Email) });
                    }

                    ModelState.AddModelError(string.Empty, model.Error);

					// Fills the settings-driven fields again, such as help links, guest and
					// registration flags, on the model rebuilt from the post before the form is
					// shown again.
					model = GetLoginViewModel(model);
                    return View(model);
                }
            }

			model = GetLoginViewModel(model);
            return View(model);
        }

        /// <summary>
        /// Logs a directory user in by account name. On any failure it may first create the portal
        /// account, then tries exactly once more.
        /// </summary>
        public SessionUserContext DoActiveDirectoryLogin(string email)
        {
            SessionUserContext session = null;
            WindowsLoginUserContext context = new WindowsLoginUserContext
            {
                AccountName = email
            };
            
			try
			{
                session = accountService.LoginUser( context );
            }
			catch ( Exception e )
			{
                // Any failure of the first login triggers a lookup of the directory server
                // registration for this e-mail; the account is added only when that registration
                // allows creating users on initial login.
                ActiveDirectoryServerRegistation registation =
                    ActiveDirectoryServices.Instance.GetActiveDirectoryServerRegistationForUser(email);
                
                if (registation != null &&
                    registation.AutoCreateUsersOnInitialLogin)
                {
                    ActiveDirectoryServices.Instance.AddActiveDirectoryAccount(email);
                }

                // The second attempt runs whether or not an account was added, so its exception
                // reaches the caller; POST Login turns it into a form error.
                session = accountService.LoginUser(context);
			}

            return session;
        }

        /// <summary>
        /// Returns a URL for the caller to redirect to, or null when the login page should render.
        /// </summary>
        public async Task<string> SingleSignOn(string returnUrl)
        {
            string error = null;

            // Read from the request's ReturnURL value. When it is present it is also stored in the
            // ASP.NET session under SSO_ReturnURL.
            returnUrl = HttpContext.Request.GetValue("ReturnURL");
            if (returnUrl != null)
            {
                HttpContext.Session.SetString("SSO_ReturnURL", returnUrl);
            }

            string sessionId = null;
            // A null result means the handler found no SSO session in the request.
            SSOSessionLoginResult sessionResult = handlerHolder.Handler.GetSessionFromRequest(HttpContext);
            if (sessionResult != null)
            {
                sessionId = sessionResult.SessionId;
            }
            else
            {
                /* didn't get a session, means they aren't logged in to SSO. Here we can perform a challenge to
                 redirect them to the SSO page. */
                return handlerHolder.Handler.GetSsoUrl(HttpContext);
            }

            SessionUserContext sessionUserContext = new SessionUserContext { SessionValue = sessionId };
            // A result with an empty session id, or one that fails VerifyLogin, yields null, and
            // Login then shows its form.
            if (!string.IsNullOrEmpty(sessionId) && VerifyLogin(sessionUserContext, out error))
            {
                return await LoginUsingSessionUserContextAndGetRetunUrl(
                    sessionUserContext,
                    false, 
                    returnUrl);
            }

            return null;
        }

        /// <summary>
        /// Wraps CheckUserContext so callers get true or false plus a display message. Every
        /// exception is logged and translated, never rethrown.
        /// </summary>
        private bool VerifyLogin(
            AbstractUserContext userContext,
            out string error,
            bool fullSignIn = true)
        {
            error = string.Empty;

            try
            {
                return CheckUserContext(userContext, fullSignIn);
            }
            catch (FaultException<FrameworkFault> e)
            {
                log.Error(e, "Error getting user account. ErrorCode = " + e.Detail?.ErrorCode.ToString(CultureInfo.CurrentCulture) ?? string.Empty);
                error = GetDisplayErrorMessage(e);
            }
            catch (Exception e)
            {
                log.Error(e);
                // Non-fault messages tagged [BusinessRule] are shown with the tag removed, e.g.
                // "[BusinessRule]Account locked" becomes "Account locked"; other messages go
                // through GetDisplayErrorMessage.
                if (e.Message.Contains("[BusinessRule]"))
                {
                    error = e.Message.Replace("[BusinessRule]", "");
                }
                else
                {
                    error = GetDisplayErrorMessage(e);
                }
            }
            return false;
        }

        /// <summary>
        /// A configured login flow takes precedence over the computed URL. With flow id "F1" and
        /// virtual path "/Primary" the target is
        /// "/Primary?FlowId=F1&amp;ForceFormat=true&amp;Location=Maximized&amp;Chrome=Off", and
        /// returnURL is not used.
        /// </summary>
        private ActionResult RedirectAfterLogin(string returnURL)
        {
            string loginUserUIFlowID = portalSettingsModel.PortalSettings.LoginUserUIFlowId;
            if (!string.IsNullOrEmpty(loginUserUIFlowID))
            {
                string portalRelativeUrl = HttpContext.Request.GetVirtualPath();
                return Redirect(portalRelativeUrl+ "?FlowId=" + loginUserUIFlowID + "&ForceFormat=true&Location=Maximized&Chrome=Off");
            }
            else
            {
                return Redirect(returnURL);
            }
        }

        private async Task<IActionResult> LoginUsingSessionUserContext(
            SessionUserContext session,
            bool rememberMe,
            string returnUrl)
        {
            string redirectUrl = await LoginUsingSessionUserContextAndGetRetunUrl(
                session,
                rememberMe,
                returnUrl);

            return RedirectAfterLogin(redirectUrl);
        }

        /// <summary>
        /// Shared final step of every sign-in: loads the account for the session, signs in through
        /// AccountUtilities with the authentication type name "SessionUserContext", then computes
        /// the destination, which can depend on the session's groups.
        /// </summary>
        private async Task<string> LoginUsingSessionUserContextAndGetRetunUrl(
            SessionUserContext session,
            bool rememberMe,
            string returnUrl)
        {
            // Callers must pass a session; null raises ArgumentNullException before any service
            // call.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            Account account = accountService.GetCurrentAccount(session);

            await accountUtilities.SignIn(
                session, 
                account,
                rememberMe,
                nameof(SessionUserContext));

            return GetRedirectUrl(session, returnUrl);
        }

        /// <summary>
        /// With an SSO handler only local cookies are cleared and the handler's logout URL decides
        /// the next page. Without one the server session is ended, the cookie sign-in removed, and
        /// the user sent back to GET Login.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public async Task<IActionResult> Logout(string appReturnUrl, string appUserId)
        {
            if(handlerHolder.Handler != null)
            {
                // The logout URL is obtained before cookies are cleared. An empty URL renders the
                // local logout view; otherwise the browser goes to that URL.
                String logoutUrl = handlerHolder.Handler.GetLogoutUrl(HttpContext);

                this.ClearCookies();

                if (String.IsNullOrEmpty(logoutUrl))
                {
                    return View();
                }
                else
                {
                    return Redirect(logoutUrl);
                }
                
            }
            else
            {

                String sessionId = null;
                // The session id comes from the session cookie first and from the SessionID query
                // value only when that cookie is absent.
                string cookie = Request.Cookies["DecisionsSessionID"];

                if (cookie != null)
                {
                    sessionId = cookie;
                }
                else
                {
                    sessionId = (string)Request.Query["SessionID"];
                }

                if (!string.IsNullOrEmpty(sessionId))
                {
                    // Ends the server-side session; when neither source supplied an id, this is
                    // skipped and only the local sign-out below happens.
                    accountService.Logout(new SessionUserContext { SessionValue = sessionId });
                }

                await HttpContext.SignOutAsync("Cookies");

                this.ClearCookies();

                // An empty principal makes the rest of this request see an anonymous user.
                HttpContext.User = new ClaimsPrincipal();

                string returnUrl = GetRelativeUrl(appReturnUrl);
                // The return URL is cut down to path and query by GetRelativeUrl, or replaced by
                // the portal base URL when none was given; userId pre-fills the login form.
                return RedirectToAction("Login", "Account", new { sso = false, returnUrl = returnUrl ?? HttpContext.Request.GetPortalBaseUrl(contextHolder, deviceUtilities), userId = appUserId });
            }
        }

        #endregion
        #region Register User
        [AllowAnonymous]
        public IActionResult RegisterUser()
        {
            RegisterUserViewModel registerUserViewModel = new RegisterUserViewModel();
            PortalSettings portalSettings = portalSettingsModel.PortalSettings;

            // Self-registration is refused by an exception when portal settings are missing or
            // disallow it; the POST action repeats the check, so posting directly is refused too.
            if (portalSettings == null || !portalSettings.AllowSelfRegisterUsers)
                throw new Exception("You are not allowed to register yourself, please contact administrator");

            registerUserViewModel.TermsAndCondition = portalSettings?.TermsOfServices;
            registerUserViewModel.RegisteredUsersMustConfirm = portalSettings?.RegisteredUsersMustConfirm ?? false;

            return View(registerUserViewModel);
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<IActionResult> RegisterUser(RegisterUserViewModel model)
        {
            PortalSettings portalSettings = portalSettingsModel.PortalSettings;
            bool login = false;

            if (portalSettings == null || !portalSettings.AllowSelfRegisterUsers)
                throw new Exception("You are not allowed to register yourself, please contact administrator");

            if (ModelState.IsValid)
            {
                try
                {
                    if (model != null)
                    {
                        // IsConfirmed is the inverse of RegisteredUsersMustConfirm, so accounts
                        // that need confirmation start unconfirmed until ConfirmAccount runs with
                        // their code.
                        Account account = new Account
                        {
                            EmailAddress = model.EmailAddress,
                            AuthenticationType = UserAuthenticationType.Password,
                            UserType = AccountType.Person,
                            CanUsePortal = true,
                            IsActive = true,
                            FirstName = model.FirstName,
                            IsConfirmed = !portalSettings.RegisteredUsersMustConfirm,
                            EntityDescription = GetEntityDescription(model),
                        };

                        Address address = GetAddress(model);

                        Group[] groups = portalSettings?.DefaultGroups;

                        // The new account gets the portal's default groups, the password, an
                        // address built from the form and the phone number in one service call.
                        accountService.AddNewAccountWithoutUserContext(
                            account,
                            groups: groups,
                            password: model.Password,
                            address: address,
                            phoneNumberString: model.PhoneNumber);

                        // With confirmation required a confirmation mail is sent and nobody is
                        // signed in. Otherwise only a flag is set and sign-in happens after the
                        // try block, so its errors are not shown as registration errors.
                        if (portalSettings.RegisteredUsersMustConfirm)
                        {
                            accountService.SendConfirmationEmailToAccount(model.EmailAddress);
                            return RedirectToAction("RegistrationSuccessful");
                        }
                        else
                        {
                            login = true;
                        }
                    }
		        }
		        catch (Exception e)
		        {
                    // A registration error shows its message on the form and leaves login false,
                    // so the form is redisplayed.
                    ModelState.AddModelError("", e.Message);
					model.Error = e.Message;
                }

                if (login)
                {
                    PasswordCredentialsUserContext userContext = new PasswordCredentialsUserContext
                    {
                        UserID = model.EmailAddress,
                        Password = model.Password
                    };

                    // The new credentials are exchanged for a session with the caller's IP. A null
                    // return URL lets GetRedirectUrl choose between the portal base URL and the
                    // studio URL.
                    SessionUserContext session = await GetSessionValueForUserContext(userContext, true);
                    return await LoginUsingSessionUserContext(session, false, null);
                }
            }

            // If we got this far, something failed, redisplay form
            return View(model);
        }
        #endregion


        #region Generic Errors
        public IActionResult OnUnAuthorizedUserException()
        {
            // Returns a script instead of a redirect: the browser itself navigates the window to
            // the logout action once the script runs.
            return Content("<script>window.location='" + Url.Action("logout", "account") + "'</script>");
        }
        #endregion

        [AllowAnonymous]
        public IActionResult RegistrationSuccessful()
        {
            return View();
        }

        #region Forgot Password

        [AllowAnonymous]
        public IActionResult ForgotPassword(string userName = null)
        {
            ForgotPasswordInitialModel model = new ForgotPasswordInitialModel();
            model.UserName = userName;
            // Pre-selects the reset-link option; the POST action compares against this exact text.
            model.SelectedAssistanceOption = "Reset the password";
            return View(model);
        }

        [AllowAnonymous]
        [HttpPost]
        public IActionResult ForgotPassword(ForgotPasswordInitialModel model)
        {
            if (model != null && ModelState.IsValid)
            {
                try
                {
                    model.UserName = model.UserName;
                    // Only the exact text "Reset the password" sends a reset link; any other value
                    // continues to the security-question path.
                    if (model.SelectedAssistanceOption == "Reset the password")
                    {
                        accountService.SendResetPasswordLink(model.UserName);
                        model.Message = "Reset password link has been sent to '" + model.UserName + "'";
                        return View("~/Views/Account/ResetPasswordMessage.cshtml", model);
                    }

                    ForgotPasswordShowSecurityQuestionModel questionModel = new ForgotPasswordShowSecurityQuestionModel();

                    // An account without a security question ends in the same generic failure as
                    // any exception, because the throw below lands in this method's catch.
                    string question = accountService.GetSecurityQuestionForAccount(model.UserName);

                    if (!string.IsNullOrEmpty(question))
                    {
                        questionModel.SecurityQuestion = question;
                        questionModel.Username = model.UserName;
                    }
                    else
                    {
                        throw new Exception("Password Assistance failed to proceed");
                    }
                    return View("~/Views/Account/SecurityQuestion.cshtml", questionModel);
                }
                catch (Exception ex)
                {
                    // Every failure in the try block, whatever its cause, produces this one
                    // message.
                    this.ModelState.AddModelError("Error", "Password Assistance failed to proceed");
                }
            }

            return View(model);
        }
        [AllowAnonymous]
        public IActionResult SubmitSecurityQuestionsAnswer(ForgotPasswordShowSecurityQuestionModel model)
        {
            if (model != null && ModelState.IsValid)
            {
                try
                {
                    ForgotPasswordChoosePasswordModel choosePasswordModel = new ForgotPasswordChoosePasswordModel();

                    // A correct answer moves on to choosing a password. A wrong one stays on the
                    // question view with a field error, and service errors show their raw message
                    // there.
                    bool isVerified = accountService.ConfirmSecurityAnswerForAccount(model.Username, model.SecurityAnswer);

                    if (isVerified)
                    {
                        choosePasswordModel.Username = model.Username;
                        // Only the user name is copied into the choose-password model; the final
                        // step reads SecurityAnswer from its own posted model and sends it with
                        // the new password.
                        return View("~/Views/Account/_ChangePasswordAssistance.cshtml", choosePasswordModel);
                    }
                    else
                        ModelState.AddModelError("SecurityAnswer", "Incorrect Security Answer");
                }
                catch (Exception e)
                {
                    model.Error = e.Message;
                }
            }
            return View("~/Views/Account/SecurityQuestion.cshtml", model);
        }


        [AllowAnonymous]
        public IActionResult SubmitSecurityQuestionAnswerAndPassword(ForgotPasswordChoosePasswordModel model)
        {
            if (model != null && ModelState.IsValid)
            {
                try
                {
                    // A password that fails the rules throws a plain Exception, caught below as
                    // the generic message. An InvalidPasswordException from the service shows its
                    // own text instead.
                    if (accountService.IsValidPassword(model.Password))
                    {
                        accountService.CheckSecurityAnswerAndSetPassword(model.Username, model.SecurityAnswer, model.Password);
                        return View("~/Views/Account/_ChangePasswordMessage.cshtml");
                    }
                    else
                        throw new Exception("Password Assistance failed to proceed");
                }
                catch (InvalidPasswordException e)
                {
                    this.ModelState.AddModelError("", e.Message);
                }
                catch (Exception e)
                {
                    model.Error = e.Message;
                }
            }
            return View("~/Views/Account/_ChangePasswordAssistance.cshtml", model);
        }

        [AllowAnonymous]
        public IActionResult ResetPassword(string t = null)
        {
            ResetPasswordModel model = new ResetPasswordModel();
            try
            {
                // Only an accepted token is stored in the model. Otherwise the view receives the
                // error message and no token.
                accountService.AuthenticateResetPasswordTokenKey(t);
                model.TokenKey = t;
            }
            catch (Exception e)
            {
                model.Error = e.Message;
            }
            return View("~/Views/Account/ResetPassword.cshtml", model);
        }
        #endregion

        #region Change Password
        [AllowAnonymous]
        public IActionResult ChangePassword(string userName)
        {
            var model = new ChangePasswordModel();
            if (!String.IsNullOrEmpty(userName))
            {
                // Decodes the name that POST Login encoded in its redirect; without it the e-mail
                // field starts empty.
                model.EmailAddress = WebUtility.UrlDecode(userName);
            }

            return View(model);
        }

        [AllowAnonymous]
        [HttpPost]
        public IActionResult ChangePassword(ChangePasswordModel model)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    if (accountService.IsValidPassword(model.NewPassword))
                    {
                        accountService.ChangeUserPassword(
                            model.EmailAddress,
                            model.ExistingPassword,
                            model.NewPassword);
                    }

                    return View("~/Views/Account/ChangePasswordSuccessMessage.cshtml", model);
                }
                catch (FaultException<FrameworkFault> e)
                {
                    log.Error(e);
                    // Only this framework error code has its own message shown, with the
                    // [BusinessRule] tag stripped; any other fault shows "Invalid User/Password".
                    if (e.Detail != null &&
                        e.Detail.ErrorCode == 30111)
                    {
                        this.ModelState.AddModelError("", e.Message.Replace("[BusinessRule]", ""));
                    }
                    else
                    {
                        this.ModelState.AddModelError("", "Invalid User/Password");
                    }
                }
                catch (InvalidPasswordException e)
                {
                    log.Error(e);
                    this.ModelState.AddModelError("", e.Message);
                }
                catch (Exception e)
                {
                    log.Error(e);
                    this.ModelState.AddModelError("", "Error Changing Password, Contact System Administrator");
                }
            }

            return View(model);
        }
        #endregion

        private IActionResult RedirectToLocal(string returnUrl){
            return Redirect(returnUrl);
        }

        #region Helper Methods

        /// <summary>
        /// Refused when the portal's EnableGuestAccount setting is off. Otherwise the guest context
        /// is checked without creating a session, exchanged for a session and signed in. Errors are
        /// logged and rethrown, not shown on a form.
        /// </summary>
        [AllowAnonymous]
        public async Task<IActionResult> LoginAsGuest(bool rememberMe, string returnUrl)
        {
            try
            {
                GuestUserContext guestUserContext = new GuestUserContext();
                if (!ModuleSettingsAccessor<PortalSettings>.GetSettings().EnableGuestAccount)
                {
                    throw new Exception("Guest account is not enabled on portal");
                }

                CheckUserContext(guestUserContext, false);
                SessionUserContext userContext = accountUtilities.GetSessionForUserContext(guestUserContext, true);
                return await LoginUsingSessionUserContext(userContext, rememberMe, returnUrl);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
        }
        
        /// <summary>
        /// Builds a text block of the filled-in fields inside minimal HTML. With FirstName "Ann"
        /// and Zip "123" the result is "&lt;html&gt;&lt;body&gt;&lt;p&gt;&lt;span&gt;Name
        /// :Ann\r\nZip :123\r\n&lt;/span&gt;&lt;/p&gt;&lt;/body&gt;&lt;/html&gt;"; with no fields
        /// filled it returns null.
        /// </summary>
        private string GetEntityDescription(RegisterUserViewModel model)
        {
            string resultString = string.Empty;
            if (model != null)
            {
                if (!string.IsNullOrEmpty(model.FirstName))
                {
                    resultString = string.Format("{0}Name :{1}\r\n", resultString, model.FirstName);
                }

                if (!string.IsNullOrEmpty(model.Address))
                {
                    resultString = string.Format("{0}Address :{1}\r\n", resultString, model.Address);
                }

                if (!string.IsNullOrEmpty(model.State))
                {
                    resultString = string.Format("{0}State :{1}\r\n", resultString, model.State);
                }

                if (!string.IsNullOrEmpty(model.Zip))
                {
                    resultString = string.Format("{0}Zip :{1}\r\n", resultString, model.Zip);
                }

                if (!string.IsNullOrEmpty(model.PhoneNumber))
                {
                    // Phone has no trailing line break because it is appended last.
                    resultString = string.Format("{0}Phone :{1}", resultString, model.PhoneNumber);
                }
            }

            //if the resultstring is not empty then return it in html paragraph format
            if (!string.IsNullOrEmpty(resultString))
            {
                return String.Format("<html><body><p><span>{0}</span></p></body></html>", resultString);
            }

            return null;
        }

        /// <summary>
        /// Copies the registration address fields into an Address; a null model gives null.
        /// </summary>
        private Address GetAddress(RegisterUserViewModel model)
        {
            if (model != null)
            {
                Address address = new Address
                                      {
                                          AddressLine1 = model.Address,
                                          State = model.State,
                                          PostalCode = model.Zip,
                                          City = model.City
                                      };
                return address;
            }

            return null;
        }

        /// <summary>
        /// Turns a user context into a session. It may swallow a missing-account error by signing
        /// the cookie user out and returning null.
        /// </summary>
        public async Task<SessionUserContext> GetSessionValueForUserContext(
            AbstractUserContext userContext,
            bool signOutIfAccountMissing = true)
        {
            try
            {
                SessionUserContext sessionUserContext = null;
                // Credential-bearing contexts are exchanged for a new session with the caller's
                // IP. Any other context is cast to SessionUserContext, which throws
                // InvalidCastException for other types.
                if (userContext is PasswordCredentialsUserContext
                    || userContext is GuestUserContext
                    || userContext is ImpersonateUserContext)
                {
                    sessionUserContext = accountService.LoginUserWithIP(
                        userContext,
                        UserContextHolder.GetRemoteIPAddress(HttpContext));
                }
                else
                {
                    sessionUserContext = (SessionUserContext)userContext;
                }

                return sessionUserContext;
            }
            catch (Exception e)
            {
                // Only when signOutIfAccountMissing is true and the lowercased message contains
                // "no account was found with userid" is the error swallowed; every other error is
                // rethrown.
                if (signOutIfAccountMissing && e.Message.ToLower().Contains("no account was found with userid"))
                {
                    await HttpContext.SignOutAsync("Cookies");
                }
                else
                {
                    throw;
                }
            }
            return null;
        }

        public bool CanRedirectToStudioPortal(AbstractUserContext userContext)
        {
            bool result = false;
            IEnumerable<Group> groups = groupService.GetMyGroups(userContext);
            // Group ids are compared exactly, with case, against the two names; membership in
            // either group sends the user to the studio path.
            if (groups.Any(g => g.GroupId == "DESIGNERS GROUP" || g.GroupId == "ADMINISTRATORS GROUP"))
            {
                result = true;
            }

            return result;
        }

        private LoginViewModel GetLoginViewModel(LoginViewModel model)
        {
            // When the internal portal settings are missing, the model is returned unchanged and
            // keeps its defaults.
            var settings = PortalSettingsService.GetInternalPortalSettings();
            if (settings != null)
            {
                model.ContactUsUrl = settings.ContactUsURL;
                model.HelpUrl = settings.HelpURL;
                model.HideForgotPassword = settings.HideForgotPasswordLink || PasswordHandlerRegistry.PasswordHandler != null ? true : false;
                model.ShowRememberMe = PortalSettingsService.Instance.ShowRememberMe();
                model.CanRegister = PortalSettingsService.Instance.CanRegisterUsers();
                model.LoginAsGuest = settings.EnableGuestAccount;
                model.EnableGuestAccount = settings.EnableGuestAccount;
            }
            return model;
        }

        public string GetRedirectUrl(AbstractUserContext userContext, string returnUrl)
        {
            if (!string.IsNullOrEmpty(returnUrl) && returnUrl.Length > 1 && IsPortalUrl(returnUrl))
            {
                return returnUrl;
            }

            string urlToRedirect = HttpContext.Request.GetPortalBaseUrl(null, deviceUtilities);
            if (CanRedirectToStudioPortal(userContext))
            {
                urlToRedirect = HttpContext.Request.GetVirtualPath() + "/studio/";
            }

            return urlToRedirect;
        }

        private bool IsPortalUrl(string url)
        {
            if (Url.IsLocalUrl(url))
            {
                return true;
            }

            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && string.Equals(uri.Host, HttpContext.Request.Host.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The result is true whenever the service call returns; failures leave as the service's
        /// exception for the caller to handle.
        /// </summary>
        public bool CheckUserContext(
            AbstractUserContext userContext,
            bool fullSignIn)
        {
            bool valid = true;

            try
            {
                // A full sign-in checks the context with the caller's IP, passing it in both
                // context positions. Otherwise the IP check runs without a login.
                if (fullSignIn)
                {
                    accountService.CheckUserContextWithIpAddress(
                        userContext, 
                        userContext, 
                        UserContextHolder.GetRemoteIPAddress(HttpContext));
                }
                else
                {
                    accountService.CheckUserContextWithIpAddressWithoutLogin(
                        UserContextHolder.GetRemoteIPAddress(HttpContext), 
                        userContext);
                }
            }
            catch (Exception)
            {
                valid = false;
                throw;
            }

            return valid;
        }

        public string GetDisplayErrorMessage(Exception ex)
        {
            // The default text also covers any exception that matches none of the checks below.
            string errMessageToDisplay = "Invalid Username or Password";
            if (ex != null)
            {
                if (ex is UserMustChangePassword)
                {
                    return "MustChangePassword:You must change your password";
                }
                // Later checks override earlier ones: a message containing both
                // "MaxNumberOfAttempts" and "license" ends as "License Invalid or Expired". These
                // Contains checks are case-sensitive; only the Offline Mode check ignores case.
                if (ex.Message.Contains("PasswordExpire") || ex.Message.Contains("MustChangePassword:You must change your password") || ex is InvalidIPAddressException)
                {
                    errMessageToDisplay = ex.Message;
                }

                if (ex.Message.Contains("MaxNumberOfAttempts"))
                {
                    errMessageToDisplay = "Max Number Of Attempts Reached";
                }

                if (ex.Message.Contains("license"))
                {
                    errMessageToDisplay = "License Invalid or Expired";
                }

                //the message may have extra text something like "There was an exception ..... The server is in Offline Mode ....."
                if (ex.Message.IndexOf("server is in Offline Mode", StringComparison.OrdinalIgnoreCase) > -1)
                {
                    errMessageToDisplay = "The server is in Offline Mode and only Administrators are allowed to access.";
                }
            }

            return errMessageToDisplay;
        }

        /// <summary>
        /// URL-decodes and then keeps only path and query of absolute URLs.
        /// "https%3A%2F%2Fportal.local%2Fapp%3Fid%3D7" becomes "/app?id=7", a relative "/app" comes
        /// back as "/app", and empty input gives null.
        /// </summary>
        public string GetRelativeUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            url = WebUtility.UrlDecode(url);

            Uri uri = null;
            Uri.TryCreate(url, UriKind.Absolute, out uri);

            if (uri != null)
            {
                return uri.PathAndQuery;
            }
            else
            {
                return url;
            }
        }
        #endregion

        #region Confirm Account

        [HttpGet, AllowAnonymous]
        public IActionResult ConfirmAccount()
        {
            // The code comes from the id query value. The account is confirmed first and then
            // looked up by the same code, so the view can show "First Last" and the e-mail when it
            // is found.
            string confirmationCode = (string)HttpContext.Request.Query[@"id"];
            accountService.ConfirmAccount(confirmationCode);

            Account account = accountService.GetAccountByConfirmationCode(confirmationCode);
            ConfirmAccountModel model = new ConfirmAccountModel();

            //if found then we send name and email address to the view to display.
            if (account != null)
            {
                model.Name = string.Format("{0} {1}", account.FirstName, account.LastName);
                model.EmailAddress = account.EmailAddress;
            }

            return View(model);
        }
        #endregion

        private void ClearCookies()
        {
            // The AFKey cookie is exempted from clearing.
            foreach (string cookieName in this.Request.Cookies.Keys)
            {
                // The exempt name is the configured ApplicationName plus ".AFKey"; every other
                // cookie this request sent is deleted.
                if (!(cookieName.Equals(TorveNor.ServiceLayer.Settings.GetSettings().ApplicationName + ".AFKey")))
                {
                    HttpContext.DeleteCookie(cookieName);
                }
             }

        }

        /// <summary>
        /// One logger shared by every instance of the controller.
        /// </summary>
        private static Log log = new Log(typeof(AccountController));
    }
}
