/*
 * Drives stacked-bar chart parts in a live browser through Selenium page models and checks their
 * rendering, drill-down, in-chart navigation, part properties and chart settings. Each test runs
 * inside WebTestRunner.RunTest, whose callback supplies the driver; the callback opens a HomePage
 * with a shared identifier and a per-test page name, waits for the portal spinner, then fetches
 * every chart part by its fixed component ID. The steps depend on order: element labels are
 * switched on through a chart's configuration dialog and saved, and the part's spinner must clear
 * before any label-based lookup. A drill-down dialog or action menu wrapper is built only after
 * the click that opens it, and every drill-down dialog is closed after its grid checks. Failures
 * surface through FrameworkUnitTestAssertion.Assert or the page models' own Assert helpers,
 * carrying the message strings given.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Holds three browser tests, filed under the three category labels given; each builds its own
    /// HomePage inside its own RunTest call, and all three pass the same identifier string with a
    /// different page name.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    public class StackedBarsChartPartTest : BaseUnitTest
    {
        /// <summary>
        /// Works through three stacked-bar charts in sequence. The matrix-mode and sub-totals
        /// charts are checked for labels and drilled into. The multi-series chart is checked for
        /// stacking and colours, navigated into its 'False' group through the action menu, drilled
        /// again and then brought back. The drillReportDialog and actionMenu variables are reused
        /// across sections and rebuilt after each click that opens the UI they wrap.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // All browser work happens inside this callback, which supplies the driver that
            // HomePage and ContextMenu are built from.
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, "40860644-8f9e-11ea-ab69-0c9d9266b5e4", "BasicTestPage");
                // The wait, bounded by 10 seconds, comes before the component lookups so they do
                // not start while the portal spinner is still up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Each part is typed as StackedBarsChartPart, which exposes the BarChart view, the
                // configuration dialog and the spinner wait used below.
                var stackedBarsChartWithMatrixMode = homePage.GetComponentByID<StackedBarsChartPart>("7fe37fe3-7a98-436f-902b-0698cf0a2cc1");
                var stackedBarsChartWithSubTotalsMode = homePage.GetComponentByID<StackedBarsChartPart>("18be2a9e-4d1c-4121-8bc6-a6a1cf343fc2");
                var stackedBarsChartWithMultipleSeries = homePage.GetComponentByID<StackedBarsChartPart>("4789daf3-2a43-45cb-a843-a952790f4ea0");

                // Tests stackedBarsChartWithMatrixMode and drilldown
                stackedBarsChartWithMatrixMode.BarChart.AsssertAxisLabelCount(8, "Fail: Not getting expected axis label count on stackedBarsChartWithMatrixMode.", 10);
                // Switches on element labels and saves, because the bar-label checks and
                // label-based clicks that follow look bars up by that label text.
                stackedBarsChartWithMatrixMode.OpenChartConfiguration().SetShowElementLabels(true).Save();
                // Waiting for the part's spinner after the save keeps the label reads from running
                // while the chart is still reloading.
                stackedBarsChartWithMatrixMode.WaitUntilSpinnerGone();

                // The expected element labels are given as an ordered array: 2, 1, 2.
                stackedBarsChartWithMatrixMode.BarChart.AssertBarLabels(new string[] { "2", "1", "2" }, "Fail: Not getting correct bar labels on stackedBarsChartWithMatrixMode");

                // Bar trackers are found by their Y-axis label text. The third check passes 0 and
                // 2, the two axis values the 'Wednesday 2' bar must lie between.
                FrameworkUnitTestAssertion.Assert(stackedBarsChartWithMatrixMode.BarChart.HasBarTrackerViaOnY_Axis("Tuesday 2"), $"Fail: Bar tracker is not displayed at 'Tuesday 2' Y_Axis label on stackedBarsChartWithMatrixMode report viewer.");
                // 'Saturday 1' must carry element label '1'; this same tracker is clicked next to
                // open the drill-down.
                FrameworkUnitTestAssertion.Assert(stackedBarsChartWithMatrixMode.BarChart.Y_AxisHasCorrectBarLabel("Saturday 1", "1", 0), $"Fail: Bar tracker of 'Saturday 1' Y_Axis label does not has correct label on stackedBarsChartWithMatrixMode report viewer.");
                FrameworkUnitTestAssertion.Assert(stackedBarsChartWithMatrixMode.BarChart.IsBarTrackerViaY_LabelDisplayedBetweenCorrectAxis("Wednesday 2", "0", "2"), $"Fail: Bar tracker of 'Wednesday 2' Y_Axis label does not displayed between correct axis on stackedBarsChartWithMatrixMode report viewer.");

                // On this matrix-mode chart the click opens the drill-down dialog directly, unlike
                // the sub-totals and multi-series charts below, where the same kind of click first
                // shows an action menu.
                stackedBarsChartWithMatrixMode.BarChart.ClickOnBarTrackerViaY_AxisLabel("Saturday 1");
                // The wrapper is created only after the click, once the dialog it models has been
                // opened.
                var drillReportDialog = new DrillReportDialog(homePage);
                // The grid assertions below read GridView, so the viewer is switched to grid mode
                // first; IsViewLoaded is then checked before any row or column is read.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");

                // Group headers are listed outer first, 'Is Married' then 'Height', both narrowed
                // to the clicked bar's 6.20 height; Min and Max are equal because the group holds
                // a single height value.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "False [Is Married] Min(height): 6.20,Max(height): 6.20", "6.200000000 [Height] Min(height): 6.20,Max(height): 6.20" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker of matrix mode.");
                // Expects the single value 22 under 'Age' for the drilled rows.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new string[] { "22" },"Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on bar tracker of matrix mode.",5,false);
                // Closing the dialog before the next section leaves the page clear for the
                // sub-totals chart's interactions.
                drillReportDialog.Close();

                // Tests stackedBarsChartWithSubTotalsMode and drilldown
                stackedBarsChartWithSubTotalsMode.BarChart.AsssertAxisLabelCount(9, "Fail: Not getting expected axis label count on stackedBarsChartWithSubTotalsMode.", 10);
                // Same label switch and spinner wait as the matrix chart, required before the
                // label-based checks below.
                stackedBarsChartWithSubTotalsMode.OpenChartConfiguration().SetShowElementLabels(true).Save();
                stackedBarsChartWithSubTotalsMode.WaitUntilSpinnerGone();

                // The axis label 'False 6.2' ends with the same 6.2 that its bar must carry as its
                // element label.
                FrameworkUnitTestAssertion.Assert(stackedBarsChartWithSubTotalsMode.BarChart.Y_AxisHasCorrectBarLabel("False 6.2", "6.2", 0), $"Fail: Bar tracker of 'False 6.2' Y_Axis label does not has correct label on stackedBarsChartWithSubTotalsMode report viewer.");
                // This lookup finds the bar by element label 5.8, not by axis label, and expects
                // it between axis values 5 and 6, consistent with 5 < 5.8 < 6.
                FrameworkUnitTestAssertion.Assert(stackedBarsChartWithSubTotalsMode.BarChart.BarIsBeteenCorrectRange("5.8", "5", "6", 0), $"Fail: Bar tracker of 'True 5.8' Y_Axis label does not displayed between correct axis on stackedBarsChartWithSubTotalsMode report viewer.");

                // Clicking by element label text only works because element labels were enabled
                // above.
                stackedBarsChartWithSubTotalsMode.BarChart.ClickOnBarTrackerViaLabelText("6.2", 0);
                // Here the click opens an action menu instead of a dialog, so a ContextMenu
                // wrapper is built from the driver after the click.
                var actionMenu = new ContextMenu(driver);
                // The menu must be visible before its actions are searched; 'Browse False' matches
                // the 'False' group named in the clicked bar's axis label.
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on bar tracker on stackedBarsChartWithSubTotalsMode whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Browse False",5), "Fail: 'Browse False' action is not present on action menu when clicked on bar tracker on stackedBarsChartWithSubTotalsMode whose report has multiple grouping.");
                // Choosing 'Browse False' opens the drill dialog; the spinner wait lets it load
                // before a new DrillReportDialog wraps it, replacing the wrapper of the dialog
                // already closed.
                actionMenu.ClickOnAction("Browse False");
                actionMenu.WaitUntilSpinnerGone();
                drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");

                // Expects Mia, Ben and Sam under 'First Name' for the browsed 'False' group.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Mia", "Ben", "Sam" }, "Fail: Not getting expected values under 'First Name' column on report drill down dialog which is opened after clicking on bar tracker of report sub totals mode.", 5, false);
                drillReportDialog.Close();

                // Tests stackedBarsChartWithMultipleSeries and drilldown
                int barTrackerCount = stackedBarsChartWithMultipleSeries.BarChart.TotalCountOfBarTrackers;
                // The count of 6 trackers is taken before element labels are turned on for this
                // chart.
                FrameworkUnitTestAssertion.Assert(barTrackerCount == 6, $"Fail: Not getting expected numbers of bar trackers on stackedBarsChartWithMultipleSeries, expected '6' but getting '{barTrackerCount}'.");

                stackedBarsChartWithMultipleSeries.OpenChartConfiguration().SetShowElementLabels(true).Save();
                stackedBarsChartWithMultipleSeries.WaitUntilSpinnerGone();

                // Tests chart with stacked bars
                stackedBarsChartWithMultipleSeries.BarChart.AssertStackedBars("False 3", 3);
                // Both the 'False 3' and 'True 2' axis groups are expected to stack 3 bars.
                stackedBarsChartWithMultipleSeries.BarChart.AssertStackedBars("True 2", 3);
                // Each series keeps its own colour: the bars labelled 5.1, 2 and 5.8 are expected
                // in three different rgb values.
                stackedBarsChartWithMultipleSeries.BarChart.AssertAppliedColorViabBarLabelText("5.1", "rgb(255, 255, 204)", "Fail: Given color is not applied on bar tracker with text 7.1 on chartWithLabelAsValue.", 0);
                stackedBarsChartWithMultipleSeries.BarChart.AssertAppliedColorViabBarLabelText("2", "rgb(255, 191, 191)", "Fail: Given color is not applied on bar tracker with text 2 on chartWithLabelAsValue.", 0);
                stackedBarsChartWithMultipleSeries.BarChart.AssertAppliedColorViabBarLabelText("5.8", "rgb(188, 255, 219)", "Fail: Given color is not applied on bar tracker with text 12.899999999999999 on chartWithLabelAsValue.", 0);

                // The 6.2 bar here opens an action menu whose 'Go To False' entry navigates inside
                // the chart instead of opening a dialog, as the Go Back button and path checks
                // below confirm.
                stackedBarsChartWithMultipleSeries.BarChart.ClickOnBarTrackerViaLabelText("6.2", 0);
                // A fresh ContextMenu wrapper is built for the menu this click opens; the earlier
                // one belonged to the sub-totals chart.
                actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker on stackedBarsChartWithMultipleSeries whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Go To False", 5), "Fail: 'Go To False' action is not present on action menu when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                actionMenu.ClickOnAction("Go To False");
                // The chart reloads after navigation, so the spinner wait comes before checking
                // the view, the Go Back button and the 'False' path.
                actionMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(stackedBarsChartWithMultipleSeries.BarChart.IsViewLoaded(), "Fail: Bars Chart view is not loaded after clicking on 'Go To False' action.");
                FrameworkUnitTestAssertion.Assert(stackedBarsChartWithMultipleSeries.GoBackButtonDisplayed, "Fail: Go BAck button is not displayed on stackedBars chart view after clicking on 'Go To False' action.");
                stackedBarsChartWithMultipleSeries.AssertGoneToPath("False");
                // Inside the 'False' group six labels are expected, the sequence 6.2, 6, 5.5
                // appearing twice.
                stackedBarsChartWithMultipleSeries.BarChart.AssertBarLabels(new string[] { "6.2", "6", "5.5", "6.2", "6", "5.5" }, "Fail: Not getting correct bar tracker label on stackedBars chart view after clicking on 'Go To False' action.");
                // Within the 'False' path the 5.5 bar opens the drill dialog straight away, so no
                // action menu is created here.
                stackedBarsChartWithMultipleSeries.BarChart.ClickOnBarTrackerViaLabelText("5.5", 0);
                drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");

                // Headers follow the same outer 'Is Married', inner 'Height' pattern as the matrix
                // drill, now for height 5.50, and only Mia is expected in that group.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "False [Is Married] Min(height): 5.50,Max(height): 5.50", "5.500000000 [Height] Min(height): 5.50,Max(height): 5.50" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker.");
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Mia" }, "Fail: Not getting expected values under 'First Name' column on report drill down dialog which is opened after clicking on bar tracker.",5,false);
                drillReportDialog.Close();

                // GoBack leaves the 'False' path; the following wait is issued through the
                // actionMenu wrapper still in scope, and the bar view must load again before the
                // test ends.
                stackedBarsChartWithMultipleSeries.GoBack();
                actionMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(stackedBarsChartWithMultipleSeries.BarChart.IsViewLoaded(), "Fail: Bars Chart view is not loaded after navigating back to charts from 'Go To False' action .");
            });
        }

        /// <summary>
        /// Checks configured part properties on seven chart parts: part type, help text,
        /// visibility, enabled state, title, title-bar size and hiding, and CSS on the title and
        /// chart container. Unlike the other two tests it opens no configuration dialog and clicks
        /// nothing.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, "40860644-8f9e-11ea-ab69-0c9d9266b5e4", "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Seven parts are fetched by fixed component IDs; the assertions below pair each
                // with the property value it should show.
                var stackedBarsChartPartAsBaseContent = homePage.GetComponentByID<StackedBarsChartPart>("91978b65-462c-492c-abb9-6a655aa57058");
                var stackedBarsChartPartAsContainer = homePage.GetComponentByID<StackedBarsChartPart>("04f920fc-fee9-4ff0-9f00-cd8fe1811ce7");
                var stackedBarsChartPartInitiallyHidden = homePage.GetComponentByID<StackedBarsChartPart>("ba39a85c-fa2d-4c22-b129-4eea032b1bb7");
                var stackedBarsChartPartInitiallyDisable = homePage.GetComponentByID<StackedBarsChartPart>("0f8ce41d-451c-4e26-a033-8403d8b8eeab");
                var stackedBarsChartPartWithChromolessType = homePage.GetComponentByID<StackedBarsChartPart>("440279c6-073b-4f19-9768-bb6cde22a65b");
                var stackedBarsChartPartWithHiddenTitleBar = homePage.GetComponentByID<StackedBarsChartPart>("e102e99d-2c86-4540-bc56-e7965a2983ad");
                var stackedBarsChartPartWithCSSStyle = homePage.GetComponentByID<StackedBarsChartPart>("ae482447-a53b-4edb-a934-3f6d1fef57c7");

                // Part type is asserted on four parts only; 'Child' is checked on the initially
                // disabled part, whose title is also checked further down.
                FrameworkUnitTestAssertion.Assert(stackedBarsChartPartAsBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for stackedBarsChartPartAsBaseContent");
                FrameworkUnitTestAssertion.Assert(stackedBarsChartPartAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for stackedBarsChartPartAsContainer");
                FrameworkUnitTestAssertion.Assert(stackedBarsChartPartInitiallyDisable.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for stackedBarsChartPartInitiallyDisable");
                FrameworkUnitTestAssertion.Assert(stackedBarsChartPartWithChromolessType.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for stackedBarsChartPartWithChromolessType");

                // The help text is compared with the shared WebTestConstants.HelpMessage constant,
                // and both values go into the failure text.
                FrameworkUnitTestAssertion.Assert(stackedBarsChartPartAsBaseContent.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched on stackedBarsChartPartAsBaseContent. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + stackedBarsChartPartAsBaseContent.HelpMessage + "'");
                // Visibility and enabled state are each tested with one part set each way, so a
                // property ignored in either direction fails one of the pair.
                FrameworkUnitTestAssertion.Assert(stackedBarsChartPartAsBaseContent.IsVisible, "Fail: stackedBarsChartPartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!stackedBarsChartPartInitiallyHidden.IsVisible, "Fail: stackedBarsChartPartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");
                FrameworkUnitTestAssertion.Assert(stackedBarsChartPartAsContainer.IsEnable, "Fail: stackedBarsChartPartAsContainer is not enable, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!stackedBarsChartPartInitiallyDisable.IsEnable, "Fail: stackedBarsChartPartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");
                FrameworkUnitTestAssertion.Assert(stackedBarsChartPartInitiallyDisable.Header.Title == "Stacked Bars Chart As Child Type and initially Disabled", "Fail: Title of stackedBarsChartPartInitiallyDisable is not matching to expected title, expected 'Stacked Bars Chart As Child Type and initially Disabled' and actual is '" + stackedBarsChartPartInitiallyDisable.Header.Title + "'. ");

                // Title-bar size is checked twice per part, once by the IsTitleBarSmall flag and
                // once through AssertTitleBarStyle with Small or Large.
                FrameworkUnitTestAssertion.Assert(stackedBarsChartPartAsBaseContent.Header.IsTitleBarSmall, "Fail: stackedBarsChartPartAsBaseContent does not obey 'Use Small TitleBar' property as true");
                stackedBarsChartPartAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                FrameworkUnitTestAssertion.Assert(!stackedBarsChartPartAsContainer.Header.IsTitleBarSmall, "Fail: stackedBarsChartPartAsContainer does not obey 'Use Small TitleBar' property as false");
                stackedBarsChartPartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);
                // Hide TitleBar is likewise checked both ways: shown on the disabled part, hidden
                // on the part set up for it.
                FrameworkUnitTestAssertion.Assert(!stackedBarsChartPartInitiallyDisable.Header.IsTitleBarHidden, "Fail: TitleBar on stackedBarsChartPartInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");
                FrameworkUnitTestAssertion.Assert(stackedBarsChartPartWithHiddenTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on stackedBarsChartPartWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");

                // The style settings are read back one CSS property at a time, with expected
                // values given as rgba strings for colours and px for widths and sizes.
                stackedBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected color is not applied on title of stackedBarsChartPartWithCSSStyle");
                stackedBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("font-size", "15px", "Fail: Expected font-size is not applied on title of stackedBarsChartPartWithCSSStyle");
                stackedBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("font-family", "chiller", "Fail: Expected font-family is not applied on title of stackedBarsChartPartWithCSSStyle");
                stackedBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("border-width", "2px", "Fail: Expected border-width is not applied on title of stackedBarsChartPartWithCSSStyle");
                stackedBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("border-style", "solid", "Fail: Expected border-style is not applied on title of stackedBarsChartPartWithCSSStyle");
                stackedBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on title of stackedBarsChartPartWithCSSStyle");
                stackedBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on title of stackedBarsChartPartWithCSSStyle");
                // The chart container is checked separately from the title, with its own
                // border-color and background-color values.
                stackedBarsChartPartWithCSSStyle.BarChart.AssertChartContainerStyle("border-width", "2px", "Fail: Expected border-width is not applied on chart container of stackedBarsChartPartWithCSSStyle");
                stackedBarsChartPartWithCSSStyle.BarChart.AssertChartContainerStyle("border-style", "solid", "Fail: Expected border-style is not applied on chart container of stackedBarsChartPartWithCSSStyle");
                stackedBarsChartPartWithCSSStyle.BarChart.AssertChartContainerStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on chart container of stackedBarsChartPartWithCSSStyle");
                stackedBarsChartPartWithCSSStyle.BarChart.AssertChartContainerStyle("background-color", "rgba(192, 192, 192, 1)", "Fail: Expected background-color is not applied on chart container of stackedBarsChartPartWithCSSStyle");
            });
        }

        /// <summary>
        /// Checks chart settings on four parts: label mode (name, none, value, name and value),
        /// Show Title, title text, Show Data button, step, min and max axis values, maximum label
        /// length with its tooltip, and default colour. Only the label-as-name part has element
        /// labels switched on, and that comes first because its final colour check finds a bar by
        /// element label '2'.
        /// </summary>
        [Test]
        public void ChartSettingsTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, "40860644-8f9e-11ea-ab69-0c9d9266b5e4", "ChartSettingsTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                var stackedBarsCharWithLabelAsName = homePage.GetComponentByID<StackedBarsChartPart>("d0179d4a-3734-4a38-a648-9aff16954886");
                var stackedBarsCharWithLabelAsNone = homePage.GetComponentByID<StackedBarsChartPart>("8cccfcdf-92c9-437c-b0ad-e2460e50b08b");
                var stackedBarsCharWithLabelAsValue = homePage.GetComponentByID<StackedBarsChartPart>("160463c1-b25f-4627-94d1-2ecf6b0786c1");
                var stackedBarsCharWithLabelAsNameAndValue = homePage.GetComponentByID<StackedBarsChartPart>("e00a670f-41b7-4609-9154-39ca8f1b9a04");

                // Enables element labels on the label-as-name chart alone and waits for it to
                // reload.
                stackedBarsCharWithLabelAsName.OpenChartConfiguration().SetShowElementLabels(true).Save();
                stackedBarsCharWithLabelAsName.WaitUntilSpinnerGone();

                // Tests label property
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsName.BarChart.HasAxisLabel("Sam", 10), "Fail: 'Sam' axis label is not displayed on stackedBarsCharWithLabelAsName.");
                stackedBarsCharWithLabelAsNone.BarChart.AsssertAxisLabelCount(7, "Fail: Not getting expected axis label count on stackedBarsCharWithLabelAsNone", 10);
                // Label modes compared: name shows 'Sam', value shows '6.2', and name and value
                // shows 'True 5.1', a group name followed by its value.
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsValue.BarChart.HasAxisLabel("6.2", 10), "Fail: '6.2' axis label is not displayed on stackedBarsCharWithLabelAsValue.");
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsNameAndValue.BarChart.HasAxisLabel("True 5.1", 10), "Fail: 'True 5.1' axis label is not displayed on stackedBarsCharWithLabelAsNameAndValue.");

                // Tests show title property
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsNone.BarChart.IsTitleDisplayed, "Fail: Title is not displayed on stackedBarsCharWithLabelAsNone when passed value as true to its 'Show Title' property.");
                // Show Title is tested both ways on two different parts.
                FrameworkUnitTestAssertion.Assert(!stackedBarsCharWithLabelAsNameAndValue.BarChart.IsTitleDisplayed, "Fail: Title is displayed on stackedBarsCharWithLabelAsNone when passed value as false to its 'Show Title' property.");

                // Tests title property
                string chartTitle = stackedBarsCharWithLabelAsValue.BarChart.Title;
                // The expected title spells out this part's step value 1.5 and min value 0.5,
                // which the step checks below depend on.
                string expectedTitle = "Label as Value || Show Title || Step Value 1.5 || Min Value 0.5";
                FrameworkUnitTestAssertion.Assert(chartTitle == expectedTitle, "Fail: Given title is not displayed on stackedBarsCharWithLabelAsValue, expected '" + expectedTitle + "' but getting '" + chartTitle + "'.");

                // Tests show data button property
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsName.BarChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is not displayed on stackedBarsCharWithLabelAsName when passed value as true to its 'Show data button' property.");
                // Show Data opens the same drill dialog used for bar clicks; its grid is expected
                // grouped by name with summed age.
                stackedBarsCharWithLabelAsName.BarChart.ClickOnShowDataButton();
                var drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Alex Sum(age): 30", "Ben Sum(age): 57" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");
                drillReportDialog.Close();
                // Checked after the dialog is closed; the name-and-value part has the button
                // turned off.
                FrameworkUnitTestAssertion.Assert(!stackedBarsCharWithLabelAsNameAndValue.BarChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is displayed on stackedBarsCharWithLabelAsNameAndValue when passed value as false to its 'Show data button' property.");

                // Tests step value property
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsValue.BarChart.HasAxisLabel("0.5", 10), "Fail: '0.5' axis label is not displayed on stackedBarsCharWithLabelAsValue, when step value is set to 0.5");
                // With min 0.5 and step 1.5 the ticks run 0.5, 2, 3.5, 5, 6.5: the labels expected
                // present (0.5, 3.5, 5) sit on that sequence, while 0 and 6 fall off it and must
                // be absent. Absence checks pass 2 as the last argument where presence checks pass
                // 10.
                FrameworkUnitTestAssertion.Assert(!stackedBarsCharWithLabelAsValue.BarChart.HasAxisLabel("0", 2), "Fail: '0' axis label is displayed on stackedBarsCharWithLabelAsValue, when step value is set to 0.5");
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsValue.BarChart.HasAxisLabel("3.5", 10), "Fail: '3.5' axis label is not displayed on stackedBarsCharWithLabelAsValue, when step value is set to 0.5");
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsValue.BarChart.HasAxisLabel("5", 10), "Fail: '6.5' axis label is not displayed on stackedBarsCharWithLabelAsValue, when step value is set to 0.5");
                FrameworkUnitTestAssertion.Assert(!stackedBarsCharWithLabelAsValue.BarChart.HasAxisLabel("6", 2), "Fail: '6' axis label is displayed on stackedBarsCharWithLabelAsValue, when step value is set to 0.5");

                // Tests min value property
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsNone.BarChart.HasAxisLabel("5.2", 10), "Fail: '5.2' axis label is not displayed on stackedBarsCharWithLabelAsNone, when Min value is set to 5.2");
                // Min 5.2: 5.2 and 5.4 appear, while 5.1, below the minimum, must not.
                FrameworkUnitTestAssertion.Assert(!stackedBarsCharWithLabelAsNone.BarChart.HasAxisLabel("5.1", 2), "Fail: '5.1' axis label is displayed on stackedBarsCharWithLabelAsNone, when Min value is set to 5.2");
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsNone.BarChart.HasAxisLabel("5.4", 10), "Fail: '5.4' axis label is not displayed on stackedBarsCharWithLabelAsNone, when Min value is set to 5.2");

                // Tests max value property
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsNameAndValue.BarChart.HasAxisLabel("6", 10), "Fail: '6' axis label is not displayed on stackedBarsCharWithLabelAsNameAndValue, when Max value is set to 6");
                // Max 6: 5 and 6 appear, while 6.1, above the maximum, must not.
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsNameAndValue.BarChart.HasAxisLabel("5", 10), "Fail: '5' axis label is not displayed on stackedBarsCharWithLabelAsNameAndValue, when Max value is set to 6");
                FrameworkUnitTestAssertion.Assert(!stackedBarsCharWithLabelAsNameAndValue.BarChart.HasAxisLabel("6.1", 2), "Fail: '6.1' axis label is displayed on stackedBarsCharWithLabelAsNameAndValue, when Max value is set to 6");

                // Tests maximum label length property
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsNameAndValue.BarChart.HasAxisLabel("F…se 5.5", 10),"Fail: 'F…se 5.5' axis label is not displayed on stackedBarsCharWithLabelAsNameAndValue, when maximum label length is set to 4");
                // With maximum label length 4, 'False' (5 characters) becomes 'F…se', keeping 'F'
                // and 'se' around an ellipsis for 4 characters in all, while 'True' (exactly 4)
                // stays whole; the value after the space is kept in both.
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsNameAndValue.BarChart.HasAxisLabel("True 5.1", 10), "Fail: 'True 5.1' axis label is not displayed on stackedBarsCharWithLabelAsNameAndValue, when maximum label length is set to 4");
                // Hovering over the truncated tracker is how the full name is recovered: the
                // tooltip must read 'False: 5.5'.
                stackedBarsCharWithLabelAsNameAndValue.BarChart.HoverOnBarTrackerViaY_AxisLabel("F…se 5.5");
                FrameworkUnitTestAssertion.Assert(stackedBarsCharWithLabelAsNameAndValue.BarChart.IsToolTipDisplayed(), "Fail: Tool tip is not displayed after hover on bar tracker when maximum label length is set to 4");
                string toolTipText = stackedBarsCharWithLabelAsNameAndValue.BarChart.ToolTipText;
                FrameworkUnitTestAssertion.Assert(toolTipText == "False: 5.5", "Fail: Not getting expected text on tool tip when hovered on bar tracker of 'F…se 5.5' Y_label axis, expected 'False' but getting '" + toolTipText + "'");

                // No colour is configured on this part, so its bar labelled '2' must show
                // BaseChartsView.DEFAULT_COLOR_3; the bar can be found by that label only because
                // element labels were enabled at the start.
                stackedBarsCharWithLabelAsName.BarChart.AssertAppliedColorViabBarLabelText("2", BaseChartsView.DEFAULT_COLOR_3, "Fail: Default color is not applied to the bar chart area of stackedBarsCharWithLabelAsName when no color is given.", 0);
            });
        }
    }
}
