/*
 * Drives a browser through Selenium to check report grid views: live-updating duration columns,
 * group subtotals with several aggregations, and subtotals that must follow rows being added and
 * deleted. Each test runs inside WebTestRunner.RunTest with a driver, opens a HomePage, fetches
 * ReportViewerPart components by id, switches them to grid mode and asserts through GridView
 * helpers. Some tests start FlowEngine flows by id before and after their checks. Every test puts
 * its cleanup in a finally block, so a failed assertion still resets report headers or reruns the
 * restoring flow. The two add/remove tests share SubTotalWithAddRemoveData and differ only in
 * login and in the CultureInfo used to build the expected numbers.
 */
using System;
using System.Globalization;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {

        //Unit test for checking normal column and live update(duration) column of first and second row according to their pre defined colors.
        [Test]
        public void LiveUpdateColumnTest()
        {
            // Everything runs in the delegate handed to WebTestRunner.RunTest, which supplies the
            // driver. The flow started next runs before the page is opened, and a second flow id
            // runs in the finally block however the assertions end.
            WebTestRunner.RunTest((driver) =>
            {
                // RVSP
                FlowEngine.Start("c67ef397-2ea4-11e8-9c3a-902b34b3b5cb");
                 
                // Opens the page by folder id and page name. The short spinner wait lets the
                // portal finish loading before components are looked up by id.
                HomePage homePage = new HomePage(driver,GRID_VIEW_FOLDER_ID, "LiveUpdateColumnsTest");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                
                // The viewer part is found by its component id and forced into grid mode, because
                // every later check reads grid cells, column values or cell colors.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("392ba354-8d48-4150-8904-375bd57d234c");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The try/finally makes sure the header reset and the closing flow run even when
                // an assertion throws partway through.
                try
                {
                    // Base field name of the live update columns. Other variants are addressed by
                    // appending a suffix (1, 2, 4) to this name, and the failure messages describe
                    // them as auto format, hours and days.
                    string liveUpdateColumnName = "live_update_column_inline_field";
                    // Visibility is polled with retries before anything else. If the column never
                    // rendered, the value and color checks below would fail with less telling
                    // messages.
                    bool isLiveUpdateColumnVisible = reportViewerPart.ReportViewer.GridView.HasColumnVisibleWithWait(liveUpdateColumnName, 2, numberOfRetries: 2, false);
                    FrameworkUnitTestAssertion.Assert(isLiveUpdateColumnVisible, "Fail: 'Duration Of DOB'(live update column) column expected to be visible, but it is not.");

                    //dob column contains date of birth values in depending upon how many weeks user has to wait for switch birthday,before they changes. 
                    string[] dobValuesArray = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", columnOccurrence: 1, isForMobileView: false);
                    // The Dob cell texts are converted with the en-US culture name, so the grid's
                    // date text must be in that format. The first element is treated as the
                    // upcoming date and the last as the past one.
                    DateTime[] dateTimeArray = DateRangeHelper.StringToDateTime(dobValuesArray, "en-US");
                    //Substracting the values to get how much days apart date of births exist from current date. 
                    TimeSpan firstDobDuration = dateTimeArray.First() - DateTime.Now;
                    //'firstDobDuration' T span contains duration in positive integer always, because we wait for birthday of most upcoming date in reportViewerPart.
                    TimeSpan secondDobDuration = DateTime.Now - dateTimeArray.Last();
                    // Floor keeps whole days only. A first date 10.6 days ahead gives 10, and the
                    // expected text becomes "010 days" because the format string puts a literal 0
                    // before the number. A second date 3.2 days in the past gives 3 and "03 days".
                    double firstDobDays = Math.Floor(firstDobDuration.TotalDays);
                    double secondDobDays = Math.Floor(secondDobDuration.TotalDays);
                    //expected live update column value mentions days integer being decremented per 24 hour
                    string[] livecolumnValuesInDays = new string[2] { string.Format("0{0} days", firstDobDays), string.Format("0{0} days", secondDobDays) };
                    //As all days value mentioned on column will be end up with 'days' word, assigning 5 seconds sufficient time for page to load expected value
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(liveUpdateColumnName, expectedColumnItemCount: 2, expectedColumnValues: livecolumnValuesInDays,
                        failureMessage: "Fail: 'Duration Of DOB'(live update column) column value does not matched with expected values", timeoutInSecond: 5);
                    //asserting individual cells of live update column for expected background colors
                    reportViewerPart.ReportViewer.GridView.AssertCellColor(false, "0", liveUpdateColumnName, expectedColumnItemCount: 2, flowColor: "rgba(191, 0, 0, 1)",
                            $"Fail: Background color not getting applied for first cell of live update column when duration is positive");
                    // Judging by the messages, the first argument picks the colour that is
                    // checked: true means foreground and false means background. The string "0" or
                    // "1" selects the first or second cell, and each expected colour is compared
                    // as an rgba string.
                    reportViewerPart.ReportViewer.GridView.AssertCellColor(true, "0", liveUpdateColumnName, expectedColumnItemCount: 2, flowColor: "rgba(255, 230, 153, 1)",
                            $"Fail: Foreground color not getting applied for first cell of live update column when duration is positive");
                    // Row "1" holds the date that is already past, which the messages call the
                    // negative duration, so it expects a different colour pair than row "0".
                    reportViewerPart.ReportViewer.GridView.AssertCellColor(false, "1", liveUpdateColumnName, expectedColumnItemCount: 2, flowColor: "rgba(171, 116, 213, 1)",
                            $"Fail: Background color not getting applied for second cell of live update column when duration is negative");
                    reportViewerPart.ReportViewer.GridView.AssertCellColor(true, "1", liveUpdateColumnName, expectedColumnItemCount: 2, flowColor: "rgba(190, 227, 150, 1)",
                            $"Fail: Foreground color not getting applied for first cell of live update column when duration is negative");

                    //Live update column['Duration Of Date Of Birth'], line color, positive scenario
                    reportViewerPart.ReportViewer.GridView.AssertCellColor(true, "0", liveUpdateColumnName+"1", expectedColumnItemCount: 3, flowColor: "rgba(0, 112, 192, 1)",
                            $"Fail: Foreground color of first cell of live update column 'Duration Of Date Of Birth' does not match, when duration is positive");
                    //Live update column['Duration Of Date Of Birth'], line color, negative scenario
                    reportViewerPart.ReportViewer.GridView.AssertCellColor(true, "1", liveUpdateColumnName+"1", expectedColumnItemCount: 3, flowColor: "rgba(191, 144, 0, 1)", 
                            $"Fail: Foreground color of first cell of live update column 'Duration Of Date Of Birth' does not match, when duration is negative");

                    //assertion for live update column value of medium format
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(liveUpdateColumnName + "1", expectedColumnItemCount: 3, expectedColumnValues: livecolumnValuesInDays,
                        failureMessage: "Fail: Not getting expected values under 'Duration Of DOB(Auto Format)' column,", timeoutInSecond: 5);

                    // The hours variant reuses the same two TimeSpans, so DateTime.Now is not read
                    // again. Floor of TotalHours turns the 10.6-day example (254.4 h) into 254,
                    // formatted as "254 hrs" without the leading 0 used for days. The variable
                    // keeps its days name while it holds hours.
                    firstDobDays = Math.Floor(firstDobDuration.TotalHours);
                    secondDobDays = Math.Floor(secondDobDuration.TotalHours);
                    string[] livecolumnValuesInHrs = new string[2] { string.Format("{0} hrs", firstDobDays), string.Format("{0} hrs", secondDobDays) };
                    //assertion for live update column value with formatting of new datetime format
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(liveUpdateColumnName + "2", expectedColumnItemCount: 4, expectedColumnValues: livecolumnValuesInHrs,
                        failureMessage: "Fail: Not getting expected values under 'Duration Of DOB(Hours)' column,", timeoutInSecond: 5);

                    //assertion for live update column value with formatting of new datetime format
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(liveUpdateColumnName + "4", expectedColumnItemCount: 6, expectedColumnValues: livecolumnValuesInDays,
                        failureMessage: "Fail: Not getting expected values under 'Duration Of DOB(Days)' column,", timeoutInSecond: 5);

                    //After sorting by "Entity Name", live update columns should refreshed with appropriate values
                    //doing descending sorting
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn("Entity Name", SortingOrder.Descending);
                    // After the descending sort, the expected hours are the original pair sorted
                    // as strings with OrderBy, not as numbers. For "254 hrs" and "1200 hrs" the
                    // order is "1200 hrs" then "254 hrs", because '1' sorts before '2'.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(liveUpdateColumnName + "2", expectedColumnItemCount: 4, expectedColumnValues: livecolumnValuesInHrs.OrderBy(x => x).ToArray(),
                        failureMessage: "Fail: Not getting expected values under 'Duration Of DOB(Hours)' column, After Descending sort of 'Entity Name' column", timeoutInSecond: 5);
                    //Doing ascending sorting
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn("Entity Name", SortingOrder.Ascending, isForMobileView:true);
                    // The ascending sort is issued with isForMobileView true and is expected to
                    // bring back the original row order, so the unsorted livecolumnValuesInHrs
                    // array is reused.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(liveUpdateColumnName + "2", expectedColumnItemCount: 4, expectedColumnValues: livecolumnValuesInHrs,
                        failureMessage: "Fail: Not getting expected values under 'Duration Of DOB(Hours)' column, After Ascending sort of 'Entity Name' column", timeoutInSecond: 5);

                }
                finally
                {
                    // Runs whatever the outcome. The header helper resets the viewer, then the
                    // second flow id runs as the counterpart of the one started at the top.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // RVSP
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                }

            });
        }

        //Test on report with subtotal functionalities
        [Test]
        public void SubTotalSummaryWithDifferentAggregationTest()
        {
            // The page name is reused in the load-failure message of each of the four report
            // parts.
            string pageName = "ReportViewerWithSubTotal";
            WebTestRunner.RunTest((driver) =>
            {
                // One page hosts four report parts that differ in subtotal aggregations, judged by
                // the failure messages. All four are switched to grid mode before any assertion.
                var homepageForWithoutSepcialCharacter = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homepageForWithoutSepcialCharacter.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                ReportViewerPart reportViewerPartSum = homepageForWithoutSepcialCharacter.GetComponentByID<ReportViewerPart>("e027fb43-96cd-437b-a3cc-17de8740d0e5");
                reportViewerPartSum.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ReportViewerPart reportViewerPartMinMax = homepageForWithoutSepcialCharacter.GetComponentByID<ReportViewerPart>("c94cda2f-867e-4dee-be90-880701c7bae9");
                reportViewerPartMinMax.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ReportViewerPart reportViewerPartAvgMed = homepageForWithoutSepcialCharacter.GetComponentByID<ReportViewerPart>("2a96954c-9c15-49e9-8714-7e6a0d470726");
                reportViewerPartAvgMed.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ReportViewerPart reportViewerPartSpecialChar = homepageForWithoutSepcialCharacter.GetComponentByID<ReportViewerPart>("f0205b57-313d-4c02-9bac-49f6d79e93fd");
                reportViewerPartSpecialChar.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Each part is checked twice, once for the part being loaded and once for its grid
                // view. These checks sit before the try block, so a page that never loads fails
                // without running the header resets in finally.
                FrameworkUnitTestAssertion.Assert(reportViewerPartSum.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPartSum.ReportViewer.GridView.IsViewLoaded(), "Report View of Subtotal which has functionality of count and " +
                    "sum is not loaded with Grid View");
                FrameworkUnitTestAssertion.Assert(reportViewerPartMinMax.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPartMinMax.ReportViewer.GridView.IsViewLoaded(), "Report View of Subtotal which has functionality of minimum" +
                    " and maximum is not loaded with Grid View");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAvgMed.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAvgMed.ReportViewer.GridView.IsViewLoaded(), "Report View of Subtotal which has functionality of average" +
                    " and median is not loaded with Grid View");
                FrameworkUnitTestAssertion.Assert(reportViewerPartSpecialChar.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPartSpecialChar.ReportViewer.GridView.IsViewLoaded(), "Report with special characters and subtotal summary is" +
                    " not loaded with Grid View");
       
                try
                {
                    // Groupings are added on these three columns, in this order, on the sum part.
                    // Each added level multiplies the subtotal rows that are checked further down.
                    string firstColumn = "Bike Name"; string secondColumn = "Bike Model"; string thirdColumn = "Bike Price";

                    // Expected group subtotals, with one row per bike: the prices are 13000, 4999,
                    // 3000 and 8700, and each group has count 1. Their total is 13000 + 4999 +
                    // 3000 + 8700 = 29699, which is the TotalPrice expected in the sum part's
                    // summary.
                    string[] sumTotalSubtotalValue = { "Count(bike_model): 1,TotalPrice: 13000.0000", "Count(bike_model): 1,TotalPrice: 4999.0000",
                                                       "Count(bike_model): 1,TotalPrice: 3000.0000","Count(bike_model): 1,TotalPrice: 8700.0000"};
                    // The min and max of a one-row group both equal its single price, and this
                    // part shows them as currency with thousands separators. Its summary expects
                    // the overall minimum of 3000 and maximum of 13000.
                    string[] maxMinTotalSubtotalValue = { "MinPrice: $13,000.00,MaxPrice: $13,000.00", "MinPrice: $4,999.00,MaxPrice: $4,999.00",
                                                         "MinPrice: $3,000.00,MaxPrice: $3,000.00" ,"MinPrice: $8,700.00,MaxPrice: $8,700.00"};
                    // The average is printed with one decimal and the median with thousands
                    // separators. In the summary, the average is 29699 / 4 = 7424.75, shown as
                    // 7424.8, and the median of 3000, 4999, 8700 and 13000 is (4999 + 8700) / 2 =
                    // 6849.5.
                    string[] avgMedTotalSubtotalValue = { "Average: 13000.0,Median: 13,000", "Average: 4999.0,Median: 4,999",
                                                          "Average: 3000.0,Median: 3,000", "Average: 8700.0,Median: 8,700"};
                    
                    //Doing the Grouping on Character for special character data
                    reportViewerPartSpecialChar.WaitUntilSpinnerGone();
                    // The special-character report must show 33 data rows, with a wait of up to 5
                    // seconds. The interpolated message is built before Assert runs, so
                    // GetDataRowsCount is called even when the counts match.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartSpecialChar.ReportViewer.GridView.MatchDataRowsCountWithWait(33, TimeSpan.FromSeconds(5)),
                          $"Fail: Data row count does not match when report has special characters and subtotal summary enable. Expected: '33'" +
                          $" and actual: '{reportViewerPartSpecialChar.ReportViewer.GridView.GetDataRowsCount()}'");
                   
                    // Grouping on Character is expected to put each of the 33 rows in its own
                    // group, so one subtotal per row is checked next.
                    reportViewerPartSpecialChar.ReportViewer.GridView.AddGrouping("Character");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartSpecialChar.ReportViewer.GridView.HasGroupingByColumn("Character"), "Fail: After Grouping, Group icon on" +
                                                                    " 'Character' column has to be visible, but it is invisible here");
                         
                    //Checking the Character subtotal those all aggregated to one value
                    string[] avgMedTotalSubtotalSpecialValue = Enumerable.Repeat("Count(character): 1,Count(char_name): 1Toy", 33).ToArray();
                    // Enumerable.Repeat builds the 33 identical expected strings that are compared
                    // against the grouping subtotal rows.
                    reportViewerPartSpecialChar.ReportViewer.GridView.AssertGroupingRowsSubTotal(avgMedTotalSubtotalSpecialValue, "Fail : Grouping Level SubTotal value does not match when data has" +
                                                                                                                     " special characters");
                   //Doing the Grouping on Bike Name
                    reportViewerPartSum.ReportViewer.GridView.AddGrouping(firstColumn);
                    // Only the sum part gets groupings added in this test. The min/max and avg/med
                    // parts are asserted on their grouping rows without any AddGrouping call.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartSum.ReportViewer.GridView.HasGroupingByColumn(firstColumn), $"Fail : RVSP : After Grouping, Group icon on" +
                                                                   $" '{firstColumn}' column has to be visible, But it is invisible here");
                    //Checking the Total subtotal on functionality sum and count
                    reportViewerPartSum.ReportViewer.GridView.AssertGroupingRowsSubTotal(sumTotalSubtotalValue, "Fail : Grouping Level SubTotal does not have expected value of count or total price");
                    //Asserting the report summary
                    FrameworkUnitTestAssertion.Assert(reportViewerPartSum.ReportViewer.GridView.SummaryOfSubTotal("Count(bike_model):4.00 TotalPrice:29699.0000", 10), "Fail : SubTotal summary option does not have expected value of count or total price");

                    //Checking the Total subtotal on functionality minimum and maximum
                    reportViewerPartMinMax.ReportViewer.GridView.AssertGroupingRowsSubTotal(maxMinTotalSubtotalValue, "Fail : Grouping Level SubTotal does not have expected value of minimum price and maximum price");
                    //Asserting the report summary
                    FrameworkUnitTestAssertion.Assert(reportViewerPartMinMax.ReportViewer.GridView.SummaryOfSubTotal("MinPrice:$3,000.00 MaxPrice:$13,000.00", 10), "Fail : SubTotal summary option does not have expected value of minimum price and maximum price");

                    //Checking the Total subtotal on functionality average and median
                    reportViewerPartAvgMed.ReportViewer.GridView.AssertGroupingRowsSubTotal(avgMedTotalSubtotalValue, "Fail : Grouping Level SubTotal does not have expected value of average and median");
                    //Asserting the report summary
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAvgMed.ReportViewer.GridView.SummaryOfSubTotal("Average:7424.8 Median:6849.500000000", 10), 
                                                                                          "Fail : SubTotal summary option does not have expected value of average and median");
                
                    //Doing the another Grouping on Bike Model
                    reportViewerPartSum.ReportViewer.GridView.AddGrouping(secondColumn);

                    // The second grouping level, Bike Model, must leave the report summary
                    // unchanged at count 4 and total 29699. Grouping only changes how rows are
                    // split, not the totals.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartSum.ReportViewer.GridView.HasGroupingByColumn(secondColumn), $"Fail : RVSP : After Grouping, Group icon on" +
                                                                   $" '{secondColumn}' column has to be visible, But it is invisible here");

                    //asserting the report summary
                    FrameworkUnitTestAssertion.Assert(reportViewerPartSum.ReportViewer.GridView.SummaryOfSubTotal("Count(bike_model):4.00 TotalPrice:29699.0000", 10), "Fail : SubTotal summary option does not have"+ 
                                                                                                                                                       " expected value of count or total price");
                    //Checking the rows count on multiple grouping
                    string[] multipleGroupingValue = { "Count(bike_model): 1,TotalPrice: 13000.0000", "Count(bike_model): 1,TotalPrice: 13000.0000", 
                                                       "Count(bike_model): 1,TotalPrice: 4999.0000" , "Count(bike_model): 1,TotalPrice: 4999.0000",
                                                       "Count(bike_model): 1,TotalPrice: 3000.0000" , "Count(bike_model): 1,TotalPrice: 3000.0000",
                                                       "Count(bike_model): 1,TotalPrice: 8700.0000" , "Count(bike_model): 1,TotalPrice: 8700.0000"};

                    // With two grouping levels, each bike has a subtotal row at both levels, so
                    // every value appears twice: 4 bikes × 2 levels = 8 rows. The count assertion
                    // below checks the same number, and its message calls SubTotalRowCount a
                    // second time.
                    reportViewerPartSum.ReportViewer.GridView.AssertGroupingRowsSubTotal(multipleGroupingValue, "Fail : Grouping Level SubTotal does not have expected value of count or total price when"+
                                                                                                                " multiple grouping is present");
                    //Checking the subtotal count after grouping the two columns
                    FrameworkUnitTestAssertion.Assert((reportViewerPartSum.ReportViewer.GridView.SubTotalRowCount() == 8), $"Fail : Sub total count does not match when two columns have grouping on it." +
                                                   $" Expected: '8' but Getting: {reportViewerPartSum.ReportViewer.GridView.SubTotalRowCount()}");

                    //Doing the another Grouping on Bike Price
                    reportViewerPartSum.ReportViewer.GridView.AddGrouping(thirdColumn);

                    // The third level, Bike Price, is checked the same way, and the summary must
                    // still be unchanged.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartSum.ReportViewer.GridView.HasGroupingByColumn(thirdColumn), $"Fail : RVSP : After Grouping, Group icon on" +
                                                                   $" '{thirdColumn}' column has to be visible, But it is invisible here");

                    //asserting the report summary
                    FrameworkUnitTestAssertion.Assert(reportViewerPartSum.ReportViewer.GridView.SummaryOfSubTotal("Count(bike_model):4.00 TotalPrice:29699.0000", 10), "Fail : SubTotal summary option does not have"+
                                                                                                                                                        " expected value of count or total price");
                    //Checking the rows count on multiple grouping
                    string[] multipleGroupingValueOnThreeColumn = { "Count(bike_model): 1,TotalPrice: 13000.0000", "Count(bike_model): 1,TotalPrice: 13000.0000",
                                                                    "Count(bike_model): 1,TotalPrice: 13000.0000", "Count(bike_model): 1,TotalPrice: 4999.0000",
                                                                    "Count(bike_model): 1,TotalPrice: 4999.0000" , "Count(bike_model): 1,TotalPrice: 4999.0000",
                                                                    "Count(bike_model): 1,TotalPrice: 3000.0000" , "Count(bike_model): 1,TotalPrice: 3000.0000",
                                                                    "Count(bike_model): 1,TotalPrice: 3000.0000" , "Count(bike_model): 1,TotalPrice: 8700.0000",
                                                                    "Count(bike_model): 1,TotalPrice: 8700.0000" , "Count(bike_model): 1,TotalPrice: 8700.0000"};

                    // Three levels repeat each bike's subtotal three times, giving 4 × 3 = 12
                    // subtotal rows.
                    reportViewerPartSum.ReportViewer.GridView.AssertGroupingRowsSubTotal(multipleGroupingValueOnThreeColumn, "Fail : Grouping Level SubTotal does not have expected value of count or"+
                                                                                                                                                       " total price when multiple grouping is present" +
                                                                                                                                                       " after doing grouping on the third row");
                    //Checking the subtotal count after grouping the three columns
                    FrameworkUnitTestAssertion.Assert((reportViewerPartSum.ReportViewer.GridView.SubTotalRowCount() == 12), $"Fail : Sub total count does not match three columns have grouping on it." +
                                                   $" Expected: '12' but Getting: {reportViewerPartSum.ReportViewer.GridView.SubTotalRowCount()}");
                }
                finally
                {
                    // Only the sum and special-character parts are reset, which are the two parts
                    // that had groupings added in this test.
                    reportViewerPartSum.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPartSpecialChar.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Runs the shared add/remove subtotal scenario as the default user, with en-US number
        /// formatting expected.
        /// </summary>
        [Test]
        public void SubTotalWithAddRemoveDataTest()
        {
            string pageName = "SubTotalTest";
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // The flow is started with "Check To Add" true before the page is opened, so
                    // the grid's first load already includes the baseline rows. The finally block
                    // reruns the same flow id with false, even if the checks fail.
                    FlowEngine.StartSyncFlow("64e28fad-b608-11ea-94fb-1c1b0d5450bd",
                        new DataPair("Check To Add", true));
                    // This page is opened by its own folder id, not by the GRID_VIEW_FOLDER_ID
                    // used by the other tests.
                    HomePage homepageForWithAddRemove = new HomePage(driver, "08ee744a-ac18-11ea-9cd7-902b34b3f4ae", pageName);
                    homepageForWithAddRemove.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    // With en-US, Format uses '.' as the decimal separator, so 936.54 stays
                    // "936.54".
                    CultureInfo ci = new CultureInfo("en-US");
                    SubTotalWithAddRemoveData(homepageForWithAddRemove, ci, driver);
                }
                finally
                {
                    FlowEngine.StartSyncFlow("64e28fad-b608-11ea-94fb-1c1b0d5450bd",
                        new DataPair("Check To Add", false));
                }
            });
        }

        /// <summary>
        /// Same scenario as SubTotalWithAddRemoveDataTest, but logged in with other credentials and
        /// expecting German number formatting.
        /// </summary>
        [Test]
        public void SubTotalWithAddRemoveDataOnCultureTest()
        {
            string pageName = "SubTotalTest";
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    FlowEngine.StartSyncFlow("64e28fad-b608-11ea-94fb-1c1b0d5450bd",
                        new DataPair("Check To Add", true));
                    // The two extra arguments give HomePage a login that differs from the default
                    // one.
                    HomePage homepageForWithAddRemove = new HomePage(driver, "08ee744a-ac18-11ea-9cd7-902b34b3f4ae", pageName,
                        "german.user@example.com","PASSWORD_PLACEHOLDER");
                    homepageForWithAddRemove.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    // With de-DE, the expected numbers use a comma, so 936.54 becomes "936,54" to
                    // match what this user sees.
                    CultureInfo ci = new CultureInfo("de-DE");
                    SubTotalWithAddRemoveData(homepageForWithAddRemove, ci, driver);
                }
                finally
                {
                    FlowEngine.StartSyncFlow("64e28fad-b608-11ea-94fb-1c1b0d5450bd",
                        new DataPair("Check To Add", false));
                }
            });
        }
        /// <summary>
        /// Checks the group subtotals and the report summary at three stages: on the baseline data,
        /// after a flow adds one row, and after a row is deleted through the context menu. The
        /// expected array is changed in place, so each stage keeps the other group's text from the
        /// stage before. The caller must already have run the flow and opened the page.
        /// </summary>
        private void SubTotalWithAddRemoveData(HomePage homePage, CultureInfo cultureInfo, RemoteWebDriver driver)
        {
            // double.ToString with a culture uses the general format, which has no fixed decimals.
            // So 150.3 prints as "150.3" with no trailing zeros, and expected values must be
            // written exactly as the grid shows them.
            string Format(double value, CultureInfo culture) => value.ToString(culture);

            // SetMode returns the part, so grid mode is set in the same expression. The spinner
            // wait makes sure the grid has rendered before any cell is read.
            ReportViewerPart reportViewerPartSum = homePage.GetComponentByID<ReportViewerPart>("c54a0781-cbd7-4ec3-835b-fc8b1794ea58").SetMode(ReportViewMode.Grid);
            reportViewerPartSum.ReportViewer.WaitUntilSpinnerGone();

            // This one GridView reference is used for all three stages.
            GridView gridView = reportViewerPartSum.ReportViewer.GridView;
            // At baseline, group 0 sums to 88.34 with an average of 22.08, which is about 4 rows.
            // Group 1 sums to 848.2 with an average and median of 424.1, which is 2 rows. Group
            // rows join the aggregates with commas and put M after each value.
            string[] defaultSumTotalSubtotalValue = {"Sum(cost): " + Format(88.34, cultureInfo) + "M,Median(cost): " + Format(22.2,cultureInfo) + "M,Average(cost): " + Format(22.08, cultureInfo) + "M",
                                                     "Sum(cost): " + Format(848.2, cultureInfo) + "M,Median(cost): " + Format(424.1, cultureInfo) + "M,Average(cost): " + Format(424.1, cultureInfo) + "M"
            };

            gridView.AssertGroupingRowsSubTotal(defaultSumTotalSubtotalValue, "Fail: Default Group Row Subtotal not matching");

            // The summary joins aggregates with spaces and has no space after the colon, unlike
            // the group rows. Its sum is 88.34 + 848.2 = 936.54, and 936.54 / 6 rows = 156.09 for
            // the average.
            FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal("Sum(cost):" + Format(936.54, cultureInfo)
                                                            + "M Median(cost):" + Format(30.82, cultureInfo) + "M Average(cost):" + Format(156.09, cultureInfo) + "M", 10), "Fail: Default Subtotal Summary not matching");

            // Reruns the flow with "Add One Only" also true, then waits for the grid to refresh
            // before reading it.
            FlowEngine.StartSyncFlow("64e28fad-b608-11ea-94fb-1c1b0d5450bd",
                        new DataPair("Check To Add", true),
                        new DataPair("Add One Only", true));

            reportViewerPartSum.ReportViewer.WaitUntilSpinnerGone();

            // Only group 1 changes: its sum goes from 848.2 to 963.74, an added cost of 115.54,
            // and 963.74 / 321.25 gives 3 rows. Index 0 keeps its baseline text.
            defaultSumTotalSubtotalValue[1] = "Sum(cost): " + Format(963.74, cultureInfo) + "M,Median(cost): " + Format(115.54, cultureInfo) + "M,Average(cost): " + Format(321.25, cultureInfo) + "M";
            gridView.AssertGroupingRowsSubTotal(defaultSumTotalSubtotalValue, "Fail: Group Row Subtotal not matching when new Data added");

            // The new totals are 88.34 + 963.74 = 1052.08 over 7 rows, and 1052.08 / 7 ≈ 150.297
            // is shown as 150.3.
            FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal("Sum(cost):" + Format(1052.08, cultureInfo)
                                                            + "M Median(cost):" + Format(33.64, cultureInfo) + "M Average(cost):" + Format(150.3, cultureInfo) + "M", 10), "Fail: Subtotal Summary not matching when new Data added");
            
            
            //Testing After deleting one row
            gridView.ContextClickOnEntity("P-8 Poseidon");
            // Deletion goes through the UI: the row is right-clicked, Delete is chosen from the
            // context menu and confirmed with Yes. The spinner wait then ensures the refreshed
            // values are read.
            ContextMenu ContextMenuPage = new ContextMenu(driver);
            ContextMenuPage.ClickOnAction("Delete");
            ConfirmBoxDialog confirmBoxDialog = new ConfirmBoxDialog(homePage);
            confirmBoxDialog.ClickYes();
            reportViewerPartSum.ReportViewer.WaitUntilSpinnerGone();

            // The deletion only changes group 0: its sum drops by 33.64, from 88.34 to 54.7, and
            // 54.7 / 18.23 gives 3 rows. Index 1 keeps the 963.74 text set after the addition, so
            // this stage depends on the previous one.
            defaultSumTotalSubtotalValue[0] = "Sum(cost): " + Format(54.7, cultureInfo) + "M,Median(cost): " + Format(16.4, cultureInfo) + "M,Average(cost): " + Format(18.23, cultureInfo) + "M";
            gridView.AssertGroupingRowsSubTotal(defaultSumTotalSubtotalValue, "Fail: Group Row Subtotal not matching when one row deleted");

            // After the deletion, the summary is 54.7 + 963.74 = 1018.44 over 6 rows, and 1018.44
            // / 6 = 169.74.
            FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal("Sum(cost):" + Format(1018.44, cultureInfo)
                                                           + "M Median(cost):" + Format(69.6, cultureInfo) + "M Average(cost):" + Format(169.74, cultureInfo) + "M", 10), "Fail: Subtotal Summary not matching when one row deleted");
        }
    }
}
