/*
 * Drives browser tests against combo box controls on running flow pages: data flow into and out of
 * combos, validation rules, key triggers, and type-in lists under legacy and active form rules.
 * Each test hands a lambda to WebTestRunner.RunTest, builds a RunFlowPage for one flow id from the
 * driver it receives, fetches controls by id with GetComponentByID, then alternates actions with
 * FrameworkUnitTestAssertion checks. The steps inside a test run in sequence on one page, so each
 * assertion depends on the state the earlier steps left behind. The Fail prefix is shared by the
 * messages of the later tests, and two tests begin with the same DataFlow helper on their page.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverComboWebTest : BaseUnitTest
    {
        /// <summary>
        /// Prefix of this piece's failure messages, as the others write "Fail: ".
        /// </summary>
        private const string Fail = "Fail: ";

        /// <summary>
        ///  This test will verify data flow on Value and Complex type form controls using FormInputData.
        /// </summary>
        [Test]
        public void DataFlowAndValidationRuleTestUsingFormInputData()
        {
            // The whole scenario runs inside this lambda on the driver the runner supplies, so
            // every lookup and action below works on the one page opened here.
            WebTestRunner.RunTest(driver =>
            {
                // The second argument is the id of the flow to open; all control ids below must
                // exist on that flow's form or the lookups that follow have nothing to find.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "54e79aa7-9f94-11e7-9c00-902b34b41aa4");

                // Each combo is fetched once up front and reused later. The variable names pair a
                // value or complex type with the trigger that runs its rule or flow: on trigger,
                // at startup, auto run, or on all outcomes.
                SilverCombo valueTypeOnTriggerCombo = runFlowPage.GetComponentByID<SilverCombo>("4f7c07ae-15bf-46e5-b47f-0e48eaf5bb5d");
                SilverCombo valueTypeAtStartupCombo = runFlowPage.GetComponentByID<SilverCombo>("2552db08-2a93-41e0-bcb8-759181763b25");
                SilverCombo valueTypeAutoRunCombo = runFlowPage.GetComponentByID<SilverCombo>("74b7b97e-4286-4568-b260-c28573db6fff");
                SilverCombo complexTypeOnTriggerCombo = runFlowPage.GetComponentByID<SilverCombo>("5c025f10-b151-4f47-93c9-f86f8be4cf56");
                SilverCombo complexTypeAtStartupCombo = runFlowPage.GetComponentByID<SilverCombo>("08f2ccc5-4426-482c-96ed-7322b8a6f9e9");
                SilverCombo complexTypeAutoRunCombo = runFlowPage.GetComponentByID<SilverCombo>("34009a88-16c2-4e28-82e7-6e01f551daa4");
                // The year, day and name combos are the validation targets checked later; lookups
                // only fetch handles, and no validation is asserted until after the selections and
                // button clicks further down.
                SilverCombo yearValidationCombo = runFlowPage.GetComponentByID<SilverCombo>("63a7dcb8-81d8-493e-8b69-cc4a9580f9ac");
                SilverCombo yearValidationAtStartupCombo = runFlowPage.GetComponentByID<SilverCombo>("bedefc8a-85fa-4f22-a251-9bba7f715283");
                SilverCombo yearValidationOnAllOutcomeCombo = runFlowPage.GetComponentByID<SilverCombo>("9564da00-5ee0-4dc1-8ff3-9eaba5d57a84");
                SilverCombo dayValidationCombo = runFlowPage.GetComponentByID<SilverCombo>("74c235d8-8003-4e10-bc82-ddb5abce5132");
                SilverCombo nameValidationOnFormLoadCombo = runFlowPage.GetComponentByID<SilverCombo>("1b4bd0dc-8805-4bf8-a4bb-01cf36bcac5b");
                SilverCombo dayValidationOnAllOutcomeCombo = runFlowPage.GetComponentByID<SilverCombo>("a095db94-5722-4bc8-adc9-6a557fd392b8");
                // The continue button is clicked twice later. Each click is what lets the
                // OnAllOutcome validations show, so the checks on the all-outcome combos must come
                // after a click.
                SilverButton continueButton = runFlowPage.GetComponentByID<SilverButton>("2fecbe03-1bac-4de2-b7b4-73a67163e450");
                // The simple combo, its text box and its event button form a separate chain: a
                // selection copies the value into the text box, and the event button sets the
                // combo to null.
                SilverCombo simpleCombo = runFlowPage.GetComponentByID<SilverCombo>("437d346f-2862-4a17-9b77-26c12bf2883b");
                SilverTextBox simpleComboTextBox = runFlowPage.GetComponentByID<SilverTextBox>("dd5d9923-5c45-4d02-9a28-a5357ad92013");
                SilverEventButton simpleComboEventButton = runFlowPage.GetComponentByID<SilverEventButton>("fd2c337b-31b4-4009-8dd9-2e95a50a025e");


                // The expected value is not the item selected next. Selecting "Vikram" must fire
                // the on-trigger data flow, which is expected to overwrite the same combo with
                // "Arjun".
                string simpleComboAssertValue = "Arjun";

                // The selection alone starts the flow. The wait that follows gives the combo up to
                // five seconds to show the new value.
                valueTypeOnTriggerCombo.SelectItem("Vikram");
                // C# evaluates arguments left to right, so the Text passed to the message is read
                // after HasValueWithWait has returned. The message then shows the value at the end
                // of the wait.
                FrameworkUnitTestAssertion.Assert(valueTypeOnTriggerCombo.HasValueWithWait(simpleComboAssertValue, TimeSpan.FromSeconds(5)), "Fail: Unable to run data flow ontrigger (selection changed) of value type using forminputdata. Actual value {0} & Expected value {1}", valueTypeOnTriggerCombo.Text, simpleComboAssertValue);

                string valueTypeAtStartupComboAssertValue = "95";
                // At-startup values are expected to be in place already, so this compares Text at
                // once with no wait. If the startup flow had not finished, it would fail even if
                // the value arrived later.
                FrameworkUnitTestAssertion.Assert(valueTypeAtStartupCombo.Text.Equals(valueTypeAtStartupComboAssertValue), "Fail: Unable to run data flow atstartup of value type using forminputdata. Actual value {0} & Expected value {1}", valueTypeAtStartupCombo.Text, valueTypeAtStartupComboAssertValue);

                string scbComboAutoRunAssertValue = "Microsoft";
                // The six-second wait is one second longer than the five-second auto-run interval
                // named in the failure message, which leaves time for the auto-run flow to update
                // the combo.
                FrameworkUnitTestAssertion.Assert(valueTypeAutoRunCombo.HasValueWithWait(scbComboAutoRunAssertValue, TimeSpan.FromSeconds(6)), "Fail: Unable to auto run data flow after every 5 seconds of value type using forminputdata. Actual value {0} & Expected value {1}", valueTypeAutoRunCombo.Text, scbComboAutoRunAssertValue);

                string complexTypeOnTriggerComboAssertValue = "25";
                // Like the value-type case, choosing "29" should trigger a flow that replaces the
                // combo's value with "25" within the five-second wait below.
                complexTypeOnTriggerCombo.SelectItem("29");
                FrameworkUnitTestAssertion.Assert(complexTypeOnTriggerCombo.HasValueWithWait(complexTypeOnTriggerComboAssertValue,TimeSpan.FromSeconds(5)), "Fail: Unable to run data flow ontrigger of complex type using forminputdata. Actual value {0} & Expected value {1}", complexTypeOnTriggerCombo.Text, complexTypeOnTriggerComboAssertValue);

                string complexTypeAtStartupComboAssertValue = "908767750";
                // This is another at-startup check with no wait. The complex-type combo must
                // already read "908767750" when this line runs.
                FrameworkUnitTestAssertion.Assert(complexTypeAtStartupCombo.Text.Equals(complexTypeAtStartupComboAssertValue), "Fail: Unable to run data flow atstartup of complex type using forminputdata. Actual value {0} & Expected value {1}", complexTypeAtStartupCombo.Text, complexTypeAtStartupComboAssertValue);

                string complexTypeAutoRunComboAssertValue = "Karthik";
                // The complex auto-run case waits five seconds, one less than the value-type
                // auto-run check above.
                FrameworkUnitTestAssertion.Assert(complexTypeAutoRunCombo.HasValueWithWait(complexTypeAutoRunComboAssertValue,TimeSpan.FromSeconds(5)), "Fail: Unable to auto run data flow after every 5 seconds of complex type using forminputdata. Actual value {0} & Expected value {1}", complexTypeAutoRunCombo.Text, complexTypeAutoRunComboAssertValue);

                //This scenario to check data flow from simple combo to textbox.
                simpleCombo.SelectItem("A");
                // AssertUntilTextMatch polls the text box for up to ten seconds until it reads
                // "A". This checks that the combo's selection-changed data flow reached a
                // different control.
                simpleComboTextBox.AssertUntilTextMatch("A", "Data flow does not get triggered by simple combo selection change event. Textbox is expected to have selected simple combo value", TimeSpan.FromSeconds(10));

                //Setting simple combo value to Null, submitting the page via event and asserting
                //setting simple combo value to null for the combo and button value is cleared.
                simpleComboEventButton.Click();
                // This runs after the event button click, so it waits for the combo to go empty,
                // i.e. the flow set its value to null. The interpolated message is built after the
                // wait returns.
                FrameworkUnitTestAssertion.Assert(simpleCombo.HasValueWithWait(String.Empty,TimeSpan.FromSeconds(10)), $"Fail: Unable to set selected value as null via data flow on simple combo, selected item text does not match. Actual value: '{simpleCombo.Text}' & Expected value: 'A'.");
                // This checks that the null travels on as well: the text box fed by the simple
                // combo must also become empty within ten seconds.
                simpleComboTextBox.AssertUntilTextMatch(string.Empty, "Destination control 'Textbox' does not get updated as null when source control 'SimpleCombo' is set to null via data flow.", TimeSpan.FromSeconds(10));

                //Input to combo box has single point validation rule asserts with ValueComparison To SelectedItemPoint
                yearValidationCombo.SelectItem("34");
                // Selecting "34" must raise a fatal validation with exactly this message text.
                // HasValidationWithMessage matches the message, so changing the rule's wording on
                // the form breaks this check.
                FrameworkUnitTestAssertion.Assert(yearValidationCombo.HasValidationWithMessage("Validation Rule Broken Selected item value should be greater than 20"), "Fail: Fatal validation using FormInputData not shown for value type When rule run OnTrigger(SelectionChange).");
                // The at-startup rule combo is expected to end with no validations.
                // WaitUntilAllValidationsGone returns true once none remain.
                FrameworkUnitTestAssertion.Assert(yearValidationAtStartupCombo.WaitUntilAllValidationsGone(), "Fail: Unable to run validation rule AtStartup of value type silver combo using forminputdata. Expected no validation but getting some validation.");
                // The click is what runs the OnAllOutcome rules. The two checks that follow rely
                // on it having happened first.
                continueButton.Click();
                // This check runs after the continue click, when the OnAllOutcome rule has had its
                // chance to run.
                FrameworkUnitTestAssertion.Assert(yearValidationOnAllOutcomeCombo.HasValidationWithMessage("Validation Rule Broken Selected Item value greater than 20"), "Fail: Fatal validation using FormInputData not shown for value type When rule run OnAllOutcome.");
                // The name combo's rule is labelled OnFormShow in the message, yet it is checked
                // here, after the continue click, together with the outcome rule.
                FrameworkUnitTestAssertion.Assert(nameValidationOnFormLoadCombo.HasValidationWithMessage("Validation Rule Broken Person Name should be Arjun"), "Fail: Fatal validation using FormInputData not shown for Complex type when rule run OnFormShow.");

                //Input to combo box has multipoint validation rule asserts with HasProperty Age > 20
                dayValidationCombo.SelectItem("27");
                // Selecting "27" must still break the complex-type age rule and show this message.
                // The comment above describes the rule as a multipoint HasProperty check on Age.
                FrameworkUnitTestAssertion.Assert(dayValidationCombo.HasValidationWithMessage("Validation Rule Broken Person Age should be Greater than 20"), "Fail: Fatal validation using FormInputData not shown for Complex type when rule run OnTrigger(SelectionChange).");
                // "19" is selected before the second continue click, so the OnAllOutcome rule for
                // this combo is evaluated with that item in place.
                dayValidationOnAllOutcomeCombo.SelectItem("19");
                continueButton.Click();
                // With "19" selected and the button clicked, the combo is expected to carry no
                // validations. A rule that still fires makes the wait return false and the
                // assertion fail.
                FrameworkUnitTestAssertion.Assert(dayValidationOnAllOutcomeCombo.WaitUntilAllValidationsGone(), "Fail: Unable to run validation rule OnAllOutcome(Button) of complex type silver combo using forminputdata. Expected no validation but getting some validation.");
            });
        }

        /// <summary>
        /// This test will verify key trigger on silver combo for value and complex type.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            // This test works one key-trigger source combo per type. Setting its Text to a single
            // letter fires a different trigger action on a target combo.
            WebTestRunner.RunTest(driver =>
            {
                // This opens the key-trigger flow; the spinner wait that follows must finish
                // before any control lookups.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "db62d946-9f54-11e7-9c00-902b34b41aa4");

                // Lookups run only after the portal spinner clears, so the IsLoaded checks below
                // see the rendered form rather than a loading state.
                runFlowPage.WaitForPortalSpinner();
                SilverCombo valueTypeKeyTriggerCombo = runFlowPage.GetComponentByID<SilverCombo>("b1fce198-8f6b-4f06-980c-df481ac35cce");
                // Each combo's IsLoaded is asserted right after its lookup, so a missing control
                // fails here with a named message instead of at a later action.
                FrameworkUnitTestAssertion.Assert(valueTypeKeyTriggerCombo.IsLoaded, Fail + "Combo box as 'staticComboBox' is not loaded.");

                SilverCombo valueTypeKeyTriggeredComboListID = runFlowPage.GetComponentByID<SilverCombo>("6b6d3449-df14-4412-ae82-35e8d85a2f06");
                FrameworkUnitTestAssertion.Assert(valueTypeKeyTriggeredComboListID.IsLoaded, Fail + "Combo box list as 'CountryComboBox' is not loaded.");

                SilverCombo complexTypeKeyTriggeredComboID = runFlowPage.GetComponentByID<SilverCombo>("6541f5f5-dc3c-4ff1-987d-bf9ee43be6f3");
                FrameworkUnitTestAssertion.Assert(complexTypeKeyTriggeredComboID.IsLoaded, Fail + "Combo box list as 'PersonDetailsComboBox' is not loaded.");

                SilverCombo complexTypeKeyTriggeredComboListID = runFlowPage.GetComponentByID<SilverCombo>("221b3da4-4129-437b-9b01-586ae43eda85");
                FrameworkUnitTestAssertion.Assert(complexTypeKeyTriggeredComboListID.IsLoaded, Fail + "Combo box list as 'ComplexTypeComboBox' is not loaded.");

                // The static action button's validations are what the ActionControl key trigger is
                // checked against. The button is never clicked directly in this test.
                SilverButton keyTriggerStaticActionButton = runFlowPage.GetComponentByID<SilverButton>("f23eb33e-cfef-4922-887a-69e4a1b4359c");

                // The failure messages pair each letter with an action: "C" with GoToControl, "D"
                // with RunDataFlow, "A" with RunValidation, and "B" with ActionControl. Typing "C"
                // should move focus to the country combo.
                valueTypeKeyTriggerCombo.Text = "C";
                // IsActiveWithWait waits for the target combo to become the active element instead
                // of checking focus only once.
                FrameworkUnitTestAssertion.Assert(valueTypeKeyTriggeredComboListID.IsActiveWithWait(), Fail + "Unable to run key trigger GoToControl on value type. CountryComboBox doesn't got focus.");

                // The item is selected first so that the following "D" key trigger copies "India"
                // into the target combo. Reversing these two steps would copy the previous value.
                valueTypeKeyTriggerCombo.SelectItem("India");
                valueTypeKeyTriggerCombo.Text = "D";
                // The expected target value is whatever was selected just before "D": here
                // "India", later "UK".
                FrameworkUnitTestAssertion.Assert(valueTypeKeyTriggeredComboListID.HasValueWithWait("India", TimeSpan.FromSeconds(5)), Fail + "Unable to run key trigger RunDataFlow on value type. CountryComboBox doesn't got data flow value. Actual value "+ valueTypeKeyTriggeredComboListID.Text + " & Expected value 'India'.");

                // With "India" copied into the target, the "A" validation trigger must break the
                // rule that requires "UK". This relies on the data flow step above having run.
                valueTypeKeyTriggerCombo.Text = "A";
                FrameworkUnitTestAssertion.Assert(valueTypeKeyTriggeredComboListID.HasValidationWithMessage("Validation Rule Broken Selected item should be UK."), Fail + "Fatal validation not shown for value type when rule run on KeyTrigger.");

                // Selecting "UK" and pressing "D" again replaces the target's value. The next "A"
                // trigger is then expected to clear the earlier validation.
                valueTypeKeyTriggerCombo.SelectItem("UK");
                valueTypeKeyTriggerCombo.Text = "D";
                FrameworkUnitTestAssertion.Assert(valueTypeKeyTriggeredComboListID.HasValueWithWait("UK", TimeSpan.FromSeconds(10)), Fail + "Unable to run key trigger RunDataFlow on value type. CountryComboBox doesn't got data flow value. Actual value "+ valueTypeKeyTriggeredComboListID.Text + " & Expected value 'UK'.");

                valueTypeKeyTriggerCombo.Text = "A";
                // This passes only because the target now holds "UK". The same "A" trigger
                // produced a validation error while the target held "India".
                FrameworkUnitTestAssertion.Assert(valueTypeKeyTriggeredComboListID.WaitUntilAllValidationsGone(), Fail + "Unable to run key trigger RunValidation on value type. CountryComboBox still shows validation error. Expected no validation but getting some validation");

                valueTypeKeyTriggerCombo.Text = "B";
                // The "B" trigger is expected to act on the static action button. The check is
                // that the button then carries validations.
                FrameworkUnitTestAssertion.Assert(keyTriggerStaticActionButton.HasValidations(), Fail + "Unable to run key trigger ActionControl on value type. ActionControl trigger doesn't click Exit button.");

                // The complex-type half repeats the same letter sequence on the person combo and
                // its target list combo.
                complexTypeKeyTriggeredComboID.Text = "C";
                // Unlike the value-type focus check, IsActive is read once with no wait, so focus
                // must already have moved when this line runs.
                FrameworkUnitTestAssertion.Assert(complexTypeKeyTriggeredComboListID.IsActive(), Fail + "Unable to run key trigger GoToControl on Complex type. ComplexTypeComboBox doesn't got focus.");

                // "Arjun" is selected and then copied by "D". That is the value the later rule
                // accepts, so the "A" check that follows expects no validation.
                complexTypeKeyTriggeredComboID.SelectItem("Arjun");
                complexTypeKeyTriggeredComboID.Text = "D";
                FrameworkUnitTestAssertion.Assert(complexTypeKeyTriggeredComboListID.HasValueWithWait("Arjun", TimeSpan.FromSeconds(10)), Fail + "Unable to run key trigger RunDataFlow on Complex type. ComplexTypeComboBox doesn't got data flow value. Expected value 'Arjun' & Actual value " + complexTypeKeyTriggeredComboListID.Text);

                complexTypeKeyTriggeredComboID.Text = "A";
                // The extra format argument calls HasFatalValidations after the wait, so a failure
                // message reports whether fatal validations are still present.
                FrameworkUnitTestAssertion.Assert(complexTypeKeyTriggeredComboListID.WaitUntilAllValidationsGone(), Fail + "Unable to run key trigger RunValidation on Complex type. ComplexTypeComboBox does show validation error. Actual value {0} & Expected value False", complexTypeKeyTriggeredComboListID.HasFatalValidations());

                // Switching the selection to "Rohan" and pressing "D" puts a value in the target
                // that the rule rejects, which sets up the failing validation that follows.
                complexTypeKeyTriggeredComboID.SelectItem("Rohan");
                complexTypeKeyTriggeredComboID.Text = "D";
                FrameworkUnitTestAssertion.Assert(complexTypeKeyTriggeredComboListID.HasValueWithWait("Rohan", TimeSpan.FromSeconds(10)), Fail + "Unable to run key trigger RunDataFlow on Complex type. ComplexTypeComboBox doesn't got data flow value. Actual value " + complexTypeKeyTriggeredComboListID.Text + " & Expected value 'Rohan'.");

                complexTypeKeyTriggeredComboID.Text = "A";
                // Now that the target holds "Rohan", "A" must show the "Should be Arjun" fatal
                // message. This mirrors the value-type order, with pass and fail swapped.
                FrameworkUnitTestAssertion.Assert(complexTypeKeyTriggeredComboListID.HasValidationWithMessage("Validation Rule Broken Selected Item Should be Arjun"), Fail + "Fatal validation not shown for Complex type when rule run On KeyTrigger.");

                complexTypeKeyTriggeredComboID.Text = "B";
                // This counts the button's fatal validations instead of calling HasValidations, so
                // only fatal entries make the ActionControl check pass.
                FrameworkUnitTestAssertion.Assert(keyTriggerStaticActionButton.GetAllFatalValidations().Count() > 0, Fail + "Unable to run key trigger ActionControl on Complex type. ActionControl trigger doesn't click Exit button.");
            });
        }

        /// <summary>
        /// This test will verify the data flow on Combo box using legacy form rule.
        /// </summary>
        [Test]
        public void DataFlowTestWithLegacyFormRules()
        {
            // This runs the shared DataFlow steps on the legacy-rules flow, then checks third-form
            // combos whose lists are filled from typed text.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "5a30097f-8fd6-11ea-9cc3-902b34b3f4ae");
                // The spinner wait comes before DataFlow, which receives the page ready for
                // interaction; DataFlowTestWithActiveFormFlows uses the same order.
                runFlowPage.WaitForPortalSpinner();
                DataFlow(runFlowPage);
                // The third-form combos are fetched only after DataFlow returns, so that call must
                // leave the page on a form that contains these ids.
                SilverCombo valueTypeThirdFormCombo = runFlowPage.GetComponentByID<SilverCombo>("1b81bfe5-5a6c-47af-aa48-fa54ceaccd53");
                SilverCombo ComplexTypeThirdFormCombo = runFlowPage.GetComponentByID<SilverCombo>("ae228e55-a3e2-4621-b87c-5cbc188b48da");
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo.IsLoaded, Fail + "On third form combo box with value type not load on form");
                FrameworkUnitTestAssertion.Assert(ComplexTypeThirdFormCombo.IsLoaded, Fail + "On third form combo box with complex type not load on form");

                // Clicking opens the list before any text is typed. The next checks expect it to
                // open with zero items, because the list is filled only from typed input.
                valueTypeThirdFormCombo.Click();
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo.IsListOpen(2), Fail + "Value type combo box list does not open after click on the arrow icon.");
                // TotalItemsInListWithWait(0, …) waits up to five seconds for the count to be
                // zero. The message reads TotalItemsInList after the wait to show the final count.
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(5)), $"{Fail}Value type combo box list does not have expected number of items on load, expected '0' but getting '{valueTypeThirdFormCombo.TotalItemsInList}'.");
                // Typing "A" starts the flow that feeds the list. The expected items "Apple" and
                // "Ant" both begin with the typed letter.
                valueTypeThirdFormCombo.Text = "A";
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo.IsListOpen(10), Fail + "Value type combo box list does not open after entering text as 'A' under input.");
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo.IsInList("Apple", "Ant"), Fail + "Value type combo box list does not have expected values after entering text as 'A' under input via data flow whose input is 'Type In Text'.");
                // Clicking the clear (cross) icon must empty the combo before "C" is typed, so the
                // next list is built from "C" alone and not from "AC".
                valueTypeThirdFormCombo.ClearDropDownValue();
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo.HasValueWithWait(string.Empty,TimeSpan.FromSeconds(5)), Fail + "Unable to clear value when clicked on the cross icon of value type combo box list, Actual value is '" + valueTypeThirdFormCombo.Text + "' & Expected value as empty.");
                valueTypeThirdFormCombo.Text = "C";
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo.IsListOpen(10), Fail + "Value type combo box list does not open after entering text as 'C' under input.");
                // After "C", the list must contain "Cat", "Car" and "Cartar". IsInList takes any
                // number of expected entries.
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo.IsInList("Cat", "Car", "Cartar"), Fail + "Value type combo box list does not have expected values after entering text as 'C' under input via data flow whose input is 'Type In Text'.");

                // The numbered combos each feed a text box. The next four lookups fetch the two
                // combos and two text boxes and assert each one loaded.
                SilverCombo valueTypeThirdFormCombo1 = runFlowPage.GetComponentByID<SilverCombo>("181ace2c-eb96-475b-8a79-d046a69b91ce");
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo1.IsLoaded, Fail + "On third form combo box 1 with value type not load on form");

               SilverCombo ComplexTypeThirdFormCombo1 = runFlowPage.GetComponentByID<SilverCombo>("8ae0d206-90b9-471b-8aae-d65688daca75");
                FrameworkUnitTestAssertion.Assert(ComplexTypeThirdFormCombo1.IsLoaded, Fail + "On third form combo box 2 with complex type not load on form");

                SilverTextBox textBoxThirdFormSimpleType1 = runFlowPage.GetComponentByID<SilverTextBox>("cfc143e0-32d2-4868-a763-1a9efa2ec227");
                FrameworkUnitTestAssertion.Assert(textBoxThirdFormSimpleType1.IsLoaded, Fail + "On third form TextBox which shows ComboBox1 selected value is not load on form");

                SilverTextBox textBoxThirdFormSimpleType2 = runFlowPage.GetComponentByID<SilverTextBox>("4bb93f32-2893-4499-9cfa-54fd6fb256ef");
                FrameworkUnitTestAssertion.Assert(textBoxThirdFormSimpleType2.IsLoaded, Fail + "On third form TextBox which shows ComboBox1 selected value is not load on form");

                // Two clicks in a row toggle the list: the first must open it empty, and the
                // second must close it, which the negated IsListOpen check below asserts.
                valueTypeThirdFormCombo1.Click();
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo1.IsListOpen(2), Fail + "Value type combo box 1 list does not open after clicking on the arrow icon.");
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo1.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(10)),$"{Fail}Value type combo box 1 list does not have expected number of items on load, Expected '0' but getting '{valueTypeThirdFormCombo1.TotalItemsInList}'.");
                valueTypeThirdFormCombo1.Click();
                FrameworkUnitTestAssertion.Assert(!valueTypeThirdFormCombo1.IsListOpen(3), Fail + "Combo box 1 list does not get closed when clicked on the drop down arrow when list was open");
                // The text box is compared directly with no wait. Before any selection, the
                // combo's output must already be empty.
                FrameworkUnitTestAssertion.Assert(textBoxThirdFormSimpleType1.Text == string.Empty, "TextBox 1 does not have correct value on form load. Expected no value but getting: '" + textBoxThirdFormSimpleType1.Text + "'.");

                // The complex-type combo gets the same open-empty, close, empty text box sequence
                // as the value-type combo above.
                ComplexTypeThirdFormCombo1.Click();
                FrameworkUnitTestAssertion.Assert(ComplexTypeThirdFormCombo1.IsListOpen(2), Fail + "Value type combo box 12 list does not open after clicking on the arrow icon.");
                FrameworkUnitTestAssertion.Assert(ComplexTypeThirdFormCombo1.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(10)), $"{Fail}Value type combo box 2 list does not have expected number of items on load, Expected '0' but getting '{ComplexTypeThirdFormCombo1.TotalItemsInList}'.");
                ComplexTypeThirdFormCombo1.Click();
                FrameworkUnitTestAssertion.Assert(!ComplexTypeThirdFormCombo1.IsListOpen(3), Fail + "Combo box 2 list does not get closed when clicked on the drop down arrow when list was open");
                FrameworkUnitTestAssertion.Assert(textBoxThirdFormSimpleType2.Text == string.Empty, "TextBox 1 does not have correct value on form load. Expected no value but getting: '" + textBoxThirdFormSimpleType2.Text + "'.");

                // Typing "A" fills this combo's list with "A1" and "A2". Tabbing out then has to
                // pick the selected value from that list.
                valueTypeThirdFormCombo1.Text = "A";
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo1.IsListOpen(10), Fail + "Value type combo box 1 list does not open after entering text as 'A' under input.");
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo1.IsInList("A1", "A2"), Fail + "Value type combo box 1 list does not have expected values after entering text as 'A' under input via data flow whose input is 'Type In Text'.");
                // Tabout leaves the control. The check that follows expects the first list entry,
                // "A1", to become the selected value without being clicked.
                valueTypeThirdFormCombo1.Tabout();
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo1.HasValueWithWait("A1", TimeSpan.FromSeconds(10)), Fail + "ComboBox 1 does not sets the first value of the list as selected value when tabbing out from the control. Expected value: 'A1' and Actual value: '" + valueTypeThirdFormCombo1.Text + "'.");
                // The selected "A1" must reach the linked text box within ten seconds; that proves
                // the combo's selection drives its data flow.
                textBoxThirdFormSimpleType1.AssertUntilTextMatch("A1", "TextBox1 does not show the correct selected value of combo box 1 which is of value type",TimeSpan.FromSeconds(10));
                // Clearing via the cross icon must empty both the combo and its text box. The two
                // waits below check each in turn.
                valueTypeThirdFormCombo1.ClearDropDownValue();
                FrameworkUnitTestAssertion.Assert(valueTypeThirdFormCombo1.HasValueWithWait(string.Empty, TimeSpan.FromSeconds(10)), Fail + "ComboBox 1 selected value does not get cleared when clicking on the cross icon. Expected no value but Actual value: '" + valueTypeThirdFormCombo1.Text + "'.");
                textBoxThirdFormSimpleType1.AssertUntilTextMatch(string.Empty, "TextBox1 is expected to get empty when clearing the selected value of combo box 1 using cross icon but it still has some value.", TimeSpan.FromSeconds(10));

                // The complex-type combo runs the same type, tab-out, mirror and clear steps. The
                // values are again "A1" and "A2", and its second text box is checked.
                ComplexTypeThirdFormCombo1.Text = "A";
                FrameworkUnitTestAssertion.Assert(ComplexTypeThirdFormCombo1.IsListOpen(10), Fail + "Value type combo box 2 list does not open after entering text as 'A' under input.");
                FrameworkUnitTestAssertion.Assert(ComplexTypeThirdFormCombo1.IsInList("A1", "A2"), Fail + "Value type combo box 2 list does not have expected values after entering text as 'A' under input via data flow whose input is 'Type In Text'.");
                ComplexTypeThirdFormCombo1.Tabout();
                FrameworkUnitTestAssertion.Assert(ComplexTypeThirdFormCombo1.HasValueWithWait("A1",TimeSpan.FromSeconds(10)), Fail + "ComboBox 2 does not sets the first value of the list as selected value when tabbing out from the control. Expected value: 'A1' and Actual value: '" + ComplexTypeThirdFormCombo1.Text + "'.");
                // The value chosen on tab-out must appear in the second text box, as the first
                // text box did for the value-type combo.
                textBoxThirdFormSimpleType2.AssertUntilTextMatch("A1", "TextBox2 does not show the correct selected value of combo box 2 which is of value type", TimeSpan.FromSeconds(10));
                ComplexTypeThirdFormCombo1.ClearDropDownValue();
                FrameworkUnitTestAssertion.Assert(ComplexTypeThirdFormCombo1.HasValueWithWait(string.Empty, TimeSpan.FromSeconds(10)), Fail + "ComboBox 2 selected value does not get cleared when clicking on the cross icon. Expected no value but Actual value: '" + ComplexTypeThirdFormCombo1.Text + "'.");
                // After the clear, the second text box must also empty within ten seconds, which
                // ends the test with both chains reset.
                textBoxThirdFormSimpleType2.AssertUntilTextMatch(string.Empty, "TextBox2 is expected to get empty when clearing the selected value of combo box 2 using cross icon but it still has some value.", TimeSpan.FromSeconds(10));
            });
        }

        /// <summary>
        /// This test will verify the data flow on Combo box using Active form rule.
        /// </summary>
        [Test]
        public void DataFlowTestWithActiveFormFlows()
        {
            // This test runs only the shared DataFlow helper, on the active-form-rules flow, so
            // the same checks cover both rule modes.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "2fb4e76e-8fe1-11ea-9cc3-902b34b3f4ae");
                // The spinner must clear before the helper runs, matching the order used in the
                // legacy-rules test.
                runFlowPage.WaitForPortalSpinner();

                //verify data flow on combo box
                DataFlow(runFlowPage);
            });
        }
    }
}
