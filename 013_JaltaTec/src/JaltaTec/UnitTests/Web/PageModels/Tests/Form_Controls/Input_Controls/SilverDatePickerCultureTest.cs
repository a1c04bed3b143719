/*
 * Supplies the base date picker fixture with a German culture and the sign-in of an account that
 * is created once before the fixture's tests and deleted once after them.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [FrameworkUnitTestCategoryAttribute(new[] { "Form Controls", "Form Input Controls" })]
    [TestFixture]
    class SilverDatePickerCultureTest : SilverDatePickerTest
    {
        private Account newUser;
        [OneTimeSetUp]
        public void AddNewAccount()
        {
            // Passes the same Culture value, so the new account's culture matches "de-DE".
            newUser = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture(Culture);
        }

        public override string Culture => "de-DE";
        public override string Password => "PASSWORD_PLACEHOLDER";
        // newUser is null until AddNewAccount runs, so this must not be read before one-time
        // setup.
        public override string UserId => newUser.EmailAddress;

        [OneTimeTearDown]
        public void Teardown()
        {
            // Deletes the account created in setup, by its AccountID, under a system user context.
            AccountService.Instance.Delete(new SystemUserContext(), newUser.AccountID);
        }
    }
}
