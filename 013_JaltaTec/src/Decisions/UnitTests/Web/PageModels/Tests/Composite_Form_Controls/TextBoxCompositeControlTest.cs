/*
 * NUnit browser tests that drive the composite text box control through several flows, each opened
 * by id as a RunFlowPage and then worked through page-model objects fetched by component id. Every
 * test runs inside WebTestRunner.RunTest, which hands the lambda a driver, and every test waits
 * for the portal spinner before it looks anything up. DataFlowTest, ValidationTest and
 * VisibilityTest are shared step sequences that a legacy-rules test and an active-form-flows test
 * each call on their own flow, so both rule engines must yield the same visible results. Steps
 * depend on order: a value typed or a focus change in one box is what sets off the rule whose
 * result the next assertion waits for.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
	/// <summary>
	/// Both fixture attributes are needed: NUnit finds the tests through TestFixture, and the
	/// framework category groups them with the simple form control tests.
	/// </summary>
	[FrameworkUnitTestCategory("Simple Form Controls")]
	[TestFixture]
	public class TextBoxCompositeControlTest : BaseUnitTest
	{
		/// <summary>
		/// This method is used to validate some basic functionality of control, primarily the valid data's are reflecting in Flow Data Or not.
		/// </summary>
		[Test]
		public void BasicTest()
		{
			// The runner supplies the driver, and all page work happens inside this lambda.
			WebTestRunner.RunTest(driver =>
			{
				// The id picks the flow whose form holds every component looked up below.
				// PropertiesTest and TranslationTest open the same flow.
				var flowPage = new RunFlowPage(driver, "d0b36074-3314-11eb-aa7c-408d5c973c5c");
				// Components are looked up only after the spinner clears, so the form is rendered
				// when GetComponentByID runs.
				flowPage.WaitForPortalSpinner();
				TextBoxCompositeControl textBoxWithHelpText = flowPage.GetComponentByID<TextBoxCompositeControl>("3b129473-f06b-42b4-80a9-be9a0bdf23b3");
				TextBoxCompositeControl numericValueTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("63363fe6-b950-4971-8c55-bbf953eb4601");
				TextBoxCompositeControl specialCharacterTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("47476530-241a-40c6-9ced-23779c7d8080");
				TextBoxCompositeControl alphanumericValueTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("b0cddd83-6e51-4867-900f-5874c228dea2");
				TextBoxCompositeControl staticTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("58269637-7416-472c-b347-75c3b3c634e9");
				TextBoxCompositeControl badInputTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("4bd1b563-fb72-4442-8a07-e4631359f27e");
				ButtonCompositeControl adminSubmitButton = flowPage.GetComponentByID<ButtonCompositeControl>("c4d1f4d9-38c6-4023-be12-1247c6024b16");
				TextBoxCompositeControl maxCharacterTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("af3b23e1-8277-46bc-aeca-edd085a98a97");
				TextBoxCompositeControl firstTextBoxWithSameDataName = flowPage.GetComponentByID<TextBoxCompositeControl>("56a31e08-3302-4592-9df6-7400346998b1");
				TextBoxCompositeControl secondTextBoxWithSameDataName = flowPage.GetComponentByID<TextBoxCompositeControl>("29c500e6-aaa4-4c66-848d-7beafc984666");
				TextBoxCompositeControl requiredInputTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("3925f9db-c57d-4bba-82f6-3d9be34cf0d7");
				TextBoxCompositeControl notNullTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("64ada0a0-e4a2-4a49-a243-e43612e6907d");
				TextBoxCompositeControl helloWorldTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("6b762b7e-c89e-4e60-8c6b-735d81c1bc3e");
				ExceptionHolder exceptionHolder = new ExceptionHolder();
				// The help message is read before any typing, so it shows the form's configured
				// value.
				FrameworkUnitTestAssertion.Assert(textBoxWithHelpText.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{textBoxWithHelpText.HelpMessage}'");
				// AssertUntilTextMatch waits for the text rather than reading it once, which gives
				// a value filled in by the flow time to show.
				staticTextBox.AssertUntilTextMatch("Static Input");
				staticTextBox.AssertLabelText("Static Input Text Box");
				helloWorldTextBox.AssertUntilTextMatch("Hello World");
				// The not-null and required boxes are given values so that only the max-character
				// box fails on the first submit.
				notNullTextBox.Text = "admin";
				requiredInputTextBox.Text = "test";
				textBoxWithHelpText.Text = "Sample Vendor";
				numericValueTextBox.Text = "5550123456";
				// The same literal, with its escaped quotes and backslashes, is compared exactly
				// after submit. Any change here must be made there too.
				specialCharacterTextBox.Text = "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
				alphanumericValueTextBox.Text = "H1EL23OO";
				// Markup is typed as plain text and is expected back unchanged after submit.
				badInputTextBox.Text = "<html><body></body></html>";
				// "Decisions" is 9 characters, over the limit of 5, so the first submit is refused
				// with the length message.
				maxCharacterTextBox.Text = "Decisions";
				firstTextBoxWithSameDataName.Text = "Decisions";
				// The two boxes share one data name, so a value typed into the first is expected
				// to show up in the second.
				secondTextBoxWithSameDataName.AssertUntilTextMatch(firstTextBoxWithSameDataName.Text);
				secondTextBoxWithSameDataName.Text = "Sample Vendor";
				// The check also runs the other way: the second box's new value has to replace the
				// first one's.
				firstTextBoxWithSameDataName.AssertUntilTextMatch(secondTextBoxWithSameDataName.Text);
				adminSubmitButton.Click();
				// Submission is blocked by the 9-character value, so the form stays in place and
				// the max-character box shows the upper-bound message.
				maxCharacterTextBox.AssertHasValidationWithMessage("'MaxCharacterTextBox' must have less than or equals to 5 characters.");
				maxCharacterTextBox.Text = "a";
				// Waiting for the old message to go prevents the next check from matching the
				// stale upper-bound message.
				maxCharacterTextBox.WaitUntilAllValidationsGone();
				adminSubmitButton.Click();
				// "a" is 1 character, under the minimum of 2, so a second, lower-bound message
				// appears.
				maxCharacterTextBox.AssertHasValidationWithMessage("'MaxCharacterTextBox' must have minimum 2 characters.");
				// "test" is 4 characters, inside the 2 to 5 range, so this submit goes through and
				// the flow moves on.
				maxCharacterTextBox.Text = "test";
				adminSubmitButton.Click();
				// The reads below have to wait until the page after submission has rendered.
				flowPage.WaitUntilSpinnerGone();

				// The same component ids are looked up again so every read comes from the page
				// shown after submission, not from objects fetched before it.
				ButtonCompositeControl resultPageFinishButton = flowPage.GetComponentByID<ButtonCompositeControl>("bd192c34-4c76-4778-b624-193a5849de78");
				TextBoxCompositeControl alphabetTextBoxAfterFormSubmit = flowPage.GetComponentByID<TextBoxCompositeControl>("3b129473-f06b-42b4-80a9-be9a0bdf23b3");
				TextBoxCompositeControl numericValueTextBoxAfterFormSubmit = flowPage.GetComponentByID<TextBoxCompositeControl>("63363fe6-b950-4971-8c55-bbf953eb4601");
				TextBoxCompositeControl specialCharacterTextBoxAfterFormSubmit = flowPage.GetComponentByID<TextBoxCompositeControl>("47476530-241a-40c6-9ced-23779c7d8080");
				TextBoxCompositeControl alphanumericTextBoxAfterFormSubmit = flowPage.GetComponentByID<TextBoxCompositeControl>("b0cddd83-6e51-4867-900f-5874c228dea2");
				TextBoxCompositeControl staicInputTextBoxAfterFormSubmit = flowPage.GetComponentByID<TextBoxCompositeControl>("58269637-7416-472c-b347-75c3b3c634e9");
				TextBoxCompositeControl badInputTextBoxAfterFormSubmit = flowPage.GetComponentByID<TextBoxCompositeControl>("4bd1b563-fb72-4442-8a07-e4631359f27e");
				TextBoxCompositeControl firstTextBoxWithSameDataNameFormSubmit = flowPage.GetComponentByID<TextBoxCompositeControl>("56a31e08-3302-4592-9df6-7400346998b1");
				TextBoxCompositeControl secondTextBoxWithSameDataNameFormSubmit = flowPage.GetComponentByID<TextBoxCompositeControl>("29c500e6-aaa4-4c66-848d-7beafc984666");
				// Verify all valid values are changed to Flow Data.
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(alphabetTextBoxAfterFormSubmit.Text == "Sample Vendor", $"Incorrect mapping when passing alphabets on textbox, Expected:'Sample Vendor', Getting:{alphabetTextBoxAfterFormSubmit.Text}."));
				// Each value typed before submit is expected back unchanged in flow data, and the
				// phone-like digits stay a string.
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(numericValueTextBoxAfterFormSubmit.Text == "5550123456", $"Incorrect mapping when passing numeric values on textbox, Expected:'5550123456', Getting:{numericValueTextBoxAfterFormSubmit.Text}."));
				// This check uses format placeholders with separate arguments instead of an
				// interpolated string, so the long literal appears again as the expected argument.
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(specialCharacterTextBoxAfterFormSubmit.Text == "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Incorrect mapping when passing alphabets on textbox, Expected:'{0}', Getting:'{1}'.", "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", specialCharacterTextBoxAfterFormSubmit.Text));
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(alphanumericTextBoxAfterFormSubmit.Text == "H1EL23OO", $"Incorrect mapping when passing alphanumeric value on textbox, Expected:'H1EL23OO', Getting:{alphanumericTextBoxAfterFormSubmit.Text}."));
				// The static box was never typed into, so it still has to show its preset text.
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(staicInputTextBoxAfterFormSubmit.Text == "Static Input", $"Incorrect mapping when textbox has static value on it, Expected:'Static Input', Getting:{staicInputTextBoxAfterFormSubmit.Text}."));
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(badInputTextBoxAfterFormSubmit.Text == "<html><body></body></html>", $"Incorrect mapping when passing bad input on textbox, Expected:'<html><body></body></html>', Getting:{badInputTextBoxAfterFormSubmit.Text}."));
				// Both shared-data-name boxes are expected to hold "Sample Vendor", the last value
				// typed, not the earlier "Decisions".
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstTextBoxWithSameDataNameFormSubmit.Text == "Sample Vendor", $"Incorrect mapping when two textboxes have same data name, Expected: 'Sample Vendor', Getting: {firstTextBoxWithSameDataNameFormSubmit.Text}."));
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(secondTextBoxWithSameDataNameFormSubmit.Text == "Sample Vendor", $"Incorrect mapping when two textboxes have same data name, Expected: 'Sample Vendor', Getting: {secondTextBoxWithSameDataNameFormSubmit.Text}."));
				// The checks wrapped in Execute are settled here in one call, after all of them
				// have run.
				exceptionHolder.Assert();
			});
		}

		/// <summary>
		/// To validate properties of control on Flow.
		/// </summary>
		[Test]
		public void PropertiesTest()
		{
			// Properties are checked on the same flow BasicTest uses, but this test submits
			// without filling the form so that validations appear.
			WebTestRunner.RunTest(driver =>
			{
				var flowPage = new RunFlowPage(driver, "d0b36074-3314-11eb-aa7c-408d5c973c5c");
				flowPage.WaitForPortalSpinner();
				TextBoxCompositeControl textBoxNameProperty = flowPage.GetComponentByID<TextBoxCompositeControl>("3b129473-f06b-42b4-80a9-be9a0bdf23b3");
				TextBoxCompositeControl numericValueTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("63363fe6-b950-4971-8c55-bbf953eb4601");
				// The Name is set on the page model so the required check below can pass its first
				// word. Splitting "NumericValueTextBox [TextBox]" on spaces gives
				// "NumericValueTextBox".
				numericValueTextBox.Name = "NumericValueTextBox [TextBox]";
				TextBoxCompositeControl alphanumericTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("b0cddd83-6e51-4867-900f-5874c228dea2");
				TextBoxCompositeControl maxCharacterTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("af3b23e1-8277-46bc-aeca-edd085a98a97");
				TextBoxCompositeControl initiallyDisabledTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("e1c0f8fd-f0ed-4f82-b627-11fee6fd16d6");
				TextBoxCompositeControl initiallyHiddenTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("20b4b11d-f28b-4b1b-84db-2005807be923");
				TextBoxCompositeControl watermarkTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("70cb0588-f038-4cfc-abee-15863446cead");
				TextBoxCompositeControl notNullTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("64ada0a0-e4a2-4a49-a243-e43612e6907d");
				// This looks up the same component id as maxCharacterTextBox.
				TextBoxCompositeControl maxCharacterInputTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("af3b23e1-8277-46bc-aeca-edd085a98a97");
				TextBoxCompositeControl requiredInputTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("3925f9db-c57d-4bba-82f6-3d9be34cf0d7");
				// DataName and Name are set on the model because the second required check passes
				// both of them.
				requiredInputTextBox.DataName = "RequiredInputTextBox";
				requiredInputTextBox.Name = "RequiredInputTextBox [TextBox]";
				ButtonCompositeControl adminSubmitButton = flowPage.GetComponentByID<ButtonCompositeControl>("c4d1f4d9-38c6-4023-be12-1247c6024b16");
				// Ensure button is in state where its loaded on form.
				ExceptionHolder exceptionHolder = new ExceptionHolder();
				// This assertion is not wrapped, so a missing button stops the test at once,
				// before any click.
				FrameworkUnitTestAssertion.Assert(adminSubmitButton.IsLoaded, "Fail: nextButton is not loaded on form.");
				//Asserting if validation exists on text box which has Required = False and Get requried from data name rule = True.
				adminSubmitButton.Click();
				// Validations show only after the submit round trip, so the checks below wait for
				// the spinner first.
				flowPage.WaitUntilSpinnerGone();
				// The required message is looked for under the name "NumericValueTextBox", the
				// text before the first space in Name.
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(numericValueTextBox.HasRequiredValidation(numericValueTextBox.Name.Split(' ')[0]), "No validation is shown on text box when 'Get requried from data name' is true and required."));
				// A box whose data name is optional must show no validation at all after the same
				// submit.
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(alphanumericTextBox.HasNoValidations(), "Validation is shown on text box when 'Get requried from data name' is true and optional."));
				// The not-null box was left empty in this test, so its own "Value cannot be null"
				// message is expected.
				notNullTextBox.AssertHasValidationWithMessage("Value cannot be null");
				TextBoxCompositeControl textBoxVisibleFromFlowData = flowPage.GetComponentByID<TextBoxCompositeControl>("3cb40c18-753e-4fab-a027-5021f80137e7");
				TextBoxCompositeControl textBoxEnableFromFlowData = flowPage.GetComponentByID<TextBoxCompositeControl>("783be9ce-f4c1-4fe0-8187-a59886d0d507");
				TextBoxCompositeControl textBoxHiddenFromFlowData = flowPage.GetComponentByID<TextBoxCompositeControl>("2d77f4b7-7a70-40ba-ae60-d9e9a6faff8a");
				TextBoxCompositeControl textBoxDisabledFromFlowData = flowPage.GetComponentByID<TextBoxCompositeControl>("1f4806e0-d248-4223-a3ae-de345074fd9c");
				// Four boxes take their enabled or visible state from flow inputs. Each assertion
				// checks the opposite of what a wrong mapping would produce.
				FrameworkUnitTestAssertion.Assert(!(textBoxEnableFromFlowData.IsDisabled()), "Fail : Given true to its FlowInput then also textBoxEnableFromFlowData is disabled on form ");
				FrameworkUnitTestAssertion.Assert(!(textBoxHiddenFromFlowData.IsVisible()), "Fail : Given false to its FlowInput then also textBoxHiddenFromFlowData is displayed on form ");
				FrameworkUnitTestAssertion.Assert(textBoxDisabledFromFlowData.IsDisabled(), "Fail : Given false to its FlowInput then also textBoxDisableFromFlowData is enabled on form ");
				FrameworkUnitTestAssertion.Assert(textBoxVisibleFromFlowData.IsVisible(), "Fail : Given true to its FlowInput then also textBoxVisibleFromFlowData is not visible on form ");
				// Asserting if initially disabled text box on form is getting Disabled or not .
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(initiallyDisabledTextBox.IsDisabled(), "Initially disabled textbox is enabled."));
				// Asserting if initially hidden text box on form is getting Hides on form or not .
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(!initiallyHiddenTextBox.IsVisible(), "Initially hidden textbox is visible."));
				// Asserting if text box with watermark assigned gets watermark or not.
				exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(watermarkTextBox.GetTextInputAttribute("placeholder") == "Watermark Text Box", "Invalid watermark on textbox, Expected:'Watermark Text Box', Getting:" + watermarkTextBox.GetTextInputAttribute("placeholder") + "."));
				// "test" (4 characters) clears the length rule, so the second submit can only be
				// held up by the required rule checked next.
				maxCharacterInputTextBox.Text = "test";
				//Asserting that if controls have both Data Name and Name assigned and Check that it shows Required' validation on control or not.
				adminSubmitButton.Click();
				flowPage.WaitUntilSpinnerGone();
				// The required message is matched here by both DataName and Name, unlike the
				// single-argument check above.
				FrameworkUnitTestAssertion.Assert(requiredInputTextBox.HasRequiredValidation(requiredInputTextBox.DataName, requiredInputTextBox.Name), "No required validation on textbox which has required outcome scenarios as true.");
				exceptionHolder.Assert();
			});
		}

		/// <summary>
		/// To validate data flow rules.
		/// 1.GetTextOnStartup
		/// 2.GetTextOnValueChange
		/// 3.GetTextOnExit
		/// </summary>
		[Test]
		public void DataFlowTestWithLegacyFormRules()
		{
			// The legacy-rules version opens its own flow and runs only the shared data flow
			// steps.
			WebTestRunner.RunTest(driver =>
			{
				var flowPage = new RunFlowPage(driver, "f987f2fe-3486-11eb-aa7e-408d5c973c5c");
				flowPage.WaitForPortalSpinner();
				// DataFlowTest needs the spinner gone, because its first assertion is the startup
				// value.
				DataFlowTest(flowPage);
			});
		}

		/// <summary>
		/// To validate data flow rules.
		/// 1.GetTextOnStartup
		/// 2.GetTextOnValueChange
		/// 3.GetTextOnExit
		/// 4.GetTextAdditionalOption
		///  a.Clear
		///  b.GetTextOnEnter
		///  c.GetTextOnStoppedTyping
		/// </summary>
		[Test]
		public void DataFlowTestWithActiveFormFlows()
		{
			// The active-form-flows version runs the shared steps and then the extra triggers
			// available only to flows.
			WebTestRunner.RunTest(driver =>
			{
				var flowPage = new RunFlowPage(driver, "f693d75f-3559-11eb-aa80-408d5c973c5c");
				flowPage.WaitForPortalSpinner();
				// The shared steps leave the startup box holding "john", and the focus steps below
				// start from there.
				DataFlowTest(flowPage);
				// The startup box is looked up again here because DataFlowTest keeps its own
				// reference local.
				TextBoxCompositeControl getTextOnStartupTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("d4e240ae-fc0d-4e0e-a9e4-e0e753d091ce");
				TextBoxCompositeControl getValueOnEnterTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("30c11aaa-5614-4abb-81b2-225c657dc8fd");
				TextBoxCompositeControl getValueOnStartupClearTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("dbd5e02f-770a-45b7-ae07-56906206891b");
				TextBoxCompositeControl getValueOnStoppedTypingTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("8458b147-99a7-47ed-87f7-e73b26084ebf");

				// Validate Data Flow onEnter
				getValueOnEnterTextbox.SetFocus();
				getValueOnEnterTextbox.AssertUntilTextMatch("Decisions");
				getValueOnEnterTextbox.AssertLabelText("GetValueOnEnter");

				// Validate Data Flow on Clear
				getTextOnStartupTextbox.Clear();
				getValueOnStartupClearTextbox.AssertUntilTextMatch("admin");
				getValueOnStartupClearTextbox.AssertLabelText("GetValueOnStartupClear");

				// Validate Data Flow on Stopped Typing
				getValueOnStartupClearTextbox.Text = "decisions";
				getValueOnStoppedTypingTextbox.AssertUntilTextMatch("Hello");
				getValueOnStoppedTypingTextbox.AssertLabelText("GetValueOnStoppedTyping");
			});
		}

		/// <summary>
		/// To validate Data Management rules of the control using Flows
		/// </summary>
		private void DataFlowTest(RunFlowPage flowPage)
		{
			// The helper takes an open page and looks up its boxes by ids that both data flow
			// forms share.
			TextBoxCompositeControl getTextOnStartupTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("d4e240ae-fc0d-4e0e-a9e4-e0e753d091ce");
			TextBoxCompositeControl getTextOnValueChangeTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("956cdf0e-a7fc-492c-bb38-c90abaf2b2d8");
			TextBoxCompositeControl getTextOnExitTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("5776a419-8420-4ac3-ad88-c75e8c7048af");
			ButtonCompositeControl submitButton = flowPage.GetComponentByID<ButtonCompositeControl>("96b2c9fe-7971-4f46-96f0-0f2519d0c784");

			// Validate Data on page load
			getTextOnStartupTextbox.AssertUntilTextMatch("Hello");
			getTextOnStartupTextbox.AssertLabelText("Get Text On Startup");

			//Validate Data Flow onValue Change
			getTextOnValueChangeTextbox.AssertUntilTextMatch("Hello");
			getTextOnValueChangeTextbox.AssertLabelText("GetTextOnValueChange");
			// A new value in the startup box is copied into the value-change box at once, without
			// a change of focus.
			getTextOnStartupTextbox.Text = "admin";
			getTextOnValueChangeTextbox.AssertUntilTextMatch("admin");
			getTextOnValueChangeTextbox.AssertLabelText("GetTextOnValueChange");

			//Validate Data Flow onExit
			getTextOnExitTextbox.AssertUntilTextMatch(string.Empty);
			// Moving focus to another box is the exit event that copies "admin" into the exit box.
			getTextOnValueChangeTextbox.SetFocus();
			getTextOnExitTextbox.AssertUntilTextMatch("admin");
			getTextOnExitTextbox.AssertLabelText("GetTextOnExit");

			//Validate Data Flow onEnterToRequired
			getTextOnStartupTextbox.Text = "decisions";
			getTextOnValueChangeTextbox.Text = "decisions";
			getTextOnStartupTextbox.Text = "john";
			getTextOnValueChangeTextbox.AssertUntilTextMatch("john");
			// The exit box keeps the older "decisions" because focus has not left the startup box
			// since "john" was typed.
			getTextOnExitTextbox.AssertUntilTextMatch("decisions");
			getTextOnValueChangeTextbox.SetFocus();
			// After the focus change the exit box catches up to "john".
			getTextOnExitTextbox.AssertUntilTextMatch("john");
		}

		/// <summary>
		/// To validate Validation rules of the control using Legacy logic
		/// </summary>
		[Test]
		public void ValidationTestWithLegacyFormRules()
		{
			// The legacy version passes its own flow's box as the one that gets the warning-level
			// checks.
			WebTestRunner.RunTest(driver =>
			{
				var flowPage = new RunFlowPage(driver, "0a1e4c61-3498-11eb-aa80-408d5c973c5c");
				flowPage.WaitForPortalSpinner();
				TextBoxCompositeControl warningValidationTestTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("512dd668-9c0a-4d07-bebf-d387407e6531");
				ValidationTest(flowPage, warningValidationTestTextbox);
			});
		}

		/// <summary>
		/// To validate Validation rules of the control using Active Flow logic
		/// </summary>
		[Test]
		public void ValidationTestWithActiveFormFlows()
		{
			// The active-flows version passes a box with a different id into the same parameter of
			// ValidationTest.
			WebTestRunner.RunTest(driver =>
			{
				var flowPage = new RunFlowPage(driver, "bb3df024-3552-11eb-aa80-408d5c973c5c");
				flowPage.WaitForPortalSpinner();
				TextBoxCompositeControl requiredValidationTestTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("36f1931b-0606-4930-a48f-a9883b677dd5");
				// Both versions expect the same messages, so the two flows must be set up with
				// matching rule texts.
				ValidationTest(flowPage, requiredValidationTestTextbox);
			});
		}

		/// <summary>
		/// Method to test Validation rules logics on form
		/// 1.Warning to fatal
		/// 2.Required
		/// 3.GetRequreidFromTrue
		/// 4.Nested rule
		/// 5.Trigger
		///  a.ApplyOnEnter
		///  b.ApplyOnExit
		///  c.ApplyOnExterror
		/// </summary>
		private void ValidationTest(RunFlowPage flowPage, TextBoxCompositeControl warningValidationTestTextbox)
		{
			// The helper's lookups use ids both validation forms share. Only the warning box comes
			// in as a parameter.
			TextBoxCompositeControl validationApplyOnExitOnErroonError = flowPage.GetComponentByID<TextBoxCompositeControl>("fc356976-5387-4cd1-a4ad-504a3d147dc7");
			TextBoxCompositeControl getRequiredFromInputTrue = flowPage.GetComponentByID<TextBoxCompositeControl>("39be2f88-2eba-472d-9604-75b588648d52");
			TextBoxCompositeControl nestedRuleTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("f26ab9e8-a66a-4291-b290-1b90ca052467");
			TextBoxCompositeControl triggerFatalTextBoxOnError = flowPage.GetComponentByID<TextBoxCompositeControl>("20d18fbc-0cd4-4156-9901-4351e37fea10");
			TextBoxCompositeControl fatalValidationOnValueChangeTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("a401f525-c642-4336-89f3-f155068982b2");
			TextBoxCompositeControl fatalValidationOnExitTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("64ec39df-aa9c-4024-8aac-c3b1a52c8855");
			ButtonCompositeControl validationTriggerButton = flowPage.GetComponentByID<ButtonCompositeControl>("a8974a35-8aa1-4742-b94b-4136a56b94cf");

			//Validation on error to fatal Scenario
			triggerFatalTextBoxOnError.AssertHasValidationWithMessage("Value should contain admin");
			triggerFatalTextBoxOnError.AssertHasFatalValidation();

			//Validation on Required Scenario
			validationTriggerButton.Click();
			validationApplyOnExitOnErroonError.AssertHasRequiredValidation("requiredTextbox");
			validationApplyOnExitOnErroonError.SetFocus();
			validationApplyOnExitOnErroonError.Tabout();
			validationApplyOnExitOnErroonError.AssertHasRequiredValidation("requiredTextbox");

			// Validation onGetRequiredFromTrue SCenario
			getRequiredFromInputTrue.AssertHasValidationWithMessage("GetRequiredFromInputTrue required");

			//Validation on Nested Rule scenario
			nestedRuleTextbox.EnsureNoValidation();
			// "decisions" is not "admin", so a warning-level message appears. Typing "admin"
			// clears it.
			warningValidationTestTextbox.Text = "decisions";
			warningValidationTestTextbox.AssertHasWarningValidationWithMessage("Value is not admin");
			warningValidationTestTextbox.Text = "admin";
			warningValidationTestTextbox.EnsureNoValidation();

			//Validation On Trigger scenario
			//Apply On Enter
			fatalValidationOnValueChangeTextBox.AssertHasRequiredValidation("FatalValidationOnValueChangetextbox");
			fatalValidationOnValueChangeTextBox.AssertHasValidationWithMessage("Value should contain admin");
			// Apply on Exit
			fatalValidationOnExitTextbox.AssertHasRequiredValidation("FatalValidationOnExittextbox");
			fatalValidationOnExitTextbox.AssertHasValidationWithMessage("Value should contain admin");
			// Typing "decisions" into the exit-triggered box clears its messages at first. The
			// rule runs again only when focus leaves, and then the message comes back.
			fatalValidationOnExitTextbox.Text = "decisions";
			fatalValidationOnExitTextbox.EnsureNoValidation();
			fatalValidationOnValueChangeTextBox.SetFocus();
			fatalValidationOnExitTextbox.AssertHasValidationWithMessage("Value should contain admin");
			// The value-change box checks right away, so "decisions" shows the message again
			// without a change of focus.
			fatalValidationOnValueChangeTextBox.Text = "decisions";
			fatalValidationOnValueChangeTextBox.AssertHasValidationWithMessage("Value should contain admin");
			fatalValidationOnExitTextbox.Text = "admin";
			// After "admin" is typed into the exit box, leaving it is what runs the rule and
			// clears the box.
			fatalValidationOnValueChangeTextBox.SetFocus();
			fatalValidationOnExitTextbox.EnsureNoValidation();
			// Setting the value-change box to "admin" must not bring back a validation on the exit
			// box.
			fatalValidationOnValueChangeTextBox.Text = "admin";
			fatalValidationOnExitTextbox.EnsureNoValidation();

			// Apply on Error
			validationApplyOnExitOnErroonError.Text = "decisions";
			validationApplyOnExitOnErroonError.EnsureNoValidation();
			getRequiredFromInputTrue.Text = "decisions";
			getRequiredFromInputTrue.EnsureNoValidation();
		}

		/// <summary>
		/// To validate Visiblity rules of the control using Legacy logic
		/// </summary>
		[Test]
		public void VisibilityTestWithLegacyFormRules()
		{
			// The legacy visibility test opens the same flow that TabbingTest uses.
			WebTestRunner.RunTest(driver =>
			{
				var flowPage = new RunFlowPage(driver, "f32ea053-34a9-11eb-aa80-408d5c973c5c");
				flowPage.WaitForPortalSpinner();
				// The active-flows version runs the same steps on its own flow.
				VisibilityTest(flowPage);
			});
		}

		/// <summary>
		/// To validate Visiblity rules of the control using Active Flow logic
		/// </summary>
		[Test]
		public void VisibilityTestWithActiveFormFlows()
		{
			WebTestRunner.RunTest(driver =>
			{
				var flowPage = new RunFlowPage(driver, "16efb02f-3557-11eb-aa80-408d5c973c5c");
				flowPage.WaitForPortalSpinner();
				VisibilityTest(flowPage);
			});
		}

		/// <summary>
		/// Method to test visiblity rules on form
		/// 1.Visible->enable
		/// 2.Visible->disable
		/// 3.Visible->hidden
		/// 4.Disable->visible
		/// 5.Hidden->visible
		/// 6.Trigger : Value onLoad
		/// </summary>
		private void VisibilityTest(RunFlowPage flowPage)
		{
			// Names give the initial state followed by the states the rules switch the control to.
			TextBoxCompositeControl visibleVisibleEnableTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("e1c6803d-4d52-4ad4-82c8-3be01609fad1");
			TextBoxCompositeControl visibleVisibleHiddenTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("6adb7c1f-7e11-4557-9bf7-0f9cb83e1265");
			TextBoxCompositeControl visibleVisibleDisableTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("6ccafc43-cc60-479e-a5be-6d37a3fb0aba");
			TextBoxCompositeControl disabledVisibleEnableTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("ca6216ef-a2c3-40d8-bb42-e1ab6d16e661");
			TextBoxCompositeControl disabledVisibleVisibleTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("91cbe0c5-d476-43b0-ab18-6e18017509de");
			TextBoxCompositeControl hiddenVisibleEnableTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("842deae1-60a6-477b-8bc7-fb22917b5e72");
			TextBoxCompositeControl hiddenVisibleVisibleTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("967ee3ac-3c36-42c0-b4f8-1e511253f40e");
			TextBoxCompositeControl boolTypeTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("fd98542f-ec2b-45b7-a9b3-a2360707eaff");
			ButtonCompositeControl nextButton = flowPage.GetComponentByID<ButtonCompositeControl>("718b79b3-d1a7-4f9b-bca3-70f253887146");

			//On Load Assertion
			//Check if initially hidden textbox is getting hidden on page load.
			visibleVisibleEnableTextBox.EnsureControlIsHidden();
			// Check if initially disabled textbox is getting disabled ob page load.
			disabledVisibleEnableTextBox.EnsureControlIsDisabled();
			//Enter values on Textboxes to test rules 
			hiddenVisibleVisibleTextBox.Text = "admin";
			boolTypeTextbox.Text = "decisions";
			//Assertions for visible->on Enter->hidden,disable,enable
			visibleVisibleHiddenTextBox.EnsureControlIsHidden();
			visibleVisibleDisableTextBox.EnsureControlIsDisabled();
			hiddenVisibleVisibleTextBox.EnsureControlIsDisabled();
			hiddenVisibleEnableTextBox.EnsureControlIsEnabled();
			disabledVisibleVisibleTextBox.EnsureControlIsVisible();
			// Assertion to Maintain Input Text Valus on Show / Hide
			hiddenVisibleVisibleTextBox.EnsureValueIsHiddenWhenControlIsDisabled();
			//Assertions for disable->on Exit (disable->visible)
			disabledVisibleVisibleTextBox.SetFocus();
			hiddenVisibleEnableTextBox.EnsureControlIsDisabled();
			disabledVisibleVisibleTextBox.EnsureControlIsHidden();
			// Assertions for disable->onenter to required (disable->visible)
			boolTypeTextbox.Text = "admin";
			visibleVisibleHiddenTextBox.EnsureControlIsVisible();
			visibleVisibleDisableTextBox.EnsureControlIsEnabled();
			hiddenVisibleVisibleTextBox.EnsureControlIsEnabled();
			//Check on Text box Value is resotred if its hidden
			hiddenVisibleVisibleTextBox.AssertUntilTextMatch("admin");
			// Leaving boolTypeTextbox here fires the leave rule. The two boxes hidden or disabled
			// on load stay that way.
			visibleVisibleHiddenTextBox.SetFocus();
			// Assertion for hidden->onLeave->visible (hidden->enable)
			hiddenVisibleEnableTextBox.EnsureControlIsEnabled();
			disabledVisibleVisibleTextBox.EnsureControlIsVisible();
			visibleVisibleEnableTextBox.EnsureControlIsHidden();
			disabledVisibleEnableTextBox.EnsureControlIsDisabled();
		}

		/// <summary>
		/// To validate Rule Output handling .
		/// 1.Error
		/// 2.Required
		/// 3.Rule given false outcome to rule
		/// </summary>
		[Test]
		public void OutcomeRuleTest()
		{
			// Rule outcomes are checked by the validation state they leave and by the nested page
			// a rule path opens.
			WebTestRunner.RunTest(driver =>
			{
				var flowPage = new RunFlowPage(driver, "b82fba5b-353a-11eb-aa80-408d5c973c5c");
				flowPage.WaitForPortalSpinner();
				TextBoxCompositeControl sourceTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("74469b41-8d55-4fcc-b135-e30695168838");
				TextBoxCompositeControl triggerTextBoxOnError = flowPage.GetComponentByID<TextBoxCompositeControl>("14ffbd67-8f2b-4cb8-9d62-ea6f7853536d");
				ButtonCompositeControl buttonTestOuctomeFalsePage = flowPage.GetComponentByID<ButtonCompositeControl>("bb2a1b6b-9c3b-4cab-b67c-37868aebe88d");
				//RulePath gives False outCome	
				sourceTextBox.Text = "decisions";
				triggerTextBoxOnError.EnsureNoValidation();
				//Check Path->error , Path False  : Outcome : Output
				sourceTextBox.Text = "admin";
				flowPage.WaitForPortalSpinner();
				ButtonCompositeControl butttonTestOuctomeFalsePageNested = flowPage.GetComponentByID<ButtonCompositeControl>("64104f0c-59af-4644-a14a-9a65433aa620");
				// Clicking closes the nested page and returns to the form, so the spinner wait
				// comes again.
				butttonTestOuctomeFalsePageNested.Click();
				flowPage.WaitForPortalSpinner();
				//Check Error->False	: Outcome: Output
				triggerTextBoxOnError.Text = "admin";
				sourceTextBox.EnsureNoValidation();
				// Focusing the source box runs the exit rule, which opens the nested page again.
				sourceTextBox.SetFocus();
				flowPage.WaitForPortalSpinner();
				// The button is looked up again after the page reopens instead of reusing the
				// earlier reference.
				butttonTestOuctomeFalsePageNested = flowPage.GetComponentByID<ButtonCompositeControl>("64104f0c-59af-4644-a14a-9a65433aa620");
				butttonTestOuctomeFalsePageNested.Click();
				flowPage.WaitForPortalSpinner();
			});
		}

		/// <summary>
		/// To validate logic for run every rule
		/// </summary>
		[Test]
		public void RunRuleAssumingOutcomeTest()
		{
			// Only the on-load state is checked. The message shows without any input.
			WebTestRunner.RunTest(driver =>
			{
				var flowPage = new RunFlowPage(driver, "7b6e0f47-354d-11eb-aa80-408d5c973c5c");
				flowPage.WaitForPortalSpinner();
				TextBoxCompositeControl runRuleProducedFalseOutcomeTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("a1f92926-aa51-4f3b-a034-89bf84f5091f");
				ButtonCompositeControl runEveryRuleTestButton = flowPage.GetComponentByID<ButtonCompositeControl>("92f5695b-4a0f-43cd-b307-117cfd03c306");
				runRuleProducedFalseOutcomeTextbox.AssertHasValidationWithMessage("Value should contains admin");
			});
		}

		/// <summary>
		/// To validate Tab order of the Control
		/// </summary>
		[Test]
		public void TabbingTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				// Tab order is checked on the visibility flow with no input given, so the boxes
				// are still in their load states.
				var flowPage = new RunFlowPage(driver, "f32ea053-34a9-11eb-aa80-408d5c973c5c");
				flowPage.WaitForPortalSpinner();
				TextBoxCompositeControl visibleVisibleEnableTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("e1c6803d-4d52-4ad4-82c8-3be01609fad1");
				TextBoxCompositeControl visibleVisibleHiddenTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("6adb7c1f-7e11-4557-9bf7-0f9cb83e1265");
				TextBoxCompositeControl visibleVisibleDisableTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("6ccafc43-cc60-479e-a5be-6d37a3fb0aba");
				TextBoxCompositeControl disabledVisibleEnableTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("ca6216ef-a2c3-40d8-bb42-e1ab6d16e661");
				TextBoxCompositeControl disabledVisibleVisibleTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("91cbe0c5-d476-43b0-ab18-6e18017509de");
				TextBoxCompositeControl hiddenVisibleEnableTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("842deae1-60a6-477b-8bc7-fb22917b5e72");
				TextBoxCompositeControl hiddenVisibleVisibleTextBox = flowPage.GetComponentByID<TextBoxCompositeControl>("967ee3ac-3c36-42c0-b4f8-1e511253f40e");
				TextBoxCompositeControl boolTypeTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("fd98542f-ec2b-45b7-a9b3-a2360707eaff");
				ButtonCompositeControl nextButtonTest = flowPage.GetComponentByID<ButtonCompositeControl>("718b79b3-d1a7-4f9b-bca3-70f253887146");
				//Check default tabbing order
				visibleVisibleHiddenTextBox.EnsureElementIsActive();
				visibleVisibleHiddenTextBox.Tabout();
				visibleVisibleDisableTextBox.EnsureElementIsActive();
				visibleVisibleDisableTextBox.Tabout();
				// The order skips the box hidden on load and the box disabled on load, so a hidden
				// or disabled control must not take focus.
				disabledVisibleVisibleTextBox.EnsureElementIsActive();
				disabledVisibleVisibleTextBox.Tabout();
				hiddenVisibleEnableTextBox.EnsureElementIsActive();
				hiddenVisibleEnableTextBox.Tabout();
				hiddenVisibleVisibleTextBox.EnsureElementIsActive();
				hiddenVisibleVisibleTextBox.Tabout();
				// The next button lies between the last text box and boolTypeTextbox in tab order.
				nextButtonTest.EnsureElementIsActive();
				nextButtonTest.Tabout();
				boolTypeTextbox.EnsureElementIsActive();
				boolTypeTextbox.Tabout();
				// Tabbing past the last control wraps focus back to the first box.
				visibleVisibleHiddenTextBox.EnsureElementIsActive();
			});
		}

		/// <summary>
		/// To validate key trigeer occured or not.
		/// </summary>
		[Test]
		public void KeyTriggerTest()
		{
			// Each key pressed in box A fires a different rule, and the next check shows which one
			// ran.
			WebTestRunner.RunTest(driver =>
			{
				var flowPage = new RunFlowPage(driver, "8290e241-44ee-11eb-aa85-408d5c973c5c");
				flowPage.WaitForPortalSpinner();
				TextBoxCompositeControl keyTriggerChangeA = flowPage.GetComponentByID<TextBoxCompositeControl>("a84e40f9-cbfc-479b-a570-37d9ba34d975");
				TextBoxCompositeControl keyTriggerChangeB = flowPage.GetComponentByID<TextBoxCompositeControl>("8f7b22ed-f3c3-44ff-aec7-c7ea78329a00");
				TextBoxCompositeControl keyTriggerChangeC = flowPage.GetComponentByID<TextBoxCompositeControl>("2fb2e0c5-acc5-45f0-be66-07b4bce02f9e");
				ButtonCompositeControl nextButton = flowPage.GetComponentByID<ButtonCompositeControl>("b944a014-e42a-4412-bf15-94047cbf13a2");
				keyTriggerChangeA.SetFocus();
				// The "A" key is expected to move focus to box B.
				keyTriggerChangeA.SendKey("A");
				keyTriggerChangeB.EnsureElementIsActive();
				// Focus is set on box A again before each key, since the previous key may have
				// moved it.
				keyTriggerChangeA.SetFocus();
				keyTriggerChangeA.SendKey("B");
				// The "B" key puts a required validation on box C, found under the name
				// "CompositeTextBox 2".
				keyTriggerChangeC.AssertHasRequiredValidation("CompositeTextBox 2");
				keyTriggerChangeA.SetFocus();
				keyTriggerChangeA.SendKey("C");
				// The "C" key writes "Hello" into box B.
				keyTriggerChangeB.AssertUntilTextMatch("Hello");
			});
		}

		/// <summary>
		/// To verify translated value of control translated
		/// </summary>
		[Test]
		public void TranslationTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				// This overload opens the flow with a separate login, so labels are shown in that
				// account's language.
				var flowPage = new RunFlowPage(driver, "d0b36074-3314-11eb-aa7c-408d5c973c5c", "translation@sample.example", "<translation-user-password>");
				flowPage.WaitForPortalSpinner();
				TextBoxCompositeControl translationEntryTextbox = flowPage.GetComponentByID<TextBoxCompositeControl>("6151d854-02ed-468a-808e-a7ccd5c3745e");
				// The label and the watermark are both expected to show the same translated text.
				translationEntryTextbox.AssertLabelText("Perevod");
				translationEntryTextbox.AssertWatermark("Perevod");
			});
		}
	}
}
