/*
 * Drives browser tests of a dynamic data grid in "Output All" mode through page-model classes that
 * find components by fixed IDs. The helper takes a form with five grids through its validation
 * rules, fatal ones first and then, after one form submit, warning ones, checking that each
 * message appears when a row choice breaks the rule and goes away when another row satisfies it.
 * The test adds and removes rows with the grid's add and remove buttons and a checkbox list, then
 * submits and checks the mapped values on the next page. Each grid is put in OutputAll mode and
 * given the test's Culture before it is read, and every submit means fetching the components
 * again.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
        #region helper methods for specific tests

        /// <summary>
        /// Runs against a page that is already open, which the caller supplies, and leaves that
        /// page on the second form with a warning rule still broken on dataGrid3. Row numbers
        /// passed to SelectRow are 1-based, as the add/remove test shows.
        /// </summary>
        private void OutputAllModeValidationRule(RunFlowPage runFlowPage)
        {
            // Used only as a prefix on assertion messages, so a failure report says which grid
            // mode failed.
            string outputMode = "Output All";

            // Each grid is set to OutputAll mode as soon as it is fetched, so every later call
            // reads it in that mode.
            SilverDynamicDataGrid dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.OutputAll);
            SilverDynamicDataGrid dataGrid1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.OutputAll);
            SilverDynamicDataGrid dataGrid2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.OutputAll);
            SilverDynamicDataGrid dataGrid3 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3238a387-8af1-48da-b3cf-9fb3f9d63366").SetDataGridMode(DataGridMode.OutputAll);
            SilverDynamicDataGrid dataGrid4 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3710a194-ab3e-433e-84cb-0a553c550d2b").SetDataGridMode(DataGridMode.OutputAll);
            SilverEventButton dataGridBtn = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");
            SilverButton submitBtn = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

            // Each grid gets the test's Culture right after lookup. The reads and comparisons that
            // follow run in that culture.
            dataGrid.Culture = Culture;
            dataGrid1.Culture = Culture;
            dataGrid2.Culture = Culture;
            dataGrid3.Culture = Culture;
            dataGrid4.Culture = Culture;

            // Used only in the final warning assertion message.
            string mode = "defined data structure";

            // The first grid's rule is expected to be broken as soon as the form loads, before any
            // interaction.
            FrameworkUnitTestAssertion.Assert(
                dataGrid.HasValidationWithMessage("Validation rule gets broken on form load"),
                outputMode + ": Fatal validation not working, expected is validation is applied on form load on data grid.");
            // Choosing row 4 is the row choice this form's rule accepts.
            // WaitUntilAllValidationsGone waits for the message to clear instead of checking only
            // once.
            dataGrid.SelectRow(4);
            FrameworkUnitTestAssertion.Assert(
                dataGrid.WaitUntilAllValidationsGone(),
                outputMode + ": Fatal validation still present after satisfying the rule, expected is validation have gone from data grid");
            // On dataGrid1 the rule runs on value change, so choosing row 2 should raise the
            // message at once.
            dataGrid1.SelectRow(2);
            FrameworkUnitTestAssertion.Assert(
                dataGrid1.HasValidationWithMessage("Validation Rule Broken on value changed event"),
                outputMode + ": Fatal validation not working, expected is validation is applied on value changed event.");
            dataGrid1.SelectRow(4);
            FrameworkUnitTestAssertion.Assert(
                dataGrid1.WaitUntilAllValidationsGone(),
                outputMode + ": Fatal validation still present after satisfying the rule, expected is validation have gone from data grid on value changed event");
            // dataGrid2 is checked only after the event button is clicked, because its rule is
            // tied to that trigger.
            dataGridBtn.Click();
            FrameworkUnitTestAssertion.Assert(
                dataGrid2.HasValidationWithMessage("Validation Rule Broken by triggered on event button click"),
                outputMode + ": Fatal validation not working, expected is validation is applied on triggered event.");
            dataGrid2.SelectRow(4);
            FrameworkUnitTestAssertion.Assert(
                dataGrid2.WaitUntilAllValidationsGone(),
                outputMode + ": Fatal validation still present after satisfying the rule, expected is validation have gone from data grid on triggered event");
            // On dataGrid4 the rule is evaluated by the flow. In this fatal phase row 2 breaks it
            // and row 1 satisfies it, which is the reverse of the warning phase below.
            dataGrid4.SelectRow(2);
            FrameworkUnitTestAssertion.Assert(
                dataGrid4.HasValidationWithMessage("Selected employee should be permanant"),
                outputMode + ": Fatal validation not working, expected is validation is applied from flow.");
            dataGrid4.SelectRow(1);
            FrameworkUnitTestAssertion.Assert(
                dataGrid4.WaitUntilAllValidationsGone(),
                outputMode + ": Fatal validation still present after satisfying the rule, expected is validation have gone from flow");
            // dataGrid3's rule runs on every outcome, so it only shows up after a submit attempt
            // with row 2 chosen.
            dataGrid3.SelectRow(2);
            submitBtn.Click();
            FrameworkUnitTestAssertion.Assert(
                dataGrid3.HasValidationWithMessage("Validation Rule Broken at all outcome scenario"),
                "Fatal validation not working, expected is validation is applied on  all outcomes by clicking on submit button");

            // Row 4 satisfies dataGrid3. At this point every fatal rule has been cleared, so this
            // submit is the one the test waits on to reach the next form.
            dataGrid3.SelectRow(4);
            submitBtn.Click();
            // After the submit the earlier component objects belong to the old form. All of them
            // are fetched again and given their mode and Culture before the warning checks use
            // them.
            runFlowPage.WaitForFormSubmit();
            SilverLabel displayText = runFlowPage.GetComponentByID<SilverLabel>("791c6f69-f89d-4dea-9924-cea0cdcc71b4");
            dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.OutputAll);
            dataGrid1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.OutputAll);
            dataGrid2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.OutputAll);
            dataGrid3 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3238a387-8af1-48da-b3cf-9fb3f9d63366").SetDataGridMode(DataGridMode.OutputAll);
            dataGrid4 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3710a194-ab3e-433e-84cb-0a553c550d2b").SetDataGridMode(DataGridMode.OutputAll);
            dataGridBtn = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");
            submitBtn = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
            dataGrid.Culture = Culture;
            dataGrid1.Culture = Culture;
            dataGrid2.Culture = Culture;
            dataGrid3.Culture = Culture;
            dataGrid4.Culture = Culture;

            // The second form uses the same component IDs but carries warning rules with different
            // messages.
            FrameworkUnitTestAssertion.Assert(
                dataGrid.HasValidationWithMessage("Warning validation rule gets broken on form load"),
                outputMode + ": Warning validation not working, expected is validation is applied on form load on data grid");
            dataGrid.SelectRow(4);
            FrameworkUnitTestAssertion.Assert(
                dataGrid.WaitUntilAllValidationsGone(),
                outputMode + ": Warning validation still present after satisfying the rule, expected is validation have gone from data grid");
            dataGrid1.SelectRow(2);
            FrameworkUnitTestAssertion.Assert(
                dataGrid1.HasValidationWithMessage("Warning Validation Rule Broken on value changed event"),
                outputMode + ": Warning validation not working, expected is validation is applied on value changed event.");
            dataGrid1.SelectRow(4);
            FrameworkUnitTestAssertion.Assert(
                dataGrid1.WaitUntilAllValidationsGone(),
                outputMode + ": Warning validation still present after satisfying the rule, expected is validation have gone from data grid on value changed event");
            // Unlike the fatal phase, a row is chosen before the event button is clicked, and the
            // button is clicked again after row 4 is chosen. This is because the warning rule on
            // dataGrid2 is only re-checked when the trigger fires.
            dataGrid2.SelectRow(2);
            dataGridBtn.Click();
            FrameworkUnitTestAssertion.Assert(
                dataGrid2.HasValidationWithMessage("Warning Validation Rule Broken by triggered on event button click"),
                outputMode + ": Warning validation not working, expected is validation is applied on triggered event.");
            dataGrid2.SelectRow(4);
            dataGridBtn.Click();
            FrameworkUnitTestAssertion.Assert(
                dataGrid2.WaitUntilAllValidationsGone(),
                outputMode + ": Warning validation still present after satisfying the rule, expected is validation have gone from data grid on triggered event");
            // In the flow-driven warning rule, row 4 breaks it and row 2 satisfies it.
            dataGrid4.SelectRow(4);
            FrameworkUnitTestAssertion.Assert(
                dataGrid4.HasValidationWithMessage("Selected employee Should not be permanent"),
                outputMode + ": Warning validation not working, expected is validation is applied from flow.");
            dataGrid4.SelectRow(2);
            FrameworkUnitTestAssertion.Assert(
                dataGrid4.WaitUntilAllValidationsGone(),
                outputMode + ": Warning validation still present after satisfying the rule, expected is validation have gone from flow");
            // The helper ends here with no further submit, so the warning on dataGrid3 is the last
            // state checked.
            dataGrid3.SelectRow(2);
            submitBtn.Click();
            FrameworkUnitTestAssertion.Assert(
                dataGrid3.HasValidationWithMessage("Warning Validation Rule Broken at all outcome scenario"),
                "Warning validation not working on data grid with " + mode + ", expected is validation is applied on  all outcomes by clicking on submit button");
        }

        #endregion

        #region tests for output all mode

        /// <summary>
        /// Covers the whole add/remove cycle: the grid starts empty, gets a row from the Add dialog
        /// that is then removed, gets three rows from the checkbox list, gets a fourth from the
        /// dialog with a date of birth, and loses its second row. The form is then submitted and
        /// the next page's grid is checked for the remaining rows in order, including their parsed
        /// DOB values.
        /// </summary>
        [Test]
        public void OutputAllAddandRemoveButtonTest()
        {
            // The body runs inside WebTestRunner.RunTest, which passes in the remote driver the
            // page model is built on.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Opens the flow identified by the given ID with the test's user credentials.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "791cdaab-b0c9-11e7-9c21-902b34b3b5cb", UserId,
                    Password);
                // Choosing employees in this checkbox list fills the grid with rows, which the
                // test checks after the first remove.
                SilverCheckBoxList selectMultipleEmployee = runFlowPage.GetComponentByID<SilverCheckBoxList>("75963431-d092-44bd-b4d4-e7e49a24d9e9");
                SilverDynamicDataGrid dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("1bbaa0a3-2a80-45a8-b4ba-b6de006c8cc7").SetDataGridMode(DataGridMode.OutputAll);
                dataGrid.Culture = Culture;
                SilverButton submitBtn = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                SilverDynamicDataGridAddButton dataGridAddButton = runFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>("87ea2a22-be1a-4abb-8e9a-ee5f600aef21");
                SilverDynamicDataGridRemoveButton dataGridRemoveButton = runFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("5723ca20-e0e7-4933-a48e-4842dca5f54c");
                string outputMode = "Output All";

                // The empty starting grid is a precondition for the exact row counts asserted
                // below.
                FrameworkUnitTestAssertion.Assert(
                    dataGrid.TotalRowCount() == 0, outputMode + ": Data grid is expected to be empty initially but it is not");

                // Clicking Add opens a property-grid dialog titled "Add". Its editors are looked
                // up by data label, so each label must match a column name the later cell checks
                // use.
                dataGridAddButton.Click();
                PropertyGridDialog dialog = new PropertyGridDialog(runFlowPage, "Add");
                StringEditor addressEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address");
                addressEditor.Text = "Mumbai";
                DigitsEditor experienceEditor = dialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience");
                experienceEditor.Text = "3";
                StringEditor nameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
                nameEditor.Text = "abc";
                BoolEditor isPermanent = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsPermanant");
                isPermanent.Value = false;
                // The dialog is submitted and its closing is waited on before the grid is read, so
                // the new row has had time to appear.
                dialog.SubmitValueOnPropertyGrid();
                dialog.PropertyGrid.IsPropertyGridClosed();
                // TotalRowCountWithWait polls for up to 5 seconds for the exact count. The
                // String.Format message, including its TotalRowCount() call, is evaluated before
                // Assert runs, whether or not the check passes.
                FrameworkUnitTestAssertion.Assert(
                    dataGrid.TotalRowCountWithWait(1, TimeSpan.FromSeconds(5)), String.Format("{0}: data grid expected rows count is 1 after adding data to it by 'Dynamic Data Grid Add Button' but getting '{1}'", outputMode, dataGrid.TotalRowCount()));
                // age is already a string, so ToString(cultureInfo) returns it unchanged. The
                // expected cell text is "3" in any culture.
                string age = "3";
                FrameworkUnitTestAssertion.Assert(
               dataGrid.IsCellValueMatched(1, "Experience", age.ToString(cultureInfo)),
               outputMode + " : data grid cell value of Experience column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(
               dataGrid.IsCellValueMatched(1, "FullName", "abc"),
               outputMode + " : data grid cell value of FullName column of 1st row does not matched after adding data by click on 'Data grid add button'");
                // The Boolean cell is compared with the lowercase text "false".
                FrameworkUnitTestAssertion.Assert(
               dataGrid.IsCellValueMatched(1, "IsPermanant", "false"),
               outputMode + " : data grid cell value of IsPermanant column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(
               dataGrid.IsCellValueMatched(1, "Address", "Mumbai"),
               outputMode + " : data grid cell value of Address column of 1st row does not matched after adding data by click on 'Data grid add button'");

                // A row must be selected before Remove is clicked, and the grid is expected to
                // drop from 1 row to 0.
                dataGrid.SelectRow(1);
                dataGridRemoveButton.Click();
                FrameworkUnitTestAssertion.Assert(
                    dataGrid.TotalRowCountWithWait(0, TimeSpan.FromSeconds(5)), String.Format("{0}: data grid expected to be empty after removing data to it by 'Dynamic Data Grid Remove Button' but getting '{1}'", outputMode, dataGrid.TotalRowCount()));
                // Setting three names in the checkbox list should produce three grid rows in the
                // same order, which the next two assertions check by count and then by FullName
                // sequence.
                selectMultipleEmployee.Selected = new string[] { "James Bond", "Omar Farid", "Neha Patel" };
                FrameworkUnitTestAssertion.Assert(dataGrid.TotalRowCountWithWait(3, TimeSpan.FromSeconds(5)), String.Format("{0}: data grid expected rows count is 3 after selecting employees from check box list control but getting '{1}'", outputMode, dataGrid.TotalRowCount()));
                // The 10 is passed to the waiting matcher as its wait argument. The names must
                // match in this exact sequence.
                FrameworkUnitTestAssertion.Assert(dataGrid.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Omar Farid", "Neha Patel" }, 10),
                    outputMode + ": data flow not working on 'Auto Select First Row False' data grid, expected 'FullName' values should get matched along with sequence, but it is not.");

                // The second dialog row also sets a DOB through the calendar editor. This row is
                // expected to be added at the end, after the three checkbox rows.
                dataGridAddButton.Click();
                dialog = new PropertyGridDialog(runFlowPage, "Add");
                addressEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address");
                addressEditor.Text = "Dehli";
                experienceEditor = dialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience");
                experienceEditor.Text = "5";
                nameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
                nameEditor.Text = "xyz";
                isPermanent = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsPermanant");
                isPermanent.Value = false;
                DateAndTimeEditor dateAndTimeEditor = dialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB");
                // localDate has zero seconds. It is compared later with the DOB value parsed from
                // the grid after submit.
                DateTime localDate = new DateTime(2008, 1, 1, 5, 20, 0);
                dateAndTimeEditor.SelectDateTimeFromCalendar(localDate);
                dialog.SubmitValueOnPropertyGrid();
                dialog.PropertyGrid.IsPropertyGridClosed();
                FrameworkUnitTestAssertion.Assert(
                    dataGrid.TotalRowCountWithWait(4, TimeSpan.FromSeconds(5)), String.Format("{0}: data grid expected rows count is 4 after adding data to it by 'Dynamic Data Grid Add Button' but getting '{1}'", outputMode, dataGrid.TotalRowCount()));
                FrameworkUnitTestAssertion.Assert(
                dataGrid.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Omar Farid", "Neha Patel", "xyz" }, 10),
                    outputMode + ": data not get added by 'Data grid add button', expected 'FullName' column values should get matched along with sequence, but it is not.");

                // Row 2 is "Omar Farid" here, because rows are numbered from 1. Removing it leaves
                // James Bond, Neha Patel and xyz, as the next assertion expects.
                dataGrid.SelectRow(2);
                dataGridRemoveButton.Click();
                FrameworkUnitTestAssertion.Assert(
                    dataGrid.TotalRowCountWithWait(3, TimeSpan.FromSeconds(5)), String.Format("{0}: data grid expected rows count is 3 after removing data from it by 'Dynamic Data Grid Remove Button' but getting '{1}'", outputMode, dataGrid.TotalRowCount()));
                FrameworkUnitTestAssertion.Assert(
                    dataGrid.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Neha Patel", "xyz" }, 10),
                    outputMode + ": data not get removed by 'Data grid remove button', expected 'FullName' column values should get matched along with sequence, but it is not.");

                // After submit, the values collected in the grid are expected to appear in the
                // grid with ID 5b52b8e1… on the following page. That grid is fetched fresh and set
                // to OutputAll mode and the test's Culture.
                submitBtn.Click();
                runFlowPage.WaitForFormSubmit();
                dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930")
                                     .SetDataGridMode(DataGridMode.OutputAll);
                dataGrid.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(
                    dataGrid.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Neha Patel", "xyz" }, 10),
                    outputMode + ": data does not mapped correctly', expected 'FullName' column values should get matched along with sequence, but it is not.");
                // The "abc" row with "Mumbai" was removed earlier. So the first two addresses here
                // come from the rows added through the checkbox list, and only the last "Dehli"
                // comes from the dialog.
                FrameworkUnitTestAssertion.Assert(
                    dataGrid.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Mumbai", "Dehli", "Dehli" }, 10),
                    outputMode + ": data does not mapped correctly', expected 'Address' column values should get matched along with sequence, but it is not.");
                // The expected DOB values are in grid order: two fixed values for the rows from
                // the checkbox list, then the date entered through the calendar.
                List<DateTime> expectedDatetime = new List<DateTime>();
                expectedDatetime.Add(new DateTime(1970, 10, 9, 17, 22, 0));
                expectedDatetime.Add(new DateTime(1994, 5, 16, 17, 25, 0));
                expectedDatetime.Add(localDate);
                // Each DOB cell is parsed as text using the test's Culture, so the grid must show
                // dates in that culture's format.
                string[] dateArray = dataGrid.GetCellValuesFromAllrowsByColumnName("DOB");
                DateTime actualDate;
                List<DateTime> actualDateTime = new List<DateTime>();
                foreach (string item in dateArray)
                {
                    // If a cell fails to parse, TryParse sets actualDate to DateTime.MinValue and
                    // returns false, and that value is still added. A bad value therefore makes
                    // the sequence comparison fail instead of throwing.
                    DateTime.TryParse(item, new CultureInfo(Culture), DateTimeStyles.None, out actualDate);
                    actualDateTime.Add(actualDate);
                }
                // SequenceEqual requires the same count and the same order. Each DateTime is
                // compared by ticks, so any seconds or fractions shown in the grid would also have
                // to match.
                FrameworkUnitTestAssertion.Assert(expectedDatetime.SequenceEqual(actualDateTime), "Fail: DOB value does not mapped correctly.");

            });
        }

        #endregion
    }
}
