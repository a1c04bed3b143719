/*
 * Runs flows from a list page in the browser and checks what an end form session step does after
 * its form is submitted: the dialog closes, a message shows, the page navigates, a report opens, a
 * URL opens in the same or a new window, URL parameters update report viewers, and the portal
 * chrome changes in a new window. Each test passes its steps as a lambda to WebTestRunner.RunTest,
 * which hands in the RemoteWebDriver. Most flow-run tests go through SubmitForm, which opens the
 * list page, runs the named flow from its grid row, clicks the submit button and returns the form
 * dialog. The chrome tests go through SubmitOpenPortalInNewWindowForm, which always runs the same
 * flow, lets the caller choose the submit button and then switches to the next window. Page-model
 * objects are found by component ID, and several are looked up again after a submit rather than
 * reused.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.FlowSteps
{
    /// <summary>
    /// The two category strings group this fixture under flow steps and end form session.
    /// </summary>
    [FrameworkUnitTestCategory("Flow Steps", "End Form Session")]
    [TestFixture]
    public class EndFormSessionStepTest : BaseUnitTest
    {
        /// <summary>
        /// Used to create object of FormDialog 
        /// </summary>
        /// <param name="driver"></param>
        /// <param name="flowName">--> specify the name of the flow to run from the list page</param>
        /// <returns></returns>
        protected virtual FormDialog SubmitForm(RemoteWebDriver driver, string flowName)
        {
            // Shared entry point for the flow-run tests: open the fixed folder's "List" page,
            // whose report grid lists the flows that the tests run by name.
            HomePage homePage = new HomePage(driver, folderId: "676d6ddb-ef20-11e9-97d0-902b34399dbf",
                pageName: "List");
            // Waits up to 10 seconds for the portal spinner, so the report viewer part exists
            // before it is looked up by component ID.
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
            // This report viewer part holds the grid of flows, and the helper's row action below
            // goes through it.
            ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            // Grid mode is set first because ExecuteActionForRow is reached through GridView,
            // which only makes sense once the report shows as a grid.
            reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            // Waits for the spinner that the mode switch brings up, so the row action does not run
            // on a grid that is still loading.
            homePage.WaitUntilSpinnerGone();
            // flowName picks the grid row, for example "Only Navigate", and that row's "Run Flow"
            // action opens the flow's form in a dialog.
            reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(flowName, "Run Flow");
            // Gives the form up to 10 seconds to load before the dialog's components are looked
            // up.
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
            // Wraps the dialog opened on the home page; callers keep using this object after the
            // submit to read the current URL or to switch windows, even once the dialog itself has
            // closed.
            FormDialog formDialog = new FormDialog(homePage);
            // The same submit button component ID is used for every flow that passes through this
            // helper, so each of those forms must hold a button with that ID.
            var submitButton = formDialog.GetComponentByID<SilverButton>("8b523d11-9ac7-40ef-97f2-e371f652083a");
            // Asserting IsLoaded before the click turns a missing button into a clear failure
            // message instead of an error from the click.
            FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: Button control is not loaded on form.");
            submitButton.Click();
            // Waits up to 10 seconds for the end form session step to act, so callers check its
            // effect (closed dialog, message, navigation, report or new URL) only after this wait.
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
            return formDialog;
        }

        /// <summary>
        /// The dialog must be closed once SubmitForm returns; the helper's final spinner wait is
        /// the only wait before this check.
        /// </summary>
        [Test]
        public void CloseDialogTest()
        {
            // Every test wraps its body in WebTestRunner.RunTest, which passes in the driver that
            // the page models are built on.
            WebTestRunner.RunTest(driver =>
            {
                // Runs the flow whose end form session step closes the dialog or window.
                var formDialog = SubmitForm(driver, "Close Dialog/Window");
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(),
                    "Fail: Form dialog doesn't closed, after submitting form.");
            });
        }

        /// <summary>
        /// Unlike the SubmitForm path, this test runs the flow in a side panel through the context
        /// menu and then checks the message dialog and that the slider closes.
        /// </summary>
        [Test]
        public void DisplayMessageTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The list page is opened directly here because the flow is started from the
                // context menu, not through the report grid's row action.
                var homePage = new HomePage(driver, folderId: "676d6ddb-ef20-11e9-97d0-902b34399dbf",
                    pageName: "List");
                // Waits for the portal spinner with the default timeout before the flow row is
                // searched for.
                homePage.WaitForPortalSpinner();
                // The row must be present before right-clicking it; the second argument bounds how
                // long IsRowPresent keeps waiting for the row.
                FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("Display a Message", 60),
                    "Fail: Unable to find '" + "Display a Message" + "' flow on the list page.");
                // Waits for the grid's own spinner, so the right-click lands on a grid that is no
                // longer loading.
                homePage.ListPageGridView.WaitUntilSpinnerGone();
                // The right-click opens the action menu that ContextMenu wraps on the next line.
                homePage.ListPageGridView.ContextClickOnEntity("Display a Message");
                var contextMenu = new ContextMenu(driver);
                // Both the menu and its "Run [Advanced]" entry are given up to 5 units of wait
                // before the hover.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),
                    "Fail: Action menu is not displayed after right clicking on 'ValidationTestFlow' flow entity.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Run [Advanced]", 5),
                    "Fail : 'Run [Advanced]' action is not present on flow entity action menu");
                // Hovering is what brings up the sub-actions, so HasSubActionPresent is only
                // checked after it.
                contextMenu.HoverOnAction("Run [Advanced]");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Run Flow In Side Panel"),
                    "Fail: 'Run Flow In Dialog' sub action does not visible after hovering on 'Run [Advanced]' action.");
                // Choosing the side-panel sub-action makes the form open in a slider instead of a
                // dialog, which is why a Slider is used below.
                contextMenu.ClickOnSubAction("Run Flow In Side Panel");

                homePage.WaitForPortalSpinner();
                // The slider is built on the home page, and the test asserts it is displayed
                // before its components are looked up.
                Slider slider = new Slider(homePage);
                slider.AssertSliderDisplayed(true,
                    "Form slider is not displayed after executing 'Run Flow In Side Panel' action.");
                // Same submit button component ID as in SubmitForm, but looked up inside the
                // slider.
                SilverButton submitButton = slider.GetComponentByID<SilverButton>("8b523d11-9ac7-40ef-97f2-e371f652083a");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: Button control is not loaded on form.");
                submitButton.Click();

                // Waits until the spinner is gone, so the message dialog has had time to open
                // before it is checked.
                homePage.WaitUntilSpinnerGone();

                // This message dialog is built on the home page because the form here sits in a
                // slider, not a dialog.
                var messageDialog = new MessageDialog(homePage);
                FrameworkUnitTestAssertion.Assert(messageDialog.IsDialogDisplayed(),
                    "Message dialog is not displayed when end form session step has behavior set to display message.");
                // The message text must equal the configured string exactly; GetMessage is called
                // again only to build the failure text.
                FrameworkUnitTestAssertion.Assert(messageDialog.GetMessage() == "Message From End Form Session Step", "Fail: After submitting form given message is not displayed on message dialog. expected '" +
                    "Message From End Form Session Step" + "' but getting '" +
                    messageDialog.GetMessage() + "'");
                // The dialog is closed and confirmed closed before the slider check, so a dialog
                // still open fails with its own message.
                messageDialog.ClickOnCloseButton();
                FrameworkUnitTestAssertion.Assert(messageDialog.IsDialogClosed(),
                    "Message dialog is not closed when clicked on the close button");

                // form slider is closed after the execution of end form session step.
                slider.AssertSliderClosed("Form slider is not closed after the execution of 'End Form Session Step'.", 5);
            });
        }

        /// <summary>
        /// Checks the message shown before navigation, then the target folder and page read from
        /// the URL, then that the target page's report has data.
        /// </summary>
        [Test]
        public void DisplayMessageAndNavigateTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDialog formDialog = SubmitForm(driver, "Display a Message and Navigate");
                // Here the message dialog is built on the form dialog that SubmitForm returned,
                // not on a home page.
                MessageDialog messageDialog = new MessageDialog(formDialog);
                // Exact string comparison on the displayed message; the failure text holds its own
                // expected string.
                FrameworkUnitTestAssertion.Assert(messageDialog.GetMessage() == "Navigating To 'MatchRegexPage' of 'Grid View' Folder", "Fail: Given message is not displayed on message dialog, expected '" +
                    "Navigating To 'PageToTestPageVariableOnColorFlow' of 'GetPageVariableStep' Folder" + "' but getting '" + messageDialog.GetMessage() + "'");
                // The URL checks come only after the message dialog has been closed and confirmed
                // closed.
                messageDialog.ClickOnCloseButton();
                // now page will be navigated to 'MatchRegexPage' of 'Grid View' folder with FolderId =39305ddc-e3dc-11e7-b04a-902b34bb47a3

                FrameworkUnitTestAssertion.Assert(messageDialog.IsDialogClosed(), "Fail: Message dialog doesn't closed, after clicking on its close button.");

                // GetUrlParameterValue pulls the "FolderId" query value from the current URL,
                // which is read through the form dialog object after the navigation.
                string folderIdValue = WebTestsHelper.GetUrlParameterValue(formDialog.GetCurrentURL(), "FolderId");
                FrameworkUnitTestAssertion.Assert(folderIdValue == "39305ddc-e3dc-11e7-b04a-902b34bb47a3", "Fail: After submitting form not navigated to correct given folder, expected navigated folder Id as '" + "39305ddc-e3dc-11e7-b04a-902b34bb47a3" + "' but getting'" + folderIdValue + "'");
                // Same lookup for "pageName", expected to equal "MatchRegexPage".
                string pageName = WebTestsHelper.GetUrlParameterValue(formDialog.GetCurrentURL(), "pageName");
                FrameworkUnitTestAssertion.Assert(pageName == "MatchRegexPage", "Fail: After submitting form not navigated to correct given page, expected page name as '" + "MatchRegexPage" + "' but getting'" + pageName + "'");

                // Built with only the driver, for the page reached by navigation, unlike the
                // list-page setup that passes a folder ID and page name.
                HomePage homePage = new HomePage(driver);
                // The report viewer part on the target page, set to grid, must show data within 5
                // units of wait; this proves the page loaded and not just that the URL changed.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("b8e23027-240a-4fbe-88ae-18a1d7dbdaaa");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(5),
                    "Fail: Data is not loaded on report viewer");

            });
        }

        /// <summary>
        /// this test is for 'Display a Report' action of end form step.
        /// </summary>
        [Test]
        public void DisplayReportTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // submit form
                FormDialog formDialog = SubmitForm(driver, "Display a Report");
                // RunReportDialog is built from the form dialog and the report name, which it uses
                // to find the report that the step opened.
                RunReportDialog runReportDialog = new RunReportDialog(formDialog, "ColumnColorReport");
                // The report is put into grid mode before the data check, as in the other report
                // checks here.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsDataLoaded(5), "Fail: Data is not loaded on report");
            });
        }

        /// <summary>
        /// Same URL and report checks as DisplayMessageAndNavigateTest, but the flow navigates
        /// without showing a message first.
        /// </summary>
        [Test]
        public void NavigateTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // No message dialog has to be closed, so the URL is read right after SubmitForm
                // returns.
                FormDialog formDialog = SubmitForm(driver, "Only Navigate");
                string folderIdValue = WebTestsHelper.GetUrlParameterValue(formDialog.GetCurrentURL(), "FolderId");
                FrameworkUnitTestAssertion.Assert(folderIdValue == "39305ddc-e3dc-11e7-b04a-902b34bb47a3", "Fail: After submitting form not navigated to correct given folder, expected navigated folder Id as '" + "39305ddc-e3dc-11e7-b04a-902b34bb47a3" + "' but getting'" + folderIdValue + "'");
                string pageName = WebTestsHelper.GetUrlParameterValue(formDialog.GetCurrentURL(), "pageName");
                FrameworkUnitTestAssertion.Assert(pageName == "MatchRegexPage", "Fail: After submitting form not navigated to correct given page, expected page name as '" + "MatchRegexPage" + "' but getting'" + pageName + "'");
                HomePage homePage = new HomePage(driver);
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("b8e23027-240a-4fbe-88ae-18a1d7dbdaaa");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // A grid with loaded data on the target page confirms the navigation finished.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(5), "Fail: Data is not loaded on report viewer");
            });
        }

        [Test]
        public void OpenUrlInSameWinowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDialog formDialog = SubmitForm(driver, "Open URL In Same Window");
                // Contains is used instead of equality, so extra path or query text after the
                // expected address still passes.
                FrameworkUnitTestAssertion.Assert(formDialog.GetCurrentURL().Contains("https://vendor.example/"), "Fail: After submitting form given URL is not opened in same window, expected URL as '" + "https://vendor.example/" + "' but getting as '" + formDialog.GetCurrentURL() + "'");
            });
        }

        [Test]
        public void OpenUrlInNewWinowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDialog formDialog = SubmitForm(driver, "Open URL In New Window");
                // The flow opens the URL in a new window; SwitchToNextWindow returns a page model
                // for it, and the URL is read from that model, not from the form dialog.
                NewWindowPage newWindowPage = formDialog.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(newWindowPage.GetCurrentURL().Contains("https://docs.vendor.example/docs"), "Fail: After submitting form given URL is not opened in a new window, expected URL as '" + "https://docs.vendor.example/docs" + "' but getting as '" + newWindowPage.GetCurrentURL() + "'");
            });
        }

        /// <summary>
        ///  Tests if the update parameters action on end form session step is working properly.
        /// </summary>
        [Test]
        public void UpdateUrlParameters()
        {
            // Drives the flow-run part on a page with two report viewers and checks that the end
            // form session step pushes URL parameters into them: Age first, then a filtered bike
            // list, then first and last name along with an Age of 0.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the page that holds the flow-run part and both report viewers.
                var homePage = new HomePage(driver, folderId: "676d6ddb-ef20-11e9-97d0-902b34399dbf",
                    pageName: "UpdateReportViaEndFormSession");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The flow-run part holds the inputs and the button; its children below are found
                // inside it by component ID.
                FlowRunSilverPart flowRunSilverPart =
                    homePage.GetComponentByID<FlowRunSilverPart>("b5ea2087-ed73-40c8-b605-f52914d0977b");
                // Text box whose value, set later, is a GUID string entered before a click.
                SilverTextBox pageFlowNameTextBox =
                    flowRunSilverPart.GetComponentByID<SilverTextBox>("61de6bf1-5707-4905-8e50-e0bad892f633");
                // Number box for the Age parameter that the first click sends.
                SilverNumberBox ageNumberBox =
                    flowRunSilverPart.GetComponentByID<SilverNumberBox>("e98ac369-d00a-441f-9398-816eee5fa4bd");
                // The first and last name boxes are only filled in the third round of this test.
                SilverTextBox firstNameTextBox =
                    flowRunSilverPart.GetComponentByID<SilverTextBox>("003b8c35-ed23-4014-912c-1251b8d8f7bb");
                SilverTextBox lastNameTextBox =
                    flowRunSilverPart.GetComponentByID<SilverTextBox>("8cac1c83-9662-4bfb-a9d6-06853618be1c");
                // The button that submits the flow-run part; it is clicked once per round.
                SilverButton button =
                    flowRunSilverPart.GetComponentByID<SilverButton>("dea0656a-4a8d-43bc-b3cb-472365affbe8");

                // The report viewer filtered by Age; its header is reset in the finally block.
                var reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("bed21a1a-3c6f-4e16-adef-278b8a8d40bc");
                // The second report viewer, which is checked after the second and third clicks.
                ReportViewerPart reportViewerPartFiltered =
                    homePage.GetComponentByID<ReportViewerPart>("d60d0569-4ef1-42f7-a2b6-cda726166cbd");

                // try/finally makes the header reset run even when an assertion fails;
                // reportViewerPart is reassigned inside the try, so the finally uses the last
                // lookup.
                try
                {
                    // Starting state: in grid mode the Age column at index 1 must read "30" and
                    // "30", with up to 5 units of wait.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    var expected = new[] { "30", "30" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName: "Age", index: 1,
                        expectedValues: expected,
                        message: "Fail :RVSP: Age Column values are not matching when runtime filter is applied with default values", 5);
                    // The runtime filter values show in the report header, which is read in Blurb
                    // mode; the label passed must match the header text, including the trailing
                    // colon and space.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerPart);
                    string filterValue = reportViewerPart.ReportViewer.RuntimeFilter.GetFilterValue("Age Equals: ");
                    FrameworkUnitTestAssertion.Assert(filterValue == "30", "Fail: Filter value for 'Age Equals' filter displayed on report header is not matching on report load, expected 30 but getting " + filterValue);
                    // Switches back to grid so the next round starts from the same mode.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerPart);

                    // Worked example: the age box is set to 27 and submitted, and after the reload
                    // the Age column must hold only "27" and the header filter must read 27.
                    ageNumberBox.ValueAsInt = 27;
                    button.Click();
                    // Waits for the flow-run part's spinner, so the report is checked only after
                    // the step has acted.
                    flowRunSilverPart.WaitUntilSpinnerGone();

                    // After clicking on 'Update Report' button we are getting stale element exception, so we are reinitializing the object again.
                    reportViewerPart =
                        homePage.GetComponentByID<ReportViewerPart>("bed21a1a-3c6f-4e16-adef-278b8a8d40bc");
                    // Grid mode is set again on the new reference before the column is checked.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, new[]{ "27" },
                        "Fail :RVSP: Age Column values are not matching via update URL parameter using end form session step", 5);
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerPart);
                    filterValue = reportViewerPart.ReportViewer.RuntimeFilter.GetFilterValue("Age Equals: ");
                    FrameworkUnitTestAssertion.Assert(filterValue == "27", "Fail: Filter value for 'Age Equals' filter displayed on report header is not updated, expected 27 but getting " + filterValue);
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerPart);

                    // Like the report viewer, the flow-run part and its text box and button are
                    // looked up again after the previous click rather than reused.
                    flowRunSilverPart =
                        homePage.GetComponentByID<FlowRunSilverPart>("b5ea2087-ed73-40c8-b605-f52914d0977b");
                    pageFlowNameTextBox =
                        flowRunSilverPart.GetComponentByID<SilverTextBox>("61de6bf1-5707-4905-8e50-e0bad892f633");
                    button = flowRunSilverPart.GetComponentByID<SilverButton>("dea0656a-4a8d-43bc-b3cb-472365affbe8");
                    // This GUID string is the value entered for the second round.
                    var bikeNameContainsValue = "81944b2b-db51-11e8-b12d-e0d55e9239a6";
                    pageFlowNameTextBox.Text = bikeNameContainsValue;
                    // Waits until the box shows the entered string, so the click cannot fire
                    // before the value is set.
                    pageFlowNameTextBox.AssertUntilTextMatch(bikeNameContainsValue,
                        "Fail: not getting entered text inside the text box.");
                    button.Click();
                    flowRunSilverPart.WaitUntilSpinnerGone();

                    // The second report viewer is looked up again after the click, then set to
                    // grid.
                    reportViewerPartFiltered =
                        homePage.GetComponentByID<ReportViewerPart>("d60d0569-4ef1-42f7-a2b6-cda726166cbd");
                    reportViewerPartFiltered.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The viewer part and its grid must both be loaded before the column check, so
                    // a report that never loads fails with its own message.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartFiltered.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report does not loaded by URL parameter");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartFiltered.ReportViewer.GridView.IsViewLoaded(), "Grid view does not loaded on the report viewer.");
                    // The second report's Bike Name column at index 0 must hold these four names,
                    // checked with contains set to false.
                    var bikes = new[]
                    {
                        "Ducati", "Honda", "Yamaha", "Kawasaki"
                    };
                    FrameworkUnitTestAssertion.Assert(reportViewerPartFiltered.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(columnName: "Bike Name", index: 0, expectedValues: bikes, contains:false, true), message: "Fail : Report : 'Bike Name' column of basicGridViewReport does not has expected values.");

                    //When first name and last name filter are applied in the URL
                    flowRunSilverPart =
                        homePage.GetComponentByID<FlowRunSilverPart>("b5ea2087-ed73-40c8-b605-f52914d0977b");
                    pageFlowNameTextBox =
                        flowRunSilverPart.GetComponentByID<SilverTextBox>("61de6bf1-5707-4905-8e50-e0bad892f633");
                    // The name boxes are looked up again here along with the other inputs, since
                    // this round fills them in.
                    firstNameTextBox = flowRunSilverPart.GetComponentByID<SilverTextBox>("003b8c35-ed23-4014-912c-1251b8d8f7bb");
                    lastNameTextBox = flowRunSilverPart.GetComponentByID<SilverTextBox>("8cac1c83-9662-4bfb-a9d6-06853618be1c");
                    button = flowRunSilverPart.GetComponentByID<SilverButton>("dea0656a-4a8d-43bc-b3cb-472365affbe8");
                    // A different GUID string goes into the same box for this round, together with
                    // first and last names.
                    string endFormSessionStepPageFlowName = "d2f1062f-ed76-11e8-9e92-902b34b80ee3";
                    pageFlowNameTextBox.Text = endFormSessionStepPageFlowName;
                    firstNameTextBox.Text = "Jordan";
                    lastNameTextBox.Text = "Sample";
                    // Asserting IsLoaded before the click gives a clear failure if the button is
                    // missing.
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button is not loaded on the form");
                    button.Click();

                    // Waits for the spinner before either report is checked.
                    flowRunSilverPart.WaitUntilSpinnerGone();

                    // The second report viewer is looked up again and set to grid for this round.
                    reportViewerPartFiltered =
                        homePage.GetComponentByID<ReportViewerPart>("d60d0569-4ef1-42f7-a2b6-cda726166cbd");
                    reportViewerPartFiltered.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPartFiltered.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report does not loaded by URL parameter");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartFiltered.ReportViewer.GridView.IsViewLoaded(), "Grid view does not loaded on the report viewer.");
                    // The First Name column at index 0 must hold just the first name that was
                    // typed.
                    reportViewerPartFiltered.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[]
                        {
                            "Jordan"
                        },
                        "Fail : First Name Column values are not matching via URL parameter option in end form session step", 5);
                    // In Blurb mode the filter holder must be displayed before the two "Contains"
                    // filter values are read from the header.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerPartFiltered);
                    FrameworkUnitTestAssertion.Assert(reportViewerPartFiltered.ReportViewer.RuntimeFilter.IsFilterHolderDisplayed(), "Fail: Run-time filter holder is not displayed on report header when loading report via URL parameter option in end form session step.");
                    filterValue = reportViewerPartFiltered.ReportViewer.RuntimeFilter.GetFilterValue("First Name Contains: ");
                    // Each header value must equal the text typed into the matching box.
                    FrameworkUnitTestAssertion.Assert(filterValue == "Jordan", "Fail: Filter value for 'First Name Contains' filter displayed on report header when loading report on report viewer via URL parameter option in end form session step is not matching, expected 'Jordan' but getting " + filterValue);
                    filterValue = reportViewerPartFiltered.ReportViewer.RuntimeFilter.GetFilterValue("Last Name Contains: ");
                    FrameworkUnitTestAssertion.Assert(filterValue == "Sample", "Fail: Filter value for 'Last Name Contains' filter displayed on report header when loading report on report viewer via URL parameter option in end form session step is not matching, expected 'Sample' but getting " + filterValue);

                    // After clicking on 'Update Report' button we are getting stale element exception, so we are reinitializing the object again.

                    reportViewerPart =
                        homePage.GetComponentByID<ReportViewerPart>("bed21a1a-3c6f-4e16-adef-278b8a8d40bc");
                    // The Age-filtered viewer is looked up again and set to grid before it is
                    // checked.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The grid view must load before the empty-data check, so a grid that never
                    // loads is not counted as an empty one.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: ReportViewerPart is not loaded with default grid view.");

                    // The 'Age Equals' filter is now 0, so grid view of the report will be empty.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                        "Fail : Not getting no data to display message on reportViewerPart when filtering with value as 0 on another report viewer via URL parameter option in end form session step.");
                    // Worked example: after this round the header's Age filter must read "0", and
                    // the grid above showed no data.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerPart);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.RuntimeFilter.IsFilterHolderDisplayed(),"Fail: Filter value for 'Age Equals' filter is not displayed on report header when loading report on another report viewer via URL parameter option in end form session step.");
                    filterValue = reportViewerPart.ReportViewer.RuntimeFilter.GetFilterValue("Age Equals: ");
                    FrameworkUnitTestAssertion.Assert(filterValue == "0", "Fail: Filter value for 'Age Equals' filter displayed on report header when loading report on another report viewer via URL parameter option in end form session step is not matching, , expected 0 but getting " + filterValue);
                    // Grid mode is restored before the finally block resets the header.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerPart);
                }
                finally
                {
                    // resetting the report header
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// indicates that when chrome parameter is set to Top Bar and Folder Tree Collapsed, after opening portal in new window the top bar header is visible, navigation bar is visible but left panel is collapsed.
        /// </summary>
        [Test]
        public void TopBar_FolderTreeCollapsedTest()
        {
            // Chrome variant TopBarFolderTreeCollapsed: header and breadcrumb shown, left panel
            // hidden, portal action bar shown.
            WebTestRunner.RunTest(driver =>
            {
                // Each chrome test passes a different button component ID, and that choice sets
                // the Chrome value in the opened URL.
                NewWindowPage newWindowPage = SubmitOpenPortalInNewWindowForm(driver, "a499be9e-7824-4a23-8ebb-504dddf9ceff");
                // Built from the base URL and compared with full equality, so the path, the query
                // parameter order and the Chrome value must match exactly.
                string url = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=39305ddc-e3dc-11e7-b04a-902b34bb47a3&pageName=MatchRegexPage&Chrome=TopBarFolderTreeCollapsed";
                FrameworkUnitTestAssertion.Assert(newWindowPage.GetCurrentURL() == url, "Fail: After submitting form given URL is not opened in a new window, expected URL as '" + url + "' but getting as '" + newWindowPage.GetCurrentURL() + "'");
                // The home page is built after the helper's window switch, so its checks apply to
                // the window the driver is on at that point.
                HomePage homePage = new HomePage(driver);
                // Waits up to 5 seconds for the portal spinner before the chrome parts are
                // checked.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: After opening portal in new window, expected top bar header to be visible but it's hidden.");
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: After opening portal in new window, expected top bar breadcrumb to be visible but it's hidden.");
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: After opening portal in new window, expected left panel to be hidden but it's visible.");
                // The action bar check gives the bar up to 5 units of wait before it counts as
                // hidden.
                PortalActionsBar actionsBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(actionsBar.IsDisplayed(5), "Fail: After opening portal in new window, expected portal action bar to be visible but it's hidden.");
            });
        }

        /// <summary>
        /// indicates that when chrome parameter is set to No Top Bar and Folder Tree Collapsed, after opening portal in new window the top bar header is hidden, navigation bar is hidden and left panel is also hidden.
        /// </summary>
        [Test]
        public void NoTopBar_FolderTreeCollapsedTest()
        {
            // Chrome variant NoTopBarFolderTreeCollapsed: header, breadcrumb and left panel
            // hidden, action bar shown.
            WebTestRunner.RunTest(driver =>
            {
                NewWindowPage newWindowPage = SubmitOpenPortalInNewWindowForm(driver, "5fd142c0-38e7-4146-8d58-a85d80a796f3");
                // In this test the home page is built and its spinner waited for before the URL is
                // read, the reverse of the order used in the tests next to it.
                HomePage homePage = new HomePage(driver);
                homePage.WaitForPortalSpinner();
                var url = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=39305ddc-e3dc-11e7-b04a-902b34bb47a3&pageName=MatchRegexPage&Chrome=NoTopBarFolderTreeCollapsed";
                var windowUrl = newWindowPage.GetCurrentURL();
                FrameworkUnitTestAssertion.Assert(windowUrl == url, "Fail: After submitting form given URL is not opened in a new window, expected URL as '" + url + "' but getting as '" + windowUrl + "'");
                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.Header.IsDisplayed(), "Fail: After opening portal in new window, expected no top bar header.");
                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: After opening portal in new window, expected no top bar breadcrumb.");
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: After opening portal in new window, expected left panel to be hidden but it's visible.");
                PortalActionsBar actionsBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(actionsBar.IsDisplayed(5), "Fail: After opening portal in new window, expected portal action bar to be visible but it's hidden.");
            });
        }

        /// <summary>
        /// indicates that when chrome parameter is set to No Top Bar and Has Folder Tree, after opening portal in new window the top bar header is hidden, navigation bar is hidden but left panel is visible.
        /// </summary>
        [Test]
        public void NoTopBar_HasFolderTreeTest()
        {
            // Chrome variant NoTopBarHasFolderTree: header and breadcrumb hidden, left panel
            // shown, action bar shown.
            WebTestRunner.RunTest(driver =>
            {
                NewWindowPage newWindowPage = SubmitOpenPortalInNewWindowForm(driver, "6ad9af9c-23fe-4b27-9807-bd08385ecc20");
                var url = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=39305ddc-e3dc-11e7-b04a-902b34bb47a3&pageName=MatchRegexPage&Chrome=NoTopBarHasFolderTree";
                var windowUrl = newWindowPage.GetCurrentURL();
                FrameworkUnitTestAssertion.Assert(windowUrl == url, "Fail: After submitting form given URL is not opened in a new window, expected URL as '" + url + "' but getting as '" + windowUrl + "'");
                HomePage homePage = new HomePage(driver);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.Header.IsDisplayed(), "Fail: After opening portal in new window, expected no top bar header");
                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: After opening portal in new window, expected no top bar breadcrumb.");
                // This is one of the variants here that expects the left panel to be visible.
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail: After opening portal in new window, expected left panel to be visible but it's hidden.");
                PortalActionsBar actionsBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(actionsBar.IsDisplayed(5), "Fail: After opening portal in new window, expected portal action bar to be visible but it's hidden.");
            });
        }

        /// <summary>
        /// indicates that when chrome parameter is set to Top Bar Only, after opening portal in new window the top bar header is visible, navigation bar is visible but left panel is hidden.
        /// </summary>
        [Test]
        public void TopBarOnlyTest()
        {
            // Chrome variant TopBarOnly: header and breadcrumb shown, left panel hidden, action
            // bar shown.
            WebTestRunner.RunTest(driver =>
            {
                NewWindowPage newWindowPage = SubmitOpenPortalInNewWindowForm(driver, "30a0a8cc-db08-4499-851e-db7324e78885");
                var url = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=39305ddc-e3dc-11e7-b04a-902b34bb47a3&pageName=MatchRegexPage&Chrome=TopBarOnly";
                var windowUrl = newWindowPage.GetCurrentURL();
                FrameworkUnitTestAssertion.Assert(windowUrl == url, "Fail: After submitting form given URL is not opened in a new window, expected URL as '" + url + "' but getting as '" + windowUrl + "'");
                HomePage homePage = new HomePage(driver);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: After opening portal in new window, expected top bar header to be visible but it's hidden.");
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: After opening portal in new window, expected top bar breadcrumb to be visible but it's hidden.");
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: After opening portal in new window, expected no left panel.");
                PortalActionsBar actionsBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(actionsBar.IsDisplayed(5), "Fail: After opening portal in new window, expected portal action bar to be visible but it's hidden.");
            });
        }

        /// <summary>
        /// indicates that when chrome parameter is set to Small, after opening portal in new window the top bar header is visible, navigation bar is hidden, left panel is also hidden.
        /// </summary>
        [Test]
        public void SmallTest()
        {
            // Chrome variant Small: header shown, breadcrumb and left panel hidden, action bar
            // shown.
            WebTestRunner.RunTest(driver =>
            {
                NewWindowPage newWindowPage = SubmitOpenPortalInNewWindowForm(driver, "0e1b31f2-ca06-4440-af97-653d796f93f0");
                var url = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=39305ddc-e3dc-11e7-b04a-902b34bb47a3&pageName=MatchRegexPage&Chrome=Small";
                var windowUrl = newWindowPage.GetCurrentURL();
                FrameworkUnitTestAssertion.Assert(windowUrl == url, "Fail: After submitting form given URL is not opened in a new window, expected URL as '" + url + "' but getting as '" + windowUrl + "'");
                HomePage homePage = new HomePage(driver);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: After opening portal in new window, expected top bar header to be visible but it's hidden.");
                // Small differs from TopBarOnly only in the breadcrumb, which must be hidden here.
                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: After opening portal in new window, expected no top bar breadcrumb.");
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: After opening portal in new window, expected no left panel.");
                PortalActionsBar actionsBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(actionsBar.IsDisplayed(5), "Fail: After opening portal in new window, expected portal action bar to be visible but it's hidden.");
            });
        }

        /// <summary>
        /// indicates that when chrome parameter is set to Off, after opening portal in new window the top bar header is hidden, navigation bar is hidden, left panel is hidden and so as portal action bar is also hidden.
        /// </summary>
        [Test]
        public void OffTest()
        {
            // Chrome variant Off: header, breadcrumb, left panel and the portal action bar are all
            // hidden.
            WebTestRunner.RunTest(driver =>
            {
                NewWindowPage newWindowPage = SubmitOpenPortalInNewWindowForm(driver, "bc0aa1ec-5f7a-4ee1-8e7c-6db2bbf95ac6");
                HomePage homePage = new HomePage(driver);
                homePage.WaitForPortalSpinner();
                var url = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=39305ddc-e3dc-11e7-b04a-902b34bb47a3&pageName=MatchRegexPage&Chrome=Off";
                var windowUrl = newWindowPage.GetCurrentURL();
                FrameworkUnitTestAssertion.Assert(windowUrl == url, "Fail: After submitting form given URL is not opened in a new window, expected URL as '" + url + "' but getting as '" + windowUrl + "'");
                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.Header.IsDisplayed(), "Fail: After opening portal in new window, expected no top bar header.");
                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: After opening portal in new window, expected no top bar breadcrumb.");
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: After opening portal in new window, expected no left panel.");
                PortalActionsBar actionsBar = new PortalActionsBar(homePage);
                // Off is the one variant here that expects the action bar to be hidden, so the
                // assertion is negated.
                FrameworkUnitTestAssertion.Assert(!actionsBar.IsDisplayed(5), "Fail: After opening portal in new window, expected portal action bar to be hidden but it's visible.");
            });
        }

        /// <summary>
        /// indicates that when chrome parameter is set to None, after opening portal in new window the top bar header is visible, navigation bar is also visible, left panel is also visible and portal action bar is also visible.
        /// </summary>
        [Test]
        public void NoneTest()
        {
            // Chrome variant None: header, breadcrumb, left panel and action bar are all shown.
            WebTestRunner.RunTest(driver =>
            {
                NewWindowPage newWindowPage = SubmitOpenPortalInNewWindowForm(driver, "82c64ce4-8485-4d2b-8856-996af3eb7e28");
                var url = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=39305ddc-e3dc-11e7-b04a-902b34bb47a3&pageName=MatchRegexPage&Chrome=None";
                var windowUrl = newWindowPage.GetCurrentURL();
                FrameworkUnitTestAssertion.Assert(windowUrl == url, "Fail: After submitting form given URL is not opened in a new window, expected URL as '" + url + "' but getting as '" + windowUrl + "'");
                HomePage homePage = new HomePage(driver);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: After opening portal in new window, expected top bar header to be visible but it's hidden.");
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: After opening portal in new window, expected top bar breadcrumb to be visible but it's hidden.");
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail: After opening portal in new window, expected left panel to be visible but it's hidden.");
                PortalActionsBar actionsBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(actionsBar.IsDisplayed(5), "Fail: After opening portal in new window, expected portal action bar to be visible but it's hidden.");
            });
        }
        /// <summary>
        /// This helper method is used to submit the 'Open Portal In New Window' form on a given button and to switch into a new window.
        /// </summary>
        /// <param name="driver"></param>
        /// <param name="buttonComponentId">Component ID of the button to submit the form, so that you can specify the button which gets clicked to submit the form.</param>
        /// <returns></returns>
        private static NewWindowPage SubmitOpenPortalInNewWindowForm(RemoteWebDriver driver, string buttonComponentId)
        {
            // Opens the same list page as SubmitForm but does not wait for the portal spinner
            // first; the only wait is the report part's spinner wait after the switch to grid.
            HomePage homePage = new HomePage(driver, folderId: "676d6ddb-ef20-11e9-97d0-902b34399dbf",
                pageName: "List");
            ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            // Grid mode is needed for the row action below, as in SubmitForm.
            reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            reportViewerPart.WaitUntilSpinnerGone();
            // The flow name is fixed here; the chrome variant is chosen only by the button that
            // gets clicked.
            reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("Open Portal in New Window", "Run Flow");
            FormDialog formDialog = new FormDialog(homePage);
            // The caller's buttonComponentId picks the button; each button opens the portal with
            // its own Chrome value.
            SilverButton submitButton = formDialog.GetComponentByID<SilverButton>(buttonComponentId);
            // Asserting IsLoaded first turns a wrong or missing ID into a clear failure message.
            FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: Button control is not loaded on form.");
            submitButton.Click();
            // Switches windows right after the click, with no spinner wait in between, and returns
            // the page model for the new window.
            NewWindowPage newWindowPage = formDialog.SwitchToNextWindow();
            return newWindowPage;
        }
    }
}
