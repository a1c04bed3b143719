/*
 * Integration tests for accounts and groups that run against live services. They create accounts
 * and groups through Helpers, start flows by id with FlowEngine, call AccountService,
 * FolderService and CommonActionService, and read the results back. Each test wraps its checks in
 * try/finally and cleans up through RemoveAssignment, DeleteAccount or direct ORM deletes. The two
 * group-step tests share RunFlowAndAssertGetAccountsForGroupStepOutput. The password and folder
 * tests change portal settings and restore the saved values in finally.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Tests.Design;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.Design.Flow.Service.Execution;
using JaltaTec.UnitTests.Tests.Portal;

namespace JaltaTec.UnitTests.Tests.Services
{
    public class AccountAndGroup : AuthenticatedTest
    {
        public AccountAndGroup() : base(true)
        { }

        

        /// <summary>
        /// Deactivates a fresh account and expects login to be refused. The refusal must be an
        /// InvalidUserAndPasswordException, thrown directly or wrapped as the inner exception of a
        /// LoggedException. The account is deleted through the ORM in every outcome.
        /// </summary>
        public void DisabledUserLogin()
        {
            Account account = Helpers.GetNewAccount();
            try
            {
                // IsActive is stored here so that login reads the deactivated state.
                account.IsActive = false;
                account.Store();
                SessionUserContext userContext = AccountService.Instance.LoginUser(
                new PasswordCredentialsUserContext()
                {
                    UserID = account.EmailAddress,
                    Password = account.GetPassword(account)
                });
                // Reached only if LoginUser returned, meaning the inactive account was let in.
                FrameworkUnitTestAssertion.AssertAlways("In Active user should not be allowed to login.");
            }
            catch (Exception ex)
            {
                    // Any other exception, including a LoggedException wrapping something else,
                    // fails the test with its full text.
                    if (!(ex is InvalidUserAndPasswordException ||
                        (ex as LoggedException != null && (ex as LoggedException).InnerException is InvalidUserAndPasswordException)))
                    {
                        FrameworkUnitTestAssertion.AssertAlways(ex.ToString());
                    }
            }
            finally
            {
                new ORM<Account>().Delete(account);
            }
        }

        /// <summary>
        /// Checks that deleting an account with a pending assignment is refused, and that the same
        /// delete succeeds once the assignment is gone. The flow started with the account's email
        /// is expected to give it an assignment named UnitTestAssignment.
        /// </summary>
        public void DeletingUser()
        {

            string flowId = "a61eada8-12b1-11e9-813a-080027c2f151";
            Account account = null;
            string assignmentName = "UnitTestAssignment";

            try
            {
                //create New Account
                account = Helpers.GetNewAccount();
                FrameworkUnitTestAssertion.AssertNotNull(account, "Account can not be null");

                //Start Flow
                DataPair[] variables = new DataPair[]
                {
                new DataPair("EmailAddress", account.EmailAddress)
                };

                FlowEngine.Start(flowId, variables);

                //Get assignments for the account
                PasswordCredentialsUserContext testUser1Ctx = new PasswordCredentialsUserContext()
                {
                    UserID = account.EmailAddress,
                    Password = account.GetPassword(account)
                };
                // Assignments are fetched under the new user's own credentials, not the admin
                // context used later.
                Assignment[] myAssignments = AssignmentService.Instance.GetMyAssignments(testUser1Ctx);

                //Verifying Assignment is successfully added to user
                Assignment newAssignment = myAssignments.FirstOrDefault(t => t.EntityName == assignmentName);
                FrameworkUnitTestAssertion.AssertNotNull(newAssignment, "Assignment with name " + assignmentName + " is not assigned to " + account.EmailAddress);

                //Getting and performing delete unit test
                PasswordCredentialsUserContext userContext = new PasswordCredentialsUserContext()
                {
                    UserID = "admin@vendor.example",
                    Password = "admin",
                    DisplayType = DisplayType.Portal
                };

                // Actions are requested for the account entity, filtered to Delete, and the needed
                // one is picked by its display name "Delete <email>". If none matches, action is
                // null and the next statement throws.
                BaseActionType[] actions = FolderService.GetActionsForAnyEntity(userContext,
                        new[] { EntityActionType.Delete }, typeof(Account).FullName, account.AccountID, false);
                BaseActionType action = actions.FirstOrDefault(s => s.Name == "Delete " + account.EmailAddress);
                // The unique name combines account id, entity type name, action name and category.
                // It is reused for both delete attempts and for the GetActionByUniqueName lookup.
                string uniqueActionName = ActionIdentifierHelper.MakeEntityActionUniqueName(account.AccountID,
                    typeof(Account).FullName, action.Name, action.Category);
                CommonActionService.Instance.ProcessConfirmAction(userContext, uniqueActionName, account.AccountID);

                //Verifying Account is not deleted because this account has panding assignments
                Account user = AccountService.Instance.GetByEmail(userContext, account.EmailAddress);
                // The first confirm must leave the account in place while the assignment exists.
                FrameworkUnitTestAssertion.Assert(user != null, "Account " + account.EmailAddress + " should not be deleted because this account has panding assignments");

                //Removing assigned assignments from the user
                RemoveAssignment(assignmentName);

                //Verifying Delete allow action
                BaseActionType allowAction = FolderService.Instance.GetActionByUniqueName(userContext, uniqueActionName);
                // After the assignment rows are deleted, the action found by the same unique name
                // must still be the delete action before it is run again.
                FrameworkUnitTestAssertion.Assert(allowAction.Name == "Delete " + account.EmailAddress,
                    "Fail : Response does't match, Expected: 'Delete " + account.EmailAddress + "' and Actual: '" + allowAction.Name + "'");

                //Performing Delete unit test
                CommonActionService.Instance.ProcessConfirmAction(userContext, uniqueActionName, account.AccountID);
                
                //Verifying that Acount is successfully deleted
                user = AccountService.Instance.GetByEmail(userContext, account.EmailAddress);
                // GetByEmail returning null is taken as proof that the second confirm deleted the
                // account.
                FrameworkUnitTestAssertion.Assert(user == null, "After performing delete action account is not deleted");
            }
            finally
            {
                // Cleanup repeats both removals so nothing is left if a step above failed. The
                // null-conditional covers an account that was never created.
                RemoveAssignment(assignmentName);
                DeleteAccount(account?.EmailAddress);
            }
        }

        /// <summary>
        /// Adds addresses one at a time and runs the same flow for each, passing the whole list so
        /// far as the expected output. The second run therefore expects both addresses.
        /// </summary>
        public void GetAccountsForGroupStep()
        {
            string flowId = "bf8682e3-6feb-11e9-a39e-902b34bb47a3";
            Group group = null;
            List<string> emailAddress = new List<string>();
            try
            {
                //Creating new group
                group = Helpers.CreateNewGroup(groupName: "TestGroup");

                string address1 = "test@vendor.example";
                emailAddress.Add(address1);

                //Start Flow
                RunFlowAndAssertGetAccountsForGroupStepOutput(flowId, address1, group.GroupId, emailAddress.ToArray());


                string address2 = "dummy@vendor.example";
                emailAddress.Add(address2);

                //Start Flow
                RunFlowAndAssertGetAccountsForGroupStepOutput(flowId, address2, group.GroupId, emailAddress.ToArray());
            }
            finally
            {
                // Every address added to the list is cleaned up by email, including one whose run
                // failed.
                foreach (string emailAdd in emailAddress)
                {
                    DeleteAccount(emailAdd);
                }
                new ORM<Group>().Delete(group);
            }
        }

        /// <summary>
        /// Runs its flow once per address but expects only that run's address each time, unlike
        /// GetAccountsForGroupStep, which expects the list so far.
        /// </summary>
        public void SetGroupAccountsStep()
        {
            string flowId = "5fab7946-86ca-11e9-a3a2-902b34bb47a3";
            Group group = null;
            List<string> emailAddress = new List<string>();
            try
            {
                //Creating new group
                group = Helpers.CreateNewGroup(groupName: "TestingGroup");

                string address1 = "test@test.com";
                emailAddress.Add(address1);

                //Start Flow
                RunFlowAndAssertGetAccountsForGroupStepOutput(flowId, address1, group.GroupId, new string[] { address1 });


                string address2 = "dummy@dummy.com";
                emailAddress.Add(address2);

                //Start Flow
                RunFlowAndAssertGetAccountsForGroupStepOutput(flowId, address2, group.GroupId, new string[] { address2 });

                #region New library

                DataPair[] variables = new DataPair[]
                {
                new DataPair("GroupId", group.GroupId)
                };

                // A second flow is started with only the group id, and its "accounts" output must
                // be an empty array.
                FlowCompletedInstruction result = FlowEngine.StartSyncFlow("d98137fc-2592-11ea-a80b-9cb6d0f7d2ec", variables);
                DataPair output = result.ResultData.FirstOrDefault((DataPair p) => p.Name == "accounts");
                // The cast assumes OutputValue is a string array. If the result has no "accounts"
                // pair, output is null and this line throws.
                string[] actualOutput = (string[])output.OutputValue;

                FrameworkUnitTestAssertion.AssertEqual(actualOutput.Count(), 0, $"Get Accounts For Group step doesn't give correct accounts, Expected: 0 and getting: { actualOutput.Count()}");

                #endregion
            }
            finally
            {
                foreach (string emailAdd in emailAddress)
                {
                    DeleteAccount(emailAdd);
                }
                new ORM<Group>().Delete(group);
            }
        }

        /// <summary>
        /// Runs a flow synchronously with EmailAddress and GroupId inputs and checks its string
        /// array output named "Users" against expectedOutput.
        /// </summary>
        private void RunFlowAndAssertGetAccountsForGroupStepOutput(string flowId, string emailAddress, string groupId, string[] expectedOutput)
        {
            //Start Flow
            DataPair[] variables = new DataPair[]
            {
                new DataPair("EmailAddress", emailAddress),
                new DataPair("GroupId", groupId)
            };

            FlowCompletedInstruction result = FlowEngine.StartSyncFlow(flowId, variables);
            DataPair output = result.ResultData.FirstOrDefault((DataPair p) => p.Name == "Users");
            string[] actualOutput = (string[])output.OutputValue;

            // Except keeps actual entries that are not in expectedOutput, so only extra accounts
            // fail the check. For expected {a, b}, actual {b} passes, while actual {a, c} fails on
            // c. An empty actual output also passes.
            IEnumerable<string> mismatchedAccounts = actualOutput.Except(expectedOutput);
            FrameworkUnitTestAssertion.Assert(mismatchedAccounts.Count() == 0, "Get Accounts For Group step doesn't give correct accounts");
        }

             

        /// <summary>
        /// Turns on the rule that compares a new password with the last four, then sets the
        /// password to "admin" and checks it was stored. It then expects a second SetPassword to be
        /// refused with a BusinessRuleFrameworkException carrying the expected message.
        /// </summary>
        public void CompareLastFourPasswordsTest()
        {
            //Portal > Account > When new password entered, compare

            string expectedMessage = "Password must not match any of the previous four passwords for this account.";

            PortalSettings platformSetting = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The old value is saved so that finally can put it back. The flag is changed only
            // when it is off.
            bool oldPolicy = platformSetting.CompareLastFourPasswords;

            if (!oldPolicy)
                platformSetting.CompareLastFourPasswords = true;
            
            Account account = Helpers.GetNewAccount();

            FrameworkUnitTestAssertion.AssertNotNull(account, "Account does not created when 'Compare Last Four Password' property set as true in portal settings");

            AccountService.Instance.SetPassword(Helpers.LoginAndGetSessionUserContext(), account.AccountID, "admin");
            Account accountObject = AccountService.Instance.GetByID(Helpers.LoginAndGetSessionUserContext(), account.AccountID);

            FrameworkUnitTestAssertion.AssertEqual(accountObject.GetPassword(accountObject), "admin", "Password does not matched.");

            try
            {
                AccountService.Instance.SetPassword(Helpers.LoginAndGetSessionUserContext(), accountObject.AccountID, "decisions");
                // Reached only when the second SetPassword returned without throwing.
                FrameworkUnitTestAssertion.AssertAlways(" '" + expectedMessage + "' Exception should be thrown");
            }

            catch (BusinessRuleFrameworkException ex)
            {
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains(expectedMessage), "Error message does not contains expected message. Expected: " + expectedMessage + " and Actual: " + ex.Message);
                // Inside the handler, the test also checks that UpdateAccount still succeeds on
                // the account while the rule is on, returning its AccountID.
                string accountObj = AccountService.Instance.UpdateAccount(userContext, accountObject);
                FrameworkUnitTestAssertion.AssertEqual(accountObj, accountObject.AccountID, "Update account step fails if 'compare last 4 passwords'option is checked in portal settings");
            }
            catch (Exception ex)
            {
                // Any exception other than BusinessRuleFrameworkException fails the test with its
                // full text.
                FrameworkUnitTestAssertion.AssertAlways(ex.ToString());
            }
            finally
            {
                // Restores the flag and removes the account by email, even when an assertion
                // failed.
                platformSetting.CompareLastFourPasswords = oldPolicy;
                DeleteAccount(account.EmailAddress);
            }
        }


        /// <summary>
        /// Hides the home folder in portal settings and hides the inbox folder from the user
        /// portal. It then makes the inbox a new account's home folder, logs that account in, and
        /// expects the portal page for that folder to show the no-permission message.
        /// </summary>
        public void HiddenDefaultFolderTest()
        {
            PortalSettings platformSetting = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            bool oldPolicy = platformSetting.ShowHomeFolder;

            platformSetting.ShowHomeFolder = false;
            // Stored, not just set, so the portal request below sees the change.
            platformSetting.Store();

            //Get Inbox Folder
            Folder inboxFolder = FolderService.Instance.GetByID(userContext, "INBOX_FOLDER_ID");
            // ShowInUserPortal is nullable, and the original value, null included, is restored in
            // finally.
            bool? oldFolderPermissions = inboxFolder.ShowInUserPortal;
            inboxFolder.ShowInUserPortal = false;
            inboxFolder.Store();

            //Creating new Account
            Account user = Helpers.GetNewAccount();
            user.HomeFolderID = "INBOX_FOLDER_ID";
            user.Store();

            PasswordCredentialsUserContext testUser1Ctx = new PasswordCredentialsUserContext()
            {
                UserID = user.EmailAddress,
                Password = user.GetPassword(user)
            };

            try
            {
                SessionUserContext loggedInUser = AccountService.Instance.LoginUser(testUser1Ctx);

                // The session id ties the GET request to the logged-in test account.
                string folderUrl1 = $"{Helpers.GetBaseUrl()}?sessionid={loggedInUser.SessionId}&FolderId={"INBOX_FOLDER_ID"}";
                string expectedResponse = "YOU DO NOT HAVE PERMISSIONS TO ACCESS FOLDERS. PLEASE CONTACT THE ADMINISTRATOR";

                string response = PortalURLTests.MakeGetRequestAndGetResponse(folderUrl1);

                FrameworkUnitTestAssertion.Assert(response.Contains(expectedResponse), "Response should contain " + expectedResponse + " when all folders are hidden in the User Portal");
            }
            finally
            {
                // Both settings are put back and stored, and the user is deleted, whatever the
                // request returned.
                platformSetting.ShowHomeFolder = oldPolicy;
                platformSetting.Store();

                inboxFolder.ShowInUserPortal = oldFolderPermissions;
                inboxFolder.Store();

                user.Delete();
            }
        }

        /// <summary>
        /// Deletes every assignment whose entity_name column equals the given name. No match means
        /// nothing is deleted.
        /// </summary>
        void RemoveAssignment(string assignmentName)
        {
            ORM<Assignment> ormAssignment = new ORM<Assignment>();

            Assignment[] assignments = ormAssignment.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, assignmentName));
            foreach (Assignment assignment in assignments)
            {
                ormAssignment.Delete(assignment);
            }
        }

        /// <summary>
        /// Deletes every account whose email_address column equals the address, so duplicates are
        /// all removed and an unknown address deletes nothing.
        /// </summary>
        void DeleteAccount(string emailAddress)
        {
            ORM<Account> ormAccount = new ORM<Account>();
            Account[] accountsToDelete = ormAccount.Fetch(new FieldWhereCondition("email_address", QueryMatchType.Equals, emailAddress));

            foreach (Account account in accountsToDelete)
            {
                ormAccount.Delete(account);
            }
        }
    }
}
