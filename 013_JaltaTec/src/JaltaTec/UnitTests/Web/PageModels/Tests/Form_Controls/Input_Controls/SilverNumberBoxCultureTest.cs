/*
 * Runs the inherited number box web tests under the de-DE culture, signing in as an account
 * created with that culture in the designer group. UserId reads that account's email, so it needs
 * the one-time setup to run first, and the teardown deletes the account afterward.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls {
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    public class SilverNumberBoxCultureTest : SilverNumberBoxWebTest {
        private Account newUser;

        [OneTimeSetUp]
        public void AddNewAccount() {
            newUser = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture(Culture);
        }

        public override string Culture {
            get {
                return "de-DE";
            }
        }

        public override string Password {
            get {
                return "decisions";
            }
        }

        public override string UserId {
            get {
                return newUser.EmailAddress;
            }
        }

        [OneTimeTearDown]
        public void Teardown() {
            // Deletes the account made in setup, acting under a system user context.
            AccountService.Instance.Delete(new SystemUserContext(), newUser.AccountID);
        }
    }
}
