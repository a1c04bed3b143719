/*
 * UI tests that drive an advanced data grid on running flow pages through a browser driver
 * supplied by WebTestRunner.RunTest. Each test opens a flow page by id with the fixture's UserId
 * and Password, waits for the portal spinner, looks up the grid by component id, sets its mode and
 * Culture, then edits, sorts, groups, filters or submits through the grid and its AdvancedGridView
 * and asserts the rendered column text. The fixture fields Culture and cultureInfo are used
 * throughout: the first is handed to every grid object, and the second formats expected dates and
 * currency so expected text is built per culture rather than hardcoded.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Globalization;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {

        /// <summary>
        /// Checks that inline edits to text, number, date and boolean cells are picked up by a
        /// fresh ascending or descending sort on that column. Each step sorts, edits one row by its
        /// index in the sorted view, resets the filter and sorts again before asserting.
        /// </summary>
        [Test]
        public void InLineEditSortingTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Both inline-edit tests open this same flow and grid id, so the expected names
                // and values below describe that flow's data.
                RunFlowPage runFlowPage = new RunFlowPage(
                    driver, "f5e56203-9f46-11ea-94ce-1c1b0d5450bd", UserId, Password);
                // Waits for the portal spinner before any component lookup so the grid exists when
                // it is searched for.
                runFlowPage.WaitForPortalSpinner();

                // The grid is switched to inline edit mode before any EditCellSetValue call; the
                // mode is chained so the variable holds the configured grid.
                SilverAdvancedDataGrid dataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>(
                    "1dcff03f-04d3-4d0a-a74e-b94dfac8830d")
                    .SetDataGridMode(AdvancedDataGridMode.InlineEdit);

                dataGrid.Culture = Culture;

                AdvancedGridView gridView = dataGrid.AdvancedGridView;

                string columnHeaderName = "Full Name";

                // Sorting is only attempted once the grid view's own loading spinner is gone.
                gridView.WaitUntilSpinnerGone();

                gridView.DoSortingByColumn(columnHeaderName, SortingOrder.Ascending);

                // The 0 is the index passed with Full Name in every assertion of this file.
                // Ascending sort gives Frank, Jessica, Raj.
                gridView.AssertColumnValues(
                    columnHeaderName, 0, new[] { "Frank", "Jessica", "Raj" });

                // Row 2 of the sorted view holds Raj, so Raj is renamed to Ajay.
                dataGrid.EditCellSetValue(2, columnHeaderName, "Ajay");

                // The filter is reset and the column sorted again, so the next assertion checks an
                // order recomputed with the edited value rather than the position the edit was
                // made in.
                gridView.OpenFilter().Reset();

                gridView.WaitUntilSpinnerGone();

                gridView.DoSortingByColumn(columnHeaderName, SortingOrder.Ascending);

                // Worked result: Ajay now sorts first, Raj no longer exists, so the first three
                // values become Ajay, Frank, Jessica.
                gridView.AssertColumnValues(
                    columnHeaderName, 0, new[] { "Ajay", "Frank", "Jessica" });



                string experienceColumnHeaderName = "Experience";

                gridView.DoSortingByColumn(experienceColumnHeaderName, SortingOrder.Ascending);

                // Expecting 5, 8, 21 shows a numeric sort: a plain string sort would put "21"
                // before "5".
                gridView.AssertColumnValues(
                    experienceColumnHeaderName, 3, new[] { "5", "8", "21" });

                // Row 1 holds 8, which becomes 4; the trailing 3 matches the index used with
                // Experience in the assertions.
                dataGrid.EditCellSetValue(1, experienceColumnHeaderName, 4, 3);

                gridView.OpenFilter().Reset();

                gridView.DoSortingByColumn(experienceColumnHeaderName, SortingOrder.Ascending);

                // Worked result: 4 replaces 8 and sorts first, giving 4, 5, 21.
                gridView.AssertColumnValues(
                    experienceColumnHeaderName, 3, new[] { "4", "5", "21" });



                string dobColumnHeaderName = "DOB";

                gridView.DoSortingByColumn("Dob", SortingOrder.Descending);

                // The "g" pattern is the general short date and short time pattern, formatted with
                // cultureInfo so the expected text matches the culture-dependent rendering.
                string expectedCell5Val = WebTestsHelper.ConvertDateTimeToDifferentFormat(
                    new DateTime(1989, 12, 15, 15, 50, 00), "g", cultureInfo);

                string expectedCell8Val = WebTestsHelper.ConvertDateTimeToDifferentFormat(
                    new DateTime(1980, 01, 31, 15, 39, 00), "g", cultureInfo);

                string expectedCell2Val = WebTestsHelper.ConvertDateTimeToDifferentFormat(
                    new DateTime(1970, 10, 09, 15, 38, 00), "g", cultureInfo);

                // Descending by date gives 1989, then 1980, then 1970.
                gridView.AssertColumnValues(
                    dobColumnHeaderName, 2, new[] { expectedCell5Val, expectedCell8Val, expectedCell2Val });

                DateTime expectedDateValue = new DateTime(1975, 12, 18, 15, 55, 00);

                // Row 0 holds the 1989 value and is moved to 18 Dec 1975 15:55.
                dataGrid.EditCellSetValue(0, dobColumnHeaderName, expectedDateValue, 2);

                gridView.OpenFilter().Reset();

                gridView.DoSortingByColumn("Dob", SortingOrder.Descending);

                expectedCell5Val = WebTestsHelper.ConvertDateTimeToDifferentFormat(
                    expectedDateValue, "g", cultureInfo);

                // Worked result: 1975 now falls between 1980 and 1970, so the descending order
                // becomes 1980, 1975, 1970; expectedCell5Val was reassigned to the new text above.
                gridView.AssertColumnValues(
                    dobColumnHeaderName, 2, new[] { expectedCell8Val, expectedCell5Val, expectedCell2Val });



                // Clears the date sort state before sorting by the boolean column.
                gridView.OpenFilter().Reset();

                string isPermanentColumnHeaderName = "Is Permanant";

                gridView.DoSortingByColumn(isPermanentColumnHeaderName, SortingOrder.Ascending);

                // Rows are identified through Full Name because the boolean values alone cannot
                // tell rows apart. After the ascending sort the names read Ajay, Jessica, Frank.
                gridView.AssertColumnValues(
                    columnHeaderName, 0, new[] { "Ajay", "Jessica", "Frank" });

                // Row 2 (Frank) is set to false.
                dataGrid.EditCellSetValue(2, isPermanentColumnHeaderName, false, 4);

                gridView.OpenFilter().Reset();

                gridView.DoSortingByColumn(isPermanentColumnHeaderName, SortingOrder.Ascending);

                // After the re-sort Frank moves ahead of Jessica, giving Ajay, Frank, Jessica.
                gridView.AssertColumnValues(
                    columnHeaderName, 0, new[] { "Ajay", "Frank", "Jessica" });
            });
        }


        /// <summary>
        /// Checks that inline edits are reflected by column filtering, by grouping on Address, and
        /// by the filter search inside a grouped view.
        /// </summary>
        [Test]
        public void InLineEditGroupAndFilterTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(
                    driver, "f5e56203-9f46-11ea-94ce-1c1b0d5450bd", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                SilverAdvancedDataGrid dataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>(
                      "1dcff03f-04d3-4d0a-a74e-b94dfac8830d")
                    .SetDataGridMode(AdvancedDataGridMode.InlineEdit);

                dataGrid.Culture = Culture;

                AdvancedGridView gridView = dataGrid.AdvancedGridView;

                string columnHeaderName = "Full Name";



                // No sort has been applied, so this is the order the rows load in: Jessica, Raj,
                // Frank.
                gridView.AssertColumnValues(
                    columnHeaderName, 0, new[] { "Jessica", "Raj", "Frank" });

                // Row 1 (Raj) is renamed Ajay.
                dataGrid.EditCellSetValue(1, columnHeaderName, "Ajay");

                // Filtering on the new name leaves exactly one row, showing the filter matches the
                // edited value.
                gridView.DoColumnFiltering(columnHeaderName, "Ajay");

                gridView.AssertColumnValues(
                    columnHeaderName, 0, new[] { "Ajay" });

                gridView.OpenFilter().Reset();

                // Confirms the reset left no grouping applied before grouping is added.
                FrameworkUnitTestAssertion.Assert(!gridView.CheckAnyGroupingRowPresent(),
                    "Fail: No grouping should be applied");



                gridView.AddGrouping("Address");

                // Grouping by Address yields three headers before any address edit.
                FrameworkUnitTestAssertion.Assert(
                    gridView.HasGroupingRowsPresentInHierarchical("Chennai", "Mumbai", "Washington"),
                    "Fail: Grouping headers does not match");

                // Row 0 of the grouped view gets the address Mumbai.
                dataGrid.EditCellSetValue(0, "Address", "Mumbai", 1);

                // The Chennai header disappears, so the edited row was the only Chennai member;
                // the next assertion places Frank under Mumbai.
                FrameworkUnitTestAssertion.Assert(
                    gridView.HasGroupingRowsPresentInHierarchical("Mumbai", "Washington"),
                    "Fail: Grouping headers does not match");

                FrameworkUnitTestAssertion.Assert(
                    gridView.RowDataIsUnderGroup("Frank", "Mumbai"),
                    "Fail: 'Frank' is not under 'Mumbai' group");

                // Reset and grouping again shows that the edited address outlives a filter reset:
                // the headers are still Mumbai and Washington.
                gridView.OpenFilter().Reset();

                gridView.AddGrouping("Address");

                FrameworkUnitTestAssertion.Assert(
                    gridView.HasGroupingRowsPresentInHierarchical("Mumbai", "Washington"),
                    "Fail: Grouping headers does not match");

                // A search for Mumbai narrows the grouped view to the Mumbai group alone.
                gridView.OpenFilter().Search("Mumbai");

                FrameworkUnitTestAssertion.Assert(
                    gridView.HasGroupingRowsPresentInHierarchical("Mumbai"),
                    "Fail: Grouping headers does not match");



                // Both Ajay (formerly Raj) and Frank remain under Mumbai.
                gridView.AssertColumnValues(
                    columnHeaderName, 0, new[] { "Ajay", "Frank" });

            });
        }


        /// <summary>
        /// Checks that nullable boolean, number, currency and date cells can be set, cleared,
        /// rejected when invalid, and that cleared values survive a form submit.
        /// </summary>
        [Test]
        public void InLineEditNullableFieldTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(
                    driver, "f5e56203-9f46-11ea-94ce-1c1b0d5450bd", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                // The submit button is looked up now and used at the end for the persistence
                // check.
                SilverButton submitButton = runFlowPage.GetComponentByID<SilverButton>(
                        "2f534c33-b492-450f-bc63-f06c97847154");

                // A different grid on the same flow whose rows contain nullable values; row 0
                // starts empty in every checked column.
                SilverAdvancedDataGrid dataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>(
                      "48166eb8-63b7-4e0e-9b94-8af9f9c131a1")
                    .SetDataGridMode(AdvancedDataGridMode.InlineEdit);

                dataGrid.Culture = Culture;

                AdvancedGridView gridView = dataGrid.AdvancedGridView;



                //----- Column of Nullable[Boolean] Type-----------
                string permanentCheckBoxColumName = "Is Permanant";

                // Row 0 is empty and row 1 is "true"; the 3 is the index used with this column
                // throughout the test.
                gridView.AssertColumnValues(
                    permanentCheckBoxColumName, 3, new[] { string.Empty, "true" });

                // The generic overload typed as bool? lets null be passed as the value; null
                // renders as empty text.
                dataGrid.EditCellSetValue<bool?>(1, permanentCheckBoxColumName, null, 3);

                gridView.AssertColumnValues(
                    permanentCheckBoxColumName, 3, new[] { string.Empty, string.Empty });



                // False renders as "false", distinct from the empty null state, so all three
                // states are checked.
                dataGrid.EditCellSetValue<bool?>(1, permanentCheckBoxColumName, false, 3);

                gridView.AssertColumnValues(
                     permanentCheckBoxColumName, 3, new[] { string.Empty, "false" });

                dataGrid.EditCellSetValue<bool?>(1, permanentCheckBoxColumName, null, 3);

                gridView.AssertColumnValues(
                    permanentCheckBoxColumName, 3, new[] { string.Empty, string.Empty });



                string experienceColumnName = "Experience";

                gridView.AssertColumnValues(
                    experienceColumnName, 2, new[] { string.Empty, "8" });

                // Passing an empty string clears the nullable number.
                dataGrid.EditCellSetValue<string>(1, experienceColumnName, string.Empty, 2);

                gridView.AssertColumnValues(
                    experienceColumnName, 2, new[] { string.Empty, string.Empty });



                string salaryColumnName = "Salary";

                // "C2" is currency with two decimals in cultureInfo, for example 4500 under en-US
                // renders as "$4,500.00".
                gridView.AssertColumnValues(
                    salaryColumnName, 4, new[] { string.Empty, 4500.ToString("C2", cultureInfo) });

                dataGrid.EditCellSetValue<string>(1, salaryColumnName, string.Empty, 4);

                gridView.AssertColumnValues(
                    salaryColumnName, 4, new[] { string.Empty, string.Empty });



                //----- Column of Nullable[DateTime] Type-----------

                string dobColumnName = "DOB";

                // Row 1 starts with 10 Jun 1990 at midnight, which still shows a time part under
                // "g".
                string expectedDateString = WebTestsHelper.ConvertDateTimeToDifferentFormat(
                    new DateTime(1990, 6, 10, 0, 0, 0), "g", cultureInfo);

                gridView.AssertColumnValues(
                    dobColumnName, 1, new[] { string.Empty, expectedDateString });

                
                // Clearing the date with an empty string.
                dataGrid.EditCellSetValue(1, dobColumnName, string.Empty, 1);

                // IsCellEditable is called with expectEditable false and a 4 second timeout; the
                // assertion requires the DOB cell not to stay in edit mode after the edit.
                FrameworkUnitTestAssertion.Assert(dataGrid.IsCellEditable("1", dobColumnName, 1, TimeSpan.FromSeconds(4), false),
                    dobColumnName + " column should not be still editable after clicking on the cell");

                gridView.AssertColumnValues(
                    dobColumnName, 1, new[] { string.Empty, string.Empty });



                //---Validation- Passing Invalid Date--

                DateTime expectedDateTime = new DateTime(1991, 7, 11, 03, 10, 44);

                string expectedDateTimeString = WebTestsHelper.ConvertDateTimeToDifferentFormat(
                    expectedDateTime, "g", cultureInfo);

                // The date is entered through the date-time layer with the time set by slider and
                // without closing the layer by its icon.
                SetDateTimeInstructions setDateTimeInstructions = new SetDateTimeInstructions
                {
                    DateTime = expectedDateTime,
                    CloseLayerByIcon = false,
                    SetTimeBySlider = true
                };

                dataGrid.EditCellSetValue(1, dobColumnName, setDateTimeInstructions, 1);

                FrameworkUnitTestAssertion.Assert(dataGrid.IsCellEditable("1", dobColumnName, 1, TimeSpan.FromSeconds(4), false),
                    dobColumnName + " column should not be still editable after clicking on the cell");

                // The value set through the layer must show as the "g" text of 11 Jul 1991
                // 03:10:44.
                gridView.AssertColumnValues(
                    dobColumnName, 1, new[] { string.Empty, expectedDateTimeString });



                // Typing non-date text must not be accepted silently.
                dataGrid.EditCellSetValue<string>(1, dobColumnName, "INVALID", 1);

                // Both a validation mark on the cell (within 5 seconds) and the invalid date
                // format suggestion are required.
                FrameworkUnitTestAssertion.Assert(dataGrid.HasValidationAppliedOnCell("1", dobColumnName, 1, TimeSpan.FromSeconds(5)),
                    "Inline Edit Mode: custom validation does not applied on cell by editing DOB column with string value as 'invalid date'");

                FrameworkUnitTestAssertion.Assert(dataGrid.CheckDateTimeEditableFieldHasInvalidDateFormatSuggetion("1", dobColumnName, 1),
                    "Fail: Invalid DateFormat Suggestion is not displayed on cell of 'DOB' column, when passing value as 'invalid date' in it. ");



                DateTime updatedDateTime = new DateTime(1989, 07, 10, 12, 12, 12);

                string  updatedDateString = WebTestsHelper.ConvertDateTimeToDifferentFormat(
                    updatedDateTime, "g", cultureInfo);

                // A valid DateTime typed over the invalid entry replaces it, and row 1 shows the
                // updated text.
                dataGrid.EditCellSetValue(1, dobColumnName, updatedDateTime, 1);

                gridView.AssertColumnValues(
                    dobColumnName, 1, new[] { string.Empty, updatedDateString });



                // This variant sets ClearExisitingValue and turns the slider off, entering 8 May
                // 1950 18:35:50.
                setDateTimeInstructions = new SetDateTimeInstructions
                {
                    DateTime = new DateTime(1950, 5, 8, 18, 35, 50),
                    CloseLayerByIcon = false,
                    SetTimeBySlider = false,
                    ClearExisitingValue = true
                };

                // The expected text is derived from the instructions' own DateTime so the two
                // cannot drift apart.
                string lastDateTimeString = WebTestsHelper.ConvertDateTimeToDifferentFormat(
                    setDateTimeInstructions.DateTime, "g", cultureInfo);

                dataGrid.EditCellSetValue(1, dobColumnName, setDateTimeInstructions, 1);

                gridView.AssertColumnValues(
                    dobColumnName, 1, new[] { string.Empty, lastDateTimeString });



                // The date is cleared again so every checked column in row 1 ends empty before
                // submit.
                dataGrid.EditCellSetValue<string>(1, dobColumnName, string.Empty, 1);

                gridView.AssertColumnValues(
                    dobColumnName, 1, new[] { string.Empty, string.Empty });

                // DOB must not remain editable after the edit, while Experience must become
                // editable when clicked.
                FrameworkUnitTestAssertion.Assert(dataGrid.IsCellEditable("1", dobColumnName, 1, TimeSpan.FromSeconds(4), false),
                    dobColumnName + " column should not be still editable after clicking on the cell");

                FrameworkUnitTestAssertion.Assert(dataGrid.IsCellEditable("1", experienceColumnName, 2, TimeSpan.FromSeconds(4), expectEditable: true),
                    experienceColumnName + " column does not become editable after clicking on the cell");



                //----Persistence Test----

                submitButton.Click();

                // Waits for the submit round trip to finish before the grid is looked up again.
                runFlowPage.WaitForFormSubmit();

                // The grid object is fetched again after submit and set back to inline edit mode,
                // so the assertions read the grid as rendered after submission.
                dataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>(
                     "48166eb8-63b7-4e0e-9b94-8af9f9c131a1")
                   .SetDataGridMode(AdvancedDataGridMode.InlineEdit);

                // Culture is applied again because this is a new grid object.
                dataGrid.Culture = Culture;

                gridView = dataGrid.AdvancedGridView;


                // Every checked column in both rows must be empty, so the cleared values persisted
                // through the submit.
                gridView.AssertColumnValues(
                   dobColumnName, 1, new[] { string.Empty, string.Empty });

                gridView.AssertColumnValues(
                   permanentCheckBoxColumName, 3, new[] { string.Empty, string.Empty });

                gridView.AssertColumnValues(
                   salaryColumnName, 4, new[] { string.Empty, string.Empty });

                gridView.AssertColumnValues(
                   experienceColumnName, 2, new[] { string.Empty, string.Empty });
            });
        }


        /// <summary>
        /// Checks an output-all grid across two forms: load, add and remove records, select a row,
        /// then confirm the next form receives all rows and the selected row.
        /// </summary>
        [Test]
        public void OutputAllModeBasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(
                    driver, "127716b0-b04b-11e8-9c3c-902b34b3f4ae", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                SilverButton goToNextFormButton = runFlowPage.GetComponentByID<SilverButton>(
                        "d92cd2f2-ae15-48ef-888e-3d283fab5bde");

                // This grid runs in OutputAll mode and is driven by separate add and remove
                // buttons rather than inline edits.
                SilverAdvancedDataGrid outputAllGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>(
                        "4f410d62-3988-45dc-8b74-6e695e4dc0c2")
                    .SetDataGridMode(AdvancedDataGridMode.OutputAll);

                SilverDynamicDataGridAddButton addRecordButton = runFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>(
                        "d062d048-778b-4d12-846f-d33fe8267f83");

                SilverDynamicDataGridRemoveButton removeRecordButton = runFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>(
                        "b3dc4471-a4eb-4fb9-b897-b9dbb28eafb0");

                // The view must be loaded before Culture is set and rows are counted.
                FrameworkUnitTestAssertion.Assert(
                    outputAllGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid does not loaded with grid view");

                outputAllGrid.Culture = Culture;

                // Waits up to 5 seconds for 4 rows; the message reads the live count so a failure
                // reports what was found.
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)),
                    string.Format("Fail: Data row count does not match on form load, Expected: '4' and Getting: '{0}'",
                    outputAllGrid.AdvancedGridView.GetDataRowsCount()));

                string[] expectedColumnHeaders = new string[] { "Bike Name", "Bike Model", "Bike Price" };

                outputAllGrid.AdvancedGridView.AssertExpectedColumnNames(expectedColumnHeaders,
                    "Fail : Column names on the advanced data grid is not matching with expected values");

                string[] expectedBikeNames = new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" };

                // Names are expected in load order: Ducati, Honda, Yamaha, Kawasaki.
                outputAllGrid.AdvancedGridView.AssertColumnValues(
                    "Bike Name", 0, expectedBikeNames, "Fail : 'Bike Name' column data values not matching with expected values", 4);

                //Add new record
                addRecordButton.Click();

                // Clicking Add opens a property grid dialog titled Add whose editors are found by
                // data label rather than by column header.
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(runFlowPage, "Add",
                    true, true);

                StringEditor bikeNameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                bikeNameEditor.Text = "DummyValue";

                StringEditor bikeModelEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeModel");
                bikeModelEditor.Text = "BMW ZSeries";

                StringEditor bikeNameEditor2 = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeName");
                bikeNameEditor2.Text = "BMW";

                DigitsEditor bikePriceEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("BikePrice");
                bikePriceEditor.Text = "5555";

                var mfgYearEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("MfgYear");
                mfgYearEditor.Text = "2018";

                // Submitting the dialog adds the record built from the five editor values.
                propertyGridDialog.SubmitValueOnPropertyGrid();

                propertyGridDialog.PropertyGrid.IsPropertyGridClosed();

                // One added record takes the count from 4 to 5.
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)),
                    string.Format("Fail: Data row count does not match after adding new row via Data Grid Add button, Expected: '5' and Getting: '{0}'",
                     outputAllGrid.AdvancedGridView.GetDataRowsCount()));

                //Remove record
                outputAllGrid.AdvancedGridView.SelectRowById("1");

                // The row with id "1" was selected above, and Remove deletes it.
                removeRecordButton.Click();

                // Worked count: 4 loaded, plus 1 added, minus 1 removed gives 4 again.
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)),
                    string.Format("Fail: Data row count does not match after removing row via Data Grid Remove button, Expected: '4' and Getting: '{0}'",
                    outputAllGrid.AdvancedGridView.GetDataRowsCount()));

                //Select an item from the grid
                outputAllGrid.AdvancedGridView.SelectRowByText("Kawasaki");

                // Selecting by the text Kawasaki must mark the row whose id is "3", waiting up to
                // 4 seconds.
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(4)),
                    "Fail : Row does not get selected after clicking on the row");

                goToNextFormButton.Click();

                // Moves to the next form, where two grids receive the first grid's output.
                runFlowPage.WaitForFormSubmit();

                //Validating Output All Grid
                SilverButton nextButton = runFlowPage.GetComponentByID<SilverButton>(
                    "e18e5a70-13c1-4365-8323-b10db44443d9");

                // One grid receives every row and the other only the selected row; both are read
                // in OutputAll mode.
                SilverAdvancedDataGrid nextFormAllOutputGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>(
                    "225b68b8-96ad-4e95-b582-bd7a4d92fd26")
                    .SetDataGridMode(AdvancedDataGridMode.OutputAll);

                SilverAdvancedDataGrid nextFormSelectedOutputGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>(
                   "e2b8e540-4084-408a-8847-58cfeb98684c")
                   .SetDataGridMode(AdvancedDataGridMode.OutputAll);

                nextFormAllOutputGrid.Culture = Culture;
                nextFormSelectedOutputGrid.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(
                    nextFormAllOutputGrid.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid which gets all value from the previous form grid does not loaded with grid view");

                FrameworkUnitTestAssertion.Assert(
                   nextFormSelectedOutputGrid.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid which gets selected value from previous form grid does not loaded with grid view");

                // Expects the same 4 rows that remained after the add and remove steps.
                FrameworkUnitTestAssertion.Assert(nextFormAllOutputGrid.AdvancedGridView.GetDataRowsCount() == 4,
                    string.Format("Fail: Unable to map all row values of advanced data grid of output all mode to the next form, Row count does not match Expected: '4' and Getting: '{0}'",
                    nextFormAllOutputGrid.AdvancedGridView.GetDataRowsCount()));

                // Only the single selected row is mapped to this grid.
                FrameworkUnitTestAssertion.Assert(nextFormSelectedOutputGrid.AdvancedGridView.GetDataRowsCount() == 1,
                string.Format("Fail: Unable to map selected values of advanced data grid of output all mode to the next form, Row count does not match Expected: '1' and Getting: '{0}'",
                   nextFormSelectedOutputGrid.AdvancedGridView.GetDataRowsCount()));

                string[] expectedBikeNamesOnSelected = new string[] { "Kawasaki" };

                // That one row must be Kawasaki, the row selected before leaving the first form.
                nextFormSelectedOutputGrid.AdvancedGridView.AssertColumnValues(
                    "Bike Name", 0, expectedBikeNamesOnSelected, "Fail : Unable to map values selected row of advanced data grid to the next form", 4);

            });
        }
    }
}
