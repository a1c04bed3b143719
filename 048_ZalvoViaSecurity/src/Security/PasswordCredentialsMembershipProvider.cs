/*
 * Membership provider for password logins. Validation wraps the name and password in a
 * PasswordCredentialsUserContext and hands it to the base class's VerifyUserContext. User lookup
 * and password change go through the account service. Both run under the context UserContextHolder
 * gives for the current request.
 */
using System;
using System.Web.Security;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;

namespace ZalvoVia.Security.Security
{
    public class PasswordCredentialsMembershipProvider : AbstractUserContextMembershipProvider
    {
        public override bool ValidateUser(string username, string password)
        {
            PasswordCredentialsUserContext uc = new PasswordCredentialsUserContext()
            {
                UserID = username,
                Password = password
            };
            return VerifyUserContext(uc);
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            AccountServiceClient client = new AccountServiceClient();
            // UserContextHolder returns null here when the request has no authenticated user.
            Account account = client.GetByEmail(UserContextHolder.GetCurrentUserContext(), username);
            return new AccountMembershipUser(this.Name, account);
        }

        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            try
            {
                AccountServiceClient client = new AccountServiceClient();
                // The account changed is the one behind the current request's user context; the
                // username argument is not passed on.
                client.ChangePassword(UserContextHolder.GetCurrentUserContext(), oldPassword, newPassword);
                return true;
            }
            catch (Exception)
            {
                // Any exception from creating the client or from the call comes back as false, so
                // the caller cannot tell the causes apart.
                return false;
            }
        }
    }
}
