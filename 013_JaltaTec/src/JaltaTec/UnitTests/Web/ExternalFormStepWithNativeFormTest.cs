using NUnit.Framework;


using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities.FrameworkUnitTests;

using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// This class tests the issue raised in DPP-16237 
    /// 
    /// Steps:
    /// 1. Create a flow and in the flow step add external form as active form together with a native form
    /// 2. Run the flow in the test 
    /// 3. check if the label control in the form gets the text value "Decisions" and click the Next button
    /// </summary>
    [FrameworkUnitTestCategoryAttribute("Smoke Test", "Flow", "External Form Step With Native Form")]
    [TestFixture]
    public class ExternalFormStepWithNativeFormTest : BaseUnitTest
    {
        #region Fields

        const string EXTERNAL_FORM_STEP_WITH_NATIVE_FORM_FLOW = "7cab1e8d-75e8-462c-81e8-0099052b455d";

        #endregion

        #region Methods
        /// <summary>
        /// This test method runs the flow with External form step and checks if the form contents gets loaded properly on the browser and rendered successfully
        /// </summary>
        [Test]
        public void ExternalFormStepAndNativeFormTest()
        {
            // Page errors are not asserted, so only the checks on the label and button below
            // decide the result.
            WebTestRunner.RunTest(driver =>
            {
                var flowPage = new RunFlowPage(driver, EXTERNAL_FORM_STEP_WITH_NATIVE_FORM_FLOW);
                flowPage.WaitForPortalSpinner();
                var silverlabel = flowPage.GetComponentByID<SilverLabel>("d4c26e3b-7b29-4591-95a8-d09104c501cb");
                // Checks the label is loaded before comparing its text, so a missing control fails
                // with its own message rather than a text mismatch.
                FrameworkUnitTestAssertion.Assert(silverlabel.IsLoaded, "Label control not loaded on the form");

                silverlabel.AssertUntilTextMatch("Decisions", "Fail: Silver label text value does not match");
                var silverButton = flowPage.GetComponentByID<SilverButton>("98740eb4-67ce-40d1-b931-efabc21d92eb");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Silver button control not loaded on the form");
                // Clicking Next is the last step; nothing after it is checked.
                silverButton.Click();
            }, isPageErrorAssert: false);

        }
        #endregion
    
    }
}
