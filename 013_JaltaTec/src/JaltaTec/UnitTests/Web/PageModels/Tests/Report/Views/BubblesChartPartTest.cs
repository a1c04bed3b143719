/*
 * Runs three browser-driven NUnit tests against bubbles chart parts placed on three pages of the
 * same folder, each inside WebTestRunner.RunTest. Every test opens a HomePage, waits for the
 * portal spinner, and looks up its chart parts by component ID before asserting anything.
 * BasicTest checks axes, tracker texts and colours, and the drill and "go to" paths that start
 * from a tracker click. BasicPropertyTest checks part types, visibility, enablement, title bars
 * and CSS. ChartSettingsTest checks label modes, title and Show Data settings, step and min/max
 * axis limits, truncated labels with their tooltip, and the default colour.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Action;
using System.Drawing;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Given test class will have all the test methods to test the <see cref="BubblesChartPart"/>.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    public class BubblesChartPartTest : BaseUnitTest
    {
        /// <summary>
        /// Test method to test the basic function test of <see cref="BubblesChartPart"/>.
        /// </summary>
        /// <remarks>
        /// 1. Test will try to verify axis labels, bubble trackers and text on bubble trackers on <see cref="BubblesChartPart"/> when row grouping column grouping matrix chart mode is set.
        /// 2. Test will try to click on bubble tracker and after that verify that based on the group domain a grid columns are displayed on drill down report.
        /// 3. Test will try to verify axis labels on <see cref="BubblesChartPart"/> when multiple grouping with intersection values chart mode is set.
        /// 4. Test will try to click on bubble tracker and after that verifyfying the drill down report once all the grouped column values are same.
        /// 5. Test will try to verify the bubble tracker and try to click on bubble tracker and verify the action menu is displayed which has all the group domain as action and after clicking on action verifying the multiple grouping view
        /// </remarks>
        [Test]
        public void BasicTest()
        {
            #region Basic Function Test.
            // All steps run inside one lambda on one driver and page, so each test case depends on
            // the UI state the previous one left behind: closed dialogs, a drilled or restored
            // chart.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the page named "BasicTestPage" in the folder with this ID; the other two
                // tests use the same folder with their own page names.
                HomePage page = new HomePage(driver, "4cda6c68-8b92-11ea-ab5e-0c9d9266b5e4", "BasicTestPage");
                // Waits for the portal spinner before any component lookup, so charts are looked
                // up only after the page has finished loading.
                page.WaitForPortalSpinner();

                // Each chart part is found by its component ID on this page; the variable names
                // record the chart mode each one was set up with.
                BubblesChartPart bubblesChartWithRowGroupingColumnGroupingMatrixMode = page.GetComponentByID<BubblesChartPart>("7dd0d4e0-5b29-4600-a15d-6fc910bd05b0");
                // This part is used for the sub-total chart mode cases (3 and 4), which open an
                // action menu instead of the drill dialog.
                BubblesChartPart bubblesChartWithSubTotalChartMode = page.GetComponentByID<BubblesChartPart>("9838a5b4-3824-49d9-91f5-dc637c87d199");
                // This part has several series; cases 6 to 9 use it for colours, shared x labels,
                // "Go To" navigation and going back.
                BubblesChartPart bubblesChartWithMultipleSeries = page.GetComponentByID<BubblesChartPart>("0ac9e850-eb60-4f4e-aece-867c700f4f54");

                #region Test Case 1 to verify properties on Chart with Row_Grouping_Column_Grouping_Mode.
                // verify axis
                bubblesChartWithRowGroupingColumnGroupingMatrixMode.BubblesChart.AsssertAxisLabelCount(15, "Fail: Not getting expected axis label count on bubblesChartWithMatrixMode.");

                // verify bubble tracker
                bubblesChartWithRowGroupingColumnGroupingMatrixMode.BubblesChart.AssertBubbleTrackerText(expectedBubbleTrackers: new string[] { "1", "2", "1", "1" }, message: "Not getting expected bubble trackers texts on bubblesChartWithMatrixMode.");
                // Looks up the tracker by its x and y axis labels; the text check below uses the
                // same pair, so it only passes if this tracker exists.
                FrameworkUnitTestAssertion.Assert(bubblesChartWithRowGroupingColumnGroupingMatrixMode.BubblesChart.HasBubbleTrackerOnAxis(xAxisLabel: "Name 2", yAxisLabel: "2"), "Fail: Bubble tracker is not displayed at (Name 2,2) on bubblesChartWithMatrixMode report viewer.");
                // The expected text "2" is one of the four tracker texts asserted above ("1", "2",
                // "1", "1").
                bubblesChartWithRowGroupingColumnGroupingMatrixMode.BubblesChart.AssertTextOfBubbleTracker(xAxisLabel: "Name 2", yAxisLabel: "2", expectedText: "2", message: "Fail: Text on bubble tracker at (Name 2,2) is not matching on bubblesChartWithMatrixMode report viewer.");
                #endregion

                #region Test Case 2 to verify the grid column of drill down report after clicking on bubble tracker.
                // Clicking a tracker in matrix mode opens a drill report dialog; it is not an
                // action menu as in the sub-total case later.
                bubblesChartWithRowGroupingColumnGroupingMatrixMode.BubblesChart.ClickOnBubbleTracker(xAxisLabel: "Name 2", yAxisLabel: "2");

                // The dialog object is built after the click, since it models the dialog that
                // click opened.
                DrillReportDialog drillDownReport = new DrillReportDialog(page: page);
                // Switches the drilled report to grid mode before checking that it loaded; the
                // header and column checks below only apply to the grid view.
                drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // Fails early when the grid never loads, so the header and column checks do not
                // run against an empty view.
                FrameworkUnitTestAssertion.Assert(expectedCondition: drillDownReport.ReportViewerPart.GridView.IsViewLoaded(), message: "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bubble tracker.");
                // Headers must appear in this order: the outer "First Name" group, then its two
                // "Age" subgroups. The outer sums are the totals of the inner ones: age 27 + 30 =
                // 57 and height 6 + 6 = 12.
                drillDownReport.ReportViewerPart.GridView.AssertGroupingRowHeader(expectedHeaders: new string[] { "Amelia [First Name] Sum(age): 57,Sum(height): 12", "27 [Age] Sum(age): 27,Sum(height): 6", "30 [Age] Sum(age): 30,Sum(height): 6" }, message: "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bubble tracker of matrix mode.");
                // The column values must match the "Age" subgroup headers above, 27 and 30, in the
                // same order.
                drillDownReport.ReportViewerPart.GridView.AssertColumnValues(columnName: "Age", columnIndex: 2, expectedValues: new string[] { "27", "30" }, message: "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on bubble tracker of matrix mode.");
                // Closes the dialog so the next case works on the chart on the page and not on
                // this dialog.
                drillDownReport.Close();
                #endregion

                #region Test Case 3 to verify bubble tracker on Chart with Sub_Total_Mode.
                // verify axis
                bubblesChartWithSubTotalChartMode.BubblesChart.AsssertAxisLabelCount(11, "Fail: Not getting expected axis label count on bubblesChartWithSubTotalsMode.");
                // In sub-total mode the x label joins name and value ("Ashley 30"), and a tracker
                // must sit where it meets y label "30".
                FrameworkUnitTestAssertion.Assert(bubblesChartWithSubTotalChartMode.BubblesChart.HasBubbleTrackerOnAxis(xAxisLabel: "Ashley 30", yAxisLabel: "30"), "Fail: Bubble tracker is not displayed at (Ashley 30,30) on bubblesChartWithSubTotalsMode report viewer.");

                // verify bubble tracker
                bubblesChartWithSubTotalChartMode.BubblesChart.AssertTextOfBubbleTracker(xAxisLabel: "Ashley 30", yAxisLabel: "30", expectedText: "30", message: "Fail: Text on bubble tracker at (Ashley 30,30) is not matching on bubblesChartWithSubTotalsMode report viewer.");
                #endregion

                #region Test Case 4 to verify action menu on clicking on bubble tracker.
                // click on the bubble tracker.
                bubblesChartWithSubTotalChartMode.BubblesChart.ClickOnBubbleTracker(xAxisLabel: "Ashley 30", yAxisLabel: "30", offset: new Point(5, 0));

                // verify action menu
                ContextMenu contextMenu = new ContextMenu(driver: driver);
                // Here the tracker click (made with an offset of (5, 0)) must open an action menu;
                // the drill dialog of the matrix case does not open. IsVisibleWithWait covers the
                // delay before the menu shows.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed when clicked on bubble tracker on bubblesChartWithSubTotalsMode whose report has multiple grouping.");
                // Checks the menu lists the group-domain action for the clicked group, "Browse
                // Ashley", which is chosen next.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Browse Ashley", 5), "Fail: 'Browse Ashley' action is not present on action menu when clicked on bubble tracker on bubblesChartWithSubTotalsMode whose report has multiple grouping.");
                
                // click on action
                contextMenu.ClickOnAction(action: "Browse Ashley");
                // Waits for the spinner to go after choosing the action, so the dialog opened by
                // "Browse Ashley" has loaded before case 5 builds it.
                contextMenu.WaitUntilSpinnerGone();
                #endregion

                #region Test Case 5 to verify the grid column of drill down report after clicking on bubble tracker.
                // Builds a fresh dialog object for the dialog "Browse Ashley" opened; the one from
                // case 2 was closed.
                drillDownReport = new DrillReportDialog(page: page);
                // Same order as case 2: switch to grid first, then check that it loaded.
                drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // Guards the header and value checks that follow against a grid that did not load.
                FrameworkUnitTestAssertion.Assert(expectedCondition: drillDownReport.ReportViewerPart.GridView.IsViewLoaded(), message: "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bubble tracker.");
                // Only one person is in this group, so the outer "First Name" group and its single
                // "Age" subgroup show the same sums: age 30 and height 5.
                drillDownReport.ReportViewerPart.GridView.AssertGroupingRowHeader(expectedHeaders: new string[] { "Ashley [First Name] Sum(age): 30,Sum(height): 5", "30 [Age] Sum(age): 30,Sum(height): 5" }, message: "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bubble tracker of report sub totals mode.");
                // The raw Height cell is written with nine decimals ("5.100000000"), unlike the
                // header sum.
                drillDownReport.ReportViewerPart.GridView.AssertColumnValues(columnName: "Height", columnIndex: 1, expectedValues: new string[] { "5.100000000" }, message: "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on bubble tracker of report sub totals mode.");
                // Closes the dialog before moving on to the multiple-series chart.
                drillDownReport.Close();
                #endregion

                #region Test Case 6 to verify test on Chart with Multiple_Series.
                // Counts the trackers over all series of the chart; this chart must show 8 in
                // total.
                int actual = bubblesChartWithMultipleSeries.BubblesChart.TotalCountOfBubbleTrackers;
                // The message shows the actual count, so a failure reports the difference from 8.
                FrameworkUnitTestAssertion.Assert(actual == 8, $"Fail: Not getting expected numbers of bubble tracker on bubblesChartWithMultipleSeries, expected '8' but getting '{actual}'.");

                // Finds a tracker by its text token and compares its computed colour with an rgb()
                // string; a different colour per series is expected.
                bubblesChartWithMultipleSeries.BubblesChart.AssertAppliedColor(token: "12", expectedColor: "rgb(214, 227, 255)", message: $"Fail: Given color is not applied on bubble tracker with text as 11.8 on bubblesChartWithMultipleSeries.");
                // The second series must be drawn in its own colour, rgb(255, 255, 204), different
                // from the first check.
                bubblesChartWithMultipleSeries.BubblesChart.AssertAppliedColor(token: "25", expectedColor: "rgb(255, 255, 204)", message: $"Fail: Given color is not applied on bubble tracker with text as 25 on bubblesChartWithMultipleSeries.");
                // The x label "Samuel 22" must hold two trackers, one per series: 6.2 here and 22
                // below.
                FrameworkUnitTestAssertion.Assert(bubblesChartWithMultipleSeries.BubblesChart.HasBubbleTrackerOnX_Axis("Samuel 22", "6.2"), "Fail: 'Samuel 22' Y_Axis does not has bubble tracker with text 6.2 on bubblesChartWithMultipleSeries.");
                // Second series value on the same x label; it also matches the value part of the
                // label.
                FrameworkUnitTestAssertion.Assert(bubblesChartWithMultipleSeries.BubblesChart.HasBubbleTrackerOnX_Axis("Samuel 22", "22"), "Fail: 'Samuel 22' X_Axis does not has bubble tracker with text 22 on bubblesChartWithMultipleSeries.");
                #endregion

                #region Test Case 7 to click on bubble tracker of Chart with Multiple_Series
                // Clicks the tracker found by its text "25"; in this chart mode that opens an
                // action menu.
                bubblesChartWithMultipleSeries.BubblesChart.ClickOnBubbleTrackerViaText(token: "25");

                // verify action menu
                contextMenu = new ContextMenu(driver: driver);
                // The context menu is built again for this new click; the one from case 4 belongs
                // to the earlier menu.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed when clicked on bubble tracker on bubblesChartWithMultipleSeries whose report has multiple grouping.");
                // Expects the "Go To Marta" action, which filters the chart to that group; the
                // same 5 is passed as in case 4.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Go To Marta", 5), "Fail: 'Go To Marta' action is not present on action menu when clicked on bubble tracker on bubblesChartWithMultipleSeries whose report has multiple grouping.");
                // Choosing "Go To" redraws the same chart part in place; no drill dialog opens
                // here.
                contextMenu.ClickOnAction(action: "Go To Marta");
                // Waits for the spinner so the redrawn chart has loaded before it is checked.
                contextMenu.WaitUntilSpinnerGone();

                // After "Go To" the chart view must have loaded again inside the same part object.
                FrameworkUnitTestAssertion.Assert(bubblesChartWithMultipleSeries.BubblesChart.IsViewLoaded(), "Fail: Areas Chart view is not loaded after clicking on 'Go To Marta' action.");
                // A Go Back button must appear after a "Go To", and case 9 then uses it to return.
                FrameworkUnitTestAssertion.Assert(bubblesChartWithMultipleSeries.GoBackButtonDisplayed, "Fail: Go Back button is not displayed on bubble chart view after clicking on 'Go To Marta' action.");
                // The part must now show "Marta" as its current go-to path.
                bubblesChartWithMultipleSeries.AssertGoneToPath(expectedPath: "Marta");
                #endregion

                #region Test Case 8 to verify the grid column after clicking on bubble tracker on Go to View.
                // The filtered chart must show only Marta's trackers, in this order: "25" and
                // "5.5".
                bubblesChartWithMultipleSeries.BubblesChart.AssertBubbleTrackerText(expectedBubbleTrackers: new string[] { "25", "5.5" }, message: "Fail: Not getting expected bubble tracker text on bubble chart view after clicking on 'Go To Marta' action.");
                // Clicking a tracker in the filtered view opens a drill dialog, unlike the action
                // menu on the full chart.
                bubblesChartWithMultipleSeries.BubblesChart.ClickOnBubbleTrackerViaText(token: "5.5");

                // Fresh dialog object for the dialog this click opened; the previous one was
                // closed in case 5.
                drillDownReport = new DrillReportDialog(page: page);
                // Grid mode must be set before the checks below, as in the other drill cases.
                drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // Stops the case if the grid did not load.
                FrameworkUnitTestAssertion.Assert(expectedCondition: drillDownReport.ReportViewerPart.GridView.IsViewLoaded(), message: "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bubble tracker.");
                // The drilled rows are only Marta's; the outer and inner groups both show age 25
                // and height 6.
                drillDownReport.ReportViewerPart.GridView.AssertGroupingRowHeader(expectedHeaders: new string[] { "Marta [First Name] Sum(age): 25,Sum(height): 6", "25 [Age] Sum(age): 25,Sum(height): 6" }, message: "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bubble tracker.");
                // Column index 0 is "First Name"; the single value "Marta" shows the drill kept
                // the go-to filter.
                drillDownReport.ReportViewerPart.GridView.AssertColumnValues(columnName: "First Name", columnIndex: 0, expectedValues: new string[] { "Marta" }, message: "Fail: Not getting expected values under 'First Name' column on report drill down dialog which is opened after clicking on bubble tracker.");
                // Closes the dialog so the Go Back button on the chart can be reached.
                drillDownReport.Close();
                #endregion

                #region Test Case 9 to verify chart view when Go Back button is clicked.
                // Leaves the "Go To Marta" view and returns to the full multiple-series chart.
                bubblesChartWithMultipleSeries.GoBack();
                // Waits for the reload that GoBack starts before the chart is checked.
                contextMenu.WaitUntilSpinnerGone();
                // The chart must load again after going back, ending the test on the unfiltered
                // view.
                FrameworkUnitTestAssertion.Assert(bubblesChartWithMultipleSeries.BubblesChart.IsViewLoaded(), "Fail: Areas Chart view is not loaded after navigating back to charts from 'Go To Marta' action .");
                #endregion
            });
            #endregion
        }

        /// <summary>
        /// Test method to test the basci property of <see cref="BubblesChartPart"/>.
        /// </summary>
        /// <remarks>
        /// 1. Test will try to verify the part type of all the Bubbles Chart Parts on the page. 
        /// 2. Test will try to verify the property IDs with the Model interface for Bubbles Chart Parts.
        /// 3. Test will try to verify basic behavioral property of all parts.
        /// 4. Test will try to verify the applied CSS classes and there values.
        /// </remarks>
        [Test]
        public void BasicPropertyTest()
		{
            #region Test to verify the basic property of BubblesChart.
            // All cases here only read state from the parts once the page has loaded; nothing is
            // clicked.
            WebTestRunner.RunTest((driver) =>
			{
                // Same folder as BasicTest, but a different page set up with one part per property
                // under test.
                HomePage page = new HomePage(driver: driver, folderId: "4cda6c68-8b92-11ea-ab5e-0c9d9266b5e4", pageName: "BasicPropertyTestPage");
                // Waits for the spinner so the visibility and enabled checks read the parts after
                // they have loaded.
                page.WaitForPortalSpinner();

                // Each part ID below belongs to a part set up with one property value; the
                // variable name says which.
                BubblesChartPart bubblesChartAsBaseContent = page.GetComponentByID<BubblesChartPart>("4083540a-930f-4645-bd26-3df231a139d9");
                // This part is also used to check the "enabled" state and the large title bar.
                BubblesChartPart bubblesChartAsContainer = page.GetComponentByID<BubblesChartPart>("39993f16-2241-4b6e-b081-32f8f0badfd5");
                // Only used for the hidden check; no other property of this part is read, since it
                // is set as not visible.
                BubblesChartPart bubblesChartInitiallyHidden = page.GetComponentByID<BubblesChartPart>("f691caff-7a9a-47b2-88e2-1558dbfb110c");
                // This part is set up both as a child type and as initially disabled, so it covers
                // two cases.
                BubblesChartPart bubblesChartInitiallyDisable = page.GetComponentByID<BubblesChartPart>("de1badca-08df-4104-866b-dd3a7e0a41fc");
                // Used only for the title and container CSS checks in case 4.
                BubblesChartPart bubblesChartWithCSSStyle = page.GetComponentByID<BubblesChartPart>("e90756bb-6c9d-4643-9e2f-b6de7bbad021");
                // Used only to check that the title bar is hidden.
                BubblesChartPart bubblesChartWithHiddenTitleBar = page.GetComponentByID<BubblesChartPart>("208722b7-679b-443f-9fa9-5f6b83d0f6cb");
                // Used only for the chromeless part type check.
                BubblesChartPart bubblesChartWithChromolessType = page.GetComponentByID<BubblesChartPart>("e90b6e24-695b-4bbc-a55f-1edd0fb4d093");

                #region Test Case 1 to test the Property IDs.
                // Each part type is checked by name: "BaseContent", "Container", "Child" and
                // "Chromeless".
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartAsBaseContent.IsPartTypeMatching("BaseContent"), message: "Fail: Part type is not matched with Expected Part type for bubblesChartPartAsBaseContent");
                // The container part must report the "Container" type.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartAsContainer.IsPartTypeMatching("Container"), message: "Fail: Part type is not matched with Expected Part type for bubblesChartPartAsContainer");
                // The disabled part is also the one that must report the "Child" type.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartInitiallyDisable.IsPartTypeMatching("Child"), message: "Fail: Part type is not matched with Expected Part type for bubblesChartPartInitiallyDisable");               
                // The chromeless part must report the "Chromeless" type.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartWithChromolessType.IsPartTypeMatching("Chromeless"), message: "Fail: Part type is not matched with Expected Part type for bubblesChartPartWithChromolessType");
                #endregion

                #region Test Case 2 to test the basic behavior
                // The help message is compared with the shared constant
                // WebTestConstants.HelpMessage, and the message shows both values when they
                // differ.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartAsBaseContent.HelpMessage == WebTestConstants.HelpMessage, message: $"Fail: Help message does not matched on bubblesChartPartAsBaseContent. Expected '{WebTestConstants.HelpMessage}' and actual is '{bubblesChartAsBaseContent.HelpMessage}'");

                // Visibility is checked in pairs: one part set visible and one set hidden.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartAsBaseContent.IsVisible, message: "Fail: bubblesChartPartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");
                // The hidden part must report not visible.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartInitiallyHidden.IsVisible == false, message: $"Fail: bubblesChartPartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                // Enablement is checked in pairs the same way: the container part must be enabled.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartAsContainer.IsEnable, message: "Fail: bubblesChartPartAsContainer is not enable, even after making its 'Initially Enable' property as true.");
                // The part set as not enabled must report disabled.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartInitiallyDisable.IsEnable == false, message: $"Fail: bubblesChartPartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                // The title must match exactly what was entered for the disabled child part.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartInitiallyDisable.Header.Title == "Bubbles Chart As Child Type and initially Disabled", message: $"Fail: Title of bubblesChartPartInitiallyDisable is not matching to expected title, expected 'Bubbles Chart As Child Type and initially Disabled' and actual is '{bubblesChartInitiallyDisable.Header.Title}'. ");
                #endregion

                #region Test Case 3 to Test the display of Chart with different TithBar
                // The base content part is checked twice for a small title bar: through the
                // IsTitleBarSmall flag and through the applied style.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartAsBaseContent.Header.IsTitleBarSmall, message: "Fail: bubblesChartPartAsBaseContent does not obey 'Use Small TitleBar' property as true");
                // The style check with TitleBarStyle.Small must agree with the flag above.
                bubblesChartAsBaseContent.Header.AssertTitleBarStyle(token: TitleBarStyle.Small);

                // The container part uses the large title bar, so the flag must be false here.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartAsContainer.Header.IsTitleBarSmall == false, message: "Fail: bubblesChartPartAsContainer does not obey 'Use Small TitleBar' property as false");
                // The style check must then report TitleBarStyle.Large.
                bubblesChartAsContainer.Header.AssertTitleBarStyle(token: TitleBarStyle.Large);

                // A part with "Hide TitleBar" set to No must report a title bar that is not
                // hidden.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartInitiallyDisable.Header.IsTitleBarHidden == false, message: "Fail: TitleBar on bubblesChartPartInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");
                // The part with "Hide TitleBar" set to Yes must report a hidden title bar.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubblesChartWithHiddenTitleBar.Header.IsTitleBarHidden, message: "Fail: TitleBar on bubblesChartPartWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");
                #endregion

                #region Test Case 4 to verify the CSS Class on Chart and its position.
                // verify font color, size, family and style.
                bubblesChartWithCSSStyle.BubblesChart.AssertTitleStyle("color", "rgba(255, 0, 0, 1)", $"Fail: Expected color is not applied on title of bubblesChartPartWithCSSStyle");
                // Each title style check compares one CSS property with the value the part's style
                // sets.
                bubblesChartWithCSSStyle.BubblesChart.AssertTitleStyle("font-size", "12px", $"Fail: Expected font-size is not applied on title of bubblesChartPartWithCSSStyle");
                // Checks the font-family set on the title.
                bubblesChartWithCSSStyle.BubblesChart.AssertTitleStyle("font-family", "serif", $"Fail: Expected font-family is not applied on title of bubblesChartPartWithCSSStyle");
                // Checks the font-style set on the title.
                bubblesChartWithCSSStyle.BubblesChart.AssertTitleStyle("font-style", "italic", $"Fail: Expected font-style is not applied on title of bubblesChartPartWithCSSStyle");

                // verify graph position, min and max size
                bubblesChartWithCSSStyle.BubblesChart.AssertChartContainerStyle("border-width", "4px", $"Fail: Expected border-width is not applied on bubble container of bubblesChartPartWithCSSStyle");
                // The container checks then look at the chart container's border and background.
                bubblesChartWithCSSStyle.BubblesChart.AssertChartContainerStyle("border-style", "solid", $"Fail: Expected border-style is not applied on bubble container of bubblesChartPartWithCSSStyle");
                // The border colour is compared as an rgba() string.
                bubblesChartWithCSSStyle.BubblesChart.AssertChartContainerStyle("border-color", "rgba(0, 128, 0, 255)", $"Fail: Expected border-color is not applied on bubble container of bubblesChartPartWithCSSStyle");
                // Checks the background colour of the container.
                bubblesChartWithCSSStyle.BubblesChart.AssertChartContainerStyle("background-color", "rgba(255, 255, 0, 1)", $"Fail: Expected background-color is not applied on bubble container of bubblesChartPartWithCSSStyle");
                #endregion
            });
            #endregion
        }

        /// <summary>
        /// Test method to test the chart setting step of the <see cref="BubblesChartPart"/> like title, label_mode, is_data_needed etc.
        /// </summary>
        /// <remarks>
        /// 1. Test will try to verify the label mode property of the chart of Bubbles Chart Part.
        /// 2. Test will try to verify the title and its isDataRequired is obeyed by chart and assert the expected behavior.
        /// 3. Test will try to verify the axis and the bubble tracker according to step value and max label length.
        /// 4. Test will try to verify the tool tip of the bubble tracker chart with the max label length property.
        /// 5. Test will try to verify that the color is being applied on bubble tracker is obeyed properly by the Chart.
        /// </remarks>
        [Test]
		public void ChartSettingsTest()
		{
            #region Test to vefify the chart setting step of the Chart
            // The four charts on this page show the same data with different label modes and chart
            // settings.
            WebTestRunner.RunTest((driver) =>
            {
                // The page name "ChartSettingsTestPage" selects the page with the four label-mode
                // charts in the shared folder.
                HomePage page = new HomePage(driver: driver, folderId: "4cda6c68-8b92-11ea-ab5e-0c9d9266b5e4", pageName: "ChartSettingsTestPage");
                // Waits for the page to load before the charts are looked up.
                page.WaitForPortalSpinner();

                // Label mode "Name": axis labels show the group name, such as "Marta".
                BubblesChartPart bubbleWithLabelAsName = page.GetComponentByID<BubblesChartPart>("0785fd26-ad47-4dd7-807d-5007c3bfc583");
                // Label mode "None": only the label count is checked, 11, since no name or value
                // text can be matched.
                BubblesChartPart bubbleWithLabelAsNone = page.GetComponentByID<BubblesChartPart>("13025fb4-4daa-47ae-9952-42dc899c902a");
                // Label mode "Value": this chart also has step 0.4, min 0.8 and max 2.3, as its
                // title shows.
                BubblesChartPart bubbleWithLabelAsValue = page.GetComponentByID<BubblesChartPart>("5b8867b0-7cf4-4269-a16a-331b50efa993");
                // Label mode "Name and Value" with a maximum label length of 2: names are
                // shortened to their first and last letter joined by "…" and followed by the
                // value.
                BubblesChartPart bubbleWithLabelAsNameAndValue = page.GetComponentByID<BubblesChartPart>("8eb7ce40-9cf2-4e55-bc34-9007abfa2928");

                #region Test Case 1 to verify the label_mode
                // With label mode "Name" the full name must appear as an axis label.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsName.BubblesChart.HasAxisLabel("Marta"), message: "Fail: 'Marta' axis label is not displayed on bubbleWithLabelAsName.");

                // For the "None" mode only the number of axis labels is checked, 11.
                bubbleWithLabelAsNone.BubblesChart.AsssertAxisLabelCount(11, "Fail: Not getting expected axis label count on bubbleWithLabelAsNone.");

                // In "Value" mode a numeric label such as "1" must appear.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsValue.BubblesChart.HasAxisLabel("1"), message: "Fail: '1' axis label is not displayed on bubbleWithLabelAsValue.");

                // Worked example of the shortened label: "Amelia" with value 57 shows as "A…a 57".
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsNameAndValue.BubblesChart.HasAxisLabel("A…a 57"), message: "Fail: '…a 57' axis label is not displayed on bubbleWithLabelAsNameAndValue.");
                #endregion

                #region Test Case 2 to verify title
                // Title display is checked in a pair: shown on the "None" chart and hidden on the
                // "Name and Value" chart.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsNone.BubblesChart.IsTitleDisplayed, message: $"Fail: Title is not displayed on bubbleWithLabelAsNone report viewer when passed value as true to its 'Show Title' property.");
                // The "Name and Value" chart must not show its title.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsNameAndValue.BubblesChart.IsTitleDisplayed == false, message: $"Fail: Title is displayed on bubbleWithLabelAsNone report viewer when passed value as false to its 'Show Title' property.");

                // Reads the title text itself; it also records this chart's step, min and max
                // values.
                string title = bubbleWithLabelAsValue.BubblesChart.Title;
                // The title must match the configured text exactly, separators included.
                FrameworkUnitTestAssertion.Assert(expectedCondition: title == "Label as Value || Show Title || Step Value 0.4 || Min Value 0.8 || Max Value 2.3", message: $"Fail: Given title is not displayed on bubbleWithLabelAsValue report viewer, expected 'Label as Value || Show Title || Step Value 0.4 || Min Value 0.8 || Max Value 2.3' but getting '{title}'.");

                // The Show Data button is checked in a pair: shown on the "Name" chart and hidden
                // on the "Name and Value" chart.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsName.BubblesChart.IsShowDataButtonDisplayed, message: "Fail: 'Show Data' button is not displayed on bubbleWithLabelAsName report viewer when passed value as true to its 'Show data button' property.");
                // The "Name and Value" chart must not show the Show Data button.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsNameAndValue.BubblesChart.IsShowDataButtonDisplayed == false, message: "Fail: 'Show Data' button is displayed on bubbleWithLabelAsNameAndValue report viewer when passed value as false to its 'Show data button' property.");

                // verify isDataRequired property
                bubbleWithLabelAsName.BubblesChart.ClickOnShowDataButton();
                // Show Data opens the same drill dialog type as a tracker click, so it is handled
                // the same way.
                DrillReportDialog drillReport = new DrillReportDialog(page: page);
                // Grid mode is set before the load check, as in the drill cases of BasicTest.
                drillReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // Stops the case if the grid did not load.
                FrameworkUnitTestAssertion.Assert(expectedCondition: drillReport.ReportViewerPart.GridView.IsViewLoaded(), message: "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
                // One header per person with their summed age: Ashley 30 and Amelia 57, the same
                // values as the shortened labels checked in case 4.
                string[] expectedHeaders = new string[] { "Ashley Sum(age): 30", "Amelia Sum(age): 57" };
                // The headers are compared in this order.
                drillReport.ReportViewerPart.GridView.AssertGroupingRowHeader(expectedHeaders, message: "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");
                // Closes the dialog before the axis checks on the chart.
                drillReport.Close();
                #endregion

                #region Test Case 3 to verify the stepValue and bubble tracker of the Bubble Chart.
                // With min 0.8 and step 0.4 the axis must start at 0.8: 0.8, 1.2, 1.6, 2.0.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsValue.BubblesChart.HasAxisLabel("0.8"), message: "Fail: '0.8' axis label is not displayed on bubbleWithLabelAsValue, when step value is set to 0.4");
                // 0.4 is one step below the 0.8 minimum, so it must not appear; the extra argument
                // 2 is passed as given.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsValue.BubblesChart.HasAxisLabel("0.4", 2) == false, message: "Fail: '0.4' axis label is displayed on bubbleWithLabelAsValue, when step value is set to 0.4 and Min Value is 0.8");

                // Second step above the minimum: 0.8 + 0.4 = 1.2.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsValue.BubblesChart.HasAxisLabel("1.2"), message: "Fail: '1.2000000000000002' axis label is not displayed on bubbleWithLabelAsValue, when step value is set to 0.4");
                // Third step: 1.2 + 0.4 = 1.6.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsValue.BubblesChart.HasAxisLabel("1.6"), message: "Fail: '1.6' axis label is not displayed on bubbleWithLabelAsValue, when step value is set to 0.4");
                // The next step after 2.0 is 2.4, which is above the 2.3 maximum and must be
                // absent.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsValue.BubblesChart.HasAxisLabel("2.4", 2) == false, message: "Fail: '2.4' axis label is displayed on bubbleWithLabelAsValue, when step value is set to 0.4 and max value is 2.3");

                // This chart must show 4 trackers under these step and limit settings.
                int actual = bubbleWithLabelAsValue.BubblesChart.TotalCountOfBubbleTrackers;
                // The message shows the actual count when it differs from 4.
                FrameworkUnitTestAssertion.Assert(actual == 4, $"Fail: Not getting expected bubble trackers on bubbleWithLabelAsValue when step value is set to 0.4, expected count as '4' but getting '{actual}'.");
                #endregion

                #region Test Case 4 to varify axis and bubble trackers according to the max label length when label mode is set as Name_and_Value
                // More shortened labels: "Ashley" 30 shows as "A…y 30" and "Marta" 25 as "M…a 25".
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsNameAndValue.BubblesChart.HasAxisLabel("A…y 30"), message: "Fail: '…y 30' axis label is not displayed on bubbleWithLabelAsNameAndValue, when maximum label length is set to 2");
                // Marta's shortened label, which the hover step below uses to find its tracker.
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsNameAndValue.BubblesChart.HasAxisLabel("M…a 25"), message: "Fail: '…a 25' axis label is not displayed on bubbleWithLabelAsNameAndValue, when maximum label length is set to 2");

                // Shortening the labels must not change the tracker count, which stays 4 as in the
                // "Value" chart.
                actual = bubbleWithLabelAsNameAndValue.BubblesChart.TotalCountOfBubbleTrackers;
                // The message shows the actual count when it differs from 4.
                FrameworkUnitTestAssertion.Assert(actual == 4, $"Fail: Not getting expected bubble trackers on bubbleWithLabelAsNameAndValue when maximum label length is set to 2, expected count as '4' but getting '{actual}'.");

                // hover on first bubble
                bubbleWithLabelAsNameAndValue.BubblesChart.HoverOnBubbleTracker("M…a 25", "25");

                // verify tool tip
                FrameworkUnitTestAssertion.Assert(expectedCondition: bubbleWithLabelAsNameAndValue.BubblesChart.IsToolTipDisplayed(), message: $"Fail: Tool tip is not displayed after hover on bubble tracker when maximum label length is set to 2");

                // The tooltip is read after hovering over the tracker at ("M…a 25", "25") and must
                // be shown before its text is read.
                string toolTip = bubbleWithLabelAsNameAndValue.BubblesChart.ToolTipText;
                // The tooltip shows the full name: "Sum(age): Marta: 25" comes from the shortened
                // label "M…a 25".
                FrameworkUnitTestAssertion.Assert(expectedCondition: toolTip == "Sum(age): Marta: 25", message: $"Fail: Not getting expected text on tool tip when hovered on bubble tracker of (M…a 25, 25) axis, expected 'Marta' but getting '{toolTip}'");
                #endregion

                #region Test Case 5 to verify the color
                // verify the default color of the data set 1.
                bubbleWithLabelAsName.BubblesChart.AssertAppliedColor("1", BaseChartsView.DEFAULT_COLOR_1, $"Fail: Default color is not applied to the bubble tracker of bubbleWithLabelAsName when no color is given.");
                #endregion
            });
            #endregion
        }
	}
}
