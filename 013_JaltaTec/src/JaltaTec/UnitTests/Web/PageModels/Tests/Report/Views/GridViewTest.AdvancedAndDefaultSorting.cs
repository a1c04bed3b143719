/*
 * Four NUnit browser tests drive a report's grid through page models and check multi-column
 * sorting. They check the header sort markers and the row values after each change. The first two
 * tests open the same page and report component, run a flow with its flag true before they start
 * and false in their finally blocks, and check the Bike Name column after each step. One test
 * changes sorts through the grid filter dialog and the other through header clicks. The other two
 * tests open a report whose grid is already sorted when it loads. Each expected array assumes
 * every sort left by the earlier steps of its test, so steps cannot be reordered or dropped on
 * their own, and every finally block resets the header dialog so later tests start from the
 * default sorting.
 */
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using OpenQA.Selenium;
using Newtonsoft.Json.Linq;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    public partial class GridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Every sort change here goes through the grid filter dialog. Each dialog chain ends in
        /// Apply, and the grid is checked only after that. The last step re-adds the first two
        /// sorts through the dialog's search box, which checks that the search path gives the same
        /// rows as the direct path.
        /// </summary>
        [Test]
        public void AdvancedSortingTest()
        {
            // The same folder, page name and component ID are used in
            // ColumnHeaderAdvancedSortingTest, so both tests read and change the same report.
            string folderID = "1100e4c3-7b1e-11ea-9485-1c1b0d5450bd";
            string pageName = "AdvanceTestPage";

            // The driver exists only inside this lambda, so all page-model work, including the
            // finally cleanup, has to stay inside it.
            WebTestRunner.RunTest(driver =>
            {
                // The same flow runs again in the finally block with the flag false. The two calls
                // form a pair, so any new exit path must still reach the second one.
                FlowEngine.StartSyncFlow("381df1aa-7b1e-11ea-9485-1c1b0d5450bd", new DataPair("True To ADD/False To REMOVE", true));

                HomePage homePage = new HomePage(driver, folderID, pageName);
                // This waits up to five seconds for the portal spinner before the component
                // lookup, so the lookup does not run against a half-loaded page.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The component is found by its ID on the page. ColumnHeaderAdvancedSortingTest
                // uses the same ID.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("33499463-68c7-4a66-a0c5-28f33e62eb5f");
                // Grid mode is set through the property here, while
                // ColumnHeaderAdvancedSortingTest chains SetMode instead.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // The try starts only after reportViewerPart is assigned, because the finally
                // block needs it to reset the report.
                try
                {
                    // The dialog helpers look columns up by these names. The grid asserts take the
                    // same name together with a column index.
                    string bikeName = "Bike Name";
                    string bikePrice = "Bike Price";
                    string entityName = "Entity Name";
                    string mfgYear = "Mfg Year";

                    string[] expectedBikeNames = new string[] { "Hayate", "GZ150", "Suzuki Gixxer SF", "Suzuki Gixxer XF", "Gladiator 125", "Enticer 125", "Diversion F", "Diversion X", "Discover 135", "Eliminator 175", "Pulsar SS400", "Pulsar XS400" };

                    // Validate bike name and bike price and entity name and mfg year column values with default sorting
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected default sorting, when no sorting is applied");

                    // Apply Entity name column to ascending and Bike Price column to descending from advance sorting
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting(entityName, SortingOrder.Ascending, false)
                        .AddSorting(bikePrice, SortingOrder.Descending, false)
                        .Apply();

                    // AssertSortingOrder returns the grid view, so the checks chain. Entity Name
                    // is checked at index 0 and Bike Price at index 3, and Bike Name is always
                    // read at index 1. These indexes are hard-coded and must follow the grid's
                    // column positions.
                    reportViewerPart.ReportViewer.GridView
                        .AssertSortingOrder(entityName, 0, SortingOrder.Ascending)
                        .AssertSortingOrder(bikePrice, 3, SortingOrder.Descending);

                    // Validate bike name and bike price and entity name and mfg year column values with "Entity name:Ascending" and "Bike Price:Descending" sorting
                    expectedBikeNames = new string[]{ "Pulsar SS400", "Pulsar XS400", "Eliminator 175", "Discover 135", "Suzuki Gixxer SF", "Suzuki Gixxer XF", "GZ150", "Hayate", "Diversion F", "Diversion X", "Enticer 125", "Gladiator 125" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected sorting, when sorting on columns [Entity Name:Ascending] and [Bike Price:Descending] is applied");

                    // Change Bike Price:Descending to Bike Price:ascending from advance sorting window 
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting(bikePrice, SortingOrder.Ascending, true)
                        .Apply();

                    // Only Bike Price's direction is expected to change. Entity Name must still
                    // read Ascending after the edit.
                    reportViewerPart.ReportViewer.GridView
                        .AssertSortingOrder(entityName, 0, SortingOrder.Ascending)
                        .AssertSortingOrder(bikePrice, 3, SortingOrder.Ascending);

                    // Validate bike name and bike price and entity name and mfg year column values with "Entity name:Ascending" and "Bike Price:Ascending" sorting
                    expectedBikeNames = new string[] { "Discover 135","Eliminator 175", "Pulsar SS400", "Pulsar XS400",   "Hayate", "GZ150", "Suzuki Gixxer SF", "Suzuki Gixxer XF", "Gladiator 125", "Enticer 125","Diversion F", "Diversion X" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected sorting, when sorting on column [Bike Price:Descending] changed to [Bike Price:Ascending]");

                    // Sort bike name column to descending from advance sorting
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting(bikeName, SortingOrder.Descending, false)
                        .Apply();

                    // Validate bike name and bike price and entity name and mfg year column values with "Entity name:Ascending" , "Bike Price:Ascending" and "BIke Name:Descending" sorting
                    expectedBikeNames = new string[] { "Discover 135", "Eliminator 175", "Pulsar XS400", "Pulsar SS400", "Hayate", "GZ150", "Suzuki Gixxer XF", "Suzuki Gixxer SF", "Gladiator 125", "Enticer 125", "Diversion X", "Diversion F" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected sorting, when sorting on column [Bike Name:Descending] is applied without removing existing 2 sorting");

                    // Replace Bike Price:Ascending with Mfg Year:Descending and change Bike name:Descending to Bike Name:Ascending from header filter
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .ReplaceSorting(bikePrice, mfgYear, SortingOrder.Descending)
                        .AddSorting(bikeName, SortingOrder.Ascending, true)
                        .Apply();

                    // Bike Price must read None at index 3, which shows that ReplaceSorting takes
                    // the sort away from the replaced column. Mfg Year, at index 4, carries
                    // Descending instead.
                    reportViewerPart.ReportViewer.GridView
                        .AssertSortingOrder(entityName, 0, SortingOrder.Ascending)
                        .AssertSortingOrder(bikePrice, 3, SortingOrder.None)
                        .AssertSortingOrder(mfgYear, 4, SortingOrder.Descending);

                    // Validate bike name and bike price and entity name and mfg year column values with "Entity name:Ascending" , "Mfg Year:Descending" and "BIke Name:Ascending" sorting
                    expectedBikeNames = new string[] { "Eliminator 175", "Discover 135", "Pulsar SS400", "Pulsar XS400", "Suzuki Gixxer SF", "Suzuki Gixxer XF", "GZ150", "Hayate", "Gladiator 125", "Diversion F", "Diversion X", "Enticer 125" };
                    // Rows now order by Entity Name, then Mfg Year Descending, then Bike Name
                    // Ascending. With Bike Name back to Ascending, "Pulsar SS400" leads "Pulsar
                    // XS400" again.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected sorting, when sorting on column [Bike Price:Descending] replaced with [Mfg Year:Ascending] and sorting on column [Bike Name:Descending] changed to [Bike Name:Ascending]");

                    // Remove Sorting of entity name and mfg year
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .RemoveSorting(entityName)
                        .RemoveSorting(mfgYear)
                        .Apply();

                    reportViewerPart.ReportViewer.GridView
                        .AssertSortingOrder(entityName, 0, SortingOrder.None)
                        .AssertSortingOrder(mfgYear, 4, SortingOrder.None);

                    // Validate bike name and bike price and entity name and mfg year column values with only "BIke Name:Ascending" sorting
                    expectedBikeNames = new string[] { "Discover 135", "Diversion F", "Diversion X", "Eliminator 175", "Enticer 125", "Gladiator 125", "GZ150", "Hayate", "Pulsar SS400", "Pulsar XS400", "Suzuki Gixxer SF", "Suzuki Gixxer XF" };
                    // With Bike Name Ascending as the only key the list is alphabetical.
                    // "Gladiator 125" before "GZ150" shows that the grid's ordering ignores letter
                    // case, because an ordinal comparison would put "GZ150" first.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected sorting, when [Entity Name] and [Mfg Year] column sorting removed");

                    // Remove Sorting of bike name 
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .RemoveSorting(bikeName)
                        .Apply();

                    // Validate bike name and column values with expected values with default sorting
                    expectedBikeNames = new string[] { "Hayate","GZ150", "Suzuki Gixxer SF", "Suzuki Gixxer XF", "Gladiator 125", "Enticer 125", "Diversion F", "Diversion X", "Discover 135", "Eliminator 175", "Pulsar SS400", "Pulsar XS400" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected sorting, when all columns sorting removed");

                    // Applying sorting on Entity name column from search text box to Ascending and Bike Price column to Descending
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSortingBySearch("Entity", entityName, SortingOrder.Ascending)
                        .AddSortingBySearch("Bike P", bikePrice, SortingOrder.Descending)
                        .Apply();

                    reportViewerPart.ReportViewer.GridView
                        .AssertSortingOrder(entityName, 0, SortingOrder.Ascending)
                        .AssertSortingOrder(bikePrice, 3, SortingOrder.Descending);

                    // Validate bike name and bike price and entity name and mfg year column values with "Entity name:Ascending" and "Bike Price:Descending" sorting
                    expectedBikeNames = new string[] { "Pulsar SS400", "Pulsar XS400", "Eliminator 175", "Discover 135", "Suzuki Gixxer SF", "Suzuki Gixxer XF", "GZ150", "Hayate", "Diversion F", "Diversion X", "Enticer 125", "Gladiator 125" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected sorting, when sorting on columns [Entity Name:Ascending] and [Bike Price:Descending] is applied");
                }
                finally
                {
                    // Reset report back to default sorting
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // This runs even after a failed assert, so the flow's flag ends up false
                    // whatever happened above.
                    FlowEngine.StartSyncFlow("381df1aa-7b1e-11ea-9485-1c1b0d5450bd", new DataPair("True To ADD/False To REMOVE", false));
                }
            });
        }

        /// <summary>
        /// Repeats the first three sorting states of AdvancedSortingTest through header clicks on
        /// the same data. The expected arrays match the dialog-driven ones step by step, so both
        /// input paths must sort the same way.
        /// </summary>
        [Test]
        public void ColumnHeaderAdvancedSortingTest()
        {
            string folderID = "1100e4c3-7b1e-11ea-9485-1c1b0d5450bd";
            string pageName = "AdvanceTestPage";

            WebTestRunner.RunTest(driver =>
            {
                FlowEngine.StartSyncFlow("381df1aa-7b1e-11ea-9485-1c1b0d5450bd", new DataPair("True To ADD/False To REMOVE", true));

                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner();
                // SetMode returns the part, so the mode switch chains onto the lookup.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("33499463-68c7-4a66-a0c5-28f33e62eb5f").SetMode(ReportViewMode.Grid);

                // The grid is read only after the spinner that follows the mode switch is gone.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                try
                {
                    string bikeName = "Bike Name";
                    string bikePrice = "Bike Price";
                    string entityName = "Entity Name";

                    string[] expectedBikeNames = new string[] { "Hayate", "GZ150", "Suzuki Gixxer SF", "Suzuki Gixxer XF", "Gladiator 125", "Enticer 125", "Diversion F", "Diversion X", "Discover 135", "Eliminator 175", "Pulsar SS400", "Pulsar XS400" };

                    // Validate bike name and bike price and entity name and mfg year column values with default sorting
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected default sorting, when no sorting is applied");

                    // Sort "Entity Name" to ascending and "Bike Price" to descending.
                    reportViewerPart.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(entityName, 0, 1);
                    reportViewerPart.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(bikePrice, 3, 2);

                    // Bike Price shows Descending after two clicks from None, which matches the
                    // click cycle.
                    reportViewerPart.ReportViewer.GridView
                        .AssertSortingOrder(entityName, 0, SortingOrder.Ascending)
                        .AssertSortingOrder(bikePrice, 3, SortingOrder.Descending);

                    // Validate bike name and bike price and entity name and mfg year column values with "Entity name:Ascending" and "Bike Price:Descending" sorting
                    expectedBikeNames = new string[] { "Pulsar SS400", "Pulsar XS400", "Eliminator 175", "Discover 135", "Suzuki Gixxer SF", "Suzuki Gixxer XF", "GZ150", "Hayate", "Diversion F", "Diversion X", "Enticer 125", "Gladiator 125" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected sorting, when sorting on columns [Entity Name:Ascending] and [Bike Price:Descending] is applied");

                    // Change Bike Price:Descending to Bike Price:ascending from column header
                    reportViewerPart.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(bikePrice, 3, 2);

                    // Entity Name is expected to stay Ascending while Bike Price cycles.
                    reportViewerPart.ReportViewer.GridView
                        .AssertSortingOrder(entityName, 0, SortingOrder.Ascending)
                        .AssertSortingOrder(bikePrice, 3, SortingOrder.Ascending);

                    // Validate bike name and bike price and entity name and mfg year column values with "Entity name:Ascending" and "Bike Price:Ascending" sorting
                    expectedBikeNames = new string[] { "Discover 135", "Eliminator 175", "Pulsar SS400", "Pulsar XS400", "Hayate", "GZ150", "Suzuki Gixxer SF", "Suzuki Gixxer XF", "Gladiator 125", "Enticer 125", "Diversion F", "Diversion X" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected sorting, when sorting on column [Bike Price:Descending] changed to [Bike Price:Ascending]");

                    // Sort bike name column to descending from column header
                    reportViewerPart.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(bikeName, 1, 2);

                    // All three markers are checked because header clicks add sorts without
                    // touching the others.
                    reportViewerPart.ReportViewer.GridView
                        .AssertSortingOrder(entityName, 0, SortingOrder.Ascending)
                        .AssertSortingOrder(bikePrice, 3, SortingOrder.Ascending)
                        .AssertSortingOrder(bikeName, 1, SortingOrder.Descending);

                    // Validate bike name and bike price and entity name and mfg year column values with "Entity name:Ascending" , "Bike Price:Ascending" and "BIke Name:Descending" sorting
                    expectedBikeNames = new string[] { "Discover 135", "Eliminator 175", "Pulsar XS400", "Pulsar SS400", "Hayate", "GZ150", "Suzuki Gixxer XF", "Suzuki Gixxer SF", "Gladiator 125", "Enticer 125", "Diversion X", "Diversion F" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected sorting, when sorting on column [Bike Name:Descending] is applied without removing existing 2 sorting");

                    // Make No sorting for bike name and bike price
                    reportViewerPart.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(bikeName, 1, 1)
                        .ToggleSortingOnColumnFromHeader(bikePrice, 3, 2);

                    // Remove Sorting of entity name 
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .RemoveSorting(entityName)
                        .Apply();

                    // The header clicks above and the dialog removal must together leave all three
                    // columns at None. This step mixes both input paths.
                    reportViewerPart.ReportViewer.GridView
                        .AssertSortingOrder(entityName, 0, SortingOrder.None)
                        .AssertSortingOrder(bikeName, 1, SortingOrder.None)
                        .AssertSortingOrder(bikePrice, 3, SortingOrder.None);

                    // Validate bike name and column values with expected values with default sorting
                    expectedBikeNames = new string[] { "Hayate", "GZ150", "Suzuki Gixxer SF", "Suzuki Gixxer XF", "Gladiator 125", "Enticer 125", "Diversion F", "Diversion X", "Discover 135", "Eliminator 175", "Pulsar SS400", "Pulsar XS400" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(bikeName, 1, expectedBikeNames, "Fail: Rows does not have expected sorting, when all columns sorting removed");
                }
                finally
                {
                    // Reset report back to default sorting
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    FlowEngine.StartSyncFlow("381df1aa-7b1e-11ea-9485-1c1b0d5450bd", new DataPair("True To ADD/False To REMOVE", false));
                }
            });
        }

        /// <summary>
        /// A report that loads with default sorts is expected to show First Name without a sort
        /// option, Is Married Ascending and Height Descending. The test then edits those sorts
        /// through the dialog. Checks return bools and are wrapped in
        /// FrameworkUnitTestAssertion.Assert with their own messages.
        /// </summary>
        [Test]
        public void DefaultSortingTest()
        {
            string pageName = "DefaultSortedGroupedReportsPage";

            WebTestRunner.RunTest(driver =>
            {
                // This uses the GRID_VIEW_FOLDER_ID constant and a different component than the
                // advanced tests.
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("7a54e2f2-b919-4ceb-8480-37c5f24c984a");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.WaitUntilSpinnerGone();
                // These load checks run before the try, so a failure here ends the test without
                // the reset in the finally block; no sort has been changed yet at that point.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'DefaultSortedGroupedReportsPage' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                try
                {
                    // Each column name is paired with the column number that
                    // ColumnHasExpectedValuesWithWait reads. Both must match the grid's layout.
                    string colWithDefaultSortingAscending = "Is Married";
                    int colWithDefaultSortingAscendingColNumber = 4;
                    string colWithDefaultSortingDescending = "Height";
                    int colWithDefaultSortingDescendingColNumber = 5;
                    string colWithDefaultSortingAscending1 = "Age";
                    int colWithDefaultSortingAscending1ColNumber = 2;

                    // The five rows under Is Married Ascending read three False followed by two
                    // True. Every later expectation assumes this grouping as the primary key.
                    string[] expectedIsMarriedColValues = new[] { "False", "False", "False", "True", "True" };
                    // Height Descending applies inside the Is Married groups: the False rows read
                    // 6.2, 6.0, 5.5 and the True rows 5.8, 5.1, so the whole column is not
                    // monotonic.
                    string[] expectedHeightColValuesSortedByDesc = new[] { "6.200000000", "6.000000000", "5.500000000", "5.800000000", "5.100000000" }; 
                    string[] expectedHeightColValuesSortedByAsc = new[] { "5.500000000", "6.200000000", "6.000000000", "5.800000000", "5.100000000" };
                    string[] expectedAgeColValuesSortedByAsc = new[] { "30", "30", "25", "27", "22" };
                    string[] expectedHeightColValuesReversedSortedByDesc = new[] { "5.100000000", "5.800000000", "5.500000000", "6.000000000", "6.200000000" };

                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // CheckSortingOptionForColumn is negated, so this check passes only when First
                    // Name offers no sorting.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckSortingOptionForColumn("First Name"), "Fail : RVSP : Sorting is Enable on First Name column even when it disable in settings");

                    // Each default sort is checked twice: the marker with CheckSortingOrder, then
                    // the data with ColumnHasExpectedValuesWithWait.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(colWithDefaultSortingAscending, SortingOrder.Ascending),
                              "Fail : RVSP : default sorting not working on " + colWithDefaultSortingAscending + " Column, expected sorting order is ascending but it is not.");

                    // Heights are written with nine decimals, and every data check in this test
                    // passes isNumeric: false and ignoreCase: true.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(colWithDefaultSortingAscending,
                              colWithDefaultSortingAscendingColNumber, expectedIsMarriedColValues, isNumeric: false, ignoreCase: true), "Fail : RVSP : " + colWithDefaultSortingAscending + " Column data values not matching with expected values when default sorting applied on it with ascending order");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(colWithDefaultSortingDescending, SortingOrder.Descending),
                              "Fail : RVSP : default sorting not working on " + colWithDefaultSortingDescending + " Column, expected sorting order is descending but it is not.");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(colWithDefaultSortingDescending,
                              colWithDefaultSortingDescendingColNumber, expectedHeightColValuesSortedByDesc, isNumeric: false, ignoreCase: true), "Fail : RVSP : '" + colWithDefaultSortingDescending + "' Column data values not matching with expected values when default sorting applied on it with descending order");

                    // AddSorting with None and true sets Height's existing entry to None rather
                    // than removing it through RemoveSorting.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting(colWithDefaultSortingDescending, SortingOrder.None, true)
                        .Apply();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(colWithDefaultSortingDescending, SortingOrder.None),
                            "Fail : RVSP : sorting order expected to be none on '" + colWithDefaultSortingDescending + "' column after clicking on sorting icon, but it is not.");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(colWithDefaultSortingDescending,
                            colWithDefaultSortingDescendingColNumber, expectedHeightColValuesSortedByAsc, isNumeric: false, ignoreCase: true), "Fail : RVSP : '" + colWithDefaultSortingDescending
                            + "' column data values not matching with expected values when No sorting is applied on it.");

                    // True is passed because Is Married already has its Ascending entry. The entry
                    // flips to Descending.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting(colWithDefaultSortingAscending, SortingOrder.Descending, true)
                        .Apply();

                    // OrderByDescending on these strings, using the default comparer, gives
                    // "True", "True", "False", "False", "False", so the True rows must lead.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(colWithDefaultSortingAscending,
                            colWithDefaultSortingAscendingColNumber, expectedIsMarriedColValues.OrderByDescending(x => x).ToArray(), isNumeric: false, ignoreCase: true), "Fail : RVSP : '" + colWithDefaultSortingAscending
                            + "' column data values not matching with expected 'Descending' values after Descending sort is applied on it");

                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting(colWithDefaultSortingDescending, SortingOrder.Ascending, false)
                        .Apply();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(colWithDefaultSortingDescending,
                            colWithDefaultSortingDescendingColNumber, expectedHeightColValuesReversedSortedByDesc, isNumeric: false, ignoreCase: true), "Fail : RVSP : '" + colWithDefaultSortingDescending
                            + "' Column data values not matching with expected 'Ascending' values after Ascending sort is applied on it");

                    // Age is appended after the existing sorts, so it acts as the last
                    // tie-breaker.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting(colWithDefaultSortingAscending1, SortingOrder.Ascending, false)
                        .Apply();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(colWithDefaultSortingAscending1,
                            colWithDefaultSortingAscending1ColNumber, expectedAgeColValuesSortedByAsc, isNumeric: false, ignoreCase: true), "Fail : RVSP : '" + colWithDefaultSortingAscending1
                            + "' Column data values not matching with expected 'Ascending' values after Ascending sort is applied on it");
                }
                finally
                {
                    // Reset report back to default sorting
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Mirrors DefaultSortingTest with header clicks instead of the dialog, using the same
        /// page, component, columns and expected arrays. Checks use the grid's Assert helpers,
        /// which take the failure message, rather than bool checks wrapped in
        /// FrameworkUnitTestAssertion.Assert.
        /// </summary>
        [Test]
        public void ColumnHeaderDefaultSortingTest()
        {
            string pageName = "DefaultSortedGroupedReportsPage";

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();
                // SetMode is chained onto the lookup, and the spinner wait follows before any grid
                // read.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("7a54e2f2-b919-4ceb-8480-37c5f24c984a").SetMode(ReportViewMode.Grid);
                reportViewerPart.WaitUntilSpinnerGone();

                try
                {
                    string colWithDefaultSortingAscending = "Is Married";
                    int colWithDefaultSortingAscendingColNumber = 4;
                    string colWithDefaultSortingDescending = "Height";
                    int colWithDefaultSortingDescendingColNumber = 5;
                    string colWithDefaultSortingAscending1 = "Age";
                    int colWithDefaultSortingAscending1ColNumber = 2;

                    string[] expectedIsMarriedColValues = new[] { "False", "False", "False", "True", "True" };
                    string[] expectedHeightColValuesSortedByDesc = new[] { "6.200000000", "6.000000000", "5.500000000", "5.800000000", "5.100000000" };
                    string[] expectedHeightColValuesSortedByAsc = new[] { "5.500000000", "6.200000000", "6.000000000", "5.800000000", "5.100000000" };
                    string[] expectedAgeColValuesSortedByAsc = new[] { "30", "30", "25", "27", "22" };
                    string[] expectedHeightColValuesReversedSortedByDesc = new[] { "5.100000000", "5.800000000", "5.500000000", "6.000000000", "6.200000000" };

                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsColumnSortable("First Name"), "Fail : RVSP : Sorting is Enable on First Name column even when it disable in settings");

                    // Check that "Is Married" column is ascending by default and has sorting icon
                    reportViewerPart.ReportViewer.GridView.AssertSortingOrder(colWithDefaultSortingAscending, colWithDefaultSortingAscendingColNumber, SortingOrder.Ascending);

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(colWithDefaultSortingAscending, colWithDefaultSortingAscendingColNumber, expectedIsMarriedColValues,
                        "Fail : RVSP : " + colWithDefaultSortingAscending + " Column data values not matching with expected values when default sorting applied on it with ascending order");

                    // Check that "Height" column is descending by default and has sorting icon
                    reportViewerPart.ReportViewer.GridView.AssertSortingOrder(colWithDefaultSortingDescending, colWithDefaultSortingDescendingColNumber, SortingOrder.Descending);

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(colWithDefaultSortingDescending, colWithDefaultSortingDescendingColNumber, expectedHeightColValuesSortedByDesc,
                        "Fail : RVSP : '" + colWithDefaultSortingDescending + "' Column data values not matching with expected values when default sorting applied on it with descending order");

                    // Check that "Height" column has no sorting now
                    reportViewerPart.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(colWithDefaultSortingDescending, colWithDefaultSortingDescendingColNumber, 1);
                    // One click takes Height from its default Descending to None, which matches
                    // the click cycle from ColumnHeaderAdvancedSortingTest.
                    reportViewerPart.ReportViewer.GridView.AssertSortingOrder(colWithDefaultSortingDescending, colWithDefaultSortingDescendingColNumber, SortingOrder.None);

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(colWithDefaultSortingDescending, colWithDefaultSortingDescendingColNumber, expectedHeightColValuesSortedByAsc,
                            "Fail : RVSP : '" + colWithDefaultSortingDescending + "' column data values not matching with expected values when No sorting is applied on it.");

                    // Check "Is Married" column Data with "DESC"
                    reportViewerPart.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(colWithDefaultSortingAscending, colWithDefaultSortingAscendingColNumber, 1);
                    // One click moves Is Married from Ascending to Descending, so the True rows
                    // must come first.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(colWithDefaultSortingAscending, colWithDefaultSortingAscendingColNumber, expectedIsMarriedColValues.OrderByDescending(x => x).ToArray(),
                            "Fail : RVSP : '" + colWithDefaultSortingAscending + "' column data values not matching with expected 'Descending' values after Descending sort is applied on it");

                    // Check "Height" column Data with "ASC"
                    reportViewerPart.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(colWithDefaultSortingDescending, colWithDefaultSortingDescendingColNumber, 1);
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(colWithDefaultSortingDescending, colWithDefaultSortingDescendingColNumber, expectedHeightColValuesReversedSortedByDesc,
                            "Fail : RVSP : '" + colWithDefaultSortingDescending + "' Column data values not matching with expected 'Ascending' values after Ascending sort is applied on it");

                    // Sort colWithDefaultSortingAscending1 also in Ascending
                    reportViewerPart.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(colWithDefaultSortingAscending1, colWithDefaultSortingAscending1ColNumber, 1);
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(colWithDefaultSortingAscending1, colWithDefaultSortingAscending1ColNumber, expectedAgeColValuesSortedByAsc,
                            "Fail : RVSP : '" + colWithDefaultSortingAscending1 + "' Column data values not matching with expected 'Ascending' values after Ascending sort is applied on it");
                }
                finally
                {
                    // Reset report back to default sorting
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }
}
