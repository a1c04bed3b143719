/*
 * Creates a password-authenticated, portal-enabled account for tests and makes it a member of both
 * the Administrators and Designers groups. The account is added under a new system user context.
 * Both group lookups and both membership calls use the current context from UserContextHolder, so
 * a current context must exist when this runs.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Tests
{
    public class AccountTestUtility
    {
        public static Account AddNewAccountInDesignerGroup(string accountId, string email, string password, string culture = null, string language = null)
        {
            Account account = new Account();
            account.AccountID = accountId;
            account.EmailAddress = email;
            account.EntityFolderID = "ACCOUNTS FOLDER";
            account.CanUsePortal = true;
            account.AuthenticationType = UserAuthenticationType.Password;
            // Culture and language stay null unless the caller passes them, since both parameters
            // default to null.
            account.UserCulture = culture;
            account.LanguageName = language;

            AccountService.Instance.AddNewAccount(new SystemUserContext(), account, null, password);

            // Add Account to Administrators Group
            Group adminGroup = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "Administrators");
            // Each group gets its own call with a one-element array. GetByGroupName must find the
            // group, because its GroupId is read right away.
            AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), account.AccountID,
                new string[] { adminGroup.GroupId });

            // Add Account to Designers Group
            Group designerGroup = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "Designers");
            AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), account.AccountID,
                new string[] { designerGroup.GroupId });

            return account;
        }
    }
}
