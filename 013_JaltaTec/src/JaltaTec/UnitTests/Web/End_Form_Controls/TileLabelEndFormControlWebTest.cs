/*
 * Checks, in a logged-in browser, that the form opened from a fixed flow ID shows one tile label
 * with the expected text, size, font, colour and alignment. The form, label and text checks assert
 * at once, so a failure there ends the test. The size, font and alignment checks are passed to an
 * ExceptionHolder, and its Assert call at the end reports them. The helpers find the label by the
 * same class selector or element ID, so they rely on the form keeping that single tile label.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.End_Form_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "End Form Controls")]
    [TestFixture]
    public class TileLabelEndFormControlWebTest : BaseUnitTest
    {
        [Test]
        public void TileLabelControlWebTest()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                ExceptionHolder exceptions = new ExceptionHolder();
                PageModels.RunFlowPage page = new PageModels.RunFlowPage(driver, "678ee14d-0ab7-11e6-99e2-005056c00008");
                page.WaitForPortalSpinner();

                // The ":visible" and ":contains" pseudo-classes used in these selectors are jQuery
                // extensions, not standard CSS.
                IWebElement formElement = waitableDriver.GetElementByCssSelector("div.form-surface-view:visible", assertNotNull: false);
                FrameworkUnitTestAssertion.AssertNotNull(formElement, "Fail : Form is not loaded.");

                IWebElement tileLabelElement = waitableDriver.GetElementByCssSelector("section.SilverTileLabel-1", assertNotNull: false);
                FrameworkUnitTestAssertion.AssertNotNull(tileLabelElement, "Fail : 'Tilelabel' not found on the form");

                IWebElement textOnTextLabel = waitableDriver.GetElementByCssSelector("section.SilverTileLabel-1 .labelSpan", assertNotNull: false);
                string getValue = textOnTextLabel.Text;
                // Exact, case-sensitive comparison: extra spaces or different casing in the
                // rendered text fail the test.
                FrameworkUnitTestAssertion.Assert(getValue.Equals("Test Tile Label"), $"Fail : Value given as Text on the Tile Source Return Flow does not match with the value displayed on the Tile Label. Expected 'Test Tile Label' but Getting '{getValue}'.");

                // Verifying tile height
                string tileLabelHeight = CheckTileLabel(waitableDriver, "section.SilverTileLabel-1", "'Tilelabel' not found on the form").GetCssValue("height");
                // The computed CSS value is compared as a string, so a fractional value such as
                // "250.5px" fails even though it is close.
                exceptions.Execute(() => FrameworkUnitTestAssertion.Assert(tileLabelHeight == "250px", $"Fail : Tile Label height does not match. Expected : '250px' but Getting : {tileLabelHeight}."));

                // Verifying tile width
                string tileLabelWidth = CheckTileLabel(waitableDriver, "section.SilverTileLabel-1", "Tilelabel' not found on the form").GetCssValue("width");
                exceptions.Execute(() => FrameworkUnitTestAssertion.Assert(tileLabelWidth == "400px", $"Fail : Tile Label width does not match. Expected : '400px' but Getting : {tileLabelWidth}."));

                // These checks pass on an exact match or on a case-insensitive substring. For
                // example, a computed font-family of "\"Comic Sans MS\", cursive" passes because
                // it contains Comic Sans MS.
                CheckFormatOfText(waitableDriver, "font-size", "20px", "Font size of the text value", exceptions);
                CheckFormatOfText(waitableDriver, "font-family", "Comic Sans MS", "Font family of the text value", exceptions);
                // The colour is written in the rgba form that browsers report for computed
                // colours.
                CheckFormatOfText(waitableDriver, "color", "rgba(112, 48, 160, 1)", "Font color of the text value", exceptions);

                // "top" and "left" are read from the jQuery offset() result, so they check
                // vertical and horizontal alignment in turn.
                CheckAlignment(driver, "top", "Vertical", exceptions);
                CheckAlignment(driver, "left", "Horizontal", exceptions);
                // Raises the mismatches collected by the Execute calls above; nothing before this
                // point fails because of them.
                exceptions.Assert();
            });
        }

        /// <summary>
        /// Asserts immediately, without the ExceptionHolder, so a missing label stops the test
        /// before its CSS is read.
        /// </summary>
        private IWebElement CheckTileLabel(WebDriverWait waitableDriver, string tileLabelSelector, string assertionMessage)
        {
            IWebElement elem = waitableDriver.GetElementByCssSelector(tileLabelSelector, assertNotNull: false);
            FrameworkUnitTestAssertion.AssertNotNull(elem, $"Fail : {assertionMessage}");
            return elem;
        }
        /// <summary>
        /// Reads one computed CSS property from the label span whose text contains 'Test Tile
        /// Label'. The span must exist, but a wrong value is only collected.
        /// </summary>
        private void CheckFormatOfText(WebDriverWait waitableDriver, string cssValueOfControl, string expectedFormat, string assertionMessage, ExceptionHolder exceptions)
        {
            IWebElement elem = waitableDriver.GetElementByCssSelector("section.SilverTileLabel-1 .labelSpan:contains('Test Tile Label')", assertNotNull: false);
            FrameworkUnitTestAssertion.AssertNotNull(elem, $"Fail : Value given as Text on the Tile Source Return Flow does not match with the value displayed on the Tile Label.");
            string actualFormat = elem.GetCssValue(cssValueOfControl);
            exceptions.Execute(() => FrameworkUnitTestAssertion.Assert(actualFormat == expectedFormat || actualFormat.IndexOf(expectedFormat, StringComparison.OrdinalIgnoreCase) != -1, $"Fail : {assertionMessage} does not match. Expected : {expectedFormat} but getting : {actualFormat}"));
        }
        /// <summary>
        /// Compares the page offset of the tile container with that of its text span. Equal values
        /// mean the text sits flush with the container's top or left edge. Both are converted with
        /// Convert.ToInt32, which rounds to the nearest integer: offsets of 120.4 and 120.0 both
        /// become 120 and pass.
        /// </summary>
        private void CheckAlignment(OpenQA.Selenium.Remote.RemoteWebDriver driver, string position, string alignmentPosition, ExceptionHolder exceptions)
        {
            // position is inserted straight into the script, so only property names of offset()
            // ("top", "left") give a value.
            var tileLabelposition = driver.ExecuteScript($"return $(\"#45a48941-fee9-44ee-96d3-45e6fcb8a8f2\").offset().{position}");
            var textLabelPosition = driver.ExecuteScript($"return $(\"#45a48941-fee9-44ee-96d3-45e6fcb8a8f2 span.labelSpan:contains('Test Tile Label')\").offset().{position}");
            exceptions.Execute(() => FrameworkUnitTestAssertion.Assert(Convert.ToInt32(tileLabelposition) == Convert.ToInt32(textLabelPosition), $"Fail : Expected: {alignmentPosition} alignment given to Text with respect to the Tile Label conatiner does not match. Expected Text alignment position as '{position}'. Getting : Text position '{textLabelPosition}' and Tile Label '{tileLabelposition}'."));
        }
    }
}
