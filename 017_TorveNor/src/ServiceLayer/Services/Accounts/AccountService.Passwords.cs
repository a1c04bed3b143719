using System;
using System.Globalization;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Notification;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    /// <summary>
    /// Sessions (time zone, action types, impersonation), passwords and security questions,
    /// confirmation, email address, culture and popup notification settings of accounts.
    /// </summary>
    public partial class AccountService
    {
        #region Login and sessions

        /// <summary>
        /// Like LoginUser; the new session takes the given time zone (see SpecifySessionTimezone).
        /// </summary>
        public SessionUserContext LoginUserWithTimeZoneInfo(AbstractUserContext context, string timeZoneId)
        {
            ResolveTimeZone(timeZoneId);
            SessionUserContext session = LoginUser(context);
            SpecifySessionTimezone(session, timeZoneId);
            return session;
        }

        /// <summary>
        /// Like LoginUser, but a session context is not handed back as it is: its account gets a
        /// session of its own (from the context the session was created from, when it was kept).
        /// </summary>
        public SessionUserContext LoginWithoutSharedSession(AbstractUserContext context)
        {
            SessionUserContext sessionContext = context as SessionUserContext;
            if (sessionContext == null)
            {
                return LoginUser(context);
            }
            CheckUserContext(sessionContext);
            AbstractUserContext source = sessionContext.CreatedFromContext;
            if (source == null || source is SessionUserContext)
            {
                source = new LocalImpersonationContext(sessionContext.GetAccount().AccountID);
            }
            return LoginUser(source);
        }

        public SessionUserContext LoginWithoutSharedSessionWithTimeZoneInfo(AbstractUserContext context, string timeZoneId)
        {
            ResolveTimeZone(timeZoneId);
            SessionUserContext session = LoginWithoutSharedSession(context);
            SpecifySessionTimezone(session, timeZoneId);
            return session;
        }

        /// <summary>
        /// Keeps the time zone with the session's additional data; an empty id clears it. An id
        /// the server does not know is refused.
        /// </summary>
        public void SpecifySessionTimezone(SessionUserContext context, string timeZoneId)
        {
            CheckUserContext(context);
            TimeZoneInfo timeZone = ResolveTimeZone(timeZoneId);
            UpdateAdditionalSessionData(context.SessionValue, data => data.TimeZoneId = timeZone?.Id);
        }

        /// <summary>
        /// The account a valid session belongs to; null when the session is unknown or expired.
        /// Knowing a session id already gives its use, so any valid caller may ask.
        /// </summary>
        public string GetAccountIDBySessionID(AbstractUserContext userContext, string sessionID)
        {
            CheckUserContext(userContext);
            if (string.IsNullOrEmpty(sessionID))
            {
                return null;
            }
            return SessionService.Instance.GetLoggedInUserID(sessionID);
        }

        /// <summary>
        /// The entity action types the client of the session shows, kept with the session's
        /// additional data.
        /// </summary>
        public void SetSessionActionsType(AbstractUserContext userContext, EntityActionType[] actionType)
        {
            CheckUserContext(userContext);
            UpdateAdditionalSessionData(GetSessionIdOf(userContext), data => data.ActionType = actionType ?? new EntityActionType[0]);
        }

        /// <summary>
        /// True when the administrator account made at setup still has its default password.
        /// </summary>
        public bool IsInstanceUsingDefaultSettings()
        {
            Account admin = orm.Fetch(ADMINISTRATOR_ACCOUNT_ID);
            return admin != null && admin.CheckPassword(DEFAULT_ADMINISTRATOR_PASSWORD);
        }

        /// <summary>
        /// The authId of the portal urls for the context: its password credentials (or those its
        /// session was created from), encrypted as the portal reads them back. Null when the
        /// context was not made from credentials.
        /// </summary>
        public string GetAuthenticationId(AbstractUserContext userContext)
        {
            CheckUserContext(userContext);
            AbstractUserContext source = userContext is SessionUserContext session ? session.CreatedFromContext : userContext;
            string authString = null;
            if (source is PasswordCredentialsUserContext credentials)
            {
                authString = string.Format("{0}|{1}", credentials.UserID, credentials.Password);
            }
            else if (source is WindowsLoginUserContext windowsLogin)
            {
                authString = string.Format("{0}|{1}", ACTIVE_DIRECTORY_AUTH_USER, windowsLogin.AccountName);
            }
            if (authString == null)
            {
                return null;
            }
            EncryptionHelper helper = new EncryptionHelper(EncryptionScheme.Probabilistic);
            return Convert.ToBase64String(helper.DefaultEncryptString(authString, SymetricalCryptographyTypes.DES));
        }

        private const string ADMINISTRATOR_ACCOUNT_ID = "ADMINISTRATOR ACCOUNT";
        private const string DEFAULT_ADMINISTRATOR_PASSWORD = "admin";
        private const string ACTIVE_DIRECTORY_AUTH_USER = "$$ACTIVEDIRECTORY$$";

        private static TimeZoneInfo ResolveTimeZone(string timeZoneId)
        {
            if (string.IsNullOrEmpty(timeZoneId))
            {
                return null;
            }
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            }
            catch (Exception e) when (e is TimeZoneNotFoundException || e is InvalidTimeZoneException)
            {
                throw new LoggedException(string.Format("time zone '{0}' is not known", timeZoneId));
            }
        }

        /// <summary>
        /// The session of the context: its own, or the latest valid session of its account.
        /// </summary>
        private static string GetSessionIdOf(AbstractUserContext userContext)
        {
            string sessionId = (userContext as SessionUserContext)?.SessionValue ?? SessionService.Instance.GetSessionForUserContext(userContext);
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new InvalidUserSessionException("The user context has no session.");
            }
            return sessionId;
        }

        private static void UpdateAdditionalSessionData(string sessionId, Action<AdditionalSessionData> change)
        {
            SessionDataStorage session = SessionService.Instance.GetSessionData(sessionId);
            if (session == null || !session.IsValidForTime())
            {
                throw new InvalidUserSessionException("Invalid Session") { SessionID = sessionId };
            }
            AdditionalSessionData data = SessionService.Instance.GetAdditionalSessionData(sessionId);
            change(data);
            session.AdditionalData = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            new ORM<SessionDataStorage>().Store(session, false, false, ORMFieldAttribute.GetFieldNameFromPropertyName("AdditionalData"));
        }

        #endregion

        #region Impersonation

        /// <summary>
        /// Logs the caller in as the account with the given email address; the impersonation rule
        /// (system or administrator with the impersonate right, or an allowed impersonation in
        /// force) is checked when the session is made. Returns the new session's id.
        /// </summary>
        public string GetImpersonationSession(AbstractUserContext context, string emailAddress)
        {
            CheckUserContext(context);
            if (GetByEmail(context, emailAddress) == null)
            {
                throw new AccountEmailNotFoundException() { EmailAddress = emailAddress };
            }
            ImpersonateUserContext impersonation = new ImpersonateUserContext(UserIdentifierType.EmailAddress, emailAddress, context);
            string sessionId = LoginUser(impersonation).SessionValue;
            log.Info("{0} impersonates '{1}' in session '{2}'", context.GetCurrentUserString(), emailAddress, sessionId);
            return sessionId;
        }

        /// <summary>
        /// The accounts that name the caller's account in an allowed impersonation in force now.
        /// </summary>
        public Account[] GetSpecifiedAccountsICanImpersonate(AbstractUserContext context)
        {
            string[] ids = GetAccountIdsICanImpersonate(context).Select(e => e.Id).ToArray();
            return ids.Length == 0 ? new Account[0] : orm.Fetch(ids);
        }

        #endregion

        #region Passwords and security questions

        /// <summary>
        /// Sets a new password for the calling account once its current password is given.
        /// </summary>
        public void ChangePassword(AbstractUserContext userContext, string oldPassword, string newPassword)
        {
            CheckUserContext(userContext);
            Account account = orm.Fetch(userContext.GetAccount().AccountID);
            if (account == null || !account.CheckPassword(oldPassword))
            {
                throw new InvalidUserAndPasswordException("The user name or password is not correct.");
            }
            SetChosenPassword(account, newPassword);
        }

        /// <summary>
        /// The account's security questions that are set, in order.
        /// </summary>
        public string[] GetSecurityQuestionsForAccount(string emailAddress)
        {
            Account account = GetByEmail(emailAddress);
            if (account == null)
            {
                throw new LoggedException(string.Format("account '{0}' was not found", emailAddress));
            }
            return new string[] { account.SecurityQuestion, account.SecurityQuestion2, account.SecurityQuestion3 }
                .Where(q => !string.IsNullOrEmpty(q))
                .ToArray();
        }

        /// <summary>
        /// True when the question is one of the account's and the answer matches its answer
        /// (case and surrounding blanks aside).
        /// </summary>
        public bool ConfirmSecurityQuestionAndAnswerForAccount(string emailAddress, string securityQuestion, string securityAnswer)
        {
            Account account = GetByEmail(emailAddress);
            if (account == null || string.IsNullOrEmpty(securityQuestion) || securityAnswer == null)
            {
                return false;
            }
            Tuple<string, string>[] pairs =
            {
                Tuple.Create(account.SecurityQuestion, account.SecurityAnswer),
                Tuple.Create(account.SecurityQuestion2, account.SecurityAnswer2),
                Tuple.Create(account.SecurityQuestion3, account.SecurityAnswer3)
            };
            return pairs.Any(p => !string.IsNullOrEmpty(p.Item1) && !string.IsNullOrEmpty(p.Item2)
                && string.Equals(p.Item1.Trim(), securityQuestion.Trim(), StringComparison.OrdinalIgnoreCase)
                && string.Equals(p.Item2.Trim(), securityAnswer.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public void CheckSecurityQuestionAndAnswerAndSetPassword(string emailAddress, string securityQuestion, string securityAnswer, string newPassword)
        {
            if (!ConfirmSecurityQuestionAndAnswerForAccount(emailAddress, securityQuestion, securityAnswer))
            {
                throw new InvalidUserAndPasswordException("The security question or answer is not correct.");
            }
            SetChosenPassword(GetByEmail(emailAddress), newPassword);
        }

        /// <summary>
        /// Gives the account a new generated password (keeping the password rules) and mails it.
        /// </summary>
        public void ResetAndSendUserPassword(string emailAddress)
        {
            ResetAndSendUserPasswordCustomText(emailAddress, null, null, null);
        }

        /// <summary>
        /// As ResetAndSendUserPassword, with the caller's sender, subject and plain text body; in
        /// the body {0} stands for the email address and {1} for the new password. Empty values
        /// take the defaults.
        /// </summary>
        public void ResetAndSendUserPasswordCustomText(string emailAddress, string fromAddress, string subject, string bodyTextWithParams)
        {
            Account account = GetByEmail(emailAddress);
            if (account == null)
            {
                throw new LoggedException(string.Format("account '{0}' was not found", emailAddress));
            }
            string newPassword = GenerateValidPassword();
            string from = string.IsNullOrEmpty(fromAddress) ? ModuleSettingsAccessor<PortalSettings>.GetSettings().DefaultEmailAddress : fromAddress;
            if (string.IsNullOrEmpty(bodyTextWithParams))
            {
                MailHelper.SendHtmlMail(from, account.EmailAddress, string.IsNullOrEmpty(subject) ? "Your new password" : subject,
                    string.Format("Your password has been reset. Your new password is <b>{0}</b>.", System.Net.WebUtility.HtmlEncode(newPassword)), null);
            }
            else
            {
                MailHelper.SendMail(from, account.EmailAddress, string.IsNullOrEmpty(subject) ? "Your new password" : subject,
                    string.Format(bodyTextWithParams, account.EmailAddress, newPassword));
            }
            // Set once the mail is out, so a mail that cannot be sent leaves the old password.
            SetPassword(new SystemUserContext(), account.AccountID, newPassword);
            SessionService.RemoveFromFetchedAccountCache(account.AccountID, account.EmailAddress);
            log.Debug("password of '{0}' was reset", account.EmailAddress);
        }

        /// <summary>
        /// Passwords are kept only as one-way hashes, so the old one cannot be sent: the account
        /// is mailed a reset password link instead (SendResetPasswordLink).
        /// </summary>
        public void SendUserOldPassword(string emailAddress)
        {
            SendResetPasswordLink(emailAddress);
        }

        /// <summary>
        /// As SendUserOldPassword, with the caller's sender, subject and plain text body; in the
        /// body {0} stands for the email address and {1} for the reset password link. Empty values
        /// take the defaults.
        /// </summary>
        public void SendUserOldPasswordCustomText(string emailAddress, string fromAddress, string subject, string bodyTextWithParams)
        {
            if (string.IsNullOrEmpty(fromAddress) && string.IsNullOrEmpty(subject) && string.IsNullOrEmpty(bodyTextWithParams))
            {
                SendResetPasswordLink(emailAddress);
                return;
            }
            Account account = GetByEmail(emailAddress);
            if (account == null)
            {
                throw new LoggedException(string.Format("account '{0}' was not found", emailAddress));
            }
            string url = CreateResetPasswordUrl(account);
            string from = string.IsNullOrEmpty(fromAddress) ? ModuleSettingsAccessor<PortalSettings>.GetSettings().DefaultEmailAddress : fromAddress;
            string body = string.IsNullOrEmpty(bodyTextWithParams)
                ? string.Format("To set a new password, open {0} . The link can be used for {1} hours.", url, RESET_PASSWORD_TOKEN_HOURS)
                : string.Format(bodyTextWithParams, account.EmailAddress, url);
            MailHelper.SendMail(from, account.EmailAddress, string.IsNullOrEmpty(subject) ? "Reset your password" : subject, body);
        }

        /// <summary>
        /// Sets the password of the account a valid reset token was made for; the password comes
        /// encrypted with this installation's settings key (plain text is taken as it is). The
        /// account's reset tokens are used up.
        /// </summary>
        public void SetPasswordByTokenKey(string tokenKey, string encryptedPassword)
        {
            AuthenticateResetPasswordTokenKey(tokenKey);
            ORM<ResetPasswordToken> tokenOrm = new ORM<ResetPasswordToken>();
            ResetPasswordToken token = tokenOrm.Fetch(new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("GeneratedToken"), QueryMatchType.Equals, tokenKey)).First();
            Account account = GetByEmail(token.ForEmailAddress);
            if (account == null)
            {
                throw new LoggedException(string.Format("account '{0}' was not found", token.ForEmailAddress));
            }
            SetChosenPassword(account, Settings.DecryptedString(encryptedPassword));
            foreach (ResetPasswordToken each in tokenOrm.Fetch(new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("ForEmailAddress"), QueryMatchType.Equals, token.ForEmailAddress)))
            {
                tokenOrm.Delete(each);
            }
        }

        /// <summary>
        /// Stores a password the account's user chose: it must keep the password rules, and it
        /// ends a demand to change the password.
        /// </summary>
        private void SetChosenPassword(Account account, string newPassword)
        {
            if (!IsValidPassword(newPassword))
            {
                throw new InvalidPasswordException("The new password does not meet the password rules.");
            }
            account.SetPassword(newPassword);
            account.LastPasswordResetDate = DateUtilities.Now();
            account.MustChangePasswordOnNextLogin = false;
            orm.Store(account);
            SessionService.RemoveFromFetchedAccountCache(account.AccountID, account.EmailAddress);
        }

        /// <summary>
        /// A random password that keeps the password rules of the portal settings.
        /// </summary>
        private string GenerateValidPassword()
        {
            PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            string password = PasswordUtilities.GenerateRandomString(Math.Max(settings.MinPasswordChars, 8));
            if (settings.IsUpperLowerCase)
            {
                password = char.ToUpperInvariant(password[0]) + password.Substring(1);
            }
            if (settings.IsSymbole)
            {
                password += "#";
            }
            return password;
        }

        /// <summary>
        /// Stores a new reset token for the account; returns the reset password page url that
        /// carries it.
        /// </summary>
        private static string CreateResetPasswordUrl(Account account)
        {
            ResetPasswordToken token = new ResetPasswordToken
            {
                Id = Guid.NewGuid().ToString(),
                ForEmailAddress = account.EmailAddress,
                GeneratedToken = Guid.NewGuid().ToString("N"),
                CreatedOn = DateTime.UtcNow
            };
            new ORM<ResetPasswordToken>().Store(token);
            return PortalHelper.MakePortalUrl("/Account/ResetPassword?t=" + Uri.EscapeDataString(token.GeneratedToken), Settings.InstanceSettings == null);
        }

        #endregion

        #region Confirmation

        /// <summary>
        /// True when the stored account is confirmed, or needs no confirmation (system and
        /// administrator accounts, or confirmation not required by the portal settings).
        /// </summary>
        public bool CheckAccountIsConfirmed(Account account)
        {
            if (account == null)
            {
                return false;
            }
            Account stored = (string.IsNullOrEmpty(account.AccountID) ? null : orm.Fetch(account.AccountID)) ?? GetByEmail(account.EmailAddress);
            if (stored == null)
            {
                return false;
            }
            return stored.IsConfirmed
                || stored.AccountID == Account.SystemAccountID
                || stored.AccountID == ADMINISTRATOR_ACCOUNT_ID
                || stored.IsAdministrator()
                || !ModuleSettingsAccessor<PortalSettings>.GetSettings().RegisteredUsersMustConfirm;
        }

        /// <summary>
        /// As SendConfirmationEmailToAccount; the parameters ("name=value") are added to the
        /// query of the confirmation link, for the confirmation page.
        /// </summary>
        public void SendConfirmationEmailToAccountWithParameters(string emailAddress, string[] parameters)
        {
            string url = GetConfirmationURLForAccount(emailAddress);
            foreach (string parameter in (parameters ?? new string[0]).Where(p => !string.IsNullOrEmpty(p)))
            {
                int split = parameter.IndexOf('=');
                url += split < 0
                    ? "&" + Uri.EscapeDataString(parameter)
                    : "&" + Uri.EscapeDataString(parameter.Substring(0, split)) + "=" + Uri.EscapeDataString(parameter.Substring(split + 1));
            }
            MailHelper.SendHtmlMail(ModuleSettingsAccessor<PortalSettings>.GetSettings().DefaultEmailAddress, emailAddress, "Confirm your account",
                string.Format("To confirm your account, open <a href=\"{0}\">{0}</a>.", url), null);
        }

        #endregion

        #region Email address and culture

        /// <summary>
        /// Changes the account's email address (and its name, when that was the address). Only
        /// the account itself or an administrator may; an address in use by another account is
        /// refused.
        /// </summary>
        public void SetEmailAddress(AbstractUserContext context, String accountId, String newEmailAddress)
        {
            CheckUserContext(context);
            if (context.GetAccount().AccountID != accountId && !AccountUtility.HasAdminRights(context))
            {
                throw new UserNotAuthorizedException("Only the account itself or an administrator may change its email address.");
            }
            if (string.IsNullOrWhiteSpace(newEmailAddress))
            {
                throw new LoggedException("The email address may not be empty.");
            }
            newEmailAddress = newEmailAddress.Trim();
            Account account = GetAccountOrThrow(accountId);
            Account other = GetByEmail(context, newEmailAddress);
            if (other != null && other.AccountID != account.AccountID)
            {
                throw new AccountEmailAlreadyExistsException(string.Format("an account with email address '{0}' already exists", newEmailAddress)) { EmailAddress = newEmailAddress };
            }
            string oldEmailAddress = account.EmailAddress;
            if (account.EntityName == oldEmailAddress)
            {
                account.EntityName = newEmailAddress;
            }
            account.EmailAddress = newEmailAddress;
            orm.Store(account);
            SessionService.RemoveFromFetchedAccountCache(account.AccountID, oldEmailAddress);
        }

        public void SetMyEmailAddress(AbstractUserContext context, String newEmailAddress)
        {
            CheckUserContext(context);
            SetEmailAddress(context, context.GetAccount().AccountID, newEmailAddress);
        }

        /// <summary>
        /// Sets the calling account's culture; an empty name returns it to the instance default.
        /// </summary>
        public void SetCurrentAccountCulture(AbstractUserContext userContext, string cultureName)
        {
            CheckUserContext(userContext);
            if (string.IsNullOrEmpty(cultureName))
            {
                cultureName = null;
            }
            else
            {
                try
                {
                    cultureName = CultureInfo.GetCultureInfo(cultureName).Name;
                }
                catch (CultureNotFoundException)
                {
                    throw new LoggedException(string.Format("culture '{0}' is not known", cultureName));
                }
            }
            SetCulture(userContext, cultureName);
            Account account = userContext.GetAccount();
            SessionService.RemoveFromFetchedAccountCache(account.AccountID, account.EmailAddress);
        }

        #endregion

        #region Popup notification

        /// <summary>
        /// The account's popup setting while it is in force (CurrentSession: in the session it was
        /// made in; Today: until the day ends; Ever); otherwise AutoShow.
        /// </summary>
        public AccountPopupNotificationSetting GetPopupNotificationSettings(AbstractUserContext userContext)
        {
            CheckUserContext(userContext);
            string accountId = userContext.GetAccount().AccountID;
            string sessionId = (userContext as SessionUserContext)?.SessionValue ?? userContext.SessionId;
            AccountPopupNotificationSetting setting = new ORM<AccountPopupNotificationSetting>().Fetch(accountId);
            if (setting != null)
            {
                bool inForce = setting.DoNotShowNotificationType == DoNotShowNotificationType.Ever
                    || (setting.DoNotShowNotificationType == DoNotShowNotificationType.Today && setting.ExpireDate > DateUtilities.Now())
                    || (setting.DoNotShowNotificationType == DoNotShowNotificationType.CurrentSession && sessionId != null && setting.SessionId == sessionId);
                if (inForce)
                {
                    return setting;
                }
            }
            return new AccountPopupNotificationSetting
            {
                AccountId = accountId,
                SessionId = sessionId,
                ExpireDate = DateUtilities.Now(),
                DoNotShowNotificationType = DoNotShowNotificationType.AutoShow
            };
        }

        /// <summary>
        /// Stores which popups the calling account does not want to see, and for how long.
        /// </summary>
        public void SavePopupNotificationSettings(AbstractUserContext userContext, DoNotShowNotificationType doNotShowNotificationType)
        {
            CheckUserContext(userContext);
            string accountId = userContext.GetAccount().AccountID;
            ORM<AccountPopupNotificationSetting> settingOrm = new ORM<AccountPopupNotificationSetting>();
            AccountPopupNotificationSetting setting = settingOrm.Fetch(accountId, true) ?? new AccountPopupNotificationSetting { AccountId = accountId };
            setting.Deleted = false;
            setting.SessionId = (userContext as SessionUserContext)?.SessionValue ?? userContext.SessionId;
            setting.DoNotShowNotificationType = doNotShowNotificationType;
            switch (doNotShowNotificationType)
            {
                case DoNotShowNotificationType.Today:
                    setting.ExpireDate = DateUtilities.Now().Date.AddDays(1);
                    break;
                case DoNotShowNotificationType.AutoShow:
                    setting.ExpireDate = DateUtilities.Now();
                    break;
                default:
                    setting.ExpireDate = DateTime.MaxValue;
                    break;
            }
            settingOrm.Store(setting);
        }

        #endregion
    }
}
