/*
 * Runs the inherited date-time picker tests using credentials of a new account with culture de-DE.
 * One-time setup creates the account before any fixture test, and UserId returns its email
 * address, so it needs setup to have run first.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    class SilverDateTimePickerCultureTest : SilverDateTimePickerTest
    {
        private Account newUser;
        [OneTimeSetUp]
        public void AddNewAccount()
        {
            newUser = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture(Culture);
        }
        public override string Culture
        {
            get { return "de-DE"; }
        }
        public override string Password
        {
            get { return "decisions"; }
        }
        public override string UserId
        {
            get { return newUser.EmailAddress; }
        }
        [OneTimeTearDown]
        public void Teardown()
        {
            // Deletes that account by its AccountID once the fixture's tests finish.
            AccountService.Instance.Delete(new TorveNor.ServiceLayer.Utilities.SystemUserContext(), newUser.AccountID);
        }
    }
}
