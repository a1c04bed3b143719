/*
 * NUnit browser tests that drive sub-dialog (sub data flow) buttons on running flow forms through
 * page models, each test running inside WebTestRunner.RunTest with a Selenium driver. Every test
 * opens a form by flow id, fetches controls by component id, checks IsLoaded, then clicks, types
 * or sends keys and checks the outcome through FrameworkUnitTestAssertion. A click that submits a
 * form or opens a dialog is followed by WaitForFormSubmit or a spinner wait before the next
 * lookup. Controls on a newly shown form or dialog are looked up again instead of reusing earlier
 * objects. The tests share no fields; state passes only through the running flows and the values
 * each test reads back from the page.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// The category attribute files this fixture under form action control tests. Each [Test] opens
    /// its own form by flow id and reads no other test's results. Only BasicTest starts flows
    /// through FlowEngine, before and after its steps.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverSubDataFlowButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Test Silver Sub DataFlowButton Properties
        /// </summary>
        [Test]
        public void BasicTest()
        { 
            //Get Browser Session
             WebTestRunner.RunTest((driver) =>
             {
                //Start the Flow
                FlowEngine.Start("c67ef397-2ea4-11e8-9c3a-902b34b3b5cb");


                 // The try/finally runs the closing FlowEngine.Start whether or not an assertion
                 // throws midway. The flow started just above is therefore followed by the second
                 // flow even when the test fails early.
                 try
                {
                    //Instantiate the RunFlowPage
                    RunFlowPage page = new RunFlowPage(driver, "73aabc18-b88d-11e7-9bfc-902b34cef3f9");
                    // Waiting on the portal spinner before the first GetComponentByID call means
                    // no control is looked up until that wait returns.
                    page.WaitForPortalSpinner();

                    //Verify if the textbox is loaded on the form.
                    SilverTextBox accountIdTextBox = page.GetComponentByID<SilverTextBox>("85b778b5-28bf-4fe6-964f-1130fdf1055a");
                    // The account id text box is kept for the whole test. Its text is checked
                    // after the first sub-dialog submits, and focus is put on it before the focus
                    // checks near the end.
                    FrameworkUnitTestAssertion.Assert(accountIdTextBox.IsLoaded, "Fail: TextBox is not loaded on the form.");

                    //Verify if sub dataflow button is loaded.
                    SilverSubDataFlowButton subDataFlowButton = page.GetComponentByID<SilverSubDataFlowButton>("b1efcd5d-63cc-4d1d-9a6b-92bf06c14631");
                    // The second sub-dialog button is unused until the focus checks at the end.
                    // There, opening and cancelling a dialog from each button is compared, so both
                    // must be on the form from the start.
                    SilverSubDataFlowButton secondSubDataFlowButton = page.GetComponentByID<SilverSubDataFlowButton>("6d640fee-8eb6-4adb-988e-bd9c4e4c6468");
                    FrameworkUnitTestAssertion.Assert(subDataFlowButton.IsLoaded, "Fail: SilverSubDataFlowButton as 'subDataFlowButton' is not loaded on the form.");
                    // Both buttons get an IsLoaded check before the first is examined further. A
                    // missing second button is reported here, not much later when the focus checks
                    // first touch it.
                    FrameworkUnitTestAssertion.Assert(secondSubDataFlowButton.IsLoaded, "Fail: SilverSubDataFlowButton as 'secondsubDataFlowButton' is not loaded on the form.");

                    //Check if the sub data flow button is a semantic control.
                    FrameworkUnitTestAssertion.Assert(subDataFlowButton.IsSemantic(), "Fail: Silver SubDataFlow Button is not semantic control.");

                    //Verify the help message of a sub data flow button. 
                    FrameworkUnitTestAssertion.Assert(subDataFlowButton.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + subDataFlowButton.HelpMessage + "'");

                    //verify if the sub dataflow 's title text is set using string with special characters (`!@#$%^&*()_+=)
                    subDataFlowButton.AssertUntilTextMatch("Sub Dialog Button (With Set Focus on Previous Control Property) \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Fail: Given text with special character is not displayed on sub data flow button.");

                    //Click on the sub dataflow button to open the sub dialog.
                    subDataFlowButton.Click();
                    // After the click, the radio list, Submit and Cancel lookups that follow must
                    // find controls on the sub-dialog form it opens. The wait for the form submit
                    // keeps them from running before that form is in place.
                    page.WaitForFormSubmit();

                    //Selecting the admin account in 'Selected' Account Radiobutton list on sub form.
                    SilverRadioButtonList accountRadioButtonList = page.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                    // The radio list, Submit and Cancel ids used here appear again in
                    // DisplayAttributeTest, RunAtStartUpTest and the multi-host test, so these
                    // tests share the same account-selection sub-dialog.
                    FrameworkUnitTestAssertion.Assert(accountRadioButtonList.IsLoaded, "Fail: SilverRadioButtonList is not loaded on the sub-dialog form.");

                    //Click on "Submit" silver button.
                    SilverButton submitButton = page.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                    // The cancel button is only checked for load on this pass, which leaves
                    // through Submit. The same id is looked up again later to close the dialog
                    // during the focus checks.
                    SilverButton cancelButton = page.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");

                    FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as Submit is not loaded on the sub-dialog form.");
                    FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, "Fail: SilverButton is Cancel not loaded on the sub-dialog form.");

                    // IsLoaded only says the list exists. WaitUntil with IsVisible holds the
                    // selection below until the list is also shown.
                    accountRadioButtonList.WaitUntil(accountRadioButtonList.IsVisible);
                    // The same string is both the item chosen in the sub-dialog and the text
                    // expected back in the account id text box. Changing it changes both sides of
                    // the check after submit.
                    string selectedAccount = "ADMINISTRATOR ACCOUNT";
                    accountRadioButtonList.SelectedItem = selectedAccount;

                    submitButton.Click();
                    // Submit returns to the main form, and this wait comes before the text box
                    // check. That check then retries for up to 2 seconds until the mapped value
                    // appears.
                    page.WaitForFormSubmit();

                    //check if account id textbox value changes as per the selection from sub dialog.
                    accountIdTextBox.AssertUntilTextMatch(selectedAccount, "TextBox on basic form: account id does not matched with selected account id", TimeSpan.FromSeconds(2));

                    //verify if sub dataflow button is loaded.
                    SilverSubDataFlowButton subDataFlowButtonToUpdateDataGrid = page.GetComponentByID<SilverSubDataFlowButton>("ae8a7453-d9d1-474b-8415-a3b540afcf12");
                    // A third sub-dialog button is used for the grid-editing rounds. Its dialog
                    // edits the selected grid row instead of setting a single text box.
                    FrameworkUnitTestAssertion.Assert(subDataFlowButtonToUpdateDataGrid.IsLoaded, "Fail: SilverSubDataFlowButton as 'subDataFlowButtonToUpdateDataGrid' is not loaded on the form.");

                    //verify if the data grid is loaded on the form.
                    SilverDynamicDataGrid singleSelectDataGrid = page.GetComponentByID<SilverDynamicDataGrid>("b4376ade-1c05-41df-9c20-3fc6b6c022c9");
                    // The grid is named singleSelectDataGrid because each round selects one row
                    // with SelectRow(1) before the button is clicked. The dialog then loads that
                    // row's values.
                    FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.IsLoaded, "Fail: SilverDynamicDataGrid as 'singleSelectDataGrid' is not loaded on the form.");

                    // get cell values from data grid rows for "EmployeeName" and "DOB".
                    string[] dataGridEmployeeNames_BeforUpdate = singleSelectDataGrid.GetCellValuesFromAllrowsByColumnName("EmployeeName");
                    // Both columns are captured once, before any edit, and kept to the end. Index
                    // 0 is what the first round's dialog must show. After that round the grid
                    // reads xyz then the new name, so the same SelectRow(1) in round two picks the
                    // old second row, and index 1 is then expected.
                    string[] dataGridDOBs_BeforeUpdate = singleSelectDataGrid.GetCellValuesFromAllrowsByColumnName("DOB");

                    //verify "EmployeeName" column values on grid.
                    FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.HasCellsValueMatchedByColumnName("EmployeeName", new string[] {"abc","xyz"}), "Fail : Data grid 'EmployeeName' column values does not matched. Expected is '" + ("abc, xyz") + "' and actual is " + string.Join(",", dataGridEmployeeNames_BeforUpdate));

                    //verify if sub dataflow button text matches with data name from first column on data grid.
                    subDataFlowButtonToUpdateDataGrid.AssertUntilTextMatch( "Sub Dialog Data Flow To Update The Data Grid Data", "Given text via data name is not displayed on sub dialog button");

                    //select first row on data grid.
                    singleSelectDataGrid.SelectRow(1);

                    //click on the sub dataflow button to open the sub dialog.
                    subDataFlowButtonToUpdateDataGrid.Click();
                    // Selecting the row comes before the click because the dialog's text box and
                    // date picker are checked against that row's captured values. Clicking first
                    // would give the dialog no row to load.
                    page.WaitForFormSubmit();

                    //create DateTime object to storage selected date from calendar on sub-dialog form
                    List<DateTime> selectedDates = new List<DateTime>() ;

                    //verify if textbox is loaded on the form.
                    SilverTextBox subDialogTextBox = page.GetComponentByID<SilverTextBox>("3dbf351d-6f36-4780-a16a-4c246f9822fb");
                    // The dialog's text box, date picker and Done button are checked for load
                    // before any value is compared. A missing control is reported by name, not as
                    // a value mismatch.
                    FrameworkUnitTestAssertion.Assert(subDialogTextBox.IsLoaded, "Fail: TextBox is not loaded on the form.");

                    //verify if .SilverDateTimePicker is loaded on the form
                    SilverDateTimePicker dataGridStartDate = page.GetComponentByID<SilverDateTimePicker>("6888240a-04e1-495a-8447-58a54751e76d");
                    FrameworkUnitTestAssertion.Assert(dataGridStartDate.IsLoaded, "Fail: SilverDateTimePicker is not loaded on the form.");

                    // verify if Done button is loaded
                    SilverButton doneButton = page.GetComponentByID<SilverButton>("ffd0b328-f3f8-473f-a803-139c47a319d1");
                    // Done commits the dialog's edits back to the grid. Cancel, used later on the
                    // first button, closes a dialog without returning values.
                    FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: SilverButton as Done is not loaded on the form.");


                    // verify Textbox value with data grid selected row value.
                    FrameworkUnitTestAssertion.Assert(subDialogTextBox.Text == dataGridEmployeeNames_BeforUpdate[0], "Fail: TextBox does not get the data grid selected row value. Expected is '" + (dataGridEmployeeNames_BeforUpdate[0]) + "' and actual is '" + (subDialogTextBox.Text) + "' ");

                    // verify if selected row value shown in the DateTime picker editor.
                    DateTime expectedDateToBeSelected = DateTime.Parse(dataGridDOBs_BeforeUpdate[0], CultureInfo.InvariantCulture);
                    // The DOB string from the grid is parsed with the invariant culture, so the
                    // check does not depend on the test machine's regional settings.
                    // HasDateTimeValue compares it with the picker, and the message prints both
                    // values.
                    FrameworkUnitTestAssertion.Assert(dataGridStartDate.DateControl.HasDateTimeValue(expectedDateToBeSelected), string.Format("DateTime value does not get saved when selecting using calendar for StartDate editor." + "Expected:'{0}' Getting:'{1}'", expectedDateToBeSelected, dataGridStartDate.DateControl.Value));
                    
                    // update Textbox value with "John"
                    subDialogTextBox.Text = "John";

                    // update DateTime picker value from calendar
                    DateTime randomDate = new DateTime(2016, 8, 5, 0, 0, 0);
                    // Each date chosen in a dialog is appended in the order of the edits. The
                    // final SequenceEqual is order-sensitive, so the grid's DOB column must list
                    // the dates in this same order.
                    selectedDates.Add(randomDate);
                    // The date is picked through the calendar rather than typed. The assertion
                    // that follows confirms the picker holds the same value before Done is
                    // clicked.
                    dataGridStartDate.SelectDateTimeFromCalendar(randomDate, true);

                    FrameworkUnitTestAssertion.Assert(dataGridStartDate.DateControl.HasDateTimeValue(randomDate), string.Format("unable to select date form calendar on DateTimePicker. Expected DateTime:'{0}' Getting:'{1}'", randomDate, dataGridStartDate.DateControl.Value));

                    //Click on 'Done' button
                    doneButton.Click();
                    // After Done, the button and grid are fetched again below instead of reusing
                    // the objects held from before the dialog round trip.
                    page.WaitForFormSubmit();

                    //Get the sub data flow button and click on it.
                    subDataFlowButtonToUpdateDataGrid = page.GetComponentByID<SilverSubDataFlowButton>("ae8a7453-d9d1-474b-8415-a3b540afcf12");
                    // The same button id is looked up again, so the object used for the second
                    // round refers to the control as shown after the first dialog closed.
                    FrameworkUnitTestAssertion.Assert(subDataFlowButtonToUpdateDataGrid.IsLoaded, "Fail: SilverSubDataFlowButton as 'subDataFlowButtonToUpdateDataGrid' is not loaded on the form.");

                    //verify if the data grid is loaded on the form.
                    singleSelectDataGrid = page.GetComponentByID<SilverDynamicDataGrid>("b4376ade-1c05-41df-9c20-3fc6b6c022c9");
                    // The column check waits, using 10 as its last argument, and expects xyz first
                    // and the newly typed name second. The edited row is expected to be listed
                    // after the untouched one.
                    FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.IsLoaded, "Fail: SilverDynamicDataGrid as 'singleSelectDataGrid' is not loaded on the form.");

                    //verify if data grid row value is updated as per the value passed from sub data flow action.
                    FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.HasCellsValueMatchedByColumnNameWithWait("EmployeeName", new string[] { "xyz", "John" }, 10), "Fail : Data grid 'EmployeeName' column values does not update. Expected is '" + ("xyz, John") + "' and actual is " + string.Join(",", singleSelectDataGrid.GetCellValuesFromAllrowsByColumnName("EmployeeName")));

                    //select first row on data grid.
                    singleSelectDataGrid.SelectRow(1);

                    //Click on sub data flow button to open sub dialog.
                    subDataFlowButtonToUpdateDataGrid.Click();
                    // The second round repeats the first against the reordered grid. Row 1 now
                    // holds the old second row, whose captured values at index 1 are expected in
                    // the dialog.
                    page.WaitForFormSubmit();

                    // verify if textbox is loaded on the form.
                    subDialogTextBox = page.GetComponentByID<SilverTextBox>("3dbf351d-6f36-4780-a16a-4c246f9822fb");
                    // All three dialog controls are fetched again for this opening, since the
                    // dialog shown now is a new instance of the same form.
                    dataGridStartDate = page.GetComponentByID<SilverDateTimePicker>("6888240a-04e1-495a-8447-58a54751e76d");
                    doneButton = page.GetComponentByID<SilverButton>("ffd0b328-f3f8-473f-a803-139c47a319d1");
                    FrameworkUnitTestAssertion.Assert(subDialogTextBox.IsLoaded, "Fail: TextBox is not loaded on the form.");
                    FrameworkUnitTestAssertion.Assert(dataGridStartDate.IsLoaded, "Fail: SilverDateTimePicker is not loaded on the form.");
                    // The three load checks come before the value checks, as in the first round.
                    FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: SilverButton as Done is not loaded on the form.");

                    // verify Textbox value with data grid selected row value.
                    FrameworkUnitTestAssertion.Assert(subDialogTextBox.Text == dataGridEmployeeNames_BeforUpdate[1], "Fail: Textbox does not get the data grid selected row value. Expected is '" + (dataGridEmployeeNames_BeforUpdate[1]) + "' and actual is '" + (subDialogTextBox.Text) + "' ");

                    // verify if selected row value shown in the DateTime picker editor.
                    expectedDateToBeSelected = DateTime.Parse(dataGridDOBs_BeforeUpdate[1], CultureInfo.InvariantCulture);
                    // Index 1 is used here because, after the first edit moved the changed row
                    // last, the first row shown is the one captured second.
                    FrameworkUnitTestAssertion.Assert(dataGridStartDate.DateControl.HasDateTimeValue(expectedDateToBeSelected), string.Format("DateTime value does not get saved when selecting using calendar for StartDate editor." + "Expected:'{0}' Getting:'{1}'", expectedDateToBeSelected, dataGridStartDate.DateControl.Value));

                    // update Textbox value with "Ramesh".
                    subDialogTextBox.Text = "Ramesh";

                    // update DateTime picker value from calendar
                    randomDate = new DateTime(2014, 2, 14, 0, 0, 0);
                    // With this second entry, selectedDates holds one date per grid row, first
                    // edit first. That is the order the DOB column must show at the end.
                    selectedDates.Add(randomDate);
                    // The second date is picked through the calendar as in the first round. The
                    // assertion after it confirms the picker holds it before Done.
                    dataGridStartDate.SelectDateTimeFromCalendar(randomDate, true);

                    // The message prints both the expected date and the picker's value, so a
                    // failure here shows what the calendar actually set.
                    FrameworkUnitTestAssertion.Assert(dataGridStartDate.DateControl.HasDateTimeValue(randomDate), string.Format("unable to select date form calendar on DateTimePicker. Expected DateTime:'{0}' Getting:'{1}'", randomDate, dataGridStartDate.DateControl.Value));

                    //Click on 'Done' button.
                    doneButton.Click();
                    // After this Done both rows have been edited once. The grid is fetched again
                    // below and checked for the two typed names in edit order.
                    page.WaitForFormSubmit();

                    //Get dynamic datagrid and validate the values.
                    singleSelectDataGrid = page.GetComponentByID<SilverDynamicDataGrid>("b4376ade-1c05-41df-9c20-3fc6b6c022c9");
                    // The grid is looked up again before its final checks, as after the first
                    // round.
                    FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.IsLoaded, "Fail: SilverDynamicDataGrid as 'singleSelectDataGrid' is not loaded on the form.");

                    //validate the value of "EmployeeName" column values on dynamic data grid.
                    FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.HasCellsValueMatchedByColumnNameWithWait("EmployeeName", new string[] { "John", "Ramesh" }, 10), "Fail : Data grid 'EmployeeName' column values does not update. Expected is '" + ("John, Ramesh") + "' and actual is " + string.Join(",", singleSelectDataGrid.GetCellValuesFromAllrowsByColumnName("EmployeeName")));

                    // get cell values from data grid rows for "DOB".
                    string[] dataGridDOBs_AfterUpdate = singleSelectDataGrid.GetCellValuesFromAllrowsByColumnName("DOB");

                    // get the updated DOB, convert into DateTime and add in List<DateTime> for comparison.
                    List<DateTime> dataGridSelectedDates = new List<DateTime>();
                    // Each DOB string read after both edits is parsed back to a DateTime.
                    // SequenceEqual compares full DateTime values in order, so the two rows must
                    // carry exactly the two picked dates, including their midnight time, first
                    // edit first.
                    foreach (string stringValueOfDateTime in dataGridDOBs_AfterUpdate)
                    {
                        // DateTime.Parse throws FormatException on text it cannot read. An empty
                        // or malformed DOB cell therefore ends the test here instead of at the
                        // comparison.
                        dataGridSelectedDates.Add( DateTime.Parse(stringValueOfDateTime, CultureInfo.InvariantCulture));
                    }

                    // compare DateTime selected by the calendar and DateTime fetched from datagrid using DOB column.
                    FrameworkUnitTestAssertion.Assert(dataGridSelectedDates.SequenceEqual(selectedDates), "Fail: DOB value does not update correctly.");

                    //verify if focus is set on second sub data flow button.(property 'SET FOCUS On PREVIOUS CONTROL' is set to false).
                    //Focus the 'AccountId' textbox
                    accountIdTextBox.SetFocus();
                    // Starting from focus on the account id text box gives the later focus checks
                    // a different control to compare against. After cancelling the dialog, the
                    // assertion expects the clicked first button, not this text box, to hold
                    // focus.
                    FrameworkUnitTestAssertion.Assert(accountIdTextBox.IsActiveWithWait(), "Fail: Textbox is not focused, after setting focus on textbox.");

                    //click on sub dataflow button.
                    subDataFlowButton.Click();
                    // The first button opens the account-selection dialog again. This time it is
                    // closed with Cancel, so no value flows back and only focus is examined.
                    page.WaitForFormSubmit();

                    // The cancel id matches the one checked on the first opening. It is fetched
                    // fresh for each opening instead of reusing the earlier object.
                    SilverButton cancelSubDialogButton = page.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                    FrameworkUnitTestAssertion.Assert(cancelSubDialogButton.IsLoaded, "Fail: SilverButton as 'Cancel' is not loaded on the form.");

                    //close sub dialog form.
                    cancelSubDialogButton.Click();
                    // The wait lets the main form settle after Cancel. IsActiveWithWait then polls
                    // for the first button to become the focused element.
                    page.WaitForFormSubmit();

                    //verify if first sub dataflow button is focus is set on second data flow button.
                    FrameworkUnitTestAssertion.Assert(subDataFlowButton.IsActiveWithWait(), "Fail: first SubDataFlowButton is not focused, after closing Sub Dialog Data Flow which is opened by clicking on subDataFlowButton, when 'Set Focus on Previous Control' property is set as False for first sub dialog button. ");

                    //verify if focus is set on second sub data flow button.(property 'SET FOCUS On PREVIOUS CONTROL' is set to true).
                    //click on second sub dataflow button.
                    secondSubDataFlowButton.Click();
                    // Before this click, focus was on the first button, as just asserted. The
                    // check after Cancel expects focus back on that first button, not on the
                    // second one that opened the dialog.
                    page.WaitForFormSubmit();

                    //close sub dialog form.
                    cancelSubDialogButton = page.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                    cancelSubDialogButton.Click();
                    // This cancel closes the dialog opened by the second button. The assertion
                    // below then looks for focus on the first button.
                    page.WaitForFormSubmit();

                    //verify if first sub dataflow button is focus is set on second data flow button.
                    FrameworkUnitTestAssertion.Assert(subDataFlowButton.IsActiveWithWait(), "Fail:First SubDataFlowButton is not focused, after closing Sub Dialog Data Flow which is opened by clicking on SecondsubDataFlowButton, when 'Set Focus on Previous Control' property is set as True for second sub dialog button. "); //property set focus to next control is false.

                    //set focus on second sub data flow button.
                    subDataFlowButton.Tabout();
                    // Tabout moves focus from the first button to the second by keyboard, checked
                    // here with a 5 second wait. The next round then opens the dialog from a
                    // button that received focus by tabbing.
                    FrameworkUnitTestAssertion.Assert(secondSubDataFlowButton.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: secondsubDataFlowButton is not focused, after setting focus on it using tab from first subDataFlowButton");

                    //click on second sub dataflow button.
                    secondSubDataFlowButton.Click();
                    // The dialog is opened again from the second button. After Cancel, the check
                    // again expects focus on the first button.
                    page.WaitForFormSubmit();

                    // A third fresh lookup of the same cancel id, for the dialog opened by this
                    // click.
                    cancelSubDialogButton = page.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                    cancelSubDialogButton.Click();
                    // After this wait the last focus assertion runs. It expects the first button
                    // even though the second held focus from the Tabout when it was clicked.
                    page.WaitForFormSubmit();

                    //verify if first sub dataflow button is focus is set on second data flow button.
                    FrameworkUnitTestAssertion.Assert(subDataFlowButton.IsActiveWithWait(), "Fail: First SubDataFlowButton is not focused, after closing Sub Dialog Data Flow which is opened by clicking on SecondsubDataFlowButton, even when 'Set Focus on Previous Control' property is set as True for second sub dialog button. ");

                    //verify if SubDataFlowButton gets textValue from TextBox when TextBox value changes and data flow is triggered on ChangeEvent.
                    SilverTextBox accountIdTextBoxToChangeTextValueOfSubDialogButton = page.GetComponentByID<SilverTextBox>("9a9fe0aa-50ed-4a25-b908-023ef2b86b41");
                    // This text box feeds a data flow that runs on its change event and sets the
                    // text of the button fetched next. No submit is involved, so the check relies
                    // on polling alone.
                    FrameworkUnitTestAssertion.Assert(accountIdTextBoxToChangeTextValueOfSubDialogButton.IsLoaded, "Fail: TextBox which provide sub dialog button name is not loaded on the form");
                    SilverSubDataFlowButton subDataFlowButtonClickTotriggerChangeEvent = page.GetComponentByID<SilverSubDataFlowButton>("cd760826-ad83-40b4-a940-0822e948e63d");
                    // Both controls are checked for load before the text is changed, so a missing
                    // control is not mistaken for a flow that failed to update the button.
                    FrameworkUnitTestAssertion.Assert(subDataFlowButtonClickTotriggerChangeEvent.IsLoaded, "Fail: Sub dialog button which gets text name via data flow is not loaded on the form");

                    //change the value of AccountIdTextBox and validate if sub dataflow button's text gets update with the updated value.
                    accountIdTextBoxToChangeTextValueOfSubDialogButton.Text = "Hello";
                    // AssertUntilTextMatch polls the button text until it equals the value just
                    // typed or the check gives up. There is no explicit timeout here, unlike the 2
                    // second checks above.
                    subDataFlowButtonClickTotriggerChangeEvent.AssertUntilTextMatch("Hello", "Fail: Sub dialog button text does not match when it gets value from TextBox via data flow which triggers on TextBox value change event.");
                }
                finally
                {
                    //Relog
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                }
            });
        }

        /// <summary>
        /// Test Sub Data Flow Button Key Triggers
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            //Get drivers
            WebTestRunner.RunTest((driver) =>
            {
                //Instantiate the RunFlowPage
                RunFlowPage page = new RunFlowPage(driver, "df9588c2-b805-11e7-9bfc-902b34cef3f9");

                //Verify if Textboxes are loaded on the form.
                SilverTextBox inputTextBox = page.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                // The form and control ids match those in ValidationRuleTest. That test reads the
                // button's validations after typing and clicks, while this one fires the same
                // button's key triggers.
                SilverTextBox outputTextBox = page.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: Input TextBox is not loaded on the form.");
                // The output text box is read back after the 'd' trigger. Its load is confirmed
                // here so that a missing box is not confused with a trigger that did not copy.
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: Output TextBox is not loaded on the form.");

                //Verify if sub Data Flow Button is loaded.
                SilverSubDataFlowButton subDataFlowButton = page.GetComponentByID<SilverSubDataFlowButton>("3bca6aa2-b974-45ad-b45e-a22810332c28");
                // The key triggers below all act on this button, so it must be loaded before any
                // SendKey is made.
                FrameworkUnitTestAssertion.Assert(subDataFlowButton.IsLoaded, "Fail: SilverSubDataFlowButton is not loaded on the form.");

                //Verify if the submit button is loaded.
                SilverButton submitButton = page.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                // The submit button is checked for load here but never clicked in this test. The
                // 't' key is what moves to the second form.
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton is not loaded on the form.");

                #region Key Triggers : Con 1

                //with no values for textboxes, check if the sub Data Flow Button , pressing 'r' key - (when no text given in input and output text box is expected to have a required validation).
                subDataFlowButton.SetFocus();
                // With both text boxes still empty, the 'r' trigger is expected to raise exactly
                // one fatal validation on the button. The count is compared with 1, not with 'at
                // least one'.
                subDataFlowButton.SendKey("r");
                
                //check if the validation is shown on the sub Data Flow Button
                FrameworkUnitTestAssertion.Assert(subDataFlowButton.GetAllFatalValidations().Length == 1, "Sub dialog button does not have validation after triggering 'r' key.");
                
                #endregion

                #region Con 3

                //Enter valid data in Input textbox and verify if the rule works as expected.
                inputTextBox.Text = "decisions";

                //on sub Data Flow Button verify if pressing 'd' key invokes the rule flow and copies the Input textbox value to the Output Textbox.
                subDataFlowButton.SetFocus();
                // Focus is set again before 'd'. With the input text box filled, this trigger is
                // expected to clear the fatal validation and copy input to output, and both are
                // checked below.
                subDataFlowButton.SendKey("d");

                //check if the Output Textbox has the text copied in it.
                FrameworkUnitTestAssertion.Assert(subDataFlowButton.GetAllFatalValidations().Length == 0, "Sub dialog button still have validation after triggering 'd' key.");
                // Both text boxes are compared with each other, not with a literal, so the check
                // holds for whatever value the input is given above. The message prints both
                // values.
                FrameworkUnitTestAssertion.Assert(inputTextBox.Text == outputTextBox.Text, "TextBox's value does not matched after triggering 'd' key on sub dialog button. Textbox1: " + inputTextBox.Text  + " and Textbox2: "+ outputTextBox.Text);

                #endregion

                #region Con 4

                // No SetFocus comes before 'f', so this step relies on the focus left by the 'd'
                // step. The trigger is expected to move focus to the input text box, checked with
                // a wait.
                subDataFlowButton.SendKey("f");

                // Verify if the Input Textbox is focused.
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsActiveWithWait(),"Input TextBox is not focused after triggering 'f' key on sub dialog button.");

                #endregion

                #region Con 5

                // On sub Data Flow Button verify if pressing 't' key invokes two events: OpenForm Event data flow and RuleFlow
                subDataFlowButton.SetFocus();
                // SetFocus is needed again because the 'f' step left focus on the input text box.
                // The 't' trigger is expected to submit the form, hence the wait before looking up
                // the second form.
                subDataFlowButton.SendKey("t");
                page.WaitForFormSubmit();
                // Verify if form is submitted.
            
                SilverSubDataFlowButton subDataFlowButton2 = page.GetComponentByID<SilverSubDataFlowButton>("e725a23d-26a2-4fb2-9b69-1b830c4b40ac");
                // The id found on the second form is the same fatal-validation button that
                // ValidationRuleTest reaches through its Submit click. The literal text check
                // below identifies that form.
                FrameworkUnitTestAssertion.Assert(subDataFlowButton2.IsLoaded, "Fail: SilverSubDataFlowButton is not loaded on the second form.");

                // Verify if the text on the sub Data Flow Button is as expected (Text = "Sub Dialog Button with fatal validation")
                FrameworkUnitTestAssertion.Assert(subDataFlowButton2.Text == "Sub Dialog Button with fatal validation",
                    "Sub dialog button on key triggers and validation form 2: Expected - 'Sub Dialog Button with fatal validation' " +
                    $"and Getting - '{subDataFlowButton2.Text}'");
                #endregion
            });
        }

        /// <summary>
        /// Checks that two sub-dialog buttons start hidden and disabled and follow rules driven by
        /// two text boxes. It also checks that a button on the next form takes its initial
        /// visibility and enabled state from flow data mapped on submit.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            //Get Browser session
            WebTestRunner.RunTest((driver) =>
            {
                //Instantiate the RunFlowPage.
                RunFlowPage page = new RunFlowPage(driver, "df9588da-b805-11e7-9bfc-902b34cef3f9");

                // Verigy if sub dataflow buttons are loaded.
                SilverSubDataFlowButton subDialogButton1 = page.GetComponentByID<SilverSubDataFlowButton>("17abb623-7363-4c0f-9b51-e3cb784b0ebc");
                // Neither button gets an IsLoaded check. The hidden and disabled checks below are
                // the first ones applied to them.
                SilverSubDataFlowButton subDialogButton2 = page.GetComponentByID<SilverSubDataFlowButton>("27da2774-db5c-4c53-a8c3-002e4773c243");

                //Verify if button is loaded 
                SilverButton textboxSetterButton = page.GetComponentByID<SilverButton>("9eb3aa4d-a2bc-4cd5-970c-7b8464989b8c");

                // Verify if textBox's are loaded.
                SilverTextBox textbox1 = page.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
                // Each text box drives the rule of the button with the same number, as the paired
                // assertions below show.
                SilverTextBox textbox2 = page.GetComponentByID<SilverTextBox>("07d00f92-d3b8-47e9-b9bf-6cbfa72c4a3b");

                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, "Fail: 1st TextBox is not loaded on the form.");
                // The setter button fetched above has no load check. It is only clicked to reach
                // the second form.
                FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded, "Fail: 2nd TextBox is not loaded on the form.");

                //  verify if sub dialog button is hidden and disabledby default
                FrameworkUnitTestAssertion.Assert(subDialogButton1.IsHiddenWithWait(), "'Sub dialog Button1' is visible when InitiallyVisible is set to false.");
                // Each state is checked with a WithWait variant, so a button whose state changes a
                // moment after the page or the text changes still passes.
                FrameworkUnitTestAssertion.Assert(subDialogButton1.IsDisabledWithWait(), "Sub dialog Button1' is enabled when InitiallyEnabled is set to false.");

                FrameworkUnitTestAssertion.Assert(subDialogButton2.IsHiddenWithWait(), "'Sub dialog Button2' is visible when InitiallyVisible is set to false.");
                // Both hidden and disabled are asserted for each button, so the initial visible
                // and enabled settings are checked separately.
                FrameworkUnitTestAssertion.Assert(subDialogButton2.IsDisabledWithWait(), "'Sub dialog Button2' is enabled when InitiallyEnabled is set to false.");

                #region Visible Rule
                // "dalrovel" and "decisions" are the values that satisfy the rules for buttons 1
                // and 2. Any other value, such as "abc" or "xyz" below, must hide and disable them
                // again.
                textbox1.Text = "dalrovel";
                // Both values are set before either button is checked. Each button must then
                // become both visible and enabled, so a rule that changed only one state would
                // fail.
                textbox2.Text = "decisions";

                //verify if sub dialog button is visible after entering valid text inside textbox1
                FrameworkUnitTestAssertion.Assert(subDialogButton1.IsVisibleWithWait(), "'Sub Dialog Button1' is not visible after entering valid value inside 'Textbox1'.");
                // Visible and enabled are asserted separately for button 1, so a rule that shows
                // the button but leaves it disabled is reported on its own line.
                FrameworkUnitTestAssertion.Assert(subDialogButton1.IsEnabledWithWait(), "'Sub Dialog Button1' is not enabled after entering valid value inside 'Textbox1'.");

                FrameworkUnitTestAssertion.Assert(subDialogButton2.IsVisibleWithWait(), "'Sub Dialog Button2' is not visible after entering valid value inside 'Textbox2'.");
                // Button 2 gets the same pair of checks against its own text box's value.
                FrameworkUnitTestAssertion.Assert(subDialogButton2.IsEnabledWithWait(), "'Sub Dialog Button2' is not enabled after entering valid value inside 'Textbox2'.");

                textbox1.Text = "abc";
                // Both values are replaced before the checks. The rules must take the buttons back
                // to hidden and disabled, not just stop at the first state they reached.
                textbox2.Text = "xyz";
                //verify if sub dialog button is hidden after entering invalid text inside textbox1
                FrameworkUnitTestAssertion.Assert(subDialogButton1.IsHiddenWithWait(), "'Sub Dialog Button1' is visible when invalid value entered inside textebox1.");
                // The disabled check follows the hidden check. A button hidden again but left
                // enabled still fails.
                FrameworkUnitTestAssertion.Assert(subDialogButton1.IsDisabledWithWait(), "Sub Dialog Button1' is enabled when invalid value entered inside textebox1.");

                FrameworkUnitTestAssertion.Assert(subDialogButton2.IsHiddenWithWait(), "'Sub Dialog Button2' is visible when invalid value entered inside textebox2.");
                // Button 2 must return to both states as well.
                FrameworkUnitTestAssertion.Assert(subDialogButton2.IsDisabledWithWait(), "'Sub Dialog Button2' is enabled when invalid value entered inside textebox2.");
                #endregion

                #region Visibility Rule On ButtonClick
                //click on the button to invoke the visibility rule.
                textboxSetterButton.Click();
                // The setter button submits the form, and the wait keeps the lookup of the second
                // form's button from running before that form is shown.
                page.WaitForFormSubmit();

                // find second sub dialog button on the second form after the button click.
                SilverSubDataFlowButton subDialogButtonOnSecondForm = page.GetComponentByID<SilverSubDataFlowButton>("5d203355-27b1-425e-bcbc-96ba47c0b237");

                //verify if the second sub dialog button is present on the form.(based on the visibility rule)
                FrameworkUnitTestAssertion.Assert(subDialogButtonOnSecondForm.IsVisibleWithWait(), "'Sub Dialog Button On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                // The second form's button must be both visible and enabled. Both states come from
                // values mapped on the first form, so one wrong mapping fails only its own line.
                FrameworkUnitTestAssertion.Assert(subDialogButtonOnSecondForm.IsEnabledWithWait(), "'Sub Dialog Button On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");
                #endregion
            });
        }

        /// <summary>
        /// Test's if the user gets the validations from the sub-flow button control
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            //Get drivers
            WebTestRunner.RunTest((driver) =>
            {
                //Instantiate the RunFlowPage
                RunFlowPage page = new RunFlowPage(driver, "df9588c2-b805-11e7-9bfc-902b34cef3f9");

                //Verify if sub dataflow button is loaded.
                SilverSubDataFlowButton subDataFlowButton = page.GetComponentByID<SilverSubDataFlowButton>("3bca6aa2-b974-45ad-b45e-a22810332c28");
                // The form matches KeyTriggersTest, but here the button's validation messages are
                // read after values change instead of firing key triggers.
                FrameworkUnitTestAssertion.Assert(subDataFlowButton.IsLoaded, "Fail: SilverSubDataFlowButton is not loaded on the form.");

                //Verify if Textboxes are loaded on the form.
                SilverTextBox inputTextBox = page.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                SilverTextBox outputTextBox = page.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: Input TextBox is not loaded on the form.");
                // The two text boxes each feed one validation rule on the button, so their states
                // set how many issues are expected in each region below.
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: Output TextBox is not loaded on the form.");


                //Click on the Event Button
                SilverButton submitButton = page.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                // The submit button is fetched early but clicked only in the last region, to reach
                // the second form.
                SilverEventButton eventButton = page.GetComponentByID<SilverEventButton>("2902486f-2ae5-456d-8ef5-7366f42f6385");
                FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, "Fail: SilverEventButton is not loaded on the form.");
                // The event button click is not followed by a form-submit wait, so the test stays
                // on this form. This click is what brings up the first validations read below.
                eventButton.Click();


                #region Validation : Con 1

                //Verify that there are no values in textboxes and a click on the event button throws 2 validations with a required type message.
                string[] subDataFlowValidations = subDataFlowButton.GetAllIssues();
                // GetAllIssues returns fatal and warning messages together. With both boxes empty
                // it must return exactly 2, one for each box.
                FrameworkUnitTestAssertion.Assert(subDataFlowValidations.Length == 2, $"Validation tool tip on sub dialog button before entering any value in TextBox's: Expected - 2, Getting - {subDataFlowValidations.Length}");
                // The messages are matched by exact text with Contains. Any change to the rule's
                // wording must be made here too.
                FrameworkUnitTestAssertion.Assert(subDataFlowValidations.Contains("Please enter valid text in output text box."), "Fatal validation tool tip is not present on sub dialog button.");
                // The input text box message is the warning one. Its presence is checked
                // separately from the output box's fatal message.
                FrameworkUnitTestAssertion.Assert(subDataFlowValidations.Contains("Please enter valid text in input text box."), "Warning validation tool tip is not present on sub dialog button.");

                #endregion

                #region Validation : Con 2
                
                inputTextBox.Text = "decisions";
                // The input gets a value its rule accepts and the output gets one its rule
                // rejects. Only the output message should remain.
                outputTextBox.Text = "abc";

                //Verify that only the fatal validation remains after entering valid text in input textbox and invalid text in output textbox.
                subDataFlowValidations = subDataFlowButton.GetAllIssues();
                // The count must drop from 2 to 1. The two Contains checks then show which message
                // stayed and which cleared.
                FrameworkUnitTestAssertion.Assert(subDataFlowValidations.Length == 1, $"Number of validation tool tip on sub dialog button after entering valid text in input TextBox and invalid text in output TextBox: Expected - 1, Getting - {subDataFlowValidations.Length}");
                FrameworkUnitTestAssertion.Assert(subDataFlowValidations.Contains("Please enter valid text in output text box."), "Fatal validation tool tip is not present on sub dialog button after entering invalid text inside output textbox.");
                // The negated Contains confirms the input message is gone, not just that one of
                // the two messages remains.
                FrameworkUnitTestAssertion.Assert(!subDataFlowValidations.Contains("Please enter valid text in input text box."), "Warning validation tool tip is still present on sub dialog button after entering valid text inside input textbox.");

                #endregion

                #region Validation : Con 3

                outputTextBox.Text = "decisions";
                // The values are the reverse of the previous region. The output box now gets the
                // accepted value first and the input box the rejected one.
                inputTextBox.Text = "abc";

                //Verify that only the warning validation remains after entering valid text in output textbox and invalid text in input textbox.
                subDataFlowValidations = subDataFlowButton.GetAllIssues();
                // One issue must remain, this time the input message.
                FrameworkUnitTestAssertion.Assert(subDataFlowValidations.Length == 1, $"Number of validation tool tip on sub dialog button after entering valid text in output TextBox and invalid in input TextBox: Expected - 0, Getting - {subDataFlowValidations.Length}");
                FrameworkUnitTestAssertion.Assert(subDataFlowValidations.Contains("Please enter valid text in input text box."), "Warning validation tool tip is not present on sub dialog button after entering invalid text inside input textbox.");
                // The output message must be gone once the output box holds an accepted value.
                FrameworkUnitTestAssertion.Assert(!subDataFlowValidations.Contains("Please enter valid text in output text box."), "Fatal validation tool tip is still present on sub dialog button after entering valid text inside output textbox.");

                #endregion

                #region Button with Validation : Con 4&5

                submitButton.Click();
                // Submit moves to the second form. The wait comes before the two buttons and text
                // boxes there are looked up.
                page.WaitForFormSubmit();

                // This id is the same button KeyTriggersTest reaches with its 't' trigger. Here it
                // is paired with a second button that carries a warning rule instead.
                SilverSubDataFlowButton subDataFlowButtonWithFatalValidation = page.GetComponentByID<SilverSubDataFlowButton>("e725a23d-26a2-4fb2-9b69-1b830c4b40ac");
                SilverSubDataFlowButton subDataFlowButtonWithWarningValidation = page.GetComponentByID<SilverSubDataFlowButton>("8f3e1cbe-c222-4a87-8bcc-ad157ecbf35d");
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonWithFatalValidation.IsLoaded, "Fail: SilverSubDataFlowButton with fatal validation is not loaded on the form.");
                // Both buttons are checked for load before their validation lists are read.
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonWithWarningValidation.IsLoaded, "Fail: SilverSubDataFlowButton with warning validation is not loaded on the form.");

                SilverTextBox textbox1 = page.GetComponentByID<SilverTextBox>("f24a9a53-c424-40b2-bff1-9bdfc87331fc");
                SilverTextBox textbox2 = page.GetComponentByID<SilverTextBox>("0a46c0a3-5ba6-4f98-ad33-de458e54a71b");
                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, "Fail: 1st TextBox is not loaded on the form.");
                // Each text box drives one button's rule: box 1 the fatal one, box 2 the warning
                // one.
                FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded, "Fail: 2nd TextBox is not loaded on the form.");

                //Verify that on passing wrong value inside "Textbox 1" Sub dialog button with fatal validation shows fatal validation.
                textbox1.Text = "abc";
                // GetAllFatalValidations returns only fatal messages, so the count of 1 shows the
                // rejected box 1 value produced one fatal validation.
                string[] fatalValidationMessages = subDataFlowButtonWithFatalValidation.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(fatalValidationMessages.Length == 1, $"No fatal validation present on 'SubDialogWithFatalValidation' after entering invalid value inside TextBox 1.");

                //Verify that on passing wrong value inside "Textbox 2" Sub dialog button with warning validation shows warning validation.
                textbox2.Text = "abc";
                // GetAllWarningValidations is read from the other button, so the check counts only
                // warnings raised by box 2.
                string[] warningValidationMessages = subDataFlowButtonWithWarningValidation.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(warningValidationMessages.Length == 1, $"No warning validation present on 'SubDialogWithWarningValidation' after entering invalid value inside TextBox 2.");

                //Verify that on passing correct values inside both text boxes has no validation on both sub dialog buttons.

                textbox1.Text = "decisions";
                // "decisions" and "dalrovel" clear both rules, so both lists must be empty.
                textbox2.Text = "dalrovel";
                // The fatal list is read again after both boxes get accepted values and must be
                // empty.
                fatalValidationMessages = subDataFlowButtonWithFatalValidation.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(fatalValidationMessages.Length == 0, $"Fatal validation present on 'SubDialogWithFatalValidation' after entering valid value inside TextBox 1.");

                // The warning list must be empty as well, confirming box 2's rule also cleared.
                warningValidationMessages = subDataFlowButtonWithWarningValidation.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(warningValidationMessages.Length == 0, $"Warning validation present on 'SubDialogWithWarningValidation' after entering valid value inside TextBox 2.");
                #endregion
            });
        }

        /// <summary>
        /// Test Silver SubDataFlow Button Display Flow
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            //Get drivers
            WebTestRunner.RunTest((driver) =>
            {
                //Instantiate the RunFlowPage
                RunFlowPage page = new RunFlowPage(driver, "df9588fd-b805-11e7-9bfc-902b34cef3f9");

                #region Style
                //Verify if sub dataflow buttons are loaded.
                SilverSubDataFlowButton customStyleSubDialogButton = page.GetComponentByID<SilverSubDataFlowButton>("c2b91d4c-74a0-403d-88db-22fecd920c76");
                // All five controls for the style checks are fetched and checked for load up
                // front. Every later check reads the same page without reloading.
                FrameworkUnitTestAssertion.Assert(customStyleSubDialogButton.IsLoaded, "Fail: SilverSubDataFlowButton with custom style is not loaded on the form.");

                SilverSubDataFlowButton subDataFlowButtonWithFormFontStyle = page.GetComponentByID<SilverSubDataFlowButton>("37a01f23-3641-4d83-b193-a93bd21ce78a");
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonWithFormFontStyle.IsLoaded, "Fail: SilverSubDataFlowButton with form font is not loaded on the form.");

                SilverSubDataFlowButton subDataFlowButtonWithCSSStyle = page.GetComponentByID<SilverSubDataFlowButton>("2f8714f6-d1cd-4692-a388-17be9b8d9722");
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonWithCSSStyle.IsLoaded, "Fail: SilverSubDataFlowButton with CSS style is not loaded on the form.");

                SilverSubDataFlowButton OverrideBGColorSubDialogButton = page.GetComponentByID<SilverSubDataFlowButton>("427e0d39-df37-4862-8406-894bcbd1118e");
                FrameworkUnitTestAssertion.Assert(OverrideBGColorSubDialogButton.IsLoaded, "Fail: SilverSubDataFlowButton with override background color is not loaded on the form.");

                // This text box drives the validation on the last button. That button's background
                // must stay the same while the validation appears and after it clears.
                SilverTextBox textbox1 = page.GetComponentByID<SilverTextBox>("280a20f2-61b1-4b69-b224-1525200419ff");
                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, "Fail: SilverTextBox is not loaded on the form.");

                SilverSubDataFlowButton OverrideBGColorSubDialogButtonBeforeValidation = page.GetComponentByID<SilverSubDataFlowButton>("a4397204-a60b-4f5d-8994-d7af8777439a");
                // This button shares the override-background idea with the one above but adds a
                // validation rule. Its color is checked with and without a validation message
                // shown.
                FrameworkUnitTestAssertion.Assert(OverrideBGColorSubDialogButtonBeforeValidation.IsLoaded, "Fail: SilverSubDataFlowButton with override background color and validation is not loaded on the form.");

                //Verify if the custom style is applied on the sub dialog button.
                FrameworkUnitTestAssertion.Assert(customStyleSubDialogButton.HasFontFamily("Verdana"), "Custom Style Sub Dialog Button : font-family is not applied properly.");
                // AssertButtonStyle takes a CSS property, an expected value and a message. Colors
                // are written as rgba strings with alpha 1 and bold as the number 700, so any new
                // expectation must use the same form to match.
                customStyleSubDialogButton.AssertButtonStyle("font-Size", "15px", "Custom Style Sub Dialog Button font-size is not applied properly.");
                customStyleSubDialogButton.AssertButtonStyle("color", "rgba(0, 0, 0, 1)", "Custom Style Sub Dialog Button font-color is not applied properly.");
                customStyleSubDialogButton.AssertButtonStyle("font-weight", "700", "Custom Style Sub Dialog Button font-weight is not applied properly.");
                customStyleSubDialogButton.AssertButtonStyle("text-decoration", "underline", "Custom Style Sub Dialog Button text-decoration");
                customStyleSubDialogButton.AssertButtonStyle("font-style", "italic", "Custom Style Sub Dialog Button font-style");
                // The custom-style button and the form-font button expect the same background, so
                // a change to one shared color affects both sets of checks.
                customStyleSubDialogButton.AssertButtonStyle("background-color", "rgba(209, 237, 255, 1)", "Custom Style Sub Dialog Button background-color  is not applied properly.");


                // Verify if css property for SilverSubDataFlowButton (custom style with form Font) is applied properly
                // when custom style and font style is not set 
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonWithFormFontStyle.HasFontFamily("times new roman"), $"Custom Style Using Form Font On Sub Dialog Button : Inavlid font-family is applied");
                // The form-font button expects 14px and its own text color, while sharing weight,
                // decoration, style and background with the custom-style button.
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("font-Size", "14px", "Custom Style Using Form Font On Sub Dialog Button font-size");
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("color", "rgba(48, 117, 255, 1)", "Custom Style Using Form Font On Sub Dialog Button font-color");
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("background-color", "rgba(209, 237, 255, 1)", "Custom Style Using Form Font On Sub Dialog Button background-color");
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("font-weight", "700", "Custom Style Using Form Font On Sub Dialog Button font-weight");
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("text-decoration", "underline", "Custom Style Using Form Font On Sub Dialog Button text-decoration");
                // Font family is checked through HasFontFamily instead of AssertButtonStyle, as on
                // the custom-style button.
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("font-style", "italic", "Custom Style Using Form Font On Sub Dialog Button font-style");

                #region Custom style using Class

                // Verify if css property for SilverSubDataFlowButton having custom style Using CSS Class
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("font-Size", "18px", "Custom style using CSS class Sub Dialog button font-size");
                // For the CSS-class button, only the top border's width, style and color are
                // checked, alongside font and color properties.
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("font-weight", "700", "Custom style using CSS class Sub Dialog button font-weight");
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("text-transform", "uppercase", "Custom style using CSS class Sub Dialog button text-transform");
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("color", "rgba(255, 255, 255, 1)", "Custom style using CSS class Sub Dialog button font-color");
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("background-color", "rgba(42, 164, 235, 1)", "Custom style using CSS class Sub Dialog button background-color");
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("border-top-width", "1px", "Custom style using CSS class Sub Dialog button border-width");
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("border-top-style", "solid", "Custom style using CSS class Sub Dialog button border-style");
                // The border color equals the background color in the expected values, so both
                // must change together if the class changes.
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("border-top-color", "rgba(42, 164, 235, 1)", "Custom style using CSS class Sub Dialog button border-color");

                // Verity if css property for overridebackground color on the SilverSubDataFlowButton.
                OverrideBGColorSubDialogButton.AssertButtonStyle("background-color", "rgba(255, 192, 0, 1)", "Override background color on sub dialog button");

                //Verify if css property for override background color on the SilverSubDataFlowButton
                //stays the same before validation, while validation fails and after validation succeeds.
                OverrideBGColorSubDialogButtonBeforeValidation.AssertButtonStyle("background-color", "rgba(199, 162, 227, 1)", "Override background color on sub dialog button before validation");
                // A value the rule rejects must bring up the validation message. The background
                // check right after shows that the message does not repaint the button.
                textbox1.Text = "Sachin";
                FrameworkUnitTestAssertion.Assert(OverrideBGColorSubDialogButtonBeforeValidation.HasValidationWithMessage("Textbox value should be admin"), "Validation message on SubDialogButton is not appear even passing the wrong value in textbox.");
                OverrideBGColorSubDialogButtonBeforeValidation.AssertButtonStyle("background-color", "rgba(199, 162, 227, 1)", " After validation, Override background color is not matching on sub dialog button ");
                // The accepted value must clear every validation, which
                // WaitUntilAllValidationsGone polls for. Only then is the background read a third
                // time.
                textbox1.Text = "admin";
                FrameworkUnitTestAssertion.Assert(OverrideBGColorSubDialogButtonBeforeValidation.WaitUntilAllValidationsGone(), "Validation message on SubDialogButton still appear even passing the valid value in textbox.");
                // The same background is expected before, during and after validation.
                OverrideBGColorSubDialogButtonBeforeValidation.AssertButtonStyle("background-color", "rgba(199, 162, 227, 1)", "After validation gone, Override background color on sub dialog button is not matching");

                #region Sub Dialog Custom Style

                // on the click of customstyle sub data flow button apply styles to form.
                subDataFlowButtonWithCSSStyle.Click();
                // Clicking the CSS-class button opens the shared account-selection dialog. The
                // spinner wait comes before the FormDialog is created around the page.
                page.WaitForPortalSpinner();

                // A FormDialog is created after each click and reused only for that opening. The
                // same variable is reassigned for all four openings in this test.
                FormDialog subDialog = new FormDialog(page);

                // IsDialogDisplayed confirms the dialog is open before its controls are looked up
                // through it instead of through the page.
                FrameworkUnitTestAssertion.Assert(subDialog.IsDialogDisplayed(), "Fail: Form dialog is not displayed after clicking on the 'SilverSubDataFlowButton' which has CSS style applied on it.");

                // The radio list and buttons carry the same ids as the dialog in BasicTest. Here
                // they are only checked for load before Cancel.
                SilverRadioButtonList accountRadioButtonList = subDialog.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                FrameworkUnitTestAssertion.Assert(accountRadioButtonList.IsLoaded, "Fail: SilverRadioButtonList is not loaded on the sub-dialog form.");

                SilverButton submitButton = subDialog.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                SilverButton cancelButton = subDialog.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");

                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as Submit is not loaded on the sub-dialog form.");
                // Both buttons are checked, but only Cancel is clicked, so nothing flows back to
                // the main form and only styling is examined afterwards.
                FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, "Fail: SilverButton is Cancel not loaded on the sub-dialog form.");
                // close the sub dialog
                cancelButton.Click();
                // After Cancel, the test waits for the spinner to go and then requires the dialog
                // to be closed before rereading the button's styles.
                page.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(subDialog.IsDialogClosed(), "Fail: Form dialog is not closed after clicking on the 'Cancel' button.");


                // Verify if the custom style is applied on the sub dialog button.
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("font-Size", "18px", "Custom style using CSS class Sub Dialog button font-size is lost after opening and closing SubDialog form");
                // The same eight values checked before the dialog opened are read again. Each
                // message names the opening and closing of the dialog as the step just taken.
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("font-weight", "700", "Custom style using CSS class Sub Dialog button font-weight is lost after opening and closing SubDialog form");
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("text-transform", "uppercase", "Custom style using CSS class Sub Dialog button text-transform is lost after opening and closing SubDialog form");
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("color", "rgba(255, 255, 255, 1)", "Custom style using CSS class Sub Dialog button font-color is lost after opening and closing SubDialog form");
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("background-color", "rgba(42, 164, 235, 1)", "Custom style using CSS class Sub Dialog button background-color is lost after opening and closing SubDialog form");
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("border-top-width", "1px", "Custom style using CSS class Sub Dialog button border-width is lost after opening and closing SubDialog form");
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("border-top-style", "solid", "Custom style using CSS class Sub Dialog button border-style is lost after opening and closing SubDialog form");
                subDataFlowButtonWithCSSStyle.AssertButtonStyle("border-top-color", "rgba(42, 164, 235, 1)", "Custom style using CSS class Sub Dialog button border-color is lost after opening and closing SubDialog form");

                // on the click of Custom style sub data flow button apply styles to form.
                customStyleSubDialogButton.Click();
                // The custom-style button gets the same open, cancel and recheck round, with its
                // own set of expected values.
                page.WaitForPortalSpinner();

                subDialog = new FormDialog(page);
                // The dialog variable is replaced with a new FormDialog for this opening, so the
                // closed-state check below refers to this dialog only.
                FrameworkUnitTestAssertion.Assert(subDialog.IsDialogDisplayed(), "Fail: Form dialog is not displayed after clicking on the 'SilverSubDataFlowButton' which has Custom style applied on it.");
                
                accountRadioButtonList = subDialog.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                // The dialog is the same account-selection form, so the same three ids are checked
                // for load.
                FrameworkUnitTestAssertion.Assert(accountRadioButtonList.IsLoaded, "Fail: SilverRadioButtonList is not loaded on the sub-dialog form.");

                submitButton = subDialog.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                cancelButton = subDialog.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");

                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as Submit is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, "Fail: SilverButton is Cancel not loaded on the sub-dialog form.");

                // close the sub dialog
                cancelButton.Click();
                page.WaitUntilSpinnerGone();
                // The dialog must be closed before the style checks, so that a style read is not
                // taken while the dialog is still showing.
                FrameworkUnitTestAssertion.Assert(subDialog.IsDialogClosed(), "Fail: Form dialog is not closed after clicking on the 'Cancel' button.");


                //Verify if css property for SilverSubDataFlowButton(custom style) is applied proper even after before and after opening the subdialog form.(Custom SubDataFlow button).
                //Verify if the custom style is applied on the sub dialog button.
                FrameworkUnitTestAssertion.Assert(customStyleSubDialogButton.HasFontFamily("Verdana"), "Custom Style Sub Dialog Button : font-family is not applied. Custom styling is lost after opening and closing SubDialog form.");
                // These are the same values as the first custom-style checks, repeated after the
                // dialog round trip.
                customStyleSubDialogButton.AssertButtonStyle("font-Size", "15px", "Custom Style Sub Dialog Button font-size is not applied. Custom styling is lost after opening and closing SubDialog form.");
                customStyleSubDialogButton.AssertButtonStyle("color", "rgba(0, 0, 0, 1)", "Custom Style Sub Dialog Button font-color is not applied. Custom styling is lost after opening and closing SubDialog form.");
                customStyleSubDialogButton.AssertButtonStyle("font-weight", "700", "Custom Style Sub Dialog Button font-weight is not applied. Custom styling is lost after opening and closing SubDialog form.");
                customStyleSubDialogButton.AssertButtonStyle("text-decoration", "underline", "Custom Style Sub Dialog Button text-decoration does not match. Custom styling is lost after opening and closing SubDialog form");
                customStyleSubDialogButton.AssertButtonStyle("font-style", "italic", "Custom Style Sub Dialog Button font-style does not match. Custom styling is lost after opening and closing SubDialog form");
                customStyleSubDialogButton.AssertButtonStyle("background-color", "rgba(209, 237, 255, 1)", "Custom Style Sub Dialog Button background-color is not applied. Custom styling is lost after opening and closing SubDialog form.");
                #endregion

                #region Using Form Font Custom Style

                // on the click of using font style data flow button apply styles to form.
                subDataFlowButtonWithFormFontStyle.Click();
                // The form-font button gets the same open, cancel and recheck round.
                page.WaitForPortalSpinner();

                subDialog = new FormDialog(page);
                // A new FormDialog again wraps the page for this opening.
                FrameworkUnitTestAssertion.Assert(subDialog.IsDialogDisplayed(), "Fail: Form dialog is not displayed after clicking on the 'SilverSubDataFlowButton' which has style as per the form font on it.");

                accountRadioButtonList = subDialog.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                FrameworkUnitTestAssertion.Assert(accountRadioButtonList.IsLoaded, "Fail: SilverRadioButtonList is not loaded on the sub-dialog form.");

                submitButton = subDialog.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                cancelButton = subDialog.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");

                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as Submit is not loaded on the sub-dialog form.");
                // Submit is only checked for load. Cancel closes the dialog as in the other
                // rounds.
                FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, "Fail: SilverButton is Cancel not loaded on the sub-dialog form.");

                // close the sub dialog
                cancelButton.Click();
                page.WaitUntilSpinnerGone();
                // The closed-state check guards the style reads that follow.
                FrameworkUnitTestAssertion.Assert(subDialog.IsDialogClosed(), "Fail: Form dialog is not closed after clicking on the 'Cancel' button.");


                //Verify if css property for SilverSubDataFlowButton(custom style with form Font) is applied proper (also after opening and closing the subdialog form)
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonWithFormFontStyle.HasFontFamily("times new roman"), $"Custom Style Using Form Font On Sub Dialog Button : Invalid font-family is not applied. Using Form Font styling is lost after opening and closing SubDialog form.");
                // The seven form-font values repeat the earlier expectations, now read after the
                // dialog closed.
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("font-Size", "14px", "Custom Style Using Form Font On Sub Dialog Button font-size does not match. Using Form Font styling is lost after opening and closing SubDialog form.");
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("color", "rgba(48, 117, 255, 1)", "Custom Style Using Form Font On Sub Dialog Button font-color does not match. Using Form Font styling is lost after opening and closing SubDialog form.");
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("background-color", "rgba(209, 237, 255, 1)", "Custom Style Using Form Font On Sub Dialog Button background-color does not match. Using Form Font styling is lost after opening and closing SubDialog form.");
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("font-weight", "700", "Custom Style Using Form Font On Sub Dialog Button font-weight does not match. Using Form Font styling is lost after opening and closing SubDialog form.");
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("text-decoration", "underline", "Custom Style Using Form Font On Sub Dialog Button text-decoration does not match. Using Form Font styling is lost after opening and closing SubDialog form.");
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("font-style", "italic", "Custom Style Using Form Font On Sub Dialog Button font-style does not match. Using Form Font styling is lost after opening and closing SubDialog form.");

                #endregion

                #region Override BG color Custom Style

                // on the click of using Override BG color data flow button apply styles to form.
                OverrideBGColorSubDialogButton.Click();
                // The override-background button gets the last open, cancel and recheck round.
                // Only its background is rechecked afterwards.
                page.WaitForPortalSpinner();

                subDialog = new FormDialog(page);
                // The FormDialog created here serves this last opening only.
                FrameworkUnitTestAssertion.Assert(subDialog.IsDialogDisplayed(), "Fail: Form dialog is not displayed after clicking on the 'SilverSubDataFlowButton' which has override background applied on it.");

                accountRadioButtonList = subDialog.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                FrameworkUnitTestAssertion.Assert(accountRadioButtonList.IsLoaded, "Fail: SilverRadioButtonList is not loaded on the sub-dialog form.");

                submitButton = subDialog.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                cancelButton = subDialog.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");

                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as Submit is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, "Fail: SilverButton is Cancel not loaded on the sub-dialog form.");

                // close the sub dialog
                cancelButton.Click();
                page.WaitUntilSpinnerGone();
                // The dialog must be closed before the single background check below.
                FrameworkUnitTestAssertion.Assert(subDialog.IsDialogClosed(), "Fail: Form dialog is not closed after clicking on the 'Cancel' button.");


                //Verify if css property for SilverSubDataFlowButton(Override BG color) is applied proper (also after opening and closing the subdialog form)
                OverrideBGColorSubDialogButton.AssertButtonStyle("background-color", "rgba(255, 192, 0, 1)", "Override background color on sub dialog button does not match. Styling is lost after opening and closing SubDialog form.");
                #endregion
                #endregion
                #endregion

            });
        }

        /// <summary>
        /// Test if focus is set on the sub data flow button after tabbing out from previous control.
        /// (check if focus is set on datatflow button based on 'Set Focus On Previous Control' property ).
        /// </summary>
        [Test]
        public void TabbingTest()
        {
            //Get drivers
            WebTestRunner.RunTest((driver) =>
            {
                //Instantiate the RunFlowPage
                RunFlowPage page = new RunFlowPage(driver, "df9588fd-b805-11e7-9bfc-902b34cef3f9");

                // The form id is the same one DisplayAttributeTest uses, so these buttons carry
                // the custom, form-font and CSS-class styles checked there. Here only focus and
                // the focused style are checked.
                SilverSubDataFlowButton customStyleSubDialogButton = page.GetComponentByID<SilverSubDataFlowButton>("c2b91d4c-74a0-403d-88db-22fecd920c76");
                SilverSubDataFlowButton subDataFlowButtonWithFormFontStyle = page.GetComponentByID<SilverSubDataFlowButton>("37a01f23-3641-4d83-b193-a93bd21ce78a");
                SilverSubDataFlowButton subDataFlowButtonWithCSSStyle = page.GetComponentByID<SilverSubDataFlowButton>("2f8714f6-d1cd-4692-a388-17be9b8d9722");

                FrameworkUnitTestAssertion.Assert(customStyleSubDialogButton.IsLoaded, "Fail: SilverSubDataFlowButton with custom style is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonWithFormFontStyle.IsLoaded, "Fail: SilverSubDataFlowButton with form font is not loaded on the form.");
                // Only three of the sub-dialog buttons are used: the custom-style one for
                // SetFocus, and the form-font one as the target of the Tab order.
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonWithCSSStyle.IsLoaded, "Fail: SilverSubDataFlowButton with CSS style is not loaded on the form.");

                SilverButton buttonToSetFocus = page.GetComponentByID<SilverButton>("4158dd74-5c93-4741-92f3-ab9f14892706");
                // The plain button sits between the custom-style and form-font buttons in tab
                // order. The two Tab steps below assert focus on it and then on the form-font
                // button.
                FrameworkUnitTestAssertion.Assert(buttonToSetFocus.IsLoaded, "Fail: SilverButton is not loaded on the form.");

                //verify custom style sub data flow button is loaded on the form. 
                customStyleSubDialogButton.WaitUntil(() => customStyleSubDialogButton.IsDisplayed);

                #region SetFocus
                //Verify if focus is set on the custom style sub data flow button when property 'SetFocusVisually' is set to true.
                customStyleSubDialogButton.SetFocus();

                //setFocus property is set to true so sub dialog button should be focused.
                FrameworkUnitTestAssertion.Assert(customStyleSubDialogButton.IsActiveWithWait(), "'Custom Style Sub Dialog Buttons Button' is not focused after setting focus on it.");

                //function to verify 'Focused Style' property
                customStyleSubDialogButton.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Custom Style Sub Dialog Button' border-color after setting focus on it.");
                // The focused style shows as a top border with this color, solid style and 1px
                // width. Only the top side is checked.
                customStyleSubDialogButton.AssertButtonStyle("border-top-style", "solid", "'Custom Style Sub Dialog Button' border-style after setting focus on it.");
                // These three values are expected again on the form-font button once it gets focus
                // by Tab.
                customStyleSubDialogButton.AssertButtonStyle("border-top-width", "1px", "'Custom Style Sub Dialog Button' border-width after setting focus on it.");
                #endregion

                #region SetFocusVisually 
                //Verify if focus is set on the sub data flow button using Tab from another button.

                //button is focused after tabbing out from the silver sub data flow button.
                customStyleSubDialogButton.SendKey(Keys.Tab);
                // IsActive is read without a wait right after the Tab key, unlike the
                // IsActiveWithWait check used for SetFocus above.
                FrameworkUnitTestAssertion.Assert(buttonToSetFocus.IsActive(), "Button is not focus after tabbing out from 'Custom Style Sub Dialog Button.'");

                //second silver sub data flow button is focused after tabbing out from the button.
                buttonToSetFocus.SendKey(Keys.Tab);
                // Reaching the form-font button needs two Tabs from the custom-style button,
                // passing the plain button in between.
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonWithFormFontStyle.IsActive(), "'Custom Style Using Form Font Sub Dialog Button' is not focus after tabbing out from button.");

                //function to verify 'Focused Style' property
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Custom Style Using Form Font Sub Dialog Button' border-color after setting focus on it.");
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("border-top-style", "solid", "'Custom Style Using Form Font Sub Dialog Button' border-style after setting focus on it.");
                // The same three focused-style values are expected here as on the custom-style
                // button.
                subDataFlowButtonWithFormFontStyle.AssertButtonStyle("border-top-width", "1px", "'Custom Style Using Form Font Sub Dialog Button' border-width after setting focus on it.");
                #endregion


            });
        }

        /// <summary>
        /// Test's Inputs and Outputs of Sub Data Flow Button
        /// </summary>
        [Test]
        public void InputsAndOutputsTest()
        {
            //Get drivers
            WebTestRunner.RunTest((driver) =>
            {
                //Input Values
                string textBoxValue = "administrator";
                // Four names are selected on the main form. The dialog's list must hold exactly
                // these four, since its box count is compared with this array's length.
                string[] checkBoxesSelected = {"Apple", "Banana", "Pineapple", "Papaya"};

                //Instantiate the RunFlowPage
                RunFlowPage page = new RunFlowPage(driver, "f4aa4cd9-b8c9-11e7-9bfc-902b34cef3f9");

                //Verify if sub dataflow button is loaded.
                SilverSubDataFlowButton subDataFlowButton = page.GetComponentByID<SilverSubDataFlowButton>("5153142c-c2cc-4771-a8ad-004031c6bca0");

                //Verify if Textboxes are loaded on the form.
                SilverTextBox inputTextBox = page.GetComponentByID<SilverTextBox>("37bf576c-dabe-4cc4-b09d-9c93336d27fa");
                // Each kind of control comes as an input and output pair on the main form. Inputs
                // feed the dialog, and outputs receive what the dialog returns.
                SilverTextBox outputTextBox = page.GetComponentByID<SilverTextBox>("49754ebf-2fa2-4446-acba-022d48cbe59c");
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: Input TextBox is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: Output TextBox is not loaded on the form.");

                //Verify if CheckBoxLists are loaded on the form.
                SilverCheckBoxList inputCheckBoxList = page.GetComponentByID<SilverCheckBoxList>("c9d4ab7f-e8dc-4866-b8d4-793380bbf2bb");
                SilverCheckBoxList outputCheckBoxList = page.GetComponentByID<SilverCheckBoxList>("730a6ce6-dfb1-4d07-b0d8-96bcc349106b");
                FrameworkUnitTestAssertion.Assert(inputCheckBoxList.IsLoaded, "Fail: Input CheckBoxList is not loaded on the form.");
                // Input values are set on the input list and read back through the output list
                // after the dialog returns.
                FrameworkUnitTestAssertion.Assert(outputCheckBoxList.IsLoaded, "Fail: Output CheckBoxList is not loaded on the form.");

                //Verify if DataGrids are loaded on the form.
                SilverDynamicDataGrid inputDataGrid = page.GetComponentByID<SilverDynamicDataGrid>("946dbe46-c672-477c-be3f-2009530e4006");
                SilverDynamicDataGrid outputDataGrid = page.GetComponentByID<SilverDynamicDataGrid>("8c7fe07c-ab93-4a28-9539-45840cd1cb7a");
                FrameworkUnitTestAssertion.Assert(inputDataGrid.IsLoaded, "Fail: Input DataGrid is not loaded on the form.");
                // The input grid's Name column is the reference for both grid comparisons: first
                // against the dialog's grid, then against the main form's output grid.
                FrameworkUnitTestAssertion.Assert(outputDataGrid.IsLoaded, "Fail: Output DataGrid is not loaded on the form.");

                // Data prep.
                inputTextBox.Text = textBoxValue;
                // Both inputs are set before the button is clicked, so the dialog opens with these
                // values mapped in.
                inputCheckBoxList.Selected = checkBoxesSelected;

                //Click on the dataflow button. 
                subDataFlowButton.Click();
                // The click opens the dialog. The wait keeps its controls from being looked up
                // before it is shown.
                page.WaitForFormSubmit();

                #region Verification on Basic Form

                //Verify if controls are loaded on the sub dialog form.
                SilverTextBox accountIdTextBox = page.GetComponentByID<SilverTextBox>("736e7b06-fd5e-4d5c-9bc8-399118aacb52");
                SilverCheckBoxList selectedCheckBoxList = page.GetComponentByID<SilverCheckBoxList>("2afe4ab5-2407-4078-8a82-657a010a8f49");
                SilverDynamicDataGrid outputDataGridOnSubDialog = page.GetComponentByID<SilverDynamicDataGrid>("c216d420-fca1-4697-bae2-f23a13fbcf86");
                SilverButton resetButton = page.GetComponentByID<SilverButton>("a7df3686-16ae-4e0d-adc4-b59244f2b9c7");
                // The Done button is fetched but not used. The return trip below goes through the
                // reset button.
                SilverButton doneButton = page.GetComponentByID<SilverButton>("5f11451c-87d6-48d9-99de-9aa5b9bdb6a0");

                //Verify the data flow of the TextBox from form to sub dialog form control.
                accountIdTextBox.AssertUntilTextMatch(textBoxValue, $"Textbox on 'Inputs And Outputs Data Form' does not mapped correctly.", TimeSpan.FromSeconds(2));

                //Verify the data flow of the CheckBoxList from form to sub dialog form control.
                bool hasSelected = selectedCheckBoxList.HasCheckBoxes(checkBoxesSelected);
                // HasCheckBoxes is stored first and the count is asserted separately. The count
                // check rejects extra boxes that the membership check alone would allow.
                FrameworkUnitTestAssertion.Assert(selectedCheckBoxList.AllCheckBoxes.Length == checkBoxesSelected.Length, $"Checkbox List on 'Inputs And Outputs Data Form'. Expected number of checkboxes - {checkBoxesSelected.Length} and getting - {selectedCheckBoxList.AllCheckBoxes.Length}");
                FrameworkUnitTestAssertion.Assert(hasSelected, $"Checkbox List on 'Inputs And Outputs Data Form' : Expected - '{string.Join(",", checkBoxesSelected)}' and Getting - {string.Join(",", selectedCheckBoxList.AllCheckBoxes)}");

                //Verify the data flow of the DataGrid from form to sub dialog form control.
                string inputColumnValues = string.Join(",", inputDataGrid.GetCellValuesFromAllrowsByColumnName("Name"));
                // Joining both columns with commas makes the comparison order-sensitive. Rows read
                // a,b,c on one grid and c,b,a on the other would fail even with the same names.
                string outputColumnValues = string.Join(",", outputDataGridOnSubDialog.GetCellValuesFromAllrowsByColumnName("Name"));
                bool hasColumnValues = inputColumnValues.Equals(outputColumnValues);
                // The row count is fixed at 3, so a change to the input grid's data also needs
                // this number changed.
                FrameworkUnitTestAssertion.Assert(outputDataGridOnSubDialog.TotalRowCount() == 3, $"Data Grid 'Inputs And Outputs Data Form' : Expected number of rows - 3 and getting - {outputDataGridOnSubDialog.TotalRowCount()}");
                // The message prints both joined strings, so a mismatch shows both column lists in
                // full.
                FrameworkUnitTestAssertion.Assert(hasColumnValues, $"Output Data Grid 'Inputs And Outputs Data Form' : Expected 'Name' column values - {inputColumnValues} and getting - {outputColumnValues}");

                #endregion

                #region Verification on Main form


                //Data prep on Basic Form
                textBoxValue = "admin";
                // The same two variables are reassigned, so from here on they hold what the dialog
                // sends back: a new text value and two of the four names.
                accountIdTextBox.Text = textBoxValue;
                checkBoxesSelected = new string[] {"Banana", "Pineapple"};
                // Setting Selected on the dialog's list to two names leaves the other two
                // unselected.
                selectedCheckBoxList.Selected = checkBoxesSelected;

                //Click on the reset button to return to the main form.
                resetButton.Click();
                // The reset button returns to the main form, and the wait comes before the output
                // controls are read.
                page.WaitForFormSubmit();

                //Verify the data flow of the TextBox from sub dialog form to main form control.
                outputTextBox.AssertUntilTextMatch(textBoxValue, $"Output Textbox value on main form does not mapped correctly.", TimeSpan.FromSeconds(2));

                //Verify the data flow of the CheckBoxList from sub dialog form to  main form control.
                hasSelected = outputCheckBoxList.HasCheckBoxes(checkBoxesSelected);
                // The output list on the main form must show exactly the two names selected in the
                // dialog.
                FrameworkUnitTestAssertion.Assert(outputCheckBoxList.AllCheckBoxes.Length == checkBoxesSelected.Length, $"Output Checkbox List on main form. Expected number of checkboxes - {checkBoxesSelected.Length} and getting - {outputCheckBoxList.AllCheckBoxes.Length}");
                FrameworkUnitTestAssertion.Assert(hasSelected, $"Checkbox List on on main form : Expected - '{string.Join(",", checkBoxesSelected)}' and Getting - {string.Join(",", outputCheckBoxList.AllCheckBoxes)}");

                //Verify the data flow of the DataGrid from sub dialog form to main form control.
                inputColumnValues = string.Join(",", inputDataGrid.GetCellValuesFromAllrowsByColumnName("Name"));
                // The comparison is now between the main form's input grid and its output grid.
                // The dialog's grid, read earlier, is not part of it.
                outputColumnValues = string.Join(",", outputDataGrid.GetCellValuesFromAllrowsByColumnName("Name"));
                hasColumnValues = inputColumnValues.Equals(outputColumnValues);
                FrameworkUnitTestAssertion.Assert(outputDataGrid.TotalRowCount() == 3, $"Output Data Grid on main form : Expected number of rows - 3 and getting - {outputDataGrid.TotalRowCount()}");
                // The output grid must also have exactly 3 rows, matching the input grid.
                FrameworkUnitTestAssertion.Assert(hasColumnValues, $"Output Data Grid on main form : Expected 'Name' column values - {inputColumnValues} and getting - {outputColumnValues}");

                #endregion
            });
        }

        /// <summary>
        ///Checking RunAtStartup makes the flow run on opening the form
        /// </summary>
        [Test]
        public void RunAtStartUpTest()
        {
            //Get drivers
            WebTestRunner.RunTest((driver) =>
            {
                // Instantiate RunFlowPage
                RunFlowPage page = new RunFlowPage(driver, "0271e487-d992-11e7-9bfd-902b34cef3f9");

                // The test never clicks the sub-dialog button. The dialog's radio list, Submit and
                // Cancel are looked up right after the page opens, so the sub-flow is expected to
                // be running already when the form loads.
                SilverTextBox accountIdTextBox = page.GetComponentByID<SilverTextBox>("7300b82a-2cb9-4dd7-83f8-d9fa3a627654");
                FrameworkUnitTestAssertion.Assert(accountIdTextBox.IsLoaded, "Fail: SilverTextBox is not loaded on the form.");

                SilverSubDataFlowButton subDataFlowButton = page.GetComponentByID<SilverSubDataFlowButton>("8c6f7c7d-af09-430e-97e5-d7f96070b61b");
                // The button is checked for load to confirm the host form is shown alongside the
                // dialog.
                FrameworkUnitTestAssertion.Assert(subDataFlowButton.IsLoaded, "Fail: SilverSubDataFlowButton is not loaded on the form.");

                //Verify if controls are loaded.
                SilverButton accountSelector = page.GetComponentByID<SilverButton>("43246a8a-cbcf-48fc-99f3-799525145fe1");
                // Submit and Cancel carry the same ids as the account-selection dialog in
                // BasicTest.
                SilverButton submitButton = page.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                SilverButton cancelButton = page.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");

                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as Submit is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, "Fail: SilverButton as Cancel is not loaded on the form.");

                SilverRadioButtonList accountRadioButtonList = page.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                // If the startup run did not open the dialog, this lookup and load check are where
                // the test would stop.
                FrameworkUnitTestAssertion.Assert(accountRadioButtonList.IsLoaded, "Fail: SilverRadioButtonList is not loaded on the form.");

                //Send key values.
                string selectedAccount = "ADMINISTRATOR ACCOUNT";
                // Choosing the item and submitting sends the value back. The text box is then
                // checked with a 2 second retry, as in BasicTest.
                accountRadioButtonList.SelectedItem = selectedAccount;
                submitButton.Click();
                page.WaitForFormSubmit();

                //check if account id textbox value changes as per the selection from sub data flow.
                accountIdTextBox.AssertUntilTextMatch(selectedAccount, "Textbox on basic form: account id does not matched with selected account id.", TimeSpan.FromSeconds(2));
            });
        }

        /// <summary>
        /// test translation of SubDataFlowButton control's text from Silver to EN_AU 
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            //Get drivers
            WebTestRunner.RunTest((driver) =>
            {
                //Instantiate the RunFlowPage
                RunFlowPage page = new RunFlowPage(driver, "df9588fd-b805-11e7-9bfc-902b34cef3f9", "TRANSLATION ACCOUNT", "<translation-account-password>");

                //Verify if sub dataflow buttons are loaded.
                SilverSubDataFlowButton subDataFlowButtonWithTranslationTrue = page.GetComponentByID<SilverSubDataFlowButton>("51b45495-2ff2-4ad6-bd11-258558caa162");
                // The page is opened under a separate account passed to RunFlowPage, unlike the
                // other tests. Only the two buttons' text is checked.
                SilverSubDataFlowButton subDataFlowButtonWithTranslationFalse = page.GetComponentByID<SilverSubDataFlowButton>("5e64e94c-bf4e-4629-ab24-c098f9deb370");

                FrameworkUnitTestAssertion.Assert(subDataFlowButtonWithTranslationTrue.IsLoaded, "Fail: SilverSubDataFlowButton with translate text property as true is not loaded on the form.");
                // Both buttons are checked for load before their text, so a missing button is not
                // reported as a translation mismatch.
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonWithTranslationFalse.IsLoaded, "Fail: SilverSubDataFlowButton with translate text property as false is not loaded on the form.");

                // The button marked for translation must show the translated text. The other must
                // keep its original text, so the two literals differ on purpose.
                subDataFlowButtonWithTranslationTrue.AssertUntilTextMatch("knopka", "Fail: Control 'SilverSubDataFlowButton' is expected to have translated text");
                subDataFlowButtonWithTranslationFalse.AssertUntilTextMatch("Button", "Fail: Control 'SilverSubDataFlowButton' is not expected to have translated text");

            });
        }

        /// <summary>
        /// test SubDataFlowButton controls within the form which form is displayed on the flow run part, tile part and page control run form button
        /// </summary>
        [Test]
        public void SubDialogButtonMultipleExecutionOnFromDifferentControls()
        {
            // The same sub-dialog checks run on four hosts of one form: a flow run part, a dialog
            // opened by a run flow button, a form tile part and a flow run page. Each host opens,
            // cancels and reopens the dialog, then repeats this for a button inside a data
            // repeater.
            WebTestRunner.RunTest((driver) =>
            {
                // The home page is opened on the page named here. The flow run part and its form
                // are looked up on it once the spinner is gone.
                HomePage homePage = new HomePage(driver, "54dd389d-1889-11eb-9cf4-902b34b3f4ae", "FlowRunPart");
                homePage.WaitForPortalSpinner();

                #region Verify SubDataFlow using Flow Run Part
                // Get the flow run silver part. 
                FlowRunSilverPart flowRunPart = homePage.GetComponentByID<FlowRunSilverPart>("b7be509a-2dcf-456d-b81d-b140df8e5c5a");

                //verify SilverTextBox and SilverSubDataFlowButton on normal form Displayed In The Flow Run Part
                SilverTextBox accountIdTextBoxOnFlowRun = flowRunPart.GetComponentByID<SilverTextBox>("1b1bcbc0-296f-45c5-b189-9c99bfcfbe8f");
                // The text box and button are searched through the flow run part, so only controls
                // inside that part are found.
                SilverSubDataFlowButton subDataFlowButtonOnFlowRun = flowRunPart.GetComponentByID<SilverSubDataFlowButton>("0c081296-1d03-43f6-96fa-45a62962771f");
                FrameworkUnitTestAssertion.Assert(accountIdTextBoxOnFlowRun.IsLoaded, "Fail: TextBox within the normal form is not loaded when form is displayed within the FlowRunPart.");
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonOnFlowRun.IsLoaded, "Fail: TextBox within the normal form is not loaded when form is displayed within the FlowRunPart.");

                // The first opening is closed with Cancel, so the text box must stay empty. Only
                // the second opening submits a value.
                subDataFlowButtonOnFlowRun.Click();
                flowRunPart.WaitForPortalSpinner();

                // The dialog is wrapped around the home page, not the part, and a new FormDialog
                // is made after each click.
                FormDialog subFormDialogOnFlowRun = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button when sub-dialog button is taken on the normal form which is displayed on the flow run part.");

                SilverRadioButtonList subDialogAccountRadioButtonListOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                SilverButton subDialogSubmitButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                SilverButton subDialogCancelButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                FrameworkUnitTestAssertion.Assert(subDialogAccountRadioButtonListOnFlowRun.IsLoaded, "Fail: RadioButtonList is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogSubmitButtonOnFlowRun.IsLoaded, "Fail: Submit silver button is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogCancelButtonOnFlowRun.IsLoaded, "Fail: Cancel silver button is not loaded on the sub-dialog form.");

                subDialogCancelButtonOnFlowRun.Click();
                homePage.WaitUntilSpinnerGone();
                // IsDialogClosed is checked after the spinner clears, so the empty-text check that
                // follows runs on the form with the dialog gone.
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogClosed(), "Fail: Sub-dialog form dialog is not closed when clicked on the cancel button present within the sub-dialog form.");

                // The text box must still be empty, checked with up to a 10 second retry, because
                // a cancelled dialog sends nothing back.
                accountIdTextBoxOnFlowRun.AssertUntilTextMatch(string.Empty, "Value on the TextBox present on normal form should not get updated when opening sub-dialog form and closing it", TimeSpan.FromSeconds(10.0));

                // The second opening of the same button is what the error dialog check below
                // guards.
                subDataFlowButtonOnFlowRun.Click();
                flowRunPart.WaitForPortalSpinner();

                // GetErrorDialog waits up to 5 seconds. AssertIsNull expects no error dialog to
                // have appeared on reopening the sub-dialog.
                ErrorDialog errorDialogDisplayedWhenOpeningSubDialogForm = homePage.GetErrorDialog(TimeSpan.FromSeconds(5.0));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialogDisplayedWhenOpeningSubDialogForm, "Error dialog is displayed when opening sub-dialog flow second time when sub-dialog button is taken on the normal form which is displayed on the flow run part");

                subFormDialogOnFlowRun = new FormDialog(homePage);
                // The sub-dialog must still show after the error check, so both a missing dialog
                // and an unwanted error fail.
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button for the second time when sub-dialog button is taken on the normal form which is displayed on the flow run part.");

                subDialogAccountRadioButtonListOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                subDialogSubmitButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                subDialogCancelButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                FrameworkUnitTestAssertion.Assert(subDialogAccountRadioButtonListOnFlowRun.IsLoaded, "Fail: RadioButtonList is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogSubmitButtonOnFlowRun.IsLoaded, "Fail: Submit silver button is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogCancelButtonOnFlowRun.IsLoaded, "Fail: Cancel silver button is not loaded on the sub-dialog form.");

                // The list must be visible before the selection, as in BasicTest.
                subDialogAccountRadioButtonListOnFlowRun.WaitUntil(subDialogAccountRadioButtonListOnFlowRun.IsVisible);
                string accountNameOnSubDialog = "ADMINISTRATOR ACCOUNT";
                subDialogAccountRadioButtonListOnFlowRun.SelectedItem = accountNameOnSubDialog;
                subDialogSubmitButtonOnFlowRun.Click();
                homePage.WaitUntilSpinnerGone();
                // Submit must close the dialog before the returned value is checked on the host
                // form.
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogClosed(), "Fail: Sub-dialog form dialog is not closed when clicked on the submit button present with the sub-dialog form.");

                // The text box must now hold the chosen account, checked with up to a 10 second
                // retry.
                accountIdTextBoxOnFlowRun.AssertUntilTextMatch(accountNameOnSubDialog, "Value on the TextBox present on normal form does not get updated as per the selection made on the sub-dialog form", TimeSpan.FromSeconds(10.0));

                // Get the flow run silver part. 
                flowRunPart = homePage.GetComponentByID<FlowRunSilverPart>("b7be509a-2dcf-456d-b81d-b140df8e5c5a");

                //verify DataRepeater and SilverSubDataFlowButton on data repeater form Displayed In The within the data repeater form which is within normal form and flow run part
                DataRepeater flowRunPartDataRepeater = flowRunPart.GetComponentByID<DataRepeater>("ec45e3c5-c728-40db-93fa-94fae5cef7ba");
                SilverButton flowRunPartDataGridAddButton = flowRunPart.GetComponentByID<SilverButton>("2a85a5ce-3847-4150-8124-4e838b0834b5");
                FrameworkUnitTestAssertion.Assert(flowRunPartDataRepeater.IsLoaded, "Fail: Data Repeater control within the normal form is not loaded when form is displayed within the FlowRunPart.");
                FrameworkUnitTestAssertion.Assert(flowRunPartDataGridAddButton.IsLoaded, "Fail: Done silver button within the normal form is not loaded when form is displayed within the FlowRunPart.");
                // MatchRowCountWithWait expects exactly one repeater item within 10 seconds. If it
                // fails, the message reads the actual count through GetAllItems.
                FrameworkUnitTestAssertion.Assert(flowRunPartDataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10.0)), $"Data repeater row count does not match on form load where data repeater gets constant value, Expected: '1' but Getting: '{flowRunPartDataRepeater.GetAllItems().Count()}'");

                // The last argument, 0, picks the control inside the first repeater item, as the
                // messages' first item wording shows.
                SilverSubDataFlowButton subDataFlowButtonInsideGridOnFlowRun = flowRunPartDataRepeater.GetComponentByID<SilverSubDataFlowButton>("75c871a9-64e3-4322-b6e3-80588f2de384" , 0);
                SilverTextBox firstNameInsideGridOnFlowRun = flowRunPartDataRepeater.GetComponentByID<SilverTextBox>("8223612e-c495-4f9a-932c-3978b306eac0", 0);
                SilverNumberBox numberBoxInsideGridOnFlowRun = flowRunPartDataRepeater.GetComponentByID<SilverNumberBox>("819594f9-df9c-46c5-8b23-756fd2ae7937", 0);
                FrameworkUnitTestAssertion.Assert(firstNameInsideGridOnFlowRun.IsLoaded, "TextBox inside data repeater 'first item/row' in not loaded");
                FrameworkUnitTestAssertion.Assert(firstNameInsideGridOnFlowRun.IsLoaded, "TextBox inside data repeater 'first item/row' in not loaded");
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonInsideGridOnFlowRun.IsLoaded, "Sub-dialog button inside data repeater 'first item/row' in not loaded");

                // The repeater button opens a different dialog, with a name text box, Change and
                // Cancel, instead of the account list.
                subDataFlowButtonInsideGridOnFlowRun.Click();
                flowRunPart.WaitForPortalSpinner();

                // A new FormDialog wraps this opening, as in the earlier rounds.
                subFormDialogOnFlowRun = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button when sub-dialog button is taken within the data repeater form which is within the tile form and it is displayed on the flow run part.");

                SilverTextBox subDialogFirstNameTextBoxOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverTextBox>("91a478ef-b4b8-415f-bbc2-4b04eb0d9ea6");
                SilverButton subDialogChangeButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("db32611a-5897-492b-a841-ffaddd8df332");
                SilverButton subDialogCancelDataGridButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("1a627daa-3f48-426d-8f52-fb93fbf22752");
                FrameworkUnitTestAssertion.Assert(subDialogFirstNameTextBoxOnFlowRun.IsLoaded, "Fail: TextBox on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogChangeButtonOnFlowRun.IsLoaded, "Fail: Change button on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogCancelDataGridButtonOnFlowRun.IsLoaded, "Fail: Cancel button on sub-dialog form is not loaded on the sub-dialog form");

                subDialogCancelDataGridButtonOnFlowRun.Click();
                homePage.WaitUntilSpinnerGone();
                // The dialog must be closed before the repeater's text is checked.
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogClosed(), "Fail: Sub-dialog form dialog is not closed when clicked on the cancel button present within the sub-dialog form.");

                // The first item starts with a preset name, and after Cancel it must still show
                // that name.
                firstNameInsideGridOnFlowRun.AssertUntilTextMatch("David", "Value on the TextBox present on data repeater form should not get updated when opening sub-dialog form and closing it", TimeSpan.FromSeconds(10.0));

                subDataFlowButtonInsideGridOnFlowRun.Click();
                flowRunPart.WaitForPortalSpinner();

                subFormDialogOnFlowRun = new FormDialog(homePage);
                // This second opening from the repeater is the one that edits the row.
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button for the second time when sub-dialog button is taken within the data repeater form which is within the normal form and it is displayed on the flow run part.");

                subDialogFirstNameTextBoxOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverTextBox>("91a478ef-b4b8-415f-bbc2-4b04eb0d9ea6");
                subDialogChangeButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("db32611a-5897-492b-a841-ffaddd8df332");
                subDialogCancelDataGridButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("1a627daa-3f48-426d-8f52-fb93fbf22752");
                FrameworkUnitTestAssertion.Assert(subDialogFirstNameTextBoxOnFlowRun.IsLoaded, "Fail: TextBox on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogChangeButtonOnFlowRun.IsLoaded, "Fail: Change button on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogCancelDataGridButtonOnFlowRun.IsLoaded, "Fail: Cancel button on sub-dialog form is not loaded on the sub-dialog form");

                // The new name is typed and Tabout moves focus off the text box before Change is
                // clicked, so the edit is committed to the field first.
                subDialogFirstNameTextBoxOnFlowRun.Text = "Martin";
                //Focus out to the GridButton so that the grid needs to be updated with the Sub Dialogs Textbox's value .
                subDialogFirstNameTextBoxOnFlowRun.Tabout();
                subDialogChangeButtonOnFlowRun.Click();
                // After Change, the repeater's first item must show the new name within 10
                // seconds.
                homePage.WaitForPortalSpinner();

                //verify Datarepeater Update on FlowRun Part
                firstNameInsideGridOnFlowRun.AssertUntilTextMatch("Martin",
                    "Mapping between sub-dialog to data repeater is not working. FirstName TextBox value on data repeater does not match.",
                     TimeSpan.FromSeconds(10.0));
                #endregion

                #region Verify RunFlowButton New Window
                //Verify run Flow Button with FormAndTilePage Page.
                homePage = new HomePage(driver, "54dd389d-1889-11eb-9cf4-902b34b3f4ae", "RunFlowButtonAndFormTile");
                homePage.WaitForPortalSpinner();

                //get flow run button
                RunFlowButton runFlowButton = homePage.GetComponentByID<RunFlowButton>("0cfac492-efaa-4dd2-b246-70d275d5f033");
                // The page model's ButtonType is set before the load check and the click.
                runFlowButton.ButtonType = ButtonType.Button;

                FrameworkUnitTestAssertion.Assert(runFlowButton.IsLoaded, "Fail: Run Flow Button is not loaded on the page.");
                
                //click on run flow button
                runFlowButton.Click();
                // The run flow button opens the same form in a dialog. The same control ids as in
                // the flow run part are then searched through that dialog.
                homePage.WaitForPortalSpinner();

                // This outer dialog stays open while sub-dialogs open over it. It is closed only
                // at the end of this region.
                FormDialog formDialogOnFlowRunButton = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(formDialogOnFlowRunButton.IsDialogDisplayed(), "Fail: Form dialog is not displayed when clicked on the run flow button");

                //verify SilverTextBox and SilverSubDataFlowButton on normal form Displayed In the New Window
                SilverTextBox firstNameOnFlowRunButton = formDialogOnFlowRunButton.GetComponentByID<SilverTextBox>("1b1bcbc0-296f-45c5-b189-9c99bfcfbe8f");
                // The button id is the one used in the flow run part, so the same sub-dialog is
                // expected.
                SilverSubDataFlowButton subDataFlowButtonOnFlowRunButton = formDialogOnFlowRunButton.GetComponentByID<SilverSubDataFlowButton>("0c081296-1d03-43f6-96fa-45a62962771f");
                FrameworkUnitTestAssertion.Assert(firstNameOnFlowRunButton.IsLoaded, "Fail: TextBox within the normal form is not loaded when running a flow from run flow button present on the page.");
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonOnFlowRunButton.IsLoaded, "Fail: TextBox within the normal form is not loaded when running a flow from run flow button present on the page.");

                subDataFlowButtonOnFlowRunButton.Click();
                // Waits after the click go through the outer dialog object. The sub-dialog is then
                // wrapped around the home page.
                formDialogOnFlowRunButton.WaitForPortalSpinner();

                // The sub-dialog is wrapped around the home page while the outer dialog is still
                // shown.
                subFormDialogOnFlowRun = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button when sub-dialog button is taken on the normal form and running the flow on new window.");

                subDialogAccountRadioButtonListOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                subDialogSubmitButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                subDialogCancelButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                FrameworkUnitTestAssertion.Assert(subDialogAccountRadioButtonListOnFlowRun.IsLoaded, "Fail: RadioButtonList is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogSubmitButtonOnFlowRun.IsLoaded, "Fail: Submit silver button is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogCancelButtonOnFlowRun.IsLoaded, "Fail: Cancel silver button is not loaded on the sub-dialog form.");

                subDialogCancelButtonOnFlowRun.Click();
                // No closed-dialog check follows Cancel here. The empty-text check below is the
                // only confirmation.
                formDialogOnFlowRunButton.WaitUntilSpinnerGone();

                firstNameOnFlowRunButton.AssertUntilTextMatch(string.Empty, "Value on the TextBox present on normal form should not get updated when opening sub-dialog form and closing it", TimeSpan.FromSeconds(10.0));

                subDataFlowButtonOnFlowRunButton.Click();
                formDialogOnFlowRunButton.WaitForPortalSpinner();

                // As in the flow run part, the second opening must not bring up an error dialog
                // within 5 seconds.
                errorDialogDisplayedWhenOpeningSubDialogForm = homePage.GetErrorDialog(TimeSpan.FromSeconds(5.0));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialogDisplayedWhenOpeningSubDialogForm, "Error dialog is displayed when opening sub-dialog flow second time when sub-dialog button is taken on the normal and running the flow using the page control - run flow button");

                subFormDialogOnFlowRun = new FormDialog(homePage);
                // The sub-dialog must still show after the error check.
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button for the second time when sub-dialog button is taken on the normal form and running the flow using the page control - run flow button.");

                subDialogAccountRadioButtonListOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                subDialogSubmitButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                subDialogCancelButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                FrameworkUnitTestAssertion.Assert(subDialogAccountRadioButtonListOnFlowRun.IsLoaded, "Fail: RadioButtonList is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogSubmitButtonOnFlowRun.IsLoaded, "Fail: Submit silver button is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogCancelButtonOnFlowRun.IsLoaded, "Fail: Cancel silver button is not loaded on the sub-dialog form.");

                subDialogAccountRadioButtonListOnFlowRun.WaitUntil(subDialogAccountRadioButtonListOnFlowRun.IsVisible);
                accountNameOnSubDialog = "ADMINISTRATOR ACCOUNT";
                subDialogAccountRadioButtonListOnFlowRun.SelectedItem = accountNameOnSubDialog;
                subDialogSubmitButtonOnFlowRun.Click();
                // Submit is followed by the spinner wait on the outer dialog, then by the text
                // check without a closed-dialog check.
                formDialogOnFlowRunButton.WaitUntilSpinnerGone();

                // The text box inside the outer dialog must hold the chosen account.
                firstNameOnFlowRunButton.AssertUntilTextMatch(accountNameOnSubDialog, "Value on the TextBox present on normal form does not get updated as per the selection made on the sub-dialog form", TimeSpan.FromSeconds(10.0));

                //verify DataRepeater and SilverSubDataFlowButton on data repeater form Displayed In The within the data repeater form which is within normal form and run flow with button on new window
                DataRepeater flowRunButtonDataRepeater = formDialogOnFlowRunButton.GetComponentByID<DataRepeater>("ec45e3c5-c728-40db-93fa-94fae5cef7ba");
                SilverButton flowRunButtonDataGridAddButton = formDialogOnFlowRunButton.GetComponentByID<SilverButton>("2a85a5ce-3847-4150-8124-4e838b0834b5");
                FrameworkUnitTestAssertion.Assert(flowRunButtonDataRepeater.IsLoaded, "Fail: Data Repeater control within the normal form is not loaded when running a flow using page control - RunFlowButton.");
                FrameworkUnitTestAssertion.Assert(flowRunButtonDataGridAddButton.IsLoaded, "Fail: Done silver button within the normal form is not loaded when running a flow using page control - RunFlowButton.");
                // One item is expected on load, as in the flow run part.
                FrameworkUnitTestAssertion.Assert(flowRunButtonDataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10.0)), $"Data repeater row count does not match on form load where data repeater gets constant value, Expected: '1' but Getting: '{flowRunButtonDataRepeater.GetAllItems().Count()}'");

                // Index 0 picks the first repeater item.
                SilverSubDataFlowButton subDataFlowButtonInsideGridOnFlowRunButton = flowRunButtonDataRepeater.GetComponentByID<SilverSubDataFlowButton>("75c871a9-64e3-4322-b6e3-80588f2de384", 0);
                SilverTextBox firstNameInsideGridOnFlowRunButton = flowRunButtonDataRepeater.GetComponentByID<SilverTextBox>("8223612e-c495-4f9a-932c-3978b306eac0", 0);
                SilverNumberBox numberBoxInsideGridOnFlowRunButton = flowRunButtonDataRepeater.GetComponentByID<SilverNumberBox>("819594f9-df9c-46c5-8b23-756fd2ae7937", 0);
                FrameworkUnitTestAssertion.Assert(firstNameInsideGridOnFlowRunButton.IsLoaded, "TextBox inside data repeater 'first item/row' in not loaded");
                FrameworkUnitTestAssertion.Assert(firstNameInsideGridOnFlowRunButton.IsLoaded, "TextBox inside data repeater 'first item/row' in not loaded");
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonInsideGridOnFlowRunButton.IsLoaded, "Sub-dialog button inside data repeater 'first item/row' in not loaded");

                // The repeater's sub-dialog is opened and cancelled first, as in the flow run
                // part.
                subDataFlowButtonInsideGridOnFlowRunButton.Click();
                formDialogOnFlowRunButton.WaitForPortalSpinner();

                subFormDialogOnFlowRun = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button when sub-dialog button is taken within the data repeater form which is within the normal form and running the flow on new window.");

                subDialogFirstNameTextBoxOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverTextBox>("91a478ef-b4b8-415f-bbc2-4b04eb0d9ea6");
                subDialogChangeButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("db32611a-5897-492b-a841-ffaddd8df332");
                subDialogCancelDataGridButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("1a627daa-3f48-426d-8f52-fb93fbf22752");
                FrameworkUnitTestAssertion.Assert(subDialogFirstNameTextBoxOnFlowRun.IsLoaded, "Fail: TextBox on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogChangeButtonOnFlowRun.IsLoaded, "Fail: Change button on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogCancelDataGridButtonOnFlowRun.IsLoaded, "Fail: Cancel button on sub-dialog form is not loaded on the sub-dialog form");

                subDialogCancelDataGridButtonOnFlowRun.Click();
                // The wait after Cancel here is WaitForFormSubmit, where the flow run part waited
                // for the spinner to go.
                formDialogOnFlowRunButton.WaitForFormSubmit();

                // The preset name must be unchanged after Cancel.
                firstNameInsideGridOnFlowRunButton.AssertUntilTextMatch("David", "Value on the TextBox present on data repeater form should not get updated when opening sub-dialog form and closing it", TimeSpan.FromSeconds(10.0));

                subDataFlowButtonInsideGridOnFlowRunButton.Click();
                formDialogOnFlowRunButton.WaitForPortalSpinner();

                // The reopening from the repeater must not bring up an error dialog within 5
                // seconds.
                errorDialogDisplayedWhenOpeningSubDialogForm = homePage.GetErrorDialog(TimeSpan.FromSeconds(5.0));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialogDisplayedWhenOpeningSubDialogForm, "Error dialog is displayed when opening sub-dialog flow second time when sub-dialog button is taken on the data repeater and running the flow using page control -RunFlowButton");

                subFormDialogOnFlowRun = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button for the second time when sub-dialog button is taken within the data repeater form which is within the normal form and running the flow using page control - RunFlowButton.");

                subDialogFirstNameTextBoxOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverTextBox>("91a478ef-b4b8-415f-bbc2-4b04eb0d9ea6");
                subDialogChangeButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("db32611a-5897-492b-a841-ffaddd8df332");
                subDialogCancelDataGridButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("1a627daa-3f48-426d-8f52-fb93fbf22752");
                FrameworkUnitTestAssertion.Assert(subDialogFirstNameTextBoxOnFlowRun.IsLoaded, "Fail: TextBox on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogChangeButtonOnFlowRun.IsLoaded, "Fail: Change button on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogCancelDataGridButtonOnFlowRun.IsLoaded, "Fail: Cancel button on sub-dialog form is not loaded on the sub-dialog form");

                // Typing, Tabout and Change follow the same order as in the flow run part.
                subDialogFirstNameTextBoxOnFlowRun.Text = "Martin";
                //Focus out to the GridButton so that the grid needs to be updated with the Sub Dialogs Textbox's value .
                subDialogFirstNameTextBoxOnFlowRun.Tabout();
                subDialogChangeButtonOnFlowRun.Click();
                // After Change, the first repeater item must show the new name.
                formDialogOnFlowRunButton.WaitForFormSubmit();

                //verify Datarepeater Update on FlowRun Part
                firstNameInsideGridOnFlowRunButton.AssertUntilTextMatch("Martin",
                    "Mapping between sub-dialog to data repeater is not working. FirstName TextBox value on data repeater does not match.",
                     TimeSpan.FromSeconds(10.0));
                #endregion

                #region Click On Cross From New Window Opened By RunFlowButton(Which Display Dynamic Forms)
                // CloseFormDialog closes the outer dialog, and IsDialogClosed confirms it before
                // the tile part on the same page is used.
                formDialogOnFlowRunButton.CloseFormDialog();
                FrameworkUnitTestAssertion.Assert(formDialogOnFlowRunButton.IsDialogClosed(), "Fail: Form dialog is not closed when clicked on the cross icon");
                #endregion

                #region Verify SubDataFlow using Form Tile Part
                // Get  the control on form tile part
                FormTilePart flowRunPartFormTile = homePage.GetComponentByID<FormTilePart>("d39ef9b2-e5f9-4c98-a977-091ddfbc22a5");
                // The tile part's text box and button have their own ids, but the sub-dialog
                // opened is the same account-selection form.
                SilverTextBox accountIdTextBoxOnFlowRun1 = flowRunPartFormTile.GetComponentByID<SilverTextBox>("d7d5e0f5-047a-4d63-a57a-719d8637f0b1");
                SilverSubDataFlowButton subDataFlowButtonOnFlowRun1 = flowRunPartFormTile.GetComponentByID<SilverSubDataFlowButton>("37b7b266-40aa-43d7-9fde-cf1c00e1e653");
                FrameworkUnitTestAssertion.Assert(accountIdTextBoxOnFlowRun1.IsLoaded, "Fail: TextBox within the tile form is not loaded.");
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonOnFlowRun1.IsLoaded, "Fail: TextBox within the tile form is not loaded.");

                subDataFlowButtonOnFlowRun1.Click();
                // Waits here go through the tile part object.
                flowRunPartFormTile.WaitForPortalSpinner();

                subFormDialogOnFlowRun = new FormDialog(homePage);
                // The sub-dialog is again wrapped around the home page.
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button when sub-dialog button is taken on the tile form.");

                subDialogAccountRadioButtonListOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                subDialogSubmitButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                subDialogCancelButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                FrameworkUnitTestAssertion.Assert(subDialogAccountRadioButtonListOnFlowRun.IsLoaded, "Fail: RadioButtonList is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogSubmitButtonOnFlowRun.IsLoaded, "Fail: Submit silver button is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogCancelButtonOnFlowRun.IsLoaded, "Fail: Cancel silver button is not loaded on the sub-dialog form.");

                subDialogCancelButtonOnFlowRun.Click();
                flowRunPartFormTile.WaitUntilSpinnerGone();
                // The closed-dialog check is restored here after the run flow button rounds.
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogClosed(), "Fail: Sub-dialog form dialog is not closed when clicked on the cancel button present within the sub-dialog form.");
                
                // The tile's text box must still be empty after Cancel.
                accountIdTextBoxOnFlowRun1.AssertUntilTextMatch(string.Empty, "Value on the TextBox present on normal form should not get updated when opening sub-dialog form and closing it", TimeSpan.FromSeconds(10.0));

                subDataFlowButtonOnFlowRun1.Click();
                flowRunPartFormTile.WaitForPortalSpinner();

                // The reopening from the tile must not bring up an error dialog within 5 seconds.
                errorDialogDisplayedWhenOpeningSubDialogForm = homePage.GetErrorDialog(TimeSpan.FromSeconds(5.0));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialogDisplayedWhenOpeningSubDialogForm, "Error dialog is displayed when opening sub-dialog flow second time when sub-dialog button is taken on the form tile");

                subFormDialogOnFlowRun = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button for the second time when sub-dialog button is taken on the tile form");

                subDialogAccountRadioButtonListOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                subDialogSubmitButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                subDialogCancelButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                FrameworkUnitTestAssertion.Assert(subDialogAccountRadioButtonListOnFlowRun.IsLoaded, "Fail: RadioButtonList is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogSubmitButtonOnFlowRun.IsLoaded, "Fail: Submit silver button is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogCancelButtonOnFlowRun.IsLoaded, "Fail: Cancel silver button is not loaded on the sub-dialog form.");

                subDialogAccountRadioButtonListOnFlowRun.WaitUntil(subDialogAccountRadioButtonListOnFlowRun.IsVisible);
                accountNameOnSubDialog = "ADMINISTRATOR ACCOUNT";
                subDialogAccountRadioButtonListOnFlowRun.SelectedItem = accountNameOnSubDialog;
                subDialogSubmitButtonOnFlowRun.Click();
                flowRunPartFormTile.WaitUntilSpinnerGone();
                // Submit must close the dialog before the value check.
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogClosed(), "Fail: Sub-dialog form dialog is not closed when clicked on the submit button present with the sub-dialog form.");

                // The tile's text box must hold the chosen account.
                accountIdTextBoxOnFlowRun1.AssertUntilTextMatch(accountNameOnSubDialog, "Value on the TextBox present on normal form does not get updated as per the selection made on the sub-dialog form", TimeSpan.FromSeconds(10.0));

                // verify DynGrid and SilverSubDataFlowButton on data repeater form Displayed In The within the data repeater form which is within tile form part page control.
                DataRepeater flowRunPartFormTileDataRepeater = flowRunPartFormTile.GetComponentByID<DataRepeater>("fff0dc0e-4db0-45f0-9507-d30c16cfe79f");
                // This repeater starts with no items, unlike the others. The DataRepeaterAddButton
                // click below creates its first item.
                DataRepeaterAddButton flowRunPartFormTileDataGridAddButton = flowRunPartFormTile.GetComponentByID<DataRepeaterAddButton>("bfd0da9e-a50d-42e2-985d-e2d0c8c06c29");
                FrameworkUnitTestAssertion.Assert(flowRunPartFormTileDataRepeater.IsLoaded, "Fail: Data Repeater control within the tile form is not loaded.");
                FrameworkUnitTestAssertion.Assert(flowRunPartFormTileDataGridAddButton.IsLoaded, "Fail: Data Repeater Add Button within the tile form is not loaded.");
                
                // Add must produce exactly one item within 10 seconds, checked after the spinner
                // wait.
                flowRunPartFormTileDataGridAddButton.Click();

                flowRunPartFormTile.WaitForPortalSpinner();
                FrameworkUnitTestAssertion.Assert(flowRunPartFormTileDataRepeater.MatchRowCountWithWait(1,TimeSpan.FromSeconds(10.0)), $"Data repeater row count does not match when clicked on the data repeater add button, Expected: '1' but Getting: '{flowRunPartFormTileDataRepeater.GetAllItems().Count()}'");

                // The flow run part's variables are reused for this repeater's first-item
                // controls.
                subDataFlowButtonInsideGridOnFlowRun = flowRunPartFormTileDataRepeater.GetComponentByID<SilverSubDataFlowButton>("75c871a9-64e3-4322-b6e3-80588f2de384",0);
                firstNameInsideGridOnFlowRun = flowRunPartFormTileDataRepeater.GetComponentByID<SilverTextBox>("8223612e-c495-4f9a-932c-3978b306eac0", 0);
                numberBoxInsideGridOnFlowRunButton = flowRunPartFormTileDataRepeater.GetComponentByID<SilverNumberBox>("819594f9-df9c-46c5-8b23-756fd2ae7937", 0);
                FrameworkUnitTestAssertion.Assert(firstNameInsideGridOnFlowRun.IsLoaded, "TextBox inside data repeater 'first item/row' in not loaded");
                FrameworkUnitTestAssertion.Assert(firstNameInsideGridOnFlowRun.IsLoaded, "TextBox inside data repeater 'first item/row' in not loaded");
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonInsideGridOnFlowRun.IsLoaded, "Sub-dialog button inside data repeater 'first item/row' in not loaded");

                // The repeater's sub-dialog is opened and cancelled first.
                subDataFlowButtonInsideGridOnFlowRun.Click();
                flowRunPartFormTile.WaitForPortalSpinner();

                subFormDialogOnFlowRun = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button when sub-dialog button is taken within the data repeater form which is within the tile form displayed on the form tile part.");

                subDialogFirstNameTextBoxOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverTextBox>("91a478ef-b4b8-415f-bbc2-4b04eb0d9ea6");
                subDialogChangeButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("db32611a-5897-492b-a841-ffaddd8df332");
                subDialogCancelDataGridButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("1a627daa-3f48-426d-8f52-fb93fbf22752");
                FrameworkUnitTestAssertion.Assert(subDialogFirstNameTextBoxOnFlowRun.IsLoaded, "Fail: TextBox on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogChangeButtonOnFlowRun.IsLoaded, "Fail: Change button on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogCancelDataGridButtonOnFlowRun.IsLoaded, "Fail: Cancel button on sub-dialog form is not loaded on the sub-dialog form");

                subDialogCancelDataGridButtonOnFlowRun.Click();
                flowRunPartFormTile.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogClosed(), "Fail: Sub-dialog form dialog is not closed when clicked on the cancel button present within the sub-dialog form.");
                // The added item's name starts empty, so the unchanged check after Cancel expects
                // an empty string, not a preset name.
                firstNameInsideGridOnFlowRun.AssertUntilTextMatch(string.Empty,  "Value on the TextBox present on data repeater value does not match when opening sub-dialog form and closing it", TimeSpan.FromSeconds(10.0));

                // The second opening from the repeater must not bring up an error dialog.
                subDataFlowButtonInsideGridOnFlowRun.Click();
                flowRunPartFormTile.WaitForPortalSpinner();

                errorDialogDisplayedWhenOpeningSubDialogForm = homePage.GetErrorDialog(TimeSpan.FromSeconds(5.0));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialogDisplayedWhenOpeningSubDialogForm, "Error dialog is displayed when opening sub-dialog flow second time when sub-dialog button is taken on the data repeater form which is within the form tile part");

                subFormDialogOnFlowRun = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button for the second time when sub-dialog button is taken within the data repeater form which is within the tile form displayed on the form tile part.");

                subDialogFirstNameTextBoxOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverTextBox>("91a478ef-b4b8-415f-bbc2-4b04eb0d9ea6");
                subDialogChangeButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("db32611a-5897-492b-a841-ffaddd8df332");
                subDialogCancelDataGridButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("1a627daa-3f48-426d-8f52-fb93fbf22752");
                FrameworkUnitTestAssertion.Assert(subDialogFirstNameTextBoxOnFlowRun.IsLoaded, "Fail: TextBox on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogChangeButtonOnFlowRun.IsLoaded, "Fail: Change button on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogCancelDataGridButtonOnFlowRun.IsLoaded, "Fail: Cancel button on sub-dialog form is not loaded on the sub-dialog form");

                // Typing, Tabout and Change follow the same order as the other hosts.
                subDialogFirstNameTextBoxOnFlowRun.Text = "Martin";
                //Focus out to the GridButton so that the grid needs to be updated with the Sub Dialogs Textbox's value .
                subDialogFirstNameTextBoxOnFlowRun.Tabout();
                subDialogChangeButtonOnFlowRun.Click();
                // The new name must then appear in the tile's repeater item.
                flowRunPartFormTile.WaitUntilSpinnerGone();

                //verify Datarepeater Update on Form Tile Part
                firstNameInsideGridOnFlowRun.AssertUntilTextMatch("Martin",
                    "Mapping between sub-dialog to data repeater is not working. FirstName TextBox value on data repeater does not match.",
                     TimeSpan.FromSeconds(10.0));
                #endregion

                #region Verify SubDataFlow using Flow Run On New Window
                //Run the flow on new window.
                RunFlowPage newWindowRunFlowPage = new RunFlowPage(driver, "dd12126d-1889-11eb-9cf4-902b34b3f4ae");
                // The spinner wait comes before the text box and button lookups.
                newWindowRunFlowPage.WaitForPortalSpinner();

                //verify SilverTextBox and SilverSubDataFlowButton on normal form
                accountIdTextBoxOnFlowRun = newWindowRunFlowPage.GetComponentByID<SilverTextBox>("1b1bcbc0-296f-45c5-b189-9c99bfcfbe8f");
                // The same ids as the flow run part are expected on this page.
                subDataFlowButtonOnFlowRun = newWindowRunFlowPage.GetComponentByID<SilverSubDataFlowButton>("0c081296-1d03-43f6-96fa-45a62962771f");
                FrameworkUnitTestAssertion.Assert(accountIdTextBoxOnFlowRun.IsLoaded, "Fail: TextBox within the normal form is not loaded when running a flow.");
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonOnFlowRun.IsLoaded, "Fail: TextBox within the normal form is not loaded when running a flow.");

                subDataFlowButtonOnFlowRun.Click();
                newWindowRunFlowPage.WaitForPortalSpinner();

                // The sub-dialog is still wrapped around the home page object created earlier, not
                // the new flow run page.
                subFormDialogOnFlowRun = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button when sub-dialog button is taken on the normal form and running the flow on new window.");

                subDialogAccountRadioButtonListOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                subDialogSubmitButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                subDialogCancelButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                FrameworkUnitTestAssertion.Assert(subDialogAccountRadioButtonListOnFlowRun.IsLoaded, "Fail: RadioButtonList is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogSubmitButtonOnFlowRun.IsLoaded, "Fail: Submit silver button is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogCancelButtonOnFlowRun.IsLoaded, "Fail: Cancel silver button is not loaded on the sub-dialog form.");

                subDialogCancelButtonOnFlowRun.Click();
                newWindowRunFlowPage.WaitUntilSpinnerGone();
                // The dialog must be closed before the empty-text check.
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogClosed(), "Fail: Sub-dialog form dialog is not closed when clicked on the cancel button present within the sub-dialog form.");

                // The text box must still be empty after Cancel.
                accountIdTextBoxOnFlowRun.AssertUntilTextMatch(string.Empty, "Value on the TextBox present on normal form should not get updated when opening sub-dialog form and closing it", TimeSpan.FromSeconds(10.0));

                subDataFlowButtonOnFlowRun.Click();
                newWindowRunFlowPage.WaitForPortalSpinner();

                // The error dialog check again uses the home page object, with a 5 second wait.
                errorDialogDisplayedWhenOpeningSubDialogForm = homePage.GetErrorDialog(TimeSpan.FromSeconds(5.0));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialogDisplayedWhenOpeningSubDialogForm, "Error dialog is displayed when opening sub-dialog flow second time when sub-dialog button is taken on the normal and running the flow on new window");

                subFormDialogOnFlowRun = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button for the second time when sub-dialog button is taken on the normal form and running the flow on new window.");

                subDialogAccountRadioButtonListOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                subDialogSubmitButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                subDialogCancelButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                FrameworkUnitTestAssertion.Assert(subDialogAccountRadioButtonListOnFlowRun.IsLoaded, "Fail: RadioButtonList is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogSubmitButtonOnFlowRun.IsLoaded, "Fail: Submit silver button is not loaded on the sub-dialog form.");
                FrameworkUnitTestAssertion.Assert(subDialogCancelButtonOnFlowRun.IsLoaded, "Fail: Cancel silver button is not loaded on the sub-dialog form.");

                subDialogAccountRadioButtonListOnFlowRun.WaitUntil(subDialogAccountRadioButtonListOnFlowRun.IsVisible);
                accountNameOnSubDialog = "ADMINISTRATOR ACCOUNT";
                subDialogAccountRadioButtonListOnFlowRun.SelectedItem = accountNameOnSubDialog;
                subDialogSubmitButtonOnFlowRun.Click();
                newWindowRunFlowPage.WaitUntilSpinnerGone();
                // The dialog must close on Submit before the value check.
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogClosed(), "Fail: Sub-dialog form dialog is not closed when clicked on the submit button present with the sub-dialog form.");

                // The page's text box must hold the chosen account.
                accountIdTextBoxOnFlowRun.AssertUntilTextMatch(accountNameOnSubDialog, "Value on the TextBox present on normal form does not get updated as per the selection made on the sub-dialog form", TimeSpan.FromSeconds(10.0));

                //verify DataRepeater and SilverSubDataFlowButton on data repeater form which is within normal form running on new window
                flowRunPartDataRepeater = newWindowRunFlowPage.GetComponentByID<DataRepeater>("ec45e3c5-c728-40db-93fa-94fae5cef7ba");
                flowRunPartDataGridAddButton = newWindowRunFlowPage.GetComponentByID<SilverButton>("2a85a5ce-3847-4150-8124-4e838b0834b5");
                FrameworkUnitTestAssertion.Assert(flowRunPartDataRepeater.IsLoaded, "Fail: Data Repeater control within the normal form is not loaded when running a flow on new window.");
                FrameworkUnitTestAssertion.Assert(flowRunPartDataGridAddButton.IsLoaded, "Fail: Done silver button within the normal form is not loaded when running a flow on new window.");
                // One preset item is expected within 10 seconds, as in the flow run part.
                FrameworkUnitTestAssertion.Assert(flowRunPartDataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10.0)), $"Data repeater row count does not match on form load where data repeater gets constant value, Expected: '1' but Getting: '{flowRunPartDataRepeater.GetAllItems().Count()}'");

                // Index 0 again selects the first item's controls.
                subDataFlowButtonInsideGridOnFlowRun = flowRunPartDataRepeater.GetComponentByID<SilverSubDataFlowButton>("75c871a9-64e3-4322-b6e3-80588f2de384", 0);
                firstNameInsideGridOnFlowRun = flowRunPartDataRepeater.GetComponentByID<SilverTextBox>("8223612e-c495-4f9a-932c-3978b306eac0", 0);
                numberBoxInsideGridOnFlowRun = flowRunPartDataRepeater.GetComponentByID<SilverNumberBox>("819594f9-df9c-46c5-8b23-756fd2ae7937", 0);
                FrameworkUnitTestAssertion.Assert(firstNameInsideGridOnFlowRun.IsLoaded, "TextBox inside data repeater 'first item/row' in not loaded");
                FrameworkUnitTestAssertion.Assert(firstNameInsideGridOnFlowRun.IsLoaded, "TextBox inside data repeater 'first item/row' in not loaded");
                FrameworkUnitTestAssertion.Assert(subDataFlowButtonInsideGridOnFlowRun.IsLoaded, "Sub-dialog button inside data repeater 'first item/row' in not loaded");

                // The repeater's sub-dialog is opened, then cancelled below.
                subDataFlowButtonInsideGridOnFlowRun.Click();
                newWindowRunFlowPage.WaitForPortalSpinner();

                subFormDialogOnFlowRun = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button when sub-dialog button is taken within the data repeater form which is within the normal form and running the flow on new window.");

                subDialogFirstNameTextBoxOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverTextBox>("91a478ef-b4b8-415f-bbc2-4b04eb0d9ea6");
                subDialogChangeButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("db32611a-5897-492b-a841-ffaddd8df332");
                subDialogCancelDataGridButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("1a627daa-3f48-426d-8f52-fb93fbf22752");
                FrameworkUnitTestAssertion.Assert(subDialogFirstNameTextBoxOnFlowRun.IsLoaded, "Fail: TextBox on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogChangeButtonOnFlowRun.IsLoaded, "Fail: Change button on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogCancelDataGridButtonOnFlowRun.IsLoaded, "Fail: Cancel button on sub-dialog form is not loaded on the sub-dialog form");

                subDialogCancelDataGridButtonOnFlowRun.Click();
                newWindowRunFlowPage.WaitForFormSubmit();
                // The wait after Cancel is WaitForFormSubmit, followed by the closed-dialog check.
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogClosed(), "Fail: Sub-dialog form dialog is not closed when clicked on the cancel button present within the sub-dialog form.");

                // The preset name must survive Cancel.
                firstNameInsideGridOnFlowRun.AssertUntilTextMatch("David", "Value on the TextBox present on data repeater form should not get updated when opening sub-dialog form and closing it", TimeSpan.FromSeconds(10.0));

                subDataFlowButtonInsideGridOnFlowRun.Click();
                newWindowRunFlowPage.WaitForPortalSpinner();

                // The reopening from the repeater must not bring up an error dialog.
                errorDialogDisplayedWhenOpeningSubDialogForm = homePage.GetErrorDialog(TimeSpan.FromSeconds(5.0));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialogDisplayedWhenOpeningSubDialogForm, "Error dialog is displayed when opening sub-dialog flow second time when sub-dialog button is taken on the data repeater and running the flow on new window");

                subFormDialogOnFlowRun = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(subFormDialogOnFlowRun.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button for the second time when sub-dialog button is taken within the data repeater form which is within the normal form and running the flow on new window.");

                subDialogFirstNameTextBoxOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverTextBox>("91a478ef-b4b8-415f-bbc2-4b04eb0d9ea6");
                subDialogChangeButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("db32611a-5897-492b-a841-ffaddd8df332");
                subDialogCancelDataGridButtonOnFlowRun = subFormDialogOnFlowRun.GetComponentByID<SilverButton>("1a627daa-3f48-426d-8f52-fb93fbf22752");
                FrameworkUnitTestAssertion.Assert(subDialogFirstNameTextBoxOnFlowRun.IsLoaded, "Fail: TextBox on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogChangeButtonOnFlowRun.IsLoaded, "Fail: Change button on sub-dialog form is not loaded on the sub-dialog form");
                FrameworkUnitTestAssertion.Assert(subDialogCancelDataGridButtonOnFlowRun.IsLoaded, "Fail: Cancel button on sub-dialog form is not loaded on the sub-dialog form");

                // Typing, Tabout and Change commit the new name as on the other hosts.
                subDialogFirstNameTextBoxOnFlowRun.Text = "Martin";
                //Focus out to the GridButton so that the grid needs to be updated with the Sub Dialogs Textbox's value .
                subDialogFirstNameTextBoxOnFlowRun.Tabout();
                subDialogChangeButtonOnFlowRun.Click();
                // After the wait, the first repeater item must show the new name within 10
                // seconds.
                newWindowRunFlowPage.WaitForFormSubmit();

                //verify Datarepeater Update on the flow running on new window
                firstNameInsideGridOnFlowRun.AssertUntilTextMatch("Martin",
                    "Mapping between sub-dialog to data repeater is not working. FirstName TextBox value on data repeater does not match.",
                     TimeSpan.FromSeconds(10.0));
                #endregion
            });
        }

        /// <summary>
        /// test the data grid mapping update of main from when running sub dialog flow which run Rule flow/active form flow with data grid under the section
        /// </summary>
        [Test]
        public void UpdateGridControlsOfMainFormUsingSubDialogRuleFlow()
        {
            // A sub-dialog built on a simple form returns a value that must fill both a dynamic
            // and an advanced data grid on the main form. No error dialog may appear along the
            // way.
            WebTestRunner.RunTest((driver) =>
            {
                //Instantiate the RunFlowPage
                RunFlowPage formRunPage = new RunFlowPage(driver, "87d53a3f-8e20-11eb-9d11-902b34b3f4ae");

                // SilverDynamicDataGrid will get success of calling activeform flow from sub-dialog to update grid.
                SilverDynamicDataGrid dynamciDataGrid = formRunPage.GetComponentByID<SilverDynamicDataGrid>("bcfe5f44-bafd-4ddb-aa44-d1c141b9a15b").SetDataGridMode(DataGridMode.InfoOnly);
                // SetDataGridMode is chained onto the lookup and its result is stored, so the grid
                // object is used in info-only mode.
                FrameworkUnitTestAssertion.Assert(dynamciDataGrid.IsLoaded, "Fail: Data grid is not loaded on form load");

                // SilverAdvancedDataGrid will get success of calling activeform flow from sub-dialog to update grid.
                SilverAdvancedDataGrid advancedDataGridGridView = formRunPage.GetComponentByID<SilverAdvancedDataGrid>("ce819d90-a3a8-42a5-b485-93d6d1dfbefd").SetDataGridMode(AdvancedDataGridMode.InfoOnly);
                // The advanced grid is also set to its info-only mode before the load check.
                FrameworkUnitTestAssertion.Assert(advancedDataGridGridView.IsLoaded, "Fail: Advanced Data grid is not loaded on form load");
                // IsViewLoaded confirms the advanced grid's view is shown, beyond the control
                // itself being loaded.
                FrameworkUnitTestAssertion.Assert(advancedDataGridGridView.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as InfoOnly mode does not loaded with grid view");

                //SubDataFlowButton btn to start the subdataflow
                SilverSubDataFlowButton btn = formRunPage.GetComponentByID<SilverSubDataFlowButton>("1cd79ae4-e2f6-4667-a12e-2233b8caf819");
                FrameworkUnitTestAssertion.Assert(btn.IsLoaded, "Fail: SilverSubDataFlowButton is not loaded on the form.");

                btn.Click();
                // The spinner wait comes before the FormDialog is created to check the sub-dialog.
                formRunPage.WaitForPortalSpinner();
               
                FormDialog formDialog = new FormDialog(formRunPage);
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(), "Fail: Sub-dialog form dialog is not displayed when clicked on the sub-dialog button when sub dialog flow uses rule flow/active form flow");
                
                // The sub-dialog is a simple form, so its text box is a composite control and its
                // buttons are in a button panel, not separate button controls.
                TextBoxCompositeControl inputTextBoxSubFormDialog = formDialog.GetComponentByID<TextBoxCompositeControl>("d438b1c7-0b3e-4d20-a6c8-25d1bb1cbb1e");
                FrameworkUnitTestAssertion.Assert(inputTextBoxSubFormDialog.IsLoaded, "Fail: TextBox Simple Form Control is not loaded on the sub dialog simple form.");
                ButtonPanel buttonPanelSubFormDialog = formDialog.GetComponentByID<ButtonPanel>("3b220159-7a58-4274-b657-09a8c80ffe15");
                // The button panel is checked for load because the dialog is closed through its OK
                // action.
                FrameworkUnitTestAssertion.Assert(buttonPanelSubFormDialog.IsLoaded, "Fail: ButtonPanel is not loaded on the sub dialog simple form.");

                //Provide value to textbox and click on ok
                inputTextBoxSubFormDialog.Text = "Beck";
                // ClickOk is followed straight by the closed-dialog check, with no spinner or
                // submit wait in between.
                buttonPanelSubFormDialog.ClickOk();
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: Sub-dialog form dialog is not closed when clicked on the OK button present with the sub-dialog simple form.");

                // Validate no error thrown for failure of updating datagrid values.
                ErrorDialog errorDialog = formRunPage.GetErrorDialog(TimeSpan.FromSeconds(5.0));
                // GetErrorDialog waits up to 5 seconds, and AssertIsNull requires that no error
                // appeared while the grids were updated.
                FrameworkUnitTestAssertion.AssertIsNull(errorDialog, "Fail: Error dialog displayed when updating advanced and dynamic data grid control of main form using sub-dialog.");

                // Validate the control is updated with updated values from sub-diaog.
                FrameworkUnitTestAssertion.Assert(dynamciDataGrid.TotalRowCountWithWait(1, TimeSpan.FromSeconds(10.0)), $"Fail: Dynamic Data Grid on main form does not get data using sub-dialog. Data row count does not match. Expected: '1' and Actual: '{dynamciDataGrid.TotalRowCount()}'");
                // AssertColumnValues checks the FirstName column for the single value typed in the
                // dialog, passing 10 as its last argument.
                dynamciDataGrid.AssertColumnValues("FirstName", new string[] { "Beck" }, "Fail: Dynamic Data Grid does not get correct value from the sub-dialog.", 10);
                
                // The advanced grid's view must reach one data row within 10 seconds. The message
                // reads the actual count with GetDataRowsCount.
                FrameworkUnitTestAssertion.Assert(advancedDataGridGridView.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10.0)), $"Fail: Advanced Data Grid on main form does not get data using sub-dialog. Data row count does not match. Expected: '1' and Actual: '{advancedDataGridGridView.AdvancedGridView.GetDataRowsCount()}'");
                // The advanced grid's FirstName column must hold the same single value the dynamic
                // grid was checked for.
                advancedDataGridGridView.AdvancedGridView.AssertColumnValues("FirstName", 0, new string[] { "Beck" }, "Fail : Advanced Data Grid does not get correct value from the sub-dialog.", 10, true);
            });
        }
    }
}
