/*
 * Authenticates a user ID (email, user identifier or account ID) and a password. When an
 * IPasswordHandler is registered, GetAccount hands the whole job to it. Otherwise FetchAccount
 * resolves the account through FetchById, refuses accounts bound to an external identity provider,
 * and checks the password or the Active Directory credentials under a temporary SystemUserContext.
 * It also keeps the failed-attempt counter in entity_account, may lock the account out, and then
 * runs the shared account checks. After one success the instance is marked validated, and later
 * calls skip the credential check. FetchById both reads and fills the shared account cache in
 * SessionService.
 */
#region using
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using TorveNor.ServiceLayer.Services.Session;
#endregion

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable()]
	[DataContract()]
[Writable()]
	public class PasswordCredentialsUserContext : AbstractUserContext
    {
        private static Log log = new Log("Security");

		[WritableValue()]
		private string password;
	

		[WritableValue()]
		private string userID;

		/// <summary>
		/// This flag is set only after a full successful check. While it is true, FetchAccount
		/// skips the case check, the credential check and the shared account checks.
		/// </summary>
		private bool isValidated = false;
		[DataMember()]
		public string UserID
		{
			get
			{
				return this.userID;
			}
			set
			{
				this.userID = value;
			}
		}
		[DataMember()]
		public string Password
		{
			get
			{
				return this.password;
			}
			set
			{
				this.password = value;
			}
		}

        
        public override Account GetAccount()
		{
            // A registered handler replaces all the logic below, including attempt counting and
            // lockout.
            if (PasswordHandler != null)
                return PasswordHandler.GetAccount(this.userID, this.password);

            return this.FetchAccount();
		}

        /// <summary>
        /// Returns the account for userID with no password or status check, using the same
        /// resolution that FetchAccount starts with.
        /// </summary>
        internal Account FetchAccountWithoutLogin()
        {
            return FetchById(this.userID);
        }

		private Account FetchAccount()
        {
            if (this.userID == null)
            {
                log.Debug("error getting account, userID is null");
                throw new LoggedException("error getting account, userID is null");
            }


            Account account = FetchAccountWithoutLogin();
			

            // A null result means none of FetchById's lookups matched.
            if (account == null)
			{
                log.Debug(string.Format("no account was found with userID or email = '{0}'", this.userID));
                throw new InvalidUserAndPasswordException(string.Format("no account was found with userID = '{0}'", this.userID));
            }

            // If AD is enabled and the user logs in with AD credentials, we should make an account with their identity provider as AD
            // Otherwise if we want the user to login with their account, we will check to make sure it wasn't created for AD

            if(account.IdentityProviderID != null)
            {
                // Accounts tied to an identity provider must sign in through that provider, so the
                // password path stops here before any attempt is counted.
                string out1 = "Error: Account '" + account.EmailAddress + "' can only be logged in using its identity provider (id '" + account.IdentityProviderID + "')";
                log.Debug(out1);
                throw new LoggedException(out1);
            }

            // If already validated, early exit
            if (this.isValidated)
            {
                // A validated instance returns without checking the password again, but a counter
                // that has become nonzero is still reset to zero.
                ResetAttempts(account);
                return account;
            }

            // Otherwise, last check
            if (Settings.GetSettings().UserIdCaseSensitive)
            {
                // do a true string comparison
                if (!string.Equals(account.EmailAddress, this.userID, StringComparison.InvariantCulture) && !string.Equals(account.UserIdentifier, this.userID, StringComparison.InvariantCulture))
                {
                    // With case-sensitive IDs, the given userID must exactly equal the account's
                    // email or its user identifier. For example, "bob" found by FetchById's suffix
                    // match on the user identifier "CORP\bob" is refused here, while it is
                    // accepted when the setting is off.
                    log.Debug(string.Format("no account was found with userID = '{0}'", this.userID));
                    throw new InvalidUserAndPasswordException(string.Format("no account was found with userID = '{0}'", this.userID));
                }
            }



            // The credential check and the counter updates run as the system user; the finally
            // block unregisters that context even when an exception escapes.
            AbstractUserContext internalContext = new SystemUserContext();
            LogConstants.LDAP.Debug("AUTHENTICATING USER: " + userID);

            UserContextHolder.Register(internalContext);
            try
            {
                try
                {
                    Boolean isValidUser = false;

                    // For Active Directory accounts only the directory decides, and the stored
                    // password is not checked; for all other accounts only account.CheckPassword
                    // counts.
                    if (account.AuthenticationType == UserAuthenticationType.ActiveDirectory)
                    {
                        isValidUser = AccountService.Instance.IsValidActiveDirectoryUser(this.UserID, this.Password);
                    }

                    // check AD either because it's authenticating on AD OR it's already determined the user is AD user but they want to authenticate manually instead of SSO

                    if ((!isValidUser && account.AuthenticationType == UserAuthenticationType.ActiveDirectory) || (account.AuthenticationType != UserAuthenticationType.ActiveDirectory && !account.CheckPassword(this.password)))
                    {
                        // The counter is raised in memory and then written straight to
                        // entity_account by an update keyed on account_id.
                        account.NumberOfAttempts += 1;
                        if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
                        {
                            AuditSteps.PostAuditMessage(typeof(Account).FullName, account.AccountID, ChangeType.Activity, string.Format("Account: {0} failed PWD attempts: {1}", account.AccountID, account.NumberOfAttempts));
                        }
                        UpdateStatement up1 = new UpdateStatement("entity_account", new FieldSetValue[]{ 
							new FieldSetValue("number_of_attempts", account.NumberOfAttempts)}, new WhereCondition[]{ 
                                new FieldWhereCondition("account_id", QueryMatchType.Equals, account.AccountID)});

                        DynamicORM transaction = new DynamicORM();
                        transaction.RunUpdateQuery(up1);

                        // Lockout is raised only when lockout is on, the count has reached the
                        // configured maximum, and the account is not the system account, not the
                        // administrator account and not an administrator. With a maximum of 3, the
                        // first and second failures (counts 1 and 2) report an invalid password,
                        // and the third (count 3) raises the lockout message.
                        if ((PortalSettings.GetSettings().IsLockoutEnabled && account.NumberOfAttempts >= PortalSettings.GetSettings().NumberOfAttempts) && !(account.AccountID == "SYSTEM ACCOUNT") && !(account.AccountID == "ADMINISTRATOR ACCOUNT") && !account.IsAdministrator())
                        {
                            log.Debug(string.Format("Account '{0}' has exceeded the Max number of Attempts", account.EmailAddress));
                            if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
                            {
                                AuditSteps.PostAuditMessage(typeof(Account).FullName, account.AccountID, ChangeType.Activity, "Account Suspended for Attempts to Signin");
                            }
                            // The exact text, including the leading space, matters: the general
                            // catch below rethrows unchanged only exceptions whose message starts
                            // with this string.
                            throw new LoggedException(" MaxNumberOfAttempts: You have exceeded the Maximum number of Attempts");
                        }
                        else
                        {
                            log.Debug(string.Format("invalid password for account {0}", account.EmailAddress));
                            throw new InvalidUserAndPasswordException("Username/Password is invalid.");
                        }
                    }
                }
                catch (SecurityException ex)
                {
                    // Exceptions of type SecurityException are rethrown as they are, not wrapped.
                    throw;
                }
                catch (Exception ex)
                {
                    // IndexOf returning 0 means the message starts with the lockout text, so that
                    // error reaches the caller unwrapped. Every other failure that is not a
                    // SecurityException is wrapped in a LoggedException that names the user ID.
                    if (ex.Message.IndexOf(" MaxNumberOfAttempts: You have exceeded the Maximum number of Attempts") == 0)
                        throw;

                    log.Debug(string.Format("error checking password for userID = '{0}' - {1}", this.userID, ex.ToString()));
                    throw new LoggedException(string.Format("error checking password for userID = '{0}'", this.userID), ex);
                }


                // The shared account checks from AbstractUserContext run only after the
                // credentials have passed.
                AbstractUserContext.SetAdminAccountAndCheckExpires(account, log);
                AbstractUserContext.CheckIsConfirmed(account, log);
                // A correct password still fails while the stored count is at or above the
                // maximum, so the account stays locked until its counter is reset.
                if ((PortalSettings.GetSettings().IsLockoutEnabled && account.NumberOfAttempts >= PortalSettings.GetSettings().NumberOfAttempts) && !(account.AccountID == "SYSTEM ACCOUNT") && !(account.AccountID == "ADMINISTRATOR ACCOUNT") && !account.IsAdministrator())
                {
                    throw new LoggedException(" MaxNumberOfAttempts: You have exceeded the Maximum number of Attempts");
                }
                ResetAttempts(account);


                // Only set after every check above has passed; later calls take the early-return
                // path.
                this.isValidated = true;
                return account;
            }
            finally
            {
                // internalContext is assigned before the try and never cleared, so this
                // unregistration always runs.
                if (internalContext != null)
				    UserContextHolder.UnRegister(internalContext, false);
            }
		}

        /// <summary>
        /// Writes zero to entity_account and to the in-memory account only when the count is
        /// positive, so accounts without failures cause no update.
        /// </summary>
        private static void ResetAttempts(Account account)
        {
            if (account.NumberOfAttempts > 0)
            {
                // update attempt count to 0
                UpdateStatement up1 = new UpdateStatement("entity_account", new FieldSetValue[]{ 
							new FieldSetValue("number_of_attempts", 0)}, new WhereCondition[]{ 
                                new FieldWhereCondition("account_id", QueryMatchType.Equals, account.AccountID)});

                DynamicORM transaction = new DynamicORM();
                transaction.RunUpdateQuery(up1);
                account.NumberOfAttempts = 0;
            }
        }

        /// <summary>
        /// Resolves an email, a user identifier or an account ID to one account, in this order: the
        /// shared cache keyed by the raw input; an exact email match when the input contains '@';
        /// user identifiers ending with the input, accepted only when exactly one matches; an exact
        /// email match; an exact account_id match. No match returns null, several matches on a
        /// later lookup throw, and a single match is cached under the input. For example, "bob"
        /// matching both "CORP\bob" and "LAB\bob" discards the suffix result and goes on to the
        /// email and account ID lookups.
        /// </summary>
        internal static Account FetchById(string emailOrId)
        {
            if (emailOrId == null)
            {
                throw new ArgumentNullException("emailOrId");
            }

            Account cachedAccount = SessionService.fetchedAccountCache[emailOrId];
            if (cachedAccount != null)
            {
                return cachedAccount;
            }

            ORM<Account> orm = new ORM<Account>();

            Account[] users = null;

            // if the user Id look like an email 
            if (!string.IsNullOrWhiteSpace(emailOrId) && emailOrId.Contains("@"))
            {
                // first try fetching its email address
                users = orm.Fetch(new FieldWhereCondition("email_address", QueryMatchType.Equals, emailOrId));
            }

            // if there is no email address like that fetch for user_identify
            if (users == null || users.Length == 0)
            {
                // try fetching for userIdentifiers that ends with the email Id
                users = orm.Fetch(new FieldWhereCondition("user_identifier", QueryMatchType.EndsWith, emailOrId));

                // if more than one user identifier match fetch by email address 
                if (users.Length > 1)
                {
                    // Clearing the result makes the following email and account ID lookups run
                    // instead of accepting an ambiguous suffix match.
                    users = null;
                }
            }

            // if there is no any accounts fetch by email 
            if (users == null || users.Length == 0)
            {
                // try by email address
                users = orm.Fetch(new FieldWhereCondition("email_address", QueryMatchType.Equals, emailOrId));
            }
            // if there is no any accounts fetch by account id 
            if (users == null || users.Length == 0)
            {
                // try by account id
                users = orm.Fetch(new FieldWhereCondition("account_id", QueryMatchType.Equals, emailOrId));
            }
            // other wise return null 
            if (users == null || users.Length == 0)
            {
                return null;
            }
            else if (users.Length > 1)
            {
                throw new LoggedException("more than one account with emailAddress " + emailOrId + " was found");
            }
            else
            {
                // The cache key is the raw input, so one account can be cached separately under
                // its email and under its ID; a cached entry skips every lookup above.
                SessionService.fetchedAccountCache[emailOrId] = users[0];

                return users[0];
            }
        }
        public override String ToString()
        {
            // The password is shown only as masked or "<null>", never in clear text.
            return $"User/Password Credentials, UserId = {this.userID ?? "<null>"}, Pass = {(this.password == null ? "<null>" : "*****")}";
        }

        /// <summary>
        /// Read on every GetAccount call; null means the built-in check in FetchAccount is used.
        /// </summary>
        public static IPasswordHandler PasswordHandler
        {
            get
            {
                return PasswordHandlerRegistry.PasswordHandler;
            }
        }
    }
}
