using System;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design
{
    /// <summary>
    /// Base of the back-end tests that call the platform's services as a logged-in user: setup logs
    /// the installation's administrator in, and userContext is that session.
    /// </summary>
    public abstract class AuthenticatedTest : IUnitTest, IDisposable
    {
        private const string ADMINISTRATOR_ACCOUNT_ID = "ADMINISTRATOR ACCOUNT";
        private const string ADMINISTRATOR_PASSWORD = "admin";

        private readonly bool closeAllRemoteSessionsOnDispose;

        protected SessionUserContext userContext;

        /// <summary>
        /// With closeAllRemoteSessionsOnDispose the session opened by setup is logged out by
        /// teardown (and by Dispose), so no session of the test outlives it.
        /// </summary>
        protected AuthenticatedTest(bool closeAllRemoteSessionsOnDispose)
        {
            this.closeAllRemoteSessionsOnDispose = closeAllRemoteSessionsOnDispose;
        }

        /// <summary>
        /// The database driver of the platform's own database.
        /// </summary>
        protected static IORMDatabaseInterface DatabaseDriver
        {
            get { return DynamicORM.DatabaseDriver; }
        }

        [UnitTestSetupMethod]
        public virtual void Setup()
        {
            Account admin = new ORM<Account>().Fetch(ADMINISTRATOR_ACCOUNT_ID);
            userContext = AccountService.Instance.LoginUser(new PasswordCredentialsUserContext { UserID = admin.EmailAddress, Password = ADMINISTRATOR_PASSWORD });
        }

        [UnitTestTeardownMethod]
        public virtual void TearDown()
        {
            if (closeAllRemoteSessionsOnDispose)
            {
                Dispose();
            }
        }

        public void Dispose()
        {
            if (userContext != null)
            {
                AccountService.Instance.Logout(userContext);
                userContext = null;
            }
        }
    }
}
