/*
 * Runs three browser tests against a report page that hosts several mixed bars chart parts, each
 * found by a fixed component id. Each test runs inside WebTestRunner.RunTest, which hands its
 * lambda a Selenium driver. The page is built from that driver, and the portal spinner must be
 * gone before any part is looked up. BasicTest follows drill paths: clicking a bar tracker opens
 * either a DrillReportDialog or a ContextMenu, and each dialog is switched to grid view, checked
 * and closed before the next chart is used. BasicPropertyTest covers part type, visibility,
 * enablement, title bar and CSS styling. ChartSettingsTest covers label modes, title, axis range,
 * tooltip and default colour.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Files the fixture under three category names for the framework's test grouping, while
    /// NUnit's TestFixture attribute makes the class discoverable as a test container.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    [TestFixture]
    public class MixedBarsChartPartTest : BaseUnitTest
    {

        /// <summary>
        /// Checks one chart in each of three modes (matrix, sub totals, multiple series) and walks
        /// each drill path. The steps share one page and one driver, so their order matters: a
        /// dialog left open or a spinner still running would block clicks on the charts that
        /// follow.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest supplies the driver; every page object below is built from it, so none of
            // them may outlive the lambda.
            WebTestRunner.RunTest((driver) =>
            {
                // The first argument is the same id in all three tests, so one page definition is
                // reused; only the second argument selects the test page.
                HomePage homePage = new HomePage(driver, "b5209cdc-8f6a-11ea-ab68-0c9d9266b5e4", "BasicTestPage");
                // Waits up to ten seconds for the portal spinner, so the chart components exist in
                // the DOM before GetComponentByID looks them up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Each part is found by its component id on the page, so these ids must match the
                // parts configured on BasicTestPage or the lookup fails before any assertion runs.
                MixedBarsChartPart mixedBarsChartWithMatrixMode = homePage.GetComponentByID<MixedBarsChartPart>("1c040243-e91f-4ccb-b7f9-d55d025e972d");
                MixedBarsChartPart mixedBarsChartWithSubTotalsMode = homePage.GetComponentByID<MixedBarsChartPart>("02b6f228-1412-4ada-9890-d6bab9749e3e");
                MixedBarsChartPart mixedBarsChartWithMultipleSeries = homePage.GetComponentByID<MixedBarsChartPart>("73139fef-d1a0-4887-9aba-47c83e7c6956");

                // HasAxisLabel returns a bool, so it is wrapped in
                // FrameworkUnitTestAssertion.Assert to give a readable failure message; the
                // Assert* helpers used below raise their failures themselves.
                FrameworkUnitTestAssertion.Assert(mixedBarsChartWithMatrixMode.ColumnChart.HasAxisLabel("All Dimension 1", 10), "Fail: 'All Dimension 1' axis label is not displayed on mixedBarsChartWithMatrixMode.");

                mixedBarsChartWithMatrixMode.ColumnChart.AsssertAxisLabelCount(15, "Fail: Not getting expected axis label count on mixedBarsChartWithMatrixMode.");

                // Expected bar labels are listed in chart order; the second entry, "2", is the
                // value the 'All Dimension 2' tracker is checked for below.
                mixedBarsChartWithMatrixMode.ColumnChart.AssertBarLabels(new string[] { "1", "2", "1", "1" }, "Fail: Not getting correct bar labels on mixedBarsChartWithMatrixMode");

                FrameworkUnitTestAssertion.Assert(mixedBarsChartWithMatrixMode.ColumnChart.HasBarTrackerViaOnY_Axis("All Dimension 2"), "Fail: Bar tracker is not displayed at 'All Dimension 2' Y_Axis label on mixedBarsChartWithMatrixMode report viewer.");
                
                // The tracker on 'All Dimension 2' must carry label "2", matching the second entry
                // of the bar label list above; the last argument is 0.
                FrameworkUnitTestAssertion.Assert(mixedBarsChartWithMatrixMode.ColumnChart.Y_AxisHasCorrectBarLabel("All Dimension 2","2", 0), "Fail: Bar tracker of 'All Dimension 2' Y_Axis label does not has correct label on mixedBarsChartWithMatrixMode report viewer.");

                // Tick arguments "0", "2", "2" tie the tracker for the value 2 to its place on the
                // axis ticks, as the failure message states.
                FrameworkUnitTestAssertion.Assert(mixedBarsChartWithMatrixMode.ColumnChart.HasColumnsTrackerViaY_AxisTicks("0","2","2"), "Fail: Bar tracker of 'All Dimension 2' Y_Axis label does not displayed between correct axis on mixedBarsChartWithMatrixMode report viewer.");

                // Clicking the tracker on the matrix chart is expected to open a drill dialog
                // straight away, not an action menu, so a DrillReportDialog is built next.
                mixedBarsChartWithMatrixMode.ColumnChart.ClickOnBarTrackerViaY_AxisLabel("All Dimension 2");

                // The dialog object is created after the click so that it binds to the dialog the
                // click just opened.
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage);
                // The grid view must be selected before GridView is queried; the header and column
                // checks below read grid rows only.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");

                // Expected group headers for the 'All Dimension 2' drill: the False group reports
                // Median(age) 26, which lies midway between its two age subgroups, 25 and 27.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "False [Is Married] Median(age): 26,Median(height): 6", "25 [Age] Median(age): 25,Median(height): 6", "27 [Age] Median(age): 27,Median(height): 6" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker of matrix mode.");

                // Checks the Height column values at index 1 of the drilled rows; values are
                // compared as the grid shows them, with nine decimal places.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height",1,new string[] { "5.500000000", "6.000000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on bar tracker of matrix mode.");

                // Closing the dialog is required before the next chart is used; the same variable
                // is reassigned to a new dialog later.
                drillReportDialog.Close();

                // Checks the sub totals chart, which is expected to show the same 15 axis labels
                // as the matrix chart.
                mixedBarsChartWithSubTotalsMode.ColumnChart.AsssertAxisLabelCount(15, "Fail: Not getting expected axis label count on mixedBarsChartWithSubTotalsMode.");
                
                // In sub totals mode the axis label joins group and value, so the 'False 6'
                // tracker carries label "6".
                FrameworkUnitTestAssertion.Assert(mixedBarsChartWithSubTotalsMode.ColumnChart.Y_AxisHasCorrectBarLabel("False 6", "6", 0), "Fail: Bar tracker of 'False 6' Y_Axis label does not has correct label on mixedBarsChartWithSubTotalsMode report viewer.");

                FrameworkUnitTestAssertion.Assert(mixedBarsChartWithSubTotalsMode.ColumnChart.HasColumnsTrackerViaY_AxisTicks("0", "6", "6"), "Fail: Bar tracker of 'False 6' Y_Axis label does not displayed between correct axis on mixedBarsChartWithSubTotalsMode report viewer.");

                // The "5.45" label matches the median of the two True heights asserted below: (5.1
                // + 5.8) / 2 = 5.45. The second argument is 0.
                mixedBarsChartWithSubTotalsMode.ColumnChart.ClickOnBarTrackerViaLabelText("5.45",0);

                // On this chart a tracker click opens an action menu rather than a dialog, so a
                // ContextMenu is wrapped around the same driver.
                ContextMenu contextMenu = new ContextMenu(driver);

                // Waits up to five seconds for the menu before its actions are looked up.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on bar tracker on mixedBarsChartWithSubTotalsMode whose report has multiple grouping.");

                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Browse True", 5), "Fail: 'Browse True' action is not present on action menu when clicked on bar tracker on mixedBarsChartWithSubTotalsMode whose report has multiple grouping.");

                // Selecting the action starts the drill; WaitUntilSpinnerGone must finish before
                // the dialog is built, or the dialog lookup could run before it has opened.
                contextMenu.ClickOnAction("Browse True");

                contextMenu.WaitUntilSpinnerGone();

                // A fresh DrillReportDialog is built for the dialog this action opened, replacing
                // the one closed earlier.
                drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");

                // The True group has a single age subgroup, 30, so only two header rows are
                // expected, and both report Median(age) 30.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "True [Is Married] Median(age): 30,Median(height): 5", "30 [Age] Median(age): 30,Median(height): 5" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker of report sub totals mode.");
                                
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height",1,new string[] { "5.100000000", "5.800000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on bar tracker of report sub totals mode.");
                
                // Closes this dialog before the multiple series chart is used.
                drillReportDialog.Close();

                // The count is read once into a local so that the assertion and its message report
                // the same value.
                int totalNumberOfBarTrackers = mixedBarsChartWithMultipleSeries.ColumnChart.TotalCountOfBarTrackers;

                FrameworkUnitTestAssertion.Assert(totalNumberOfBarTrackers == 4, $"Fail: Not getting expected numbers of bar trackers on mixedBarsChartWithMultipleSeries, expected '4' but getting '{totalNumberOfBarTrackers}'.");

                // Clicking the "25" tracker on the multiple series chart opens an action menu, so
                // the menu object is rebuilt for it.
                mixedBarsChartWithMultipleSeries.ColumnChart.ClickOnBarTrackerViaLabelText("25",0);

                contextMenu = new ContextMenu(driver);

                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker on mixedBarsChartWithMultipleSeries whose report has multiple grouping.");

                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Go To False", 5), "Fail: 'Go To False' action is not present on action menu when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");

                // 'Go To False' navigates inside the chart part instead of opening a dialog, so
                // the checks that follow target the same chart part.
                contextMenu.ClickOnAction("Go To False");

                // Waits for the navigation spinner before the chart view and breadcrumb are
                // inspected.
                contextMenu.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(mixedBarsChartWithMultipleSeries.ColumnChart.IsViewLoaded(), "Fail: Bars Chart view is not loaded after clicking on 'Go To False' action.");

                // After a Go To action the part must show its go-back button, which GoBack uses
                // later to return to the top level.
                FrameworkUnitTestAssertion.Assert(mixedBarsChartWithMultipleSeries.GoBackButtonDisplayed, "Fail: Breadcrumb is not displayed on mixedBars chart view after clicking on 'Go To False' action.");

                // Confirms that the navigation path now ends at "False".
                mixedBarsChartWithMultipleSeries.AssertGoneToPath("False");

                // After the Go To step the chart shows the False rows alone: ages 22, 25 and 27,
                // followed by the heights 6.2, 5.5 and 6.
                mixedBarsChartWithMultipleSeries.ColumnChart.AssertBarLabels(new string[] {"22","25","27", "6.2", "5.5", "6" }, "Fail: Not getting correct bar tracker label on mixedBars chart view after clicking on 'Go To False' action.");

                // At this level a tracker click opens a drill dialog directly rather than an
                // action menu.
                mixedBarsChartWithMultipleSeries.ColumnChart.ClickOnBarTrackerViaLabelText("22",0);

                drillReportDialog = new DrillReportDialog(homePage);

                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");

                // Drilling the 22 bar gives a single age subgroup, so the group headers show
                // Median(age) 22 at both levels.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "False [Is Married] Median(age): 22,Median(height): 6", "22 [Age] Median(age): 22,Median(height): 6" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker.");

                // Checks column index 0 under 'First Name' and expects one row, so the 22 subgroup
                // holds a single record.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name",0,new string[] { "Jorvik" }, "Fail: Not getting expected values under 'First Name' column on report drill down dialog which is opened after clicking on bar tracker.");

                drillReportDialog.Close();

                // GoBack returns from the 'False' path to the top-level chart; the dialog must
                // already be closed for this click to reach the part.
                mixedBarsChartWithMultipleSeries.GoBack();

                // The existing ContextMenu object is reused only to wait for the spinner after
                // navigating back, before the view check runs.
                contextMenu.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(mixedBarsChartWithMultipleSeries.ColumnChart.IsViewLoaded(), "Fail: Bars Chart view is not loaded after navigating back to charts from 'Go To False' action .");
            });
        }

        /// <summary>
        /// Checks part-level settings on seven parts, one per setting, covering part type,
        /// visibility, enablement, title, title bar size and visibility, and CSS styling of the
        /// chart title and container.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Same page id as the other tests, but the BasicPropertyTestPage layout holds the
                // seven parts looked up below.
                HomePage homePage = new HomePage(driver, "b5209cdc-8f6a-11ea-ab68-0c9d9266b5e4", "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                MixedBarsChartPart mixedBarsChartPartAsBaseContent = homePage.GetComponentByID<MixedBarsChartPart>("14a79af4-77b1-4a8d-a2c2-597b42c12eee");
                MixedBarsChartPart mixedBarsChartPartAsContainer = homePage.GetComponentByID<MixedBarsChartPart>("66bb37bc-d494-4860-94c7-a91032b5873d");
                // The initially hidden part is still found by id; only its IsVisible flag is
                // checked, because a hidden part cannot be clicked.
                MixedBarsChartPart mixedBarsChartPartInitiallyHidden = homePage.GetComponentByID<MixedBarsChartPart>("77aef5fa-b7fd-43e9-af89-79833c457982");
                MixedBarsChartPart mixedBarsChartPartInitiallyDisable = homePage.GetComponentByID<MixedBarsChartPart>("242abace-4137-4967-bdc7-a14477d3634c");
                MixedBarsChartPart mixedBarsChartPartWithChromolessType = homePage.GetComponentByID<MixedBarsChartPart>("deb68fdb-9142-4982-9cec-edd15c022322");
                MixedBarsChartPart mixedBarsChartPartWithHiddenTitleBar = homePage.GetComponentByID<MixedBarsChartPart>("127f7d08-3ac9-49e9-8639-72cceda8f7bf");
                MixedBarsChartPart mixedBarsChartPartWithCSSStyle = homePage.GetComponentByID<MixedBarsChartPart>("6ee09c9a-7e32-414d-b95e-11c602e98784");

                // Each of the four part types is tested on a different part: BaseContent,
                // Container, Child and Chromeless.
                FrameworkUnitTestAssertion.Assert(mixedBarsChartPartAsBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for mixedBarsChartPartAsBaseContent");

                FrameworkUnitTestAssertion.Assert(mixedBarsChartPartAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for mixedBarsChartPartAsContainer");

                // The initially disabled part also serves as the Child type case, as its expected
                // title confirms.
                FrameworkUnitTestAssertion.Assert(mixedBarsChartPartInitiallyDisable.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for mixedBarsChartPartInitiallyDisable");

                FrameworkUnitTestAssertion.Assert(mixedBarsChartPartWithChromolessType.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for mixedBarsChartPartWithChromolessType");

                // The help message must equal the shared WebTestConstants.HelpMessage; both values
                // go into the failure text to make a mismatch easy to read.
                FrameworkUnitTestAssertion.Assert(mixedBarsChartPartAsBaseContent.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on mixedBarsChartPartAsBaseContent. Expected '{WebTestConstants.HelpMessage}' and actual is '{mixedBarsChartPartAsBaseContent.HelpMessage}'");

                FrameworkUnitTestAssertion.Assert(mixedBarsChartPartAsBaseContent.IsVisible, "Fail: mixedBarsChartPartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");

                // Negated check: a part whose 'Initially Visible' setting is false must report
                // IsVisible as false.
                FrameworkUnitTestAssertion.Assert(!mixedBarsChartPartInitiallyHidden.IsVisible, "Fail: mixedBarsChartPartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                FrameworkUnitTestAssertion.Assert(mixedBarsChartPartAsContainer.IsEnable, "Fail: mixedBarsChartPartAsContainer is not enable, even after making its 'Initially Enable' property as true.");

                // Negated check: the part set to start disabled must report IsEnable as false.
                FrameworkUnitTestAssertion.Assert(!mixedBarsChartPartInitiallyDisable.IsEnable, "Fail: mixedBarsChartPartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                FrameworkUnitTestAssertion.Assert(mixedBarsChartPartInitiallyDisable.Header.Title == "Mixed Bars Chart As Child Type and initially Disabled", $"Fail: Title of mixedBarsChartPartInitiallyDisable is not matching to expected title, expected 'Mixed Bars Chart As Child Type and initially Disabled' and actual is '{mixedBarsChartPartInitiallyDisable.Header.Title}'. ");

                // The bool check and AssertTitleBarStyle below check the same small title bar in
                // two ways: the first is a flag, the second asserts the style directly.
                FrameworkUnitTestAssertion.Assert(mixedBarsChartPartAsBaseContent.Header.IsTitleBarSmall, "Fail: mixedBarsChartPartAsBaseContent does not obey 'Use Small TitleBar' property as true");

                mixedBarsChartPartAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);

                FrameworkUnitTestAssertion.Assert(!mixedBarsChartPartAsContainer.Header.IsTitleBarSmall, "Fail: mixedBarsChartPartAsContainer does not obey 'Use Small TitleBar' property as false");

                // The Container part uses the large title bar, the opposite of the BaseContent
                // case above.
                mixedBarsChartPartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);
                
                // The disabled part keeps its title bar; hiding it is tested only on the part set
                // up with a hidden title bar.
                FrameworkUnitTestAssertion.Assert(!mixedBarsChartPartInitiallyDisable.Header.IsTitleBarHidden, "Fail: TitleBar on mixedBarsChartPartInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");

                FrameworkUnitTestAssertion.Assert(mixedBarsChartPartWithHiddenTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on mixedBarsChartPartWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");
                
                // CSS values are compared as strings, so colours must be written in the rgba form
                // listed here, not as names or hex codes.
                mixedBarsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected color is not applied on title of mixedBarsChartPartWithCSSStyle");

                mixedBarsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("font-size", "15px", "Fail: Expected font-size is not applied on title of mixedBarsChartPartWithCSSStyle");

                mixedBarsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("font-family", "chiller", "Fail: Expected font-family is not applied on title of mixedBarsChartPartWithCSSStyle");

                mixedBarsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("border-width", "2px", "Fail: Expected border-width is not applied on title of mixedBarsChartPartWithCSSStyle");

                mixedBarsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("border-style", "solid", "Fail: Expected border-style is not applied on title of mixedBarsChartPartWithCSSStyle");

                // Border colours are expected with a 255 alpha component and background colours
                // with 1; each string must match exactly as written.
                mixedBarsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on title of mixedBarsChartPartWithCSSStyle");

                mixedBarsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on title of mixedBarsChartPartWithCSSStyle");

                // Container styles are checked apart from title styles: the container has its own
                // border and background values.
                mixedBarsChartPartWithCSSStyle.ColumnChart.AssertChartContainerStyle("border-width", "2px", "Fail: Expected border-width is not applied on chart container of mixedBarsChartPartWithCSSStyle");

                mixedBarsChartPartWithCSSStyle.ColumnChart.AssertChartContainerStyle("border-style", "solid", "Fail: Expected border-style is not applied on chart container of mixedBarsChartPartWithCSSStyle");

                mixedBarsChartPartWithCSSStyle.ColumnChart.AssertChartContainerStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on chart container of mixedBarsChartPartWithCSSStyle");

                mixedBarsChartPartWithCSSStyle.ColumnChart.AssertChartContainerStyle("background-color", "rgba(192, 192, 192, 1)", "Fail: Expected background-color is not applied on chart container of mixedBarsChartPartWithCSSStyle");
            });
        }

        /// <summary>
        /// Checks chart settings on four parts, one per label mode (name, none, value, name and
        /// value), plus title display, Show Data button, axis min, max and step, tooltip text and
        /// default bar colour.
        /// </summary>
        [Test]
        public void ChartSettingsTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "b5209cdc-8f6a-11ea-ab68-0c9d9266b5e4", "ChartSettingsTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                MixedBarsChartPart mixedBarsCharWithLabelAsName = homePage.GetComponentByID<MixedBarsChartPart>("22332ba6-baae-472b-8207-4d50ce9adb95");
                MixedBarsChartPart mixedBarsCharWithLabelAsNone = homePage.GetComponentByID<MixedBarsChartPart>("7bf8d6f2-447f-4a86-8eea-da36de650e8a");
                MixedBarsChartPart mixedBarsCharWithLabelAsValue = homePage.GetComponentByID<MixedBarsChartPart>("40446234-a902-4091-b517-efd011bfd409");
                MixedBarsChartPart mixedBarsCharWithLabelAsNameAndValue = homePage.GetComponentByID<MixedBarsChartPart>("7545a94e-b0d3-415f-b7dc-6303ae54d07d");

                // In name mode the axis shows group names; in value mode it shows numbers such as
                // "3"; in name and value mode it shows both, as in "False 6".
                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsName.ColumnChart.HasAxisLabel("Bramel", 10), "Fail: 'Bramel' axis label is not displayed on mixedBarsCharWithLabelAsName.");

                // The no-label chart has 11 axis labels, fewer than the 15 on the BasicTest
                // charts.
                mixedBarsCharWithLabelAsNone.ColumnChart.AsssertAxisLabelCount(11,"Fail: Not getting expected axis label count on mixedBarsCharWithLabelAsNone.");

                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsValue.ColumnChart.HasAxisLabel("3", 10), "Fail: '3' axis label is not displayed on mixedBarsCharWithLabelAsValue.");

                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsNameAndValue.ColumnChart.HasAxisLabel("False 6", 10), "Fail: 'False 6' axis label is not displayed on mixedBarsCharWithLabelAsNameAndValue.");

                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsNone.ColumnChart.IsTitleDisplayed, "Fail: Title is not displayed on mixedBarsCharWithLabelAsNone when passed value as true to its 'Show Title' property.");

                FrameworkUnitTestAssertion.Assert(!mixedBarsCharWithLabelAsNameAndValue.ColumnChart.IsTitleDisplayed, "Fail: Title is displayed on mixedBarsCharWithLabelAsNone when passed value as false to its 'Show Title' property.");

                // The title is read into a local so that the comparison and the failure message
                // use the same text; the expected title records this part's step, min and max
                // settings.
                var title = mixedBarsCharWithLabelAsValue.ColumnChart.Title;
                var expectedTitle = "Label as Value || Show Title || Step Value 0.4 || Min Value 0.4 || Max Value 3";

                FrameworkUnitTestAssertion.Assert(title == expectedTitle, $"Fail: Given title is not displayed on mixedBarsCharWithLabelAsValue, expected '{expectedTitle}' but getting '{title}'.");

                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsName.ColumnChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is not displayed on mixedBarsCharWithLabelAsName when passed value as true to its 'Show data button' property.");

                FrameworkUnitTestAssertion.Assert(!mixedBarsCharWithLabelAsNameAndValue.ColumnChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is displayed on mixedBarsCharWithLabelAsNameAndValue when passed value as false to its 'Show data button' property.");

                // The Show Data button opens a drill dialog with the chart's data; only the
                // name-mode chart has the button, as the checks above assert.
                mixedBarsCharWithLabelAsName.ColumnChart.ClickOnShowDataButton();

                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");

                // In name mode the grouping headers carry Sum(age) totals, not the medians seen in
                // BasicTest.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Bramel Sum(age): 30", "Corvin Sum(age): 57" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");

                drillReportDialog.Close();

                // With min 0.4, step 0.4 and max 3, the labels run 0.4, 0.8, 1.2 ... 2.8; the next
                // step, 3.2, passes the max, and 0.5 is not a multiple of the step, so both must
                // be absent.
                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsValue.ColumnChart.HasAxisLabel("0.4", 10), "Fail: '0.4' axis label is not displayed on mixedBarsCharWithLabelAsValue, when step value is set to 0.4");
                
                // Positive label checks pass 10 as the second argument and negative checks pass 2;
                // the negative checks expect a false result.
                FrameworkUnitTestAssertion.Assert(!mixedBarsCharWithLabelAsValue.ColumnChart.HasAxisLabel("0.5", 2), "Fail: '0.5' axis label is displayed on mixedBarsCharWithLabelAsValue, when step value is set to 0.4");

                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsValue.ColumnChart.HasAxisLabel("1.2", 10), "Fail: '1.2' axis label is not displayed on mixedBarsCharWithLabelAsValue, when step value is set to 0.4");

                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsValue.ColumnChart.HasAxisLabel("2.8", 10), "Fail: '2.8 axis label is not displayed on mixedBarsCharWithLabelAsValue, when step value is set to 0.4");

                FrameworkUnitTestAssertion.Assert(!mixedBarsCharWithLabelAsValue.ColumnChart.HasAxisLabel("3.2", 2), "Fail: '3.2' axis label is displayed on mixedBarsCharWithLabelAsValue, when step value is set to 0.4 and max value is 3");

                // Min 5.5 on the no-label chart moves the axis start, so 5.5 and 5.8 must appear
                // while 5 and 0, both below the minimum, must not.
                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsNone.ColumnChart.HasAxisLabel("5.5", 10), "Fail: '5.5' axis label is not displayed on mixedBarsCharWithLabelAsNone, when Min value is set to 5.5");

                FrameworkUnitTestAssertion.Assert(!mixedBarsCharWithLabelAsNone.ColumnChart.HasAxisLabel("5", 2), "Fail: '5' axis label is displayed on mixedBarsCharWithLabelAsNone, when Min value is set to 5.5");

                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsNone.ColumnChart.HasAxisLabel("5.8", 10), "Fail: '5.8' axis label is not displayed on mixedBarsCharWithLabelAsNone, when Min value is set to 5.5");

                FrameworkUnitTestAssertion.Assert(!mixedBarsCharWithLabelAsNone.ColumnChart.HasAxisLabel("0", 2), "Fail: '0' axis label is displayed on mixedBarsCharWithLabelAsNone, when Min value is set to 5.5");

                // Max 7 on the name and value chart makes 6 and 7 appear and keeps 8 off the axis.
                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsNameAndValue.ColumnChart.HasAxisLabel("7", 10), "Fail: '7' axis label is not displayed on mixedBarsCharWithLabelAsNameAndValue, when Max value is set to 7");

                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsNameAndValue.ColumnChart.HasAxisLabel("6", 10), "Fail: '6' axis label is not displayed on mixedBarsCharWithLabelAsNameAndValue, when Max value is set to 7");

                FrameworkUnitTestAssertion.Assert(!mixedBarsCharWithLabelAsNameAndValue.ColumnChart.HasAxisLabel("8", 2), "Fail: '8' axis label is displayed on mixedBarsCharWithLabelAsNameAndValue, when Max value is set to 7");

                // Both combined labels, 'True 5.45' and 'False 6', must still appear with the
                // maximum label length set to 7.
                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsNameAndValue.ColumnChart.HasAxisLabel("True 5.45", 10), "Fail: 'True 5.45' axis label is not displayed on mixedBarsCharWithLabelAsNameAndValue, when maximum label length is set to 7");

                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsNameAndValue.ColumnChart.HasAxisLabel("False 6", 10), "Fail: 'False 6' axis label is not displayed on mixedBarsCharWithLabelAsNameAndValue, when maximum label length is set to 7");

                // Hovering the tracker shows the tooltip; its text is read only after
                // IsToolTipDisplayed confirms that it is there.
                mixedBarsCharWithLabelAsNameAndValue.ColumnChart.HoverOnBarTrackerViaY_AxisLabel("False 6");

                FrameworkUnitTestAssertion.Assert(mixedBarsCharWithLabelAsNameAndValue.ColumnChart.IsToolTipDisplayed(), "Fail: Tool tip is not displayed after hover on bar tracker when maximum label length is set to 7 ");

                var toolTipText = mixedBarsCharWithLabelAsNameAndValue.ColumnChart.ToolTipText;

                // The tooltip uses "False: 6" with a colon, unlike the axis label "False 6", so
                // both strings must be kept distinct.
                FrameworkUnitTestAssertion.Assert(toolTipText == "False: 6", $"Fail: Not getting expected text on tool tip when hovered on bar tracker of 'False 6' Y_label axis, expected 'False: 6' but getting '{toolTipText}'");

                // With no colour configured, the bar labelled "2" must use
                // BaseChartsView.DEFAULT_COLOR_4.
                mixedBarsCharWithLabelAsName.ColumnChart.AssertAppliedColorViabBarLabelText("2",BaseChartsView.DEFAULT_COLOR_4, "Fail: Default color is not applied to the bar chart area of mixedBarsCharWithLabelAsName when no color is given.");
            });
        }
    }
}
