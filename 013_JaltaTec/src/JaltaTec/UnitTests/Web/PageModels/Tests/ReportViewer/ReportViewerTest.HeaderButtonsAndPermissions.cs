/*
 * Browser-driven UI tests for the report viewer component, each running its steps inside a
 * WebTestRunner.RunTest callback that supplies the browser driver. Every viewer follows the same
 * setup order: fetch it from the page by report constant, switch it to grid mode, wait for its
 * spinner, then assert the grid loaded before any header or grid action. The first test checks
 * which header actions appear for three viewers with different header settings, including after a
 * grouping is added. The second creates a throwaway account, signs in as it and checks the
 * edit-report action is absent. The third applies search, column and runtime filters, navigates to
 * another folder and back, and checks each filter is still applied.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Tests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the header configuration dialog of three viewers on one page, each expected to
        /// expose a different set of actions: the first hides every checked action, the second
        /// shows them all, and the third shows only Save.
        /// </summary>
        [Test]
        public void ReportHeaderActionButtonsAsDisabled()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the page by folder ID and page name, which holds all three viewers used
                // below.
                HomePage homePage = new HomePage(driver, Constants.RootFolderID, "ActionsButtonsShowHidePage");
                // The page-level spinner must clear before components are looked up; this overload
                // passes an explicit 5-second wait.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewer = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_MinimalConfig18dTable14dGlobalVariablesFilterOnlyStringColumns);
                // Grid mode is needed because later steps use GridView, including AddGrouping,
                // which only applies to the grid.
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                // The grid must be loaded before the header is clicked; otherwise the header
                // checks below could run against a viewer still rendering.
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                // Second viewer, expected to have every header action enabled; it is the positive
                // counterpart to the first.
                var reportViewer2 = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_DataSet2BasicTest);
                reportViewer2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer2.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                // Third viewer, with a mixed setup: Save enabled while Edit Report, Print and
                // Refresh are disabled.
                var reportViewer3 = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_ReportMergeDatasetsBasic);
                reportViewer3.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer3.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer3.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");
                // The try/finally makes sure the header dialogs of the first two viewers are
                // closed and reset even when an assertion fails, so later tests do not start with
                // a dialog left open.
                try
                {
                    // Opening the configuration dialog is what makes the dialog actions (Save,
                    // Edit Report, Print) queryable; Refresh and Edit Filter are checked as header
                    // icons.
                    reportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.Save), Constants.FAIL + "Report Viewer header dialog has 'Save' action icon even when it is disabled" );
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.EditReport), Constants.FAIL + "Report Viewer header dialog has 'Edit Report' action icon even when it is disabled" );
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.Print), Constants.FAIL + "Report Viewer header dialog has 'Print' action icon even when it is disabled" );
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.ReportHeader.HasRefreshIcon(), Constants.FAIL + "Report Viewer header has 'Refresh' action icon even when it is disabled" );
                    // The runtime filter icon is driven by the report's 'Show Edit Filter As'
                    // setting, here expected to be none, rather than by an enable flag.
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.ReportHeader.HasRunTimeEditFilterIcon(), Constants.FAIL + "Report Viewer header has 'Edit Filter' (runtime filter) action icon even when 'Show Edit Filter As' property set to none"  );
                    // Expand/Collapse and Add Chart depend on grouping, so a grouping on the Age
                    // column is added first to show that these two stay hidden because of the
                    // settings and not because grouping is missing.
                    reportViewer.ReportViewer.GridView.AddGrouping("Age");

                    // Opens the dialog again after grouping so the action set it shows reflects
                    // the grouped grid.
                    reportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.ExpandCollapse), Constants.FAIL + "Even after adding grouping 'expand/collapse' icon must not be visible as it is disabled from settings");
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.AddChart), Constants.FAIL + "Even after adding grouping 'add ad-hoc chart' icon must not be visible as it is disabled from settings");
                    
                    
                    // Each viewer has its own header, so this dialog is opened separately and
                    // asserted on its own.
                    reportViewer2.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.Save), Constants.FAIL + "Report Viewer header dialog does not have 'Save' action icon even when it is enabled");
                    FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.EditReport), Constants.FAIL + "Report Viewer header dialog does not have 'Edit Report' action icon even when it is enabled" );
                    FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.Print), Constants.FAIL + "Report Viewer header dialog does not have 'Print' action icon even when it is enabled" );
                    FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.ReportHeader.HasRefreshIcon(), Constants.FAIL + "Report Viewer header does not have 'Refresh' action icon even when it is enabled"  );
                    // Here 'Show Edit Filter As' is expected to be Button, so the runtime filter
                    // icon must be present.
                    FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.ReportHeader.HasRunTimeEditFilterIcon(), Constants.FAIL + "Report Viewer header does not have 'Edit Filter' (runtime filter) action icon even when 'Show Edit Filter As' property set to Button"  );
                    // Same Age grouping as on the first viewer, so the two viewers differ only in
                    // their header settings.
                    reportViewer2.ReportViewer.GridView.AddGrouping("Age");

                    // After grouping, only Add Chart is asserted for this viewer.
                    reportViewer2.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.AddChart), Constants.FAIL + "After adding grouping 'add ad-hoc chart' icon must be visible");

                    // Only four checks are made on the third viewer; no grouping is added to it.
                    reportViewer3.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(reportViewer3.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.Save), Constants.FAIL + "Report Viewer header dialog does not have 'Save' action icon even when it is enabled");
                    FrameworkUnitTestAssertion.Assert(!reportViewer3.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.EditReport), Constants.FAIL + "Report Viewer header dialog has 'EditReport' action icon even when it is disabled" );
                    FrameworkUnitTestAssertion.Assert(!reportViewer3.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.Print), Constants.FAIL + "Report Viewer header dialog has 'Print' action icon even when it is disabled" );
                    FrameworkUnitTestAssertion.Assert(!reportViewer3.ReportViewer.ReportHeader.HasRefreshIcon(), Constants.FAIL + "Report Viewer header has 'Refresh' action icon even when it is disabled"  );

                }
                finally
                {
                    // Reset runs on the first two viewers only, the two whose grids were grouped
                    // and whose dialogs were reopened.
                    reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewer2.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_MinimalConfig18dTable14dGlobalVariablesFilterOnlyStringColumns);
                }

            });
        }

        /// <summary>
        /// Checks that a user who has read, navigate and write permission on the root folder still
        /// does not see the Edit Report action in the header dialog.
        /// </summary>
        [Test]
        public void HideEditIconForUserWithoutEditPermission()
        {
			// Creates a new account for this test so that its group membership and folder
			// permissions come only from the two calls below.
			Account newUser = Helpers.GetNewAccount();
			// The account setup runs as the current context user, outside the browser session, and
			// puts the new account into the designers group before the page is opened.
			AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), newUser.AccountID, "DESIGNERS GROUP");
            // The permission flags are combined with bitwise OR; Write is included, yet the test
            // still expects the edit action to be hidden for this user.
            FolderService.Instance.AddAccountPermission(UserContextHolder.GetCurrent(), Constants.Rootfolder, newUser.AccountID, FolderPermission.Read | FolderPermission.Navigate | FolderPermission.Write);
            
            // The setup above runs before the browser starts, so the permissions are already in
            // place when the user signs in.
            WebTestRunner.RunTest(driver =>
            {
                // The finally block removes the permission and the account even when navigation or
                // an assertion fails, so no extra accounts build up across runs.
                try
				{ 
					// This overload takes the new user's email address so the page is opened as
					// that user and not as the default test user.
					HomePage homePage = new HomePage(driver, Constants.RootFolderID, nameof(TestPageNames.BasicTestPage), newUser.EmailAddress);

					homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
					var reportViewer = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_BasicTestPage_Int_Column);
					// Grid mode is set before the load checks so the GridView assertion below has
					// a grid to inspect.
					reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

					// Waits on the part itself, unlike the first test, which waits on the inner
					// viewer.
					reportViewer.WaitUntilSpinnerGone();
					// The load checks run from the outside in (part, grid, header, configuration
					// icon), so a failure names the first layer that did not render.
					FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), "'" + nameof(TestPageNames.BasicTestPage) + "' Page not loaded");
					FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
					FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.ReportHeader.IsReportHeaderLoaded(), "Fail : Report header is not loaded");
					FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.ReportHeader.HasConfigurationIcon(), "Fail : Configuration icon is not found on report header");

					// The dialog has to be opened before the edit action can be looked for inside
					// it.
					reportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					// Passes true and waits for the dialog, so the absence check that follows is
					// not made against a dialog still opening.
					FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true), "Fail : Configuration box is not displayed");
					// Asserts the edit action is absent; the message includes the user's email
					// address to show which account was used.
					FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.ReportHeader.IsEditReportIconPresent(), Constants.FAIL + "Edit action found on report header dialog even user '"+newUser.EmailAddress+"' don't have permission of edit");
				}
                finally
				{   FolderService.Instance.RevokeAccountPermission(UserContextHolder.GetCurrent(), Constants.Rootfolder, newUser.AccountID);
                    // Permission is revoked first, then the account row is deleted through the
                    // ORM, so no folder permission is left on an account that no longer exists.
                    new ORM<Account>().Delete(newUser);
                }
             });
        }

        /// <summary>
        /// Applies four kinds of filtering on four viewers, leaves for a page in another folder,
        /// returns, and checks each viewer still shows the same filtered rows.
        /// </summary>
        [Test]
        public void RememberTextFilteringTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // All four viewers for the filtering cases are on this one page, so one page load
                // covers them.
                HomePage homePage = new HomePage(driver, Constants.RootFolderID, "RememberTextFiltering");
                // This overload takes no explicit timeout, unlike the 5-second wait in the other
                // tests.
                homePage.WaitForPortalSpinner();
                // Viewer for the header search case.
                var reportViewer = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_GridTestSearch);
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                // Viewer for the column filtering case.
                var reportViewer2 = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_GirdTestColumnFiltering);
                reportViewer2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer2.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                // Viewer for the runtime filter case, set through the grid filter's property grid.
                var reportViewer3 = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_RuntimeFilteringDataSet);
                reportViewer3.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer3.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer3.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                // Viewer for the case that stacks search, column filtering and runtime filtering
                // on one report.
                var reportViewer4 = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_BasicFilteringDataSetNestedDataSets);
                reportViewer4.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer4.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer4.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                //sub-testcase-1
                reportViewer.ReportViewer.ReportHeader.SearchAndEnter(TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name);
                // The search is entered through the header and searches all columns; the spinner
                // wait lets the grid refresh before the count check.
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                // Passes a 10-second wait to the row-count check, since the filtered grid may
                // re-render after the spinner has gone.
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestDataValues.AllTestingPersonData.ShubhamYadav.Count, TimeSpan.FromSeconds(10)), Constants.FAIL + $"Data row count does not match when searching as '{TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name}' on all columns. Expected row count: '{TestDataValues.AllTestingPersonData.ShubhamYadav.Count}' and actual row count: '{reportViewer.ReportViewer.GridView.GetDataRowsCount()}'.");
                // Checks the First_Name column values against a one-element array holding the
                // searched name, showing the rows left are the matching ones.
                reportViewer.ReportViewer.GridView.AssertColumnValues(TestReportColumnName.First_Name, 0, new[] { TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name }, Constants.FAIL + $"Column '{TestReportColumnName.First_Name}' does not match after searching as {TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name} on all columns");

                //sub-testcase-2
                FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.ReportHeader.ClickOnGridFilter().IsColumnFilterable(TestReportColumnName.First_Name), Constants.FAIL + $"RIt is expected that column '{TestReportColumnName.First_Name}' has filtering option enabled, but here it is disabled.");
                // ClickOnGridFilter is called again here, and its returned object is used to
                // search only the First_Name column; the call just above only checked that the
                // column can be filtered.
                reportViewer2.ReportViewer.ReportHeader.ClickOnGridFilter().Search(TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name, TestReportColumnName.First_Name);
                reportViewer2.ReportViewer.WaitUntilSpinnerGone();
                // The expected count comes from this report's own data record, since the same name
                // can match a different number of rows in a different dataset.
                FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.GridView.MatchDataRowsCountWithWait(TestDataValues.ReportBasicFilteringDataSetReportData.ShubhamYadav.Count, TimeSpan.FromSeconds(10)), Constants.FAIL + $"Data row count does not match when column filtering as '{TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name}' on '{TestReportColumnName.First_Name}' column. Expected row count: '{TestDataValues.AllTestingPersonData.ShubhamYadav.Count}' and actual row count: '{reportViewer2.ReportViewer.GridView.GetDataRowsCount()}'.");
                reportViewer2.ReportViewer.GridView.AssertColumnValues(TestReportColumnName.First_Name, 0, new[] { TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name }, Constants.FAIL + $"Column '{TestReportColumnName.First_Name}' does not match after performing column filtering as '{TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name}' on '{TestReportColumnName.First_Name}' columns");

                //sub-testcase-3
                var gridViewFilter = reportViewer3.ReportViewer.ReportHeader.ClickOnGridFilter();
                // The runtime filter is set through a combo editor in the filter's property grid,
                // found by its data label, rather than by typing into the grid.
                ComboEditor contains = gridViewFilter.PropertyGrid.GetEditorByDataLabel<ComboEditor>(TestReportFilterName.FirstName_Contains);
                // Opens the drop-down and picks the searched name as the 'contains' value.
                contains.ClickOnDropDownButton().SelectItem(TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name);
                // Apply is what sends the filter; before it, the grid keeps its earlier rows.
                gridViewFilter.Apply();
                reportViewer3.ReportViewer.WaitUntilSpinnerGone();
                // Expected count is taken from the column-filtering report's data record, matching
                // the dataset behind this viewer.
                FrameworkUnitTestAssertion.Assert(reportViewer3.ReportViewer.GridView.MatchDataRowsCountWithWait(TestDataValues.GirdTestColumnFilteringReportData.ShubhamYadav.Count, TimeSpan.FromSeconds(10)), Constants.FAIL + $"Data row count does not match when doing runtime filter and setting First Name Contains '{TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name}'. Expected row count: '{TestDataValues.AllTestingPersonData.ShubhamYadav.Count}' and actual row count: '{reportViewer3.ReportViewer.GridView.GetDataRowsCount()}'.");
                reportViewer3.ReportViewer.GridView.AssertColumnValues(TestReportColumnName.First_Name, 0, new[] { TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name }, Constants.FAIL + $"Column '{TestReportColumnName.First_Name}' does not match after applying runtime filtering on First Name Contains filter as '{TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name}'");

                //sub-testcase-4
                reportViewer4.ReportViewer.ReportHeader.SearchAndEnter(TestDataValues.AllTestingPersonData.Student.Is_Student_Value);
                // Step one of three stacked filters: a header search on the student value narrows
                // the rows before anything else is applied.
                reportViewer4.ReportViewer.WaitUntilSpinnerGone();
                // Checks the count after the search alone, so if a later stacked step fails, the
                // search is already ruled out.
                FrameworkUnitTestAssertion.Assert(reportViewer4.ReportViewer.GridView.MatchDataRowsCountWithWait(TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.StudentData.Count, TimeSpan.FromSeconds(10)), Constants.FAIL + $"Data row count does not match when searching as '{TestDataValues.AllTestingPersonData.Student.Is_Student_Value}' on all columns. Expected row count: '{TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.StudentData.Count}' and actual row count: '{reportViewer4.ReportViewer.GridView.GetDataRowsCount()}'.");
                // Step two: a Height column filter is added on top of the search, so the expected
                // count is for rows matching both.
                reportViewer4.ReportViewer.GridView.DoColumnFiltering(TestReportColumnName.Height, TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.Height6);
                reportViewer4.ReportViewer.WaitUntilSpinnerGone();
                // The student-and-height record holds the expected count for the search and column
                // filter combined.
                FrameworkUnitTestAssertion.Assert(reportViewer4.ReportViewer.GridView.MatchDataRowsCountWithWait(TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.StudentAndHeight6.Count, TimeSpan.FromSeconds(10)), Constants.FAIL + $"Data row count does not match when column filtering as '{TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.Height6}' on '{TestReportColumnName.Height}' column. Expected row count: '{TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.StudentAndHeight6.Count}' and actual row count: '{reportViewer4.ReportViewer.GridView.GetDataRowsCount()}'.");
                // The filter dialog is reopened on the fourth viewer; the gridViewFilter variable
                // is reused and now belongs to this viewer.
                gridViewFilter = reportViewer4.ReportViewer.ReportHeader.ClickOnGridFilter();

                // Same 'First Name contains' editor label as the third viewer, looked up again in
                // this viewer's property grid.
                contains = gridViewFilter.PropertyGrid.GetEditorByDataLabel<ComboEditor>(TestReportFilterName.FirstName_Contains);
                // Step three: the runtime filter value comes from this report's data record, not
                // from the person record used in the other cases.
                contains.ClickOnDropDownButton().SelectItem(TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.FirstName_Contains1);
                gridViewFilter.Apply();
                reportViewer4.ReportViewer.WaitUntilSpinnerGone();
                // NestedFilterCount is the expected count with all three filters applied together.
                FrameworkUnitTestAssertion.Assert(reportViewer4.ReportViewer.GridView.MatchDataRowsCountWithWait(TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.NestedFilterCount, TimeSpan.FromSeconds(10)), Constants.FAIL + $"Data row count does not match when doing search, column filtering and runtime filtering. Expected row count: '{TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.NestedFilterCount}' and actual row count: '{reportViewer4.ReportViewer.GridView.GetDataRowsCount()}'.");
                // After all three filters, the remaining First_Name values must match the runtime
                // filter value.
                reportViewer4.ReportViewer.GridView.AssertColumnValues(TestReportColumnName.First_Name, 0, new[] { TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.FirstName_Contains1 }, Constants.FAIL + $"Column '{TestReportColumnName.First_Name}' does not match after performing search, column filtering and runtime filtering");

                //sub-testcase-1 on non-native folder screen
                homePage = new HomePage(driver, "39305ddc-e3dc-11e7-b04a-902b34bb47a3", "List");
                // The page was just replaced with a page in another folder; leaving the first page
                // is what later tests whether the filters are kept.
                homePage.WaitForPortalSpinner();
                // Loading a viewer on this page and asserting its grid shows the navigation
                // finished before the test goes back.
                var reportViewer5 = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_Subfolder_List_RecursiveReports);
                reportViewer5.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer5.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer5.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer on List page is not loaded with grid view");

                //sub-testcase-2
                homePage = new HomePage(driver, Constants.RootFolderID, "RememberTextFiltering");
                // Back on the first page; the viewers are looked up again because the old objects
                // belonged to the page that was left.
                homePage.WaitForPortalSpinner();
                // Each viewer is set to grid mode and checked for load again, in the same order as
                // the first visit.
                reportViewer = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_GridTestSearch);
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                // The column-filter viewer is looked up again; no filter is reapplied after
                // returning.
                reportViewer2 = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_GirdTestColumnFiltering);
                reportViewer2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer2.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                // The runtime-filter viewer is looked up again; its filter is also not reapplied.
                reportViewer3 = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_RuntimeFilteringDataSet);
                reportViewer3.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer3.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer3.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                // The nested-filter viewer is looked up again; none of its three filters are
                // reapplied.
                reportViewer4 = homePage.GetComponentByID<ReportViewerPart>(Constants.Report_BasicFilteringDataSetNestedDataSets);
                reportViewer4.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer4.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer4.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                // No filter is reapplied after returning, so matching the same counts as before
                // the navigation is what shows each filter was kept.
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestDataValues.AllTestingPersonData.ShubhamYadav.Count, TimeSpan.FromSeconds(10)), Constants.FAIL + $"Search filtering is not remembered when navigating back from other folder. Data row count does not match. Expected row count: '{TestDataValues.AllTestingPersonData.ShubhamYadav.Count}' and actual row count: '{reportViewer.ReportViewer.GridView.GetDataRowsCount()}'.");
                reportViewer.ReportViewer.GridView.AssertColumnValues(TestReportColumnName.First_Name, 0, new[] { TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name }, Constants.FAIL + $"Column '{TestReportColumnName.First_Name}' does not match when navigating back from other folder when search filtering was done before navigation.");

                // Column filtering is expected to give the same count as right after it was first
                // applied.
                FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.GridView.MatchDataRowsCountWithWait(TestDataValues.ReportBasicFilteringDataSetReportData.ShubhamYadav.Count, TimeSpan.FromSeconds(10)), Constants.FAIL + $"Column filtering is not remembered when navigating back from other folder. Data row count does not match. Expected row count: '{TestDataValues.AllTestingPersonData.ShubhamYadav.Count}' and actual row count: '{reportViewer2.ReportViewer.GridView.GetDataRowsCount()}'.");
                reportViewer2.ReportViewer.GridView.AssertColumnValues(TestReportColumnName.First_Name, 0, new[] { TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name }, Constants.FAIL + $"Column '{TestReportColumnName.First_Name}' does not match when navigating back from other folder when column filtering was done before navigation.");

                // Runtime filtering is checked against the same data record as before navigation.
                FrameworkUnitTestAssertion.Assert(reportViewer3.ReportViewer.GridView.MatchDataRowsCountWithWait(TestDataValues.GirdTestColumnFilteringReportData.ShubhamYadav.Count, TimeSpan.FromSeconds(10)), Constants.FAIL + $"Runtime filtering is not remembered when navigating back from other folder. Data row count does not match. Expected row count: '{TestDataValues.AllTestingPersonData.ShubhamYadav.Count}' and actual row count: '{reportViewer3.ReportViewer.GridView.GetDataRowsCount()}'.");
                reportViewer3.ReportViewer.GridView.AssertColumnValues(TestReportColumnName.First_Name, 0, new[] { TestDataValues.AllTestingPersonData.ShubhamYadav.First_Name }, Constants.FAIL + $"Column '{TestReportColumnName.First_Name}' does not match when navigating back from other folder when runtime filtering was done before navigation.");

                // The stacked case has to keep all three filters together; losing any one of them
                // would change NestedFilterCount.
                FrameworkUnitTestAssertion.Assert(reportViewer4.ReportViewer.GridView.MatchDataRowsCountWithWait(TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.NestedFilterCount, TimeSpan.FromSeconds(10)), Constants.FAIL + $"Nested filtering (search, column filtering and runtime filtering) is not remembered when navigating back from other folder. Data row count does not match. Expected row count: '{TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.NestedFilterCount}' and actual row count: '{reportViewer4.ReportViewer.GridView.GetDataRowsCount()}'.");
                reportViewer4.ReportViewer.GridView.AssertColumnValues(TestReportColumnName.First_Name, 0, new[] { TestDataValues.ReportBasicFilteringDataSetNestedDataSetsReportData.FirstName_Contains1 }, Constants.FAIL + $"Column '{TestReportColumnName.First_Name}' does not match when navigating back from other folder when nested filtering as search, column filtering and runtime filtering all together was done before navigation.");

            });
        }
    }
}
