/*
 * Drives the report designer through a Selenium web driver to check four behaviours: editing a
 * column from the filter layer, saving and restoring checkpoints, blocking deletion of a flow used
 * as a report data source, and adding several chart series. Each test runs inside
 * WebTestRunner.RunTest, which supplies the driver, and builds page models (designer, home page,
 * dialogs, grids, context menus) on top of it. Whenever a test closes and reopens the designer, it
 * makes a new ReportDesigner on the same driver. Every test puts its steps in try/finally and
 * reverts the stored report to a named checkpoint in the finally block, so the report is reset
 * whether the assertions pass or throw. The tests depend on fixed stored data: specific reports,
 * flows, checkpoints, folder and report IDs, and the row values they assert.
 */
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Linq;
using SaveDialog = Decisions.UnitTests.Web.PageModels.Dialogs.SaveDialog;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        /// <summary>
        /// Changes the Field of one column inside the filter layer and checks that only the filter
        /// layer's column list changes. The designer's data fields, the preview column names and
        /// the preview values keep their original state, and they still do so after a preview
        /// refresh.
        /// </summary>
        [Test]
        public void EditingColumnFromFilterLayerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the designer directly by folder ID and report ID instead of going through
                // the home page list, then waits for the portal spinner before reading the header.
                var reportDesigner = new PageModels.Designer.ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, "bfb40559-b08c-11ea-abf9-0c9d9266b5e4");
                reportDesigner.WaitForPortalSpinner();
                reportDesigner.Header.AssertEntityName("ReportWithRunTimeFilter", "Fail: Correct report name is not displayed on designer header.");

                try
                {
                    // This array serves as the baseline. It is checked before the filter edit and
                    // again afterwards, to show that the designer's fields and preview columns did
                    // not follow the change made in the filter layer.
                    string[] dataFieldColumns = new[] { "Entity Name", "Entity Type Short Name", "Search Contents" };
                    reportDesigner.AssertAddedDataFields(dataFieldColumns, "Fail: Not getting expected data fields.");
                    reportDesigner.ClickOnFilterAction();

                    // The layer model is built after ClickOnFilterAction, so it wraps the layer
                    // that action has just opened.
                    var gridViewFilterLayer = new GridViewFilterLayer(driver);
                    gridViewFilterLayer.ColumnEditor.AssertHasColumns(dataFieldColumns);

                    gridViewFilterLayer.ColumnEditor.EditColumn("Entity Type Short Name");
                    // The dialog title must be "Edit " followed by the column name passed to
                    // EditColumn, or the model will not match the opened dialog.
                    var propertyGridDialog = new PropertyGridDialog(reportDesigner, "Edit Entity Type Short Name");
                    // Replacing the Field to 'Deleted'
                    var fieldEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Field");
                    fieldEditor.ClickOnDropDownButton();
                    fieldEditor.SelectItem("Deleted");
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), "Fail: 'Edit Entity Type Short Name' dialog does not get closed after clicking on its 'OK' button.");

                    // Inside the filter layer, the edited column now reads "Deleted" in the middle
                    // position, and the other two columns keep their places.
                    gridViewFilterLayer.ColumnEditor.AssertHasColumns(new[] { "Entity Name", "Deleted", "Search Contents" });
                    // The spinner wait after closing the layer lets the designer finish updating
                    // before its fields and preview are read.
                    gridViewFilterLayer.CloseLayer();
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.AssertAddedDataFields(dataFieldColumns, "Fail: Not getting expected data fields when closing the filter layer after changing the field.");
                    reportDesigner.GridView.AssertExpectedColumnNames(dataFieldColumns, "Fail: Not getting expected column names under preview when closing the filter layer after changing the field.");

                    // These are the eleven values expected in the preview column, in row order.
                    // They are entity type names, which shows the preview still reads the original
                    // field and not "Deleted".
                    string[] entityTypeShortNameColumnValues = new[] { "Rule", "Report", "Report", "Flow", "Flow", "Form", "Flow", "Report", "Flow", "Form", "Form" };
                    reportDesigner.GridView.AssertColumnValues("Entity Type Short Name", 1, entityTypeShortNameColumnValues, 
                        "Fail: 'Entity Type Short Name' column does has expected values under preview when closing the filter layer after changing the field.", 5, false);

                    // The values are checked again after a refresh, which shows they are not only
                    // what was left in the preview from before the filter edit.
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.GridView.AssertColumnValues("Entity Type Short Name", 1, entityTypeShortNameColumnValues,
                        "Fail: 'Entity Type Short Name' column does has expected values under preview when closing the filter layer after changing the field and refreshing preview.", 5, false);
                }
                finally
                {
                    // Reverting to this checkpoint undoes the field change, so the stored report
                    // is back in the state this test expects at its start.
                    reportDesigner.RevertToCheckPoint("Checkpoint For Unit Test");
                }
            });
        }

        /// <summary>
        /// Adds a data source and saves a checkpoint. It then checks three routes back to that
        /// checkpoint: reopening without saving, the 'Revert To Version' action, and 'Restore From
        /// Backup' on the History/Documentation page. It also checks that deleting the checkpoint
        /// removes it from that page and from the 'Revert To Version' list.
        /// </summary>
        [Test]
        public void CheckpointTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // A unique name keeps this run's checkpoint apart from any left by other runs. The
                // finally block uses the same name to delete its registration by entity_name.
                string checkpointName = WebTestsHelper.GetUniqueText("CheckPoint");
                var homePage = new HomePage(driver, REPORT_DESIGNER_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("BlankReport"),
                    "Fail: 'BlankReport' report is not present on 'Report Designer' " + "Designer Project".ToLower() + ".");

                homePage.ListPageGridView.ExecuteActionForRow("BlankReport", "Edit Report");
                // No IDs are passed here, so the model attaches to the designer that the 'Edit
                // Report' row action has just opened.
                var reportDesigner = new PageModels.Designer.ReportDesigner(driver);

                try
                {
                    reportDesigner.AddDataSource("Faculty");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"),
                        "Fail: 'Faculty' data source is not added on report designer.");
                    // Only a checkpoint is saved here. The close that follows handles no save
                    // dialog, unlike the later closes, and the reopened designer must still show
                    // Faculty.
                    reportDesigner.SaveCheckpoint(checkpointName);
                    reportDesigner.Header.ClickOnCloseIcon();
                    reportDesigner.WaitUntilDesignerClosed();

                    homePage.WaitUntilSpinnerGone();
                    homePage.ListPageGridView.ExecuteActionForRow("BlankReport", "Edit Report");
                    reportDesigner = new PageModels.Designer.ReportDesigner(driver);
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"),
                        "Fail: 'Faculty' data source is not added on report designer when creating checkpoint and not saving the report.");
                    // Faculty is removed and the report is saved, so the stored report differs
                    // from the checkpoint. The revert that follows then has a visible change to
                    // undo.
                    reportDesigner.RemoveDataSource("Faculty");
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsDataSourceAdded("Faculty", 2),
                        "Fail: 'Faculty' data source doesn't get removed after removing it on report designer.");
                    reportDesigner.Header.ClickOnCloseIcon();
                    new SaveDialog(reportDesigner, "Save Report").Save();
                    reportDesigner.WaitUntilDesignerClosed();

                    // If Faculty shows up again after this revert, the 'Revert To Version' action
                    // has restored the checkpoint's content.
                    WebElementHelper.RevertToVersion(homePage, "BlankReport", checkpointName);
                    homePage.ListPageGridView.ExecuteActionForRow("BlankReport", "Edit Report");
                    reportDesigner = new PageModels.Designer.ReportDesigner(driver);
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"),
                        "Fail: 'Faculty' data source is not added on report designer, Not reverted to checkpoint via 'Revert To Version' Action.");
                    // Faculty is removed and saved again, so the report once more differs from the
                    // checkpoint before 'Restore From Backup' is tested.
                    reportDesigner.RemoveDataSource("Faculty");
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsDataSourceAdded("Faculty", 2),
                        "Fail: 'Faculty' data source doesn't get removed after removing it on report designer.");
                    reportDesigner.Header.ClickOnCloseIcon();
                    new SaveDialog(reportDesigner, "Save Report").Save();
                    reportDesigner.WaitUntilDesignerClosed();

                    // The 'Open/View' sub-action under 'History/Documentation Actions' opens the
                    // report's history in another browser window. SwitchToNextWindow moves the
                    // test to that window until SwitchBack is called further down.
                    homePage.ListPageGridView.ContextClickOnEntity("BlankReport");
                    var contextMenu = new Action.ContextMenu(driver);
                    contextMenu.HoverOnAction("History/Documentation Actions").ClickOnSubAction("Open/View");
                    var newWindowPage = homePage.SwitchToNextWindow();
                    // The component lookup goes through homePage while the driver is on the new
                    // window. The fixed ID selects the viewer part that lists the report's
                    // versions.
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("d03e794b-3537-4176-924d-3d55b47ee59b");
                    // Grid mode is set so that the checkpoint can be found and context-clicked as
                    // a row by its name.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(checkpointName),
                        "Fail: '" + checkpointName + "' created checkpoint is not present on the History/Documentation page.");

                    // A new ContextMenu model is made after each context click, as happens
                    // everywhere else in this test.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(checkpointName);
                    contextMenu = new Action.ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(),
                        "Fail: Action menu is not displayed after context clicking on checkpoint present on the History/Documentation page.");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Restore From Backup"),
                        "Fail: 'Restore From Backup' action is not displayed on the action menu on checkpoint present on the History/Documentation page.");
                    contextMenu.ClickOnAction("Restore From Backup");

                    // The confirmation dialog opens in the history window, so it is built on
                    // newWindowPage and not on homePage.
                    var confirmActionHandler = new ConfirmActionHandler(newWindowPage, "Restore from backup");
                    // The message must match this text exactly, because equality is used here and
                    // not Contains.
                    string expectedMessage = "Are you sure you want to replace the current version with the backed up one?";
                    string actualMessage = confirmActionHandler.GetMessage();
                    FrameworkUnitTestAssertion.Assert(actualMessage == expectedMessage,
                        "Fail: Not getting correct message on the 'Restore from backup' dialog, expected '" + expectedMessage + "' but getting '" + actualMessage + "'.");
                    confirmActionHandler.ClickOnOkButton();
                    newWindowPage.WaitUntilSpinnerGone();

                    // The checkpoint is still listed after the restore, so it can now be deleted
                    // through its own context menu.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(checkpointName);
                    contextMenu = new Action.ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Delete Designer Element [Archive]"),
                        "Fail: 'Delete Designer Element [Archive]' action is not displayed on the action menu on checkpoint present on the History/Documentation page.");
                    contextMenu.ClickOnAction("Delete Designer Element [Archive]");
                    confirmActionHandler = new ConfirmActionHandler(newWindowPage, "Confirm Delete");
                    confirmActionHandler.ClickOnOkButton();
                    newWindowPage.WaitUntilSpinnerGone();
                    // The viewer is refreshed before the absence check, and both the refresh and
                    // the delete are followed by spinner waits. This way the grid is read only
                    // after it reloads.
                    reportViewerPart.ReportViewer.ReportHeader.Refresh();
                    newWindowPage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent(checkpointName, 2),
                        "Fail: '" + checkpointName + "' checkpoint is present on the History/Documentation page after deleting it via 'Delete Designer Element [Archive]' action.");
                    // The history window is closed and the driver is switched back, so the
                    // following home page calls act on the original window.
                    newWindowPage.Close();
                    homePage.SwitchBack();
                    homePage.WaitUntilSpinnerGone();

                    homePage.ListPageGridView.ContextClickOnEntity("BlankReport");
                    contextMenu = new Action.ContextMenu(driver);
                    contextMenu.HoverOnAction("Manage").ClickOnSubAction("Revert To Version");
                    // The deleted checkpoint must not appear as an option in the ListBox. The
                    // dialog is then closed with its cross icon, without choosing anything, so no
                    // revert takes place.
                    var makeSelectionActionHandler = new MakeSelectionActionHandler(homePage, MakeSelectionType.ListBox, "Revert To Version");
                    FrameworkUnitTestAssertion.Assert(!makeSelectionActionHandler.Selector.HasSelectionOption(checkpointName),
                        "Fail: '" + checkpointName + "' deleted checkpoint is present on the 'Revert To Version' dialog.");
                    makeSelectionActionHandler.Close();
                    FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.IsDialogClosed(), "Fail: 'Revert To Version' dialog does not get closed after clicking on cross icon.");
                    homePage.WaitUntilSpinnerGone();

                    // To Verify that report is reverted back to checkpoint as a result of 'Restore From Backup' action when opening
                    // the report designer via its action.
                    homePage.ListPageGridView.ExecuteActionForRow("BlankReport", "Edit Report");
                    // Faculty can only be present here because of the earlier 'Restore From
                    // Backup'. The revert and the restore were each followed by a removal and a
                    // save.
                    reportDesigner = new PageModels.Designer.ReportDesigner(driver);
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"),
                        "Fail: 'Faculty' data source is not added on report designer, Not reverted to checkpoint via 'Restore From Backup' action.");
                }
                finally
                {
                    // Reverting to this fixed checkpoint resets BlankReport for other tests. The
                    // ORM delete then removes every registration whose entity_name equals this
                    // run's checkpoint name, which also covers a run that stopped before the
                    // archive delete step.
                    reportDesigner.RevertToCheckPoint("Don't Delete This Checkpoint");
                    new ORM<ElementRegistration>().Delete(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, checkpointName) });
                }
            });
        }

        /// <summary>
        /// Checks that a flow used as a report data source cannot be deleted, and that it can be
        /// deleted once the report uses a different data source. The finally block reverts the
        /// report and brings back the deleted flow.
        /// </summary>
        [Test]
        public void ReportDataSourceFlowDependencyTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The data source is added under a shorter text, but it is listed, removed and
                // deleted under this full name.
                string flowName = "Faculty_Info Report Data Source Flow(Don't Use)";
                // The flow's registration is fetched before the test deletes the flow. This gives
                // the finally block an object on which to call Undelete.
                var elementRegistration = ((IBaseEntityService<ElementRegistration>)ConfigurationStorageService.Instance).GetByID(UserContextHolder.GetCurrent(), "7db21b98-9dc4-11eb-9c19-0c9d9266b5e4");
                var reportDesigner = new PageModels.Designer.ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                reportDesigner.WaitForPortalSpinner();

                try
                {
                    reportDesigner.AddDataSource("Faculty_Info Report Data Source Flow");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded(flowName),
                        "Fail: '" + flowName + "' data source is not added on report designer.");
                    reportDesigner.AddDataFields(new[] { "First Name" });
                    reportDesigner.AssertAddedDataFields(new[] { "First Name" },
                        "Fail: 'First Name' data field is not added after adding it on report designer.");

                    // The runtime grid names the column "FirstName" without a space. It must list
                    // these six values in this order, and "Martina" appears twice.
                    var runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, "BlankReport");
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("FirstName", 0, new[] { "Martina", "Martina", "Shane", "Smith", "Mike", "Steve" },
                        "Fail: Not getting expected values under 'First Name' column.", 5, true);
                    CloseRunReportDialog(runReportDialog);
                    reportDesigner.Header.Close();
                    reportDesigner.WaitUntilDesignerClosed();

                    // Verifying that entity used in report data source cannot be deleted
                    var homePage = new HomePage(driver);
                    // This first delete attempt happens while BlankReport still uses the flow.
                    // After the confirmation, a 'Warning' dialog is expected instead of a
                    // deletion.
                    homePage.ListPageGridView.ExecuteActionForRow(flowName, "Delete Flow");
                    var confirmActionHandler = new ConfirmActionHandler(homePage, "Confirm Delete");
                    confirmActionHandler.ClickOnOkButton();
                    var errorDialog = new ErrorDialog(homePage, "Warning");
                    string errorMessage = errorDialog.GetErrorMessage();
                    // Only the start of the warning is compared, through Contains, so whatever
                    // text follows "is used by " is not checked.
                    string expectedMessageText = "'" + flowName + "' is used by ";
                    FrameworkUnitTestAssertion.Assert(errorMessage.Contains(expectedMessageText),
                        "Fail: Not getting correct message on the warning dialog after deleting used report data source flow, expected '" + expectedMessageText + "' but getting '" + errorMessage + "'.");
                    errorDialog.ClickOnAction("DISMISS");

                    // Removing used report data source flow from report
                    homePage.WaitUntilSpinnerGone();
                    homePage.ListPageGridView.ExecuteActionForRow("BlankReport", "Edit Report");
                    reportDesigner = new PageModels.Designer.ReportDesigner(driver);
                    // The flow is replaced with 'Faculty Info' and the report is saved. After
                    // this, the flow is no longer referenced by the report.
                    reportDesigner.RemoveDataSource(flowName);
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsDataSourceAdded(flowName, 2),
                        "Fail: '" + flowName + "' data source doesn't get removed after removing it on designer.");
                    reportDesigner.AddDataSource("Faculty Info");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty Info"),
                        "Fail: 'Faculty Info' data source is not added on report designer.");
                    reportDesigner.Header.ClickOnCloseIcon();
                    new SaveDialog(reportDesigner, "Save Report").Save();
                    reportDesigner.WaitUntilDesignerClosed();
              
                    // Verifying report data source flow can be deleted after removing it from report
                    homePage.ListPageGridView.ExecuteActionForRow(flowName, "Delete Flow");
                    confirmActionHandler = new ConfirmActionHandler(homePage, "Confirm Delete");
                    confirmActionHandler.ClickOnOkButton();
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!homePage.ListPageGridView.IsRowPresent(flowName, 2),
                        "Fail: '" + flowName + "' flow is not deleted, after deleting it when its entity data structure is selected as data source.");
                }
                finally
                {
                    // The report is reverted, and Undelete restores the flow's registration that
                    // was deleted above. Without this, later runs would not find the flow.
                    reportDesigner.RevertToCheckPoint("Don't Delete This Checkpoint");
                    elementRegistration.Undelete();
                }
            });
        }

        /// <summary>
        /// This unit tests verifies addition of 'Areas' and 'Columns' chart series when multiple field are available.
        /// </summary>
        [Test]
        public void AddingMultipleSeriesUnderChartsTest()
        {
            // The stored report opened here starts with one series per chart. Its field list
            // offers two aggregate fields, Count(first_name) and Sum(age), which is why each chart
            // can take at most two series.
            WebTestRunner.RunTest(driver =>
            {
                var reportDesigner = new PageModels.Designer.ReportDesigner(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "0f5432f3-8082-11ea-ab4e-0c9d9266b5e4");
                reportDesigner.WaitForPortalSpinner();

                try
                {
                    #region 'Areas' View

                    // Selecting 'Areas' View
                    reportDesigner.SelectView("Areas");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsViewSelected("Areas"), "Fail: 'Areas' view is not selected after selecting it.");
                    reportDesigner.RightSideBar.WaitForLoading();

                    // Verification of initial series added to 'Areas' chart
                    var chartSeriesEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataPath<ChartSeriesEditor>("[Chart Data]");
                    // Series takes a zero-based index, so Series(0) is the first series and
                    // Series(1) is the second.
                    var firstSeries = chartSeriesEditor.Series(0);
                    string itemSelected = firstSeries.Field.Value;
                    FrameworkUnitTestAssertion.Assert(itemSelected == "Count(first_name)", "Fail: 'Count(first_name)' is not selected under fields of first series of Areas chart, getting selected item as '" + itemSelected + "'");
                    // One series gives 4 markers in the preview. After the second series is added,
                    // 8 markers are expected, which is four per series.
                    int markersCount = reportDesigner.AreaChart.TotalIntersectionMarkers;
                    FrameworkUnitTestAssertion.Assert(markersCount == 4, 
                        $"Fail: Not getting expected numbers of intersection markers under preview after adding 'Count(first_name)' series on Areas chart, " +
                        $"expected '4' but getting '{markersCount}'.");

                    // Adding series
                    FrameworkUnitTestAssertion.Assert(chartSeriesEditor.AddSeriesButtonDisplayed(), "Fail: 'Add Series' button is not displayed on the Areas chart when there is more series is available to add.");
                    // The new series takes the field that is not yet used, Sum(age), and the Add
                    // Series button then disappears because both fields are in use.
                    chartSeriesEditor.AddSeries();
                    chartSeriesEditor.WaitUntilSpinnerGone();
                    chartSeriesEditor.AssertSeriesCount(2, "Fail: Not getting expected number of series on the Areas chart after adding a series.");
                    FrameworkUnitTestAssertion.Assert(!chartSeriesEditor.AddSeriesButtonDisplayed(2), "Fail: 'Add Series' button is displayed on the Areas chart when there is no more series is available to add.");
                    var secondSeries = chartSeriesEditor.Series(1);
                    itemSelected = secondSeries.Field.Value;
                    FrameworkUnitTestAssertion.Assert(itemSelected == "Sum(age)", "Fail: 'Sum(age)' is not selected under fields of second series of Areas chart, getting selected item as '" + itemSelected + "'");

                    // Verification of markers count under preview after adding second series.
                    markersCount = reportDesigner.AreaChart.TotalIntersectionMarkers;
                    FrameworkUnitTestAssertion.Assert(markersCount == 8,
                        $"Fail: Not getting expected numbers of intersection markers under preview after adding two series on Areas chart, " +
                        $"expected '8' but getting '{markersCount}'.");

                    #endregion 'Areas' View

                    #region 'Columns' View

                    // Selecting 'Columns' View
                    reportDesigner.SelectView("Columns");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsViewSelected("Columns"), "Fail: 'Columns' view is not selected after selecting it.");
                    reportDesigner.RightSideBar.WaitForLoading();

                    // Verification of initial series added to 'Columns' chart
                    chartSeriesEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataPath<ChartSeriesEditor>("[Chart Data]");
                    chartSeriesEditor.AssertSeriesCount(1, "Fail: Not getting expected number of series on the Columns chart by default.");
                    firstSeries = chartSeriesEditor.Series(0);
                    itemSelected = firstSeries.Field.Value;
                    FrameworkUnitTestAssertion.Assert(itemSelected == "Count(first_name)", "Fail: 'Count(first_name)' is not selected under fields of first series of Columns chart, getting selected item as '" + itemSelected + "'");
                    // Opening the dropdown exposes the field list, which must hold both fields
                    // while only one series exists.
                    firstSeries.Field.ClickOnArrowIcon();
                    int itemCount = firstSeries.Field.ItemCount;
                    FrameworkUnitTestAssertion.Assert(itemCount == 2, 
                        $"Fail: Not getting expected item count under field list of first series of Columns chart, " +
                        $"expected item count as '2' but getting '{itemCount}'.");

                    // Verifying other chart field is automatically shown on chart without closing the field list after selecting a different field on 'Columns'
                    firstSeries.Field.SelectItem("Sum(age)", false);
                    reportDesigner.RightSideBar.WaitForLoading();
                    itemSelected = firstSeries.Field.Value;
                    FrameworkUnitTestAssertion.Assert(itemSelected == "Sum(age)", "Fail: 'Sum(age)' is not selected under fields of second first of Columns chart after selected it from Field list, getting selected item as '" + itemSelected + "'");
                    
                    // Adding series
                    FrameworkUnitTestAssertion.Assert(chartSeriesEditor.AddSeriesButtonDisplayed(), "Fail: 'Add Series' button is not displayed on the Columns chart when there is more series is available to add.");
                    chartSeriesEditor.AddSeries();
                    chartSeriesEditor.WaitUntilSpinnerGone();
                    chartSeriesEditor.AssertSeriesCount(2, "Fail: Not getting expected number of series on the Columns chart after adding a series.");
                    FrameworkUnitTestAssertion.Assert(!chartSeriesEditor.AddSeriesButtonDisplayed(2), "Fail: 'Add Series' button is displayed on the Columns chart when there is no more series is available to add.");
                    secondSeries = chartSeriesEditor.Series(1);
                    itemSelected = secondSeries.Field.Value;
                    FrameworkUnitTestAssertion.Assert(itemSelected == "Count(first_name)", "Fail: 'Count(first_name)' is not selected under fields of second series of Columns chart, getting selected item as '" + itemSelected + "'");
                    // With two fields and the first series set to Sum(age), the second series'
                    // list shows 1 item, the only field the first series does not use.
                    secondSeries.Field.ClickOnArrowIcon();
                    itemCount = secondSeries.Field.ItemCount;
                    FrameworkUnitTestAssertion.Assert(itemCount == 1,
                        $"Fail: Not getting expected item count under field list of second series of Columns chart after adding all available series, " +
                        $"expected item count as '1' but getting '{itemCount}'.");

                    // Verification of column tracker count under preview after adding second series.
                    int totalColumnTrackers = reportDesigner.ColumnsChart.TotalCountOfBarTrackers;
                    FrameworkUnitTestAssertion.Assert(totalColumnTrackers == 8,
                        $"Fail: Not getting expected numbers of column tracker under preview after adding two series on Columns chart, " +
                        $"expected '8' but getting '{totalColumnTrackers}'.");

                    #endregion 'Columns' View

                    // Verifying that multiple chart series shows multiple patterns on run time data panels.
                    reportDesigner.Header.RunReport();
                    reportDesigner.Header.WaitForSaving();
                    var runReportDialog = new RunReportDialog(reportDesigner, "ReportContainingAllChartTypes");
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Charts;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.IsViewLoaded(), "Fail: Created report is not loaded in default Calendar view after running it.");
                    runReportDialog.ReportViewerPart.ChartView.Type = ChartTypes.Areas;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart view is not loaded as default chart view.");
                    // These eight texts match the 8 markers seen in the designer preview and are
                    // read from the run-time Areas chart.
                    runReportDialog.ReportViewerPart.ChartView.Areas.AssertIntersectionMarkerTexts(new[] { "22", "25", "57", "30", "1", "1", "2", "1" },
                        "Not getting expected intersection marker texts on report at run time when areas chart has multiple series.");
                    SelectChartType(runReportDialog, "Columns");
                    // After SelectChartType, the chart type is also set on the model, so the
                    // Columns chart is the one the following checks read.
                    runReportDialog.ReportViewerPart.ChartView.Type = ChartTypes.Columns;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.Columns.IsTypeViewLoaded(), "Fail: Columns Chart is not loaded after selecting 'Columns' from chart type list.");
                    totalColumnTrackers = runReportDialog.ReportViewerPart.ChartView.Columns.TotalCountOfBarTrackers;
                    FrameworkUnitTestAssertion.Assert(totalColumnTrackers == 8,
                        $"Fail: Not getting expected numbers of column tracker at run time when column chart has multiple series, " +
                        $"expected '8' but getting '{totalColumnTrackers}'.");
                    CloseRunReportDialog(runReportDialog);

                    // Closing report designer and opening again for 'Report Designer Edit Report' action to verify that saved report has multiple series.
                    reportDesigner.Header.Close();
                    reportDesigner.WaitUntilDesignerClosed();
                    var homePage = new HomePage(driver);
                    homePage.WaitUntilSpinnerGone();
                    homePage.ListPageGridView.ExecuteActionForRow("ReportContainingAllChartTypes", "Edit Report");
                    reportDesigner = new PageModels.Designer.ReportDesigner(driver);

                    // Verifying 'Areas' chart
                    reportDesigner.SelectView("Areas");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsViewSelected("Areas"), "Fail: 'Areas' view is not selected after selecting it.");
                    reportDesigner.RightSideBar.WaitForLoading();
                    chartSeriesEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataPath<ChartSeriesEditor>("[Chart Data]");
                    chartSeriesEditor.AssertSeriesCount(2, "Fail: Not getting expected number of series on the Areas chart after editing the report.");
                    FrameworkUnitTestAssertion.Assert(!chartSeriesEditor.AddSeriesButtonDisplayed(2), "Fail: 'Add Series' button is displayed on the Areas chart when there is no more series is available to add after editing the report.");

                    // Verifying 'Columns' chart
                    reportDesigner.SelectView("Columns");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsViewSelected("Columns"), "Fail: 'Columns' view is not selected after selecting it.");
                    reportDesigner.RightSideBar.WaitForLoading();
                    chartSeriesEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataPath<ChartSeriesEditor>("[Chart Data]");
                    chartSeriesEditor.AssertSeriesCount(2, "Fail: Not getting expected number of series on the Columns chart after editing the report.");
                    FrameworkUnitTestAssertion.Assert(!chartSeriesEditor.AddSeriesButtonDisplayed(2), "Fail: 'Add Series' button is displayed on the Columns chart when there is no more series is available to add after editing the report.");

                    // Verifying 'Bars' chart
                    reportDesigner.SelectView("Bars");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsViewSelected("Bars"), "Fail: 'Bars' view is not selected after selecting it.");
                    reportDesigner.RightSideBar.WaitForLoading();
                    chartSeriesEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataPath<ChartSeriesEditor>("[Chart Data]");
                    chartSeriesEditor.AssertSeriesCount(1, "Fail: Not getting expected number of series on the Bars chart after editing the report.");
                    FrameworkUnitTestAssertion.Assert(chartSeriesEditor.AddSeriesButtonDisplayed(), "Fail: 'Add Series' button is not displayed on the Bars chart when there is more series is available to add after editing the report.");
                }
                finally
                {
                    // Reverting to this checkpoint removes the added series, so each chart starts
                    // again with one series.
                    reportDesigner.RevertToCheckPoint("ReportContainingAllChartTypes_Checkpoint");
                }
            });
        }
    }
}
