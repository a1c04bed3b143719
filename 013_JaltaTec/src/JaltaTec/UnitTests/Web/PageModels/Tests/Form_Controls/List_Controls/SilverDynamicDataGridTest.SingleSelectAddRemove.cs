/*
 * Drives a browser through run-flow forms to check that a single-select dynamic data grid is
 * filled and emptied correctly by add and remove buttons and by other form controls, and that its
 * preview panel appears in each placement. Both tests run inside WebTestRunner.RunTest, which
 * supplies the driver. Each test opens a form through RunFlowPage, looks up components by control
 * ID, and drives them. Each test checks the results with FrameworkUnitTestAssertion. After a form
 * is submitted and WaitForFormSubmit returns, the tests look up components again to reach the next
 * form's controls. Row counts and value sequences are checked after every step, so each assertion
 * depends on the exact state left by the steps before it.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Globalization;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
   public partial class SilverDynamicDataGridTest : BaseUnitTest
   {
        /// <summary>
        /// Row count trace for the parent grid: 0 at start, 1 after the first add, 0 after removing
        /// it, 3 after the check box selection, 4 after the second add, and 3 after removing the
        /// second row. The child grid is then emptied one row at a time, and the record from the
        /// second add is read back from the grid on the following form.
        /// </summary>
        [Test]
        public void SingleSelectAddandRemoveButtonTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the form for this case using the credentials inherited from the base test
                // class. Every component below is looked up on this page.
                var RunFlowPage = new RunFlowPage(driver, TestCaseFormIds.DynamicDataGridSingleSelectAddandRemoveButton, UserId , Password);

                var CheckBoxList = RunFlowPage.GetComponentByID<SilverCheckBoxList>(ControlsID.ListControls.CheckBoxList.CheckBoxListForParentDataGridData);
                // SetDataGridMode returns the grid itself, so the mode is set before the variable
                // is first used. The parent grid, which is fed by the check box list and the add
                // button, and the child grid below are separate components.
                var DataGridwithRemoveButton = RunFlowPage.GetComponentByID<SilverDynamicDataGrid>(ControlsID.DynamicDataGridSettings.ParentDataGridWithRemoveButton).SetDataGridMode(DataGridMode.SingleSelect);
                var DataGridRemoveButton = RunFlowPage.GetComponentByID<SilverDynamicDataGrid>(ControlsID.DynamicDataGridSettings.ChildDataGridWhichGetRemoved).SetDataGridMode(DataGridMode.SingleSelect);
                var SubmitButton = RunFlowPage.GetComponentByID<SilverButton>(ControlsID.ListControls.Button.DynamicDataGridSingleSelectSubmitButton);
                var RadioList = RunFlowPage.GetComponentByID<SilverRadioButtonList>(ControlsID.ListControls.RadioButtonList.RadioButtonListForDynamicGridSingleSelect);

                // Both grids get the test culture before any cell value is read or compared.
                DataGridwithRemoveButton.Culture = Culture;
                DataGridRemoveButton.Culture = Culture;

                // Two pairs of add and remove buttons are used: one pair whose data name differs
                // from its button name, and one pair whose remove button has a fixed caption. The
                // parent grid is changed only through the first pair, and the child grid only
                // through the second remove button.
                var AddButtonOnDataGridHasDifferentName = RunFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>(ControlsID.ListControls.Button.DynamicDataGridAddButtonWhichHasDifferentDataAndButtonName);
                var DataGridRemoveButtonHasDifferentName = RunFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>(ControlsID.ListControls.Button.DynamicDataGridRemoveButtonHasDifferentDataAndButtonName);
                
                var AddButtonOnDataGrid = RunFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>(ControlsID.ListControls.Button.DynamicDataGridAddButton);
                var DataGridRemoveButtonWithAlwaysCaption = RunFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>(ControlsID.ListControls.Button.DynamicDataGridRemoveButton);

                var dataGridMode = "Single Select";
                // The later row counts are absolute, so they only add up if the grid starts with
                // no rows.
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.TotalRowCount() == 0, $"{dataGridMode}: Data grid is expected to be empty initially but it is not");
                AddButtonOnDataGridHasDifferentName.Click();

                // The dialog object is built only after the add button has been clicked, so that
                // it binds to the dialog which just opened.
                var PropertyGridDialog = new PropertyGridDialog(RunFlowPage, TestData.PropertyGridDialogAdd);
                var PropertyGrid = PropertyGridDialog.PropertyGrid;
                // Each editor is found by its data label, and the same labels later name the grid
                // columns that the assertions read.
                var AddressInDataGridData = PropertyGrid.GetEditorByDataLabel<StringEditor>(DataLabel.DataGridData.Address);
                AddressInDataGridData.Text = "Mumbai";
                var Experience = PropertyGrid.GetEditorByDataLabel<DigitsEditor>(DataLabel.DataGridData.Experience);
                Experience.Text = "3";
                var FullNameOfData = PropertyGrid.GetEditorByDataLabel<StringEditor>(DataLabel.DataGridData.FullName);
                FullNameOfData.Text = "abc";
                var IsPermanant = PropertyGrid.GetEditorByDataLabel<BoolEditor>(DataLabel.DataGridData.IsPermanant);
                IsPermanant.Value = false;

                // The dialog is submitted and then checked as closed before the grid is inspected.
                PropertyGridDialog.SubmitValueOnPropertyGrid();
                PropertyGrid.IsPropertyGridClosed();

                // assertion
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.TotalRowCountWithWait(1, TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), $"{dataGridMode}: Expected rowcount does not match after adding data by using 'Dynamic Data Grid Add Button' which has different data name and button name. Expected row count: '1' and actual row count: '{DataGridwithRemoveButton.TotalRowCount()}'");

                // Here value holds the experience entered in the first dialog. It is reassigned
                // before the second add, and that new value is what the check on the following
                // form compares against.
                var value = "3";
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.IsCellValueMatched(RowNumber.FirstRow, DataLabel.DataGridData.Experience, value.ToString(cultureInfo)), $"{dataGridMode} : data grid cell value of {DataLabel.DataGridData.Experience} column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.IsCellValueMatched(RowNumber.FirstRow, DataLabel.DataGridData.FullName, "abc"), $"{dataGridMode} : data grid cell value of {DataLabel.DataGridData.FullName} column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.IsCellValueMatched(RowNumber.FirstRow, DataLabel.DataGridData.IsPermanant, "false"), $"{dataGridMode} : data grid cell value of {DataLabel.DataGridData.IsPermanant} column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.IsCellValueMatched(RowNumber.FirstRow, DataLabel.DataGridData.Address, "Mumbai"), $"{dataGridMode} : data grid cell value of {DataLabel.DataGridData.Address} column of 1st row does not matched after adding data by click on 'Data grid add button'");

                // The new row is not selected automatically, so the explicit SelectRow call below
                // is needed before the remove button has a row to act on.
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.HasRowSelected(RowNumber.FirstRow) == false, $"{dataGridMode}: first row should not be selected if 'Auto select first row' set to false after adding data by data grid add button on data grid, but it is selected");

                // Removing the only selected row should bring the count back to zero. That
                // confirms the remove button acts on the grid even though its data name and button
                // name differ.
                DataGridwithRemoveButton.SelectRow(1);
                DataGridRemoveButtonHasDifferentName.Click();
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.TotalRowCountWithWait(0, TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), $"{dataGridMode}: data grid expected to be empty after removing data from it by using 'Dynamic Data Grid Remove Button' which has different data name and button name. Expected row count is '0' and actual row count is '{DataGridwithRemoveButton.TotalRowCount()}'");

                // Choosing three names in the check box list fills the parent grid through the
                // form's data flow. No add button is involved in this step.
                CheckBoxList.Selected = new string[] { TestData.employeeNames.ElementAt(0),  TestData.employeeNames.ElementAt(1), TestData.employeeNames.ElementAt(2)};
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.TotalRowCountWithWait(3, TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), $"{dataGridMode}: data grid expected rows count is 3 after selecting employees from check box list control but getting '{DataGridwithRemoveButton.TotalRowCount()}'");
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.HasRowSelected(RowNumber.FirstRow) == false, $"{dataGridMode}: first row should not be selected on data grid if 'Auto select first row' set to false after selecting employees from check box list control, but it is selected");

                // The full-name column must match the employee names in order, and the match is
                // retried for up to ten attempts or seconds according to the helper's last
                // argument.
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.HasCellsValueMatchedByColumnNameWithWait(DataLabel.DataGridData.FullName, TestData.employeeNames, 10), $"{dataGridMode}: data flow not working on 'Auto Select First Row False' data grid, expected '{DataLabel.DataGridData.FullName}' values should get matched along with sequence, but it is not.");

                // A second add reuses the same dialog steps but also sets a date of birth. That
                // date is later parsed back from the grid on the following form.
                AddButtonOnDataGridHasDifferentName.Click();
                PropertyGridDialog = new PropertyGridDialog(RunFlowPage, TestData.PropertyGridDialogAdd);
                PropertyGrid = PropertyGridDialog.PropertyGrid;
                AddressInDataGridData = PropertyGrid.GetEditorByDataLabel<StringEditor>(DataLabel.DataGridData.Address);
                AddressInDataGridData.Text = "Dehli";
                Experience = PropertyGrid.GetEditorByDataLabel<DigitsEditor>(DataLabel.DataGridData.Experience);
                // value now holds the second record's experience, and only this value is checked
                // after the submit.
                value = "5";
                Experience.Text = value;
                FullNameOfData = PropertyGrid.GetEditorByDataLabel<StringEditor>(DataLabel.DataGridData.FullName);
                FullNameOfData.Text = "xyz";
                IsPermanant = PropertyGrid.GetEditorByDataLabel<BoolEditor>(DataLabel.DataGridData.IsPermanant);
                IsPermanant.Value = false;
                DateAndTimeEditor DOB = PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>(DataLabel.DataGridData.DOB);
                DateTime date = new DateTime(2008, 1, 1, 5, 20, 0);
                // The editor picks the date and time from its calendar, and the second argument is
                // passed as true.
                DOB.SelectDateTimeFromCalendar(date, true);

                PropertyGridDialog.SubmitValueOnPropertyGrid();
                PropertyGrid.IsPropertyGridClosed();

                // assertion
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.TotalRowCountWithWait(4, TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), $"{dataGridMode}: data grid expected rows count is 4 after adding data to it by 'Dynamic Data Grid Add Button' but getting '{DataGridwithRemoveButton.TotalRowCount()}'");
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.HasCellsValueMatchedByColumnNameWithWait(DataLabel.DataGridData.FullName, new string[] { TestData.employeeNames.ElementAt(0), TestData.employeeNames.ElementAt(1), TestData.employeeNames.ElementAt(2), "xyz" }, 10), $"{dataGridMode}: data not get added by 'Data grid add button', expected '{DataLabel.DataGridData.FullName}' column values should get matched along with sequence, but it is not.");
                // The added record is expected in the fourth row, after the three rows that came
                // from the check box list.
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.IsCellValueMatched(RowNumber.FourthRow, DataLabel.DataGridData.FullName, "xyz"), $"{dataGridMode} : data grid cell value of {DataLabel.DataGridData.FullName} column of 1st row does not matched after adding data by click on 'Data grid add button'");

                // With rows e0, e1, e2 and xyz, selecting the second row and removing it should
                // leave e0, e2 and xyz, which is what the next two assertions expect.
                DataGridwithRemoveButton.SelectRow(RowNumber.SecondRow);
                DataGridRemoveButtonHasDifferentName.Click();
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.TotalRowCountWithWait(3, TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), $"{dataGridMode}: data grid expected rows count is 3 after removing data from it by 'Dynamic Data Grid Remove Button' but getting '{DataGridwithRemoveButton.TotalRowCount()}'");
                FrameworkUnitTestAssertion.Assert(DataGridwithRemoveButton.HasCellsValueMatchedByColumnNameWithWait(DataLabel.DataGridData.FullName, new string[] {TestData.employeeNames.ElementAt(0), TestData.employeeNames.ElementAt(2), "xyz" }, 10), $"{dataGridMode}: data not get removed by 'Data grid remove button', expected '{DataLabel.DataGridData.FullName}' column values should get matched along with sequence, but it is not.");

                DataGridwithRemoveButton.SelectRow(3);

                // Choosing the second employee in the radio list makes the data flow select that
                // employee's row in the child grid. The assertion expects it at row 2.
                RadioList.SelectedItem = TestData.employeeNames.ElementAt(1);
                FrameworkUnitTestAssertion.Assert(DataGridRemoveButton.HasRowSelected(2), $"{dataGridMode}: Second row does not selected on data grid after selecting value from radio list control which trigger the data flow which in return select the datagrid row.");
                // The first click removes the selected row, leaving employees 0 and 2. Two more
                // clicks follow with no new selection, and the expected lists show employee 2
                // removed next and then employee 0.
                DataGridRemoveButtonWithAlwaysCaption.Click();

                FrameworkUnitTestAssertion.Assert(DataGridRemoveButton.TotalRowCountWithWait(2, TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), $"{dataGridMode}: data grid expected rows count is 2 but getting '{DataGridRemoveButton.TotalRowCount()}'");
                FrameworkUnitTestAssertion.Assert(DataGridRemoveButton.HasCellsValueMatchedByColumnNameWithWait(DataLabel.DataGridData.FullName, new string[] { TestData.employeeNames.ElementAt(0), TestData.employeeNames.ElementAt(2) }, 10), $"{dataGridMode}: First name column values does not matched");

                DataGridRemoveButtonWithAlwaysCaption.Click();

                FrameworkUnitTestAssertion.Assert(DataGridRemoveButton.TotalRowCountWithWait(1, TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), $"{dataGridMode}: data grid expected rows count is 1 but getting '{DataGridRemoveButton.TotalRowCount()}'");
                FrameworkUnitTestAssertion.Assert(DataGridRemoveButton.HasCellsValueMatchedByColumnNameWithWait(DataLabel.DataGridData.FullName, new string[] { TestData.employeeNames.ElementAt(0) }, 10), $"{dataGridMode}: First name column value does not matched");

                DataGridRemoveButtonWithAlwaysCaption.Click();

                FrameworkUnitTestAssertion.Assert(DataGridRemoveButton.TotalRowCountWithWait(0, TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), $"{dataGridMode}: data grid expected rows count is 0 but getting '{DataGridRemoveButton.TotalRowCount()}'");
                // With the child grid empty, choosing another radio item must not bring rows back,
                // so the count is checked again at zero.
                RadioList.SelectedItem = TestData.employeeNames.ElementAt(0);
                FrameworkUnitTestAssertion.Assert(DataGridRemoveButton.TotalRowCountWithWait(0, TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), $"{dataGridMode}: data grid expected rows count is 0 but getting '{DataGridRemoveButton.TotalRowCount()}'");

                // After the submit, the page shows the next form, whose multiple-select grid
                // displays the record entered in the second dialog.
                SubmitButton.Click();
                RunFlowPage.WaitForFormSubmit();

                var DataGridwithMultipleSelect = RunFlowPage.GetComponentByID<SilverDynamicDataGrid>(ControlsID.DynamicDataGridSettings.ParentDataGridMultipleSelect).SetDataGridMode(DataGridMode.MultipleSelect);
                DataGridwithMultipleSelect.Culture = Culture;

                // value is still the experience from the second dialog at this point, so these
                // four checks match that record in the first row of the new grid.
                FrameworkUnitTestAssertion.Assert(DataGridwithMultipleSelect.IsCellValueMatched(RowNumber.FirstRow, DataLabel.DataGridData.Experience, value.ToString(cultureInfo)), $"{dataGridMode} : data grid cell value of {DataLabel.DataGridData.Experience} column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(DataGridwithMultipleSelect.IsCellValueMatched(RowNumber.FirstRow, DataLabel.DataGridData.FullName, "xyz"), $"{dataGridMode} : data grid cell value of {DataLabel.DataGridData.FullName} column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(DataGridwithMultipleSelect.IsCellValueMatched(RowNumber.FirstRow, DataLabel.DataGridData.IsPermanant, "false"), $"{dataGridMode} : data grid cell value of {DataLabel.DataGridData.IsPermanant} column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(DataGridwithMultipleSelect.IsCellValueMatched(RowNumber.FirstRow, DataLabel.DataGridData.Address, "Dehli"), $"{dataGridMode} : data grid cell value of {DataLabel.DataGridData.Address} column of 1st row does not matched after adding data by click on 'Data grid add button'");

                var DOBValue = DataGridwithMultipleSelect.GetCellValuesFromAllrowsByColumnName(DataLabel.DataGridData.DOB);
                // If the cell text does not parse in the test culture, cellValue is left as the
                // default DateTime. The comparison that follows then fails, so unreadable text is
                // still reported.
                DateTime.TryParse(DOBValue.First(), new CultureInfo(Culture), DateTimeStyles.None, out DateTime cellValue);
                FrameworkUnitTestAssertion.Assert(cellValue.Equals(date), $"Fail: DOB value does not matched. Expected is '{date}' and actual is '{cellValue}'");
            });
        }

        /// <summary>
        /// Steps through three submitted forms on one page object. The first checks outside and
        /// right-side preview panels, the second checks inline and tooltip panels, and the third
        /// checks an outside panel shown without actions.
        /// </summary>
        [Test]
        public void PreviewPanelTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var OutsidePanelForm = new RunFlowPage(driver, TestCaseFormIds.DynamicDataGridPreviewPanelOutside, UserId, Password);

                // Each grid here shows its preview panel in a different placement. Both are set to
                // single select, so that selecting a row fills the panel.
                var DataGridWithOutsidePanel = OutsidePanelForm.GetComponentByID<SilverDynamicDataGrid>(ControlsID.DynamicDataGridSettings.DataGridWithOutside).SetDataGridMode(DataGridMode.SingleSelect);
                var DataGridWithRightSidePanel = OutsidePanelForm.GetComponentByID<SilverDynamicDataGrid>(ControlsID.DynamicDataGridSettings.DataGridWithRightSide).SetDataGridMode(DataGridMode.SingleSelect);

                var SubmitButton = OutsidePanelForm.GetComponentByID<SilverButton>(ControlsID.ListControls.Button.DataGridPreviewSettingsSubmitButton);

                DataGridWithOutsidePanel.Culture = Culture;
                DataGridWithRightSidePanel.Culture = Culture;
                // Both grids must report as loaded before any preview panel check, because the
                // panel checks below rely on the grid being present.
                FrameworkUnitTestAssertion.Assert(DataGridWithOutsidePanel.IsLoaded, $"Fail: Data grid with preview panel as outside is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(DataGridWithRightSidePanel.IsLoaded, $"Fail: Data grid with preview panel as rightSide is not loaded on form load");

                // The outside panel is expected to be open on form load without any row being
                // selected. Its position and the actions shown in it are checked in the next two
                // lines.
                FrameworkUnitTestAssertion.Assert(DataGridWithOutsidePanel.IsPreviewPanelOpenedWithWait(TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), "Data grid: Preview panel not opened at outside mode.");
                FrameworkUnitTestAssertion.Assert(DataGridWithOutsidePanel.PreviewPanelPositionMatched(Preview.Outside), "Data grid: Preview panel not opened at outside mode.");
                FrameworkUnitTestAssertion.Assert(DataGridWithOutsidePanel.ShowActionsInPreviewPanel(), "Preview panel does not show Actions when 'Show Action In Preview Panel' is set to true");

                // Selecting each row in turn should refresh the panel with that row's name text.
                // Checking two rows confirms that the panel follows the selection and does not
                // keep the first row's data.
                DataGridWithRightSidePanel.SelectRow(RowNumber.FirstRow);
                DataGridWithRightSidePanel.AssertPreviewPanelData("Name: admin@company.example", "Outside");
                DataGridWithRightSidePanel.SelectRow(RowNumber.SecondRow);
                DataGridWithRightSidePanel.AssertPreviewPanelData("Name: designer@company.example", "Outside");

                // The right-side panel is checked for being open and correctly placed only after
                // rows have been selected in that grid.
                FrameworkUnitTestAssertion.Assert(DataGridWithRightSidePanel.IsPreviewPanelOpenedWithWait(TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), "Data grid: Preview panel not opened at rightside mode.");
                FrameworkUnitTestAssertion.Assert(DataGridWithRightSidePanel.PreviewPanelPositionMatched(Preview.RightSide), "Data grid: Preview panel not opened at rightside mode.");

                DataGridWithOutsidePanel.SelectRow(RowNumber.FirstRow);
                DataGridWithOutsidePanel.AssertPreviewPanelData("Name: admin@company.example", "Rightside");
                DataGridWithOutsidePanel.SelectRow(RowNumber.SecondRow);
                DataGridWithOutsidePanel.AssertPreviewPanelData("Name: designer@company.example", "Rightside");

                // The submit leads to the second form. The label lookup that follows confirms the
                // page has moved on before the grids are read again.
                SubmitButton.Click();
                OutsidePanelForm.WaitForFormSubmit();
                var showPreviewPanelAsInline = OutsidePanelForm.GetComponentByID<SilverLabel>(ControlsID.DynamicDataGridSettings.ShowPreviewPanelAsInline);
                FrameworkUnitTestAssertion.Assert(showPreviewPanelAsInline.IsLoaded, "Label as Inline is not loaded on the second form");

                // The same control IDs are used again on the second form, and the grids are looked
                // up afresh instead of reusing the first form's objects. Culture and mode have to
                // be set again for the same reason.
                var DataGridWithInlinePanel = OutsidePanelForm.GetComponentByID<SilverDynamicDataGrid>(ControlsID.DynamicDataGridSettings.DataGridWithOutside).SetDataGridMode(DataGridMode.SingleSelect);
                var DataGridWithTooltipPanel = OutsidePanelForm.GetComponentByID<SilverDynamicDataGrid>(ControlsID.DynamicDataGridSettings.DataGridWithRightSide).SetDataGridMode(DataGridMode.SingleSelect);

                // The submit button is also looked up again, so that the next click goes to the
                // second form's button.
                SubmitButton = OutsidePanelForm.GetComponentByID<SilverButton>(ControlsID.ListControls.Button.DataGridPreviewSettingsSubmitButton);

                DataGridWithInlinePanel.Culture = Culture;
                DataGridWithTooltipPanel.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(DataGridWithInlinePanel.IsLoaded, $"Fail: Data grid with preview panel as inline is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(DataGridWithTooltipPanel.IsLoaded, $"Fail: Data grid with preview panel as tooltip is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(DataGridWithInlinePanel.IsPreviewPanelOpenedWithWait(TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), "Data grid: Preview panel not opened at inline mode.");
                FrameworkUnitTestAssertion.Assert(DataGridWithInlinePanel.PreviewPanelPositionMatched(Preview.Inline), "Data grid: Preview panel not opened at inline mode.");

                // As on the first form, selecting two rows one after the other checks that the
                // inline panel content follows the selected row.
                DataGridWithInlinePanel.SelectRow(RowNumber.FirstRow);
                DataGridWithInlinePanel.AssertPreviewPanelData("Name: admin@company.example", "Inline");
                DataGridWithInlinePanel.SelectRow(RowNumber.SecondRow);
                DataGridWithInlinePanel.AssertPreviewPanelData("Name: designer@company.example", "Inline");

                // For the tooltip grid, a row is selected before the panel is checked for being
                // open and for its placement, unlike the grids checked earlier.
                DataGridWithTooltipPanel.SelectRow(RowNumber.SecondRow);
                FrameworkUnitTestAssertion.Assert(DataGridWithTooltipPanel.IsPreviewPanelOpenedWithWait(TimeSpan.FromSeconds(WaitDuration.FIVE_SECONDS)), "Data grid: Preview panel not opened at tooltip mode.");
                FrameworkUnitTestAssertion.Assert(DataGridWithTooltipPanel.PreviewPanelPositionMatched(Preview.Tooltip), "Data grid: Preview panel not opened at tooltip mode.");
                DataGridWithTooltipPanel.AssertPreviewPanelData("Name: designer@company.example", "Tooltip");

                // The submit leads to the third form, which has only the outside grid with actions
                // turned off.
                SubmitButton.Click();
                OutsidePanelForm.WaitForFormSubmit();
                var ShowPreviewPanelAsOutsideWithNoActions = OutsidePanelForm.GetComponentByID<SilverLabel>(ControlsID.DynamicDataGridSettings.ShowPanelAsOutsideWithNoActions);
                FrameworkUnitTestAssertion.Assert(ShowPreviewPanelAsOutsideWithNoActions.IsLoaded, "Label as Outside With No Actions is not loaded on the third form");

                var DataGridAsOutsideWithNoAction = OutsidePanelForm.GetComponentByID<SilverDynamicDataGrid>(ControlsID.DynamicDataGridSettings.DataGridWithOutside).SetDataGridMode(DataGridMode.SingleSelect);
                DataGridAsOutsideWithNoAction.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(ShowPreviewPanelAsOutsideWithNoActions.IsLoaded, $"Fail: Data grid with outside panel with no actions as inline is not loaded on form load");

                // This form gets twenty seconds for the panel to open instead of the five seconds
                // used earlier. Once it is open, the panel is expected to show no actions.
                FrameworkUnitTestAssertion.Assert(DataGridAsOutsideWithNoAction.IsPreviewPanelOpenedWithWait(TimeSpan.FromSeconds(WaitDuration.TWENTY_SECONDS)), "Data grid: Preview panel not opened as Outside mode when Show Action In Preview is set to false.");
                FrameworkUnitTestAssertion.Assert(DataGridAsOutsideWithNoAction.ShowActionsInPreviewPanel() == false, "Action is shown on Preview Panel when 'Show Action In Preview' is set to false.");
            });
        }
    }
}
