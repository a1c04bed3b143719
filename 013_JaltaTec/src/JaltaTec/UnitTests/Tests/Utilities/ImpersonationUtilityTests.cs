/*
 * Tests ImpersonateUserContext resolution directly, without the portal. Setup registers an admin
 * context and turns on the administrator account's right to impersonate any user if it was off,
 * remembering the old value. It also stores a fresh password account. Teardown restores the right
 * only if Setup changed it, deletes the account and unregisters the context in a finally block.
 * The tests check that the admin resolves to the test account by ID and by email. They also check
 * that the test account cannot impersonate the admin without a grant, and can do so within a
 * one-hour window after a grant is stored on the admin record.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class ImpersonationUtilityTests : IUnitTest
    {

        /// <summary>
        /// One admin context is shared by Setup, every test and TearDown.
        /// </summary>
        private readonly PasswordCredentialsUserContext adminUserContext = WebTestConstants.CreatePasswordCredentialsUserContext();

        private TorveNor.Data.ORMapper.ORM<TorveNor.ServiceLayer.Services.Accounts.Account> orm = new TorveNor.Data.ORMapper.ORM<Account>();
        private TorveNor.ServiceLayer.Services.Accounts.Account testAccount;
        /// <summary>
        /// The right's value before Setup, so TearDown can put it back.
        /// </summary>
        private bool canImpersonateAnyUser;


        /// <summary>
        /// TearDown checks this for null, which covers a Setup that failed before fetching the
        /// rights.
        /// </summary>
        PortalAdministratorModuleRight rights;

        [UnitTestSetupMethod]
        public void SetUp()
        {
            UserContextHolder.Register(adminUserContext);

            Account adminAccount = orm.Fetch("ADMINISTRATOR ACCOUNT");
            // The assertion below fails when the administrator account has no such right.
            rights = (PortalAdministratorModuleRight)adminAccount.GetUserRights(typeof(PortalAdministratorModuleRight), true);
            FrameworkUnitTestAssertion.Assert(rights != null, "admin account doesn't have PortalAdministratorRight rights");
            
            canImpersonateAnyUser = rights.CanImpersonateAnyUser;
            // Stored only when changed, so an environment that already allows impersonation is
            // left untouched.
            if (!rights.CanImpersonateAnyUser)
            {
                rights.CanImpersonateAnyUser = true;
                orm.Store(rights);
            }

            testAccount = new Account();
            testAccount.AccountID = Guid.NewGuid().ToString();
            testAccount.EmailAddress = testAccount.AccountID + "@testmail.example";
            // The password "test" is used later as the real user's credentials when the test
            // account tries to impersonate.
            testAccount.SetPassword("test");

            testAccount.AuthenticationType = UserAuthenticationType.Password;
            testAccount.UserType = AccountType.Person;
            
            orm.Store(testAccount);
        }

        [UnitTestTeardownMethod]
        public void TearDown()
        {
            try
            {
                // Reverts only when Setup switched the right on; an original true stays true.
                if (rights != null && !canImpersonateAnyUser)
                {
                    rights.CanImpersonateAnyUser = false;
                    orm.Store(rights);
                }

                // Deletes only an account that still exists, then asserts that it is really gone.
                if (orm.Exists(testAccount.AccountID))
                {
                    orm.Delete(testAccount);
                    FrameworkUnitTestAssertion.Assert(!orm.Exists(testAccount.AccountID), "Fail. Unable to delete Account , Received AccountId: {0}", testAccount.AccountID);
                }
            }
            catch (Exception ex)
            {
                // Any cleanup exception becomes a failed assertion; the finally block still
                // unregisters the admin context.
                FrameworkUnitTestAssertion.Assert(false, "Fail. Fallowing error occured while deleting test Account :{0}", ex.Message);
            }
            finally
            {
                UserContextHolder.UnRegister(adminUserContext, true);
            }
        }


        public void AdminImpersontateAnyUserByAccountID()
        {
            // The admin is the real user; this depends on CanImpersonateAnyUser being on, which
            // Setup ensures.
            ImpersonateUserContext impersonateUserContext =
                new ImpersonateUserContext(UserIdentifierType.AccountID, testAccount.AccountID, adminUserContext);

            var impersonatedAccount = impersonateUserContext.GetAccount();
            // A null account is reported as its own failure before the IDs are compared.
            if(impersonatedAccount == null)
                FrameworkUnitTestAssertion.Assert(false,"Fail. Account is null");
            else
                FrameworkUnitTestAssertion.Assert(String.Equals(testAccount.AccountID, impersonatedAccount.AccountID), "Fail. Expected AccountID is: {0} Received {1} ",
                    testAccount.AccountID, impersonatedAccount.AccountID);
        }
        

        public void AdminImpersontateAnyUserByEmail()
        {
            ImpersonateUserContext impersonateUserContext =
                new ImpersonateUserContext(UserIdentifierType.EmailAddress, testAccount.EmailAddress, adminUserContext);

            var impersonatedAccount = impersonateUserContext.GetAccount();

            if (impersonatedAccount == null)
                FrameworkUnitTestAssertion.Assert(false, "Fail. Account is null");
            else
                FrameworkUnitTestAssertion.Assert(String.Equals(testAccount.AccountID, impersonatedAccount.AccountID), "Fail. Expected AccountID is: {0} Received {1} ",
                    testAccount.AccountID, impersonatedAccount.AccountID);
        }


        

        public void FailImpersontationTest()
        {
            try
            {
                // Roles reversed: the test account, with no right and no grant, tries to take on
                // the admin's email identity.
                ImpersonateUserContext impersonateUserContext =
                    new ImpersonateUserContext(UserIdentifierType.EmailAddress, adminUserContext.UserID,
                        new PasswordCredentialsUserContext() { UserID = testAccount.EmailAddress, Password = "test" });

                impersonateUserContext.GetAccount();
                FrameworkUnitTestAssertion.Assert(false,"Fail. ImpersonateUserContext.GetAccount() did not failed.");
            }
            catch (Exception ex)
            {
                // Passes only when the thrown message contains "cannot impersonate account"; any
                // other exception fails.
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("cannot impersonate account"), "Fail. Expected exception is 'real user context cannot impersonate account' , received {0}.", ex.Message);
            }

        }


        public void UserImpersontateUserTest()
        {
            // Despite the variable name, this is the account fetched by the fixed "ADMINISTRATOR
            // ACCOUNT" ID.
            Account reguserAccount = orm.Fetch("ADMINISTRATOR ACCOUNT");
            if (reguserAccount != null)
            {
                // The window runs from one hour before now to one hour after, so the grant is
                // active while the test runs.
                reguserAccount.AddImpersontationAccount(testAccount.AccountID, DateUtilities.Now().AddHours(-1), DateUtilities.Now().AddHours(1));
                orm.Store(reguserAccount);

                try
                {
                    // The test account is the real user, taking on the administrator's AccountID
                    // that the grant above permits.
                    ImpersonateUserContext impersonateUserContext =
                        new ImpersonateUserContext(UserIdentifierType.AccountID, reguserAccount.AccountID,
                            new PasswordCredentialsUserContext() { UserID = testAccount.EmailAddress, Password = "test" });
                    
                    var impersonatedAccount = impersonateUserContext.GetAccount();
                    if (impersonatedAccount != null)
                        FrameworkUnitTestAssertion.Assert(String.Equals(reguserAccount.AccountID, impersonatedAccount.AccountID), "Fail. Expected AcountId is: {0} Received {1} ",
                            reguserAccount.AccountID, impersonatedAccount.AccountID);
                    else
                        FrameworkUnitTestAssertion.Assert(false, "Fail. Account is null");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.Assert(false, "Fail. Following exception occured: {0}",
                        ex.Message);
                }

                // Removes the grant and stores it so the administrator record returns to its
                // earlier state.
                reguserAccount.RemoveImpersonationAccount(testAccount.AccountID);
                orm.Store(reguserAccount);
            }
            else
            {
                FrameworkUnitTestAssertion.Assert(false, "admin account '{0}' was not found", "ADMINISTRATOR ACCOUNT");
            }
        }
    }
}
