/*
 * Runs the inherited twelve-hour date-time tests using credentials of a new account with culture
 * en-GB. One-time setup creates that account before any test in the fixture, and UserId returns
 * its email address, so UserId depends on setup having run.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    class SilverDateTimeCultureInTwelveHourTest : SilverDateTimeTwelveHourTest
    {
        private Account newUser;
        [OneTimeSetUp]
        public void AddNewAccount()
        {
            newUser = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture(Culture);
        }
        public override string Culture
        {
            get { return "en-GB"; }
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
            // Deletes that account by its AccountID after the fixture's tests finish.
            AccountService.Instance.Delete(new TorveNor.ServiceLayer.Utilities.SystemUserContext(), newUser.AccountID);
        }
    }
}
