/*
 * Drives Selenium UI tests against a dynamic data grid in property-grid edit mode on a run-flow
 * form, finding each control by a fixed component ID. The private helper runs two passes over the
 * same grid IDs. Each pass triggers a validation rule on form load, on value change, on an event
 * button click and on submit, then clears it by deleting a row through the context menu and checks
 * that the grid's validations disappear. The NUnit test adds and removes rows through a
 * property-grid dialog and fills rows from a check box list. It then submits the form and checks
 * the values mapped into a grid on the following page, including DOB dates parsed with the class's
 * Culture. Each step reads UI state left by the step before it, so the order of calls must be
 * kept.
 */
using NUnit.Framework;
using System;
using System.Globalization;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Expects the caller to pass a page whose form is already open. The fatal-rule pass comes
        /// first and ends with a form submit, and the warning-rule pass reads the page shown after
        /// that submit.
        /// </summary>
        private void PropertyGridModeValidationRule(RunFlowPage runFlowPage, RemoteWebDriver driver)
        {
            // Used as the prefix of most failure messages below, so a failed assertion names the
            // area under test.
            string moduleName = "Property Grid Edit";
            // SetDataGridMode is chained and its return value is the grid handle used below, so
            // the property-grid mode is set before any row or validation call on it.
            SilverDynamicDataGrid dynamicDataGridWarningInDataLoad = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.PropertyGridEdit);

            SilverDynamicDataGrid dynamicDataGridErrorInValueChangeEvent = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.PropertyGridEdit);

            SilverDynamicDataGrid dynamicDataGridErrorOnTriggeredEvent = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.PropertyGridEdit);

            // This grid gets no assertion of its own; its only use is the row selection just
            // before the first submit.
            SilverDynamicDataGrid dynamicDataGridErrorInDataLoad = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.PropertyGridEdit);

            SilverDynamicDataGrid dynamicDataGridErrorOnAllOutcomes = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3238a387-8af1-48da-b3cf-9fb3f9d63366").SetDataGridMode(DataGridMode.PropertyGridEdit);

            // The event button fires the rule of the triggered-event grid, and the submit button
            // fires the rule of the all-outcomes grid, as the assertions after their clicks show.
            SilverEventButton triggerAnEventButton = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");

            SilverButton submitButton = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

            // Giving user input culture access to each datagrid component //
            dynamicDataGridWarningInDataLoad.Culture = Culture;
            dynamicDataGridErrorInValueChangeEvent.Culture = Culture;
            dynamicDataGridErrorOnTriggeredEvent.Culture = Culture;
            dynamicDataGridErrorInDataLoad.Culture = Culture;
            dynamicDataGridErrorOnAllOutcomes.Culture = Culture;

            // Validation is asserted on data grid loading //
            FrameworkUnitTestAssertion.Assert(dynamicDataGridWarningInDataLoad.HasValidationWithMessage("Validation rule gets broken on form load"), string.Concat(moduleName + ": Fatal validation not working, ",
            "expected is validation is applied on form load on data grid."));

            // Clicked 2nd row and delete the column
            dynamicDataGridWarningInDataLoad.SelectRow(2);
            // The menu object is built after the row is selected, and a new one is built after
            // every later selection in this method.
            ContextMenu contextMenu = new ContextMenu(driver);
            contextMenu.ClickOnAction("Delete");

            // Validation should have gone of the data grid after satisfying the rule
            FrameworkUnitTestAssertion.Assert(dynamicDataGridWarningInDataLoad.WaitUntilAllValidationsGone(), string.Concat(moduleName + ": Fatal validation still present on data grid after satisfying the rule, ",
            "expected is validation have gone from data grid"));

            // Validation is asserted on initial value change event //
            FrameworkUnitTestAssertion.Assert(dynamicDataGridErrorInValueChangeEvent.HasValidationWithMessage("Validation Rule Broken on value changed event"), string.Concat(moduleName + ": Fatal validation not working, ",
            "expected is validation is applied on value changed event."));

            //Clicked 1st row and delete the column
            dynamicDataGridErrorInValueChangeEvent.SelectRow(1);
            contextMenu = new ContextMenu(driver);
            contextMenu.ClickOnAction("Delete");

            // Validation should have gone of the data grid after satisfying the rule
            FrameworkUnitTestAssertion.Assert(dynamicDataGridErrorInValueChangeEvent.WaitUntilAllValidationsGone(), string.Concat(moduleName + ": Fatal validation still present on data grid after satisfying the rule, ",
            "expected is validation have gone from data grid on value changed event"));

            // Validation is asserted on Trigger an event Button click event //
            triggerAnEventButton.Click();
            // The click just above must come first, because this grid's rule is only expected to
            // break once the event has fired.
            FrameworkUnitTestAssertion.Assert(dynamicDataGridErrorOnTriggeredEvent.HasValidationWithMessage("Validation Rule Broken by triggered on event button click"), string.Concat(moduleName + ": Fatal validation not working, ",
            "expected is validation is applied on triggered event."));

            // Clicked 1st row and delete the column
            dynamicDataGridErrorOnTriggeredEvent.SelectRow(1);
            contextMenu = new ContextMenu(driver);
            contextMenu.ClickOnAction("Delete");

            // Validation should have gone of the data grid after satisfying the rule
            FrameworkUnitTestAssertion.Assert(dynamicDataGridErrorOnTriggeredEvent.WaitUntilAllValidationsGone(), string.Concat(moduleName + ": Fatal validation still present on data grid after satisfying the rule, ",
            "expected is validation have gone from data grid on triggered event"));

            // Validation is asserted on all outcome by clicking on submit button click //
            submitButton.Click();
            // The submit click fires the all-outcomes rule first; the grid must then be fixed
            // before a second submit can go through.
            FrameworkUnitTestAssertion.Assert(dynamicDataGridErrorOnAllOutcomes.HasValidationWithMessage("Validation Rule Broken at all outcome scenario"), "Fatal validation not working, expected is validation is applied on all outcomes by clicking on submit button");

            // Clicked 1st row and delete the column
            dynamicDataGridErrorOnAllOutcomes.SelectRow(1);
            // Deleting row 1 here is the first of two changes made before the second submit.
            contextMenu = new ContextMenu(driver);
            contextMenu.ClickOnAction("Delete");

            // Clicked 1st row and satisfying the rule
            dynamicDataGridErrorInDataLoad.SelectRow(1);
            // Submit is pressed only after the all-outcomes grid lost a row and the data-load grid
            // had row 1 selected. The assertion below expects both the validation to clear and the
            // form to submit at this point.
            submitButton.Click();

            // Waits for the submit to finish, so the next assertion and the warning pass run
            // against the page shown after the submit.
            runFlowPage.WaitForFormSubmit();

            // Validation should have gone of the data grid and form should get submitted after satisfying the rule
            FrameworkUnitTestAssertion.Assert(dynamicDataGridErrorOnAllOutcomes.WaitUntilAllValidationsGone(), string.Concat(moduleName + ": Fatal validation still present on data grid and form not submitted after satisfying the rule, ",
            "expected is validation have gone and form get submitted on all outcomes after click on submit button"));

            //WarningValidation Scenario 
            SilverDynamicDataGrid dynamicDataGridWarningInDataLoad1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.PropertyGridEdit);

            // The same component IDs as in the fatal pass are fetched again after the submit, and
            // the assertions that follow expect warning-rule messages on them.
            SilverDynamicDataGrid dynamicDataGridWarningInValueChangeEvent = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.PropertyGridEdit);

            SilverDynamicDataGrid dynamicDataGridWarningOnTriggeredEvent = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.PropertyGridEdit);

            SilverDynamicDataGrid dynamicDataGridWarningonAllOutcomes = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3238a387-8af1-48da-b3cf-9fb3f9d63366").SetDataGridMode(DataGridMode.PropertyGridEdit);

            // The event button and submit button are also fetched again by their IDs rather than
            // reusing the handles from before the submit.
            SilverEventButton triggerAnEventButton1 = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");

            SilverButton submitButton1 = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

            // Giving user input culture access to each datagrid component //
            dynamicDataGridWarningInDataLoad1.Culture = Culture;
            // The grids are fresh handles, so each one needs Culture set again.
            dynamicDataGridWarningInValueChangeEvent.Culture = Culture;
            dynamicDataGridWarningOnTriggeredEvent.Culture = Culture;
            dynamicDataGridWarningonAllOutcomes.Culture = Culture;

            // Validation is asserted on data grid loading //
            FrameworkUnitTestAssertion.Assert(dynamicDataGridWarningInDataLoad1.HasValidationWithMessage("Warning validation rule gets broken on form load"), string.Concat(moduleName + ": Warning validation not working, ",
            "expected is validation is applied on form load on data grid."));

            // Clicked 1st row and delete the column
            dynamicDataGridWarningInDataLoad1.SelectRow(1);
            contextMenu = new ContextMenu(driver);
            contextMenu.ClickOnAction("Delete");

            // Validation should have gone of the data grid after satisfying the rule
            FrameworkUnitTestAssertion.Assert(dynamicDataGridWarningInDataLoad1.WaitUntilAllValidationsGone(), string.Concat(moduleName + ": Warning validation still present on data grid after satisfying the rule, ",
            "expected is validation have gone from data grid"));

            // Validation is asserted on initial value change event //
            FrameworkUnitTestAssertion.Assert(dynamicDataGridWarningInValueChangeEvent.HasValidationWithMessage("Warning Validation Rule Broken on value changed event"), string.Concat(moduleName + ": Warning validation not working, ",
            "expected is validation is applied on value changed event."));

            //Clicked 1st row and delete the column
            dynamicDataGridWarningInValueChangeEvent.SelectRow(1);
            contextMenu = new ContextMenu(driver);
            contextMenu.ClickOnAction("Delete");


            // Validation should have gone of the data grid after satisfying the rule
            FrameworkUnitTestAssertion.Assert(dynamicDataGridWarningInValueChangeEvent.WaitUntilAllValidationsGone(), string.Concat(moduleName + ": Warning validation still present on data grid after satisfying the rule, ",
            "expected is validation have gone from data grid on value changed event"));

            // Validation is asserted on Trigger an event Button click event //
            triggerAnEventButton1.Click();

            // The warning for the triggered-event grid is expected only after the event button
            // click just above.
            FrameworkUnitTestAssertion.Assert(dynamicDataGridWarningOnTriggeredEvent.HasValidationWithMessage("Warning Validation Rule Broken by triggered on event button click"), string.Concat(moduleName + ": Warning validation not working, ",
            "expected is validation is applied on triggered event."));

            // Clicked 1st row and delete the column and trigger event button will click
            dynamicDataGridWarningOnTriggeredEvent.SelectRow(1);
            contextMenu = new ContextMenu(driver);
            contextMenu.ClickOnAction("Delete");

            // Unlike the fatal pass, the event button is clicked again after the deletion, so the
            // rule is checked once more before the assertion below expects the warning to be gone.
            triggerAnEventButton1.Click();


            // Validation should have gone of the data grid after satisfying the rule
            FrameworkUnitTestAssertion.Assert(dynamicDataGridWarningOnTriggeredEvent.WaitUntilAllValidationsGone(), string.Concat(moduleName + ": Warning validation still present on data grid after satisfying the rule, ",
            "expected is validation have gone from data grid on triggered event"));

            // Validation is asserted on all outcome by clicking on submit button click //
            submitButton1.Click();

            // As in the fatal pass, the first submit should surface the warning on the
            // all-outcomes grid instead of finishing cleanly.
            FrameworkUnitTestAssertion.Assert(dynamicDataGridWarningonAllOutcomes.HasValidationWithMessage("Warning Validation Rule Broken at all outcome scenario"), string.Concat(moduleName + ": Warning validation not working, ", "expected is validation is applied on " + " all outcomes by clicking on submit button"));

            // Clicked 1st row and delete the column
            dynamicDataGridWarningonAllOutcomes.SelectRow(1);
            // Removing row 1 satisfies the rule before the second submit; this pass has no
            // WaitForFormSubmit call, and the final check relies on WaitUntilAllValidationsGone
            // alone.
            contextMenu = new ContextMenu(driver);
            contextMenu.ClickOnAction("Delete");

            // Submitting after satisfying the rule
            submitButton1.Click();

            // Validation should have gone of the data grid and form should get submitted after satisfying the rule
            FrameworkUnitTestAssertion.Assert(dynamicDataGridWarningonAllOutcomes.WaitUntilAllValidationsGone(), string.Concat(moduleName + ": Warning validation still present on data grid after satisfying the rule, ",
            "expected is validation have gone on all outcomes after click on submit button"));
        }

        /// <summary>
        /// Walks one grid through row counts 0, 1, 0, 3, 4 and 3, each step depending on the one
        /// before. It then submits and checks FullName, Address and DOB values in a grid on the
        /// next page.
        /// </summary>
        [Test]
        public void PropertyGridAddandRemoveButtonTest()
        {
            // Every step runs inside the lambda, which receives the driver from
            // WebTestRunner.RunTest.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the flow by its ID and signs in with the class's UserId and Password
                // before any component lookup.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "82bfdad7-b0c9-11e7-9c21-902b34b3b5cb", UserId, Password);

                // Selecting names in this check box list is what fills the grid through data flow
                // later in the test.
                SilverCheckBoxList dataFlowCheckbox = runFlowPage.GetComponentByID<SilverCheckBoxList>("75963431-d092-44bd-b4d4-e7e49a24d9e9");

                SilverDynamicDataGrid dataGridPgMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("1bbaa0a3-2a80-45a8-b4ba-b6de006c8cc7").SetDataGridMode(DataGridMode.PropertyGridEdit);

                dataGridPgMode.Culture = Culture;

                SilverButton submitButton = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                SilverDynamicDataGridAddButton dataGridAddButton = runFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>("87ea2a22-be1a-4abb-8e9a-ee5f600aef21");
                SilverDynamicDataGridRemoveButton dataGridRemoveButton = runFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("5723ca20-e0e7-4933-a48e-4842dca5f54c");

                string moduleName = "Property Grid";

                // Precondition for every later count: the grid must start empty, or the expected
                // totals 1, 0, 3, 4 and 3 are off.
                FrameworkUnitTestAssertion.Assert(dataGridPgMode.TotalRowCount() == 0, string.Concat(moduleName + ": Data grid is expected to be empty initially but it is not"));

                dataGridAddButton.Click();

                // Wraps the dialog opened by the add button; the editors inside its property grid
                // are found by their data labels.
                PropertyGridDialog propertyGridDialog =
                    new PropertyGridDialog(runFlowPage, "Add", true, true);

                // Each data label must match the field label on the form exactly; the same names
                // are used as column names in the cell checks below.
                StringEditor addressEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address");
                addressEditor.Text = "Mumbai";

                DigitsEditor experienceEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience");
                experienceEditor.Text = "3";

                StringEditor nameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
                nameEditor.Text = "abc";

                BoolEditor permanentEmployeeEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsPermanant");
                permanentEmployeeEditor.Value = false;

                // Submitting the dialog should add one row to the grid; the row count wait below
                // is what confirms it.
                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.PropertyGrid.IsPropertyGridClosed();


                // The first argument is evaluated before the message, so the count shown in a
                // failure message is read after the up-to-five-second wait has ended.
                FrameworkUnitTestAssertion.Assert(dataGridPgMode.TotalRowCountWithWait(1, TimeSpan.FromSeconds(5)),
                    string.Concat(moduleName + ": data grid ",
                    "expected rows count is 1 after adding data to it by 'Dynamic Data Grid Add Button'",
                    $" but getting '{dataGridPgMode.TotalRowCount()}'"));

                string expString = "3";
                // String.ToString(IFormatProvider) returns the string itself, so the expected
                // Experience text is '3' whatever cultureInfo holds.
                FrameworkUnitTestAssertion.Assert(dataGridPgMode.IsCellValueMatched(1,"Experience",expString.ToString(cultureInfo)),string.Concat(moduleName + " : data grid cell value of Experience column ",
                    "of 1st row does not matched after adding data by click on 'Data grid add button'"));

                FrameworkUnitTestAssertion.Assert(dataGridPgMode.IsCellValueMatched(1, "FullName", "abc"), string.Concat(moduleName + " : data grid cell value of FullName column ",
                    "of 1st row does not matched after adding data by click on 'Data grid add button'"));

                // The bool editor was set to false, and the grid is expected to show it as the
                // lowercase text 'false'.
                FrameworkUnitTestAssertion.Assert(dataGridPgMode.IsCellValueMatched(1, "IsPermanant", "false"), string.Concat(moduleName + " : data grid cell value of IsPermanant column ",
                    "of 1st row does not matched after adding data by click on 'Data grid add button'"));

                FrameworkUnitTestAssertion.Assert(dataGridPgMode.IsCellValueMatched(1, "Address", "Mumbai"), string.Concat(moduleName + " : data grid cell value of Address column ",
                    "of 1st row does not matched after adding data by click on 'Data grid add button'"));

                // The remove button acts on the selected row, so row 1, the only row, is selected
                // first and the count should fall to 0.
                dataGridPgMode.SelectRow(1);
                dataGridRemoveButton.Click();

                FrameworkUnitTestAssertion.Assert(dataGridPgMode.TotalRowCountWithWait(0, TimeSpan.FromSeconds(5)),
                        string.Concat(moduleName + ": data grid ",
                        "expected to be empty after removing data from it by 'Dynamic Data Grid Remove Button'",
                        " but getting rows count" + $"'{dataGridPgMode.TotalRowCount()}'"));

                // Three names selected in the check box list should give three grid rows through
                // data flow. Since the grid was emptied above, the count goes from 0 to 3.
                dataFlowCheckbox.Selected = new[] { "James Bond", "Sam Carter", "Lee Morgan" };
                FrameworkUnitTestAssertion.Assert(dataGridPgMode.TotalRowCountWithWait(3, TimeSpan.FromSeconds(5)),
                    string.Concat(moduleName + ": data grid ",
                    "expected rows count is 3 after selecting ",
                    $"employees from check box list control but getting '{dataGridPgMode.TotalRowCount()}'"));

                // The values are compared in sequence, so the rows must appear in the order the
                // names were selected; 10 is passed as the wait argument.
                FrameworkUnitTestAssertion.Assert(dataGridPgMode.HasCellsValueMatchedByColumnNameWithWait("FullName",
                    new[] { "James Bond", "Sam Carter", "Lee Morgan" }, 10),
                    string.Concat(moduleName + ": data flow not working on data grid ",
                    "after select values from check box list control,",
                    " expected 'FullName' column values should get matched along with sequence, but it is not."));

                // A second add appends a row after the three data-flow rows, and it becomes the
                // fourth row checked below.
                dataGridAddButton.Click();

                propertyGridDialog = new PropertyGridDialog(runFlowPage, "Add", true, true);

                addressEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address");
                addressEditor.Text = "Dehli";

                experienceEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience");
                experienceEditor.Text = "5";

                nameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
                nameEditor.Text = "xyz";

                permanentEmployeeEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsPermanant");
                permanentEmployeeEditor.Value = false;

                // Only this second added row gets a DOB; its value becomes the third expected date
                // after the submit.
                var dateOfBirthEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB");

                // The editor's calendar sets the time part too, and the full value, seconds at
                // zero, is compared after submit.
                DateTime expectedSelectedDate = new DateTime(2008, 1, 1, 5, 20, 00);
                dateOfBirthEditor.SelectDateTimeFromCalendar(expectedSelectedDate);

                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.PropertyGrid.IsPropertyGridClosed();

                // Four rows are expected: three from the check box list plus the one just added.
                FrameworkUnitTestAssertion.Assert(dataGridPgMode.TotalRowCountWithWait(4, TimeSpan.FromSeconds(5)),
                    string.Concat(moduleName + ": data grid ",
                    "expected rows count is 4 after adding data to it by 'Dynamic Data Grid Add Button'",
                     $" but getting '{dataGridPgMode.TotalRowCount()}'"));

                FrameworkUnitTestAssertion.Assert(dataGridPgMode.HasCellsValueMatchedByColumnNameWithWait("FullName",
                new[] { "James Bond", "Sam Carter", "Lee Morgan", "xyz" }, 10),
                    string.Concat(moduleName + ": data not get added by 'Data grid add button', ",
                    "expected 'FullName' column values should get matched along with sequence, but it is not."));

                // Row 2 holds 'Sam Carter', so removing it leaves 'James Bond', 'Lee Morgan' and
                // 'xyz' in that order, as the next assertion expects.
                dataGridPgMode.SelectRow(2);
                dataGridRemoveButton.Click();

                FrameworkUnitTestAssertion.Assert(dataGridPgMode.TotalRowCountWithWait(3, TimeSpan.FromSeconds(5)),
                    string.Concat(moduleName + ": data grid ",
                    "expected rows count is 3 after removing data from it",
                    $" by 'Dynamic Data Grid Remove Button' but getting '{dataGridPgMode.TotalRowCount()}'"));

                FrameworkUnitTestAssertion.Assert(dataGridPgMode.HasCellsValueMatchedByColumnNameWithWait("FullName",
                new[] { "James Bond", "Lee Morgan", "xyz" }, 10),
                    string.Concat(moduleName + ": data not get removed by 'Data grid remove button', ",
                    "expected 'FullName' column values should get matched along with sequence, but it is not."));


                // The submit sends the three remaining rows on, and the wait keeps the next lookup
                // from running against the old page.
                submitButton.Click();
                runFlowPage.WaitForFormSubmit();

                // A grid with the ID f8ce784d-eac2-4f8d-b704-8ad59b37d651 on the page after submit
                // receives the mapped rows, and it is set to property-grid mode before it is read.
                dataGridPgMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.PropertyGridEdit);

                // Checks that the grid is loaded before any cell values are read from it.
                FrameworkUnitTestAssertion.Assert(dataGridPgMode.IsLoaded, "Fail: Data Grid not loaded on the form");

                FrameworkUnitTestAssertion.Assert(dataGridPgMode.HasCellsValueMatchedByColumnNameWithWait("FullName",
                new[] { "James Bond", "Lee Morgan", "xyz" }, 10),
                        string.Concat(moduleName + ": data does not mapped correctly', ",
                        "expected 'FullName' column values should get matched along with sequence, but it is not."));

                // Expected in row order; the third 'Dehli' is the address typed into the second
                // add dialog for 'xyz'.
                FrameworkUnitTestAssertion.Assert(dataGridPgMode.HasCellsValueMatchedByColumnNameWithWait("Address",
                new[] { "Mumbai", "Dehli", "Dehli" }, 10),
                        string.Concat(moduleName + ": data does not mapped correctly', ",
                        "expected 'Address' column values should get matched along with sequence, but it is not."));

                // One date per remaining row in order. The first two are fixed values expected for
                // the 'James Bond' and 'Lee Morgan' rows, and the third is the date picked in the
                // calendar.
                var expectedDates = new List<DateTime>
                {
                    new DateTime(1970,10,9,17,22,00),
                    new DateTime(1994,5,16,17,25,00),
                    expectedSelectedDate
                };

                var actualDates = new List<DateTime>();

                // Returns the displayed DOB text of every row in row order, which lines up with
                // expectedDates.
                string[] BoundDobDates = dataGridPgMode.GetCellValuesFromAllrowsByColumnName("DOB");

                foreach (string boundDob in BoundDobDates)
                {
                    // Culture is used as a culture name here. If parsing fails, TryParse sets
                    // boundDate to DateTime.MinValue, and that value is still added, so the list
                    // keeps one entry per row and the comparison below fails.
                    DateTime.TryParse(boundDob, new CultureInfo(Culture), DateTimeStyles.None, out DateTime boundDate);
                    actualDates.Add(boundDate);
                }

                // SequenceEqual needs the same count and the same order. DateTime equality
                // compares ticks only, so 2008-01-01 05:20:00 parsed from the grid matches
                // expectedSelectedDate whatever its Kind.
                FrameworkUnitTestAssertion.Assert(expectedDates.SequenceEqual(actualDates), "Fail: DOB value does not mapped correctly.");
            });
        }
    }
}
