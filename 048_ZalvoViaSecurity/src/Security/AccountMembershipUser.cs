/*
 * Adapts a service-layer Account to the ASP.NET MembershipUser type, so membership providers can
 * return accounts while still giving callers the underlying Account.
 */
using System;
using System.Web.Security;
using TorveNor.ServiceLayer.Services.Accounts;

namespace ZalvoVia.Security.Security
{
    public class AccountMembershipUser : MembershipUser
    {
        private Account _account;

        /// <summary>
        /// Maps EntityName to user name, AccountID to provider key and EmailAddress to email. The
        /// password question and comment are empty, approved is true and locked out is false.
        /// Creation date comes from the account, and the four remaining dates are
        /// DateTime.MinValue.
        /// </summary>
        public AccountMembershipUser(string providerName, Account account)
            : base(providerName, account.EntityName, account.AccountID, account.EmailAddress, String.Empty, String.Empty, true, false, account.CreatedOnDate, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue)
        {
            _account = account;
        }

        public Account Account
        {
            get
            {
                return _account;
            }
        }
    }
}
