/*
 * Runs browser tests against one portal page where a flow-run part writes a text box value into a
 * page variable, and checks that other components on that page react to it. Each test opens the
 * page, waits for the portal spinner and finds components by fixed IDs. It submits a first value,
 * then a second one, and after every submit it looks the components up again and asserts on the
 * refreshed output. The four tests cover a grid's color flow and flow inline field, a form opened
 * from an inline URL field, a grid filled by a flow data source, and a user action flow whose
 * result shows in a notification. The tests share no fields; each builds its own HomePage inside
 * WebTestRunner.RunTest, which supplies the driver.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.Report;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.FlowSteps {
    /// <summary>
    /// Each test starts from a freshly opened page, so the page variable has no submitted value
    /// when a test begins.
    /// </summary>
    [TestFixture]
    public class GetPageVariableStepTest:BaseUnitTest {
        //<!-------------------------------------->
        //        Started OF COLOR FLOW TEST
        // <!------------------------------------->
        //-----------------------------------------
        //   Flow inline Field with Page Variable
        //-----------------------------------------
        [Test]
        public void ColorFlowAndFlowInlineFiledWithPageVariable()
        {
            // The lambda receives the driver from WebTestRunner.RunTest; any failed
            // FrameworkUnitTestAssertion.Assert inside it fails the test.
            WebTestRunner.RunTest((driver) =>
            {
                // All four tests open the same page by its ID and name, so they depend on the
                // components with the IDs used below existing on that page.
                HomePage homePage = new HomePage(driver, "1be9638b-e423-11e9-9c41-e0d55e923878", "PageToTestPageVariableOnColorFlow");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerWithColorFlowAndFlowInlineField = homePage.GetComponentByID<ReportViewerPart>("c7a42c7a-5920-4bbb-9268-bb9d6713589d");

                // The grid view is selected before any check because the row color and cell
                // assertions go through ReportViewer.GridView.
                reportViewerWithColorFlowAndFlowInlineField.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithColorFlowAndFlowInlineField.WaitUntilSpinnerGone();
                // This flow-run part holds the text box and submit button whose submitted value
                // becomes the page variable the other components read.
                FlowRunSilverPart flowRunPart = homePage.GetComponentByID<FlowRunSilverPart>("cd6de437-a7ca-4ccf-8011-f09621c7a4b6");
                flowRunPart.WaitUntilSpinnerGone();

                SilverTextBox age = flowRunPart.GetComponentByID<SilverTextBox>("25fe9e04-4c79-48b7-b36e-30d0dea958e8");
                SilverButton submitButton = flowRunPart.GetComponentByID<SilverButton>("e46dbc12-8eea-424a-8790-1054f96d8fb1");


                // Before anything is submitted, row 2 must still show the default background,
                // meaning the color flow condition is not yet met.
                reportViewerWithColorFlowAndFlowInlineField.ReportViewer.GridView.AssertRowBackgroundColor("2", "rgba(255, 255, 255, 1)",
                    "Fail : Non selected row with ID '2' does not have expected (default) background color");

                var ageValue = "Jordan";
                age.Text = ageValue;
                // Any open notification is closed before the submit button is clicked.
                homePage.CheckAndCloseNotification(10);
                submitButton.Click();

                // After the submit the page reloads its components, so the grid part is looked up
                // again, switched back to grid view and waited on before it is read.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                reportViewerWithColorFlowAndFlowInlineField = homePage.GetComponentByID<ReportViewerPart>("c7a42c7a-5920-4bbb-9268-bb9d6713589d");

                reportViewerWithColorFlowAndFlowInlineField.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithColorFlowAndFlowInlineField.WaitUntilSpinnerGone();
                flowRunPart = homePage.GetComponentByID<FlowRunSilverPart>("cd6de437-a7ca-4ccf-8011-f09621c7a4b6");
                flowRunPart.WaitUntilSpinnerGone();

                // The text box and button are looked up again because the second value is typed
                // into them after the next assertions.
                age = flowRunPart.GetComponentByID<SilverTextBox>("25fe9e04-4c79-48b7-b36e-30d0dea958e8");
                submitButton = flowRunPart.GetComponentByID<SilverButton>("e46dbc12-8eea-424a-8790-1054f96d8fb1");

                // With the first value submitted, row 2 is expected to take the color flow's
                // highlight color instead of the default.
                reportViewerWithColorFlowAndFlowInlineField.ReportViewer.GridView.AssertRowBackgroundColor("2", "rgba(227, 209, 241, 1)",
                    "Fail : Row with ID:2 does not have expected background color, After color flow gets applied according to page variable value");

                // The flow inline field cell of row 2 must hold exactly the submitted text,
                // showing the field's flow received the page variable.
                string value = reportViewerWithColorFlowAndFlowInlineField.ReportViewer.GridView.GetCellValue("2", "flow_inline_field", 4);
                FrameworkUnitTestAssertion.Assert(value== ageValue, "Fail : This cell should have value supplied through Page Variable" + ", Expected : " + ageValue + ", Actual: " + value);

                var valueMorgan = "Morgan";
                age.Text = valueMorgan;
                homePage.CheckAndCloseNotification(10);
                submitButton.Click();

                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                reportViewerWithColorFlowAndFlowInlineField = homePage.GetComponentByID<ReportViewerPart>("c7a42c7a-5920-4bbb-9268-bb9d6713589d");

                reportViewerWithColorFlowAndFlowInlineField.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithColorFlowAndFlowInlineField.WaitUntilSpinnerGone();

                // With the second value, row 2 no longer meets the color flow condition and falls
                // back to the default background.
                reportViewerWithColorFlowAndFlowInlineField.ReportViewer.GridView.AssertRowBackgroundColor("2", "rgba(255, 255, 255, 1)",
                   "Fail : Row with ID '2' does not have expected (default) background color, as this row does not satisfy color flow condition");

                // Row 3 now carries the highlight instead, so the colored row moves with the page
                // variable value.
                reportViewerWithColorFlowAndFlowInlineField.ReportViewer.GridView.AssertRowBackgroundColor("3", "rgba(227, 209, 241, 1)",
                    "Fail : Row with ID:2 does not have expected background color, After color flow gets applied according to page variable value");

                // Row 2 is not highlighted any more, yet its inline field must still show the
                // second value, so the inline field follows the page variable independently of the
                // color flow.
                value = reportViewerWithColorFlowAndFlowInlineField.ReportViewer.GridView.GetCellValue("2", "flow_inline_field", 4);
                FrameworkUnitTestAssertion.Assert(value== valueMorgan, "Fail : This cell should have value supplied through Page Variable" + ", Expected : " + valueMorgan + ", Actual: " + value);


            });
        }


        //----------------------------------------
        //   Run Flow inline Field with Page Variable
        //----------------------------------------
        [Test]
        public void RunFlowInlineFieldWithPageVariable()
        {
            // Same setup as the color flow test; here the page variable is read through a form
            // opened from the grid rather than from a cell.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "1be9638b-e423-11e9-9c41-e0d55e923878", "PageToTestPageVariableOnColorFlow");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerWithColorFlowAndFlowInlineField = homePage.GetComponentByID<ReportViewerPart>("c7a42c7a-5920-4bbb-9268-bb9d6713589d");

                reportViewerWithColorFlowAndFlowInlineField.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithColorFlowAndFlowInlineField.WaitUntilSpinnerGone();
                FlowRunSilverPart flowRunPart = homePage.GetComponentByID<FlowRunSilverPart>("cd6de437-a7ca-4ccf-8011-f09621c7a4b6");
                flowRunPart.WaitUntilSpinnerGone();

                SilverTextBox age = flowRunPart.GetComponentByID<SilverTextBox>("25fe9e04-4c79-48b7-b36e-30d0dea958e8");
                SilverButton submitButton = flowRunPart.GetComponentByID<SilverButton>("e46dbc12-8eea-424a-8790-1054f96d8fb1");

                var ageValue = "Jordan";
                age.Text = ageValue;
                homePage.CheckAndCloseNotification(10);
                submitButton.Click();

                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                reportViewerWithColorFlowAndFlowInlineField = homePage.GetComponentByID<ReportViewerPart>("c7a42c7a-5920-4bbb-9268-bb9d6713589d");

                reportViewerWithColorFlowAndFlowInlineField.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithColorFlowAndFlowInlineField.WaitUntilSpinnerGone();
                flowRunPart = homePage.GetComponentByID<FlowRunSilverPart>("cd6de437-a7ca-4ccf-8011-f09621c7a4b6");
                flowRunPart.WaitUntilSpinnerGone();

                age = flowRunPart.GetComponentByID<SilverTextBox>("25fe9e04-4c79-48b7-b36e-30d0dea958e8");
                submitButton = flowRunPart.GetComponentByID<SilverButton>("e46dbc12-8eea-424a-8790-1054f96d8fb1");

                // Clicking the inline URL field of row 2 opens a form dialog whose label should
                // show the submitted page variable.
                reportViewerWithColorFlowAndFlowInlineField.ReportViewer.GridView.ClickOnInlineUrlField("2");


                // The FormDialog is built over the home page and reads whichever dialog the click
                // just opened.
                FormDialog viewRecordDialog = new FormDialog(homePage);
                SilverLabel ageControl = viewRecordDialog.GetComponentByID<SilverLabel>("c4f68856-79f4-4a47-920b-f4a9501b1b40");
                FrameworkUnitTestAssertion.Assert(ageControl.Text == ageValue, "Fail : Label on form should have value supplied through Page Variable" + ", Expected : " + ageValue + ", Actual: " + ageControl.Text);
                // The dialog is closed before the second value is typed, and a new FormDialog is
                // built after the next click.
                viewRecordDialog.CloseFormDialog();
                var valueMorgan = "Morgan";
                age.Text = valueMorgan;
                homePage.CheckAndCloseNotification(10);
                submitButton.Click();

                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Only the grid is looked up again after the second submit, since nothing more is
                // typed into the flow-run part in this test.
                reportViewerWithColorFlowAndFlowInlineField = homePage.GetComponentByID<ReportViewerPart>("c7a42c7a-5920-4bbb-9268-bb9d6713589d");

                reportViewerWithColorFlowAndFlowInlineField.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithColorFlowAndFlowInlineField.WaitUntilSpinnerGone();

                reportViewerWithColorFlowAndFlowInlineField.ReportViewer.GridView.ClickOnInlineUrlField("2");

                viewRecordDialog = new FormDialog(homePage);
                ageControl = viewRecordDialog.GetComponentByID<SilverLabel>("c4f68856-79f4-4a47-920b-f4a9501b1b40");
                // The label must now show the second value, proving the form reads the current
                // page variable rather than the first one.
                FrameworkUnitTestAssertion.Assert(ageControl.Text == valueMorgan, "Fail : Label on form should have value supplied through Page Variable" + ", Expected : " + valueMorgan + ", Actual: " + ageControl.Text);

                viewRecordDialog.CloseFormDialog();


            });
        }

        //--------------------------------
        //         Flow as Data source  wITH Page Variable
        //--------------------------------
        [Test]
        public void FlowAsDataSourceWithPageVariable()
        {
            WebTestRunner.RunTest((driver) =>
            {

                // This test uses a different report viewer, whose rows come from a flow used as
                // its data source.
                HomePage homePage = new HomePage(driver, "1be9638b-e423-11e9-9c41-e0d55e923878", "PageToTestPageVariableOnColorFlow");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerWithDataFromFlow = homePage.GetComponentByID<ReportViewerPart>("afd97044-e43d-4344-a130-f2e48d936e58");

                reportViewerWithDataFromFlow.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithDataFromFlow.WaitUntilSpinnerGone();
                FlowRunSilverPart flowRunPart = homePage.GetComponentByID<FlowRunSilverPart>("cd6de437-a7ca-4ccf-8011-f09621c7a4b6");
                flowRunPart.WaitUntilSpinnerGone();

                SilverTextBox age = flowRunPart.GetComponentByID<SilverTextBox>("25fe9e04-4c79-48b7-b36e-30d0dea958e8");
                SilverButton submitButton = flowRunPart.GetComponentByID<SilverButton>("e46dbc12-8eea-424a-8790-1054f96d8fb1");


                // Before any value is submitted the data source flow returns no rows, so the grid
                // must report no data, with a wait argument of 5.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDataFromFlow.ReportViewer.GridView.HasNoDataWithWait(5),
                    "Fail : reportViewerWithDataFromFlow expected to have no data provided from data source flow");


                var ageValue = "Jordan";
                age.Text = ageValue;
                homePage.CheckAndCloseNotification(10);
                submitButton.Click();

                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                reportViewerWithDataFromFlow = homePage.GetComponentByID<ReportViewerPart>("afd97044-e43d-4344-a130-f2e48d936e58");

                reportViewerWithDataFromFlow.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithDataFromFlow.WaitUntilSpinnerGone();
                flowRunPart = homePage.GetComponentByID<FlowRunSilverPart>("cd6de437-a7ca-4ccf-8011-f09621c7a4b6");
                flowRunPart.WaitUntilSpinnerGone();

                age = flowRunPart.GetComponentByID<SilverTextBox>("25fe9e04-4c79-48b7-b36e-30d0dea958e8");
                submitButton = flowRunPart.GetComponentByID<SilverButton>("e46dbc12-8eea-424a-8790-1054f96d8fb1");
                // After the first value the flow's rows are filtered to two, whose Age column must
                // read 30 and 27 as listed.
                string[] expectedAges = new string[] { "30", "27" };
                reportViewerWithDataFromFlow.ReportViewer.GridView.AssertColumnValues("Age", 2, expectedAges,
                     "Fail : 'reportViewerWithDataFromFlow' does not have expected data, after data from flow is filtered with page veritable data");


                // Typing into the looked-up-again text box sets the page variable to the second
                // value.
                var valueMorgan = "Morgan";
                age.Text = valueMorgan;
                homePage.CheckAndCloseNotification(10);
                submitButton.Click();

                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                reportViewerWithDataFromFlow = homePage.GetComponentByID<ReportViewerPart>("afd97044-e43d-4344-a130-f2e48d936e58");

                reportViewerWithDataFromFlow.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithDataFromFlow.WaitUntilSpinnerGone();
                 // The second value narrows the flow's output to a single row with age 30, so the
                 // expected array is replaced before the same column check.
                 expectedAges = new string[] { "30"};
                reportViewerWithDataFromFlow.ReportViewer.GridView.AssertColumnValues("Age", 2, expectedAges,
                     "Fail : 'reportViewerWithDataFromFlow' does not have expected data, after data from flow is filtered with page veritable data");
            });
        }


        //---------------------------
        //        User action  flow wITH Page Variable
        //-------------------------
        [Test]
        public void UserActionFlowWithPageVariable()
        {

            // No report viewer is involved; a user action flow reads the page variable and its
            // output is checked in a notification pop up.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "1be9638b-e423-11e9-9c41-e0d55e923878", "PageToTestPageVariableOnColorFlow");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                FlowRunSilverPart flowRunPart = homePage.GetComponentByID<FlowRunSilverPart>("cd6de437-a7ca-4ccf-8011-f09621c7a4b6");
                flowRunPart.WaitUntilSpinnerGone();

                SilverTextBox age = flowRunPart.GetComponentByID<SilverTextBox>("25fe9e04-4c79-48b7-b36e-30d0dea958e8");
                SilverButton submitButton = flowRunPart.GetComponentByID<SilverButton>("e46dbc12-8eea-424a-8790-1054f96d8fb1");
                // The action bar is wrapped over the home page, and the RunUserFlow action under
                // the secondary category's All group starts the user flow.
                PortalActionsBar actionBarOnPage = new PortalActionsBar(homePage);
                actionBarOnPage.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "RunUserFlow");

                // One NotificationBox instance is created here and queried for all three checks in
                // this test.
                NotificationBox notificationBox = new NotificationBox(homePage);

                // With no value submitted yet, the user flow's notification is expected to contain
                // the text "null".
                FrameworkUnitTestAssertion.Assert(notificationBox.HasExpectedContent("null"), "Fail : Notification Pop Up does not have expected content");
                var ageValue = "Jordan";
                age.Text = ageValue;
                // The notification from the first run is closed before the first value is
                // submitted.
                homePage.CheckAndCloseNotification(10);
                submitButton.Click();

                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                flowRunPart = homePage.GetComponentByID<FlowRunSilverPart>("cd6de437-a7ca-4ccf-8011-f09621c7a4b6");
                flowRunPart.WaitUntilSpinnerGone();

                age = flowRunPart.GetComponentByID<SilverTextBox>("25fe9e04-4c79-48b7-b36e-30d0dea958e8");
                submitButton = flowRunPart.GetComponentByID<SilverButton>("e46dbc12-8eea-424a-8790-1054f96d8fb1");
                // A new action bar wrapper is created after the submit, since the page reloaded
                // its components.
                actionBarOnPage = new PortalActionsBar(homePage);
                actionBarOnPage.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "RunUserFlow");
                // The second run of the user flow must report the first submitted value.
                FrameworkUnitTestAssertion.Assert(notificationBox.HasExpectedContent(ageValue), "Fail : Notification Pop Up does not have expected content");
                var ageValueMorgan = "Morgan";
                age.Text = ageValueMorgan;
                // The notification from the second run is closed before submitting the second
                // value.
                homePage.CheckAndCloseNotification(10);
                submitButton.Click();

                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The flow-run part is not looked up again here, because nothing more is typed
                // after this run.
                actionBarOnPage = new PortalActionsBar(homePage);
                actionBarOnPage.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "RunUserFlow");
                // The third run must report the second value, showing the user flow reads the page
                // variable each time it runs.
                FrameworkUnitTestAssertion.Assert(notificationBox.HasExpectedContent(ageValueMorgan), "Fail : Notification Pop Up does not have expected content");


            });
        }
    }
}
