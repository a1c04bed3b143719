/*
 * Drives a running flow through two forms and checks that drop-down values move to paired controls
 * through data flows. On the first form it selects values in value-type and complex-type
 * drop-downs. Each selection should show up in a paired control when a data flow fires on value
 * change, selection change, startup or auto-run; the form is then submitted. On the second form it
 * reads eight drop-downs and eight text boxes. It then alternates event-control clicks with
 * back-button clicks, expecting the drop-downs to read 'B', then empty, then 'B' again, with the
 * text boxes following each state. The steps must run in this order, since each check depends on
 * the page state left by the click before it.
 */
#region using...

using System;
using System.Collections.Generic;

using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

using NUnit.Framework;

using TorveNor.Utilities.FrameworkUnitTests;
using System.Reflection.Metadata;

#endregion

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverComboWebTest : BaseUnitTest
    {
        /// <summary>
        /// Takes a RunFlowPage that is already showing the first form. Every control is looked up
        /// by a fixed element ID, so renaming or recreating a control in the flow definition means
        /// updating the matching ID string here. Returns nothing: every check goes through
        /// FrameworkUnitTestAssertion, and the method ends after the cancel click and a wait for
        /// the form to submit.
        /// </summary>
        private void DataFlow(RunFlowPage runFlowPage)
        {
            // The error dialog is looked up with a five-second TimeSpan before anything is
            // touched. The null check that follows treats any dialog found as a failure, so
            // controls are only read from a form that opened without an error.
            var errorDialog = runFlowPage.GetErrorDialog(TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.AssertIsNull(errorDialog,
                    "Error dialog is displayed when running a flow which control with same data name and output but later on the List Input Source is changed to Static"
                    );
            // The first-form drop-downs are fetched in pairs: a source drop-down whose IsLoaded is
            // asserted, then the control that should receive its value. The receiving controls'
            // IsLoaded is never asserted; they are only read later through HasValueWithWait, Text
            // or AssertUntilTextMatch.
            var dropDown1ValueTypeData = runFlowPage.GetComponentByID<SilverCombo>("aae8c852-60c4-4f9c-92c9-ff47045a19a9");
            FrameworkUnitTestAssertion.Assert(dropDown1ValueTypeData.IsLoaded, "Fail: 'First Drop Down' as value type which trigger data flow on 'Run Rule On Value Change' event does not load on form");
            
            // Receives the value of the first drop-down. Its Text is compared with "Hockey" after
            // the selection below.
            var textBoxValueTypeDataOnValueChange = runFlowPage.GetComponentByID<SilverCombo>("4f7c07ae-15bf-46e5-b47f-0e48eaf5bb5d");

            var silverComboSelectionChanged = runFlowPage.GetComponentByID<SilverCombo>("5f3ba6f3-b3ec-42fc-babe-c2af0bf33856");
            FrameworkUnitTestAssertion.Assert(silverComboSelectionChanged.IsLoaded, "Fail: 'Second Drop Down' as value type which trigger data flow on 'Selection Change' event does not load on form");
            
            // Declared as SilverTextBox, unlike most receivers on this form, so it is checked with
            // AssertUntilTextMatch rather than HasValueWithWait.
            var textBoxValueTypeDataSelectionChanged = runFlowPage.GetComponentByID<SilverTextBox>("3a6e7ebd-d1e8-474d-b6e6-d764a84556c8");

            var silverComboDataFlowAtStartup = runFlowPage.GetComponentByID<SilverCombo>("25ddb2f7-da93-4ae7-b19e-ed17d1ed8b7f");
            FrameworkUnitTestAssertion.Assert(silverComboDataFlowAtStartup.IsLoaded, "Fail: 'Third Drop Down' as value type which trigger data flow on 'Startup' does not load on form");
            
            var textBoxValueTypeDataFlowAtStartup = runFlowPage.GetComponentByID<SilverCombo>("2e5c0ae1-e62b-4d2d-8bf5-327c2969a86d");

            var silverComboDataFlowAutoRun = runFlowPage.GetComponentByID<SilverCombo>("c3191781-ad0c-42e7-a5b9-8cb0aeeab0e8");
            FrameworkUnitTestAssertion.Assert(silverComboDataFlowAutoRun.IsLoaded, "Fail: 'Fourth Drop Down' as value type which trigger data flow on 'AutoRun' does not load on form");
            
            // Read twice after the auto-run selection: once inside the WaitUntil lambda and once
            // by AssertUntilTextMatch.
            var silverComboGetValueAutoRunAfter5Sec = runFlowPage.GetComponentByID<SilverTextBox>("15c11ce3-6a91-43f5-ab70-bcf339cd117f");

            // The complex-type group repeats the four triggers of the value-type group above:
            // value change, selection change, startup and auto-run.
            var complexDropDown1ValueTypeData = runFlowPage.GetComponentByID<SilverCombo>("07c24036-3163-43ed-b933-c15a117bb26f");
            FrameworkUnitTestAssertion.Assert(complexDropDown1ValueTypeData.IsLoaded, "Fail: 'Complex Type First Drop Down' which trigger data flow on 'Run Rule On Value Change' event does not load on form");
            
            var textBoxComplexValueTypeDataOnValueChange = runFlowPage.GetComponentByID<SilverCombo>("2e3138b5-92d4-4021-ac84-d902e2285bdb");

            var complexSilverComboSelectionChanged = runFlowPage.GetComponentByID<SilverCombo>("69a67d4c-b9fe-4157-ab74-2f3de26e9e2d");
            FrameworkUnitTestAssertion.Assert(complexSilverComboSelectionChanged.IsLoaded, "Fail: 'Complex Type Second Drop Down' which trigger data flow on 'Selection Change' event does not load on form");
            
            var textBoxComplexValueTypeDataSelectionChanged = runFlowPage.GetComponentByID<SilverCombo>("5c025f10-b151-4f47-93c9-f86f8be4cf56");

            var complexSilverComboDataFlowAtStartup = runFlowPage.GetComponentByID<SilverCombo>("41525029-0183-43f9-bfa8-bfa4929fa689");
            FrameworkUnitTestAssertion.Assert(complexSilverComboDataFlowAtStartup.IsLoaded, "Fail: 'Complex Type Third Drop Down' which trigger data flow on 'Startup' does not load on form");
            
            var textBoxComplexValueTypeDataFlowAtStartup = runFlowPage.GetComponentByID<SilverCombo>("08f2ccc5-4426-482c-96ed-7322b8a6f9e9");

            var complexSilverComboDataFlowAutoRun = runFlowPage.GetComponentByID<SilverCombo>("19876e35-8441-4118-9898-a2632a403f7e");
            FrameworkUnitTestAssertion.Assert(complexSilverComboDataFlowAutoRun.IsLoaded, "Fail: 'Complex Fourth Drop Down' which trigger data flow on 'AutoRun' does not load on form");
            
            var textBoxComplexValueTypeAutoRunAfter5Sec = runFlowPage.GetComponentByID<SilverCombo>("34009a88-16c2-4e28-82e7-6e01f551daa4");

            // Submits the first form. It is only clicked after every first-form check has passed,
            // because the second-form controls are looked up after the submit.
            var submitButton = runFlowPage.GetComponentByID<SilverButton>("2fecbe03-1bac-4de2-b7b4-73a67163e450");

            // Selecting "Hockey" should fire the value-change data flow. C# evaluates arguments
            // left to right, so HasValueWithWait runs before the message string is built. The
            // "Actual value" in the message therefore shows the receiver's Text after the
            // three-second wait, not before it.
            dropDown1ValueTypeData.SelectItem("Hockey");
            FrameworkUnitTestAssertion.Assert(textBoxValueTypeDataOnValueChange.HasValueWithWait("Hockey", TimeSpan.FromSeconds(3)), "Fail: Unable to run data flow onvaluechange of value type. Actual value " + textBoxValueTypeDataOnValueChange.Text + " & Expected value: 'Hockey'.");
            
            // "65" is an item in the selection-change drop-down. The receiver is expected to show
            // the same text.
            silverComboSelectionChanged.SelectItem("65");
            textBoxValueTypeDataSelectionChanged.AssertUntilTextMatch("65", "Fail: Unable to run data flow ontrigger (selection changed) of value type.");
            // Checks the startup flow without any user action. The expected value is
            // silverComboDataFlowAtStartup.Text, read once as the argument, before
            // HasValueWithWait starts. No TimeSpan is passed here, so whatever default
            // HasValueWithWait uses applies. The {0} and {1} arguments are read after the wait
            // returns.
            FrameworkUnitTestAssertion.Assert(textBoxValueTypeDataFlowAtStartup.HasValueWithWait(silverComboDataFlowAtStartup.Text), "Fail: Unable to run data flow atstartup of value type. Actual value {0} & Expected value {1}", textBoxValueTypeDataFlowAtStartup.Text, silverComboDataFlowAtStartup.Text);
            
            // The auto-run flow is not fired by the selection itself. The test waits for the
            // target to catch up instead.
            silverComboDataFlowAutoRun.SelectItem("Microsoft");
            // The lambda reads both Text properties again on each evaluation, so it compares
            // current values rather than a snapshot. The 7-second limit is 2 seconds longer than
            // the 5-second interval named in the failure message below.
            runFlowPage.WaitUntil(() => silverComboGetValueAutoRunAfter5Sec.Text == silverComboDataFlowAutoRun.Text,
                TimeSpan.FromSeconds(7));
            // Asserts the literal "Microsoft" rather than the combo's Text. This catches the case
            // where both controls are equal but hold some other value.
            silverComboGetValueAutoRunAfter5Sec.AssertUntilTextMatch("Microsoft", "Fail: Unable to auto run data flow after every 5 seconds of value type", TimeSpan.FromSeconds(7));

            // Complex-type checks use a ten-second TimeSpan for value change and selection change,
            // instead of the three seconds used for the value-type value-change check.
            complexDropDown1ValueTypeData.SelectItem("Marcus");
            FrameworkUnitTestAssertion.Assert(textBoxComplexValueTypeDataOnValueChange.HasValueWithWait("Marcus", TimeSpan.FromSeconds(10)), "Fail: Unable to run data flow onvaluechange of complex type. Actual value " + textBoxComplexValueTypeDataOnValueChange.Text + " & Expected value 'Marcus'.");
            // Clearing the drop-down should run the value-change flow again, this time with no
            // value. The receiver is then expected to match the empty string. The check depends on
            // "Marcus" having been set just before, so the two steps cannot be reordered.
            complexDropDown1ValueTypeData.ClearDropDownValue();
            FrameworkUnitTestAssertion.Assert(textBoxComplexValueTypeDataOnValueChange.HasValueWithWait("", TimeSpan.FromSeconds(10)), "Fail: Drop down value does not match after clearing the value by clicking cross icon. Actual value " + textBoxComplexValueTypeDataOnValueChange.Text + " & Expected value as empty/null.");

            // Same pattern as the value-type selection-change check, with item "27" and
            // HasValueWithWait in place of AssertUntilTextMatch.
            complexSilverComboSelectionChanged.SelectItem("27");
            FrameworkUnitTestAssertion.Assert(textBoxComplexValueTypeDataSelectionChanged.HasValueWithWait("27", TimeSpan.FromSeconds(10)), "Fail: Unable to run data flow ontrigger (selection changed) of complex type. Actual value " + textBoxComplexValueTypeDataSelectionChanged.Text + " & Expected value '27'");
            // As in the value-type startup check, the expected text is read from the complex
            // startup drop-down before the wait begins, and no TimeSpan is given.
            FrameworkUnitTestAssertion.Assert(textBoxComplexValueTypeDataFlowAtStartup.HasValueWithWait(complexSilverComboDataFlowAtStartup.Text), "Fail: Unable to run data flow atstartup of complex type. Actual value {0} & Expected value {1}", textBoxComplexValueTypeDataFlowAtStartup.Text, complexSilverComboDataFlowAtStartup.Text);

            // The auto-run receiver gets 7 seconds here, in a single HasValueWithWait call. The
            // value-type auto-run case used a WaitUntil and then a separate assertion.
            complexSilverComboDataFlowAutoRun.SelectItem("Felix");
            FrameworkUnitTestAssertion.Assert(textBoxComplexValueTypeAutoRunAfter5Sec.HasValueWithWait("Felix", TimeSpan.FromSeconds(7)), "Fail: Unable to auto run data flow after every 5 seconds of value type. Actual value " + textBoxComplexValueTypeAutoRunAfter5Sec.Text + " & Expected value 'Felix'.");

            // Submitting moves the page to the second form. WaitForFormSubmit must return before
            // any second-form ID is looked up, or GetComponentByID would run against the old form.
            submitButton.Click();
            runFlowPage.WaitForFormSubmit();

            // Eight drop-downs follow, in required/optional pairs for each list input source named
            // in their messages: Static, DataName from the designer, DataName filled by a data
            // flow, and Flow. Each one's IsLoaded is asserted as soon as it is fetched.
            var requiredOutcomeWithDataTypeStatic = runFlowPage.GetComponentByID<SilverCombo>("6e58a31b-56ad-41ca-84bd-2f81bab70408");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeStatic.IsLoaded, "Fail: 'First Drop Down' withs ListInputSource as Static with required outcome as true is not loaded on form.");
            
            var optionalOutcomeWithDataTypeStatic = runFlowPage.GetComponentByID<SilverCombo>("1c8aea01-926a-4080-8362-9fbb33c9ef83");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeStatic.IsLoaded, "Fail: 'Second Drop Down' with ListInputSource as Static with optional outcome as true is not loaded on form.");
            
            var requiredOutcomeWithDataTypeDataName = runFlowPage.GetComponentByID<SilverCombo>("693e2bb7-f0c2-4d16-9fff-758acb933da2");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeDataName.IsLoaded, "Fail: 'Third Drop Down' with ListInputSource as DataName with required outcome as true is not loaded on form.");
            
            var optionalOutcomeWithDataTypeDataName = runFlowPage.GetComponentByID<SilverCombo>("73b93ca6-1403-4038-833d-1d0b15b36591");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeDataName.IsLoaded, "Fail: 'Fourth Drop Down' with ListInputSource as DataName with optional outcome as true is not loaded on form.");
            
            var requiredOutcomeWithDataTypeDataFlow = runFlowPage.GetComponentByID<SilverCombo>("edf5be52-361e-4a67-b753-ca15939c6480");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeDataFlow.IsLoaded, "Fail: 'Fifth Drop Down' with ListInputSource as DataName with required outcome as true is not loaded on form.");
            
            var optionalOutcomeWithDataTypeDataFlow = runFlowPage.GetComponentByID<SilverCombo>("ea03ce3b-38aa-487d-9d06-212a20ae7fd1");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeDataFlow.IsLoaded, "Fail: 'Sixth Drop Down' with ListInputSource as DataName with optional outcome as true is not loaded on form.");

            var requiredOutcomeWithDataTypeFlow = runFlowPage.GetComponentByID<SilverCombo>("a2f7da47-b31c-4003-89b7-55ba68289300");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeFlow.IsLoaded, "Fail: 'Seventh Drop Down' with ListInputSource as Flow with required outcome as true is not loaded on form.");
            
            var optionalOutcomeWithDataTypeFlow = runFlowPage.GetComponentByID<SilverCombo>("90ff844d-1c52-4da6-bd6e-704da6c75734");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeFlow.IsLoaded, "Fail: 'Eight Drop Down' with ListInputSource as Flow with optional outcome as true is not loaded on form.");

            // Eight text boxes follow, in the same order as the eight drop-downs. Text box N is
            // later checked against drop-down N, so the two lists must stay aligned when a pair is
            // added or removed.
            var requiredTextBoxOutcomeWithDataTypeStatic = runFlowPage.GetComponentByID<SilverTextBox>("52743c82-d021-4099-b241-ff0c8be40812");
            FrameworkUnitTestAssertion.Assert(requiredTextBoxOutcomeWithDataTypeStatic.IsLoaded, "Fail: 'First TextBox' is not loaded on form");
            
            var optionalTextBoxOutcomeWithDataTypeStatic = runFlowPage.GetComponentByID<SilverTextBox>("57cde352-d7df-42bc-9628-1358c06231c6");
            FrameworkUnitTestAssertion.Assert(optionalTextBoxOutcomeWithDataTypeStatic.IsLoaded, "Fail: 'Second TextBox' is not loaded on form");
            
            var requiredTextBoxOutcomeWithDataTypeDataName = runFlowPage.GetComponentByID<SilverTextBox>("d9693f38-a7e5-4cb6-a4e1-1ceee3a3863c");
            FrameworkUnitTestAssertion.Assert(requiredTextBoxOutcomeWithDataTypeDataName.IsLoaded, "Fail: 'Third TextBox' is not loaded on form");
            
            var optionalTextBoxOutcomeWithDataTypeDataName = runFlowPage.GetComponentByID<SilverTextBox>("1c6e1645-dcc6-41df-a56d-6c515db08ca7");
            FrameworkUnitTestAssertion.Assert(optionalTextBoxOutcomeWithDataTypeDataName.IsLoaded, "Fail: 'Fourth TextBox' is not loaded on form");
            
            var requiredTextBoxOutcomeWithDataTypeDataFlow = runFlowPage.GetComponentByID<SilverTextBox>("f3e58e55-1666-42c7-b749-ae15b29fc643");
            FrameworkUnitTestAssertion.Assert(requiredTextBoxOutcomeWithDataTypeDataFlow.IsLoaded, "Fail: 'Fifth TextBox' is not loaded on form");
            
            var optionalTextBoxOutcomeWithDataTypeDataFlow = runFlowPage.GetComponentByID<SilverTextBox>("aa4924ec-d604-43ad-aa01-34cf57615d63");
            FrameworkUnitTestAssertion.Assert(optionalTextBoxOutcomeWithDataTypeDataFlow.IsLoaded, "Fail: 'Sixth TextBox' is not loaded on form");

            var requiredTextBoxOutcomeWithDataTypeFlow = runFlowPage.GetComponentByID<SilverTextBox>("4b2607c1-25c5-4fa0-b07e-c76cb49f2945");
            FrameworkUnitTestAssertion.Assert(requiredTextBoxOutcomeWithDataTypeFlow.IsLoaded, "Fail: 'Seventh TextBox' is not loaded on form");
            
            var optionalTextBoxOutcomeWithDataTypeFlow = runFlowPage.GetComponentByID<SilverTextBox>("1d6a89c0-358b-4fec-a0bd-f36b1daaaee0");
            FrameworkUnitTestAssertion.Assert(optionalTextBoxOutcomeWithDataTypeFlow.IsLoaded, "Fail: 'Eight TextBox' is not loaded on form");

            // submitBackButton, backButton and submitButton2 are the three controls that move the
            // second form through its states. Their IsLoaded is asserted before any click.
            var submitBackButton = runFlowPage.GetComponentByID<SilverEventButton>("c4295853-c9b5-4f3c-84eb-ec1104220fdb");
            FrameworkUnitTestAssertion.Assert(submitBackButton.IsLoaded, "Fail: Event button is not loaded on form");
            
            var backButton = runFlowPage.GetComponentByID<SilverEventButton>("8c4428e2-b8ba-4a2b-af2c-a4c903a92a58");
            FrameworkUnitTestAssertion.Assert(backButton.IsLoaded, "Fail: Event button is not loaded on form");
            
            // Despite the variable name, this is a SilverEventHyperlink, not a button. Its click
            // is what sets the drop-downs back to 'B' later on.
            var submitButton2 = runFlowPage.GetComponentByID<SilverEventHyperlink>("c184ca45-a41f-48a4-a95e-93aa2d70cb57");
            FrameworkUnitTestAssertion.Assert(submitButton2.IsLoaded, "Fail: Event link button is not loaded on form");

            // The cancel button's IsLoaded is not asserted. It is only clicked at the very end.
            var cancelButton = runFlowPage.GetComponentByID<SilverButton>("6ae11a77-1b73-499b-9a1d-0646ab64adf6");

            // First second-form state: all eight drop-downs should read 'B' without any click.
            // Each drop-down gets its own ten-second TimeSpan, so a slow page can take up to about
            // 80 seconds across the eight checks in the worst case.
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeStatic.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown1 selected value does not match when DF trigger at startup and DropDown1 ListInputSource is Static with Required Outcome Scenario as true. Actual value " + requiredOutcomeWithDataTypeStatic.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeStatic.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown2 selected value does not match when DF trigger at startup and DropDown2 ListInputSource is Static with Optional Outcome Scenario as true. Actual value " + optionalOutcomeWithDataTypeStatic.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeDataName.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown3 selected value does not match when DF trigger at startup and DropDown3 ListInputSource is DataName (List value provided at flow designer level) with Required Outcome Scenario as true. Actual value " + requiredOutcomeWithDataTypeDataName.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeDataName.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown4 selected value does not match when DF trigger at startup and DropDown4 ListInputSource is DataName (List value provided at flow designer level) with Optional Outcome Scenario as true. Actual value " + optionalOutcomeWithDataTypeDataName.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeDataFlow.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown5 selected value does not match when DF trigger at startup and DropDown5 ListInputSource is DataName (List value provided via DF) with Required Outcome Scenario as true. Actual value " + requiredOutcomeWithDataTypeDataFlow.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeDataFlow.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown6 selected value does not match when DF trigger at startup and DropDown6 ListInputSource is DataName (List value provided via DF) with Optional Outcome Scenario as true. Actual value " + optionalOutcomeWithDataTypeDataFlow.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeFlow.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown7 selected value does not match when DF trigger at startup and DropDown7 ListInputSource is Flow with Required Outcome Scenario as true. Actual value " + requiredOutcomeWithDataTypeFlow.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeFlow.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown8 selected value does not match when DF trigger at startup and DropDown8 ListInputSource is Flow with Optional Outcome Scenario as true. Actual value " + optionalOutcomeWithDataTypeFlow.Text + " & Expected value: 'B'.");

            // The back button is clicked before the text boxes are checked. They are expected to
            // take the drop-down values only after this click.
            backButton.Click();

            // Each text box N should show 'B', copied from drop-down N. AssertUntilTextMatch is
            // called without a TimeSpan here, unlike the seven-second call on the first form.
            requiredTextBoxOutcomeWithDataTypeStatic.AssertUntilTextMatch("B", "TextBox 1 value does not match, when it gets selected value from DropDown1 when DropDown has ListInputSource as Static, Required Outcome Scenario as True and selected value via DF.");
            optionalTextBoxOutcomeWithDataTypeStatic.AssertUntilTextMatch("B", "TextBox 2 value does not match, when it gets selected value from DropDown2 when DropDown has ListInputSource as Static, Optional Outcome Scenario as True and selected value via DF.");
            requiredTextBoxOutcomeWithDataTypeDataName.AssertUntilTextMatch("B", "TextBox 3 value does not match, when it gets selected value from DropDown3 when DropDown has ListInputSource as DataName(List value provided from flow designer level), Required Outcome Scenario as True and selected value via DF.");
            optionalTextBoxOutcomeWithDataTypeDataName.AssertUntilTextMatch("B", "TextBox 4 value does not match, when it gets selected value from DropDown4 when DropDown has ListInputSource as DataName(List value provided from flow designer level), Optional Outcome Scenario as True and selected value via DF.");
            requiredTextBoxOutcomeWithDataTypeDataFlow.AssertUntilTextMatch("B", "TextBox 5 value does not match, when it gets selected value from DropDown5 when DropDown has ListInputSource as DataName(List value provided via DF), Required Outcome Scenario as True and selected value via DF.");
            optionalTextBoxOutcomeWithDataTypeDataFlow.AssertUntilTextMatch("B", "TextBox 6 value does not match, when it gets selected value from DropDown6 when DropDown has ListInputSource as DataName(List value provided via DF), Optional Outcome Scenario as True and selected value via DF.");
            requiredTextBoxOutcomeWithDataTypeFlow.AssertUntilTextMatch("B", "TextBox 7 value does not match, when it gets selected value from DropDown7 when DropDown has ListInputSource as Flow, Required Outcome Scenario as True and selected value via DF.");
            optionalTextBoxOutcomeWithDataTypeFlow.AssertUntilTextMatch("B", "TextBox 8 value does not match, when it gets selected value from DropDown8 when DropDown has ListInputSource as Flow, Optional Outcome Scenario as True and selected value via DF.");

            // The event button should make a data flow set all eight drop-downs to no value. Each
            // is then compared with the empty string, although the messages speak of null.
            submitBackButton.Click();
            // This check depends on the 'B' state above. If it were moved earlier, a drop-down
            // that was never set would pass the empty-string check without the data flow having
            // done anything.
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeStatic.HasValueWithWait("", TimeSpan.FromSeconds(10)), "Fail: DropDown1 selected value does not match when trying to set selected value as Null via DF. Here DropDown1 ListInputSource is Static with Required Outcome Scenario as true. Actual value " + requiredOutcomeWithDataTypeStatic.Text + " & Expected value as null.");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeStatic.HasValueWithWait("", TimeSpan.FromSeconds(10)), "Fail: DropDown2 selected value does not match when trying to set selected value as Null via DF. Here DropDown2 ListInputSource is Static with Optional Outcome Scenario as true. Actual value " + optionalOutcomeWithDataTypeStatic.Text + " & Expected value as null.");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeDataName.HasValueWithWait("", TimeSpan.FromSeconds(10)), "Fail: DropDown3 selected value does not match when trying to set selected value as Null via DF. Here DropDown3 ListInputSource is DataName (List value provided at flow designer level) with Required Outcome Scenario as true. Actual value " + requiredOutcomeWithDataTypeDataName.Text + " & Expected value as null.");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeDataName.HasValueWithWait("", TimeSpan.FromSeconds(10)), "Fail: DropDown4 selected value does not match when trying to set selected value as Null via DF. Here DropDown4 ListInputSource is DataName (List value provided at flow designer level) with Optional Outcome Scenario as true. Actual value " + optionalOutcomeWithDataTypeDataName.Text + " & Expected value as null.");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeDataFlow.HasValueWithWait("", TimeSpan.FromSeconds(10)), "Fail: DropDown5 selected value does not match when trying to set selected value as Null via DF. Here DropDown5 ListInputSource is DataName (List value provided via DF) with Required Outcome Scenario as true. Actual value " + requiredOutcomeWithDataTypeDataFlow.Text + " & Expected value as null.");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeDataFlow.HasValueWithWait("", TimeSpan.FromSeconds(10)), "Fail: DropDown6 selected value does not match when trying to set selected value as Null via DF. Here DropDown6 ListInputSource is DataName (List value provided via DF) with Optional Outcome Scenario as true. Actual value " + optionalOutcomeWithDataTypeDataFlow.Text + " & Expected value as null.");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeFlow.HasValueWithWait("", TimeSpan.FromSeconds(10)), "Fail: DropDown7 selected value does not match when trying to set selected value as Null via DF. Here DropDown7 ListInputSource is Flow with Required Outcome Scenario as true. Actual value " + requiredOutcomeWithDataTypeFlow.Text + " & Expected value as null.");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeFlow.HasValueWithWait("", TimeSpan.FromSeconds(10)), "Fail: DropDown8 selected value does not match when trying to set selected value as Null via DF. Here DropDown8 ListInputSource is Flow with Optional Outcome Scenario as true. Actual value " + optionalOutcomeWithDataTypeFlow.Text + " & Expected value as null.");
            
            // Same back-button step as before, now carrying the empty values into the text boxes.
            backButton.Click();

            // Each text box N should now be empty, mirroring the cleared drop-down N. A text box
            // still showing 'B' means the empty value did not propagate.
            requiredTextBoxOutcomeWithDataTypeStatic.AssertUntilTextMatch("", "TextBox 1 value does not match, when it gets selected value from DropDown1 when DropDown selected value gets Null via DF, ListInputSource as Static, Required Outcome Scenario as True.");
            optionalTextBoxOutcomeWithDataTypeStatic.AssertUntilTextMatch("", "TextBox 2 value does not match, when it gets selected value from DropDown2 when DropDown selected value gets Null via DF, ListInputSource as Static, Optional Outcome Scenario as True.");
            requiredTextBoxOutcomeWithDataTypeDataName.AssertUntilTextMatch("", "TextBox 3 value does not match, when it gets selected value from DropDown3 when DropDown selected value gets Null via DF, ListInputSource as DataName(List value provided from flow designer level), Required Outcome Scenario as True.");
            optionalTextBoxOutcomeWithDataTypeDataName.AssertUntilTextMatch("", "TextBox 4 value does not match, when it gets selected value from DropDown4 when DropDown selected value gets Null via DF, ListInputSource as DataName(List value provided from flow designer level), Optional Outcome Scenario as True.");
            requiredTextBoxOutcomeWithDataTypeDataFlow.AssertUntilTextMatch("", "TextBox 5 value does not match, when it gets selected value from DropDown5 when DropDown selected value gets Null via DF, ListInputSource as DataName(List value provided via DF), Required Outcome Scenario as True.");
            optionalTextBoxOutcomeWithDataTypeDataFlow.AssertUntilTextMatch("", "TextBox 6 value does not match, when it gets selected value from DropDown6 when DropDown selected value gets Null via DF, ListInputSource as DataName(List value provided via DF), Optional Outcome Scenario as True.");
            requiredTextBoxOutcomeWithDataTypeFlow.AssertUntilTextMatch("", "TextBox 7 value does not match, when it gets selected value from DropDown7 when DropDown selected value gets Null via DF, ListInputSource as Flow, Required Outcome Scenario as True.");
            optionalTextBoxOutcomeWithDataTypeFlow.AssertUntilTextMatch("", "TextBox 8 value does not match, when it gets selected value from DropDown8 when DropDown selected value gets Null via DF, ListInputSource as Flow, Optional Outcome Scenario as True.");
            
            // The hyperlink event should run the data flow that puts 'B' back into all eight
            // drop-downs. This shows they can be set again after being cleared.
            submitButton2.Click();
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeStatic.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown1 selected value does not match when DF gets trigger by Event button and DropDown1 ListInputSource is Static with Required Outcome Scenario as true. Actual value " + requiredOutcomeWithDataTypeStatic.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeStatic.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown2 selected value does not match when DF gets trigger by Event button and DropDown2 ListInputSource is Static with Optional Outcome Scenario as true. Actual value " + optionalOutcomeWithDataTypeStatic.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeDataName.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown3 selected value does not match when DF gets trigger by Event button and DropDown3 ListInputSource is DataName (List value provided at flow designer level) with Required Outcome Scenario as true. Actual value " + requiredOutcomeWithDataTypeDataName.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeDataName.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown4 selected value does not match when DF gets trigger by Event button and DropDown4 ListInputSource is DataName (List value provided at flow designer level) with Optional Outcome Scenario as true. Actual value " + optionalOutcomeWithDataTypeDataName.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeDataFlow.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown5 selected value does not match when DF gets trigger by Event button and DropDown5 ListInputSource is DataName (List value provided via DF) with Required Outcome Scenario as true. Actual value " + requiredOutcomeWithDataTypeDataFlow.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeDataFlow.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown6 selected value does not match when DF gets trigger by Event button and DropDown6 ListInputSource is DataName (List value provided via DF) with Optional Outcome Scenario as true. Actual value " + optionalOutcomeWithDataTypeDataFlow.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(requiredOutcomeWithDataTypeFlow.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown7 selected value does not match when DF gets trigger by Event button and DropDown7 ListInputSource is Flow with Required Outcome Scenario as true. Actual value " + requiredOutcomeWithDataTypeFlow.Text + " & Expected value: 'B'.");
            FrameworkUnitTestAssertion.Assert(optionalOutcomeWithDataTypeFlow.HasValueWithWait("B", TimeSpan.FromSeconds(10)), "Fail: DropDown8 selected value does not match when DF gets trigger by Event button and DropDown8 ListInputSource is Flow with Optional Outcome Scenario as true. Actual value " + optionalOutcomeWithDataTypeFlow.Text + " & Expected value: 'B'.");
            
            // Third back-button click, carrying the restored 'B' values into the text boxes.
            backButton.Click();

            // Each text box N is again expected to read 'B'. The cycle through 'B', empty and 'B'
            // relies on the earlier clicks having run in exactly this order.
            requiredTextBoxOutcomeWithDataTypeStatic.AssertUntilTextMatch("B", "TextBox 1 value does not match, when it gets selected value from DropDown1 when DropDown has ListInputSource as Static, Required Outcome Scenario as True and selected value via DF which is triggered by event button click event.");
            optionalTextBoxOutcomeWithDataTypeStatic.AssertUntilTextMatch("B", "TextBox 2 value does not match, when it gets selected value from DropDown2 when DropDown has ListInputSource as Static, Optional Outcome Scenario as True and selected value via DF which is triggered by event button click event.");
            requiredTextBoxOutcomeWithDataTypeDataName.AssertUntilTextMatch("B", "TextBox 3 value does not match, when it gets selected value from DropDown3 when DropDown has ListInputSource as DataName(List value provided from flow designer level), Required Outcome Scenario as True and selected value via DF which is triggered by event button click event.");
            optionalTextBoxOutcomeWithDataTypeDataName.AssertUntilTextMatch("B", "TextBox 4 value does not match, when it gets selected value from DropDown4 when DropDown has ListInputSource as DataName(List value provided from flow designer level), Optional Outcome Scenario as True and selected value via DF which is triggered by event button click event.");
            requiredTextBoxOutcomeWithDataTypeDataFlow.AssertUntilTextMatch("B", "TextBox 5 value does not match, when it gets selected value from DropDown5 when DropDown has ListInputSource as DataName(List value provided via DF), Required Outcome Scenario as True and selected value via DF which is triggered by event button click event.");
            optionalTextBoxOutcomeWithDataTypeDataFlow.AssertUntilTextMatch("B", "TextBox 6 value does not match, when it gets selected value from DropDown6 when DropDown has ListInputSource as DataName(List value provided via DF), Optional Outcome Scenario as True and selected value via DF which is triggered by event button click event.");
            requiredTextBoxOutcomeWithDataTypeFlow.AssertUntilTextMatch("B", "TextBox 7 value does not match, when it gets selected value from DropDown7 when DropDown has ListInputSource as Flow, Required Outcome Scenario as True and selected value via DF which is triggered by event button click event.");
            optionalTextBoxOutcomeWithDataTypeFlow.AssertUntilTextMatch("B", "TextBox 8 value does not match, when it gets selected value from DropDown8 when DropDown has ListInputSource as Flow, Optional Outcome Scenario as True and selected value via DF which is triggered by event button click event.");
            
            // The cancel click ends the flow. WaitForFormSubmit then waits for the form to finish
            // before the method returns to its caller.
            cancelButton.Click();
            runFlowPage.WaitForFormSubmit();
        }
    }
}
