/*
 * Tests impersonation through both the portal and the service layer. Setup creates an account the
 * admin may impersonate for seven days and obtains an impersonation session for it. It then sends
 * the portal a request with UnitTesting=1 and a random test context ID. Teardown sends
 * UnitTesting=0 with the same session and context IDs, then deletes that account. One test opens a
 * flow page by session ID and checks the token recorded under the context ID. The other switches
 * registered root contexts to show that an assignment's actions are hidden until the user
 * impersonates its owner.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Folder;
using SeleniumExtras.PageObjects;
using TorveNor.ServiceLayer.Services.Administration;
using JaltaTec.UnitTests.Tests.Design;
using JaltaTec.UnitTests.Tests.Portal;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class ImpersonationTest : AuthenticatedTest
    {

        #region Fields

        /// <summary>
        /// Generated per run and sent in both the setup and teardown requests; token lookup also
        /// uses it, so all three must agree.
        /// </summary>
        String testContextID;
        String portalBaseURL;
        /// <summary>
        /// Obtained in Setup; used in the flow URL and in the teardown request.
        /// </summary>
        String sessionId;
        private Account newAccount = null;

        #endregion Fields

        public ImpersonationTest() : base(true)
        {
        }

        [UnitTestSetupMethod]
        public override void Setup()
        {
            base.Setup();
            testContextID = Guid.NewGuid().ToString();
            portalBaseURL = Helpers.GetBaseUrl();
            // The session is obtained before the setup request.
            sessionId = GetImpersonationSessionId();
            string refreshUrl = portalBaseURL + "/?UnitTesting=1&TestContextID=" + testContextID;
            PortalURLTests.MakeGetRequestAndGetResponse(refreshUrl);
        }


        /// <summary>
        /// Create a new account that the admin may impersonate, then get
        /// an impersonation session for it.
        /// </summary>
        /// <returns>The impersonation session identifier</returns>
        private string GetImpersonationSessionId()
        {
            newAccount = Helpers.GetNewAccount();

            Account admin = AccountService.Instance.GetByEmail(userContext, "admin@testmail.example");
            // The grant is recorded on the new account with the admin's ID, which lets the admin
            // impersonate it from now until seven days ahead.
            newAccount.AddImpersontationAccount(admin.AccountID, DateTime.Now, DateTime.Now.AddDays(7));
            newAccount.Store();

            // The admin's credentials request a session for the new account, identified by its
            // email address.
            string sessionID = AccountService.Instance.GetImpersonationSession(new PasswordCredentialsUserContext() { UserID = "admin@testmail.example", Password = "admin" }, newAccount.EmailAddress);
            return sessionID;
        }

        public void RunFlowByImpersonationSessionId()
        {
            // Fixed flow ID; the flow must already exist in the target environment.
            string testEntityId = "0b93acc3-9c49-11e7-b72d-9cb6d0e06c46";
            string flowUrl = portalBaseURL + "/H?FlowId=" + testEntityId + "&sessionId=" + sessionId;
            string portalHtml = PortalURLTests.MakeGetRequestAndGetResponse(flowUrl);
            // Only checks that a form-surface div appears. Groups[0] is the whole match, which is
            // empty when nothing matches, so the assertion then fails.
            Regex onStartFormRegEx = new Regex("div id=\\\"formSurface_");

            Match onFormRegExMatch = onStartFormRegEx.Match(portalHtml);
            string startFormHtml = onFormRegExMatch.Groups[0].ToString();
            FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(startFormHtml), "Fail : Respected flowID page should rendered.");

            //Get Rewrite URL to validating its token in output.
            string rewriteUrl = portalBaseURL + "/H?FlowId=" + testEntityId + "_REWRITE_PATH";
            // The token is looked up by the context ID sent in Setup; the key is the flow URL with
            // the "_REWRITE_PATH" suffix.
            string tokenValue = UnitTestController.GetTokenValue(testContextID, rewriteUrl);
            FrameworkUnitTestAssertion.Assert(tokenValue != null && tokenValue.Contains("ForceHTML"), "'" + tokenValue + "', should contain ForceHTML param ");

        }

        public void ViewAssignmentToImpersonatedAccount()
        {
            // Stays null until the assignment is found, so the finally block deletes a folder
            // entity only when one was located.
            AbstractFolderEntity folder = null;
            string accountId = Guid.NewGuid().ToString();
            Account accountToImpersonate = AccountTestUtility.AddNewAccountInDesignerGroup(accountId,accountId + "@testmail.example","admin",null,null);

            Account currentUserAccount = userContext.GetAccount();
            // Granting on the current user's record lets the new account impersonate the current
            // user. This grant has no date window, unlike the seven-day grant in Setup.
            currentUserAccount.AddImpersontationAccount(accountToImpersonate.AccountID);
            currentUserAccount.Store();

            PasswordCredentialsUserContext impersonatedAccountInfo = new PasswordCredentialsUserContext()
            {
                UserID = accountToImpersonate.EmailAddress,
                Password = accountToImpersonate.GetPassword(accountToImpersonate)
            };
            // The real user here is the new account, whose credentials are above, and the identity
            // taken on is the current user's AccountID; this matches the grant just stored.
            ImpersonateUserContext impersonateOriginalUserAccountInfo = new ImpersonateUserContext()
            {
                Type = UserIdentifierType.AccountID,
                Identifier = currentUserAccount.AccountID,
                RealUserContext = impersonatedAccountInfo
            };

            try
            {
                UserContextHolder.RegisterAsRoot(impersonatedAccountInfo);

                // The flow is started while the new account is the registered root; both this ID
                // and the work folder ID are fixed and must exist.
                FlowEngine.Start("a61b8bfd-2819-11ea-80c6-00155d0bc50d");
                Folder workFolder = FolderService.Instance.GetByID(impersonatedAccountInfo, "a61b8bef-2819-11ea-80c6-00155d0bc50d");
                // Picks the first entity whose name starts with "[WF".
                folder = workFolder.AllFolderEntities.FirstOrDefault(s => s.EntityName.StartsWith("[WF"));

                #region Ensure that the assignment can NOT be seen without impersonating
                    // Under the new account's own context, Approve and View must both be absent.
                    var approveAction = folder.GetActions(impersonatedAccountInfo, new[] { EntityActionType.Silverlight }).FirstOrDefault(s => s.Name == "Approve");
                    FrameworkUnitTestAssertion.AssertIsNull(approveAction,
                        "User is allowed to impersonate another user, they can see/ work all of their assignments, even if they are not actively / currently impersonating them");

                    var viewAction = folder.GetActions(impersonatedAccountInfo, new[] { EntityActionType.Silverlight }).FirstOrDefault(s => s.Name == "View");
                    FrameworkUnitTestAssertion.AssertIsNull(viewAction,
                        "User is allowed to impersonate another user, they can see/ work all of their assignments, even if they are not actively / currently impersonating them");
                #endregion

                // The root registration is swapped so the registered context matches the
                // impersonating context passed to GetActions below.
                UserContextHolder.UnRegisterAsRoot(impersonatedAccountInfo);
                UserContextHolder.RegisterAsRoot(impersonateOriginalUserAccountInfo);

                #region Ensure that the assignment CAN be seen while impersonating
                // Under impersonation of the current user, the same assignment must offer both
                // actions.
                approveAction = folder.GetActions(impersonateOriginalUserAccountInfo, new[] { EntityActionType.Silverlight }).FirstOrDefault(s => s.Name == "Approve");
                FrameworkUnitTestAssertion.AssertNotNull(approveAction,
                    "User is allowed to impersonate another user, they can not see/ work all of their assignments, even if they are actively / currently impersonating them");

                viewAction = folder.GetActions(impersonateOriginalUserAccountInfo, new[] { EntityActionType.Silverlight }).FirstOrDefault(s => s.Name == "View");
                FrameworkUnitTestAssertion.AssertNotNull(viewAction,
                    "User is allowed to impersonate another user, they can not see/ work all of their assignments, even if they are actively / currently impersonating them");
                #endregion
            }
            finally
            {
                // Runs even when an assertion fails, so the impersonating registration does not
                // stay active after the test.
                UserContextHolder.UnRegisterAsRoot(impersonateOriginalUserAccountInfo);

                // Cleanup
                currentUserAccount.RemoveImpersonationAccount(accountToImpersonate.AccountID);
                // Persists the removal so the grant does not outlive the test.
                currentUserAccount.Store();

                folder?.Delete();

                // cleanup accounts added
                accountToImpersonate.Delete();
            }
            
        }
  
        [UnitTestTeardownMethod]
        public override void TearDown()
        {
            // base.TearDown runs first; the portal request then repeats the IDs from Setup with
            // UnitTesting=0, and the account created in Setup is deleted through the ORM.
            base.TearDown();
            string refreshUrl = portalBaseURL + "/?UnitTesting=0&sessionID=" + sessionId + "&TestContextID=" + testContextID;
            PortalURLTests.MakeGetRequestAndGetResponse(refreshUrl);
            new ORM<Account>().Delete(newAccount, true);
        }
    }
}
