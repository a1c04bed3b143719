/*
 * Runs the inherited SilverDynamicDataGridTest tests as a new account with culture de-DE, creating
 * it once before the fixture and deleting it once after.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
    [TestFixture]
    public class SilverDynamicDataGridCultureTest : SilverDynamicDataGridTest
    {
        private Account newUser;

        [OneTimeSetUp]
        public void AddNewAccount()
        {
            // Reads the overridden Culture, so the account gets de-DE.
            this.newUser = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture(this.Culture);
        }

        public override string Culture => "de-DE";
        
        public override string Password => "PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Valid only after AddNewAccount has run, since newUser is null until then.
        /// </summary>
        public override string UserId => this.newUser.EmailAddress;
        
        [OneTimeTearDown]
        public void Teardown()
        {
            // Deletes the account by its ID under a system user context.
            AccountService.Instance.Delete(new SystemUserContext(), this.newUser.AccountID);
        }
    }
}
