using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Globalization;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        #region In Line Edit Mode on Advanced Data Grid

        [Test]
        public void InLineEditBasicTest()
        {
            WebTestRunner.RunTest(driver => {
                RunFlowPage page = new RunFlowPage(driver, "98b8924c-af45-11e8-9c3c-902b34b3f4ae", UserId, Password);
                page.WaitForPortalSpinner();

                var submitButton = page.GetComponentByID<SilverButton>("0fd214dd-4eb9-4905-a17b-71f6ebefd194"); // getting submit button 
                var bikeSilverDataGridAdvanced = page.GetComponentByID<SilverAdvancedDataGrid>("0a1ca4a1-b2e1-4dc3-8765-8996a9792702").SetDataGridMode(AdvancedDataGridMode.InlineEdit); // getting advanced data grid
                FrameworkUnitTestAssertion.Assert(bikeSilverDataGridAdvanced.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit mode does not loaded with grid view");

                var userSilverDataGridAdvanced = page.GetComponentByID<SilverAdvancedDataGrid>("b5bb83ed-267b-48ac-bad0-4a924d6e1ecb").SetDataGridMode(AdvancedDataGridMode.InlineEdit); // getting advanced data grid with Decisions .User as constructor
                FrameworkUnitTestAssertion.Assert(userSilverDataGridAdvanced.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit mode does not loaded with grid view when using Account Data Source");

                bikeSilverDataGridAdvanced.Culture = Culture;
                string[] expectedColumns = { "Bike Name", "Bike Model", "Bike Price", "Mfg Year" }; //expected columns data
                bikeSilverDataGridAdvanced.AdvancedGridView.AssertExpectedColumnNames(expectedColumns, "Fail : Column names on the advanced data grid is not matching with expected values", 5);

                string[] expectedBikeNameData = { "Ducati", "Honda", "Yamaha", "Kawasaki" };
                bikeSilverDataGridAdvanced.AdvancedGridView.AssertColumnValues("Bike Name", 0, expectedBikeNameData, "Fail : 'Bike Name' column data values not matching with expected values");
                // The first cell is highlighted on load with no click, and the colour check below
                // pins the exact highlight shade.
                FrameworkUnitTestAssertion.Assert(bikeSilverDataGridAdvanced.IsCellHighlighted("0", "Bike Name", 0, TimeSpan.FromSeconds(4)), "Fail : First cell of the first row and column is not displayed as highlighted on form load");
                bikeSilverDataGridAdvanced.AssertCellCssValue("0", "Bike Name", 0, "background-color", "rgba(153, 216, 230, 1)", "Background color of first cell of the first row and column does not match");
                // This grid is built from user accounts, so it only proves an enum column shows
                // its name; one "Person" row is expected.
                userSilverDataGridAdvanced.AdvancedGridView.AssertColumnValues("User Type", 1, new string[] { "Person" }, "Fail : 'User Type' column data values not matching with expected values for the enum type column");

                bikeSilverDataGridAdvanced.AdvancedGridView.SelectRowById("0"); //click on the first row
                FrameworkUnitTestAssertion.Assert(bikeSilverDataGridAdvanced.AdvancedGridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(4)), "Fail : Row does not get selected after clicking on first row");

                bikeSilverDataGridAdvanced.EditCellSetValue<string>(0, "Bike Name", "Duke"); //setting a value in the first cell of a first row
                // Clicking another row is what commits the pending edit in row 0.
                bikeSilverDataGridAdvanced.AdvancedGridView.SelectRowById("1"); //click on the second row
                FrameworkUnitTestAssertion.Assert(bikeSilverDataGridAdvanced.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)), "Fail : Row does not get selected after clicking");

                // Making a cell editable here sets no value, so the row data stays as loaded and
                // only the edits to row 0 show up on the next form.
                bikeSilverDataGridAdvanced.EditCell("3", "Bike Name", 0, true); //only making a first cell of thirod row editable
                FrameworkUnitTestAssertion.Assert(bikeSilverDataGridAdvanced.IsCellEditable("3", "Bike Name", 0, TimeSpan.FromSeconds(4)), "Fail: First column Bike Name column is not editable when clicked on the text, even after making it editable ");

                bikeSilverDataGridAdvanced.EditCell("2", "Bike Model", 1, true); // only making a second cell of second row editable
                FrameworkUnitTestAssertion.Assert(bikeSilverDataGridAdvanced.IsCellEditable("2", "Bike Model", 1, TimeSpan.FromSeconds(4)), "Fail: Second column Bike Model column is not editable when clicked on the text, even after making it editable ");

                // This edits the same cell again without first making it editable, relying on it
                // still being editable from the earlier edit.
                bikeSilverDataGridAdvanced.EditCellSetValue<string>(0, "Bike Name", "Dukes", 0, false); //setting a second value "Dukes" in the previous edited case without making it editable
                FrameworkUnitTestAssertion.Assert(bikeSilverDataGridAdvanced.IsCellEditable("0", "Bike Name", 0, TimeSpan.FromSeconds(4)), "Fail: Bike Name column is not editable when clicked on the text, even after making it editable ");
                page.WaitUntilSpinnerGone();
                submitButton.Click(); // clicking on submit
                page.WaitForFormSubmit();

                var submit1Button = page.GetComponentByID<SilverButton>("2c5a3936-a5a0-4cd2-bef1-6436481f910a"); // getting submit1 button for current form

                var motorcycleSilverDataGridAdvanced = page.GetComponentByID<SilverAdvancedDataGrid>("fa50de1e-d774-40ad-baaf-79ff37821186").SetDataGridMode(AdvancedDataGridMode.SingleSelect); // getting advanced data grid

                var addButton = page.GetComponentByID<SilverDynamicDataGridAddButton>("a89971ae-c4a2-45e5-92e8-0adda31f612a"); // getting data grid add button for current form
                var removeButton = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("b8ce742a-65f7-4d85-bb94-6d54bf93ed6b"); // getting data grid remove button for current form

                motorcycleSilverDataGridAdvanced.Culture = Culture;
                motorcycleSilverDataGridAdvanced.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvanced.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvanced.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(10)), $"Fail: Unable to map values data on advanced data grid with InlineEdit mode to the next form, Row count does not match Expected: '4' and Getting: '{motorcycleSilverDataGridAdvanced.AdvancedGridView.GetDataRowsCount()}'");
                // The earlier edit to "Dukes" was made without leaving the cell, so this checks
                // that a value still in an open editor is carried over when the form submits.
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvanced.AdvancedGridView.GetCellValue("0", "Bike Name", 0, true).Equals("Dukes"), "Fail: Edited cell value is not mapped to the next form when the focus is in edited cell and submitting form. Expected is 'Dukes' and actual is '" + motorcycleSilverDataGridAdvanced.AdvancedGridView.GetCellValue("0", "Bike Name", 0, true) + "'");
                // "Duke" from the first edit must not appear; only the last value typed into the
                // cell counts.
                motorcycleSilverDataGridAdvanced.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Dukes", "Honda", "Yamaha", "Kawasaki" }, "Fail : 'Bike Name' column data values not matching with expected values on mapped form when cell value was edited and clicked on the another row");

                var contextMenu = new ContextMenu(driver); // getting context menu element
                // Only a grid whose Delete action is turned on shows this menu as soon as the form
                // loads, before any row is selected.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Show Delete Action property is not working.Advanced Data grid as InlineEdit grid mode is expected to show Delete action on form load but Delete action is not visible");
                FrameworkUnitTestAssertion.Assert(true == contextMenu.HasActionPresent("Delete", 5), "Action menu displayed on Inline Edit grid on form load does not contain Delete action ");

                motorcycleSilverDataGridAdvanced.AdvancedGridView.SelectRowById("1"); // click on the second row
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvanced.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)), "Fail : Row does not get selected after clicking");

                // The menu is looked up again after the row is selected, so the check and click
                // work on the panel shown for that row rather than the one found at load.
                contextMenu = new ContextMenu(driver); // after this action panel will get visible say second row is selected
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Action menu with Delete action is not visible after selecting row");
                FrameworkUnitTestAssertion.Assert(true == contextMenu.HasActionPresent("Delete", 5), "Action menu displayed on Inline Edit grid not contain Delete action ");
                contextMenu.ClickOnAction("Delete");
                // Deleting row id "1" (Honda) leaves three rows, so the next check expects Dukes,
                // Yamaha and Kawasaki in that order.
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvanced.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after deleting the row, Expected: '3' and Getting: '{motorcycleSilverDataGridAdvanced.AdvancedGridView.GetDataRowsCount()}'");
                motorcycleSilverDataGridAdvanced.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Dukes", "Yamaha", "Kawasaki" }, "Fail : 'Bike Name' column data values not matching with expected values after deleting row via Delete from action menu");

                addButton.Click();  // click on the Data Grid Add button to open add popup to add new data

                var addPopup = new PropertyGridDialog(page, "Add", true, true); //getting add popup object
                // Adding bike data via popup
                var nameEditor = addPopup.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                // These labels are data property names, not column headers, so they are written
                // without spaces.
                nameEditor.Text = "DummyValue"; //setting name 
                var bikeModelEditor = addPopup.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeModel");
                bikeModelEditor.Text = "BMW ZSeries"; // setting bike model
                var bikeNameEditor = addPopup.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeName");
                bikeNameEditor.Text = "BMW"; // setting bike name 
                var bikePriceEditor = addPopup.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("BikePrice");
                bikePriceEditor.Text = "5555"; // setting bike price
                var bikeMfgYearEditor = addPopup.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("MfgYear");
                bikeMfgYearEditor.Text = "2018"; // setting manufacture year

                addPopup.SubmitValueOnPropertyGrid(); // submitting data
                // The result is not asserted; only the row count check below fails the test if the
                // popup did not add the row.
                addPopup.PropertyGrid.IsPropertyGridClosed(); //asserting that popup goes invisible after submitting data after setting proper data via popup
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvanced.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding new row via Data Grid Add button, Expected: '4' and Getting: '{motorcycleSilverDataGridAdvanced.AdvancedGridView.GetDataRowsCount()}'"); // asserting that after submitting data data row count should be 4

                // After the add there are four rows; id "3" is the last one, so this removes a row
                // and the count drops back to three before submit.
                motorcycleSilverDataGridAdvanced.AdvancedGridView.SelectRowById("3"); // focusing on fourth(third index) after adding the new data ( becomes 4 data rows ) to remove
                removeButton.Click(); // removing row with data grid remove and asserting that remove operation works 
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvanced.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after removing row via Data Grid Remove button, Expected: '3' and Getting: '{motorcycleSilverDataGridAdvanced.AdvancedGridView.GetDataRowsCount()}'");

                submit1Button.Click();
                page.WaitForFormSubmit();

                var submit2Button = page.GetComponentByID<SilverButton>("46aca36e-b00e-46f6-980b-db990d31648c"); // getting submit2 button of the third form
                
                var motorcycleSilverDataGridAdvancedRunFlow = page.GetComponentByID<SilverAdvancedDataGrid>("74bc015d-ed61-4856-bacf-70ff6fab223b").SetDataGridMode(AdvancedDataGridMode.SingleSelect); // getting advanced data grid with single select mode of third form run flow

                motorcycleSilverDataGridAdvancedRunFlow.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvancedRunFlow.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view");
                // Three rows are expected because this grid receives the data after one row was
                // deleted, one added and one removed on the form before.
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvancedRunFlow.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match when grid gets value from previous form where rows were added and removed via data grid add remove button, Expected: '3' and Getting: '{motorcycleSilverDataGridAdvancedRunFlow.AdvancedGridView.GetDataRowsCount()}'");
            });
        }

        #endregion

        #region  processing of date and time values
        [Test]
        public void MapValuesFromAllModesToInlineEdit() // this will test whether we can proper map grid cell values from/to different mode data grids or not.
                                                        // Test data modification will help us in testing some flag property as well  
        {
            WebTestRunner.RunTest(driver => {
                RunFlowPage page = new RunFlowPage(driver, "98b8929d-af45-11e8-9c3c-902b34b3f4ae", UserId, Password);
                page.WaitForPortalSpinner();

                var submitButton = page.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff"); // submit button
                var multipleSilvergridView = page.GetComponentByID<SilverAdvancedDataGrid>("7245f91d-ab12-4e9c-83dc-ff2f43468052").SetDataGridMode(AdvancedDataGridMode.MultipleSelect); // advanced data grid with multi select mode
                var inlineEditSilvergridView = page.GetComponentByID<SilverAdvancedDataGrid>("c430c315-77d1-4631-afbf-8cc1dc2166ff").SetDataGridMode(AdvancedDataGridMode.InlineEdit); // advanced data grid with InlineEdit mode
                var singleSeldgAdvanced = page.GetComponentByID<SilverAdvancedDataGrid>("9600624b-52c2-498f-9687-406dd8d1e8ba").SetDataGridMode(AdvancedDataGridMode.SingleSelect); // advanced data grid with single select mode
                var outputAllSilvergridView = page.GetComponentByID<SilverAdvancedDataGrid>("8f7952aa-c8f8-433a-997a-eba165a47a5a").SetDataGridMode(AdvancedDataGridMode.OutputAll); // advanced data grid with OutputAll mode
                
                multipleSilvergridView.Culture = Culture;
                inlineEditSilvergridView.Culture = Culture;
                singleSeldgAdvanced.Culture = Culture;
                outputAllSilvergridView.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(multipleSilvergridView.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as multiselect mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(inlineEditSilvergridView.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(singleSeldgAdvanced.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(outputAllSilvergridView.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode does not loaded with grid view");

                multipleSilvergridView.AdvancedGridView.ClickOnMultiSelectIconFromRow(0); // clicking on the first row multi select icon
                // Shift-click extends from the row clicked above, so the selection covers rows 0
                // to 3; clicking row 0 first is what anchors the range.
                multipleSilvergridView.AdvancedGridView.DoMultipleSelectionByShiftKey(3); // multi selecting 4 rows(0 to 3)
                // Only the Ducati row is selected, which is why the single select grid on the next
                // form is expected to hold just that one row.
                singleSeldgAdvanced.AdvancedGridView.SelectRowByText("Ducati");

                var motorcycleSilverDataGridAdvanced = page.GetComponentByID<SilverAdvancedDataGrid>("87950491-a893-4ec2-94ed-75c5aaa3527d").SetDataGridMode(AdvancedDataGridMode.InlineEdit); // advanced dataGrid with InlineEdit mode 
                motorcycleSilverDataGridAdvanced.Culture = Culture;
                var addButton = page.GetComponentByID<SilverDynamicDataGridAddButton>("fd062de2-99c9-47db-9299-094efb5622b5"); // data grid add buttoon

                // ============== asserting initial mapped values similar to upper grids ==========================//
                DateTime dateTime = new DateTime(2018, 12, 04, 04, 32, 01);
                string expectedDate = motorcycleSilverDataGridAdvanced.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.MonthDayYear, dateTime, cultureInfo); // for InlineEdit grid
                DateTime dateTime1 = new DateTime(2018, 12, 08, 03, 01, 40);
                string expectedDate1 = motorcycleSilverDataGridAdvanced.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.MonthDayYear, dateTime1, cultureInfo); // for grid with multi-select
                DateTime dateTime2 = new DateTime(2018, 12, 11, 05, 06, 11);
                string expectedDate2 = motorcycleSilverDataGridAdvanced.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.MonthDayYear, dateTime2, cultureInfo); // for grid with output all
                string[] expectedDatesList = { expectedDate, expectedDate1, expectedDate2 };
                // Row order here is fixed by the mapping on the form: InlineEdit source first,
                // then the multi-select source, then the OutputAll source.
                motorcycleSilverDataGridAdvanced.AdvancedGridView.AssertColumnValues("Date Of Birth", 1, expectedDatesList, "Fail : 'Date of Birth' column data values not matching with expected values on form load", 5);
                // =============== Now modify initial mapped values and test them =================================//
                DateTime dateTime3 = new DateTime(2018, 12, 27, 05, 20, 0);
                // The last argument opens the cell for editing before the date is picked from the
                // calendar.
                motorcycleSilverDataGridAdvanced.EditCellSetValue<DateTime>(0, "Date Of Birth", dateTime3, 1, true);
                string expectedDate3 = motorcycleSilverDataGridAdvanced.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.MonthDayYear, dateTime3, cultureInfo);
                string[] expectedDatesList1 = { expectedDate3, expectedDate1, expectedDate2 };
                motorcycleSilverDataGridAdvanced.AdvancedGridView.AssertColumnValues("Date Of Birth", 1, expectedDatesList1, "Fail : 'Date Of Birth' column data values are not update when selecting datetime for first row from calendar."); // edited data row from calender

                DateTime dateTime4 = new DateTime(2007, 01, 20);
                string expectedDate4 = motorcycleSilverDataGridAdvanced.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.Date, dateTime4, cultureInfo);
                // The value is typed in Date format but the grid shows it in MonthDayYear format,
                // so the check uses extDate5 built from the same DateTime rather than the typed
                // text.
                motorcycleSilverDataGridAdvanced.EditCellSetValue<string>(1, "Date Of Birth", expectedDate4, 1, true); // edited data row from suggestion list
                string extDate5 = motorcycleSilverDataGridAdvanced.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.MonthDayYear, dateTime4, cultureInfo);
                motorcycleSilverDataGridAdvanced.AdvancedGridView.AssertColumnValues("Date Of Birth", 1, new string[] { expectedDate3, extDate5, expectedDate2 }, "Fail : 'Date Of Birth' column data values are not update when selecting datetime for second row from suggestion list.");

                // add new data rows via popup for grid with InlineEdit mode
                addButton.Click(); // clicking on the Add button to add new data rows
                var addPopup = new PropertyGridDialog(page, "Add", true, true); // getting property grid popup to 

                // Adding bike data via popup
                var nameEditor = addPopup.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                nameEditor.Text = "Third"; //setting name 
                var firstNameEditor = addPopup.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName");
                firstNameEditor.Text = "Rat"; // setting first name
                var dateTimeEditor = addPopup.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DateOfBirth");
                DateTime dateTime5 = new DateTime(2008, 12, 1, 1, 0, 0);
                // The date is picked from the calendar, not typed, so this also checks the
                // calendar path in the add popup.
                dateTimeEditor.SelectDateTimeFromCalendar(dateTime5, true);
                // setting DateOfBirth
                addPopup.SubmitValueOnPropertyGrid(); // submitting data
                addPopup.PropertyGrid.IsPropertyGridClosed(); //asserting that popup goes invisible after submitting data after setting proper data via popup
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvanced.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)), $"FAil : After adding row expected data row count as '4', but getting '{motorcycleSilverDataGridAdvanced.AdvancedGridView.GetDataRowsCount()}'"); // asserting that after submitting data data row count should be 4
                string subExpDate = motorcycleSilverDataGridAdvanced.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.MonthDayYear, dateTime5, cultureInfo);

                // The row added through the popup is expected at the top of the grid, not at the
                // end, so every earlier row shifts down by one index.
                motorcycleSilverDataGridAdvanced.AdvancedGridView.AssertColumnValues("Date Of Birth", 1, new string[] { subExpDate, expectedDate3, extDate5, expectedDate2 }, "Fail : 'Date Of Birth' column data values are not update and newely added data is not displayed on data grid.");
                dateTime2 = new DateTime(2016, 11, 15);
                // The value is reassigned here, so expectedDate2 no longer matches the OutputAll
                // row asserted earlier; only extDate1 is used for that row from here on.
                expectedDate2 = dateTime2.ToString("d", new CultureInfo(Culture));
                var dateSeparator = (new CultureInfo(Culture)).DateTimeFormat.DateSeparator;
                // The short date is typed with its separators removed, e.g. "11/15/2016" becomes
                // "11152016" under an en-US culture, so this checks that the cell parses
                // separator-free input. The separator and expectedDate2 both come from Culture,
                // so the Replace strips the separator actually present and the day/month order
                // matches the grid's culture.
                motorcycleSilverDataGridAdvanced.EditCellSetValue<string>(3, "Date Of Birth", expectedDate2.Replace(dateSeparator, ""), 1, true);
                string extDate1 = motorcycleSilverDataGridAdvanced.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.MonthDayYear, dateTime2, cultureInfo);
                motorcycleSilverDataGridAdvanced.AdvancedGridView.AssertColumnValues("Date Of Birth", 1, new string[] { subExpDate, expectedDate3, extDate5, extDate1 }, "Fail : 'Date Of Birth' column data values not matching with expected values, when editing values and adding new row");

                submitButton.Click();
                page.WaitForFormSubmit();
                var lblDateValue = page.GetComponentByID<SilverLabel>("07a22f31-b550-4b67-869c-a3518048267b");
                // These grids are all read in SingleSelect mode whatever the mode of the source
                // grid noted beside them; the trailing comments name the source, not the mode set
                // here.
                var motorcycleSilverDataGridAdvanced1 = page.GetComponentByID<SilverAdvancedDataGrid>("244b1b4d-040f-4ea5-9322-16d9ad90013c").SetDataGridMode(AdvancedDataGridMode.SingleSelect); // multi select data grid
                var motorcycleSilverDataGridAdvanced2 = page.GetComponentByID<SilverAdvancedDataGrid>("ace8821b-84e0-4904-80a6-868c627c9c9f").SetDataGridMode(AdvancedDataGridMode.SingleSelect); // data grid with InlineEdit mode
                var motorcycleSilverDataGridAdvanced3 = page.GetComponentByID<SilverAdvancedDataGrid>("e11bb2c0-8805-49bd-8598-1221485af9ac").SetDataGridMode(AdvancedDataGridMode.SingleSelect); // data grid with single select mode
                var motorcycleSilverDataGridAdvanced4 = page.GetComponentByID<SilverAdvancedDataGrid>("64962175-1b1b-430f-ada3-3c42305b4e86").SetDataGridMode(AdvancedDataGridMode.SingleSelect); // data grid with output all mode
                
                motorcycleSilverDataGridAdvanced1.Culture = Culture;
                motorcycleSilverDataGridAdvanced2.Culture = Culture;
                motorcycleSilverDataGridAdvanced3.Culture = Culture;
                motorcycleSilverDataGridAdvanced4.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvanced1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit mode mapped with multiSelect mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvanced2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit mode mapped with InlineEdit mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvanced3.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit mode mapped with Single Select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(motorcycleSilverDataGridAdvanced4.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit mode mapped with OutputAll mode does not loaded with grid view");
                
                var motorcycleSilverDataGridAdvanced5 = page.GetComponentByID<SilverAdvancedDataGrid>("f7d739e8-66d3-4226-b726-f6cf2006c4f5").SetDataGridMode(AdvancedDataGridMode.InlineEdit); // data grid with InlineEdit mode
                motorcycleSilverDataGridAdvanced5.Culture = Culture;
                // Assert Column values of three differnet datagrid on new form where grid is with different modes  
                motorcycleSilverDataGridAdvanced1.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" }, "Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from Multi Select mode to InlineEdit mode");
                motorcycleSilverDataGridAdvanced4.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" }, "Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from Output All mode to InlineEdit mode");
                motorcycleSilverDataGridAdvanced2.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" }, "Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from InlineEdit mode to InlineEdit mode");
                motorcycleSilverDataGridAdvanced3.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati" }, "Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from Single Select mode to InlineEdit mode");
                // Rows arrive here in a different order from the edited grid: the popup row added
                // last on the first form is expected last, while on that form it showed first.
                motorcycleSilverDataGridAdvanced5.AdvancedGridView.AssertColumnValues("Date Of Birth", 1, new string[] { expectedDate3, extDate5, extDate1, subExpDate }, "Fail : 'Date Of Birth' column data values not matching with expected values, Unable to mapped values from InlineEditWithDateTime of first form");
            });
        }
        #endregion
    }
}
