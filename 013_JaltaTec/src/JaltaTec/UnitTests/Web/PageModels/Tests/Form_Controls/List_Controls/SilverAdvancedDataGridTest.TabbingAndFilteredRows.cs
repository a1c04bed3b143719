/*
 * These NUnit tests drive an advanced data grid in inline-edit mode through a browser, using page
 * objects from the JaltaTec page-model namespaces. The first test checks that Tab moves the
 * editing cell through columns in their visual order and wraps to the next row. It also checks
 * that this order follows a reordered column and skips columns that cannot be edited. It then
 * checks that each value typed into one grid reaches a second grid through a data flow run on
 * value change. The second test adds and removes rows through an "Add" property-grid dialog while
 * sorting, grouping or a column filter is active. After each change it checks which rows the grid
 * shows. Each test runs in one WebTestRunner session, and each step depends on the focus, rows and
 * form state left by the step before it.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{

    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Checks Tab navigation in four inline-edit grids, across a form submit, and checks value
        /// propagation between two time-sheet grids.
        /// </summary>
        [Test]
        public void InlineEditModeTabbingTest()
        {
            // The lambda gets the driver for one browser session, so edits, focus and the
            // submitted form carry over from one assertion to the next.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow by its ID with the fixture's credentials and waits for the portal
                // spinner, so the component lookups below find rendered elements.
                RunFlowPage page = new RunFlowPage(driver, "d2ea7059-c253-11e8-9c45-902b34b3f4ae", UserId, Password);
                page.WaitForPortalSpinner();

                // SetDataGridMode returns the grid object that all later calls use, so Culture is
                // assigned on that returned instance on the lines below.
                SilverAdvancedDataGrid silverAdvancedDataGrid = page.GetComponentByID<SilverAdvancedDataGrid>("e5e4a5c6-6d12-4999-a82b-1ddd9bd2db6e").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                // The message on the assertion below says only some columns of this grid are
                // editable; its Tab chain jumps from index 2 to index 4.
                SilverAdvancedDataGrid inlineModeWithTableView = page.GetComponentByID<SilverAdvancedDataGrid>("109ff4a3-e9bf-4348-aaf0-eb4c0754374b").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                SilverButton submitMemberDataButton = page.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                silverAdvancedDataGrid.Culture = Culture;
                inlineModeWithTableView.Culture = Culture;

                // Both views must be loaded before any cell is clicked, otherwise EditCell has no
                // cell to target.
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as InlineEdit grid mode not loaded with grid view where all columns were editable");
                FrameworkUnitTestAssertion.Assert(inlineModeWithTableView.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as InlineEdit grid mode not loaded with grid view where some columns are editable");

                // EditCell takes a row key as a string, a column name and a column index; the
                // first click gets up to 4 seconds, and later Tab steps get 2 seconds each.
                silverAdvancedDataGrid.EditCell("1", "Address", 0);
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.IsCellEditable("1", "Address", 0, TimeSpan.FromSeconds(4)),"Address column does not become editable after clicking on the cell");
                // Each IsCellEditableAfterTab expects the given cell to be editing after Tab from
                // the cell the previous step left in edit mode, so these calls must keep this
                // order: Address 0, DOB 1, Experience 2, Full Name 3, IsPermanant 4.
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.IsCellEditableAfterTab("1", "DOB", 1, TimeSpan.FromSeconds(2)), "Tabbing not working. DOB 'DateTime' type cell is expected to get editable after clicking on Tab from Address 'String' type column but it is not");
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.IsCellEditableAfterTab("1", "Experience", 2, TimeSpan.FromSeconds(2)), "Tabbing not working. Experience 'Int32' type cell is expected to get editable after clicking on Tab from DOB 'DateTime' type column but it is not");
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.IsCellEditableAfterTab("1", "Full Name", 3, TimeSpan.FromSeconds(2)), "Tabbing not working. FullName 'String' type cell is expected to get editable after clicking on Tab from Experience 'Int32' type column but it is not");
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.IsCellEditableAfterTab("1", "IsPermanant", 4, TimeSpan.FromSeconds(2)), "Tabbing not working. IsPermanant 'Boolean' type cell is expected to get editable after clicking on Tab from FullName 'String' type column but it is not");
                // Tab from the last column, index 4, is expected to wrap to column 0 of the next
                // row, row key "2".
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.IsCellEditableAfterTab("2", "Address", 0, TimeSpan.FromSeconds(2)), "Focus does not shift to next row after tabbing from the last cell of the previous row. Address 'String' type cell on 2nd row is expected to get editable after clicking on Tab from IsPermanant 'Boolean' type column but it is not");

                // The same chain on the partly editable grid starts at Address on row "1".
                inlineModeWithTableView.EditCell("1", "Address", 0);
                FrameworkUnitTestAssertion.Assert(inlineModeWithTableView.IsCellEditable("1", "Address", 0, TimeSpan.FromSeconds(4)), "Address column does not become editable after clicking on the cell");
                FrameworkUnitTestAssertion.Assert(inlineModeWithTableView.IsCellEditableAfterTab("1", "Experience", 1, TimeSpan.FromSeconds(2)), "Tabbing not working. Experience 'Integer' type cell is expected to get editable after clicking on Tab from Address 'String' type column but it is not");
                FrameworkUnitTestAssertion.Assert(inlineModeWithTableView.IsCellEditableAfterTab("1", "DOB", 2, TimeSpan.FromSeconds(2)), "Tabbing not working. DOB 'DateTime' type cell is expected to get editable after clicking on Tab from Experience 'Integer' type column but it is not");
                // Index 3 is skipped: Tab from DOB at index 2 must land on IsPermanant at index 4,
                // so the column at index 3 never takes focus.
                FrameworkUnitTestAssertion.Assert(inlineModeWithTableView.IsCellEditableAfterTab("1", "IsPermanant", 4, TimeSpan.FromSeconds(2)), "Tabbing not working. IsPermanant 'Boolean' type cell is expected to get editable after clicking on Tab from  DOB 'DateTime' type column but it is not");
                FrameworkUnitTestAssertion.Assert(inlineModeWithTableView.IsCellEditableAfterTab("2", "Address", 0, TimeSpan.FromSeconds(2)), "Focus does not shift to next row after tabbing from the last cell of the previous row. Address 'String' type cell on 2nd row is expected to get editable after clicking on Tab from IsPermanant 'Boolean' type column but it is not");

                // Row "0" Address is put in edit mode before the column is moved, so the move
                // happens while a cell is being edited.
                silverAdvancedDataGrid.EditCell("0", "Address", 0);
                // Moving Address two places right turns Address, Dob, Experience, Full Name, Is
                // Permanant into Dob, Experience, Address, Full Name, Is Permanant, which is what
                // the next line expects.
                silverAdvancedDataGrid.AdvancedGridView.OpenFilter().MoveColumnRight("Address", 2);
                silverAdvancedDataGrid.AdvancedGridView.AssertExpectedColumnNames(new string[] { "Dob", "Experience", "Address", "Full Name", "Is Permanant" }, $"Fail : Column names on the advanced data grid is not matching with expected values after rearranging column", 5);
                // The edited cell is read at its new index 2 and must still hold "Washington"
                // after the move.
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.AdvancedGridView.GetCellValue("0", "Address", 2, true).Equals("Washington"), $"Fail: Editable cell value gets changed when interchaning column when cell was on editable mode. Expected is 'Washington' and actual is '{silverAdvancedDataGrid.AdvancedGridView.GetCellValue("0", "Address", 2, true)}'");
                // After the move DOB sits at index 0, so the Tab chain restarts there and must
                // follow the new visual order instead of the old one.
                silverAdvancedDataGrid.EditCell("0", "DOB", 0);
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.IsCellEditable("0", "DOB", 0, TimeSpan.FromSeconds(4)), "DOB column does not become editable after clicking on the cell after interchanging column");
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.IsCellEditableAfterTab("0", "Experience", 1, TimeSpan.FromSeconds(2)), "Tabbing not working. Experience 'Int32' type cell is expected to get editable after clicking on Tab from DOB 'DateTime' type column but it is not");
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.IsCellEditableAfterTab("0", "Address", 2, TimeSpan.FromSeconds(2)), "Tabbing not working. Address 'string' type cell is expected to get editable after clicking on Tab from Experience 'Int32' type column but it is not");
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.IsCellEditableAfterTab("0", "Full Name", 3, TimeSpan.FromSeconds(2)), "Tabbing not working. Full Name 'String' type cell is expected to get editable after clicking on Tab from Address 'string' type column but it is not");
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.IsCellEditableAfterTab("0", "IsPermanant", 4, TimeSpan.FromSeconds(2)), "Tabbing not working. IsPermanant 'Boolean' type cell is expected to get editable after clicking on Tab from FullName 'String' type column but it is not");
                // The wrap from index 4 now lands on DOB at index 0 of row "1", because DOB is the
                // first column after the move.
                FrameworkUnitTestAssertion.Assert(silverAdvancedDataGrid.IsCellEditableAfterTab("1", "DOB", 0, TimeSpan.FromSeconds(2)), "Focus does not shift to next row after tabbing from the last cell of the previous row. DOB 'DateTime' type cell on 1st row is expected to get editable after clicking on Tab from IsPermanant 'Boolean' type column but it is not");

                // Submitting moves the flow to the next form, and the wait must finish before its
                // components are looked up.
                submitMemberDataButton.Click();
                page.WaitForFormSubmit();
                SilverButton recalculate = page.GetComponentByID<SilverButton>("018c5382-ce1b-4da2-88a2-bc74fb7f58d2");
                // The messages below say that value changes in the first time-sheet grid run a
                // data flow that fills the second grid.
                SilverAdvancedDataGrid timeSheetEntryEditableByColumn = page.GetComponentByID<SilverAdvancedDataGrid>("631786c4-c42d-4f29-80b9-67b8d8c2405f").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                SilverAdvancedDataGrid timeSheetEntryNotEditableByColumn = page.GetComponentByID<SilverAdvancedDataGrid>("938c5583-9e9c-4959-954b-6007ddd397a6").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                timeSheetEntryEditableByColumn.Culture = Culture;
                timeSheetEntryNotEditableByColumn.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(timeSheetEntryEditableByColumn.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as InlineEdit grid mode not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(timeSheetEntryNotEditableByColumn.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as InlineEdit grid mode not loaded with grid view");
                // MatchDataRowsCountWithWait polls for up to 5 seconds; the first grid starts with
                // one row and the second with none, because no value has changed yet.
                FrameworkUnitTestAssertion.Assert(timeSheetEntryEditableByColumn.AdvancedGridView.MatchDataRowsCountWithWait(1,TimeSpan.FromSeconds(5)), $"Fail: Advanced Data grid data row count does not match, Expected row count is '1' and getting '{timeSheetEntryEditableByColumn.AdvancedGridView.GetDataRowsCount()}'");
                FrameworkUnitTestAssertion.Assert(timeSheetEntryNotEditableByColumn.AdvancedGridView.MatchDataRowsCountWithWait(0,TimeSpan.FromSeconds(5)), $"Fail: On second advanced data grid data row count does not match even when no changes where made on first data grid which triggers data flow on value change event and sends value to second data grid, Expected row count is '0' and getting '{timeSheetEntryNotEditableByColumn.AdvancedGridView.GetDataRowsCount()}'");
                // Setting DateOfBirth on row 0 is the first value change, so the second grid must
                // then reach one row.
                timeSheetEntryEditableByColumn.EditCellSetValue(0, "DateOfBirth", new DateTime(2019, 4, 10, 10, 0, 0), 0, true);
                FrameworkUnitTestAssertion.Assert(timeSheetEntryNotEditableByColumn.AdvancedGridView.MatchDataRowsCountWithWait(1,TimeSpan.FromSeconds(5)), $"Fail: On second advanced data grid data row count does not match when any changes made on the first advanced data grid which triggers data flow on value change event and sends value to second advanced data grid, Expected row count is '1' and getting '{timeSheetEntryNotEditableByColumn.AdvancedGridView.GetDataRowsCount()}'");
                // Focus must also move on to Age at index 1 while the data flow runs, which the
                // next step relies on.
                FrameworkUnitTestAssertion.Assert(timeSheetEntryEditableByColumn.IsCellEditable("0", "Age", 1, TimeSpan.FromSeconds(2), true), "Fail: 'Age' cell is expected to be in editable mode when hitting tab from 'DateOfBirth' cell where data flow also gets triggered on value change event");

                // Each step from here sets one cell, checks the text in one or both grids, then
                // checks that the next column is editing: DateOfBirth 0, Age 1, FirstName 2,
                // Height 3, IsMarried 4, LastName 5.
                timeSheetEntryEditableByColumn.EditCellSetValue(0, "Age", 24, 1, true);
                // The value is read back from the first grid as well, to confirm the inline field
                // keeps the text "24".
                timeSheetEntryEditableByColumn.AdvancedGridView.AssertColumnValues("Age", 1, new[] { "24" }, $"Fail: 'Age' column value is not matching and may not me in same format after it is edited by in-line field", 4, true);
                timeSheetEntryNotEditableByColumn.AdvancedGridView.AssertColumnValues("Age", 1, new[] { "24" }, $"Fail: Second advanced data grid 'Age' int type cell value does not get updated via data flow which gets executed on value change event of first advanced data grid.", 4, true);
                FrameworkUnitTestAssertion.Assert(timeSheetEntryEditableByColumn.IsCellEditable("0", "FirstName", 2, TimeSpan.FromSeconds(2), true), "Fail: 'First Name' cell is expected to be in editable mode when hitting tab from 'Age' cell where data flow also gets triggered on value change event");

                timeSheetEntryEditableByColumn.EditCellSetValue(0, "FirstName", "Bob", 2, true);
                timeSheetEntryNotEditableByColumn.AdvancedGridView.AssertColumnValues("FirstName", 2, new[] { "Bob" }, $"Fail: Second advanced data grid 'FirstName' string type cell value does not get updated via data flow which gets executed on value change event of first data grid.", 4, true);
                FrameworkUnitTestAssertion.Assert(timeSheetEntryEditableByColumn.IsCellEditable("0", "Height", 3, TimeSpan.FromSeconds(2), true), "Fail: 'Height' cell is expected to be in editable mode when hitting tab from 'FirstName' cell where data flow also gets triggered on value change event");

                // The decimal is formatted with cultureInfo both for typing and for the expected
                // text; under a culture with a comma separator both become "5,1", so the check
                // holds across cultures.
                decimal heightOfBob = (decimal)5.1;
                timeSheetEntryEditableByColumn.EditCellSetValue(0, "Height", heightOfBob.ToString(cultureInfo), 3, true);
                timeSheetEntryNotEditableByColumn.AdvancedGridView.AssertColumnValues("Height", 3, new[] { heightOfBob.ToString(cultureInfo) }, $"Fail: Second advanced data grid 'Height' decimal type cell value does not get updated via data flow which gets executed on value change event of first advanced data grid.", 4, true);
                FrameworkUnitTestAssertion.Assert(timeSheetEntryEditableByColumn.IsCellEditable("0", "IsMarried", 4, TimeSpan.FromSeconds(2), true), "Fail: 'IsMarried' cell is expected to be in editable mode when hitting tab from 'Height' cell where data flow also gets triggered on value change event");

                // A boolean false is expected to show as "False" in the second grid, which is
                // given 10 instead of 4 here.
                timeSheetEntryEditableByColumn.EditCellSetValue(0, "IsMarried", false, 4, true);
                timeSheetEntryNotEditableByColumn.AdvancedGridView.AssertColumnValues("IsMarried", 4, new[] { "False" }, $"Fail: Second data grid 'IsMarried' boolean type cell value does not get updated via data flow which gets executed on value change event of first data grid.", 10, true);
                FrameworkUnitTestAssertion.Assert(timeSheetEntryEditableByColumn.IsCellEditable("0", "LastName", 5, TimeSpan.FromSeconds(2), true), "Fail: 'LastName' cell is expected to be in editable mode when hitting tab from 'IsMarried' cell where data flow also gets triggered on value change event");

                //AssertColumnValues validates column values in specific format and therefore column must be validated before and after the data flow executes. If data flow causes error 
                //AssertColumnValues here helps to uncover the issue.
                timeSheetEntryEditableByColumn.EditCellSetValue(0, "DateOfBirth", "today", 0, true);
                // DateTime.Today is midnight of the current day, and "g" formats it as short date
                // plus short time, so typing "today" must give that exact text in both grids.
                timeSheetEntryEditableByColumn.AdvancedGridView.AssertColumnValues("DateOfBirth", 0, new[] { DateTime.Today.ToString("g", cultureInfo) }, $"DateOfBirth value is not matching after sending 'today' text in it in-line field", 4, true);
                timeSheetEntryNotEditableByColumn.AdvancedGridView.AssertColumnValues("DateOfBirth", 0, new[] { DateTime.Today.ToString("g", cultureInfo) }, $"Fail: 'DateOfBirth' is not updated when received value from data flow.", 4, true);

                // In this grid Full Name is expected not to be editable, and the Tab chain skips
                // index 2 as well as Full Name.
                SilverAdvancedDataGrid officeLocationEditableByColumn = page.GetComponentByID<SilverAdvancedDataGrid>("b32e6c3e-6fbe-4c60-a36b-5450b2c64761").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                officeLocationEditableByColumn.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(officeLocationEditableByColumn.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as InlineEdit grid mode not loaded with grid view");
                // Row 0 Full Name must refuse editing, while Address accepts it; the meaning of
                // the extra flags comes from AssertCellCanBeEditable.
                officeLocationEditableByColumn.AssertCellCanBeEditable("0", "Full Name", 0, false);
                officeLocationEditableByColumn.AssertCellCanBeEditable("0", "Address", 1, true, true);
                officeLocationEditableByColumn.AssertCellCanBeEditable("1", "Full Name", 0, false);
                // Row "1" Address is left in edit mode, so the Tab chain below starts from it.
                officeLocationEditableByColumn.AssertCellCanBeEditable("1", "Address", 1);
                // Tab from Address at index 1 must skip index 2 and land on Experience at index 3.
                FrameworkUnitTestAssertion.Assert(officeLocationEditableByColumn.IsCellEditableAfterTab("1", "Experience", 3, TimeSpan.FromSeconds(2)), "Fail: 'Experience' column cell is expected to be editable after tab-out from previous cell");
                FrameworkUnitTestAssertion.Assert(officeLocationEditableByColumn.IsCellEditableAfterTab("1", "IsPermanant", 4, TimeSpan.FromSeconds(2)), "Fail: 'IsPermanant' column cell is expected to be editable after tab-out from previous cell");
                // Tab from IsPermanant wraps to Address on row "2", skipping Full Name at index 0
                // because it cannot be edited.
                FrameworkUnitTestAssertion.Assert(officeLocationEditableByColumn.IsCellEditableAfterTab("2", "Address", 1, TimeSpan.FromSeconds(2)), "Fail: 'IsPermanant' column cell is expected to be editable after tab-out from previous cell");

            });

        }

        /// <summary>
        /// Adds and removes rows while sorting, grouping or a column filter is active, and checks
        /// that the visible rows follow that state.
        /// </summary>
        [Test]
        public void AddAndRemoveRowsWhileGridFiltersApplied()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "f5e56203-9f46-11ea-94ce-1c1b0d5450bd", UserId, Password);
                page.WaitForPortalSpinner();
                SilverAdvancedDataGrid silverAdvancedDataGrid = page.GetComponentByID<SilverAdvancedDataGrid>("1dcff03f-04d3-4d0a-a74e-b94dfac8830d").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                silverAdvancedDataGrid.Culture = Culture; //SetDataGridMode creates new page object instance but Culture is not getting stored there by previous instance and so goes to default 'en-US'.
                AdvancedGridView advancedGridView = silverAdvancedDataGrid.AdvancedGridView;
                // The grid must finish loading before the buttons are used or rows are read.
                advancedGridView.WaitUntilSpinnerGone();
                SilverDynamicDataGridAddButton addButton = page.GetComponentByID<SilverDynamicDataGridAddButton>("afe6b373-bddf-44de-a58c-6a4ed03ada1e");
                SilverDynamicDataGridRemoveButton removeButton = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("d8ac4122-0490-416b-ba1c-311e8d24180a");

                // The grid starts without grouping, so the first assertions read plain rows.
                FrameworkUnitTestAssertion.Assert(!advancedGridView.CheckAnyGroupingRowPresent(), "Fail: Grouping rows are not expected here");

                string fullName = "Full Name";
                // Sorting ascending by Full Name makes row order predictable, so the starting rows
                // are Frank, Jessica, Raj.
                advancedGridView.DoSortingByColumn(fullName, SortingOrder.Ascending);
                advancedGridView.AssertColumnValues(fullName, 0, new []{"Frank", "Jessica", "Raj"});
                addButton.Click();

                // The add dialog is found by its "Add" title; its editors are found by data label,
                // then the values are submitted and the dialog close is awaited before the grid is
                // read.
                PropertyGridDialog addDialog = new PropertyGridDialog(page, "Add", true, true);
                addDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address").Text = "Mumbai";
                addDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName").Text = "Akshay";
                DateTime guestDob = new DateTime(1975,12,18,15,55,0);
                addDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB").SelectDateTimeFromCalendar(guestDob, true);
                addDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience").Text = "8";
                addDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsPermanant").Value = true;
                addDialog.SubmitValueOnPropertyGrid();
                addDialog.IsDialogClosed();

                // Akshay appears first, which shows the ascending sort still applies to a row
                // added after sorting.
                advancedGridView.AssertColumnValues(fullName, 0, new []{"Akshay", "Frank", "Jessica", "Raj"});
                addButton.Click();

                addDialog = new PropertyGridDialog(page, "Add", true, true);
                addDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address").Text = "Washington";
                addDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName").Text = "Xander";
                DateTime guestDob1 = new DateTime(1975,12,18,15,55,0);
                addDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB").SelectDateTimeFromCalendar(guestDob1, true);
                addDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience").Text = "4";
                addDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsPermanant").Value = false;
                addDialog.SubmitValueOnPropertyGrid();
                addDialog.IsDialogClosed();

                // Xander sorts last, which gives five rows in total.
                advancedGridView.AssertColumnValues(fullName, 0, new []{"Akshay", "Frank", "Jessica", "Raj", "Xander"});

                // The filter panel is reset before grouping by Address, so the groups are read
                // without the earlier sort state.
                advancedGridView.OpenFilter().Reset();
                advancedGridView.AddGrouping("Address");

                // After this step, three Address groups are expected, and Xander must sit under
                // Washington.
                FrameworkUnitTestAssertion.Assert(advancedGridView.HasGroupingRowsPresentInHierarchical("Chennai", "Mumbai", "Washington"), $"Fail: Grouping headers does not match");
                FrameworkUnitTestAssertion.Assert(advancedGridView.RowDataIsUnderGroup("Xander", "Washington"), $"Fail: 'Xander' is not under 'Washington' group");

                // Each removal acts on the row selected just before it, so select and remove must
                // stay paired in this order.
                advancedGridView.SelectRowByText("Xander");
                removeButton.Click();
                advancedGridView.SelectRowByText("Jessica");
                removeButton.Click();

                // Washington is no longer expected, so no remaining row may carry that address
                // after both removals.
                FrameworkUnitTestAssertion.Assert(advancedGridView.HasGroupingRowsPresentInHierarchical("Chennai", "Mumbai"), $"Fail: Grouping headers does not match");

                // The dialog is created only after the grid spinner is gone, because Add is
                // clicked while grouping is active.
                addButton.Click();
                advancedGridView.WaitUntilSpinnerGone();
                addDialog = new PropertyGridDialog(page, "Add", true, true);
                addDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address").Text = "Dakota";
                addDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName").Text = "Chris H.";
                DateTime guestDob2 = new DateTime(1975,12,18,15,55,0);
                addDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB").SelectDateTimeFromCalendar(guestDob2, true);
                addDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience").Text = "4";
                addDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsPermanant").Value = false;
                addDialog.SubmitValueOnPropertyGrid();
                addDialog.IsDialogClosed();

                // The new Dakota address must create a group header between Chennai and Mumbai in
                // the listed order.
                FrameworkUnitTestAssertion.Assert(advancedGridView.HasGroupingRowsPresentInHierarchical("Chennai", "Dakota", "Mumbai"), $"Fail: Grouping headers does not match");
                FrameworkUnitTestAssertion.Assert(advancedGridView.RowDataIsUnderGroup("Chris H.", "Dakota"), $"Fail: 'Xander' is not under 'Dakota' group");

                // After the reset, only rows with Experience 8 stay visible, and the expected rows
                // are Frank, then Akshay.
                advancedGridView.OpenFilter().Reset();
                advancedGridView.DoColumnFiltering("Experience", "8");
                advancedGridView.AssertColumnValues(fullName, 0, new []{"Frank", "Akshay"});

                // Virat K. gets Experience 7, so with the filter active he must not appear, and
                // the visible rows stay Frank, Akshay.
                addButton.Click();
                advancedGridView.WaitUntilSpinnerGone();

                addDialog = new PropertyGridDialog(page, "Add", true, true);
                addDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address").Text = "Pune";
                addDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName").Text = "Virat K.";
                DateTime guestDob4 = new DateTime(1988,8,1,14,55,0);
                addDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB").SelectDateTimeFromCalendar(guestDob4, true);
                addDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience").Text = "7";
                addDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsPermanant").Value = true;
                addDialog.SubmitValueOnPropertyGrid();
                addDialog.IsDialogClosed();

                advancedGridView.AssertColumnValues(fullName, 0, new []{"Frank", "Akshay"});

                // Arjun T. gets Experience 8, so he must appear at once under the active filter,
                // after Akshay.
                addButton.Click();
                advancedGridView.WaitUntilSpinnerGone();

                addDialog = new PropertyGridDialog(page, "Add", true, true);
                addDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address").Text = "Mumbai";
                addDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName").Text = "Arjun T.";
                DateTime guestDob3 = new DateTime(1990,4,22,14,55,0);
                addDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB").SelectDateTimeFromCalendar(guestDob3, true);
                addDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience").Text = "8";
                addDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsPermanant").Value = true;
                addDialog.SubmitValueOnPropertyGrid();
                addDialog.IsDialogClosed();

                advancedGridView.AssertColumnValues(fullName, 0, new []{"Frank", "Akshay", "Arjun T."});

                // Clearing the filter must show all six remaining rows, including Virat K., who
                // was hidden while the filter was active.
                advancedGridView.OpenFilter().Reset();
                advancedGridView.AssertColumnValues(fullName, 0, new []{"Raj", "Frank", "Akshay", "Chris H.", "Virat K.", "Arjun T."});

            });
        }
    }
}
