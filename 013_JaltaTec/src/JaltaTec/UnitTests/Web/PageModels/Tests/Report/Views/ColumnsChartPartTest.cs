/*
 * Three NUnit tests drive a browser through WebTestRunner.RunTest to check column-chart parts on
 * portal pages. Each test builds a HomePage for one page ID and a page name, waits up to ten
 * seconds for the portal spinner, and then fetches chart parts by their component IDs. The tests
 * then assert on what the browser renders: axis and column labels, colors, CSS styles, part
 * settings, and the dialogs, menus and navigation a click on the chart opens. The steps inside a
 * test run in a fixed order. A click opens a dialog or menu, the test checks it and closes it, and
 * only then do the later checks read the page again.
 */
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    [TestFixture]
    public class ColumnsChartPartTest : BaseUnitTest
    {
        /// <summary>
        /// Follows the click-through paths of three charts in turn: a matrix-mode chart, a
        /// subtotals-mode chart and a multiple-series chart. Closing each dialog before moving on
        /// keeps the next chart reachable on the page.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // Every page object in the lambda is built from the driver that RunTest passes in, so
            // all of them act on the same browser session.
            WebTestRunner.RunTest((driver) =>
            {
                // Given
                HomePage homePage = new HomePage(driver, "e8314979-8dfd-11ea-ab62-0c9d9266b5e4", "BasicTestPage");

                // Component lookups that run while the portal is still loading would search a page
                // that is not yet complete, so the wait comes first.
                homePage.WaitForPortalSpinner(System.TimeSpan.FromSeconds(10));

                // The GUID strings are component IDs set on the test page, so parts are found by
                // ID rather than by title or position. If a part is moved or recreated on the
                // page, this ID has to be updated.
                ColumnsChartPart columnsChartWithMatrixMode = homePage.GetComponentByID<ColumnsChartPart>("7a4f70e0-425c-4bdb-9c85-05a3662d929f");

                // All three parts are fetched once here and reused after each dialog closes. Later
                // steps depend on these objects still pointing at live parts.
                ColumnsChartPart columnsChartWithSubTotalsMode = homePage.GetComponentByID<ColumnsChartPart>("86929bda-56d8-4940-95b2-cb9024eeb4dd");

                ColumnsChartPart columnsChartWithMultipleSeries = homePage.GetComponentByID<ColumnsChartPart>("d7592c16-76d5-4a21-95d6-db6c740bd292");

                // Then
                columnsChartWithMatrixMode.ColumnChart.AsssertAxisLabelCount(16, "Fail: Not getting expected axis label count on columnsChartWithMatrixMode.");

                // When
                columnsChartWithMatrixMode.OpenChartConfiguration().SetShowElementLabels(true).Save();

                // Then
                columnsChartWithMatrixMode.WaitUntilSpinnerGone();
                // The element labels exist only after Save has applied the setting and the spinner
                // is gone, which is why this check comes after WaitUntilSpinnerGone. The expected
                // array holds five "1" labels, one for each column tracker checked below.
                columnsChartWithMatrixMode.ColumnChart.AssertColumnsLabels(new string[] { "1", "1", "1", "1", "1" }, "Fail: Not getting correct column labels on columnsChartWithMatrixMode");

                // Then
                FrameworkUnitTestAssertion.Assert(columnsChartWithMatrixMode.ColumnChart.HasColumnsTrackerViaY_AxisLabel("1", 5), "Fail: Column tracker is not displayed at '1' Y_Axis label on columnsChartWithMatrixMode report viewer.");

                // When
                columnsChartWithMatrixMode.ColumnChart.ClickOnColumnsTrackerViaY_AxisLabel("1");

                // In matrix mode a column click opens the drill dialog directly, and the dialog
                // object is built only after that click. The subtotals chart below opens an action
                // menu instead.
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage);

                // The GridView checks that follow read the grid, so the dialog is switched to grid
                // mode before any of them run.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                //Then 
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on column tracker.");

                //Then
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "False [Is Married] Minimum(age): 27,Minimum(height): 6", "Adrian [First Name] Minimum(age): 27,Minimum(height): 6" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on column tracker of matrix mode.");

                //Then
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new string[] { "27" },
                    "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on column tracker of matrix mode.");

                // When
                drillReportDialog.Close();

                // Then
                columnsChartWithSubTotalsMode.ColumnChart.AsssertAxisLabelCount(9, "Fail: Not getting expected axis label count on columnsChartWithSubTotalsMode.");

                // When
                columnsChartWithSubTotalsMode.OpenChartConfiguration().SetShowElementLabels(true).Save();

                // Then
                columnsChartWithSubTotalsMode.WaitUntilSpinnerGone();
                // Element labels were just turned on for this chart, so the trackers at the "3"
                // label are counted only after the spinner has cleared.
                FrameworkUnitTestAssertion.Assert(columnsChartWithSubTotalsMode.ColumnChart.HasColumnsTrackerViaY_AxisLabel("3", 5), "Fail: Column tracker is not displayed at '3' Y_Axis label on chartWithLabelAsName report viewer.");

                // In subtotals mode the "True 2" x-axis group is expected to hold a single bar
                // labelled "2". The multiple-series chart below holds three bars under the same
                // label.
                columnsChartWithSubTotalsMode.ColumnChart.AssertBarsUnderX_AxisLabel("True 2", new string[] { "2" });

                // When
                columnsChartWithSubTotalsMode.ColumnChart.ClickOnColumnsTrackerViaY_AxisLabel("3");

                // Because this report has more than one grouping, the click yields a context menu
                // rather than a dialog. The menu object is created after the click so that it
                // binds to the menu now open.
                ContextMenu actionMenu = new ContextMenu(driver);

                // Then
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on column tracker on columnsChartWithSubTotalsMode whose report has multiple grouping.");
                // Actions are matched by their visible text, so the menu entry has to read exactly
                // "Browse False" for this check and the click below to work.
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Browse False", 5), "Fail: 'Browse False' action is not present on action menu when clicked on column tracker on columnsChartWithSubTotalsMode whose report has multiple grouping.");

                // When
                actionMenu.ClickOnAction("Browse False");
                // The browse action loads the drill dialog behind a spinner. Waiting here keeps
                // the new DrillReportDialog from being built before the dialog exists.
                actionMenu.WaitUntilSpinnerGone();

                // The variable is reused, but the earlier dialog has been closed. A fresh object
                // is needed so that it binds to the dialog that was just opened.
                drillReportDialog = new DrillReportDialog(homePage);

                // As before, the grid assertions need grid mode. A newly opened dialog has to be
                // switched again.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Then 
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on column tracker.");

                // Then
                string[] expectedRowHeader = new string[] { "False [Is Married] Minimum(age): 22,Minimum(height): 6", "Adrian [First Name] Minimum(age): 27,Minimum(height): 6", "Marlena [First Name] Minimum(age): 25,Minimum(height): 6", "Stephan [First Name] Minimum(age): 22,Minimum(height): 6" };
                // The first header is the "False" group, and three name sub-groups follow it. The
                // group's Minimum(age) of 22 is the lowest of the sub-group minimums 27, 25 and
                // 22, and Minimum(height) is 6 at both levels.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(expectedRowHeader, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on column tracker of report sub totals mode.");

                // Then
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[] { "6.000000000", "5.500000000", "6.200000000" },
                    "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on column tracker of report sub totals mode.");

                // When
                drillReportDialog.Close();

                // When
                int columnTrackersCount = columnsChartWithMultipleSeries.ColumnChart.TotalCountOfColumnsTrackers;

                // Then
                FrameworkUnitTestAssertion.Assert(columnTrackersCount == 6, $"Fail: Not getting expected numbers of column trackers on columnsChartWithMultipleSeries, expected '6' but getting '{columnTrackersCount}'.");

                // When
                columnsChartWithMultipleSeries.OpenChartConfiguration().SetShowElementLabels(true).Save();

                // Then
                columnsChartWithMultipleSeries.WaitUntilSpinnerGone();

                // Colors are given as rgb strings. The trailing 0 is passed unchanged in all three
                // calls. Each bar is located by its label text, so these checks depend on element
                // labels having been switched on just above.
                columnsChartWithMultipleSeries.ColumnChart.AssertAppliedColorViabBarLabelText("30", "rgb(110, 170, 46)", "Fail: Given color is not applied on column tracker of '30' Y_Axis on columnsChartWithMultipleSeries.", 0);
                // The "5.1" bar is expected in a blue tone that differs from the green "30" bar
                // and the red "2" bar, which shows that separate series get separate colors.
                columnsChartWithMultipleSeries.ColumnChart.AssertAppliedColorViabBarLabelText("5.1", "rgb(0, 132, 180)", "Fail: Given color is not applied on column tracker with text 5.1 on columnsChartWithMultipleSeries.", 0);
                // The third series bar, labelled "2", is checked the same way, with its own rgb
                // value.
                columnsChartWithMultipleSeries.ColumnChart.AssertAppliedColorViabBarLabelText("2", "rgb(191, 0, 0)", "Fail: Given color is not applied on column tracker with text 2 on columnsChartWithMultipleSeries.", 0);

                // With multiple series, the single "True 2" x-axis group carries three bars, 30, 2
                // and 5.1, instead of the single bar seen in subtotals mode.
                columnsChartWithMultipleSeries.ColumnChart.AssertBarsUnderX_AxisLabel("True 2", new string[] { "30", "2", "5.1" });

                // When
                columnsChartWithMultipleSeries.ColumnChart.ClickOnBarTrackerViaLabelText("5.5");
                // A bar click on this multi-grouped report opens a context menu. As before, the
                // menu object is rebuilt after the click so that it refers to the new menu.
                actionMenu = new ContextMenu(driver);

                // Then
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker on columnsChartWithMultipleSeries whose report has multiple grouping.");
                // This chart offers "Go To False", which navigates the chart itself into the False
                // group instead of opening a drill dialog.
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Go To False", 5), "Fail: 'Go To False' action is not present on action menu when clicked on column tracker on chartWithLabelAsValue whose report has multiple grouping.");

                // When
                actionMenu.ClickOnAction("Go To False");
                // Navigation redraws the chart behind a spinner, and the checks below read the
                // redrawn view.
                actionMenu.WaitUntilSpinnerGone();

                // After "Go To", the chart must be loaded again before its breadcrumb and labels
                // can be read.
                FrameworkUnitTestAssertion.Assert(columnsChartWithMultipleSeries.ColumnChart.IsViewLoaded(), "Fail: Bars Chart view is not loaded after clicking on 'Go To False' action.");
                // The back button is what GoBack uses at the end of the test to return to the top
                // level.
                FrameworkUnitTestAssertion.Assert(columnsChartWithMultipleSeries.GoBackButtonDisplayed, "Fail: Breadcrumb is not displayed on columns chart view after clicking on 'Go To False' action.");
                // The gone-to path is expected to read "False", the group chosen in the menu.
                columnsChartWithMultipleSeries.AssertGoneToPath("False");
                // The six labels are the three ages 27, 25 and 22 followed by the three heights 6,
                // 5.5 and 6.2 of the False group. These match the minimums and Height values seen
                // in the subtotals drill dialog.
                columnsChartWithMultipleSeries.ColumnChart.AssertColumnsLabels(new string[] { "27", "25", "22", "6", "5.5", "6.2" }, "Fail: Not getting correct column tracker label on columns chart view after clicking on 'Go To False' action.");

                // When
                columnsChartWithMultipleSeries.ColumnChart.ClickOnBarTrackerViaLabelText("6.2");

                // Inside the drilled-down level a bar click opens the drill dialog directly, with
                // no action menu, so the dialog object is built straight after the click.
                drillReportDialog = new DrillReportDialog(homePage);

                // Grid mode is set again because this is a newly opened dialog.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Then 
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on column tracker.");

                // The "6.2" bar belongs to one record, so the grid shows only the False group row
                // and the single name row whose Minimum(age) is 22.
                expectedRowHeader = new string[] { "False [Is Married] Minimum(age): 22,Minimum(height): 6", "Stephan [First Name] Minimum(age): 22,Minimum(height): 6" };

                // Then
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(expectedRowHeader,
                    "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on column tracker.");

                // Then
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Is Married", 3, new string[] { "False" },
                    "Fail: Not getting expected values under 'Is Married' column on report drill down dialog which is opened after clicking on column tracker.");

                // When
                drillReportDialog.Close();

                // When
                columnsChartWithMultipleSeries.GoBack();
                // GoBack returns the chart to the top level through the breadcrumb. The spinner
                // wait is reached through the action menu object, and the reload has to finish
                // before IsViewLoaded is checked.
                actionMenu.WaitUntilSpinnerGone();

                // Then
                FrameworkUnitTestAssertion.Assert(columnsChartWithMultipleSeries.ColumnChart.IsViewLoaded(), "Fail: Bars Chart view is not loaded after navigating back to charts from 'Go To False' action .");
            });
        }

        /// <summary>
        /// Checks part-level settings only (type, help text, visibility, enabled state, title and
        /// title-bar options, CSS styles) without clicking on any chart.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // As in the other tests, all lookups use the driver supplied by RunTest.
            WebTestRunner.RunTest((driver) =>
            {
                // Given
                HomePage homePage = new HomePage(driver, "e8314979-8dfd-11ea-ab62-0c9d9266b5e4", "BasicPropertyTestPage");

                // Parts must be present before they are looked up by ID, so the spinner wait comes
                // first.
                homePage.WaitForPortalSpinner(System.TimeSpan.FromSeconds(10));

                // Each of the seven parts fetched here is set up on the page with one different
                // property. Each assertion below reads the part whose setting it tests.
                ColumnsChartPart columnsChartPartAsBaseContent = homePage.GetComponentByID<ColumnsChartPart>("6ad6b0b3-cf5c-498b-a80e-4266d3b4d838");

                ColumnsChartPart columnsChartPartAsContainer = homePage.GetComponentByID<ColumnsChartPart>("9144f35c-31fb-427d-82b6-704a3863683f");

                // The initially hidden part is still looked up by its ID. It is used only to
                // confirm that IsVisible is false.
                ColumnsChartPart columnsChartPartInitiallyHidden = homePage.GetComponentByID<ColumnsChartPart>("b11e0226-22d0-431a-bd72-4087ea8edec9");

                // This part is set up as both disabled and of the Child type, and it is used for
                // both kinds of check below.
                ColumnsChartPart columnsChartPartInitiallyDisable = homePage.GetComponentByID<ColumnsChartPart>("22b98a06-b358-40b1-9960-4cacb78d0d5a");

                // Used only for the "Chromeless" part-type check.
                ColumnsChartPart columnsChartPartWithChromolessType = homePage.GetComponentByID<ColumnsChartPart>("7cf54f3b-7012-4648-9356-48e5063c4d66");

                // Used only to confirm that its title bar is hidden.
                ColumnsChartPart columnsChartPartWithHiddenTitleBar = homePage.GetComponentByID<ColumnsChartPart>("ececbc9f-dd48-491e-89f8-39d51fbc869a");

                // Used only for the title and chart-container CSS checks at the end of the test.
                ColumnsChartPart columnsChartPartWithCSSStyle = homePage.GetComponentByID<ColumnsChartPart>("d013feb5-9022-4ea2-9a65-66f9ad52cdc4");

                // Then
                FrameworkUnitTestAssertion.Assert(columnsChartPartAsBaseContent.IsPartTypeMatching("BaseContent"), $"Fail: Part type is not matched with Expected Part type for {nameof(columnsChartPartAsBaseContent)}");
                // Part types are matched by name strings, so the strings here must match the type
                // names the page reports.
                FrameworkUnitTestAssertion.Assert(columnsChartPartAsContainer.IsPartTypeMatching("Container"), $"Fail: Part type is not matched with Expected Part type for {nameof(columnsChartPartAsContainer)}");
                // The disabled part doubles as the Child-type example, as its title checked below
                // also states.
                FrameworkUnitTestAssertion.Assert(columnsChartPartInitiallyDisable.IsPartTypeMatching("Child"), $"Fail: Part type is not matched with Expected Part type for {nameof(columnsChartPartInitiallyDisable)}");
                // Chromeless is the fourth part-type string checked, on its own dedicated part.
                FrameworkUnitTestAssertion.Assert(columnsChartPartWithChromolessType.IsPartTypeMatching("Chromeless"), $"Fail: Part type is not matched with Expected Part type for {nameof(columnsChartPartWithChromolessType)}");

                // The expected help text comes from the shared WebTestConstants.HelpMessage. The
                // page's help setting and that constant have to change together.
                FrameworkUnitTestAssertion.Assert(columnsChartPartAsBaseContent.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Help message does not matched on {nameof(columnsChartPartAsBaseContent)}. " +
                    $"Expected '{WebTestConstants.HelpMessage}' and actual is '{columnsChartPartAsBaseContent.HelpMessage}'");


                // Visibility is tested in both directions: the base-content part must be shown and
                // the initially hidden one must not.
                FrameworkUnitTestAssertion.Assert(columnsChartPartAsBaseContent.IsVisible, $"Fail: {nameof(columnsChartPartAsBaseContent)} is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!columnsChartPartInitiallyHidden.IsVisible, $"Fail: {nameof(columnsChartPartInitiallyHidden)} is visible, even after making its 'Initially Visible' property as false.");
                // Enabled state is tested the same way, with the container part enabled and the
                // Child part disabled.
                FrameworkUnitTestAssertion.Assert(columnsChartPartAsContainer.IsEnable, $"Fail: {nameof(columnsChartPartAsContainer)} is not enable, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!columnsChartPartInitiallyDisable.IsEnable, $"Fail: {nameof(columnsChartPartInitiallyDisable)} is enable, even after making its 'Initially Enable' property as false.");

                // The title is compared as an exact string, so any change to this part's title on
                // the page breaks this check.
                FrameworkUnitTestAssertion.Assert(columnsChartPartInitiallyDisable.Header.Title == "Columns Chart As Child Type and initially Disabled",
                    $"Fail: Title of {nameof(columnsChartPartInitiallyDisable)} is not matching to expected title, expected 'Columns Chart As Child Type and initially Disabled' and actual is " +
                    $"'{columnsChartPartInitiallyDisable.Header.Title}'. ");

                // Title-bar size is checked twice, once through the IsTitleBarSmall flag and once
                // through AssertTitleBarStyle, and the two have to agree.
                FrameworkUnitTestAssertion.Assert(columnsChartPartAsBaseContent.Header.IsTitleBarSmall, $"Fail: {nameof(columnsChartPartAsBaseContent)} does not obey 'Use Small TitleBar' property as true");
                columnsChartPartAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                // The container part provides the opposite case, a large title bar, checked both
                // ways as well.
                FrameworkUnitTestAssertion.Assert(!columnsChartPartAsContainer.Header.IsTitleBarSmall, $"Fail: {nameof(columnsChartPartAsContainer)} does not obey 'Use Small TitleBar' property as false");
                columnsChartPartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);
                // The hidden-title-bar setting is checked in both directions: shown on the Child
                // part and hidden on its own part.
                FrameworkUnitTestAssertion.Assert(!columnsChartPartInitiallyDisable.Header.IsTitleBarHidden, $"Fail: TitleBar on {nameof(columnsChartPartInitiallyDisable)} is not visible, even after passing No to its 'Hide TitleBar' property.");
                FrameworkUnitTestAssertion.Assert(columnsChartPartWithHiddenTitleBar.Header.IsTitleBarHidden, $"Fail: TitleBar on {nameof(columnsChartPartWithHiddenTitleBar)} is visible, even after passing Yes to its 'Hide TitleBar' property.");

                // Then
                columnsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("color", "rgba(165, 42, 42, 1)", $"Fail: Expected color is not applied on title of {nameof(columnsChartPartWithCSSStyle)}");
                // The title styles are checked one CSS property at a time, each against an exact
                // expected string such as "14px" or "serif".
                columnsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("font-size", "14px", $"Fail: Expected font-size is not applied on title of {nameof(columnsChartPartWithCSSStyle)}");
                columnsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("font-family", "serif", $"Fail: Expected font-family is not applied on title of {nameof(columnsChartPartWithCSSStyle)}");
                // The border-width, border-style and border-color checks together describe one
                // solid 2px border around the title.
                columnsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("border-width", "2px", $"Fail: Expected border-width is not applied on title of {nameof(columnsChartPartWithCSSStyle)}");
                columnsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("border-style", "solid", $"Fail: Expected border-style is not applied on title of {nameof(columnsChartPartWithCSSStyle)}");
                columnsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("border-color", "rgba(0, 0, 255, 255)", $"Fail: Expected border-color is not applied on title of {nameof(columnsChartPartWithCSSStyle)}");
                // The background color is written with an alpha of 1, while the border color above
                // uses 255. Each is compared exactly as written.
                columnsChartPartWithCSSStyle.ColumnChart.AssertTitleStyle("background-color", "rgba(250, 235, 215, 1)", $"Fail: Expected background-color is not applied on title of {nameof(columnsChartPartWithCSSStyle)}");

                // The chart container is a separate element from the title, with its own border
                // and background, so its styles are checked separately.
                columnsChartPartWithCSSStyle.ColumnChart.AssertChartContainerStyle("border-width", "2px", $"Fail: Expected border-width is not applied on chart container of {nameof(columnsChartPartWithCSSStyle)}");
                columnsChartPartWithCSSStyle.ColumnChart.AssertChartContainerStyle("border-style", "solid", $"Fail: Expected border-style is not applied on chart container of {nameof(columnsChartPartWithCSSStyle)}");
                // The container border is expected in red, unlike the blue title border, so the
                // two elements cannot be confused.
                columnsChartPartWithCSSStyle.ColumnChart.AssertChartContainerStyle("border-color", "rgba(255, 0, 0, 255)", $"Fail: Expected border-color is not applied on chart container of {nameof(columnsChartPartWithCSSStyle)}");
                // The container background is expected in grey. This is the last style check in
                // the test.
                columnsChartPartWithCSSStyle.ColumnChart.AssertChartContainerStyle("background-color", "rgba(192, 192, 192, 1)", $"Fail: Expected background-color is not applied on chart container of {nameof(columnsChartPartWithCSSStyle)}");
            });
        }

        /// <summary>
        /// Compares four charts that differ in label mode (name, none, value, and name and value),
        /// plus their title, show-data, axis-range, tooltip and default-color settings.
        /// </summary>
        [Test]
        public void ChartSettingsTest()
        {
            // All lookups and actions in this test go through the driver supplied by RunTest.
            WebTestRunner.RunTest((driver) =>
            {
                // Given
                HomePage homePage = new HomePage(driver, "e8314979-8dfd-11ea-ab62-0c9d9266b5e4", "ChartSettingsTestPage");

                // The chart parts are looked up only after the portal spinner has cleared.
                homePage.WaitForPortalSpinner(System.TimeSpan.FromSeconds(10));

                // The four parts fetched here differ in their label setting. Other settings
                // checked below (title, show data, min, max, step) are spread across them.
                ColumnsChartPart columnsCharWithLabelAsName = homePage.GetComponentByID<ColumnsChartPart>("22fe1589-dc15-4381-813b-1f1e0f45d8ad");

                ColumnsChartPart columnsCharWithLabelAsNone = homePage.GetComponentByID<ColumnsChartPart>("256ee3b6-1d4c-448a-9316-374d6b11b7d3");

                ColumnsChartPart columnsCharWithLabelAsValue = homePage.GetComponentByID<ColumnsChartPart>("659fb463-29f9-4176-96aa-96e02bce86cb");

                ColumnsChartPart columnsCharWithLabelAsNameAndValue = homePage.GetComponentByID<ColumnsChartPart>("f01f737e-4cca-4b0c-8833-2aeda9c57048");

                // In name mode the axis shows category names rather than values.
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsName.ColumnChart.HasAxisLabel("Adrian"), "Fail: 'Adrian' axis label is not displayed on columnsCharWithLabelAsName.");

                // Then
                columnsCharWithLabelAsNone.ColumnChart.AsssertAxisLabelCount(11, "Fail: Not getting expected axis label count on columnsCharWithLabelAsNone.");

                // Then
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsValue.ColumnChart.HasAxisLabel("5.1"), "Fail: '5.1' axis label is not displayed on columnsCharWithLabelAsValue.");
                // In name-and-value mode the label is the name, a space and the value, as in the
                // label ending in " 57".
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsNameAndValue.ColumnChart.HasAxisLabel("Adrian 57"), "Fail: 'Adrian 57' axis label is not displayed on columnsCharWithLabelAsNameAndValue.");

                // Then
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsNone.ColumnChart.IsTitleDisplayed, "Fail: Title is not displayed on columnsCharWithLabelAsNone when passed value as true to its 'Show Title' property.");
                // This chart has Show Title off, so its title must be absent.
                FrameworkUnitTestAssertion.Assert(!columnsCharWithLabelAsNameAndValue.ColumnChart.IsTitleDisplayed, "Fail: Title is displayed on columnsCharWithLabelAsNone when passed value as false to its 'Show Title' property.");
                string actualTitle = columnsCharWithLabelAsValue.ColumnChart.Title;
                // The expected title itself spells out the step of 0.4, minimum of 4.7 and maximum
                // of 6.2 that the axis checks below rely on.
                string expectedTitle = "Label as Value || Step Value 0.4 || Min Value 4.7 || Max Value 6.2";
                FrameworkUnitTestAssertion.Assert(actualTitle == expectedTitle, $"Fail: Given title is not displayed on columnsCharWithLabelAsValue, expected '{expectedTitle}' but getting '{actualTitle}'.");

                // Then
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsName.ColumnChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is not displayed on columnsCharWithLabelAsName when passed value as true to its 'Show data button' property.");
                // The show-data setting is checked in both directions: the button is shown on the
                // name chart and hidden on the name-and-value chart.
                FrameworkUnitTestAssertion.Assert(!columnsCharWithLabelAsNameAndValue.ColumnChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is displayed on columnsCharWithLabelAsNameAndValue when passed value as false to its 'Show data button' property.");

                // When
                columnsCharWithLabelAsName.ColumnChart.ClickOnShowDataButton();
                // The Show Data button opens the drill dialog directly. The dialog object is built
                // after the click.
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage);

                // Grid mode is needed for the grouping-header check that follows.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Then 
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");

                // Then
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Aaron Sum(age): 30", "Adrian Sum(age): 57" },
                    "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");

                // When
                drillReportDialog.Close();

                // Then
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsValue.ColumnChart.HasAxisLabel("4.7"), "Fail: '4.7' axis label is not displayed on columnsCharWithLabelAsValue, when Min value is set to 4.7");
                // From a minimum of 4.7 with step 0.4 the ticks are 4.7, 5.1, 5.5 and 5.9, so 4.9
                // falls between two steps and must not appear.
                FrameworkUnitTestAssertion.Assert(!columnsCharWithLabelAsValue.ColumnChart.HasAxisLabel("4.9", 2), "Fail: '4.9' axis label is displayed on columnsCharWithLabelAsValue, when step value is set to 0.4");
                // 5.5 is 4.7 plus two steps, so it must appear.
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsValue.ColumnChart.HasAxisLabel("5.5"), "Fail: '5.5' axis label is not displayed on columnsCharWithLabelAsValue, when step value is set to 0.4");
                // 5.9 is 4.7 plus three steps, so it must appear.
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsValue.ColumnChart.HasAxisLabel("5.9"), "Fail: '5.9' axis label is not displayed on columnsCharWithLabelAsValue, when step value is set to 0.4");
                // The next step, 6.3, would pass the maximum of 6.2, so it must not appear.
                FrameworkUnitTestAssertion.Assert(!columnsCharWithLabelAsValue.ColumnChart.HasAxisLabel("6.3", 2), "Fail: '6.3' axis label is displayed on columnsCharWithLabelAsValue, when step value is set to 0.4 and max value is 6.2");

                // With the minimum set to 2.5, labels at or above 2.5 such as 2.5 and 2.8 appear,
                // while values below it such as 2 and 0 must be absent.
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsNone.ColumnChart.HasAxisLabel("2.5"), "Fail: '2.5' axis label is not displayed on columnsCharWithLabelAsNone, when Min value is set to 2.5");
                // 2 lies below the 2.5 minimum, so its label must be absent.
                FrameworkUnitTestAssertion.Assert(!columnsCharWithLabelAsNone.ColumnChart.HasAxisLabel("2", 2), "Fail: '2' axis label is displayed on columnsCharWithLabelAsNone, when Min value is set to 2.5");
                // 2.8 lies above the 2.5 minimum and is expected as a label.
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsNone.ColumnChart.HasAxisLabel("2.8"), "Fail: '2.8' axis label is not displayed on columnsCharWithLabelAsNone, when Min value is set to 2.5");
                // With the axis starting at 2.5, 0 must not appear as a label either.
                FrameworkUnitTestAssertion.Assert(!columnsCharWithLabelAsNone.ColumnChart.HasAxisLabel("0", 2), "Fail: '0' axis label is displayed on columnsCharWithLabelAsNone, when Min value is set to 2.5");

                // A maximum of 35 caps the axis, so 35 and 20 appear as labels.
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsNameAndValue.ColumnChart.HasAxisLabel("35"), "Fail: '35' axis label is not displayed on columnsCharWithLabelAsNameAndValue, when Max value is set to 35");
                // 20 lies below the maximum of 35 and is expected as a label.
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsNameAndValue.ColumnChart.HasAxisLabel("20"), "Fail: '22' axis label is not displayed on columnsCharWithLabelAsNameAndValue, when Max value is set to 35");
                // 57 is absent as an axis label even though one bar's value is 57 (seen in the "…
                // 57" label), because it lies above the 35 maximum.
                FrameworkUnitTestAssertion.Assert(!columnsCharWithLabelAsNameAndValue.ColumnChart.HasAxisLabel("57", 2), "Fail: '57' axis label is displayed on columnsCharWithLabelAsNameAndValue, when Max value is set to 5");
                // With a maximum label length of 6, a longer name is shortened with an ellipsis in
                // the middle, while the value part stays whole.
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsNameAndValue.ColumnChart.HasAxisLabel("Ma…lena 25"), "Fail: 'Ma…ena 25' axis label is not displayed on columnsCharWithLabelAsNameAndValue, when maximum label length is set to 6");
                // A name of exactly six characters is not shortened.
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsNameAndValue.ColumnChart.HasAxisLabel("Adrian 57"), "Fail: 'Adrian 57' axis label is not displayed on columnsCharWithLabelAsNameAndValue, when maximum label length is set to 6");

                // Hovering the tracker at the "30" y-axis label brings up the tooltip that the
                // next checks read.
                columnsCharWithLabelAsNameAndValue.ColumnChart.HoverOnColumnsTrackerViaY_AxisLabel("30");
                // The tooltip must appear before its text can be read.
                FrameworkUnitTestAssertion.Assert(columnsCharWithLabelAsNameAndValue.ColumnChart.IsToolTipDisplayed(), "Fail: Tool tip is not displayed after hover on column tracker when maximum label length is set to 6 ");

                // The tooltip text is read once and reused in both the comparison and the failure
                // message.
                string value = columnsCharWithLabelAsNameAndValue.ColumnChart.ToolTipText;

                // The tooltip shows the full name, a colon, a space and the value, without the
                // truncation applied to axis labels.
                FrameworkUnitTestAssertion.Assert(value == "Aaron: 30", $"Fail: Not getting expected text on tool tip when hovered on column tracker of '30' Y_label axis, expected 'Aaron: 30' but getting '{value}'");

                // Then
                columnsCharWithLabelAsValue.ColumnChart.AssertAppliedColorViabBarLabelText("5.5", BaseChartsView.DEFAULT_COLOR_1, "Fail: Default color is not applied to the column chart area of columnsCharWithLabelAsName when no color is given.", 0);
                // With no colors configured, bars take the BaseChartsView default color constants:
                // the "5.5" bar gets DEFAULT_COLOR_1 and the "5.1" bar gets DEFAULT_COLOR_4.
                columnsCharWithLabelAsValue.ColumnChart.AssertAppliedColorViabBarLabelText("5.1", BaseChartsView.DEFAULT_COLOR_4, "Fail: Default color is not applied to the column chart area of columnsCharWithLabelAsName when no color is given.", 0);
            });
        }
    }
}
