using System;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport
{
    [TestFixture]
    partial class DrilldownReportTest : BaseUnitTest
    {

        /// <summary>
        /// Represents a test case for verifying the functionality of drill down with the 'PercentField' field.
        ///
        /// Use Case Description:
        /// Verify that the 'PercentField' field functions properly in the drill down report dialog.
        ///
        /// Preconditions:
        /// Ensure that the 'PercentFieldPage' is correctly configured to display results on both Grid and Matrix view.
        /// Log in to the DTM tool using a valid username and password.
        /// Navigate to Admin -> RVSP (Reporting/Visualization Service Provider) -> Reporting_Visualization_Tests.
        ///
        /// Step# 1 Navigate to 'PercentFieldPage' view the report for 'PercentField' using Grid View.
        /// Expected Results:
        /// Ensure that the report is displayed in Grid view
        /// Confirm the values in the 'PercentField' column match the expected list.
        ///
        /// Step# 2 Now view the report for 'PercentField' using Matrix View.
        /// Upon selecting a cell, the drill down dialog grid should display all 4 matching rows.
        /// Expected Results:
        /// Verify that the drill down dialog is shown in Grid view
        /// Validate the values in the 'PercentField' column against the expected list.
        /// </summary>
        [Test]
        public void PercentFieldTest()
        {
            string pageName = "PercentFieldPage";
            // The component id must match the report viewer placed on the page named above.
            string componentId = "6c566f93-0716-454f-a72a-a77473949b0f";

            WebTestRunner.RunTest(driver =>
                                      {
                                          // Log in to the Drill Down Report Page
                                          HomePage homepage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                                          // The short wait is for the portal spinner after login.
                                          // Component lookup before it clears can fail.
                                          homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));

                                          // set the grid interface
                                          var reportViewerPart = homepage.GetComponentByID<ReportViewerPart>(componentId);
                                          // The grid view is chosen first, because the expected
                                          // column values are checked by grid column index.
                                          reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                                          // Assert that report is loaded on the dataflow page
                                          FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");

                                          //Assert that report view is loaded in grid view
                                          FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                                          // Assert that column has data
                                          string[] columnDataBikeName = { "Ducati", "Honda", "Yamaha", "Kawasaki" };
                                          // Column index 0 holds the bike names. Their order fixes
                                          // the row order that the other expected lists rely on.
                                          FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Bike Name", 0, columnDataBikeName), "Fail: Bike Name column does not contain expected values");

                                          // Assert that data is round up to two decimals
                                          string[] column_data_percent_field = { "644.52", "247.72", "431.55", "148.96" };
                                          // The column is read at index 3. The expected strings
                                          // are already rounded to two decimals, so a change in
                                          // formatting or rounding fails this check. Their order
                                          // matches the bike names above.
                                          FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("percent_field", 3, column_data_percent_field), "Fail: Percentage Field column does not contain expected values");


                                          // set the matrix interface
                                          reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                                          // The component is looked up again after loading the
                                          // matrix view. The view switch rebuilds the report, so
                                          // the earlier reference may point at replaced elements.
                                          reportViewerPart = homepage.GetComponentByID<ReportViewerPart>(componentId);
                                          // The mode is set on the fresh reference too, so that
                                          // later view lookups use the matrix view.
                                          reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                                          reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                                          // Assert that report is loaded on the dataflow page
                                          FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");

                                          //Assert that report view is loaded in matrix view
                                          FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(),$"Report View not loaded with Matrix View");

                                          // wait for page to load.
                                          homepage.WaitUntilSpinnerGone();

                                          // Click on configuration icon.
                                          reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                                          // Assert that report header dialog box is closed
                                          FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail : RVSP : Report Header dialog box is not closed after clicking on configuration icon");

                                          // Navigate to the Total x All Dimension cell for drill down
                                          reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                                          // The page spinner is awaited before the dialog is
                                          // located, because the drill-down loads asynchronously
                                          // after the click.
                                          homepage.WaitUntilSpinnerGone();

                                          // The title is fixed by the clicked "Total" row and "All
                                          // Dimension" column. Together these cover every row, so
                                          // the dialog must hold all four rows seen in the grid.
                                          DrillReportDialog drillReportDialog = new DrillReportDialog(homepage, "Total x All Dimension data");

                                          // set the grid interface on the drill down report dialog
                                          drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                                          // Assert that report is loaded on the drill down report dialog
                                          FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");

                                          // Assert that report is loaded on the drill down report dialog in grid view
                                          FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");

                                          // Assert that column has data on the drill down report dialog
                                          FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("percent_field", 3, column_data_percent_field), "Fail: Percentage Field column does not contain expected values on drill down report dialog");


                                          // Assert that data count is correct on the drill down dialog
                                          FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                                          // Click on refresh to verify refreshing the drill down report dialog is working properly
                                          drillReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();
                                          // The dialog spinner must clear before the mode is set
                                          // again. A refresh reloads the viewer, and the mode is
                                          // reapplied so that the grid view lookups below find the
                                          // reloaded grid.
                                          drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                                          // Grid mode is set again after the refresh, so the
                                          // following assertions do not depend on which view the
                                          // refresh restores.
                                          drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                                          // Assert that report is loaded on the drill down report dialog after refresh
                                          FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");

                                          // Assert that report is loaded on the drill down report dialog in grid view
                                          FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");

                                          // Assert that column has data on the drill down report dialog after refresh
                                          FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("percent_field", 3, column_data_percent_field), "After refreshing drill down report dialog 'Percentage Field' column does not contain expected values on drill down report dialog");


                                          // Assert that data count is correct on the drill down dialog
                                          FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                                      });
        }

        /// <summary>
        /// Verify that 'Get Remainder From Fields' field is working properly on drill down.
        /// Use Case Description:
        /// 'Verify that 'Get Remainder From Fields' field is working properly on drill down in the drill down report dialog'
        ///
        /// Preconditions:
        /// 'Follow 'GetRemainderFromFieldsPage' is set properly
        /// Log in to the DTM tool with valid username and password.
        /// Navigate to Admin -> RVSP (Reporting/Visualization Service Provider) -> Reporting_Visualization_Tests
        ///
        /// Step# 1 Navigate to 'GetRemainderFromFieldsPage' and view the report for 'Get Remainder From Fields' using Grid View.
        /// Expected Results:
        /// Verify that the report is shown in Grid view
        /// Verify that the column values in 'Get Remainder From Fields' equals to expected list.
        ///
        /// Step# 2 Now view the report for 'Get Remainder From Fields' using Matrix View and upon selecting a cell, drill down dialog grid should show all 4 matching rows.
        /// Expected Results:
        /// Verify that the drill down dialog is shown in Grid view
        /// Verify the column values in 'Get Remainder From Fields' equals to expected list.
        /// </summary>
        [Test]
        public void GetRemainderFromFieldsTest()
        {
            string pageName = "GetRemainderFromFieldsPage";
            // The component id must match the report viewer on "GetRemainderFromFieldsPage".
            string componentId = "4f96a9e4-2fc3-46a9-af14-f4d2f9b4dc9a";

            WebTestRunner.RunTest(driver =>
            {
                // Log in to the Drill Down Report Page
                HomePage homepage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));

                // set the grid interface
                var reportViewerPart = homepage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Assert that report is loaded on the dataflow page
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");

                //Assert that report view is loaded in grid view
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                // Assert that column has data
                string[] columnDataBikeName = { "Ducati", "Honda", "Yamaha", "Kawasaki" };
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Bike Name", 0, columnDataBikeName), "Fail: Bike Name column does not contain expected values");

                // Assert that column has the expected remainder values
                string[] column_data_get_remainder_from_fields = { "898", "963", "636", "986" };
                // The remainder values are compared as displayed strings at column index 3, in the
                // same row order as the bike names.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get_remainder_from_fields", 3, column_data_get_remainder_from_fields), "Fail: Get Remainder From Fields column does not contain expected values");


                // set the matrix interface
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                // As in the percent test, the component is fetched again after loading the matrix
                // view, because the old reference may be stale.
                reportViewerPart = homepage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // Assert that report is loaded on the dataflow page
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");

                //Assert that report view is loaded in matrix view
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), $"Report View not loaded with Matrix View");

                // wait for page to load.
                homepage.WaitUntilSpinnerGone();

                // Click on configuration icon.
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                // Assert that report header dialog box is closed
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail : RVSP : Report Header dialog box is not closed after clicking on configuration icon");

                // Navigate to the Total x All Dimension cell for drill down
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                homepage.WaitUntilSpinnerGone();

                // The dialog title comes from the clicked cell. The expected row count of 4 relies
                // on this cell spanning all rows.
                DrillReportDialog drillReportDialog = new DrillReportDialog(homepage, "Total x All Dimension data");

                // set the grid interface on the drill down report dialog
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Assert that report is loaded on the drill down report dialog
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");

                // Assert that report is loaded on the drill down report dialog in grid view
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");

                // Assert that column has data on the drill down report dialog
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get_remainder_from_fields", 3, column_data_get_remainder_from_fields), "Fail: Get Remainder From Fields column does not contain expected values on drill down report dialog");


                // Assert that data count is correct on the drill down dialog
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                // Click on refresh to verify refreshing the drill down report dialog is working properly
                drillReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();
                // Wait for the refresh to finish before switching mode and reading the grid again.
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Assert that report is loaded on the drill down report dialog after refresh
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");

                // Assert that report is loaded on the drill down report dialog in grid view
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");

                // Assert that column has data on the drill down report dialog after refresh
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get_remainder_from_fields", 3, column_data_get_remainder_from_fields), "After refreshing drill down report dialog 'Get Remainder From Fields' column does not contain expected values on drill down report dialog");


                // Assert that data count is correct on the drill down dialog
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
            });
        }

        /// <summary>
        /// Use Case Description:
        /// This test verifies if the drill down dialog is automatically updated
        /// when the data is changed and the refresh button is clicked on that dialog.
        ///
        /// Preconditions:
        /// Following 'Drill Down' Reporting Provider `Page` should be configured properly
        /// Use Valid username and password for logging in to DTM tool.
        /// Navigate to Admin ->RVSP (Reporting/Visualization Service provider) -> ReportingVisualizationTests
        ///
        /// Step# 1 In the Drill Down Report, shown in Matrix view, locate the row labeled '2020'
        /// and click on the cell in column 'Sport' to open a pop-up with the '2020 x Sport' labeled data set.
        /// Expected Results:
        /// 1- Verify that first rows value in 'Bike Name' equals to "Suzuki Gixxer SF"
        /// 2- Verify that second rows value in 'Bike Name' equals to "Suzuki Gixxer XF"
        ///
        /// Step# 2 Verify that context menu works in the drill down dialog.
        /// Expected Results:
        /// 1- Verify that first rows value in 'Bike Name' equals to "Suzuki Gixxer SF" and do right click on it.
        /// 2- Verify that a context menu is displayed.
        /// 3- Verify that on clicking "Edit", a edit dialog will be displayed with entity information.
        /// 4- Verify that on changing 'Bike Name' with "Suzuki Hayabusa" and submitting, the edit dialog is closed.
        ///
        /// Step# 3 Refresh the drill down dialog by clicking on refresh button.
        /// Expected Results:
        /// 1- Verify that first row value in 'Bike Name' equals to "Suzuki Hayabusa" that means data is correctly get updated after refreshing the drill down report dialog.
        ///
        /// Step# 4 Verify that entities added on the data source will be visible in the drill down dialog.
        /// Expected Results:
        /// 1- Verify that "Dominar 400" is shown in 'Bike Name' after refreshing.
        /// Step# 5 Verify that context menu works in the drill down dialog.
        /// Expected Results:
        /// 1- Verify that grid cell with value "Suzuki Gixxer XF" and do right click on it.
        /// 2- Verify that a context menu is displayed.
        /// 3- Verify that on clicking "Delete", a confirmation dialog is displayed with Yes and No button.
        /// 4- Verify that clicking on "Yes" button will closed the confirmation dialog.
        /// 5- Verify that "Bike Name" field no longer has the value "Suzuki Gixxer XF" after refreshing.
        ///
        /// Step# 6 Verify that entities removed on the data source will be visible in the drill down dialog.
        /// Expected Results:
        /// 1- Verify that grid will become blank after refreshing the drill down dialog.
        /// </summary>
        [Test]
        public void ShowsUpdatedDataOnRefresh()
        {
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // The flow is seeded before the page is opened, with the add flag true, so the
                    // drill-down cell already holds the two starting rows. If this ran after the
                    // matrix loaded, the first assertion would see stale data.
                    FlowEngine.StartSyncFlow("381df1aa-7b1e-11ea-9485-1c1b0d5450bd",
                                             new DataPair("True To ADD/False To REMOVE", true));


                    // This page and the component id below hold the matrix report that drills into
                    // the rows seeded by the flow above.
                    HomePage homepage = new HomePage(driver, "8cdca279-9209-11eb-9787-1c1b0d5450bd", "DrillDownTest");
                    homepage.WaitForPortalSpinner();

                    // The component is switched to matrix mode when it is fetched, because
                    // drilling down needs a matrix cell to click.
                    var reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("814ae408-1845-46e1-b2af-8dcddb5561f8").SetMode(ReportViewMode.Matrix);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // Clicking a cell opens the drill-down dialog. The page spinner must be gone
                    // before the dialog model is created, or the dialog may not exist yet.
                    reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("2020", "Sport");
                    homepage.WaitUntilSpinnerGone();


                    // The dialog title is built from the clicked row and column, joined by " x "
                    // and followed by " data". Changing the clicked cell means changing this title
                    // too.
                    DrillReportDialog drillDownReportDialog = new DrillReportDialog(homepage, "2020 x Sport data");
                    drillDownReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // The first assertion fixes the seeded starting state of the "2020" x "Sport"
                    // cell. Every later expected list is derived from these two names.
                    drillDownReportDialog.ReportViewerPart.GridView.AssertColumnValues("Bike Name", 0, new[] { "Suzuki Gixxer SF", "Suzuki Gixxer XF" }, "Fail: Initial data not matching on drill down dialog.", timeOut: 5);

                    // The right-click targets the row by its displayed text. After the edit below,
                    // this name no longer exists, so later steps must use the new name or the
                    // other row.
                    drillDownReportDialog.ReportViewerPart.GridView.ContextClickOnEntity("Suzuki Gixxer SF");
                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed.");
                    contextMenu.ClickOnAction("Edit");
                    // The two flags are passed unchanged to the dialog model. The title "Edit
                    // Super Bikes" must match the dialog opened by the "Edit" action, or the model
                    // will not find it.
                    PropertyGridDialog editPropertyGrid = new PropertyGridDialog(homepage, "Edit Super Bikes",true, true);
                    // The editor is located by its data label "BikeName", which differs from the
                    // grid column caption "Bike Name" used in the assertions.
                    StringEditor editor = editPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeName");
                    // The field is cleared first so that the new text replaces the old name
                    // instead of being appended to it.
                    editor.Clear();
                    editor.Text = "Suzuki Hayabusa";
                    editPropertyGrid.SubmitValueOnPropertyGrid();
                    editPropertyGrid.IsDialogClosed();

                    // The dialog's own header refresh is used here, not the page's. That refresh
                    // is what the test verifies. Waiting on the dialog spinner keeps the grid read
                    // from racing the reload.
                    drillDownReportDialog.ReportViewerPart.ReportHeader.Refresh();
                    drillDownReportDialog.WaitUntilSpinnerGone();
                    // This checks that the edit reached the drill-down dialog only after an
                    // explicit refresh. The second row must be unchanged, which proves the refresh
                    // changed one row and did not reload a different set.
                    drillDownReportDialog.ReportViewerPart.GridView.AssertColumnValues("Bike Name", 0, new[] { "Suzuki Hayabusa", "Suzuki Gixxer XF" }, "Fail: Data not matching after updating an entity on drill down dialog.", timeOut: 5);

                    // The add flag is passed again together with "Only One". The assertion after
                    // the next refresh expects exactly one extra row, "Dominar 400", so changing
                    // either parameter changes the expected list.
                    FlowEngine.StartSyncFlow("381df1aa-7b1e-11ea-9485-1c1b0d5450bd",
                                             new DataPair("True To ADD/False To REMOVE", true),
                                             new DataPair("Only One", true));

                    drillDownReportDialog.ReportViewerPart.ReportHeader.Refresh();
                    drillDownReportDialog.WaitUntilSpinnerGone();
                    // Expected values are listed in grid order. The added row is expected after
                    // the two existing ones, and the edited row keeps its position.
                    drillDownReportDialog.ReportViewerPart.GridView.AssertColumnValues("Bike Name", 0, new[] { "Suzuki Hayabusa", "Suzuki Gixxer XF", "Dominar 400" }, "Fail: Data not matching after adding new data.", timeOut: 5);


                    drillDownReportDialog.ReportViewerPart.GridView.ContextClickOnEntity("Suzuki Gixxer XF");
                    // A new context menu model is created for the second right-click, because the
                    // one from the edit step belongs to a menu that has already closed.
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed.");
                    contextMenu.ClickOnAction("Delete");
                    // The confirm dialog is found by the title "Delete", which must match the
                    // action clicked just above.
                    ConfirmBoxDialog confirmBoxDialog = new ConfirmBoxDialog(homepage, "Delete");
                    confirmBoxDialog.ClickYes();
                    confirmBoxDialog.IsDialogClosed();

                    drillDownReportDialog.ReportViewerPart.ReportHeader.Refresh();
                    drillDownReportDialog.WaitUntilSpinnerGone();
                    // Only the deleted row disappears. The edited and added rows must still be
                    // present, in the same order, after the refresh.
                    drillDownReportDialog.ReportViewerPart.GridView.AssertColumnValues("Bike Name", 0, new[] { "Suzuki Hayabusa", "Dominar 400" }, "Fail: Data not matching after deleting an entity on drill down dialog.", timeOut: 5);

                    // With the add flag false, the flow removes the entities. The refresh below
                    // must then show the "no data" state rather than any remaining row, including
                    // the edited "Suzuki Hayabusa".
                    FlowEngine.StartSyncFlow("381df1aa-7b1e-11ea-9485-1c1b0d5450bd",
                                             new DataPair("True To ADD/False To REMOVE", false));

                    drillDownReportDialog.ReportViewerPart.ReportHeader.Refresh();
                    drillDownReportDialog.WaitUntilSpinnerGone();
                    // An empty grid is the expected end state once every seeded entity has been
                    // removed, with a short wait for the empty message.
                    FrameworkUnitTestAssertion.Assert(drillDownReportDialog.ReportViewerPart.GridView.HasNoDataWithWait(5), "Fail: No Data massage is not displayed after deleting all entities on drill down dialog.");
                }
                finally
                {
                    // The same flow runs with the add flag false in this finally block, so the
                    // seeded entities are removed even when an assertion or a wait throws. Later
                    // runs then start from the empty state that the final assertion in the try
                    // block expects.
                    FlowEngine.StartSyncFlow("381df1aa-7b1e-11ea-9485-1c1b0d5450bd",
                                             new DataPair("True To ADD/False To REMOVE", false));
                }
            });
        }
    }
}
