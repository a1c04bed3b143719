/*
 * Runs browser tests against a report viewer in grid mode through WebTestRunner, using page models
 * to drive the grid and FrameworkUnitTestAssertion to check each step. The first test loads a
 * report containing invalid data and steps through row selection, a row action slider, search,
 * column filtering, grouping and sorting. The second starts a flow once per name, multi-selects
 * two rows, runs a group action with a text response, and then reads assignments through the
 * service layer to confirm they are completed. Both put their UI steps in try/finally so that
 * cleanup still runs after a failed assertion.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction;
using JaltaTec.UnitTests.Tests.Utilities;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Sliders;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    using Assignment = TorveNor.ServiceLayer.Services.Assignments.Assignment;

    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {
        
        [Test]
        public void BasicTestWithInvalidData()
        {
            // The column is addressed by both name and zero-based index, and the value checks
            // below take the two together, so they must refer to the same first column.
            string nameOfEntityColumn = "Name of Entity";
            int nameOfEntityColumnIndex = 0;
            
            WebTestRunner.RunTest(driver =>
            {
                // Starts a flow by ID before the page opens. A different flow is started in the
                // finally block, so these two calls bracket the test.
                FlowEngine.Start("e437dfbd-4f0b-11e9-9c74-902b34b3f4ae");
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "GridViewWithInvalidData");
                // Waits up to five seconds for the portal spinner before the report part is looked
                // up by its component ID.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("912e0137-3d59-48b4-8deb-002b8681405d");
                // Setting the view mode reloads the viewer, which is why the spinner wait follows
                // before anything is checked.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                
                // These load checks sit outside the try block. If one of them fails, the report
                // reset and the closing flow in the finally block do not run.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Report viewer with invalid data on the report not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded when it has invalid data");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");
                try
                {
                    // Three rows is the baseline. Each clear-search step below expects the grid to
                    // return to this count.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), "Fail: Row data count count does not match when report has invalid data");
                    
                    // Clicks row 1, column 1, and then expects row "1" to be selected. The same
                    // index is passed as a string to the selection check.
                    reportViewerPart.ReportViewer.GridView.ClickOnSpecificColumnOfRow(1, 1);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(5)), "Fail: Second row is not getting selected after clicking on it");
                    // The default action on row 2 opens a slider. Closing it and waiting for the
                    // spinner returns the part to idle before the header search is used.
                    reportViewerPart.ReportViewer.GridView.ClickOnDefaultRowAction(2);
                    var reportSlider = new ReportSlider(homePage);
                    reportSlider.AssertSliderDisplayed(true, "After clicking on the form entity Big Details Layer,");
                    reportSlider.CloseSlider();
                    reportViewerPart.WaitUntilSpinnerGone();
                    
                    // Searching with Enter for a value that matches nothing should show the
                    // no-data message. Clearing the search should then bring back all 3 rows.
                    reportViewerPart.ReportViewer.ReportHeader.SearchAndEnter("Hola");
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not displayed when search operation is performed with wrong value");
                    reportViewerPart.ReportViewer.ReportHeader.ClearSearch();
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)),
                        $"Fail: Data row count does not match when clearing the search box value. Expected row count: '3' and actual row count: '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'.");
                    
                    // Submitting the search goes through a different path from the Enter key used
                    // above. Trace: 3 rows, then search "HTML" gives 1 row, then clear gives 3
                    // rows again.
                    reportViewerPart.ReportViewer.ReportHeader.SearchAndSubmit("HTML");
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)),
                        $"Fail: Data row count does not match when searching with valid value. Expected row count: '1' and actual row count: '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");
                    reportViewerPart.ReportViewer.ReportHeader.ClearSearch();
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)),
                        $"Fail: Data row count does not match when clearing the search box value. Expected row count: '3' and actual row count: '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'.");

                    // Confirms that the earlier searches left no filter behind, so the filter "H"
                    // below is the only one applied. It should narrow 3 rows to 2, with values
                    // "HTML" and "Hello".
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), "Fail: It is expected that no filtering is present on report viewer but it has some filtering.");
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(nameOfEntityColumn, "H");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)),
                        "Fail: Data row count does not match when applying column filtering on '" + nameOfEntityColumn + "' column");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(nameOfEntityColumn, nameOfEntityColumnIndex,
                            new[] { "HTML", "Hello" }, false, true), "Fail: After applying column filtering on '" + nameOfEntityColumn + "' column, It's values are not matching with expected values");
                    
                    // Groups on the filtered column. The level-0 group rows are expected in the
                    // order Hello, HTML, and grouping is expected to sort that column ascending.
                    reportViewerPart.ReportViewer.GridView.AddGrouping(nameOfEntityColumn);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasGroupingByColumn(nameOfEntityColumn), "Fail: After Grouping, Group icon on '" + nameOfEntityColumn + "' column has to be visible, But it is invisible here");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "Hello", "HTML" }, TimeSpan.FromSeconds(2)), 
                        "Fail: After grouping on '" + nameOfEntityColumn + "' column, Grouping rows data not matching with expected values");
                    // The expected ascending order puts "Hello" before "HTML". That matches a
                    // comparison that ignores case (e before t), not one that uses raw character
                    // codes, where 'T' sorts before 'e'.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(nameOfEntityColumn, SortingOrder.Ascending), $"Fail: Not getting expected sorting order on '{nameOfEntityColumnIndex}' column after applying grouping on it. Expected 'Ascending'");
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(nameOfEntityColumn, nameOfEntityColumnIndex, new string[] { "Hello", "HTML" }, 
                        $"Fail: Values of '{nameOfEntityColumnIndex}' column is not sorted in ascending order when applying grouping on it.");
                    
                    // Switching to descending should reverse the two values to HTML, Hello. This
                    // is checked both through the sort indicator and through the column values.
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn(nameOfEntityColumn, SortingOrder.Descending, true);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(nameOfEntityColumn,SortingOrder.Descending), 
                        "Fail: Sorting order expected to be descending on '" + nameOfEntityColumn + "' column after click on sorting icon, but it is not.");
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(nameOfEntityColumn,nameOfEntityColumnIndex, 
                        new string[] { "HTML", "Hello" }, $"Fail: Values of '{nameOfEntityColumnIndex}' column is not sorted in descending order after applying descending sort on it.");
                }
                finally
                {
                    // Runs whether or not an assertion in the try block failed, resetting the
                    // report viewer before the closing flow is started.
                    CommonReportViewTest.ResetReport(reportViewerPart.ReportViewer);
                    FlowEngine.Start("1f1dd011-4fc3-11e9-9c74-902b34b3f4ae");
                }
            });
        }
        
        [Test]
        public void TestGroupAssignmentActionOnReport()
        {
            // Logs in outside the browser run to get a user context. The assignment query after
            // the group action uses this context.
            var adminUserContext = Helpers.LoginAndGetSessionUserContext();
            // Starts as null and is set only once the group action has run. If the test fails
            // earlier, it stays null and the deletion loop in the finally block is skipped.
            AbstractFolderEntity[] folderEntities = null;
            WebTestRunner.RunTest(driver =>
            {
                //This flow is created before. It will acivate 2 assignment by dataPair provided.
                var activateAssignmentDataPairs = new[] {
                    new DataPair("Name", "Mickey"),
                    new DataPair("Name", "John")
                };
                // Each pair goes into its own single-element array, so the flow runs once per
                // name: two names give two runs.
                foreach (DataPair dataPair in activateAssignmentDataPairs)
                {
                    DataPair[] datapair = {
                        dataPair
                    };
                    FlowEngine.Start("31eb7e00-757a-11e9-a39f-902b34bb47a3", datapair);
                }

                // Opens the page in the same folder that is fetched later to find the entities
                // this test created.
                var homePage = new HomePage(driver, "83acff2e-7580-11e9-a39f-902b34bb47a3", "FlowExtensionDataSourceTestPage");
                homePage.WaitUntilSpinnerGone();
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("ea6bac27-2055-4c4d-a4ec-a14c82279819");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Only the steps after page setup are covered by this try block, so the finally
                // cleanup runs for failures from here on.
                try
                {
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Report viewer with column and calculated column Page not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");

                    //Select rows
                    reportViewerPart.ReportViewer.ReportHeader.EnableMultiSelectMode();
                    // Row selection through the multi-select icons depends on this mode being on,
                    // so it is checked before any row is clicked.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsMultiSelectModeEnabled, "Fail : After clicking on multi select icon on report header multi select mode not get enabled");
                    //First two rows are selected as these are assignment related rows for this test.
                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(0);
                    // Rows 0 and 1 are selected. The count check expects exactly 2 and reports the
                    // actual count if it differs.
                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(1);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchSelectedRowCountWithWait(2), $"Fail: After multiselecting not getting expected row selection count expected '2', but geting '{reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount()}'.");

                    //Group action dialog appears on above selection
                    var groupAction = new GroupActions(driver);
                    // Selecting several rows should bring up the group action dialog. The action
                    // is looked up by its exact label before it is clicked.
                    FrameworkUnitTestAssertion.Assert(groupAction.IsVisibleWithWait(), "Fail:  Group Action dialog is not displayed after selecting multiple rows.");

                    FrameworkUnitTestAssertion.Assert(groupAction.HasActionPresent("Approved 2/2"),
                        "Fail: 'Approved 2/2' action is not present on Group actions dialog .");
                    groupAction.ClickOnAction("Approved 2/2");
                    
                    //Dialog appears for this action, where response is to be provided
                    var responseDialog = new StringActionHandler(homePage, GetTextType.LongText, "Approved Response Dialog")
                    {
                        Text = "Approve"
                    };
                    // Submits the response text "Approve" through the long-text dialog opened by
                    // the group action.
                    responseDialog.ClickOnOkButton();

                    //Wait till selection done on report.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    
                    // Fetches the folder by the same ID as the page. Entities whose names contain
                    // the given substring are collected for deletion. If AllFolderEntities is
                    // null, the null-conditional yields null and nothing is deleted.
                    var tempFolder = TorveNor.Data.ORMapper.BaseORMEntity.Fetch<Folder>("83acff2e-7580-11e9-a39f-902b34bb47a3");
                    //Get created resource to delete it after assertion
                    AbstractFolderEntity[] allEntities = tempFolder.AllFolderEntities?.Where(s => s.EntityName.Contains("Test_Flow_Execution_Extension")).ToArray();
                    folderEntities = allEntities;
                   
                    //Get all Assignments
                    Assignment[] myAssignments = AssignmentService.Instance.GetMyAssignments(adminUserContext);
                    // Keeps only assignments with this entity name. If none match, the loop below
                    // asserts nothing, so this check passes without completing any assignment.
                    Assignment[] creadedAssignments = myAssignments.Where(t => t.EntityName == "TestAssignmentGroupAction").ToArray();
                    //Check all the assignments after performing Group Action on report.
                    foreach (var assignment in creadedAssignments)
                        FrameworkUnitTestAssertion.Assert(assignment.Completed, "Fail : Assignment is not completed after performing assignment group action in report");
                }
                finally
                {
                    // Removes assignments by entity name whatever the test outcome, then deletes
                    // any folder entities recorded during the try block.
                    RemoveAssignment("TestAssignmentGroupAction");
                    var orm = new ORM<AbstractFolderEntity>();
                    if (folderEntities != null)
                    {
                        foreach (AbstractFolderEntity folderEntity in folderEntities)
                        {
                            //Delete all the resources.
                            orm.Delete(folderEntity, true);
                            
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Remove Spcific Assignment
        /// </summary>
        private void RemoveAssignment(string assignmentName)
        {
            // Fetches every assignment whose entity_name column equals the given name and deletes
            // each one in turn. If there is no match, nothing is deleted.
            var assignmentORM = new ORM<Assignment>();
            Assignment[] deleteAssignments = assignmentORM.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, assignmentName) }, false, false);
            foreach (Assignment folderEntity in deleteAssignments)
            {
                assignmentORM.Delete(folderEntity, true);
            }
        }
    }
}
