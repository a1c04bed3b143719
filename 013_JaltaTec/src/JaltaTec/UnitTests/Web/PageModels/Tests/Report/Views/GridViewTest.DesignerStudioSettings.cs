/*
 * Drives a browser through report-viewer pages to check that designer studio settings change how
 * the grid view renders: selected-row style, row icon type, row numbering across pages, the Edit
 * Report header action and the add-column link. Every test reads the designer settings for the
 * current user context and keeps the original values. It then repeats one cycle per value: assign
 * the value, call SaveSettings, build a new HomePage on the grid-view folder, look up the report
 * viewer by component id, switch it to Grid mode and inspect it. A finally block writes the
 * captured values back and saves again, even after a failed assertion.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using Welnotec.Components.Page.ReportViewer;
using ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode;
using ReportViewerPart = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {

        /// <summary>
        /// Sets ShowSelectedRowIndicator on once and cycles SelectedRowsStyle through Cell,
        /// NoHighlight, Row and None. In each pass row index 0 is checked straight after load, then
        /// row id "1" is selected and index 1 is checked. This covers both the selection present
        /// when the page opens and one made in the page.
        /// </summary>
        [Test]
        public void SelectedRowStyleSettingOnDesignerStudio()
        {
            // Component id of the report viewer on the page named below; both are used again for
            // the lookup after every reload.
            string componentId = "f82b7275-9285-41a6-96e2-7877b6d98994";
            string pageName = "BasicGridViewTestPage";
            WebTestRunner.RunTest(driver =>
            {
                // Settings object for the current user; this one instance is changed and saved
                // throughout the test, including in the finally block.
                var designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
                // Captured before the try block so the finally block can put back exactly what was
                // there before the test, whatever the passes below changed.
                var currentSelectedRowsStyle = designerSettings.SelectedRowsStyle;
                var currentShowSelectedRowIndicator = designerSettings.ShowSelectedRowIndicator;


                try
                {
                    // The indicator flag stays true for all four style passes; only
                    // SelectedRowsStyle changes between them.
                    designerSettings.ShowSelectedRowIndicator = true;
                    designerSettings.SelectedRowsStyle = Welnotec.Components.Page.ReportViewer.SelectedRowsStyle.Cell;
                    // Saving before constructing HomePage is what lets the page built on the next
                    // line load with the Cell style; built before the save, it would still show
                    // the previous value.
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    // A new HomePage is built for each pass rather than reusing the old one, so
                    // every check runs against a page loaded after the latest save.
                    HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner();
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Waiting for the spinner after the switch to Grid mode lets the grid finish
                    // rendering before IsViewLoaded is checked.
                    reportViewerPart.WaitUntilSpinnerGone();
                    // Stops the pass with a clear message if the grid never loaded, rather than
                    // letting the row checks fail on a missing grid.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");
                    //First Row
                    reportViewerPart.ReportViewer.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.Cell);

                    //Second Row
                    reportViewerPart.ReportViewer.GridView.SelectRowById("1");
                    // After SelectRowById("1") the same style is expected at index 1, so the style
                    // must also hold for a selection made in the page, not only for the one
                    // present on load.
                    reportViewerPart.ReportViewer.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.Cell);

                    // NoHighlight pass: the same save, reload, lookup and Grid-mode sequence as
                    // the Cell pass; only the assigned style and the expected style change.
                    designerSettings.SelectedRowsStyle = Welnotec.Components.Page.ReportViewer.SelectedRowsStyle.NoHighlight;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");
                    //First Row
                    reportViewerPart.ReportViewer.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.NoHighlight);
                    //Second Row
                    reportViewerPart.ReportViewer.GridView.SelectRowById("1");
                    reportViewerPart.ReportViewer.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.NoHighlight);

                     // Row pass, with the same sequence as the passes before it.
                     designerSettings.SelectedRowsStyle = Welnotec.Components.Page.ReportViewer.SelectedRowsStyle.Row;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");
                    //First Row
                    reportViewerPart.ReportViewer.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.Row);
                    //Second Row
                    reportViewerPart.ReportViewer.GridView.SelectRowById("1");
                    reportViewerPart.ReportViewer.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.Row);

                    // None is the last pass; after it the finally block restores the captured
                    // style and indicator flag.
                    designerSettings.SelectedRowsStyle = Welnotec.Components.Page.ReportViewer.SelectedRowsStyle.None;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");
                    //First Row
                    reportViewerPart.ReportViewer.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.None);
                    //Second Row
                    reportViewerPart.ReportViewer.GridView.SelectRowById("1");
                    reportViewerPart.ReportViewer.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.None);

                }
                finally
                {
                    // Restores both captured values even when an assertion above threw, then saves
                    // so the restore is in place for later tests.
                    designerSettings.ShowSelectedRowIndicator = currentShowSelectedRowIndicator;
                    designerSettings.SelectedRowsStyle = currentSelectedRowsStyle;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Cycles GridIconType through Circle, GhostCircle, CloseFilled and None and checks the
        /// icon on row id "3", which the failure messages call the fourth row. CloseFilled is
        /// expected to render as RowIconType.Image rather than an icon type of the same name.
        /// </summary>
        [Test]
        public void GridIconTypeFromDesignerSetting()
        {
            string componentId = "04289818-f314-4cf3-8e59-80125f41fa53";
            string pageName = "StudioSettingsTestPage";
            WebTestRunner.RunTest(driver =>
            {
                var designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
                // Captured before the try block so the finally block can restore it after the four
                // passes.
                var currentGridIconType = designerSettings.GridIconType;

                try
                {
                    designerSettings.GridIconType = Welnotec.Components.Page.ReportViewer.GridIconType.Circle;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Row id "3" must show a Circle icon; an rgba string is passed as the last
                    // argument of CheckIconByIconType.
                    reportViewerPart.ReportViewer.GridView.CheckIconByIconType("3", RowIconType.Circle, "Fail : RVSP : Fourth row does not have Circle icon even when it is set in studio setting.", "rgba(0, 176, 80, 1)");

                    designerSettings.GridIconType = Welnotec.Components.Page.ReportViewer.GridIconType.GhostCircle;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Same check for GhostCircle, with its own rgba string as the last argument.
                    reportViewerPart.ReportViewer.GridView.CheckIconByIconType("3", RowIconType.GhostCircle, "Fail : RVSP : Fourth row does not have Ghost Circle icon even when it is set in studio setting.", "rgba(0, 176, 80, 255)");

                    designerSettings.GridIconType = Welnotec.Components.Page.ReportViewer.GridIconType.CloseFilled;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // CloseFilled is checked as RowIconType.Image, and no rgba string is passed,
                    // so this call relies on an overload or a default for that parameter.
                    reportViewerPart.ReportViewer.GridView.CheckIconByIconType("3", RowIconType.Image, "Fail : RVSP : Fourth row does not have Image icon even when it is set in studio setting.");

                    designerSettings.GridIconType = Welnotec.Components.Page.ReportViewer.GridIconType.None;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // None pass; the setting is saved and the page rebuilt exactly as in the
                    // passes above.
                    reportViewerPart.ReportViewer.GridView.CheckIconByIconType("3", RowIconType.None, "Fail : RVSP : Fourth row does not have Image icon even when it is set in studio setting.", "rgba(0, 176, 80, 1)");
                }
                finally
                {
                    // Puts the captured icon type back and saves, whether or not a check above
                    // failed.
                    designerSettings.GridIconType = currentGridIconType;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Sets two rows per page and checks the row number column on pages 1 and 2 under
        /// Increment, then Reset. With Increment, page 2 continues from page 1: the numbers are (2
        /// - 1) * 2 + 1 = 3 and 4. With Reset, each page starts again at 1 and 2. Going back to
        /// page 1 must show 1 and 2 under both options.
        /// </summary>
        [Test]
        public void RowNumberingOptionTest()
        {
            string componentId = "c60432f2-4414-42dd-a5b2-dd41ae0857ea";
            string pageName = "GridPagingTestPage";
            // First Name values expected on page 1 and page 2 at two rows per page; they confirm
            // the page really changed before the row numbers are compared.
            string[] firstPageFirstNameValues = { "Alice", "Brian" };
            string[] secondPageFirstNameValue = { "Carla", "Derek" };
            // Used only in failure messages; AssertRowNumbers is given just the expected numbers
            // and a message, not a column name.
            string numberColumnName = "No";
            string firstNameColumn = "First Name";

            WebTestRunner.RunTest(driver =>
            {
                var designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
                // Captured before the try block so the finally block can restore the original
                // numbering option.
                var currentRowNumberingOption = designerSettings.ReportRowNumbering;

                try
                {
                    designerSettings.ReportRowNumbering = Welnotec.Components.Page.ReportViewer.ReportRowNumberingOptions.Increment;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);

                    // Here the viewer's spinner is awaited before switching to Grid mode and
                    // setting the page size.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Two rows per page is what every expected value below assumes; another size
                    // changes both the First Name values per page and the Increment numbers on
                    // page 2.
                    reportViewerPart.ReportViewer.RowsPerPage = 2;

                    reportViewerPart.ReportViewer.GridView.AssertRowNumbers(
                        new[] { "1", "2" },
                        "Fail : Row numeration not working on report viewer, column : " + numberColumnName + " values does not match with expected values."
                    );

                    // The pagination bar must be shown before the next steps click its Next and
                    // Previous buttons.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPagingControlsDisplayed(2), "Fail : RVSP : Pagination Bar is not displayed");


                    //Navigate to second page functionality
                    reportViewerPart.ReportViewer.NavigateGridPage(GridNavigation.Next);
                    // Waits for the second page to load before any of its cells are read.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // Carla and Derek on page 2 show that navigation took effect, so a failing
                    // number check below points at numbering rather than paging.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(firstNameColumn, 0, secondPageFirstNameValue, "Fail : " + firstNameColumn + " column values not matching for second page when clicked on the next button of the page bar from the first page", 5);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(2, 5), "Fail : RVSP : Second page does not get active when clicked on the next button of pagination bar");

                    // Increment numbering: page 2 with two rows per page continues after row 2,
                    // giving 3 and 4.
                    string[] expectedRows = new[] { "3", "4" };

                    reportViewerPart.ReportViewer.GridView.AssertRowNumbers(expectedRows, "Fail : Report Row Numbering - 'Continue Numbers on Report' property not working, column : " + numberColumnName + " values does not match with expected values.");

                    //Navigate back to first page functionality
                    reportViewerPart.ReportViewer.NavigateGridPage(GridNavigation.Previous);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    // Alice and Brian must reappear on page 1 before its numbers are compared.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(firstNameColumn, 0, firstPageFirstNameValues, "Fail : " + firstNameColumn + " column values not matching for first page when clicked on the previous button of the page bar from the second page", 5);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(1, 5), "Fail : RVSP : First page on page bar does not get active when navigating back using previous page bar button");
                    // Numbering must return to 1 and 2 on page 1, so the page-2 numbers depend on
                    // the page shown, not on how many times the user navigated.
                    reportViewerPart.ReportViewer.GridView.AssertRowNumbers(
                        new[] { "1", "2" },
                        "Fail: Report Row Numbering - 'Continue Numbers on Report' property not working when navigating back using page bar, column : " + numberColumnName + " values does not match with expected values."
                    );

                    // Reset pass: the page is rebuilt after saving, and RowsPerPage is assigned 2
                    // again on the new viewer object before any numbers are checked.
                    designerSettings.ReportRowNumbering = Welnotec.Components.Page.ReportViewer.ReportRowNumberingOptions.Reset;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.RowsPerPage = 2;

                    reportViewerPart.ReportViewer.GridView.AssertRowNumbers(
                        new[] { "1", "2" },
                        "Fail : Row numeration not working on report viewer, column : " + numberColumnName + " values does not match with expected values."
                    );

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPagingControlsDisplayed(2), "Fail : RVSP : Pagination Bar is not displayed");


                    //Navigate to second page functionality
                    reportViewerPart.ReportViewer.NavigateGridPage(GridNavigation.Next);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // The same First Name check as in the Increment pass, so paging behaves
                    // identically under both options.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(firstNameColumn, 0, secondPageFirstNameValue, "Fail : " + firstNameColumn + " column values not matching for second page when clicked on the next button of the page bar from the first page", 5);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(2, 5), "Fail : RVSP : Second page does not get active when clicked on the next button of pagination bar");

                    // Under Reset page 2 shows 1 and 2 instead of 3 and 4; this is the only
                    // expectation that differs from the Increment pass.
                    reportViewerPart.ReportViewer.GridView.AssertRowNumbers(
                        new[] { "1", "2" },
                        "Fail: Report Row Numbering - 'Reset on Every Page of Report' property not working, column : " + numberColumnName + " values does not match with expected values."
                    );

                    string[] firstPageExpectedRows = new[] { "1", "2" };

                    //Navigate back to first page functionality
                    reportViewerPart.ReportViewer.NavigateGridPage(GridNavigation.Previous);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(firstNameColumn, 0, firstPageFirstNameValues, "Fail : " + firstNameColumn + " column values not matching for first page when clicked on the previous button of the page bar from the second page", 5);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(1, 5), "Fail : RVSP : First page on page bar does not get active when navigating back using previous page bar button");
                    // Page 1 must still show 1 and 2 after returning from page 2 under Reset.
                    reportViewerPart.ReportViewer.GridView.AssertRowNumbers(
                        new[] { "1", "2" },
                        "Fail: Report Row Numbering - 'Reset on Every Page of Report' property not working when navigating back using page bar, column : " + numberColumnName + " values does not match with expected values."
                    );

                }
                finally
                {
                    // Restores the captured numbering option and saves, even if an assertion above
                    // threw.
                    designerSettings.ReportRowNumbering = currentRowNumberingOption;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Sets ShowReportHeaderConfigurationButton to true, then to false. In both states,
        /// clicking the configuration icon must open the header dialog; only the presence of the
        /// EditReport action differs. So the test checks that the setting controls that one action,
        /// not whether the dialog opens.
        /// </summary>
        [Test]
        public void EditReportButtonInHeaderTest()
        {
            string pageName = "RVSP Default Grid Style Page";

            WebTestRunner.RunTest(driver =>
            {
                var designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
                // Captured before the try block so the finally block can restore the original
                // flag.
                var currentShowReportHeaderConfigurationButton = designerSettings.ShowReportHeaderConfigurationButton;

                try
                {
                    designerSettings.ShowReportHeaderConfigurationButton = true;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("ea2e6860-5011-4a8a-987a-a5996658af19");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Report viewer not loaded");
                    // Data must be loaded before the header is opened, so the dialog is inspected
                    // on a report that has finished loading.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");

                    // Validate the on the report header when 'Allow Edit Report Button In Header' is checked on the designer studio settings
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // The dialog is asserted open first, so a missing Edit Report action is
                    // reported separately from a dialog that failed to open.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true), "Fail : Report header dialog is not displayed when clicked on the configuration icon when setting 'Allow Edit Report Button In Header' action as True in the designer studio settings.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.EditReport), "Fail: Edit icon is not displayed on the report header when 'Allow Edit Report Button In Header' is set to true on the designer studio settings");

                    // Validate the on the report header when 'Allow Edit Report Button In Header' is not checked on the designer studio settings
                    designerSettings.ShowReportHeaderConfigurationButton = false;
                    // Saved before the page is rebuilt so the reload sees the false value.
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("8072dfe4-5f54-4f6c-a17a-e4296ee23334");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Report viewer not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // With the flag false the dialog must still open; only the action set inside
                    // it changes.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true), "Fail : Report header dialog is not displayed when clicked on the configuration icon when setting 'Allow Edit Report Button In Header' action as False in the designer studio settings.");
                    // A negated check: it passes only when the EditReport action is absent from
                    // the dialog.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.EditReport), "Fail: Edit icon is displayed on the report header when 'Allow Edit Report Button In Header' is set to false on the designer studio settings");
                }
                finally
                {
                    // Restores the captured flag and saves, even if an assertion above threw.
                    designerSettings.ShowReportHeaderConfigurationButton = currentShowReportHeaderConfigurationButton;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Sets CanAddColumns to true, then to false, and checks for the add-column link in the
        /// grid, expecting it present and then absent. Each pass first runs the same three load
        /// checks as the header test, so a missing link is not confused with a grid that never
        /// loaded.
        /// </summary>
        [Test]
        public void CanAddColumnsTestFromDesignerStudioSettings()
        {
            string pageName = "RVSP Default Grid Style Page";
            WebTestRunner.RunTest(driver =>
            {
                var designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
                // Captured before the try block so the finally block can restore the original
                // value.
                var currentCanAddColumns = designerSettings.CanAddColumns;
                try
                {
                    // Validate page when Can Add Column is true on Studio settings
                    designerSettings.CanAddColumns = true;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("ea2e6860-5011-4a8a-987a-a5996658af19");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Report viewer not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");
                    // The true pass requires the link; HasAddColumnLink is called with 10 here and
                    // again in the false pass below.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasAddColumnLink(10), "Fail: Add column icon is not visible on the column header when 'Can Add Columns' is set to true on the designer studio settings");

                    // Validate page when Can Add Column is false on Studio settings
                    designerSettings.CanAddColumns = false;
                    // Saved before the page is rebuilt so the reload sees CanAddColumns set to
                    // false.
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("8072dfe4-5f54-4f6c-a17a-e4296ee23334");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Report viewer not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");
                    // A negated check: the test passes only if the add-column link is absent once
                    // the setting is false.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.HasAddColumnLink(10), "Fail: Add column icon is visible on the column header when 'Can Add Columns' is set to false on the designer studio settings");
                }
                finally
                {
                    // Restores the captured value and saves, whether or not the checks above
                    // passed.
                    designerSettings.CanAddColumns = currentCanAddColumns;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                }
            });
        }
    }
}
