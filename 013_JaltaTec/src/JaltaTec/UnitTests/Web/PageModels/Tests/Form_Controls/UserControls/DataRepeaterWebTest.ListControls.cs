/*
 * An NUnit browser test drives a flow form whose data repeater holds list controls in two rows,
 * sets and checks values in each row, then follows two form changes. Row 0 and row 1 share
 * component ids and are told apart only by the row index passed to GetComponentByID. The combo box
 * in each row goes through the same sequence: open the list and check it, type text, select,
 * switch the selection, clear, and type again. After the first button click the same controls are
 * fetched again and their values are asserted. After the second click a row in a second repeater's
 * grid is selected, and a text box is expected to show that row's first name; each step depends on
 * the state left by the steps before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [FrameworkUnitTestCategory("Form Controls", "Form User Controls")]
    [TestFixture]
    public partial class DataRepeaterWebTest : BaseUnitTest
    {
        /// <summary>
        /// One scenario covers both repeater rows and the two forms that follow, and later steps
        /// depend on the state earlier ones leave. Steps cannot be reordered or split out without
        /// rebuilding that state.
        /// </summary>
        [Test]
        public void DataRepeaterWithListControlsTest()
        {
            // All page work happens inside the lambda handed to WebTestRunner.RunTest. Its
            // parameter goes straight to RunFlowPage, which builds the page model used for every
            // lookup below.
            WebTestRunner.RunTest(d =>
                                          {
                                              // The string selects the flow the page opens, and
                                              // the component ids used below resolve only on the
                                              // forms that flow shows.
                                              var testFormPage = new RunFlowPage(d, "81016b35-b6e6-11ea-aa34-408d5c973c5c");
                                              // Waits for the portal spinner before the first
                                              // lookup, so the repeater is queried only after that
                                              // wait.
                                              testFormPage.WaitForPortalSpinner();
                                              //Get user control by id
                                              var dataRepeater = testFormPage.GetComponentByID<DataRepeater>("c60f9a3f-288b-4ce8-960a-547b90abd2ef");


                                              //First Row
                                              //DropDown List
                                              var silverComboRow1 = dataRepeater.GetComponentByID<SilverCombo>("1c09d6a6-c0c4-47ce-a6ae-caeb83ed4129", 0);
                                              // The combo exposes IsLoaded as a property, while
                                              // the auto-complete box in the next check uses an
                                              // IsLoaded() method, so the two page models differ
                                              // here.
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.IsLoaded, "Unable to load silver combo within data repeater row 1.");
                                              // Auto Complete Box
                                              var autoCompleteBox2 = dataRepeater.GetComponentByID<SilverAutoCompleteBox>("0c147ec1-cb46-47e5-9ecd-7d93501d6db7", 0);
                                              // Fetched with row index 0, this auto-complete box
                                              // belongs to the first row despite the 2 in its
                                              // name. Its row-2 counterpart is autoCompleteBox1.
                                              FrameworkUnitTestAssertion.Assert(autoCompleteBox2.IsLoaded(), "Unable to load auto complete box within data repeater row 1.");

                                              //Open combobox 
                                              silverComboRow1.Click();
                                              // The list must be open right after the click. The
                                              // same argument 2 is passed on every IsListOpen
                                              // check in this test.
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.IsListOpen(2), "Fail: Combo box list does not open after click on the combobox arrow element.");
                                              // Before any text is typed, India must be absent
                                              // from the opened list. Together with the positive
                                              // check after typing, this shows that typing changes
                                              // what the list contains.
                                              FrameworkUnitTestAssertion.Assert(!silverComboRow1.IsInList(new string[] { "India" }), "Fail: Combo box list does not Show currect value.");

                                              //Close the combo box list by clicking on combobox
                                              silverComboRow1.Click();


                                              //Set value to combo box by click on field 
                                              silverComboRow1.Text = "India";
                                              // No click comes between the Text assignment and
                                              // this check, so assigning the text is expected to
                                              // leave the list open.
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.IsListOpen(2), "Fail: Combo box list does not open after click on the combobox arrow element.");
                                              // After India is typed, the same lookup must now
                                              // find it; this is the counterpart of the negated
                                              // check above.
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.IsInList(new string[] { "India" }), "Fail: Combo box list does not Show currect value.");

                                              // Select value from the combobox and assert 
                                              silverComboRow1.SelectItem("India");
                                              // SelectedItem() is called again inside the message.
                                              // The interpolated string is built before Assert
                                              // runs, so that second call happens whether or not
                                              // the check passes.
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.SelectedItem() == "India", $"Selected item should be 'India' but getting: '{silverComboRow1.SelectedItem()}'");
                                              // Text must also read India, so the selection shows
                                              // both in the selected item and in the input text.
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.Text == "India", $"Selected item should be 'India' but getting: '{silverComboRow1.Text}'");

                                              // Switches the selection to Lisa without asserting
                                              // it; the next open-list check sees the effect.
                                              silverComboRow1.SelectItem("Lisa");

                                              silverComboRow1.Click();
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.IsListOpen(2), "Fail: Combo box list does not open after click on the combobox arrow element.");
                                              // With Lisa selected, Kane must be absent from the
                                              // opened list; this is the starting point for the
                                              // Kane sequence below.
                                              FrameworkUnitTestAssertion.Assert(!silverComboRow1.IsInList(new string[] { "Kane" }), "Fail: Combo box list does not Show currect value.");

                                              // close list again by clicking on combobox
                                              silverComboRow1.Click();
                                              // Clears the combo once the list is closed, so the
                                              // Text assignment below starts from an empty field
                                              // rather than from Lisa.
                                              silverComboRow1.ClearDropDownValue();

                                              //Set value to combo box by click on field 
                                              silverComboRow1.Text = "Kane";
                                              // Typing Kane into the cleared field must open the
                                              // list, just as typing India did.
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.IsListOpen(2), "Fail: Combo box list does not open after click on the combobox arrow element.");
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.IsInList(new string[] { "Kane" }), "Fail: Combo box list does not Show currect value.");

                                              // Select new combo box value 
                                              silverComboRow1.SelectItem("Kane");

                                              // Kane is selected and then at once replaced by
                                              // Lisa, so the next list check runs with Lisa as the
                                              // current value again.
                                              silverComboRow1.SelectItem("Lisa");

                                              silverComboRow1.Click();
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.IsListOpen(2), "Fail: Combo box list does not open after click on the combobox arrow element.");
                                              // The earlier Lisa check required Kane to be absent.
                                              // This one requires Kane to be present after Kane
                                              // has been selected once, and the pair of checks
                                              // tests that difference.
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.IsInList(new string[] { "Kane" }), "Fail: Combo box list does not Show currect value.");

                                              // close list again by clicking on combobox
                                              silverComboRow1.Click();

                                              //Selecting item input controls within 1st row
                                              var checkBoxList = dataRepeater.GetComponentByID<SilverCheckBoxList>("b6afb063-0a5e-40f5-8373-32372f293037", 0);
                                              // Row index 0 ties each of these controls to the
                                              // first row; the same ids come back later with index
                                              // 1 for the second row.
                                              var radioButton = dataRepeater.GetComponentByID<SilverRadioButtonList>("efafe5ba-0d9f-4217-a7a9-4e5b68d79215", 0);
                                              var multiSelectDropdown = dataRepeater.GetComponentByID<SilverMultiSelectDropdown>("2ded651e-4226-4110-a867-96368e799ed1", 0);
                                              // Checkbox selection is set by assigning an array
                                              // and the radio list by assigning a string, while
                                              // the multi-select and the auto-complete use method
                                              // calls. These row-1 inputs are read again after the
                                              // button click.
                                              checkBoxList.Selected = new string[] { "Car" };
                                              radioButton.SelectedItem = "Decisions";
                                              multiSelectDropdown.SelectItems(new string[] { "Decisions", "Car" });
                                              // Reuses the auto-complete box fetched at the start
                                              // of the row, now that the combo work is done,
                                              // rather than fetching it again.
                                              autoCompleteBox2.SearchAndSelect("Car", "");


                                              //Second Row
                                              //Get user control by id
                                              var checkBoxListRowTwo = dataRepeater.GetComponentByID<SilverCheckBoxList>("b6afb063-0a5e-40f5-8373-32372f293037", 1);
                                              // Each row-2 control reuses its row-1 id with index
                                              // 1.
                                              var radioButtonRowTwo = dataRepeater.GetComponentByID<SilverRadioButtonList>("efafe5ba-0d9f-4217-a7a9-4e5b68d79215", 1);
                                              var multiSelectDropdownRowTwo = dataRepeater.GetComponentByID<SilverMultiSelectDropdown>("2ded651e-4226-4110-a867-96368e799ed1", 1);
                                              var autoCompleteBox1 = dataRepeater.GetComponentByID<SilverAutoCompleteBox>("0c147ec1-cb46-47e5-9ecd-7d93501d6db7", 1);
                                              // Only the row-2 auto-complete box gets a load
                                              // check; the other row-2 controls are used straight
                                              // away.
                                              FrameworkUnitTestAssertion.Assert(autoCompleteBox1.IsLoaded(), "Unable to load auto complete box within data repeater row 2.");
                                              checkBoxListRowTwo.Selected = new string[] { "Car" };
                                              radioButtonRowTwo.SelectedItem = "Decisions";
                                              // Row 2 sets its auto-complete to Decisions rather
                                              // than the Car used in row 1, so the later row-2
                                              // check expects Decisions.
                                              autoCompleteBox1.SearchAndSelect("Decisions", "");
                                              // The multi-select is set after the auto-complete
                                              // here, the reverse of the row-1 order.
                                              multiSelectDropdownRowTwo.SelectItems(new string[] { "Decisions", "Car" });

                                              //Second Row Combobox work
                                              //Get user control by id
                                              var silverComboRow2Repeat = dataRepeater.GetComponentByID<SilverCombo>("1c09d6a6-c0c4-47ce-a6ae-caeb83ed4129", 1);

                                              //Open combobox 
                                              silverComboRow2Repeat.Click();
                                              // From here the row-2 combo repeats the row-1
                                              // sequence step for step with index 1, so both rows
                                              // are held to the same behaviour.
                                              FrameworkUnitTestAssertion.Assert(silverComboRow2Repeat.IsListOpen(2), "Fail: Combo box list does not open after click on the combobox arrow element.");
                                              // As in row 1, India must be absent before anything
                                              // is typed.
                                              FrameworkUnitTestAssertion.Assert(!silverComboRow2Repeat.IsInList(new string[] { "India" }), "Fail: Combo box list does not Show currect value.");

                                              //Close the combo box list by clicking on combobox
                                              silverComboRow2Repeat.Click();


                                              //Set value to combo box by click on field 
                                              silverComboRow2Repeat.Text = "India";
                                              FrameworkUnitTestAssertion.Assert(silverComboRow2Repeat.IsListOpen(2), "Fail: Combo box list does not open after click on the combobox arrow element.");
                                              // Typing India must bring it into the list.
                                              FrameworkUnitTestAssertion.Assert(silverComboRow2Repeat.IsInList(new string[] { "India" }), "Fail: Combo box list does not Show currect value.");

                                              // Select value from the combobox and assert 
                                              silverComboRow2Repeat.SelectItem("India");
                                              FrameworkUnitTestAssertion.Assert(silverComboRow2Repeat.SelectedItem() == "India", $"Selected item should be 'India' but getting: '{silverComboRow2Repeat.SelectedItem()}'");
                                              FrameworkUnitTestAssertion.Assert(silverComboRow2Repeat.Text == "India", $"Selected item should be 'India' but getting: '{silverComboRow2Repeat.Text}'");

                                              // Lisa replaces India, mirroring row 1.
                                              silverComboRow2Repeat.SelectItem("Lisa");

                                              silverComboRow2Repeat.Click();
                                              FrameworkUnitTestAssertion.Assert(silverComboRow2Repeat.IsListOpen(2), "Fail: Combo box list does not open after click on the combobox arrow element.");
                                              // Kane must be absent here, matching the row-1 check
                                              // made before Kane had been chosen.
                                              FrameworkUnitTestAssertion.Assert(!silverComboRow2Repeat.IsInList(new string[] { "Kane" }), "Fail: Combo box list does not Show currect value.");

                                              // close list again by clicking on combobox
                                              silverComboRow2Repeat.Click();
                                              // The combo is cleared before Kane is typed, so the
                                              // field starts empty.
                                              silverComboRow2Repeat.ClearDropDownValue();

                                              //Set value to combo box by click on field 
                                              silverComboRow2Repeat.Text = "Kane";
                                              FrameworkUnitTestAssertion.Assert(silverComboRow2Repeat.IsListOpen(2), "Fail: Combo box list does not open after click on the combobox arrow element.");
                                              FrameworkUnitTestAssertion.Assert(silverComboRow2Repeat.IsInList(new string[] { "Kane" }), "Fail: Combo box list does not Show currect value.");

                                              // Select new combo box value 
                                              silverComboRow2Repeat.SelectItem("Kane");

                                              // Kane and then Lisa, as in row 1, which sets up the
                                              // presence check below.
                                              silverComboRow2Repeat.SelectItem("Lisa");

                                              silverComboRow2Repeat.Click();
                                              FrameworkUnitTestAssertion.Assert(silverComboRow2Repeat.IsListOpen(2), "Fail: Combo box list does not open after click on the combobox arrow element.");
                                              // Kane must be in the list once it has been chosen.
                                              // Unlike row 1, the list is not closed afterwards,
                                              // and the button is clicked next.
                                              FrameworkUnitTestAssertion.Assert(silverComboRow2Repeat.IsInList(new string[] { "Kane" }), "Fail: Combo box list does not Show currect value.");

                                              

                                              //Click on set value button for forwarding the new form (FirstFormNewOpenState)
                                              var setValuesButton = testFormPage.GetComponentByID<SilverButton>("6117b87d-8881-49f5-b52d-4cf7390c328f");
                                              // The click moves the flow on to the next form. The
                                              // same button id is looked up again later for the
                                              // second form change.
                                              setValuesButton.Click();
                                              //Switch the browser on new form 
                                              testFormPage.WaitForPortalSpinner();
                                              // After this first form change the test waits for
                                              // the spinner and also until it is gone. After the
                                              // second click only WaitForPortalSpinner is called.
                                              testFormPage.WaitUntilSpinnerGone();

                                              //Confirm Selected values match on the next form - Row 1
                                              checkBoxList = dataRepeater.GetComponentByID<SilverCheckBoxList>("b6afb063-0a5e-40f5-8373-32372f293037", 0);
                                              // Every control is fetched again from dataRepeater
                                              // after the form change instead of reusing the
                                              // objects from before the click, so the checks read
                                              // the controls of the form now shown.
                                              radioButton = dataRepeater.GetComponentByID<SilverRadioButtonList>("efafe5ba-0d9f-4217-a7a9-4e5b68d79215", 0);
                                              multiSelectDropdown = dataRepeater.GetComponentByID<SilverMultiSelectDropdown>("2ded651e-4226-4110-a867-96368e799ed1", 0);
                                              silverComboRow1 = dataRepeater.GetComponentByID<SilverCombo>("1c09d6a6-c0c4-47ce-a6ae-caeb83ed4129", 0);
                                              autoCompleteBox2 = dataRepeater.GetComponentByID<SilverAutoCompleteBox>("0c147ec1-cb46-47e5-9ecd-7d93501d6db7", 0);
                                              // On the next form, row 1 must have Car and
                                              // Decisions checked; HasSelectedCheckBoxes receives
                                              // the full expected set.
                                              FrameworkUnitTestAssertion.Assert(checkBoxList.HasSelectedCheckBoxes(new string[] { "Car", "Decisions" }), "Fail: Selected checkboxlist value does not match on next form");
                                              FrameworkUnitTestAssertion.Assert(radioButton.SelectedItem == "Decisions", "Fail: Selected radiobuttonlist value does not match on next form");
                                              FrameworkUnitTestAssertion.Assert(multiSelectDropdown.IsItemsSelected(new string[] { "Decisions", "Car" }), "Fail: Selected multiselectdropdown value does not match on next form");
                                              // On the next form, the row-1 combo must report
                                              // Decisions through SelectedItem().
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.SelectedItem() == "Decisions", "Fail: Selected dropdown value does not match on next form");
                                              silverComboRow1.Click();
                                              // The message is built by string concatenation,
                                              // which reads autoCompleteBox2.Text before Assert is
                                              // called, whatever the outcome.
                                              FrameworkUnitTestAssertion.Assert(autoCompleteBox2.HasSelected("Car"), "Fail: Selected AutoCompleteBox value on row 1 does not match on the next form .Expected:'Car' Getting:" + autoCompleteBox2.Text);


                                              //Confirm Selected values match on the next form - Row 2
                                              checkBoxList = dataRepeater.GetComponentByID<SilverCheckBoxList>("b6afb063-0a5e-40f5-8373-32372f293037", 1);
                                              // Row 2 repeats the row-1 checks with index 1. The
                                              // silverComboRow1 variable is reused to hold the
                                              // row-2 combo.
                                              radioButton = dataRepeater.GetComponentByID<SilverRadioButtonList>("efafe5ba-0d9f-4217-a7a9-4e5b68d79215", 1);
                                              multiSelectDropdown = dataRepeater.GetComponentByID<SilverMultiSelectDropdown>("2ded651e-4226-4110-a867-96368e799ed1", 1);
                                              silverComboRow1 = dataRepeater.GetComponentByID<SilverCombo>("1c09d6a6-c0c4-47ce-a6ae-caeb83ed4129", 1);
                                              autoCompleteBox1 = dataRepeater.GetComponentByID<SilverAutoCompleteBox>("0c147ec1-cb46-47e5-9ecd-7d93501d6db7", 1);
                                              FrameworkUnitTestAssertion.Assert(checkBoxList.HasSelectedCheckBoxes(new string[] { "Car", "Decisions" }), "Fail: Selected checkboxlist value does not match on next form");
                                              FrameworkUnitTestAssertion.Assert(radioButton.SelectedItem == "Decisions", "Fail: Selected radiobuttonlist value does not match on next form");
                                              FrameworkUnitTestAssertion.Assert(multiSelectDropdown.IsItemsSelected(new string[] { "Decisions", "Car" }), "Fail: Selected multiselectdropdown value does not match on next form");
                                              FrameworkUnitTestAssertion.Assert(silverComboRow1.SelectedItem() == "Decisions", "Fail: Selected dropdown value does not match on next form");
                                              silverComboRow1.Click();
                                              // Row 2 expects Decisions here, the value entered
                                              // for its auto-complete box earlier.
                                              FrameworkUnitTestAssertion.Assert(autoCompleteBox1.HasSelected("Decisions"), "Fail: Selected AutoCompleteBox value on row 2 does not match on the next form .Expected:'Car' Getting:" + autoCompleteBox1.Text);

                                              //Click on set value second button for forwarding form with data repeater(SecondFormNewOpenState)
                                              var btn = testFormPage.GetComponentByID<SilverButton>("6117b87d-8881-49f5-b52d-4cf7390c328f");
                                              // The second click, on the button with the same id,
                                              // moves on to the form that holds a second data
                                              // repeater.
                                              btn.Click();
                                              //Switch the browser on new form 
                                              testFormPage.WaitForPortalSpinner();

                                              //load second data repeater
                                              var dataRepeater1= testFormPage.GetComponentByID<DataRepeater>("915c927c-c5a6-4cc2-9a06-c3aab9092afa");
                                              // A different repeater id picks out the repeater on
                                              // this form, and it must be loaded before its rows
                                              // are counted.
                                              FrameworkUnitTestAssertion.Assert(dataRepeater1.IsLoaded, "Fail: Data repeater is not loaded on form load");

                                              // Waits up to 5 seconds for exactly one row. The
                                              // message calls GetAllItems().Count() when the
                                              // string is built, before Assert runs.
                                              FrameworkUnitTestAssertion.Assert(dataRepeater1.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Row items count does not match. Expected: '1' but getting: '{dataRepeater1.GetAllItems().Count()}'");

                                              //Load data grid within data repeater by id
                                              var dataGridDynamic = dataRepeater1.GetComponentByID<SilverDynamicDataGrid>("83c96a01-268c-40d6-8449-17b57968557d", 0);
                                              // Single-select mode is set before SelectRow, so the
                                              // grid holds a single selected row.
                                              dataGridDynamic.SetDataGridMode(DataGridMode.SingleSelect);
                                              // Three grid rows are expected within 10 seconds
                                              // before a row is selected. TotalRowCount() in the
                                              // message is evaluated whether or not the check
                                              // passes.
                                              FrameworkUnitTestAssertion.Assert(dataGridDynamic.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)), $"Row count within the data grid does not match. Expected: '3' and Actual: '{dataGridDynamic.TotalRowCount()}'.");
                                              // The button below reads this selected row, and the
                                              // text box at the end is expected to show its first
                                              // name.
                                              dataGridDynamic.SelectRow(2);



                                              // This button id differs from the one used for the
                                              // two form changes.
                                              var set = testFormPage.GetComponentByID<SilverButton>("78d333c7-151e-46f3-8931-0a473d9f17f2");
                                              // The button's load check comes before the click
                                              // that fetches the selected grid row's values.
                                              FrameworkUnitTestAssertion.Assert(set.IsLoaded, "Fail: Button is not loaded on form load");
                                              //Click on set value button for fetching the selected data grid row values
                                              set.Click();
                                              //Wait till data is getting set on the input controls within the data grid.
                                              testFormPage.WaitForPortalSpinner();
                                              // The text box is looked up on the page itself, not
                                              // inside the repeater or the grid.
                                              var textBox = testFormPage.GetComponentByID<SilverTextBox>("b0fa781c-e733-47ca-9eea-8a02d029d5c2");
                                              FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBox is not loaded on form");
                                              // Bob is the first name expected from the row chosen
                                              // by SelectRow(2). The comparison goes through
                                              // AssertUntilTextMatch rather than a one-off read of
                                              // Text.
                                              textBox.AssertUntilTextMatch("Bob", "Fail: TextBox value does not match which display the data grid selected row first name value");
                                          });
        }
    }
}
