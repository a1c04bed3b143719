/*
 * Runs browser checks, through WebTestRunner and page models, on a run-report control and on
 * report viewer parts. Every page is opened under one shared folder. Five tests differ mainly in
 * the page name and the ButtonType they assign: each looks up the same three control IDs, checks
 * text or image, CSS, help message, visibility and enabled state, then clicks the first control
 * and inspects the grid of the report dialog it opens before closing it. The last test compares
 * two report viewer parts by toggling their header configuration dialogs. In every test the portal
 * spinner is waited out before components are read, and the dialog model is built only after the
 * click and a second wait.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Reports
{
    using JaltaTec.UnitTests.Web.PageModels.Dialogs;
    using JaltaTec.UnitTests.Web.PageModels.PageControls;
    using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
    using JaltaTec.UnitTests.Web.PageModels.Report;
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;
    using OpenQA.Selenium.Remote;
    using System;

    /// <summary>
    /// Tags every test in this fixture with the two category names given, alongside the NUnit
    /// fixture attribute.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports")]
    [TestFixture]
    public class RunReportButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Folder ID passed to every HomePage in this fixture, so all six tests open their pages
        /// from this same folder and differ only by the page name.
        /// </summary>
        private const string FOLDER_ID = "e25c4d68-f58a-11e9-9ca1-902b34b3f4ae";

        /// <summary>
        /// Checks the run-report control rendered as a plain button: text, style, help message,
        /// visibility and enabled state, then that clicking it opens TestReport with the expected
        /// grid data.
        /// </summary>
        [Test]
        public void ControlAsButton()
        {
            // All steps run inside the lambda that RunTest is given, using the driver it supplies;
            // any failed assertion inside stops the remaining steps of this test.
            WebTestRunner.RunTest((driver) => {
                // The page name "Button" is paired with ButtonType.Button on the three controls
                // below, so the page and the page models expect the same kind of rendering.
                HomePage homePage = new HomePage(driver, FOLDER_ID, "Button");
                // Waits up to 10 seconds for the portal spinner before any component is looked up,
                // so the lookups below are not made while the page is still loading.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Control expected to be visible, enabled, styled and carrying the help message;
                // it is also the only one of the three that gets clicked.
                RunReportButton RunReportButtonControlWithHelpMessageCSS = homePage.GetComponentByID<RunReportButton>("ef692644-a6d4-4ffe-878b-1c4bb7bca1ab");
                // ButtonType is assigned before any property of this model is read, and the same
                // assignment is repeated for the other two controls.
                RunReportButtonControlWithHelpMessageCSS.ButtonType = ButtonType.Button;

                // Control used only for the negative visibility check further down.
                RunReportButton RunReportButtonControlVisible = homePage.GetComponentByID<RunReportButton>("8485a0f6-390d-4630-8a12-4b96ec6d3529");
                RunReportButtonControlVisible.ButtonType = ButtonType.Button;

                // Control used only for the negative enabled-state check further down.
                RunReportButton RunReportButtonControlEnable = homePage.GetComponentByID<RunReportButton>("04066eea-9962-4ac8-bcde-3a901e7dd4e7");
                RunReportButtonControlEnable.ButtonType = ButtonType.Button;

                // Verbatim string: each doubled quote stands for one quote character and
                // backslashes are kept literally, so the expected text holds the punctuation
                // exactly as typed here.
                string expectedText = @"Control With Help Message And CSS ""`~!@#$%^&*("")_+=-`{12}][\|;:/?.'>,</*-+.~!@#$%^&*("")_+=-`{0O}][\|;:/?.'>,</*-+.";

                // string.Equals is an ordinal, case-sensitive comparison, so one differing
                // character fails the test; Text is read a second time to build the failure
                // message.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.Text.Equals(expectedText), $"Fail: Given button text is not displayed. Expected: '{expectedText}', but getting '{RunReportButtonControlWithHelpMessageCSS.Text}'");

                // Six style checks, all on the first control; colours are expected as rgba strings
                // and sizes in px, and each call takes the property name, expected value and
                // failure message.
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected backgroud color is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("font-family", "serif", "Fail: Expected font-family is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("font-size", "14px", "Fail: Expected font-size is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected font color is not applied on the control");

                // Visibility is checked as a pair: the first control must be visible and the
                // second must not be.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.IsVisible, "Fail: Control with button text as 'Control With Help Message And CSS' is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!RunReportButtonControlVisible.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");

                // Enabled state is checked the same way: the first control must be enabled and the
                // third must be disabled.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.IsEnable, "Fail: Control with text as text as 'Control With Help Message And CSS' is not enabled, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!RunReportButtonControlEnable.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // The help message must equal the shared WebTestConstants value exactly; string ==
                // compares by value.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + RunReportButtonControlWithHelpMessageCSS.HelpMessage + "'");

                // Clicking starts the report run; the wait that follows gives the portal up to 10
                // seconds to settle before the dialog is modelled.
                RunReportButtonControlWithHelpMessageCSS.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // The dialog model is created only after the click and wait, for the report named
                // TestReport.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, "TestReport");
                // Grid mode is chosen first, then the viewer spinner is waited out, so the grid
                // checks below read a finished grid.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                // The viewer part must be loaded before its grid view is checked.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'TestReport' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // C# evaluates the arguments left to right, so the failure message reads
                // GetDataRowsCount only after MatchDataRowsCountWithWait has waited up to 10
                // seconds for 5 rows.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)), $"Fail: Row data count does not match, Expected: '5' but Getting: '{runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                // Column names are checked against First Name and Last Name; the named argument 5
                // is passed through to the grid model as given.
                runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "First Name", "Last Name" }, "Fail: Column Names does not match.", argumentCountInclusionsCheck: 5);
                // The five expected first names match the 5-row count checked above, and Carla
                // appears twice, so repeated values in the column are expected rather than an
                // error.
                runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Alice", "Bruno", "Carla", "Dmitri", "Carla" }, "Fail: First Name column data values not matching with expected values when running report via run report button");
                
                // The dialog is closed and then confirmed closed, so the test ends with no report
                // dialog left open.
                runReportDialog.CloseReportDialog();
                FrameworkUnitTestAssertion.Assert(runReportDialog.IsDialogClosed(), $"Report dialog is still visile even after closing the dialog.");
            });
        }

        /// <summary>
        /// Repeats the button checks with the control rendered as a link, opening the page named
        /// "Link".
        /// </summary>
        [Test]
        public void ControlAsLink()
        {
            // Same runner call and driver handling as the button test.
            WebTestRunner.RunTest((driver) => {
                // The page name "Link" matches the ButtonType.Link assigned to the three models
                // below.
                HomePage homePage = new HomePage(driver, FOLDER_ID, "Link");
                // Waits up to 10 seconds for the portal spinner before any component lookup.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Same control ID as in every other render test, so one control definition is
                // checked in each rendering.
                RunReportButton RunReportButtonControlWithHelpMessageCSS = homePage.GetComponentByID<RunReportButton>("ef692644-a6d4-4ffe-878b-1c4bb7bca1ab");
                // Link rendering is set on this model before any of its properties are read.
                RunReportButtonControlWithHelpMessageCSS.ButtonType = ButtonType.Link;

                // Second control, used for the negative visibility check.
                RunReportButton RunReportButtonControlVisible = homePage.GetComponentByID<RunReportButton>("8485a0f6-390d-4630-8a12-4b96ec6d3529");
                RunReportButtonControlVisible.ButtonType = ButtonType.Link;

                // Third control, used for the negative enabled-state check.
                RunReportButton RunReportButtonControlEnable = homePage.GetComponentByID<RunReportButton>("04066eea-9962-4ac8-bcde-3a901e7dd4e7");
                RunReportButtonControlEnable.ButtonType = ButtonType.Link;

                // In this test the help message is checked before the text; the order of these
                // checks does not change what either one asserts.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + RunReportButtonControlWithHelpMessageCSS.HelpMessage + "'");

                // Same verbatim expected text as the button test, with doubled quotes standing for
                // single quote characters.
                string expectedText = @"Control With Help Message And CSS ""`~!@#$%^&*("")_+=-`{12}][\|;:/?.'>,</*-+.~!@#$%^&*("")_+=-`{0O}][\|;:/?.'>,</*-+.";

                // The link text must match exactly under an ordinal comparison.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.Text.Equals(expectedText), $"Fail: Given button text is not displayed. Expected: '{expectedText}', but getting '{RunReportButtonControlWithHelpMessageCSS.Text}'");

                // The same six CSS expectations as the button rendering, so the styling must hold
                // when the control is drawn as a link.
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected backgroud color is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("font-family", "serif", "Fail: Expected font-family is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("font-size", "14px", "Fail: Expected font-size is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected font color is not applied on the control");

                // The first control must be visible while the second must be hidden.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.IsVisible, "Fail: Control with button text as 'Control With Help Message And CSS' is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!RunReportButtonControlVisible.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");

                // The first control must be enabled while the third must be disabled.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.IsEnable, "Fail: Control with text as text as 'Control With Help Message And CSS' is not enabled, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!RunReportButtonControlEnable.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // Clicking the link must open the same TestReport dialog as the button does.
                RunReportButtonControlWithHelpMessageCSS.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // The dialog model is built only after the portal spinner wait that follows the
                // click.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, "TestReport");
                // Grid mode is set before the viewer spinner wait so that the grid is what gets
                // loaded.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                // Load checks run in order: viewer part first, then its grid view.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'TestReport' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // The row count is polled for up to 10 seconds, and the failure message reports
                // the count read after that wait.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)), $"Fail: Row data count does not match, Expected: '5' but Getting: '{runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                // Column headers must include First Name and Last Name.
                runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "First Name", "Last Name" }, "Fail: Column Names does not match.", argumentCountInclusionsCheck: 5);
                // The expected first names are in the same order and with the same duplicate Carla
                // as in the other render tests.
                runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Alice", "Bruno", "Carla", "Dmitri", "Carla" }, "Fail: First Name column data values not matching with expected values when running report via run report button");

                // Closes the dialog and confirms that it is gone.
                runReportDialog.CloseReportDialog();
                FrameworkUnitTestAssertion.Assert(runReportDialog.IsDialogClosed(), $"Report dialog is still visile even after closing the dialog.");
            });
        }

        /// <summary>
        /// Checks the control rendered as an image; it replaces the text check with a check on the
        /// displayed image and keeps the rest of the flow.
        /// </summary>
        [Test]
        public void ControlAsImage()
        {
            // Runs on the driver that WebTestRunner provides.
            WebTestRunner.RunTest((driver) => {
                // The page name "Image" is paired with ButtonType.Image on the three models.
                HomePage homePage = new HomePage(driver, FOLDER_ID, "Image");
                // Waits up to 10 seconds for the portal spinner before components are looked up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // First control, expected to show the configured image as well as the style and
                // help message.
                RunReportButton RunReportButtonControlWithHelpMessageCSS = homePage.GetComponentByID<RunReportButton>("ef692644-a6d4-4ffe-878b-1c4bb7bca1ab");
                // Image rendering is set before the model is queried.
                RunReportButtonControlWithHelpMessageCSS.ButtonType = ButtonType.Image;

                // Second control, used for the hidden-state check.
                RunReportButton RunReportButtonControlVisible = homePage.GetComponentByID<RunReportButton>("8485a0f6-390d-4630-8a12-4b96ec6d3529");
                RunReportButtonControlVisible.ButtonType = ButtonType.Image;

                // Third control, used for the disabled-state check.
                RunReportButton RunReportButtonControlEnable = homePage.GetComponentByID<RunReportButton>("04066eea-9962-4ac8-bcde-3a901e7dd4e7");
                RunReportButtonControlEnable.ButtonType = ButtonType.Image;

                // No Text comparison is made in this test; the help message is checked first.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + RunReportButtonControlWithHelpMessageCSS.HelpMessage + "'");
                
                // The CSS expectations are the same as for the text renderings, so the styling is
                // checked on the image form too.
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected backgroud color is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("font-family", "serif", "Fail: Expected font-family is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("font-size", "14px", "Fail: Expected font-size is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected font color is not applied on the control");

                // Visible for the first control, hidden for the second.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.IsVisible, "Fail: Control with button text as 'Control With Help Message And CSS' is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!RunReportButtonControlVisible.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");

                // Enabled for the first control, disabled for the third.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.IsEnable, "Fail: Control with text as text as 'Control With Help Message And CSS' is not enabled, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!RunReportButtonControlEnable.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // Image path that HasImage is asked to find on the first control; the string is
                // passed exactly as written.
                string expectedImage = "Action/LoadImageControlImage/?id=ef692644a6d44ffe878b1c4bb7bca1abarrow2_right_100_100png";

                // Fails with a generic message if the control does not report this image.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.HasImage(expectedImage), "Fail:Given image is not displayed on the control");

                // Clicking the image must open the same report dialog as the other renderings do.
                RunReportButtonControlWithHelpMessageCSS.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // The dialog is modelled after the click and the spinner wait, using the report
                // name TestReport.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, "TestReport");
                // Grid mode is selected, then the viewer spinner is awaited.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                // Confirms that the viewer part and its grid view are loaded before the data
                // checks.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'TestReport' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // Waits up to 10 seconds for exactly 5 data rows.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)), $"Fail: Row data count does not match, Expected: '5' but Getting: '{runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                // Header names First Name and Last Name are expected.
                runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "First Name", "Last Name" }, "Fail: Column Names does not match.", argumentCountInclusionsCheck: 5);
                // First-name values, including the repeated Carla, must appear in this order.
                runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Alice", "Bruno", "Carla", "Dmitri", "Carla" }, "Fail: First Name column data values not matching with expected values when running report via run report button");

                // The test ends by closing the dialog and asserting that it closed.
                runReportDialog.CloseReportDialog();
                FrameworkUnitTestAssertion.Assert(runReportDialog.IsDialogClosed(), $"Report dialog is still visile even after closing the dialog.");
            });
        }

        /// <summary>
        /// Checks the control rendered as a primary action button, with the same text, style, state
        /// and report checks as the plain button.
        /// </summary>
        [Test]
        public void ControlAsPrimaryActionButton()
        {
            // Runs on the driver that WebTestRunner provides.
            WebTestRunner.RunTest((driver) => {
                // The page name "PrimaryActionButton" is paired with the matching ButtonType
                // below.
                HomePage homePage = new HomePage(driver, FOLDER_ID, "PrimaryActionButton");
                // Waits up to 10 seconds for the portal spinner before component lookup.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // First control, the one that is styled, checked for help text and clicked.
                RunReportButton RunReportButtonControlWithHelpMessageCSS = homePage.GetComponentByID<RunReportButton>("ef692644-a6d4-4ffe-878b-1c4bb7bca1ab");
                // The primary action rendering is set before any reads.
                RunReportButtonControlWithHelpMessageCSS.ButtonType = ButtonType.PrimaryActionButton;

                // Second control, hidden-state check.
                RunReportButton RunReportButtonControlVisible = homePage.GetComponentByID<RunReportButton>("8485a0f6-390d-4630-8a12-4b96ec6d3529");
                RunReportButtonControlVisible.ButtonType = ButtonType.PrimaryActionButton;

                // Third control, disabled-state check.
                RunReportButton RunReportButtonControlEnable = homePage.GetComponentByID<RunReportButton>("04066eea-9962-4ac8-bcde-3a901e7dd4e7");
                RunReportButtonControlEnable.ButtonType = ButtonType.PrimaryActionButton;

                // Same verbatim expected text as the other text renderings.
                string expectedText = @"Control With Help Message And CSS ""`~!@#$%^&*("")_+=-`{12}][\|;:/?.'>,</*-+.~!@#$%^&*("")_+=-`{0O}][\|;:/?.'>,</*-+.";

                // The help message is checked first, then the exact text.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + RunReportButtonControlWithHelpMessageCSS.HelpMessage + "'");
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.Text.Equals(expectedText), $"Fail: Given button text is not displayed. Expected: '{expectedText}', but getting '{RunReportButtonControlWithHelpMessageCSS.Text}'");

                // The same six style expectations apply to the primary action rendering.
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected backgroud color is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("font-family", "serif", "Fail: Expected font-family is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("font-size", "14px", "Fail: Expected font-size is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected font color is not applied on the control");

                // Visible and hidden pair across the first and second controls.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.IsVisible, "Fail: Control with button text as 'Control With Help Message And CSS' is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!RunReportButtonControlVisible.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");

                // Enabled and disabled pair across the first and third controls.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.IsEnable, "Fail: Control with text as text as 'Control With Help Message And CSS' is not enabled, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!RunReportButtonControlEnable.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // Clicking must open the TestReport dialog once the portal spinner clears.
                RunReportButtonControlWithHelpMessageCSS.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Builds the dialog model only after the post-click wait.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, "TestReport");
                // Switches to grid view and waits for the viewer spinner.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                // Loaded checks for the viewer part and the grid view come before the row checks.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'TestReport' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // Row count of 5, polled for up to 10 seconds.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)), $"Fail: Row data count does not match, Expected: '5' but Getting: '{runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                // Expected column headers.
                runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "First Name", "Last Name" }, "Fail: Column Names does not match.", argumentCountInclusionsCheck: 5);
                // Expected first names in row order, with the duplicate included.
                runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Alice", "Bruno", "Carla", "Dmitri", "Carla" }, "Fail: First Name column data values not matching with expected values when running report via run report button");

                // Closes the report dialog and confirms that it is gone.
                runReportDialog.CloseReportDialog();
                FrameworkUnitTestAssertion.Assert(runReportDialog.IsDialogClosed(), $"Report dialog is still visile even after closing the dialog.");
            });
        }

        /// <summary>
        /// Checks the control rendered as a secondary action button, following the same flow as the
        /// primary variant.
        /// </summary>
        [Test]
        public void ControlAsSecondaryActionButton()
        {
            // Runs on the driver that WebTestRunner provides.
            WebTestRunner.RunTest((driver) => {
                // The page name "SecondaryActionButton" is paired with the same ButtonType on all
                // three models.
                HomePage homePage = new HomePage(driver, FOLDER_ID, "SecondaryActionButton");
                // Waits up to 10 seconds for the portal spinner before component lookup.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // First control: styled, help-text, visible, enabled and clicked.
                RunReportButton RunReportButtonControlWithHelpMessageCSS = homePage.GetComponentByID<RunReportButton>("ef692644-a6d4-4ffe-878b-1c4bb7bca1ab");
                // Secondary rendering is set before any property read.
                RunReportButtonControlWithHelpMessageCSS.ButtonType = ButtonType.SecondaryActionButton;

                // Second control, expected hidden.
                RunReportButton RunReportButtonControlVisible = homePage.GetComponentByID<RunReportButton>("8485a0f6-390d-4630-8a12-4b96ec6d3529");
                RunReportButtonControlVisible.ButtonType = ButtonType.SecondaryActionButton;

                // Third control, expected disabled.
                RunReportButton RunReportButtonControlEnable = homePage.GetComponentByID<RunReportButton>("04066eea-9962-4ac8-bcde-3a901e7dd4e7");
                RunReportButtonControlEnable.ButtonType = ButtonType.SecondaryActionButton;

                // Help message must equal the shared constant exactly.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + RunReportButtonControlWithHelpMessageCSS.HelpMessage + "'");

                // Verbatim string with doubled quotes and literal backslashes, the same as in the
                // other tests.
                string expectedText = @"Control With Help Message And CSS ""`~!@#$%^&*("")_+=-`{12}][\|;:/?.'>,</*-+.~!@#$%^&*("")_+=-`{0O}][\|;:/?.'>,</*-+.";

                // Exact ordinal text match; the failure message shows both strings.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.Text.Equals(expectedText), $"Fail: Given button text is not displayed. Expected: '{expectedText}', but getting '{RunReportButtonControlWithHelpMessageCSS.Text}'");

                // Same six style checks as every other rendering.
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected backgroud color is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("font-family", "serif", "Fail: Expected font-family is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("font-size", "14px", "Fail: Expected font-size is not applied on the control");
                RunReportButtonControlWithHelpMessageCSS.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected font color is not applied on the control");

                // Visible and hidden pair.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.IsVisible, "Fail: Control with button text as 'Control With Help Message And CSS' is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!RunReportButtonControlVisible.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");

                // Enabled and disabled pair.
                FrameworkUnitTestAssertion.Assert(RunReportButtonControlWithHelpMessageCSS.IsEnable, "Fail: Control with text as text as 'Control With Help Message And CSS' is not enabled, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!RunReportButtonControlEnable.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // Clicking opens the report, and the portal spinner is awaited before the dialog
                // is modelled.
                RunReportButtonControlWithHelpMessageCSS.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Dialog for TestReport, created after the wait.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, "TestReport");
                // Grid view is selected, then the viewer spinner is awaited.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                // Both loaded checks must pass before the grid data is inspected.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'TestReport' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // Five rows within 10 seconds, with the count read after the wait used in the
                // failure message.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)), $"Fail: Row data count does not match, Expected: '5' but Getting: '{runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                // Expected column headers.
                runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "First Name", "Last Name" }, "Fail: Column Names does not match.", argumentCountInclusionsCheck: 5);
                // Expected first-name values in order.
                runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Alice", "Bruno", "Carla", "Dmitri", "Carla" }, "Fail: First Name column data values not matching with expected values when running report via run report button");

                // Closes and verifies, leaving no dialog open at the end.
                runReportDialog.CloseReportDialog();
                FrameworkUnitTestAssertion.Assert(runReportDialog.IsDialogClosed(), $"Report dialog is still visile even after closing the dialog.");
            });
        }

        /// <summary>
        /// Compares two report viewer parts on one page: both must load in grid view, and only the
        /// second must offer report selection in its header configuration dialog.
        /// </summary>
        [Test]
        public void ChangeReportPropertyTest()
        {
            // Runs on the driver that WebTestRunner provides.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the page named TestChangeReportProperty in the shared folder.
                HomePage homePage = new HomePage(driver, FOLDER_ID, "TestChangeReportProperty");
                // Waits up to 10 seconds for the portal spinner before looking up the two viewer
                // parts.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Viewer part expected to hide report selection; grid mode is set and the viewer
                // spinner awaited before the grid is checked.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("e21576dc-74ce-4360-bc52-41d91efc709b");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with GridView when report viewer was displayed via Report Category without change report option");

                // Viewer part expected to show report selection; it is loaded in grid mode the
                // same way as the first.
                ReportViewerPart reportViewerPartWithChangeReport = homePage.GetComponentByID<ReportViewerPart>("86f59042-6044-4bf0-a9d5-1b67152f00c2");
                reportViewerPartWithChangeReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPartWithChangeReport.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithChangeReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with GridView when report viewer was displayed via Report Category with change report option");

                // The configuration icon toggles the header dialog: the first click must open it,
                // and ShowReportSelection must be false for this part.
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true), "Fail: Report header dialog is not displayed when clicked on the configuration icon.");
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.ReportHeader.ShowReportSelection(), "Fail: Change report option is visible on the report header even when selecting view with Can't Change Report at runtime option");
                // A second click on the same icon must close the dialog;
                // IsReportHeaderDialogDisplayedWithWait(false) waits for the closed state, so the
                // other part is checked with no dialog left open.
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail: Report Header dialog box is not closed after clicking on configuration icon on the report view which should not have change report option at runtime");

                // Same open, check and close sequence on the second part, except that
                // ShowReportSelection must be true here.
                reportViewerPartWithChangeReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithChangeReport.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true), "Fail: Report header dialog is not displayed when clicked on the configuration icon.");
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithChangeReport.ReportViewer.ReportHeader.ShowReportSelection(), "Fail: Change report option is not visible on the report header even when selecting view with Can Change Report at runtime option");
                // Closing this dialog as well leaves both viewer parts in their starting state
                // when the test ends.
                reportViewerPartWithChangeReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithChangeReport.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail: Report Header dialog box is not closed after clicking on configuration icon on the report view which should have change report option at runtime");
            });
        }
    }
}
