using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Globalization;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [TestFixture]
    public partial class UserControlListContainerTest:BaseUnitTest
    {
        /// <summary>
        /// Checks that each row of a repeated user-control list loads a control of its own data
        /// type, and that the row's label shows the same value as its input control.
        /// </summary>
        [Test]
        public void SimpleTypesTest()
        {
            // Every step runs inside a single browser session given by the runner; components
            // found here belong to this driver only.
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "327b1cca-c8b2-11e9-a3b0-902b34bb47a3");
                // Components are looked up only after the loading spinner is gone; earlier lookups
                // could find nothing or only part of the form.
                runFlowPage.WaitUntilSpinnerGone();

                //assert components  are loaded having required type
                var mtrUCListContainer = runFlowPage.GetComponentByID<UserControlListContainer>("5a6a7b68-33d8-423d-b9d5-88173b53492e");
                // The container has to be loaded before its rows are read, since every row control
                // is looked up through it.
                FrameworkUnitTestAssertion.Assert(mtrUCListContainer.IsLoaded, "Fail: MTR with date time type is not loaded on form load");

                //data Check box
                var booleanComboBox = mtrUCListContainer.GetComponentByID<SilverCheckBox>("05f7a5db-d515-46d4-b8c8-640c053b5081", rowIndex: 0);
                var booleanTypeValueLabel = mtrUCListContainer.GetComponentByID<SilverLabel>("a3822961-e6e1-4da0-9b67-9d2ce593f887", rowIndex: 0);
                //data date time picker
                var dateTimeTypeDateTimePicker = mtrUCListContainer.GetComponentByID<SilverDateTimePicker>("ec939d2f-0b4f-461a-b4bf-6467bb0170d2", rowIndex: 1);
                var dateTimeTypeValueLabel = mtrUCListContainer.GetComponentByID<SilverLabel>("28073dee-41e1-4b5f-92ba-324c973bf65d", rowIndex: 1);
                // data number box
                var ageTypeNumberBoxValue = mtrUCListContainer.GetComponentByID<SilverNumberBox>("6e20c1a3-e244-4841-a397-23793eb4969e", rowIndex: 2);
                var ageTypeValueLabel = mtrUCListContainer.GetComponentByID<SilverLabel>("04a22675-1541-4fe9-9091-635f1bdb5bb6", rowIndex: 2);
                //data text input
                var firstNameTypeTextBoxValue = mtrUCListContainer.GetComponentByID<SilverTextBox>("fe9ce06c-57e5-473b-82e5-64534f364067", rowIndex: 3);
                var firstNameTypeValueLabel = mtrUCListContainer.GetComponentByID<SilverLabel>("6f6e09ed-c8e6-408e-bca8-d17bae20cff8", rowIndex: 3);

                //assert components are loaded
                FrameworkUnitTestAssertion.Assert(booleanComboBox.IsLoaded, "Fail: Checkbox is not loaded on MTR first row");
                FrameworkUnitTestAssertion.Assert(booleanTypeValueLabel.IsLoaded, "Fail: Label is not loaded on MTR first row");
                FrameworkUnitTestAssertion.Assert(dateTimeTypeDateTimePicker.IsLoaded, "Fail: Datetime picker is not loaded on MTR second row");
                FrameworkUnitTestAssertion.Assert(dateTimeTypeValueLabel.IsLoaded, "Fail: Label is not loaded on MTR second row");
                FrameworkUnitTestAssertion.Assert(ageTypeNumberBoxValue.IsLoaded, "Fail: Numberbox is not loaded on MTR third row");
                FrameworkUnitTestAssertion.Assert(ageTypeValueLabel.IsLoaded, "Fail: Label is not loaded on MTR third row");
                FrameworkUnitTestAssertion.Assert(firstNameTypeTextBoxValue.IsLoaded, "Fail: Textbox is not loaded on MTR fourth row");
                FrameworkUnitTestAssertion.Assert(firstNameTypeValueLabel.IsLoaded, "Fail: Label is not loaded on MTR fourth row");

                //Datetime control and datetime on label value Check
                var expectedDateTime = new DateTime(2018, 03, 23).Date;
                FrameworkUnitTestAssertion.Assert(dateTimeTypeDateTimePicker.DateControl.HasDateTimeValue(expectedDateTime), $"Fail: DateTime value does not matched. Expected DateTime:'{expectedDateTime}' Getting:'{dateTimeTypeDateTimePicker.DateControl.Value}'");
                var dateTimeOnLabelText = dateTimeTypeValueLabel.Text;
                // The label text is parsed with en-US rules so a month/day order in the label
                // reads the same whatever culture the test machine runs under; a different culture
                // could swap day and month or fail to parse.
                var dateTimeActual = DateTime.Parse(dateTimeOnLabelText, new CultureInfo("en-US"));
                FrameworkUnitTestAssertion.Assert(DateTime.Equals(expectedDateTime, dateTimeActual), $"Fail: DateTime value does not matched on label. Expected DateTime:'{expectedDateTime}' Getting:'{dateTimeActual}'");

                //First name TextBoxValue And First name on label value Check  
                firstNameTypeTextBoxValue.AssertUntilTextMatch("Decisions", "Textbox value does not matched");
                firstNameTypeValueLabel.AssertUntilTextMatch("Decisions", "Name on label does not matched");

                //Age no box and age on label
                FrameworkUnitTestAssertion.Assert(ageTypeNumberBoxValue.IsIntValueMatched(12), "Number-box value does not matched");
                ageTypeValueLabel.AssertUntilTextMatch("12", "Age value on label does not matched");

                //Is married checkbox value and is married on label value
                FrameworkUnitTestAssertion.Assert(booleanComboBox.Value == true, $"Fail: Checkbox value does not matched, Expected: 'true' but Actual: {booleanComboBox.Value}");
                // The label is compared ignoring case, so "True" and "true" both pass.
                FrameworkUnitTestAssertion.Assert(booleanTypeValueLabel.Text.Equals("true", StringComparison.OrdinalIgnoreCase), "Fail: IsMarriedValueOnLabel does not matched. Expected: true and Actual: " + booleanTypeValueLabel.Text);
            });
        }

        /// <summary>
        /// Test to assert combo is displaying input values that are typed in it
        /// </summary>
        [Test]
        public void DropDownListInputSourceTypedTextInMTR()
        {
            // Checks that typing into a combo inside a repeated list searches and selects items,
            // and that each row keeps its own list.
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "bea72150-b559-11ea-aa33-408d5c973c5c");
                // This form waits for the portal spinner rather than the page spinner used in the
                // first test.
                runFlowPage.WaitForPortalSpinner();
                //assert components are loaded
                var mtrControl = runFlowPage.GetComponentByID<UserControlListContainer>("f424f14c-fe64-472d-9095-d701426ab7e2");
                FrameworkUnitTestAssertion.Assert(mtrControl.IsLoaded, "Fail: UserControlListContainer is not loaded on the form");

                /* Step 1: assert combo box on the 1st row for default selected item, list open close states and items in list
                02. search input 
                03. selecting from the list
                04. getting selected value and displaying value
                05. getting selected value and displaying value. clear button no effect here
                06. clear button to clear selected value
                07. get selected value and displaying value after clear */

                var comboBoxRow1 = mtrControl.GetComponentByID<SilverCombo>("993f1d91-82c5-49d9-a0fa-bac2cae75143", rowIndex: 0);
                FrameworkUnitTestAssertion.Assert(comboBoxRow1.IsLoaded, "Fail: SilverCombo as is not loaded on the 1st row");
                // The first click opens the list and a second click closes it; the list-open
                // assertions depend on this toggling.
                comboBoxRow1.Click();
                FrameworkUnitTestAssertion.Assert(comboBoxRow1.IsListOpen(), $"Fail: Combo box list does not open after click on the combobox arrow element.");

                // Before any text is typed, the open list must not contain "India"; it only
                // appears once typed text is searched, so this negative check proves the search is
                // what adds the item.
                FrameworkUnitTestAssertion.Assert(!comboBoxRow1.IsInList("India"), $"Fail: Combo box list does not Show correct value.");
                // The list is closed here so that the typed text in the next step drives the
                // search from a closed state, as a user would type.
                comboBoxRow1.Click();//close
                // Setting Text is expected to open the list by itself; the next assertion relies
                // on typing alone opening it, with no extra click.
                comboBoxRow1.Text = "India";
                FrameworkUnitTestAssertion.Assert(comboBoxRow1.IsListOpen(), $"Fail: Combo box list does not open after click on the combobox arrow element.");
                FrameworkUnitTestAssertion.Assert(comboBoxRow1.IsInList("India"), $"Fail: Combo box list does not Show correct value.");
                comboBoxRow1.SelectItem("India");
                FrameworkUnitTestAssertion.Assert(comboBoxRow1.SelectedItem() == "India", $"Selected item should be 'India' but getting: '{comboBoxRow1.SelectedItem()}'");
                FrameworkUnitTestAssertion.Assert(comboBoxRow1.Text == "India", $"Selected item should be 'India' but getting: '{comboBoxRow1.Text}'");

                // Selecting the default item "Lisa" is expected to leave the displayed text
                // unchanged, and the clear button is expected not to touch the text input at this
                // point.
                comboBoxRow1.SelectItem("Lisa"); // default selected item, no effect//clear button has no effect text input
                comboBoxRow1.Click();

                FrameworkUnitTestAssertion.Assert(comboBoxRow1.IsListOpen(), $"Fail: Combo box list does not open after click on the combobox arrow element.");
                // After the "India" search and reselecting "Lisa", "Kane" must not yet be listed;
                // it should only show once it is typed after clearing.
                FrameworkUnitTestAssertion.Assert(!comboBoxRow1.IsInList("Kane"), $"Fail: Combo box list does not Show correct value.");
                comboBoxRow1.Click(); //close
                // The text input has to be cleared first; typing "Kane" onto the remaining text
                // would search for a combined string and not find "Kane".
                comboBoxRow1.ClearDropDownValue(); //clears text input value
                comboBoxRow1.Text = "Kane";
                FrameworkUnitTestAssertion.Assert(comboBoxRow1.IsListOpen(), $"Fail: Combo box list does not open after click on the combobox arrow element.");
                FrameworkUnitTestAssertion.Assert(comboBoxRow1.IsInList("Kane"), $"Fail: Combo box list does not Show correct value.");
                comboBoxRow1.SelectItem("Kane");

                comboBoxRow1.SelectItem("Lisa"); // default selected item, no effect//clear button has no effect text input
                comboBoxRow1.Click();
                FrameworkUnitTestAssertion.Assert(comboBoxRow1.IsListOpen(), $"Fail: Combo box list does not open after click on the combobox arrow element.");
                // Unlike the earlier negative check, "Kane" is expected to stay in the list once
                // it has been searched and selected, even after reselecting "Lisa".
                FrameworkUnitTestAssertion.Assert(comboBoxRow1.IsInList("Kane"), $"Fail: Combo box list does not Show correct value.");
                // This clears both the typed text and the selected value, so the first row is left
                // empty before the second row is exercised.
                comboBoxRow1.ClearDropDownValue(); //clears text input value & selected value

                /* Step 2: assert combo box on the 2nd row for default selected item, list open close states and items in list
                * 02. search input 
                * 03. selecting from the list
                * 04. getting selected value and displaying value
                * 05. getting selected value and displaying value. clear button no effect here
                */
                var comboBoxRow2 = mtrControl.GetComponentByID<SilverCombo>("993f1d91-82c5-49d9-a0fa-bac2cae75143", rowIndex: 1);

                //assert 2nd row combo
                FrameworkUnitTestAssertion.Assert(comboBoxRow2.IsLoaded, "Fail: SilverCombo as is not loaded on the 2nd row");
                comboBoxRow2.Click();
                FrameworkUnitTestAssertion.Assert(comboBoxRow2.IsListOpen(), $"Fail: Combo box list does not open after click on the combobox arrow element.");
                // The second row has its own list state, so "India" must be absent here even
                // though it was searched on the first row.
                FrameworkUnitTestAssertion.Assert(!comboBoxRow2.IsInList("India"), $"Fail: Combo box list does not Show correct value.");
                //close
                comboBoxRow2.Click();
                comboBoxRow2.Text = "India";
                FrameworkUnitTestAssertion.Assert(comboBoxRow2.IsListOpen(), $"Fail: Combo box list does not open after click on the combobox arrow element.");
                FrameworkUnitTestAssertion.Assert(comboBoxRow2.IsInList("India"), $"Fail: Combo box list does not Show correct value.");
                comboBoxRow2.SelectItem("India");
                FrameworkUnitTestAssertion.Assert(comboBoxRow2.SelectedItem() == "India", $"Selected item should be 'India' but getting: '{comboBoxRow2.SelectedItem()}'");
                FrameworkUnitTestAssertion.Assert(comboBoxRow2.Text == "India", $"Selected item should be 'India' but getting: '{comboBoxRow2.Text}'");

                comboBoxRow2.SelectItem("Lisa"); // default selected item, no effect//clear button has no effect text input
                comboBoxRow2.Click();

                //assert combo for displaying correct items in the list
                FrameworkUnitTestAssertion.Assert(comboBoxRow2.IsListOpen(), $"Fail: Combo box list does not open after click on the combobox arrow element.");
                FrameworkUnitTestAssertion.Assert(!comboBoxRow2.IsInList("Kane"), $"Fail: Combo box list does not Show correct value.");
                //close
                comboBoxRow2.Click();
                comboBoxRow2.ClearDropDownValue(); //clears text input value
                comboBoxRow2.Text = "Kane";

                //assert for search functionality in combo box
                FrameworkUnitTestAssertion.Assert(comboBoxRow2.IsListOpen(), $"Fail: Combo box list does not open after click on the combobox arrow element.");
                FrameworkUnitTestAssertion.Assert(comboBoxRow2.IsInList("Kane"), $"Fail: Combo box list does not Show correct value.");
                comboBoxRow2.SelectItem("Kane");

                comboBoxRow2.SelectItem("Lisa"); // default selected item, no effect
                //clear button has no effect text input
                comboBoxRow2.Click();
                FrameworkUnitTestAssertion.Assert(comboBoxRow2.IsListOpen(), $"Fail: Combo box list does not open after click on the combobox arrow element.");
                // "Kane" is expected to stay listed after being searched and selected, as on the
                // first row.
                FrameworkUnitTestAssertion.Assert(comboBoxRow2.IsInList("Kane"), $"Fail: Combo box list does not Show correct value.");
            });
        }

        /// <summary>
        /// Test to assert js based data control within mixed type usercontrol list repeater is rendering a value, updating via visibility rule and validation displaying
        /// </summary>
        [Test]
        public void JSControlWithinUserControlTest()
        {
            // Checks that a JS-based data control inside a repeated user control shows its value,
            // follows data changes, and reacts to visibility and validation rules.
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "dc049884-6fc3-11eb-9d0c-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                var mtrUCListContainer = runFlowPage.GetComponentByID<UserControlListContainer>("9b622c1a-2231-4c61-bfc5-6cd07a9c9116");
                // The form may render rows after the spinner is gone, so the row count is polled
                // for up to 10 seconds; exactly one row is expected.
                FrameworkUnitTestAssertion.Assert(mtrUCListContainer.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: User control list container row count does not match on startup. Expected: '1' and Actual: '{mtrUCListContainer.GetUserControlItemsCount()}'.");

                var firstNameControlWithinUC = mtrUCListContainer.GetComponentByID<JSBasedFormDataComponent>("cde283de-c651-4daf-8ddb-23867e0bbd7b", rowIndex: 0);
                FrameworkUnitTestAssertion.Assert(firstNameControlWithinUC.IsLoaded, "JS data control displaying FirstName does not loaded within mixed type repeater");

                var lastNameTextControlWithinUC = mtrUCListContainer.GetComponentByID<SilverTextBox>("2501c3c6-88e8-4e55-b246-ec753070a9ef", rowIndex: 0);
                FrameworkUnitTestAssertion.Assert(lastNameTextControlWithinUC.IsLoaded, "TextBox displaying LastName does not loaded within mixed type repeater");

                firstNameControlWithinUC.AssertUntilTextMatch("Anika", "JS data control value does not matched when present inside mixed type repeater");
                lastNameTextControlWithinUC.AssertUntilTextMatch("Rowe", "TextBox value does not matched when present inside mixed type repeater");

                //updating control's value [The control is updated from a button's click event whose on form level and then update text box's control]
                lastNameTextControlWithinUC.Text = "Hello";
                firstNameControlWithinUC.AssertUntilTextMatch("Hello", "JS data control value does not matched when updating it via data flow");
                // With "Hello" the rule evaluates false, so the JS control must become disabled
                // and show the "Last Name should be admin" validation, each waited for rather than
                // checked once.
                FrameworkUnitTestAssertion.Assert(firstNameControlWithinUC.IsDisabledWithWait(), "JS data control does not get disable via visibility rule when rule was trigger via text box value change event and evaluates false.");
                FrameworkUnitTestAssertion.Assert(firstNameControlWithinUC.HasValidationWithMessage("Last Name should be admin", TimeSpan.FromSeconds(10)),
                    "Validation is not shown on JS data control when rule was trigger via text box value change event and evaluates false.");
                // "admin" makes the rule evaluate true, which must enable the control again and
                // remove every validation message.
                lastNameTextControlWithinUC.Text = "admin";
                FrameworkUnitTestAssertion.Assert(firstNameControlWithinUC.IsEnabledWithWait(), "JS data control does not get enable via visibility rule when rule was trigger via text box value change event and evaluates true.");
                FrameworkUnitTestAssertion.Assert(firstNameControlWithinUC.WaitUntilAllValidationsGone(),
                    "Validation is shown on JS data control when rule was trigger via text box value change event and evaluates true.");
            });
        }
    }
}
