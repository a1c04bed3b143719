/*
 * Static account operations: creating and inviting users, group assignment, confirmation codes and
 * URLs, and current-session lookups, each delegating to AccountService, GroupService or
 * SessionService. Account setup runs under a fresh SystemUserContext rather than the caller's
 * context, while the current-user methods read the root user context. Email-based methods resolve
 * the account first and then reuse the ID-based path, as AddGroupToUser does with
 * AddGroupToUserByAccountId.
 */
using AngleSharp.Html.Dom;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [AutoRegisterMethodsOnClass(true, new string[]{"System", "Accounts"})]
    [ShapeImageAndColorProvider(null, "essentials|users.svg")]
    public static class AccountSteps
    {
        // Builds a Person account with password authentication, sets the password through
        // SetPassword in plain-text mode and also passes it to AddNewAccount; the returned ID is
        // read from the object after AddNewAccount has run.
        public static string CreateAccount(string emailAddress, [PasswordText]string password)
        {
            Account newAccount = new Account();
            newAccount.EmailAddress = emailAddress;
            newAccount.SetPassword(password, plainText: true);
            newAccount.AuthenticationType = UserAuthenticationType.Password;
            newAccount.UserType = AccountType.Person;
            
            AccountService.Instance.AddNewAccount(new SystemUserContext(), newAccount, null, password: password);

            return newAccount.AccountID;
        }
        
        // Unlike CreateAccount, marks the account unconfirmed and skips UserType and SetPassword;
        // the confirmation email is sent only after AddNewAccount returns.
        public static string InviteUser(string emailAddress, string password)
        {
            Account newAccount = new Account();
            newAccount.EmailAddress = emailAddress;
            newAccount.IsConfirmed = false;
            newAccount.AuthenticationType = UserAuthenticationType.Password;
            
            AccountService.Instance.AddNewAccount(new SystemUserContext(), newAccount, null, password: password);
            AccountService.Instance.SendConfirmationEmailToAccount(emailAddress);
            
            return newAccount.AccountID;
        }
        
        public static string AddGroupToUser(string emailAddress, string groupName)
        {
            // Expects the email to match an existing account, since the lookup result is
            // dereferenced without a null check.
            Account account = AccountService.Instance.GetByEmail(new SystemUserContext(), emailAddress);
            AddGroupToUserByAccountId(account.AccountID, groupName);

            return account.AccountID;
        }
        
        public static string GetConfirmCode(string emailAddress)
        {
            // Resolves the email to an account ID first, because the confirmation code is fetched
            // by ID.
            return AccountService.GetConfirmationCodeForAccount(AccountService.Instance.GetByEmail(new SystemUserContext(), emailAddress).AccountID);
        }
        
        public static string GetConfirmURL(string emailAddress)
        {
            // The URL lookup takes the email directly, with no account fetch here.
            return AccountService.GetConfirmationURLForAccount(emailAddress);
        }
        
        public static string ConfirmAccount(string confirmCode)
        {
            return AccountService.Instance.ConfirmAccount(confirmCode);
        }
        
        public static void AddGroupToUserByAccountId(string accountId, string groupName)
        {
            // Looks the group up by name and adds the account to that single group ID.
            Group group = GroupService.Instance.GetByGroupName(new SystemUserContext(), groupName);
            AccountService.Instance.AddAccountToGroups(new SystemUserContext(), accountId, new string[]{group.GroupId});
        }
        
        public static string GetConfirmCodeByAccountId(string accountId)
        {
            return AccountService.GetConfirmationCodeForAccount(accountId);
        }
        
        /// <summary>
        /// Gets the Additional Session Data for the current user (Actual Users only).
        /// </summary>
        public static AdditionalSessionData GetAdditionalSessionDataForCurrentUser()
        {
            // Only session-backed root contexts carry a session value; any other root context,
            // such as a system context, ends in a LoggedException.
            if (UserContextHolder.GetRootUserContext() is SessionUserContext)
            {
                return SessionService.GetInstance().GetAdditionalSessionData((UserContextHolder.GetRootUserContext() as SessionUserContext).SessionValue);
            }
            else
            {
                throw new LoggedException("User is does not have session");
            }
        }
        
        public static Account GetCurrentAccount()
        {
            // Uses the root user context, the same one GetAdditionalSessionDataForCurrentUser
            // inspects.
            return UserContextHolder.GetRootUserContext().GetAccount();
        }
        
        public static string[] GetListOfCultures()
        {
            return PersonFolderBehavior.AllCultures;
        }
        
    }
}
