/*
 * Automated browser tests for a "previous" image button control on forms run by a flow, driven
 * through Selenium page models. Each test passes a lambda to WebTestRunner.RunTest, which supplies
 * the driver. The lambda opens a RunFlowPage for a flow identifier, looks up controls by component
 * ID, and asserts on loading, visibility, images, styles, key triggers, validations and
 * navigation. One page object is kept across form submits. Controls on the next form are looked up
 * only after Click and WaitForFormSubmit have run, and that order has to stay that way.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
	/// <summary>
	/// Tags the fixture with a category and a subcategory string, alongside the NUnit fixture
	/// attribute.
	/// </summary>
	[FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
	[TestFixture]
	public class SilverImagePreviousButtonTest : BaseUnitTest
	{
		/// <summary>
		/// Checks the button on the first form: load, visibility, alt text, image and help text. It
		/// then goes forward to the second form and back again, checks CSS styling on another
		/// button, and ends with the error shown when no previous form exists.
		/// </summary>
		[Test]
		public void BasicTest()
		{
			// Every step runs inside this lambda, using the driver that RunTest hands in.
			WebTestRunner.RunTest(driver =>
			{
				// The same flow identifier is opened in KeyTriggersTest and ValidationRuleTest, so
				// all three tests use the same forms and component IDs.
				RunFlowPage page = new RunFlowPage(driver, "0a8374d6-adcc-11e7-9bfa-902b34cef3f9");
				// This button ID is looked up again after the round trip through the second form,
				// and also in the other tests on this flow.
				SilverImagePreviousButton previousImageButton = page.GetComponentByID<SilverImagePreviousButton>("3c1b77c3-b987-40d6-8dc6-c24bf318879a");
				FrameworkUnitTestAssertion.Assert(previousImageButton.IsLoaded,
					$"Fail: {nameof(SilverImagePreviousButton)} is not loaded on the form.");
				// The submit button is what moves the flow from the first form to the second one
				// later in this test.
				SilverButton submitButton = page.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
				FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded,
					$"Fail: {nameof(SilverButton)} as Submit is not loaded on the form.");

				// Only IsLoaded has been checked so far; this line separately requires the button
				// to be visible.
				FrameworkUnitTestAssertion.Assert(previousImageButton.IsVisibleWithWait(),
					"'Previous image button on first form' is not visible on basic test form1.");
				// The expected alt text is passed straight to the page model's semantic assertion,
				// so that assertion decides on failure.
				previousImageButton.AssertControlAsSemantic("Custom Alt Text");
				// The second argument to HasImage is true for the relative handler and content
				// paths in this fixture and false for the data URI and absolute URL in
				// ImageSourceAndTabbingTest.
				FrameworkUnitTestAssertion.Assert(previousImageButton.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.icons.48x48%7Carrow2_left.png&width=48&height=48", true),
					$"Left arrow image not loaded on image button on basic test form 1.");
				// The expected text comes from the shared WebTestConstants.HelpMessage, so editing
				// that constant changes what this test expects.
				FrameworkUnitTestAssertion.Assert(previousImageButton.HelpMessage == WebTestConstants.HelpMessage,
					$"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{previousImageButton.HelpMessage}'");

				// Clicking submit starts navigation, and nothing on the second form is looked up
				// until WaitForFormSubmit returns.
				submitButton.Click();
				page.WaitForFormSubmit();
				// The second form's previous button has its own component ID, different from the
				// button on the first form.
				SilverImagePreviousButton previousImageButtonOnSecondForm = page.GetComponentByID<SilverImagePreviousButton>("b8cb405d-c458-4b95-8bed-ee33de0f587b");
				FrameworkUnitTestAssertion.Assert(previousImageButtonOnSecondForm.IsVisibleWithWait(),
					"'Previous image button on second form' is not visible on basic test form2.");
				// The second form's button is expected to show a different library image from the
				// first form's left arrow.
				FrameworkUnitTestAssertion.Assert(previousImageButtonOnSecondForm.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.reporting_%7CAccount.png&width=48&height=48", true),
					$"Account image not loaded  on image button on basic test form 2.");
				// Clicking the previous button here is what brings the flow back to the first
				// form. The wait must finish before the first form's button is looked up again.
				previousImageButtonOnSecondForm.Click();
				page.WaitForFormSubmit();

				//After submit, comping back from second form, asserting image of image button on first form.
				previousImageButton = page.GetComponentByID<SilverImagePreviousButton>("3c1b77c3-b987-40d6-8dc6-c24bf318879a");
				// This checks the button object that was just looked up again after returning, not
				// the one found before leaving the first form.
				FrameworkUnitTestAssertion.Assert(previousImageButton.IsLoaded,
					$"Fail: {nameof(SilverImagePreviousButton)} is not loaded on the form.");
				// Same path and flag as the earlier check, so the image has to be unchanged after
				// going to the second form and back.
				FrameworkUnitTestAssertion.Assert(previousImageButton.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.icons.48x48%7Carrow2_left.png&width=48&height=48", true),
					$"Left arrow image not loaded on image button on basic test form 1 after coming back from basic test form2.");

				//Asserting image Previous button with CSS applied to it.
				SilverImagePreviousButton cssApplyImagePreviousButton = page.GetComponentByID<SilverImagePreviousButton>("d607e73a-a8e4-407d-bad7-79050a012e68");
				// This is a separate button on the first form, used only for the CSS checks.
				FrameworkUnitTestAssertion.Assert(cssApplyImagePreviousButton.IsLoaded, $"Image Previous Button with CSS applied on it is not loaded");
				// AssertButtonStyle takes a CSS property name, the expected value as a string, and
				// the message used if they differ.
				cssApplyImagePreviousButton.AssertButtonStyle("border-top-width", "1px", $"Custom style 'Top border width' using CSS on Image Previous Button does not match");
				cssApplyImagePreviousButton.AssertButtonStyle("border-top-style", "solid", $"Custom style 'solid' using CSS on Image Previous Button does not match");
				// The colour is compared as the exact string "rgba(42, 164, 235, 1)", so a value
				// written in any other form would fail even if it looks the same.
				cssApplyImagePreviousButton.AssertButtonStyle("border-top-color", "rgba(42, 164, 235, 1)", $"Custom style 'Top border color' using CSS on Image Previous Button does not match");

				//Asserting behavior of previous image button when no prevous form is available as subflow is run as repeatable action.
				previousImageButton.Click();
				// The dialog is found through the page using its title, "Flow Run Error", and its
				// message is then read.
				ErrorDialog errorDialog = new ErrorDialog(page, "Flow Run Error");
				string actualErrorMessage = errorDialog.GetErrorMessage();
				string expectedErrorMessage = "There is no previous form step";
				// The message is compared with ==, so any change in wording, case or spacing makes
				// this fail.
				FrameworkUnitTestAssertion.Assert(actualErrorMessage == expectedErrorMessage, $"Fail: Not getting expected error message when clicking on previous image when no previous form available, expected message as '{expectedErrorMessage}' but getting {actualErrorMessage}");
			});
		}

		/// <summary>
		/// Sends the r, d, f and t key triggers to the button in a fixed order, because each step
		/// depends on the state the one before it left. The r key raises a fatal validation. The d
		/// key, after valid input, clears it and makes the two textboxes match. The f key moves
		/// focus to submit, and the t key reaches the second form.
		/// </summary>
		[Test]
		public void KeyTriggersTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage page = new RunFlowPage(driver, "0a8374d6-adcc-11e7-9bfa-902b34cef3f9");
				// The input and output textboxes are the same components used in
				// ValidationRuleTest.
				SilverTextBox inputTextBox = page.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
				SilverTextBox outputTextBox = page.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");

				FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded,
					$"Fail: {nameof(SilverTextBox)} as inputTextBox is not loaded on the form.");
				FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded,
					$"Fail: {nameof(SilverTextBox)} as outputTextBox is not loaded on the form.");

				// This is the same first-form button ID used in BasicTest.
				SilverImagePreviousButton previousImageButton = page.GetComponentByID<SilverImagePreviousButton>("3c1b77c3-b987-40d6-8dc6-c24bf318879a");
				FrameworkUnitTestAssertion.Assert(previousImageButton.IsLoaded,
					$"Fail: {nameof(SilverImagePreviousButton)} is not loaded on the form.");
				// The submit button is not clicked in this test; it is only checked for focus
				// after the f trigger.
				SilverButton submitButton = page.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");

				//Pressing 'R' key trigger
				previousImageButton.SetFocus();
				// SetFocus on the line before makes sure the key goes to the button.
				previousImageButton.SendKey("r");
				// Passes only if at least one fatal validation exists; the exact count is not
				// checked.
				FrameworkUnitTestAssertion.Assert(previousImageButton.GetAllFatalValidations().Length > 0,
					"Previous image button does not have validation after triggering R key.");

				//Pressing 'D' key trigger
				inputTextBox.Text = "torsanix";
				// Focus is set on the button again after the textbox was written, so the d key is
				// sent while the button has focus.
				previousImageButton.SetFocus();
				previousImageButton.SendKey("d");
				// "torsanix" is also the value ValidationRuleTest types into the input box to
				// clear its message, and here no fatal validations may remain.
				FrameworkUnitTestAssertion.Assert(previousImageButton.GetAllFatalValidations().Length == 0,
					"previous image button still have validation after triggering d key.");
				// Equal text in both boxes shows that the d trigger copied the input into the
				// output.
				FrameworkUnitTestAssertion.Assert(inputTextBox.Text == outputTextBox.Text,
					$"Textbox's value does not matched after trying d key on previous image button. Textbox1: {inputTextBox.Text} and Textbox2: {outputTextBox.Text}");

				//Pressing 'F' key trigger
				previousImageButton.SendKey("f");
				// The f key is sent without setting focus again, so this step relies on the button
				// still having focus after d.
				FrameworkUnitTestAssertion.Assert(submitButton.IsActiveWithWait(),
					"Submit Button is not focused after triggering f key on previous image button.");

				//Pressing 'T' key trigger
				previousImageButton.SetFocus();
				// Focus is brought back to the button because the f trigger moved it to the submit
				// button.
				previousImageButton.SendKey("t");
				// The t trigger has to cause a form submit; otherwise the lookup on the second
				// form below would not find its button.
				page.WaitForFormSubmit();
				SilverImagePreviousButton previousImageButtonOnSecondForm = page.GetComponentByID<SilverImagePreviousButton>("b8cb405d-c458-4b95-8bed-ee33de0f587b");
				FrameworkUnitTestAssertion.Assert(previousImageButtonOnSecondForm.IsLoaded,
					$"Fail: {nameof(SilverImagePreviousButton)} is not loaded on the second form.");
				// Uses the same image path as BasicTest's second-form check, which confirms the t
				// key reached the second form.
				FrameworkUnitTestAssertion.Assert(previousImageButtonOnSecondForm.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.reporting_%7CAccount.png&width=48&height=48", true),
					$"Account image not loaded  on image button on basic test form 2.");
			});
		}

		/// <summary>
		/// Uses a second flow. Two buttons start hidden and disabled, must become visible and
		/// enabled when the textboxes hold accepted values, and must go back to hidden and disabled
		/// for other values. A button on the next form must start visible and enabled.
		/// </summary>
		[Test]
		public void VisibilityRuleTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				// This flow identifier differs from the one used by BasicTest, KeyTriggersTest and
				// ValidationRuleTest, so its component IDs are separate.
				RunFlowPage page = new RunFlowPage(driver, "0a8374ec-adcc-11e7-9bfa-902b34cef3f9");

				// The variable names here are spelled "initally"; the messages below call these
				// buttons 'Previous Image Button1' and 'Previous Image Button2'.
				SilverImagePreviousButton initallyFalseButton = page.GetComponentByID<SilverImagePreviousButton>("aae221b6-c2e9-4792-a67d-5022dd080bf4");
				SilverImagePreviousButton conditionalInitButton = page.GetComponentByID<SilverImagePreviousButton>("0058df9e-d490-4394-a13d-25a1082d1691");
				SilverButton submitButton = page.GetComponentByID<SilverButton>("9eb3aa4d-a2bc-4cd5-970c-7b8464989b8c");
				SilverTextBox textBox1 = page.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
				SilverTextBox textBox2 = page.GetComponentByID<SilverTextBox>("07d00f92-d3b8-47e9-b9bf-6cbfa72c4a3b");

				// Both hidden and disabled must hold before either textbox is written.
				FrameworkUnitTestAssertion.Assert(initallyFalseButton.IsHiddenWithWait(), "'Previous Image Button1' is visible when InitiallyVisible is set to false.");
				FrameworkUnitTestAssertion.Assert(initallyFalseButton.IsDisabledWithWait(), "Previous Image Button1' is enabled when InitiallyEnabled is set to false.");

				// The second button starts in the same hidden and disabled state as the first.
				FrameworkUnitTestAssertion.Assert(conditionalInitButton.IsHiddenWithWait(), "'Previous Image Button2' is visible when InitiallyVisible is set to false.");
				FrameworkUnitTestAssertion.Assert(conditionalInitButton.IsDisabledWithWait(), "'Previous Image Button2' is enabled when InitiallyEnabled is set to false.");

				// textBox1 is checked for loading just before it is written.
				FrameworkUnitTestAssertion.Assert(textBox1.IsLoaded, "Fail: textbox1 is not loaded on form");
				// Here "dalrovel" in Textbox1 and "torsanix" in Textbox2 are the values the rules
				// accept. Both buttons must then become visible and enabled.
				textBox1.Text = "dalrovel";
				// textBox2 is checked for loading only after textBox1 has been written.
				FrameworkUnitTestAssertion.Assert(textBox2.IsLoaded, "Fail: textbox2 is not loaded on form");
				textBox2.Text = "torsanix";
				// Both textboxes are set before either button is checked, so these checks do not
				// show which textbox controls which button.
				FrameworkUnitTestAssertion.Assert(initallyFalseButton.IsVisibleWithWait(), "'Previous Image Button1' is not visible after entering valid value inside 'Textbox1'.");
				FrameworkUnitTestAssertion.Assert(initallyFalseButton.IsEnabledWithWait(), "'Previous Image Button1' is not enabled after entering valid value inside 'Textbox1'.");

				FrameworkUnitTestAssertion.Assert(conditionalInitButton.IsVisibleWithWait(), "'Previous Image Button2' is not visible after entering valid value inside 'Textbox2'.");
				FrameworkUnitTestAssertion.Assert(conditionalInitButton.IsEnabledWithWait(), "'Previous Image Button2' is not enabled after entering valid value inside 'Textbox2'.");

				// "abc" and "xyz" are not the accepted values, so both buttons are expected to go
				// back to hidden and disabled.
				textBox1.Text = "abc";
				textBox2.Text = "xyz";

				// Going back to hidden and disabled is checked with the same wait-based calls used
				// for the first state.
				FrameworkUnitTestAssertion.Assert(initallyFalseButton.IsHiddenWithWait(), "'Previous Image Button1' is visible when invalid value entered inside textebox1.");
				FrameworkUnitTestAssertion.Assert(initallyFalseButton.IsDisabledWithWait(), "Previous Image Button1' is enabled when invalid value entered inside textebox1.");

				FrameworkUnitTestAssertion.Assert(conditionalInitButton.IsHiddenWithWait(), "'Previous Image Button2' is visible when invalid value entered inside textebox2.");
				FrameworkUnitTestAssertion.Assert(conditionalInitButton.IsDisabledWithWait(), "'Previous Image Button2' is enabled when invalid value entered inside textebox2.");

				//Checking button on second form also for initallyVisible and initallyEnabled true
				submitButton.Click();
				// The second form's button is looked up only after the submit has finished.
				page.WaitForFormSubmit();

				// The messages say this button's initial state comes from flow data mapped on the
				// first form.
				SilverImagePreviousButton initallyTrueButton = page.GetComponentByID<SilverImagePreviousButton>("290fada6-26cf-40eb-a19f-7f77a581655e");

				// Only visible and enabled are checked here; no image or click is tested on this
				// button.
				FrameworkUnitTestAssertion.Assert(initallyTrueButton.IsVisibleWithWait(), "'Previous image button On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
				FrameworkUnitTestAssertion.Assert(initallyTrueButton.IsEnabledWithWait(), "'Previous image button On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");
			});
		}

		/// <summary>
		/// Checks the validation messages the button collects from the two textboxes, first on the
		/// first form and then on the second. On the second form each textbox's validation queue
		/// has a severity, fatal or warning, and invalid input adds one message of that severity to
		/// a button. Valid input removes it.
		/// </summary>
		[Test]
		public void ValidationRuleTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				//Entering valid text inside output textbox after entering invalid text inside input textbox.
				RunFlowPage page = new RunFlowPage(driver, "0a8374d6-adcc-11e7-9bfa-902b34cef3f9");
				SilverTextBox inputTextBox = page.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
				SilverTextBox outputTextBox = page.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");

				FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded,
					$"Fail: {nameof(SilverTextBox)} as inputTextBox is not loaded on the form.");
				FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded,
					$"Fail: {nameof(SilverTextBox)} as outputTextBox is not loaded on the form.");

				// This event button is clicked before the first read of issues, so the expected
				// count of two applies to the state after that click.
				SilverEventButton checkEmptyValidationQueueButton = page.GetComponentByID<SilverEventButton>("2902486f-2ae5-456d-8ef5-7366f42f6385");
				FrameworkUnitTestAssertion.Assert(checkEmptyValidationQueueButton.IsLoaded,
					$"Fail: {nameof(SilverEventButton)} is not loaded on the form.");
				SilverImagePreviousButton previousImageButton = page.GetComponentByID<SilverImagePreviousButton>("3c1b77c3-b987-40d6-8dc6-c24bf318879a");
				FrameworkUnitTestAssertion.Assert(previousImageButton.IsLoaded,
					$"Fail: {nameof(SilverImagePreviousButton)} is not loaded on the form.");
				SilverButton submitButton = page.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
				FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded,
					$"Fail: {nameof(SilverButton)} is not loaded on the form.");

				checkEmptyValidationQueueButton.Click();

				//Checking warning and fatal both validations are working on image button.
				string[] actualValidations = previousImageButton.GetAllIssues();
				// Exactly two are expected at first, one for each textbox.
				FrameworkUnitTestAssertion.Assert(actualValidations.Length == 2,
					$"Validation tooltip on previous image button before entering any value in textbox's: Expected - 2, Getting - {actualValidations.Length}");
				FrameworkUnitTestAssertion.Assert(actualValidations.Contains("Please enter valid text in output text box."),
					$"Fatal validation tooltip is not present on previous image button.");
				FrameworkUnitTestAssertion.Assert(actualValidations.Contains("Please enter valid text in input text box."),
					$"Warning validation tooltip is not present on previous image button.");

				//Asserting validation after entering invalid and valid text inside input textbox.
				inputTextBox.Text = "torsanix";
				// With valid input and invalid output, only the output box's message should
				// remain, making the count 1.
				outputTextBox.Text = "abc";
				actualValidations = previousImageButton.GetAllIssues();
				FrameworkUnitTestAssertion.Assert(actualValidations.Length == 1, 
					$"Number of validation tooltip on previous image button after entering valid text in input textbox and invalid text in output textbox: Expected - 1, Getting - {actualValidations.Length}");
				FrameworkUnitTestAssertion.Assert(actualValidations.Contains("Please enter valid text in output text box."),
					$"Fatal validation tooltip is not present on previous image button after entering invalid text inside output textbox.");
				FrameworkUnitTestAssertion.Assert(!actualValidations.Contains("Please enter valid text in input text box."),
					$"Warning validation tooltip is still present on previous image button after entering valid text inside input textbox.");
				
				//Asserting validation after entering invalid and valid text inside output textbox.
				outputTextBox.Text = "torsanix";
				// The values are swapped, so only the input box's message should remain and the
				// count is still 1.
				inputTextBox.Text = "abc";
				actualValidations = previousImageButton.GetAllIssues();
				FrameworkUnitTestAssertion.Assert(actualValidations.Length == 1,
					$"Number of validation tooltips on previous image button after entering valid text in output textbox: Expected - 0, Getting - {actualValidations.Length}");
				FrameworkUnitTestAssertion.Assert(actualValidations.Contains("Please enter valid text in input text box."),
					$"Warning validation tooltip is not present on previous image button after entering invalid text inside input textbox.");
				FrameworkUnitTestAssertion.Assert(!actualValidations.Contains("Please enter valid text in output text box."),
					$"Fatal validation tooltip is still present on previous image button after entering valid text inside output textbox.");

				//Asserting Validation(from Validation queue) on image previous button, when different validation queue items are enable and disable and vice a versa time to time.
				submitButton.Click();
				// The second form's controls are looked up only after this wait.
				page.WaitForFormSubmit();
				// This ID is the same second-form button checked in BasicTest and KeyTriggersTest;
				// a second button is added for the warning case.
				SilverImagePreviousButton previousImageButton1 = page.GetComponentByID<SilverImagePreviousButton>("b8cb405d-c458-4b95-8bed-ee33de0f587b");
				SilverImagePreviousButton previousImageButton2 = page.GetComponentByID<SilverImagePreviousButton>("8ad4a633-36bf-4a3d-880b-a2e1c54849bc");
				FrameworkUnitTestAssertion.Assert(previousImageButton1.IsLoaded,
					$"Fail: {nameof(SilverImagePreviousButton)} as previousImageButton1 is not loaded on the form.");
				FrameworkUnitTestAssertion.Assert(previousImageButton2.IsLoaded,
					$"Fail: {nameof(SilverImagePreviousButton)} as previousImageButton2 is not loaded on the form.");

				SilverTextBox textbox1 = page.GetComponentByID<SilverTextBox>("f24a9a53-c424-40b2-bff1-9bdfc87331fc");
				SilverTextBox textbox2 = page.GetComponentByID<SilverTextBox>("0a46c0a3-5ba6-4f98-ad33-de458e54a71b");
				FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded,
					$"Fail: {nameof(SilverTextBox)} as textbox1 is not loaded on the form.");
				FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded,
					$"Fail: {nameof(SilverTextBox)} as textbox2 is not loaded on the form.");

				//As textbox1 validation queue is set to fatal as 'Validation Severity' property, entring invalid value inside it should throw fatal error.
				textbox1.Text = "abc";
				// Only button 1 is read for fatal validations, and exactly one is required after
				// the invalid text.
				var fatalValidations = previousImageButton1.GetAllFatalValidations();
				FrameworkUnitTestAssertion.Assert(fatalValidations.Length == 1,
					$"No fatal validation present on previous image button 1 after entring invalid value inside textbox 1.");

				//As textbox2 validation queue is set to warning as 'Validation Severity' property, entring invalid value inside it should throw warning error.
				textbox2.Text = "abc";
				// Only button 2 is read for warning validations, and again exactly one is
				// required.
				var warningValidations = previousImageButton2.GetAllWarningValidations();
				FrameworkUnitTestAssertion.Assert(warningValidations.Length == 1,
					$"No warning validation present on previous image button 2 after entring invalid value inside textbox 2.");

				//Entering valid value inside textbox removes the fatal and warning validation from buttons.
				textbox1.Text = "torsanix";
				// Each textbox accepts its own value: "torsanix" for textbox1 and "dalrovel" for
				// textbox2.
				textbox2.Text = "dalrovel";
				// Both arrays are read again after the valid values and must both be empty.
				fatalValidations = previousImageButton1.GetAllFatalValidations();
				FrameworkUnitTestAssertion.Assert(fatalValidations.Length == 0,
					$"Fatal validation present on previous image 1 after entring valid value inside textbox 1.");
				warningValidations = previousImageButton2.GetAllWarningValidations();
				FrameworkUnitTestAssertion.Assert(warningValidations.Length == 0,
					$"Warning validation present on previous image button 2 after entring valid value inside textbox 2.");
			});
		}

		/// <summary>
		/// Checks five image sources on a third flow: file, URL, library asset, bad URL and no
		/// input. It then tabs from file to URL to library and checks the focused library button's
		/// border styles.
		/// </summary>
		[Test]
		public void ImageSourceAndTabbingTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				//Assert image source type as from file, url and library asset.
				RunFlowPage page = new RunFlowPage(driver, "0a837506-adcc-11e7-9bfa-902b34cef3f9");
				// The first three buttons cover the three source types; the other two check the
				// fallback images.
				SilverImagePreviousButton imageFromFileButton = page.GetComponentByID<SilverImagePreviousButton>("6ddb7427-46cf-4be9-a11d-5b7ffac55b98");
				SilverImagePreviousButton imageFromURLButton = page.GetComponentByID<SilverImagePreviousButton>("0eda223b-03e0-4ee6-8d74-2ad618d54bb4");
				SilverImagePreviousButton imageFromLibraryButton = page.GetComponentByID<SilverImagePreviousButton>("ca531416-df07-4a27-98a4-819138153ece");
				SilverImagePreviousButton badInputURLImageButton = page.GetComponentByID<SilverImagePreviousButton>("3dc782b5-a300-487e-8ad4-b495c211ac03");
				SilverImagePreviousButton noInputImageButton = page.GetComponentByID<SilverImagePreviousButton>("fd2ad38e-bf62-4647-9432-f6ae6335b6c5");

				FrameworkUnitTestAssertion.Assert(imageFromFileButton.IsLoaded,
					$"Fail: {nameof(SilverImagePreviousButton)} as fromFileImageButton is not loaded on the form.");
				FrameworkUnitTestAssertion.Assert(imageFromURLButton.IsLoaded,
					$"Fail: {nameof(SilverImagePreviousButton)} as fromURLImageButton is not loaded on the form.");
				FrameworkUnitTestAssertion.Assert(imageFromLibraryButton.IsLoaded,
					$"Fail: {nameof(SilverImagePreviousButton)} as fromLibraryImageButton is not loaded on the form.");
				FrameworkUnitTestAssertion.Assert(badInputURLImageButton.IsLoaded,
					$"Fail: {nameof(SilverImagePreviousButton)} as badInputURLImageButton is not loaded on the form.");
				FrameworkUnitTestAssertion.Assert(noInputImageButton.IsLoaded,
					$"Fail: {nameof(SilverImagePreviousButton)} as noInputImageButton is not loaded on the form.");

				// A data URI prefix, split over two string literals, is the expected source for
				// the file image.
				string base64ImageStringToAssert = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAhgAAAFjCA" +
					"IAAADw6";
				// The flag is false for the data URI and the absolute URL and true for the
				// relative paths below, matching the pattern used in the other tests.
				FrameworkUnitTestAssertion.Assert(imageFromFileButton.HasImage(base64ImageStringToAssert, false), 
					"Image from file is not loaded on previous image button.");
				FrameworkUnitTestAssertion.Assert(imageFromURLButton.HasImage("https://vendor-site.example/wp-content/uploads/2020/11/logo.png", false),
					"Image from url is not loaded on previous image button.");
				FrameworkUnitTestAssertion.Assert(imageFromLibraryButton.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.reporting_%7CForm.png&width=48&height=48", true),
					"Image from library is not loaded on previous image button.");
				// A bad URL is expected to show the error placeholder, and a missing input the
				// no-image placeholder, both from Content/Images.
				FrameworkUnitTestAssertion.Assert(badInputURLImageButton.HasImage("Content/Images/image-error.png", true),
					"Bad input url image is not loaded on previous image button.");
				FrameworkUnitTestAssertion.Assert(noInputImageButton.HasImage("Content/Images/image-no-image.png", true),
					"No input image is not loaded on previous image button.");

				//Check 'border-top-color', 'border-bottom-color', 'border-left-color', and 'border-right-color' for forcus on the button.
				imageFromFileButton.SetFocus();
				// IsActive is checked straight after SetFocus, with no wait variant.
				FrameworkUnitTestAssertion.Assert(imageFromFileButton.IsActive(),
					"'Image from file button' is not focused after setting focus on it.");
				// Keys.Tab is Selenium's tab key. These checks expect tab order file, then URL,
				// then library, so moving these controls on the form would break them.
				imageFromFileButton.SendKey(Keys.Tab);
				FrameworkUnitTestAssertion.Assert(imageFromURLButton.IsActive(),
					"'Image from url button' is not focused after tabbing from 'Image from file button'.");
				imageFromURLButton.SendKey(Keys.Tab);
				FrameworkUnitTestAssertion.Assert(imageFromLibraryButton.IsActive(),
					"'Image from library button' is not focused after tabbing from 'Image from url button'.");
				// The border styles are checked while the library button still has focus from the
				// second tab; all four side colours must match the same string.
				imageFromLibraryButton.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)",
					"'Image from library button' border-top-color after setting focus on it.");
				imageFromLibraryButton.AssertButtonStyle("border-bottom-color", "rgba(255, 172, 76, 1)",
					"'Image from library button' border-bottom-color after setting focus on it.");
				imageFromLibraryButton.AssertButtonStyle("border-left-color", "rgba(255, 172, 76, 1)",
					"'Image from library button' border-left-color after setting focus on it.");
				imageFromLibraryButton.AssertButtonStyle("border-right-color", "rgba(255, 172, 76, 1)",
					"'Image from library button' border-right-color after setting focus on it.");
				imageFromLibraryButton.AssertButtonStyle("border-style", "solid",
					"'Image from library button' outline-style after setting focus on it.");
				// Width is checked last and the button is never blurred, so every style check runs
				// in the focused state.
				imageFromLibraryButton.AssertButtonStyle("border-width", "1px",
					"'Image from library button' outline-width after setting focus on it.");
			});
		}
	}
}
