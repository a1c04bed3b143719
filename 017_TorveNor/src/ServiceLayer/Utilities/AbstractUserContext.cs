/*
 * Base class for the user contexts used by the service layer: each subclass supplies the account
 * through GetAccount, and the shared members build on it. GetUserCulture works out a culture once
 * from the account, the portal settings or the current thread, and may override its number
 * formatting. Two static checks test an account at login and throw on inactive, expired,
 * unconfirmed or must-change-password accounts. They may store the account when they fill in its
 * expiry fields.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using System;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// The KnownType and XmlInclude lists name the derived contexts, so both serializers can handle
    /// a subclass held in a member typed as this base class. Any new subclass belongs in both
    /// lists.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.KnownType(typeof(RepositoryServerSSOUserContext))]
    [System.Runtime.Serialization.KnownType(typeof(RepositoryClientSSOUserContext))]
    [System.Runtime.Serialization.KnownType(typeof(WindowsLoginUserContext))]
    [System.Runtime.Serialization.KnownType(typeof(GuestUserContext))]
    [System.Runtime.Serialization.KnownType(typeof(ImpersonateUserContext))]
    [System.Runtime.Serialization.KnownType(typeof(SessionUserContext))]
    [System.Runtime.Serialization.KnownType(typeof(PasswordCredentialsUserContext))]
    [System.Runtime.Serialization.KnownType(typeof(SecuredUserContext))]
    [System.Runtime.Serialization.KnownType(typeof(LocalImpersonationContext))]
    [XmlInclude(typeof(ImpersonateUserContext))]
    [XmlInclude(typeof(WindowsLoginUserContext))]
    [XmlInclude(typeof(GuestUserContext))]
    [XmlInclude(typeof(SessionUserContext))]
    [XmlInclude(typeof(PasswordCredentialsUserContext))]
    [XmlInclude(typeof(SecuredUserContext))]
    [XmlInclude(typeof(LocalImpersonationContext))]
    [XmlInclude(typeof(RepositoryServerSSOUserContext))]
    [XmlInclude(typeof(RepositoryClientSSOUserContext))]
    [System.Runtime.Serialization.DataContract]
    [Writable]
    public abstract class AbstractUserContext
    {
        /// <summary>
        /// Cached result of GetUserCulture. It is not a data member, so it is null after
        /// data-contract deserialization and is built again on the next call.
        /// </summary>
        private System.Globalization.CultureInfo userCulture;
        private DisplayType _displayType;
        public abstract TorveNor.ServiceLayer.Services.Accounts.Account GetAccount();

        public System.Globalization.CultureInfo GetUserCulture()
        {
            if (userCulture != null)
            {
                return userCulture;
            }
            

            // The culture comes first from the account, then from the instance default culture in
            // portal settings, then from the thread's current culture.
            string cultureString = GetAccount().UserCulture;
            if (String.IsNullOrEmpty(cultureString) && (!String.IsNullOrEmpty(ModuleSettingsAccessor<PortalSettings>.GetSettings().InstanceDefaultCulture)))
            {
                cultureString = ModuleSettingsAccessor<PortalSettings>.GetSettings().InstanceDefaultCulture;
            }

            userCulture = !String.IsNullOrEmpty(cultureString) ? new System.Globalization.CultureInfo(cultureString) : System.Globalization.CultureInfo.CurrentCulture;

            // The culture is cloned because CultureInfo.CurrentCulture can be read-only. Clone
            // returns a writable copy, so the shared instance is left unchanged.
            if(ModuleSettingsAccessor<PortalSettings>.GetSettings().NumberFormatSource == NumberFormatSource.Define)
            {
                userCulture = (System.Globalization.CultureInfo)userCulture.Clone();
                // Example: with DefaultNumberDecimalDigits 2 and group separators switched off,
                // 1234.5 in the "N" format gives "1234.50".
                userCulture.NumberFormat.NumberDecimalDigits = userCulture.NumberFormat.PercentDecimalDigits = userCulture.NumberFormat.CurrencyDecimalDigits = ModuleSettingsAccessor<PortalSettings>.GetSettings().DefaultNumberDecimalDigits;
                string groupSep = ModuleSettingsAccessor<PortalSettings>.GetSettings().UseNumberGroupSeparator ? ModuleSettingsAccessor<PortalSettings>.GetSettings().NumberGroupSeparator : String.Empty;
                userCulture.NumberFormat.NumberGroupSeparator = userCulture.NumberFormat.PercentGroupSeparator = userCulture.NumberFormat.CurrencyGroupSeparator = groupSep;
            }
            return userCulture;
        }

        [System.Runtime.Serialization.DataMember]
        public string ClientEventSessionId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DisplayType DisplayType
        {
            get
            {
                return _displayType;
            }
            set
            {
                _displayType = value;
            }
        }
        /// <summary>
        /// This property has no DataMember attribute, so data-contract serialization leaves it out.
        /// </summary>
        public string SessionId { get; set; }

		/// <summary>
		/// The checks run in order: inactive accounts are rejected, administrator-type accounts are
		/// set never to expire, then password expiry and forced change are tested. Each failure
		/// throws.
		/// </summary>
		public static void SetAdminAccountAndCheckExpires(Account account, Log log)
		{
			if (!account.IsActive && account.AccountID != "SYSTEM ACCOUNT")
			{
				throw new InvalidUserAndPasswordException(string.Format("Account '{0}' is InActive", account.EmailAddress));
			}

			if (!account.NeverExpires)
			{
				// This runs before the expiry test below, so administrator accounts can never fail
				// that test.
				if (account.AccountID == "SYSTEM ACCOUNT" || account.AccountID == "ADMINISTRATOR ACCOUNT" || account.IsAdministrator())
				{
					account.NeverExpires = true;
					account.Store();
				}
			}

			if (!account.NeverExpires && ModuleSettingsAccessor<PortalSettings>.GetSettings().IsAccountExpirationEnabled && !account.IsSSOAccount() && account.AccountID != "SYSTEM ACCOUNT")
			{
				// An unset reset date is replaced by the creation date and stored, so expiry is
				// counted from when the account was created.
				if (account.LastPasswordResetDate == DateTime.MinValue)
				{
					account.LastPasswordResetDate = account.CreatedOnDate;
					account.Store();
				}

				// Example: with PasswordExpiresDays 30 and a reset exactly 30 days ago, the two
				// sides are equal, <= holds and the login fails.
				if (account.LastPasswordResetDate.AddDays(ModuleSettingsAccessor<PortalSettings>.GetSettings().PasswordExpiresDays) <= TorveNor.Utilities.DateUtilities.Now())
				{
					throw new LoggedException("PasswordExpire:Your password has Expired");
				}
			}

			if (account.MustChangePasswordOnNextLogin && !account.IsSSOAccount() && account.AccountID != "SYSTEM ACCOUNT")
			{
				throw new UserMustChangePassword("Account '" + account.EmailAddress + "' must change password.");
			}
		}

        /// <summary>
        /// Only throws when the portal requires confirmation. SYSTEM ACCOUNT, ADMINISTRATOR ACCOUNT
        /// and administrators are exempt.
        /// </summary>
        public static void CheckIsConfirmed(Account account, Log log)
        {
            if (!account.IsConfirmed && 
                !(account.AccountID == "SYSTEM ACCOUNT") && 
                !(account.AccountID == "ADMINISTRATOR ACCOUNT") && 
                !account.IsAdministrator() &&
                ModuleSettingsAccessor<PortalSettings>.GetSettings().RegisteredUsersMustConfirm)
            {
                throw new InvalidUserAndPasswordException(string.Format("Account '{0}' is not Confirmed", account.EmailAddress));
            }
        }
        public virtual string GetCurrentUserString()
        {
            return this.GetAccount().EmailAddress;
        }

        /// <summary>
        /// True when the context stands for the guest account: a guest context, or a session of the
        /// guest account.
        /// </summary>
        public bool IsAnonymous
        {
            get { return this is GuestUserContext || GetAccount()?.AccountID == Constants.GUEST_ACCOUNT_ID; }
        }

        [System.Runtime.Serialization.DataMember]
        public bool StudioPortal { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string BrowserUserAgent { get; set; }
    }
}
