/*
 * Selenium UI tests, run through WebTestRunner, for the SilverCurrentUser control on the 'Page
 * Current User' portal page. Each test builds its own 60-second WebDriverWait and a HomePage model
 * for the same id and page name. It then calls WaitForPortalSpinner and WaitUntilSpinnerGone, in
 * that order, before any element lookup, so queries start only after both waits return. One test
 * compares the control's rendered text with a fixed login. One checks computed font styles on an
 * inner span. One checks three placements of the control that differ in enabled state and
 * visibility.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using NUnit.Framework;
using System;
using System.Threading;
using JaltaTec.UnitTests.Web.Extenders;

 
namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class CurrentUserControlTestOnPage : BaseUnitTest
    {
        /// <summary>
        /// Passes only if the control's rendered Text equals the expected login string exactly, so
        /// any difference in case or surrounding whitespace fails it.
        /// </summary>
        [Test]
        public void CurrentUserControlTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "Page Current User");
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();
                // The selector names only the data-component-name attribute and no component id,
                // so any SilverCurrentUser section on the page can match.
                IWebElement currentUserElement = waitableDriver.GetElementByCssSelector("section[data-component-name=SilverCurrentUser]");
                FrameworkUnitTestAssertion.AssertNotNull(currentUserElement, "Fail: 'Current User' Control not found on page.");

                string loggedInUser = "admin@portal.example";
                // A fixed one-second pause before Text is read, so the comparison uses the text
                // present after that delay rather than at the moment the element was first found.
                Thread.Sleep(TimeSpan.FromSeconds(1));
                FrameworkUnitTestAssertion.Assert(loggedInUser == currentUserElement.Text, string.Format("Current user '{0}' does not match with logged in User '{1}'", currentUserElement.Text, loggedInUser));
            });
        }


        /// <summary>
        /// Style checks use GetCssValue, so they compare the computed values the browser applied
        /// rather than the markup's style attributes.
        /// </summary>
        [Test]
        public void CheckIfFontStylesAppliedToCurrentUserControl()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "Page Current User");
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();

                //Finding Current User Control
                IWebElement currentUserElement = waitableDriver.GetElementByCssSelector("section[data-component-name=SilverCurrentUser]");
                FrameworkUnitTestAssertion.AssertNotNull(currentUserElement, "Fail: 'Current User' Control not found on page.");
                // The span is looked up inside the element with the fixed id and must have an id
                // that starts with 'SilverCurrentUser_' (the ^= prefix match); styles are read
                // from this span, not from the outer section.
                IWebElement span = waitableDriver.GetElementByCssSelector("#97cc33ae-d8f2-4734-bdfc-8f1e759235dd span[id^='SilverCurrentUser_']");
                FrameworkUnitTestAssertion.AssertNotNull(span, "Fail: Unable to find span containing font style.");
                string color = span.GetCssValue("color");

                //Asserting value of Color
                bool colorValue = WebElementHelper.AssertColorOfElement(color, "rgb(255, 0, 0)");
                // The match decision comes from WebElementHelper.AssertColorOfElement, given the
                // computed color and 'rgb(255, 0, 0)'; only its boolean result is asserted here.
                FrameworkUnitTestAssertion.Assert(colorValue, string.Format("color is not applied correctly.Expected:'rgb(255, 0, 0)' but Getting:{0}", color));

                //Asserting Font Family
                string font = span.GetCssValue("font-family");
                // Computed font-family is a comma-separated list such as 'Verdana, sans-serif', so
                // a case-insensitive substring search is used instead of equality.
                FrameworkUnitTestAssertion.Assert(font.IndexOf("Verdana", StringComparison.OrdinalIgnoreCase) != -1, string.Format("Font Family is not applied correctly.Expected:'Comic Sans MS',Getting:{0}", font));

                // Computed font-style is a keyword, so exact equality with 'italic' is required; a
                // value like 'oblique' fails.
                string style = span.GetCssValue("font-style");
                FrameworkUnitTestAssertion.Assert(style == "italic", string.Format("font-style is not applied correctly.Expected:'italic',Getting:{0}", style));

                //Asserting Font Weight
                string weight = span.GetCssValue("font-weight");
                // Browsers may report bold as the keyword 'bold' or as the numeric computed weight
                // '700', so both are accepted.
                FrameworkUnitTestAssertion.Assert(weight == "bold" || weight == "700", string.Format("font-weight is not applied correctly.Expected:'bold',Getting:{0}", weight));
            });
        }

        /// <summary>
        /// Looks up three instances by element id, each set up with a different combination:
        /// enabled and visible, disabled and visible, and disabled and hidden.
        /// </summary>
        [Test]
        public void CheckCurrentUserControlEnableVisible()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "Page Current User");
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();

                WebElementHelper.CheckVisibility(waitableDriver, "div#spinner");

                //Finding enable visible current user control
                IWebElement currentUser_EnableVisible = waitableDriver.GetElementById("97cc33ae-d8f2-4734-bdfc-8f1e759235dd");
                FrameworkUnitTestAssertion.AssertNotNull(currentUser_EnableVisible, "Fail : Current user control not found on page.");
                string elementType = currentUser_EnableVisible.GetAttribute("data-component-name");
                FrameworkUnitTestAssertion.AssertNotNull((elementType.Equals("SilverCurrentUser")), string.Format("Fail : The control is not current user control. Expected component name is 'SilverCurrentUser' and actual is '{0}'.", elementType));
                // Disabled state is judged only by whether the element carries the DisableControl
                // class; the first instance must lack it and the second must have it.
                bool isDisable = WebElementExtender.HasClass(currentUser_EnableVisible, "DisableControl");
                FrameworkUnitTestAssertion.Assert(!isDisable, "Fail : Current user control is disable.");
                // The computed visibility must be exactly 'visible' for the enabled instance.
                string currentUser_visiblity = currentUser_EnableVisible.GetCssValue("visibility");
                FrameworkUnitTestAssertion.Assert(currentUser_visiblity.Equals("visible"), string.Format("Fail : Current user control is not visible. Expected visibility value is 'visible' and actual is '{0}'.", currentUser_visiblity));

                //Finding disable visible current user control
                IWebElement curentUser_DisableVisible = waitableDriver.GetElementById("73919a0b-88fd-4420-9d97-85d20b145b3d");
                FrameworkUnitTestAssertion.AssertNotNull(curentUser_DisableVisible, "Fail : Disable current user control not found on page.");
                elementType = curentUser_DisableVisible.GetAttribute("data-component-name");
                FrameworkUnitTestAssertion.AssertNotNull((elementType.Equals("SilverCurrentUser")), string.Format("Fail : The control is not current user control. Expected component name is 'SilverCurrentUser' and actual is '{0}'.", elementType));
                isDisable = WebElementExtender.HasClass(curentUser_DisableVisible, "DisableControl");
                FrameworkUnitTestAssertion.Assert(isDisable, "Fail : Current user control is not disable.");

                //Finding disable hide current user control(should not visible)
                IWebElement curentUser_DisableHide = waitableDriver.GetElementById("1918be6f-06f5-41a4-836c-2f38a75f3cd2");
                FrameworkUnitTestAssertion.AssertNotNull(curentUser_DisableHide, "Fail : Hide current user control not found on page.");
                elementType = curentUser_DisableVisible.GetAttribute("data-component-name");
                FrameworkUnitTestAssertion.AssertNotNull((elementType.Equals("SilverCurrentUser")), string.Format("Fail : The control is not current user control. Expected component name is 'SilverCurrentUser' and actual is '{0}'.", elementType));
                // The hidden instance must report 'collapse'; an instance hidden with 'hidden'
                // would fail this check.
                currentUser_visiblity = curentUser_DisableHide.GetCssValue("visibility");
                FrameworkUnitTestAssertion.Assert(currentUser_visiblity.Equals("collapse"), string.Format("Fail : Hide current user control is visible. Expected visibility value is 'collapse' and actual is '{0}'.", currentUser_visiblity));
            });
        }
    }
}
