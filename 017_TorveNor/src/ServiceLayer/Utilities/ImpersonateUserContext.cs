/*
 * Lets a real user act as another account. The target is named by Type and Identifier, either an
 * account ID or an email address, and RealUserContext carries the caller's own context; these
 * three fields are written out with the context. On the first GetAccount the target is loaded and
 * the impersonation rule is checked against the real user. The result is then cached on the
 * instance in a field that is not serialized, so a deserialized copy repeats both the lookup and
 * the rule check.
 */
#region using
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
#endregion

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable()]
	[DataContract()]
[Writable()]
	public class ImpersonateUserContext : AbstractUserContext
	{
        private static Log log = new Log("Security");

		[WritableValue()]
		private UserIdentifierType type = UserIdentifierType.AccountID;
	
		[WritableValue()]
		private string identifier = null;
		[WritableValue()]
		private AbstractUserContext realUserContext = null;


        /// <summary>
        /// This field is excluded from serialization, so it starts null after deserialization and
        /// GetAccount fills it again.
        /// </summary>
        [NonSerialized]
        private Account fetchedAccount = null;

        /// <summary>
        /// Type starts as AccountID and the other two fields start null; RealUserContext must be
        /// set before GetAccount, or FetchAccount throws.
        /// </summary>
        public ImpersonateUserContext()
        {
        }

        public ImpersonateUserContext(UserIdentifierType type, string identifier, AbstractUserContext realUserContext)
        {
            this.type = type;
            this.identifier = identifier;
            this.realUserContext = realUserContext;
        }

		[DataMember()]
		public UserIdentifierType Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}
		[DataMember()]
		public string Identifier
		{
			get
			{
				return this.identifier;
			}
			set
			{
				this.identifier = value;
			}
		}
		[DataMember()]
		public AbstractUserContext RealUserContext
		{
			get
			{
				return this.realUserContext;
			}
			set
			{
				this.realUserContext = value;
			}
		}


        public override Account GetAccount()
		{
            // Only a successful fetch is cached; if FetchAccount throws, the next call runs the
            // whole lookup and the rule check again.
            if (fetchedAccount != null)
            {
                return fetchedAccount;
            }
            fetchedAccount =  this.FetchAccount();
            return fetchedAccount;
		}
        private Account FetchAccount()
        {
            Account orig = null;
            ORM<Account> orm = new ORM<Account>();
            // Any Type other than AccountID is treated as an email address lookup.
            if (this.type == UserIdentifierType.AccountID)
            {
                orig = orm.Fetch(this.identifier);
                if (orig == null)

                {
                    throw new AccountNotFoundException() { AccountID = this.identifier };
                }
            }
            else
            {
                // When several accounts share the email address, the first row returned is used.
                Account[] users = orm.Fetch(new FieldWhereCondition("email_address", QueryMatchType.Equals, this.identifier));
                if (users.Length > 0)
                {
                    orig = (Account)users[0];
                }
                else
                {
                    throw new AccountEmailNotFoundException() { EmailAddress = this.identifier };
                }
            }

            // The real context is checked only after the target is found, so an unknown identifier
            // reports a not-found error even when realUserContext is null.
            if (this.realUserContext == null)
            {
                throw new LoggedException("realUserContext is null");
            }
            if (!RunImpersonateRule(this.realUserContext, orig))
            {
                throw new UserNotAuthorizedException("real user context :" + this.realUserContext.ToString() + " cannot impersonate account :" + orig.AccountID);
            }

            return orig;
        }
        /// <summary>
        /// ToString calls GetAccount, so it can hit the database, and it throws if the lookup or
        /// the rule fails.
        /// </summary>
        public override String ToString()
        {
            return $"Impersonate User {this.GetAccount().EmailAddress ?? "<null email>"}";
        }

		/// <summary>
		/// Allows impersonation when any of these holds, checked in order: the caller is a
		/// SystemUserContext; the real account's ID is "SYSTEM ACCOUNT"; the real account holds the
		/// administrator right to impersonate anyone; or the target account accepts impersonation
		/// from the real account's ID. Anything else returns false, and FetchAccount turns that
		/// into UserNotAuthorizedException.
		/// </summary>
		private static bool RunImpersonateRule(AbstractUserContext realUserContext, Account accountToImpersonate)
		{
            if (realUserContext == null) {
                throw new ArgumentNullException("realUserContext");
            }
            if (accountToImpersonate == null) {
                throw new ArgumentNullException("accountToImpersonate");
            }

            // The SystemUserContext test comes before GetAccount, so a system caller passes
            // without any account lookup.
            if (realUserContext is SystemUserContext) {
                return true;
            }
            
			Account realAccount = realUserContext.GetAccount();
            if (realAccount == null)
            {
                throw new LoggedException("null account was returned for user context : " + realUserContext);
            }
			if (realAccount.AccountID == "SYSTEM ACCOUNT")
			{
				return true;
			}
			if (PortalAdministratorModuleRight.VerifyCanImpersonateAnyUser(realAccount))
			{
				return true;
			}
			if (accountToImpersonate.CanBeImpersonatedFrom(realAccount.AccountID) == true)
			{
				return true;
			}


			return false;
		}



        /// <summary>
        /// Produces text like "real email as target email"; both GetAccount calls run, so a null
        /// RealUserContext or a failed lookup throws here.
        /// </summary>
        public override string GetCurrentUserString()
        {
            return $"{RealUserContext.GetAccount().EmailAddress} as {this.GetAccount().EmailAddress}";
        }
    }
}
