/*
 * Drives a browser through WebTestRunner to check how report viewer parts draw their data as ring
 * charts: labels, titles, legends, tooltips, the Show Data dialog, drill-down and context-menu
 * actions, and how a child chart follows a parent grid's selection. Each test opens a HomePage
 * with a fixed identifier and a named page, waits for the portal spinner, looks up report viewer
 * parts by component ID, and tells each part which view mode and chart type to read before
 * asserting on it. A click that opens a DrillReportDialog or ContextMenu is followed by a new page
 * model for that popup, and the popup is closed or acted on before the chart beneath it is read
 * again. Every assertion carries a failure message naming the part and the setting under test.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Tags the fixture with three category strings from the shared test framework, next to NUnit's
    /// TestFixture marker.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    [TestFixture]
    public class RingsChartViewTest : BaseUnitTest
    {
        /// <summary>
        /// Checks label modes, title visibility and text, the Show Data button, grouping of small
        /// slices into "Other", label truncation and the hover tooltip, using four parts on
        /// BasicPropertyTestPage.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // RunTest hands the lambda a WebDriver. All steps below run in order against one page
            // load, so state left by one step (an open dialog, a hovered tracker) is what the next
            // step sees.
            WebTestRunner.RunTest((driver) =>
            {
                // The same identifier and page name are used again in DrillDownTest, so both tests
                // read the same four parts and the same data.
                HomePage homePage = new HomePage(driver, "3fc63275-7d8c-11ea-ab4b-0c9d9266b5e4", "BasicPropertyTestPage");
                // Waits up to 10 seconds for the portal's load spinner to clear, so that the
                // component lookups below start only after the page has loaded.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // The failure messages call this part chartWithLabelAsName. It is also the part
                // whose Show Data button is clicked further down.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                // Setting ReportViewMode and ChartView.Type tells the page model which view and
                // chart type to read. The asserts further down then check that the page really
                // shows that view, so these assignments do not by themselves prove anything.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart.ReportViewer.ChartView.Type = ChartTypes.Rings;

                // The failure messages call this part chartWithLabelAsNone. It is expected to show
                // no labels but to show both its title and its Show Data button.
                ReportViewerPart reportViewerPart_twoViews = homePage.GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
                reportViewerPart_twoViews.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart_twoViews.ReportViewer.ChartView.Type = ChartTypes.Rings;

                // This part shows values as labels and has the title "Age X Count". DrillDownTest
                // reads the same component as reportViewerPart2.
                ReportViewerPart reportViewerPart_chartWithLabelAsValue = homePage.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewerPart_chartWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart_chartWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Rings;
               
                // This part shows name and value in each label, cut to a maximum length, and it
                // hides both its title and its Show Data button.
                ReportViewerPart reportViewerPart_chartWithLabelAsNameAndValue = homePage.GetComponentByID<ReportViewerPart>("4899def6-d3ec-4200-b63b-bb359a7eb49f");
                reportViewerPart_chartWithLabelAsNameAndValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart_chartWithLabelAsNameAndValue.ReportViewer.ChartView.Type = ChartTypes.Rings;

                // Checks that Charts is the part's default view. Since the assignment above only
                // chose what the model reads, a false result means the page opened in another
                // view.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart.ReportViewer.ChartView.IsViewLoaded(),
                    "Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property."
                );

                // Checks the rings type on the chartWithLabelAsNone part. Its message expects
                // rings as the default when no other chart type is on the report.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_twoViews.ReportViewer.ChartView.Rings.IsTypeViewLoaded(),
                    "Fail: Rings chart view is not loaded as default view on report viewer when no other charts type is present on report."
                );

                // This label check goes through the PieChart helper with text plus a second
                // argument of 10. The checks further down call HasPieLabel on Rings with text
                // only.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart.ReportViewer.ChartView.Rings.PieChart.HasPieLabel("Alex", 10),
                    "Fail: 'Alex' ring label is not displayed on chartWithLabelAsName."
                );

                // With labels turned off, no label elements are expected, so the count must be
                // exactly 0.
                int labelCount = reportViewerPart_twoViews.ReportViewer.ChartView.Rings.TotalPieLabelsCount;
                FrameworkUnitTestAssertion.Assert(
                    labelCount == 0,
                    String.Format(
                        "Fail: Not getting expected ring label count on chartWithLabelAsNone, expected count as '0' but getting '{0}'.",
                        labelCount
                    )
                );

                // With labels as values, each label is a group's value alone. DrillDownTest reads
                // this part's full label list as "1","1","1","2", so "2" occurs on just one ring
                // slice.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_chartWithLabelAsValue.ReportViewer.ChartView.Rings.HasPieLabel("2"),
                    "Fail: '1' ring label is not displayed on chartWithLabelAsValue."
                );
                // Name-and-value labels are cut with an ellipsis inside the name, followed by a
                // space and the value. Here "6.2…00000 1" stands for the name 6.2 followed by
                // zeros, with value 1.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_chartWithLabelAsNameAndValue.ReportViewer.ChartView.Rings.HasPieLabel("6.2…00000 1"),
                    "Fail: '6.2…00000 1' ring label is not displayed on chartWithLabelAsNameAndValue."
                );
                // The two title checks cover both settings: shown on chartWithLabelAsNone, hidden
                // on chartWithLabelAsNameAndValue.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_twoViews.ReportViewer.ChartView.Rings.PieChart.IsTitleDisplayed,
                    "Fail: Title is not displayed on chartWithLabelAsNone report viewer when passed value as true to its 'Show Title' property."
                );
                FrameworkUnitTestAssertion.Assert(
                    !reportViewerPart_chartWithLabelAsNameAndValue.ReportViewer.ChartView.Rings.PieChart.IsTitleDisplayed,
                    "Fail: Title is displayed on chartWithLabelAsNone report viewer when passed value as false to its 'Show Title' property."
                );

                // Title text is compared exactly, so any change in case or spacing of "Age X
                // Count" fails the test.
                string titleText = reportViewerPart_chartWithLabelAsValue.ReportViewer.ChartView.Rings.PieChart.Title;
                FrameworkUnitTestAssertion.Assert(
                    titleText == "Age X Count",
                    "Fail: Given title is not displayed on chartWithLabelAsValue report viewer, expected 'Age X Count' but getting '"+ titleText +"'."
                );
                // for show data button
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_twoViews.ReportViewer.ChartView.Rings.PieChart.IsShowDataButtonDisplayed,
                    "Fail: 'Show Data' button is not displayed on chartWithLabelAsNone report viewer when passed value as true to its 'Show data button' property."
                );
                // The click goes to the name-labeled part, not to the chartWithLabelAsNone part
                // whose button was checked just above. The DrillReportDialog model is built only
                // after the click, so that it reads the dialog this click opened.
                reportViewerPart.ReportViewer.ChartView.Rings.PieChart.ClickOnShowDataButton();
                // verify if the drill down dialog have grid view
                DrillReportDialog drillDownDialog = new DrillReportDialog(homePage);
                // Switches the dialog's own viewer part model to Grid before checking that the
                // grid really loaded inside the dialog.
                drillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(
                    drillDownDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button."
                );
                // verify if the grouping is displayed
                drillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(
                    new[] {"Alex Sum(height): 5","Ben Sum(height): 12","Morgan Sum(height): 6","Sam Sum(height): 6" },
                    "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button."
                );
                // Closes the dialog so that the following steps read the charts on the page again.
                drillDownDialog.Close();
                // for show data button
                FrameworkUnitTestAssertion.Assert(
                   reportViewerPart_chartWithLabelAsNameAndValue.ReportViewer.ChartView.Rings.PieChart.IsShowDataButtonHidden,
                   "Fail: 'Show Data' button is displayed on chartWithLabelAsNameAndValue report viewer when passed value as false to its 'Show data button' property."
                );


                // validate pie labels
                reportViewerPart.ReportViewer.ChartView.Rings.AssertPieLabels(
                    new[] {"Alex", "Ben", "Other"},
                    "Fail: Not getting correct ring labels on chartWithLabelAsName when 'Over X Value' is set to 3."
                );
                // validate pie labels
                reportViewerPart_chartWithLabelAsNameAndValue.ReportViewer.ChartView.Rings.AssertPieLabels(
                    new[] {"5.1…00000 1","5.5…00000 1","5.8…00000 1","6.0…00000 1","6.2…00000 1" },
                    "Fail: Not getting correct ring labels on  chartWithLabelAsNameAndValue, when maximum label length is set to 10."
                );
                // validate the tool tip
                reportViewerPart_chartWithLabelAsNameAndValue.ReportViewer.ChartView.Rings.HoverOnPieTrackerByLable("5.1…00000 1");
                // The hover must come first, since the tooltip is checked right after it. The
                // label passed to the hover is the truncated form, but the tooltip is expected to
                // carry the full name.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_chartWithLabelAsNameAndValue.ReportViewer.ChartView.Rings.PieChart.IsToolTipDisplayed(),
                    "Fail: Tool tip is not displayed after hover on ring tracker when maximum label length is set to 10"
                );
                // Full tooltip form is name, colon, space, value. Tracing it: the label "5.1…00000
                // 1" gives the tooltip "5.100000000: 1", so the truncation applies only to the
                // label.
                string tooltipText = reportViewerPart_chartWithLabelAsNameAndValue.ReportViewer.ChartView.Rings.PieChart.ToolTipText;
                FrameworkUnitTestAssertion.Assert(
                    tooltipText == "5.100000000: 1",
                    "Fail: Not getting expected text on tool tip when hovered on ring tracker having index as 0, expected '5.100000000' but getting '"+tooltipText+"'"
                );
            });
        }

        /// <summary>
        /// Checks what happens on a click on a ring slice. On the name-labeled part a click opens
        /// the drill-down dialog at once; on the value-labeled part, whose report has more than one
        /// grouping, a click opens an action menu with Go To and Browse actions.
        /// </summary>
        [Test]
        public void DrillDownTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the same page as BasicPropertyTest, so the tracker and label counts here
                // match the labels asserted there.
                HomePage homePage = new HomePage(driver, "3fc63275-7d8c-11ea-ab4b-0c9d9266b5e4", "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart.ReportViewer.ChartView.Type = ChartTypes.Rings;


                // Same component as chartWithLabelAsValue in BasicPropertyTest, viewed again as a
                // rings chart.
                ReportViewerPart reportViewerPart2 = homePage.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewerPart2.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart2.ReportViewer.ChartView.Type = ChartTypes.Rings;

                // Unlike BasicPropertyTest, this check runs on the name-labeled part itself.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart.ReportViewer.ChartView.Rings.IsTypeViewLoaded(),
                    "Fail: Rings chart view is not loaded as default view on report viewer when no other charts type is present on report."
                );
                // Three trackers match the three labels "Alex", "Ben" and "Other" asserted in
                // BasicPropertyTest. The remaining names fall into the single "Other" slice.
                int totalTrackers = reportViewerPart.ReportViewer.ChartView.Rings.TotalCountOfPieTrackers;
                FrameworkUnitTestAssertion.Assert(
                    totalTrackers == 3,
                    string.Format("Fail: Not getting expected count of ring trackers on chartWithLabelAsName. expected '3' but getting '{0}'.", totalTrackers)
                );
                // click on tracker having index as 2
                reportViewerPart.ReportViewer.ChartView.Rings.ClickOnPieTrackerByText("Ben");
                // verify the drill down dialog
                DrillReportDialog drillDownDialog = new DrillReportDialog(homePage);
                // The dialog opened by the "Ben" click is read as a grid. It should hold Ben's
                // rows alone, under one group header.
                drillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(
                    drillDownDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on ring tracker having index as 2."
                );
                // verify drilldown name and value
                
                drillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(
                    new[] { "Ben Sum(height): 12" },
                    "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on ring tracker having index as 2."
                );

                // Validate data with column
                drillDownDialog.ReportViewerPart.GridView.AssertColumnValues(
                    "Is Married", 3,
                    new[] { "True", "False" },
                    "Fail: Not getting expected values under 'Is Married' column on report drill down dialog which is opened after clicking on ring tracker having index as 2."
                );
                // close the dialog
                drillDownDialog.Close();

                // validate ring trackers
                totalTrackers = reportViewerPart2.ReportViewer.ChartView.Rings.TotalCountOfPieTrackers;
                // Four trackers, with labels "1","1","1","2". The last slice is the group with two
                // rows, and the steps below reach it by index 3 and name it 30.
                FrameworkUnitTestAssertion.Assert(
                    totalTrackers == 4,
                    string.Format("Fail: Not getting expected count of ring trackers on chartWithLabelAsValue. expected '4' but getting '{0}'.", totalTrackers)
                );
                // validate ring labels
                reportViewerPart2.ReportViewer.ChartView.Rings.AssertPieLabels(
                    new[] { "1","1","1","2" },
                    "Fail: Not getting correct ring labels on chartWithLabelAsValue"
                );
                // click on tracker having index as 3
                reportViewerPart2.ReportViewer.ChartView.Rings.ClickOnPieTrackerByIndex(3, new System.Drawing.Point(181, 5));
                // A new ContextMenu model is built after the click. IsVisibleWithWait(5) gives the
                // menu up to 5 seconds to appear before the test fails.
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(
                    contextMenu.IsVisibleWithWait(5),
                    "Fail: Action menu is not displayed when clicked on ring tracker having index as '3' on chartWithLabelAsValue whose report has multiple grouping."
                );
                // verify if the 'GoTo' action is present on action menu
                FrameworkUnitTestAssertion.Assert(
                   contextMenu.HasActionPresent("Go To 30"),
                    "Fail: 'Go To 30' action is not present on action menu when clicked on ring tracker on chartWithLabelAsValue whose report has multiple grouping."
                );
                // verify for goto path action
                contextMenu.ClickOnAction("Go To 30");
                // Go To reloads the chart for the chosen group, so the test waits for the spinner
                // before reading the chart again.
                contextMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart2.ReportViewer.ChartView.Rings.IsTypeViewLoaded(),
                    "Fail: Rings chart view is not loaded after clicking on 'Go To 30' action."
                );
                // After a Go To, the chart is expected to offer a Go Back button. GoBack further
                // down depends on that button.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart2.ReportViewer.ChartView.Rings.GoBackButtonDisplayed,
                    "Fail: Go Back button is not displayed on Rings chart view after clicking on 'Go To 30' action."
                );
                // Confirms the chart now shows path "30", the group chosen from tracker index 3.
                reportViewerPart2.ReportViewer.ChartView.Rings.AssertGoneToPath("30");
                // Inside group 30 the chart shows two slices, one per person, each with value 1.
                // This adds up to the "2" that the top-level slice showed before.
                reportViewerPart2.ReportViewer.ChartView.Rings.AssertPieLabels(
                    new[] { "1", "1" },
                    "Fail: Not getting correct ring labels on Rings chart view after clicking on 'Go To 30' action."
                );
                // At this inner level a click on index 1 opens the drill-down dialog directly,
                // without a menu. Its headers "30 [Age]" and "Ben [First Name]" show that index 1
                // is Ben's slice within age 30.
                reportViewerPart2.ReportViewer.ChartView.Rings.ClickOnPieTrackerByIndex(1, new System.Drawing.Point(5, 187));
                // validate the drilldown dialog
                drillDownDialog = new DrillReportDialog(homePage);
                // The dialog's grid should hold one row, with Height 5.800000000.
                drillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(
                    drillDownDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on ring tracker."
                );

                drillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(
                    new[] { "30 [Age]", "Ben [First Name]" },
                    "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on ring tracker."
                );
                // Validate data with column
                drillDownDialog.ReportViewerPart.GridView.AssertColumnValues(
                    "Height", 1,
                    new[] { "5.800000000" },
                    "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on ring tracker."
                );
                // The dialog must be closed before GoBack, since GoBack acts on the chart beneath
                // it.
                drillDownDialog.Close();
                // GoBack returns to the top-level rings. The spinner wait goes through the
                // existing contextMenu model, and it has to finish before the chart is read.
                reportViewerPart2.ReportViewer.ChartView.Rings.GoBack();
                contextMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart2.ReportViewer.ChartView.Rings.IsTypeViewLoaded(),
                    "Fail: Rings chart view is not loaded after navigating back to charts from 'Go To 30' action ."
                );

                // click on tracker having index as 3
                reportViewerPart2.ReportViewer.ChartView.Rings.ClickOnPieTrackerByIndex(3, new System.Drawing.Point(181, 5));
                // A fresh ContextMenu model is built for the new menu, since the one used for Go
                // To was consumed by that action.
                contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(
                   contextMenu.IsVisibleWithWait(5),
                    "Fail: Action menu is not displayed when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping."
                );
                // verify if the 'Browse' action is present on action menu
                FrameworkUnitTestAssertion.Assert(
                   contextMenu.HasActionPresent("Browse 30"),
                    "Fail: 'Browse 30' action is not present on action menu when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping."
                );
                // verify for browse action
                contextMenu.ClickOnAction("Browse 30");
                // Browse, unlike Go To, leaves the chart at the top level and opens a
                // DrillReportDialog, so the dialog model is built after the spinner clears.
                contextMenu.WaitUntilSpinnerGone();
                // validate dialog
                drillDownDialog = new DrillReportDialog(homePage);
                drillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(
                    drillDownDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse 30' action."
                );

                // Browsing group 30 lists both of its people, Alex and Ben, under one age header.
                // Two heights are expected: 5.800000000 matches Ben's row seen after Go To, and
                // 5.100000000 is the other row of the group.
                drillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(
                    new[] { "30 [Age]","Alex [First Name]","Ben [First Name]" },
                    "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse 30' action."
                );
                // Validate data with column
                drillDownDialog.ReportViewerPart.GridView.AssertColumnValues(
                    "Height", 1,
                    new[] { "5.100000000", "5.800000000" },
                    "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on 'Browse 30' action."
                );
                // Closes the Browse dialog, so the test ends with no popup left open.
                drillDownDialog.Close();

            });
        }

        /// <summary>
        /// Checks legend placement (East, North, West, South, Off), legend text forms (name and
        /// value, name alone, value alone) and whether hover tooltips appear, using six parts on
        /// PieSettingTestPage. Some component IDs match parts from BasicPropertyTestPage, but here
        /// they are read on a different page, with their own settings.
        /// </summary>
        [Test]
        public void PieSettingTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "3fc63275-7d8c-11ea-ab4b-0c9d9266b5e4", "PieSettingTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                ReportViewerPart reportViewerPart_East = homePage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                reportViewerPart_East.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart_East.ReportViewer.ChartView.Type = ChartTypes.Rings;

                ReportViewerPart reportViewerPart_north = homePage.GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
                reportViewerPart_north.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart_north.ReportViewer.ChartView.Type = ChartTypes.Rings;

                // This West part appears only in this test.
                ReportViewerPart reportViewerPart_west = homePage.GetComponentByID<ReportViewerPart>("0942d313-7d82-4965-b9a8-ef1f151ab98a");
                reportViewerPart_west.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart_west.ReportViewer.ChartView.Type = ChartTypes.Rings;


                ReportViewerPart reportViewerPart_chartWithLabelAsValueAndLengendAsSouth = homePage.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewerPart_chartWithLabelAsValueAndLengendAsSouth.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart_chartWithLabelAsValueAndLengendAsSouth.ReportViewer.ChartView.Type = ChartTypes.Rings;

                // This part has its legend Off and tooltips on. It is used both for the Off
                // position check and for the tooltip text check at the end.
                ReportViewerPart reportViewerPart_offLegendLabelsAsCount = homePage.GetComponentByID<ReportViewerPart>("6a70ea71-39ad-488e-9700-e0918b317cb7");
                reportViewerPart_offLegendLabelsAsCount.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart_offLegendLabelsAsCount.ReportViewer.ChartView.Type = ChartTypes.Rings;


                // Part with tooltips turned off. The test hovers over it and expects no tooltip.
                ReportViewerPart reportViewerPart_tootTipFalse = homePage.GetComponentByID<ReportViewerPart>("b988e7af-c1d0-4dc7-8ce6-68e6378b1cb4");
                reportViewerPart_tootTipFalse.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart_tootTipFalse.ReportViewer.ChartView.Type = ChartTypes.Rings;

                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_East.ReportViewer.ChartView.Rings.IsLegendDisplayed(),
                    "Fail: Legend id not displayed on chartWithLegendPosiitionAsEast report viewer."
                );
                // The fully qualified LegendPosition names the same enum that the later checks use
                // by its short name.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_East.ReportViewer.ChartView.Rings.MatchLegendPosition(JaltaTec.UnitTests.Web.PageModels.Report.Views.LegendPosition.East),
                    "Fail: Legend is not displayed at given position on chartWithLegendPosiitionAsEast report viewer."
                );

                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_north.ReportViewer.ChartView.Rings.IsLegendDisplayed(),
                    "Fail: Legend id not displayed on chartWithLegendPosiitionAsNorth report viewer."
                );
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_north.ReportViewer.ChartView.Rings.MatchLegendPosition(LegendPosition.North),
                    "Fail: Legend is not displayed at given position on chartWithLegendPosiitionAsNorth report viewer."
                );

                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_west.ReportViewer.ChartView.Rings.IsLegendDisplayed(),
                    "Fail: Legend id not displayed on chartWithLegendPosiitionAsWest report viewer."
                );
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_west.ReportViewer.ChartView.Rings.MatchLegendPosition(LegendPosition.West),
                    "Fail: Legend is not displayed at given position on chartWithLegendPosiitionAsWest report viewer."
                );

                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_chartWithLabelAsValueAndLengendAsSouth.ReportViewer.ChartView.Rings.IsLegendDisplayed(),
                    "Fail: Legend id not displayed on chartWithLegendPosiitionAsSouth report viewer."
                );
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_chartWithLabelAsValueAndLengendAsSouth.ReportViewer.ChartView.Rings.MatchLegendPosition(LegendPosition.South),
                    "Fail: Legend is not displayed at given position on chartWithLegendPosiitionAsSouth report viewer."
                );

                // For the Off part, the check goes through MatchLegendPosition with
                // LegendPosition.Off rather than asserting that the legend is not displayed.
                FrameworkUnitTestAssertion.Assert(
                   reportViewerPart_offLegendLabelsAsCount.ReportViewer.ChartView.Rings.MatchLegendPosition(LegendPosition.Off),
                    "Fail: Legend is displayed on chartWithLegendPosiitionAsOff report viewer."
                );

                // validate the legend text
                reportViewerPart_East.ReportViewer.ChartView.Rings.AssertLegendText(
                    new[] { "Alex 1", "Ben 2", "Morgan 1", "Sam 1" },
                    "Fail: Not getting expected legend text on chartWithLegendPosiitionAsEast report viewer when given legend type as 'Name And Value'."
                );
                // With the legend type "Name", the entries are group names alone. On this part the
                // groups are ages.
                reportViewerPart_north.ReportViewer.ChartView.Rings.AssertLegendText(
                    new[] { "22", "25", "27", "30" },
                    "Fail: Not getting expected legend text on chartWithLegendPosiitionAsNorth report viewer when given legend type as 'Name'."
                );
                // With the legend type "Value", only values are shown. Five groups each holding
                // one row give five "1" entries, and the list must match that count exactly.
                reportViewerPart_chartWithLabelAsValueAndLengendAsSouth.ReportViewer.ChartView.Rings.AssertLegendText(
                    new[] { "1", "1", "1", "1" ,"1"},
                    "Fail: Not getting expected legend text on chartWithLegendPosiitionAsSouth report viewer when given legend type as 'Value'."
                );

                //validate tracker tooltips
                FrameworkUnitTestAssertion.Assert(
                 !reportViewerPart_tootTipFalse.ReportViewer.ChartView.Pies.IsLegendDisplayed(),
                  "Fail: Legend is displayed on chartWithShowTolTipAsFalse part even when Legend Type set to 'None'."
                );
                // Hovers over the fourth tracker (index 3) on the part with tooltips turned off. A
                // tooltip showing up here fails the test.
                reportViewerPart_tootTipFalse.ReportViewer.ChartView.Rings.HoverOnPieTrackerByIndex(3);
                FrameworkUnitTestAssertion.Assert(
                  !reportViewerPart_tootTipFalse.ReportViewer.ChartView.Rings.PieChart.IsToolTipDisplayed(),
                  "Fail: Tool tip is displayed after hover on ring tracker having index as 3 of chartWithShowTolTipAsFalse when 'Show Tool Tips' property is set to false."
                );
                // Same hover on the Off-legend part, which has tooltips on, so a tooltip must
                // appear before its text is read.
                reportViewerPart_offLegendLabelsAsCount.ReportViewer.ChartView.Rings.HoverOnPieTrackerByIndex(3);
                FrameworkUnitTestAssertion.Assert(
                  reportViewerPart_offLegendLabelsAsCount.ReportViewer.ChartView.Rings.PieChart.IsToolTipDisplayed(),
                  "Fail: Tool tip is not displayed after hover on ring tracker having index as 3 of chartWithLegendPosiitionAsOff when 'Show Tool Tips' property is set to true."
                 );
                // Tooltip text follows the form "name: value". Here the fourth slice is Sam, with
                // value 1.
                string tooltipText = reportViewerPart_offLegendLabelsAsCount.ReportViewer.ChartView.Rings.PieChart.ToolTipText;
                FrameworkUnitTestAssertion.Assert(
                   tooltipText == "Sam: 1",
                    "Fail: Not getting expected text on tool tip when on ring tracker having index as 3 of chartWithLegendPosiitionAsOff when 'Show Tool Tips' property is set to true, expected 'Sam' but getting '" + tooltipText + "'"
                );
            });
        }

        /// <summary>
        /// Checks that a child rings chart follows the row selected in its parent grid, with and
        /// without automatic selection of the first row, and that the child keeps its filtered data
        /// when it is switched between grid and charts.
        /// </summary>
        [Test]
        public void SelectionBusTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "3fc63275-7d8c-11ea-ab4b-0c9d9266b5e4", "SelectionBusTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // The first part is the parent grid with auto select on, and the second is its
                // child chart. The third and fourth are the same pair with auto select off.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("29c193f9-d1c9-47a5-947b-367e2d8b8792");
                ReportViewerPart reportViewerPart_childView = homePage.GetComponentByID<ReportViewerPart>("9f7a5897-5625-413f-8dee-873179a62065");
                ReportViewerPart reportViewerPart_autoSelectFalse = homePage.GetComponentByID<ReportViewerPart>("32107ba4-4def-4291-95c6-bf2979f00f1a");
                ReportViewerPart reportViewerPart_childViewAutoSelectFalse = homePage.GetComponentByID<ReportViewerPart>("3d8a736b-3175-4ac0-96c2-c2e2a71fba8d");

                // Parents are read as grids and children as charts. The asserts below check that
                // each part really loaded that view.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart_autoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart_childView.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart_childViewAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Charts;

                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                 "Fail: reportViewerWithAutoSelect does not loaded on the page. "
                );
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_autoSelectFalse.ReportViewer.GridView.IsViewLoaded(),
                 "Fail: reportViewerWithAutoSelectFalse does not loaded on the page. "
                );
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_childView.ReportViewer.ChartView.IsViewLoaded(),
                 "Fail: ChildreportViewerForAutoSelect does not loaded on the page. "
                );
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_childViewAutoSelectFalse.ReportViewer.ChartView.IsViewLoaded(),
                 "Fail: ChildreportViewerForAutoSelectFalse does not loaded on the page. "
                );

                // HasRowSelected takes the row index as a string, so "0" means the first row.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart.ReportViewer.GridView.HasRowSelected("0"),
                 "Fail: First row is not selected by default even after keeping 'Auto Select First Row' as true."
                );

                // verify default selections
                reportViewerPart_childView.ReportViewer.ChartView.Type = ChartTypes.Rings;
                // With row 0 auto-selected, the child chart shows a single slice. Its label is the
                // height 5.500000000 followed by the value 1.
                reportViewerPart_childView.ReportViewer.ChartView.Rings.AssertPieLabels(
                    new[] { "5.500000000 1" },
                    "Fail: Not getting correct pie tracker on ChildreportViewerForAutoSelect after first row is selected on reportViewerWithAutoSelect ."
                );



                // select next row on reportViewerWithAutoSelect 
                reportViewerPart.ReportViewer.GridView.SelectRowByIndex(3);
                // Selecting a parent row reloads the child, so the test waits for the child's
                // spinner before reading its labels.
                reportViewerPart_childView.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart_childView.ReportViewer.ChartView.Rings.HasPieLabel("5.100000000 1"),
                 "Fail: Not getting correct pie tracker on ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect."
                );

                //verify switch of view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerPart_childView);
                // SwitchViewMode changes the view on the page. The assignment after the wait then
                // points the page model at the grid that is now shown.
                reportViewerPart_childView.WaitUntilSpinnerGone();
                reportViewerPart_childView.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(
                   reportViewerPart_childView.ReportViewer.GridView.IsViewLoaded(),
                 "Fail: ChildreportViewerForAutoSelect is not loaded with grid view after switching mode from charts view."
                    );
                // The child grid groups by height. The header "5.100000000 Sum(age): 30" shows
                // that the row selected at index 3 has height 5.1 and age 30.
                reportViewerPart_childView.ReportViewer.GridView.AssertGroupingRowHeader(
                   new[] { "5.100000000 Sum(age): 30" },
                   "Fail: Not getting expected group header on grid view of ChildreportViewerForAutoSelect."
                );


                // reset the parent selection
                reportViewerPart.ReportViewer.GridView.SelectRowByIndex(3);
                // Row 3 is selected again and the child is awaited, so the grid is read after a
                // reload rather than mid-refresh.
                reportViewerPart_childView.WaitUntilSpinnerGone();

                // The child grid's Age column should hold only "30", matching Sum(age): 30 in the
                // group header above.
                reportViewerPart_childView.ReportViewer.GridView.AssertColumnValues(
                   "Age", 2,
                   new[] { "30" },
                   "Fail: Not getting expected values under 'Age' column on grid view of ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect."
                );

                //verify switch of view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, reportViewerPart_childView);
                // Switches back to charts on the page, then sets both view mode and chart type,
                // because the model has to read rings again.
                reportViewerPart_childView.WaitUntilSpinnerGone();
                reportViewerPart_childView.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart_childView.ReportViewer.ChartView.Type = ChartTypes.Rings;

                // After the round trip through the grid, the child must still show the single
                // slice for row 3, "5.100000000 1".
                FrameworkUnitTestAssertion.Assert(
                   reportViewerPart_childView.ReportViewer.ChartView.Rings.IsViewLoaded(),
                 "Fail: ChildreportViewerForAutoSelect is not loaded with Area Chart view after switching mode from grid view."
                );
                reportViewerPart_childView.ReportViewer.ChartView.Rings.AssertPieLabels(
                    new[] { "5.100000000 1" },
                    "Fail: Not getting correct pie tracker on ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect."
                );




                // validate if the first row is not selected after page load when auto selct off is kept
                FrameworkUnitTestAssertion.Assert(
                    !reportViewerPart_autoSelectFalse.ReportViewer.GridView.HasRowSelected("0"),
                  "Fail: First row of report viewer is default selected even after keeping 'Auto Select First Row' as false."
                 );
                // verify the chart when no row is selected on auto select false report viewer
                FrameworkUnitTestAssertion.Assert(
                   reportViewerPart_childViewAutoSelectFalse.ReportViewer.ChartView.HasNoDataWithWait(5),
                 "Fail: 'No data to display' message is not shown on charts view when no row is selected on the parent report viewer"
                );
                // select some row on auto select false report viewer
                reportViewerPart_autoSelectFalse.ReportViewer.GridView.SelectRowByIndex(4);
                // Checks that the click on index 4 selected that row. The child check below
                // depends on the selection.
                FrameworkUnitTestAssertion.Assert(
                  reportViewerPart_autoSelectFalse.ReportViewer.GridView.HasRowSelected("4"),
                 "Fail: Fifth row is not selected after clicking on it on reportViewerWithAutoSelectFalse."
                 );

                // verify the charts are loaded after the selection
                reportViewerPart_childViewAutoSelectFalse.WaitUntilSpinnerGone();
                // Chart type is set only after the child's spinner clears. Once row 4 is selected,
                // the child's single slice is expected to read "6.000000000 27".
                reportViewerPart_childViewAutoSelectFalse.ReportViewer.ChartView.Type = ChartTypes.Rings;
                reportViewerPart_childViewAutoSelectFalse.ReportViewer.ChartView.Rings.AssertPieLabels(
                    new[] { "6.000000000 27" },
                 "Fail: Not getting correct pie tracker on ChildreportViewerForAutoSelectFalse after selecting third row on reportViewerWithAutoSelectFalse ."
                 );
            });
        }
    }
}
