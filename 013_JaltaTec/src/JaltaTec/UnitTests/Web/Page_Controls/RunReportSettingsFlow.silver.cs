/*
 * Six browser tests share one page of run-flow controls, and each test runs its steps inside a
 * driver lambda that `WebTestRunner.LoginUserAndRunTest` executes.
 * `NavigateToFolderAndClickOnThePage` opens the page and waits on its spinners, and every test
 * calls it first. The first five tests each click one styling variant of the control, located
 * inside a section by element id, and then expect the same form component to appear. The
 * properties test checks computed CSS heights, a disabled overlay and a collapsed visibility. Its
 * height checks run through `ExpectedHeightOfSection` and `ExpectedHeightOfButton`, which both use
 * `CheckRunReportSettingsFlowButton` to find and null-check the element before reading its height.
 */
using System;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls", "Page Reports")]
    [TestFixture]
    public class RunReportSettingsFlowSilverpartWebTest : BaseUnitTest
    {
        [Test]
        public void RunReportSettingsFlowAsButton()
        {
            // Every test in this class passes the same trailing arguments to the runner, so they
            // all run under the same login and settings.
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                // This 60-second wait is handed to the find-and-click helper, which uses it to
                // wait for the control.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // Navigation has to come first because every selector below targets controls on
                // that page.
                NavigateToFolderAndClickOnThePage(driver);
                // `:visible` is a jQuery extension, not standard CSS, so these selectors depend on
                // the helpers evaluating them through jQuery. The id limits the search to one
                // section, and the class picks the control inside it.
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#26797d9a-d0c1-4143-a950-65a309459907 .RunflowButton:visible", "Unable to find run report settings flow button of button type as 'Button'.");
                // Every variant test expects this same component id inside the form surface, so
                // each styled control has to launch the same flow.
                WebElementHelper.AssertIfElementIsPresent(driver, ".form-surface-view [data-component-id='e20d0e11-295a-46d9-a781-e6488ba43cb1']:visible", "Unable to find the correct flow after clicking on run report settings flow button", 60, true);
            },null,true,null, "admin@testsite.example", "admin");
        }

        [Test]
        public void RunReportSettingsFlowAsLink()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                NavigateToFolderAndClickOnThePage(driver);
                // The link variant is found by the `.Runflow` class rather than `.RunflowButton`.
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#bff7e2c1-2d4d-42db-b810-ea6a8a12ca79 .Runflow:visible", "Unable to find run report settings flow button of button type as 'Link'.");
                WebElementHelper.AssertIfElementIsPresent(driver, ".form-surface-view [data-component-id='e20d0e11-295a-46d9-a781-e6488ba43cb1']:visible", "Unable to find the correct flow after clicking on run report settings flow button", 60, true);
            }, null, true, null, "admin@testsite.example", "admin");
        }

        [Test]
        public void RunReportSettingsFlowAsPrimaryButton()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                NavigateToFolderAndClickOnThePage(driver);
                // The primary-button variant is matched by its own class inside its own section.
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#8299cc9c-e284-4a6e-b546-19079d81ded7 .RunSetPrimaryButton:visible", "Unable to find run report settings flow button of button type as 'Primary Button'.");
                WebElementHelper.AssertIfElementIsPresent(driver, ".form-surface-view [data-component-id='e20d0e11-295a-46d9-a781-e6488ba43cb1']:visible", "Unable to find the correct flow after clicking on run report settings flow button", 60, true);
            }, null, true, null, "admin@testsite.example", "admin");
        }

        [Test]
        public void RunReportSettingsFlowAsSecondaryButton()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                NavigateToFolderAndClickOnThePage(driver);
                // The secondary-button variant follows the same pattern with
                // `.RunSetSecondaryButton`.
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#f1ab9682-d765-4fe4-8868-5403e0687416 .RunSetSecondaryButton:visible", "Unable to find run report settings flow button of button type as 'Secondary Button'.");
                WebElementHelper.AssertIfElementIsPresent(driver, ".form-surface-view [data-component-id='e20d0e11-295a-46d9-a781-e6488ba43cb1']:visible", "Unable to find the correct flow after clicking on run report settings flow button", 60, true);
            }, null, true, null, "admin@testsite.example", "admin");
        }

        [Test]
        public void RunReportSettingsFlowAsImageButton()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                NavigateToFolderAndClickOnThePage(driver);
                // The image variant has no dedicated class, so the `img` inside the section is
                // clicked instead.
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#3bdcba59-7fd1-429c-8ab2-b264c9a5b176 img:visible", "Unable to find run report settings flow button of button type as 'Image'.");
                WebElementHelper.AssertIfElementIsPresent(driver, ".form-surface-view [data-component-id='e20d0e11-295a-46d9-a781-e6488ba43cb1']:visible", "Unable to find the correct flow after clicking on run report settings flow button", 60, true);
            }, null, true, null, "admin@testsite.example", "admin");
        }

        /// <summary>
        /// Heights are compared as exact computed-style strings. A value of "60.5px" fails against
        /// "60px", so any layout change of even a fraction of a pixel breaks these checks.
        /// </summary>
        [Test]
        public void RunReportSettingsFlowPropertriesTest()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                NavigateToFolderAndClickOnThePage(driver);
                // Section checks have no per-browser variant, so every browser must produce the
                // same section height.
                ExpectedHeightOfSection(waitableDriver, "#26797d9a-d0c1-4143-a950-65a309459907", "Unable to find run report settings flow button of button type as 'Button'.", "60px", "Run report setting flow as button type section height does not match. Expected : '60px'");
                // The button check passes two expected heights. A driver that reports the browser
                // name tested in `ExpectedHeightOfButton` must give "58px", and any other browser
                // must give "60px".
                ExpectedHeightOfButton(waitableDriver, driver, "#26797d9a-d0c1-4143-a950-65a309459907 .RunflowButton", "Unable to find run report settings flow button of button type as 'Button'.", "60px", "58px", "Run report setting flow button type as button height does not match. Expected : '60px'");
                // The link variant gets only a section height check and no button height check.
                ExpectedHeightOfSection(waitableDriver, "#bff7e2c1-2d4d-42db-b810-ea6a8a12ca79", "Unable to find run report settings flow button of button type as 'Link'.", "60px", "Run report setting flow as link type section height does not match. Expected : '60px'");
                // The primary and secondary sections are expected at 100px and 85px, while their
                // buttons inside are expected at 30px (28px on the special-cased browser).
                ExpectedHeightOfSection(waitableDriver, "#8299cc9c-e284-4a6e-b546-19079d81ded7", "Unable to find run report settings flow button of button type as 'Primary Button'.", "100px", "Run report setting flow as primary button type section height does not match. Expected : '100px'");
                ExpectedHeightOfButton(waitableDriver, driver, "#8299cc9c-e284-4a6e-b546-19079d81ded7 .RunSetPrimaryButton", "Unable to find run report settings flow button of button type as 'Primary Button'.", "30px", "28px", "Run report setting flow button type as Primary Button height does not match. Expected : '30px'");
                ExpectedHeightOfSection(waitableDriver, "#f1ab9682-d765-4fe4-8868-5403e0687416", "Unable to find run report settings flow button of button type as 'Secondary Button'.", "85px", "Run report setting flow as secondary button type section height does not match. Expected : '85px'");
                ExpectedHeightOfButton(waitableDriver, driver, "#f1ab9682-d765-4fe4-8868-5403e0687416 .RunSetSecondaryButton", "Unable to find run report settings flow button of button type as 'Secondary Button'.", "30px", "28px", "Run report setting flow button type as Secondary Button height does not match. Expected : '30px'");
                // The image section is checked only for its height, as the link section is.
                ExpectedHeightOfSection(waitableDriver, "#3bdcba59-7fd1-429c-8ab2-b264c9a5b176", "Unable to find run report settings flow button of button type as 'Image'.", "60px", "Run report setting flow as image type section height does not match. Expected : '60px'");
                // The id and the class are joined without a space, so both must be on the same
                // element. A disabled overlay on a child or parent does not match.
                IWebElement buttonTypeAsButtonAndDisableTextOnControl = WebDriverExtender.GetElementByCssSelector(waitableDriver, "#b0a59d4e-7616-448f-9502-d586f36e29b3.disabled-overlay");
                // The disabled state is proven only by the matching element existing, so a null
                // result fails the test.
                FrameworkUnitTestAssertion.AssertNotNull(buttonTypeAsButtonAndDisableTextOnControl, $"Fail : Run report settings flow button with button type as button and text on control as 'Run Flow Button As Button And Disable' is not disabled.");
                // This element is used on the next line without a null check, so it must exist in
                // the DOM even though it is hidden.
                IWebElement buttonTypeAsButtonAndInvisibilityTextOnControl = WebDriverExtender.GetElementByCssSelector(waitableDriver, "#94e9e04a-817a-4f71-86b5-aa343a9343a7");
                string buttonTypeAsButtonAndInvisibilityTextOnControlVisibility = buttonTypeAsButtonAndInvisibilityTextOnControl.GetCssValue("visibility");
                // Invisibility is checked through the computed `visibility` value "collapse", so
                // hiding the element with `display` or by removing it does not satisfy this check.
                FrameworkUnitTestAssertion.Assert(buttonTypeAsButtonAndInvisibilityTextOnControlVisibility == "collapse", $"Fail : Run report settings flow button with button type as button and text on control as 'Run Flow Button As Button And Invisible' is expected to be invisible, Expected visibiltiy : 'collapse' but getting :'{buttonTypeAsButtonAndInvisibilityTextOnControlVisibility}'");
            }, null, true, null, "admin@testsite.example", "admin");
        }

        /// <summary>
        /// The page is opened by id and name, and the two spinner waits run in this order before
        /// any test reads the page.
        /// </summary>
        private void NavigateToFolderAndClickOnThePage(RemoteWebDriver driver)
        {
            HomePage homePage = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "RunReportSettingFlowView");
            homePage.WaitForPortalSpinner();
            homePage.WaitUntilSpinnerGone();
        }

        /// <summary>
        /// A null selector is replaced by an empty string before the lookup. The assertion then
        /// fails with the caller's message wrapped as "Fail : '…'", and on success the element is
        /// returned so the caller can read its CSS.
        /// </summary>
        private IWebElement CheckRunReportSettingsFlowButton(WebDriverWait waitableDriver, string buttonTypeSelector, string assertionMessage)
        {
            IWebElement runFlowButton = WebDriverExtender.GetElementByCssSelector(waitableDriver, buttonTypeSelector ?? "");
            FrameworkUnitTestAssertion.AssertNotNull(runFlowButton, $"Fail : '{assertionMessage}'");
            return runFlowButton;
        }
        /// <summary>
        /// The section is found and asserted through `CheckRunReportSettingsFlowButton`, and its
        /// computed height is compared exactly with `expectedSectionHeight`. A mismatch produces
        /// the caller's message followed by the actual value.
        /// </summary>
        private void ExpectedHeightOfSection(WebDriverWait waitableDriver, string buttonSectionSelector, string buttonAssertionMsg, string expectedSectionHeight, string heightAssertionMessageOfSection)
        {
            IWebElement buttonSector = CheckRunReportSettingsFlowButton(waitableDriver, buttonSectionSelector, buttonAssertionMsg);
            string btnSectorHeight = buttonSector.GetCssValue("height");
            FrameworkUnitTestAssertion.Assert(btnSectorHeight == expectedSectionHeight, $"Fail : " + heightAssertionMessageOfSection + $" but getting : {btnSectorHeight}");
        }
        /// <summary>
        /// The expected button height depends on the browser.
        /// </summary>
        private void ExpectedHeightOfButton(WebDriverWait waitableDriver,RemoteWebDriver driver, string buttonSector, string buttonAssertionMsg, string expectedButtonHeight, string IEButtonHeight, string heightAssertionMessageOfButton)
        {
            // The browser name is read from the driver capabilities and compared
            // case-insensitively. Only this comparison decides whether `IEButtonHeight` or
            // `expectedButtonHeight` is the value to match.
            if (CapabilitiesHandling.GetBrowserName(driver.Capabilities).Equals("internet explorer", StringComparison.OrdinalIgnoreCase))
            {
                // This branch finds the element through the same helper as the other branch and
                // checks it against the special-cased height, for example "58px" when "60px" is
                // expected elsewhere.
                IWebElement buttonSectorInIE = CheckRunReportSettingsFlowButton(waitableDriver, buttonSector, buttonAssertionMsg);
                string btnSectorHeightInIE = buttonSectorInIE.GetCssValue("height");
                FrameworkUnitTestAssertion.Assert(btnSectorHeightInIE == IEButtonHeight, $"Fail : " + heightAssertionMessageOfButton + $" but getting : {btnSectorHeightInIE}");
            }
            else
            {
                // In every other browser the height is compared with `expectedButtonHeight`.
                IWebElement buttonSectorInNonIE = CheckRunReportSettingsFlowButton(waitableDriver, buttonSector, buttonAssertionMsg);
                string btnSectorHeightInNonIE = buttonSectorInNonIE.GetCssValue("height");
                FrameworkUnitTestAssertion.Assert(btnSectorHeightInNonIE == expectedButtonHeight, $"Fail : " + heightAssertionMessageOfButton + $" but getting : {btnSectorHeightInNonIE}");
            }
        }
    }
}
