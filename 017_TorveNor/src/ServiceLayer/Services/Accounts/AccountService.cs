using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Notification;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    /// <summary>
    /// Accounts of the platform: lookup by id, email address, user identifier or home folder,
    /// creation, group membership, passwords, activation, module rights and the user's culture.
    /// Accounts are kept in entity_account; group membership in the account/group join.
    /// </summary>
    [AutoRegisterService("AccountService", typeof(IAccountService))]
    public partial class AccountService : BaseEntityService<Account>, IAccountService
    {
        private static readonly Log log = new Log("Accounts");

        public static AccountService Instance => ServicesHolder.GetService(() => new AccountService());

        public void Initialize()
        {
        }

        #region Lookup

        public Account GetByEmail(AbstractUserContext userContext, string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress))
            {
                return null;
            }
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("email_address", QueryMatchType.Equals, emailAddress) }).FirstOrDefault();
        }

        public static Account GetByEmail(string emailAddress)
        {
            return Instance.GetByEmail(new SystemUserContext(), emailAddress);
        }

        public Account[] GetByEmails(AbstractUserContext userContext, string[] emailAddresses)
        {
            if (emailAddresses == null || emailAddresses.Length == 0)
            {
                return new Account[0];
            }
            return emailAddresses.Select(e => GetByEmail(userContext, e)).Where(a => a != null).ToArray();
        }

        public static Account[] GetByEmails(string[] emailAddresses)
        {
            return Instance.GetByEmails(new SystemUserContext(), emailAddresses);
        }

        public static bool ExistsByEmail(AbstractUserContext userContext, string emailAddress)
        {
            return Instance.GetByEmail(userContext, emailAddress) != null;
        }

        public Account GetByUserIdentifier(AbstractUserContext userContext, string userIdentifier, bool includeDeletedAccounts = false)
        {
            if (string.IsNullOrEmpty(userIdentifier))
            {
                return null;
            }
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("user_identifier", QueryMatchType.Equals, userIdentifier) }, includeDeletedAccounts).FirstOrDefault();
        }

        /// <summary>
        /// The account whose home folder is the given folder.
        /// </summary>
        public static Account GetAccountByFolderID(string folderId)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                return null;
            }
            return new ORM<Account>().Fetch(new WhereCondition[] { new FieldWhereCondition("home_folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() } }).FirstOrDefault();
        }

        public Account GetCurrentAccount(AbstractUserContext userContext)
        {
            return userContext.GetAccount();
        }

        public string GetCurrentAccountID(AbstractUserContext userContext)
        {
            return userContext.GetAccount()?.AccountID;
        }

        /// <summary>
        /// Sorts the ids into the accounts and the groups they name; ids that are neither are
        /// returned as BadIds.
        /// </summary>
        public AccountAndGroupsReturn GetAccountAndGroupInfo(AbstractUserContext userContext, string[] id)
        {
            List<Account> accounts = new List<Account>();
            List<Group> groups = new List<Group>();
            List<string> badIds = new List<string>();
            ORM<Group> groupOrm = new ORM<Group>();
            foreach (string each in id ?? new string[0])
            {
                Account account = orm.Fetch(each);
                if (account != null)
                {
                    accounts.Add(account);
                    continue;
                }
                Group group = groupOrm.Fetch(each);
                if (group != null)
                {
                    groups.Add(group);
                    continue;
                }
                badIds.Add(each);
            }
            return new AccountAndGroupsReturn
            {
                AccountsInfo = accounts.ToArray(),
                GroupInfo = groups.ToArray(),
                BadIds = badIds.ToArray()
            };
        }

        /// <summary>
        /// True for the system account and members of the administrators group.
        /// </summary>
        public static bool IsAdmin(string accountId)
        {
            if (accountId == Account.SystemAccountID)
            {
                return true;
            }
            Account account = new ORM<Account>().Fetch(accountId);
            return account != null && account.IsAdministrator();
        }

        #endregion

        #region Adding and updating

        /// <summary>
        /// Stores a new account with the given groups and password and gives it its home folder;
        /// returns its id. An email address already in use is refused.
        /// </summary>
        public string AddNewAccount(AbstractUserContext userContext, Account account, Group[] memberOf, string password)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (ExistsByEmail(userContext, account.EmailAddress))
            {
                throw new LoggedException(string.Format("an account with email address '{0}' already exists", account.EmailAddress));
            }
            if (!string.IsNullOrEmpty(password))
            {
                account.SetPassword(password);
            }
            if (memberOf != null)
            {
                account.SetGroups(memberOf);
            }
            log.Debug("adding account '{0}'", account.EmailAddress);
            orm.Store(account);
            if (account.HomeFolderID == null)
            {
                SetupAccountHomeFolder(account);
            }
            return account.AccountID;
        }

        public static string AddNewAccount(AbstractUserContext userContext, Account account)
        {
            return Instance.AddNewAccount(userContext, account, null, null);
        }

        /// <summary>
        /// Creates a password account from the form data, stored in the folder the form was
        /// started from.
        /// </summary>
        public static string AddAccountData(AbstractUserContext userContext, AddAccount addAccount)
        {
            Account account = new Account();
            account.EmailAddress = addAccount.Email;
            account.FirstName = addAccount.FirstName;
            account.LastName = addAccount.LastName;
            account.EntityFolderID = addAccount.FolderID;
            account.AuthenticationType = UserAuthenticationType.Password;
            account.UserType = AccountType.Person;
            return Instance.AddNewAccount(userContext, account, null, addAccount.Password);
        }

        /// <summary>
        /// Adds a self-registered account: stored as the system user, with its address and phone
        /// number put into the contact info of its home folder.
        /// </summary>
        public Account AddNewAccountWithoutUserContext(Account account, Group[] groups, string password, Address address, string phoneNumberString)
        {
            AbstractUserContext systemUser = new SystemUserContext();
            AddNewAccount(systemUser, account, groups, password);
            if (address != null)
            {
                ContactInfoService.Instance.AddAddressToContactInfoInFolder(systemUser, account.HomeFolderID, address);
            }
            if (!string.IsNullOrEmpty(phoneNumberString))
            {
                ContactInfoService.Instance.AddPhoneToContactInfoInFolder(systemUser, account.HomeFolderID, new Phone { PhoneNumber = phoneNumberString, IsPrimary = true });
            }
            return account;
        }

        /// <summary>
        /// The contract's form: person data is not stored apart, PersonData reads and writes the
        /// account's own name fields, which the account brings.
        /// </summary>
        public Account AddNewAccountWithoutUserContext(Account accountObj, Group[] memberOf, string password, Address addressObj, PersonData persoData, string phoneNumber)
        {
            return AddNewAccountWithoutUserContext(accountObj, memberOf, password, addressObj, phoneNumber);
        }

        [Obsolete("Deprecated, please use AddNewAccountWithoutUserContext instead.")]
        public Account AddNewAccountWihtoutUserContext(Account accountObj, Group[] memberOf, string password, Address addressObj, PersonData persoData, string phoneNumber)
        {
            return AddNewAccountWithoutUserContext(accountObj, memberOf, password, addressObj, persoData, phoneNumber);
        }

        public string UpdateAccount(AbstractUserContext userContext, Account account)
        {
            orm.Store(account);
            return account.AccountID;
        }

        public void SaveWithoutUserContext(Account account)
        {
            orm.Store(account);
        }

        public void SetPassword(AbstractUserContext userContext, string accountId, string newPassword)
        {
            Account account = GetAccountOrThrow(accountId);
            account.SetPassword(newPassword);
            account.LastPasswordResetDate = DateUtilities.Now();
            orm.Store(account);
        }

        public void ActivateAccount(AbstractUserContext userContext, string emailAddress)
        {
            SetActive(userContext, emailAddress, true);
        }

        public void DeactivateAccount(AbstractUserContext userContext, string emailAddress)
        {
            SetActive(userContext, emailAddress, false);
        }

        private void SetActive(AbstractUserContext userContext, string emailAddress, bool isActive)
        {
            Account account = GetByEmail(userContext, emailAddress);
            if (account == null)
            {
                throw new LoggedException(string.Format("account '{0}' was not found", emailAddress));
            }
            account.IsActive = isActive;
            orm.Store(account);
        }

        /// <summary>
        /// Creates the account's home folder under the users' home folders folder, named after its
        /// email address, and stores the account with it.
        /// </summary>
        public static void SetupAccountHomeFolder(Account account)
        {
            AbstractUserContext systemUser = new SystemUserContext();
            string accountsFolderId = FolderService.Instance.GetSystemFolderID(systemUser, Folder.SystemFolder.Users);
            string homeFolderId = FolderService.Instance.CreateSubFolder(systemUser, Guid.NewGuid().ToString(), account.EmailAddress, typeof(PersonFolderBehavior).FullName, accountsFolderId);
            account.HomeFolderID = homeFolderId;
            new ORM<Account>().Store(account);
        }

        #endregion

        #region Login and sessions

        /// <summary>
        /// Logs the context in: its credentials are checked when its account is read, and a session
        /// of that account is returned (a new one, unless the context already is a session).
        /// </summary>
        public SessionUserContext LoginUser(AbstractUserContext context)
        {
            return LoginUser(context, null);
        }

        private SessionUserContext LoginUser(AbstractUserContext context, string userIPAddress)
        {
            if (context == null)
            {
                throw new NullContextException();
            }
            string sessionId = SessionService.Instance.GetSessionForUserContext(context, true);
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new InvalidUserAndPasswordException("The user could not be logged in.");
            }
            SessionUserContext session = new SessionUserContext { SessionValue = sessionId };
            if (!(context is SessionUserContext))
            {
                RunLoginUserFlow(session, userIPAddress);
            }
            return session;
        }

        /// <summary>
        /// Runs the portal's login user flow (PortalSettings.LoginUserFlowId), when one is set, as
        /// the account just logged in, with the login as its input; an error of the flow is logged
        /// and does not stop the login.
        /// </summary>
        private static void RunLoginUserFlow(SessionUserContext session, string userIPAddress)
        {
            string flowId = ModuleSettingsAccessor<PortalSettings>.GetSettings().LoginUserFlowId;
            if (string.IsNullOrEmpty(flowId))
            {
                return;
            }
            Account account = session.GetAccount();
            LoginUserInfo info = new LoginUserInfo
            {
                AccountId = account.AccountID,
                LoginDate = DateUtilities.Now(),
                AccountEmailAddress = account.EmailAddress,
                AccountUserIdentifier = account.UserIdentifier,
                IPAddress = userIPAddress
            };
            try
            {
                using (UserContextHolder.Register(session))
                {
                    TorveNor.Design.Flow.FlowEngine.StartSyncFlow(flowId, new ContextData.DataPair(LoginFlowBehavior.LOGIN_USER_INFO, info));
                }
            }
            catch (Exception e)
            {
                log.Error(e, "The login user flow " + flowId + " failed.");
            }
        }

        /// <summary>
        /// Like LoginUser, for a caller at the given address: the address must be allowed for the
        /// account, and the session remembers it.
        /// </summary>
        public SessionUserContext LoginUserWithIP(AbstractUserContext context, string userIPAddress)
        {
            if (context == null)
            {
                throw new NullContextException();
            }
            Account account = context.GetAccount();
            if (!string.IsNullOrEmpty(userIPAddress) && !IPVerifier.IPAddressIsAllowed(userIPAddress, account))
            {
                throw new UserNotAuthorizedException(string.Format("Logins from address '{0}' are not allowed for this account.", userIPAddress));
            }
            SessionUserContext session = LoginUser(context, userIPAddress);
            SessionDataStorage sessionData = SessionService.Instance.GetSessionData(session.SessionValue);
            if (sessionData != null && !string.IsNullOrEmpty(userIPAddress))
            {
                sessionData.ForceIP(userIPAddress);
                new ORM<SessionDataStorage>().Store(sessionData);
            }
            return session;
        }

        /// <summary>
        /// Throws when the context does not stand for a valid account (or session).
        /// </summary>
        public void CheckUserContext(AbstractUserContext context)
        {
            if (context == null)
            {
                throw new NullContextException();
            }
            SessionUserContext sessionContext = context as SessionUserContext;
            if (sessionContext != null && !SessionService.Instance.IsValid(sessionContext.SessionValue))
            {
                throw new InvalidUserSessionException("Invalid Session") { SessionID = sessionContext.SessionValue };
            }
            if (context.GetAccount() == null)
            {
                throw new InvalidUserSessionException("The user context has no account.");
            }
        }

        /// <summary>
        /// Checks contextToCheck as CheckUserContextWithIpAddressWithoutLogin does, on behalf of the
        /// calling context, which must itself be valid.
        /// </summary>
        public void CheckUserContextWithIpAddress(AbstractUserContext context, AbstractUserContext contextToCheck, string callerIPAddress)
        {
            CheckUserContext(context);
            CheckUserContextWithIpAddressWithoutLogin(callerIPAddress, contextToCheck);
        }

        /// <summary>
        /// Throws when the context is not valid, when its account may not be used from the caller's
        /// address, or when its session is locked to another address.
        /// </summary>
        public void CheckUserContextWithIpAddressWithoutLogin(string callerIPAddress, AbstractUserContext contextToCheck)
        {
            CheckUserContext(contextToCheck);
            if (string.IsNullOrEmpty(callerIPAddress))
            {
                return;
            }
            if (!IPVerifier.IPAddressIsAllowed(callerIPAddress, contextToCheck.GetAccount()))
            {
                throw new UserNotAuthorizedException(string.Format("Address '{0}' is not allowed for this account.", callerIPAddress));
            }
            SessionUserContext sessionContext = contextToCheck as SessionUserContext;
            if (sessionContext != null && !IPVerifier.IPAdressIsAllowedForSession(callerIPAddress, sessionContext))
            {
                throw new UserNotAuthorizedException(string.Format("The session is not allowed from address '{0}'.", callerIPAddress));
            }
        }

        public void Logout(SessionUserContext context)
        {
            if (context != null)
            {
                LogoutBySessionId(context.SessionValue);
            }
        }

        public void LogoutBySessionId(string sessionId)
        {
            SessionService.Instance.Logout(sessionId);
        }

        private const string JWT_KEY_CATEGORY = "JWT";
        private const int JWT_KEY_SIZE = 256;

        /// <summary>
        /// Logs the user in and gives the new session as a JSON Web Token (HS256, signed with the
        /// installation's JWT key): "sub" is the user name, "sid" the session id.
        /// </summary>
        public string LoginAndGetJWTToken(string userName, string password)
        {
            SessionUserContext session = LoginUser(new PasswordCredentialsUserContext { UserID = userName, Password = password });
            string header = JwtEncode(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            Dictionary<string, object> claims = new Dictionary<string, object>
            {
                { "sub", userName },
                { "sid", session.SessionValue },
                { "iat", DateTimeOffset.UtcNow.ToUnixTimeSeconds() }
            };
            string payload = JwtEncode(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(claims)));
            string signed = header + "." + payload;
            return signed + "." + JwtEncode(JwtSign(signed));
        }

        /// <summary>
        /// The session a token of LoginAndGetJWTToken stands for; a token that is malformed or not
        /// signed with this installation's key is refused. The session itself is checked where the
        /// context is used.
        /// </summary>
        public SessionUserContext GetContextFromJWTToken(string token)
        {
            string[] parts = (token ?? string.Empty).Trim().Split('.');
            if (parts.Length != 3)
            {
                throw new UserNotAuthorizedException("The token is not a JSON Web Token.");
            }
            byte[] expected = JwtSign(parts[0] + "." + parts[1]);
            byte[] actual;
            try
            {
                actual = JwtDecode(parts[2]);
            }
            catch (FormatException)
            {
                throw new UserNotAuthorizedException("The token is not a JSON Web Token.");
            }
            if (!CryptographicOperations.FixedTimeEquals(expected, actual))
            {
                throw new UserNotAuthorizedException("The token's signature is not valid.");
            }
            Newtonsoft.Json.Linq.JObject claims = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(JwtDecode(parts[1])));
            string sessionId = (string)claims["sid"];
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new UserNotAuthorizedException("The token names no session.");
            }
            return new SessionUserContext { SessionValue = sessionId };
        }

        private static byte[] JwtSign(string headerAndPayload)
        {
            byte[] key = EncryptionKeys.Instance.GetKey(JWT_KEY_CATEGORY, SymetricalCryptographyTypes.Aes, JWT_KEY_SIZE);
            using (HMACSHA256 hmac = new HMACSHA256(key))
            {
                return hmac.ComputeHash(Encoding.ASCII.GetBytes(headerAndPayload));
            }
        }

        private static string JwtEncode(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] JwtDecode(string text)
        {
            string base64 = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }

        /// <summary>
        /// A key for a SecuredUserContext that acts as the account with the given email address (or
        /// id), valid only on the named instance when one is given.
        /// </summary>
        public static string CreateSecuredUserContextKey(string userEmail, string instanceName)
        {
            Account account = GetByEmail(userEmail) ?? new ORM<Account>().Fetch(userEmail);
            if (account == null)
            {
                throw new EntityNotFoundException(string.Format("account '{0}' was not found", userEmail)) { EntityTypeName = typeof(Account).FullName, EntityID = userEmail };
            }
            return SecuredUserContext.GenerateSecuredUserContextKey(account.AccountID, instanceName);
        }

        #endregion

        #region Passwords and security questions

        /// <summary>
        /// True when the password keeps the password rules of the portal settings.
        /// </summary>
        public bool IsValidPassword(string password)
        {
            PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            if (string.IsNullOrEmpty(password) || password.Length < settings.MinPasswordChars)
            {
                return false;
            }
            if (settings.IsUpperLowerCase && (!password.Any(char.IsUpper) || !password.Any(char.IsLower)))
            {
                return false;
            }
            if (settings.IsNumber && !password.Any(char.IsDigit))
            {
                return false;
            }
            if (settings.IsSymbole && password.All(char.IsLetterOrDigit))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets a new password for the account with the given email address once its current
        /// password is given.
        /// </summary>
        public void ChangeUserPassword(string emailAddress, string oldPassword, string newPassword)
        {
            Account account = GetByEmail(emailAddress);
            if (account == null || !account.CheckPassword(oldPassword))
            {
                throw new InvalidUserAndPasswordException("The user name or password is not correct.");
            }
            SetPassword(new SystemUserContext(), account.AccountID, newPassword);
        }

        public string GetSecurityQuestionForAccount(string emailAddress)
        {
            Account account = GetByEmail(emailAddress);
            if (account == null)
            {
                throw new LoggedException(string.Format("account '{0}' was not found", emailAddress));
            }
            return account.SecurityQuestion;
        }

        /// <summary>
        /// True when the answer matches the account's security answer (case and surrounding
        /// blanks aside).
        /// </summary>
        public bool ConfirmSecurityAnswerForAccount(string emailAddress, string securityAnswer)
        {
            Account account = GetByEmail(emailAddress);
            if (account == null || string.IsNullOrEmpty(account.SecurityAnswer) || securityAnswer == null)
            {
                return false;
            }
            return string.Equals(account.SecurityAnswer.Trim(), securityAnswer.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        public void CheckSecurityAnswerAndSetPassword(string emailAddress, string securityAnswer, string newPassword)
        {
            if (!ConfirmSecurityAnswerForAccount(emailAddress, securityAnswer))
            {
                throw new InvalidUserAndPasswordException("The security answer is not correct.");
            }
            SetPassword(new SystemUserContext(), GetByEmail(emailAddress).AccountID, newPassword);
        }

        /// <summary>
        /// Mails the account a link to the reset password page that carries a new reset token.
        /// </summary>
        public void SendResetPasswordLink(string emailAddress)
        {
            Account account = GetByEmail(emailAddress);
            if (account == null)
            {
                throw new LoggedException(string.Format("account '{0}' was not found", emailAddress));
            }
            ResetPasswordToken token = new ResetPasswordToken
            {
                Id = Guid.NewGuid().ToString(),
                ForEmailAddress = account.EmailAddress,
                GeneratedToken = Guid.NewGuid().ToString("N"),
                CreatedOn = DateTime.UtcNow
            };
            new ORM<ResetPasswordToken>().Store(token);

            string url = PortalHelper.MakePortalUrl("/Account/ResetPassword?t=" + Uri.EscapeDataString(token.GeneratedToken), Settings.InstanceSettings == null);
            MailHelper.SendHtmlMail(ModuleSettingsAccessor<PortalSettings>.GetSettings().DefaultEmailAddress, account.EmailAddress, "Reset your password",
                string.Format("To set a new password, open <a href=\"{0}\">{0}</a>. The link can be used for {1} hours.", url, RESET_PASSWORD_TOKEN_HOURS), null);
        }

        /// <summary>
        /// Throws unless the key is a reset token that has not expired.
        /// </summary>
        public void AuthenticateResetPasswordTokenKey(string tokenKey)
        {
            if (string.IsNullOrEmpty(tokenKey))
            {
                throw new LoggedException("The reset password link is not valid.");
            }
            ResetPasswordToken token = new ORM<ResetPasswordToken>().Fetch(new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("GeneratedToken"), QueryMatchType.Equals, tokenKey)).FirstOrDefault();
            if (token == null || token.CreatedOn.AddHours(RESET_PASSWORD_TOKEN_HOURS) < DateTime.UtcNow)
            {
                throw new LoggedException("The reset password link is not valid or has expired.");
            }
        }

        private const int RESET_PASSWORD_TOKEN_HOURS = 24;

        #endregion

        #region Confirmation

        /// <summary>
        /// The code that confirms the account: its id, and a signature of the id with this
        /// installation's key, both in hex.
        /// </summary>
        public static string GetConfirmationCodeForAccount(string accountId)
        {
            return EncryptionHelper.ToHexString(Encoding.UTF8.GetBytes(accountId)) + "." + EncryptionHelper.ToHexString(SignConfirmation(accountId));
        }

        /// <summary>
        /// The portal url (confirmation page of the portal settings) that confirms the account with
        /// the given email address.
        /// </summary>
        public static string GetConfirmationURLForAccount(string emailAddress)
        {
            Account account = GetByEmail(emailAddress);
            if (account == null)
            {
                throw new LoggedException(string.Format("account '{0}' was not found", emailAddress));
            }
            string page = ModuleSettingsAccessor<PortalSettings>.GetSettings().ConfirmationPageLocation;
            return PortalHelper.MakePortalUrl(page + "?id=" + GetConfirmationCodeForAccount(account.AccountID), Settings.InstanceSettings == null);
        }

        /// <summary>
        /// The account the code confirms; null when the code is not a valid one.
        /// </summary>
        public Account GetAccountByConfirmationCode(string confirmationCode)
        {
            if (string.IsNullOrEmpty(confirmationCode))
            {
                return null;
            }
            string[] parts = confirmationCode.Split('.');
            if (parts.Length != 2)
            {
                return null;
            }
            string accountId;
            byte[] signature;
            try
            {
                accountId = Encoding.UTF8.GetString(EncryptionHelper.FromHexString(parts[0]));
                signature = EncryptionHelper.FromHexString(parts[1]);
            }
            catch (FormatException)
            {
                return null;
            }
            if (!CryptographicOperations.FixedTimeEquals(signature, SignConfirmation(accountId)))
            {
                return null;
            }
            return orm.Fetch(accountId);
        }

        /// <summary>
        /// Marks the account the code confirms as confirmed; returns its id.
        /// </summary>
        public string ConfirmAccount(string confirmationCode)
        {
            Account account = GetAccountByConfirmationCode(confirmationCode);
            if (account == null)
            {
                throw new LoggedException("The confirmation code is not valid.");
            }
            account.IsConfirmed = true;
            orm.Store(account);
            return account.AccountID;
        }

        /// <summary>
        /// Mails the account the link that confirms it.
        /// </summary>
        public void SendConfirmationEmailToAccount(string emailAddress)
        {
            string url = GetConfirmationURLForAccount(emailAddress);
            MailHelper.SendHtmlMail(ModuleSettingsAccessor<PortalSettings>.GetSettings().DefaultEmailAddress, emailAddress, "Confirm your account",
                string.Format("To confirm your account, open <a href=\"{0}\">{0}</a>.", url), null);
        }

        private static byte[] SignConfirmation(string accountId)
        {
            byte[] key = EncryptionKeys.Instance.GetKey("AccountConfirmation", SymetricalCryptographyTypes.Aes, 256);
            using (HMACSHA256 hmac = new HMACSHA256(key))
            {
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(accountId));
            }
        }

        #endregion

        #region Impersonation

        /// <summary>
        /// The accounts that allow the caller's account to impersonate them now.
        /// </summary>
        /// <summary>
        /// A portal administrator right that may impersonate any user allows any account; else the
        /// accounts that name this one as allowed to impersonate them (GetAccountIdsICanImpersonate).
        /// </summary>
        public ImpersonationAllowedReturn ImpersonationAllowedForContext(AbstractUserContext context)
        {
            Account account = context.GetAccount();
            if (account.GetUserRights<Administration.PortalAdministratorModuleRight>()?.CanImpersonateAnyUser == true)
            {
                return ImpersonationAllowedReturn.AnyUser;
            }
            return GetAccountIdsICanImpersonate(context).Length > 0 ? ImpersonationAllowedReturn.SelectedUsers : ImpersonationAllowedReturn.NotAllowed;
        }

        public EntityIdentifier[] GetAccountIdsICanImpersonate(AbstractUserContext context)
        {
            string myAccountId = context.GetAccount().AccountID;
            bool anyAllowed = new ORM<AllowedAccountImpersonations>()
                .Fetch(new FieldWhereCondition("impersonation_from_account_id", QueryMatchType.Equals, myAccountId)).Length > 0;
            if (!anyAllowed)
            {
                return new EntityIdentifier[0];
            }
            return orm.Fetch()
                .Where(a => a.CanBeImpersonatedFrom(myAccountId) == true)
                .Select(a => new EntityIdentifier { Id = a.AccountID, Name = a.EntityName })
                .ToArray();
        }

        #endregion

        #region Groups and rights

        public void AddAccountToGroups(AbstractUserContext userContext, String accountId, String[] groupIds)
        {
            Account account = GetAccountOrThrow(accountId);
            string[] current = Account.GetGroupsForAccount(accountId, false).Select(g => g.GroupId).ToArray();
            SetGroups(account, current.Union(groupIds ?? new string[0]).ToArray());
        }

        public void SetAccountGroups(AbstractUserContext userContext, string accountId, string[] groupsIds)
        {
            SetGroups(GetAccountOrThrow(accountId), groupsIds ?? new string[0]);
        }

        public void RemoveAccountFromGroup(AbstractUserContext userContext, string accountId, string groupId)
        {
            Account.RemoveAccountGroupJoin(accountId, groupId);
        }

        private void SetGroups(Account account, string[] groupIds)
        {
            Group[] groups = groupIds.Length == 0 ? new Group[0] : new ORM<Group>().Fetch(groupIds);
            account.SetGroups(groups);
            orm.Store(account);
        }

        /// <summary>
        /// Takes the module rights of the given class away from the account.
        /// </summary>
        public void RemoveModuleRights(AbstractUserContext userContext, string accountId, string moduleRightsClassName)
        {
            Account account = GetAccountOrThrow(accountId);
            account.Rights = (account.Rights ?? new AbstractModuleRights[0])
                .Where(r => r.GetType().FullName != moduleRightsClassName && r.GetType().Name != moduleRightsClassName)
                .ToArray();
            orm.Store(account);
        }

        #endregion

        #region Culture

        public static CultureInfo GetUserCulture(AbstractUserContext userContext)
        {
            return userContext.GetUserCulture();
        }

        /// <summary>
        /// Sets the culture of the calling user's account.
        /// </summary>
        public static void SetCulture(AbstractUserContext userContext, string cultureName)
        {
            Account account = userContext.GetAccount();
            account.UserCulture = cultureName;
            new ORM<Account>().Store(account);
        }

        #endregion

        #region Active Directory
        /// <summary>
        /// Binds to the directory of the user's domain (the "DOMAIN\user" prefix or the part after
        /// "@") with the user's own name and password; true when the directory accepts them. A
        /// name without a domain cannot be checked and is refused.
        /// </summary>
        public bool IsValidActiveDirectoryUser(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return false;
            }
            string domain = null;
            if (username.Contains("\\"))
            {
                domain = username.Split('\\')[0];
            }
            else if (username.Contains("@"))
            {
                domain = username.Substring(username.IndexOf('@') + 1);
            }
            if (string.IsNullOrEmpty(domain))
            {
                LogConstants.LDAP.Warn("Cannot check '{0}' against Active Directory: the user name has no domain.", username);
                return false;
            }
            try
            {
                using (System.DirectoryServices.Protocols.LdapConnection connection = new System.DirectoryServices.Protocols.LdapConnection(domain))
                {
                    connection.AuthType = System.DirectoryServices.Protocols.AuthType.Basic;
                    connection.SessionOptions.ProtocolVersion = 3;
                    // Bind checks the credentials, so a rejected password throws here.
                    connection.Bind(new System.Net.NetworkCredential(username, password));
                    return true;
                }
            }
            catch (Exception e)
            {
                LogConstants.LDAP.Error(e, "Active Directory sign in failed for " + username);
                return false;
            }
        }
        #endregion

        private Account GetAccountOrThrow(string accountId)
        {
            Account account = orm.Fetch(accountId);
            if (account == null)
            {
                throw new EntityNotFoundException(string.Format("account '{0}' was not found", accountId)) { EntityTypeName = typeof(Account).FullName, EntityID = accountId };
            }
            return account;
        }
    }
}
