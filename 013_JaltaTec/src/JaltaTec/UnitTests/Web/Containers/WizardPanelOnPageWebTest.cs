/*
 * Logs a user in, opens a page and checks a wizard panel's rendered size and its background and
 * border colours, then checks that a time zone component is present. All steps run inside one
 * callback that gets the logged-in driver, and each element lookup shares one wait.
 */
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.Containers
{
    /// <summary>
    /// Page use Wizard Panel (On web page).
    /// </summary>
    [FrameworkUnitTestCategory(
        new[] { "Page Controls" }
    )]
    [TestFixture]
    public class WizardPanelOnPageWebTest : BaseUnitTest
    {

        /// <summary>
        /// Simple test for Wizard Panel On Page.
        /// </summary>
        [Test]
        public void SimpleWizardPanelOnPageTest()
        {

            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                // This 60-second wait is used for both element lookups below.
                var wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                var homePage = new HomePage(driver, "749c229a-02f7-11e5-937e-902b34b3ba26", "WizardPanelOnPageTest");
                // The spinner wait comes first, with its own 10-second limit, before any element
                // is looked up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Step 1: Check Wizard panel 
                IWebElement wizardpanel = wait.GetElementByCssSelector("[data-component-id='0bd194cc-45a4-4164-9c32-2662022c7fb7']", false);
                FrameworkUnitTestAssertion.AssertNotNull(wizardpanel, "Unable to find wizard panel on page.");

                // Size is the rendered size reported by the driver, and the checks need exact
                // values, so a height of 201 fails.
                int actualL = wizardpanel.Size.Height;
                FrameworkUnitTestAssertion.Assert(actualL.Equals(200), $"Fail : Expected height of wizard panel is '200' and actual is '{actualL}'");
                int actualw = wizardpanel.Size.Width;
                FrameworkUnitTestAssertion.Assert(actualw.Equals(500), $"Fail : Expected width of wizard panel is '500' and actual is '{actualw}'");

                var wpcolor = wizardpanel.GetCssValue("background-color");
                // The helper's result is kept as the pass condition, and the variable is
                // overwritten for the border check.
                var actualcolor = WebElementHelper.AssertColorOfElement(wpcolor, "rgb(64, 175, 255)");
                FrameworkUnitTestAssertion.Assert(actualcolor, $"Expected background-color of wizard panel is 'rgb(64, 175, 255)' and actual is '{wpcolor}'");

                var bordercolor = wizardpanel.GetCssValue("border-color");
                actualcolor = WebElementHelper.AssertColorOfElement(bordercolor, "rgb(128, 0, 0)");
                FrameworkUnitTestAssertion.Assert(actualcolor, $"Fail : Expected border color of wizard panel is 'rgb(128, 0, 0)' and actual is '{bordercolor}'");

                // This lookup searches the whole page through the shared wait, not only within the
                // wizard panel element.
                IWebElement timezone = wait.GetElementByCssSelector("[data-component-id='da3fc05a-720c-4294-a443-c9ac3884348f']", false);
                FrameworkUnitTestAssertion.AssertNotNull(timezone, "Unable to find user time zone inside wizard panel.");

            });


        }
    }

}
