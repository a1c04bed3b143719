/*
 * Browser-driven NUnit tests check the multi-file upload control in three button styles (link,
 * button and clip) across basic properties, visibility and enable rules, key triggers, display
 * styling, value-changed events and translation. Each test hands a lambda to
 * WebTestRunner.RunTest, which supplies the driver. The lambda opens a RunFlowPage for a flow ID,
 * looks up page models with GetComponentByID, then acts on them and asserts with
 * FrameworkUnitTestAssertion. The tests share no state. Tests that step through several forms wait
 * for the spinner or form submit after each move. They then fetch their components again by ID
 * before asserting.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.File_Controls
{
	/// <summary>
	/// Puts every test in this fixture under both category names, so a run filtered on either
	/// category picks them all up.
	/// </summary>
	[FrameworkUnitTestCategory(new[] { "Form Controls", "Form File Controls" })]
	[TestFixture]
	public class SilverMultiFileUploadTest : BaseUnitTest
	{
		// Checks the static properties set on four upload controls of one form: button type, label
		// text, help message, preloaded input file, required-message override and rendered size.
		[Test]
		public void BasicPropertyTest()
		{
            // RunTest gives the lambda its driver; every page model below is built from that
            // driver, so none of them can outlive this call.
            WebTestRunner.RunTest(
				driver =>
				{
					// The second argument is the flow ID that selects which form opens; the
					// component IDs below belong to that flow's form.
					var testPage = new RunFlowPage(driver, "3413def5-30fe-11e8-9bdf-902b34b816c8");

					// The link, button and clip variants are the same page-model type; only the
					// component ID tells them apart.
					var silverMultiFileUploadAsLink = testPage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("2892df0f-8228-423c-a88a-6ff05478c8a6");

					var silverMultiFileUploadAsButton = testPage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("160934f1-cfd3-4ba8-a782-6fb6bc055fed");

					var silverMultiFileUploadAsClip = testPage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("46c6481d-78ff-4c93-a178-6aca07cb901f");

					// This fourth control is the one configured with a file already supplied as
					// input, checked later with HasUploadedFile.
					var silverMultiFileUploadWithInput = testPage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("b98a3f0b-9048-4917-a474-93f9d44c5030");

					var nextButton = testPage.GetComponentByID<SilverButton>("4987062e-5406-4ed5-900c-42c21cf2c763");

					// Every component is asserted loaded before any property is read, so a missing
					// control fails with a clear load message rather than a later property error.
					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsLink.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsLink' is not loaded on the form");

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsButton.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsButton' is not loaded on the form");

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsClip.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsClip' is not loaded on the form");

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadWithInput.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadWithInput' is not loaded on the form");

					FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: SilverButton is not loaded on the form");

					// Each variant is checked against its own type only, for example the link
					// control against IsLinkType, and not against the other two types.
					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsLink.IsLinkType(), "Fail: silverMultiFileUploadAsLink is given as 'link' from its 'button type' property, but it is not a link type");

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsButton.IsButtonType(),
						"Fail: silverMultiFileUploadAsButton is given as 'button' from its 'button type' property, but it is not a button type.");

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsClip.IsClipType(), "Fail: silverMultiFileUploadAsClip is given as 'clip' from its 'button type' property, but it is not a clip type. ");
					
					// The button type is set on each wrapper right after its type check and before
					// LabelText is read, so each label is read with the type that was just
					// asserted.
					silverMultiFileUploadAsLink.SetButtonType(PageModels.Controls.File_Handling.ButtonType.Link);
					silverMultiFileUploadAsButton.SetButtonType(PageModels.Controls.File_Handling.ButtonType.Button);
					silverMultiFileUploadAsClip.SetButtonType(PageModels.Controls.File_Handling.ButtonType.Clip);
					
					// The expected label holds C# escapes: each \" is one double quote and each \\
					// one backslash, so the compared text is the designer's label with its special
					// characters exactly as entered.
					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsLink.LabelText == "Select File(s)\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.",
						"Fail: Not getting given label text with special characters on silverMultiFileUploadAsLink, expected 'Select File(s)\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.', getting label text as : " + silverMultiFileUploadAsLink.LabelText);

					// The button variant has a longer label than the link variant but carries the
					// same special-character tail.
					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsButton.LabelText == "Select File(s) to Upload\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.",
						"Fail: Not getting given label text with special characters on silverMultiFileUploadAsButton,expected 'Select File(s) to Upload\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+."
						+ "',  getting label text as : " + silverMultiFileUploadAsButton.LabelText);
					// Only the clip variant is checked for the help message, against the shared
					// WebTestConstants.HelpMessage value.
					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsClip.HelpMessage == WebTestConstants.HelpMessage,
						"Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + silverMultiFileUploadAsClip.HelpMessage + "'");

					// The control with constant input must already list the named file on load,
					// without any upload step in this test.
					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadWithInput.HasUploadedFile("bird.jpeg"),
						"Fail: File name of the provided constant input file does not matched.");

					// Clicking next comes before the required-message and size checks; the
					// override message is looked for on the link control only after this click.
					nextButton.Click();	

					// Passes only if the custom required message set on the link control is the
					// one shown, not a default wording.
					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsLink.HasValidationWithMessage("Testing Override Required Message"),"Default required Message is not getting override with given required Message ");

					// Size checks run per variant and dimension: link 20 high by 100 wide, button
					// 25 by 150, clip 22 by 50, each compared with exact equality.
					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsLink.Size.Height == 20,
						string.Format("Fail: Multi file upload control as link is not loaded in given height. Given height '20', loaded in height '{0}'", silverMultiFileUploadAsLink.Size.Height));

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsLink.Size.Width == 100,
						string.Format("Fail: Multi file upload control as link is not loaded in given width. Given width '100', loaded in width '{0}'", silverMultiFileUploadAsLink.Size.Width));

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsButton.Size.Height == 25,
						string.Format("Fail: Multi file upload control as button is not loaded in given height. Given height '25', loaded in height '{0}'", silverMultiFileUploadAsButton.Size.Height));

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsButton.Size.Width == 150,
						string.Format("Fail: Multi file upload control as button is not loaded in given width. Given width '150', loaded in width '{0}'", silverMultiFileUploadAsButton.Size.Width));

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsClip.Size.Height == 22,
						string.Format("Fail: Multi file upload control as clip is not loaded in given height. Given height '22', loaded in height '{0}'", silverMultiFileUploadAsClip.Size.Height));

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsClip.Size.Width == 50,
						string.Format("Fail: Multi file upload control as clip is not loaded in given width. Given width '50', loaded in width '{0}'", silverMultiFileUploadAsClip.Size.Width));
				});
		}

		// Walks one flow across several forms to check that visibility and enable rules on the
		// upload control work on the form where they are set and across forms.
		[Test]
		public void VisibilityRuleTest()
		{
            WebTestRunner.RunTest(
				driver =>
				{
					// This page object is kept for the whole test; after each navigation later
					// components are fetched from it again.
					var multiFileUploadPageOnActiveTab = new RunFlowPage(driver, "4381c8ca-324c-11e8-9bdf-902b34b816c8");


					// The upload control starts hidden and disabled on this form, and two text
					// boxes drive its rules.
					var multiFileUploadControlOnActiveTab = multiFileUploadPageOnActiveTab.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("2892df0f-8228-423c-a88a-6ff05478c8a6");
					var nextbutton = multiFileUploadPageOnActiveTab.GetComponentByID<SilverButton>("4987062e-5406-4ed5-900c-42c21cf2c763");
					var visibilityTextBoxOnActiveTab = multiFileUploadPageOnActiveTab.GetComponentByID<SilverTextBox>("b61f780a-08cc-415a-abfc-003c67014c9c");
					// Both text boxes must be present, since typing into them is the only way the
					// test changes the control's state.
					FrameworkUnitTestAssertion.Assert(visibilityTextBoxOnActiveTab.IsLoaded, "Fail: TextBox not loaded on form.");

					var enableTextBoxOnActiveTab = multiFileUploadPageOnActiveTab.GetComponentByID<SilverTextBox>("67817969-0c45-4a3a-b2e2-da6e7bf3c3c1");
					FrameworkUnitTestAssertion.Assert(enableTextBoxOnActiveTab.IsLoaded, "Fail: TextBox not loaded on form.");

					// Hidden is asserted before anything is typed. The later visible state
					// therefore comes from the rule, not from the initial setting.
					FrameworkUnitTestAssertion.Assert(multiFileUploadControlOnActiveTab.IsHiddenWithWait(), "Fail: silverMultiFileUpload control is still visible when InitiallyVisible is set to false.");
					// Typing 'show' into the visibility box is what the following assertion
					// expects to make the control visible.
					visibilityTextBoxOnActiveTab.Text = "show";
					FrameworkUnitTestAssertion.Assert(multiFileUploadControlOnActiveTab.IsVisibleWithWait(), "Fail: silverMultiFileUpload control is not visible, even after entering 'show' text into visibilityTextBox. ");

					// The disabled check runs after the control has been made visible, so the
					// enable state is read on a shown control.
					FrameworkUnitTestAssertion.Assert(multiFileUploadControlOnActiveTab.IsDisabledWithWait(), "Fail: silverMultiFileUpload control is still enable when InitiallyEnable is set to false.");
					// Typing 'enable' into the second box is what the next assertion expects to
					// enable the control.
					enableTextBoxOnActiveTab.Text = "enable";
					FrameworkUnitTestAssertion.Assert(multiFileUploadControlOnActiveTab.IsEnabledWithWait(), "Fail: silverMultiFileUpload control is not enable, even after entering 'enable' text into enableTextBox. ");
					// Moving to the next form must be followed by WaitUntilSpinnerGone before any
					// lookup, so the IDs resolve on the new form.
					nextbutton.Click();
					multiFileUploadPageOnActiveTab.WaitUntilSpinnerGone();

					// The same component IDs are fetched again on the second form. The handles
					// taken before the click are not reused after navigation.
					var multiFileUploadoOnInctiveTab = multiFileUploadPageOnActiveTab.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("2892df0f-8228-423c-a88a-6ff05478c8a6");
					var multiFileUploadoOnInctiveTab2 = multiFileUploadPageOnActiveTab.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("160934f1-cfd3-4ba8-a782-6fb6bc055fed");
					// This form's navigation control is a SilverPreviousButton, and its click
					// leads to the form with the two check boxes.
					var nextbutton2 = multiFileUploadPageOnActiveTab.GetComponentByID<SilverPreviousButton>("383a3881-586b-48c9-be15-48e28f4540db");
					FrameworkUnitTestAssertion.Assert(nextbutton2.IsLoaded, "Fail: SilverPreviousButton not loaded on form.");
					// On this form the first control must stay hidden and the second disabled, as
					// set by their initial properties.
					FrameworkUnitTestAssertion.Assert(multiFileUploadoOnInctiveTab.IsHiddenWithWait(), "Fail: firstMultiFileUploadControl control is still visible when InitiallyVisible is set to false.");
					FrameworkUnitTestAssertion.Assert(multiFileUploadoOnInctiveTab2.IsDisabledWithWait(), "Fail: secondMultiFileUploadControl control is still enabled when InitiallyEnable is set to false.");
					nextbutton2.Click();
					// The wait again comes before the lookups that follow, because the check boxes
					// belong to the form reached by this click.
					multiFileUploadPageOnActiveTab.WaitUntilSpinnerGone();

					// These two check boxes feed the visibility and enable state of the controls
					// on the next form.
					var showControlSilverCheckBox = multiFileUploadPageOnActiveTab.GetComponentByID<SilverCheckBox>("accde2d7-3b0b-4704-8e5f-84b4de202a40");
					var enableControlSilverCheckBox = multiFileUploadPageOnActiveTab.GetComponentByID<SilverCheckBox>("ee4ae980-7bef-44e3-a04f-16b399d7fd3f");
					var nextbutton3 = multiFileUploadPageOnActiveTab.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton>("4987062e-5406-4ed5-900c-42c21cf2c763");
					FrameworkUnitTestAssertion.Assert(showControlSilverCheckBox.IsLoaded, "Fail: SilverCheckBox as 'visibleSilverCheckBox' not loaded on form.");
					FrameworkUnitTestAssertion.Assert(enableControlSilverCheckBox.IsLoaded, "Fail: SilverCheckBox as 'EnableSilverCheckBox' not loaded on form.");
					FrameworkUnitTestAssertion.Assert(nextbutton3.IsLoaded, "Fail: SilverButton not loaded on form.");
					// Both boxes are ticked before next is clicked, so the values travel with the
					// form submission to the following form.
					showControlSilverCheckBox.Value = true;
					enableControlSilverCheckBox.Value = true;
					nextbutton3.Click();
					multiFileUploadPageOnActiveTab.WaitUntilSpinnerGone();

					// The IDs are fetched once more after the final navigation, and the shortened
					// PageModels namespace resolves to the same File_Handling type.
					var firstMultiFileUploadControl = multiFileUploadPageOnActiveTab.GetComponentByID<PageModels.Controls.File_Handling.SilverMultiFileUpload>("2892df0f-8228-423c-a88a-6ff05478c8a6");
					var secondMultiFileUploadControl = multiFileUploadPageOnActiveTab.GetComponentByID<PageModels.Controls.File_Handling.SilverMultiFileUpload>("160934f1-cfd3-4ba8-a782-6fb6bc055fed");

					// Visibility is asserted only on the first control and enable only on the
					// second, each matching the check box that drives it.
					FrameworkUnitTestAssertion.Assert(firstMultiFileUploadControl.IsVisibleWithWait(),
						"Fail: firstMultiFileUploadOnSecondForm control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");

					FrameworkUnitTestAssertion.Assert(secondMultiFileUploadControl.IsEnabledWithWait(),
						"Fail: secondMultiFileUploadOnSecondForm control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
				});
		}

		// Repeats the same key-trigger sequence on three forms in turn (link, button, clip); each
		// form is reached when the 't' trigger submits the previous one.
		[Test]
		public void KeyTriggerTest()
		{
            WebTestRunner.RunTest(
				driver =>
				{
					// Only this page object is used; the three forms of the flow are reached
					// through it one after another.
					var keyTriggerPageLink = new RunFlowPage(driver, "39a7624b-3268-11e8-9bdf-902b34b816c8");

					// The portal spinner is waited out before the first lookup, so the focus check
					// below runs on a form that has finished loading.
					keyTriggerPageLink.WaitForPortalSpinner();
					var multiFileUploadControlLink = keyTriggerPageLink.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("2892df0f-8228-423c-a88a-6ff05478c8a6");
					var inactiveNextButtonLink = keyTriggerPageLink.GetComponentByID<SilverButton>("4987062e-5406-4ed5-900c-42c21cf2c763");
					FrameworkUnitTestAssertion.Assert(inactiveNextButtonLink.IsLoaded, "Fail: SilverButton is not loaded on the form.");
					var firstTextBoxLink = keyTriggerPageLink.GetComponentByID<SilverTextBox>("b61f780a-08cc-415a-abfc-003c67014c9c");
					var secondTextBoxLink = keyTriggerPageLink.GetComponentByID<SilverTextBox>("67817969-0c45-4a3a-b2e2-da6e7bf3c3c1");
					FrameworkUnitTestAssertion.Assert(firstTextBoxLink.IsLoaded, "Fail: SilverTextBox as 'linkSilverMultiFileUploadfirstTextBox' is not loaded on the form.");
					FrameworkUnitTestAssertion.Assert(secondTextBoxLink.IsLoaded, "Fail: SilverTextBox as 'linkSilverMultiFileUploadsecondTextBox' is not loaded on the form.");
					FrameworkUnitTestAssertion.Assert(multiFileUploadControlLink.IsLoaded, "Fail: linkSilverMultiFileUpload control is not loaded on the form.");

					// The control has tab index 1, so it must hold focus as soon as the form
					// loads, before any key is sent.
					FrameworkUnitTestAssertion.Assert(multiFileUploadControlLink.IsActiveWithWait(), "Fail: linkSilverMultiFileUpload control with tabIndex-1 does not have focus on form load.");

					// Per the assertion messages, 'v' runs validation, 'd' runs a data flow, 'c'
					// moves focus to a control and 't' triggers the next button's action.
					multiFileUploadControlLink.Trigger("v");

					// Both text boxes are empty at this point, so running validation must flag
					// each with the empty-text message.
					FrameworkUnitTestAssertion.Assert(firstTextBoxLink.HasValidationWithMessage("Validation Rule Broken : TextBox can not be empty."),
						" Fail: KeyTrigger - Run Validation, linkSilverMultiFileUploadfirstTextBox control does not have validation after pressing key 'v'.");
					FrameworkUnitTestAssertion.Assert(secondTextBoxLink.HasValidationWithMessage("Validation Rule Broken : TextBox can not be empty."),
						" Fail: KeyTrigger - Run Validation, linkSilverMultiFileUploadsecondTextBox control does not have validation after pressing key 'v'.");

					// Filling the first box gives the 'd' data flow a value to copy into the
					// second box.
					firstTextBoxLink.Text = "Testing";
					// Focus is set back on the upload control after typing, because typing into
					// the text box takes focus away and the key must reach the upload control.
					multiFileUploadControlLink.SetFocus();
					FrameworkUnitTestAssertion.Assert(multiFileUploadControlLink.IsActiveWithWait(), "Fail: linkSilverMultiFileUpload control does not get focused, even after setting focus on it.");

					// The data flow started by 'd' copies the first box into the second; the next
					// assertion waits for the match.
					multiFileUploadControlLink.Trigger("d");

					// Compares against firstTextBoxLink.Text, the 'Testing' just typed, and allows
					// up to ten seconds through the TimeSpan argument.
					secondTextBoxLink.AssertUntilTextMatch(firstTextBoxLink.Text,
						"Fail: KeyTrigger - Run DataFlow , Text of linkSilverMultiFileUploadsecondTextBox is not matching with text of linkSilverMultiFileUploadfirstTextBox after runing dataflow by pressing key 'd'.",
						TimeSpan.FromSeconds(10));

					// Focus must still be on the upload control after the data flow, or the 'c'
					// key below would not go to it.
					FrameworkUnitTestAssertion.Assert(multiFileUploadControlLink.IsActiveWithWait(), "Fail: The focus of linkSilverMultiFileUpload control has gone, after running data flow.");

					// After 'c' the next button must hold focus; this is why focus is set back on
					// the upload control before 't'.
					multiFileUploadControlLink.Trigger("c");
					FrameworkUnitTestAssertion.Assert(inactiveNextButtonLink.IsActiveWithWait(), "Fail: KeyTrigger - Goto Control, linkSilverMultiFileUploadnextButton control does not get focused, even after setting focus on it by preesing key 'c'.");

					multiFileUploadControlLink.SetFocus();
					FrameworkUnitTestAssertion.Assert(multiFileUploadControlLink.IsActiveWithWait(), "Fail: linkSilverMultiFileUpload control does not get focused, even after setting focus on it, after going to nextButton control");

					// The 't' trigger clicks next, and WaitForFormSubmit must finish before the
					// button-variant form's components are looked up.
					multiFileUploadControlLink.Trigger("t");
					keyTriggerPageLink.WaitForFormSubmit();

					// The button-variant form reuses the same component IDs as the link form;
					// these are new handles taken after the submit.
					var multiFileUploadControlButton = keyTriggerPageLink.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("2892df0f-8228-423c-a88a-6ff05478c8a6");
					var nextButtonButton = keyTriggerPageLink.GetComponentByID<SilverButton>("4987062e-5406-4ed5-900c-42c21cf2c763");
					var firstTextBoxButton = keyTriggerPageLink.GetComponentByID<SilverTextBox>("b61f780a-08cc-415a-abfc-003c67014c9c");
					var secondTextBoxButton = keyTriggerPageLink.GetComponentByID<SilverTextBox>("67817969-0c45-4a3a-b2e2-da6e7bf3c3c1");

					FrameworkUnitTestAssertion.Assert(firstTextBoxButton.IsLoaded, "Fail: SilverTextBox as 'buttonSilverMultiFileUploadFirstTextBox' is not loaded on the form.");
					FrameworkUnitTestAssertion.Assert(secondTextBoxButton.IsLoaded, "Fail: SilverTextBox as 'buttonSilverMultiFileUploadSecondTextBox' is not loaded on the form.");

					FrameworkUnitTestAssertion.Assert(multiFileUploadControlButton.IsLoaded, "Fail: SilverMultiFileUpload is not load on second form");
					// As on the first form, the control has tab index 1 and must be focused on
					// load without any SetFocus call.
					FrameworkUnitTestAssertion.Assert(multiFileUploadControlButton.IsActiveWithWait(), "Fail: buttonSilverMultiFileUpload control with tabIndex-1 does not have focus on form load.");

					// The same v, d, c, t order is repeated here: validation on empty boxes, copy
					// after typing, focus move, then submit.
					multiFileUploadControlButton.Trigger("v");

					FrameworkUnitTestAssertion.Assert(firstTextBoxButton.HasValidationWithMessage("Validation Rule Broken : TextBox can not be empty."),
						" Fail: KeyTrigger - Run Validation, buttonSilverMultiFileUploadFirstTextBox control does not have validation after pressing key 'v'.");
					FrameworkUnitTestAssertion.Assert(secondTextBoxButton.HasValidationWithMessage("Validation Rule Broken : TextBox can not be empty."),
						" Fail: KeyTrigger - Run Validation, buttonSilverMultiFileUploadSecondTextBox control does not have validation after pressing key 'v'.");

					firstTextBoxButton.Text = "Testing";
					// Focus has to be set back on the control after typing 'Testing' for the 'd'
					// key to reach it.
					multiFileUploadControlButton.SetFocus();

					FrameworkUnitTestAssertion.Assert(multiFileUploadControlButton.IsActiveWithWait(), "Fail: buttonSilverMultiFileUpload control does not get focused, even after setting focus on it.");

					multiFileUploadControlButton.Trigger("d");

					secondTextBoxButton.AssertUntilTextMatch(firstTextBoxButton.Text,
						"Fail: KeyTrigger - Run DataFlow , Text of buttonSilverMultiFileUploadSecondTextBox is not matching with text of buttonSilverMultiFileUploadFirstTextBox after running data flow by pressing key 'd'.",
						TimeSpan.FromSeconds(10));

					FrameworkUnitTestAssertion.Assert(multiFileUploadControlButton.IsActiveWithWait(), "Fail: The focus of buttonSilverMultiFileUpload control has gone, after running dataflow.");
					// 'c' is sent only after focus is confirmed to have stayed on the control
					// through the data flow.
					multiFileUploadControlButton.Trigger("c");

					FrameworkUnitTestAssertion.Assert(nextButtonButton.IsActiveWithWait(), "Fail: KeyTrigger - Goto Control, buttonSilverMultiFileUploadNextButton control does not get focused, even after setting focus on it by preesing key 'c'.");

					multiFileUploadControlButton.SetFocus();

					FrameworkUnitTestAssertion.Assert(multiFileUploadControlButton.IsActiveWithWait(), "Fail: buttonSilverMultiFileUpload control does not get focused, even after setting focus on it, after going to nextButton control");

					// Submitting here leads to the clip-variant form; the wait below keeps the
					// next lookups from running against the old form.
					multiFileUploadControlButton.Trigger("t");
					keyTriggerPageLink.WaitForFormSubmit();

					// Clip-variant handles are again fetched by the shared IDs after the submit.
					var multiFileUploadControlClip = keyTriggerPageLink.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("2892df0f-8228-423c-a88a-6ff05478c8a6");
					var nextButtonClip = keyTriggerPageLink.GetComponentByID<SilverButton>("4987062e-5406-4ed5-900c-42c21cf2c763");
					var firstTextBoxClip = keyTriggerPageLink.GetComponentByID<SilverTextBox>("b61f780a-08cc-415a-abfc-003c67014c9c");
					var secondTextBoxClip = keyTriggerPageLink.GetComponentByID<SilverTextBox>("67817969-0c45-4a3a-b2e2-da6e7bf3c3c1");

					FrameworkUnitTestAssertion.Assert(firstTextBoxClip.IsLoaded, "Fail: SilverTextBox as 'clipSilverMultiFileUploadFirstTextBox' is not loaded on the form.");
					FrameworkUnitTestAssertion.Assert(secondTextBoxClip.IsLoaded, "Fail: SilverTextBox as 'clipSilverMultiFileUploadSecondTextBox' is not loaded on the form.");

					// Unlike the earlier forms, the upload control itself is not asserted loaded
					// here; its focus check stands in for that.
					FrameworkUnitTestAssertion.Assert(multiFileUploadControlClip.IsActiveWithWait(), "Fail: clipSilverMultiFileUpload control with tabIndex-1 does not have focus on form load.");

					multiFileUploadControlClip.Trigger("v");

					FrameworkUnitTestAssertion.Assert(firstTextBoxClip.HasValidationWithMessage("Validation Rule Broken : TextBox can not be empty."),
						" Fail: KeyTrigger - Run Validation, clipSilverMultiFileUploadFirstTextBox control does not have validation after pressing key 'v'.");
					FrameworkUnitTestAssertion.Assert(secondTextBoxClip.HasValidationWithMessage("Validation Rule Broken : TextBox can not be empty."),
						" Fail: KeyTrigger - Run Validation, clipSilverMultiFileUploadSecondTextBox control does not have validation after pressing key 'v'.");

					firstTextBoxClip.Text = "Testing";
					multiFileUploadControlClip.SetFocus();

					FrameworkUnitTestAssertion.Assert(multiFileUploadControlClip.IsActiveWithWait(), "Fail: clipSilverMultiFileUpload control does not get focused, even after setting focus on it.");

					// The data flow check below again compares with the typed 'Testing' value,
					// within ten seconds.
					multiFileUploadControlClip.Trigger("d");

					secondTextBoxClip.AssertUntilTextMatch(firstTextBoxClip.Text,
						"Fail: KeyTrigger - Run DataFlow , Text of clipSilverMultiFileUploadSecondTextBox is not matching with text of clipSilverMultiFileUploadFirstTextBox after running data flow by pressing key 'd'.",
						TimeSpan.FromSeconds(10));

					FrameworkUnitTestAssertion.Assert(multiFileUploadControlClip.IsActiveWithWait(), "Fail: The focus of clipSilverMultiFileUpload control has gone, after running dataflow.");

					// 'c' must move focus to the next button, as on the two earlier forms.
					multiFileUploadControlClip.Trigger("c");

					FrameworkUnitTestAssertion.Assert(nextButtonClip.IsActiveWithWait(), "Fail: KeyTrigger - Goto Control, clipSilverMultiFileUploadNextButton control does not get focused, even after setting focus on it by preesing key 'c'.");

					multiFileUploadControlClip.SetFocus();

					FrameworkUnitTestAssertion.Assert(multiFileUploadControlClip.IsActiveWithWait(), "Fail: clipSilverMultiFileUpload control does not get focused, even after setting focus on it, after going to nextButton control");
					// This last 't' submits the clip form, and the next button on the resulting
					// form is checked as displayed.
					multiFileUploadControlClip.Trigger("t");
					keyTriggerPageLink.WaitForFormSubmit();

					var nextButton = keyTriggerPageLink.GetComponentByID<SilverButton>("4987062e-5406-4ed5-900c-42c21cf2c763");
					// The button is looked up fresh after WaitForFormSubmit, so this assertion is
					// about the form reached by the final trigger.
					FrameworkUnitTestAssertion.Assert(nextButton.IsDisplayedWithWait(10), "KeyTrigger - TrigerAction, SecondFormDoneButton control does not displayed on second form, after pressing key 't' to trigger action (i.e. click on nextButton).");
				});
		}


		// Checks the computed CSS of upload controls styled three ways (custom style, form font,
		// CSS class) in link, button and clip form, then the styling of the upload dialog.
		[Test]
		public void DisplayAttributesTest()
		{
            WebTestRunner.RunTest(
				driver =>
				{
					// This flow opens a single form that holds every styled variant plus the
					// layout control used for the dialog.
					var multiFileUploadAsLinkWithCustomStyleComponent = new RunFlowPage(driver, "5298fd13-3289-11e8-9bdf-902b34b816c8");

					// The link variants are: custom style, form font and CSS class, each checked
					// against its own expected values below.
					var multiFileUploadAsLinkWithCustomStyleComp = multiFileUploadAsLinkWithCustomStyleComponent.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("2892df0f-8228-423c-a88a-6ff05478c8a6");
					var multiFileUploadAsLinkWithFormFontComp = multiFileUploadAsLinkWithCustomStyleComponent.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("08248e73-cbc8-448c-989c-e76206ec89a5");
					var multiFileUploadAsLinkWithCssClassComp = multiFileUploadAsLinkWithCustomStyleComponent.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("4c0c7798-25ce-454f-965f-6d6b14916782");

					FrameworkUnitTestAssertion.Assert(multiFileUploadAsLinkWithCustomStyleComp.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsLinkWithCustomStyle' is not loaded on the form.");

					FrameworkUnitTestAssertion.Assert(multiFileUploadAsLinkWithFormFontComp.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsLinkWithFormFont' is not loaded on the form.");

					FrameworkUnitTestAssertion.Assert(multiFileUploadAsLinkWithCssClassComp.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsLinkWithCssClass' is not loaded on the form.");

					// The clip control is the CSS-class styled clip variant.
					var multiFileUploadAsClipComponent = multiFileUploadAsLinkWithCustomStyleComponent.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("2514c1b1-96fd-446b-8e14-9ee58c8890e0");

					FrameworkUnitTestAssertion.Assert(multiFileUploadAsClipComponent.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsClipWithCssClass' is not loaded on the form.");

					// The button variants mirror the link variants: custom style, form font and
					// CSS class.
					var multiFileUploadAsButtonWithCustomStyleComponent = multiFileUploadAsLinkWithCustomStyleComponent.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("16a0da8c-e74c-4fdf-a345-3caa211c7486");
					var multiFileUploadAsButtonWithFormFontComp = multiFileUploadAsLinkWithCustomStyleComponent.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("88faff0b-545d-4378-bcb2-64af23cdf1a1");
					var multiFileUploadAsButtonWithCssClassComp = multiFileUploadAsLinkWithCustomStyleComponent.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("160934f1-cfd3-4ba8-a782-6fb6bc055fed");

					FrameworkUnitTestAssertion.Assert(multiFileUploadAsButtonWithCustomStyleComponent.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsButtonWithCustomStyle' is not loaded on the form.");

					FrameworkUnitTestAssertion.Assert(multiFileUploadAsButtonWithFormFontComp.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsButtonWithFormFont' is not loaded on the form.");

					FrameworkUnitTestAssertion.Assert(multiFileUploadAsButtonWithCssClassComp.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsButtonWithCssClass' is not loaded on the form.");

					var nextButton = multiFileUploadAsLinkWithCustomStyleComponent.GetComponentByID<SilverButton>("4987062e-5406-4ed5-900c-42c21cf2c763");

					// HasFontFamily is a yes/no check; the other style properties go through
					// AssertFileControlStyle, which takes its own failure message.
					FrameworkUnitTestAssertion.Assert(multiFileUploadAsLinkWithCustomStyleComp.HasFontFamily("Georgia"),
						"Fail: Invalid Font-Family is applied on silverMultiFileUploadAsLinkWithCustomStyle.");
					// Colors are compared as rgba strings with alpha 1, the form that computed CSS
					// color values take.
					multiFileUploadAsLinkWithCustomStyleComp.AssertFileControlStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on silverMultiFileUploadAsLinkWithCustomStyle.");
					multiFileUploadAsLinkWithCustomStyleComp.AssertFileControlStyle("color", "rgba(171, 116, 213, 1)", "Fail: Invalid Font-Color is applied on silverMultiFileUploadAsLinkWithCustomStyle.");
					multiFileUploadAsLinkWithCustomStyleComp.AssertFileControlStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on silverMultiFileUploadAsLinkWithCustomStyle.");
					multiFileUploadAsLinkWithCustomStyleComp.AssertFileControlStyle("text-decoration", "underline",
						"Fail: Invalid Text-Decoration is applied on silverMultiFileUploadAsLinkWithCustomStyle.");
					multiFileUploadAsLinkWithCustomStyleComp.AssertFileControlStyle("font-style", "italic", "Fail: Invalid Font-Style is applied on silverMultiFileUploadAsLinkWithCustomStyle.");

					// The form-font variant expects the form-level font, black text, no decoration
					// and normal style, while keeping size 15px and weight 700 like the custom
					// variant.
					FrameworkUnitTestAssertion.Assert(multiFileUploadAsLinkWithFormFontComp.HasFontFamily("Times New Roman"), "Fail: Invalid Font-Family is applied on silverMultiFileUploadAsLinkWithFormFont.");
					multiFileUploadAsLinkWithFormFontComp.AssertFileControlStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on silverMultiFileUploadAsLinkWithFormFont.");
					multiFileUploadAsLinkWithFormFontComp.AssertFileControlStyle("color", "rgba(0, 0, 0, 1)", "Fail: Invalid Font-Color is applied on silverMultiFileUploadAsLinkWithFormFont.");
					multiFileUploadAsLinkWithFormFontComp.AssertFileControlStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on silverMultiFileUploadAsLinkWithFormFont.");
					multiFileUploadAsLinkWithFormFontComp.AssertFileControlStyle("text-decoration", "none", "Fail: Invalid Text-Decoration is applied on silverMultiFileUploadAsLinkWithFormFont.");
					multiFileUploadAsLinkWithFormFontComp.AssertFileControlStyle("font-style", "normal", "Fail: Invalid Font-Style is applied on silverMultiFileUploadAsLinkWithFormFont.");

					// The CSS-class link variant sets font family, red text and yellow borders on
					// all four sides; font size and weight are not checked for it.
					FrameworkUnitTestAssertion.Assert(multiFileUploadAsLinkWithCssClassComp.HasFontFamily("chiller"), "Fail: Invalid Font-Family is applied on silverMultiFileUploadAsLinkWithCssClass.");
					multiFileUploadAsLinkWithCssClassComp.AssertFileControlStyle("color", "rgba(255, 0, 0, 1)", "Fail: Invalid Font-Color is applied on silverMultiFileUploadAsLinkWithCssClass.");
					multiFileUploadAsLinkWithCssClassComp.AssertFileControlStyle("border-bottom-color", "rgba(255, 255, 0, 1)",
						"Fail: Invalid border-bottom-color is applied on silverMultiFileUploadAsLinkWithCssClass.");
					multiFileUploadAsLinkWithCssClassComp.AssertFileControlStyle("border-top-color", "rgba(255, 255, 0, 1)", "Fail: Invalid border-top-color is applied on silverMultiFileUploadAsLinkWithCssClass.");
					multiFileUploadAsLinkWithCssClassComp.AssertFileControlStyle("border-left-color", "rgba(255, 255, 0, 1)", "Fail: Invalid border-left-color is applied on silverMultiFileUploadAsLinkWithCssClass.");
					multiFileUploadAsLinkWithCssClassComp.AssertFileControlStyle("border-right-color", "rgba(255, 255, 0, 1)",
						"Fail: Invalid border-right-color is applied on silverMultiFileUploadAsLinkWithCssClass.");

					// AssertUploadedFilesStyle checks the listed files, not the control. Here left
					// border is green and the other three sides red, a pattern repeated for every
					// CSS-class variant.
					multiFileUploadAsLinkWithCssClassComp.AssertUploadedFilesStyle("border-bottom-color", "rgba(255, 0, 0, 1)",
						"Fail: Invalid border-bottom-color is applied on Uploaded File of silverMultiFileUploadAsLinkWithCssClass.");
					multiFileUploadAsLinkWithCssClassComp.AssertUploadedFilesStyle("border-top-color", "rgba(255, 0, 0, 1)",
						"Fail: Invalid border-top-color is applied on Uploaded File of silverMultiFileUploadAsLinkWithCssClass.");
					multiFileUploadAsLinkWithCssClassComp.AssertUploadedFilesStyle("border-left-color", "rgba(0, 128, 0, 1)",
						"Fail: Invalid border-left-color is applied on  Uploaded File of silverMultiFileUploadAsLinkWithCssClass.");
					multiFileUploadAsLinkWithCssClassComp.AssertUploadedFilesStyle("border-right-color", "rgba(255, 0, 0, 1)",
						"Fail: Invalid border-right-color is applied on Uploaded File of silverMultiFileUploadAsLinkWithCssClass.");


					// The form-font button variant expects the same values as the form-font link
					// variant.
					FrameworkUnitTestAssertion.Assert(multiFileUploadAsButtonWithFormFontComp.HasFontFamily("Times New Roman"),
						"Fail: Invalid Font-Family is applied on silverMultiFileUploadAsButtonWithFormFont.");
					multiFileUploadAsButtonWithFormFontComp.AssertFileControlStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on silverMultiFileUploadAsButtonWithFormFont.");
					multiFileUploadAsButtonWithFormFontComp.AssertFileControlStyle("color", "rgba(0, 0, 0, 1)", "Fail: Invalid Font-Color is applied on silverMultiFileUploadAsButtonWithFormFont.");
					multiFileUploadAsButtonWithFormFontComp.AssertFileControlStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on silverMultiFileUploadAsButtonWithFormFont.");
					multiFileUploadAsButtonWithFormFontComp.AssertFileControlStyle("text-decoration", "none",
						"Fail: Invalid Text-Decoration is applied on silverMultiFileUploadAsButtonWithFormFont.");
					multiFileUploadAsButtonWithFormFontComp.AssertFileControlStyle("font-style", "normal", "Fail: Invalid Font-Style is applied on silverMultiFileUploadAsButtonWithFormFont.");

					// The custom-style button variant uses its own font, size 18px and a light
					// blue color, unlike the link custom style.
					FrameworkUnitTestAssertion.Assert(multiFileUploadAsButtonWithCustomStyleComponent.HasFontFamily("Courier New"),
						"Fail: Invalid Font-Family is applied on silverMultiFileUploadAsButtonWithCustomStyle.");
					multiFileUploadAsButtonWithCustomStyleComponent.AssertFileControlStyle("font-size", "18px",
						"Fail: Invalid Font-Size is applied on silverMultiFileUploadAsButtonWithCustomStyle.");
					multiFileUploadAsButtonWithCustomStyleComponent.AssertFileControlStyle("color", "rgba(152, 186, 255, 1)",
						"Fail: Invalid Font-Color is applied on silverMultiFileUploadAsButtonWithCustomStyle.");
					multiFileUploadAsButtonWithCustomStyleComponent.AssertFileControlStyle("font-weight", "700",
						"Fail: Invalid Font-Weight is applied on silverMultiFileUploadAsButtonWithCustomStyle.");
					multiFileUploadAsButtonWithCustomStyleComponent.AssertFileControlStyle("text-decoration", "underline",
						"Fail: Invalid Text-Decoration is applied on silverMultiFileUploadAsButtonWithCustomStyle.");
					multiFileUploadAsButtonWithCustomStyleComponent.AssertFileControlStyle("font-style", "italic",
						"Fail: Invalid Font-Style is applied on silverMultiFileUploadAsButtonWithCustomStyle.");

					// The CSS-class button variant keeps the form font but adds a yellow
					// background; uploaded-file borders follow the same red and green pattern as
					// the link variant.
					FrameworkUnitTestAssertion.Assert(multiFileUploadAsButtonWithCssClassComp.HasFontFamily("Times New Roman"),
						"Fail: Invalid Font-Family is applied on silverMultiFileUploadAsButtonWithCssClass.");
					multiFileUploadAsButtonWithCssClassComp.AssertFileControlStyle("font-size", "15px",
						"Fail: Invalid Font-Size is applied on silverMultiFileUploadAsButtonWithCssClass.");
					multiFileUploadAsButtonWithCssClassComp.AssertFileControlStyle("color", "rgba(0, 0, 0, 1)",
						"Fail: Invalid Font-Color is applied on silverMultiFileUploadAsButtonWithCssClass.");
					multiFileUploadAsButtonWithCssClassComp.AssertFileControlStyle("background-color", "rgba(255, 255, 0, 1)",
						"Fail: Invalid Background-Color is applied on silverMultiFileUploadAsButtonWithCssClass.");
					multiFileUploadAsButtonWithCssClassComp.AssertFileControlStyle("font-weight", "700",
						"Fail: Invalid Font-Weight is applied on silverMultiFileUploadAsButtonWithCssClass.");
					multiFileUploadAsButtonWithCssClassComp.AssertFileControlStyle("text-decoration", "none",
						"Fail: Invalid Text-Decoration is applied on silverMultiFileUploadAsButtonWithCssClass.");
					multiFileUploadAsButtonWithCssClassComp.AssertFileControlStyle("font-style", "normal",
						"Fail: Invalid Font-Style is applied on silverMultiFileUploadAsButtonWithCssClass.");

					multiFileUploadAsButtonWithCssClassComp.AssertUploadedFilesStyle("border-bottom-color", "rgba(255, 0, 0, 1)",
						"Fail: Invalid border-bottom-color is applied on Uploaded File of silverMultiFileUploadAsButtonWithCssClass.");
					multiFileUploadAsButtonWithCssClassComp.AssertUploadedFilesStyle("border-top-color", "rgba(255, 0, 0, 1)",
						"Fail: Invalid border-top-color is applied on Uploaded File of silverMultiFileUploadAsButtonWithCssClass.");
					multiFileUploadAsButtonWithCssClassComp.AssertUploadedFilesStyle("border-left-color", "rgba(0, 128, 0, 1)",
						"Fail: Invalid border-left-color is applied on  Uploaded File of silverMultiFileUploadAsButtonWithCssClass.");
					multiFileUploadAsButtonWithCssClassComp.AssertUploadedFilesStyle("border-right-color", "rgba(255, 0, 0, 1)",
						"Fail: Invalid border-right-color is applied on Uploaded File of silverMultiFileUploadAsButtonWithCssClass.");

					// The clip variant is checked for a purple background and green borders on the
					// control, then the same uploaded-file border pattern.
					multiFileUploadAsClipComponent.AssertFileControlStyle("background-color", "rgba(128, 0, 128, 1)",
						"Fail: Invalid Background-Color is applied on silverMultiFileUploadAsClipWithCssClass.");
					multiFileUploadAsClipComponent.AssertFileControlStyle("border-bottom-color", "rgba(0, 128, 0, 1)",
						"Fail: Invalid border-bottom-color is applied on silverMultiFileUploadAsClipWithCssClass.");
					multiFileUploadAsClipComponent.AssertFileControlStyle("border-top-color", "rgba(0, 128, 0, 1)",
						"Fail: Invalid border-top-color is applied on silverMultiFileUploadAsClipWithCssClass.");
					multiFileUploadAsClipComponent.AssertFileControlStyle("border-left-color", "rgba(0, 128, 0, 1)",
						"Fail: Invalid border-left-color is applied on silverMultiFileUploadAsClipWithCssClass.");
					multiFileUploadAsClipComponent.AssertFileControlStyle("border-right-color", "rgba(0, 128, 0, 1)",
						"Fail: Invalid border-right-color is applied on silverMultiFileUploadAsClipWithCssClass.");

					multiFileUploadAsClipComponent.AssertUploadedFilesStyle("border-bottom-color", "rgba(255, 0, 0, 1)",
						"Fail: Invalid border-bottom-color is applied on Uploaded File of silverMultiFileUploadAsClipWithCssClass.");
					multiFileUploadAsClipComponent.AssertUploadedFilesStyle("border-top-color", "rgba(255, 0, 0, 1)",
						"Fail: Invalid border-top-color is applied on Uploaded File of silverMultiFileUploadAsClipWithCssClass.");
					multiFileUploadAsClipComponent.AssertUploadedFilesStyle("border-left-color", "rgba(0, 128, 0, 1)",
						"Fail: Invalid border-left-color is applied on  Uploaded File of silverMultiFileUploadAsClipWithCssClass.");
					multiFileUploadAsClipComponent.AssertUploadedFilesStyle("border-right-color", "rgba(255, 0, 0, 1)",
						"Fail: Invalid border-right-color is applied on Uploaded File of silverMultiFileUploadAsClipWithCssClass.");

					// The dialog styling is checked through a separate control set to link type
					// before its upload dialog is opened.
					var layoutMultiFileUploadOnLink = multiFileUploadAsLinkWithCustomStyleComponent.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("40c15186-967c-450d-8430-384fb9d75c64");
					layoutMultiFileUploadOnLink.SetButtonType(PageModels.Controls.File_Handling.ButtonType.Link);
					// ClickUpload opens the upload dialog and returns its page model; the text
					// passed is the untranslated 'File Upload(s)', the same string TranslationTest
					// passes for its untranslated control.
					var multiFileUploadDialog = layoutMultiFileUploadOnLink.ClickUpload("File Upload(s)");

					// The dialog checks are split by area: header, body, choose-file text and
					// footer, each with its own assert method.
					multiFileUploadDialog.AssertHeaderStyle("background-color", "rgba(122, 237, 199, 1)", "Fail: Invalid background-Color is applied on file upload dialog header.");
					// The dialog border colors here are written with an alpha of 255 rather than
					// 1, and the comparison uses that text exactly as written.
					multiFileUploadDialog.AssertHeaderStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Invalid border-color is applied on file upload dialog header.");
					multiFileUploadDialog.AssertHeaderStyle("border-style", "solid", "Fail: Invalid border-style is applied on file upload dialog header.");
					multiFileUploadDialog.AssertHeaderStyle("border-width", "2px", "Fail: Invalid border-width is applied on file upload dialog header.");

					// The body has a purple background and a green 2px solid border.
					multiFileUploadDialog.AssertBodyStyle("background-color", "rgba(128, 0, 128, 1)", "Fail: Invalid background-Color is applied on file upload dialog body.");
					multiFileUploadDialog.AssertBodyStyle("border-color", "rgba(0, 128, 0, 255)", "Fail: Invalid border-color is applied on file upload dialog body.");
					multiFileUploadDialog.AssertBodyStyle("border-style", "solid", "Fail: Invalid border-style is applied on file upload dialog body.");
					multiFileUploadDialog.AssertBodyStyle("border-width", "2px", "Fail: Invalid border-width is applied on file upload dialog body.");

					// The choose-file text has its own style check, separate from the body's. The
					// body's border-radius check comes right after it.
					multiFileUploadDialog.AssertChooseFileTextStyle("font-style", "italic", "Fail: Invalid font-style is applied on file upload dialog body's choose file text.");
					multiFileUploadDialog.AssertBodyStyle("border-radius", "6px", "Fail: Invalid border-radius is applied on file upload dialog body.");

					// The footer has a yellow background, a 4px border and a 4px radius, unlike
					// the 2px borders of header and body.
					multiFileUploadDialog.AssertFooterStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Invalid background-Color is applied on file upload dialog footer.");
					multiFileUploadDialog.AssertFooterStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Invalid border-color is applied on file upload dialog footer.");
					multiFileUploadDialog.AssertFooterStyle("border-style", "solid", "Fail: Invalid border-style is applied on file upload dialog footer.");
					multiFileUploadDialog.AssertFooterStyle("border-width", "4px", "Fail: Invalid border-width is applied on file upload dialog footer.");
					multiFileUploadDialog.AssertFooterStyle("border-radius", "4px", "Fail: Invalid border-radius is applied on file upload dialog footer.");
				});
		}

		// Checks that removing a file from each upload variant fires its value-changed event: the
		// link enables a text box, the button runs a data flow, and the clip runs validation.
		[Test]
		public void EventTriggerTest()
		{
            WebTestRunner.RunTest(
				driver =>
				{
					// The upload controls in this flow must start holding files named First.png
					// and Second.png, because every step below removes one of them.
					var testPage = new RunFlowPage(driver, "e7f83a87-7424-11ea-ab42-0c9d9266b5e4");

					var silverMultiFileUploadAsLink = testPage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("53045c23-1c5c-41ee-a9ce-f86eb9e388d9");

					var silverMultiFileUploadAsButton = testPage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("90e8077f-4f50-4475-b3d2-d3119f61fdee");

					var silverMultiFileUploadAsClip = testPage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling.SilverMultiFileUpload>("53c80b66-09c8-47f6-9963-46b03afd3cf2");

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsLink.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsLink' is not loaded on the form.");

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsButton.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsButton' is not loaded on the form.");

					FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsClip.IsLoaded, "Fail: SilverMultiFileUpload as 'silverMultiFileUploadAsClip' is not loaded on the form.");

					// This text box is the data flow's source; its value is set before any removal
					// so the flow has something to copy.
					var dataflowInputTextBox = testPage.GetComponentByID<SilverTextBox>("10f58446-72cd-4131-9da4-12691f911b03");
					FrameworkUnitTestAssertion.Assert(dataflowInputTextBox.IsLoaded, "Fail: SilverTextBox as 'dataflowInputTextBox' is not loaded on the form.");

					var fileNameTestingTextBox = testPage.GetComponentByID<SilverTextBox>("465223d6-582e-4781-9eab-13761ed956e3");
					var initiallyDisableTextbox = testPage.GetComponentByID<SilverTextBox>("c8397a30-a738-4ecb-a9a2-fb1ad534a486");
					var visibilityControlCheckBox = testPage.GetComponentByID<SilverCheckBox>("15027d44-e04b-43b0-a2fc-3db0a1f6adf8");

					// The target text box must start disabled, so that enabling it can be traced
					// to the link control's event.
					FrameworkUnitTestAssertion.Assert(initiallyDisableTextbox.IsDisabledWithWait(), "Fail: Textbox is not disabled on form load, when passed value as false to its initially enable property.");
					FrameworkUnitTestAssertion.Assert(dataflowInputTextBox.IsLoaded, "Fail: Textbox is loaded on form");
					// 'sampleinput' is typed first. The data flow started later by the button
					// control copies it into fileNameTestingTextBox.
					dataflowInputTextBox.Text = "sampleinput";
					// Removing a file changes the link control's value, and that value change is
					// what enables initiallyDisableTextbox.
					silverMultiFileUploadAsLink.RemoveFile("Second.png");
					FrameworkUnitTestAssertion.Assert(initiallyDisableTextbox.IsEnabledWithWait(), "Fail: Textbox does not gets enable via visibility rule triggers on value changed of silverMultiFileUploadAsLink.");

					// Empty is asserted before the button removal. This shows the copy happens
					// only when the button control's event fires.
					fileNameTestingTextBox.AssertUntilTextMatch(string.Empty, "Fail: Value of textbox which gets value via data flow is not matching, before triggering data flow");
					// This removal is the value change that runs the data flow. The next assertion
					// expects the typed 'sampleinput' to arrive.
					silverMultiFileUploadAsButton.RemoveFile("Second.png");
					fileNameTestingTextBox.AssertUntilTextMatch("sampleinput", "Fail: Value of textbox which gets value via data flow on value changed of silverMultiFileUploadAsLink is not matching");

					// The disabled-then-enabled box is still empty here. The validation run next
					// therefore sees a value other than the expected one.
					initiallyDisableTextbox.AssertUntilTextMatch(string.Empty, "Fail: Value of textbox which is initially disabled is not matching.");

					// The clip control's value change runs a validation rule that requires the
					// text box value to match; with the box empty the rule must fail.
					silverMultiFileUploadAsClip.RemoveFile("Second.png");
					FrameworkUnitTestAssertion.Assert(initiallyDisableTextbox.HasValidationWithMessage("Validation Rule Broken: Text Box Should Equals Decisions."), "Fail: Expected validation is not displayed on initiallyDisableTextbox after triggering validation rule of value changed of silverMultiFileUploadAsClip.");

					// Typing 'decisions' satisfies the rule. Removing First.png is then needed to
					// change the clip control's value again and rerun it.
					initiallyDisableTextbox.Text = "decisions";
					silverMultiFileUploadAsClip.RemoveFile("First.png");
					// WaitUntilAllValidationsGone returns a bool, so a message still showing after
					// the rerun fails this assertion.
					FrameworkUnitTestAssertion.Assert(initiallyDisableTextbox.WaitUntilAllValidationsGone(), "Fail: Validation is still displayed on initiallyDisableTextbox after triggering validation rule of value changed of silverMultiFileUploadAsClip when the textbox has the correct value.");

					// The check box is ticked before the last removal. The link control's final
					// value change happens with this box already set.
					visibilityControlCheckBox.Value = true;
					// The last file left on the link control is removed, giving the link control a
					// second value change.
					silverMultiFileUploadAsLink.RemoveFile("First.png");
					var flowCompleteDialog = new PageModels.Dialogs.FlowCompleteDialog(testPage);
				});
		}

	// Checks translated and untranslated labels and upload dialog text on one form opened under a
	// translation account.
	[Test]
	public void TranslationTest()
	{
		WebTestRunner.RunTest(
			 driver =>
			 {
				 // This overload takes an account name and password in addition to the flow ID;
				 // the flow ID is the same one DisplayAttributesTest opens.
				 RunFlowPage multiFileUploadControl = new RunFlowPage(driver, "5298fd13-3289-11e8-9bdf-902b34b816c8", "TRANSLATION ACCOUNT", "<translation-account-password>");
				 // The _T control has translation applied and the _NT control does not; they are
				 // the only components used here.
				 PageModels.Controls.File_Handling.SilverMultiFileUpload multiFileUploadControl_T = multiFileUploadControl.GetComponentByID<PageModels.Controls.File_Handling.SilverMultiFileUpload>("b6ca02fe-81f3-44ef-a8be-1b56ff0aed4c");
				 PageModels.Controls.File_Handling.SilverMultiFileUpload multiFileUploadControl_NT = multiFileUploadControl.GetComponentByID<PageModels.Controls.File_Handling.SilverMultiFileUpload>("eaf061c8-8769-4906-9add-ff0205d2987e");
				 FrameworkUnitTestAssertion.Assert(multiFileUploadControl_T.IsLoaded, "Fail: SilverMultiFileUpload as 'multiFileUpload_T' is not loaded on the form.");
				 FrameworkUnitTestAssertion.Assert(multiFileUploadControl_NT.IsLoaded, "Fail: SilverMultiFileUpload as 'multiFileUpload_NT' is not loaded on the form.");
				 // The translated control's label must differ from the default, while the
				 // untranslated one must still read 'Button'.
				 FrameworkUnitTestAssertion.Assert((multiFileUploadControl_T.LabelText) == ("knopka"), "Fail: Control 'SilverMultiFileUpload' is expected to have translated text, Expected: knopka, Actual: " + multiFileUploadControl_T.LabelText);
				 FrameworkUnitTestAssertion.Assert((multiFileUploadControl_NT.LabelText) == ("Button"), "Fail: Control 'SilverMultiFileUpload' is not expected to have translated text, Expected: Button, Actual: " + multiFileUploadControl_NT.LabelText);
				 // The text passed to ClickUpload differs with translation: the translated control
				 // gets a translated string here, while the untranslated one gets 'File
				 // Upload(s)'.
				 PageModels.Controls.File_Handling.FileUploadDialog technicalFileDialog = multiFileUploadControl_T.ClickUpload("Zagruzka faylov");
				 // The four strings are the expected texts of the dialog's translatable areas, in
				 // the order ok, cancel, drag-area text and choose-file text, as the untranslated
				 // call below shows.
				 technicalFileDialog.AssertTextOnTranslatableAreas("khorosho", "otmena", "Peretashchite fayl (y) syuda", "VYBERITE FAYL (Y)", "Multi-File Upload area dialog have wrong translation");
				 // The first dialog is closed before the second control's upload is clicked; the
				 // variable is then reused for the second dialog.
				 technicalFileDialog.Close();
				 technicalFileDialog = multiFileUploadControl_NT.ClickUpload("File Upload(s)");
				 // The untranslated dialog must show the default texts in the same four-area
				 // order.
				 technicalFileDialog.AssertTextOnTranslatableAreas("ok", "cancel", "Drag file(s) here", "CHOOSE FILE(S)", "Multi-File Upload area dialog have wrong translation");
				 // Closing the second dialog leaves no dialog open when the run ends.
				 technicalFileDialog.Close();
			 });
	}
    }
}
