/*
 * Two browser tests in one partial test fixture check that saved portal settings change what the
 * web portal shows. Each test first reads PortalSettings and copies the values it will restore. It
 * then runs its steps inside WebTestRunner.RunTest with a browser driver, and a finally block
 * writes those copies back and saves, whether or not an assertion throws. The number format test
 * changes settings in code through ModuleSettingsAccessor, then reopens pages to check a flow form
 * number box and report grid columns. The side bar test changes settings through the portal's own
 * Edit Portal Settings dialog and checks the left panel in the studio view and the user portal
 * view after each save.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Portal
{
    [TestFixture]
    public partial class PortalSettingTest : BaseUnitTest
    {
        /// <summary>
        /// Checks three states in order: default settings, then a user defined number format with
        /// ";" as group separator and six decimals, then the same format with de-DE as default
        /// culture. In each state it checks a run flow number box and report grid columns.
        /// </summary>
        [Test]
        public void NumberFormatAndDefaultCulture()
        {
            //Get original values
            PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // Captured before any change so the finally block can write these values back.
            NumberFormatSource originalNumberSource = settings.NumberFormatSource;
            string originalCulture = settings.InstanceDefaultCulture;

            // The try/finally sits inside the lambda, so the restore runs in the same RunTest call
            // as the browser steps that changed the settings.
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    #region Setting Number Format & Default culture to Default (using form)

                    RunFlowPage page = new RunFlowPage(driver, "0b93acc3-9c49-11e7-b72d-9cb6d0e06c46"); //NumberFormatAndDefaultCultureRunFlow
                    // The spinner wait comes before the component lookup on the run flow page.
                    page.WaitForPortalSpinner();

                    SilverNumberBox inputNumberBox =
                        page.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                    FrameworkUnitTestAssertion.Assert(inputNumberBox.IsLoaded,"Fail: Number box control is not loaded on the form.");

                    // Under default settings the empty box shows two decimals with "." as the
                    // decimal mark.
                    inputNumberBox.AssertUntilTextMatch("0.00","Fail: Not getting correct value on number box when 'Default Culture' and 'Number Format' setting is set to default");
                    inputNumberBox.ValueAsDecimal = 12345.6789M;
                    // Tabbing out comes before the check of the formatted text. For example,
                    // 12345.6789 rounded to two decimals with "," grouping reads "12,345.68".
                    inputNumberBox.Tabout();
                    inputNumberBox.AssertUntilTextMatch("12,345.68", "Fail: Not getting correct value on number box after entering '12345.6789' when 'Default Culture' and 'Number Format' setting is set to default");

                    // Opens a page by folder ID and page name. The trailing comment names the
                    // folder.
                    HomePage homepage = new HomePage(driver, new HomePageOptions()
                    {
                        FolderId = "39305ddc-e3dc-11e7-b04a-902b34bb47a3", // NumberFormatFolder
                        PageName = "DateInformationPage"
                    });

                    homepage.WaitUntilSpinnerGone();

                    // Each report viewer is found by its component ID and switched to grid view
                    // before any check, because the column checks go through GridView.
                    ReportViewerPart reportViewer = homepage.GetComponentByID<ReportViewerPart>("6443d09e-941d-41e5-8c14-a792f1680921");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(),"Report viewer is not loaded with Grid View.");
                    reportViewer.ReportViewer.GridView.AssertColumnValues("Date of Birth", 0, new string[] { "2/2/1990 12:00 AM", "3/1/1989 12:00 AM", "1/3/1999 12:00 AM" }, "Fail: 'Date of Birth' column does not has correct values when 'Default Culture' and 'Number Format' setting is set to default", 5, false);

                    // NumberFormatPage
                    homepage.TopBar.NavigationBar.ClickOnPage("NumberFormatPage");
                    // Page changes through the top bar keep the same HomePage object, so later
                    // lookups go through it.
                    homepage.WaitUntilSpinnerGone();

                    ReportViewerPart reportViewer2 = homepage.GetComponentByID<ReportViewerPart>("56eacf5b-1e94-4dd0-9b86-edfaa0ac9c17");
                    reportViewer2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.GridView.IsViewLoaded(),"Report viewer is not loaded with Grid View.");
                    // Column 2 follows the portal number format. Under the defaults 13000 shows as
                    // "13,000.00".
                    reportViewer2.ReportViewer.GridView.AssertColumnValues("Bike Price", 2, new string[] { "13,000.00", "4,999.00", "8,700.00", "3,000.00" }, "Fail: 'Bike Price (Number)' column does not has correct values when 'Default Culture' and 'Number Format' setting is set to default", 5, false);

                    ReportViewerPart reportViewer3 = homepage.GetComponentByID<ReportViewerPart>("8b6ae179-f59e-4927-af59-7ad4c2f8762e");
                    reportViewer3.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer3.ReportViewer.GridView.IsViewLoaded(),"Report viewer is not loaded with Grid View.");
                    reportViewer3.ReportViewer.GridView.AssertColumnValues("Bike Price", 3, new string[] { "13~000.00000", "4~999.00000", "8~700.00000", "3~000.00000" }, "Fail: 'Number Separator as ~ with Five Decimal' column does not has correct values when 'Default Culture' and 'Number Format' setting is set to default", 5, false);

                    // Updating Settings
                    settings.NumberFormatSource = NumberFormatSource.Define;
                    settings.UseNumberGroupSeparator = true;
                    settings.NumberGroupSeparator = ";";
                    settings.DefaultNumberDecimalDigits = 6;
                    // Saved straight to the store, not through the UI. The browser is then
                    // refreshed and each report viewer is looked up again before its values are
                    // read.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    homepage.RefreshBrowser();
                    homepage.WaitUntilSpinnerGone();
                    reportViewer2 = homepage.GetComponentByID<ReportViewerPart>("56eacf5b-1e94-4dd0-9b86-edfaa0ac9c17");
                    reportViewer2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.GridView.IsViewLoaded(),"Report viewer is not loaded with Grid View after refreshing browser tab.");
                    // With ";" grouping and six decimals, 13000 is expected as "13;000.000000".
                    reportViewer2.ReportViewer.GridView.AssertColumnValues("Bike Price", 2, new string[] { "13;000.000000", "4;999.000000", "8;700.000000", "3;000.000000" }, "Fail: 'Bike Price (Number)' column does not has correct values when 'Number Format' setting is set to user defined", 5, false);

                    reportViewer3 = homepage.GetComponentByID<ReportViewerPart>("8b6ae179-f59e-4927-af59-7ad4c2f8762e");
                    reportViewer3.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer3.ReportViewer.GridView.IsViewLoaded(),"Report viewer is not loaded with Grid View.");
                    reportViewer3.ReportViewer.GridView.AssertColumnValues("Bike Price", 3, new string[] { "13~000.00000", "4~999.00000", "8~700.00000", "3~000.00000" }, "Fail: 'Number Separator as ~ with Five Decimal' column does not has correct values when 'Number Format' setting is set to user defined", 5, false);

                    // Check separator and decimal digit count on run flow
                    page = new RunFlowPage(driver, "0b93acc3-9c49-11e7-b72d-9cb6d0e06c46"); //NumberFormatAndDefaultCultureRunFlow
                    // The run flow is opened again after the save, and the number box is looked up
                    // on the new page.
                    page.WaitForPortalSpinner();

                    inputNumberBox = page.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                    FrameworkUnitTestAssertion.Assert(inputNumberBox.IsLoaded, "Fail: Number box control is not loaded on the form.");

                    // The empty value now shows six decimal places instead of two.
                    inputNumberBox.AssertUntilTextMatch("0.000000", "Fail: Not getting correct value on number box when 'Number Format' setting is set to user defined");
                    inputNumberBox.ValueAsDecimal = 12345.6789M;
                    inputNumberBox.Tabout();
                    // 12345.6789 padded to six decimals with ";" grouping reads "12;345.678900".
                    inputNumberBox.AssertUntilTextMatch("12;345.678900", "Fail: Not getting correct value on number box after entering '12345.6789' when 'Number Format' setting is set to user defined");

                    // Change default portal culture on user define number format
                    settings.InstanceDefaultCulture = "de-DE";
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    page = new RunFlowPage(driver, "0b93acc3-9c49-11e7-b72d-9cb6d0e06c46"); //NumberFormatAndDefaultCultureRunFlow
                    page.WaitForPortalSpinner();

                    inputNumberBox = page.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");

                    FrameworkUnitTestAssertion.Assert(inputNumberBox.IsLoaded, "Fail: Number box control is not loaded on the form.");
                    // Empty value under de-DE with six decimals: "0,000000".
                    inputNumberBox.AssertUntilTextMatch("0,000000", "Fail: Not getting correct value on number box when 'Number Format' setting is set to user defined and 'Default Culture' as de-DE.");
                    inputNumberBox.ValueAsDecimal = 12345.6789M;
                    inputNumberBox.Tabout();
                    // Same input as before, now expected as "12;345,678900": group separator from
                    // the settings, decimal mark from the culture.
                    inputNumberBox.AssertUntilTextMatch("12;345,678900", "Fail: Not getting correct value on number box after entering '12345.6789' when 'Number Format' setting is set to user defined and 'Default Culture' as de-DE.");

                    // The number format page is opened directly by folder ID and page name this
                    // time, not through the top bar.
                    homepage = new HomePage(driver, new HomePageOptions()
                    {
                        FolderId = "39305ddc-e3dc-11e7-b04a-902b34bb47a3", // NumberFormatFolder
                        PageName ="NumberFormatPage"
                    });
                    homepage.WaitUntilSpinnerGone();

                    
                    reportViewer2 = homepage.GetComponentByID<ReportViewerPart>("56eacf5b-1e94-4dd0-9b86-edfaa0ac9c17");
                    reportViewer2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.GridView.IsViewLoaded(),"Report viewer is not loaded with Grid View.");
                    // 13000 with ";" grouping, "," decimal mark and six decimals: "13;000,000000".
                    reportViewer2.ReportViewer.GridView.AssertColumnValues("Bike Price", 2, new string[] { "13;000,000000", "4;999,000000", "8;700,000000", "3;000,000000" }, "Fail: 'Bike Price (Number)' column does not has correct values when 'Number Format' setting is set to user defined and 'Default Culture' as de-DE.", 5, false);


                    reportViewer3 = homepage.GetComponentByID<ReportViewerPart>("8b6ae179-f59e-4927-af59-7ad4c2f8762e");
                    reportViewer3.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer3.ReportViewer.GridView.IsViewLoaded(),"Report viewer is not loaded with Grid View.");
                    // Column 3 still uses "~" and five decimals, but its decimal mark follows
                    // de-DE: "13~000,00000".
                    reportViewer3.ReportViewer.GridView.AssertColumnValues("Bike Price", 3, new string[] { "13~000,00000", "4~999,00000", "8~700,00000", "3~000,00000" }, "Fail: 'Number Separator as ~ with Five Decimal' column does not has correct values when 'Default Culture' as de-DE.", 5, false);


                    // DateInformationPage check for culture
                    homepage.TopBar.NavigationBar.ClickOnPage("DateInformationPage");
                    // The date page is reached through the top bar from the same HomePage
                    // instance.
                    homepage.WaitUntilSpinnerGone();
                 
                    reportViewer = homepage.GetComponentByID<ReportViewerPart>("6443d09e-941d-41e5-8c14-a792f1680921");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(),"Report viewer is not loaded with Grid View.");
                    reportViewer.ReportViewer.GridView.AssertColumnValues("Date of Birth", 0, new string[] { "02.02.1990 00:00", "01.03.1989 00:00", "03.01.1999 00:00" }, "Fail: 'Date of Birth' column does not has correct values when 'Default Culture' setting is set to 'de-DE", 5, false);


                    #endregion
                }
                finally
                {
                    // Runs even if an assertion above failed. These two captured values are
                    // written back and saved.
                    settings.NumberFormatSource = originalNumberSource;
                    settings.InstanceDefaultCulture = originalCulture;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Checks the left panel under default settings. Round one saves Show Favorites and Show
        /// Recent as false with WorkflowCatalog as start-up panel. Round two saves Show Favorites
        /// true, Show Folders false and Folders as start-up panel. Each state is checked in the
        /// studio view and then the user portal.
        /// </summary>
        [Test]
        public void LeftSideBarSettings()
        {
            //Get original values
            PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The four side bar values are copied before the test so the finally block can restore
            // them.
            bool originalShowFavorites = settings.ShowFavorites;
            bool originalShowFolder = settings.ShowFoldersCatalog;
            bool originalShowRecent = settings.ShowRecentFolder;
            PortalSideBarDefaultPanel originalPanel = settings.PortalSideBarDefaultPanel;

            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // Opens the home page at the folder whose ID is given as this string constant.
                    HomePage homepage = new HomePage(driver,"MY__DESIGNS__FOLDER__ID");
                    homepage.WaitForPortalSpinner();
        

                    // Default studio view: favorites shown, folder tree shown with a "Recent" root
                    // node.
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.PinnedFolder.IsDisplayed, "Fail: 'Favorites' are not displayed on Studio Portal when 'Show Favorites' setting has default value.");
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsDisplayed, "Fail: 'Folders' are not displayed on Studio Portal when 'Show Folders' setting has default value.");
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.HasRootNode("Recent", 5), "Fail: 'Recent' are not displayed on Studio Portal when 'Show Recent' setting has default value.");

                    // By default the folder tree starts expanded and the workflow catalog
                    // collapsed.
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsExpanded(), "Fail: 'Folders' panel is not expanded on Studio Portal when 'Panel Opened on Start-up' setting has default value.");
                    FrameworkUnitTestAssertion.Assert(!homepage.LeftPanel.WorkflowCatalog.IsExpanded(), "Fail: 'WorkflowCatalog' panel is expanded on Studio Portal when 'Panel Opened on Start-up' setting has default value.");

                    // The helper returns a HomePage for the user portal; reassigning homepage
                    // makes the checks below read the user portal's left panel.
                    homepage = WebTestsHelper.SwitchToUserPortal(homepage, driver);

                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsDisplayed, "Fail: 'Folders' are not displayed on User Portal when 'Show Folders' setting has default value.");
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.HasRootNode("Recent", 5), "Fail: 'Recent' are not displayed on User Portal when 'Show Recent' setting has default value.");

                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsExpanded(), "Fail: 'Folders' panel is not expanded on User Portal when 'Panel Opened on Start-up' setting has default value.");
                    FrameworkUnitTestAssertion.Assert(!homepage.LeftPanel.WorkflowCatalog.IsExpanded(), "Fail: 'WorkflowCatalog' panel is expanded on User Portal when 'Panel Opened on Start-up' setting has default value.");

                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.PinnedFolder.HasFoldersCount(1), "Fail: 'Favorites' are not displayed on User Portal when 'Show Favorites' setting has default value.");


                    // Change the settings by using settings page.
                    homepage = new HomePage(driver, new HomePageOptions()
                    {
                        FolderId = "SETTINGS_SYSTEM_FOLDER",  
                        PageName = "Settings Page"
                    });

                    // On the settings page, grid mode exposes the row action "Edit" for the
                    // "Portal Settings" row, which opens the dialog found below by its title.
                    ReportViewerPart reportViewer = homepage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    reportViewer.ReportViewer.ReportViewMode= ReportViewMode.Grid;
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow("Portal Settings", "Edit");
                    reportViewer.WaitUntilSpinnerGone();

                    PropertyGridDialog dialog = new PropertyGridDialog(homepage, "Edit Portal Settings");

                    // Before any search, no "Logout Lock Delay" editor is expected in the grid.
                    FrameworkUnitTestAssertion.Assert(!dialog.PropertyGrid.HasEditorByDataLabel("Logout Lock Delay"), "Fail: 'Logout Lock Delay' setting is displayed on the 'Edit Portal Settings' dialog.");

                    dialog.Search.Text = "Show Lock";
                    // After searching "Show Lock", only the "Show Lock Portal Action" editor is
                    // expected among the three labels checked. "Show Lock" and "Show Lock In
                    // Header" must be absent.
                    dialog.Search.Submit();

                    FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.HasEditorByDataLabelWithWait("Show Lock Portal Action", 5), "Fail: 'Show Lock Portal Action' setting is not displayed on the 'Edit Portal Settings' dialog after searching for 'Show Lock'.");
                    FrameworkUnitTestAssertion.Assert(!dialog.PropertyGrid.HasEditorByDataLabel("Show Lock"), "Fail: 'Show Lock' setting is displayed on the 'Edit Portal Settings' dialog after searching for 'Show Lock'.");
                    FrameworkUnitTestAssertion.Assert(!dialog.PropertyGrid.HasEditorByDataLabel("Show Lock In Header"), "Fail: 'Show Lock In Header' setting is displayed on the 'Edit Portal Settings' dialog after searching for 'Show Lock'.");
                
                    // The search is removed before the editors below are looked up by label.
                    dialog.Search.Remove();
                    BoolEditor favoritesEditor = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Favorites");
                    favoritesEditor.Value = false;

                    BoolEditor recentEditor = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Recent");
                    recentEditor.Value = false;

                    ComboEditor comboEditor =
                        dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Panel Opened on Start-up");
                    comboEditor.ClickOnDropDownButton();
                    // The start-up panel list must hold exactly three items once its drop-down is
                    // open.
                    comboEditor.AssertListItemsCount(3, "Fail: Not getting expected count of items under 'Panel Opened on Start-up' setting list.");
                    comboEditor.SelectItem("WorkflowCatalog");

                    // Submits the dialog. The next assertion confirms the property grid closed
                    // before the page is refreshed.
                    dialog.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Portal Settings' dialog does not get closed after clicking on the save button.");
                    
                    homepage.RefreshBrowser();
                    // After the refresh, a new HomePage is built from the driver so the checks
                    // read the reloaded page.
                    homepage.WaitForPortalSpinner();

                    homepage = new HomePage(driver);
                    FrameworkUnitTestAssertion.Assert(!homepage.LeftPanel.PinnedFolder.IsDisplayed, "Fail: 'Favorites' are displayed on Studio Portal when 'Show Favorites' setting is set to false.");
                    // Show Folders was not changed in this round, so the folder tree is still
                    // expected.
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsDisplayed, "Fail: 'Folders' are not displayed on Studio Portal when 'Show Folders' setting has default value.");
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.WorkflowCatalog.IsExpanded(), "Fail: 'WorkflowCatalog' panel is not expanded on Studio Portal when 'Panel Opened on Start-up' setting is set to WorkflowCatalog.");
                    // With Show Recent false, the folder tree must have no "Recent" root node.
                    FrameworkUnitTestAssertion.Assert(!homepage.LeftPanel.FolderTree.HasRootNode("Recent", 5), "Fail: 'Recent' is displayed on Studio Portal when 'Show Recent' setting is set to false.");

                    // The same left panel checks repeat in the user portal under the round one
                    // settings.
                    homepage = WebTestsHelper.SwitchToUserPortal(homepage, driver);
             
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.PinnedFolder.HasFoldersCount(0), "Fail: 'Favorites' are displayed on User Portal when 'Show Favorites' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsDisplayed, "Fail: 'Folders' are not displayed on User Portal when 'Show Folders' setting has default value.");
                    FrameworkUnitTestAssertion.Assert(!homepage.LeftPanel.FolderTree.HasRootNode("Recent", 5), "Fail: 'Recent' are displayed on User Portal when 'Show Recent' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.WorkflowCatalog.IsExpanded(), "Fail: 'WorkflowCatalog' panel is not expanded on User Portal when 'Panel Opened on Start-up' setting is set to WorkflowCatalog.");

                    // Change the settings
                    homepage = new HomePage(driver, new HomePageOptions()
                    {
                        FolderId = "SETTINGS_SYSTEM_FOLDER",  
                        PageName = "Settings Page"
                    });

                    // Round two reopens the dialog the same way, through the Edit action on the
                    // "Portal Settings" row.
                    reportViewer = homepage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    reportViewer.ReportViewer.ReportViewMode= ReportViewMode.Grid;
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow("Portal Settings", "Edit");
                    reportViewer.WaitUntilSpinnerGone();

                    dialog = new PropertyGridDialog(homepage, "Edit Portal Settings");

                    // This round turns favorites back on and folders off. Show Recent is not
                    // touched, so it stays false from round one until the finally block.
                    favoritesEditor = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Favorites");
                    favoritesEditor.Value = true;

                    BoolEditor folderEditor = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Folders");
                    folderEditor.Value = false;

                    comboEditor =
                        dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Panel Opened on Start-up");
                    comboEditor.ClickOnDropDownButton();
                    // Selecting "Folders" as start-up panel should leave the workflow catalog
                    // collapsed.
                    comboEditor.SelectItem("Folders");

                    dialog.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Portal Settings' dialog does not get closed after clicking on the save button.");

                    homepage.RefreshBrowser();
                    homepage.WaitForPortalSpinner();

                    homepage = new HomePage(driver);
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.PinnedFolder.IsDisplayed, "Fail: 'Favorites' are not displayed on Studio Portal when 'Show Favorites' setting is set to true.");
                    // With Show Folders false, the folder tree itself must not be displayed.
                    FrameworkUnitTestAssertion.Assert(!homepage.LeftPanel.FolderTree.IsDisplayed, "Fail: 'Folders' are displayed on Studio Portal when 'Show Folders' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(!homepage.LeftPanel.WorkflowCatalog.IsExpanded(), "Fail: 'WorkflowCatalog' panel is expanded on Studio Portal when 'Panel Opened on Start-up' setting is set to Folders.");

                    // This switch to the user portal goes through the account icon and the "Switch
                    // to Portal" action, not the helper. The menu must be visible before the
                    // action is clicked.
                    homepage.TopBar.Header.ClickOnAccountIcon();
                    PortalActionsMenu actionsMenu = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionsMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after clicking on account icon.");
    
                    actionsMenu.ClickOnAction("Switch to Portal");
                    homepage.WaitForPortalSpinner();
                    homepage = new HomePage(driver);

                    // The header title check with its wait confirms the user portal is active
                    // before its left panel is read.
                    homepage.TopBar.Header.AssertTitle("DECISIONS", "Fail: User Portal is not active after clicking on 'Switch to Portal' action",10);
                    // One pinned folder again, since Show Favorites is true in this round.
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.PinnedFolder.HasFoldersCount(1), "Fail: 'Favorites' are not displayed on User Portal when 'Show Favorites' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(!homepage.LeftPanel.FolderTree.IsDisplayed, "Fail: 'Folders' are displayed on User Portal when 'Show Folders' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(!homepage.LeftPanel.WorkflowCatalog.IsExpanded(), "Fail: 'WorkflowCatalog' panel is expanded on User Portal when 'Panel Opened on Start-up' setting is set to Folders.");

                }
                finally
                {
                    // Writes the four captured values back onto the settings instance fetched
                    // before the test and saves it, even if an assertion above failed.
                    settings.ShowFavorites = originalShowFavorites;
                    settings.ShowFoldersCatalog = originalShowFolder;
                    settings.ShowRecentFolder = originalShowRecent;
                    settings.PortalSideBarDefaultPanel = originalPanel;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }
    }
}
