/*
 * Selenium UI tests for the inline-edit mode of the advanced data grid, each run inside
 * WebTestRunner.RunTest with a browser driver. The data-flow test opens a two-form flow. On the
 * first form it checks four grids filled by startup, auto-run, value-change and trigger data
 * flows. It then clicks a button, waits for the submit, and checks how two advanced grids on the
 * second form feed two dynamic data grids. The validation test types bad and good values into
 * cells of three grids and checks that validation markers and custom messages appear and then
 * clear. Every step relies on the page state left by the step before it, so the order of calls
 * matters.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverAdvancedDataGridTest: BaseUnitTest
    {
        /// <summary>
        /// To verify data flow capability of Advanced Data Grid Control with select mode - "Inline Edit Mode".
        /// </summary>
        [Test]
        public void InlineEditModeDataFlowTest()
        {
            // The whole test body runs inside the lambda, and every page object below is built
            // from the driver it passes in.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow page by its ID string, using the UserId and Password that this
                // class gets from outside this method.
                var dashboard = new RunFlowPage(driver, "062e7430-b029-11e8-9c3c-902b34b3f4ae", UserId, Password);
                // Waits out the portal spinner first, so the component lookups below do not run
                // against a page that is still loading.
                dashboard.WaitForPortalSpinner();

                //Verify Advanced Grid,  whose data flow runs on form startup.

                var firstbtn = dashboard.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                // SetDataGridMode is chained onto the lookup, and its return value is the grid
                // object the rest of the test uses. That is why mode and culture are set before
                // any view check.
                var advGridControl = dashboard.GetComponentByID<SilverAdvancedDataGrid>("538f23ff-aa13-4c7d-9b77-fc2c20449b51").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                // Culture comes from the class and is set on every grid object before that grid is
                // queried. The same pattern repeats for each grid below.
                advGridControl.Culture = Culture;

                // The grid view must report loaded before its rows are counted. Otherwise the
                // count below would fail for a reason other than the data flow.
                FrameworkUnitTestAssertion.Assert(advGridControl.AdvancedGridView.IsViewLoaded(), $"Fail: On 1st form Advanced Data Grid which gets value via data flow at startup does not loaded with grid view");
                // Expects 5 rows from the startup flow, allowing up to five seconds. The failure
                // message reads the live count again so the report shows what was actually there.
                FrameworkUnitTestAssertion.Assert(advGridControl.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: On 1st form 'Run At Startup' data flow not working. Data row count does not match Expected: '5' and Getting: '{advGridControl.AdvancedGridView.GetDataRowsCount()}'");

                // Opens row "1" of the Full Name column for editing. The failure message below
                // calls this the second cell, so row ids here count from "0".
                advGridControl.EditCell("1", "Full Name", 0);
                // IsCellEditable takes the same row, column and trailing number as EditCell, plus
                // a four-second bound, so the two calls must be kept in step.
                FrameworkUnitTestAssertion.Assert(advGridControl.IsCellEditable("1","Full Name", 0, TimeSpan.FromSeconds(4)), "Fail: Full name column's second cell is non editable, after clicking on it.");

                //Verify advance grid which gets value via data flow with auto run.

                var advGridControlTwo = dashboard.GetComponentByID<SilverAdvancedDataGrid>("d2bb41b2-4fb8-4be0-ac9b-21e77a0084c1").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                // The second grid gets the same mode and culture setup as the first before
                // anything is read from it.
                advGridControlTwo.Culture = Culture;

                // The second grid is fed by an auto-run flow, so its view is checked before its
                // rows.
                FrameworkUnitTestAssertion.Assert(advGridControlTwo.AdvancedGridView.IsViewLoaded(), $"Fail: On 1st form Advanced Data Grid which gets value via data flow by autoflow does not loaded with grid view");
                // The auto-run flow is given a twenty-second bound, four times the startup check's
                // five seconds, before 3 rows are expected.
                FrameworkUnitTestAssertion.Assert(advGridControlTwo.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(20)), $"Fail: On 1st form 'Auto Run' data flow not working. Data row count does not match Expected: '3' and Getting: '{advGridControlTwo.AdvancedGridView.GetDataRowsCount()}'");
                // Re-checks the first grid's open Full Name cell after the auto-run flow has
                // filled the second grid. This proves the earlier edit state survives another flow
                // running on the same form.
                FrameworkUnitTestAssertion.Assert(advGridControl.IsCellEditable("1","Full Name", 0, TimeSpan.FromSeconds(4)), "Fail: On 1st form editable Full name column's second cell gets non-editable when auto run data flow is executed.");

                //Verify Advance grid which gets value via data flow with value change.

                var checkBoxList = dashboard.GetComponentByID<SilverCheckBoxList>("cc80c097-befd-411b-a193-c3bcbc92827e");
                // Waits for the check boxes to render before selecting. Setting Selected earlier
                // would have nothing to act on.
                checkBoxList.WaitForCheckBoxes();
                // Selecting these three names is what fires the value-change flow. The third grid
                // is expected to show one row per selected name, giving 3 rows.
                checkBoxList.Selected = new[] { "James Bond", "Ravi Mehta", "Arjun Patil" };

                var advGridControlThree = dashboard.GetComponentByID<SilverAdvancedDataGrid>("8bf92e87-79f9-423c-ab58-011bd80f6c1b").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                // Culture is set on the third grid only after the selection has been made, and
                // before the grid is read.
                advGridControlThree.Culture = Culture;

                // Loaded-view check for the grid fed by the value-change flow.
                FrameworkUnitTestAssertion.Assert(advGridControlThree.AdvancedGridView.IsViewLoaded(), "Fail: On 1st formAdvanced Data Grid which gets value via data flow at value change does not loaded with grid view");
                // Three names were selected at the step above, so 3 rows are expected within four
                // seconds.
                FrameworkUnitTestAssertion.Assert(advGridControlThree.AdvancedGridView.MatchDataRowsCountWithWait(3,TimeSpan.FromSeconds(4)), $"Fail: On 1st form data flow not working on data grid with inline edit mode for 'Value changed' event. Data row count does not match Expected: '3' and Getting: '{advGridControlThree.AdvancedGridView.GetDataRowsCount()}'");

                // Unchecking one of the three names fires the value-change flow a second time. The
                // expected count therefore drops from 3 to 2.
                checkBoxList.Uncheck(new[] { "Arjun Patil" });
                // Waits for the check boxes again after the uncheck, before the row count is
                // re-read.
                checkBoxList.WaitForCheckBoxes();
                // The count of 2 here follows from the uncheck at the step above. Changing the
                // selected names means changing both this number and the 3 above.
                FrameworkUnitTestAssertion.Assert(advGridControlThree.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(4)), $"Fail: On 1st form data flow not working on data grid with inline edit mode for 'Value changed' event for the second time. Data row count does not match Expected: '2' and Getting: '{advGridControlThree.AdvancedGridView.GetDataRowsCount()}'");

                //Verify Advance grid which gets value via data flow by Trigger.
                var button = dashboard.GetComponentByID<SilverEventButton>("852d1d77-4f2d-47c1-8cb4-fe1b5d46201a");
                // The trigger flow fires on this click, so the fourth grid's lookup and its checks
                // must come after it.
                button.Click();

                var advGridControlFour = dashboard.GetComponentByID<SilverAdvancedDataGrid>("3a01dfa4-368a-432f-81c7-38043bbe255a").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                // The fourth grid's culture is set after the trigger click and before its view is
                // checked.
                advGridControlFour.Culture = Culture;

                // Loaded-view check for the grid fed by the trigger event.
                FrameworkUnitTestAssertion.Assert(advGridControlFour.AdvancedGridView.IsViewLoaded(), $"Fail: On 1st form Advanced Data Grid which gets value via data flow by trigger event does not loaded with grid view");
                // Expects 2 rows from the triggered flow, within four seconds.
                FrameworkUnitTestAssertion.Assert(advGridControlFour.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(4)), $"Fail: On 1st form data flow not working on data grid with inline edit mode for 'triggerd' event by click on event button. Data row count does not match Expected: '2' and Getting: '{advGridControlFour.AdvancedGridView.GetDataRowsCount()}'");

                // Clicks the button looked up at the start of the first form. The first form's
                // checks must all be finished before this point.
                firstbtn.Click();

                // Blocks until the submit completes. Every lookup after this line targets the
                // second form, so it must not move above this wait.
                dashboard.WaitForFormSubmit();

                //Check if form is submitted.
                var submitButton = dashboard.GetComponentByID<SilverButton>("58c50d43-b5f7-44bd-95f3-e2cd4264f47f");
                // The button's IsLoaded state is used as proof that the second form is showing.
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded,"Fail: On 2nd form, Silver button is not loaded");

                //Verify Data grid which gets value via data flow triggered by Advance data grid selection change event.

                var dataGridControl = dashboard.GetComponentByID<SilverDynamicDataGrid>("0ad221ae-3ffb-400d-b189-7c7f26b7df60").SetDataGridMode(DataGridMode.SingleSelect);
                // Both dynamic data grids are put in single-select mode, unlike the advanced
                // grids, which stay in inline-edit mode.
                dataGridControl.Culture = Culture;
                // Only the loaded state is checked here. The row counts are checked further down,
                // after both advanced grids have loaded.
                FrameworkUnitTestAssertion.Assert(dataGridControl.IsLoaded,"Fail: On 2nd form, Data Grid is not loaded");

                var dataGridControlTwo = dashboard.GetComponentByID<SilverDynamicDataGrid>("f28dfc6c-0a87-4b45-a09a-17cce8d8a7fa").SetDataGridMode(DataGridMode.SingleSelect);
                // Culture setup for the second dynamic data grid.
                dataGridControlTwo.Culture = Culture;
                // Loaded-state check for the second dynamic data grid.
                FrameworkUnitTestAssertion.Assert(dataGridControlTwo.IsLoaded,"Fail: On 2nd form, Data Grid is not loaded");

                var advancedGridControl = dashboard.GetComponentByID<SilverAdvancedDataGrid>("0bce90b1-81ad-4ce2-861c-48df440e5542").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                // Culture setup for the first advanced grid on the second form.
                advancedGridControl.Culture = Culture;

                // Waits for this grid's own spinner before the view check, since the grid loads
                // after the form itself.
                advancedGridControl.WaitUntilSpinnerGone();
                // Loaded-view check for the first advanced grid on the second form.
                FrameworkUnitTestAssertion.Assert(advancedGridControl.AdvancedGridView.IsViewLoaded(), $"Fail: On 2nd form Advanced Data Grid which triggers data flow on its selection change event does not loaded with grid view");

                //Verify Data grid which gets value via data flow triggered by Advance data grid value change event.

                var advancedGridControlTwo = dashboard.GetComponentByID<SilverAdvancedDataGrid>("8d685955-81f0-4b35-b527-91cb6565b085").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                // Culture setup for the second advanced grid on the second form.
                advancedGridControlTwo.Culture = Culture;

                // The second advanced grid gets the same spinner wait before its view check.
                advancedGridControlTwo.WaitUntilSpinnerGone();
                // Loaded-view check for the second advanced grid on the second form.
                FrameworkUnitTestAssertion.Assert(advancedGridControlTwo.AdvancedGridView.IsViewLoaded(), $"Fail: On 2nd form Advanced Data Grid which triggers data flow on its value change event does not loaded with grid view");

                //Check if advaned data grid has constant data pulled into it without any other action
                FrameworkUnitTestAssertion.Assert(advancedGridControl.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: On 2nd form first advanced data grid control does not display the provided constant data. Data row count does not match. Expected: '2' and Getting: '{advancedGridControl.AdvancedGridView.GetDataRowsCount()}'");

                //Check if data grid gets value via data flow which is run on form startup.
                FrameworkUnitTestAssertion.Assert(dataGridControl.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: On 2nd form data grid 1 does not get value from advanced data grid 1 via data flow on startup, expected row count is '2' and getting '{dataGridControl.TotalRowCount()}'");
                //Second Advanced Data Grid

                FrameworkUnitTestAssertion.Assert(advancedGridControlTwo.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: On 2nd form second advanced data grid control does not display the provided constant data. Data row count does not match. Expected: '2' and Getting: '{advancedGridControlTwo.AdvancedGridView.GetDataRowsCount()}'");

                //Check if another data grid does not gets value via data flow which is run on form startup.
                FrameworkUnitTestAssertion.Assert(dataGridControlTwo.TotalRowCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail: On 2nd form data grid 2 expected to be empty, expected row count is '0' and getting '{dataGridControlTwo.TotalRowCount()}'");

                // Edits row 0's Full Name to "David" before selecting a row. The selection-change
                // flow should then carry the edited value into data grid 1.
                advancedGridControl.EditCellSetValue(0, "Full Name", "David", 0);
                // Selecting row "1" is what fires the selection-change flow.
                advancedGridControl.AdvancedGridView.SelectRowById("1");

                // Confirms that row "1" is selected before checking the grid that depends on it.
                FrameworkUnitTestAssertion.Assert(advancedGridControl.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(10)), "Fail: On 2nd form, Row does not get selected after clicking on it");
                // The row count stays at 2, the same as after startup. Only the cell values are
                // expected to change.
                FrameworkUnitTestAssertion.Assert(dataGridControl.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: On 2nd form data grid 1 does not get value from advanced data grid 1 via data flow on selection change event, expected row count is '2' and getting '{dataGridControl.TotalRowCount()}'");

                // Row 0 was renamed to "David" and row 1 is expected to stay "Tom". This array is
                // shared by both value checks below, so both dynamic grids must end with the same
                // names.
                var expectedColumnDataSecond = new[] { "David", "Tom" };

                // Compares the FullName column of data grid 1 against the expected names, allowing
                // ten seconds. On failure the actual values are joined with commas for the report.
                FrameworkUnitTestAssertion.Assert(dataGridControl.HasCellsValueMatchedByColumnNameWithWait("FullName", expectedColumnDataSecond, timeout: 10), "Fail: On 2nd form data grid does not get updated value via data flow which gets triggered on advanced data grid selection change event, Expected: " + String.Join(",", expectedColumnDataSecond) + " and Actual: " + string.Join(",", dataGridControl.GetCellValuesFromAllrowsByColumnName("FullName")));

                // The same edit on the second advanced grid is what fires its value-change flow.
                // Data grid 2 was empty until now.
                advancedGridControlTwo.EditCellSetValue(0, "Full Name", "David", 0);

                // Per the failure message, finishing the edit moves focus by Tab to the Experience
                // cell of the same row. This is checked before data grid 2 is read.
                FrameworkUnitTestAssertion.Assert(advancedGridControlTwo.IsCellEditable("0","Experience", 1, TimeSpan.FromSeconds(10)),"Fail: On 2nd form, advanced data grid 2 'Experience' cell does not become editable after clicking on the tab");
                // Data grid 2 is expected to go from 0 rows to 2 rows once the value-change flow
                // has run.
                FrameworkUnitTestAssertion.Assert(dataGridControlTwo.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: On 2nd form data grid 2 does not get data via data flow which gets triggered via value change event of advanced data grid 2, expected row count is '2' and getting '{dataGridControlTwo.TotalRowCount()}'");
                // Data grid 2 must end with the same FullName values as data grid 1, "David" then
                // "Tom".
                FrameworkUnitTestAssertion.Assert(dataGridControlTwo.HasCellsValueMatchedByColumnNameWithWait("FullName", expectedColumnDataSecond, timeout: 10), "Fail: On 2nd form data grid does not get updated value via data flow which gets triggered on advanced data grid value change event, Expected: " + String.Join(",", expectedColumnDataSecond) + " and Actual: " + string.Join(",", dataGridControlTwo.GetCellValuesFromAllrowsByColumnName("FullName")));
            });
        }

        /// <summary>
        /// To verify Cell's validation in Inline Edit mode.
        /// </summary>
        [Test]
        public void InlineEditCellsValidationTest()
        {
            // Second test, run the same way inside WebTestRunner.RunTest.
            WebTestRunner.RunTest(driver =>
            {
                // Opens a different flow page from the data-flow test, using the same credentials.
                var dashboard = new RunFlowPage(driver, "d2ea7059-c253-11e8-9c45-902b34b3f4ae", UserId, Password);
                // Waits out the portal spinner before any component lookups.
                dashboard.WaitForPortalSpinner();

                //Verify cell validation for Advance data grid with default & custom column validation in inline edit mode.
                
                var advancedGridControl = dashboard.GetComponentByID<SilverAdvancedDataGrid>("e5e4a5c6-6d12-4999-a82b-1ddd9bd2db6e").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                // The first grid has every column editable and the second only some, according to
                // the load messages below.
                var advancedGridControlTwo = dashboard.GetComponentByID<SilverAdvancedDataGrid>("109ff4a3-e9bf-4348-aaf0-eb4c0754374b").SetDataGridMode(AdvancedDataGridMode.InlineEdit);

                // The button is looked up now but only clicked at the end, after every validation
                // check.
                var button = dashboard.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

                // Culture is set on both grids before they are edited.
                advancedGridControl.Culture = Culture;
                advancedGridControlTwo.Culture = Culture;

                //Verify if all editable column grid is loaded.
                FrameworkUnitTestAssertion.Assert(advancedGridControl.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit grid mode not loaded with grid view where all columns were editable");
                //Verify if some editable column grid is loaded.
                FrameworkUnitTestAssertion.Assert(advancedGridControlTwo.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit grid mode not loaded with grid view where some columns are editable");


                // The trailing number differs between grids for the same column name: Experience
                // is 2 here and 1 on the second grid. It is therefore not shared between grids.
                advancedGridControl.EditCellSetValue(1, "Experience", "abc", 2);
                // "abc" is not an integer, so the integer Experience column is expected to flag
                // the cell within five seconds.
                FrameworkUnitTestAssertion.Assert(advancedGridControl.HasValidationAppliedOnCell("1", "Experience", 2, TimeSpan.FromSeconds(5)), "Inline Edit Mode: validation does not applied on cell by editing it with invalid value for integer type data.");

                //Pass integer value in Experience column's first cell.
                advancedGridControl.EditCellSetValue(1, "Experience", "12", 2);
                // After a valid integer the negated check expects the marker to be gone, using a
                // shorter two-second bound.
                FrameworkUnitTestAssertion.Assert(!advancedGridControl.HasValidationAppliedOnCell("1", "Experience", 2, TimeSpan.FromSeconds(2)), "Inline Edit Mode: validation does not gone on cell by editing with valid value for integer type data.");


                advancedGridControlTwo.Culture = Culture;
                // Row 2 is used on this grid, where the first grid used row 1. The same
                // bad-then-good pattern checks the custom validation instead of the default one.
                advancedGridControlTwo.EditCellSetValue(2, "Experience", "abc", 1);
                // Expects the custom validation to flag the non-integer value within five seconds.
                FrameworkUnitTestAssertion.Assert(advancedGridControlTwo.HasValidationAppliedOnCell("2", "Experience", 1, TimeSpan.FromSeconds(5)), "Inline Edit Mode: custom validation does not applied on cell by editing it with invalid value for integer type data.");

                //Pass integer value in Experience column's first cell.
                advancedGridControlTwo.EditCellSetValue(2, "Experience", "15", 1);
                // Negated check: the marker should be gone after the valid value "15".
                FrameworkUnitTestAssertion.Assert(!advancedGridControlTwo.HasValidationAppliedOnCell("2", "Experience", 1, TimeSpan.FromSeconds(2)), "Inline Edit Mode: custom validation does not gone on cell by editing it with valid value for integer type data.");

                // A plain string in the DateTime DOB column is expected both to flag the cell and
                // to show a date-format hint.
                advancedGridControlTwo.EditCellSetValue(1, "DOB", "invalid date", 2);
                FrameworkUnitTestAssertion.Assert(advancedGridControlTwo.HasValidationAppliedOnCell("1", "DOB", 2, TimeSpan.FromSeconds(5)), "Inline Edit Mode: custom validation does not applied on cell by editing DOB column with string value as 'invalid date'");
                // This is a separate check from the validation marker and targets the same row,
                // column and trailing number.
                FrameworkUnitTestAssertion.Assert(advancedGridControlTwo.CheckDateTimeEditableFieldHasInvalidDateFormatSuggetion("1", "DOB", 2), "Fail: Invalid DateFormat Suggestion is not displayed on cell of 'DOB' column, when passing value as 'invalid date' in it. ");

                DateTime dateValue = new DateTime(1992, 11, 14, 11, 15, 30);
                // Passes a DateTime rather than a string, so the date is entered through the typed
                // overload. Here that is 14 November 1992, 11:15:30.
                advancedGridControlTwo.EditCellSetValue(1, "DOB", dateValue, 2);
                // Per the failure message, committing DOB tabs into the Boolean IsPermanant cell,
                // number 4 on this grid.
                FrameworkUnitTestAssertion.Assert(advancedGridControlTwo.IsCellEditable("1", "IsPermanant", 4, TimeSpan.FromSeconds(2)), "Fail: Tabbing not working. IsPermanant 'Boolean' type cell is expected to get editable after clicking on Tab from  DOB 'DateTime' type column but it is not");
                // Negated check: the DOB marker should be gone after the valid date.
                FrameworkUnitTestAssertion.Assert(!advancedGridControlTwo.HasValidationAppliedOnCell("1", "DOB", 2, TimeSpan.FromSeconds(2)), "Inline Edit Mode: custom validation does not gone on cell by editing with valid date for datetime type data");


                //Verify validation with its custom error messages from validation designer.
                var advancedGridControlThree = dashboard.GetComponentByID<SilverAdvancedDataGrid>("26983ffe-8e49-4fba-9825-991a3acbeb0a").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                // Culture setup for the grid whose columns carry custom validation messages.
                advancedGridControlThree.Culture = Culture;

                // The third grid's view must load before its cells are edited.
                FrameworkUnitTestAssertion.Assert(advancedGridControlThree.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit grid mode not loaded with grid view where all columns were editable and cell's have custom validation.");

                //Type m cell: Passing invalid value to verify "Bike Price is not valid." validation.
                advancedGridControlThree.EditCellSetValue(0, "Bike Price", "abc", 1);

                // The invalid "abc" in the decimal Bike Price column is expected to flag row 0
                // within five seconds.
                FrameworkUnitTestAssertion.Assert(advancedGridControlThree.HasValidationAppliedOnCell("0", "Bike Price", 1, TimeSpan.FromSeconds(5)), "Fail: Validation is not displayed on first cell of 'Bike Price' column, when passing value as 'abc' in it. ");
                // The message is matched on the grid, with no cell given. The literal must follow
                // the text configured in the validation designer.
                FrameworkUnitTestAssertion.Assert(advancedGridControlThree.HasValidationWithMessage("Bike Price is not valid."), "Fail: Given custom validation 'Bike Price is not valid.' is not shown on the tooltip of the first cell of decimal type 'Bike Price' column when passing invalid value.");

                advancedGridControlThree.EditCellSetValue(0, "Bike Price", "456.23", 1);
                // FromMilliseconds(5000) is the same five-second bound that FromSeconds(5) gives
                // elsewhere.
                FrameworkUnitTestAssertion.Assert(!advancedGridControlThree.HasValidationAppliedOnCell("0", "Bike Price", 1, TimeSpan.FromMilliseconds(5000)), "Fail: Validation is still displayed on first cell of 'Bike Price' column, even when passing valid value as '456.23' in it. ");

                advancedGridControlThree.EditCellSetValue(0, "Mfg Year", "abc", 2);
                // The same bad-value pattern applied to the integer Mfg Year column.
                FrameworkUnitTestAssertion.Assert(advancedGridControlThree.HasValidationAppliedOnCell("0", "Mfg Year", 2, TimeSpan.FromSeconds(5)), "Fail: Validation is not displayed on first cell of 'Mfg Year' column, when passing value as 'abc' in it. ");
                // Custom message check for Mfg Year. The literal must follow the configured text.
                FrameworkUnitTestAssertion.Assert(advancedGridControlThree.HasValidationWithMessage("Bike Mfg Year is not valid."), "Fail: Given custom validation 'Bike Mfg Year is not valid.' is not shown on the tooltip of the first cell of integer type 'Mfg Year' column when passing invalid value.");

                advancedGridControlThree.EditCellSetValue(0, "Mfg Year", "2020", 2);
                // The valid year "2020" is expected to clear the Mfg Year marker.
                FrameworkUnitTestAssertion.Assert(!advancedGridControlThree.HasValidationAppliedOnCell("0", "Mfg Year", 2, TimeSpan.FromMilliseconds(5000)), "Fail: Validation is still displayed on first cell of 'Mfg Year' column, even when passing valid value as '2020' in it. ");

                advancedGridControlThree.EditCellSetValue(0, "Created On Date", "abc", 3);
                // The DateTime column gets both the marker check and the date-format hint check,
                // like DOB on the second grid.
                FrameworkUnitTestAssertion.Assert(advancedGridControlThree.HasValidationAppliedOnCell("0", "Created On Date", 3, TimeSpan.FromSeconds(5)), "Fail: Validation is not displayed on first cell of 'Created On Date' column, when passing value as 'abc' in it. ");
                FrameworkUnitTestAssertion.Assert(advancedGridControlThree.CheckDateTimeEditableFieldHasInvalidDateFormatSuggetion("0", "Created On Date", 3), "Fail: Validation is not displayed on first cell of 'Created On Date' column, when passing value as 'abc' in it. ");
                // Custom message check for the Created On Date column.
                FrameworkUnitTestAssertion.Assert(advancedGridControlThree.HasValidationWithMessage("Created On Date is not valid."), "Fail: Given custom validation 'Created On Date is not valid.' is not shown on the tooltip of the first cell of datetime type 'Created On Date' column when passing invalid value.");

                // The last bad value is corrected here, which is why the next check expects no
                // validation left anywhere on this grid.
                advancedGridControlThree.EditCellSetValue(0, "Created On Date", new DateTime(1992, 11, 14, 11, 15, 30), 3);
                // Grid-wide check made after all three columns hold valid values.
                FrameworkUnitTestAssertion.Assert(advancedGridControlThree.WaitUntilAllValidationsGone(), "Fail: Validation is still displayed on advanced data grid, even after passing correct values to all its cell.");

                // Clears the DOB cell on the second grid just before the submit click. No
                // assertion follows it.
                advancedGridControlTwo.EditCellSetValue(1, "DOB", string.Empty, 2);

                // The submit click comes only after every validation check above has run.
                button.Click();

                // Waits for the submit to finish before the next page's component is looked up.
                dashboard.WaitForFormSubmit();

                var previousButton = dashboard.GetComponentByID<SilverPreviousButton>("f617606e-bc78-4282-a761-6a6b7b2ea386");
            });
        }
    }
}
