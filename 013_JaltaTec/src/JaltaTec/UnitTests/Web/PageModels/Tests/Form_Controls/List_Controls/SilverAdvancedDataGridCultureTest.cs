/*
 * Runs the inherited SilverAdvancedDataGridTest tests again, signed in as a new designer-group
 * account created with de-DE culture. That account is deleted after the fixture finishes.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
    public class SilverAdvancedDataGridCultureTest : SilverAdvancedDataGridTest
    {
        #region Override Methods
        public override string Culture { get => "de-DE"; }
        public override string Password { get => "<PASSWORD>"; }
        /// <summary>
        /// This reads newUser, so it only holds a value once AddNewAccount has run.
        /// </summary>
        public override string UserId { get => newUser.EmailAddress; }
        #endregion
        Account newUser;

        #region SetUp
        [OneTimeSetUp]
        public void AddNewAccount()
        {
            // The account is created with the culture override above, so its culture matches what
            // the inherited tests use.
            newUser = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture(Culture);
        }
        #endregion

        #region TeatDown
        [OneTimeTearDown]
        public void Teardown()
        {
            // The account is deleted under a system user context, using the id captured at setup.
            AccountService.Instance.Delete(new SystemUserContext(),newUser.AccountID);
        }
        #endregion

    }
}
