/*
 * Runs three browser tests of the advanced masked text box. Each one goes through
 * WebTestRunner.RunTest, whose lambda gets a driver, opens a flow page by its ID and finds
 * controls by their IDs. The first test types a fixed value into each box, submits, looks the
 * boxes up again and requires seven of the entered values to come back unchanged. The second walks
 * through three forms and checks data flows fired by exit, value change, startup and auto run, and
 * by two boxes that share a data name. The third types into boxes whose rules are expected to
 * submit the form, and steps back with the Previous button between them.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
	/// <summary>
	/// Silver Advanced Masked TextBox Unit Test cases
	/// </summary>
	[TestFixture]
	public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
	{
		/// <summary>
		/// Test cases for Silver Advanced Masked TextBox, Asserting General Value Type and Input Name
		/// </summary>
		[Test]
		public void BasicTestForGeneralValueType()
		{
			// The whole check runs inside the lambda, so any failed assertion ends the test at
			// that point and the later lookups never run.
			WebTestRunner.RunTest(
				driver =>
				{
					// Every control below is looked up on this page object, so the page has to be
					// created before any GetComponentByID call.
					RunFlowPage page = new RunFlowPage(driver, "1b8bc8c5-ae7c-11e7-9c07-902b34b3f4ae");
					// Each box is checked for IsLoaded right after its lookup, so a missing
					// control fails with its own message instead of failing later when its Text is
					// set or read.
					SilverAdvancedMaskedTextBox alphabetValueMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("e8ee8c7e-5300-488f-8cb0-ed06a59bb7d9");
					FrameworkUnitTestAssertion.Assert(alphabetValueMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'alphabetValueMaskedTextBox' is not loaded on the form");
					SilverAdvancedMaskedTextBox numericValueMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("e7a5731c-8d65-4883-9857-5f7b86806e07");
					FrameworkUnitTestAssertion.Assert(numericValueMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'numericValueMaskedTextBox' is not loaded on the form");
					SilverAdvancedMaskedTextBox specialCharacterValueMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("c65bec03-8cec-424f-b144-ef04dcaec40c");
					FrameworkUnitTestAssertion.Assert(specialCharacterValueMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'specialCharacterValueMaskedTextBox' is not loaded on the form");
					SilverAdvancedMaskedTextBox alphanumericValueMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("e242527d-909c-4fad-b5e8-3f61212526fe");
					FrameworkUnitTestAssertion.Assert(alphanumericValueMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'alphanumericValueMaskedTextBox' is not loaded on the form");
					SilverAdvancedMaskedTextBox combinationOfAllInputTypeMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("b23ed8f3-29a3-4b87-942f-3764f668f4f0");
					FrameworkUnitTestAssertion.Assert(combinationOfAllInputTypeMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'combinationOfAllInputTypeMaskedTextBox' is not loaded on the form");
					SilverAdvancedMaskedTextBox staicInputValueMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("9b8c555c-1cb4-4621-a44d-3c238947e4d2");
					FrameworkUnitTestAssertion.Assert(staicInputValueMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'staicInputValueMaskedTextBox' is not loaded on the form");
					SilverAdvancedMaskedTextBox badInputValueMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("786371fc-864d-4b71-a628-af7d9dc06d97");
					FrameworkUnitTestAssertion.Assert(badInputValueMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'badInputValueMaskedTextBox' is not loaded on the form");
					SilverAdvancedMaskedTextBox requiredInputMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("2f096c0e-da94-41a2-85fa-fb9b1a583fff");
					FrameworkUnitTestAssertion.Assert(requiredInputMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'requiredInputMaskedTextBox' is not loaded on the form");
					requiredInputMaskedTextBox.DataName = "RequiredMaskedTextBox";
					SilverAdvancedMaskedTextBox emmptyTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("9819e338-ce4a-40a6-a4f5-c70f9af9babc");
					SilverButton submitForAdvancedMaskedTextBox = page.GetComponentByID<SilverButton>("bcc204a7-1d2d-4d82-8ab5-e1dfdfe0a98f");
					// All values are entered before the single submit below, so one round trip
					// checks every box at once.
					alphabetValueMaskedTextBox.Text = "Blue Ridgeway";
					requiredInputMaskedTextBox.Text = "Hi";
					numericValueMaskedTextBox.Text = "5550100199";
					// In a verbatim string a doubled quote is one quote character, so this value
					// starts with a lone double quote followed by a backtick. The same literal is
					// repeated twice in the check after submit and must be kept identical in all
					// three places.
					specialCharacterValueMaskedTextBox.Text = @"""`~!@#$%^&*("")_+=-`{12}][\|;:/?.'>,</*-+.~!@#$%^&*("")_+=-`{0O}][\|;:/?.'>,</*-+.";
					alphanumericValueMaskedTextBox.Text = "H1EL23OO";
					combinationOfAllInputTypeMaskedTextBox.Text = "Bl@e12*Ridgeway";
					// HTML markup is entered as plain text, and after the submit it is expected
					// back character for character.
					badInputValueMaskedTextBox.Text = @"<html><body></body></html>";
					emmptyTextBox.Text = "Hola";
					// The click alone only starts the submit, and WaitForFormSubmit blocks until
					// it finishes, so no lookup runs against the form from before the submit.
					submitForAdvancedMaskedTextBox.Click();
					page.WaitForFormSubmit();
					// The boxes are looked up again by the same IDs, so the checks read the form
					// shown after the submit and not the objects obtained before it.
					alphabetValueMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("e8ee8c7e-5300-488f-8cb0-ed06a59bb7d9");
					FrameworkUnitTestAssertion.Assert(alphabetValueMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'alphabetValueMaskedTextBoxAfterFormSubmit' is not loaded on the form");
					numericValueMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("e7a5731c-8d65-4883-9857-5f7b86806e07");
					FrameworkUnitTestAssertion.Assert(numericValueMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'numericValueMaskedTextBoxAfterFormSubmit' is not loaded on the form");
					specialCharacterValueMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("c65bec03-8cec-424f-b144-ef04dcaec40c");
					FrameworkUnitTestAssertion.Assert(specialCharacterValueMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'specialCharacterValueMaskedTextBoxAfterFormSubmit' is not loaded on the form");
					alphanumericValueMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("e242527d-909c-4fad-b5e8-3f61212526fe");
					FrameworkUnitTestAssertion.Assert(alphanumericValueMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'alphanumericValueMaskedTextBoxAfterFormSubmit' is not loaded on the form");
					combinationOfAllInputTypeMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("b23ed8f3-29a3-4b87-942f-3764f668f4f0");
					FrameworkUnitTestAssertion.Assert(combinationOfAllInputTypeMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'combinationOfAllInputTypeMaskedTextBoxAfterFormSubmit' is not loaded on the form");
					staicInputValueMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("9b8c555c-1cb4-4621-a44d-3c238947e4d2");
					FrameworkUnitTestAssertion.Assert(staicInputValueMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'staicInputValueMaskedTextBoxAfterFormSubmit' is not loaded on the form");
					badInputValueMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("786371fc-864d-4b71-a628-af7d9dc06d97");
					FrameworkUnitTestAssertion.Assert(badInputValueMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'badInputValueMaskedTextBoxAfterFormSubmit' is not loaded on the form");
					requiredInputMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("2f096c0e-da94-41a2-85fa-fb9b1a583fff");
					FrameworkUnitTestAssertion.Assert(requiredInputMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'requiredInputMaskedTextBoxAfterFormSubmit' is not loaded on the form");
					// Every check compares exact strings. A mask that inserted literal characters
					// or changed case, for example turning "5550100199" into a formatted phone
					// number, would fail it.
					FrameworkUnitTestAssertion.Assert(alphabetValueMaskedTextBox.Text == "Blue Ridgeway", "Incorrect mapping when passing alphabets on masked text box, Expected:'Blue Ridgeway', Getting:" + alphabetValueMaskedTextBox.Text + ".");
					FrameworkUnitTestAssertion.Assert(numericValueMaskedTextBox.Text == "5550100199", "Incorrect mapping when passing numeric values on masked text box, Expected:'5550100199', Getting:" + numericValueMaskedTextBox.Text + ".");
					// The expected text and the text in the message are the same verbatim literal
					// as the one entered, so the message shows both strings in full when they
					// differ.
					FrameworkUnitTestAssertion.Assert(specialCharacterValueMaskedTextBox.Text == @"""`~!@#$%^&*("")_+=-`{12}][\|;:/?.'>,</*-+.~!@#$%^&*("")_+=-`{0O}][\|;:/?.'>,</*-+.", "Incorrect mapping when passing special character on masked text box, Expected:'" + @"""`~!@#$%^&*("")_+=-`{12}][\|;:/?.'>,</*-+.~!@#$%^&*("")_+=-`{0O}][\|;:/?.'>,</*-+."
					                                                                               + "', Getting:'" + specialCharacterValueMaskedTextBox.Text + "'.");
					FrameworkUnitTestAssertion.Assert(alphanumericValueMaskedTextBox.Text == "H1EL23OO", "Incorrect mapping when passing alphanumeric value on masked text box, Expected:'H1EL23OO', Getting:" + alphanumericValueMaskedTextBox.Text + ".");
					FrameworkUnitTestAssertion.Assert(badInputValueMaskedTextBox.Text == @"<html><body></body></html>", "Incorrect mapping when passing bad input on masked text box, Expected:'<html><body></body></html>', Getting:" + badInputValueMaskedTextBox.Text + ".");
					FrameworkUnitTestAssertion.Assert(
						combinationOfAllInputTypeMaskedTextBox.Text == "Bl@e12*Ridgeway",
						"Incorrect mapping when passing combination of alphabet, number and special charactter on masked text box, Expected:'Bl@e12*Ridgeway', Getting:" + combinationOfAllInputTypeMaskedTextBox.Text + ".");
					FrameworkUnitTestAssertion.Assert(requiredInputMaskedTextBox.Text == "Hi", "Incorrect mapping when passing value on masked text box which is required, Expected:'Hi', Getting:" + requiredInputMaskedTextBox.Text + ".");
				});
		}

		/// <summary>
		/// Test Cases to Assert Advanced Masked Text Box in Data Flow
		/// </summary>
		[Test]
		public void DataFlowTestForGeneralValueType()
		{
			// A single run covers three forms in sequence, and each later form is reached only
			// through the submit of the form before it.
			WebTestRunner.RunTest(
				driver =>
				{
					RunFlowPage page = new RunFlowPage(driver, "b9c9786a-ae54-11e7-9c07-902b34b3f4ae");
					SilverAdvancedMaskedTextBox dataFlowChange = page.GetComponentByID<SilverAdvancedMaskedTextBox>("cf5a6750-df9f-4330-b69b-31f6037003aa");
					SilverAdvancedMaskedTextBox changeToReceive = page.GetComponentByID<SilverAdvancedMaskedTextBox>("27b4c95d-d44c-44ef-a11f-a1bc2507f10c");
					SilverAdvancedMaskedTextBox runOnValueChangeToReceive = page.GetComponentByID<SilverAdvancedMaskedTextBox>("59fc00b7-f3c9-4dd0-be1b-a83c5d9b4434");
					SilverAdvancedMaskedTextBox tabOutToReceive = page.GetComponentByID<SilverAdvancedMaskedTextBox>("31166847-f56b-4bc5-91d6-2ef3cb7680af");
					SilverAdvancedMaskedTextBox dataFlowChanged = page.GetComponentByID<SilverAdvancedMaskedTextBox>("cfb92e42-418a-4a66-81cf-853bb23fc118");
					SilverLabel labelToReceiveChange = page.GetComponentByID<SilverLabel>("7884adb8-fec4-478f-984c-10fe73963d50");
					SilverButton button = page.GetComponentByID<SilverButton>("a24dfbdd-f644-4536-a90d-ec69163d81bd");
					FrameworkUnitTestAssertion.Assert(dataFlowChange.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
					FrameworkUnitTestAssertion.Assert(changeToReceive.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
					FrameworkUnitTestAssertion.Assert(runOnValueChangeToReceive.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
					FrameworkUnitTestAssertion.Assert(tabOutToReceive.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");
					// The exit-triggered receiver must be empty before the tab out, so the "Wave"
					// checked afterwards can only have come from that exit.
					FrameworkUnitTestAssertion.Assert(tabOutToReceive.Text == string.Empty, "Fail: MaskedTextBox value does not match on form load. Expected empty value but getting '" + tabOutToReceive.Text + "'");
					// Focus has to be confirmed before Tabout, so the exit event is raised by
					// leaving this box and not some other control.
					dataFlowChange.SetFocus();
					FrameworkUnitTestAssertion.Assert(dataFlowChange.IsActiveWithWait(), "Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");
					dataFlowChange.Tabout();
					// No text was typed into the source box before this, so the "Wave" received is
					// a value supplied by the flow, not copied from the box.
					tabOutToReceive.AssertUntilTextMatch("Wave", "Data flow not working when Trigger is Exit only.");
					// The two receivers tied to value change must stay empty after a bare exit,
					// which shows that the exit trigger does not fire their flows.
					changeToReceive.AssertUntilTextMatch(string.Empty, "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on value change event gets value via DF which triggered on exit event.");
					runOnValueChangeToReceive.AssertUntilTextMatch(string.Empty, "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on run on value change event gets value via DF which triggered on exit event.");
					// Setting the text is the value change that should fire both the value-change
					// flow and the run-on-value-change flow.
					dataFlowChange.Text = "Hi";
					// Both of these receivers are expected to hold the typed "Hi", so those flows
					// copy the source value.
					changeToReceive.AssertUntilTextMatch("Hi", "Data Flow - Trigger At Value Change not working on Masked Text Box.");
					runOnValueChangeToReceive.AssertUntilTextMatch("Hi", "Run On Value Change data flow not working on Masked Text Box.");
					// The exit receiver must still read "Wave" and not "Hi", which shows that a
					// value change alone does not run the exit flow again.
					tabOutToReceive.AssertUntilTextMatch("Wave", "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on exit event gets value via DF which triggered by other event.");
					// A separate box and a label test a flow that is fired by leaving the box
					// after typing, with the label expected to show the typed text.
					dataFlowChanged.Text = "Decisions";
					dataFlowChanged.Tabout();
					labelToReceiveChange.AssertUntilTextMatch("Decisions", "Value does not update on label via data flow.");
					// The submit moves the run on to the second form. The button is looked up
					// again there with the same ID, because the earlier object belongs to the
					// first form.
					button.Click();
					page.WaitForFormSubmit();

					/*Start Form 2*/
					SilverAdvancedMaskedTextBox runAtStartup = page.GetComponentByID<SilverAdvancedMaskedTextBox>("d067fbc2-e9e0-4cc0-b439-98a10b195c9f");
					SilverAdvancedMaskedTextBox autoRun = page.GetComponentByID<SilverAdvancedMaskedTextBox>("c6d72013-be48-4b7f-a1c5-d43a5eb962c1");
					button = page.GetComponentByID<SilverButton>("a24dfbdd-f644-4536-a90d-ec69163d81bd");
					FrameworkUnitTestAssertion.Assert(runAtStartup.IsLoaded, "Fail: On Form 2: Masked Text Box which gets data via data flow at startup is not loaded on form load");
					FrameworkUnitTestAssertion.Assert(autoRun.IsLoaded, "Fail: On Form 2: Masked Text Box which gets data via data flow which triggers via auto run event is not loaded on form load");
					// The startup value is compared once with no wait, so it must already be
					// present when the form loads.
					FrameworkUnitTestAssertion.Assert(runAtStartup.Text == "Wave", "Run At Startup data flow not working on masked text box, Expected:'Wave', Getting:" + runAtStartup.Text + ".");
					// The auto-run flow may finish after the form loads, so this check waits, with
					// an explicit limit of five seconds.
					autoRun.AssertUntilTextMatch("Wave", "AutoRun data flow not working on Masked Text Box.", TimeSpan.FromSeconds(5));
					// The submit leads to the third form, which has no button lookup and ends the
					// test after its checks.
					button.Click();
					page.WaitForFormSubmit();

					/*Start Form 3*/
					SilverAdvancedMaskedTextBox firstMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("d58b1f14-48ee-46f7-95c8-93f100e5cc03");
					// The first two boxes share a data name, so they are expected to start with
					// the same value, and the third starts empty.
					SilverAdvancedMaskedTextBox secondMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("7eac72fc-7b94-4f1b-83e9-601f61e9ca8c");
					SilverAdvancedMaskedTextBox thirdMaskedTextBox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("469f19f9-a2fb-499e-8bf4-f3473b9e80db");
					FrameworkUnitTestAssertion.Assert(firstMaskedTextBox.IsLoaded, "Fail: On Form 3: First masked text box is not loaded on form load");
					FrameworkUnitTestAssertion.Assert(secondMaskedTextBox.IsLoaded, "Fail: On Form 3: Second masked text box is not loaded on form load");
					FrameworkUnitTestAssertion.Assert(thirdMaskedTextBox.IsLoaded, "Fail: On Form 3: Third masked text box is not loaded on form load");
					// Both conditions must hold: the first box must read "Hello", and the second
					// must equal it, which also makes the second "Hello".
					FrameworkUnitTestAssertion.Assert(firstMaskedTextBox.Text == "Hello" && firstMaskedTextBox.Text == secondMaskedTextBox.Text, "Fail: On Form 3: Value on both Masked TextBox 1 and 2 does not match, when both masked text boxes has same data name. Expected constant value: 'Hello', value On First MaskedTextBox:'" + firstMaskedTextBox.Text
					                                                                                                                                  + "' and Value On Second MaskedTextBox:" + secondMaskedTextBox.Text + ".");
					FrameworkUnitTestAssertion.Assert(thirdMaskedTextBox.Text == string.Empty, "Fail: On Form 3: Masked TextBox 3 is expected to be empty on form load, but it has value '" + thirdMaskedTextBox.Text + "'.");
					// One change to the first box is expected to reach the second through the
					// shared name and the third through a data flow fired by that value change.
					firstMaskedTextBox.Text = "Hi";
					secondMaskedTextBox.AssertUntilTextMatch("Hi", "Fail: On Form 3: MaskedTextBox 2 does not get updated when changing value on the MaskedTextBox 1 when both have same input data name.");
					// Both checks wait for their text, because the update reaches these boxes
					// after the assignment returns.
					thirdMaskedTextBox.AssertUntilTextMatch("Hi", "Fail: On Form 3: MaskedTextBox 3 does not get updated value via data flow, which gets trigger via MaskedTextBox 1 and 2 value change event where MaskedTextBox 1 and 2 have same input data name");
				});
		}

		/// <summary>
		/// Test Cases to Assert Advanced Masked Text Box Rule Execution
		/// </summary>
		[Test]
		public void OutcomeRuleTestForGeneralValueType()
		{
			// Each of the three boxes is tested in the same cycle: type "admin", wait for the
			// submit that the rule performs, then confirm the next form by finding the Previous
			// button.
			WebTestRunner.RunTest(
				driver =>
				{
					RunFlowPage page = new RunFlowPage(driver, "86e925db-ae59-11e7-9c07-902b34b3f4ae");
					SilverButton button = page.GetComponentByID<SilverButton>("8e6edc18-2d86-444e-83bf-04c7e7f78e53");
					SilverAdvancedMaskedTextBox onValueChange = page.GetComponentByID<SilverAdvancedMaskedTextBox>("103486bf-0fee-4c41-a40d-70138263c429");
					FrameworkUnitTestAssertion.Assert(onValueChange.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");
					// No button is clicked here, so the only thing that can cause the submit
					// awaited next is the rule fired by this value change.
					onValueChange.Text = "admin";
					page.WaitForFormSubmit();
					// Finding the Previous button on the resulting form is the evidence that the
					// outcome rule ran.
					SilverPreviousButton previousButton = page.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
					FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: Previous Button is not loaded on the form");
					// Going back returns to a form that holds the next box under test, so the
					// submit has to finish before that box is looked up.
					previousButton.Click();
					page.WaitForFormSubmit();
					SilverAdvancedMaskedTextBox onExit = page.GetComponentByID<SilverAdvancedMaskedTextBox>("faa91371-d1ad-457c-9cb7-b6048586fdbc");
					FrameworkUnitTestAssertion.Assert(onExit.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");
					onExit.Text = "admin";
					// This box's rule fires on exit, so typing alone is not expected to submit,
					// and the tab out triggers it.
					onExit.Tabout();
					page.WaitForFormSubmit();
					// The button is looked up again after every submit, because the earlier object
					// belongs to the form shown before that submit.
					previousButton = page.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
					FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: Previous Button is not loaded on the form");
					previousButton.Click();
					page.WaitForFormSubmit();
					SilverAdvancedMaskedTextBox runRuleOnValueChange = page.GetComponentByID<SilverAdvancedMaskedTextBox>("d1bbde41-19dc-4c2a-8f7b-c5c1ac1de2d3");
					FrameworkUnitTestAssertion.Assert(
						runRuleOnValueChange.IsLoaded,
						"Fail: Advanced Masked Text Box which triggers rule on 'Run On Value Change' event is not loaded on form");
					// As with the first box, setting the text is the only trigger, and the submit
					// that follows comes from the run-on-value-change rule.
					runRuleOnValueChange.Text = "admin";
					page.WaitForFormSubmit();
					previousButton = page.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
					// The last cycle stops once the Previous button is found, with no click back,
					// so this check alone decides whether the run-on-value-change rule worked.
					FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: Previous Button is not loaded on the form. Outcome rule does not execute when Run Rule On Value Change is true.");
				});
		}
	}
}
