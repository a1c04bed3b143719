/*
 * Selenium-driven NUnit tests check how pie charts render and behave inside report viewer parts on
 * portal test pages. Each test passes a lambda to WebTestRunner.RunTest, which supplies the web
 * driver. The lambda opens a HomePage and waits for its spinner. It then finds ReportViewerPart
 * components by fixed IDs and switches each one to chart mode with the pie type. Finally it
 * asserts labels, legends, tooltips, slice styles and drill-down behaviour. Clicking a slice or a
 * Show Data button opens a DrillReportDialog or a ContextMenu, which is built after the click and
 * closed before the chart is used again. The last test checks that selecting rows in parent grids
 * changes the data in child charts.
 */
using System;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// The category attribute files these tests under three groups, so a framework test run
    /// filtered by any one of those category names picks up the whole fixture.
    /// </summary>
    [FrameworkUnitTestCategory(new string[] { "Page Controls", "Page Reports", "Charts" })]
    [TestFixture]
    public class PiesChartViewTest : BaseUnitTest
    {
        // Checks display properties of four pie charts on one page: label modes, title visibility
        // and text, the Show Data button and its drill dialog, label truncation, and tooltips. All
        // four parts are switched to the pie view before any assertion, so the later checks read
        // pie markup and not the report's default view.
        [Test]
        public void BasicPropertyTest()
        {
            // RunTest owns the driver's lifetime; every page model in the lambda is built from
            // this driver and must not be kept after the lambda returns.
            WebTestRunner.RunTest((driver) =>
            {
                // The second argument identifies the portal and the third names the test page. The
                // part IDs used below are looked up on this page, so changing the page name means
                // rechecking every ID.
                var homePage = new HomePage(driver, "0272eead-7b25-11ea-8436-00155d0a2c01", "BasicPropertyTestPage");
                // Waits up to ten seconds for the portal spinner, so that component lookups do not
                // run against a page that is still loading.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // The variable names record each part's label setting (name, none, value, or name
                // and value). The asserts below rely on that mapping, so a different ID needs
                // matching expectations.
                var reportViewerPartchartWithLabelAsName = homePage
                    .GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                // The view mode is set before the chart type because ChartView.Type selects a
                // sub-view of the chart mode, and the same two-step order is repeated for every
                // part.
                reportViewerPartchartWithLabelAsName.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.Type = ChartTypes.Pies;

                var reportViewerPartchartWithLabelAsNone = homePage
                    .GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
                reportViewerPartchartWithLabelAsNone.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartchartWithLabelAsNone.ReportViewer.ChartView.Type = ChartTypes.Pies;

                var reportViewerPartchartWithLabelAsValue = homePage
                    .GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewerPartchartWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Pies;

                var reportViewerPartchartWithLabelAsNameAndValue = homePage
                    .GetComponentByID<ReportViewerPart>("4899def6-d3ec-4200-b63b-bb359a7eb49f");
                reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ChartView.Type = ChartTypes.Pies;

                // Only the name-labelled part is checked for the chart view itself. The next
                // assert checks the pie sub-view on the none-labelled part, so the chart mode and
                // the pie type are each covered once.
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.IsViewLoaded(),
                    "Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property.");

                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsNone.ReportViewer.ChartView.Pies.IsTypeViewLoaded(),
                    "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");

                // A name-labelled pie shows a group name as its slice label. Contrast this with
                // the value-labelled part at 59, which shows a count such as 2, and the
                // name-and-value part at 62, which shows both.
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.Pies.HasPieLabel("Avery"),
                    "Fail: 'Avery' pie label is not displayed on chartWithLabelAsName.");

                // With labels set to none, the count of slice labels is expected to be exactly
                // zero, not just missing a given text.
                int pieLabelsCount = reportViewerPartchartWithLabelAsNone.ReportViewer.ChartView.Pies.TotalPieLabelsCount;
                FrameworkUnitTestAssertion.Assert(pieLabelsCount == 0,
                    $"Fail: Not getting expected pie label count on chartWithLabelAsNone, expected count as '0' but getting '{pieLabelsCount}'.");

                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.HasPieLabel("2"),
                    "Fail: '2' pie label is not displayed on chartWithLabelAsValue.");

                // The expected text holds an ellipsis because labels on this part are cut to the
                // maximum label length named in the later failure message. The full value in the
                // tooltip at 126 reads 5.100000000: 1, while the label keeps only a few leading
                // and trailing characters around the ellipsis.
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ChartView.Pies.HasPieLabel("6.0…00000 1"),
                    "Fail: '6.0…00000 1' pie label is not displayed on chartWithLabelAsNameAndValue.");

                // The title checks pair a part with Show Title on (none-labelled) against one with
                // it off (name-and-value), then read the title text from a third part.
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsNone.ReportViewer.ChartView.Pies.PieChart.IsTitleDisplayed,
                    "Fail: Title is not displayed on chartWithLabelAsNone report viewer when passed value as true to its 'Show Title' property.");

                FrameworkUnitTestAssertion.Assert(!reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ChartView.Pies.PieChart.IsTitleDisplayed,
                    "Fail: Title is displayed on chartWithLabelAsNone report viewer when passed value as false to its 'Show Title' property.");

                string title = reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.PieChart.Title;
                FrameworkUnitTestAssertion.Assert(title == "Age X Count",
                    "Fail: Given title is not displayed on chartWithLabelAsValue report viewer, expected 'Age X Count' but getting '" + title + "'.");

                // Only the none-labelled part is asserted to show the Show Data button, yet the
                // click at 78 is made on the name-labelled part, so that part must also have the
                // button enabled on this page.
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsNone.ReportViewer.ChartView.Pies.PieChart.IsShowDataButtonDisplayed,
                    "Fail: 'Show Data' button is not displayed on chartWithLabelAsNone report viewer when passed value as true to its 'Show data button' property.");

                reportViewerPartchartWithLabelAsName
                    .ReportViewer.ChartView.Pies.PieChart.ClickOnShowDataButton();

                // The dialog model is built only after the click that opens it. It is given the
                // home page rather than the driver, so it finds the dialog within that page.
                DrillReportDialog drillDownReportDialog = new DrillReportDialog(homePage);
                // The dialog's report opens in its own view mode, so it is forced to grid before
                // the grid is read.
                drillDownReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillDownReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");

                // Show Data lists all four name groups with their average age. A pie slice click
                // at 156 in the next test narrows the dialog to one group.
                drillDownReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[]
                {
                    "Avery Average(age): 30",
                    "Blake Average(age): 29",
                    "Casey Average(age): 25",
                    "Dana Average(age): 22",
                }, "Fail: Not getting expected group header on report drill down dialog" +
                " which is opened after clicking on 'Show Data' button.");

                // The dialog is closed before the chart is read again; the remaining asserts
                // target the underlying page parts.
                drillDownReportDialog.Close();
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ChartView.Pies.PieChart.IsShowDataButtonHidden,
                    "Fail: 'Show Data' button is displayed on chartWithLabelAsNameAndValue report viewer when" +
                    " passed value as false to its 'Show data button' property.");

                // Four names exist in the data (see the legend check in PieSettingTest), but with
                // Over X Value set to 2, as the message says, only two slices keep their own names
                // and the rest are merged into Other. That gives three labels, which matches the
                // tracker count of 3 in DrillDownTest.
                reportViewerPartchartWithLabelAsName
                    .ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
                {
                    "Avery",
                    "Blake",
                    "Other",
                }, "Fail: Not getting correct pie labels on chartWithLabelAsName when 'Over X Value' is set to 2.");

                // Five height values, each with a count of 1, appear in truncated form. The
                // expected list is in ascending order by value.
                reportViewerPartchartWithLabelAsNameAndValue
                    .ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
                {
                    "5.1…00000 1",
                    "5.5…00000 1",
                    "5.8…00000 1",
                    "6.0…00000 1",
                    "6.2…00000 1",
                }, "Fail: Not getting correct pie labels on " +
                " chartWithLabelAsNameAndValue, when maximum label length is set to 9.");

                // Hovering by index targets the first slice, whose label is the first truncated
                // entry above, so the tooltip checked next should carry that slice's full value.
                reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ChartView.Pies.HoverOnPieTrackerByIndex(0);

                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ChartView.Pies.PieChart.IsToolTipDisplayed(),
                    "Fail: Tool tip is not displayed after hover on pie tracker when maximum label length is set to 9");

                string toolTipText = reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ChartView.Pies.PieChart.ToolTipText;
                // The tooltip joins the untruncated name and the value with a colon and a space,
                // unlike the slice label, which uses a space and may be cut short.
                FrameworkUnitTestAssertion.Assert(toolTipText == "5.100000000: 1",
                    "Fail: Not getting expected text on tool tip when hovered on pie tracker having index as 0, expected '5.100000000' but getting '" + toolTipText + "'");
            });
        }

        // Covers drill-down from pie slices. On a report with one grouping, a slice click opens
        // the drill dialog directly. On a report with several groupings, it opens an action menu
        // whose Go To entry navigates the chart into a group and whose Browse entry opens the
        // dialog.
        [Test]
        public void DrillDownTest()
        {
            // Uses the same page and part IDs as BasicPropertyTest, so the expected counts here
            // come from the same data.
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, "0272eead-7b25-11ea-8436-00155d0a2c01", "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                var reportViewerPartchartWithLabelAsName = homePage
                    .GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                reportViewerPartchartWithLabelAsName.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.Type = ChartTypes.Pies;

                var reportViewerPartchartWithLabelAsValue = homePage
                    .GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewerPartchartWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Pies;

                // The pie sub-view must be loaded before trackers are counted, or the count would
                // read an empty chart.
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.Pies.IsTypeViewLoaded(),
                    "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");

                // Three trackers match the three labels asserted at 101: two named slices and
                // Other.
                var tracker_count = reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.Pies.TotalCountOfPieTrackers;
                FrameworkUnitTestAssertion.Assert(tracker_count == 3,
                    $"Fail: Not getting expected count of pie trackers on chartWithLabelAsName. expected '3' but getting '{tracker_count}'.");

                // Index 1 is the second slice, which is why the dialog below shows only that
                // slice's group, with one group header.
                reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.Pies.ClickOnPieTrackerByIndex(1);
                DrillReportDialog drillDownReportDialog = new DrillReportDialog(homePage);
                drillDownReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillDownReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on pie tracker having index as 1.");

                drillDownReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[]
                {
                    "Blake Average(age): 29",
                }, "Fail: Not getting expected group header on report drill down dialog" +
                " which is opened after clicking on pie tracker having index as 1.");

                // Reads the Is Married column of the drilled grid and expects the values in this
                // order, one per record in the selected group.
                drillDownReportDialog.ReportViewerPart.GridView.AssertColumnValues("Is Married", 3, new string[]{ "True", "False", },
                    "Fail: Not getting expected values under 'Is Married' column on report drill down dialog" +
                    " which is opened after clicking on pie tracker having index as 1.");

                // Closing the dialog is needed before slices on another part can be clicked.
                drillDownReportDialog.Close();

                // The value-labelled part shows one slice per age group, four in all, so its
                // tracker count is 4 rather than the 3 seen on the name-labelled part.
                tracker_count = reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.TotalCountOfPieTrackers;
                FrameworkUnitTestAssertion.Assert(tracker_count == 4,
                    $"Fail: Not getting expected count of pie trackers on chartWithLabelAsValue. expected '4' but getting '{tracker_count}'.");

                // Labels are counts in slice order: the last slice (index 3) is the only group
                // with two records, which the Browse 30 dialog at 258 confirms by listing two
                // first-name groups under age 30.
                reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
                {
                    "1",
                    "1",
                    "1",
                    "2",
                }, "Fail: Not getting correct pie labels on chartWithLabelAsValue");

                // On this part a slice click opens a context menu instead of a dialog, as the
                // failure messages tie the menu to a report with more than one grouping. Index 2
                // is the slice whose menu offers Go To 27.
                reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.ClickOnPieTrackerByIndex(2);
                // The menu model is built after the click so that it looks for the menu that has
                // just opened.
                ContextMenu actionMenu = new ContextMenu(driver);

                // Visibility and the presence of the action are each polled for up to 5 seconds,
                // because the menu renders asynchronously after the click.
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                    "Fail: Action menu is not displayed when clicked on pie tracker having index as '2' on" +
                    " chartWithLabelAsValue whose report has multiple grouping.");

                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Go To 27", 5),
                    "Fail: 'Go To 27' action is not present on action menu when clicked on pie tracker on" +
                    " chartWithLabelAsValue whose report has multiple grouping.");

                // Go To reloads the same chart part filtered to the chosen group, so the code
                // waits for the spinner before checking the pie view.
                actionMenu.ClickOnAction("Go To 27");
                actionMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.IsTypeViewLoaded(),
                    "Fail: Pies Chart view is not loaded after clicking on 'Go To 27' action.");

                // After a Go To, the chart shows a Go Back button, and AssertGoneToPath checks
                // that the navigation path shows the chosen group value.
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.GoBackButtonDisplayed,
                    "Fail: Go Back button is not displayed on pies chart view after clicking on 'Go To 27' action.");

                reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.AssertGoneToPath("27");
                // Inside group 27 there is one slice with a count of 1. Because this level has no
                // further grouping, the click at 212 opens the drill dialog directly rather than a
                // menu.
                reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
                {
                    "1",
                }, "Fail: Not getting correct pie labels on pies chart view after clicking on 'Go To 27' action.");

                reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.ClickOnPieTrackerByIndex(0);

                drillDownReportDialog = new DrillReportDialog(homePage);
                drillDownReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillDownReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on pie tracker.");

                // The dialog's headers show both grouping levels, age and then first name, because
                // the drill passes through the Go To level and the clicked slice.
                drillDownReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[]
                {
                    "27 [Age]",
                    "Blake [First Name]",
                }, "Fail: Not getting expected group header on report drill down dialog which is opened after" +
                " clicking on pie tracker.");

                // AssertColumnValues reads the Height column and expects the single record of the
                // drilled group.
                drillDownReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[]
                {
                    "6.000000000",
                }, "Fail: Not getting expected values under 'Height' column on report drill down dialog" +
                   " which is opened after clicking on pie tracker.");

                drillDownReportDialog.Close();
                // GoBack returns the chart to the top level. The old actionMenu object is reused
                // only for its spinner wait; no menu is open at this point.
                reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.GoBack();
                actionMenu.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.IsTypeViewLoaded(),
                    "Fail: Pies Chart view is not loaded after navigating back to charts from 'Go To 27' action .");

                // Index 3 is the slice with a count of 2. Its menu is expected to offer Browse 30,
                // and a fresh ContextMenu model is created for the new menu.
                reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.ClickOnPieTrackerByIndex(3);
                actionMenu = new ContextMenu(driver);

                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                    "Fail: Action menu is not displayed when clicked on pie tracker on" +
                    " chartWithLabelAsValue whose report has multiple grouping.");

                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Browse 30", 5),
                    "Fail: 'Browse 30' action is not present on action menu when clicked on pie tracker on" +
                    " chartWithLabelAsValue whose report has multiple grouping.");

                // Browse opens the drill dialog for the whole age group instead of navigating the
                // chart, so a DrillReportDialog is built after the spinner clears.
                actionMenu.ClickOnAction("Browse 30");
                actionMenu.WaitUntilSpinnerGone();

                drillDownReportDialog = new DrillReportDialog(homePage);
                drillDownReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillDownReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse 30' action.");

                // The two first-name headers under the age header match the count of 2 shown on
                // the slice clicked at 239.
                drillDownReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[]
                {
                    "30 [Age]",
                    "Avery [First Name]",
                    "Blake [First Name]",
                }, "Fail: Not getting expected group header on report drill down dialog which is opened" +
                " after clicking on 'Browse 30' action.");

                // One Height value is expected for each record in the group, listed in the order
                // of the grouped rows.
                drillDownReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[]
                {
                    "5.100000000",
                    "5.800000000",
                }, "Fail: Not getting expected values under 'Height' column on report drill down dialog" +
                   " which is opened after clicking on 'Browse 30' action.");

                // Closing the dialog leaves the page without an open overlay when the runner ends
                // the test.
                drillDownReportDialog.Close();

            });
        }

        // Checks pie settings on a separate page: slice border width and colour, legend position,
        // legend text type, and the Show Tool Tips setting. The variable names come from
        // BasicPropertyTest, while the failure messages name the legend-position parts, so go by
        // the ID to know which part is meant.
        [Test]
        public void PieSettingTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // A different test page is loaded, so the same part IDs used in the other tests
                // may carry different settings here.
                var homePage = new HomePage(driver, "0272eead-7b25-11ea-8436-00155d0a2c01", "PieSettingTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                var reportViewerPartchartWithLabelAsName = homePage
                    .GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                reportViewerPartchartWithLabelAsName.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.Type = ChartTypes.Pies;

                var reportViewerPartchartWithLabelAsNone = homePage
                    .GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
                reportViewerPartchartWithLabelAsNone.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartchartWithLabelAsNone.ReportViewer.ChartView.Type = ChartTypes.Pies;

                // This ID differs from the one bound to the value-labelled variable in the other
                // tests. Failure messages identify it as the West-legend donut part.
                var reportViewerPartchartWithLabelAsValue = homePage
                    .GetComponentByID<ReportViewerPart>("0942d313-7d82-4965-b9a8-ef1f151ab98a");
                reportViewerPartchartWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Pies;

                // This is the ID that the other tests bind to the value-labelled variable. Here
                // the messages treat it as the South-legend part.
                var reportViewerPartchartWithLabelAsNameAndValue = homePage
                    .GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ChartView.Type = ChartTypes.Pies;

                // The messages identify this part as the one with the legend switched off and
                // tooltips on. It is used for the Off position check and the positive tooltip
                // check.
                var reportViewerPartchartWithLabelDislaimer = homePage
                    .GetComponentByID<ReportViewerPart>("6a70ea71-39ad-488e-9700-e0918b317cb7");
                reportViewerPartchartWithLabelDislaimer.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartchartWithLabelDislaimer.ReportViewer.ChartView.Type = ChartTypes.Pies;

                // The messages identify this part as the one whose legend type is None and whose
                // tooltips are switched off.
                var reportViewerPartchartWithShowTolTipAsFalse = homePage
                    .GetComponentByID<ReportViewerPart>("b988e7af-c1d0-4dc7-8ce6-68e6378b1cb4");
                reportViewerPartchartWithShowTolTipAsFalse.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartchartWithShowTolTipAsFalse.ReportViewer.ChartView.Type = ChartTypes.Pies;

                // Checking pietracker style
                reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.Pies.AssertPieTrackerStyle(1, "stroke-width", "1px",
                    "Fail: Border is not displayed for pie trackers on chartWithLegendPosiitionAsEast when 'Pie slices Have Border' has value as 'True'.");

                // Computed CSS colours come back in rgb() form, so the expected colour is written
                // that way rather than as a name or a hex value.
                reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.Pies.AssertPieTrackerStyle(1, "stroke", "rgb(255, 0, 0)",
                    "Fail: Given border color is not displayed for pie trackers on chartWithLegendPosiitionAsEast when 'Pie slices Have Border' has value as 'True'.");

                // A border width of 0px is how the border-off setting appears on a slice, and 1px
                // is how it appears when borders are on.
                reportViewerPartchartWithLabelAsNone.ReportViewer.ChartView.Pies.AssertPieTrackerStyle(1, "stroke-width", "0px",
                    "Fail: Border is displayed for pie trackers on chartWithLegendPosiitionAsNorth when 'Pie slices Have Border' has value as 'False'.");

                reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.AssertPieTrackerStyle(1, "stroke-width", "1px",
                    "Fail: Border is not displayed for pie trackers on chartWithLegendPosiitionAsWest as donut when 'Pie slices Have Border' has value as 'True'.");

                // With borders on and no colour given, the stroke is expected to fall back to
                // black.
                reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.AssertPieTrackerStyle(1, "stroke", "rgb(0, 0, 0)",
                    "Fail: Default border color is not displayed for pie trackers on chartWithLegendPosiitionAsWestas donut when 'Pie slices Have Border' has value as 'True'.");

                // Checking positions of pie legends
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.Pies.IsLegendDisplayed(),
                    "Fail: Legend id not displayed on chartWithLegendPosiitionAsEast report viewer.");

                // The legend is checked for being displayed and then for its position. Each of the
                // four compass positions is covered by one part, and Off by the fifth.
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.Pies.MatchLegendPosition(LegendPosition.East),
                    "Fail: Legend is not displayed at East position on chartWithLegendPosiitionAsEast report viewer.");

                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsNone.ReportViewer.ChartView.Pies.IsLegendDisplayed(),
                    "Fail: Legend id not displayed on chartWithLegendPosiitionAsNorth report viewer.");

                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsNone.ReportViewer.ChartView.Pies.MatchLegendPosition(LegendPosition.North),
                    "Fail: Legend is not displayed at North position on chartWithLegendPosiitionAsNorth report viewer.");

                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.IsLegendDisplayed(),
                    "Fail: Legend id not displayed on chartWithLegendPosiitionAsWest report viewer.");

                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsValue.ReportViewer.ChartView.Pies.MatchLegendPosition(LegendPosition.West),
                    "Fail: Legend is not displayed at West position on chartWithLegendPosiitionAsWest report viewer.");

                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ChartView.Pies.IsLegendDisplayed(),
                    "Fail: Legend id not displayed on chartWithLegendPosiitionAsSouth report viewer.");

                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ChartView.Pies.MatchLegendPosition(LegendPosition.South),
                    "Fail: Legend is not displayed at South position on chartWithLegendPosiitionAsSouth report viewer.");

                // For the Off part, only the position matcher is asserted; no separate displayed
                // check is made.
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelDislaimer.ReportViewer.ChartView.Pies.MatchLegendPosition(LegendPosition.Off),
                    "Fail: Legend is displayed on chartWithLegendPosiitionAsOff report viewer.");

                // Checking text of legends with some types
                reportViewerPartchartWithLabelAsName.ReportViewer.ChartView.Pies.AssertLegendText(new string[]
                {
                    "Avery 1",
                    "Blake 2",
                    "Casey 1",
                    "Dana 1",
                }, "Fail: Not getting expected legend text on chartWithLegendPosiitionAsEast report viewer when given legend type as 'Name And Value'.");

                // With the Name legend type, only the group value appears. This part's groups are
                // ages, listed in ascending order.
                reportViewerPartchartWithLabelAsNone.ReportViewer.ChartView.Pies.AssertLegendText(new string[]
                {
                    "22",
                    "25",
                    "27",
                    "30",
                }, "Fail: Not getting expected legend text on chartWithLegendPosiitionAsNorth report" +
                    " viewer when given legend type as 'Name'.");

                // The Value legend type shows counts only, so five groups that each hold one
                // record give five entries of 1.
                reportViewerPartchartWithLabelAsNameAndValue.ReportViewer.ChartView.Pies.AssertLegendText(new string[]
                {
                    "1",
                    "1",
                    "1",
                    "1",
                    "1",
                }, "Fail: Not getting expected legend text on chartWithLegendPosiitionAsSouth report viewer when given legend type as 'Value'.");

                // Checking tool tip with show tool tip as false
                FrameworkUnitTestAssertion.Assert(!reportViewerPartchartWithShowTolTipAsFalse.ReportViewer.ChartView.Pies.IsLegendDisplayed(),
                    "Fail: Legend is displayed on chartWithShowTolTipAsFalse part even when Legend Type set to 'None'.");

                // Hovering index 3 and then asserting that no tooltip appears works only if the
                // hover itself succeeds, so this part needs at least four slices.
                reportViewerPartchartWithShowTolTipAsFalse.ReportViewer.ChartView.Pies.HoverOnPieTrackerByIndex(3);
                FrameworkUnitTestAssertion.Assert(!reportViewerPartchartWithShowTolTipAsFalse.ReportViewer.ChartView.Pies.PieChart.IsToolTipDisplayed(),
                    "Fail: Tool tip is displayed after hover on pie tracker having index as 3 of chartWithShowTolTipAsFalse when 'Show Tool Tips' property is set to false.");

                // Checking tool tip with show tool tip as true
                reportViewerPartchartWithLabelDislaimer.ReportViewer.ChartView.Pies.HoverOnPieTrackerByIndex(3);
                FrameworkUnitTestAssertion.Assert(reportViewerPartchartWithLabelDislaimer.ReportViewer.ChartView.Pies.PieChart.IsToolTipDisplayed(),
                    "Fail: Tool tip is not displayed after hover on pie tracker having index as 3 of chartWithLegendPosiitionAsOff when 'Show Tool Tips' property is set to true.");

                string toolTipText = reportViewerPartchartWithLabelDislaimer.ReportViewer.ChartView.Pies.PieChart.ToolTipText;
                // The tooltip joins the group name and the count with a colon and a space,
                // matching the format seen at 126.
                FrameworkUnitTestAssertion.Assert(toolTipText == "Dana: 1",
                    "Fail: Not getting expected text on tool tip when on pie tracker having index as 3 of" +
                    $" chartWithLegendPosiitionAsOff when 'Show Tool Tips' property is set to true, expected 'Dana' but getting '{toolTipText}'");
            });
        }

        // Checks that a row selected in a parent grid filters a child chart. One parent selects
        // its first row automatically and the other does not; when nothing is selected, the child
        // shows no data. It then checks that switching the child between grid and chart views
        // keeps following the parent's selection.
        [Test]
        public void SelectionBusTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, "0272eead-7b25-11ea-8436-00155d0a2c01", "SelectionBusTestPage");
                // Unlike the other tests, no timeout is passed here, so the page model's default
                // wait is used.
                homePage.WaitForPortalSpinner();

                // The four parts form two parent-child pairs: one pair with automatic first-row
                // selection and one without. Each child's data depends on the row selected in its
                // parent.
                var reportViewerPartForAutoSelect = homePage
                    .GetComponentByID<ReportViewerPart>("29c193f9-d1c9-47a5-947b-367e2d8b8792");

                var ChildreportViewerPartForAutoSelect = homePage
                    .GetComponentByID<ReportViewerPart>("9f7a5897-5625-413f-8dee-873179a62065");

                var reportViewerPartForAutoSelectFalse = homePage
                    .GetComponentByID<ReportViewerPart>("32107ba4-4def-4291-95c6-bf2979f00f1a");
                
                var ChildreportViewerPartForAutoSelectFalse = homePage
                    .GetComponentByID<ReportViewerPart>("3d8a736b-3175-4ac0-96c2-c2e2a71fba8d");

                // Parents are read as grids and children as charts. The children's pie type is set
                // only after their data is in place, at 457 and 468.
                reportViewerPartForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPartForAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ChildreportViewerPartForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                ChildreportViewerPartForAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Charts;

                FrameworkUnitTestAssertion.Assert(reportViewerPartForAutoSelect.ReportViewer.GridView.IsViewLoaded(),
                                                  "Fail: reportViewerWithAutoSelect does not loaded on the page. ");

                FrameworkUnitTestAssertion.Assert(reportViewerPartForAutoSelectFalse.ReportViewer.GridView.IsViewLoaded(),
                                                  "Fail: reportViewerWithAutoSelectFalse does not loaded on the page. ");

                FrameworkUnitTestAssertion.Assert(ChildreportViewerPartForAutoSelect.ReportViewer.ChartView.IsViewLoaded(),
                                                  "Fail: ChildreportViewerForAutoSelect does not loaded on the page. ");

                FrameworkUnitTestAssertion.Assert(ChildreportViewerPartForAutoSelectFalse.ReportViewer.ChartView.IsViewLoaded(),
                                                  "Fail: ChildreportViewerForAutoSelectFalse does not loaded on the page. ");

                // The first argument names the row index as a string. Row 0 must not be selected
                // on the parent without automatic selection.
                FrameworkUnitTestAssertion.Assert(!reportViewerPartForAutoSelectFalse.ReportViewer.GridView.HasRowSelected("0", 2),
                                                  "Fail: First row of report viewer is default selected even after keeping 'Auto Select First Row' as false.");

                // With no parent row selected, the child chart shows its no-data message. The
                // check polls for up to 5 seconds, since the message may appear after loading.
                FrameworkUnitTestAssertion.Assert(ChildreportViewerPartForAutoSelectFalse.ReportViewer.ChartView.HasNoDataWithWait(5),
                    "Fail: 'No data to display' message is not shown on charts view when no row is selected on the parent report viewer");

                // SelectRowByIndex is zero-based, so index 2 selects the third row, as the failure
                // message says.
                reportViewerPartForAutoSelectFalse.ReportViewer.GridView.SelectRowByIndex(2);

                FrameworkUnitTestAssertion.Assert(reportViewerPartForAutoSelectFalse.ReportViewer.GridView.HasRowSelected("2", 2),
                                                 "Fail: Third row is not selected after clicking on it on reportViewerWithAutoSelectFalse.");

                // The child reloads after the parent's selection changes. Waiting for its spinner
                // prevents the pie labels from being read from the old, empty state.
                ChildreportViewerPartForAutoSelectFalse.WaitUntilSpinnerGone();

                ChildreportViewerPartForAutoSelectFalse.ReportViewer.ChartView.Type = ChartTypes.Pies;

                // Two height values with the same second figure, 30, appear for the third parent
                // row. Their labels are not shortened here, unlike the truncated labels in
                // BasicPropertyTest.
                ChildreportViewerPartForAutoSelectFalse.ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
                {
                    "5.100000000 30",
                    "5.800000000 30",
                }, "Fail: Not getting correct pie tracker on ChildreportViewerForAutoSelectFalse after selecting third row on reportViewerWithAutoSelectFalse .");

                // On the automatic-selection parent, row 0 is selected without any click, so the
                // child already holds one slice.
                FrameworkUnitTestAssertion.Assert(reportViewerPartForAutoSelect.ReportViewer.GridView.HasRowSelected("0", 2),
                                "Fail: First row is not selected by default even after keeping 'Auto Select First Row' as true.");

                ChildreportViewerPartForAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Pies;

                ChildreportViewerPartForAutoSelect.ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
                {
                    "5.500000000 1",
                }, "Fail: Not getting correct pie tracker on ChildreportViewerForAutoSelect after first row is" +
                    " selected on reportViewerWithAutoSelect .");

                // Index 4 selects the fifth row, and the child reloads to two slices. The
                // single-label check runs before the full list assert.
                reportViewerPartForAutoSelect.ReportViewer.GridView.SelectRowByIndex(4);
                ChildreportViewerPartForAutoSelect.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(ChildreportViewerPartForAutoSelect.ReportViewer.ChartView.Pies.HasPieLabel("5.800000000 1"),
                    "Fail: Not getting correct pie tracker on ChildreportViewerForAutoSelect after selecting fifth row on reportViewerWithAutoSelect.");

                ChildreportViewerPartForAutoSelect.ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
                {
                    "5.800000000 1",
                    "6.000000000 1",
                }, "Fail: Not getting correct pie tracker on ChildreportViewerForAutoSelect after" +
                    " selecting fifth row on reportViewerWithAutoSelect.");

                // Checking auto select on grid view 
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, ChildreportViewerPartForAutoSelect);
                ChildreportViewerPartForAutoSelect.WaitUntilSpinnerGone();
                ChildreportViewerPartForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(ChildreportViewerPartForAutoSelect.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: ChildreportViewerForAutoSelect is not loaded with grid view after switching mode from charts view.");

                // The grid shows the same two height groups as the chart at 482, now with an age
                // sum. This shows that the view switch kept the parent's fifth-row selection.
                ChildreportViewerPartForAutoSelect.ReportViewer.GridView.AssertGroupingRowHeader(new string[]
                {
                    "5.800000000 Sum(age): 30",
                    "6.000000000 Sum(age): 27",
                }, "Fail: Not getting expected group header on grid view of ChildreportViewerForAutoSelect.");

                // Selecting the second parent row while the child shows a grid checks that
                // selection still drives the child in grid mode.
                reportViewerPartForAutoSelect.ReportViewer.GridView.SelectRowByIndex(1);
                ChildreportViewerPartForAutoSelect.WaitUntilSpinnerGone();

                // The second argument is passed through to AssertColumnValues as given. The
                // drilled data is expected to hold one record, aged 22.
                ChildreportViewerPartForAutoSelect.ReportViewer.GridView.AssertColumnValues("Age", 2, new string[]
                {
                    "22"
                }, "Fail: Not getting expected values under 'Age' column on grid view of ChildreportViewerForAutoSelect" +
                    " after selecting second row on reportViewerWithAutoSelect.");

                // Checking auto select on charts view 
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, ChildreportViewerPartForAutoSelect);
                ChildreportViewerPartForAutoSelect.WaitUntilSpinnerGone();
                ChildreportViewerPartForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                ChildreportViewerPartForAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Pies;

                FrameworkUnitTestAssertion.Assert(ChildreportViewerPartForAutoSelect.ReportViewer.ChartView.Pies.IsViewLoaded(),
                    "Fail: ChildreportViewerForAutoSelect is not loaded with Area Chart view after switching mode from grid view.");

                // One slice with one record matches the single Age value of 22 found in the grid
                // at 506 for the same parent row.
                ChildreportViewerPartForAutoSelect.ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
                {
                    "6.200000000 1",
                }, "Fail: Not getting correct pie tracker on ChildreportViewerForAutoSelect after selecting second row on reportViewerWithAutoSelect.");
            });
        }
    }
}
