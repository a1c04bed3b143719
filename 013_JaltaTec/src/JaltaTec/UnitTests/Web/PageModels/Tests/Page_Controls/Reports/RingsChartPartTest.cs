/*
 * Runs browser tests through a Selenium RemoteWebDriver against a rings chart page control and
 * checks its data modes, display properties, chart settings and legend and tooltip settings. Each
 * test passes a delegate to WebTestRunner.RunTest. The delegate opens a HomePage, waits for the
 * portal spinner, fetches RingsChartPart components by ID and asserts on their PieChart model.
 * Clicking a tracker either opens a DrillReportDialog straight away or first shows a ContextMenu
 * whose action opens a dialog or moves the chart into a group. Each dialog is switched to grid
 * view before its rows are read, and it is closed before the next chart is used.
 */
using System;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Reports
{
    /// <summary>
    /// Puts the fixture in the "Page Controls" category and inherits the shared setup from
    /// BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class RingsChartPartTest : BaseUnitTest
    {

        /// <summary>
        /// Compares three chart data modes on one page, which are matrix counts, report subtotals
        /// and multiple series, and follows the click path of each into drill-down data.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The whole scenario runs inside the delegate, so every page model here is built from
            // the driver that RunTest hands in.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // All four tests open pages from the same folder ID and differ only in pageName,
                // so each test depends on its own page existing in that folder.
                HomePage homePage = new HomePage(driver: driver, folderId: "7cf4df60-90fd-11ea-ab6f-0c9d9266b5e4", pageName: "BasicTestPage");
                // Components are looked up only after the spinner is gone (up to ten seconds),
                // because the parts may not be on the page while it is still loading.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Each part is found by its component ID on the page, so these ID strings must
                // match the page definition exactly.
                var ringsChartWithMatrixMode = homePage.GetComponentByID<RingsChartPart>("ecdca047-e3f4-478f-89c6-0576a6be8c86");
                var ringsChartWithSubTotalsMode = homePage.GetComponentByID<RingsChartPart>("f18693ec-c05d-448a-bc04-51ef4c242a31");
                var ringsChartWithMultipleSeries = homePage.GetComponentByID<RingsChartPart>("8c57f996-a019-4300-abe0-73a552f65ab1");
                //Validation of ringsChartWithMatrixMode
                int totalPieTrackerCount = ringsChartWithMatrixMode.PieChart.TotalCountOfPieTrackers;
                // The matrix and subtotals charts each show four trackers, one per first-name
                // group, which matches the four labels asserted next for each chart.
                FrameworkUnitTestAssertion.Assert(totalPieTrackerCount == 4, "Fail: Not getting expected count of ring trackers on ringsChartWithMatrixMode. expected '4' but getting '" + totalPieTrackerCount + "'.");
                // Checks one label with a bounded wait before the full list is compared, so the
                // chart has finished drawing when AssertPieLabels reads the labels.
                FrameworkUnitTestAssertion.Assert(ringsChartWithMatrixMode.PieChart.HasPieLabel("Amelie 2", 10), "Fail: 'Amelie 2' ring label is not displayed on ringsChartWithMatrixMode.");
                // The label order follows the tracker order. Matrix-mode labels show record
                // counts, so here "Amelie" appears twice.
                ringsChartWithMatrixMode.PieChart.AssertPieLabels(new string[] { "Aldric 1", "Amelie 2", "Marlena 1", "Sherwin 1", }, "Fail: Not getting correct ring labels on ringsChartWithMatrixMode");

                //Validation of ringsChartWithMatrixMode when clicked on pie tracker.
                ringsChartWithMatrixMode.PieChart.ClickOnPieTrackerByIndex(1);
                // The dialog model is built only after the click, because the drill dialog it
                // describes is opened by that click.
                DrillReportDialog drillDialog = new(page: homePage);
                // The dialog may open in another view mode, so it is forced to grid view first;
                // GridView is only meaningful in that mode.
                drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // Confirms the grid has loaded before the header and column assertions read rows
                // from it.
                FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded() == true, "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on ring tracker.");
                // Index 1 is the second tracker, the one whose matrix label ends in 2. Its drill
                // grid groups by First Name and then by Is Married, and each header shows
                // Min(Height) and Max(Age) for that group, here Max(Age) 30.
                drillDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Amelie [First Name] Min(Height): 6,Max(Age): 30", "True [Is Married] Min(Height): 6,Max(Age): 30" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on ring tracker of matrix mode.");
                // The height is compared as a string with nine decimals. 5.800000000 is the same
                // value the multiple-series chart shows as the second label, 5.8.
                drillDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[] { "5.800000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on ring tracker of matrix mode.");
                // The dialog is closed before the next chart is inspected, and a fresh
                // DrillReportDialog is built for every later drill.
                drillDialog.Close();

                ////Validation of ringsChartWithSubTotalsMode
                totalPieTrackerCount = ringsChartWithSubTotalsMode.PieChart.TotalCountOfPieTrackers;
                // The subtotals chart uses the same four groups, so its tracker count is also 4.
                FrameworkUnitTestAssertion.Assert(totalPieTrackerCount == 4, "Fail: Not getting expected count of ring trackers on ringsChartWithSubTotalsMode. expected '4' but getting '" + totalPieTrackerCount + "'.");
                // In subtotals mode the label values are aggregates, not record counts. The second
                // value, 30, equals Max(Age) in the matrix drill header, and the fourth, 22,
                // reappears as Max(Age) after the drill below.
                ringsChartWithSubTotalsMode.PieChart.AssertPieLabels(new string[] { "Aldric 30", "Amelie 30", "Marlena 25", "Sherwin 22", }, "Fail: Not getting correct ring labels on ringsChartWithSubTotalsMode");

                //Validation of ringsChartWithSubTotalsMode when clicked on pie tracker having multiple grouping.
                ringsChartWithSubTotalsMode.PieChart.ClickOnPieTrackerByIndex(3, new System.Drawing.Point(181, 5));
                // On a report with multiple grouping the click opens an action menu and not a
                // dialog, so a ContextMenu is built from the driver and not from the page.
                ContextMenu actionMenu = new ContextMenu(driver: driver);
                // Allows the menu a bounded wait of 5 to appear before it is checked for the
                // action.
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on ring tracker on ringsChartWithSubTotalsMode whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Browse Sherwin", 5), "Fail: 'Browse Sherwin' action is not present on action menu when clicked on ring tracker on ringsChartWithSubTotalsMode whose report has multiple grouping.");
                // Choosing the browse action is what opens the drill dialog in this mode.
                actionMenu.ClickOnAction("Browse Sherwin");
                // Waits for the spinner to clear so the drill dialog built next is found after it
                // has opened.
                actionMenu.WaitUntilSpinnerGone();
                // A new dialog model is used because the earlier one was closed.
                drillDialog = new(page: homePage);
                drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded() == true, "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on ring tracker.");
                // The fourth group has Is Married False and Max(Age) 22, which ties the drill data
                // to the fourth subtotal label, 22.
                drillDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Sherwin [First Name] Min(Height): 6,Max(Age): 22", "False [Is Married] Min(Height): 6,Max(Age): 22" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on ring tracker of matrix mode.");
                drillDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[] { "6.200000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on ring tracker of report sub totals mode.");
                drillDialog.Close();

                ////Validation of ringsChartWithMultipleSeries
                totalPieTrackerCount = ringsChartWithMultipleSeries.PieChart.TotalCountOfPieTrackers;
                // The multiple-series chart also groups into four trackers.
                FrameworkUnitTestAssertion.Assert(totalPieTrackerCount == 4, "Fail: Not getting expected count of ring trackers on ringsChartWithMultipleSeries. expected '4' but getting '" + totalPieTrackerCount + "'.");
                // These labels carry height values (5.1, 5.8, 5.5, 6.2). The fourth, 6.2, matches
                // the 6.200000000 Height value read in the subtotals drill grid.
                ringsChartWithMultipleSeries.PieChart.AssertPieLabels(new string[] { "Aldric 5.1", "Amelie 5.8", "Marlena 5.5", "Sherwin 6.2", }, "Fail: Not getting correct ring labels on ringsChartWithMultipleSeries");
                //Validation of ringsChartWithMultipleSeries when clicked on ring tracker.
                ringsChartWithMultipleSeries.PieChart.ClickOnPieTrackerByIndex(1, new System.Drawing.Point(173, 10));
                // Each tracker click gets its own ContextMenu model, built after the click that
                // opens it.
                actionMenu = new ContextMenu(driver: driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker on ringsChartWithMultipleSeries whose report has multiple grouping.");
                // A "Go To" action drills the chart itself into the chosen group and opens no
                // dialog.
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Go To Amelie", 5), "Fail: 'Go To Amelie' action is not present on action menu when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                actionMenu.ClickOnAction("Go To Amelie");
                // The chart is rebuilt after the action, so the spinner must be gone before its
                // view is checked.
                actionMenu.WaitUntilSpinnerGone();
                // After the navigation the same part must show a loaded pie view again.
                FrameworkUnitTestAssertion.Assert(ringsChartWithMultipleSeries.PieChart.IsViewLoaded() == true, "Fail: Bars Chart view is not loaded after clicking on 'Go To Amelie' action.");
                // Moving into a group shows the Go Back button, which is used below to return.
                FrameworkUnitTestAssertion.Assert(ringsChartWithMultipleSeries.GoBackButtonDisplayed == true, "Fail: Go Back button is not displayed on rings chart view after clicking on 'Go To Amelie' action.");
                // The part's path should now name the group that was chosen from the menu.
                ringsChartWithMultipleSeries.AssertGoneToPath("Amelie");
                // Inside the group the trackers split by Is Married. "True 5.8" agrees with the
                // matrix drill, where the married record in this group had height 5.800000000.
                ringsChartWithMultipleSeries.PieChart.AssertPieLabels(new string[] { "False 6", "True 5.8", }, "Fail: Not getting correct bar tracker label on rings chart view after clicking on 'Go To Amelie' action.");
                // Inside the group, clicking tracker 0 ("False 6") opens a drill dialog directly,
                // so no ContextMenu step follows.
                ringsChartWithMultipleSeries.PieChart.ClickOnPieTrackerByIndex(0, new System.Drawing.Point(200, 196));
                drillDialog = new(page: homePage);
                drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded() == true, "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");
                // The unmarried record in this group has Max(Age) 27, which differs from the 30
                // seen for the married record.
                drillDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Amelie [First Name] Min(Height): 6,Max(Age): 27", "False [Is Married] Min(Height): 6,Max(Age): 27" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker.");
                // Checks that the drilled rows still belong to the group that was navigated into.
                drillDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Amelie" }, "Fail: Not getting expected values under 'First Name' column on report drill down dialog which is opened after clicking on bar tracker.");
                drillDialog.Close();
                // Returns the chart to its top level. The next line waits on the spinner through
                // the existing menu model before the view is checked.
                ringsChartWithMultipleSeries.GoBack();
                actionMenu.WaitUntilSpinnerGone();
                // The top-level pie view must load again after going back.
                FrameworkUnitTestAssertion.Assert(ringsChartWithMultipleSeries.PieChart.IsViewLoaded() == true, "Fail: Bars Chart view is not loaded after navigating back to charts from 'Go To Amelie' action .");
            });
        }

        /// <summary>
        /// Checks the common part properties on seven parts, each configured with a different
        /// property value, and then the CSS styling of one part.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver: driver, folderId: "7cf4df60-90fd-11ea-ab6f-0c9d9266b5e4", pageName: "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // The part's variable name states which property it exercises, and the assertions
                // below compare each part against that setting.
                var ringsChartAsBaseContent = homePage.GetComponentByID<RingsChartPart>("6d270771-f743-4efa-b9f2-ebde6eb51519");
                var ringsChartAsContainer = homePage.GetComponentByID<RingsChartPart>("6a501531-11a1-4d69-8fd3-f7d24347f67c");
                var ringsChartInitiallyHidden = homePage.GetComponentByID<RingsChartPart>("084b6c04-8f86-4c37-8a07-543559f9519c");
                var ringsChartInitiallyDisable = homePage.GetComponentByID<RingsChartPart>("59a8719f-2416-4c06-9ab2-75b8f7ff2110");
                var ringsChartPartAsChromeless = homePage.GetComponentByID<RingsChartPart>("fd6a0bc5-aeac-4014-b1da-247b6c34b942");
                var ringsChartWithHiddenTitleBar = homePage.GetComponentByID<RingsChartPart>("390ffe13-074b-43c9-8d7b-d16c5bd8c996");
                var ringsChartpartWithCSSStyle = homePage.GetComponentByID<RingsChartPart>("6ff1edab-4fac-4571-9783-34cabb9e05a9");
                //Validations for property 'Type'
                FrameworkUnitTestAssertion.Assert(ringsChartAsBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for ringsCharttPartAsBaseContent");
                // Only four of the seven parts are checked for type. The initially disabled part
                // is expected to be of type "Child".
                FrameworkUnitTestAssertion.Assert(ringsChartAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for ringsCharttPartAsContainer");
                FrameworkUnitTestAssertion.Assert(ringsChartInitiallyDisable.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for ringsCharttPartInitiallyDisable");
                FrameworkUnitTestAssertion.Assert(ringsChartPartAsChromeless.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for ringsCharttPartWithChromolessType");

                //Validations for property 'Help Message'
                FrameworkUnitTestAssertion.Assert(ringsChartAsBaseContent.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched on ringsCharttPartAsBaseContent. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + ringsChartAsBaseContent.HelpMessage + "'");

                //Validations for property 'Initially Visible'
                FrameworkUnitTestAssertion.Assert(ringsChartAsBaseContent.IsVisible == true, "Fail: ringsCharttPartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");
                // A hidden part can still be fetched by ID, and it must report IsVisible as false.
                FrameworkUnitTestAssertion.Assert(ringsChartInitiallyHidden.IsVisible == false, "Fail: ringsCharttPartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                //Validations for property 'Initially Enable'
                FrameworkUnitTestAssertion.Assert(ringsChartAsContainer.IsEnable == true, "Fail: ringsCharttPartAsContainer is not enable, even after making its 'Initially Enable' property as true.");
                // The disabled part must exist but report IsEnable as false.
                FrameworkUnitTestAssertion.Assert(ringsChartInitiallyDisable.IsEnable == false, "Fail: ringsCharttPartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                //Validations for property 'Title Bar Text'
                FrameworkUnitTestAssertion.Assert(ringsChartInitiallyDisable.Header.Title == "Ring Chart As Child Type and initially Disabled", "Fail: Title of ringsCharttPartInitiallyDisable is not matching to expected title, expected 'Rings Chart As Child Type and initially Disabled' and actual is '" + ringsChartInitiallyDisable.Header.Title + "'. ");

                //Validations for property 'Use Small TitleBar'
                FrameworkUnitTestAssertion.Assert(ringsChartAsBaseContent.Header.IsTitleBarSmall == true, "Fail: ringsCharttPartAsBaseContent does not obey 'Use Small TitleBar' property as true");
                // The style assertion checks the rendered title bar size in addition to the
                // IsTitleBarSmall flag.
                ringsChartAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                FrameworkUnitTestAssertion.Assert(ringsChartAsContainer.Header.IsTitleBarSmall == false, "Fail: ringsCharttPartAsContainer does not obey 'Use Small TitleBar' property as false");
                // The container part is the negative case, so its title bar must be large.
                ringsChartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);
                //Validations for property 'Hide TitleBar'
                FrameworkUnitTestAssertion.Assert(ringsChartInitiallyDisable.Header.IsTitleBarHidden == false, "Fail: TitleBar on ringsCharttPartInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");
                // The part with the hidden title bar is the only one expected to report
                // IsTitleBarHidden as true.
                FrameworkUnitTestAssertion.Assert(ringsChartWithHiddenTitleBar.Header.IsTitleBarHidden == true, "Fail: TitleBar on ringsCharttPartWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");
                // The styles are compared as text, so colors are written as rgba strings and sizes
                // in px. Any change to the part's CSS must be mirrored here in the same form.
                ringsChartpartWithCSSStyle.PieChart.AssertTitleStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected color is not applied on title of ringsCharttPartWithCSSStyle");
                ringsChartpartWithCSSStyle.PieChart.AssertTitleStyle("font-size", "15px", "Fail: Expected font-size is not applied on title of ringsCharttPartWithCSSStyle");
                ringsChartpartWithCSSStyle.PieChart.AssertTitleStyle("font-family", "chiller", "Fail: Expected font-family is not applied on title of ringsCharttPartWithCSSStyle");
                ringsChartpartWithCSSStyle.PieChart.AssertTitleStyle("border-width", "2px", "Fail: Expected border-width is not applied on title of ringsCharttPartWithCSSStyle");
                ringsChartpartWithCSSStyle.PieChart.AssertTitleStyle("border-style", "solid", "Fail: Expected border-style is not applied on title of ringsCharttPartWithCSSStyle");
                ringsChartpartWithCSSStyle.PieChart.AssertTitleStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on title of ringsCharttPartWithCSSStyle");
                ringsChartpartWithCSSStyle.PieChart.AssertTitleStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on title of ringsCharttPartWithCSSStyle");


                // The chart container is styled separately from the title, with its own border
                // color and background.
                ringsChartpartWithCSSStyle.PieChart.AssertChartContainerStyle("border-width", "2px", "Fail: Expected border-width is not applied on ringsChart container of ringsCharttPartWithCSSStyle");
                ringsChartpartWithCSSStyle.PieChart.AssertChartContainerStyle("border-style", "solid", "Fail: Expected border-style is not applied on ringsChart container of ringsCharttPartWithCSSStyle");
                ringsChartpartWithCSSStyle.PieChart.AssertChartContainerStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on ringsChart container of ringsCharttPartWithCSSStyle");
                ringsChartpartWithCSSStyle.PieChart.AssertChartContainerStyle("background-color", "rgba(192, 192, 192, 1)", "Fail: Expected background-color is not applied on ringsChart container of ringsCharttPartWithCSSStyle");

            });

        }

        /// <summary>
        /// Checks label type, title, Show Data button and maximum label length, using four parts
        /// that each carry a different combination of these settings.
        /// </summary>
        [Test]
        public void ChartSettingsTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver: driver, folderId: "7cf4df60-90fd-11ea-ab6f-0c9d9266b5e4", pageName: "ChartSettingsTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Besides its label type, each part also has its own Show Title and Show Data
                // settings, and the assertions below depend on those combinations.
                var ringsChartWithLabelAsName = homePage.GetComponentByID<RingsChartPart>("0214cdbd-c2b2-4e07-8255-07f52c07d868");
                var ringsChartWithLabelAsNone = homePage.GetComponentByID<RingsChartPart>("582a2284-56e4-4474-b2c1-0dd99f75f917");
                var ringsChartWithLabelAsValue = homePage.GetComponentByID<RingsChartPart>("fa4f67ac-9768-4190-9977-2e1e5a72227d");
                var ringsChartWithLabelAsNameAndValue = homePage.GetComponentByID<RingsChartPart>("502721f8-6f32-43d8-b91a-bcbe9e62cbfe");

                //Validations for Property 'Label Type'
                //On ringsChartWithLabelAsName.
                FrameworkUnitTestAssertion.Assert(ringsChartWithLabelAsName.PieChart.HasPieLabel("Marlena", 10), "Fail: 'Marlena' ring label is not displayed on ringsChartWithLabelAsName.");
                //On ringsChartWithLabelAsNone.
                int RingLabelCount = ringsChartWithLabelAsNone.PieChart.TotalPieLabelsCount;
                // With label type None no labels are drawn, so the count must be exactly 0.
                FrameworkUnitTestAssertion.Assert(RingLabelCount == 0, "Fail: Not getting expected ring label count on ringsChartWithLabelAsNone, expected count as '0' but getting '" + RingLabelCount + "'.");
                //On ringsChartWithLabelAsValue.
                FrameworkUnitTestAssertion.Assert(ringsChartWithLabelAsValue.PieChart.HasPieLabel("6.2", 10), "Fail: '6.2' ring label is not displayed on ringsChartWithLabelAsValue.");
                //On ringsChartWithLabelAsNameAndValue.
                FrameworkUnitTestAssertion.Assert(ringsChartWithLabelAsNameAndValue.PieChart.HasPieLabel("Aldric 30", 10), "Fail: 'Aldric 30' ring label is not displayed on ringsChartWithLabelAsNameAndValue.");

                //Validations for Property 'Show Title'
                //On ringsChartWithLabelAsNone.
                FrameworkUnitTestAssertion.Assert(ringsChartWithLabelAsNone.PieChart.IsTitleDisplayed == true, "Fail: Title is not displayed on ringsChartWithLabelAsNone report viewer when passed value as true to its 'Show Title' property.");
                //On ringsChartWithLabelAsNameAndValue.
                FrameworkUnitTestAssertion.Assert(ringsChartWithLabelAsNameAndValue.PieChart.IsTitleDisplayed == false, "Fail: Title is displayed on ringsChartWithLabelAsNone report viewer when passed value as false to its 'Show Title' property.");
                //On ringsChartWithLabelAsValue.
                string ringChartTitle = ringsChartWithLabelAsValue.PieChart.Title;
                // The title must equal the configured text exactly, including the "||" separator.
                FrameworkUnitTestAssertion.Assert(ringChartTitle == "Label as Value || Show Title", "Fail: Given title is not displayed on ringsChartWithLabelAsValue report viewer, expected 'Label as Value || Show Title' but getting '" + ringChartTitle + "'.");

                //Validations for Property 'Show Data button'
                //On ringsChartWithLabelAsName.
                FrameworkUnitTestAssertion.Assert(ringsChartWithLabelAsName.PieChart.IsShowDataButtonDisplayed == true, "Fail: 'Show Data' button is not displayed on ringsChartWithLabelAsName report viewer when passed value as true to its 'Show data button' property.");
                //On ringsChartWithLabelAsNameAndValue.
                FrameworkUnitTestAssertion.Assert(ringsChartWithLabelAsNameAndValue.PieChart.IsShowDataButtonDisplayed == false, "Fail: 'Show Data' button is displayed on ringsChartWithLabelAsNameAndValue report viewer when passed value as false to its 'Show data button' property.");
                //Validating action of Show data button of ringsChartWithLabelAsName.
                ringsChartWithLabelAsName.PieChart.ClickOnShowDataButton();
                // The Show Data button opens the same drill dialog as a tracker click, but for the
                // whole report and not for one slice.
                DrillReportDialog drillDialog = new(page: homePage);
                drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded() == true, "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
                // The grid groups by name with Sum(age). The first sum, 30, matches the first
                // label "… 30" on the name-and-value chart.
                drillDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Aldric Sum(age): 30", "Amelie Sum(age): 57" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");
                drillDialog.Close();

                //Validation for 'Maximum Label Length'
                ringsChartWithLabelAsNameAndValue.PieChart.AssertPieLabels(new string[] { "Aldric 30", "Amelie 30", "Ma…lena 25", "Sh…rwin 22", }, "Fail: Not getting correct ring labels on ringsChartWithLabelAsNameAndValue, when maximum label length is set to 6.");
                // With maximum label length 6, the six-letter names stay whole and the two
                // seven-letter names show an ellipsis. The hover must therefore name the label
                // exactly as displayed, ellipsis character included.
                ringsChartWithLabelAsNameAndValue.PieChart.HoverOnPieTrackerByLable("Ma…lena 25");
                //Validating that tool tip is displayed after hovering on ring tracker on ringsChartWithLabelAsNameAndValue when maximum label length is set to 6.
                FrameworkUnitTestAssertion.Assert(ringsChartWithLabelAsNameAndValue.PieChart.IsToolTipDisplayed() == true, "Fail: Tool tip is not displayed after hover on ring tracker when maximum label length is set to 6");
                //Validating that tool tip on ringsChartWithLabelAsNameAndValue is having full legend name.
                string toolTipText = ringsChartWithLabelAsNameAndValue.PieChart.ToolTipText;
                // The tooltip keeps the full name, as "name: value", even though the label is
                // shortened.
                FrameworkUnitTestAssertion.Assert(toolTipText == "Marlena: 25", "Fail: Not getting expected text on tool tip when hovered on ring tracker having index as 2, expected 'Marlena' but getting '" + toolTipText + "'");
            });

        }

        /// <summary>
        /// Checks legend position, legend text type, slice border and tooltip display on six parts.
        /// </summary>
        [Test]
        public void PieSettingTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver: driver, folderId: "7cf4df60-90fd-11ea-ab6f-0c9d9266b5e4", pageName: "PieSettingTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Each part is named for its legend position or tooltip setting, and the
                // assertions below depend on how each part is configured.
                var ringsChartWithLegendPosiitionAsEast = homePage.GetComponentByID<RingsChartPart>("5b1bd047-fe53-4c00-88c5-a24f60597ae6");
                var ringsChartWithLegendPosiitionAsNorth = homePage.GetComponentByID<RingsChartPart>("5fb6b15c-67bf-47bf-84dc-f080bb660789");
                var ringsChartWithLegendPosiitionAsWest = homePage.GetComponentByID<RingsChartPart>("af5b47a8-7226-4403-a333-f5f6b676afb8");
                var ringsChartWithLegendPosiitionAsSouth = homePage.GetComponentByID<RingsChartPart>("726324cf-bd4c-4602-87d3-c3a2183bc214");
                var ringsChartWithLegendPosiitionAsOff = homePage.GetComponentByID<RingsChartPart>("75ba73fe-3524-4433-809a-d8a888d26ca1");
                var ringsChartWithShowTolTipAsFalse = homePage.GetComponentByID<RingsChartPart>("f4bc56af-56be-419f-b3ff-2ef4f923cf9b");


                //Validation for Legend Position.
                FrameworkUnitTestAssertion.Assert(ringsChartWithLegendPosiitionAsNorth.PieChart.HasPieTrackerByIndex(1, timeout: 5), "Fail: chartWithLegendPosiitionAsNorth does not has pie tracker with index as 1.");
                // A stroke-width of 0px shows that the slices are drawn without borders on this
                // part.
                ringsChartWithLegendPosiitionAsNorth.PieChart.AssertPieTrackerStyle(1, "stroke-width", "0px", "Fail: Border is displayed for ring trackers on chartWithLegendPosiitionAsNorth when 'Pie slices Have Border' has value as 'False'.");
                // Each legend is first confirmed as present (a wait of 10) and then checked for
                // position.
                FrameworkUnitTestAssertion.Assert(ringsChartWithLegendPosiitionAsEast.PieChart.IsLegendDisplayed(10) == true, "Fail: Legend id not displayed on chartWithLegendPosiitionAsEast report viewer.");
                FrameworkUnitTestAssertion.Assert(ringsChartWithLegendPosiitionAsEast.PieChart.MatchLegendPosition(LegendPosition.East) == true, "Fail: Legend is not displayed at East position on chartWithLegendPosiitionAsEast report viewer.");
                FrameworkUnitTestAssertion.Assert(ringsChartWithLegendPosiitionAsNorth.PieChart.IsLegendDisplayed(10) == true, "Fail: Legend id not displayed on chartWithLegendPosiitionAsNorth report viewer.");
                FrameworkUnitTestAssertion.Assert(ringsChartWithLegendPosiitionAsNorth.PieChart.MatchLegendPosition(LegendPosition.North) == true, "Fail: Legend is not displayed at North position on chartWithLegendPosiitionAsNorth report viewer.");
                FrameworkUnitTestAssertion.Assert(ringsChartWithLegendPosiitionAsWest.PieChart.IsLegendDisplayed(10) == true, "Fail: Legend id not displayed on chartWithLegendPosiitionAsWest report viewer.");
                FrameworkUnitTestAssertion.Assert(ringsChartWithLegendPosiitionAsWest.PieChart.MatchLegendPosition(LegendPosition.West) == true, "Fail: Legend is not displayed at West position on chartWithLegendPosiitionAsWest report viewer.");
                FrameworkUnitTestAssertion.Assert(ringsChartWithLegendPosiitionAsSouth.PieChart.IsLegendDisplayed(10) == true, "Fail: Legend id not displayed on chartWithLegendPosiitionAsSouth report viewer.");
                FrameworkUnitTestAssertion.Assert(ringsChartWithLegendPosiitionAsSouth.PieChart.MatchLegendPosition(LegendPosition.South) == true, "Fail: Legend is not displayed at South position on chartWithLegendPosiitionAsSouth report viewer.");
                // For Off the position check alone is used, with no display check.
                FrameworkUnitTestAssertion.Assert(ringsChartWithLegendPosiitionAsOff.PieChart.MatchLegendPosition(LegendPosition.Off) == true, "Fail: Legend is displayed on chartWithLegendPosiitionAsOff report viewer.");

                //Validation for Legend Type
                ringsChartWithLegendPosiitionAsEast.PieChart.AssertLegendText(new string[] { "Aldric 1", "Amelie 2", "Marlena 1", "Sherwin 1" }, "Fail: Not getting expected legend text on chartWithLegendPosiitionAsEast report viewer when given legend type as 'Name And Value'.");
                // With legend type Name the legend shows only names, and with Name And Value it
                // shows the same "name count" text as the matrix labels.
                ringsChartWithLegendPosiitionAsNorth.PieChart.AssertLegendText(new string[] { "Aldric", "Amelie", "Marlena", "Sherwin" }, "Fail: Not getting expected legend text on chartWithLegendPosiitionAsNorth report viewer when given legend type as 'Name'.");
                // With legend type Value only the counts remain, 1, 2, 1 and 1, in tracker order.
                ringsChartWithLegendPosiitionAsSouth.PieChart.AssertLegendText(new string[] { "1", "2", "1", "1" }, "Fail: Not getting expected legend text on chartWithLegendPosiitionAsSouth report viewer when given legend type as 'Value'.");
                // This part has legend type None, so no legend should appear within the wait of 5.
                FrameworkUnitTestAssertion.Assert(ringsChartWithShowTolTipAsFalse.PieChart.IsLegendDisplayed(5) == false, "Fail: Legend is displayed on chartWithShowTolTipAsFalse part even when Legend Type set to 'None'.");

                //Validation for 'Show Tool Tip'
                ringsChartWithShowTolTipAsFalse.PieChart.HoverOnPieTrackerByIndex(3);
                // With Show Tool Tips set to false, hovering the fourth tracker must show no
                // tooltip.
                FrameworkUnitTestAssertion.Assert(ringsChartWithShowTolTipAsFalse.PieChart.IsToolTipDisplayed() == false, "Fail: Tool tip is displayed after hover on ring tracker having index as 3 of chartWithShowTolTipAsFalse when 'Show Tool Tips' property is set to false.");

                // The legend-off part serves as the positive tooltip case because its tooltips are
                // on.
                ringsChartWithLegendPosiitionAsOff.PieChart.HoverOnPieTrackerByIndex(3);
                FrameworkUnitTestAssertion.Assert(ringsChartWithLegendPosiitionAsOff.PieChart.IsToolTipDisplayed() == true, "Fail: Tool tip is not displayed after hover on ring tracker having index as 3 of chartWithLegendPosiitionAsOff when 'Show Tool Tips' property is set to true.");
                string toolTipText = ringsChartWithLegendPosiitionAsOff.PieChart.ToolTipText;
                // The tooltip text uses the "name: value" form, here with the fourth group's count
                // of 1.
                FrameworkUnitTestAssertion.Assert(toolTipText == "Sherwin: 1", "Fail: Not getting expected text on tool tip when on ring tracker having index as 3 of chartWithLegendPosiitionAsOff when 'Show Tool Tips' property is set to true, expected 'Sherwin' but getting '" + toolTipText + "'");
            });

        }
    }
}
