/*
 * Drives a browser through designed flows to check a combo box composite form control, plus a
 * German-culture variant of another fixture. Each test runs inside a WebTestRunner callback that
 * supplies the driver. It opens a RunFlowPage for a flow ID and waits for the portal spinner. Then
 * it looks up components by their IDs, selects items, sends keys or clicks, and asserts state. A
 * component object belongs to the form it was read from. After WaitForFormSubmit, controls on the
 * next form are looked up again, even when they share an ID with earlier ones.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests;
using Torsanix.UnitTests.Web.PageModels.Tests.Composite_Form_Controls;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
	/// <summary>
	/// Every test here uses the same shape: open a flow, wait for the spinner, fetch components,
	/// then interact and assert in a fixed order, because later assertions depend on the state left
	/// by earlier steps.
	/// </summary>
	[TestFixture]
	[FrameworkUnitTestCategory("Simple Form Controls")]
	public class ComboBoxCompositeControlTest : BaseUnitTest
	{
		/// <summary>
		/// Checks the help message, labels and preset selections. It then picks an email and
		/// submits with OK, and confirms on the following form that all three selections carried
		/// across the submit.
		/// </summary>
		[Test]
		public void BasicTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage runFlowPage = new RunFlowPage(driver, "634386ee-3f91-11eb-aa81-408d5c973c5c");
				// Components are looked up only after the spinner wait, so the lookups target the
				// loaded form.
				runFlowPage.WaitForPortalSpinner();
				var buttonPanel = runFlowPage.GetComponentByID<ButtonPanel>("95efb8f7-8a68-475f-a40a-81b5019afb0d");
				var staticList = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("193c9edf-6804-484a-b89d-b54dfd98edfa");

				var dataName = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("1f9c810a-b4ec-4d95-9b29-7bab1951a4d5");
				var emailAddress = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("0989fc28-7522-4821-8e7c-37fd7d4c4e37");

				// The failure message embeds both expected and actual text, so a mismatch shows
				// what the control really displayed.
				FrameworkUnitTestAssertion.Assert(staticList.HelpMessage == WebTestConstants.HelpMessage,
					"Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + staticList.HelpMessage + "'");
				staticList.AssertLabelText("Static List and Static Selected Item");
				dataName.AssertLabelText("List and Selected Items from data name");
				// EnsureSelectedItem checks a value the flow already set, without changing it;
				// only the email control is selected by the test before submitting.
				dataName.EnsureSelectedItem("x");
				staticList.EnsureSelectedItem("A");
				emailAddress.SelectItem("admin@company.example");
				// WaitForFormSubmit must follow ClickOk before the next form's components are
				// fetched.
				buttonPanel.ClickOk();
				runFlowPage.WaitForFormSubmit();

				// Fresh objects are fetched for the second form; the two list controls reuse their
				// IDs, but the email control has a different ID here.
				var staticList1 = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("193c9edf-6804-484a-b89d-b54dfd98edfa");
				var dataName1 = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("1f9c810a-b4ec-4d95-9b29-7bab1951a4d5");
				var emailAddress1 = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("47314828-3c88-4b1d-a138-99a1fe323e5f");
				dataName1.EnsureSelectedItem("x");
				staticList1.EnsureSelectedItem("A");
				emailAddress1.EnsureSelectedItem("admin@company.example");
			});
		}

		/// <summary>
		/// Covers disabled, hidden and required properties. OK is refused while the required
		/// control has no selection, and selecting "None" counts as empty again. After a valid
		/// pick, OK submits and the chosen email appears in a text box on the next form.
		/// </summary>
		[Test]
		public void BasicPropertyTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage runFlowPage = new RunFlowPage(driver, "9db8a5dc-3f9b-11eb-aa81-408d5c973c5c");
				runFlowPage.WaitForPortalSpinner();
				var buttonPanel = runFlowPage.GetComponentByID<ButtonPanel>("49a40d12-86ef-4bf4-afd7-fa534c3452f3");
				var disabledControl = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("82f9e4ff-d257-45ee-a628-745e98fe835a");
				var hiddenControl = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("a109064e-38df-44ba-84d2-a61d6e8fc6db");
				var requiredControl = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("3ca46721-b07d-44ba-9cb5-aa4df60afa15");
				var emailAddress = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("3ef14da0-a07b-41ab-90f0-4b4b5073130b");
				disabledControl.EnsureControlIsDisabled();
				hiddenControl.EnsureControlIsHidden();
				buttonPanel.ClickOk();
				// This first ClickOk happens with nothing chosen, so the required message is
				// expected instead of a submit.
				requiredControl.AssertHasValidationWithMessage("Any item should be selected");
				requiredControl.SelectItem("Ind");
				requiredControl.EnsureSelectedItem("Ind");
				requiredControl.SelectItem("None");
				buttonPanel.ClickOk();
				requiredControl.AssertHasValidationWithMessage("Any item should be selected");
				requiredControl.SelectItem("Ind");
				// The validation clears on selection alone, with no further click.
				requiredControl.EnsureNoValidation();
				emailAddress.SelectItem("admin@company.example");
				buttonPanel.ClickOk();
				runFlowPage.WaitForFormSubmit();

				// The value is read from a text box on the next form, not from the combo box, so
				// this checks that the selection was carried in the flow's data.
				var diplay = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.TextBoxCompositeControl>("c854d9e4-f455-4bd2-ab80-87b3fd58c103");
				diplay.AssertUntilTextMatch("admin@company.example");
			});
		}

		/// <summary>
		/// Checks list contents and selections that the flow supplies at different moments, then
		/// checks that changing one control resets another.
		/// </summary>
		[Test]
		public void DataFlowTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage runFlowPage = new RunFlowPage(driver, "64078374-3f9f-11eb-aa81-408d5c973c5c");
				runFlowPage.WaitForPortalSpinner();
				var buttonPanel = runFlowPage.GetComponentByID<ButtonPanel>("80d8d249-d735-4bc7-9e0c-a63925913b3c");
				var value = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("04ad6f39-5f33-44e6-8906-2f5943ef5825");
				var dataName = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("e8ad26f1-0c8b-4f17-9389-456fe3187457");
				var countries = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("886ab26e-b541-4535-89d5-aa8ae49639e8");
				var trigger = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("fea87d25-b343-463e-8472-d00ffab2e7c7");

				value.EnsureListItems(new[] { "A", "B", "C", "D" });
				value.EnsureSelectedItem("B");
				value.AssertLabelText("GetValueOnStartup");

				// countries starts with "Ind" selected. It is switched to "Eng" here so that the
				// later check can show a reset.
				countries.EnsureSelectedItems(new[] { "Ind" });
				countries.AssertLabelText("Get Value after value change");
				countries.SelectItem("Eng");

				// These dataName checks sit between the countries change and the value change.
				dataName.EnsureListItems(new[] { "11", "12", "13", "14" });
				dataName.EnsureSelectedItem("13");
				dataName.AssertLabelText("Get Value in 5 sec");
				// Changing value to "C" sends countries back to "Ind": it was "Eng" after the
				// earlier selection and is asserted as "Ind" below, with its full list.
				value.SelectItem("C");
				countries.EnsureListItems(new[] { "Ind", "Eng", "Pak", "Aus" });
				countries.EnsureSelectedItems(new[] { "Ind" });
				countries.AssertLabelText("Get Value after value change");
				// trigger is expected to follow value's new selection, "C".
				trigger.EnsureSelectedItem("C");
			});
		}

		/// <summary>
		/// Covers error and warning validation. The disabled control shows its message before any
		/// click, and value's error appears after OK. Both messages come and go as selections
		/// change without resubmitting.
		/// </summary>
		[Test]
		public void ValidationTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage runFlowPage = new RunFlowPage(driver, "520374cf-3fa6-11eb-aa81-408d5c973c5c");
				runFlowPage.WaitForPortalSpinner();
				var disabledControl = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("b58789b5-29c1-4358-aa65-2734c97adc92");
				var value = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("e993bd27-9466-492b-ad02-164c39978911");
				var dataName = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("327ac7db-6ccb-4be6-b265-5534a4cc5a56");
				var buttonPanel = runFlowPage.GetComponentByID<ButtonPanel>("45aaabe4-af77-4d56-b320-35ce4d8a8e68");
				disabledControl.AssertHasValidationWithMessage("A should be selected");
				buttonPanel.ClickOk();
				value.AssertHasValidationWithMessage("Ind should be selected");
				value.SelectItem("Ind");
				value.EnsureNoValidation();
				value.SelectItem("Eng");
				value.AssertHasValidationWithMessage("Ind should be selected");
				dataName.SelectItem("Eng");
				// dataName raises a warning rather than an error for "Eng", and both the kind and
				// the text are asserted.
				dataName.AssertHasWarningValidation();
				dataName.AssertHasWarningValidationWithMessage("Ind is not selected");
				dataName.SelectItem("Ind");
				dataName.EnsureNoValidation();
			});
		}

		/// <summary>
		/// Shows that a disabled control hides its value, and that hiddenControl's visibility
		/// follows selectedControl: "11" hides it and "12" shows it.
		/// </summary>
		[Test]
		public void VisibilityTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage runFlowPage = new RunFlowPage(driver, "470dc0c8-3fa7-11eb-aa81-408d5c973c5c");
				runFlowPage.WaitForPortalSpinner();
				var disabledControl = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("ce7eb442-9b77-4236-a658-578475827bc5");
				var hiddenControl = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("cfb9d5d3-b7a7-43be-ae16-8bc97018536d");
				var selectedControl = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("4025bbb5-d92c-47a7-935d-a623a372e7a0");
				var buttonPanel = runFlowPage.GetComponentByID<ButtonPanel>("0cb89cac-40ce-49cb-9e72-0e5f60fe8a5d");
				disabledControl.EnsureControlIsDisabled();
				disabledControl.EnsureValueIsHiddenWhenControlIsDisabled();
				selectedControl.SelectItem("11");
				hiddenControl.EnsureControlIsHidden();
				selectedControl.SelectItem("12");
				hiddenControl.EnsureControlIsVisible();
			});
		}

		/// <summary>
		/// Selecting "Ind" alone submits the form through an outcome rule, with no button click.
		/// Cancel on the next form brings the first form back, where "Eng" must not submit.
		/// </summary>
		[Test]
		public void OutcomeRuleTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage runFlowPage = new RunFlowPage(driver, "18f48734-403f-11eb-aa81-408d5c973c5c");
				runFlowPage.WaitForPortalSpinner();
				var dataName = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("c689b233-3424-457a-a757-2f66d6848ef3");
				var buttonPanel = runFlowPage.GetComponentByID<ButtonPanel>("68011baf-8a98-412c-b50b-437eb69ebcf1");
				dataName.SelectItem("Ind");
				runFlowPage.WaitForFormSubmit();
				// This button panel belongs to the form reached by the outcome rule, not to the
				// one holding dataName.
				var primary = runFlowPage.GetComponentByID<ButtonPanel>("95efb8f7-8a68-475f-a40a-81b5019afb0d");
				primary.ClickCancel();
				runFlowPage.WaitForFormSubmit();
				// Both components are fetched again because the form was rebuilt after Cancel.
				dataName = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("c689b233-3424-457a-a757-2f66d6848ef3");
				buttonPanel = runFlowPage.GetComponentByID<ButtonPanel>("68011baf-8a98-412c-b50b-437eb69ebcf1");
				dataName.SelectItem("Eng");
				runFlowPage.WaitUntilSpinnerGone();
				// IsLoaded still being true after the spinner wait means the form stayed in place
				// and "Eng" did not fire the outcome.
				FrameworkUnitTestAssertion.Assert(buttonPanel.IsLoaded, "Outcome rule gets triggered even after providing wrong value");
			});
		}

		/// <summary>
		/// Each key sent to the focused combo box produces a different reaction. "A" moves focus to
		/// comboText, "B" raises required validation on textBox, "C" (after selecting "A") sets
		/// comboText's validation, and "D" writes "Hello" into textBox.
		/// </summary>
		[Test]
		public void KeyTriggerTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage runFlowPage = new RunFlowPage(driver, "d81891c6-3fa9-11eb-aa81-408d5c973c5c");
				runFlowPage.WaitForPortalSpinner();
				var textBox = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.TextBoxCompositeControl>("2b22321a-d640-4ec8-9929-13a57a405f93");
				var comboBox = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("d00922c1-dcd5-43c5-a771-31e254c8d4d9");
				var comboText = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("a648b245-2ff7-42c2-894b-409067af11b4");
				var button = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ButtonCompositeControl>("1c958a97-6040-4e33-b162-6adf1165313b");
				// Focus is set again before most keys because an earlier key can move focus to
				// another control.
				comboBox.Focus();
				comboBox.SendKey("A");
				comboText.EnsureElementIsActive();
				comboBox.Focus();
				comboBox.SendKey("B");
				textBox.AssertHasRequiredValidation("Flow: value");
				comboBox.Focus();
				// Selecting "A" first is part of the "C" case. No Focus call precedes that key; it
				// is sent right after the selection.
				comboBox.SelectItem("A");
				comboBox.SendKey("C");
				comboText.AssertHasValidationWithMessage("X should be selected");
				comboBox.Focus();
				comboBox.SendKey("D");
				textBox.AssertUntilTextMatch("Hello");
			});
		}

		/// <summary>
		/// Uses the same flow as KeyTriggerTest to check tab order. The order runs combo box,
		/// comboText, text box, button, Cancel, then OK, and wraps back to the combo box.
		/// </summary>
		[Test]
		public void TabbingTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage runFlowPage = new RunFlowPage(driver, "d81891c6-3fa9-11eb-aa81-408d5c973c5c");
				runFlowPage.WaitForPortalSpinner();
				var textBox = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.TextBoxCompositeControl>("2b22321a-d640-4ec8-9929-13a57a405f93");
				var comboBox = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("d00922c1-dcd5-43c5-a771-31e254c8d4d9");
				var comboText = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ComboBoxCompositeControl>("a648b245-2ff7-42c2-894b-409067af11b4");
				var button = runFlowPage.GetComponentByID<Controls.Composite_Form_Controls.ButtonCompositeControl>("1c958a97-6040-4e33-b162-6adf1165313b");
				var buttonPanel = runFlowPage.GetComponentByID<ButtonPanel>("a5b219c7-ebdc-4617-8f27-d5231868da45");
				// The combo box must hold focus when the form opens; the rest of the chain starts
				// from it.
				comboBox.EnsureElementIsActive();
				comboBox.Tabout();
				comboText.EnsureElementIsActive();
				comboText.Tabout();
				textBox.EnsureElementIsActive();
				textBox.Tabout();
				button.EnsureElementIsActive();
				button.Tabout();
				// Cancel comes before OK in the tab order.
				buttonPanel.EnsureCancelButtonIsActive();
				buttonPanel.Tabout();
				buttonPanel.EnsureOkButtonIsActive();
				buttonPanel.Tabout();
				// Tabbing past OK returns to the first control, which confirms the order wraps.
				comboBox.EnsureElementIsActive();
			});
		}
	

    }

	/// <summary>
	/// Inherits CurrencyBoxCompositeControlTest and changes only its culture and account. NUnit
	/// runs inherited test methods under this fixture as well, so any tests the base declares run
	/// again with these values.
	/// </summary>
	[TestFixture]
	[FrameworkUnitTestCategory("Simple Form Controls")]
	public class CurrencyBoxCompositeControlCultureTest : CurrencyBoxCompositeControlTest
	{
		/// <summary>
		/// "de-DE" is the German culture name; .NET formats 1234.5 as "1.234,5" under it.
		/// </summary>
		public override string Culture
		{
			get { return "de-DE"; }
		}

		/// <summary>
		/// Account name returned for this fixture in place of the base's value.
		/// </summary>
		public override string UserId
		{
			get { return "german@company.example"; }
		}

		/// <summary>
		/// Paired with UserId as this fixture's credentials.
		/// </summary>
		public override string Password
		{
			get { return "PASSWORD_PLACEHOLDER"; }
		}
	}
}
