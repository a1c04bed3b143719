/*
 * Drives a browser through the report grid view to check how grouping rows are labelled and
 * ordered. Each test opens the home page for GRID_VIEW_FOLDER_ID, takes the report viewer
 * component with a fixed ID in grid mode, and runs a named report from that list through its "Run
 * Report" row action. It then checks the report in a RunReportDialog whose own viewer is also
 * switched to grid mode. Grouping rows are matched by text: "Value [Column Header]" when the field
 * name is shown and just "Value" when it is hidden. A finally block resets the report header so
 * that later tests start from the report's saved settings.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Linq;
using static TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestRegion;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    partial class ReportGridViewTest : BaseUnitTest
    {

        #region Private Methods for Test Cases

        #region Group By Tests

        /// <summary>
        /// Checks a report saved with grouping on "Is Married". Adding and removing a second level
        /// on "Age" must keep the level-0 rows in place. "First Name" must not be groupable, and
        /// removing the default grouping must leave no grouping rows.
        /// </summary>
        [Test]
        public void DefaultGroupingTest()
        {
            // The lambda gets the browser driver from WebTestRunner, so every page object below is
            // bound to that driver.
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homePage.WaitForPortalSpinner();
                // SetMode returns the part, so the component can be fetched and switched to grid
                // mode in one expression; the spinner wait after it stops the next row lookup from
                // running on a list that is still loading.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "DefaultGroupedReport";
                // Finds the list row whose text matches reportName and triggers its "Run Report"
                // action, which opens the dialog that the next line wraps.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                // The dialog is found by report name, so reportName must match both the list row
                // and the dialog that opens.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                // The dialog has its own viewer part, separate from the list viewer above, so grid
                // mode has to be set on it as well.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // These two checks stand outside the try, so a load failure ends the test without
                // running the reset in the finally block.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Report not loaded with Grid View");

                // The try starts only after the dialog is known to be loaded, so the finally block
                // can rely on the dialog's report header being there.
                try {
                    //grouping icon test
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.CheckAnyGroupingRowPresent(), $"Fail : Report : Report : Grouping is applied by default, But still it is not showing any grouping.");
                    //Is Married
                    var isMarriedColumnHeader = "Is Married";
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(isMarriedColumnHeader), $"Fail : Report : Default grouping not working, Group icon on '{isMarriedColumnHeader}' column has to be visible, But it is invisible here");
                    //Grouping with default settings
                    var isMarriedColumnValues = new[] { "False", "True" };
                    // A zero wait is passed because the checks just above have already found
                    // grouping rows, so these rows should be rendered by now. With one grouping
                    // level the rows show only "False" and "True", without the field name.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, isMarriedColumnValues, TimeSpan.FromSeconds(0)), $"Fail : Report : Default grouping not working on '{isMarriedColumnHeader}' column, Grouping rows text not matching with expected values");
                    //Age
                    var ageColumnHeader = "Age";
                    runReportDialog.ReportViewerPart.GridView.AddGrouping(ageColumnHeader);
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(ageColumnHeader), $"Fail : Report : After Grouping, Group icon on '{ageColumnHeader}' column has to be visible, But it is invisible here");
                    // Once a second level exists, the level-0 rows carry their field name, for
                    // example "False" becomes "False [Is Married]". The expected texts therefore
                    // change even though the grouping on "Is Married" itself stays the same.
                    var ageColumnValues = new[] { "False [Is Married]", "True [Is Married]" };
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, ageColumnValues, TimeSpan.FromSeconds(2)), $"Fail : Report : After adding second level grouping on '{ageColumnHeader}' column, Grouping rows of default grouping for '{isMarriedColumnHeader}' column should not get affected but it is getting affected.");
                    //Remove Second level grouping
                    runReportDialog.ReportViewerPart.GridView.RemoveGrouping(ageColumnHeader);
                    // After the "Age" level is removed, only one level is left and the level-0
                    // rows are expected to go back to the plain "False" and "True" values.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, isMarriedColumnValues, TimeSpan.FromSeconds(2)), $"Fail : Report : After removing second level grouping on '{ageColumnHeader}' column, Grouping rows of default grouping for '{isMarriedColumnHeader}' column should not get affected but it is getting affected.");
                    //FirstName
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsColumnGroupable("First Name") == false, $"Fail : Report : Grouping is disabled on 'First Name' column, Still grouping icon found on it.");
                    //Remove Default grouping
                    runReportDialog.ReportViewerPart.GridView.RemoveGrouping(isMarriedColumnHeader);
                    runReportDialog.WaitUntilSpinnerGone();
                    // The spinner wait just before this matters because these checks expect
                    // absence, and they should look at the refreshed grid rather than one that is
                    // still reloading.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(isMarriedColumnHeader) == false, $"Fail : Report : Default grouping on '{isMarriedColumnHeader}' is not getting removed after clicking on its grouping icon");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.CheckAnyGroupingRowPresent() == false, $"Fail : Report : Expected no grouping column on report,but grouping is present on some column.");
                }
                finally {
                    // Runs whether or not an assertion threw, resetting the report header so the
                    // grouping changes made here do not carry over to the next test that opens
                    // this report.
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    // Reopens the dialog for the same report and puts it back in grid mode after
                    // the reset.
                    runReportDialog = new RunReportDialog(homePage, reportName);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Checks the "Always" setting for the field name: grouping by "Account Id" on its own must
        /// already label every group row with "[Account Id]".
        /// </summary>
        [Test]
        public void GroupFieldNameAlways()
        {
            // Expected values are read through the account service using the current user context,
            // outside the browser session, so they reflect the data the report itself is expected
            // to show.
            var accounts = AccountService.Instance.GetAll(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent());
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "ShowGroupFieldNameAlways";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Report not loaded with Grid View");
                try {
                    string AccounIdColumnHeader = "Account Id";
                    // Sorts by AccountID to match the order of the group rows, then builds the
                    // labelled text for each account. For example, AccountID 7 becomes "7 [Account
                    // Id]". There is one expected row per account, so the grid must show exactly
                    // one group per account.
                    var accountIdValuesForGrouping = accounts.OrderBy(t => t.AccountID).Select(t => $"{t.AccountID} [{AccounIdColumnHeader}]")?.ToArray();
                    runReportDialog.ReportViewerPart.GridView.AddGrouping(AccounIdColumnHeader);
                    // Only level 0 is checked, because "Account Id" is the only grouping added to
                    // this report.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, accountIdValuesForGrouping, TimeSpan.FromSeconds(2)), $"Fail : Report : 'Show Grouping Field Name' set to 'Always. After grouping on '{AccounIdColumnHeader}' column, Grouping rows text does not have field name");
                }
                finally {
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    runReportDialog = new RunReportDialog(homePage, reportName);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Checks the "Never" setting: with two levels, User Type and then Account Id, neither
        /// level's group rows may carry a field name.
        /// </summary>
        [Test]
        public void GroupFieldNameNever()
        {
            var accounts = AccountService.Instance.GetAll(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent()).OrderBy(t => t.AccountID)?.ToArray();
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "ShowGroupFieldNameNever";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Report not loaded with Grid View");
                try {
                    string userTypeColumnHeader = "User Type";
                    // Plain values are expected even with two grouping levels, unlike the default
                    // behaviour in DefaultGroupingTest, where a second level adds the "[Is
                    // Married]" suffix.
                    var userTypeValuesForGrouping = new[] { $"Machine", $"Person" };
                    string AccounIdColumnHeader = "Account Id";
                    runReportDialog.ReportViewerPart.GridView.AddGrouping(userTypeColumnHeader);
                    // Adding User Type first makes it level 0 and Account Id level 1, and the
                    // level numbers passed to the checks below follow that order.
                    runReportDialog.ReportViewerPart.GridView.AddGrouping(AccounIdColumnHeader);
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, userTypeValuesForGrouping, TimeSpan.FromSeconds(2)), $"Fail : Report :'Show Grouping Field Name' set to 'Never'. After grouping on '{userTypeColumnHeader}' column, field name expected to be not shown on grouping row but it is shown.");
                    // LINQ OrderBy is a stable sort, so reordering by UserType keeps the AccountID
                    // order within each user type. If UserType puts Machine before Person,
                    // accounts (1, Person), (2, Machine), (3, Person) give "2", "1", "3", which is
                    // the order of the level-1 rows under the Machine and Person groups.
                    var accounIdColumnValuesForGrouping = accounts.OrderBy(t => t.UserType).Select(t => $"{t.AccountID}")?.ToArray();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(1, accounIdColumnValuesForGrouping, TimeSpan.FromSeconds(0)), $"Fail : Report :'Show Grouping Field Name' set to 'Never'. After grouping on '{AccounIdColumnHeader}' column, field name expected to be not shown on grouping row but it is shown.");
                }
                finally {
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    runReportDialog = new RunReportDialog(homePage, reportName);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Checks the "Not On Single Grouping" setting: one level shows plain values, and adding a
        /// second level adds "[User Type]" to the level-0 rows.
        /// </summary>
        [Test]
        public void GroupFieldNameNotOnSingleGrouping()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "ShowGroupFieldNameOnMultilevelGrouping";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                // This test waits for the dialog's spinner before switching modes, so the mode
                // change and load checks run on a dialog that has finished loading.
                runReportDialog.WaitUntilSpinnerGone();
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Report not loaded with Grid View");
                try {
                    string userTypeColumnHeader = "User Type";
                    string AccounIdColumnHeader = "Account Id";
                    var userTypeValuesForGrouping = new[] { $"Machine", $"Person" };
                    runReportDialog.ReportViewerPart.GridView.AddGrouping(userTypeColumnHeader);
                    // With only User Type grouped, the rows must read "Machine" and "Person",
                    // without the field name.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, userTypeValuesForGrouping, TimeSpan.FromSeconds(2)), $"Fail : Report :'Show Grouping Field Name' set to 'Not On Single . After 'single level' grouping on '{userTypeColumnHeader}' column, field name expected to be not shown on grouping row but it is shown.");

                    runReportDialog.ReportViewerPart.GridView.AddGrouping(AccounIdColumnHeader);
                    // After Account Id is added as a second level, the same level-0 rows are
                    // expected to read "Machine [User Type]" and "Person [User Type]".
                    var userTypeValuesForSecondLevelGrouping = new[] { $"Machine [{userTypeColumnHeader}]", $"Person [{userTypeColumnHeader}]" };
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, userTypeValuesForSecondLevelGrouping, TimeSpan.FromSeconds(2)), $"Fail : Report :'Show Grouping Field Name' set to 'Not On Single Grouping. After 'second level' grouping on '{AccounIdColumnHeader}' column, field name expected to be shown on grouping row but it is not shown.");
                }
                finally {
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    runReportDialog = new RunReportDialog(homePage, reportName);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Runs the same steps and expectations as GroupFieldNameNotOnSingleGrouping against a
        /// report left on the default setting, so the default must behave like "Not On Single
        /// Grouping".
        /// </summary>
        [Test]
        public void GroupFieldNameDefault()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "ShowDefaultGroupFieldName";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                // This test waits on the home page spinner rather than the dialog's before
                // switching the dialog to grid mode.
                homePage.WaitUntilSpinnerGone();
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Report not loaded with Grid View");
                try {
                    string userTypeColumnHeader = "User Type";
                    string AccounIdColumnHeader = "Account Id";
                    var userTypeValuesForGrouping = new[] { $"Machine", $"Person" };
                    runReportDialog.ReportViewerPart.GridView.AddGrouping(userTypeColumnHeader);
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, userTypeValuesForGrouping, TimeSpan.FromSeconds(2)), $"Fail : Report : 'Show Grouping Field Name' set to 'Not On Single . After 'single level' grouping on '{userTypeColumnHeader}' column, field name expected to be not shown on grouping row but it is shown.");

                    runReportDialog.ReportViewerPart.GridView.AddGrouping(AccounIdColumnHeader);
                    var userTypeValuesForSecondLevelGrouping = new[] { $"Machine [{userTypeColumnHeader}]", $"Person [{userTypeColumnHeader}]" };
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, userTypeValuesForSecondLevelGrouping, TimeSpan.FromSeconds(2)), $"Fail : Report : 'Show Grouping Field Name' set to 'Not On Single Grouping. After 'second level' grouping on '{AccounIdColumnHeader}' column, field name expected to be shown on grouping row but it is not shown.");
                }
                finally {
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    runReportDialog = new RunReportDialog(homePage, reportName);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        #endregion

        #region Sorting With Group 

        /// <summary>
        /// Checks that a report's default ascending sort on "Is Married" survives adding grouping
        /// on that column, and that switching the sort to descending reverses both the group rows
        /// and the data rows.
        /// </summary>
        [Test]
        public void SortingWithGroupingTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "MultiLevelSortedReport";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Report not loaded with Grid View");

                try {
                    var isMarriedColumnHeader = "Is Married";
                    // heightColumnIndex is passed unchanged to ColumnHasExpectedValuesWithWait,
                    // together with the "Is Married" header, in each data-row check below.
                    var heightColumnIndex = 4;
                    var heightValuesAscted = new[] { "False", "False", "False", "True", "True" };
                    var isMarriedValuesAscted = new[] { "False", "True" };

                    // Requests SortingOrder.None on "Height" before the checks, so the row order
                    // compared below is expected to follow the default ascending sort on "Is
                    // Married".
                    runReportDialog.ReportViewerPart.GridView.DoSortingByColumn("Height", SortingOrder.None, true);
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.CheckSortingOrder(isMarriedColumnHeader, SortingOrder.Ascending), $"Fail : Report : default sorting not working on {isMarriedColumnHeader} Column, expected sorting order is ascending but it is not.");
                    // ignoreSorting: false makes the order of the values part of the match, so
                    // "False", "False", "False", "True", "True" must appear in that sequence and
                    // not merely as a set.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(isMarriedColumnHeader, heightColumnIndex, heightValuesAscted, ignoreSorting: false, ignoreExceedRange: true), $"Fail : Report : {isMarriedColumnHeader} Column data values not matching with expected values when default sorting applied on it with ascending order");

                    //grouping on is married column
                    runReportDialog.ReportViewerPart.GridView.AddGrouping(isMarriedColumnHeader);
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.CheckSortingOrder(isMarriedColumnHeader, SortingOrder.Ascending), $"Fail : Report : After adding grouping on {isMarriedColumnHeader} column, it default ascended sorting icon is not working properly");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(isMarriedColumnHeader), $"Fail : Report : After adding grouping on {isMarriedColumnHeader} column, expected sorting order is ascending but it is not.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, isMarriedValuesAscted, TimeSpan.FromSeconds(2)), $"Fail : Report : After grouping on '{isMarriedColumnHeader}' column, Grouping rows not matching with expected rows");
                    // The same five values in the same order are expected after grouping, so
                    // grouping on the sorted column must not reorder the data rows.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(isMarriedColumnHeader, heightColumnIndex, heightValuesAscted, ignoreSorting: false, ignoreExceedRange: true), $"Fail : Report : After grouping on '{isMarriedColumnHeader}' column, column data rows and their order is not as expected");

                    //change sorting order to descending on is married
                    runReportDialog.ReportViewerPart.GridView.DoSortingByColumn(isMarriedColumnHeader, SortingOrder.Descending, true);
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.CheckSortingOrder(isMarriedColumnHeader, SortingOrder.Descending), $"Fail : Report : After changing sorting order to descending on column {isMarriedColumnHeader}, expected sorting order is descending but it is not.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(isMarriedColumnHeader), $"Fail : Report : After changing sorting order to descending on column {isMarriedColumnHeader} which already having grouping on it, Its grouping icon expected to be visible, But it is invisible here");
                    // OrderByDescending turns { "False", "True" } into { "True", "False" }, which
                    // is the expected order of the group rows after the sort is flipped.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, isMarriedValuesAscted.OrderByDescending(x => x).ToArray(), TimeSpan.FromSeconds(2)), $"Fail : Report : After changing sorting order to descending on column {isMarriedColumnHeader}, Grouping rows not matching with expected rows");
                    // Descending order of the five values gives "True", "True", "False", "False",
                    // "False", so the data rows must reverse along with the groups.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(isMarriedColumnHeader, heightColumnIndex, heightValuesAscted.OrderByDescending(x => x).ToArray(), ignoreSorting: false, ignoreExceedRange: true), $"Fail : Report :  After changing sorting order to descending on column {isMarriedColumnHeader}, column data rows and their order is not as expected");
                }
                finally {
                    // Only the header reset runs here; unlike the grouping tests, the dialog is
                    // not reopened afterwards.
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        #endregion

        #endregion
    }
}
