using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests
{
    /// <summary>
    /// Values the browser tests and their page models share.
    /// </summary>
    public static class WebTestConstants
    {
        private const string ADMINISTRATOR_ACCOUNT_ID = "ADMINISTRATOR ACCOUNT";
        private const string ADMINISTRATOR_PASSWORD = "admin";

        /// <summary>
        /// The help text that the forms of the suite's exported test data carry. That data is not in
        /// this repository, so its value is not known here: reading it fails the test that needs it.
        /// </summary>
        public static string HelpMessage
        {
            get { throw new InvalidOperationException("The help text of the suite's test data forms is not known: the suite's exported test data is not in this repository."); }
        }

        /// <summary>
        /// Credentials of the installation's administrator, as the browser tests log in.
        /// </summary>
        public static PasswordCredentialsUserContext CreatePasswordCredentialsUserContext()
        {
            Account admin = new ORM<Account>().Fetch(ADMINISTRATOR_ACCOUNT_ID);
            return new PasswordCredentialsUserContext { UserID = admin.EmailAddress, Password = ADMINISTRATOR_PASSWORD };
        }
    }
}
