/*
 * Selenium UI tests for the report viewer's grid view. The main test changes one column's width at
 * runtime in three ways: through the filter layer, through the column's Width property editor, and
 * by dragging the column grip. It checks that the width survives navigating away and back, and a
 * browser refresh, and that the filter layer's Reset restores the original width. The test and its
 * helper share the driver, and they pass `homePage` and `reportViewerPart` by ref, so the helper
 * can replace them with fresh page objects. A second helper cycles the grid's left and right
 * row-click actions through the designer settings and restores the original settings afterwards.
 */
#region

using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using Welnotec.Components.Page.ReportViewer;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode;
using ReportViewerPart = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart;

#endregion // Imports

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views {
public partial class GridViewTest : BaseUnitTest
{

  /// <summary>
  /// Each expected width below comes from the previous step: filter-layer resizes set absolute
  /// widths (50, 300, 200), the Width editor sets 55, and grip drags add to the current width. The
  /// outer finally always releases the browser, and the inner finally resets the report header
  /// state even when an assertion throws.
  /// </summary>
  [Test]
  public void ColumnResizingAtRuntime_1()
  {
    OpenQA.Selenium.Remote.RemoteWebDriver driver;
    driver = GetDefaultWebDriver();
    string folderID = NEW_GRID_VIEW_FOLDER_ID;
    string pageName = "GridView With Column Resizing";
    // This GUID identifies the report viewer part on the page; the same value is hardcoded in
    // ResetOneColumnAfterAnotherExistingColumnIsResized, so both must change together.
    string componentId = "dc67484c-71c2-4c3c-bb9c-aa2d83f2f9e5";
    HomePage homePage = null;
    ReportViewerPart reportViewerPart = null;
    try {
      // Building a HomePage loads the page in the shared driver; the helper and the cleanup
      // rebuild it the same way to reopen pages.
      homePage = new HomePage(driver, folderID, pageName);
      homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
      reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
      // Grid mode must be set and its spinner gone before the loaded checks below, which inspect
      // the grid view.
      reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
      reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

      FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "ColumnResizingAtRuntime Page not loaded");//$NON-NLS-1$//$NON-NLS-2$
      FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");//$NON-NLS-1$//$NON-NLS-2$

      #region Prepration

      // Initialize Variables
      string columnName = "Last Name";
      // GridView calls take both the column name and this index, while filter-layer calls take the
      // name only.
      int columnIndex = 1;
      // Assigned before any resize so the final Reset can be checked against the untouched width.
      int originalColWidth;

      #endregion // Prepration

      try {
        #region Resize column

        // Read first, while the column still has its stored layout width.
        originalColWidth =
        reportViewerPart.ReportViewer.GridView.GetColumnWidth(columnName, columnIndex);

        // Resize the active column
        reportViewerPart.ReportViewer.ReportHeader
                                     .ClickOnGridFilter()
                                     .ResizeColumn(columnName, 50);

        // Assert the resize column is persisting the filter layer setting.
        reportViewerPart.ReportViewer.GridView.AssertColumnWidth(columnName, columnIndex, 50);

        #endregion // Resize column

        #region Assert filter layer, perisisting the column width

        // ClickOnGridFilter opens the filter layer and returns its page object, which is reused
        // below for the edit, the Apply and the visibility checks.
        GridViewFilterLayer gridViewFilterLayer =
        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();

        FrameworkUnitTestAssertion.Assert(
          gridViewFilterLayer.IsFilterLayerDisplayed(10),
          "Fail: Filter layer is not displayed when clicked on the filter icon.");

        // Opens the column's property dialog, whose title is "Edit " followed by the column name;
        // the PropertyGridDialog below locates it by that title.
        gridViewFilterLayer.ClickOnEditColumn(columnName);

        PropertyGridDialog prop = new PropertyGridDialog(homePage, $"Edit {columnName}", true, true);
        prop.IsColumnPropertyEditorDialog = true;

        // The Width editor is found by its data label, not by its position in the grid.
        DigitsEditor digitsEditor = prop.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Width");

        // update the column width from 50 to 55
        digitsEditor.Clear();
        // The editor is cleared first so the new value replaces the current 50 instead of being
        // appended to it; tabbing out then moves focus off the field before submitting.
        digitsEditor.ValueAsInt = 55;
        digitsEditor.Tabout();

        // Saving closes the dialog but leaves the filter layer open, so the change only reaches
        // the grid after Apply.
        prop.SubmitValueOnPropertyGrid();

        FrameworkUnitTestAssertion.Assert(
          prop.IsDialogClosed(),
          $"Fail: 'Edit {columnName}' dialog does nor gets closed after clicking on the Save button.");


        // Apply closes the layer; the following assertion expects it to be gone within 10 seconds.
        gridViewFilterLayer.Apply();

        FrameworkUnitTestAssertion.Assert(
          !gridViewFilterLayer.IsFilterLayerDisplayed(10),
          "Fail: Filter layer is not displayed when clicked on the Apply.");

        // The grid reloads after Apply, so the width is read only once the spinner is gone.
        reportViewerPart.WaitUntilSpinnerGone();

        reportViewerPart.ReportViewer.GridView.AssertColumnWidth(columnName, columnIndex, 55);

        // Resize the active column with filter layer
        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                                                          .ResizeColumn(columnName, 300);

        // Resizing through the filter layer sets an absolute width, so 300 is expected rather than
        // 55 + 300.
        reportViewerPart.ReportViewer.GridView.AssertColumnWidth(columnName, columnIndex, 300);

        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                                                          .ResizeColumn(columnName, 200);

        // The second absolute resize replaces 300 with 200 and does not add to it.
        reportViewerPart.ReportViewer.GridView.AssertColumnWidth(columnName, columnIndex, 200);

        // Visits another page and comes back, replacing homePage and reportViewerPart; the 200
        // width must still be there afterwards.
        ResetOneColumnAfterAnotherExistingColumnIsResized(ref homePage, driver, ref reportViewerPart);

        // verify that the resized column after resetting still exist
        reportViewerPart.ReportViewer.GridView.AssertColumnWidth(columnName, columnIndex, 200);

        #endregion // Assert filter layer, perisisting the column width

        #region Resize column using column grip

        // Resize with positive 75
        reportViewerPart.ReportViewer.GridView.ResizeColumn(columnName, columnIndex, 75);

        // A grip drag is relative: 200 + 75 = 275.
        reportViewerPart.ReportViewer.GridView.AssertColumnWidth(columnName, columnIndex, 275);

        // The filter layer must report the same 275 that the grid shows.
        reportViewerPart.ReportViewer.ReportHeader
                                     .ClickOnGridFilter()
                                     .AssertColumnCurrentSetSize(columnName, 275, true);

        // Resize with Negative 110
        reportViewerPart.ReportViewer.GridView.ResizeColumn(columnName, columnIndex, -110);

        // A negative drag shrinks the column: 275 − 110 = 165.
        reportViewerPart.ReportViewer.GridView.AssertColumnWidth(columnName, columnIndex, 165);

        reportViewerPart.ReportViewer.ReportHeader
                                     .ClickOnGridFilter()
                                     .AssertColumnCurrentSetSize(columnName, 165, true);

        // Second round trip, now checking the width set by dragging instead of the filter layer.
        ResetOneColumnAfterAnotherExistingColumnIsResized(ref homePage, driver, ref reportViewerPart);

        // verify that the resized column after resetting still exist
        reportViewerPart.ReportViewer.GridView.AssertColumnWidth(columnName, columnIndex, 165);

        reportViewerPart.ReportViewer.ReportHeader
                                     .ClickOnGridFilter()
                                     .AssertColumnCurrentSetSize(columnName, 165, true);

        #endregion // Resize column using column grip

        #region Existing active changes needs to be persisted after refreshing the browser

        // After a refresh the earlier page objects refer to the old page, so the component is
        // fetched again and Grid mode is set again before reading the width.
        homePage.TopBar.NavigationBar.RefreshPage();

        homePage.WaitUntilSpinnerGone();

        reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
        reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

        reportViewerPart.ReportViewer.GridView.AssertColumnWidth(columnName, columnIndex, 165);

        #endregion // Existing active changes needs to be persisted after refreshing the browser

        #region Reset the resized column

        // The component is fetched again and the page checked as loaded before Reset, so the reset
        // acts on the current page objects.
        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

        // Verify that as resetting the active scenario all the selected persisted columns should get removed
        reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
        reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");

        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

        // Reset on the filter layer discards the persisted widths, so the column must return to
        // originalColWidth captured at the start.
        reportViewerPart.ReportViewer.ReportHeader
                                     .ClickOnGridFilter()
                                     .Reset();

        reportViewerPart.ReportViewer.GridView
                                     .AssertColumnWidth(columnName, columnIndex, originalColWidth);

        #endregion // Reset the resized column
      }
      finally {
        #region Cleanup !!!

        // Cleanup reopens the page with a longer, 10 second spinner wait and resets the report
        // header, so the next test starts from the default layout whatever failed above.
        homePage = new HomePage(driver, folderID, pageName);
        homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
        reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
        reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
        reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();

        #endregion // Cleanup !!!
      }
    }
    finally {
      // Close shuts the browser window; Dispose then ends the driver session.
      driver.Close();
      driver.Dispose();
    }
  }

  /// <summary>
  /// Last Changes not gets overriden/affect !
  /// </summary>
  private void ResetOneColumnAfterAnotherExistingColumnIsResized(ref HomePage homePageArg, RemoteWebDriver driver, ref ReportViewerPart reportViewer)
  {
    // Opens the "List" page and shows its own report viewer in grid mode, so the resizing page is
    // really left and later reloaded.
    homePageArg = new HomePage(driver, NEW_GRID_VIEW_FOLDER_ID, "List");
    homePageArg.WaitForPortalSpinner();
    ReportViewerPart reportView1 = homePageArg.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
    reportView1 = reportView1.SetMode(ReportViewMode.Grid);
    reportView1.ReportViewer.WaitUntilSpinnerGone();

    // The page name and component id repeat the test's values; the ref parameters receive the new
    // objects so the caller's later assertions use the reloaded page.
    homePageArg = new HomePage(driver, NEW_GRID_VIEW_FOLDER_ID, "GridView With Column Resizing");
    homePageArg.WaitForPortalSpinner();
    reportViewer = homePageArg.GetComponentByID<ReportViewerPart>("dc67484c-71c2-4c3c-bb9c-aa2d83f2f9e5");
    reportViewer = reportViewer.SetMode(ReportViewMode.Grid);
    reportViewer.ReportViewer.WaitUntilSpinnerGone();

    // Only confirms the grid loaded; column widths are left for the caller to assert.
    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
  }

  /// <summary>
  /// Runs four pairs of left and right row-click settings. Each pair is saved, the report is
  /// reopened, rows "3" and "1" are clicked, and the check looks for the action context menu, the
  /// navigation-in-layer dialog or the report slider. The original pair is restored in finally.
  /// </summary>
  private void AssertGridRowClickActionTypes(RemoteWebDriver driver, string pageName)
  {
    // One settings object for the current user is changed in place and persisted through
    // ModuleSettingsAccessor after each change.
    DesignerSettings designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
    GridRowClickActionType originalLeftClickAction = designerSettings.RowLeftClickActionType;
    GridRowClickActionType originalRightClickAction = designerSettings.RowRightClickActionType;
    try {
      HomePage homePage = null;
      ReportViewerPart reportViewer = null;

      // This local function writes into the captured homePage and reportViewer, so after each
      // settings change every scenario works with freshly loaded page objects.
      void OpenReport()
      {
        homePage = new HomePage(driver, NEW_GRID_VIEW_FOLDER_ID, pageName);
        homePage.WaitForPortalSpinner();
        reportViewer = homePage.GetComponentByID<ReportViewerPart>("d7e9b92f-b6b9-4e72-a383-4705c3935183").SetMode(ReportViewMode.Grid);
        reportViewer.ReportViewer.WaitUntilSpinnerGone();
      }

      #region Left click shows actions, right click navigates in layer

      designerSettings.RowLeftClickActionType = GridRowClickActionType.ShowActions;
      designerSettings.RowRightClickActionType = GridRowClickActionType.NavigateInLayer;
      // Settings are saved before OpenReport so the reloaded report picks up the new click
      // behaviour.
      ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

      OpenReport();
      reportViewer.ReportViewer.WaitUntilSpinnerGone();

      // SelectRowById acts as the left click, and ContextClickOnRow as the right click.
      reportViewer.ReportViewer.GridView.SelectRowById("3");
      ContextMenu contextMenu = new ContextMenu(driver);
      FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(2), "Fail: After left-click on row, Action context menu is not opened");

      reportViewer.ReportViewer.GridView.ContextClickOnRow("1");
      FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsNavigationInLayerDialogDisplayed(5), "Fail: After clicking on row, NavigationInLayerDialog should open but dialog is not open");
      // The layer's spinner must finish before the close button is used; the dialog must then be
      // gone within 5 seconds.
      reportViewer.ReportViewer.GridView.WaitForNavigationLayerSpinner();
      reportViewer.ReportViewer.GridView.NavigationInLayerDialogCloseButton();
      FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.GridView.IsNavigationInLayerDialogDisplayed(5), "Fail: After clicking on close button, NavigationInLayerDialog should be close but dialog is open");

      #endregion // Left click shows actions, right click navigates in layer

      #region Left click navigates in layer, right click shows actions

      designerSettings.RowLeftClickActionType = GridRowClickActionType.NavigateInLayer;
      designerSettings.RowRightClickActionType = GridRowClickActionType.ShowActions;
      ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

      OpenReport();

      reportViewer.ReportViewer.GridView.ContextClickOnRow("3");
      contextMenu = new ContextMenu(driver);
      FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(2), "Fail: After right-click on row, Action context menu is not opened");

      reportViewer.ReportViewer.GridView.SelectRowById("1");
      FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsNavigationInLayerDialogDisplayed(5), "Fail: After clicking on row, NavigationInLayerDialog should open but dialog is not open");
      reportViewer.ReportViewer.GridView.WaitForNavigationLayerSpinner();
      reportViewer.ReportViewer.GridView.NavigationInLayerDialogCloseButton();
      FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.GridView.IsNavigationInLayerDialogDisplayed(5), "Fail: After clicking on close button, NavigationInLayerDialog should be close but dialog is open");

      #endregion // Left click navigates in layer, right click shows actions

      #region Left click opens slider, right click does nothing

      designerSettings.RowLeftClickActionType = GridRowClickActionType.OpenSlider;
      designerSettings.RowRightClickActionType = GridRowClickActionType.NoAction;
      ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

      OpenReport();

      reportViewer.ReportViewer.GridView.SelectRowById("3");
      ReportSlider reportSlider = new ReportSlider(homePage);
      reportSlider.AssertSliderDisplayed(true, null);
      // Row "3" opens the slider for the report titled "Setting Set 04"; the same title is
      // expected when a right click opens it.
      reportSlider.EntityDetails.AssertEntityTitle("Report: Setting Set 04");
      reportSlider.CloseSlider().AssertSliderClosed(null, 5);

      reportViewer.ReportViewer.GridView.ContextClickOnRow("3");
      // A new slider object is created after closing, so the negative check reads the current page
      // state.
      reportSlider = new ReportSlider(homePage);
      // With NoAction, a right-click must open neither the slider nor the action menu. Both are
      // checked.
      reportSlider.AssertSliderDisplayed(false, null);
      contextMenu = new ContextMenu(driver);
      FrameworkUnitTestAssertion.Assert(!contextMenu.IsVisibleWithWait(2), "Fail: After right-click on row, Action context menu is not expected to be opened");

      #endregion // Left click opens slider, right click does nothing

      #region Left click does nothing, right click opens slider

      designerSettings.RowLeftClickActionType = GridRowClickActionType.NoAction;
      designerSettings.RowRightClickActionType = GridRowClickActionType.OpenSlider;
      ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

      OpenReport();

      reportViewer.ReportViewer.GridView.ContextClickOnRow("3");
      reportSlider = new ReportSlider(homePage);
      reportSlider.AssertSliderDisplayed(true, null);
      reportSlider.EntityDetails.AssertEntityTitle("Report: Setting Set 04");
      reportSlider.CloseSlider().AssertSliderClosed(null, 5);

      reportViewer.ReportViewer.GridView.SelectRowById("3");
      reportSlider = new ReportSlider(homePage);
      // Mirror of the block above: a left-click with NoAction must open nothing.
      reportSlider.AssertSliderDisplayed(false, null);
      contextMenu = new ContextMenu(driver);
      FrameworkUnitTestAssertion.Assert(!contextMenu.IsVisibleWithWait(2), "Fail: After left-click on row, Action context menu is not expected to be opened");

      #endregion // Left click does nothing, right click opens slider
    }
    finally {
      // The saved originals are written back and persisted even if an assertion fails, so later
      // tests keep the original click behaviour.
      designerSettings.RowLeftClickActionType = originalLeftClickAction;
      designerSettings.RowRightClickActionType = originalRightClickAction;
      ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
    }
  }
}
}
