/*
 * Drives a browser through running flows to check how user-defined controls behave inside forms:
 * loading, tab order, read-only input, required and rule-based validation, visibility and enable
 * rules, data flows fired at startup, on an interval, by event buttons and by hot keys, sub-dialog
 * round trips, nesting and list controls. Each test hands a lambda to WebTestRunner.RunTest, opens
 * a RunFlowPage by flow id, and resolves controls by id either on the page or through a
 * UserDefined parent. It then asserts they loaded, types and clicks, and waits for rules and flows
 * to react. Within a test the steps must keep their order, because each step leaves the form in
 * the state the next assertion expects.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
	/// <summary>
	/// NUnit fixture with one test method per flow scenario. Each method opens its own flow inside
	/// its own RunTest lambda. No field is shared between the methods apart from the culture
	/// constant, so nothing one test sets up in the browser is reused by another through this
	/// class.
	/// </summary>
	[TestFixture]
	[FrameworkUnitTestCategory("Form Controls", "Form User Controls")]
	public class UserDefinedWebTest : BaseUnitTest
    {
        /// <summary>
        /// Culture name used to turn DateTime values into the strings typed into date-time pickers
        /// and expected on labels in DataFlowTest. This keeps that text independent of the
        /// machine's culture. For example, new DateTime(2019, 11, 24).ToString(new
        /// CultureInfo("en-US")) gives "11/24/2019 12:00:00 AM", the general date and long time
        /// pattern of that culture.
        /// </summary>
        private const string Default_Culture = "en-US";

        /// <summary>
        /// Walks one flow through two forms. On the first form it checks that three user controls
        /// and their inner controls load, and that tab order crosses from a drop-down inside a user
        /// control to a form button and back into the user control. It also checks that a read-only
        /// input source makes a user control read-only, that required and visibility/enable rules
        /// inside a user control react to typed text, and that drop-downs fed from a data name or
        /// from a flow get their items. It then submits and checks the picked values on the next
        /// form.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest supplies the driver to the lambda. Every page lookup, interaction and
            // assertion of this test happens inside that lambda.
            WebTestRunner.RunTest(driver =>
            {
                // The page model is built from the driver and a flow id. The same object is still
                // used after the submit to reach the labels and boxes of the next form, so it is
                // not tied to the controls of the first form.
                RunFlowPage userDefinedTestPage = new RunFlowPage(driver, "0ec09acb-aab2-11e7-9bec-1c1b0ddcbb29");

                // Controls placed inside a user-defined control are resolved through the
                // UserDefined object, so the id is looked up within that control. Controls placed
                // directly on the form, like the button further down, are resolved through the
                // page instead.
                UserDefined userDefinedControl = userDefinedTestPage.GetComponentByID<UserDefined>("0644e2c4-14d7-444d-9fd2-7361bffd6600"); //UserDefinedTestForm01 - user-defined control

                // The user control's load is checked before its children are used; every inner
                // lookup below goes through it.
                FrameworkUnitTestAssertion.Assert(userDefinedControl.IsLoaded,
                    "Fail: User Defined control is not loaded on form load");

                // Need to check as they are the part of user defined with visibility and validation rules
                // Test - Visibility and Validation and sending data back to flow with data name
                // Same as data flow test case

                // Based on data name
                SilverTextBox firstNameTextBoxOnUserDefinedControl = userDefinedControl.GetComponentByID<SilverTextBox>("d12222c7-2e79-4049-816e-422a226a9377");
                // The DataName values are assigned right after each lookup and before any
                // interaction, so every later call on these page-model objects runs with them
                // already set.
                firstNameTextBoxOnUserDefinedControl.DataName = "PersonFirstName";

                // Based on flow label
                SilverTextBox lastNameTextBoxOnUserDefinedControl = userDefinedControl.GetComponentByID<SilverTextBox>("75b7c6a8-ecd5-4e67-8760-6ea4bd37dc39");
                // The last-name box is the target of the visibility and enable rules driven by the
                // first-name text further down. It also gets a required-validation check after the
                // first button click.
                lastNameTextBoxOnUserDefinedControl.DataName = "PersonLastName";

                // Based on data name
                SilverCombo dropDownListWithStaticValueAsDataName = userDefinedControl.GetComponentByID<SilverCombo>("f0a580e4-5355-43e8-85c1-5eedccf12c8f");
                dropDownListWithStaticValueAsDataName.DataName = "selected ";

                // The gender drop-down is used three ways: it starts the tab-order trace, it
                // carries a required rule, and its selection is later expected on a label of the
                // next form.
                FrameworkUnitTestAssertion.Assert(dropDownListWithStaticValueAsDataName.IsLoaded,
                    "Fail: Drop-Down control inside user defined is not loaded on form load");

                // This button sits on the form itself, outside every user control. It is clicked
                // twice: first with the fields empty, and then to submit once they are filled. It
                // is also the step between the user control's drop-down and its first-name box in
                // the tab sequence.
                SilverButton buttonOnRunFlowTestForm = userDefinedTestPage.GetComponentByID<SilverButton>("fe6a7aae-0575-4d76-93ab-2cfd80e698d3"); //Button with name button1

                // User control with flow input as read-only
                UserDefined readOnlyUserDefinedControl = userDefinedTestPage.GetComponentByID<UserDefined>("209ca561-2195-4c44-b220-3354d150e3cc"); //UserDefinedTestForm01 - user-defined control with read only input source

                // SilverTextBox on readOnlyUserDefinedControl to confirm the textbox label
                SilverTextBox firstNameTextBoxInsideReadOnlyUserControl = readOnlyUserDefinedControl.GetComponentByID<SilverTextBox>("9edd6dd6-044c-41cc-89d2-309f13da584a");

                // Only the loaded state of this inner box is asserted. The read-only state is
                // asserted on its parent user control after the first button click.
                FrameworkUnitTestAssertion.Assert(firstNameTextBoxInsideReadOnlyUserControl.IsLoaded,
                    "Fail: SilverTextBox as 'firstNameTextBoxInsideReadOnlyUserControl' is not loaded on form load");

                // User control witch contains dropDownListWithFlowInputSourceAsDataName not dataflow label
                UserDefined userDefinedWithListControls = userDefinedTestPage.GetComponentByID<UserDefined>("cf519c56-b38c-4e7f-a4f5-818b2f5d2a70"); //UserDefinedTestForm01 - userDefinedWithListControls

                // This user control holds the three list controls whose items come from a data
                // name or from a flow. Its load is asserted before each of them is looked up.
                FrameworkUnitTestAssertion.Assert(userDefinedWithListControls.IsLoaded,
                    "Fail: User Defined control as 'userDefinedWithListControls' is not loaded on form load");

                // For flow source based on data name
                SilverCombo dropDownListWithFlowInputSourceAsDataName = userDefinedWithListControls.GetComponentByID<SilverCombo>("78d9ba25-16e2-46c4-b563-71d7266daa22");//DropDown01

                // Items of this drop-down reach it through a data name. After a click it must list
                // exactly three items, and its selection is read back on the next form.
                FrameworkUnitTestAssertion.Assert(dropDownListWithFlowInputSourceAsDataName.IsLoaded,
                    "Fail: SilverCombo as 'dropDownListWithFlowInputSourceAsDataName' is not loaded on form load");

                // For flow source input of type flow
                SilverCombo dropDownListWithFlowInputSourceAsFlow = userDefinedWithListControls.GetComponentByID<SilverCombo>("f29ab8f6-3a00-45c3-991d-1b7825969faf");

                // Items of this drop-down come from a flow input. After a click it must list two
                // items.
                FrameworkUnitTestAssertion.Assert(dropDownListWithFlowInputSourceAsFlow.IsLoaded,
                    "Fail: SilverCombo as 'dropDownListWithFlowInputSourceAsFlow' is not loaded on form load");

                SilverMultiSelectDropdown multiSelectDropDownListWithFlowInputSourceAsFlow =
                    userDefinedWithListControls.GetComponentByID<SilverMultiSelectDropdown>(
                        "04b78d74-a84d-470b-bd82-61d67e83deea"); //MultiSelectDropDown Named mulitiSelectDropdownAddedInsideUserDefined

                // The multi-select drop-down is also fed from a flow. One of its items is selected
                // below and later read back from a radio button list on the next form.
                FrameworkUnitTestAssertion.Assert(multiSelectDropDownListWithFlowInputSourceAsFlow.IsLoaded,
                    "Fail: SilverMultiSelectDropdown as 'multiSelectDropDownListWithFlowInputSourceAsFlow' is not loaded on form load");

                // Tab-order trace: focus starts on the gender drop-down inside the user control. A
                // Tab moves it to the form button, a Tab from the button moves it to the
                // first-name box, and one more moves it to the last-name box. Each step waits up
                // to ten seconds for the focus to land, and each Tabout starts from the focus the
                // previous assertion confirmed. Reordering these steps breaks the chain.
                dropDownListWithStaticValueAsDataName.SetFocus();
                FrameworkUnitTestAssertion.Assert(dropDownListWithStaticValueAsDataName.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                    "Unable to set focus on the gender drop-down.");

                // Leaving the drop-down, which is the user control's last tab stop in this trace,
                // must hand focus to the button on the parent form rather than to another control
                // inside the user control.
                dropDownListWithStaticValueAsDataName.Tabout();
                FrameworkUnitTestAssertion.Assert(buttonOnRunFlowTestForm.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                    "Focus should be on the button control when clicked on the tab, where last focus was on the user control - gender drop downlist");

                buttonOnRunFlowTestForm.Tabout();

                // From the button, focus re-enters the user control at its first-name box, not at
                // the drop-down it left.
                FrameworkUnitTestAssertion.Assert(firstNameTextBoxOnUserDefinedControl.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                    "First Name text box on User control with tab index as '1' is expected to get focus when focusing out form button control which has tab index '3'.");

                firstNameTextBoxOnUserDefinedControl.Tabout();

                // The last tab step stays inside the user control, going from the first-name box
                // to the last-name box.
                FrameworkUnitTestAssertion.Assert(lastNameTextBoxOnUserDefinedControl.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                    "Last Name text box on User control with tab index as '2' is expected to get focus when focusing out form first name control which has tab index '1'.");

                //Assert for user defined with flow as read only input
                buttonOnRunFlowTestForm.Click();//ReadOnly input

                // These checks run after the first button click, while the first-name box,
                // last-name box and gender drop-down are still empty. The three
                // required-validation assertions that follow rely on that empty state.
                FrameworkUnitTestAssertion.Assert(readOnlyUserDefinedControl.IsReadOnly(), "User Defined control is not loaded as ReadOnly");

                //Required validation test on controls inside user defined control
                FrameworkUnitTestAssertion.Assert(firstNameTextBoxOnUserDefinedControl.HasRequiredValidation(), "no required validation on First Name Textbox.");

                // The last-name box must show its required message before any text is typed into
                // it.
                FrameworkUnitTestAssertion.Assert(lastNameTextBoxOnUserDefinedControl.HasRequiredValidation(), "no required validation on Last Name Textbox.");

                // The drop-down is still unselected here. It is given a value only after the text
                // rules have been exercised.
                FrameworkUnitTestAssertion.Assert(dropDownListWithStaticValueAsDataName.HasRequiredValidation(), "no required validation on gender ComboBox.");

                //Visibility and enable rules on textbox inside user defined form
                firstNameTextBoxOnUserDefinedControl.Text = "hide";

                // Rule trace on the last-name box: first-name text "hide" hides it, "show" shows
                // it, "disable" disables it and "enable" enables it again. Each state is polled
                // for up to four seconds. The order matters because each step starts from the
                // state the previous one left, and the trace ends with the box visible and enabled
                // so that text can be typed into it.
                FrameworkUnitTestAssertion.Assert(
                    lastNameTextBoxOnUserDefinedControl.IsHiddenWithWait(TimeSpan.FromSeconds(4)),
                    "LastName textbox should be hidden as fname Textbox contains hide");

                firstNameTextBoxOnUserDefinedControl.Text = "show";

                // The box is made visible again before the enable tests, so the disable and enable
                // checks run on a visible box.
                FrameworkUnitTestAssertion.Assert(
                    lastNameTextBoxOnUserDefinedControl.IsVisibleWithWait(TimeSpan.FromSeconds(4)),
                    "LastName textbox should be visible as fname Textbox contains show");

                firstNameTextBoxOnUserDefinedControl.Text = "disable";

                // Disabling is checked separately from hiding, so the rule must tell the two
                // keywords apart.
                FrameworkUnitTestAssertion.Assert(
                    lastNameTextBoxOnUserDefinedControl.IsDisabledWithWait(TimeSpan.FromSeconds(4)),
                    "LastName textbox should be disabled as fname Textbox contains disable");

                firstNameTextBoxOnUserDefinedControl.Text = "enable";

                // After this step the last-name box is visible and enabled, which the typing that
                // follows needs.
                FrameworkUnitTestAssertion.Assert(
                    lastNameTextBoxOnUserDefinedControl.IsEnabledWithWait(TimeSpan.FromSeconds(4)),
                    "LastName textbox should be enabled as fname Textbox contains enable");

                // These two values are the ones the next form's first-name and last-name labels
                // must show after the submit.
                firstNameTextBoxOnUserDefinedControl.Text = "Tiger";
                lastNameTextBoxOnUserDefinedControl.Text = "Shroff";

                // With both boxes now holding text, the required messages raised by the earlier
                // click must clear. Each box is polled by WaitUntilAllValidationsGone.
                FrameworkUnitTestAssertion.Assert(
                    firstNameTextBoxOnUserDefinedControl.WaitUntilAllValidationsGone(),
                    "Fail: Validation message from validation rule on textbox still appear even passing the valid value to rule.");
                FrameworkUnitTestAssertion.Assert(
                    lastNameTextBoxOnUserDefinedControl.WaitUntilAllValidationsGone(),
                    "Fail: Validation message from validation rule on textbox still appear even passing the valid value to rule.");

                // Selecting an item satisfies the drop-down's required rule. "Male" is what the
                // next form's selected-gender label must show.
                dropDownListWithStaticValueAsDataName.SelectItem("Male");

                // Inside user defined controls

                dropDownListWithFlowInputSourceAsDataName.Click();
                // The list must reach three items within ten seconds after the click. The
                // interpolated message is built before the call, so the count it reports is the
                // one read before the wait started.
                FrameworkUnitTestAssertion.Assert(
                    dropDownListWithFlowInputSourceAsDataName.TotalItemsInListWithWait(3, TimeSpan.FromSeconds(10)),
                    $"Fail: 'Drop-down list' which gets value from data name is empty. " +
                    $"Expected list count is '3', getting '{dropDownListWithFlowInputSourceAsDataName.TotalItemsInList}'");

                // Count and content are checked separately. The wait proves that three items
                // arrived, and this call proves they are the three expected values that came from
                // the data name.
                FrameworkUnitTestAssertion.Assert(
                    dropDownListWithFlowInputSourceAsDataName.IsInList("Yes", "No", "MayBe"),
                    $"Fail: 'Silver Combo' list does not have all the values in it when control uses flow input source as data name");

                // "Yes" becomes the expected text of the next form's text box that receives this
                // drop-down's value.
                dropDownListWithFlowInputSourceAsDataName.SelectItem("Yes");

                // Field input as type flow
                dropDownListWithFlowInputSourceAsFlow.Click();

                FrameworkUnitTestAssertion.Assert(
                    dropDownListWithFlowInputSourceAsFlow.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                    $"Fail: 'Drop-down list' which gets value from flow is empty. Expected list count is '2', getting '{dropDownListWithFlowInputSourceAsFlow.TotalItemsInList}'");

                // Both flow-supplied items must be listed before one is chosen.
                FrameworkUnitTestAssertion.Assert(
                    dropDownListWithFlowInputSourceAsFlow.IsInList("Cello", "Milton"),
                    "Fail: 'Silver Combo' list does not have all the values in it when control uses flow input source as flow");

                // The item picked here is expected in the next form's text box that receives this
                // drop-down's value.
                dropDownListWithFlowInputSourceAsFlow.SelectItem("Cello");

                multiSelectDropDownListWithFlowInputSourceAsFlow.Click();

                // The multi-select is opened by the click above before its list is inspected for
                // the three flow-supplied items.
                FrameworkUnitTestAssertion.Assert(
                    multiSelectDropDownListWithFlowInputSourceAsFlow.IsInList("Small", "Medium", "Large"),
                    "Fail: 'Small, Medium, Large' items does not visible in the list of multi select dropdown when it gets value from flow.");

                // Only "Medium" is chosen, so the radio button list on the next form must hold
                // that item.
                multiSelectDropDownListWithFlowInputSourceAsFlow.SelectItems("Medium");
           

                // This is the second click on the same button. With every required field filled
                // and the rules satisfied, it now submits. WaitForFormSubmit holds the test until
                // the next form is shown, before any of that form's controls are looked up.
                buttonOnRunFlowTestForm.Click();
                userDefinedTestPage.WaitForFormSubmit();

                // The next form's controls are looked up through the same page object used for the
                // first form.
                SilverLabel firstNameLabelOnNextForm = userDefinedTestPage.GetComponentByID<SilverLabel>("ae4267af-48e6-4c97-9cfe-b491785fbec9"); // label-62652

                // Each next-form control is checked for load before the text comparisons at the
                // end.
                FrameworkUnitTestAssertion.Assert(
                    firstNameLabelOnNextForm.IsLoaded,
                    "Fail: SilverLabel as 'fNameLabel' is not loaded on form load");

                SilverLabel lastNameLabelOnNextForm = userDefinedTestPage.GetComponentByID<SilverLabel>("1c5bd4e5-f275-4586-a655-28de27049063"); // label-62657

                FrameworkUnitTestAssertion.Assert(
                    lastNameLabelOnNextForm.IsLoaded,
                    "Fail: SilverLabel as 'lNameLabel' is not loaded on form load");

                // This label receives the gender picked in the user control. Its text is matched
                // at the end of the test.
                SilverLabel selectedValueFromDropDownListLabelOnNextForm = userDefinedTestPage.GetComponentByID<SilverLabel>("58324002-b37e-4d4c-9d7c-769aedc72f6d");

                FrameworkUnitTestAssertion.Assert(
                    selectedValueFromDropDownListLabelOnNextForm.IsLoaded,
                    "Fail: SilverLabel as 'selectedGender' is not loaded on form load");

                // For flow source based on data name
                SilverTextBox selectedDropDownValueWithFlowInputAsDataName = userDefinedTestPage.GetComponentByID<SilverTextBox>("9a58def6-b5d4-4d21-aca8-15552d12cb2d"); //Textbox02

                // This text box receives the value selected in the drop-down that was fed through
                // a data name.
                FrameworkUnitTestAssertion.Assert(
                    selectedDropDownValueWithFlowInputAsDataName.IsLoaded,
                    "Fail: SilverTextBox as 'selectedDropDownValueWithFlowInputAsDataName' is not loaded on form load");

                // For flow source input of type flow
                SilverTextBox selectedDropDownValueWithFlowInputAsFlow = userDefinedTestPage.GetComponentByID<SilverTextBox>("fc06bc57-24be-48ea-991c-e62c5b081e6a"); //textboxWhichDisplaysSelectedValueOfDropDown

                // This text box receives the value selected in the drop-down that was fed from a
                // flow.
                FrameworkUnitTestAssertion.Assert(
                    selectedDropDownValueWithFlowInputAsFlow.IsLoaded,
                    "Fail: SilverTextBox as 'selectedDropDownValueWithFlowInputAsFlow' is not loaded on form load");

                // Selected item
                SilverRadioButtonList selectedMultiSelectDropDownValueWithFlowInputAsFlow = userDefinedTestPage.GetComponentByID<SilverRadioButtonList>("523a1fae-09b3-46ba-a357-f15d417a49c3");

                // This radio button list receives the items chosen in the multi-select drop-down.
                FrameworkUnitTestAssertion.Assert(
                    selectedMultiSelectDropDownValueWithFlowInputAsFlow.IsLoaded,
                    "Fail: SilverRadioButtonList as 'selectedMultiSelectDropDownValueWithFlowInputAsFlow' is not loaded on form load");

                // A fourth user control on the next form is used only to reach the static image
                // inside it.
                UserDefined userDefinedWithStaticValue = userDefinedTestPage.GetComponentByID<UserDefined>("1c2b9ad6-73ed-4844-b926-5623b67372b3");

                // The image inside it is looked up after this load check.
                FrameworkUnitTestAssertion.Assert(
                    userDefinedWithStaticValue.IsLoaded,
                    "Fail: UserDefined as 'userDefinedWithStaticValue' is not loaded on form load");

                // Static image
                SilverImage staticImageControl = userDefinedWithStaticValue.GetComponentByID<SilverImage>("317c70c5-e287-43f5-9376-f4deacbc8488");
                
                // Accessibility to properties within canvas inside user defined controls
                firstNameLabelOnNextForm.AssertUntilTextMatch("Tiger", "Label text does not match");
                lastNameLabelOnNextForm.AssertUntilTextMatch("Shroff", "Label text does not match");
                // The three labels are polled by AssertUntilTextMatch. The two text boxes below
                // are compared once with ==, so they must already hold their values at this point.
                selectedValueFromDropDownListLabelOnNextForm.AssertUntilTextMatch("Male", "Label text does not match");
                // Expected "Yes", the item selected in the drop-down fed through a data name.
                FrameworkUnitTestAssertion.Assert(selectedDropDownValueWithFlowInputAsDataName.Text == "Yes",
                    "Fail: Mapping from the drop down list which gets value from the data name is not correct, " +
                    $"Expected:'Yes', Getting:{selectedDropDownValueWithFlowInputAsDataName.Text}.");
                // Expected the item selected in the drop-down fed from a flow.
                FrameworkUnitTestAssertion.Assert(selectedDropDownValueWithFlowInputAsFlow.Text == "Cello",
                    "Fail: Mapping from the drop down list which gets value from the flow is not correct, " +
                    $"Expected:'Cello', Getting:{selectedDropDownValueWithFlowInputAsFlow.Text}.");
                // HasItems checks the radio button list built from the multi-select's chosen
                // items. The message joins Items with commas to show what actually arrived.
                FrameworkUnitTestAssertion.Assert(selectedMultiSelectDropDownValueWithFlowInputAsFlow.HasItems("Medium"),
                    "Fail: Mapping from the mulit-select drop down list which gets value from the flow is not correct, " +
                    $"Expected: 'Medium', Getting:{string.Join(",", selectedMultiSelectDropDownValueWithFlowInputAsFlow.Items)}");
                // Only the load of the static image is checked.
                FrameworkUnitTestAssertion.Assert(staticImageControl.IsLoaded,
                    "Fail: Static image is not loaded on next form");

            }, null);
        }

        /// <summary>
        /// Checks validation inside user controls on one form, then submits and reads the values on
        /// the next form. One user control has a name box and an age box with their own rules,
        /// which show messages at startup and on change. Two other boxes have rules that depend on
        /// a checkbox and on a fixed value; they show both required and rule messages after the
        /// button is clicked. The form submits only after all of these clear.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            // All steps run inside the RunTest lambda with the supplied driver.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowTestPage = new RunFlowPage(driver, "9ae20d7b-422d-11e8-9c21-902b34b80ee3");

                // This user control holds the two rule-checked boxes and the checkbox that one of
                // those rules depends on.
                UserDefined userDefinedTestControl03 = runFlowTestPage.GetComponentByID<UserDefined>("6887cc8e-aad5-4292-ace0-70075c8310ef");
                FrameworkUnitTestAssertion.Assert(userDefinedTestControl03.IsLoaded, "User defined does not loaded on form");

                // The button lives on the form, outside the user controls. It is clicked once to
                // raise validation and once to submit.
                SilverButton button = runFlowTestPage.GetComponentByID<SilverButton>("90f64c61-0d3f-420c-a69c-99f9ba43535b");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "SilverButton does not loaded on form");

                SilverTextBox textboxWithValidation = userDefinedTestControl03.GetComponentByID<SilverTextBox>("316171fd-bab1-40cc-ac14-701ba141d205"); //Textbox01
                // Textbox01: its rule message depends on the checkbox in the same user control.
                // Its value is expected in the first-name box of the next form.
                textboxWithValidation.DataName = "textboxWithValidation";
                FrameworkUnitTestAssertion.Assert(textboxWithValidation.IsLoaded,
                "Fail: SilverTextBox as 'textboxWithValidation' is not loaded on form load");


                SilverTextBox textboxWithValidationInputFromFormInput = userDefinedTestControl03.GetComponentByID<SilverTextBox>("e9714d40-0362-497e-a05a-6e41b962cb61"); //Textbox09
                // Textbox09: its rule passes only for the text "admin", which is also what the
                // next form's last-name box must show.
                textboxWithValidationInputFromFormInput.DataName = "textboxWithValidationInputFromFormInput";

                FrameworkUnitTestAssertion.Assert(textboxWithValidationInputFromFormInput.IsLoaded,
                "Fail: SilverTextBox as 'textboxWithValidationInputFromFormInput' is not loaded on form load");


                //In user-defined controls
                SilverCheckBox checkboxToTriggerValidationRule = userDefinedTestControl03.GetComponentByID<SilverCheckBox>("67429cc5-7952-4432-a47b-bb0be3ae7116"); //Checkbox01

                // Setting this checkbox to true is what clears Textbox01's rule message. Until
                // then the message stays, even when the box has text.
                FrameworkUnitTestAssertion.Assert(checkboxToTriggerValidationRule.IsLoaded,
              "Fail: SilverCheckBox as 'checkboxToTriggerValidationRule' is not loaded on form load");


                //Data-flow testing
                UserDefined dataFlowTestUserDefinedControl01 = runFlowTestPage.GetComponentByID<UserDefined>("07e7ce92-baeb-44d0-a028-d3e49261be6c"); //UserDefinedWithVisibilityAndValidationRule01

                // Name and age boxes of a second user control. Its own rules want the name "admin"
                // and an age greater than 12.
                SilverTextBox nameTextBox = dataFlowTestUserDefinedControl01.GetComponentByID<SilverTextBox>("7762d968-1908-4db9-997d-fe4755550895"); //Textbox03

                SilverNumberBox ageNumberBox = dataFlowTestUserDefinedControl01.GetComponentByID<SilverNumberBox>("84387aff-d2a8-4652-918c-bbc64f607448"); //TextboxNumber04

                // The parent's load is asserted after its children are looked up. All three are
                // asserted before any interaction.
                FrameworkUnitTestAssertion.Assert(dataFlowTestUserDefinedControl01.IsLoaded,
                    "User defined does not loaded on form");

                FrameworkUnitTestAssertion.Assert(nameTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'name' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(ageNumberBox.IsLoaded,
                    "Fail: SilverNumberBox as 'age' is not loaded on form load");

                //Test - Visibility and Validation and sending data back to flow with data name
                //Same as data flow test case

                // Validation test
                FrameworkUnitTestAssertion.Assert(dataFlowTestUserDefinedControl01.HasValidationWithMessage("Age should be greater than 12"),
                    "Validation on user defined should be visible on startup");

                // The age rule fails at startup. Typing a name other than "admin" adds the name
                // rule's message.
                nameTextBox.Text = "john";
                FrameworkUnitTestAssertion.Assert(dataFlowTestUserDefinedControl01.HasValidationWithMessage("Name should be admin"),
                    "Validation on user defined should be visible on user defined value change");

                // Worked count: the age rule (age not greater than 12) and the name rule (name not
                // "admin") both fail, so GetAllFatalValidations must yield 2. The sequence is
                // enumerated twice, once for the check and once for the message.
                FrameworkUnitTestAssertion.AssertEqual(dataFlowTestUserDefinedControl01.GetAllFatalValidations().Count(), 2,
                        $"Validations count on user defined control does not matched, " +
                        $"Expected: 2 and Actual: { dataFlowTestUserDefinedControl01.GetAllFatalValidations().Count()}");

                // 22 passes the age rule and "admin" passes the name rule, so after both inputs no
                // validation may remain on the user control.
                ageNumberBox.ValueAsInt = 22;
                nameTextBox.Text = "admin";

                // The wait covers both rules clearing, not just the last one changed.
                FrameworkUnitTestAssertion.Assert(dataFlowTestUserDefinedControl01.WaitUntilAllValidationsGone(),
                    "All Validations on user control should have gone after providing correct value");

                // Switching the name away and back checks that the name rule fires again on a
                // later change, not only on the first one, and that it clears again afterwards.
                nameTextBox.Text = "john";
                FrameworkUnitTestAssertion.Assert(dataFlowTestUserDefinedControl01.HasValidationWithMessage("Name should be admin"),
                    "Validation on user defined should be visible on user defined value change");

                nameTextBox.Text = "admin";
                // The user control must be free of validations before the button is clicked.
                FrameworkUnitTestAssertion.Assert(dataFlowTestUserDefinedControl01.WaitUntilAllValidationsGone(),
                    "All Validations on user control should have gone after providing correct value");

                // The click tries to submit while the two rule-checked boxes are still empty,
                // which makes both the required messages and the rule messages appear on them.
                button.Click();

                //Validation Test on control with validation rule on it
               FrameworkUnitTestAssertion.Assert(textboxWithValidation.HasValidationWithMessage("Checkbox should be checked"),
                    "Fail: Validation message from validation rule on textbox does not appear.");

                // Both messages are present at once on Textbox01: the required message and the
                // checkbox rule message.
                FrameworkUnitTestAssertion.Assert(textboxWithValidation.HasRequiredValidation(),
                    "Fail: Required outcome scenario validation message on textbox does not appear.");

                // Textbox09 likewise shows its fixed-value rule message.
                FrameworkUnitTestAssertion.Assert(textboxWithValidationInputFromFormInput.HasValidationWithMessage("Value should be admin"),
                    "Fail: Validation message from validation rule on textbox does not appear.");

                // Textbox09 also shows its required message at the same time.
                FrameworkUnitTestAssertion.Assert(textboxWithValidationInputFromFormInput.HasRequiredValidation(),
                    "Fail: Required outcome scenario validation message on textbox does not appear.");

                //Setting value to the text-box and check box and then trying submitting form again
                textboxWithValidation.Text = "Decisions";
                // Any non-empty text clears the required messages. The two rule messages stay,
                // because neither the checkbox nor the typed text satisfies them yet. The next
                // four assertions check exactly that split.
                textboxWithValidationInputFromFormInput.Text = "Samplecorp";

                // Required messages must be gone now that both boxes hold text.
                FrameworkUnitTestAssertion.Assert(!textboxWithValidation.HasRequiredValidation(),
                    "Fail: Required outcome scenario validation message on textbox still visible even after passing value to it.");

                FrameworkUnitTestAssertion.Assert(!textboxWithValidationInputFromFormInput.HasRequiredValidation(),
                    "Fail: Required outcome scenario validation message on textbox still visible even after passing value to it.");

                FrameworkUnitTestAssertion.Assert(textboxWithValidation.HasValidationWithMessage("Checkbox should be checked"),
                    "Fail: Validation message from validation rule on textbox does not appear.");

                // Still shown, because the typed text is not "admin".
                FrameworkUnitTestAssertion.Assert(textboxWithValidationInputFromFormInput.HasValidationWithMessage("Value should be admin"),
                    "Fail: Validation message from validation rule on textbox does not appear.");

                // Checking the box satisfies Textbox01's rule and "admin" satisfies Textbox09's,
                // so both boxes must end with no validation at all.
                checkboxToTriggerValidationRule.Value = true;
                textboxWithValidationInputFromFormInput.Text = "admin";

                FrameworkUnitTestAssertion.Assert(textboxWithValidation.WaitUntilAllValidationsGone(),
                    "Fail: Validation message from validation rule on textbox still appear even passing the valid value to rule.");

                FrameworkUnitTestAssertion.Assert(textboxWithValidationInputFromFormInput.WaitUntilAllValidationsGone(),
                    "Fail: Validation message from validation rule on textbox still appear even passing the valid value to rule.");

                // This is the second click. With no validation left, the form submits.
                button.Click();

                // The submit must finish before the next form's user control is looked up.
                runFlowTestPage.WaitForFormSubmit();

          
                // The next form embeds a user control whose inner box ids are resolved through it.
                // Its first-name and last-name boxes receive the values typed into the two
                // rule-checked boxes before the submit.
                UserDefined firstNamePopUpUserDefinedTestControl02OnSecondForm = runFlowTestPage.GetComponentByID<UserDefined>("12caa496-2e62-4a8f-90f3-605295ae3e0b"); //UserDefined01

                SilverTextBox firstNameTextBoxOnUserDefinedControl = firstNamePopUpUserDefinedTestControl02OnSecondForm.GetComponentByID<SilverTextBox>("d12222c7-2e79-4049-816e-422a226a9377"); //fNameTextbox

                SilverTextBox lastNameTextBoxOnUserDefinedControl = firstNamePopUpUserDefinedTestControl02OnSecondForm.GetComponentByID<SilverTextBox>("75b7c6a8-ecd5-4e67-8760-6ea4bd37dc39"); // lNameTextBox

                // The user control and both inner boxes must load before their text is polled.
                FrameworkUnitTestAssertion.Assert(firstNamePopUpUserDefinedTestControl02OnSecondForm.IsLoaded,
                    "Fail: UserDefined as 'userDefined' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(firstNameTextBoxOnUserDefinedControl.IsLoaded,
                    "Fail: SilverTextBox as 'fNameTextBox' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(lastNameTextBoxOnUserDefinedControl.IsLoaded,
                    "Fail: SilverTextBox as 'lNameTextBox' is not loaded on form load");

                // Each box gets ten seconds to receive its value. First name expects the text
                // typed into Textbox01, and last name expects the "admin" typed into Textbox09.
                firstNameTextBoxOnUserDefinedControl.AssertUntilTextMatch("Decisions", "Fail: FirstNameTextBox value does not matched.", TimeSpan.FromSeconds(10));
                lastNameTextBoxOnUserDefinedControl.AssertUntilTextMatch("admin", "Fail: LastNameTextBox value does not matched.", TimeSpan.FromSeconds(10));
                
            }, null);
        }

        /// <summary>
        /// Checks custom validation inside user controls. Rules are applied at the control level
        /// and at the user-control form level. Startup rules end fatal, warning or valid, and the
        /// test checks the outline, display kind and colors each state draws. Startup results are
        /// checked first; the submit button then raises the break-level rules; finally, correct
        /// text is typed to clear them and show valid messages.
        /// </summary>
        [Test]
        public void CustomValidationTest()
        {
            // All lookups and assertions below run inside this lambda.
            WebTestRunner.RunTest(driver =>
            {
                // Until the spinner is gone no control is looked up, so the startup assertions
                // read the form after loading has finished.
                RunFlowPage validationTestForm = new RunFlowPage(driver, "ff9390b6-0d27-11ea-9c52-e0d55e923878");
                validationTestForm.WaitUntilSpinnerGone();

                #region "Validation tests on User Defined control (When column is empty(nothing is given as outcome))"

                // First region: one user control whose rules are set on its inner controls. Six
                // boxes are resolved through it.
                UserDefined customValidationAtControlLevelUserDefinedControl = validationTestForm.GetComponentByID<UserDefined>(@"73933f3d-cc33-4a8a-a6cc-da640088f237");
                FrameworkUnitTestAssertion.Assert(customValidationAtControlLevelUserDefinedControl.IsLoaded,
                    "Fail: UserDefined as 'customValidationAtControlLevel' is not loaded on form load");

                SilverTextBox firstNameInUserDefinedTextBox = customValidationAtControlLevelUserDefinedControl.GetComponentByID<SilverTextBox>(@"9f36dffc-45b5-4b47-a059-dfc3caf02894");
                FrameworkUnitTestAssertion.Assert(firstNameInUserDefinedTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'firstNameIncustomValidationAtControlLevel' is not loaded on form load");

                SilverTextBox lastNameInUserDefinedTextBox = customValidationAtControlLevelUserDefinedControl.GetComponentByID<SilverTextBox>(@"2465077b-3d86-4fd9-850c-41896ce75a0c");
                FrameworkUnitTestAssertion.Assert(lastNameInUserDefinedTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'lastNameIncustomValidationAtControlLevel' is not loaded on form load");

                SilverTextBox entityNameInUserDefinedTextBox = customValidationAtControlLevelUserDefinedControl.GetComponentByID<SilverTextBox>(@"0b5cd00f-8b0e-411a-bf04-1c43d4a1da2e");
                FrameworkUnitTestAssertion.Assert(entityNameInUserDefinedTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'entityNameIncustomValidationAtControlLevel' is not loaded on form load");

                // The three startup boxes are expected to show fatal, warning and valid results at
                // startup, before anything is typed.
                SilverTextBox startUpFatalInUserDefinedTextBox = customValidationAtControlLevelUserDefinedControl.GetComponentByID<SilverTextBox>(@"03fbf1f0-adf9-4ff5-8650-1511594c7ada");
                FrameworkUnitTestAssertion.Assert(startUpFatalInUserDefinedTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'startUpFatalControlLevel' is not loaded on form load");

                SilverTextBox startUpWarningInUserDefinedTextBox = customValidationAtControlLevelUserDefinedControl.GetComponentByID<SilverTextBox>(@"831dcf25-a82a-4575-a5c2-9254f7f17f9f");
                FrameworkUnitTestAssertion.Assert(startUpWarningInUserDefinedTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'startUpWarningControlLevel' is not loaded on form load");

                SilverTextBox startUpValidInUserDefinedTextBox = customValidationAtControlLevelUserDefinedControl.GetComponentByID<SilverTextBox>(@"aa1311b7-b54b-4728-bef5-31752d4aa260");
                FrameworkUnitTestAssertion.Assert(startUpValidInUserDefinedTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'startUpValidControlLevel' is not loaded on form load");

                #endregion

                #region "Validations tests on User control (When user control form level column has value and rule is applied at user defined control form level)"

                // Second region: a user control whose rules are set at its own form level. Five
                // boxes are resolved through it.
                UserDefined customValidationAtUserControlFormLevelUserDefinedControl = validationTestForm.GetComponentByID<UserDefined>(@"088e259b-15ba-4dd5-96a2-c08eb23a8ee8");
                FrameworkUnitTestAssertion.Assert(customValidationAtUserControlFormLevelUserDefinedControl.IsLoaded,
                    "Fail: UserDefined as 'customValidationAtUserControlFormLevel' is not loaded on form load");

                SilverTextBox firstNameInUserDefinedFormTextBox = customValidationAtUserControlFormLevelUserDefinedControl.GetComponentByID<SilverTextBox>(@"eb9097d0-ab4f-4ff8-9330-95a8019ea80c");
                FrameworkUnitTestAssertion.Assert(firstNameInUserDefinedFormTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'firstNameIncustomValidationAtUserControlFormLevel' is not loaded on form load");

                SilverTextBox lastNameInUserDefinedFormTextBox = customValidationAtUserControlFormLevelUserDefinedControl.GetComponentByID<SilverTextBox>(@"7a7a7397-600e-47c2-8999-e89aa8bb77d7");
                FrameworkUnitTestAssertion.Assert(lastNameInUserDefinedFormTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'lastNameIncustomValidationAtUserControlFormLevel' is not loaded on form load");

                SilverTextBox validationFilledInUserDefinedFormTextBox = customValidationAtUserControlFormLevelUserDefinedControl.GetComponentByID<SilverTextBox>(@"0ca2b793-f21a-4245-955c-6726389e002b");
                FrameworkUnitTestAssertion.Assert(validationFilledInUserDefinedFormTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'formLevelValidMassageFilledInOn' is not loaded on form load");

                SilverTextBox startUpFatalInUserDefinedFormTextBox = customValidationAtUserControlFormLevelUserDefinedControl.GetComponentByID<SilverTextBox>(@"66674221-7fb4-4dcd-b453-9674aa049565");
                FrameworkUnitTestAssertion.Assert(startUpFatalInUserDefinedFormTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'startUpFetalFormLevel' is not loaded on form load");

                SilverTextBox startUpWarningInUserDefinedFormTextBox = customValidationAtUserControlFormLevelUserDefinedControl.GetComponentByID<SilverTextBox>(@"8544dabf-7b65-4318-a3a8-76c2af17ea85");
                FrameworkUnitTestAssertion.Assert(startUpWarningInUserDefinedFormTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'startUpWarningFormLevel' is not loaded on form load");

                // A separate user control is looked up on the page for the valid-at-startup case
                // at form level. Its box is resolved through that control.
                UserDefined startUpValidUserDefinedFormLevelUserDefinedControl = validationTestForm.GetComponentByID<UserDefined>(@"5c99c7f3-a266-4bf0-8154-c8731ca22530");
                FrameworkUnitTestAssertion.Assert(startUpValidUserDefinedFormLevelUserDefinedControl.IsLoaded,
                    "Fail: UserDefined as 'ValidValidationAtUserControlFormLevel' is not loaded on form load");

                SilverTextBox startUpValidInFormLevelUserDefinedTextBox = startUpValidUserDefinedFormLevelUserDefinedControl.GetComponentByID<SilverTextBox>(@"1f51fa3f-884e-4a9b-b960-84529121255f");
                FrameworkUnitTestAssertion.Assert(startUpValidInFormLevelUserDefinedTextBox.IsLoaded,
                    "Fail: SilverTextBox as 'startUpValidFormLevel' is not loaded on form load");



                #endregion

                #region "Asserts for code on form load "

                // Startup results are asserted before the submit button is clicked, so they
                // reflect only rules that run at startup.
                FrameworkUnitTestAssertion.Assert(startUpFatalInUserDefinedTextBox.HasValidationWithMessage("Value must be 'admin'"),
                    "Fail: 'startUpFatalControlLevel' fetal validation message is not matching when applied at startup");

                // Warning startup rule: the box must carry a warning-type validation as well as
                // the warning text.
                FrameworkUnitTestAssertion.Assert(startUpWarningInUserDefinedTextBox.HasWarningValidations(),
                    "Fail: 'startUpWarningControlLevel' control expected to have warning validation as rule run at startup");

                FrameworkUnitTestAssertion.Assert(startUpWarningInUserDefinedTextBox.HasValidationWithMessage("Better value can be 'admin'"),
                    "Fail: 'startUpWarningControlLevel' fetal validation message is not matching when applied at startup");

                // The same fatal and warning checks are repeated for the form-level user control,
                // with the same messages.
                FrameworkUnitTestAssertion.Assert(startUpFatalInUserDefinedFormTextBox.HasValidationWithMessage("Value must be 'admin'"),
                    "Fail: 'startUpFetalFormLevel' fetal validation message is not matching when applied at startup");

                FrameworkUnitTestAssertion.Assert(startUpWarningInUserDefinedFormTextBox.HasWarningValidations(),
                    "Fail: 'startUpWarningFormLevel' control expected to have warning validation as rule run at startup");

                FrameworkUnitTestAssertion.Assert(startUpWarningInUserDefinedFormTextBox.HasValidationWithMessage("Better value can be 'admin'"),
                    "Fail: 'startUpWarningFormLevel' fetal validation message is not matching when applied at startup");

                // Valid-state trace for the form-level box: at startup it shows the valid message
                // with one pair of rgba colors. Typing "admin" breaks its rule, the fatal message
                // appears, and the colors switch to a second pair. The same two pairs are checked
                // on the control-level box below, so both levels must draw the same appearance for
                // the same state.
                FrameworkUnitTestAssertion.Assert(startUpValidInFormLevelUserDefinedTextBox.HasValidMessage("All OK"),
                    "Fail: 'startUpValidFormLevel' control expected to have Valid massage as rule run at startup");
                // AssertCustomValidation takes the outline kind, the display kind and two CSS rgba
                // color strings. Here they are the valid-state pair.
                startUpValidInFormLevelUserDefinedTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 176, 80, 1)", "rgba(188, 255, 219, 1)");
                startUpValidInFormLevelUserDefinedTextBox.Text = "admin";
                // "admin" is the value this rule rejects, the opposite of the rules elsewhere in
                // this test.
                FrameworkUnitTestAssertion.Assert(startUpValidInFormLevelUserDefinedTextBox.HasValidationWithMessage("Value cant be admin"),
                    "Fail: Fetal Validation message on user control labeled as 'startUpValidFormLevel' does not found after sending invalid value to it.");
                // The second color pair is the fatal-state appearance. It is asserted after the
                // message, so the color check runs on the fatal state.
                startUpValidInFormLevelUserDefinedTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 204, 204, 1)");


                // This box shows its valid message only once filled in. It is still empty here, so
                // the valid message must be absent.
                FrameworkUnitTestAssertion.Assert(!validationFilledInUserDefinedFormTextBox.HasValidMessage("This is valid"),
                    "Fail: Valid validation message on user control labeled as 'Only Show Valid Message When FilledIn : ON' does show valid message eve when it is not filled yet.");

                // The control-level box repeats the valid-to-fatal trace with the same colors as
                // the form-level box.
                FrameworkUnitTestAssertion.Assert(startUpValidInUserDefinedTextBox.HasValidMessage("All OK"),
                    "Fail: 'startUpValidControlLevel' control expected to have Valid massage as rule run at startup");
                startUpValidInUserDefinedTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 176, 80, 1)", "rgba(188, 255, 219, 1)");
                startUpValidInUserDefinedTextBox.Text = "admin";
                // Typing "admin" turns the valid message into the fatal one here as well.
                FrameworkUnitTestAssertion.Assert(startUpValidInUserDefinedTextBox.HasValidationWithMessage("Value cant be admin"),
                    "Fail: Fetal Validation message on user control labeled as 'startUpValidControlLevel' does not found after sending invalid value to it.");
                startUpValidInUserDefinedTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 204, 204, 1)");


                #endregion

                #region "Asserts for code after clicking on Submit Button"

                // Break-level rules run only when the form is submitted. The button is looked up
                // and clicked after all startup checks are done.
                SilverButton button = validationTestForm.GetComponentByID<SilverButton>(@"30a97912-afb0-4dd2-b447-626bf31f9019");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail : Submit button control is not loaded on the form.");

                // Every assertion after this click relies on the rules that ran during the submit
                // attempt.
                button.Click();

                #region "Asserts for control labeled as 'Break Level Validation at control level'"
                // Control-level break rules: the first-name box gets a fatal message and the
                // last-name box gets a warning.
                FrameworkUnitTestAssertion.Assert(firstNameInUserDefinedTextBox.HasValidationWithMessage("Value should be admin"),
                    "Fail : Validation on user control labeled as 'Break Level Validation at control level' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(lastNameInUserDefinedTextBox.HasWarningValidations(),
                    "Fail: Warning Validation does not shown after clicking on button when custom validation applied at control level");

                #endregion

                #region "Asserts for control labeled as 'Validation outline off at control level' "
                // The entity-name box fails the same rule as the first-name box. Its appearance
                // with the outline off is checked later, while it still holds the failing value.
                FrameworkUnitTestAssertion.Assert(entityNameInUserDefinedTextBox.HasValidationWithMessage("Value should be admin"),
                    "Fail : Validation on user control labeled as 'Validation outline off at control level' does not appear even validation rule failed.");
                #endregion

                #region "Asserts for control labeled as 'Break Level Validation at user control form level' and 'Use Label For error message outline ON' "
                // Form-level break rules give the same fatal/warning split as the control-level
                // ones.
                FrameworkUnitTestAssertion.Assert(firstNameInUserDefinedFormTextBox.HasValidationWithMessage("Value should be admin"),
                    "Fail : Validation on user control labeled as 'Break Level Validation at user control form level' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(lastNameInUserDefinedFormTextBox.HasWarningValidations(),
                    "Fail: Warning Validation on user control does not shown after clicking on button when custom validation applied from user control form level");

                #endregion

                #region "Asserts for control labeled as 'Break Level Validation at control level' after typing rights text"
                // Appearance is asserted while the fatal message is still shown. After "admin" is
                // typed, the same box must clear and show a valid message with a different color
                // pair.
                firstNameInUserDefinedTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(112, 48, 160, 1)", "rgba(255, 204, 204, 1)");
                //Typing right text
                firstNameInUserDefinedTextBox.Text = "admin";
                // Clearing is polled before the valid message is checked.
                FrameworkUnitTestAssertion.Assert(firstNameInUserDefinedTextBox.WaitUntilAllValidationsGone(),
                    "Fail: Validation should get remove from user control if rule evaluates true.");
                FrameworkUnitTestAssertion.Assert(firstNameInUserDefinedTextBox.HasValidMessage("All Ok"),
                    "Fail: Valid validation message on user control labeled as 'Break Level Validation at control level' does not found after sending valid value to it.");
                firstNameInUserDefinedTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 176, 80, 1)", "rgba(188, 255, 219, 1)");
                #endregion

                #region "Asserts for control labeled as 'Validation outline off at control level' "
                // The control-level last-name box uses an underline outline with icon display
                // while its warning is shown.
                lastNameInUserDefinedTextBox.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(0, 32, 96, 1)", "rgba(147, 226, 255, 1)");
                FrameworkUnitTestAssertion.Assert(lastNameInUserDefinedTextBox.HasValidationWithMessage("Value does not contain admin"),
                    "Fail : Warning Validation on user control does not appear even validation rule failed.");
                //Typing right text
                lastNameInUserDefinedTextBox.Text = "admin";
                // "admin" satisfies the warning rule too, so the box must clear.
                FrameworkUnitTestAssertion.Assert(lastNameInUserDefinedTextBox.WaitUntilAllValidationsGone(),
                    "Fail: Validation should get remove from user control if rule evaluates true.");
                // The entity-name box is checked with the outline off and text display, still in
                // its failing state.
                entityNameInUserDefinedTextBox.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, "rgba(128, 128, 128, 1)", "rgba(227, 209, 241, 1)");
                #endregion

                #region "Asserts for control labeled as 'Break Level Validation at user control form level' and 'Use Label For error message outline ON' "

                // The appearance of both form-level boxes is captured before either is corrected.
                // The last-name box is corrected first, then the first-name box.
                lastNameInUserDefinedFormTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 67, 200, 1)", "rgba(255, 217, 102, 1)");
                FrameworkUnitTestAssertion.Assert(lastNameInUserDefinedFormTextBox.HasValidationWithMessage("Value does not contain admin"),
                    "Fail : Warning Validation on user control does not appear even validation rule failed.");

                //Typing right text
                lastNameInUserDefinedFormTextBox.Text = "admin";
                // The first-name box's fatal appearance must still be present, even though the
                // last-name box has just been corrected.
                firstNameInUserDefinedFormTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(112, 48, 160, 1)", "rgba(255, 204, 204, 1)");
                //Typing right text
                firstNameInUserDefinedFormTextBox.Text = "admin";

                // The last-name box must clear and then show its valid message.
                FrameworkUnitTestAssertion.Assert(lastNameInUserDefinedFormTextBox.WaitUntilAllValidationsGone(),
                    "Fail: Validation should get remove from user control if rule evaluates true.");
                
                FrameworkUnitTestAssertion.Assert(lastNameInUserDefinedFormTextBox.HasValidMessage("All Ok"),
                    "Fail: Valid validation message on user control labeled as 'Break Level Validation at control level' does not found after sending valid value to it.");

                // A fixed two-second pause runs before polling the first-name box. Its clearing
                // and valid message are checked after those of the last-name box.
                Thread.Sleep(TimeSpan.FromSeconds(2));
                FrameworkUnitTestAssertion.Assert(firstNameInUserDefinedFormTextBox.WaitUntilAllValidationsGone(),
                    "Fail: Validation should get remove from user control if rule evaluates true.");


                FrameworkUnitTestAssertion.Assert(firstNameInUserDefinedFormTextBox.HasValidMessage("All Ok"),
                    "Fail: Valid validation message on user control labeled as 'Break Level Validation at control level' does not found after sending valid value to it.");

                // The valid color pair of this form-level box differs from the pair used for the
                // control-level valid state.
                firstNameInUserDefinedFormTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(146, 208, 80, 1)", "rgba(233, 246, 220, 1)");


                #endregion

                #endregion



            }, null);
        }

        /// <summary>
        /// Checks data flows that feed user controls. Three copies of one user control on the first
        /// form get data at startup, on an interval and from an event button. The second form
        /// covers a sub-dialog that fills a grid inside a user control, and a text round trip
        /// between a user control and a sub-dialog. A third form nests user controls, and a fourth
        /// sends date, date-time and string values from a user control back to the flow.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            // All steps run inside this one lambda, across all four forms.
            WebTestRunner.RunTest(driver =>
            {
                //Trigger Type: On Form Load and Run at The Interval
                RunFlowPage dataFlowTestForm = new RunFlowPage(driver, "a31b9ded-d771-11e8-9c52-902b34b3f4ae");

                // The three user controls embed the same form, so the inner controls below share
                // ids across all three.
                UserDefined firstUserDefined = dataFlowTestForm.GetComponentByID<UserDefined>(@"fca86c33-5df9-4727-9756-251187868a2f");
                FrameworkUnitTestAssertion.Assert(firstUserDefined.IsLoaded,
                    "Fail: UserDefined as 'firstNameIncustomValidationAtControlLevel' is not loaded on form load");

                // This copy gets its data from a data flow that runs on an interval.
                UserDefined secondUserDefined = dataFlowTestForm.GetComponentByID<UserDefined>(@"92a1693f-f25d-4fcf-94df-8bfcd89a0adf");
                FrameworkUnitTestAssertion.Assert(secondUserDefined.IsLoaded,
                    "Fail: UserDefined as 'userDefinedGetsDataAtInterval' is not loaded on form load");

                // This copy gets its data only when the event button is clicked.
                UserDefined thirdUserDefined = dataFlowTestForm.GetComponentByID<UserDefined>(@"4d220353-ab15-41c0-b153-51ab621d5cfb");
                FrameworkUnitTestAssertion.Assert(thirdUserDefined.IsLoaded,
                    "Fail: UserDefined as 'userDefinedGetDataWhenEventButtonTriggered' is not loaded on form load");

                SilverButton nextButton = dataFlowTestForm.GetComponentByID<SilverButton>(@"8e54a6b8-4917-462a-b5f9-d8fdf4e29510");
                FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded,
                    "Fail: SilverButton as 'Next' is not loaded on form load");

                // The event button that runs the third user control's data flow.
                SilverEventButton setDataButton = dataFlowTestForm.GetComponentByID<SilverEventButton>(@"426e7c4e-76cc-4007-b166-399815b13f8d");
                FrameworkUnitTestAssertion.Assert(setDataButton.IsLoaded,
                    "Fail: SilverEventButton is not loaded on form load");

                // testData is the date of birth that every data flow in this test must deliver: 1
                // January 1992 at midnight.
                DateTime testData = new DateTime();
                testData = new DateTime(1992, 01, 01);

                // The six inner controls are first resolved in the first user control. The same
                // variables are later pointed at the same ids inside the second and third user
                // controls.
                SilverTextBox firstNameFromUserDefinedOne = firstUserDefined.GetComponentByID<SilverTextBox>(@"9edd6dd6-044c-41cc-89d2-309f13da584a");
                FrameworkUnitTestAssertion.Assert(firstNameFromUserDefinedOne.IsLoaded,
                    "Fail: SilverTextBox as 'firstNameTxtBox' is not loaded on form load");

                SilverTextBox lastNameFromUserDefinedOne = firstUserDefined.GetComponentByID<SilverTextBox>(@"d6a44ef0-263f-4f43-91f9-d0d22d9d0a79");
                FrameworkUnitTestAssertion.Assert(lastNameFromUserDefinedOne.IsLoaded,
                    "Fail: SilverTextBox as 'lastNameTxtBox' is not loaded on form load");

                SilverNumberBox ageFromUserDefinedOne = firstUserDefined.GetComponentByID<SilverNumberBox>(@"c0db6ef8-227c-4cb9-aae6-5fdaaed86fd4");
                FrameworkUnitTestAssertion.Assert(ageFromUserDefinedOne.IsLoaded,
                    "Fail: SilverNumberBox as 'ageNumberBox' is not loaded on form load");

                SilverCheckBox isMarriedCheckBoxInFirstUserDefinedControl = firstUserDefined.GetComponentByID<SilverCheckBox>(@"41b61c66-2750-4780-92c0-87c16cffd83f");
                FrameworkUnitTestAssertion.Assert(isMarriedCheckBoxInFirstUserDefinedControl.IsLoaded,
                    "Fail: SilverCheckBox as 'isMarriedCheckBox' is not loaded on form load");

                SilverNumberBox heightInFirstUserDefinedControl = firstUserDefined.GetComponentByID<SilverNumberBox>(@"d7beebb6-2811-43ee-9184-1fad44240270");
                FrameworkUnitTestAssertion.Assert(heightInFirstUserDefinedControl.IsLoaded,
                    "Fail: SilverNumberBox as 'heightNumberBox' is not loaded on form load");

                SilverDatePicker dateOfBirthDatePickerOnUserDefinedControl = firstUserDefined.GetComponentByID<SilverDatePicker>(@"cdc8b81e-e325-44cf-97ad-fc5098581520");
                FrameworkUnitTestAssertion.Assert(dateOfBirthDatePickerOnUserDefinedControl.IsLoaded,
                    "Fail: SilverDatePicker as 'dateOfBirthDatePicker' is not loaded on form load");

                #region "RunOnStartUp"

                //Asserts on first user defined form
                FrameworkUnitTestAssertion.Assert(firstNameFromUserDefinedOne.Text == "Meera",
                    $"Fail: Run At Startup data flow not working. First Name value does not matched. Expected: 'Meera' and Actual: '{firstNameFromUserDefinedOne.Text}'");

                // The startup copy is read once with ==, without any wait, so its values must
                // already be in place when these lines run.
                FrameworkUnitTestAssertion.Assert(lastNameFromUserDefinedOne.Text == "Joshi",
                    $"Fail: Run At Startup data flow not working. Last Name value does not matched. Expected: 'Joshi' and Actual: '{lastNameFromUserDefinedOne.Text}'");

                // ValueAsInt is compared with 25.
                FrameworkUnitTestAssertion.Assert(ageFromUserDefinedOne.ValueAsInt == 25,
                    $"Fail: Run At Startup data flow not working. Age value does not matched. Expected: '25' and Actual: '{ageFromUserDefinedOne.ValueAsInt}'");

                // The checkbox value is stored before comparing. The message reads Value again.
                var checkboxValue = isMarriedCheckBoxInFirstUserDefinedControl.Value;
                FrameworkUnitTestAssertion.Assert(checkboxValue == false,
                    $"Fail: Run At Startup data flow not working. IsMarried value does not matched. Expected: 'False' and Actual: '{isMarriedCheckBoxInFirstUserDefinedControl.Value}'.");

                // decimal equality ignores trailing zeros, so a box value of 5.5 also satisfies ==
                // 5.50M.
                FrameworkUnitTestAssertion.Assert(heightInFirstUserDefinedControl.ValueAsDecimal == 5.50M,
                    $"Fail: Run At Startup data flow not working. Height value does not matched. Expected: '5.50' and Actual: '{heightInFirstUserDefinedControl.Text}'");

                // HasDateTimeValue compares the picker against 1 January 1992.
                FrameworkUnitTestAssertion.Assert(dateOfBirthDatePickerOnUserDefinedControl.DateControl.HasDateTimeValue(testData),
                        $"Fail: Run At Startup data flow not working. DateOfBirth value does not matched. Expected: '{testData}' and Actual:'{dateOfBirthDatePickerOnUserDefinedControl.DateControl.Value}'");

                //Asserts on second user defined form
                firstNameFromUserDefinedOne = secondUserDefined.GetComponentByID<SilverTextBox>(@"9edd6dd6-044c-41cc-89d2-309f13da584a");
                // Same ids, different parent: GetComponentByID on secondUserDefined returns that
                // user control's copies of the inner controls, so the variables now address the
                // interval-fed copy.
                lastNameFromUserDefinedOne = secondUserDefined.GetComponentByID<SilverTextBox>(@"d6a44ef0-263f-4f43-91f9-d0d22d9d0a79");
                ageFromUserDefinedOne = secondUserDefined.GetComponentByID<SilverNumberBox>(@"c0db6ef8-227c-4cb9-aae6-5fdaaed86fd4");
                isMarriedCheckBoxInFirstUserDefinedControl = secondUserDefined.GetComponentByID<SilverCheckBox>(@"41b61c66-2750-4780-92c0-87c16cffd83f");
                heightInFirstUserDefinedControl = secondUserDefined.GetComponentByID<SilverNumberBox>(@"d7beebb6-2811-43ee-9184-1fad44240270");
                dateOfBirthDatePickerOnUserDefinedControl = secondUserDefined.GetComponentByID<SilverDatePicker>(@"cdc8b81e-e325-44cf-97ad-fc5098581520");

                // The interval copy may not have its data yet, so every field here is polled. The
                // first wait allows eight seconds and the rest four.
                firstNameFromUserDefinedOne.AssertUntilTextMatch("Meera",
                    $"Fail: AutoRun data flow not working. FirstName value does not matched. Expected: 'Meera' and Actual: '{firstNameFromUserDefinedOne.Text}'.", TimeSpan.FromSeconds(8));

                lastNameFromUserDefinedOne.AssertUntilTextMatch("Joshi",
                    $"Fail: AutoRun data flow not working. LastName value does not matched. Expected: 'Joshi' and Actual: '{lastNameFromUserDefinedOne.Text}'.", TimeSpan.FromSeconds(4));

                // The number, checkbox and decimal checks use their own waiting matchers with
                // four-second limits.
                FrameworkUnitTestAssertion.Assert(ageFromUserDefinedOne.IsIntValueMatched(25, TimeSpan.FromSeconds(4)),
                    $"Fail: AutoRun data flow not working. Age value does not matched. Expected: '25' and Actual: '{ageFromUserDefinedOne.ValueAsInt}'");

                FrameworkUnitTestAssertion.Assert(isMarriedCheckBoxInFirstUserDefinedControl.IsCheckBoxValueMatchedWithWait(false, TimeSpan.FromSeconds(4)),
                    $"Fail: AutoRun data flow not working. IsMarried value does not matched. Expected: 'False' and Actual: '{isMarriedCheckBoxInFirstUserDefinedControl.Value}'.");

                FrameworkUnitTestAssertion.Assert(heightInFirstUserDefinedControl.IsDecimalValueMatched(5.50M, TimeSpan.FromSeconds(4)),
                    $"Fail: AutoRun data flow not working. Height value does not matched. Expected: '5.50' and Actual: '{heightInFirstUserDefinedControl.ValueAsDecimal}'");

                // The date check has no timeout argument, unlike the five checks before it.
                FrameworkUnitTestAssertion.Assert(dateOfBirthDatePickerOnUserDefinedControl.DateControl.HasDateTimeValue(testData),
                        $"Fail: AutoRun data flow not working. DateOfBirth value does not matched. Expected: '{testData}' and Actual:'{dateOfBirthDatePickerOnUserDefinedControl.DateControl.Value}'");

                //Asserts on third user defined form
                firstNameFromUserDefinedOne = thirdUserDefined.GetComponentByID<SilverTextBox>(@"9edd6dd6-044c-41cc-89d2-309f13da584a");
                // These point the variables at the third user control, whose data only arrives
                // when the event button is clicked. Before the click, only loading is checked.
                lastNameFromUserDefinedOne = thirdUserDefined.GetComponentByID<SilverTextBox>(@"d6a44ef0-263f-4f43-91f9-d0d22d9d0a79");
                ageFromUserDefinedOne = thirdUserDefined.GetComponentByID<SilverNumberBox>(@"c0db6ef8-227c-4cb9-aae6-5fdaaed86fd4");
                isMarriedCheckBoxInFirstUserDefinedControl = thirdUserDefined.GetComponentByID<SilverCheckBox>(@"41b61c66-2750-4780-92c0-87c16cffd83f");
                heightInFirstUserDefinedControl = thirdUserDefined.GetComponentByID<SilverNumberBox>(@"d7beebb6-2811-43ee-9184-1fad44240270");
                dateOfBirthDatePickerOnUserDefinedControl = thirdUserDefined.GetComponentByID<SilverDatePicker>(@"cdc8b81e-e325-44cf-97ad-fc5098581520");

                FrameworkUnitTestAssertion.Assert(firstNameFromUserDefinedOne.IsLoaded,
                    "Fail: SilverTextBox as 'firstNameTxtBox' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(lastNameFromUserDefinedOne.IsLoaded,
                    "Fail: SilverTextBox as 'lastNameTxtBox' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(ageFromUserDefinedOne.IsLoaded,
                    "Fail: SilverNumberBox as 'ageNumberBox' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(isMarriedCheckBoxInFirstUserDefinedControl.IsLoaded,
                    "Fail: SilverCheckBox as 'isMarriedCheckBox' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(heightInFirstUserDefinedControl.IsLoaded,
                    "Fail: SilverNumberBox as 'heightNumberBox' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(dateOfBirthDatePickerOnUserDefinedControl.IsLoaded,
                    "Fail: SilverDatePicker as 'dateOfBirthDatePicker' is not loaded on form load");
                #endregion

                #region "Run on Event Button"
                //Test 3: Since the data flow is triggered on clicking the button inside the user defined, hence the textboxes will be empty.
                setDataButton.Click();

                // After the click each field is polled. The first wait allows four seconds and the
                // rest two.
                firstNameFromUserDefinedOne.AssertUntilTextMatch("Meera",
                    $"Fail: Data flow does not get trigger by Event Button. FirstName value does not matched. Expected: 'Meera' and Actual: '{firstNameFromUserDefinedOne.Text}'.", TimeSpan.FromSeconds(4));

                lastNameFromUserDefinedOne.AssertUntilTextMatch("Joshi",
                    $"Fail: Data flow does not get trigger by Event Button. LastName value does not matched. Expected: 'Joshi' and Actual: '{lastNameFromUserDefinedOne.Text}'.", TimeSpan.FromSeconds(2));

                FrameworkUnitTestAssertion.Assert(ageFromUserDefinedOne.IsIntValueMatched(25, TimeSpan.FromSeconds(2)),
                    $"Fail: Data flow does not get trigger by Event Button. Age value does not matched. Expected: '25' and Actual: '{ageFromUserDefinedOne.ValueAsInt}'");

                FrameworkUnitTestAssertion.Assert(isMarriedCheckBoxInFirstUserDefinedControl.IsCheckBoxValueMatchedWithWait(false, TimeSpan.FromSeconds(2)),
                    $"Fail: Data flow does not get trigger by Event Button. IsMarried value does not matched. Expected: 'False' and Actual: '{isMarriedCheckBoxInFirstUserDefinedControl.Value}'.");

                FrameworkUnitTestAssertion.Assert(heightInFirstUserDefinedControl.IsDecimalValueMatched(5.50M, TimeSpan.FromSeconds(2)),
                    $"Fail: Data flow does not get trigger by Event Button. Height value does not matched. Expected: '5.50' and Actual: '{heightInFirstUserDefinedControl.ValueAsDecimal}'");

                // The date must match the same value the other two copies received.
                FrameworkUnitTestAssertion.Assert(dateOfBirthDatePickerOnUserDefinedControl.DateControl.HasDateTimeValue(testData),
                        $"Data flow does not get trigger by Event Button. DateOfBirth value does not matched. Expected: '{testData}' and Actual:'{dateOfBirthDatePickerOnUserDefinedControl.DateControl.Value}'");

                //Test 4: On user defined second control make few changes and then try clicking the button again, data flow should get trigger and data should be passed back to flow.
                firstNameFromUserDefinedOne.Text = "decisions";
                // Editing two fields and clicking again must overwrite the edits. The expected
                // values are the same as after the first click, including false for the checkbox
                // that was just set to true.
                isMarriedCheckBoxInFirstUserDefinedControl.Value = true;

                //Click on set data button
                setDataButton.Click();

                // The edited first name must be replaced by the flow's value.
                firstNameFromUserDefinedOne.AssertUntilTextMatch("Meera",
                    $"Fail: Data flow does not get trigger by Event Button. FirstName value does not matched. Expected: 'Meera' and Actual: '{firstNameFromUserDefinedOne.Text}'.", TimeSpan.FromSeconds(4));

                lastNameFromUserDefinedOne.AssertUntilTextMatch("Joshi",
                    $"Fail: Data flow does not get trigger by Event Button. LastName value does not matched. Expected: 'Joshi' and Actual: '{lastNameFromUserDefinedOne.Text}'.", TimeSpan.FromSeconds(2));

                FrameworkUnitTestAssertion.Assert(ageFromUserDefinedOne.IsIntValueMatched(25, TimeSpan.FromSeconds(2)),
                    $"Fail: Data flow does not get trigger by Event Button. Age value does not matched. Expected: '25' and Actual: '{ageFromUserDefinedOne.ValueAsInt}'");

                // Expected false again, even though the checkbox was set to true before the click.
                FrameworkUnitTestAssertion.Assert(isMarriedCheckBoxInFirstUserDefinedControl.IsCheckBoxValueMatchedWithWait(false, TimeSpan.FromSeconds(2)),
                    $"Fail: Data flow does not get trigger by Event Button. IsMarried value does not matched. Expected: 'False' and Actual: '{isMarriedCheckBoxInFirstUserDefinedControl.Value}'.");

                FrameworkUnitTestAssertion.Assert(heightInFirstUserDefinedControl.IsDecimalValueMatched(5.50M, TimeSpan.FromSeconds(2)),
                    $"Fail: Data flow does not get trigger by Event Button. Height value does not matched. Expected: '5.50' and Actual: '{heightInFirstUserDefinedControl.ValueAsDecimal}'");

                FrameworkUnitTestAssertion.Assert(dateOfBirthDatePickerOnUserDefinedControl.DateControl.HasDateTimeValue(testData),
                        $"Data flow does not get trigger by Event Button. DateOfBirth value does not matched. Expected: '{testData}' and Actual:'{dateOfBirthDatePickerOnUserDefinedControl.DateControl.Value}'");

                #endregion

                // Moves to the second form. The spinner wait must end before its controls are
                // looked up.
                nextButton.Click();

                dataFlowTestForm.WaitUntilSpinnerGone();

                #region "RunOfStartUp when it has SubDialogDataFlowButton inside it"

                // The second form holds a user control with a data grid, and a button that opens a
                // sub-dialog.
                SilverButton updateButtonOnSubdialogFormOne = dataFlowTestForm.GetComponentByID<SilverButton>(@"373bb27b-9b38-412a-b275-afe5a00ec6fd");
                FrameworkUnitTestAssertion.Assert(updateButtonOnSubdialogFormOne.IsLoaded, "SilverButton does not loaded on form");

                UserDefined userDefined01OnSecondForm = dataFlowTestForm.GetComponentByID<UserDefined>(@"46bf977b-d9c0-4871-9e5c-4e57fdd20fee");
                FrameworkUnitTestAssertion.Assert(userDefined01OnSecondForm.IsLoaded, "UserDefined control does not loaded on form");

                SilverSubDataFlowButton sdOpenSubdialog = dataFlowTestForm.GetComponentByID<SilverSubDataFlowButton>(@"cc7cacea-946d-4abd-b88d-16ff0a801508");
                FrameworkUnitTestAssertion.Assert(sdOpenSubdialog.IsLoaded, "SubDialog button does not loaded on form");

                // The sub-dialog opens as a new form. WaitForFormSubmit must finish before its
                // controls are looked up.
                sdOpenSubdialog.Click();
                dataFlowTestForm.WaitForFormSubmit();

                // The update button on the sub-dialog sends the chosen row back.
                SilverButton updateButtonOnSubdialogFormTwo = dataFlowTestForm.GetComponentByID<SilverButton>(@"fc299db9-f3ea-4ca0-b575-4fb612c54a57");
                FrameworkUnitTestAssertion.Assert(updateButtonOnSubdialogFormTwo.IsLoaded, "SilverButton as 'updateButton' does not loaded on form");

                //Set the data grid on sub-dialog
                SilverDynamicDataGrid subDialogDataGrid = dataFlowTestForm.GetComponentByID<SilverDynamicDataGrid>(@"65d14999-d3a1-4f54-9936-9c3746b1c36e")
                                                                          .SetDataGridMode(DataGridMode.SingleSelect);

                // SetDataGridMode returns the grid, so the mode is set in the same expression as
                // the lookup.
                FrameworkUnitTestAssertion.Assert(subDialogDataGrid.IsLoaded, "SilverDynamicDataGrid does not loaded on form");

                // The row is picked by its text. HasRowSelected(2) then requires that row to be
                // the one at position 2.
                subDialogDataGrid.SelectRow("Rahul");

                FrameworkUnitTestAssertion.Assert(subDialogDataGrid.HasRowSelected(2),
                    "Unable to select by clicking on the text on the row");

                //Click on the update button
                updateButtonOnSubdialogFormTwo.Click();
                // Closing the sub-dialog with the update button returns to the second form.
                dataFlowTestForm.WaitForFormSubmit();

                //Checking if the data pass back to flow, check the data grid on user defined
                userDefined01OnSecondForm = dataFlowTestForm.GetComponentByID<UserDefined>(@"46bf977b-d9c0-4871-9e5c-4e57fdd20fee");
                // The user control is looked up again after the return, and the grid below is
                // resolved through the new object.
                FrameworkUnitTestAssertion.Assert(userDefined01OnSecondForm.IsLoaded, "UserDefined control does not loaded on form");

                //Correctly works when "RunAtStartup" is true on second user defined control
                SilverDynamicDataGrid dataGridOnUserDefined01OnSecondForm = userDefined01OnSecondForm.GetComponentByID<SilverDynamicDataGrid>(@"c29777c1-fd5d-4d88-9132-ed67b2c5cd04")
                                                                                                      .SetDataGridMode(DataGridMode.InfoOnly);

                // The grid inside the user control is set to info-only mode before it is read.
                FrameworkUnitTestAssertion.Assert(dataGridOnUserDefined01OnSecondForm.IsLoaded,
                    "SilverDynamicDataGrid as 'dataGridOnUserControl' does not loaded on form");

                // Exactly one row must arrive within five seconds, and its FirstName cell must
                // hold the name picked in the sub-dialog.
                FrameworkUnitTestAssertion.Assert(dataGridOnUserDefined01OnSecondForm.TotalRowCountWithWait(1, TimeSpan.FromSeconds(5)),
                        $"Data row count on the data grid inside user control does not match, Unable to send value from sub-dialog flow, expected row count is '1' and getting '{dataGridOnUserDefined01OnSecondForm.TotalRowCount()}'");

                //Asserts for the value inside the data grid inside the user defined control
                FrameworkUnitTestAssertion.Assert(dataGridOnUserDefined01OnSecondForm.HasCellsValueMatchedByColumnName("FirstName", "Rahul"),
                       $"Correct value is not populated on the data grid inside user control, when value was send from the sub-dialog flow");

                #endregion

                #region "SubDialog flow<->UserDefined "
                //User defined has subdialog button on its form
                UserDefined userDefinedWithSubDialogButton = dataFlowTestForm.GetComponentByID<UserDefined>(@"68f493eb-6e33-4271-9106-ee339b9a4092");
                // Round trip: text typed in the user control is carried into a sub-dialog opened
                // from a link inside it, changed there, and carried back.
                FrameworkUnitTestAssertion.Assert(userDefinedWithSubDialogButton.IsLoaded, "UserDefined control does not loaded on form");

                SilverTextBox firstField = userDefinedWithSubDialogButton.GetComponentByID<SilverTextBox>(@"2b0de0fc-df9c-436e-a520-714fb46616d0");
                // The link that opens the sub-dialog is resolved inside the user control, not on
                // the page.
                SilverSubDataFlowLink sdOpenSubdialogOnUserDefinedControl = userDefinedWithSubDialogButton.GetComponentByID<SilverSubDataFlowLink>(@"e18d45a1-46da-45f2-9def-024592705582");

                FrameworkUnitTestAssertion.Assert(firstField.IsLoaded, "Textbox inside user defined form is not loaded");
                FrameworkUnitTestAssertion.Assert(sdOpenSubdialogOnUserDefinedControl.IsLoaded, "Sub-dialog link button inside user defined form is not loaded");

                // This text must appear in the sub-dialog's box once the link is clicked.
                firstField.Text = "UserDefinedToSubDialog";
                sdOpenSubdialogOnUserDefinedControl.Click();
                // The sub-dialog's controls are looked up only after the form change completes.
                dataFlowTestForm.WaitForFormSubmit();

                SilverButton doneButton = dataFlowTestForm.GetComponentByID<SilverButton>(@"ec32251a-d587-4074-ac4e-0350e3b81f84");
                SilverTextBox subDialogField = dataFlowTestForm.GetComponentByID<SilverTextBox>(@"d0a3b65c-7de2-4bf8-9bee-08942d03651a");
                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "SilverButton as 'doneButtonOnSubDialogForm' is not loaded");
                FrameworkUnitTestAssertion.Assert(subDialogField.IsLoaded, "SilverTextBox as 'textBoxOnSubDialogForm' is not loaded");
                // The sub-dialog box is polled for the text that came from the user control.
                subDialogField.AssertUntilTextMatch("UserDefinedToSubDialog", "Mapping between data repeater to sub-dialog is not working");

                subDialogField.Text = "SubDialogToUserDefined";
                // Focus leaves the box after typing, before the done button is clicked.
                subDialogField.Tabout();
                doneButton.Click();
                dataFlowTestForm.WaitForFormSubmit();
                // Both the user control and its box are looked up again after returning from the
                // sub-dialog, and the check uses the new objects.
                userDefinedWithSubDialogButton = dataFlowTestForm.GetComponentByID<UserDefined>(@"68f493eb-6e33-4271-9106-ee339b9a4092");
                firstField = userDefinedWithSubDialogButton.GetComponentByID<SilverTextBox>(@"2b0de0fc-df9c-436e-a520-714fb46616d0");
                firstField.AssertUntilTextMatch("SubDialogToUserDefined", "Mapping between sub-dialog to user defined is not working. Textbox value on user-defined does not match.");

                #endregion
                #region "User defines within user defines"

                // This button leads to the third form, which nests user controls. One user
                // control's combo drives a box in another user control and a box on the parent
                // form.
                SilverButton userDefinedWithinUserDefinedButton = dataFlowTestForm.GetComponentByID<SilverButton>("5a6a7b68-33d8-423d-b9d5-88173b53492e");
                userDefinedWithinUserDefinedButton.Click();
                dataFlowTestForm.WaitForFormSubmit();

                // The combo lives in the first inner user control.
                UserDefined firstUserDefinedWithingUserDefined = dataFlowTestForm.GetComponentByID<UserDefined>("596349fd-31c0-4187-a440-a49f1a7b9b83");
                SilverCombo combo01 = firstUserDefinedWithingUserDefined.GetComponentByID<SilverCombo>("dc1401c8-e970-438f-8162-10f2e5fd84bd");

                UserDefined secondUserDefinedWithingUserDefined = dataFlowTestForm.GetComponentByID<UserDefined>("cba2ade0-9e2a-4b19-b063-8a85d394fe98");
                SilverTextBox textbox01 = secondUserDefinedWithingUserDefined.GetComponentByID<SilverTextBox>("185b573c-6162-4fe4-bff5-94ed8cc292cc");
                // This box sits on the parent form, outside both user controls.
                SilverTextBox textbox02 = dataFlowTestForm.GetComponentByID<SilverTextBox>("44375c3e-0021-4385-b823-9faf47551e8c");

                SilverButton submitButton = dataFlowTestForm.GetComponentByID<SilverButton>("415d3454-c5e7-4a6e-bf11-8ceb0275b57c");

                // Trace: the combo starts on "NY" and both boxes mirror it. Choosing "India"
                // updates both, and clearing the combo empties both. Typing into the boxes changes
                // only them. Choosing "England" then overwrites both typed values.
                FrameworkUnitTestAssertion.Assert(combo01.HasValueWithWait("NY"),
                    $"Fail: Form 3: Dropdown selected value does not matched on form load. Expected is 'NY' and Actual is '{combo01.Text}'.");
                textbox01.AssertUntilTextMatch("NY", "Form 3: Textbox value inside User control does not matched that coming from amother User Defined Control");
                textbox02.AssertUntilTextMatch("NY", "Form 3: Textbox value on parent form does not matched that coming from User Defined Control");

                combo01.SelectItem("India");
                FrameworkUnitTestAssertion.Assert(combo01.HasValueWithWait("India"),
                    $"Fail: Form 3: Dropdown selected value does not matched. Expected is 'India' and Actual is '{combo01.Text}'.");
                textbox01.AssertUntilTextMatch("India", "Form 3: Textbox value inside User control does not matched that coming from amother User Defined Control");
                textbox02.AssertUntilTextMatch("India", "Form 3: Textbox value on parent form does not matched that coming from User Defined Control");

                // After clearing, the combo and both boxes must report string.Empty.
                combo01.ClearDropDownValue();
                FrameworkUnitTestAssertion.Assert(combo01.HasValueWithWait(string.Empty),
                    $"Fail: Form 3: Dropdown selected value does not matched. Expected is 'empty' and Actual is '{combo01.Text}'.");
                textbox01.AssertUntilTextMatch(string.Empty, "Form 3: Textbox value inside User control does not matched that coming from amother User Defined Control");
                textbox02.AssertUntilTextMatch(string.Empty, "Form 3: Textbox value on parent form does not matched that coming from User Defined Control");

                // The typed values are checked on each box directly. The next combo selection must
                // then replace them.
                textbox01.Text = "admin";
                textbox02.Text = "decisions";
                textbox01.AssertUntilTextMatch("admin", "Form 3: Textbox value inside User control does not matched.");
                textbox02.AssertUntilTextMatch("decisions", "Form 3: Textbox value on parent form does not matched.");

                // The combo change must overwrite the text typed into both boxes.
                combo01.SelectItem("England");
                FrameworkUnitTestAssertion.Assert(combo01.HasValueWithWait("England"),
                    $"Fail: Form 3: Dropdown selected value does not matched. Expected is 'England' and Actual is '{combo01.Text}'.");
                textbox01.AssertUntilTextMatch("England", "Form 3: Textbox value inside User control does not matched that coming from amother User Defined Control");
                textbox02.AssertUntilTextMatch("England", "Form 3: Textbox value on parent form does not matched that coming from User Defined Control");

                // Submits to the fourth form. There, date-time, date and string values set in a
                // user control are sent to labels on the form by the event button.
                submitButton.Click();
                dataFlowTestForm.WaitForFormSubmit();

                // The three inputs live in the user control. The three labels and the event button
                // are on the form itself.
                UserDefined userDefinedControl = dataFlowTestForm.GetComponentByID<UserDefined>("789e750e-568f-47b9-9806-fbde6c98d763");
                SilverDateTimePicker inputDateTimePicker = userDefinedControl.GetComponentByID<SilverDateTimePicker>("b6bd8a58-0d83-478f-918a-33af73aadbaa");
                SilverDatePicker dateContainer = userDefinedControl.GetComponentByID<SilverDatePicker>("1f4e6046-f240-4a67-a83f-c7d4531005d1");
                SilverTextBox testString = userDefinedControl.GetComponentByID<SilverTextBox>("5190c98e-1fdf-41fe-b511-33dd59f5cc74");

                SilverLabel formDateTime = dataFlowTestForm.GetComponentByID<SilverLabel>("983a6e91-a4a4-4be9-9476-f4250e293321");
                SilverLabel formDate = dataFlowTestForm.GetComponentByID<SilverLabel>("cf0683fc-0c39-4d10-a974-3cb445b3a8f2");
                SilverLabel formString = dataFlowTestForm.GetComponentByID<SilverLabel>("f4c17e28-54db-47b1-ba9f-63c5b4314474");
                SilverEventButton eventButton = dataFlowTestForm.GetComponentByID<SilverEventButton>("f449628a-d201-4e1e-91eb-7045de4f5131");

                FrameworkUnitTestAssertion.Assert(userDefinedControl.IsLoaded, "Fail: UserDefined control does not loaded on form");

                // Worked value: new DateTime(2019, 11, 24) formatted with en-US gives "11/24/2019
                // 12:00:00 AM". That string is typed into the date-time picker and is also the
                // text that both the date-time label and the date label must show, so the date
                // label is expected to include the midnight time part.
                DateTime cmpDate = new DateTime(2019, 11, 24);
                inputDateTimePicker.Text=cmpDate.ToString(new CultureInfo(Default_Culture));
                // In this round the date picker gets its date through the calendar rather than by
                // typing.
                dateContainer.DateControl.OpenCalendarAndSelectDate(cmpDate);
                testString.Text="decisions";
                // The event button sends the three current values to the form labels.
                eventButton.Click();
                formDateTime.AssertUntilTextMatch(cmpDate.ToString(new CultureInfo(Default_Culture)), "Fail: DateTime Value does not Passed into Dataflow from User Control");
                formDate.AssertUntilTextMatch(cmpDate.ToString(new CultureInfo(Default_Culture)), "Fail: Date Value does not Passed into Dataflow from User Control");
                formString.AssertUntilTextMatch("decisions", "Fail: String Value does not Passed into Dataflow from User Control");

                // Second round with another date and string, so values left over from the first
                // round would fail the checks.
                cmpDate = new DateTime(2018, 4, 22);
                inputDateTimePicker.Text = cmpDate.ToString(new CultureInfo(Default_Culture));
                // Here the date picker is filled by typing. ToString("d") uses the current
                // thread's culture rather than en-US, while the labels are still compared against
                // the en-US general string.
                dateContainer.Text = cmpDate.ToString("d");
                testString.Text = "admin";
                // The three labels are polled again for the second round's values.
                eventButton.Click();
                formDateTime.AssertUntilTextMatch(cmpDate.ToString(new CultureInfo(Default_Culture)), "Fail: DateTime Value does not Passed into Dataflow from User Control");
                formDate.AssertUntilTextMatch(cmpDate.ToString(new CultureInfo(Default_Culture)), "Fail: Date Value does not Passed into Dataflow from User Control");
                formString.AssertUntilTextMatch("admin", "Fail: String Value does not Passed into Dataflow from User Control");

                #endregion

            },null);
        }

        /// <summary>
        /// Checks hot-key triggers on user controls. On the first form, keys typed into a box of
        /// one user control move focus to the submit button, run a data flow that fills a second
        /// user control, and run validation. The second form repeats this with a user control that
        /// holds an event button, whose shortcut raises a validation on a sibling box.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // All lookups below go through this page object, on both forms.
                RunFlowPage keyTriggerTestForm = new RunFlowPage(driver, "f7ff5652-db68-11e8-9c52-902b34b3f4ae");

                DateTime testData = new DateTime();
                // The expected date of birth from the key-triggered data flow is 1 January 1992.
                testData = new DateTime(1992, 01, 01);

                //User defined in which the hot keys are typed
                UserDefined userDefinedWithTriggersApplied = keyTriggerTestForm.GetComponentByID<UserDefined>(@"570a9dac-8b9b-4d35-955b-9439b77ffc2a");
                // The keys are typed into this user control.
                FrameworkUnitTestAssertion.Assert(userDefinedWithTriggersApplied.IsLoaded,
                    "Fail: User Defined control as 'userDefinedWithTriggersApplied' is not loaded on form load");

                //User defined which gets data via hot key
                UserDefined userDefinedWithDataFlowAndValidationViaKeyTrigger = keyTriggerTestForm.GetComponentByID<UserDefined>(@"f193228d-f46d-4445-9454-79edfc75f093");
                // This user control receives the data from the key-triggered flow.
                FrameworkUnitTestAssertion.Assert(userDefinedWithDataFlowAndValidationViaKeyTrigger.IsLoaded,
                    "Fail: User Defined control as 'userDefinedWithDataFlowAndValidationViaKeyTrigger' is not loaded on form load");

                // The submit button is the target of the go-to-control key.
                SilverButton submitButtonOnFirstKeyTriggerForm = keyTriggerTestForm.GetComponentByID<SilverButton>(@"04a55103-283d-415f-a61d-6917ac3357be");

                // The two user controls embed the same form, so the same inner ids are resolved
                // through each parent.
                SilverTextBox firstNameOnUserDefinedWithTriggersApplied = userDefinedWithTriggersApplied.GetComponentByID<SilverTextBox>(@"9edd6dd6-044c-41cc-89d2-309f13da584a");
                SilverTextBox lastNameOnUserDefinedWithTriggersApplied = userDefinedWithTriggersApplied.GetComponentByID<SilverTextBox>(@"d6a44ef0-263f-4f43-91f9-d0d22d9d0a79");
                SilverNumberBox ageOnUserDefinedWithTriggersApplied  = userDefinedWithTriggersApplied.GetComponentByID<SilverNumberBox>(@"c0db6ef8-227c-4cb9-aae6-5fdaaed86fd4");
                SilverCheckBox isMarriedOnUserDefinedWithTriggersApplied = userDefinedWithTriggersApplied.GetComponentByID<SilverCheckBox>(@"41b61c66-2750-4780-92c0-87c16cffd83f");
                SilverNumberBox heightOnUserDefinedWithTriggersApplied  = userDefinedWithTriggersApplied.GetComponentByID<SilverNumberBox>(@"d7beebb6-2811-43ee-9184-1fad44240270");
                SilverDatePicker dateOfBirthOnUserDefinedWithTriggersApplied = userDefinedWithTriggersApplied.GetComponentByID<SilverDatePicker>(@"cdc8b81e-e325-44cf-97ad-fc5098581520");

                FrameworkUnitTestAssertion.Assert(firstNameOnUserDefinedWithTriggersApplied.IsLoaded,
                    "Fail: SilverTextBox as 'firstNameTxtBox' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(lastNameOnUserDefinedWithTriggersApplied.IsLoaded,
                    "Fail: SilverTextBox as 'lastNameTxtBox' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(ageOnUserDefinedWithTriggersApplied.IsLoaded,
                    "Fail: SilverNumberBox as 'ageNumberBox' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(isMarriedOnUserDefinedWithTriggersApplied.IsLoaded,
                    "Fail: SilverCheckBox as 'isMarriedCheckBox' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(heightOnUserDefinedWithTriggersApplied.IsLoaded,
                    "Fail: SilverNumberBox as 'heightNumberBox' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dateOfBirthOnUserDefinedWithTriggersApplied.IsLoaded,
                    "Fail: SilverDatePicker as 'dateOfBirthDatePicker' is not loaded on form load");

                // These point to the receiving user control's copies of the same six fields.
                SilverTextBox firstNameOnKeyTriggerUserDefined = userDefinedWithDataFlowAndValidationViaKeyTrigger.GetComponentByID<SilverTextBox>(@"9edd6dd6-044c-41cc-89d2-309f13da584a");
                SilverTextBox lastNameOnKeyTriggerUserDefined = userDefinedWithDataFlowAndValidationViaKeyTrigger.GetComponentByID<SilverTextBox>(@"d6a44ef0-263f-4f43-91f9-d0d22d9d0a79");
                SilverNumberBox ageOnKeyTriggerUserDefined = userDefinedWithDataFlowAndValidationViaKeyTrigger.GetComponentByID<SilverNumberBox>(@"c0db6ef8-227c-4cb9-aae6-5fdaaed86fd4");
                SilverCheckBox isMarriedOnKeyTriggerUserDefined = userDefinedWithDataFlowAndValidationViaKeyTrigger.GetComponentByID<SilverCheckBox>(@"41b61c66-2750-4780-92c0-87c16cffd83f");
                SilverNumberBox heightOnKeyTriggerUserDefined = userDefinedWithDataFlowAndValidationViaKeyTrigger.GetComponentByID<SilverNumberBox>(@"d7beebb6-2811-43ee-9184-1fad44240270");
                SilverDatePicker dateOfBirthOnKeyTriggerUserDefined = userDefinedWithDataFlowAndValidationViaKeyTrigger.GetComponentByID<SilverDatePicker>(@"cdc8b81e-e325-44cf-97ad-fc5098581520");

                FrameworkUnitTestAssertion.Assert(firstNameOnKeyTriggerUserDefined.IsLoaded,
                    "Fail: SilverTextBox as 'firstNameTxtBoxOnSecondUserControl' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(lastNameOnKeyTriggerUserDefined.IsLoaded,
                    "Fail: SilverTextBox as 'lastNameTxtBoxOnSecondUserControl' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(ageOnKeyTriggerUserDefined.IsLoaded,
                    "Fail: SilverNumberBox as 'ageNumberBoxOnSecondUserControl' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(isMarriedOnKeyTriggerUserDefined.IsLoaded,
                    "Fail: SilverCheckBox as 'isMarriedCheckBoxOnSecondUserControl' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(heightOnKeyTriggerUserDefined.IsLoaded,
                    "Fail: SilverNumberBox as 'heightNumberBoxOnSecondUserControl' is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(dateOfBirthOnKeyTriggerUserDefined.IsLoaded,
                    "Fail: SilverDatePicker as 'dateOfBirthDatePickerOnSecondUserControl' is not loaded on form load");

                //Test 1: Trigger Type: Hot key triggered function must work when hot key is pressed for the First user defined control with hot key being 'G'
                firstNameOnUserDefinedWithTriggersApplied.SetFocus();
                // Each key test first confirms that focus is in the first-name box, since the key
                // is typed there.
                FrameworkUnitTestAssertion.Assert(firstNameOnUserDefinedWithTriggersApplied.IsActiveWithWait(TimeSpan.FromSeconds(2)),
                    "Fail: FirstName textbox on the user defined control does not get focus after setting focus on it.");

                // Typing "G" must move focus to the form's submit button within one second.
                firstNameOnUserDefinedWithTriggersApplied.AppendText("G");

                FrameworkUnitTestAssertion.Assert(submitButtonOnFirstKeyTriggerForm.IsActiveWithWait(TimeSpan.FromSeconds(1)),
                        "Trigger Type - GoToControl not working. Submit button is expected to get focus after pressing 'G' when focus was on the user defined control.");

                //Test 2: Trigger Type: Run the data flow when pressing 'K' on the first user defined
                firstNameOnUserDefinedWithTriggersApplied.SetFocus();
                // Focus is put back into the first-name box, because the previous key moved it to
                // the button.
                FrameworkUnitTestAssertion.Assert(firstNameOnUserDefinedWithTriggersApplied.IsActiveWithWait(TimeSpan.FromSeconds(2)),
                    "Fail: FirstName textbox on the user defined control does not get focus after setting focus on it.");

                // "K" runs the data flow. The values are expected in the second user control, not
                // in the one where the key was typed.
                firstNameOnUserDefinedWithTriggersApplied.AppendText("K");

                // The first wait allows eight seconds and the others four.
                firstNameOnKeyTriggerUserDefined.AssertUntilTextMatch("Meera",
                    $"Fail: Trigger Type - RunDataFlow not working. FirstName value does not matched. " +
                    $"Expected: 'Meera' and Actual: '{firstNameOnUserDefinedWithTriggersApplied.Text}'.", TimeSpan.FromSeconds(8));

                lastNameOnKeyTriggerUserDefined.AssertUntilTextMatch("Joshi",
                    $"Fail: Trigger Type - RunDataFlow not working. LastName value does not matched. " +
                    $"Expected: 'Joshi' and Actual: '{lastNameOnUserDefinedWithTriggersApplied.Text}'.", TimeSpan.FromSeconds(4));

                FrameworkUnitTestAssertion.Assert(ageOnKeyTriggerUserDefined.IsIntValueMatched(25, TimeSpan.FromSeconds(4)),
                    $"Fail: Trigger Type - RunDataFlow not working. Age value does not matched. Expected: '25' and Actual: '{ageOnUserDefinedWithTriggersApplied.ValueAsInt}'");

                FrameworkUnitTestAssertion.Assert(isMarriedOnKeyTriggerUserDefined.IsCheckBoxValueMatchedWithWait(false, TimeSpan.FromSeconds(4)),
                    $"Fail: Trigger Type - RunDataFlow not working. IsMarried value does not matched. Expected: 'False' and Actual: '{isMarriedOnUserDefinedWithTriggersApplied.Value}'.");

                FrameworkUnitTestAssertion.Assert(heightOnKeyTriggerUserDefined.IsDecimalValueMatched(5.50M, TimeSpan.FromSeconds(4)),
                    $"Fail: Trigger Type - RunDataFlow not working. Height value does not matched. Expected: '5.50' and Actual: '{heightOnUserDefinedWithTriggersApplied.ValueAsDecimal}'");

                // The date check has no timeout, unlike the five checks before it.
                FrameworkUnitTestAssertion.Assert(dateOfBirthOnKeyTriggerUserDefined.DateControl.HasDateTimeValue(testData),
                    $"Fail: Trigger Type - RunDataFlow not working. DateOfBirth value does not matched. " +
                    $"Expected: '{testData}' and Actual:'{dateOfBirthOnUserDefinedWithTriggersApplied.DateControl.Value}'");

                //Test 3 : Trigger Type: Run Validation Rule When a key pressed
                firstNameOnUserDefinedWithTriggersApplied.SetFocus();
                FrameworkUnitTestAssertion.Assert(firstNameOnUserDefinedWithTriggersApplied.IsActiveWithWait(TimeSpan.FromSeconds(2)),
                    "Fail: FirstName textbox on the user defined control does not get focus after setting focus on it.");

                // "T" is typed, and the test then waits for a form submit. After that, the second
                // form's controls are looked up.
                firstNameOnUserDefinedWithTriggersApplied.AppendText("T");
                keyTriggerTestForm.WaitForFormSubmit();

                #region "User defined combined with Event buttons (trigger key on / trigger action)"

                // Second form: a user control with hot keys and an event button inside it.
                SilverButton submitButtonOnSecondKeyTriggerForm = keyTriggerTestForm.GetComponentByID<SilverButton>(@"665071a2-4459-4828-861d-ec58a637bfd0");
                UserDefined userDefinedWithHotKeysApplied = keyTriggerTestForm.GetComponentByID<UserDefined>(@"ab086910-2746-49a0-b0a0-f4d8529653a7");
                FrameworkUnitTestAssertion.Assert(userDefinedWithHotKeysApplied.IsLoaded, "Fail: User Defined control as 'userDefined' is not loaded on form load");

                //Test 1 - Gotocontrol
                submitButtonOnSecondKeyTriggerForm = keyTriggerTestForm.GetComponentByID<SilverButton>(@"665071a2-4459-4828-861d-ec58a637bfd0");
                // These inner ids differ from those on the first form.
                SilverTextBox firstNameOnUserDefinedWithHotKeysApplied = userDefinedWithHotKeysApplied.GetComponentByID<SilverTextBox>(@"de3f6886-d14a-4380-bdbd-eb295fca4f51");
                SilverTextBox lastNameOnUserDefinedWithHotKeysApplied = userDefinedWithHotKeysApplied.GetComponentByID<SilverTextBox>(@"f40e96db-461b-4db9-9c99-cb9c80a136b7");
                SilverCheckBox isMarriedOnUserDefinedWithHotKeysApplied = userDefinedWithHotKeysApplied.GetComponentByID<SilverCheckBox>(@"42a48a46-9808-4299-962f-347f47d9229f");
                SilverEventButton eventButtonOnUserDefinedWithHotKeysApplied = userDefinedWithHotKeysApplied.GetComponentByID<SilverEventButton>(@"8eb50d9c-d3f3-4fd7-ab24-7f029fb95022");

                FrameworkUnitTestAssertion.Assert(firstNameOnUserDefinedWithHotKeysApplied.IsLoaded, "Fail: SilverTextBox as 'firstNameTxtBox' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(lastNameOnUserDefinedWithHotKeysApplied.IsLoaded, "Fail: SilverTextBox as 'lastNameTxtBox' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(eventButtonOnUserDefinedWithHotKeysApplied.IsLoaded, "Fail: SilverEventButton as 'eventButton' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(isMarriedOnUserDefinedWithHotKeysApplied.IsLoaded, "Fail: SilverCheckBox as 'isMarriedCheckBox' is not loaded on form load");

                #region "Trigger Action:  Go To form  on second user defined control"
                //On second user defined control
                firstNameOnUserDefinedWithHotKeysApplied.SetFocus();
                // Focus is confirmed before each key is typed.
                FrameworkUnitTestAssertion.Assert(firstNameOnUserDefinedWithHotKeysApplied.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Fail: FirstName textbox on the user defined control does not get focus after setting focus on it.");
                firstNameOnUserDefinedWithHotKeysApplied.AppendText("G");
                // IsActive is read once, with no wait, right after "G" is typed. Focus must land
                // on the checkbox.
                FrameworkUnitTestAssertion.Assert(isMarriedOnUserDefinedWithHotKeysApplied.IsActive(),
                "Trigger Type - GoToControl not working. IsMarried checkbox is expected to get focus after pressing 'G' when focus was on the user defined control.");

                //Trigger Type: Run the data flow when pressing 'K' on second user defined control
                firstNameOnUserDefinedWithHotKeysApplied.SetFocus();
                FrameworkUnitTestAssertion.Assert(firstNameOnUserDefinedWithHotKeysApplied.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Fail: FirstName textbox on the user defined control does not get focus after setting focus on it.");
                // "K" here fills the same first-name box the key was typed into. The box is polled
                // for four seconds.
                firstNameOnUserDefinedWithHotKeysApplied.AppendText("K");
                firstNameOnUserDefinedWithHotKeysApplied.AssertUntilTextMatch("Bob", $"Fail: Trigger Type - RunDataFlow not working. LastName value does not matched. Expected: 'Bob' and Actual: '{firstNameOnUserDefinedWithHotKeysApplied.Text}'.", TimeSpan.FromSeconds(4));

                //Trigger Type : Run Validation Rule When a key pressed
                eventButtonOnUserDefinedWithHotKeysApplied.SetFocus();
                // The event button must hold focus before its shortcut key is sent.
                FrameworkUnitTestAssertion.Assert(eventButtonOnUserDefinedWithHotKeysApplied.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Fail: Event button on the user defined control does not get focus after setting focus on it.");
                // SendKey sends "T" to the focused event button. The validation must then appear
                // on the last-name box within four seconds.
                eventButtonOnUserDefinedWithHotKeysApplied.SendKey("T");

                FrameworkUnitTestAssertion.Assert(lastNameOnUserDefinedWithHotKeysApplied.HasValidationWithMessage("Validation Rule Broken", TimeSpan.FromSeconds(4)),
                    "Trigger Type - Trigger Action not working. LastName textbox is expected to show validation when event button is triggered via shortcut key");

              #endregion

                #endregion


            }, null);
        }

        /// <summary>
        /// Checks that a user control receives simple-typed inputs (date, text, number, checkbox)
        /// from the flow, and that a second user control shows a static image.
        /// </summary>
        [Test]
        public void SimpleTypesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowUserDefinedForSimpleTypesTest = new RunFlowPage(driver, "ef941cab-e9a4-11e9-9ec8-902b34b80ee3");
                // The spinner must be gone before the controls are looked up.
                runFlowUserDefinedForSimpleTypesTest.WaitUntilSpinnerGone();

                UserDefined userControlWithSimpleTypes = runFlowUserDefinedForSimpleTypesTest.GetComponentByID<UserDefined>(@"69a61ce9-a699-4002-8517-e7a2c9dd95d2");
                UserDefined userControlWithImage = runFlowUserDefinedForSimpleTypesTest.GetComponentByID<UserDefined>(@"881fd720-d642-4840-9226-6af3e42bc6eb");

                // Both user controls must load before their inner controls are used.
                FrameworkUnitTestAssertion.Assert(userControlWithSimpleTypes.IsLoaded, "Fail: User defined control with simple types is not loaded ");
                FrameworkUnitTestAssertion.Assert(userControlWithImage.IsLoaded, "Fail: User defined control with satic image is not loaded");

                SilverDatePicker date = userControlWithSimpleTypes.GetComponentByID<SilverDatePicker>(@"b451519c-c22a-45e7-a4b9-8daad0c1edb5");
                SilverTextBox text = userControlWithSimpleTypes.GetComponentByID<SilverTextBox>(@"9eaeeb9f-fa00-4332-804f-d82a6f309426");
                SilverCheckBox checkbox = userControlWithSimpleTypes.GetComponentByID<SilverCheckBox>(@"235bbbf1-e163-4868-8144-17020e067a92");
                SilverNumberBox number = userControlWithSimpleTypes.GetComponentByID<SilverNumberBox>(@"2bff1c88-23c3-4da7-a1e0-fa62bbdef449");
                SilverImage image = userControlWithImage.GetComponentByID<SilverImage>(@"a5164012-d8e1-48ab-95cb-edbfafa90b23");

                FrameworkUnitTestAssertion.Assert(image.IsLoaded, "Fail: Image is not loaded in user defined control");
                FrameworkUnitTestAssertion.Assert(date.IsLoaded, "Fail: Date picker is not loaded in user defined control");
                FrameworkUnitTestAssertion.Assert(text.IsLoaded, "Fail: Textbox is not loaded in user defined control");
                FrameworkUnitTestAssertion.Assert(checkbox.IsLoaded, "Fail: Checkbox is not loaded in user defined control");
                FrameworkUnitTestAssertion.Assert(number.IsLoaded, "Fail: Numberbox is not loaded in user defined control");

                // Expected date: 8 October 1994 at midnight. The picker is compared with
                // HasDateTimeValue and the text box is polled. The number box uses
                // IsIntValueMatched with no timeout argument, and the checkbox is read once.
                DateTime dt = new DateTime(1994, 10, 08, 0, 0, 0);
                FrameworkUnitTestAssertion.Assert(date.DateControl.HasDateTimeValue(dt), $"Fail: DateTime value does not matched. Expected DateTime:'{dt}' Getting:'{date.DateControl.Value}'");
                text.AssertUntilTextMatch("John", "Textbox value does not matched");
                FrameworkUnitTestAssertion.Assert(number.IsIntValueMatched(25), "Number-box value does not matched");
                FrameworkUnitTestAssertion.Assert(checkbox.Value == true, $"Fail: Checkbox value does not matched, Expected: 'true' but Actual: {checkbox.Value}");
            }, null);
        }

        /// <summary>
        /// Checks initial and rule-driven visibility and enablement of user controls, and of a
        /// number box inside one. A text box on the form drives the user-control rules. A text box
        /// inside a user control drives the number box's rule.
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage visibilityTest = new RunFlowPage(driver, "d4906a3c-9c1c-11ea-aa29-408d5c973c5c");
                // The portal spinner must be gone before the lookups.
                visibilityTest.WaitForPortalSpinner();

                UserDefined userDefinedWithInitiallyVisibleAndEnabledSetAsFalse = visibilityTest.GetComponentByID<UserDefined>(@"99120154-1fcd-4350-9f2f-3105fa86d367");
                UserDefined userDefinedWithInitiallyEnableSetAsFalse = visibilityTest.GetComponentByID<UserDefined>(@"2828b5be-5a07-482e-98c9-a2d1443c1c78");
                UserDefined userDefinedWithVisibilityAndEnabled = visibilityTest.GetComponentByID<UserDefined>(@"28c1ee8b-ec01-4a2f-bd67-ef59e116a3f7");
                UserDefined userDefinedWithValueHidden = visibilityTest.GetComponentByID<UserDefined>(@"f3dce3f6-183b-48de-93df-62e6821ef5df");
                UserDefined userDefinedWithSimpleTypes = visibilityTest.GetComponentByID<UserDefined>(@"2a45f783-490f-4f56-b7a8-9f307c52c165");
                // These two controls are resolved inside one user control. The trigger box below
                // is on the form.
                SilverTextBox inputControl = userDefinedWithSimpleTypes.GetComponentByID<SilverTextBox>(@"de7c1fe9-17eb-4ee8-af1a-584ff7518b15");
                SilverNumberBox disabledControlWithValueHidden = userDefinedWithSimpleTypes.GetComponentByID<SilverNumberBox>(@"11aa2408-bb3b-4c52-986b-10c5dc02baab");
                SilverTextBox triggerTextBox = visibilityTest.GetComponentByID<SilverTextBox>(@"0c5f4381-d6d1-4fef-b86f-18762976da18");

                // Startup states: the first two user controls follow their initial settings. The
                // rule-driven ones start hidden or disabled, and the disabled one also hides its
                // value.
                FrameworkUnitTestAssertion.Assert(userDefinedWithInitiallyVisibleAndEnabledSetAsFalse.IsHiddenWithWait(), "Fail: User Defined is still visible even after initially visible property set as false");
                FrameworkUnitTestAssertion.Assert(userDefinedWithInitiallyEnableSetAsFalse.IsDisabledWithWait(), "Fail: User Defined is still enable even after initially enable property set as false");
                FrameworkUnitTestAssertion.Assert(userDefinedWithVisibilityAndEnabled.IsHiddenWithWait(), "Fail: User Defined is still visible even after rule evaluates false");
                FrameworkUnitTestAssertion.Assert(userDefinedWithValueHidden.IsDisabledWithWait(), "Fail: User Defined is still enable even after rule evaluates false");
                FrameworkUnitTestAssertion.Assert(userDefinedWithValueHidden.IsValueHiddenWhenControlIsDisabled(), "Fail: User Defined value is not hidden even after IsValueHiddenWhenControlIsDisabled property set as true");

                // Trace: "admin" makes the rule true, so the rule-driven user control shows, and
                // the other one enables and reveals its value. Any other text reverts both; a
                // second value is used here to show it.
                triggerTextBox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(userDefinedWithVisibilityAndEnabled.IsVisibleWithWait(),
                    "Fail: User Defined is still hidden even after rule evaluates true");
                FrameworkUnitTestAssertion.Assert(userDefinedWithValueHidden.IsEnabledWithWait(),
                    "Fail: User Defined is still disable even after rule evaluates true");
                FrameworkUnitTestAssertion.Assert(!userDefinedWithValueHidden.IsValueHiddenWhenControlIsDisabled(),
                    "Fail: User Defined value should not be hidden after rule evaluates true");

                // Any value other than "admin" must undo all three changes.
                triggerTextBox.Text = "decisions";
                FrameworkUnitTestAssertion.Assert(userDefinedWithVisibilityAndEnabled.IsHiddenWithWait(),
                    "Fail: User Defined is still visible even after rule evaluates false");
                FrameworkUnitTestAssertion.Assert(userDefinedWithValueHidden.IsDisabledWithWait(),
                    "Fail: User Defined is still enable even after rule evaluates false");
                FrameworkUnitTestAssertion.Assert(userDefinedWithValueHidden.IsValueHiddenWhenControlIsDisabled(),
                    "Fail: User Defined value is not hidden even after IsValueHiddenWhenControlIsDisabled property set as true");
                // The number box inside the user control is still disabled, with its value hidden,
                // because its own rule is driven by a different box.
                FrameworkUnitTestAssertion.Assert(disabledControlWithValueHidden.IsDisabledWithWait(),
                    "Fail: Numberbox in User Defined is still enable even after rule evaluates false");
                FrameworkUnitTestAssertion.Assert(disabledControlWithValueHidden.IsValueHiddenWhenControlIsDisabled(),
                    "Fail: Numberbox in User Defined value is not hidden even after IsValueHiddenWhenControlIsDisabled property set as true");
                // The inner text box toggles the number box the same way: "admin" enables it and
                // shows its value, and another value disables it and hides the value again.
                inputControl.Text = "admin";
                FrameworkUnitTestAssertion.Assert(disabledControlWithValueHidden.IsEnabledWithWait(),
                    "Fail: Numberbox in User Defined is still disable even after rule evaluates true");
                FrameworkUnitTestAssertion.Assert(!disabledControlWithValueHidden.IsValueHiddenWhenControlIsDisabled(),
                    "Fail: Numberbox in User Defined value is hidden even after rule evaluates true");
                inputControl.Text = "decisions";
                FrameworkUnitTestAssertion.Assert(disabledControlWithValueHidden.IsDisabledWithWait(),
                    "Fail: Numberbox in User Defined is still enable even after rule evaluates false");
                FrameworkUnitTestAssertion.Assert(disabledControlWithValueHidden.IsValueHiddenWhenControlIsDisabled(),
                    "Fail: Numberbox in User Defined value is not hidden even after IsValueHiddenWhenControlIsDisabled property set as true");
            }, null);
        }

        /// <summary>
        /// Checks that a value sent back from a sub-dialog into a user control's text box triggers
        /// that box's value-change handling. The first half opens the sub-dialog from a button on
        /// the main form, and the second half from a button inside the user control's form. In each
        /// half, a non-"admin" value must copy to the second box, hide one label, disable the other
        /// and raise a validation. "admin" must reverse all of that.
        /// </summary>
        [Test]
        public void SubDialogTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage subDialogUserDefinedTest = new RunFlowPage(driver, "0284cb90-cac7-11ea-9ce3-902b34b3f4ae");
                // The portal spinner must be gone before the first lookups.
                subDialogUserDefinedTest.WaitForPortalSpinner();

                SilverButton changeButtonOnFirstForm = subDialogUserDefinedTest.GetComponentByID<SilverButton>(@"3848038e-31c6-436d-b794-d4da93ffe31b");
                FrameworkUnitTestAssertion.Assert(changeButtonOnFirstForm.IsLoaded, "Button on the first form is not loaded");
                SilverSubDataFlowButton openSubDialogOnMainForm = subDialogUserDefinedTest.GetComponentByID<SilverSubDataFlowButton>(@"43ce92a7-5d80-4512-8df8-3570dea8cfb0");
                FrameworkUnitTestAssertion.Assert(openSubDialogOnMainForm.IsLoaded, "Sub-Dialog button is not loaded on first form");
                UserDefined userDefinedWithSimpleTypes = subDialogUserDefinedTest.GetComponentByID<UserDefined>(@"d76ec607-6bcc-48ae-8245-a9b7656530ac");
                FrameworkUnitTestAssertion.Assert(userDefinedWithSimpleTypes.IsLoaded, "User-Defined control not loaded on the first form");

                SilverTextBox firstTextBoxOnUserDefinedWithSimpleTypes = userDefinedWithSimpleTypes.GetComponentByID<SilverTextBox>("47b405de-ffe1-4f93-8d6e-ea4f66d680b7");
                SilverTextBox secondTextBoxOnUserDefinedWithSimpleTypes = userDefinedWithSimpleTypes.GetComponentByID<SilverTextBox>("12f4f93c-fc8c-48d0-b827-b6a008b8023f");
                SilverLabel labelOnFormOneWhichHasVisibilityRuleApplied = userDefinedWithSimpleTypes.GetComponentByID<SilverLabel>("27a30e5b-a7b1-40f5-8d80-85ea716ac851");
                SilverLabel labelOnFormTwoWhichIsHiddenOnFormLoad = userDefinedWithSimpleTypes.GetComponentByID<SilverLabel>("c47aa3b0-1300-4a1c-acba-d46e3bc4c871");

                // At load both boxes are empty and both labels are enabled and visible. This is
                // the starting state each half relies on.
                FrameworkUnitTestAssertion.Assert(firstTextBoxOnUserDefinedWithSimpleTypes.Text == string.Empty, $"Fail: TextBox1 value does not match on form load. Expected empty value but getting '{firstTextBoxOnUserDefinedWithSimpleTypes.Text}'");
                FrameworkUnitTestAssertion.Assert(secondTextBoxOnUserDefinedWithSimpleTypes.Text == string.Empty, $"Fail: TextBox2 value does not match on form load. Expected empty value but getting '{secondTextBoxOnUserDefinedWithSimpleTypes.Text}'");
                FrameworkUnitTestAssertion.Assert(labelOnFormOneWhichHasVisibilityRuleApplied.IsEnabledWithWait(),
                   "Fail: SilverLabel is expected to be enable but it is disabled on form load even when Run Rule At Startup is set to false.");
                FrameworkUnitTestAssertion.Assert(labelOnFormTwoWhichIsHiddenOnFormLoad.IsVisible(),
                   "Fail: SilverLabel is expected to be visible but it is hidden on form load even when Run Rule At Startup is set to false.");

                openSubDialogOnMainForm.Click();
                // The sub-dialog opens on the same page object. Its controls are looked up after
                // the spinner clears.
                subDialogUserDefinedTest.WaitUntilSpinnerGone();

                SilverTextBox textBoxOnSubDialog = subDialogUserDefinedTest.GetComponentByID<SilverTextBox>(@"7c862555-60d6-4a00-b84c-ddd7b9eb1485");
                FrameworkUnitTestAssertion.Assert(textBoxOnSubDialog.IsLoaded, "Fail: TextBox on sub-dialog is not loaded");
                SilverButton changeButtonOnSubDialogForm = subDialogUserDefinedTest.GetComponentByID<SilverButton>(@"298ae722-2bfd-4c7e-b925-2cedf1dfc8a3");
                FrameworkUnitTestAssertion.Assert(changeButtonOnSubDialogForm.IsLoaded, "Fail: Change button on sub-dialog is not loaded");

                // Typing, tabbing out and clicking the change button sends the value back. The
                // spinner wait marks the return to the main form.
                textBoxOnSubDialog.Text = "Martin";
                textBoxOnSubDialog.Tabout();
                changeButtonOnSubDialogForm.Click();
                subDialogUserDefinedTest.WaitUntilSpinnerGone();

                firstTextBoxOnUserDefinedWithSimpleTypes.AssertUntilTextMatch("Martin", "TextBox1 value on user defined control does not match when it gets value from the sub-dialog form");
                // The second box is filled by a data flow that runs when the first box's value
                // changes, so it must end with the same text.
                secondTextBoxOnUserDefinedWithSimpleTypes.AssertUntilTextMatch("Martin", "TextBox2 value on user defined control does not match. Data flow does not get triggered via RunOnValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present on the main form.");
                FrameworkUnitTestAssertion.Assert(labelOnFormTwoWhichIsHiddenOnFormLoad.IsHiddenWithWait(),
                    "Fail: SilverLabel is expected to get hidden but it is visible. Visibility rule does not get triggered via RunOnValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present on the main form.");
                FrameworkUnitTestAssertion.Assert(labelOnFormOneWhichHasVisibilityRuleApplied.IsDisabledWithWait(),
                    "Fail: SilverLabel is expected to get disabled but it is enabled. Visibility rule does not get triggered via RunOnValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present on the main form.");
                // A non-"admin" value breaks the rule on the second box.
                FrameworkUnitTestAssertion.Assert(secondTextBoxOnUserDefinedWithSimpleTypes.HasValidationWithMessage("Validation Rule Broken"),
                    "Fail: No validation is shown on TextBox2 even when rule evaluates false. Validation rule does not get triggered via RunOnValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present on the main form.");

                // Second trip: the sub-dialog's controls are looked up again, because a new
                // sub-dialog form is opened.
                openSubDialogOnMainForm.Click();
                subDialogUserDefinedTest.WaitUntilSpinnerGone();

                textBoxOnSubDialog = subDialogUserDefinedTest.GetComponentByID<SilverTextBox>(@"7c862555-60d6-4a00-b84c-ddd7b9eb1485");
                FrameworkUnitTestAssertion.Assert(textBoxOnSubDialog.IsLoaded, "Fail: TextBox on sub-dialog is not loaded");
                changeButtonOnSubDialogForm = subDialogUserDefinedTest.GetComponentByID<SilverButton>(@"298ae722-2bfd-4c7e-b925-2cedf1dfc8a3");
                FrameworkUnitTestAssertion.Assert(changeButtonOnSubDialogForm.IsLoaded, "Fail: Change button on sub-dialog is not loaded");

                textBoxOnSubDialog.Text = "admin";
                textBoxOnSubDialog.Tabout();
                changeButtonOnSubDialogForm.Click();
                subDialogUserDefinedTest.WaitUntilSpinnerGone();

                // "admin" must reverse every effect of the first trip.
                firstTextBoxOnUserDefinedWithSimpleTypes.AssertUntilTextMatch("admin", "TextBox1 value on user defined control does not match when it gets value from the sub-dialog form");
                secondTextBoxOnUserDefinedWithSimpleTypes.AssertUntilTextMatch("admin", "TextBox2 value on user defined control does not match. Data flow does not get triggered via RunOnValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present on the main form.");
                FrameworkUnitTestAssertion.Assert(labelOnFormTwoWhichIsHiddenOnFormLoad.IsVisibleWithWait(),
                    "Fail: SilverLabel is expected to get visible but it is hidden. Visibility rule does not get triggered via RunOnValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present on the main form.");
                FrameworkUnitTestAssertion.Assert(labelOnFormOneWhichHasVisibilityRuleApplied.IsEnabledWithWait(),
                    "Fail: SilverLabel is expected to get enabled but it is disabled. Visibility rule does not get triggered via RunOnValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present on the main form.");
                FrameworkUnitTestAssertion.Assert(secondTextBoxOnUserDefinedWithSimpleTypes.HasNoValidations(),
                    "Fail: Validation is shown on TextBox2 even when rule evaluates true. Validation rule does not get triggered via RunOnValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present on the main form.");

                // Moves to the second form, where the user control contains its own sub-dialog
                // button. The same inner ids are resolved through the new user control.
                changeButtonOnFirstForm.Click();
                subDialogUserDefinedTest.WaitForFormSubmit();

                SilverButton changeButtonOnSecondForm = subDialogUserDefinedTest.GetComponentByID<SilverButton>(@"5a60593a-9c7e-4c00-8a92-a43a0290330e");
                FrameworkUnitTestAssertion.Assert(changeButtonOnSecondForm.IsLoaded, "Button on the second is not loaded");
                UserDefined userDefinedWithSubDialog = subDialogUserDefinedTest.GetComponentByID<UserDefined>(@"d0a13518-68bf-4015-bc42-522a605fcd58");
                FrameworkUnitTestAssertion.Assert(userDefinedWithSubDialog.IsLoaded, "User-Defined control not loaded on the second form");
                SilverSubDataFlowButton openSubDialogOnUserDefinedForm = userDefinedWithSubDialog.GetComponentByID<SilverSubDataFlowButton>(@"269b9e67-c4ba-45e8-a9ac-d4c5763e6272");
                FrameworkUnitTestAssertion.Assert(openSubDialogOnUserDefinedForm.IsLoaded, "Sub-Dialog button is not loaded within UserDefinedForm");

                firstTextBoxOnUserDefinedWithSimpleTypes = userDefinedWithSubDialog.GetComponentByID<SilverTextBox>("47b405de-ffe1-4f93-8d6e-ea4f66d680b7");
                secondTextBoxOnUserDefinedWithSimpleTypes = userDefinedWithSubDialog.GetComponentByID<SilverTextBox>("12f4f93c-fc8c-48d0-b827-b6a008b8023f");
                labelOnFormOneWhichHasVisibilityRuleApplied = userDefinedWithSubDialog.GetComponentByID<SilverLabel>("27a30e5b-a7b1-40f5-8d80-85ea716ac851");
                labelOnFormTwoWhichIsHiddenOnFormLoad = userDefinedWithSubDialog.GetComponentByID<SilverLabel>("c47aa3b0-1300-4a1c-acba-d46e3bc4c871");

                // The same empty and enabled/visible starting state is required on the second
                // form.
                FrameworkUnitTestAssertion.Assert(firstTextBoxOnUserDefinedWithSimpleTypes.Text == string.Empty, $"Fail: TextBox1 value does not match on form load. Expected empty value but getting '{firstTextBoxOnUserDefinedWithSimpleTypes.Text}'");
                FrameworkUnitTestAssertion.Assert(secondTextBoxOnUserDefinedWithSimpleTypes.Text == string.Empty, $"Fail: TextBox2 value does not match on form load. Expected empty value but getting '{secondTextBoxOnUserDefinedWithSimpleTypes.Text}'");
                FrameworkUnitTestAssertion.Assert(labelOnFormOneWhichHasVisibilityRuleApplied.IsEnabledWithWait(),
                   "Fail: SilverLabel is expected to be enable but it is disabled on form load even when Run Rule At Startup is set to false.");
                FrameworkUnitTestAssertion.Assert(labelOnFormTwoWhichIsHiddenOnFormLoad.IsVisible(),
                   "Fail: SilverLabel is expected to be visible but it is hidden on form load even when Run Rule At Startup is set to false.");

                // This time the sub-dialog is opened from inside the user control.
                openSubDialogOnUserDefinedForm.Click();
                subDialogUserDefinedTest.WaitUntilSpinnerGone();

                textBoxOnSubDialog = subDialogUserDefinedTest.GetComponentByID<SilverTextBox>(@"7c862555-60d6-4a00-b84c-ddd7b9eb1485");
                FrameworkUnitTestAssertion.Assert(textBoxOnSubDialog.IsLoaded, "Fail: TextBox on sub-dialog form is not loaded");
                changeButtonOnSubDialogForm = subDialogUserDefinedTest.GetComponentByID<SilverButton>(@"298ae722-2bfd-4c7e-b925-2cedf1dfc8a3");
                FrameworkUnitTestAssertion.Assert(changeButtonOnSubDialogForm.IsLoaded, "Fail: Change button on sub-dialog form is not loaded");

                textBoxOnSubDialog.Text = "Bob";
                textBoxOnSubDialog.Tabout();
                changeButtonOnSubDialogForm.Click();
                subDialogUserDefinedTest.WaitUntilSpinnerGone();

                // The same four effects are expected as in the first half, now raised from inside
                // the user control.
                firstTextBoxOnUserDefinedWithSimpleTypes.AssertUntilTextMatch("Bob", "TextBox1 value on user defined control does not match when it gets value from the sub-dialog form");
                secondTextBoxOnUserDefinedWithSimpleTypes.AssertUntilTextMatch("Bob", "TextBox2 value on user defined control does not match. Data flow as ActiveFormFlows does not get triggered via ValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present within user-defined form.");
                FrameworkUnitTestAssertion.Assert(labelOnFormTwoWhichIsHiddenOnFormLoad.IsHiddenWithWait(),
                    "Fail: SilverLabel is expected to get hidden but it is visible. Visibility rule as Legacy does not get triggered via ValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present within user-defined form.");
                FrameworkUnitTestAssertion.Assert(labelOnFormOneWhichHasVisibilityRuleApplied.IsDisabledWithWait(),
                    "Fail: SilverLabel is expected to get disabled but it is enabled. Visibility rule as Legacy does not get triggered via RunOnValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present within user-defined form.");
                FrameworkUnitTestAssertion.Assert(secondTextBoxOnUserDefinedWithSimpleTypes.HasValidationWithMessage("Validation Rule Broken"),
                    "Fail: No validation is shown on TextBox2 even when rule evaluates false. Validation rule does not get triggered via both RunOnValueChange and ValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present within user-defined form.");

                // Second trip of the second half, with "admin" expected to undo the effects again.
                openSubDialogOnUserDefinedForm.Click();
                subDialogUserDefinedTest.WaitUntilSpinnerGone();

                textBoxOnSubDialog = subDialogUserDefinedTest.GetComponentByID<SilverTextBox>(@"7c862555-60d6-4a00-b84c-ddd7b9eb1485");
                FrameworkUnitTestAssertion.Assert(textBoxOnSubDialog.IsLoaded, "Fail: TextBox on sub-dialog form is not loaded");
                changeButtonOnSubDialogForm = subDialogUserDefinedTest.GetComponentByID<SilverButton>(@"298ae722-2bfd-4c7e-b925-2cedf1dfc8a3");
                FrameworkUnitTestAssertion.Assert(changeButtonOnSubDialogForm.IsLoaded, "Fail: Change button on sub-dialog form is not loaded");

                textBoxOnSubDialog.Text = "admin";
                textBoxOnSubDialog.Tabout();
                changeButtonOnSubDialogForm.Click();
                subDialogUserDefinedTest.WaitUntilSpinnerGone();

                firstTextBoxOnUserDefinedWithSimpleTypes.AssertUntilTextMatch("admin", "TextBox1 value on user defined control does not match when it gets value from the sub-dialog form");
                secondTextBoxOnUserDefinedWithSimpleTypes.AssertUntilTextMatch("admin", "TextBox2 value on user defined control does not match. Data flow as ActiveFormFlows does not get triggered via ValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present within user-defined form.");
                FrameworkUnitTestAssertion.Assert(labelOnFormTwoWhichIsHiddenOnFormLoad.IsVisibleWithWait(),
                    "Fail: SilverLabel is expected to get visible but it is hidden. Visibility rule as Legacy does not get triggered via ValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present within user-defined form.");
                FrameworkUnitTestAssertion.Assert(labelOnFormOneWhichHasVisibilityRuleApplied.IsEnabledWithWait(),
                    "Fail: SilverLabel is expected to get enabled but it is disabled. Visibility rule as Legacy does not get triggered via RunOnValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button present within user-defined form.");
                FrameworkUnitTestAssertion.Assert(secondTextBoxOnUserDefinedWithSimpleTypes.HasNoValidations(),
                    "Fail: Validation is shown on TextBox2 even when rule evaluates true. Validation rule does not get triggered via both RunOnValueChange and ValueChange event of TextBox1 which gets value via Sub-Dialog form when sub-dialog button within user-defined form.");
                
            }, null);
        }

        /// <summary>
        /// Checks a combo inside a user control whose list comes from typed text. Clicking shows a
        /// list that lacks a value until that value is typed; typed values can then be selected;
        /// and a typed value stays in the list after another item is picked.
        /// </summary>
        [Test]
        public void DropDownListInputSourceTypedTextInUserDefined()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage userDefinedTestPage = new RunFlowPage(driver, "914c6a8b-a4d5-11ea-9832-441ca8e4147e");
                // The portal spinner must be gone before the lookups.
                userDefinedTestPage.WaitForPortalSpinner();

                UserDefined userDefinedControl = userDefinedTestPage.GetComponentByID<UserDefined>("4845accb-ad2c-4592-b5e9-c72168210023"); //UserDefinedTestForm01 - user-defined control
                FrameworkUnitTestAssertion.Assert(userDefinedControl.IsLoaded, "Fail: UserDefined is not loaded");

                SilverCombo combo = userDefinedControl.GetComponentByID<SilverCombo>("a05e02ec-2b74-4e45-999c-f1f0f0dbb72b");
                FrameworkUnitTestAssertion.Assert(combo.IsLoaded, "Fail: SilverCombo is not loaded");

                //Click on the arrow button and check dropdown list population
                combo.Click();
                // Before anything is typed, the open list must not contain "India". The click that
                // follows comes before the typing.
                FrameworkUnitTestAssertion.Assert(combo.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element.");
                FrameworkUnitTestAssertion.Assert(!combo.IsInList("India"), "Fail: Combo box list does not Show currect value.");
                combo.Click();

                //Type value in the field inside drop-down and check population
                combo.Text = "India";
                // Typing alone must open the list with the typed value in it.
                FrameworkUnitTestAssertion.Assert(combo.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element.");
                FrameworkUnitTestAssertion.Assert(combo.IsInList("India"), "Fail: Combo box list does not Show currect value.");

                //Selecting value from the list
                combo.SelectItem("India");
                //Assert the selected value
                FrameworkUnitTestAssertion.Assert(combo.SelectedItem() == "India", $"Selected item should be 'India' but getting: '{combo.SelectedItem()}'");
                // SelectedItem() and Text must both return the chosen value.
                FrameworkUnitTestAssertion.Assert(combo.Text == "India", $"Selected item should be 'India' but getting: '{combo.Text}'");

                //Adding few dropdown values without typing - clicking on dropdown list items
                combo.SelectItem("Lisa");
                // "Lisa" is picked, which is a different item from the one just typed. "Kane" has
                // not been typed yet, so it must be missing from the reopened list.
                combo.Click();
                //Assert for the drop-down list population
                FrameworkUnitTestAssertion.Assert(combo.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element.");
                FrameworkUnitTestAssertion.Assert(!combo.IsInList("Kane"), "Fail: Combo box list does not Show currect value.");

                //Typing value in a filed option single click open inside the conbox list
                combo.Click();
                // The current value is cleared before the new text is typed.
                combo.ClearDropDownValue();
                combo.Text = "Kane";
                FrameworkUnitTestAssertion.Assert(combo.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element.");
                // The newly typed value must appear in the open list.
                FrameworkUnitTestAssertion.Assert(combo.IsInList("Kane"), "Fail: Combo box list does not Show currect value.");

                //Selecting items from the list
                combo.SelectItem("Kane");

                //Adding few dropdown values without typing - clicking on dropdown list items
                combo.SelectItem("Lisa");
                // The list is reopened after "Lisa" is picked again.
                combo.Click();
                //Assert for the drop-down list population
                FrameworkUnitTestAssertion.Assert(combo.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element.");
                // The typed value must remain in the list even after another item is selected.
                FrameworkUnitTestAssertion.Assert(combo.IsInList("Kane"), "Fail: Combo box list does not Show currect value.");
            }, null);
        }

        /// <summary>
        /// Checks list controls and a data grid inside user controls. Values chosen in an
        /// auto-complete box, radio button list, multi-select, checkbox list and combo, plus the
        /// selected grid row, must reach the next form's boxes and radio button lists after a
        /// submit. Adding and removing grid rows through the grid's buttons must change the row
        /// count.
        /// </summary>
        [Test]
        public void UserDefinedWithListControls()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage userDefinedWithListControlsTest = new RunFlowPage(driver, "fde30944-e2b2-11ea-9cea-902b34b3f4ae");
                // The portal spinner must be gone before the lookups.
                userDefinedWithListControlsTest.WaitForPortalSpinner();

                UserDefined userDefinedWithMultipleListControls = userDefinedWithListControlsTest.GetComponentByID<UserDefined>("329fb6cf-4a28-43e0-9351-9c9594118924");
                FrameworkUnitTestAssertion.Assert(userDefinedWithMultipleListControls.IsLoaded, "Fail: User Defined control with multiple list controls on it is not loaded on form load");

                SilverCombo comboInsideUserDefined = userDefinedWithMultipleListControls.GetComponentByID<SilverCombo>("985469e8-857a-42b0-a035-f3cf3010fa6b");
                FrameworkUnitTestAssertion.Assert(comboInsideUserDefined.IsLoaded, "Fail: ComboBox within user defined form is not loaded");
                SilverCheckBoxList checkBoxListInsideUserDefined = userDefinedWithMultipleListControls.GetComponentByID<SilverCheckBoxList>("5e1c492d-26a1-4759-bfdb-1ac0ae988e8a");
                FrameworkUnitTestAssertion.Assert(checkBoxListInsideUserDefined.IsLoaded, "Fail: CheckBoxList within user defined form is not loaded");
                SilverRadioButtonList radioButtonListInsideUserDefined = userDefinedWithMultipleListControls.GetComponentByID<SilverRadioButtonList>("32d6f450-d0e6-4f83-914f-fa0b96ce46e7");
                FrameworkUnitTestAssertion.Assert(radioButtonListInsideUserDefined.IsLoaded, "Fail: RadioButtonList within user defined form is not loaded");
                SilverMultiSelectDropdown multiSelectDropdownInsideUserDefined = userDefinedWithMultipleListControls.GetComponentByID<SilverMultiSelectDropdown>("9fec4fa8-e16e-4648-90da-ff366a451f34");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownInsideUserDefined.IsLoaded, "Fail: MultiSelectDropdown within user defined form is not loaded");
                SilverAutoCompleteBox autoCompleteBoxInsideUserDefined = userDefinedWithMultipleListControls.GetComponentByID<SilverAutoCompleteBox>("55ba4462-5cb8-4961-a163-cc12b4c8ef1f");
                // IsLoaded is a method on the auto-complete box, while it is a property on the
                // other controls.
                FrameworkUnitTestAssertion.Assert(autoCompleteBoxInsideUserDefined.IsLoaded(), "Fail: AutoCompleteBox within user defined form is not loaded");

                //Sample test for Add button inside the Data grid, remove button Inside the Data Grid.
                UserDefined userDefinedWithDataGridControl = userDefinedWithListControlsTest.GetComponentByID<UserDefined>("b281b4de-46e3-4312-8e04-9c9a6a0912d8");
                FrameworkUnitTestAssertion.Assert(userDefinedWithDataGridControl.IsLoaded, "Fail: User Defined control with data grid control on it is not loaded on form load");

                SilverDynamicDataGrid dataGridInsideUserDefined = userDefinedWithDataGridControl.GetComponentByID<SilverDynamicDataGrid>(@"5be34dd8-5f0a-4666-addc-b62975ae9273");
                // The grid's mode is set before the row selections below.
                dataGridInsideUserDefined.SetDataGridMode(DataGridMode.SingleSelect);
                FrameworkUnitTestAssertion.Assert(dataGridInsideUserDefined.IsLoaded, "Fail: Data grid which gets data via data flow at startup is not loaded");
                SilverDynamicDataGridAddButton addButtonInsideUserDefined = userDefinedWithDataGridControl.GetComponentByID<SilverDynamicDataGridAddButton>(@"7636f3c3-b70d-479e-9dcc-895004bcc59f");
                FrameworkUnitTestAssertion.Assert(addButtonInsideUserDefined.IsLoaded, "Fail: SilverDynamicDataGridAddButton control on it is not loaded on user defined on form load");
                SilverDynamicDataGridRemoveButton removeButtonInsideUserDefined = userDefinedWithDataGridControl.GetComponentByID<SilverDynamicDataGridRemoveButton>(@"660d9fb9-8ff6-465d-a91a-55827fdeb038");
                FrameworkUnitTestAssertion.Assert(removeButtonInsideUserDefined.IsLoaded, "Fail: SilverDynamicDataGridRemoveButton control on it is not loaded on user defined on form load");

                SilverButton changeButton = userDefinedWithListControlsTest.GetComponentByID<SilverButton>(@"78d333c7-151e-46f3-8931-0a473d9f17f2");
                FrameworkUnitTestAssertion.Assert(changeButton.IsLoaded, "Fail: Button is not loaded on form load");

                // Row count trace: the grid starts with three rows, and the add dialog makes four.
                // Removing the selected third row leaves three again, and the remaining FirstName
                // cells must be the two original names kept plus the added one.
                FrameworkUnitTestAssertion.Assert(dataGridInsideUserDefined.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)),
                       $"Row count within the data grid does not match. Expected: '3' and Actual: '{dataGridInsideUserDefined.TotalRowCount()}'.");

                // Each list control gets a value that is read back on the next form: A, C, B and
                // C, C and D, and B.
                autoCompleteBoxInsideUserDefined.SearchAndSelect("A");
                radioButtonListInsideUserDefined.SelectedItem = "C";
                multiSelectDropdownInsideUserDefined.SelectItems("B", "C");
                checkBoxListInsideUserDefined.Selected = new string[] { "C", "D" };
                comboInsideUserDefined.SelectItem("B");

                //Should not delete mapped values
                comboInsideUserDefined.Click();
                // The combo was just clicked open. Clicking the grid's add button next must not
                // clear any of the values chosen above.
                addButtonInsideUserDefined.Click();
                // The dialog model is built on the page with the title "Add". It must report
                // displayed before its editors are used.
                PropertyGridDialog addDialog = new PropertyGridDialog(userDefinedWithListControlsTest, "Add", true);
                FrameworkUnitTestAssertion.Assert(addDialog.IsDialogDisplayed(), "Add dialog is not displayed when clicked on the data grid Add button.");

                // Editors are found by data label and typed into. Submitting must close the
                // dialog.
                var ageEditor = addDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
                ageEditor.Text = "35";
                var firstNameEditor = addDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName");
                firstNameEditor.Text = "Like";
                var lastNameEditor = addDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("LastName");
                lastNameEditor.Text = "Mike";
                addDialog.SubmitValueOnPropertyGrid();
                FrameworkUnitTestAssertion.Assert(addDialog.IsDialogClosed(), "Add dialog does not get closed when clicked on the OK button.");

                // The added row must bring the count from three to four.
                FrameworkUnitTestAssertion.Assert(dataGridInsideUserDefined.TotalRowCountWithWait(4, TimeSpan.FromSeconds(10)),
                       $"Row count within the data grid does not match after adding a row. Expected: '4' and Actual: '{dataGridInsideUserDefined.TotalRowCount()}'.");

                // The third row is selected, and the selection is awaited before the remove button
                // acts on it.
                dataGridInsideUserDefined.SelectRow(3);
                FrameworkUnitTestAssertion.Assert(dataGridInsideUserDefined.HasRowSelectedWithWait(3),
                    "Unable to select third row on data grid");
                removeButtonInsideUserDefined.Click();

                FrameworkUnitTestAssertion.Assert(dataGridInsideUserDefined.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)),
                       $"Row count within the data grid does not match after deleting a row. Expected: '3' and Actual: '{dataGridInsideUserDefined.TotalRowCount()}'.");

                FrameworkUnitTestAssertion.Assert(dataGridInsideUserDefined.HasCellsValueMatchedByColumnName("FirstName", "Alan", "Bob", "Like"),
                    $"Data Grid: First Name column value does not match after removing one row.");

                // Row 2 is left selected for the submit. Its FirstName is what the mapped box on
                // the next form must show.
                dataGridInsideUserDefined.SelectRow(2);
                FrameworkUnitTestAssertion.Assert(dataGridInsideUserDefined.HasRowSelectedWithWait(2),
                    "Unable to select second row on data grid");

                // Submit. The portal spinner wait comes before the next-form lookups.
                changeButton.Click();
                userDefinedWithListControlsTest.WaitForPortalSpinner();

                SilverTextBox textBoxForAutoCompleteBoxSelectedValue = userDefinedWithListControlsTest.GetComponentByID<SilverTextBox>("08250d5a-7407-4adb-8c34-2b6a239069fb");
                FrameworkUnitTestAssertion.Assert(textBoxForAutoCompleteBoxSelectedValue.IsLoaded, "Fail: TextBox mapped with AutoCompleteBox selected value is not loaded on form");

                SilverTextBox textBoxForComboSelectedValue = userDefinedWithListControlsTest.GetComponentByID<SilverTextBox>("7dc49db0-d2a4-4030-a611-0530d57413cf");
                FrameworkUnitTestAssertion.Assert(textBoxForComboSelectedValue.IsLoaded, "Fail: TextBox mapped with ComboBox selected value is not loaded on form");

                SilverTextBox textBoxForDataGridSelectedRowValue = userDefinedWithListControlsTest.GetComponentByID<SilverTextBox>("554acbbe-6a9a-409b-b979-377b2c070ab1");
                FrameworkUnitTestAssertion.Assert(textBoxForDataGridSelectedRowValue.IsLoaded, "Fail: TextBox mapped with DataGrid selected value is not loaded on form");

                SilverTextBox textBoxForRadioButtonListSelectedValue = userDefinedWithListControlsTest.GetComponentByID<SilverTextBox>("52150184-a5d2-461f-a87e-c96c1d8a8f3f");
                FrameworkUnitTestAssertion.Assert(textBoxForRadioButtonListSelectedValue.IsLoaded, "Fail: TextBox mapped with RadioButtonList selected value is not loaded on form");

                SilverRadioButtonList radioButtonListForCheckBoxListSelectedValue = userDefinedWithListControlsTest.GetComponentByID<SilverRadioButtonList>("dabe177f-4eb6-4c70-8202-5c9ff5f20fff");
                FrameworkUnitTestAssertion.Assert(radioButtonListForCheckBoxListSelectedValue.IsLoaded, "Fail: RadioButtonList mapped with CheckBoxList selected value is not loaded on form");

                SilverRadioButtonList radioButtonListForMultiSelectDropDownListSelectedValue = userDefinedWithListControlsTest.GetComponentByID<SilverRadioButtonList>("76865655-5889-4ee6-918c-220e707e6b00");
                FrameworkUnitTestAssertion.Assert(radioButtonListForMultiSelectDropDownListSelectedValue.IsLoaded, "Fail: RadioButtonList mapped with MultiSelectDropDownList selected value is not loaded on form");

                // Single-value selections are read back from text boxes.
                textBoxForAutoCompleteBoxSelectedValue.AssertUntilTextMatch("A", "Fail: TextBox value does not match which display the AutoCompleteBox selected value");
                textBoxForComboSelectedValue.AssertUntilTextMatch("B", "Fail: TextBox value does not match which display the ComboBox selected value");
                textBoxForDataGridSelectedRowValue.AssertUntilTextMatch("Bob", "Fail: TextBox value does not match which display the data grid selected row first name value");
                textBoxForRadioButtonListSelectedValue.AssertUntilTextMatch("C", "Fail: TextBox value does not match which display the RadioButtonList selected value");
                // Multi-value selections are mapped to radio button lists, so HasItems checks the
                // item set rather than a single text.
                FrameworkUnitTestAssertion.Assert(radioButtonListForCheckBoxListSelectedValue.HasItems("C", "D"),
                    $"Fail: RadioButtonList does not show the CheckBoxList selected value, Expected: 'C and D', Getting:{string.Join(",", radioButtonListForCheckBoxListSelectedValue.Items)}");
                FrameworkUnitTestAssertion.Assert(radioButtonListForMultiSelectDropDownListSelectedValue.HasItems("B", "C"),
                    $"Fail: RadioButtonList does not show the MultiSelectDropDownList selected value, Expected: 'B and C', Getting:{string.Join(",", radioButtonListForMultiSelectDropDownListSelectedValue.Items)}");

            }, null);
        }

        /// <summary>
        /// Checks that a value written into a main-form checkbox by a data flow inside a user
        /// control triggers the main form's own visibility, data and validation rules on that
        /// checkbox.
        /// </summary>
        [Test]
        public void FormRulesInteractionBetweenMainFormAndUserControlForm()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage formRulePage = new RunFlowPage(driver, "f1b7d8bd-9c24-11ea-80e3-00155d73171e");

                SilverCheckBox isMarriedCheckbox = formRulePage.GetComponentByID<SilverCheckBox>("7c805dd9-7311-4c97-b4af-c91e65f8e701");
                FrameworkUnitTestAssertion.Assert(isMarriedCheckbox.IsLoaded, "Fail: SilverCheckBox is not loaded on form load.");

                SilverLabel textThatAppearIfCheckBoxValueIsOnLoadedWithRunRuleAtTheStartUpAsFalse = formRulePage.GetComponentByID<SilverLabel>("2f3b6ea6-d1e1-4d02-9bb7-42307a9e3edd");
                // The event button that starts the data flow is resolved inside this user control.
                UserDefined userDefinedWhichContainsActivateTriggerEvent = formRulePage.GetComponentByID<UserDefined>("c55dd62d-2253-4b0d-ba07-eb54403982a6");
                FrameworkUnitTestAssertion.Assert(userDefinedWhichContainsActivateTriggerEvent.IsLoaded, "Fail: User Defined control is not loaded on form load.");
                SilverEventButton activateTriggerEvent = userDefinedWhichContainsActivateTriggerEvent.GetComponentByID<SilverEventButton>("40266402-deeb-45e5-9fbf-bebfa118a50e");
                FrameworkUnitTestAssertion.Assert(activateTriggerEvent.IsLoaded, "Fail: SilverEventButton is not loaded within the User Defined form.");

                // Startup state: the label is hidden, empty and free of validations, and the
                // checkbox is false.
                FrameworkUnitTestAssertion.Assert(textThatAppearIfCheckBoxValueIsOnLoadedWithRunRuleAtTheStartUpAsFalse.IsHiddenWithWait(),
                    "Fail: Silver label is expected to be hidden on form load but it is visible.");

                textThatAppearIfCheckBoxValueIsOnLoadedWithRunRuleAtTheStartUpAsFalse.AssertUntilTextMatch("", "Fail: Control 'SilverLabel' is expected to be empty on form load.");
                textThatAppearIfCheckBoxValueIsOnLoadedWithRunRuleAtTheStartUpAsFalse.EnsureNoValidation();
                FrameworkUnitTestAssertion.Assert(isMarriedCheckbox.IsCheckBoxValueMatchedWithWait(false, TimeSpan.FromSeconds(5)),
                    $"Fail: CheckBox value does not match on form load. Expected value: 'false' and Actual value: '{isMarriedCheckbox.GetCheckBoxValue()}'.");

                // The event button inside the user control runs its data flow, which must set the
                // main form's checkbox to true within ten seconds.
                activateTriggerEvent.Click();

                FrameworkUnitTestAssertion.Assert(isMarriedCheckbox.IsCheckBoxValueMatchedWithWait(true, TimeSpan.FromSeconds(10)),
                    $"Fail: CheckBox value does not get updated via data flow after clicking on the event button of user defined where data flow is present within the user defined form level. Expected value: 'true' and Actual value: '{isMarriedCheckbox.GetCheckBoxValue()}'.");
                // The three rule checks follow the checkbox change: the label becomes visible,
                // gets its text and carries a validation.
                FrameworkUnitTestAssertion.Assert(textThatAppearIfCheckBoxValueIsOnLoadedWithRunRuleAtTheStartUpAsFalse.IsVisibleWithWait(),
                    "Fail: Visibility rule applied on the parent flow recognize the Value Change events on control when it receives a value from the user defined form level. 'SilverLabel' control is expected get visible but it is still hidden.");
                textThatAppearIfCheckBoxValueIsOnLoadedWithRunRuleAtTheStartUpAsFalse.AssertUntilTextMatch("Can you see me now?",
                     "Fail: Data flow applied on the parent flow recognize the Value Change events on control when it receives a value from the user defined form level. 'SilverLabel' control value does not match.");
                FrameworkUnitTestAssertion.Assert(textThatAppearIfCheckBoxValueIsOnLoadedWithRunRuleAtTheStartUpAsFalse.HasValidations(),
                    "Fail: Validation rule applied on the parent flow recognize the Value Change events on control when it receives a value from the user defined form level. 'SilverLabel' control does not have validation.");
            }, null);
        }
    }
}
