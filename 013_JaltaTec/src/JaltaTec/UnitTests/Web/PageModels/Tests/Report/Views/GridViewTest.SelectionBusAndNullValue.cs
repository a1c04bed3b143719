/*
 * Browser-driven NUnit tests of report viewer grids. Two tests use a chain of three viewers
 * (master, child, grandchild), and one test uses a single filtered listing.
 * SelectionBusTestWhenAddingAndDeletingData starts a flow, refreshes the master and selects one of
 * its rows. It then checks that the row reaches the child and the grandchild, and after a second
 * flow expects all three grids empty. OverrideNullValue compares one column across three viewers
 * whose null cells should display differently, with setup and cleanup flows around it.
 * FilterByTypeAndTag creates five entities, applies type and tag filters through a reopened filter
 * layer, checks the visible names, then deletes the entities.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {

        /// <summary>
        /// Checks that each viewer stays empty until its parent supplies a selected row, that data
        /// added by a flow appears only after a manual refresh of the master, and that the data is
        /// cleared once the second flow runs.
        /// </summary>
        [Test]
        public void SelectionBusTestWhenAddingAndDeletingData()
        {
            // RunTest supplies the browser driver; everything that touches the page has to happen
            // inside this callback.
            WebTestRunner.RunTest(driver =>
                                  {
                                      // The IDs of the three viewer parts form one chain: the
                                      // master feeds the child and the child feeds the grandchild
                                      // through the selection bus. The variable names below follow
                                      // that order, not the order of the constant names.
                                      const string masterReportViewerPartID = "182d55d1-2c61-4727-a8dd-8a445ed32a36";
                                      const string childReportViewerPart1ID = "989c4b8e-1de0-4222-a3b2-78673bc512e7";
                                      const string childReportViewerPart2ID = "1f03575c-0f64-4db1-b8dd-0f1137d2ce76";

                                      HomePage homePage = new HomePage(driver, "14a0d648-86b0-11e9-9c7c-902b34b3f4ae", "SelectionBusWhenAddingAndDeletingData");
                                      homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                                      // Each viewer is set up the same way: wait for its spinner,
                                      // switch it to grid mode, then assert that the grid and the
                                      // part have loaded. GridView checks made before the switch
                                      // would not be reading a grid view.
                                      ReportViewerPart masterReportViewerPart = homePage.GetComponentByID<ReportViewerPart>(masterReportViewerPartID);
                                      masterReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                                      masterReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                                      FrameworkUnitTestAssertion.Assert(masterReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on master report viewer.");
                                      FrameworkUnitTestAssertion.Assert(masterReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the master report viewer.");

                                      // The child part is set up like the master so that every
                                      // viewer of the chain is known to be loaded before any flow
                                      // changes the data.
                                      ReportViewerPart childReportViewerPart = homePage.GetComponentByID<ReportViewerPart>(childReportViewerPart1ID);
                                      childReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                                      childReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                                      FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on child report viewer.");
                                      FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the child report viewer.");

                                      // This viewer is stored as the grandchild even though its ID
                                      // constant is named as a second child part.
                                      ReportViewerPart grandChildReportViewerPart = homePage.GetComponentByID<ReportViewerPart>(childReportViewerPart2ID);
                                      grandChildReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                                      grandChildReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                                      FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on grand child report viewer.");
                                      FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the child report viewer.");

                                      try
                                      {
                                          // After this flow the assertions expect the master to
                                          // stay empty until its refresh icon is clicked, and then
                                          // to show three rows. The grid is therefore not expected
                                          // to pick up the new data by itself.
                                          FlowEngine.StartSyncFlow("cd96b92d-8205-11e9-9c7c-902b34b3f4ae");
                                          FrameworkUnitTestAssertion.Assert(masterReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                                                                            "Fail: 'No Data To Display' message is expected to be displayed on master report viewer when refresh button is not clicked after adding data to it via flow");

                                          // With no master row selected the child has no input
                                          // from the selection bus, so "No Data" is expected here
                                          // and again after the refresh below.
                                          FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                                                                            "Fail: 'No Data To Display' message is expected to be displayed on child report after adding data to the master report and no row is selected on the master report viewer");

                                          FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                                                                            "Fail: 'No Data To Display' message is expected to be displayed on grand child report after adding data to the master report and no row is selected on the master report viewer and no data is present on the child report viewer");

                                          // A manual refresh of the master is the step that the
                                          // assertions expect to bring in the rows added by the
                                          // flow.
                                          masterReportViewerPart.ReportViewer.ReportHeader.Refresh();

                                          // All three viewers are waited on before any of them is
                                          // checked, so each following check reads a grid whose
                                          // reload has finished.
                                          masterReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                                          childReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                                          grandChildReportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                                          // The refresh alone must not fill the child: only a row
                                          // selection on the master publishes a value to it.
                                          FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                                                                            "Fail: 'No Data To Display' message is expected to be displayed on child report after adding data to the master report and no row is selected on the master report viewer and master report is manually refreshed via report header refresh icon.");

                                          FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                                                                            "Fail: 'No Data To Display' message is expected to be displayed on grand child report after adding data to the master report and no row is selected on the master report viewer and no data is present on the child report viewer");

                                          // Three rows are expected, and the next check fixes
                                          // their order in the "First Name" column as David,
                                          // Martin, Like.
                                          FrameworkUnitTestAssertion.Assert(masterReportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(10)),
                                                                            $"Fail: Data row count does not match when adding data via flow where flow is executed via service call, Expected: '3' but Getting: '{masterReportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");

                                          masterReportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name",
                                                                                                          0,
                                                                                                          new[] {"David", "Martin", "Like"},
                                                                                                          "Fail: 'First Name' column values are not matching with expected values in master report viewer.",
                                                                                                          10,
                                                                                                          false);

                                          // Row id "1" is the second row, so with the order above
                                          // the value sent to the child is the row whose first
                                          // name is Martin.
                                          masterReportViewerPart.ReportViewer.GridView.SelectRowById("1");

                                          // Confirming the selection first means a later child
                                          // failure points at the selection bus rather than at a
                                          // missed click.
                                          FrameworkUnitTestAssertion.Assert(masterReportViewerPart.ReportViewer.GridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(2)),
                                                                            "Fail: Second row of master report viewer is not selected, after clicking on it.");

                                          // The selection triggers a reload of the child, so its
                                          // spinner is awaited before its rows are counted.
                                          childReportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                                          // Worked example: master rows David, Martin, Like with
                                          // row "1" selected means the child should filter down to
                                          // exactly one row, Martin.
                                          FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                                                                            $"Fail: Selection bus not working. Data row count does not match on the child report viewer after selecting a row on the master report viewer, Expected: '1' but Getting: '{childReportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");

                                          childReportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name",
                                                                                                         0,
                                                                                                         new[] {"Martin"},
                                                                                                         "Fail: 'First Name' column values are not matching with expected values on child report viewer when child report viewer gets data from master report viewer via selection bus.",
                                                                                                         10,
                                                                                                         false);

                                          // The grandchild is filled from the child's single row
                                          // without any click here, so that row is treated as
                                          // selected by default.
                                          grandChildReportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                                          // One row is expected, matching the single row on the
                                          // child, and the next check requires that row to be
                                          // Martin as well.
                                          FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                                                                            $"Fail: Selection bus not working. Data row count does not match on the grand child report viewer after when child report viewer row is default selected, Expected: '1' but Getting: '{grandChildReportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");

                                          grandChildReportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name",
                                                                                                              0,
                                                                                                              new[] {"Martin"},
                                                                                                              "Fail: 'First Name' column values are not matching with expected values on grand child report viewer when grand child report viewer gets data from child report viewer via selection bus.",
                                                                                                              10,
                                                                                                              false);

                                          // After this flow and a master refresh, every grid in
                                          // the chain is expected to show "No Data".
                                          FlowEngine.StartSyncFlow("c38b9771-821c-11e9-9c7c-902b34b3f4ae");

                                          // The grandchild is the last viewer to reload after the
                                          // selection, so the test waits for it before it
                                          // refreshes the master.
                                          grandChildReportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                                          // As with the first flow, the master is refreshed by
                                          // hand before its contents are checked.
                                          masterReportViewerPart.ReportViewer.ReportHeader.Refresh();

                                          masterReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                                          childReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                                          grandChildReportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                                          // The master is checked first. The child and grandchild
                                          // are expected to be empty because they have nothing to
                                          // receive, not because of their own queries.
                                          FrameworkUnitTestAssertion.Assert(masterReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                                                                            "Fail: 'No Data To Display' message is expected to be displayed on master report when refreshing report viewer from refresh icon after deleting all data via flow.");

                                          FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                                                                            "Fail: 'No Data To Display' message is expected to be displayed on child report when master report viewer has no data");

                                          FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                                                                            "Fail: 'No Data To Display' message is expected to be displayed on grand child report when master and child report viewer has no data");
                                      }
                                      finally
                                      {
                                          // This runs the same flow as the final step of the test,
                                          // after which the grids are expected to be empty.
                                          // Running it in finally repeats that step even when an
                                          // earlier assertion throws, so the rows added by the
                                          // first flow do not stay behind for other tests.
                                          FlowEngine.Start("c38b9771-821c-11e9-9c7c-902b34b3f4ae");
                                      }
                                  });
        }

        /// <summary>
        /// Checks that one source column is rendered three different ways for its null cells by
        /// three linked viewers, while the non-null cells are identical across all of them.
        /// </summary>
        [Test]
        public void OverrideNullValue()
        {
            // Declared outside the lambda but used only inside it, as the ID of the master report
            // viewer part.
            const string folderID = "9ff5b632-b378-471a-909c-81d146b81c81";

            // The setup flow is started before the try, so the cleanup flow in finally runs only
            // once this call has returned.
            FlowEngine.Start("58e594c0-b393-11e9-9eb4-902b34b80ee3");
            try
            {
                // The viewer set up and loaded here follows the same pattern as in the selection
                // bus test: spinner, grid mode, load assertions.
                WebTestRunner.RunTest(driver =>
                                      {
                                          const string rvpTopFolderID = "39305ddc-e3dc-11e7-b04a-902b34bb47a3";
                                          const string childReportViewerPartID = "9757cde0-6b36-404e-ba6f-9e7f145a18d5";
                                          const string grandChildReportViewerPartID = "16369099-d58b-45d2-b6cf-75c1e62758ce";

                                          HomePage homePage = new HomePage(driver, rvpTopFolderID, "ReportWithOverrideNullValueProperty");
                                          homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                                          // The master is looked up by the folderID constant
                                          // declared above, while the child and grandchild use the
                                          // IDs declared inside the lambda.
                                          ReportViewerPart masterReportViewerPart = homePage.GetComponentByID<ReportViewerPart>(folderID);
                                          masterReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                                          masterReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                                          FrameworkUnitTestAssertion.Assert(masterReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on master report viewer.");
                                          FrameworkUnitTestAssertion.Assert(masterReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the master report viewer.");

                                          // The child is set up only after the master has loaded,
                                          // so the master's grid is in place before the child's
                                          // load is checked.
                                          ReportViewerPart childReportViewerPart = homePage.GetComponentByID<ReportViewerPart>(childReportViewerPartID);
                                          childReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                                          childReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                                          FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on child report viewer.");
                                          FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the child report viewer.");

                                          // The grandchild is the third viewer; its load assertion
                                          // message reuses the child wording.
                                          ReportViewerPart grandChildReportViewerPart = homePage.GetComponentByID<ReportViewerPart>(grandChildReportViewerPartID);
                                          grandChildReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                                          grandChildReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                                          FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on grand child report viewer.");
                                          FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the child report viewer.");

                                          // Positions 2 and 4 are the null cells. On the master
                                          // they are expected to show the text "Not used mostly"
                                          // in place of null.
                                          var expectedData = new[] {"Woven",
                                                                                                "Not used mostly",
                                                                                                "Stretch",
                                                                                                "Not used mostly",
                                                                                                "Natural"};

                                          // The same column is read on all three viewers with the
                                          // same arguments, so only the expected array changes
                                          // between them.
                                          masterReportViewerPart.ReportViewer.GridView.AssertColumnValues("Specific Of",
                                                                                                          1,
                                                                                                          expectedData,
                                                                                                          "Fail : RVSP : Specified Column data values not matching with expected values",
                                                                                                          5,
                                                                                                          false);

                                          // For the child, the same two cells are expected to show
                                          // the literal text "Null", while Woven, Stretch and
                                          // Natural stay unchanged.
                                          expectedData = new[] {"Woven",
                                                                       "Null",
                                                                       "Stretch",
                                                                       "Null",
                                                                       "Natural"};

                                          childReportViewerPart.ReportViewer.GridView.AssertColumnValues("Specific Of",
                                                                                                         1,
                                                                                                         expectedData,
                                                                                                         "Fail : RVSP : Specified Column data values not matching with expected values",
                                                                                                         5,
                                                                                                         false);

                                          // For the grandchild, the two null cells are expected to
                                          // be blank, with no replacement text at all.
                                          expectedData = new[] {"Woven",
                                                                       "",
                                                                       "Stretch",
                                                                       "",
                                                                       "Natural"};

                                          // Because the three arrays differ only at positions 2
                                          // and 4, a failure at any other position means the rows
                                          // themselves differ, not the null handling.
                                          grandChildReportViewerPart.ReportViewer.GridView.AssertColumnValues("Specific Of",
                                                                                                              1,
                                                                                                              expectedData,
                                                                                                              "Fail : RVSP : Specified Column data values not matching with expected values",
                                                                                                              5,
                                                                                                              false);
                                      });
            }
            finally
            {
                // The cleanup flow runs whether or not the browser test threw, and it pairs with
                // the setup flow started before the try.
                FlowEngine.Start("98f14a6e-b396-11e9-9eb4-902b34b80ee3");
            }
        }

        /// <summary>
        /// Checks that the grid filter layer narrows the listing by entity type, by tag and by
        /// both, and that clearing or resetting filters brings every row back.
        /// </summary>
        [Test]
        public void FilterByTypeAndTag()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The IDs of the created entities are collected so that the finally block can
                // delete each of them.
                var registeredEntityIDs = new List<string>();
                // Five entities are created in the folder that the page opens below. Their types,
                // MatrixRule, RuleTable, TruthTable, EndForm and FormBackground, all appear in the
                // type list asserted later.
                registeredEntityIDs.Add(ConfigurationStorageService.Instance.CreateMatrixRule(UserContextHolder.GetCurrent(), "a992c9f0-450e-11e6-b239-902b34b80ee3", "Test Metrix Rule"));
                registeredEntityIDs.Add(ConfigurationStorageService.Instance.CreateRuleTable(UserContextHolder.GetCurrent(), "a992c9f0-450e-11e6-b239-902b34b80ee3", "Test Rule Table"));
                registeredEntityIDs.Add(ConfigurationStorageService.Instance.CreateTruthTable(UserContextHolder.GetCurrent(), "a992c9f0-450e-11e6-b239-902b34b80ee3", "Test Truth Rule"));
                registeredEntityIDs.Add(ConfigurationStorageService.Instance.CreateEndForm(UserContextHolder.GetCurrent(), "a992c9f0-450e-11e6-b239-902b34b80ee3", "Test End Form"));
                registeredEntityIDs.Add(ConfigurationStorageService.Instance.CreateFormBackground(UserContextHolder.GetCurrent(), "a992c9f0-450e-11e6-b239-902b34b80ee3", "Test Form Background"));

                #region IDs
                string reportViewerPartID = "1f827b4a-a555-49e2-a601-98a1d346051e";
                string folderID = "a992c9f0-450e-11e6-b239-902b34b80ee3";
                #endregion

                #region defines
                // This is the row count of the unfiltered listing. Every "all entries shown" check
                // compares against it, so a change to the folder's contents needs only this value
                // changed.
                const int TOTAL_FOLDER_ENTITIES = 16;
                #endregion

                HomePage homePage = new HomePage(driver, folderID, "List");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(reportViewerPartID);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                try
                {
                    // The baseline count is checked before any filter is opened, so later counts
                    // can be compared against an unfiltered start.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(TOTAL_FOLDER_ENTITIES, TimeSpan.FromSeconds(5)),
                                                      $"Fail : Not Getting expected number of entities on report viewer of '{"Designer Page Filter Test"}' folder. Expected '11', but Getting '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");

                    // Each opening of the filter layer returns a new layer object, and the editors
                    // are always fetched from the current one.
                    GridViewFilterLayer gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    GroupedStringListEditor typeEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<GroupedStringListEditor>("Types");

                    //Test Types
                    typeEditor.AssertAvailableTypes(new string[] { "All", "Flow", "MatrixRule", "RuleTable", "TruthTable", "FormBackground", "Report", "EndForm", "Form", "Rule" });
                    // When the layer opens with no type filter applied, "All" is selected.
                    typeEditor.getType("All").HasTypeSelected(true);
                    // Selecting a specific type takes "All" out of the selection, so exactly one
                    // type remains selected.
                    typeEditor.getType("Report").TypeHasCount(3).HasTypeSelected(false).ToggleSelect().HasTypeSelected(true);
                    typeEditor.getType("All").HasTypeSelected(false);
                    typeEditor.AssertSelectedTypesCount(1);
                    gridViewFilterLayer.Apply();
                    // The "Report" type count of 3 matches the three report names expected after
                    // applying the filter.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, new[] { "Account Group Data Report", "PagingReport", "Simple Account Report" },
                                                                              $"Fail: After selecting only 'Report' expected 3 report entries not shown", 5, true);

                    //Test when all has been manually deselected then it will be automatically reselected by the component event handler
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The layer was reopened, so the editor is fetched again rather than reusing
                    // the one from the closed layer.
                    typeEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<GroupedStringListEditor>("Types");
                    // Deselecting the only specific type leaves nothing chosen, and the next check
                    // expects "All" to be selected again.
                    typeEditor.getType("Report").TypeHasCount(3).ToggleSelect().HasTypeSelected(false);
                    typeEditor.getType("All").HasTypeSelected(true);                    
                    gridViewFilterLayer.Apply();
                    // With "All" selected again the full listing of TOTAL_FOLDER_ENTITIES rows is
                    // expected.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(TOTAL_FOLDER_ENTITIES, TimeSpan.FromSeconds(5)),
                                                      $"Fail :After auto re-selecting 'All' type, All entries of folder are expected to be shown");

                    //Test Tag
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    typeEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<GroupedStringListEditor>("Types");
                    // "All" is expected to be selected on reopening because the previous apply
                    // ended with "All" selected.
                    typeEditor.getType("All").HasTypeSelected(true);
                    // Two specific types are toggled on while "All" is still selected. Afterwards
                    // "All" is expected to be cleared and exactly two types selected.
                    typeEditor.getType("Rule").TypeHasCount(1).ToggleSelect().HasTypeSelected(true);
                    typeEditor.getType("Form").TypeHasCount(3).HasTypeSelected(false).ToggleSelect().HasTypeSelected(true);
                    typeEditor.getType("All").HasTypeSelected(false);                    
                    typeEditor.AssertSelectedTypesCount(2);
                    gridViewFilterLayer.Apply();
                    // Worked example: 3 Form entries plus 1 Rule entry give the four names
                    // expected here, so the two types are combined rather than intersected.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, new[] { "Advanced Masked Form", "Image Form", "Textbox Form", "SimpleTextboxRule" },
                                                                              $"Fail: After applying filter by tags [Form] & [Rule] expected data is not matching", 5, true);

                    //Test when all has been manually selected then all other types will get manually deselected by user
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    typeEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<GroupedStringListEditor>("Types");
                    // The Form and Rule selection applied above is still in place, so "All" starts
                    // deselected. Toggling it is expected to leave it as the only selected type.
                    typeEditor.getType("All").HasTypeSelected(false).ToggleSelect().HasTypeSelected(true);
                    typeEditor.AssertSelectedTypesCount(1);
                    gridViewFilterLayer.Apply();
                    // Choosing "All" explicitly has the same effect as the automatic reselection
                    // and restores the full row count.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(TOTAL_FOLDER_ENTITIES, TimeSpan.FromSeconds(5)),
                                                      $"Fail: After explicitly selecting 'All' type, All entries of folder are expected to be shown");

                    //Test by Selecting Tag
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    TagFilterEditor tagEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<TagFilterEditor>("Tags");
                    // The tag list is opened before each option is picked, and the next line
                    // confirms that exactly one tag is selected.
                    tagEditor.OpenTagList().SelectOption("assign");
                    tagEditor.AssertSelectedTagsCount(1).AssertTagSelected("assign");
                    gridViewFilterLayer.Apply();
                    // Only one entry in the folder carries the "assign" tag, so the listing
                    // shrinks to a single name.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, new[] { "Simple Account Report" },
                                                                              $"Fail :After selecting 'assign' tag, expected entries of folder is not shown", 5, true);

                    //Test Removing Tag
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    tagEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<TagFilterEditor>("Tags");
                    // Removing the only tag leaves no tag filter, so the full listing is expected
                    // back after apply.
                    tagEditor.RemoveSelectedTag("assign").AssertSelectedTagsCount(0);
                    gridViewFilterLayer.Apply();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(TOTAL_FOLDER_ENTITIES, TimeSpan.FromSeconds(5)),
                                                      $"Fail :");

                    //Test Selecting Multiple Tags
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    tagEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<TagFilterEditor>("Tags");
                    // The tag list is reopened for each selection. Both tags are chosen in the
                    // same layer before apply.
                    tagEditor.OpenTagList().SelectOption("assign");
                    tagEditor.OpenTagList().SelectOption("Main Flow");
                    tagEditor.AssertSelectedTagsCount(2).AssertTagSelected("assign").AssertTagSelected("Main Flow");
                    gridViewFilterLayer.Apply();
                    // Two tags give two rows, one from each tag, so tags are combined as a union:
                    // "assign" alone gave Simple Account Report.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, new[] { "AdvancedMaskedFlow", "Simple Account Report" },
                                                                              $"Fail: After selecting 'assign' and 'Main Flow' tags, expected entries for folder is not shown", 5, true);

                    //Test Removing 'assign' Tag Keeping 'Main Flow' Tag Active
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    tagEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<TagFilterEditor>("Tags");
                    // Removing "assign" leaves only "Main Flow" active, and the next check expects
                    // just its entry.
                    tagEditor.RemoveSelectedTag("assign").AssertSelectedTagsCount(1);
                    gridViewFilterLayer.Apply();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, new[] { "AdvancedMaskedFlow" },
                                                                              $"Fail :After removing 'assign' tag and keeping 'Main Flow' tag, expected entries for folder is not shown", 5, true);

                    //Test Reseting of Layer
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ResetRunTimeFilters();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(TOTAL_FOLDER_ENTITIES, TimeSpan.FromSeconds(5)),
                                                      $"Fail: After reseting from grid filter layer Reset, All entries of folder are expected to be shown");

                    //Test combination of Type and Tag
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    tagEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<TagFilterEditor>("Tags");
                    typeEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<GroupedStringListEditor>("Types");
                    // These toggles start from the state after the reset. As shown earlier,
                    // selecting a specific type takes "All" out of the selection.
                    typeEditor.getType("Flow").ToggleSelect();
                    typeEditor.getType("Rule").ToggleSelect();
                    tagEditor.OpenTagList().SelectOption("Main Flow");
                    gridViewFilterLayer.Apply();
                    // With Flow and Rule types plus the "Main Flow" tag, the only expected row is
                    // AdvancedMaskedFlow, the same row the tag gave on its own.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, new[] { "AdvancedMaskedFlow" },
                                                                              $"Fail: After selecting 'Flow' and 'Rule' types along with 'Main Flow' tag, expected entries for folder is not shown", 5, true);
                }
                finally
                {
                    // Every entity created at the start is deleted, whether or not an assertion
                    // failed.
                    foreach (string entityID in registeredEntityIDs)
                    {
                        ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), entityID);
                    }
                    // The header is reset after the deletions so that the viewer's runtime filter
                    // state is cleared as well.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }
}
