/*
 * Runs the inherited date-picker web tests as a new designer-group account with German (de-DE)
 * culture, expecting a day-month-year tooltip format. The account is created once before the
 * fixture's tests and deleted by its ID once they have all finished.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.Editors
{
    internal class DatePickerEditorCultureWebTest : DatePickerEditorWebTest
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
        /// Only valid after AddNewAccount has run; before that newUser is still null.
        /// </summary>
        public override string UserId => newUser.EmailAddress;
        public override string TooltipStringFormat => "ddMMyyyy";

        [OneTimeTearDown]
        public void Teardown()
        {
            AccountService.Instance.Delete(new SystemUserContext(), newUser.AccountID);
        }
    }
}
