/*
 * Browser smoke tests use Selenium to check how a flow is shown when it is run from the portal.
 * Three tests follow the same path. LoadIntegrationPage opens the view-API page for one fixed
 * flow, expands Display Settings, and selects HTML, Center and the Border toggle. The test then
 * sets its own option and calls ClickOnGeneratedUrl, which reads the generated URL, presses Open
 * URL and moves the driver to the new window. AssertHeightWidthOfFlowElement adds a size check of
 * the run-flow dialog on top of that call. A separate test runs a long form from a report grid and
 * compares its dialog with the document size from GetDocumentSize.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.Extenders;
using IConvertible = System.IConvertible;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using SeleniumExtras.WaitHelpers;
using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// Each test body is a lambda passed to WebTestRunner, which supplies the RemoteWebDriver that
    /// the private helpers below take as a parameter.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Smoke Test")]
    public class RunFlowWebTest : BaseUnitTest
    {
        /// <summary>
        /// LoadIntegrationPage puts this ID into the FlowId query parameter, so the size tests and
        /// the alias test all open the same flow.
        /// </summary>
        private const string SIMPLE_FLOW_ID = "7acfb954-a861-11e4-9f9e-005056c00008";

        [Test]
        public void DoesFlowRespectsHeightAndWidthInAutoSizeMode()
        {
            WebTestRunner.RunTest((driver) =>
            {
                JaltaTec.UnitTests.Web.PageModels.HomePage homePage = new JaltaTec.UnitTests.Web.PageModels.HomePage(driver, "4ab83a8f-a861-11e4-9f9e-005056c00008", "List");
                homePage.WaitForPortalSpinner(null);
                // This one wait object is handed to every helper in the test, so all of their
                // element lookups share its 60-second timeout.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                IWebElement integrationPage = LoadIntegrationPage(driver, waitableDriver, homePage);

                // select Size option
                IWebElement sizeAutoElement = waitableDriver.GetElementByCssSelector(integrationPage, ".dp-integration-options__item:contains(Size) .dp-integration-options__radio .dpc-checkbox__text:contains(Auto)");
                FrameworkUnitTestAssertion.AssertNotNull(sizeAutoElement, "sizeAutoElement not found.");
                // With Auto chosen, the dialog is expected to be 600 high and 800 wide. The helper
                // takes height before width and allows 2 pixels either way.
                sizeAutoElement.Click();

                //Assert Runflow modal respect Height and Width.
                AssertHeightWidthOfFlowElement(integrationPage, driver, waitableDriver, 600, 800);
            });
        }

        [Test]
        public void DoesFlowRespectsHeightAndWidthInSpecifiedSizeMode()
        {
            WebTestRunner.RunTest((driver) =>
            {
                JaltaTec.UnitTests.Web.PageModels.HomePage homePage = new JaltaTec.UnitTests.Web.PageModels.HomePage(driver, "4ab83a8f-a861-11e4-9f9e-005056c00008", "List");
                homePage.WaitForPortalSpinner(null);
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                IWebElement integrationPage = LoadIntegrationPage(driver, waitableDriver, homePage);

                // select Size option
                IWebElement specifySizeRadio = waitableDriver.GetElementByCssSelector(integrationPage, ".dp-integration-options__item:contains(Size) .dp-integration-options__radio .dpc-checkbox__text:contains(Specify):visible");
                // The :visible filter keeps the lookup from matching a hidden copy of the Specify
                // label.
                FrameworkUnitTestAssertion.AssertNotNull(specifySizeRadio, "specifySizeRadio not found.");
                specifySizeRadio.Click();

                //Set height and width for Specify Size
                double specifyHeight = 500;
                // The values are doubles because the helper compares doubles. ToString on 500 and
                // 700 gives "500" and "700", and those are the strings typed below.
                double specifyWidth = 700;

                // The Specify Size item is only expected to be visible after the Specify radio is
                // clicked, which is why the assertion message refers to that click.
                IWebElement specifySize = waitableDriver.GetElementByCssSelector(integrationPage, ".dp-integration-options__item:contains(Specify Size):visible");                
                FrameworkUnitTestAssertion.AssertNotNull(specifySize, "Specify Size is not displayed after selecting Specify Size radio button as true.");
                // Inside the Specify Size item, :eq(0) matches the first text field and :eq(1) the
                // second. The first is filled with the height and the second with the width.
                IWebElement heightTextBox = waitableDriver.GetElementByCssSelector(specifySize, ".dp-integration-options__text-field:eq(0):visible");
                FrameworkUnitTestAssertion.AssertNotNull(heightTextBox, "heightTextBox not found.");
                // SendKeys types without clearing the box, so this step expects the field to start
                // empty. Otherwise the typed digits would be added to an existing value.
                heightTextBox.SendKeys(specifyHeight.ToString());
                IWebElement widthTextBox = waitableDriver.GetElementByCssSelector(specifySize, ".dp-integration-options__text-field:eq(1):visible");
                FrameworkUnitTestAssertion.AssertNotNull(widthTextBox, "widthTextBox not found.");
                widthTextBox.SendKeys(specifyWidth.ToString());

                //Assert Runflow modal respect Height and Width.
                AssertHeightWidthOfFlowElement(integrationPage, driver, waitableDriver, specifyHeight, specifyWidth);
            });
        }

        [Test]
        public void RunFlowDialogShouldNotOverflowDocument()
        {
            // This test logs in with the credentials passed after the lambda, while the other
            // tests here call RunTest.
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                //Get document size for later usage.
                var documentSize = GetDocumentSize(driver);
                // The document size is measured before the HomePage model is created. The limit
                // therefore comes from the page that was open after login.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                JaltaTec.UnitTests.Web.PageModels.HomePage homePage = new JaltaTec.UnitTests.Web.PageModels.HomePage(driver, "4ab83a8f-a861-11e4-9f9e-005056c00008", "List");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                //Selecting the "Long RunFlow Form Report" Report Viewer from Home page.
                ReportViewerPart photoReportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // The grid view is selected so that ExecuteActionForRow can find the row by its
                // text and run the Run Flow action from that row.
                photoReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                photoReportViewer.WaitUntilSpinnerGone();

                var rowToChoose = "LongLongFormFlow";
                photoReportViewer.ReportViewer.GridView.ExecuteActionForRow(rowToChoose, "Run Flow");

                // The script finds the jQuery UI dialog that wraps the form surface and returns
                // its DOM element. The later Size reading covers the whole dialog, not only the
                // form.
                IWebElement runFlowDiv = waitableDriver.GetElementByJavaScript("return $('.form-surface-view').closest('.ui-dialog')[0]", null, true, "Form not found");

                Size runFlowDialogSize = runFlowDiv.Size;

                //Assert Height and Width of Run Flow dialog is not greater then Viewport.
                FrameworkUnitTestAssertion.Assert(documentSize.Height >= runFlowDialogSize.Height, "Height of Run Flow dialog is greater then viewport, expected:{0} and found:{1}", documentSize.Height, runFlowDialogSize.Height);
                // Both comparisons are inclusive, so a dialog exactly as large as the document
                // still passes. For example, document height 900 with dialog height 900 passes.
                FrameworkUnitTestAssertion.Assert(documentSize.Width >= runFlowDialogSize.Width, "Width of Run Flow dialog is greater then viewport, expected:{0} and found:{1}", documentSize.Width, runFlowDialogSize.Width);

                //Checking the responsiveness of the dialog.
                runFlowDiv = runFlowDiv.FindElementSafe(By.ClassName("ui-dialog-content"));

                // From here on runFlowDiv refers to the dialog's content element, which holds the
                // scroll position. It no longer refers to the outer wrapper.
                FrameworkUnitTestAssertion.AssertNotNull(runFlowDiv, "Fail: Form dialog is not visible.");

                // Convert.ToInt32 accepts either integer or fractional script results for
                // scrollTop. A fractional value is rounded to the nearest whole number.
                int webScrollPosition = Convert.ToInt32(driver.ExecuteScript("return arguments[0].scrollTop", runFlowDiv));

                //Asserting scroll position to be zero as after loading form post should be visible to user without scrolling
                FrameworkUnitTestAssertion.Assert(webScrollPosition == 0, $"Fail: Form dialog scroll bar top position does not matched. Expected is '0' and actual is '{webScrollPosition}'");

            }, null, true, null, "admin@demo.example", "admin");
        }

        /// <summary>
        /// Returns the jQuery document width and height, widened by the page's scrollbar-width
        /// constant when the page helper reports a vertical scroll bar. For example, a 1200 by 800
        /// document with a 17-pixel constant and a reported bar becomes 1217 by 817. Both flags
        /// read the same helper, so either both sizes grow or neither does.
        /// </summary>
        private Size GetDocumentSize(RemoteWebDriver driver)
        {
            int documentHeight = Convert.ToInt32(driver.ExecuteScript("return $(document).height()"));
            int documentWidth = Convert.ToInt32(driver.ExecuteScript("return $(document).width()"));

            // The page's own $DP script provides this constant, so this helper only works on a
            // portal page where that script is loaded.
            int scrollbarWidth = Convert.ToInt32(driver.ExecuteScript("return $DP.UI.Constants.ScrollbarWidth"));

            bool horizontalScrollHidden = Convert.ToBoolean(driver.ExecuteScript("return $DP.UI.Helper.BrowserHasVerticalScrollBar()"));
            bool verticalScrollHidden = Convert.ToBoolean(driver.ExecuteScript("return $DP.UI.Helper.BrowserHasVerticalScrollBar()"));

            if (horizontalScrollHidden)
                documentWidth += scrollbarWidth;

            if (verticalScrollHidden)
                documentHeight += scrollbarWidth;

            return new Size(documentWidth, documentHeight);
        }

        /// <summary>
        /// Callers must first prepare the integration page and choose a size option. The helper
        /// then opens the generated URL, finds the element with ID runflow_dialog in the new window
        /// and compares its rendered size with the expected values. Each size passes when it
        /// differs by at most 2 pixels. For example, expected 500 and measured 502 passes, while
        /// 503 fails.
        /// </summary>
        private static void AssertHeightWidthOfFlowElement(IWebElement integrationPage, RemoteWebDriver driver, WebDriverWait waitableDriver, double heightToAssert, double widthToAssert)
        {
            //Open integration options modal's generated URL.
            ClickOnGeneratedUrl(driver, waitableDriver);
            
            //Assert Runflow modal respect Height and Width.
            IWebElement flowElement = waitableDriver.GetElementById("runflow_dialog");
            FrameworkUnitTestAssertion.AssertNotNull(flowElement, "Flow not open in new window.");
            // Size gives whole pixels, which are widened to double so they can be subtracted from
            // the double expectations.
            double height = flowElement.Size.Height;
            FrameworkUnitTestAssertion.Assert(Math.Abs(height - heightToAssert) <=2, $"Height is not valid.Expected height is '{heightToAssert}' but getting '{height}'");
            double width = flowElement.Size.Width;
            FrameworkUnitTestAssertion.Assert(Math.Abs(width - widthToAssert) <=2, $"Width is not valid.Expected width is '{widthToAssert}' but getting '{width}'");
        }

        /// <summary>
        /// The method opens the view-API page of SIMPLE_FLOW_ID directly by URL. It then applies
        /// the shared display settings in a fixed order and returns the left wrapper element, which
        /// callers use as the root for their own option lookups. Display Settings must be expanded
        /// before the HTML radio becomes visible, because that lookup is filtered by :visible.
        /// </summary>
        private static IWebElement LoadIntegrationPage(RemoteWebDriver driver, WebDriverWait waitableDriver, JaltaTec.UnitTests.Web.PageModels.HomePage homePage)
        {
            //Open Studio H page directly.
            homePage.NavigateToURL(Helpers.GetBaseUrl() + $"/Primary/StudioH/?FlowId={SIMPLE_FLOW_ID}&action=viewapi&fForceFormat=true");
            homePage.WaitForPortalSpinner(null);

            //Wait for Integration page wrapper
            IWebElement integrationPage = waitableDriver.GetElementByCssSelector(".dp-integration-body__left-wrapper:visible");
            FrameworkUnitTestAssertion.AssertNotNull(integrationPage, "View Integration Page not found.");

            //Find Display Setting option in Options modal.
            IWebElement displaySettingOption = waitableDriver.GetElementByCssSelector(integrationPage, ".dp-integration-options .dp-header-panel__title:contains(Display Settings):visible");
            FrameworkUnitTestAssertion.AssertNotNull(displaySettingOption, "Unable to find Display Settings option.");
            // The next call checks for the opened-header marker, which confirms that the panel has
            // expanded before its child options are searched.
            displaySettingOption.Click();
            WebElementHelper.AssertIfElementIsPresent(driver, ".dp-integration-options:contains(Display Settings) .dp-integration-options__header-opened:visible",
                "Display Setting is not expanded when clicked on the text", 60, notNull: true);

            //Check display type as HTML
            WebElementHelper.CheckElementAndExecuteClickEvent(waitableDriver, driver, ".dp-integration-options__radio .dpc-checkbox__text:contains(HTML):visible", "Unable to find HTML option");

            //Select Center radio button under the Locations section.
            IWebElement centerOptionCheckboxDiv = waitableDriver.GetElementByCssSelector(integrationPage, ".dp-integration-locations");
            FrameworkUnitTestAssertion.AssertNotNull(centerOptionCheckboxDiv, "Location radio option not found.");
            IWebElement centerOptionCheckboxRadio = waitableDriver.GetElementByCssSelector(centerOptionCheckboxDiv, ".dp-integration-options__radio[title='Center']:visible");
            FrameworkUnitTestAssertion.AssertNotNull(centerOptionCheckboxRadio, "Unable to find center radio button within Locations.");
            // The wait for a clickable element comes before the click, so the click is not sent
            // while the radio is still present but not yet clickable.
            waitableDriver.UntilWithoutTimeout(ExpectedConditions.ElementToBeClickable(centerOptionCheckboxRadio));
            centerOptionCheckboxRadio.Click();

            //Un-check Border checkbox.
            IWebElement displayTypeBorder = waitableDriver.GetElementByCssSelector(".dp-integration-options__item .dp-integration-options__control .dpc-checkbox__text:contains(Border):visible");
            FrameworkUnitTestAssertion.AssertNotNull(displayTypeBorder, "Border check box not found.");
            waitableDriver.UntilWithoutTimeout(ExpectedConditions.ElementToBeClickable(displayTypeBorder));
            // A single click toggles the checkbox, so unchecking Border this way depends on it
            // starting checked.
            displayTypeBorder.Click();
            return integrationPage;
        }

        /// <summary>
        /// The method polls the page script for the text of the preview URL and fails if none is
        /// returned. It then clicks Open URL, which moves the driver to the newly opened window,
        /// and waits there for a visible form surface. Callers can use the same driver against the
        /// run-flow window after the method returns.
        /// </summary>
        private static void ClickOnGeneratedUrl(RemoteWebDriver driver, WebDriverWait waitableDriver)
        {
            // ExecuteScript returns object, so its result is cast to string. If the driver does
            // not support scripts, the ?. operator gives null and the assertion below fails.
            string urlDescription = waitableDriver.UntilWithoutTimeout(d => (string)(d as IJavaScriptExecutor)?.ExecuteScript("return $('.dp-integration-preview__url-content').text()"));
            FrameworkUnitTestAssertion.AssertNotNull(urlDescription, "Generated URL  not found.");

            //Clicking Open URL button to open same flow in the modal window.
            IWebElement openUrlButton = waitableDriver.GetElementByCssSelector(".dp-integration-preview__button:contains(Open URL)");
            FrameworkUnitTestAssertion.AssertNotNull(openUrlButton, "'Open URL' button not found.");

            //Scroll into view before clicking
            openUrlButton.ScrollTo();
            // After this call the driver points at the new window, so every later lookup,
            // including those in the caller, searches that window rather than the integration
            // page.
            WebTestsHelper.ClickElementAndShiftFocusToNewWindow(driver, openUrlButton);

            //Wait until open URL dialog to open.
            IWebElement openUrlDialog = waitableDriver.GetElementByCssSelector(".form-surface-view:visible");
            FrameworkUnitTestAssertion.AssertNotNull(openUrlDialog, "Unable to find form.");
        }

        /// <summary>
        /// The test applies the same base settings, expands Additional Options and turns on Alias
        /// before opening the generated URL. It passes only if a known label on the opened form
        /// loads and shows the expected text.
        /// </summary>
        [Test]
        public void RunFlowByAlias()
        {
            WebTestRunner.RunTest((driver) =>
            {
                JaltaTec.UnitTests.Web.PageModels.HomePage homePage = new JaltaTec.UnitTests.Web.PageModels.HomePage(driver, "4ab83a8f-a861-11e4-9f9e-005056c00008", "List");
                homePage.WaitForPortalSpinner(null);
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                IWebElement integrationPage = LoadIntegrationPage(driver, waitableDriver, homePage);
                IWebElement additionalOptionsTitle = waitableDriver.GetElementByCssSelector(integrationPage, ".dp-integration-options .dp-header-panel__title:contains(Additional Options)");
                FrameworkUnitTestAssertion.AssertNotNull(additionalOptionsTitle, "Unable to find Additional Options.");
                // The assertion that follows confirms the panel opened before the Alias checkbox
                // inside it is searched.
                additionalOptionsTitle.Click(); //Expand Additional options.
                WebElementHelper.AssertIfElementIsPresent(driver, ".dp-integration-options:contains(Additional Options) .dp-integration-options__header-opened:visible",
                    "Additional Options is not expanded when clicked on the text", 60, notNull: true);

                //Click Alias option under Additional options
                WebElementHelper.CheckElementAndExecuteClickEvent(waitableDriver, driver, ".dp-integration-options:contains(Additional Options) .dpc-checkbox__text:contains(Alias)", "Alias option not found on view integration page.");

                ClickOnGeneratedUrl(driver, waitableDriver);
                // The page model wraps the driver after ClickOnGeneratedUrl has moved it to the
                // new window, so component lookups search the opened flow.
                var runFlowPage = new RunFlowPage(driver);

                //Check that Silver Label component is displayed.
                SilverLabel aliasTestLabel = runFlowPage.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                //If Silver Label is loaded successfully, Alias is working in Run Flow modal.
                FrameworkUnitTestAssertion.Assert(aliasTestLabel.IsLoaded, "Fail: Silver Label is not loaded on the form.");
                // The label's text must match this exact string for the alias check to pass.
                aliasTestLabel.AssertUntilTextMatch("Selenium Label Test", "Fail: Label text does not match.");

            });
        }

    }
}
