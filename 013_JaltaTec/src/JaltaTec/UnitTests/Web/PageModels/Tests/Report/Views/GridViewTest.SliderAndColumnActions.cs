using System;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using ValidationIssueType = Welnotec.Components.ValidationIssueType;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    public partial class GridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Verify that Report Slider is opened, users can open report in new window from hover in slider header icon,
        /// users can run Report, users can delete report, folder and
        /// 'Description' & 'Preview' & 'Properties' sections are rendered in the Report Slider
        /// </summary> 
        [Test]
        public void ReportSliderOpenInNewWindow()
        {
            const string pageName = "ReportActionsTest";
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, NEW_GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Component ID: 51431f22-59fd-4019-968a-4f2ce299e126 - Grid view report currencyType columns
                ReportViewerPart reportViewerGrid = homePage.GetComponentByID<ReportViewerPart>("51431f22-59fd-4019-968a-4f2ce299e126");

                // The grid mode is set before waiting on the spinner, because switching views
                // triggers a reload.
                reportViewerGrid.SetMode(ReportViewMode.Grid);
                reportViewerGrid.ReportViewer.WaitUntilSpinnerGone();
                reportViewerGrid.ReportViewer.GridView.SelectRowById("1");

                ReportSlider reportSliderPage = new ReportSlider(homePage);
                reportSliderPage.AssertSliderDisplayed(true);
                reportSliderPage.OpenInNewWindow();

                // The slider opens details in a separate browser window, so the driver must move
                // there before the details page is modelled.
                homePage.SwitchToNextWindow();
                EntityDetailsPage entityDetailsPageNewWindow = new EntityDetailsPage(homePage);

                //check report title
                entityDetailsPageNewWindow.EntityDetails.AssertEntityTitle("Report: Setting Set 02");

                //run report
                entityDetailsPageNewWindow.EntityDetails.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Run Report");
                // The dialog title must equal the entity title asserted above, or the dialog is
                // not found.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, "Report: Setting Set 02");
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Fail: Report is not loaded after clicking 'Run Report' slider action bar");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                runReportDialog.CloseReportDialog();
                CloseNewWindow();

                reportSliderPage.CloseSlider().AssertSliderClosed();

                //delete ReportModel
                reportViewerGrid.ReportViewer.GridView.SelectRowById("1");
                // A fresh ReportSlider is built after each close because the previous instance
                // referred to a slider that has been closed.
                reportSliderPage = new ReportSlider(homePage);
                reportSliderPage.AssertSliderDisplayed(true);
                reportSliderPage.OpenInNewWindow();

                homePage.SwitchToNextWindow();
                entityDetailsPageNewWindow = new EntityDetailsPage(homePage);
                entityDetailsPageNewWindow.EntityDetails.ActionMenu.ClickOnAction("Delete Report");
                ConfirmBoxDialog confirmBoxDialog = new ConfirmBoxDialog(homePage, "Confirm Delete");
                // Answering No keeps the report, so row "1" still exists for the later steps that
                // select it again.
                confirmBoxDialog.ClickNo();

                CloseNewWindow();
                reportSliderPage.CloseSlider().AssertSliderClosed();

                //delete Folder
                reportViewerGrid.ReportViewer.GridView.SelectRowById("0");
                reportSliderPage = new ReportSlider(homePage);
                reportSliderPage.AssertSliderDisplayed(true);
                reportSliderPage.OpenInNewWindow();
                homePage.SwitchToNextWindow();
                entityDetailsPageNewWindow = new EntityDetailsPage(homePage);
                entityDetailsPageNewWindow.EntityDetails.AssertEntityTitle("Test Folder 02");
               
                entityDetailsPageNewWindow.EntityDetails.ActionMenu.HoverOnAction("Manage")
                                            .ClickOnSubAction("Delete Folder");

                // The two true flags and IsColumnPropertyEditorDialog change how this dialog is
                // located and closed. They must match the "Delete" dialog the folder action opens.
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Delete", true, true);
                propertyGridDialog.IsColumnPropertyEditorDialog = true;
                // Closing the delete dialog without confirming keeps the folder in row "0" for the
                // next test run.
                propertyGridDialog.Close();
                CloseNewWindow();

                reportSliderPage.CloseSlider().AssertSliderClosed();

                //Assert 'Description', 'Preview' & 'Properties' sections are rendered in the Details Panel
                reportViewerGrid.ReportViewer.GridView.SelectRowById("1");

                reportSliderPage = new ReportSlider(homePage);
                reportSliderPage.OpenInNewWindow();
                homePage.SwitchToNextWindow();

                entityDetailsPageNewWindow = new EntityDetailsPage(homePage);
                entityDetailsPageNewWindow.EntityDetails.GetHeaderPanelByName("Description")
                                          .AssertPanelLoaded()
                                          .AssertBodyText("Left-Click Action: Default Action")
                                          .ToggleExpandCollapse().AssertPanelCollapsed()
                                          .ToggleExpandCollapse().AssertPanelExpanded();

                entityDetailsPageNewWindow.EntityDetails.GetHeaderPanelByName("Preview")
                                          .AssertPanelLoaded()
                                          .ToggleExpandCollapse().AssertPanelCollapsed();
                CloseNewWindow();

                FrameworkUnitTestAssertion.Assert(entityDetailsPageNewWindow.EntityDetails.PropertiesPanel.HasProperty(ReportProperties.CreatedInVersion.PropertyName),
                                                  $"Fail: '{ReportProperties.CreatedInVersion.PropertyName}' property is not shown on properties panel");
                entityDetailsPageNewWindow.EntityDetails.PropertiesPanel.AssertPropertyValue(ReportProperties.CreatedInVersion.PropertyName, "7.0.0.65305");

                FrameworkUnitTestAssertion.Assert(entityDetailsPageNewWindow.EntityDetails.PropertiesPanel.HasProperty(ReportProperties.ModifiedInVersion.PropertyName),
                                                  $"Fail: '{ReportProperties.ModifiedInVersion.PropertyName}' property is not shown on properties panel");
                // This expectation follows the running build's version, while the created version
                // above is fixed by the stored data.
                entityDetailsPageNewWindow.EntityDetails.PropertiesPanel.AssertPropertyValue(ReportProperties.ModifiedInVersion.PropertyName, ZenriVia.FULL_VERSION.ToString());

                FrameworkUnitTestAssertion.Assert(entityDetailsPageNewWindow.EntityDetails.PropertiesPanel.HasProperty(ReportProperties.CreatedOnDate.PropertyName),
                                                  $"Fail:'{ReportProperties.CreatedOnDate.PropertyName}' property is not shown on properties panel");
                entityDetailsPageNewWindow.EntityDetails.PropertiesPanel.AssertPropertyValue(ReportProperties.CreatedOnDate.PropertyName, "5/5/2020 7:39:32 PM");

                FrameworkUnitTestAssertion.Assert(entityDetailsPageNewWindow.EntityDetails.PropertiesPanel.HasProperty(ReportProperties.ModifiedDate.PropertyName),
                                                  $"Fail: '{ReportProperties.ModifiedDate.PropertyName}' property is not shown on properties panel");

                // Required data set on the server is as follow:-
                // Folder->RootK001->EntityBrowserFunctionalityTest->List->Report: ListReport-Test
                // For more details on the dataset please check the dataset excel file with the title EntityBrowserFunctionalityTest.
                homePage = new HomePage(driver, "d5cd5940-8f8d-11ea-94a8-1c1b0d5450bd", "List");
                homePage.WaitForPortalSpinner();

                // Component ID: 1f827b4a-a555-49e2-a601-98a1d346051e - Report: ListReport-Test
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // The new page's report is waited on before the view mode changes, so the switch
                // is not lost during the initial load.
                reportViewerPart.WaitUntilSpinnerGone();

                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.ReportViewer.GridView.SelectEntity("FlowToTestValidationPanel");

                reportSliderPage = new ReportSlider(homePage);
                reportSliderPage.AssertSliderDisplayed(true);
                reportSliderPage.OpenInNewWindow();
                homePage.SwitchToNextWindow();

                entityDetailsPageNewWindow = new EntityDetailsPage(homePage);
                entityDetailsPageNewWindow.EntityDetails.AssertEntityTitle("FlowToTestValidationPanel");

                entityDetailsPageNewWindow.EntityDetails.ValidationsPanel.AssertPanelLoaded();
                entityDetailsPageNewWindow.EntityDetails.ValidationsPanel.AssertValidationByType(ValidationIssueType.Warning, "No mapping set for OutPut.");
                entityDetailsPageNewWindow.EntityDetails.ValidationsPanel.AssertValidationByType(ValidationIssueType.Warning, "Outcome scenario 'Done' is not connected.");
                entityDetailsPageNewWindow.EntityDetails.ValidationsPanel.AssertValidationByType(ValidationIssueType.Warning, "Step has no input connections");

                // This local function captures the homePage variable, not its value. After
                // homePage is reassigned to the "List" page, CloseNewWindow acts on that new page
                // object.
                void CloseNewWindow()
                {
                    // Closes whichever window homePage currently drives, which after
                    // SwitchToNextWindow is the new one, then returns to the window that was
                    // active before.
                    homePage.Close();
                    homePage.SwitchBack();
                }
            });
        }

        /// <summary>
        /// This test covers below test cases:-
        /// AUTO-168 - Column Custom Style Test
        /// 
        /// Verify that the column with Custom Style displays with that style on the reporting Sliders and Grid viewer.
        /// And Verify that the column with Custom Style displays with that style on the reporting Portal Page.
        /// 
        /// The test covers below scenario:-
        /// () Open report page having non-default reporting views and is not having default action link.
        /// () Select grid view.
        /// () Assert and open the row summary and user is able to see the given style on the row summary panel for different columns having different style.
        /// () Open report page in portal page to view the portal page version of report. Change the view to Grid.
        /// () Verify the given style is visible on the portal page reporting view as well.
        /// </summary> 
        [Test]
        public void ColumnCustomStyleTest()
        {
            const string pageName = "ReportActionsTest";
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, NEW_GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Component ID: a209cb03-9984-489a-a7a5-4c2cb2fda765 - Grid view report for Columns component inside portal page.
                // Please refer to the Slider page ReportSlider_DataView_ColumnsCustomStyle.
                ReportViewerPart reportComponent = homePage.GetComponentByID<ReportViewerPart>("a209cb03-9984-489a-a7a5-4c2cb2fda765").SetMode(ReportViewMode.Grid);

                // Component ID: e0d7f6ac-bb4a-4614-86f5-030cf7846972 - Grid view report for Columns component inside tab pager.
                // Please refer to the Slider page ReportSlider_DataView_ColumnsCustomStyleInExpressionDataView.
                ReportViewerPart reportComponentExpressionDataview = homePage.GetComponentByID<ReportViewerPart>("e0d7f6ac-bb4a-4614-86f5-030cf7846972").SetMode(ReportViewMode.Grid);

                reportComponent.ReportViewer.WaitUntilSpinnerGone();
                const string entityNameColumn = "Entity Name";
                const string folderIDColumn = "Folder Id";
                const string folderTypeNameColumn = "Folder Type Name";

                // Check that column1 Cell values has the desired style in report grid component inside portal page.
                reportComponent.ReportViewer.GridView.AssertColumnCellHasCustomCssClass(entityNameColumn, 0, "col-blue");
                // One dictionary is reused for all four cells. Each step changes only the keys
                // that differ, so "padding" and "border-radius" carry over to every later
                // assertion. Reordering or dropping a step changes what each later cell is
                // compared against.
                Dictionary<string,string> styles = new Dictionary<string, string>();
                // Please refer to the Slider page ReportSlider_DataView_ColumnsCustomStyle.
                styles.Add("background-color", "rgba(23, 162, 184, 1)");
                styles.Add("padding", "5px");
                styles.Add("border-radius", "30px");
                styles.Add("font-size", "17px");
                styles.Add("color", "rgba(194, 194, 194, 1)");
                styles.Add("font-weight", "700");
                styles.Add("font-family", "Times New Roman");
                reportComponent.ReportViewer.GridView.AssertColumnCellStyle(entityNameColumn, 0, styles);
                
                // Check that column2 Cell values has the desired style in report grid component inside portal page.
                reportComponent.ReportViewer.GridView.AssertColumnCellHasCustomCssClass(folderIDColumn, 1, "col-green");
                // Please refer to the Slider page ReportSlider_DataView_ColumnsCustomStyle.
                styles["background-color"] = "rgba(40, 167, 69, 1)";
                styles["font-size"] = "15px";
                styles["font-family"] = "Trebuchet MS";
                styles["color"] =  "rgba(255, 255, 255, 1)";
                // Dictionary.Add throws if the key already exists. "font-style" is only added
                // here, after the earlier set of keys, and removed again before the next column.
                styles.Add("font-style", "italic");
                // The Folder Id cell is expected to have no font-weight entry. Removing it keeps
                // the previous column's value out of this comparison.
                styles.Remove("font-weight");
                reportComponent.ReportViewer.GridView.AssertColumnCellStyle(folderIDColumn, 1, styles);

                // Check that column3 Cell values loaded has the desired style in report grid component inside portal page
                reportComponent.ReportViewer.GridView.AssertColumnCellHasCustomCssClass(folderTypeNameColumn, 2, "col-red");
                // Please refer to the Slider page ReportSlider_DataView_ColumnsCustomStyle.
                styles["background-color"] = "rgba(220, 53, 69, 1)";
                styles["font-size"] = "14px";
                styles["font-family"] = "Courier New";
                styles["color"] = "rgba(61, 61, 61, 1)";
                // Removed so the Folder Type Name cell is checked without the italic style that
                // belongs only to the Folder Id column.
                styles.Remove("font-style");
                reportComponent.ReportViewer.GridView.AssertColumnCellStyle(folderTypeNameColumn, 2, styles);

                // Check that the style is applied also to the report viewer grid view loaded in the dataview test folder column.
                reportComponentExpressionDataview.ReportViewer.GridView.AssertColumnCellHasCustomCssClass("Is Married", 2, "col-green", rowIndex: 2);
                // Please refer to the Slider page ReportSlider_DataView_ColumnsCustomStyleInExpressionDataView.
                styles["background-color"] = "rgba(40, 167, 69, 1)";
                styles["font-size"] = "17px";
                styles["font-family"] = "Georgia";
                styles["color"] = "rgba(0, 112, 192, 1)";
                // Re-added here because it was removed for the Folder Id cell. It must be Add, not
                // an indexer set, to keep the same key set the earlier steps built.
                styles.Add("font-weight", "700");
                reportComponentExpressionDataview.ReportViewer.GridView.AssertColumnCellStyle("Is Married", 2, styles, rowIndex: 2);
            });
        }

        [Test]
        public void RowSummaryViewOnSlider()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Page ID : 282b9b58-d074-11e8-b12c-e0d55e9239a6
                HomePage homePage = new HomePage(driver, "282b9b58-d074-11e8-b12c-e0d55e9239a6", "RightSideRowSummaryView");
                // Waits only up to 2 seconds for the portal to load before the component is looked
                // up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                // Component ID: 42965327-ad15-4474-b778-7e3ded10dd5a - SellingBikeDetails Report
                ReportViewerPart reportComponent = homePage.GetComponentByID<ReportViewerPart>("42965327-ad15-4474-b778-7e3ded10dd5a").SetMode(ReportViewMode.Grid);
                reportComponent.ReportViewer.WaitUntilSpinnerGone();

                // The expected values are in display order, so the data must load in this order.
                // Row id "3" is then the fourth row, Kawasaki.
                reportComponent.ReportViewer.GridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" },
                                                                         "Fail: Column values for 'BikeName' column is not matching.");
                reportComponent.ReportViewer.GridView.SelectRowById("3");

                // The panel body text joins lines with \r\n. The spacing after each ":-" must
                // match exactly, including two spaces before the price.
                string columnValueRow1 = "Bike Id is: f80a38ce-a737-11e7-9c02-902b34b41aa4" +
                                         "\r\nBike Name is:- Kawasaki" +
                                         "\r\nBike Model is:- Z125 Pro" +
                                         "\r\nManufacturing Year Of Bike is:-2014" +
                                         "\r\nBike Price Is:-  3,000.00";

                var sliderpage = new ReportSlider(homePage);
                sliderpage.AssertSliderDisplayed(true);
                sliderpage.EntityDetails.AssertEntityTitle("Kawasaki");
                sliderpage.EntityDetails.GetHeaderPanelByName("Properties")
                                   .AssertPanelLoaded()
                                   .ToggleExpandCollapse().AssertPanelCollapsed()
                                   .ToggleExpandCollapse().AssertPanelExpanded()
                                   .AssertBodyText(columnValueRow1);
            });
        }

        /// <summary>
        /// This test covers below test cases:-
        /// INT-17466 - Column IsDefaultActionLink Property Test
        /// 
        /// Verify that the column having Is Default Action Link set to True displays Link text and users can click the Action link.
        /// And Verify that the column having Is Default Action Link set to False is not visible as links text.
        /// And Verify that yellow underlines are no longer present under the property values in PropertyGrids
        /// and other areas of FlowUI that link to Entity Slider
        /// 
        /// The test covers below scenario:-
        /// () Open report page having non-default reporting views and is not having default action link.
        /// () Select grid view.
        /// () Assert values of the column in grid view having Is Default Action Link set to True displays Link text
        /// and user can click the Action link. Assert that the yellow underline is no longer displayed under
        /// the Action Link text values.
        /// () Assert values of the column in grid view having Is Default Action Link set to False is not visible as links text.
        /// </summary> 
        [Test]
        public void ColumnIsDefaultActionTest()
        {
            // Component ID: 2883cda2-7a63-4b24-b81d-7569ee37eefc - Grid view report with all values of default action link set as false, always show action false and default report view field having values.
            // Please refer to the Slider page ColumnIsDefaultActionLinkPropertyDefaultActionSetAsValues.
            //
            // Component ID: d1245e18-1deb-446d-9344-85b27efa61b8 - Grid view report with all values of default action link are not set as false and default report view field is not having values.
            // Please refer to the Slider page ColumnIsDefaultActionLinkPropertyAlwaysShowActionTrueDefaultActionNotSet.
            //
            // Component ID: 7b9c9061-87aa-4b3a-9592-2c794dfafee7 - Grid view report with always show action false and none of the value of default action link are set as false.
            // Please refer to the Slider page ColumnIsDefaultActionLinkPropertyAlwaysShowActionFalse.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "PageForIsDefaultActionLinkProperty");
                homePage.WaitForPortalSpinner();

                // Component ID: 2883cda2-7a63-4b24-b81d-7569ee37eefc - Grid view report with all values of default action link set as false, always show action false and default report view field having values.
                // Please refer to the Slider page ColumnIsDefaultActionLinkPropertyDefaultActionSetAsValues.
                ReportViewerPart alwaysShowActionTrueSomeColumnsAreDefaultAction = homePage.GetComponentByID<ReportViewerPart>("2883cda2-7a63-4b24-b81d-7569ee37eefc").SetMode(ReportViewMode.Grid);

                // Component ID: d1245e18-1deb-446d-9344-85b27efa61b8 - Grid view report with all values of default action link are not set as false and default report view field is not having values.
                // Please refer to the Slider page ColumnIsDefaultActionLinkPropertyAlwaysShowActionTrueDefaultActionNotSet.
                ReportViewerPart viewerAlwaysShowActionSomeColumnIsSetAsDefaultActionLink = homePage.GetComponentByID<ReportViewerPart>("d1245e18-1deb-446d-9344-85b27efa61b8").SetMode(ReportViewMode.Grid);

                // Component ID: 7b9c9061-87aa-4b3a-9592-2c794dfafee7 - Grid view report with always show action false and none of the value of default action link are set as false.
                // Please refer to the Slider page ColumnIsDefaultActionLinkPropertyAlwaysShowActionFalse.
                ReportViewerPart viewerAlwaysShowActionNoColumnIsSetAsDefaultActionLink = homePage.GetComponentByID<ReportViewerPart>("7b9c9061-87aa-4b3a-9592-2c794dfafee7").SetMode(ReportViewMode.Grid);

                FrameworkUnitTestAssertion.Assert(alwaysShowActionTrueSomeColumnsAreDefaultAction.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded as default on the ReportViewerAlwaysShowActionSomeColumnsAreDefaultAction."); 
                FrameworkUnitTestAssertion.Assert(viewerAlwaysShowActionSomeColumnIsSetAsDefaultActionLink.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded as default on the ReportViewerAlwaysShowActionFalseSomeColumnsAreDefaultAction.");
                FrameworkUnitTestAssertion.Assert(viewerAlwaysShowActionNoColumnIsSetAsDefaultActionLink.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded as default on the ReportViewerAlwaysShowActionNoColumnsAreDefaultAction.");

                string message = "Fail: Cell values of column 'First Name' are default action link even when its 'Is Default Action Link' property is set to false and 'Always Show Action' is True";
                // ColumnIDs values are cast to int because the grid helper takes a column position
                // alongside the property name.
                alwaysShowActionTrueSomeColumnsAreDefaultAction.ReportViewer.GridView.AssertColumnValuesAreDefaultActionLink(false, message, ReportProperties.FirstName.PropertyName, (int)ColumnIDs.FirstName);

                message = "Fail: Cell values of column 'Last Name' are not default action link even when its 'Is Default Action Link' property is set to true and 'Always Show Action' is True";
                alwaysShowActionTrueSomeColumnsAreDefaultAction.ReportViewer.GridView.AssertColumnValuesAreDefaultActionLink(true, message, ReportProperties.LastName.PropertyName, (int)ColumnIDs.LastName);

                message = "Fail: Cell values of column 'Is Married' are default action link even when its 'Is Default Action Link' property is set to false and 'Always Show Action' is True";
                alwaysShowActionTrueSomeColumnsAreDefaultAction.ReportViewer.GridView.AssertColumnValuesAreDefaultActionLink(false, message, ReportProperties.IsMarried.PropertyName,
                                                                (int)ColumnIDs.IsMarried);

                message = "Fail: Cell values of column 'Date of Birth' are not default action link even when its 'Is Default Action Link' property is set to true and 'Always Show Action' is True";
                alwaysShowActionTrueSomeColumnsAreDefaultAction.ReportViewer.GridView.AssertColumnValuesAreDefaultActionLink(true, message, ReportProperties.DateOfBirth.PropertyName,
                                                                (int)ColumnIDs.DateOfBirth);

                message = "Fail: Cell values of column 'First Name' are default action link even when its 'Is Default Action Link' property is set to false and 'Always Show Action' is False";
                viewerAlwaysShowActionSomeColumnIsSetAsDefaultActionLink.ReportViewer.GridView.AssertColumnValuesAreDefaultActionLink(false, message, ReportProperties.FirstName.PropertyName,
                                                                                    (int)ColumnIDs.FirstName);

                message = "Fail: Cell values of column 'Last Name' are default action link even when its 'Is Default Action Link' property is set to true and 'Always Show Action' is False";
                // The expected value is false even though this column's property is true. In this
                // report 'Always Show Action' is off, so no cell is a link.
                viewerAlwaysShowActionSomeColumnIsSetAsDefaultActionLink.ReportViewer.GridView.AssertColumnValuesAreDefaultActionLink(false, message, ReportProperties.LastName.PropertyName,
                                                                                    (int)ColumnIDs.LastName);

                message = "Fail: Cell values of column 'First Name' are not default action link even when 'Is Default Action Link' property of all columns is set to false and 'Always Show Action' is True";
                // Expected true although every column's property is false. With 'Always Show
                // Action' on and no column chosen, First Name still renders as the link.
                viewerAlwaysShowActionNoColumnIsSetAsDefaultActionLink.ReportViewer.GridView.AssertColumnValuesAreDefaultActionLink(true, message, ReportProperties.FirstName.PropertyName,
                                                                                    (int)ColumnIDs.FirstName);

                message = "Fail: Cell values of column 'Last Name' are default action link even when 'Is Default Action Link' property of all columns is set to false and 'Always Show Action' is True";
                viewerAlwaysShowActionNoColumnIsSetAsDefaultActionLink.ReportViewer.GridView.AssertColumnValuesAreDefaultActionLink(false, message, ReportProperties.LastName.PropertyName,
                                                                                    (int)ColumnIDs.LastName);
            });
        }

        /// <summary>
        /// This test covers below test cases:-
        /// INT-17194 - Bug AUTO-1161-28538 - GroupActions - Grouping action can't execute twice in a row
        /// INT-17193 - Bug AUTO-1161-28537 - GroupActions - Right Clicking after executing an action shows a wrong action
        /// AUTO-858 - Entities Multi-Select - Group Actions Tests
        /// AUTO-730 - Grouping Actions- functionality not tested on details of a grid view report in a separate test case.
        /// 
        /// The test covers below scenario:-
        /// () Open report page having non-default reporting views.
        /// () Select grid view.
        /// () Click on the multi-select button. Assert that multi-select mode is successfully enabled.
        /// () Select multiple entities and assert that the grouping action should work correctly
        /// () Cancel the action and no action should be taken.
        /// () Select multiple entities and assert that the grouping action should work correctly
        /// () Right click on an action, this should open the slider and should NOT open a right click menu.
        /// </summary> 
        [Test]
        public void GroupActionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "b6f59e3c-c6f8-11e8-9c49-902b34b3f4ae", "Folder View");
                homePage.WaitForPortalSpinner();

                // Component ID: 00614712-c614-4e46-91b8-61118e56033a - Report: DataView_Multiselect_FolderView (User Interface > Slider & Grid View > FunctionalTests > Report > DataView: Grid View Custom Style)
                ReportViewerPart reportComponent = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");

                reportComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportComponent.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportComponent.ReportViewer.GridView.IsViewLoaded(), "Fail: Not loaded with grid view");
                // Waits up to 10 seconds for exactly 5 rows. The failure message reads the count
                // again, so it may differ from what the wait saw.
                FrameworkUnitTestAssertion.Assert(reportComponent.ReportViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)),
                    $"Fail: Data row count does not match on report viewer. Expected: '5' and Actual: '{reportComponent.ReportViewer.GridView.GetDataRowsCount()}'");

                // Select report header multiselect option
                reportComponent.ReportViewer.ReportHeader.EnableMultiSelectMode();
                FrameworkUnitTestAssertion.Assert(reportComponent.ReportViewer.ReportHeader.IsMultiSelectModeEnabled, "Fail : After clicking on multi select icon on report header multi select mode not get enabled");

                // Select multiple entities by clicking the multi-select icon from row 1 and row 2
                reportComponent.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(0);
                reportComponent.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(1);

                // Asserting rows are getting selected properly on selecting multi-select icon.
                FrameworkUnitTestAssertion.Assert(reportComponent.ReportViewer.GridView.MatchSelectedRowCountWithWait(2, 5),
                $"Fail: Selected row count does not match after performing multi-select on different rows. Expected '2', but getting '{reportComponent.ReportViewer.GridView.GetSelectedRowsCount()}'.");

                // Asserting the grouping action dialog is displayed.
                GroupActions groupActions = new GroupActions(driver);
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(5), "Fail: Group Action dialog is not displayed after selecting multiple rows.", 10);
                // The "2/2" label reflects both selected rows. A different selection count gives a
                // different action name and fails this lookup.
                FrameworkUnitTestAssertion.Assert(groupActions.HasActionPresent("Delete Entities 2/2", 5), "Fail: 'Delete Entities 2/2' action is not present on Group actions dialog.", 10);

                // Selecting the delete entity action for two entities.
                groupActions.ClickOnAction("Delete Entities 2/2");
                ConfirmBoxDialog groupActionConfirmDeleteDialog = new ConfirmBoxDialog(homePage, "Confirm Delete");
                FrameworkUnitTestAssertion.Assert(groupActionConfirmDeleteDialog.IsDialogDisplayed(), "Fail:  'Confirm Delete' dialog is not displayed after clicking on the 'Delete Entities 2/2' action.");

                // Canceling the action by clicking on No button.
                groupActionConfirmDeleteDialog.ClickNo();
                // The spinner is waited on before checking closure, because cancelling may still
                // be processing.
                groupActionConfirmDeleteDialog.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(groupActionConfirmDeleteDialog.IsDialogClosed(), "Fail: 'Confirm Delete' does not get closed after clicking on the Cancel button.");

                // Asserting the selected row count remains after cancelling the grouping action.
                FrameworkUnitTestAssertion.Assert(reportComponent.ReportViewer.GridView.MatchSelectedRowCountWithWait(2, 5),
                    $"Fail: Selected row count does not match after executing grouping action. Expected '2', but getting '{reportComponent.ReportViewer.GridView.GetSelectedRowsCount()}'.");

                // Context clicking on row 1 without unselecting the selected rows.
                reportComponent.ReportViewer.GridView.WaitUntilSpinnerGone();
                // The context click is made while two rows remain selected. The group actions, not
                // a single-entity menu, are then expected.
                reportComponent.ReportViewer.GridView.ContextClickOnEntity("AddHeadPhones");

                // Asserting the grouping action dialog is displayed on page when performing context click on row 1 with selected rows.
                groupActions = new GroupActions(driver);
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(5), "Fail: Group Action dialog is not displayed after performing context click on the first row when both rows are still selected.", 10);
                FrameworkUnitTestAssertion.Assert(groupActions.HasActionPresent("Delete Entities 2/2", 5), "Fail: 'Delete Entities 2/2' action is not present on Group actions dialog.", 10);
            });
        }
    }
}
