/*
 * Runs browser UI tests, through Selenium WebDriver and page models, against bar chart parts on
 * stored pages. Each test hands its body to WebTestRunner.RunTest, which supplies the driver. The
 * body opens a page, waits for the portal spinner, looks up chart parts by component id, and then
 * drives them: it saves chart configuration or filter changes, clicks or hovers bar trackers, and
 * opens drill-down dialogs or context menus. It checks results with FrameworkUnitTestAssertion or
 * with the page models' own Assert helpers. Steps inside a test depend on order, since each
 * assertion expects the state left by the previous Save or Reset. The layer tests share one stored
 * chart and restore it with Reset.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests;
using TorveNor.Data.ORMapper;
using Decisions.UnitTests.Web.PageModels.PageControls.Reports;
using Decisions.UnitTests.Web.PageModels.PropertyGrid.Editors;
using OpenQA.Selenium;
using NUnit.Framework;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
using JaltaTec.UnitTests.Web.PageModels.Report;
using OpenQA.Selenium.Remote;
using Account = TorveNor.ServiceLayer.Services.Accounts.Account;
using JaltaTec.UnitTests.Web.PageModels.Action;
using TorveNor.Design.Page.Personalization;
using TorveNor.ServiceLayer.Services.Accounts;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// The category attribute files these tests under three groups for the test framework. The
    /// fixture itself holds only the two shared constants below. All chart state lives in the
    /// stored pages, so any test that changes a chart through a layer must put it back with Reset,
    /// or later tests and runs start from changed data.
    /// </summary>
    [FrameworkUnitTestCategory(new string[] { "Page Controls", "Page Reports", "Charts" })]
    [TestFixture]
    public class BarsChartPartTest : BaseUnitTest
    {
        /// <summary>
        /// Folder Id where all test 'reports' and bar chart parts are present
        /// </summary>
        private const string BARS_CHART_PART_FOLDER_ID = "7f0971eb-8ac7-11ea-ab5c-0c9d9266b5e4";
        // Both the culture test and the personalization test open this page. Filter changes saved
        // here by the personalization test would therefore show up in the culture test's charts,
        // which is why that test resets its filter in a finally block.
        private const string PERSONALIZATION_TEST_PAGE = "PersonalizationTestPage";

        #region Bar chart part tests

        // Covers three bar charts on one page, each built with a different grouping setup: a
        // matrix chart, a subtotal chart and a multi-series chart. For each one it checks axis
        // labels and bar labels, and then follows a bar click through to the report data behind
        // it.
        [Test]
        public void BasicTest()
        {
            // Every assertion runs inside this lambda, so the runner owns the driver for the whole
            // test, including its creation and teardown.
            WebTestRunner.RunTest(driver =>
            {
                //Page
                HomePage homePage = new HomePage(driver, BARS_CHART_PART_FOLDER_ID, "BasicTestPage");
                // The parts are looked up only after the portal spinner wait, which is allowed up
                // to ten seconds, so the lookups run against a fully loaded page.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                //Part
                BarsChartPart barsChartWithMatrix = homePage.GetComponentByID<BarsChartPart>("7cbf5359-8c7b-4ac7-ab45-3cff67cad930");
                // Each component id is fixed in the stored page. If a part is recreated in the
                // designer, it gets a new id and this lookup must be updated.
                BarsChartPart barsChartWithSubtotal = homePage.GetComponentByID<BarsChartPart>("7401651c-de2e-4fa0-9326-d0ed779de0a5");
                // This chart has two series, so each axis label carries one bar per series. The
                // checks in Test 3 rely on that.
                BarsChartPart barsChartWithMultipleSeries = homePage.GetComponentByID<BarsChartPart>("c3e29f42-735b-4934-8b37-57562fdca994");

                //Test 1:  Asserting that bar chart with group mode Matrix is displaying label and bar tracker correctly.

                // Asserting that axis labels are displayed.
                FrameworkUnitTestAssertion.Assert(barsChartWithMatrix.BarChart.HasAxisLabel("1987 1"), "Fail: '1987 1' axis label is not displayed on barsChartWithMatrixMode.");

                // Asserting that only total axis labels are displayed.
                barsChartWithMatrix.BarChart.AsssertAxisLabelCount(15, "Fail: Not getting expected axis label count on barsChartWithMatrixMode.");

                //Turning on the 'show element labels'
                barsChartWithMatrix.OpenChartConfiguration().SetShowElementLabels(true).Save();
                // Saving the configuration re-renders the chart. Waiting for its spinner makes
                // sure that the bar label assertion reads the new rendering and not the old one,
                // which had no element labels.
                barsChartWithMatrix.WaitUntilSpinnerGone();

                //Asserting that bar labels are correctly present.
                barsChartWithMatrix.BarChart.AssertBarLabels(new[] { "1", "1", "2", "1" }, "Fail: Not getting correct bar labels on barsChartWithMatrixMode");

                //Asserting that appropriate bar tracker present for corresponding y_axis label
                FrameworkUnitTestAssertion.Assert(barsChartWithMatrix.BarChart.HasBarTrackerViaOnY_Axis("1992 2"), "Fail: Bar tracker is not displayed at '1992 2' Y_Axis label on barsChartWithMatrixMode report viewer.");

                //Asserting that bar track has correct bar tracker
                FrameworkUnitTestAssertion.Assert(barsChartWithMatrix.BarChart.Y_AxisHasCorrectBarLabel("1992 2", "2"), "Fail: Bar tracker of '1992 2' Y_Axis label does not has correct label on barsChartWithMatrixMode report viewer.");

                //validating that bar track is present at correct position according to its y_axis label
                FrameworkUnitTestAssertion.Assert(barsChartWithMatrix.BarChart.IsBarTrackerViaY_LabelDisplayedBetweenCorrectAxis("1992 2", "0", "2"), "Fail: Bar tracker of '1992 2' Y_Axis label does not displayed between correct axis on barsChartWithMatrixMode report viewer.");

                //Opening drilled down report by clicking on bar track
                barsChartWithMatrix.BarChart.ClickOnBarTrackerViaY_AxisLabel("1992 2");
                // The dialog model is built on the home page only after the click, so that it
                // binds to the dialog that this click opened.
                DrillReportDialog reportDrillToDialog = new DrillReportDialog(homePage);
                // Grid mode is set before any grid assertion, because the checks below read row
                // headers and column cells, and those exist only in the grid view.
                reportDrillToDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                //Validating that the report is properly grouped and contains only self grouping record.
                FrameworkUnitTestAssertion.Assert(reportDrillToDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");
                // Each drilled record appears with two header levels, first name and then age,
                // each showing the averages for that group. A group with one record averages to
                // that record's own values, so for example an age of 27 gives "Average(age): 27".
                reportDrillToDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "Andrew [First Name] Average(age): 27,Average(height): 6", "27 [Age] Average(age): 27,Average(height): 6", "Monica [First Name] Average(age): 25,Average(height): 6", "25 [Age] Average(age): 25,Average(height): 6" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker of matrix mode.");

                //Asserting the sortable column values
                reportDrillToDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "6.000000000", "5.500000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on bar tracker of matrix mode.");

                //Closing the drilled down dialog
                reportDrillToDialog.Close();

                //Test 2:  Asserting that bar chart with group mode SubTotal is displaying label and bar tracker correctly.

                // Asserting that axis labels are displayed.
                FrameworkUnitTestAssertion.Assert(barsChartWithSubtotal.BarChart.HasAxisLabel("Monica 25"), "Fail: 'Monica 25' axis label is not displayed on barsChartWithSubTotalsMode.");

                // Asserting that only total axis labels are displayed.
                barsChartWithSubtotal.BarChart.AsssertAxisLabelCount(11, "Fail: Not getting expected axis label count on barsChartWithSubTotalsMode.");

                //Turning on the 'show element labels'
                barsChartWithSubtotal.OpenChartConfiguration().SetShowElementLabels(true).Save();
                // This wait is needed for the same reason as in the matrix case: the label checks
                // must see the chart after the element-labels setting has been applied.
                barsChartWithSubtotal.WaitUntilSpinnerGone();

                //Asserting that appropriate bar tracker present for corresponding y_axis label
                FrameworkUnitTestAssertion.Assert(barsChartWithSubtotal.BarChart.Y_AxisHasCorrectBarLabel("Arthur 30", "30"), "Fail: Bar tracker of 'Arthur 30' Y_Axis label does not has correct label on barsChartWithSubTotalsMode report viewer.");

                //validating that bar track is present at correct position according to its y_axis label
                FrameworkUnitTestAssertion.Assert(barsChartWithSubtotal.BarChart.IsBarTrackerViaLabelTextDisplayedBetweenCorrectAxis("30", "0", "30"), "Fail: Bar tracker of 'Arthur 30' Y_Axis label does not displayed between correct axis on barsChartWithSubTotalsMode report viewer.");

                //For report with multiple grouping open action menu instead of drilled down report dialog.
                barsChartWithSubtotal.BarChart.ClickOnBarTrackerViaY_AxisLabel("Arthur 30");
                // On this chart a bar click is expected to open a context menu first, unlike the
                // matrix chart, where the drill dialog opened directly.
                ContextMenu contextMenu = new ContextMenu(driver);

                //Validating action menu popup is present with 'Browse Arthur' action 
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on bar tracker on barsChartWithSubTotalsMode whose report has multiple grouping.");
                // Both the visibility check and the action check wait up to five for the menu,
                // because the menu appears asynchronously after the click.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Browse Arthur", 5), "Fail: 'Browse Arthur' action is not present on action menu when clicked on bar tracker on barsChartWithSubTotalsMode whose report has multiple grouping.");
                // Choosing the browse action is what opens the drill dialog that the lines below
                // bind to.
                contextMenu.ClickOnAction("Browse Arthur");

                //Waiting for the chart spinner
                contextMenu.WaitUntilSpinnerGone();

                // Validating that drilled down report dialog is opened.
                reportDrillToDialog = new DrillReportDialog(homePage);
                // A new dialog model is built because the previous one was closed. The view is set
                // to Grid again before the grid checks run.
                reportDrillToDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                //Validating that the report is properly grouped and contains only self grouping record with single detail.
                FrameworkUnitTestAssertion.Assert(reportDrillToDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");
                // Only one record's group headers are expected here, so the browse action narrows
                // the report to the clicked label's record.
                reportDrillToDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "Arthur [First Name] Average(age): 30,Average(height): 5", "30 [Age] Average(age): 30,Average(height): 5" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker of report sub totals mode.");

                //Asserting the column values and closing the drilled down report dialog
                reportDrillToDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "5.100000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on bar tracker of report sub totals mode.");
                // The dialog is closed before Test 3 so that it does not cover the third chart's
                // trackers.
                reportDrillToDialog.Close();

                //Test 3:  Asserting that bar chart with multiple series is displaying label and bar tracker correctly.

                // Asserting that axis labels are displayed.
                FrameworkUnitTestAssertion.Assert(barsChartWithMultipleSeries.BarChart.HasAxisLabel("Andrew 29"), "Fail: 'Andrew 5.9' axis label is not displayed on barsChartWithMultipleSeries.");

                //Asserting the Total bar trackers are displayed or not
                int totalNumberOfBarTracker = barsChartWithMultipleSeries.BarChart.TotalCountOfBarTrackers;
                // The count is compared exactly, so one bar too many or too few in either series
                // fails the test.
                FrameworkUnitTestAssertion.Assert(totalNumberOfBarTracker == 8, $"Fail: Not getting expected numbers of bar trackers on barsChartWithMultipleSeries, expected '8' but getting '{totalNumberOfBarTracker}'.");

                //Turning on the 'show element labels'
                barsChartWithMultipleSeries.OpenChartConfiguration().SetShowElementLabels(true).Save();
                // As in the other charts, this wait lets the label-based lookups below find the
                // newly rendered bar labels.
                barsChartWithMultipleSeries.WaitUntilSpinnerGone();

                //Validating the applied color explaining the series
                barsChartWithMultipleSeries.BarChart.AssertAppliedColorViabBarLabelText("30", "rgb(0, 176, 80)", "Fail: Given color is not applied on bar tracker with text 30 on barsChartWithMultipleSeries.");
                // The two bars are expected to carry different colors, one per series, which shows
                // that the series coloring is applied per series and not per label.
                barsChartWithMultipleSeries.BarChart.AssertAppliedColorViabBarLabelText("5.9", "rgb(255, 0, 0)", "Fail: Given color is not applied on bar tracker with text 5.9 on barsChartWithMultipleSeries.");

                // Asserting the bars present under label ' Stefan 22'
                barsChartWithMultipleSeries.BarChart.AssertBarsUnderY_AxisLabel("Stefan 22", new[] { "22", "6.2" });

                //For report with multiple grouping open action menu instead of drilled down report dialog.
                barsChartWithMultipleSeries.BarChart.ClickOnBarTrackerViaLabelText("5.1");
                // A fresh context menu model is needed because the earlier menu was dismissed when
                // its action was chosen.
                contextMenu = new ContextMenu(driver);

                //Validating action menu popup is present with 'Go To Arthur' action . It will access the sub chart with New path.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker on barsChartWithMultipleSeries whose report has multiple grouping.");
                // The action waits up to five, like the visibility check above it.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Go To Arthur", 5), "Fail: 'Go To Arthur' action is not present on action menu when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                // This action does not open a dialog. It navigates the same chart part into a sub
                // chart, which the view, breadcrumb and path checks below confirm.
                contextMenu.ClickOnAction("Go To Arthur");
                //Waiting for the chart spinner
                contextMenu.WaitUntilSpinnerGone();

                //Validating that Bars Chart view is loaded successfully
                FrameworkUnitTestAssertion.Assert(barsChartWithMultipleSeries.BarChart.IsViewLoaded(), "Fail: Bars Chart view is not loaded after clicking on 'Go To Arthur' action.");

                //Validating that breadcrumb is loaded properly
                FrameworkUnitTestAssertion.Assert(barsChartWithMultipleSeries.GoBackButtonDisplayed, "Fail: Breadcrumb is not displayed on bars chart view after clicking on 'Go To Arthur' action.");

                //Validating the drilled down details
                barsChartWithMultipleSeries.AssertGoneToPath("Arthur");

                //Validating the Bar chart in the sub chart
                barsChartWithMultipleSeries.BarChart.AssertBarLabels(new[] { "30", "5.1" }, "Fail: Not getting correct bar tracker label on bars chart view after clicking on 'Go To Arthur' action.");
                // Inside the sub chart, clicking the same bar opens the drill dialog directly,
                // without a context menu. This is why the code below builds a DrillReportDialog
                // next.
                barsChartWithMultipleSeries.BarChart.ClickOnBarTrackerViaLabelText("5.1");

                //Validating drilled down report dialog
                reportDrillToDialog = new DrillReportDialog(homePage);
                // Grid mode is needed again for the header and column checks below.
                reportDrillToDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                //Validating that the report is properly grouped and contains only self grouping record with single detail.
                FrameworkUnitTestAssertion.Assert(reportDrillToDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");
                // The drill from the sub chart is expected to return the same single record as the
                // browse action in Test 2, with the same headers.
                reportDrillToDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "Arthur [First Name] Average(age): 30,Average(height): 5", "30 [Age] Average(age): 30,Average(height): 5" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker.");

                //Asserting the column values and closing the drilled down report dialog
                reportDrillToDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "5.100000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on bar tracker.");
                // Closing the dialog first leaves the breadcrumb reachable for the GoBack call
                // that follows.
                reportDrillToDialog.Close();

                //Navigating back on chart view
                barsChartWithMultipleSeries.GoBack();

                //Waiting for the chart spinner
                contextMenu.WaitUntilSpinnerGone();

                //Validating that navigated back to bar chart view.
                FrameworkUnitTestAssertion.Assert(barsChartWithMultipleSeries.BarChart.IsViewLoaded(), "Fail: Bars Chart view is not loaded after navigating back to charts from 'Go To Arthur' action .");
            });
        }

        // Checks the generic part properties of a bar chart, such as part type, help message,
        // visibility, enabled state, title bar and CSS styling. Seven stored parts are used, each
        // configured for one property.
        [Test]
        public void BasicPropertyTest()
        {
            // Like the other tests, the whole body runs inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                //Page
                HomePage homePage = new HomePage(driver, BARS_CHART_PART_FOLDER_ID, "BasicPropertyTestPage");
                // The parts below are resolved only after the page finishes loading.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                //Part
                BarsChartPart barsChartPartAsBaseContent = homePage.GetComponentByID<BarsChartPart>("e01c829a-1cb1-4d72-8ac3-7b074abbb480");
                // This part is used for the Container type and for the enabled state.
                BarsChartPart barsChartPartAsContainer = homePage.GetComponentByID<BarsChartPart>("a980a274-54bd-4d51-8cf7-98c88078d236");
                // This part is used only for the negative visibility check, so nothing is clicked
                // on it.
                BarsChartPart barsChartPartInitiallyHidden = homePage.GetComponentByID<BarsChartPart>("da4ab462-eee7-4291-b2b5-932c4eda5735");
                // This one part covers three checks: the Child type, the disabled state and the
                // visible title bar with its title text.
                BarsChartPart barsChartPartInitiallyDisable = homePage.GetComponentByID<BarsChartPart>("71723ed2-270c-4385-b9c9-7db5dd56a911");
                // This part is used only for the part type check.
                BarsChartPart barsChartPartWithChromolessType = homePage.GetComponentByID<BarsChartPart>("9b22029c-c94c-4e61-9d15-9a2d6dbcc001");
                // This part is used only for the hidden title bar check.
                BarsChartPart barsChartPartWithHiddenTitleBar = homePage.GetComponentByID<BarsChartPart>("e162c875-7591-44c8-8fe6-603981ad7f70");
                // This part is used only by the CSS checks in Test 5.
                BarsChartPart barsChartPartWithCSSStyle = homePage.GetComponentByID<BarsChartPart>("7b7b4052-508f-46e9-bd09-37a68f66887c");

                //Test 1:  Asserting the part properties are working as expected.

                // Asserting that Part type base is displayed as expected
                FrameworkUnitTestAssertion.Assert(barsChartPartAsBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for barsChartPartAsBaseContent");

                // Asserting that Part type Container is displayed as expected
                FrameworkUnitTestAssertion.Assert(barsChartPartAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for barsChartPartAsContainer");

                // Asserting that Part type Child is displayed as expected
                FrameworkUnitTestAssertion.Assert(barsChartPartInitiallyDisable.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for barsChartPartInitiallyDisable");

                // Asserting that Part type Chromeless is displayed as expected
                FrameworkUnitTestAssertion.Assert(barsChartPartWithChromolessType.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for barsChartPartWithChromolessType");

                // Asserting that help message is displayed as expected
                FrameworkUnitTestAssertion.Assert(barsChartPartAsBaseContent.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched on barsChartPartAsBaseContent. " +
                                                                                                                          "Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + barsChartPartAsBaseContent.HelpMessage + "'");

                //Test 2:  Asserting that the part is hidden when 'initially Visible' property is set to false

                // Asserting part barsChartPartAsBaseContent is visible
                FrameworkUnitTestAssertion.Assert(barsChartPartAsBaseContent.IsVisible, "Fail: barsChartPartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");

                // Asserting part barsChartPartInitiallyHidden is not visible
                FrameworkUnitTestAssertion.Assert(!barsChartPartInitiallyHidden.IsVisible, "Fail: barsChartPartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                //Test 3:  Asserting that the part is disabled when 'initially Enable' property is set to false

                // Asserting part barsChartPartAsContainer is enabled
                FrameworkUnitTestAssertion.Assert(barsChartPartAsContainer.IsEnable, "Fail: barsChartPartAsContainer is not enable, even after making its 'Initially Enable' property as true.");

                // Asserting part barsChartPartInitiallyDisable is disabled
                FrameworkUnitTestAssertion.Assert(!barsChartPartInitiallyDisable.IsEnable, "Fail: barsChartPartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                //Test 4:  Asserting the title and its titleBar property is as Expected.

                // Asserting title of the part barsChartPartInitiallyDisable
                FrameworkUnitTestAssertion.Assert((barsChartPartInitiallyDisable.Header.Title == "Bars Chart As Child Type and initially Disabled"), "Fail: Title of barsChartPartInitiallyDisable is not matching to expected title, expected 'Bars Chart As Child Type and initially Disabled' and actual is '" + barsChartPartInitiallyDisable.Header.Title + "'. ");

                // Asserting that small titleBar is present for part barsChartPartAsBaseContent
                FrameworkUnitTestAssertion.Assert(barsChartPartAsBaseContent.Header.IsTitleBarSmall, "Fail: barsChartPartAsBaseContent does not obey 'Use Small TitleBar' property as true");
                // The boolean check and the style assertion test the same setting in two ways, so
                // a title bar that reports as small but renders with another style still fails.
                barsChartPartAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);

                // Asserting that Large titleBar is present for part barsChartPartAsContainer
                FrameworkUnitTestAssertion.Assert(!barsChartPartAsContainer.Header.IsTitleBarSmall, "Fail: barsChartPartAsContainer does not obey 'Use Small TitleBar' property as false");
                // This is the large-style counterpart of the check above, on a part whose
                // small-title-bar property is off.
                barsChartPartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                // Asserting that titleBar is present for part barsChartPartInitiallyDisable
                FrameworkUnitTestAssertion.Assert(!barsChartPartInitiallyDisable.Header.IsTitleBarHidden, "Fail: TitleBar on barsChartPartInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");

                // Asserting that titleBar is not present for part barsChartPartWithHiddenTitleBar
                FrameworkUnitTestAssertion.Assert(barsChartPartWithHiddenTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on barsChartPartWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");


                //Test 5:  Asserting the applied css style
                barsChartPartWithCSSStyle.BarChart.AssertTitleStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected color is not applied on title of barsChartPartWithCSSStyle");
                // Each call checks one CSS property of the title against an exact string, so the
                // expected value must match the format the page model reads back, for example
                // "15px".
                barsChartPartWithCSSStyle.BarChart.AssertTitleStyle("font-size", "15px", "Fail: Expected font-size is not applied on title of barsChartPartWithCSSStyle");
                // The font family is compared as a plain string, so the expected string must match
                // exactly the form in which the page model reads the value back.
                barsChartPartWithCSSStyle.BarChart.AssertTitleStyle("font-family", "chiller", "Fail: Expected font-family is not applied on title of barsChartPartWithCSSStyle");
                // This line and the next two check the title border: width, style and color.
                barsChartPartWithCSSStyle.BarChart.AssertTitleStyle("border-width", "2px", "Fail: Expected border-width is not applied on title of barsChartPartWithCSSStyle");
                // The style is compared as the keyword "solid".
                barsChartPartWithCSSStyle.BarChart.AssertTitleStyle("border-style", "solid", "Fail: Expected border-style is not applied on title of barsChartPartWithCSSStyle");
                // The color is written as an rgba string with an alpha of 255, unlike the alpha of
                // 1 used for the background. The string must match what the helper compares
                // against.
                barsChartPartWithCSSStyle.BarChart.AssertTitleStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on title of barsChartPartWithCSSStyle");
                // The title background color is the last of the title checks.
                barsChartPartWithCSSStyle.BarChart.AssertTitleStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on title of barsChartPartWithCSSStyle");

                // These four calls check the chart container rather than its title: the container
                // gets its own border and background.
                barsChartPartWithCSSStyle.BarChart.AssertChartContainerStyle("border-width", "2px", "Fail: Expected border-width is not applied on chart container of barsChartPartWithCSSStyle");
                // The container border style is expected to be "solid", as on the title.
                barsChartPartWithCSSStyle.BarChart.AssertChartContainerStyle("border-style", "solid", "Fail: Expected border-style is not applied on chart container of barsChartPartWithCSSStyle");
                // The container border color is a different rgba string from the title's border
                // color, so the two styles are configured independently.
                barsChartPartWithCSSStyle.BarChart.AssertChartContainerStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on chart container of barsChartPartWithCSSStyle");
                // The container background color is the last of the container checks.
                barsChartPartWithCSSStyle.BarChart.AssertChartContainerStyle("background-color", "rgba(192, 192, 192, 1)", "Fail: Expected background-color is not applied on chart container of barsChartPartWithCSSStyle");

                // Axis label styling is checked on one named label, so that label must stay on the
                // chart's axis for the check to find it.
                barsChartPartWithCSSStyle.BarChart.AssertAxisLabelStyle("Stefan 1", "font-size", "12px", "Fail: Expected font-size is not applied on axis label of barsChartPartWithCSSStyle");
                // The font style is expected to be "italic" on the same label.
                barsChartPartWithCSSStyle.BarChart.AssertAxisLabelStyle("Stefan 1", "font-style", "italic", "Fail: Expected font-style is not applied on axis label of barsChartPartWithCSSStyle");
            });
        }
        #endregion

        #region Chart Settings

        // Checks settings stored on chart parts: axis label types, title, the Show Data button,
        // axis step, minimum and maximum, maximum label length, tool tips, default colors,
        // legends, label orientation, stacking and number formats.
        [Test]
        public void ChartSettingsTest()
        {
            // Every step below runs inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                //Page
                HomePage homePage = new HomePage(driver, BARS_CHART_PART_FOLDER_ID, "ChartSettingsTestPage");
                // The four label-type charts are looked up after this load wait.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                //Parts
                BarsChartPart barsCharWithLabelAsName = homePage.GetComponentByID<BarsChartPart>("d50e14af-c002-4004-8e6a-8b25d31a9f3e");
                // This chart is used below for the axis label count, the visible title and the
                // minimum-value checks.
                BarsChartPart barsCharWithLabelAsNone = homePage.GetComponentByID<BarsChartPart>("78dc9579-1a5e-4cc8-92ee-a758543bc12f");
                // This chart's title spells out its own settings, and the step, minimum and
                // maximum checks further down test those same settings.
                BarsChartPart barsCharWithLabelAsValue = homePage.GetComponentByID<BarsChartPart>("57dfcdf9-603d-4166-ac33-1145d49200f5");
                // This chart is used for truncated labels, the hidden title and Show Data button,
                // the maximum value, the tool tip and the absence of bar labels.
                BarsChartPart barsCharWithLabelAsNameAndValue = homePage.GetComponentByID<BarsChartPart>("a98bb185-dea4-408b-b41a-d138d1506d13");

                //Test 1: Asserting 'Show Title' and 'Show data button' properties

                //Turning on the 'show element labels'
                barsCharWithLabelAsName.OpenChartConfiguration().SetShowElementLabels(true).Save();
                // This wait lets the first chart re-render with element labels before any axis
                // label is read.
                barsCharWithLabelAsName.WaitUntilSpinnerGone();

                // Asserting axis labels are present
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsName.BarChart.HasAxisLabel("Arthur"), "Fail: 'Arthur' axis label is not displayed on barsCharWithLabelAsName.");

                // Asserting axis labels with label type as None
                barsCharWithLabelAsNone.BarChart.AsssertAxisLabelCount(6, "Fail: Not getting expected axis label count on barsCharWithLabelAsNone.");

                // Asserting axis labels with label type as Value
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsValue.BarChart.HasAxisLabel("1"), "Fail: '1' axis label is not displayed on barsCharWithLabelAsValue.");

                // Asserting axis labels with label type as NameAndValue
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsNameAndValue.BarChart.HasAxisLabel("M…ca 1"), "Fail: 'M…ca 1' axis label is not displayed on barsCharWithLabelAsNameAndValue.");

                // Asserting 'Show Title' functionality
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsNone.BarChart.IsTitleDisplayed, "Fail: Title is not displayed on barsCharWithLabelAsNone when passed value as true to its 'Show Title' property.");
                // Both branches of 'Show Title' are covered, using one chart with it on and
                // another with it off.
                FrameworkUnitTestAssertion.Assert(!barsCharWithLabelAsNameAndValue.BarChart.IsTitleDisplayed, "Fail: Title is displayed on barsCharWithLabelAsNone when passed value as false to its 'Show Title' property.");

                // Asserting whether title is getting displayed
                string actual_title_label_as_value = barsCharWithLabelAsValue.BarChart.Title;
                // The expected title lists the settings tested below. Step 0.4 from minimum 0.4
                // gives the axis values 0.4, 0.8, 1.2, ... 2.8, and the next step, 3.2, exceeds
                // the maximum of 3.
                string expected_title_label_as_value = "Label as Value || Show Title || Step Value 0.4 || Min Value 0.4 || Max Value 3";
                // The titles are compared exactly, including the separators.
                FrameworkUnitTestAssertion.Assert((actual_title_label_as_value == expected_title_label_as_value), $"Fail: Given title is not displayed on barsCharWithLabelAsValue, expected '{expected_title_label_as_value}' but getting '{actual_title_label_as_value}'.");

                // Asserting functionality to Show and Hide 'Show Data' button
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsName.BarChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is not displayed on barsCharWithLabelAsName when passed value as true to its 'Show data button' property.");
                // Both branches of the 'Show data button' setting are covered here.
                FrameworkUnitTestAssertion.Assert(!barsCharWithLabelAsNameAndValue.BarChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is displayed on barsCharWithLabelAsNameAndValue when passed value as false to its 'Show data button' property.");

                // Asserting that drilled down report is getting opened by clicking on 'Show Data' button 
                barsCharWithLabelAsName.BarChart.ClickOnShowDataButton();
                // Clicking Show Data is expected to open the same kind of drill dialog as a bar
                // click.
                DrillReportDialog reportDrillToDialog = new DrillReportDialog(homePage);
                // Grid mode is set so that the group headers can be read.
                reportDrillToDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                //Validating that the report is properly grouped and contains only self grouping record.
                FrameworkUnitTestAssertion.Assert(reportDrillToDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
                // These headers sum age rather than averaging it. Two records with one name
                // aggregate into one group, which is why that group shows a sum of 57.
                reportDrillToDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "Arthur Sum(age): 30", "Andrew Sum(age): 57" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");

                //Closing the report dialog
                reportDrillToDialog.Close();

                // Asserting that settings specific to barsCharWithLabelAsValue part is getting applied.
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsValue.BarChart.HasAxisLabel("0.4"), "Fail: '0.4' axis label is not displayed on barsCharWithLabelAsValue, when step value is set to 0.4");
                // 0.5 is not on the 0.4 grid (0.4, 0.8, 1.2 and so on), so it must not appear.
                FrameworkUnitTestAssertion.Assert(!barsCharWithLabelAsValue.BarChart.HasAxisLabel("0.5", 2), "Fail: '0.5' axis label is displayed on barsCharWithLabelAsValue, when step value is set to 0.4");
                // 1.2 is the third step from 0.4 (0.4, 0.8, 1.2).
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsValue.BarChart.HasAxisLabel("1.2"), "Fail: '1.2' axis label is not displayed on barsCharWithLabelAsValue, when step value is set to 0.4");
                // 2.8 is the last grid value at or below the maximum of 3.
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsValue.BarChart.HasAxisLabel("2.8"), "Fail: '2.8' axis label is not displayed on barsCharWithLabelAsValue, when step value is set to 0.4");
                // 3.2 would be the next step after 2.8, but it exceeds the maximum of 3, so it
                // must be absent.
                FrameworkUnitTestAssertion.Assert(!barsCharWithLabelAsValue.BarChart.HasAxisLabel("3.2", 2), "Fail: '3.2' axis label is displayed on barsCharWithLabelAsValue, when step value is set to 0.4 and max value is 3");

                // Asserting that settings specific to barsCharWithLabelAsNone part is getting applied.
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsNone.BarChart.HasAxisLabel("2.5"), "Fail: '2.5' axis label is not displayed on barsCharWithLabelAsNone, when Min value is set to 2.5");
                // The minimum of 2.5 starts the axis above 2, so the value 2 must not appear.
                FrameworkUnitTestAssertion.Assert(!barsCharWithLabelAsNone.BarChart.HasAxisLabel("2", 2), "Fail: '2' axis label is displayed on barsCharWithLabelAsNone, when Min value is set to 2.5");
                // 2.8 is expected above the minimum of 2.5.
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsNone.BarChart.HasAxisLabel("2.8"), "Fail: '2.8' axis label is not displayed on barsCharWithLabelAsNone, when Min value is set to 2.5");
                // Because the minimum is 2.5, the axis must not start at 0.
                FrameworkUnitTestAssertion.Assert(!barsCharWithLabelAsNone.BarChart.HasAxisLabel("0", 2), "Fail: '0' axis label is displayed on barsCharWithLabelAsNone, when Min value is set to 2.5");

                // Asserting that settings specific to barsCharWithLabelAsNameAndValue part is getting applied.
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsNameAndValue.BarChart.HasAxisLabel("5"), "Fail: '5' axis label is not displayed on barsCharWithLabelAsNameAndValue, when Max value is set to 5");
                // With a maximum of 5 the axis still shows lower values such as 1.
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsNameAndValue.BarChart.HasAxisLabel("1"), "Fail: '1' axis label is not displayed on barsCharWithLabelAsNameAndValue, when Max value is set to 5");
                // 6 lies above the maximum of 5, so it must not be drawn.
                FrameworkUnitTestAssertion.Assert(!barsCharWithLabelAsNameAndValue.BarChart.HasAxisLabel("6", 2), "Fail: '6' axis label is displayed on barsCharWithLabelAsNameAndValue, when Max value is set to 5");
                // With a maximum label length of 4, a six-letter name is cut to its first letter,
                // an ellipsis and its last two letters, and the value stays after it. For example,
                // "Andrew" with value 2 becomes "A…ew 2".
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsNameAndValue.BarChart.HasAxisLabel("A…ew 2"), "Fail: 'A…ur 1' axis label is not displayed on barsCharWithLabelAsNameAndValue, when maximum label length is set to 4");
                // The same rule shortens another six-letter name to "S…an", with its value kept
                // after it.
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsNameAndValue.BarChart.HasAxisLabel("S…an 1"), "Fail: 'S…an 1' axis label is not displayed on barsCharWithLabelAsNameAndValue, when maximum label length is set to 4");

                //Asserting the tolltip text hover on bar tracker when maxLengthLabel is set to 4
                barsCharWithLabelAsNameAndValue.BarChart.HoverOnBarTrackerViaY_AxisLabel("A…ur 1");
                // The hover above targets the truncated axis label, and the tool tip is expected
                // to show up for it.
                FrameworkUnitTestAssertion.Assert(barsCharWithLabelAsNameAndValue.BarChart.IsToolTipDisplayed(), "Fail: Tool tip is not displayed after hover on bar tracker when maximum label length is set to 4 ");
                // The tool tip text is read once and used both in the comparison and in the
                // failure message.
                string actual_Tool_Tip_text = barsCharWithLabelAsNameAndValue.BarChart.ToolTipText;
                // The tool tip shows the full, untruncated name and its value, so truncation
                // affects only the axis label.
                FrameworkUnitTestAssertion.Assert((actual_Tool_Tip_text == "Arthur: 1"), "Fail: Not getting expected text on tool tip when hovered on bar tracker of 'A…ur 1' Y_label axis, expected 'Arthur: 1' but getting '" + actual_Tool_Tip_text + "'");

                //Asserting that the no group'By' column settings is getting applied.
                barsCharWithLabelAsName.BarChart.AssertAppliedColorViabBarLabelText("30", BaseChartsView.DEFAULT_COLOR_2, "Fail: Default color is not applied to the bar chart area of barsCharWithLabelAsName when no color is given.");

                //Waiting for the portal spinner before the following cases.
                homePage.WaitForPortalSpinner();

                //Asserting Label Number Formatting
                //Parts
                BarsChartPart barsChartPartWithNumberFormatFixed = homePage.GetComponentByID<BarsChartPart>("bfdfee93-55ac-420a-ae9d-1d080f92933d");
                // These two charts show the same data with different number formats, one Currency
                // and one Number, plus different orientations and stacking, for side-by-side
                // comparisons.
                BarsChartPart barsChartPartWithNumberFormatNumber = homePage.GetComponentByID<BarsChartPart>("e1ba9f09-c8e6-48bf-a706-e8bc47be4e80");

                // Assert Chart Labels
                barsChartPartWithNumberFormatFixed.BarChart.AssertHasAxisLegend("Avg. Price Per Type", true);
                // The value-axis legend text is expected with true and the category legend text
                // with false.
                barsChartPartWithNumberFormatFixed.BarChart.AssertHasAxisLegend("Bike Types", false);
                // The label orientation is checked as a number: 45 on one chart, -45 on the other
                // and 0 on a third.
                barsChartPartWithNumberFormatFixed.BarChart.AssertAxisLabelOrientation(45);
                // This chart uses the opposite tilt to the chart above.
                barsChartPartWithNumberFormatNumber.BarChart.AssertAxisLabelOrientation(-45);

                // A chart with default orientation is expected to report 0.
                barsCharWithLabelAsNameAndValue.BarChart.AssertAxisLabelOrientation(0);

                //Asserting Stacked Chart and Show Element Label Property
                FrameworkUnitTestAssertion.Assert(barsChartPartWithNumberFormatFixed.BarChart.HasStackedBars("Super"), "Fail: Expected to have stacked bars as 'Stack Display' property is set to true");
                // The stacked chart is expected to show two segments under the "Super" label.
                barsChartPartWithNumberFormatFixed.BarChart.AssertStackedBars("Super", 2);
                // The same label must not stack on the chart whose stack display is off.
                FrameworkUnitTestAssertion.Assert(!barsChartPartWithNumberFormatNumber.BarChart.HasStackedBars("Super"), "Fail: Expected NOT to have stacked bars as 'Stack Display' property is set to false");

                // The label-type chart has element labels off, so it must not show any bar labels.
                FrameworkUnitTestAssertion.Assert(!barsCharWithLabelAsNameAndValue.BarChart.HasBarLabels, "Fail: Expected to have no Bar labels, As 'Show Element Label' property is set to false");
                // The fixed-format chart has element labels on, so its bar labels are expected.
                FrameworkUnitTestAssertion.Assert(barsChartPartWithNumberFormatFixed.BarChart.HasBarLabels, "Fail: Expected to have Bar labels, As 'Show Element Label' property is set to true");

                // Asserting Number Formatting
                barsChartPartWithNumberFormatFixed.BarChart.AssertBarLabels(new[] { "$40.9k", "$19.5k", "$37.3k", "$29.3k", "$6.82k", "$6.48k" }, "Fail: Bar labels not matching when Number format property set to 'Currency'");
                // This chart uses the same values and the same k-scaling as the currency chart
                // above, but without the currency symbol, so the format adds only the symbol.
                barsChartPartWithNumberFormatNumber.BarChart.AssertBarLabels(new[] { "40.9k", "19.5k", "37.3k", "29.3k", "6.82k", "6.48k" }, "Fail: Bar labels not matching when Number format property set to 'Number'");
            });
        }

        // Shows that number formats follow the logged-in user's culture. The same three charts are
        // read under the default account and then again after logging in as a de-DE user.
        [Test]
        public void ChartSettingsCultureTest()
        {
            // Both logins happen inside the same lambda, so they share one driver.
            WebTestRunner.RunTest(driver =>
            {
                //Pages
                HomePage homePage = new HomePage(driver, BARS_CHART_PART_FOLDER_ID, PERSONALIZATION_TEST_PAGE);
                // The parts are resolved after the page load.
                homePage.WaitForPortalSpinner();

                //Parts
                BarsChartPart barsChartPartWith_Fixed_Format = homePage.GetComponentByID<BarsChartPart>("5b31c9b4-4789-4138-8d79-04deec939bff");
                // This chart uses the Number format, which scales values to k with one decimal.
                BarsChartPart barsChartPartWith_Number_Format = homePage.GetComponentByID<BarsChartPart>("95a2092b-8d35-4909-93d1-b510056f2094");
                // This chart uses the Currency format: the Number format plus a currency symbol.
                BarsChartPart barsChartPartWith_Currency_Format = homePage.GetComponentByID<BarsChartPart>("5f8e3514-8890-43e3-bc79-463aaa96def1");

                // validate that on default culture 6,816.50 has been formatted to be displayed as 6.8k using Number formatting
                barsChartPartWith_Fixed_Format.BarChart.AssertBarLabels(new[] { "6,816.5", "6,483.3", "4,662.5", "3,662.5" }, "Fail: Bar labels not matched in case of number format:Fixed on default culture");
                // The Number format scales 6,816.5 to 6.8k, which is one decimal place in
                // thousands.
                barsChartPartWith_Number_Format.BarChart.AssertBarLabels(new[] { "6.8k", "6.5k", "4.7k", "3.7k" }, "Fail: Bar labels not matched in case of number format:Number on default culture");
                // The Currency format prefixes "$" to the same scaled values under the default
                // culture.
                barsChartPartWith_Currency_Format.BarChart.AssertBarLabels(new[] { "$6.8k", "$6.5k", "$4.7k", "$3.7k" }, "Fail: Bar labels not matched in case of number format:Currency on default culture");

                // validate default culture axis labels
                barsChartPartWith_Fixed_Format.BarChart.AssertAxisLabels(new[] { "0", "2,000", "4,000", "6,000" }, false);
                // Round axis values lose their decimals, so 2,000 becomes 2k. The false flag is
                // the same one passed for value-axis checks elsewhere in this file.
                barsChartPartWith_Number_Format.BarChart.AssertAxisLabels(new[] { "0", "2k", "4k", "6k" }, false);
                // The currency symbol is also applied to the axis labels.
                barsChartPartWith_Currency_Format.BarChart.AssertAxisLabels(new[] { "$0", "$2k", "$4k", "$6k" }, false);

                //logout using default, login using german
                HomePageOptions options = new HomePageOptions()
                {
                    FolderId = BARS_CHART_PART_FOLDER_ID,
                    PageName = PERSONALIZATION_TEST_PAGE,
                    UserId = "german@company.example",
                    Password = "decisions",
                    IsClearSession = true,
                };
                // IsClearSession in the options is set so that the new page logs in as the de-DE
                // account instead of reusing the default session.
                homePage = new HomePage(driver, options);
                // This waits for the page to load under the new login before the parts are looked
                // up.
                homePage.WaitForPortalSpinner();
                // The parts are looked up again from the new page model. The earlier objects came
                // from the page opened under the previous login.
                barsChartPartWith_Fixed_Format = homePage.GetComponentByID<BarsChartPart>("5b31c9b4-4789-4138-8d79-04deec939bff");
                // The component id is the same as before, so this is the same stored chart, now
                // rendered for the new user.
                barsChartPartWith_Number_Format = homePage.GetComponentByID<BarsChartPart>("95a2092b-8d35-4909-93d1-b510056f2094");
                // The same applies to the currency chart.
                barsChartPartWith_Currency_Format = homePage.GetComponentByID<BarsChartPart>("5f8e3514-8890-43e3-bc79-463aaa96def1");

                // validate that on de-DE culture 6,816.50 has been formatted to be displayed as 6.8k using Number formatting
                barsChartPartWith_Fixed_Format.BarChart.AssertBarLabels(new[] { "6.816,5", "6.483,3", "4.662,5", "3.662,5" }, "Fail: Bar labels not matched in case of number format:Fixed on de-DE culture");
                // Under de-DE the decimal mark is a comma, so 6.8k becomes "6,8k". In the line
                // above, the thousands separator becomes a period.
                barsChartPartWith_Number_Format.BarChart.AssertBarLabels(new[] { "6,8k", "6,5k", "4,7k", "3,7k" }, "Fail: Bar labels not matched in case of number format:Number on de-DE culture");
                // Under de-DE the currency symbol changes to "€", while the k-scaling is kept.
                barsChartPartWith_Currency_Format.BarChart.AssertBarLabels(new[] { "€6,8k", "€6,5k", "€4,7k", "€3,7k" }, "Fail: Bar labels not matched in case of number format:Currency on de-DE culture");

                // validate de-DE culture axis labels
                barsChartPartWith_Fixed_Format.BarChart.AssertAxisLabels(new[] { "0", "2.000", "4.000", "6.000" }, false);
                // Whole-number k labels contain no separator, so they read the same in both
                // cultures.
                barsChartPartWith_Number_Format.BarChart.AssertAxisLabels(new[] { "0", "2k", "4k", "6k" }, false);
                // Only the symbol changes on the currency axis, from "$" to "€".
                barsChartPartWith_Currency_Format.BarChart.AssertAxisLabels(new[] { "€0", "€2k", "€4k", "€6k" }, false);
            });
        }

        #endregion

        #region Chart Configuration Layer

        // Works through each setting of the chart configuration layer on one shared chart. Each
        // setting is saved and checked, and then put back with Reset or by saving its default
        // again, so that the next scenario starts from defaults.
        [Test]
        public void ChartConfigurationLayerTest()
        {
            // All scenarios run in this single lambda and share one chart part.
            WebTestRunner.RunTest(driver =>
            {
                //Pages
                PageInNewWindow pageInNewWindow = new PageInNewWindow(driver, "a62702b2-769a-11eb-9731-1c1b0d5450bd");
                // The page is opened by id in a new window, and the part is resolved after this
                // load wait.
                pageInNewWindow.WaitForPortalSpinner();

                //Parts
                string[] axisLabels = new[] { "Commuter", "Cruiser", "Sport", "Super" };
                // The chart filter tests use this same component id on this same page, so a
                // setting left unreset here would affect them.
                BarsChartPart barsChartPart = pageInNewWindow.GetComponentByID<BarsChartPart>("164d7f18-035a-49a3-831c-81a4b5598f23");

                //Test 1: Asserting 'Show Title' setting
                FrameworkUnitTestAssertion.Assert(!barsChartPart.BarChart.IsTitleDisplayed, "Fail: Title should not be displayed as 'Show Title' setting is false by default");
                // The title is turned on and then off, so the scenario ends at the chart's
                // default, where the title is hidden.
                barsChartPart.OpenChartConfiguration().SetShowTitle(true).Save();
                // Saving applies the layer right away; no page reload comes between this Save and
                // the check.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.IsTitleDisplayed, "Fail: Title should be displayed as 'Show Title' setting is set to true by Chart Configuration Layer");
                // Turning the title back off leaves the chart as it was found.
                barsChartPart.OpenChartConfiguration().SetShowTitle(false).Save();
                // The title is expected to be hidden once the default is saved again.
                FrameworkUnitTestAssertion.Assert(!barsChartPart.BarChart.IsTitleDisplayed, "Fail: Title should not be displayed as 'Show Title' setting is set to false by Chart Configuration Layer");

                //Test 2: Asserting 'Show Tool-tip' setting and reset
                barsChartPart.BarChart.HoverOnBarTrackerViaY_AxisLabel("Sport");
                // Tool tips are on by default, so a tool tip is expected after this hover.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.IsToolTipDisplayed(), "Fail: Tool-tip should be shown as it is ON by default");
                // Saving with tool tips off should make the next hover show no tool tip.
                barsChartPart.OpenChartConfiguration().SetShowToolTip(false).Save();
                // A fresh hover is needed after each Save, because the save re-renders the chart.
                barsChartPart.BarChart.HoverOnBarTrackerViaY_AxisLabel("Sport");
                // No tool tip is expected now that the setting is off.
                FrameworkUnitTestAssertion.Assert(!barsChartPart.BarChart.IsToolTipDisplayed(), "Fail: Tool-tip should not be shown as 'Show Tool-tip' setting set to false by Chart Configuration Layer");
                // Reset restores tool tips, and the next hover shows it.
                barsChartPart.OpenChartConfiguration().Reset();
                // The hover is repeated after Reset so the check reads the restored chart.
                barsChartPart.BarChart.HoverOnBarTrackerViaY_AxisLabel("Sport");
                // A tool tip is expected again after the reset.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.IsToolTipDisplayed(), "Fail: Tool-tip should be shown after Chart Configuration Layer reset");

                //Test 3: Asserting 'Max Label Length' setting
                barsChartPart.BarChart.AssertAxisLabels(axisLabels, true);
                // With a maximum length of 5, the eight-letter names become 2 letters, an ellipsis
                // and 3 letters ("Co…ter"). The five-letter names "Sport" and "Super" fit the
                // limit and stay whole.
                barsChartPart.OpenChartConfiguration().SetMaxLabelLength(5).Save();
                // The labels compared here follow the 5-character limit just saved.
                barsChartPart.BarChart.AssertAxisLabels(new[] { "Co…ter", "Cr…ser", "Sport", "Super" }, true);
                // With a limit of 6 the split becomes 2 letters, an ellipsis and 4 letters
                // ("Co…uter").
                barsChartPart.OpenChartConfiguration().SetMaxLabelLength(6).Save();
                // The labels compared here follow the 6-character limit.
                barsChartPart.BarChart.AssertAxisLabels(new[] { "Co…uter", "Cr…iser", "Sport", "Super" }, true);
                // Reset brings back the full names, which the next line checks.
                barsChartPart.OpenChartConfiguration().Reset();
                // After the reset the full names are expected again.
                barsChartPart.BarChart.AssertAxisLabels(axisLabels, true);

                //Test 4: Asserting axis 'Min/Max' value settings
                string[] defaultValueAxisLabels = new[] { "0", "10k", "20k", "30k", "40k" };
                // The default value axis runs from 0 to 40k in steps of 10k.
                barsChartPart.BarChart.AssertAxisLabels(defaultValueAxisLabels, false);
                // Fixing only the minimum at 20000 changes the step: 20k to 40k in steps of 5k.
                barsChartPart.OpenChartConfiguration().SetAxisMinimum(true, 20000).Save();
                // These are the expected labels with only the minimum fixed.
                barsChartPart.BarChart.AssertAxisLabels(new[] { "20k", "25k", "30k", "35k", "40k" }, false);
                // Fixing the maximum at 30000 as well gives the range 20k to 30k in steps of 2k,
                // which is six labels.
                barsChartPart.OpenChartConfiguration().SetAxisMaximum(true, 30000).Save();
                // These are the expected labels with both limits fixed.
                barsChartPart.BarChart.AssertAxisLabels(new[] { "20k", "22k", "24k", "26k", "28k", "30k" }, false);
                // Turning the minimum off again, with a null value, leaves only the maximum: 0 to
                // 30k in steps of 10k.
                barsChartPart.OpenChartConfiguration().SetAxisMinimum(false, null).Save();
                // These are the expected labels with only the maximum fixed.
                barsChartPart.BarChart.AssertAxisLabels(new[] { "0", "10k", "20k", "30k" }, false);
                // Turning the maximum off as well restores the default axis.
                barsChartPart.OpenChartConfiguration().SetAxisMaximum(false, null).Save();
                // With both limits off, the axis should be back at its default.
                barsChartPart.BarChart.AssertAxisLabels(defaultValueAxisLabels, false);
                // Reset is applied on top, and the axis is expected to stay at the default.
                barsChartPart.OpenChartConfiguration().Reset();
                // The default labels are expected after the reset.
                barsChartPart.BarChart.AssertAxisLabels(defaultValueAxisLabels, false);

                //Test 5: Asserting 'Show Element Labels' setting
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.HasBarLabels, "Fail: Bar labels should be shown as 'Show Element Labels' setting is by default True");
                // Element labels are on by default for this chart.
                barsChartPart.OpenChartConfiguration().SetShowElementLabels(false).Save();
                // Saving with element labels off must remove every bar label.
                FrameworkUnitTestAssertion.Assert(!barsChartPart.BarChart.HasBarLabels, "Fail: Bar labels should not be shown as 'Show Element Labels' setting is set to false");
                // The configuration is opened with element labels set off but closed with Reset,
                // and the check below expects the reset default, where labels show.
                barsChartPart.OpenChartConfiguration().SetShowElementLabels(false).Reset();
                // Bar labels are expected again after the reset.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.HasBarLabels, "Fail: Bar labels should be shown as after Chart Configuration Layer reset");

                //Test 6: Asserting chart types
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.IsChartTypeLoaded(ChartTypes.Bars), "Fail: Loaded chart type is expected to be Bars");
                // Picking a chart type and saving re-renders the same part as that type.
                barsChartPart.OpenChartConfiguration().PickChartType(ChartTypes.StackedBars).Save();
                // The stacked-bars type is expected to be loaded.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.IsChartTypeLoaded(ChartTypes.StackedBars), "Fail: Loaded chart type is expected to be Stacked Bars");
                // Saving Bars again returns to the default type.
                barsChartPart.OpenChartConfiguration().PickChartType(ChartTypes.Bars).Save();
                // The Bars type is expected once more.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.IsChartTypeLoaded(ChartTypes.Bars), "Fail: Loaded chart type is expected to be Bars");
                // Columns is tested after Bars, and Reset then has to undo it.
                barsChartPart.OpenChartConfiguration().PickChartType(ChartTypes.Columns).Save();
                // The Columns type is expected to be loaded.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.IsChartTypeLoaded(ChartTypes.Columns), "Fail: Loaded chart type is expected to be Columns");
                // Reset must bring the chart back to Bars.
                barsChartPart.OpenChartConfiguration().Reset();
                // The chart type is expected to be Bars again.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.IsChartTypeLoaded(ChartTypes.Bars), "Fail: Loaded chart type is expected to be Bars");

                //Test 7: Asserting 'Label Number Format' setting
                barsChartPart.BarChart.AssertBarLabels(new[] { "41k", "19k", "37k", "29k" }, "Fail: Bar labels not matching when Label Number Format set to 'Number'");
                // The Fixed format shows the full value with thousands separators: 40,899 instead
                // of 41k.
                barsChartPart.OpenChartConfiguration().SetLabelNumberFormat(ChartNumberFormats.Fixed, null).Save();
                // These are the expected bar labels with the Fixed format.
                barsChartPart.BarChart.AssertBarLabels(new[] { "40,899", "19,450", "37,300", "29,300" }, "Fail: Bar labels not matching when Label Number Format set to 'Fixed'");
                // The Currency format keeps the k-scaling and adds "$".
                barsChartPart.OpenChartConfiguration().SetLabelNumberFormat(ChartNumberFormats.Currency, null).Save();
                // These are the expected bar labels with the Currency format.
                barsChartPart.BarChart.AssertBarLabels(new[] { "$41k", "$19k", "$37k", "$29k" }, "Fail: Bar labels not matching when Label Number Format set to 'Currency'");
                // The Percent format multiplies by 100: 40,899 gives "4,089,900%" and 19,450 gives
                // "1,945,000%".
                barsChartPart.OpenChartConfiguration().SetLabelNumberFormat(ChartNumberFormats.Percent, null).Save();
                // These are the expected bar labels with the Percent format.
                barsChartPart.BarChart.AssertBarLabels(new[] { "4,089,900%", "1,945,000%", "3,730,000%", "2,930,000%" }, "Fail: Bar labels not matching when Label Number Format set to 'Percent'");
                // Reset returns the labels to the Number format, which is the same as the first
                // check.
                barsChartPart.OpenChartConfiguration().Reset();
                // The Number-format labels are expected after the reset.
                barsChartPart.BarChart.AssertBarLabels(new[] { "41k", "19k", "37k", "29k" }, "Fail: Bar labels not matching when Label Number Format RESET to 'Number'");

                //Test 8: Asserting 'Tool-tip Number Format' setting
                barsChartPart.BarChart.HoverOnBarTrackerViaY_AxisLabel("Sport");
                // The tool tip default shows the full value with separators, unlike the bar label
                // "19k" for the same bar.
                barsChartPart.BarChart.AssertTootipText("Sport: 19,450");
                // The tool tip format is set independently of the label format: Currency adds "$"
                // but keeps the full value.
                barsChartPart.OpenChartConfiguration().SetTootipNumberFormat(ChartNumberFormats.Currency, null).Save();
                // The tool tip is read again after hovering the re-rendered chart.
                barsChartPart.BarChart.HoverOnBarTrackerViaY_AxisLabel("Sport");
                // With the Currency format the tool tip gains "$" but keeps the full value.
                barsChartPart.BarChart.AssertTootipText("Sport: $19,450");
                // Percent multiplies by 100, so 19,450 becomes "1,945,000%".
                barsChartPart.OpenChartConfiguration().SetTootipNumberFormat(ChartNumberFormats.Percent, null).Save();
                // Each check needs its own hover after the Save.
                barsChartPart.BarChart.HoverOnBarTrackerViaY_AxisLabel("Sport");
                // This is the expected tool tip with the Percent format.
                barsChartPart.BarChart.AssertTootipText("Sport: 1,945,000%");
                // Reset must restore the plain full value.
                barsChartPart.OpenChartConfiguration().Reset();
                // The hover is repeated after Reset.
                barsChartPart.BarChart.HoverOnBarTrackerViaY_AxisLabel("Sport");
                // The default tool tip text is expected again.
                barsChartPart.BarChart.AssertTootipText("Sport: 19,450");

                //Test 9: Asserting 'Legend Position' setting
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.MatchLegendPosition(LegendPosition.Off), "Fail: Legends displayed even when legend position set to OFF");
                // Legends are off by default. Each position is then saved in turn and checked.
                barsChartPart.OpenChartConfiguration().SetLegendPosition(LegendPosition.North).Save();
                // The legend is expected at North.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.MatchLegendPosition(LegendPosition.North), "Fail: Legends are not displayed at North of a chart");
                // The legend is moved to South.
                barsChartPart.OpenChartConfiguration().SetLegendPosition(LegendPosition.South).Save();
                // The legend is expected at South.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.MatchLegendPosition(LegendPosition.South), "Fail: Legends are not displayed at South of a chart");
                // The legend is moved to West.
                barsChartPart.OpenChartConfiguration().SetLegendPosition(LegendPosition.West).Save();
                // The legend is expected at West.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.MatchLegendPosition(LegendPosition.West), "Fail: Legends are not displayed at West of a chart");
                // The legend is moved to East.
                barsChartPart.OpenChartConfiguration().SetLegendPosition(LegendPosition.East).Save();
                // The legend is expected at East.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.MatchLegendPosition(LegendPosition.East), "Fail: Legends are not displayed at East of a chart");
                // Reset must switch legends off again.
                barsChartPart.OpenChartConfiguration().Reset();
                // No legend is expected after the reset.
                FrameworkUnitTestAssertion.Assert(barsChartPart.BarChart.MatchLegendPosition(LegendPosition.Off), "Fail: Legends displayed even when legend position set to OFF");
            });
        }

        // Tests the base color palette in the configuration layer: adding colors, reordering them
        // and resetting them, checked through the colors of three bars.
        [Test]
        public void BaseColorsFromConfigurationLayerTest()
        {
            // Every step below runs inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                //Pages
                PageInNewWindow pageInNewWindow = new PageInNewWindow(driver, "a62702b2-769a-11eb-9731-1c1b0d5450bd");
                // The shared chart is looked up once the page has loaded.
                pageInNewWindow.WaitForPortalSpinner();

                //Parts
                BarsChartPart barsChartPart = pageInNewWindow.GetComponentByID<BarsChartPart>("164d7f18-035a-49a3-831c-81a4b5598f23");
                // These three hex values are the colors this test expects on the first three bars
                // before any base color is added.
                string originalFirstColor = "#4F62C4";
                string originalSecondColor = "#D63D28";
                string originalThiredColor = "#F16920";
                // The three new values are added in this order, so they become the first, second
                // and third base colors.
                string newColor = "#7030A0";
                string newSecondColor = "#00B050";
                string newThiredColor = "#6B6B6B";

                //Test 1: Asserting the default original sequence of color
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", originalFirstColor, "Fail: '41k' bar color is not matching");

                //Test 2: Asserting the addition of 2nd color
                ChartConfigurationLayer chartConfigurationLayer = barsChartPart.OpenChartConfiguration();
                // AddColor opens a picker dialog, which is bound by its title right after.
                chartConfigurationLayer.BaseColors.AddColor();
                // The dialog is found by its "Pick Color" title, and a new model is built for each
                // AddColor call.
                ColorPickerDialog colorPickerDialog = new ColorPickerDialog(pageInNewWindow, "Pick Color");
                // The hex value is entered before Pick confirms the choice.
                colorPickerDialog.PickColor(newColor);
                // Pick confirms the chosen color.
                colorPickerDialog.Pick();
                // The dialog must close before the configuration layer can be saved.
                FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");
                // The color takes effect only after the layer is saved.
                chartConfigurationLayer.Save();
                // A single base color takes the first bar. The bars after it fall back to the
                // default colors from the start: the second bar gets the default first color and
                // the third bar the default second color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", newColor, "Fail: '29k' bar color is not matching, after 1st base color");
                // The second bar is expected to have the default first color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("19k", originalFirstColor, "Fail: '19k' bar color is not matching, after 1st base color");
                // The third bar is expected to have the default second color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("37k", originalSecondColor, "Fail: '37k' bar color is not matching, after 1st base color");

                //Test 3: Asserting 3rd color addition
                chartConfigurationLayer = barsChartPart.OpenChartConfiguration();
                // Two more colors are added in one session of the layer and saved once, giving
                // three base colors in the order new, newSecond, newThird.
                chartConfigurationLayer.BaseColors.AddColor();
                // Each AddColor opens a new picker, so a new dialog model is built.
                colorPickerDialog = new ColorPickerDialog(pageInNewWindow, "Pick Color");
                // The second new color is entered.
                colorPickerDialog.PickColor(newSecondColor);
                // The second color is confirmed.
                colorPickerDialog.Pick();
                // The third color is added in the same session.
                chartConfigurationLayer.BaseColors.AddColor();
                // A new model is built for the third picker.
                colorPickerDialog = new ColorPickerDialog(pageInNewWindow, "Pick Color");
                // The third new color is entered.
                colorPickerDialog.PickColor(newThiredColor);
                // The third color is confirmed.
                colorPickerDialog.Pick();
                // Only the last dialog is checked for closing before the save.
                FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");
                // All three added colors are applied with a single save.
                chartConfigurationLayer.Save();
                // With three base colors, each of the three bars takes its own base color in
                // order.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", newColor, "Fail: '41k' bar color is not matching, after 3rd base color");
                // The second bar is expected to have the second base color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("19k", newSecondColor, "Fail: '19k' bar color is not matching, after 3rd base color");
                // The third bar is expected to have the third base color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("37k", newThiredColor, "Fail: '37k' bar color is not matching, after 3rd base color");

                //Test 4: Asserting the interchanging the color movement
                chartConfigurationLayer = barsChartPart.OpenChartConfiguration();
                // Moving the first color right swaps it with the second: the order becomes
                // newSecond, new, newThird.
                chartConfigurationLayer.BaseColors.SelectColor(newColor).ClickOnAction(ColorPaletteAction.Right);
                // The new order is applied on save.
                chartConfigurationLayer.Save();
                // The first bar now shows the second added color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", newSecondColor, "Fail: '41k' bar color is not matching, after interchanging base color");
                // The second bar now shows the first added color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("19k", newColor, "Fail: '19k' bar color is not matching, after interchanging base color");
                // The third bar keeps the third added color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("37k", newThiredColor, "Fail: '37k' bar color is not matching, after interchanging base color");
                // The layer is opened again for a second move.
                chartConfigurationLayer = barsChartPart.OpenChartConfiguration();
                // Moving the third color left swaps it with the one before it: the order becomes
                // newSecond, newThird, new.
                chartConfigurationLayer.BaseColors.SelectColor(newThiredColor).ClickOnAction(ColorPaletteAction.Left);
                // The new order is applied on save.
                chartConfigurationLayer.Save();
                // The first bar keeps the second added color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", newSecondColor, "Fail: '41k' bar color is not matching, after interchanging base color");
                // The second bar now shows the third added color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("19k", newThiredColor, "Fail: '19k' bar color is not matching, after interchanging base color");
                // The third bar now shows the first added color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("37k", newColor, "Fail: '37k' bar color is not matching, after interchanging base color");

                //Test 5: Asserting the reset
                barsChartPart.OpenChartConfiguration().Reset();
                // Reset removes all added base colors, so the three bars return to the three
                // default colors in order.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", originalFirstColor, "Fail: '41k' bar color is not matching after Reset");
                // The second bar is expected to have the default second color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("19k", originalSecondColor, "Fail: '19k' bar color is not matching after Reset");
                // The third bar is expected to have the default third color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("37k", originalThiredColor, "Fail: '37k' bar color is not matching after Reset");
            });
        }

        #endregion

        #region Chart Filter Layer

        // Tests the label section of the chart filter layer on the shared chart: hiding labels,
        // recoloring, renaming, removing overrides, grouping, multi-selection and adding rows.
        // Each change is checked on the rendered chart.
        [Test]
        public void ChartFilterLayerLabelTest()
        {
            // Every step below runs inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                //Pages
                PageInNewWindow pageInNewWindow = new PageInNewWindow(driver, "a62702b2-769a-11eb-9731-1c1b0d5450bd");
                // The shared chart is looked up once the page has loaded.
                pageInNewWindow.WaitForPortalSpinner();

                //Parts
                string[] axisLabels = new[] { "Commuter", "Cruiser", "Sport", "Super" };
                // The bars map to labels as follows: 41k is Super, 19k is Sport, 37k is Cruiser
                // and 29k is Commuter. The hide, recolor and tool tip steps in this file bear that
                // out.
                BarsChartPart barsChartPart = pageInNewWindow.GetComponentByID<BarsChartPart>("164d7f18-035a-49a3-831c-81a4b5598f23");
                // The default bar labels are checked first, so the later checks have a known
                // starting point.
                barsChartPart.BarChart.AssertBarLabels(new[] { "41k", "19k", "37k", "29k" }, "Fail: Default bar labels not matching");

                //Test 1: Asserting the application of filter "Label turn off in configuration layer
                ChartFilterLayer chartFilterLayer = barsChartPart.OpenChartFilter();
                // The filter lists the labels in axis order, which differs from the bar order
                // above.
                chartFilterLayer.LabelFilter.AssertLabels(axisLabels);
                // Toggling Cruiser hides its label in the filter.
                chartFilterLayer.LabelFilter.ToggleLabel("Cruiser");
                // The hidden label takes effect on save.
                chartFilterLayer.Save();
                // Hiding Cruiser removes its bar, 37k, and the other three keep their order.
                barsChartPart.BarChart.AssertBarLabels(new[] { "41k", "19k", "29k" }, "Fail: Bar labels do not match after turning off 'Cruiser' label");

                //Test 2: Asserting the filter reset mechanism
                barsChartPart.OpenChartFilter().Reset();
                // Reset must bring the hidden bar back.
                barsChartPart.BarChart.AssertBarLabels(new[] { "41k", "19k", "37k", "29k" }, "Fail: Default bar labels not matching after filter layer RESET");

                // These hex values are the bar colors that this test expects before any label
                // color is picked.
                string first_color = "#4F62C4";
                string third_color = "#F16920";
                string fourth_color = "#D63D28";
                string new_color = "#7030A0";
                string new_color_2 = "#00B050";
                // The Super bar starts with the first default color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", first_color, "Fail: '41k' bar Original color is not matching");
                // The Cruiser bar starts with this default color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("37k", third_color, "Fail: '37k' bar Original color is not matching");

                //Test 3: Asserting the application of filter "Label color change in configuration layer
                chartFilterLayer = barsChartPart.OpenChartFilter();
                // A color picked for one label replaces only that label's bar color.
                chartFilterLayer.LabelFilter.PickLabelColor("Super", new_color);
                // The label color applies on save.
                chartFilterLayer.Save();
                // The Super bar now shows the picked color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", new_color, "Fail: '41k' bar New color is not matching");
                // The Cruiser bar keeps its default color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("37k", third_color, "Fail: '37k' bar Original color is not matching");

                // The filter layer is opened again for a second label color.
                chartFilterLayer = barsChartPart.OpenChartFilter();
                // A second label color is added, while the first picked color is kept.
                chartFilterLayer.LabelFilter.PickLabelColor("Cruiser", new_color_2);
                // The second label color applies on save.
                chartFilterLayer.Save();
                // The first picked color is still on the Super bar.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", new_color, "Fail: '41k' bar New color is not matching");
                // The Cruiser bar now shows the second picked color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("37k", new_color_2, "Fail: '37k' bar New color is not matching");
                // A label with no picked color, Sport's 19k bar, keeps its default color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("19k", fourth_color, "Fail: '19k' bar Original color is not matching");

                //Test 4: Asserting the filter reset mechanism
                barsChartPart.OpenChartFilter().Reset();
                // Reset clears both picked colors.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", first_color, "Fail: '41k' bar Original color is not matching, After Filter layer reset");
                // The Cruiser bar is back at its default color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("37k", third_color, "Fail: '37k' bar Original color is not matching, After Filter layer reset");
                // The Sport bar still has its default color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("19k", fourth_color, "Fail: '19k' bar Original color is not matching, After Filter layer reset");
                // Reset also leaves the axis names at their defaults, which Test 5 relies on.
                barsChartPart.BarChart.AssertAxisLabels(axisLabels, true);

                //Test 5:  Asserting the application of filter "Label Name rename in configuration layer
                chartFilterLayer = barsChartPart.OpenChartFilter();
                // Renames are keyed by the current label name. Commuter is renamed in the same
                // session, right after Sport.
                chartFilterLayer.LabelFilter.RenameLabel("Sport", "Moto GP");
                // Commuter is renamed in the same filter session.
                chartFilterLayer.LabelFilter.RenameLabel("Commuter", "Standard");
                // Both renames are applied with one save.
                chartFilterLayer.Save();
                // The renamed labels keep their axis positions.
                barsChartPart.BarChart.AssertAxisLabels(new[] { "Standard", "Cruiser", "Moto GP", "Super" }, true);

                //Test 6: Asserting the application of filter "Label Name remove in configuration layer
                chartFilterLayer = barsChartPart.OpenChartFilter();
                // The row is addressed by its renamed text, "Standard".
                chartFilterLayer.LabelFilter.ClickOnLabelRowAction(ChartEntryRowActions.Remove, "Standard");
                // The removal is applied on save.
                chartFilterLayer.Save();
                // Removing the renamed row brings back its original name, "Commuter", while the
                // other rename, "Moto GP", stays. So remove drops that label's override.
                barsChartPart.BarChart.AssertAxisLabels(new[] { "Commuter", "Cruiser", "Moto GP", "Super" }, true);
                // Reset clears the remaining rename.
                barsChartPart.OpenChartFilter().Reset();
                // After the reset all four original names are expected on the axis.
                barsChartPart.BarChart.AssertAxisLabels(axisLabels, true);

                //Test 7:  Asserting the application of filter "Group Labels" in configuration layer with basic function Add and Remove
                chartFilterLayer = barsChartPart.OpenChartFilter();
                // Grouping three labels under "Common" merges them into one axis entry and leaves
                // "Super" on its own.
                chartFilterLayer.LabelFilter.GroupLabels(new[] { "Sport", "Cruiser", "Commuter" }, "Common");
                // The grouping is applied on save.
                chartFilterLayer.Save();
                // Only "Common" and "Super" are expected on the axis.
                barsChartPart.BarChart.AssertAxisLabels(new[] { "Common", "Super" }, true);

                // The grouping view is toggled on here to check which labels can be selected for
                // grouping.
                chartFilterLayer = barsChartPart.OpenChartFilter();
                // Opening the grouping view makes the selection check boxes available.
                chartFilterLayer.LabelFilter.ToggleGroupingView();
                // A group label cannot be grouped again, so its check box is expected to be
                // disabled.
                FrameworkUnitTestAssertion.Assert(chartFilterLayer.LabelFilter.IsCheckBoxDisabledForLabel("Common"), "Fail: 'Common' is group label it should not be selectable to be grouped again.");
                // A plain label is expected to keep its check box enabled.
                FrameworkUnitTestAssertion.Assert(!chartFilterLayer.LabelFilter.IsCheckBoxDisabledForLabel("Super"), "Fail: 'Super' is a individual label should be selectable to be grouped.");
                // The grouping view is closed again before the group is edited.
                chartFilterLayer.LabelFilter.ToggleGroupingView();
                // Taking one label out of the group returns it to the axis as its own entry.
                chartFilterLayer.LabelFilter.RemoveLabelFromGroup("Sport", "Common");
                // The change is applied on save.
                chartFilterLayer.Save();
                // Sport is expected back as its own entry next to "Common" and "Super".
                barsChartPart.BarChart.AssertAxisLabels(new[] { "Common", "Sport", "Super" }, true);
                // Reset must dissolve the group.
                barsChartPart.OpenChartFilter().Reset();
                // All four original labels are expected after the reset.
                barsChartPart.BarChart.AssertAxisLabels(axisLabels, true);

                #region Test 8:  Asserting the application of filter "Group Labels" in configuration layer with complex function (Select/deselect multi-selection)
                // The grouping view is expected to start closed in a new filter session.
                chartFilterLayer = barsChartPart.OpenChartFilter();
                // The grouping view is checked to be closed at the start.
                FrameworkUnitTestAssertion.Assert(chartFilterLayer.LabelFilter.IsGroupingViewOn(false), "Fail: Label grouping view should not be shown by default on chart filter layer");
                // Toggling opens the grouping view.
                chartFilterLayer.LabelFilter.ToggleGroupingView();
                // The grouping view is expected to be open now.
                FrameworkUnitTestAssertion.Assert(chartFilterLayer.LabelFilter.IsGroupingViewOn(), "Fail: Label grouping view should be shown after click on grouping");
                // Three labels are selected one by one with the flag false, and all three end up
                // selected.
                chartFilterLayer.LabelFilter.SelectLabelForGrouping("Super", false);
                // Cruiser is selected with the flag false.
                chartFilterLayer.LabelFilter.SelectLabelForGrouping("Cruiser", false);
                // Commuter is selected with the flag false.
                chartFilterLayer.LabelFilter.SelectLabelForGrouping("Commuter", false);
                // The expected selection is listed in axis order, not in click order.
                chartFilterLayer.LabelFilter.AssertSelectedLabels(new[] { "Commuter", "Cruiser", "Super" });

                // The same pair of labels is clicked with the flag true, and only Super remains
                // selected.
                chartFilterLayer.LabelFilter.SelectLabelForGrouping("Cruiser", true);
                // Commuter is clicked with the flag true.
                chartFilterLayer.LabelFilter.SelectLabelForGrouping("Commuter", true);
                chartFilterLayer.LabelFilter.AssertSelectedLabels(new[] { "Super" }); // only super was remaining outsider from 'Cruiser' and 'Commuter' label

                // Clicking the pair again with true brings both back into the selection.
                chartFilterLayer.LabelFilter.SelectLabelForGrouping("Cruiser", true);
                // Commuter is clicked again with the flag true.
                chartFilterLayer.LabelFilter.SelectLabelForGrouping("Commuter", true);
                chartFilterLayer.LabelFilter.AssertSelectedLabels(new[] { "Commuter", "Cruiser", "Super" }); // All were selected for the time being

                // After all three were selected, clicking the pair with false leaves only Super
                // selected, as the next check expects.
                chartFilterLayer.LabelFilter.SelectLabelForGrouping("Cruiser", false);
                // Commuter is clicked with the flag false.
                chartFilterLayer.LabelFilter.SelectLabelForGrouping("Commuter", false);
                chartFilterLayer.LabelFilter.AssertSelectedLabels(new[] { "Super" }); // only super was remaining outsider from 'Commuter' label

                // Closing the grouping view without grouping should discard the selection.
                chartFilterLayer.LabelFilter.ToggleGroupingView();
                // The grouping view is expected to be closed again.
                FrameworkUnitTestAssertion.Assert(chartFilterLayer.LabelFilter.IsGroupingViewOn(false), "Fail: Label grouping view should not be shown after canceling it");
                // Canceling the view must leave the label list unchanged.
                chartFilterLayer.LabelFilter.AssertLabels(axisLabels);
                #endregion

                #region Test 9: Asserting the functionality of adding a new label on chart layer filter

                // The added row goes after the existing labels.
                chartFilterLayer.LabelFilter.AddLabel("New Data");
                // The new row is expected last in the list.
                chartFilterLayer.LabelFilter.AssertLabels(new[] { "Commuter", "Cruiser", "Sport", "Super", "New Data" });
                // The row count checks the filter rows directly, not the labels on the chart.
                chartFilterLayer.LabelFilter.AssertLabelRowsCount(5);
                // Removing the added row brings the list back to the four labels.
                chartFilterLayer.LabelFilter.ClickOnLabelRowAction(ChartEntryRowActions.Remove, "New Data");
                // The original four labels are expected again.
                chartFilterLayer.LabelFilter.AssertLabels(axisLabels);
                // Four rows are expected after the removal.
                chartFilterLayer.LabelFilter.AssertLabelRowsCount(4);

                //Trying to add new emplty series value, it will never get added and remain same as row count '4'
                chartFilterLayer.LabelFilter.AddLabel(string.Empty);
                // An empty label must not add a row, so the count stays at 4.
                chartFilterLayer.LabelFilter.AssertLabelRowsCount(4);
                #endregion
            });
        }

        // Tests the series section of the chart filter layer on a two-series chart: hiding,
        // recoloring, renaming, reordering, removing overrides and adding rows.
        [Test]
        public void ChartFilterLayerSeriesTest()
        {
            // Every step below runs inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                //Pages
                PageInNewWindow pageInNewWindow = new PageInNewWindow(driver, "a62702b2-769a-11eb-9731-1c1b0d5450bd");
                // The page is loaded before any part is looked up.
                pageInNewWindow.WaitForPortalSpinner();

                //Parts
                BarsChartPart barsChartPart = pageInNewWindow.GetComponentByID<BarsChartPart>("164d7f18-035a-49a3-831c-81a4b5598f23");
                // These hex values are the series colors that this test expects before and after
                // picking.
                string first_color = "#4F62C4";
                string new_color_2 = "#7030A0";
                string new_color_3 = "#00B050";
                string third_color = "#D63D28";

                //Test 1: Asserting the application of filter "Series turn off in configuration layer
                barsChartPart = pageInNewWindow.GetComponentByID<BarsChartPart>("6d7a8548-26dc-445e-95d6-c3f60b5f2868");
                // The chart has two series: the first four bars are the sum series and the last
                // three are the average series.
                barsChartPart.BarChart.AssertBarLabels(new[] { "41k", "19k", "37k", "29k", "6.8k", "6.5k", "4.7k" }, "Fail: Multi Series chart bar labels not matching");
                // The filter layer is opened to read and change the series.
                ChartFilterLayer chartFilterLayer = barsChartPart.OpenChartFilter();
                // The series filter lists the series in their default order.
                chartFilterLayer.SeriesFilter.AssertLabels(new[] { "Sum(BikePrice)", "Average(BikePrice)" });
                // Toggling the average series hides it in the filter.
                chartFilterLayer.SeriesFilter.ToggleLabel("Average(BikePrice)");
                // The hidden series takes effect on save.
                chartFilterLayer.Save();
                // Hiding the average series removes its three bars.
                barsChartPart.BarChart.AssertBarLabels(new[] { "41k", "19k", "37k", "29k" }, "Fail: Multi Series chart bar labels not matching after turning off 'Average(BikePrice)' series");

                //Test 2: Asserting the filter reset mechanism
                barsChartPart.OpenChartFilter().Reset();
                // Reset must bring the hidden series back.
                barsChartPart.BarChart.AssertBarLabels(new[] { "41k", "19k", "37k", "29k", "6.8k", "6.5k", "4.7k" }, "Fail: Multi Series chart bar labels not matching, After Filter layer reset");
                // The sum series starts with its default color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", first_color, "Fail 'Sum(BikePrice)' series Original color not matching");
                // The average series starts with its default color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("6.8k", third_color, "Fail 'Average(BikePrice)' series Original color not matching");

                //Test 3: Asserting the application of filter "Series color change in configuration layer
                chartFilterLayer = barsChartPart.OpenChartFilter();
                // Both series colors are picked in one session.
                chartFilterLayer.SeriesFilter.PickLabelColor("Sum(BikePrice)", new_color_2);
                // The second series color is picked in the same session.
                chartFilterLayer.SeriesFilter.PickLabelColor("Average(BikePrice)", new_color_3);
                // Both colors are applied with one save.
                chartFilterLayer.Save();
                // The sum series now shows its picked color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", new_color_2, "Fail 'Sum(BikePrice)' series New color not matching");
                // The average series now shows its picked color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("6.8k", new_color_3, "Fail 'Average(BikePrice)' series New color not matching");

                //Test 4: Asserting the filter reset mechanism
                barsChartPart.OpenChartFilter().Reset();
                // Reset clears both picked series colors.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("41k", first_color, "Fail 'Sum(BikePrice)' series Original color not matching, After Filter layer reset");
                // The average series is back at its default color.
                barsChartPart.BarChart.AssertAppliedColorViabBarLabelText("6.8k", third_color, "Fail 'Average(BikePrice)' series Original color not matching, After Filter layer reset");

                //Test 5: Asserting the application of filter "Series name rename in configuration layer
                barsChartPart.BarChart.AssertLegends(new[] { "Sum(BikePrice)", "Average(BikePrice)" });
                // The series are renamed in one session.
                chartFilterLayer = barsChartPart.OpenChartFilter();
                // The sum series is renamed.
                chartFilterLayer.SeriesFilter.RenameLabel("Sum(BikePrice)", "Sum of Bike Price");
                // The average series is renamed.
                chartFilterLayer.SeriesFilter.RenameLabel("Average(BikePrice)", "Average of Bike Price");
                // Both renames apply on save.
                chartFilterLayer.Save();
                // The renames show up in the legend text.
                barsChartPart.BarChart.AssertLegends(new[] { "Sum of Bike Price", "Average of Bike Price" });

                //Test 6: Asserting the application of filter "Series Name move down in configuration layer
                barsChartPart.BarChart.AssertBarLabels(new[] { "41k", "19k", "37k", "29k", "6.8k", "6.5k", "4.7k" }, "Fail: Multi Series chart bar labels not matching");
                // Later steps address the series by their new names, because Test 5 was not reset.
                chartFilterLayer = barsChartPart.OpenChartFilter();
                // Moving the first series down swaps the two series.
                chartFilterLayer.SeriesFilter.ClickOnLabelRowAction(ChartEntryRowActions.MoveDown, "Sum of Bike Price");
                // The new order is applied on save.
                chartFilterLayer.Save();
                // The swap is checked in the legend.
                barsChartPart.BarChart.AssertLegends(new[] { "Average of Bike Price", "Sum of Bike Price" });
                // Moving a series changes both the legend order and the bar order: the average
                // bars now come first.
                barsChartPart.BarChart.AssertBarLabels(new[] { "6.8k", "6.5k", "4.7k", "41k", "19k", "37k", "29k" }, "Fail: Multi Series chart bar labels not matching");

                //Test 7: Asserting the application of filter "Series Name remove in configuration layer
                chartFilterLayer = barsChartPart.OpenChartFilter();
                // Removing the average series' row drops its rename override, not the series
                // itself.
                chartFilterLayer.SeriesFilter.ClickOnLabelRowAction(ChartEntryRowActions.Remove, "Average of Bike Price");
                // The series falls back to its original name but keeps the moved-down order, so it
                // is still listed first.
                chartFilterLayer.SeriesFilter.AssertLabels(new[] { "Average(BikePrice)", "Sum of Bike Price" });
                // The removal is applied on save.
                chartFilterLayer.Save();
                // The legend shows the original name first and the renamed sum series second.
                barsChartPart.BarChart.AssertLegends(new[] { "Average(BikePrice)", "Sum of Bike Price" });
                // Reset clears the rename and the reorder.
                barsChartPart.OpenChartFilter().Reset();
                // The legend is expected back in its default order and names.
                barsChartPart.BarChart.AssertLegends(new[] { "Sum(BikePrice)", "Average(BikePrice)" });
                // The bar order is expected back to the default as well.
                barsChartPart.BarChart.AssertBarLabels(new[] { "41k", "19k", "37k", "29k", "6.8k", "6.5k", "4.7k" }, "Fail: Multi Series chart bar labels not matching");

                //Test 8: Asserting the functionality of adding a new label on chart layer filter
                chartFilterLayer = barsChartPart.OpenChartFilter();
                // The filter is opened again to test adding rows.
                chartFilterLayer.SeriesFilter.AssertLabels(new[] { "Sum(BikePrice)", "Average(BikePrice)" });
                // The added series row goes after the existing ones.
                chartFilterLayer.SeriesFilter.AddLabel("New Data");
                // The new row is expected last in the list.
                chartFilterLayer.SeriesFilter.AssertLabels(new[] { "Sum(BikePrice)", "Average(BikePrice)", "New Data" });

                // The row count checks the filter rows directly.
                chartFilterLayer.SeriesFilter.AssertLabelRowsCount(3);
                // Removing the added row brings the list back to the two series.
                chartFilterLayer.SeriesFilter.ClickOnLabelRowAction(ChartEntryRowActions.Remove, "New Data");
                // The two original series are expected again.
                chartFilterLayer.SeriesFilter.AssertLabels(new[] { "Sum(BikePrice)", "Average(BikePrice)" });
                // Two rows are expected after the removal.
                chartFilterLayer.SeriesFilter.AssertLabelRowsCount(2);

                //Trying to add new emplty series value, it will never get added and remain same as row count '2'
                chartFilterLayer.SeriesFilter.AddLabel(string.Empty);
                // An empty series name must not add a row, so the count stays at 2.
                chartFilterLayer.SeriesFilter.AssertLabelRowsCount(2);

            });
        }  

        #endregion

        #region Personalized Chart Filter tests [ Scope: All Users vs This User only, Reset only own user's filter ]

        // Checks the scope of saved chart filters. A filter saved for "This User Only" is expected
        // only for the admin who saved it, while a filter saved for "All Users" is expected for a
        // second account too. A finally block removes the account and resets the filter.
        [Test]
        public void ChartFilterApplyForUserAndAllUsersTest()
        {
            // Every step below, including the cleanup, runs inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                // Create a designer account and prepare login options for it and for the admin
                Account chartDesignerAccount = AccountTestUtility.AddNewAccountInDesignerGroup("ChartDesigner", "chart@company.example", "admin");
                // These options let the test log in again as the new designer account.
                // IsClearSession is set so that the login switches from the admin's session to
                // this account.
                HomePageOptions user2HomePageOptions = new HomePageOptions()
                {
                    UserId = chartDesignerAccount.EmailAddress,
                    Password = "admin",
                    FolderId = BARS_CHART_PART_FOLDER_ID,
                    PageName = PERSONALIZATION_TEST_PAGE,
                    IsClearSession = true,
                };
                // These options let the test log back in as the admin, also with a cleared
                // session.
                HomePageOptions adminHomePageOptions = new HomePageOptions()
                {
                    UserId = "admin@company.example",
                    Password = "admin",
                    FolderId = BARS_CHART_PART_FOLDER_ID,
                    PageName = PERSONALIZATION_TEST_PAGE,
                    IsClearSession = true,
                };
                // The first page is opened without login options, and Step 1 treats that session
                // as the admin's.
                HomePage homePage = new HomePage(driver, BARS_CHART_PART_FOLDER_ID, PERSONALIZATION_TEST_PAGE);
                // The page is loaded before the chart is looked up.
                homePage.WaitForPortalSpinner();

                // Everything after the account exists runs under try, so the finally block deletes
                // the account and resets the filter even when an assertion fails.
                try
                {
                    // This component id is the same chart as in the layer tests, but here it is on
                    // the personalization page.
                    BarsChartPart chartPart = homePage.GetComponentByID<BarsChartPart>("164d7f18-035a-49a3-831c-81a4b5598f23");
                    string newColor = "#7030A0";
                    // This hex value is the color that this page's chart is expected to show on
                    // the Commuter bar, 29k, before filtering.
                    string originalColor = "#FCB540";
                    string[] expectedLabels = new[] { "Commuter", "Cruiser", "Sport", "Super" };
                    // These are the labels expected after Cruiser is hidden.
                    string[] filteredLabels = new[] { "Commuter", "Sport", "Super" };

                    // The chart's starting state is checked first, so later changes can be traced
                    // to this test.
                    chartPart.BarChart.AssertAxisLabels(expectedLabels, true);
                    // The Commuter bar is expected to start with its default color.
                    chartPart.BarChart.AssertAppliedColorViabBarLabelText("29k", originalColor, "Fail: '29k' bar Original color is not matching");

                    /* Step 1: Apply filter for this user only - In Chart Filter Layer: Turn-off 'Cruiser' label and change 'Commuter' label color to 'newColor', personalization scope = 'This User Only' */
                    ChartFilterLayer chartFilterLayer = chartPart.OpenChartFilter();
                    // Cruiser is hidden in the filter.
                    chartFilterLayer.LabelFilter.ToggleLabel("Cruiser");
                    // The Commuter label gets the new color.
                    chartFilterLayer.LabelFilter.PickLabelColor("Commuter", newColor);
                    // The scope is chosen before Save, so the filter is saved for the current user
                    // only.
                    chartFilterLayer.LabelFilter.SelectPersonalizationScope(PersonalizationUserScope.User);
                    // The filter is saved with the user-only scope.
                    chartFilterLayer.Save();

                    // Validate filter applied for the logged in admin
                    chartPart.BarChart.AssertAxisLabels(filteredLabels, true);
                    // The Commuter bar shows the new color for the admin.
                    chartPart.BarChart.AssertAppliedColorViabBarLabelText("29k", newColor, "Fail: '29k' bar New color is not matching");


                    /* Step 2: Login as user 2 and see that no changes are applied */
                    homePage = new HomePage(driver, user2HomePageOptions);
                    // The page is reopened under the second account, and parts are looked up again
                    // after this wait.
                    homePage.WaitForPortalSpinner();

                    // The chart object is fetched again from the new page model, because the old
                    // one came from the admin's page.
                    chartPart = homePage.GetComponentByID<BarsChartPart>("164d7f18-035a-49a3-831c-81a4b5598f23");

                    // A user-only filter must not reach another account, so the original labels
                    // are expected.
                    chartPart.BarChart.AssertAxisLabels(expectedLabels, true);
                    // The second account sees the default Commuter color.
                    chartPart.BarChart.AssertAppliedColorViabBarLabelText("29k", originalColor, "Fail: '29k' bar Original color is not matching");

                    // Login as admin and check the own filter is still applied
                    homePage = new HomePage(driver, adminHomePageOptions);
                    // The page is reopened as the admin.
                    homePage.WaitForPortalSpinner();
                    // The chart is fetched again from the admin's page.
                    chartPart = homePage.GetComponentByID<BarsChartPart>("164d7f18-035a-49a3-831c-81a4b5598f23");
                    // The admin still sees their own user-only filter after logging in again.
                    chartPart.BarChart.AssertAxisLabels(filteredLabels, true);
                    // The admin still sees the new Commuter color.
                    chartPart.BarChart.AssertAppliedColorViabBarLabelText("29k", newColor, "Fail: '29k' bar New color is not matching");

                    // Reset the filter and validate the original chart
                    chartPart.OpenChartFilter().Reset();
                    // The filter is reset before Step 3 so that the all-users filter is saved on a
                    // clean chart.
                    chartPart.BarChart.AssertAxisLabels(expectedLabels, true);
                    // The default Commuter color is expected after the reset.
                    chartPart.BarChart.AssertAppliedColorViabBarLabelText("29k", originalColor, "Fail: '29k' bar Original color is not matching");


                    /* Step 3: Apply filter for all users */
                    chartFilterLayer = chartPart.OpenChartFilter();
                    // The same filter changes are made as in Step 1.
                    chartFilterLayer.LabelFilter.ToggleLabel("Cruiser");
                    // The Commuter label gets the new color again.
                    chartFilterLayer.LabelFilter.PickLabelColor("Commuter", newColor);
                    // Only the scope differs from Step 1: this filter is saved for all users.
                    chartFilterLayer.LabelFilter.SelectPersonalizationScope(PersonalizationUserScope.AllUsers);
                    // The filter is saved with the all-users scope.
                    chartFilterLayer.Save();

                    // Validate chart filter applied as per new color and filtered label
                    chartPart.BarChart.AssertAxisLabels(filteredLabels, true);
                    // The Commuter bar shows the new color.
                    chartPart.BarChart.AssertAppliedColorViabBarLabelText("29k", newColor, "Fail: '29k' bar New color is not matching");

                    // Login as user 2 and check the filter is applied
                    homePage = new HomePage(driver, user2HomePageOptions);
                    // The page is reopened under the second account.
                    homePage.WaitForPortalSpinner();
                    // The chart is fetched again from that account's page.
                    chartPart = homePage.GetComponentByID<BarsChartPart>("164d7f18-035a-49a3-831c-81a4b5598f23");
                    // With the all-users scope, the second account also sees the filtered labels.
                    chartPart.BarChart.AssertAxisLabels(filteredLabels, true);
                    // The second account also sees the new Commuter color.
                    chartPart.BarChart.AssertAppliedColorViabBarLabelText("29k", newColor, "Fail: '29k' bar New color is not matching");

                    // Login as admin and check the filter is applied
                    homePage = new HomePage(driver, adminHomePageOptions);
                    // The page is reopened as the admin.
                    homePage.WaitForPortalSpinner();
                    // The chart is fetched again from the admin's page.
                    chartPart = homePage.GetComponentByID<BarsChartPart>("164d7f18-035a-49a3-831c-81a4b5598f23");
                    // The admin still sees the all-users filter.
                    chartPart.BarChart.AssertAxisLabels(filteredLabels, true);
                    // The admin still sees the new Commuter color.
                    chartPart.BarChart.AssertAppliedColorViabBarLabelText("29k", newColor, "Fail: '29k' bar New color is not matching");
                }
                finally
                {
                    // The designer account is deleted before the admin logs in again, whatever
                    // happened in the try block.
                    new ORM<Account>().Delete(chartDesignerAccount, true);

                    // The admin logs in again so that the reset below runs under the account that
                    // saved the filters in Steps 1 and 3.
                    homePage = new HomePage(driver, adminHomePageOptions);
                    // The reset below runs only after this page has loaded.
                    homePage.WaitForPortalSpinner();

                    // Reset the chart filter to leave a fresh page
                    homePage.GetComponentByID<BarsChartPart>("164d7f18-035a-49a3-831c-81a4b5598f23")
                        .OpenChartFilter()
                        .Reset();
                }
            });
        }

        #endregion
    }
}
