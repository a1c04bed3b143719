/*
 * Runs the tests inherited from SilverCurrencyBoxTest as a newly created account whose culture is
 * "de-DE". One-time setup creates the account, the overridden UserId reads its email address, and
 * one-time teardown deletes it by ID under a system user context.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    public class SilverCurrencyBoxCultureTest : SilverCurrencyBoxTest
    {
        private Account newUser;

        [OneTimeSetUp]
        public void AddNewAccount()
        {
            newUser = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture(Culture);
        }

        public override string Culture => "de-DE";
        public override string Password => "decisions";
        /// <summary>
        /// Reads newUser, so it is only usable after AddNewAccount has run in one-time setup.
        /// </summary>
        public override string UserId => newUser.EmailAddress;

        [OneTimeTearDown]
        public void Teardown()
        {
            ((IBaseEntityService<Account>)AccountService.Instance).Delete(new SystemUserContext(), newUser.AccountID);
        }
    }
}
