/*
 * Selenium-driven NUnit UI tests for a report viewer shown in grid mode, covering the grid filter
 * layer, what left-clicks and right-clicks on rows do, the entity slider and its actions, the
 * dependency browser dialog, and the slider's detail panels. Each test runs inside
 * WebTestRunner.RunTest, which supplies the web driver. A test opens a HomePage by folder ID and
 * page name, waits for the portal spinner, fetches a ReportViewerPart by component ID and switches
 * it to Grid before it clicks anything. Steps within a test build on one another: filter counts,
 * open sliders and open dialogs carry over from one step into the next assertion. Page-model
 * objects such as ContextMenu and ReportSlider are created after the click that should show them,
 * so they bind to whatever the page shows at that moment.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;
using System;
using System.Collections.Generic;

using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using Welnotec.Components;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    public partial class GridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Builds a filter, a grouping and a sorting through the grid filter layer, then removes
        /// them one at a time, checking the applied-filter count and the rows after each step. It
        /// then checks that filter sections on the layer are added and removed as search text and
        /// column choices change. A flow adds a column to the report before the test and removes it
        /// again afterwards.
        /// </summary>
        [Test]
        public void GridFilterLayerTest()
        {
            // Folder and page that hold the report viewer; HomePage uses both to navigate to the
            // page.
            string folderID = "1100e4c3-7b1e-11ea-9485-1c1b0d5450bd";
            string pageName = "AdvanceTestPage";

            // Everything below runs against the live page through the supplied driver.
            WebTestRunner.RunTest(driver =>
            {
                // Add a new column in TestReport for Report Viewer Columns Title/Name/Grouping etc. Test
                FlowEngine.StartSyncFlow("381df1aa-7b1e-11ea-9485-1c1b0d5450bd", new DataPair("True To ADD/False To REMOVE", true));

                // The portal spinner must be gone before component lookup, or GetComponentByID may
                // run against a page that is still loading.
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("33499463-68c7-4a66-a0c5-28f33e62eb5f");

                // The filter layer is reached from the grid header, so the viewer is switched to
                // Grid mode first.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // The finally block resets the report header and removes the added column even
                // when an assertion throws, so the report goes back to the state it had before the
                // test.
                try
                {
                    // Assert without apply any filter
                    reportViewerPart.ReportViewer.ReportHeader.AssertAppliedFilterCount(0);

                    // Assert rows count with no filter applied
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertRowsCount(12)
                        .AddColumnFilter("Bike Model", "Sport")
                        .AddGrouping("Entity Name")
                        .AddSorting("Bike Name", SortingOrder.Descending)
                        .Apply();

                    // The count goes from 0 to 3 because one column filter, one grouping and one
                    // sorting were applied together.
                    reportViewerPart.ReportViewer.ReportHeader.AssertAppliedFilterCount(3);

                    // The six names are expected in this exact order: ascending group order from
                    // the grouping header check below, with names in descending order inside each
                    // group because of the Descending sort.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Bike Name", 1,
                        new string[] {
                            "Pulsar XS400",
                            "Pulsar SS400",
                            "Suzuki Gixxer XF",
                            "Suzuki Gixxer SF",
                            "Diversion X",
                            "Diversion F"
                        }
                    );

                    // Grouping on Entity Name yields exactly these three group headers. They
                    // appear again after the column filter is removed, so the filter narrows rows
                    // and leaves the groups unchanged.
                    reportViewerPart.ReportViewer.GridView.AssertGroupingRowHeader(
                        new string[] { "Bajaj", "Suzuki", "Yamaha" }
                    );

                    // Assert total rows count after removing column filter
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertRowsCount(6)
                        .RemoveColumnFilter("Bike Model")
                        .Apply();

                    // Removing the column filter leaves the grouping and the sorting, so the count
                    // drops from 3 to 2, and the row count returns to 12.
                    reportViewerPart.ReportViewer.ReportHeader.AssertAppliedFilterCount(2);

                    // Assert total rows count & content of column values after removing column filter
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(12, TimeSpan.FromSeconds(2)),
                    "Fail: After removing column filter, expected data rows does not match");

                    // The group headers are the same as before because the grouping is still
                    // applied.
                    reportViewerPart.ReportViewer.GridView.AssertGroupingRowHeader(
                        new string[] { "Bajaj", "Suzuki", "Yamaha" }
                    );

                    // Assert total rows count after removing grouping
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertRowsCount(12)
                        .RemoveGrouping("Entity Name")
                        .Apply();

                    // With the grouping removed, only the sorting is counted.
                    reportViewerPart.ReportViewer.ReportHeader.AssertAppliedFilterCount(1);

                    // Assert total rows count after removing sorting
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertRowsCount(12)
                        .RemoveSorting("Entity Name")
                        .RemoveSorting("Bike Name")
                        .Apply();

                    // Both sortings are removed in one apply, and the header then reports no
                    // applied filters.
                    reportViewerPart.ReportViewer.ReportHeader.AssertAppliedFilterCount(0);

                    // Assert total filter section when filter layer is opened
                    var gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // With nothing applied, the layer shows a single empty filter section for new
                    // input.
                    gridViewFilterLayer.AssertColumnFilterSectionsCount(1,
                        "Fail: Not getting expected count of filter sections on the filter layer, when no filter is applied.");

                    // Typing into the last section turns it into a used section and adds a fresh
                    // empty one, so the count is now 2.
                    gridViewFilterLayer.LastFilterSection.SearchTextBox.Text = "Bajaj";
                    gridViewFilterLayer.AssertColumnFilterSectionsCount(2,
                        "Fail: Not getting expected count of filter sections on the filter layer, when entered text inside the search box.");

                    // Assert that the filter section is not added when a number is typed inside search box.
                    gridViewFilterLayer.LastFilterSection.SearchTextBox.Text = "1";
                    // The count stays 2 after typing "1", because no column has been chosen in
                    // that section yet.
                    gridViewFilterLayer.AssertColumnFilterSectionsCount(2,
                        "Fail: Not getting expected count of filter sections on the filter layer, when entered text inside the search box and no column is selected.");

                    // Picking a column for the typed section completes it, and another empty
                    // section is added, giving 3.
                    gridViewFilterLayer.LastFilterSection.ColumnFilterCombo.SelectOption("Bike Name");
                    gridViewFilterLayer.AssertColumnFilterSectionsCount(3,
                        "Fail: Not getting expected count of filter sections on the filter layer, when entered text inside the search box and column is selected.");

                    // Assert that the filter section is removed after removing text from search box.
                    gridViewFilterLayer.GetFilterSectionByColumnName("Bike Name").SearchTextBox.Clear();
                    // Clearing the search text of the Bike Name section drops a section, bringing
                    // the count back to 2.
                    gridViewFilterLayer.AssertColumnFilterSectionsCount(2,
                        "Fail: Not getting expected count of filter sections on the filter layer, after clearing search text of Bike Name column filter .");

                    // Assert that the filter section is removed after removing column filter.
                    gridViewFilterLayer.RemoveColumnFilter("Bike Name");
                    // Removing the Bike Name column filter, whose search text is already empty,
                    // leaves the count at 2.
                    gridViewFilterLayer.AssertColumnFilterSectionsCount(2,
                        "Fail: Not getting expected count of filter sections on the filter layer, after removing column filter when its search term is empty.");


                    // Clearing the main search box removes the remaining filled section, so only
                    // the empty one is left.
                    gridViewFilterLayer.ClearSearchBox();
                    gridViewFilterLayer.AssertColumnFilterSectionsCount(1,
                        "Fail: Not getting expected count of filter sections on the filter layer, after clearing search box.");

                    // Assert that drop-down button ("DownTriangle" icon) working properly.
                    var emptyGroupingCombo = gridViewFilterLayer.EmptyGroupingCombo;

                    // The first click on the arrow must open the list of the empty grouping combo.
                    var comboLayer = emptyGroupingCombo.ClickOnDropDownArrow();
                    FrameworkUnitTestAssertion.Assert(comboLayer.IsDisplayed,
                        "Fail: List not displayed after clicking on drop-down arrow button");

                    // A second click on the same arrow must close the list, so the arrow toggles
                    // the list rather than only opening it.
                    comboLayer = emptyGroupingCombo.ClickOnDropDownArrow();
                    FrameworkUnitTestAssertion.Assert(!comboLayer.IsDisplayed,
                        "Fail: List not hidden after clicking on drop-down arrow button again");
                }
                finally
                {
                    // Closes or resets the header dialog so the filter state set above does not
                    // stay on the report.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();

                    // Runs the setup flow again with false to remove the column that the start of
                    // the test added.
                    FlowEngine.StartSyncFlow("381df1aa-7b1e-11ea-9485-1c1b0d5450bd", new DataPair("True To ADD/False To REMOVE", false));
                }
            });
        }

        /// <summary>
        /// Checks four report viewers on one page, each set up with different row click actions.
        /// For each one it checks what a left-click and a right-click on row "1" open: an action
        /// context menu, a navigation-in-layer dialog, a slider, or nothing.
        /// </summary>
        [Test]
        public void GridRowClickActionTypeTest()
        {
            string pageName = "ReportActionsTest";

            WebTestRunner.RunTest(driver =>
            {
                // NEW_GRID_VIEW_FOLDER_ID locates the page that holds all four viewers.
                HomePage homePage = new HomePage(driver, NEW_GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // ClickActionType == None
                // ElementRegistration then Open in layer
                ReportViewerPart noneActionWithLayer = homePage.GetComponentByID<ReportViewerPart>("a209cb03-9984-489a-a7a5-4c2cb2fda765")
                    .SetMode(ReportViewMode.Grid);

                // ElementRegistration then Open Slider
                ReportViewerPart noneActionWithSlider = homePage.GetComponentByID<ReportViewerPart>("002d3ded-f709-4eb0-adbd-a9a46c9ce59e")
                    .SetMode(ReportViewMode.Grid);

                // OpenSlider
                ReportViewerPart openSlider = homePage.GetComponentByID<ReportViewerPart>("51431f22-59fd-4019-968a-4f2ce299e126")
                    .SetMode(ReportViewMode.Grid);

                // NoAction
                ReportViewerPart noAction = homePage.GetComponentByID<ReportViewerPart>("e0d7f6ac-bb4a-4614-86f5-030cf7846972")
                    .SetMode(ReportViewMode.Grid);

                // Only the first viewer is waited on before clicking; the others are used later,
                // after several dialogs have already opened and closed.
                noneActionWithLayer.ReportViewer.WaitUntilSpinnerGone();

                // — left-click for nav In Layer — //
                noneActionWithLayer.ReportViewer.GridView.SelectRowById("1");

                // ContextMenu is created after the click so that it finds the menu the click just
                // opened.
                var actionMenu = new ContextMenu(driver);

                // For this viewer a left-click shows the action menu and does not navigate.
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(2),
                    "Fail: After left-click on row, Action context menu is not opened");

                // — right-click for nav In Layer — //
                noneActionWithLayer.ReportViewer.GridView.ContextClickOnRow("1");

                // A right-click on the same viewer opens the navigation dialog in a layer; 5 is
                // the wait passed to the display check.
                FrameworkUnitTestAssertion.Assert(noneActionWithLayer.ReportViewer.GridView.IsNavigationInLayerDialogDisplayed(5),
                    "Fail: After clicking on row, NavigationInLayerDialog should open but dialog is not open");

                // Wait until spinner has gone (i.e Load End)
                noneActionWithLayer.ReportViewer.GridView.WaitForNavigationLayerSpinner();
                // The layer's spinner must be gone before the close button is clicked, or the
                // close may act on a dialog that is still loading.
                noneActionWithLayer.ReportViewer.GridView.NavigationInLayerDialogCloseButton();

                // The dialog must be gone after close; otherwise it would cover the next viewer's
                // rows.
                FrameworkUnitTestAssertion.Assert(!noneActionWithLayer.ReportViewer.GridView.IsNavigationInLayerDialogDisplayed(5),
                    "Fail: After clicking on close button, NavigationInLayerDialog should be close but dialog is open");

                // — right-click for nav In Layer — //
                noneActionWithSlider.ReportViewer.GridView.ContextClickOnRow("1");
                var noneActionWithLayerToAssert = new ContextMenu(driver);

                // This viewer swaps the buttons of the first one: a right-click shows the action
                // menu.
                FrameworkUnitTestAssertion.Assert(noneActionWithLayerToAssert.IsVisibleWithWait(2),
                    "Fail: After right-click on row, Action context menu is not opened");

                // — left-click for nav In Layer — //
                noneActionWithSlider.ReportViewer.GridView.SelectRowById("1");

                // A left-click on this viewer opens the navigation-in-layer dialog.
                FrameworkUnitTestAssertion.Assert(noneActionWithSlider.ReportViewer.GridView.IsNavigationInLayerDialogDisplayed(5),
                    "Fail: After clicking on row, NavigationInLayerDialog should open but dialog is not open");

                // Wait until spinner has gone (i.e Load End)
                noneActionWithSlider.ReportViewer.GridView.WaitForNavigationLayerSpinner();
                noneActionWithSlider.ReportViewer.GridView.NavigationInLayerDialogCloseButton();

                FrameworkUnitTestAssertion.Assert(!noneActionWithSlider.ReportViewer.GridView.IsNavigationInLayerDialogDisplayed(5),
                    "Fail: After clicking on close button, NavigationInLayerDialog should be close but dialog is open");

                // — left-click for nav In Slider — //
                openSlider.ReportViewer.GridView.SelectRowById("1");

                // A left-click on the openSlider viewer opens a slider for the row's entity,
                // checked by its title, and the slider is then closed.
                var reportSlider = new ReportSlider(homePage);
                reportSlider.AssertSliderDisplayed(true);
                reportSlider.EntityDetails.AssertEntityTitle("Report: Setting Set 02");
                reportSlider.CloseSlider().AssertSliderClosed();

                // — right-click for nav In Slider — //
                openSlider.ReportViewer.GridView.ContextClickOnRow("1");

                reportSlider = new ReportSlider(homePage);
                // A right-click on this viewer must not open the slider; a new ReportSlider is
                // created so the check looks at the current page.
                reportSlider.AssertSliderDisplayed(false);

                var actionContextMenu = new ContextMenu(driver);
                // A right-click here must not show the action menu either, so it has no effect.
                FrameworkUnitTestAssertion.Assert(!actionContextMenu.IsVisibleWithWait(2),
                    "Fail: After right-click on row, Action context menu is not expected to be opened");

                // — right-click for nav In Slider — //
                noAction.ReportViewer.GridView.ContextClickOnRow("1");

                reportSlider = new ReportSlider(homePage);
                // On the noAction viewer a right-click opens the slider, showing a different
                // entity than the openSlider viewer.
                reportSlider.AssertSliderDisplayed(true);
                reportSlider.EntityDetails.AssertEntityTitle("PersonInfoFifthData");
                reportSlider.CloseSlider().AssertSliderClosed();

                // — left-click for nav In Slider — //
                noAction.ReportViewer.GridView.SelectRowById("1");

                reportSlider = new ReportSlider(homePage);
                // A left-click on noAction must neither open a slider nor show the action menu.
                reportSlider.AssertSliderDisplayed(false);

                // Action context menu should not be expanded
                actionContextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(!actionContextMenu.IsVisibleWithWait(2),
                    "Fail: After left-click on row, Action context menu is not expected to be opened");
            });
        }

        /// <summary>
        /// Runs the row click action checks through ReportActionTypeTest, passing true as its third
        /// argument.
        /// </summary>
        [Test]
        public void GridRowClickActionTypeFromDesignerStudioTest()
        {
            string pageName = "ReportActionsTest";

            WebTestRunner.RunTest(driver =>
            {
                // All steps of this test are in ReportActionTypeTest; only the driver and page
                // name are supplied here.
                ReportActionTypeTest(driver, pageName, true);
            });
        }

        /// <summary>
        /// Opens the slider from a grid row and checks its actions in sequence: run the report,
        /// cancel a delete, open and close a folder delete dialog, check the Manage submenu, and
        /// close the slider by an outside click. Each action is expected to leave the slider closed
        /// before the row is clicked again.
        /// </summary>
        [Test]
        public void ReportSliderTest()
        {
            string pageName = "ReportActionsTest";

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, NEW_GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // OpenSlider
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("51431f22-59fd-4019-968a-4f2ce299e126")
                    .SetMode(ReportViewMode.Grid);

                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // Row "1" holds a report entity, as the slider titles below show.
                reportViewerPart.ReportViewer.GridView.SelectRowById("1");

                var reportSlider = new ReportSlider(homePage);

                reportSlider.AssertSliderDisplayed(true);
                reportSlider.EntityDetails.AssertEntityTitle("Report: Setting Set 02");
                // The slider is opened and closed once before its actions are used, which checks
                // that the row can reopen it.
                reportSlider.CloseSlider().AssertSliderClosed();

                reportViewerPart.ReportViewer.GridView.SelectRowById("1");
                reportSlider = new ReportSlider(homePage);
                reportSlider.AssertSliderDisplayed(true);
                reportSlider.EntityDetails.AssertEntityTitle("Report: Setting Set 02");

                // Run Report is taken from the primary category of the slider's action bar.
                reportSlider.EntityDetails.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Run Report");

                // The dialog is found by the report title, so the title must match the entity
                // shown in the slider.
                var runReportDialog = new RunReportDialog(homePage, "Report: Setting Set 02");
                // The report in the dialog is set to Grid before the load checks, so IsViewLoaded
                // below checks the grid view.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(),
                    "Fail: Report is not loaded after clicking 'Run Report' slider action bar");

                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Report not loaded with Grid View");

                // Closing the run dialog must also leave the slider closed.
                runReportDialog.CloseReportDialog();
                reportSlider.AssertSliderClosed();

                reportViewerPart.ReportViewer.GridView.SelectRowById("1");
                reportSlider = new ReportSlider(homePage);
                reportSlider.EntityDetails.ActionMenu.ClickOnAction("Delete Report");

                // Answering No in the delete confirmation must close the slider as well.
                var confirmBoxDialog = new ConfirmBoxDialog(homePage, "Confirm Delete");
                confirmBoxDialog.ClickNo();
                reportSlider.AssertSliderClosed();

                // Row "0" holds a folder entity, which has its own action menu.
                reportViewerPart.ReportViewer.GridView.SelectRowById("0");
                reportSlider = new ReportSlider(homePage);
                reportSlider.AssertSliderDisplayed(true);

                reportSlider.EntityDetails.AssertEntityTitle("Test Folder 02");
                // Delete Folder is a sub-action reached by hovering Manage.
                reportSlider.EntityDetails.ActionMenu.HoverOnAction("Manage").ClickOnSubAction("Delete Folder");

                // The dialog is found by the title "Delete"; IsColumnPropertyEditorDialog is set
                // before Close is called on it.
                var propertyGridDialog = new PropertyGridDialog(homePage, "Delete", true);
                propertyGridDialog.IsColumnPropertyEditorDialog = true;
                propertyGridDialog.Close();

                reportSlider.AssertSliderClosed();

                reportViewerPart.ReportViewer.GridView.SelectRowById("0");
                reportSlider = new ReportSlider(homePage);
                reportSlider.AssertSliderDisplayed(true);

                // After reopening, the Manage submenu must still offer Delete Folder, so closing
                // the delete dialog left the actions in place.
                FrameworkUnitTestAssertion.Assert(reportSlider.EntityDetails.ActionMenu.HoverOnAction("Manage").HasSubActionPresent("Delete Folder"),
                    "Delete Folder sub action is not displayed");

                reportSlider.CloseSlider().AssertSliderClosed();

                // After the slider closes, its sub-action must no longer be found, so the action
                // menu goes away with the slider.
                FrameworkUnitTestAssertion.Assert(!reportSlider.EntityDetails.ActionMenu.HasSubActionPresent("Delete Folder"),
                    "Delete Folder sub action should not be displayed");

                reportViewerPart.ReportViewer.GridView.SelectRowById("0");
                reportSlider = new ReportSlider(homePage);
                reportSlider.AssertSliderDisplayed(true);
                // A click outside the slider must close it, just as the close button does.
                reportSlider.CloseSliderByOutSideClick();
                reportSlider.AssertSliderClosed();
            });
        }

        /// <summary>
        /// Opens the dependency browser from a page entity's slider, checks dependency names, icons
        /// and links in both directions, opens a context menu on a dependency, and checks that
        /// closing the dialog also removes that menu and the slider.
        /// </summary>
        [Test]
        public void DependencyBrowserDialogTest()
        {
            string pageName = "ReportActionsTest";

            WebTestRunner.RunTest(driver =>
            {
                // The page and report IDs identify the two dependency nodes that the assertions
                // check against each other.
                string pageID = "b2db1bd0-8f6d-11ea-94a5-1c1b0d5450bd";
                string reportID = "dba30498-8f6d-11ea-94a5-1c1b0d5450bd";

                HomePage homePage = new HomePage(driver, NEW_GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("51431f22-59fd-4019-968a-4f2ce299e126")
                    .SetMode(ReportViewMode.Grid);

                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // Row "5" holds the page entity whose dependencies are browsed.
                reportViewerPart.ReportViewer.GridView.SelectRowById("5");

                ReportSlider reportSlider = new ReportSlider(homePage);
                reportSlider.EntityDetails.ActionMenu.HoverOnAction("Dependencies").ClickOnSubAction("Browse Dependencies");

                // The dialog is located by its full title and by the ".ui-dialog-content" CSS
                // selector.
                DependencyBrowserDialog dependencyBrowserDialog = new DependencyBrowserDialog(homePage,
                    "Dependency Browser for: Page: ReportActionsTest [ElementRegistration]", ".ui-dialog-content");

                dependencyBrowserDialog.AssertDependencyName(pageID, "Page: ReportActionsTest");
                dependencyBrowserDialog.AssertDependencyIconSrc(pageID, "Handlers/SvgImage.ashx?svgFile=content%5Cdbrowser%5Cpage.svg&width=48&height=48");
                // The report is the only entity listed as depending on the page.
                dependencyBrowserDialog.AssertEntitiesWhichDependsOnTarget(pageID, new string[] { reportID });

                // Selecting a dependency reloads the dialog, so the spinner is waited on both
                // before and after the selection.
                dependencyBrowserDialog.WaitUntilSpinnerGone();
                dependencyBrowserDialog.SelectDependency(reportID);
                dependencyBrowserDialog.WaitUntilSpinnerGone();

                // With the report selected, the reverse link is checked: the report depends on the
                // page.
                dependencyBrowserDialog.AssertEntitiesWhichTargetDependsOn(reportID, new string[] { pageID });

                dependencyBrowserDialog.SelectDependency(pageID);
                dependencyBrowserDialog.WaitUntilSpinnerGone();

                // A right-click on the page node returns its context menu, which must list Delete
                // Page within a wait of 5.
                ContextMenu dependencyBrowserContextMenu = dependencyBrowserDialog.ContextClickOnDependency(pageID);
                FrameworkUnitTestAssertion.Assert(dependencyBrowserContextMenu.IsVisibleWithWait(5),
                    "Fail: Entity Action context menu not shown");

                FrameworkUnitTestAssertion.Assert(dependencyBrowserContextMenu.HasActionPresent("Delete Page", 5),
                    "Fail: Entity Action context menu does not have expected actions");

                dependencyBrowserDialog.Close();
                FrameworkUnitTestAssertion.Assert(dependencyBrowserDialog.IsDialogClosed(),
                    "Fail: Dependency Browser Dialog is not closed after clicking on close");

                // The context menu must not outlive the dialog; it has to be gone after the dialog
                // closes.
                FrameworkUnitTestAssertion.Assert(dependencyBrowserContextMenu.IsActionMenuNotDisplayed(5),
                    "Fail: Entity Action context menu should be disposed after closing Dependency Browser Dialog");

                // Closing the dependency browser also leaves the slider closed.
                reportSlider.AssertSliderClosed();
            });
        }

        /// <summary>
        /// Checks the panels in the slider's entity details: the Description and Preview panels
        /// load and collapse, the properties panel shows version and date properties, and the
        /// validations panel lists the errors of a flow entity opened from a second page.
        /// </summary>
        [Test]
        public void ReportSliderPanelsTest()
        {
            string pageName = "ReportActionsTest";

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, NEW_GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("51431f22-59fd-4019-968a-4f2ce299e126")
                    .SetMode(ReportViewMode.Grid);

                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // Row "1" opens the report entity whose panels are checked first.
                reportViewerPart.ReportViewer.GridView.SelectRowById("1");

                // Entity details panel tests start
                ReportSlider reportSlider = new ReportSlider(homePage);
                // Collapsing and then expanding Description checks that the toggle works in both
                // directions.
                reportSlider.EntityDetails.GetHeaderPanelByName("Description").AssertPanelLoaded().AssertBodyText("Left-Click Action: Default Action")
                    .ToggleExpandCollapse().AssertPanelCollapsed()
                    .ToggleExpandCollapse().AssertPanelExpanded();

                reportSlider.EntityDetails.GetHeaderPanelByName("Preview").AssertPanelLoaded()
                    .ToggleExpandCollapse().AssertPanelCollapsed();

                FrameworkUnitTestAssertion.Assert(reportSlider.EntityDetails.PropertiesPanel.HasProperty("Created In Version"),
                    "Fail: 'Created In Version' property is not shown on properties panel");
                // The created version is compared with a fixed string, so it only matches the
                // entity as it was first created.
                reportSlider.EntityDetails.PropertiesPanel.AssertPropertyValue("Created In Version", "7.0.0.65305");

                FrameworkUnitTestAssertion.Assert(reportSlider.EntityDetails.PropertiesPanel.HasProperty("Modified In Version"),
                    "Fail: 'Modified In Version' property is not shown on properties panel");
                // The modified version must equal ZenriVia.FULL_VERSION, converted to text.
                reportSlider.EntityDetails.PropertiesPanel.AssertPropertyValue("Modified In Version", ZenriVia.FULL_VERSION.ToString());

                FrameworkUnitTestAssertion.Assert(reportSlider.EntityDetails.PropertiesPanel.HasProperty("Created On Date"),
                    "Fail:'Created On Date' property is not shown on properties panel");
                // Created On Date is compared with a fixed text in the display format used by the
                // panel.
                reportSlider.EntityDetails.PropertiesPanel.AssertPropertyValue("Created On Date", "5/5/2020 7:39:32 PM");

                // Only the presence of Modified Date is checked, not its value.
                FrameworkUnitTestAssertion.Assert(reportSlider.EntityDetails.PropertiesPanel.HasProperty("Modified Date"),
                    "Fail: 'Modified Date' property is not shown on properties panel");

                // AutoTrackingReportRow
                homePage = new HomePage(driver, "d5cd5940-8f8d-11ea-94a8-1c1b0d5450bd", "List");
                // Navigating to a second page replaces homePage, and the slider below is bound to
                // it.
                homePage.WaitForPortalSpinner();

                ReportViewerPart autoTrackingReportRow = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // The viewer's spinner must be gone before its mode is switched to Grid.
                autoTrackingReportRow.WaitUntilSpinnerGone();

                autoTrackingReportRow.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Here the row is chosen by entity name, not by row id.
                autoTrackingReportRow.ReportViewer.GridView.SelectEntity("FlowToTestValidationPanel");

                reportSlider = new ReportSlider(homePage);
                reportSlider.AssertSliderDisplayed(true);

                reportSlider.EntityDetails.AssertEntityTitle("FlowToTestValidationPanel");

                reportSlider.EntityDetails.ValidationsPanel.AssertPanelLoaded();
                // Each expected validation message is checked as an Error-type issue; each of the
                // three must be present.
                reportSlider.EntityDetails.ValidationsPanel.AssertValidationByType(ValidationIssueType.Error, "No mapping set for OutPut.");
                reportSlider.EntityDetails.ValidationsPanel.AssertValidationByType(ValidationIssueType.Error, "Outcome scenario 'Done' is not connected.");
                reportSlider.EntityDetails.ValidationsPanel.AssertValidationByType(ValidationIssueType.Error, "Step has no input connections");
                // Entity details panel tests end
            });
        }
    }
}
