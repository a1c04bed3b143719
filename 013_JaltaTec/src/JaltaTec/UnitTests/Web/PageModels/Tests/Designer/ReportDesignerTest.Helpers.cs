using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Logging;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using DocumentFormat.OpenXml.Spreadsheet;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    /// <summary>
    /// Test Fixture class for Report designer stand alone tests.
    /// </summary>
    [TestFixture]
    public partial class ReportDesignerTest : BaseUnitTest
    {

        #region Private methods

        /// <summary>
        /// Method to calculate column values, added to implement "Live updates" for calculated columns.
        /// </summary>
        private static void CalculateLiveUpdateColumnValues(ReportDesigner designer,
            out double firstDayValue, out double secondDayValue, out double firstHoursValue,
            out double secondHoursValue, out double firstMinutesValue, out double secondMinutesValue,
            out string firstDate, out string secondDate)
        {
            // Only the first and last "Dob" cells are used. Reading page one without the extra
            // option is enough for those two ends.
            var dobValues = designer.GridView.GetCellValuesByColumnName("Dob", 1, false);
            var dateRange = DateRangeHelper.StringToDateTime(dobValues, "en-US");
            // The first date is expected in the future, so this difference is positive. The last
            // date is expected in the past, so the next difference is also positive.
            var diff1 = dateRange.First() - DateTime.Now;
            var diff2 = DateTime.Now - dateRange.Last();

            // Floor truncates toward negative infinity. For example, 9.41 days becomes 9, but -0.5
            // becomes -1, so a date on the wrong side of now shifts the expected value by a whole
            // unit.
            firstDayValue = Math.Floor(diff1.TotalDays);
            secondDayValue = Math.Floor(diff2.TotalDays);
            firstHoursValue = Math.Floor(diff1.TotalHours);
            secondHoursValue = Math.Floor(diff2.TotalHours);
            firstMinutesValue = Math.Floor(diff1.TotalMinutes);
            secondMinutesValue = Math.Floor(diff2.TotalMinutes);

            // Starting from midnight today keeps the expected strings independent of the current
            // time. The results are today plus ten days and today minus five days, formatted with
            // en-US "g" (short date plus short time, such as M/d/yyyy h:mm tt), so the time part
            // is always midnight.
            var nowDate = DateTime.Now.Date;
            firstDate = WebTestsHelper.ConvertDateTimeToDifferentFormat(nowDate.AddDays(UnitTestConstants.TEN_DAYS), "g", new CultureInfo("en-US"));
            secondDate = WebTestsHelper.ConvertDateTimeToDifferentFormat(nowDate.AddDays(-UnitTestConstants.FIVE_DAYS), "g", new CultureInfo("en-US"));
        }

        /// <summary>
        /// Method to to create entity dialog and create "Add run flow inline field" calculated column.
        /// </summary>
        private static void AddRunFlowInlineField(ReportDesigner designer, string value, string flowName, string flowToCreate, RemoteWebDriver driver)
        {
            designer.AddCalculatedColumn(UnitTestConstants.RUN_FLOW_INLINE_FIELD);
            var propertyGridDialog = new PropertyGridDialog(designer, UnitTestConstants.ADD_CALCULATED_COLUMN);

            // step: Pick entity from create entity dialog.
            var selectRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>(UnitTestConstants.FLOW_ID);
            // Creating the flow opens its designer on top of the dialog. It has to be closed
            // before the property grid can be used again.
            selectRegistrationEditor.CreatePickOrEditEntity(EntityAction.Create, ElementType.Flow, flowToCreate,
                "Report Field Action Handler Flow", true);

            // step: Get created flow from 'Create', 'Edit' and 'Pick' flow entity from create/pick entity dialog.
            var flowDesignerPage = new FlowDesignerPage(driver, flowToCreate, UnitTestConstants.INDEX_ZERO);
            flowDesignerPage.Header.ClickOnCloseIcon();
            flowDesignerPage.WaitUntilDesignerClosed();
            flowDesignerPage.WaitUntilSpinnerGone();

            // The editor is looked up again after the flow designer closes, so it is read from the
            // property grid currently shown rather than from the earlier reference.
            selectRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>(UnitTestConstants.FLOW_ID);
            // Waits until the newly created flow shows as the selected entity before Edit is
            // clicked. Otherwise Edit could act on an empty selection.
            selectRegistrationEditor.MatchSelectedEntityWithWait(flowToCreate, UnitTestConstants.FIVE_SECOND_TIMEOUT_IN_SEC);
            // Edit reopens the same flow in the designer, which is closed again below in the same
            // order: close icon, designer gone, spinner gone.
            selectRegistrationEditor.ClickOnEntityAction(EntityAction.Edit);

            flowDesignerPage = new FlowDesignerPage(driver, flowToCreate, UnitTestConstants.INDEX_ZERO);
            flowDesignerPage.Header.ClickOnCloseIcon();
            flowDesignerPage.WaitUntilDesignerClosed();
            flowDesignerPage.WaitUntilSpinnerGone();

            selectRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>(UnitTestConstants.FLOW_ID);
            // Picking flowName replaces the flow created above, so the calculated column ends up
            // running flowName, not flowToCreate.
            selectRegistrationEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, flowName);

            // step: Click on context menu and select merge editor.
            var mergerEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<MergeTextEditor>(UnitTestConstants.DISPLAY_TEXT);
            mergerEditor.ShowEditor();

            // step: Select correct word from merge editor dialog and save.
            var mergerEditorDialog = new MergeEditorDialog(propertyGridDialog);
            // Sets the display text of the column to the given value.
            mergerEditorDialog.Text = value;
            mergerEditorDialog.Save();

            // step: verify merger editor is closed
            FrameworkUnitTestAssertion.Assert(mergerEditorDialog.IsDialogClosed(), "Fail: Merger editor dialog does not get closed after clicking on its 'Save' button.");
            mergerEditorDialog.WaitUntilSpinnerGone();

            // step: Enable "show ui" option on "Add Calculated Column" dialog.
            propertyGridDialog = new PropertyGridDialog(designer, UnitTestConstants.ADD_CALCULATED_COLUMN);
            var booleanEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>(UnitTestConstants.SHOW_UI);
            booleanEditor.Value = true;

            // step: Click on ok, save the changes made in property grid and verify dialog gets closed
            propertyGridDialog.SubmitValueOnPropertyGrid();
            FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), "Fail: 'Add Calculated Column' dialog does not get closed when clicked on its 'OK' button.");
        }

        /// <summary>
        /// Method to create report.
        /// </summary>
        private static ReportDesigner CreateReport(RemoteWebDriver driver, out string reportId, HomePage homePage, out string reportName)
        {
            // step: Select action "All" to open action menu
            var portalActionBar = new PortalActionsBar(homePage);
            // "Create Report" is only reachable through the secondary "All" action menu.
            portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, UnitTestConstants.ALL_ACTION_PORTAL);

            // step: Click on "Create Report" action, select template and do further actions
            var contextMenuPopUp = new ContextMenu(driver);
            FrameworkUnitTestAssertion.Assert(contextMenuPopUp.IsVisibleWithWait(UnitTestConstants.FIVE_SECOND_TIMEOUT_IN_SEC),
                 "Fail: Action menu is not displayed after clicking on '{0}' action designer portal.", UnitTestConstants.ALL_ACTION_PORTAL);
            FrameworkUnitTestAssertion.Assert(contextMenuPopUp.HasActionPresent(UnitTestConstants.CREATE_REPORT_ACTION_HOMEPORTAL,
                UnitTestConstants.FIVE_SECOND_TIMEOUT_IN_SEC),
             "Fail: '{0}' Action is not displayed after clicking on '{1}' action designer portal.", UnitTestConstants.CREATE_REPORT_ACTION_HOMEPORTAL, UnitTestConstants.ALL_ACTION_PORTAL);

            contextMenuPopUp.ClickOnAction(UnitTestConstants.CREATE_REPORT_ACTION_HOMEPORTAL);
            var createEntit = new CreateEntityDialog(homePage, UnitTestConstants.CREATE_REPORT_ACTION_HOMEPORTAL);
            createEntit.SelectTemplate(UnitTestConstants.REPORT);

            // step: On create entity dialog, click on ok button, verify validation messege is displayed for empty report name.
            var entityNameDialog = new CreateEntityNameDialog(homePage);
            FrameworkUnitTestAssertion.Assert(entityNameDialog.NameHasFocus, "Fail: Name field does not has focus on create report entity name dialog.");
            // The name is cleared and Create is pressed while it is empty. This checks the
            // required-name validation, and the dialog stays open for the real name entered below.
            entityNameDialog.ClearName();
            entityNameDialog.EnsureHasRequiredValidaion("Name cannot be empty");
            entityNameDialog.Create();

            // step: Enter report name, verify report name gets exists on designer header, wait for saving.
            reportName = WebTestsHelper.GetUniqueText(UnitTestConstants.REPORT);
            entityNameDialog.Name = reportName;
            entityNameDialog.Create();
            // The report must finish saving before the configuration lookup can find it.
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(UnitTestConstants.TEN_SECOND_TIMEOUT_IN_SEC));

            // step: Get created report id and switch to report designer home page(iframe).
            reportId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(JaltaTec.UnitTests.Tests.Utilities.Helpers.LoginAndGetSessionUserContext(),
                    REPORT_DESIGNER_FOLDER_ID, reportName).FirstOrDefault().GetEntityId();

            var reportDesigner = new ReportDesigner(driver);
            var currentValue = reportDesigner.Header.DesignerEntityName;
            FrameworkUnitTestAssertion.Assert(currentValue == reportName, "Fail: Correct report name is not displayed on designer header, " +
                "expected '" + reportName + "' but getting '" + currentValue + "'");
            reportDesigner.WaitUntilSpinnerGone();

            return reportDesigner;
        }

        /// <summary>
        /// Method to save the changes, run report and assert it is loaded in grid view.
        /// </summary>
        private static RunReportDialog RunReportAndAssertGridViewLoaded(ReportDesigner designer, string reportName)
        {
            // Running the report also saves it. The wait makes sure the save has finished before
            // the run dialog is looked for.
            designer.Header.RunReport();
            designer.Header.WaitForSaving();

            var reportDialog = new RunReportDialog(designer, reportName);

            // step: Switch to view mode 'Grid' from view mode drop down component.
            reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

            // step: Verify entered report is loaded in view mode 'Grid'.
            FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Created report is not loaded in grid view after running it.");
            return reportDialog;
        }

        /// <summary>
        /// Method to close report dialog.
        /// </summary>
        private static void CloseRunReportDialog(RunReportDialog runReportDialog)
        {
            // step: Close the preview dialog, and assert is getting closed.
            runReportDialog.CloseReportDialog();
            FrameworkUnitTestAssertion.Assert(runReportDialog.IsDialogClosed(), "Fail: Run report dialog does not gets closed after clicking on its cross icon.");
        }

        /// <summary>
        /// Method to select chart type.
        /// </summary>
        private static void SelectChartType(RunReportDialog runReportDialog, string chartType)
        {
            // step:  Select 'chart type' from report configuration header dropdown, verify 'chart type' is present and select it.
            runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
            runReportDialog.ReportViewerPart.ReportHeader.ChartsType.ClickOnArrowButton();
            // The chart type is checked to be in the list before selecting it, so a missing type
            // fails with a clear message instead of a failed click.
            FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ReportHeader.ChartsType.HasItem(chartType), "Fail: '" + chartType + "' is not present " +
                "under chart type list displayed after clicking on arrow icon of chart mode content drop down.");
            runReportDialog.ReportViewerPart.ReportHeader.ChartsType.SelectItemFromOpenedList(chartType);
            runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
            runReportDialog.WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Method to verify LegendType property is added or deleted on selection of chart types.
        /// </summary>
        private static void CheckLegendTypeProprty(ReportDesigner designer, string chartType, LegendPosition legendPos, out ComboEditor legendPosition, bool IsLegendTypePresent)
        {
            // step: Select given view mode, verify it is selected, verify legend position and legend type property.
            designer.SelectView(chartType);
            FrameworkUnitTestAssertion.Assert(designer.IsViewSelected(chartType, UnitTestConstants.TEN_SECOND_TIMEOUT_IN_SEC), "Fail: '" + chartType + "' view is not selected " +
                "after after selecting it.");

            // step: Verify by default 'Legend Position' is 'Off'
            // step: Verify 'Legend Type' property is not present by default when 'Legend Position' is selected as 'Off'
            legendPosition = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>(UnitTestConstants.LEGEND_POSITION);
            // The check assumes the view was just selected with default settings, so Legend
            // Position starts as Off and Legend Type is hidden.
            FrameworkUnitTestAssertion.Assert(legendPosition.GetCurrentValue() == UnitTestConstants.LEGEND_POSITION_OFF,
                "Fail: Not getting expected '" + UnitTestConstants.LEGEND_POSITION + "'" + " by default for " + chartType + " chart, " + "Expected is '" +
                 UnitTestConstants.LEGEND_POSITION_OFF + "'" + " and actual is " + "'" + legendPosition.GetCurrentValue() + "'");
            FrameworkUnitTestAssertion.Assert(!designer.RightSideBar.Properties.HasEditorByDataLabel(UnitTestConstants.LEGEND_TYPE),
                "Fail: " + "'" + UnitTestConstants.LEGEND_TYPE + "'" + " property is displayed when " + "'" + UnitTestConstants.LEGEND_POSITION +
                "'" +" is selected as " + "'" + UnitTestConstants.LEGEND_POSITION_OFF + "'" +" by default for " + chartType + " chart");

            // step: Select different legend position from dropdown list and verify legend type property is added for
            legendPosition.ClickOnDropDownButton();
            // Legend Position is expected to offer exactly five items, Off included.
            legendPosition.AssertListItemsCount(5,
                "Fail: Not getting expected count of items under " + "'" + UnitTestConstants.LEGEND_POSITION + "' "  + "property list.", 5);
            // legendPos is matched by its enum name, so each LegendPosition name must equal the
            // text shown in the dropdown.
            legendPosition.SelectItem(legendPos.ToString());

            // step: Verify received selected legend position and 'Legend Type' for specific chart
            FrameworkUnitTestAssertion.Assert(legendPosition.GetCurrentValue() == legendPos.ToString(), 
                string.Format("Fail: '{0}' is not selected as Legend Position after selecting it, getting selected legend position as '{1}'",
                legendPos, legendPosition.GetCurrentValue()));
            // The wait covers both outcomes. When IsLegendTypePresent is false, this check can
            // take up to the full five seconds before it passes.
            FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.HasEditorByDataLabelWithWait(UnitTestConstants.LEGEND_TYPE, UnitTestConstants.FIVE_SECOND_TIMEOUT_IN_SEC) == IsLegendTypePresent,
                string.Format("Fail: Expected '{0}' property is displayed = {1} for {2} chart.", UnitTestConstants.LEGEND_TYPE, IsLegendTypePresent, chartType));
        }
        #endregion // Private method
    }
}
