/*
 * NUnit browser tests that drive the report viewer's Grid mode through Selenium page models. Each
 * test runs inside WebTestRunner.RunTest, which supplies the driver. It opens a portal page with
 * HomePage, using the shared GRID_VIEW_FOLDER_ID and a page name, and looks up ReportViewerPart
 * components by fixed IDs. It then switches them to Grid mode and checks the results with
 * FrameworkUnitTestAssertion. The tests rely on how those pages and viewers are set up on the
 * server: row numbering, grouping, row icons, the group actions button and remembered row
 * selection. Row selection can persist between runs, so the test that changes it puts it back at
 * the end.
 */
using System;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Portal.LeftPanel;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using ReportViewer = JaltaTec.UnitTests.Web.PageModels.Report.Common.ReportViewer;
using GridView = JaltaTec.UnitTests.Web.PageModels.Report.Views.GridView;
using NUnit.Framework;
using System.Text.RegularExpressions;
using System.Drawing;
using JaltaTec.UnitTests;
using OpenQA.Selenium.Support.Extensions;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    public partial class GridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Compares two grid viewers on the same page, one that remembers row selection and one
        /// that does not. Both start on row "0" and both are moved to row "1". After an in-portal
        /// refresh the remembering viewer must still show row "1" and the other must fall back to
        /// row "0". After a full browser refresh only the remembering viewer is checked.
        /// </summary>
        [Test]
        public void RememberRowSelectionTest()
        {
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "PreviewPanelRightSideAndToolTipPage";
            // Both IDs must match components placed on the page named above; GetComponentByID
            // finds the parts by these values.
            string idOfRememberingRV = "ddcd77b4-06c9-4dda-9a3c-a2e0c470c1c9";
            string idOfNotRememberingRV = "47911f2b-149d-4524-b038-a3b053728e1e";

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner();

                // SetMode returns the part, so the lookup, the switch to Grid and the assignment
                // happen in one chain; the spinner wait that follows lets the grid rows render
                // before the first assertion.
                ReportViewerPart reportViewerRemembering = homePage.GetComponentByID<ReportViewerPart>(idOfRememberingRV)
                    .SetMode(ReportViewMode.Grid);
                reportViewerRemembering.ReportViewer.WaitUntilSpinnerGone();

                ReportViewerPart reportViewerNotRemembering = homePage.GetComponentByID<ReportViewerPart>(idOfNotRememberingRV)
                    .SetMode(ReportViewMode.Grid);
                reportViewerNotRemembering.ReportViewer.WaitUntilSpinnerGone();

                // The try/finally makes sure the remembering viewer is reset to row "0" even when
                // an assertion fails. Without it, a saved selection of row "1" would break the
                // default-selection check on the next run.
                try
                {
                    // The same "0" expectation is made of both viewers, because remembering only
                    // shows a difference after a refresh.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerRemembering.ReportViewer.GridView.HasRowSelected("0", 2),
                        "Fail : RVSP : First row has to be selected by default, but here it is not selected");

                    FrameworkUnitTestAssertion.Assert(
                        reportViewerNotRemembering.ReportViewer.GridView.HasRowSelected("0", 2),
                        "Fail : RVSP : First row has to be selected by default, but here it is not selected");

                    // Both viewers get the same click so that any later difference comes only from
                    // the remember setting.
                    reportViewerRemembering.ReportViewer.GridView.SelectRowById("1");
                    reportViewerNotRemembering.ReportViewer.GridView.SelectRowById("1");

                    FrameworkUnitTestAssertion.Assert(
                        reportViewerRemembering.ReportViewer.GridView.HasRowSelected("1", 2),
                        "Fail : RVSP : Second row is not getting selected after clicking on it");

                    FrameworkUnitTestAssertion.Assert(
                        reportViewerNotRemembering.ReportViewer.GridView.HasRowSelected("1", 2),
                        "Fail : RVSP : Second row is not getting selected after clicking on it");

                    // check after refresh functionality of report viewer
                    homePage.TopBar.NavigationBar.RefreshPage();

                    // The parts are looked up again after the refresh because the page is rebuilt,
                    // and the earlier objects may point at elements that no longer exist.
                    reportViewerRemembering = homePage.GetComponentByID<ReportViewerPart>(idOfRememberingRV)
                        .SetMode(ReportViewMode.Grid);
                    reportViewerRemembering.ReportViewer.WaitUntilSpinnerGone();

                    reportViewerNotRemembering = homePage.GetComponentByID<ReportViewerPart>(idOfNotRememberingRV)
                        .SetMode(ReportViewMode.Grid);
                    reportViewerNotRemembering.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(
                        reportViewerRemembering.ReportViewer.GridView.HasRowSelected("1", 2),
                        "Fail : RVSP : Selected second row is not selected after page refresh even when remember row selection is enabled");

                    // Here the expected rows differ: "1" for the remembering viewer and "0" for
                    // the other. This is the core check of the test.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerNotRemembering.ReportViewer.GridView.HasRowSelected("0", 2),
                        "Fail : RVSP : First row has to be selected after page refresh when remember row selection is disabled");

                    // check after browser refresh
                    homePage.RefreshBrowser();
                    // A browser refresh reloads the whole portal, so the same portal spinner wait
                    // as the initial load is needed before any lookup.
                    homePage.WaitForPortalSpinner();

                    // Only the remembering viewer is fetched here, since the non-remembering case
                    // was already covered by the in-portal refresh.
                    reportViewerRemembering = homePage.GetComponentByID<ReportViewerPart>(idOfRememberingRV)
                        .SetMode(ReportViewMode.Grid);
                    reportViewerRemembering.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(
                        reportViewerRemembering.ReportViewer.GridView.HasRowSelected("1", 2),
                        "Fail : RVSP : Selected second row is not selected after browser refresh even when remember row selection is enabled");
                }
                finally
                {
                    // The part is fetched again inside finally because the try block may have left
                    // after a refresh. Selecting row "0" restores the state the first assertion of
                    // this test expects.
                    reportViewerRemembering = homePage.GetComponentByID<ReportViewerPart>(idOfRememberingRV)
                        .SetMode(ReportViewMode.Grid);
                    reportViewerRemembering.ReportViewer.GridView.SelectRowById("0");
                }
            });
        }


        /// <summary>
        /// Checks the 'Show Group Actions Button' setting with two viewers on one page, one with
        /// the setting true and one with it false. Then, on another page, it checks that an open
        /// action menu disappears after moving to a different folder.
        /// </summary>
        [Test]
        public void ShowGroupActionsButtonTest()
        {
            string pageName = "TestShowGroupActionsButton";
            string reportViewerWithGroupActionsAsTrue = "3d640614-54d4-489d-a81c-f77feb02923b";
            string reportViewerWithGroupActionsAsFalse = "6e3306dd-c0bf-4349-8632-0c52220e50bd";
            
            WebTestRunner.RunTest(driver =>
            {
                //Open Test page
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // The TimeSpan argument differs between tests: 5 seconds here, 2 or 20 seconds
                // elsewhere, and the default in other calls.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Get the report viewer part
                ReportViewerPart reportViewerPartShowGroupActionsTrue = homePage.GetComponentByID<ReportViewerPart>(reportViewerWithGroupActionsAsTrue);
                ReportViewerPart reportViewerPartShowGroupActionsFalse = homePage.GetComponentByID<ReportViewerPart>(reportViewerWithGroupActionsAsFalse);

                //Set mode to grid
                reportViewerPartShowGroupActionsTrue.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPartShowGroupActionsFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                //Validate page is loaded
                FrameworkUnitTestAssertion.Assert(reportViewerPartShowGroupActionsTrue.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View when Show Group Actions Button is set to True");
                FrameworkUnitTestAssertion.Assert(reportViewerPartShowGroupActionsFalse.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View when Show Group Actions Button is set to False");

                //Validate multi selection button is being shown
                FrameworkUnitTestAssertion.Assert(reportViewerPartShowGroupActionsTrue.ReportViewer.ReportHeader.HasMultiSelectOption(), $"Fail: Multiple Selection Icon is not displayed when 'Show Group Actions Button' is set to true");

                // Ctrl sequence: select a row, press Ctrl to enter multi-select, and tick rows 0
                // and 1. One ticked row should bring up the ContextMenu action list. Two ticked
                // rows should bring up the GroupActions menu.
                reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.SelectRowById("1");
                reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.EnableMutiSelectModeByKeys(Keys.LeftControl);
                FrameworkUnitTestAssertion.Assert(reportViewerPartShowGroupActionsTrue.ReportViewer.ReportHeader.IsMultiSelectModeEnabled, $"Fail: MultiSelect mode does not enabled on grid View by Ctrl key when Show Group Actions Button is set to True.");
                reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(0);
                FrameworkUnitTestAssertion.Assert(reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.HasRowSelectIconChecked(0, true, 2), $"Fail: First row is not checked after clicking on it when multi-selection is enabled by ctrl key");
                // ContextMenu and GroupActions are built fresh from the driver just before their
                // visibility check, with a 5-second wait.
                ContextMenu actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),"Action list menu does not visible after selecting first row, when multi-selection mode was activated by ctrl key");
                reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.HasRowSelectIconChecked(1, true, 2), $"Fail: Second row is not checked after clicking on it when multi-selection is enabled by ctrl key");
                GroupActions groupActions = new GroupActions(driver);
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(5), "Group action menu is not visible after selecting multiple row when multi-selection mode was activated by ctrl key");
                // Switching back to single-select is confirmed by the select-all icon
                // disappearing. This also resets the grid for the Shift sequence that follows.
                reportViewerPartShowGroupActionsTrue.ReportViewer.ReportHeader.EnableSingleSelectMode();
                FrameworkUnitTestAssertion.Assert(!reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.HasSelectAllIconVisible(), "Multi-Selection does not get disabled after clicking on Single Select mode icon");


                // Repeats the Ctrl sequence with Shift, this time starting from row "0".
                reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.SelectRowById("0");
                reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.EnableMutiSelectModeByKeys(Keys.LeftShift);
                FrameworkUnitTestAssertion.Assert(reportViewerPartShowGroupActionsTrue.ReportViewer.ReportHeader.IsMultiSelectModeEnabled, $"Fail: MultiSelect mode does not enabled on grid View by Shift key when Show Group Actions Button is set to True.");
                reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(0);
                FrameworkUnitTestAssertion.Assert(reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.HasRowSelectIconChecked(0, true, 2), $"Fail: First row is not checked after clicking on it when multi-selection is enabled by shift key");
                // A new ContextMenu object is made rather than reusing the one from the Ctrl
                // sequence.
                actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),"Action list menu does not visible after selecting first row, when multi-selection mode was activated by shift key");
                reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.HasRowSelectIconChecked(1, true, 2), $"Fail: Second row is not checked after clicking on it when multi-selection is enabled by shift key");
                groupActions = new GroupActions(driver);
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(5), "Group action menu is not visible after selecting multiple row when multi-selection mode was activated by shift key");
                reportViewerPartShowGroupActionsTrue.ReportViewer.ReportHeader.EnableSingleSelectMode();
                FrameworkUnitTestAssertion.Assert(!reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.HasSelectAllIconVisible(), "Multi-Selection does not get disabled after clicking on Single Select mode icon");

                // Ctrl+A via SelectAllByKeyCombo is only checked for turning multi-select on; the
                // grid is not switched back to single-select afterwards.
                reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.SelectRowById("1");
                reportViewerPartShowGroupActionsTrue.ReportViewer.GridView.SelectAllByKeyCombo();
                FrameworkUnitTestAssertion.Assert(reportViewerPartShowGroupActionsTrue.ReportViewer.ReportHeader.IsMultiSelectModeEnabled, $"Fail: MultiSelect mode does not enabled on grid View by 'Ctrl + A' key when Show Group Actions Button is set to True..");

                //Validate multi selection is not enabled when Show Group Actions Button is false
                FrameworkUnitTestAssertion.Assert(!reportViewerPartShowGroupActionsFalse.ReportViewer.ReportHeader.HasMultiSelectOption(), $"Fail: Multiple Selection Icon is displayed when 'Show Group Actions Button' is set to False");
                reportViewerPartShowGroupActionsFalse.ReportViewer.GridView.SelectRowById("0");
                reportViewerPartShowGroupActionsFalse.ReportViewer.GridView.EnableMutiSelectModeByKeys(Keys.LeftControl);
                FrameworkUnitTestAssertion.Assert(!reportViewerPartShowGroupActionsFalse.ReportViewer.ReportHeader.HasMultiSelectOption(), $"Fail: MultiSelect mode gets enabled on grid View by Ctrl key when Show Group Actions Button is set to False.");
                reportViewerPartShowGroupActionsFalse.ReportViewer.GridView.SelectRowById("0");
                reportViewerPartShowGroupActionsFalse.ReportViewer.GridView.EnableMutiSelectModeByKeys(Keys.LeftShift);
                FrameworkUnitTestAssertion.Assert(!reportViewerPartShowGroupActionsFalse.ReportViewer.ReportHeader.HasMultiSelectOption(), $"Fail: MultiSelect mode gets enabled on grid View by Shift key when Show Group Actions Button is set to False.");
                reportViewerPartShowGroupActionsFalse.ReportViewer.GridView.SelectRowById("0");
                // Keys.LeftControl is a Selenium key string, so adding "a" sends Ctrl+A through
                // the same method used for the single-key cases.
                reportViewerPartShowGroupActionsFalse.ReportViewer.GridView.EnableMutiSelectModeByKeys(Keys.LeftControl + "a");
                FrameworkUnitTestAssertion.Assert(!reportViewerPartShowGroupActionsFalse.ReportViewer.ReportHeader.HasMultiSelectOption(), $"Fail: MultiSelect mode gets enabled on grid View by 'Ctrl + A' key when Show Group Actions Button is set to False.");


                // Test navigation hides actionMenu that was opened
                homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "Folder View");
                homePage.WaitForPortalSpinner();
                //Get the report viewer part
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                //Set mode to grid
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.WaitUntilSpinnerGone();
                //Validate page is loaded
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'Folder View' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                reportViewerPart.ReportViewer.GridView.SelectRowById("0");
                // Selecting a row opens a ReportSlider, which has to be closed before the
                // multi-select checks can go on. AssertSliderClosed gets null and 5 as its
                // arguments.
                reportViewerPart.ReportViewer.GridView.EnableMutiSelectModeByKeys(Keys.LeftShift);

                ReportSlider reportSlider = new ReportSlider(homePage);
                reportSlider.AssertSliderDisplayed(true, "Slider is not displayed after clicking on the entity.");
                reportSlider.CloseSlider().AssertSliderClosed(null, 5);

                // Multi-select is only asserted after the slider is closed, because the Shift key
                // was pressed while the slider was opening.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsMultiSelectModeEnabled, $"Fail: MultiSelect mode does not enabled on grid View by Shift key when Show Group Actions Button is set to True.");
                reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(0);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(0, true, 2), $"Fail: First row is not checked after clicking on it when multi-selection is enabled by Shift key");
                actionMenu = new ContextMenu(driver);
                // This visibility check waits 60 seconds instead of the 5 used in the first phase.
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(60), "Action list menu does not visible after selecting first row, when multi-selection mode was activated by Shift key");

                // The folder tree must show "Grid View" as selected before another folder is
                // clicked. The click is the navigation whose effect on the open action menu is
                // tested.
                FolderTree folderTree = homePage.LeftPanel.FolderTree;
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected("Grid View", 5), "Fail: 'Grid View' is not selected in the folder tree when navigating done to the folder via URL.");
                folderTree.Click("ColumnFilterAsRuntimeFilter");
                homePage.WaitForPortalSpinner();
                //Get the report viewer part
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                //Set mode to grid
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                
                reportViewerPart.WaitUntilSpinnerGone();
                //Validate page is loaded
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'List' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // The same actionMenu object created before navigation is reused, and it must
                // report not displayed within 5.
                FrameworkUnitTestAssertion.Assert(actionMenu.IsActionMenuNotDisplayed(5), "Fail: Action menu is displayed even after navigation done to another folder.");
            });
        }

        /// <summary>
        /// Checks a viewer that has row numbering turned on: the numbering column must be present
        /// and must hold the numbers 1 to 5.
        /// </summary>
        [Test]
        public void DefaultGridTypeReportTest()
        {
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "ColumnPropertyEditPage";
                
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                // VerifyNumberingColumn
                ReportViewerPart defaultGridReportViewer = homePage.GetComponentByID<ReportViewerPart>("76877560-f93a-4b22-ac8a-b260e287e131");
                defaultGridReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(defaultGridReportViewer.ReportViewer.GridView.HasNumberingColumn(),
                    "Fail : RVSP : Row numbering is not visible on report viewer even when Show Row Numbering setting is enabled on Designer Settings.");

                //Verify Row Number Column
                string columnName = "No";
                // These five values assume the viewer's data shows at least five rows, numbered
                // from 1.
                string[] expectedColumnValues = new string[] { "1", "2", "3", "4", "5" };
                defaultGridReportViewer.ReportViewer.GridView.AssertRowNumbers(expectedColumnValues, 
                    $"Fail : RVSP : Row numeration not working on report viewer, column : {columnName} values does not match with expected values.");

            });

        }

        /// <summary>
        /// Checks a viewer with row numbering and grouping turned off and the row icon set to
        /// Image. There must be no numbering column and no grouping section, and row "2" must show
        /// an Image icon.
        /// </summary>
        [Test]
        public void ExpandedGridTypeReportTest()
        {
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "ColorAndImageFlowTestPage";
            
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, folderID, pageName);
                // This page gets the longest portal spinner wait of the tests here, 20 seconds.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(20));

                // VerifyNumberingColumn
                ReportViewerPart expandedGridReportViewer = homePage.GetComponentByID<ReportViewerPart>("c63b98eb-e32d-457a-bb44-e56e7a2d5302");
                expandedGridReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(!expandedGridReportViewer.ReportViewer.GridView.HasNumberingColumn(),
                    "Fail : RVSP : Row numbering is visible on report viewer even when Show Row Numbering setting is disabled on Report Settings.");

                // verify Grouping Section Disabled
                FrameworkUnitTestAssertion.Assert(!expandedGridReportViewer.ReportViewer.GridView.HasGroupingEnabled(), 
                    "Fail: Grouping option is disabled but grouping section is still shown on grid filter layer");
                
                // CheckIconByIconType takes the row ID, the expected icon type and a failure
                // message; the trailing "" and 0 are passed through unchanged.
                expandedGridReportViewer.ReportViewer.GridView.CheckIconByIconType("2", RowIconType.Image,
                    $"Fail : RVSP : In Report Settings- Row Icon set to Image, still row with ID 2 does not have Image icon style.", "", 0);
            });
        }

        /// <summary>
        /// Runs the same checks for missing numbering and grouping against a viewer on a different
        /// page. There is no row-icon check here.
        /// </summary>
        [Test]
        public void ExpandedGridOnRVSPTest()
        {
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "ExpandedGridStretchModPage";
            
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                // VerifyNumberingColumn
                ReportViewerPart expandedGridOnRVSP = homePage.GetComponentByID<ReportViewerPart>("7be8f9c6-7977-458c-b63c-98f9e3280811");
                expandedGridOnRVSP.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(!expandedGridOnRVSP.ReportViewer.GridView.HasNumberingColumn(),
                    "Fail : RVSP : Row Numbering disabled for report viewer, still column with row numbers found on report viewer.");

                // verify Grouping Section Disabled
                FrameworkUnitTestAssertion.Assert(!expandedGridOnRVSP.ReportViewer.GridView.HasGroupingEnabled(),
                    "Fail: Grouping option is disabled but grouping section is still shown on grid filter layer");

            });
        }
    }
}
