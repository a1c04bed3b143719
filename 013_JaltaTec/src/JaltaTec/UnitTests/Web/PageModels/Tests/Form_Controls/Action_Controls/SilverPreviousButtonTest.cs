using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using System.Linq;
using System.Drawing;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverPreviousButtonTest : BaseUnitTest
    {
        /// <summary>
        /// This test walks form 1 to form 2 and back to form 1. It then presses previous on form 1,
        /// where no earlier form exists, and expects an error dialog.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(new Action<RemoteWebDriver>(driver =>
            {
                // BasicTest, KeyTriggersTest and ValidationRuleTest all run this flow and look up
                // the same control IDs on its first form, so a change to the flow's forms affects
                // all three tests.
                var flowPage = new RunFlowPage(driver, "9261bd66-ace9-11e7-9bfa-902b34cef3f9");
                flowPage.WaitForPortalSpinner();

                // Create page model for silver prev button control
                var prevBtn1 = flowPage.GetComponentByID<SilverPreviousButton>("1181ee22-83b9-44b1-917e-2cbf8bdf767e");
                FrameworkUnitTestAssertion.Assert(prevBtn1.IsLoaded, "Fail: SilverPreviousButton is not loaded on the form.");

                // Check whether the button loaded - submit
                var submitButton = flowPage.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as Submit is not loaded on the form.");

                // No wait is used here because WaitForPortalSpinner has already run and IsLoaded
                // has passed. Controls on later forms use the WithWait variants instead.
                FrameworkUnitTestAssertion.Assert(prevBtn1.IsVisible(), "'Previous button on first form' is not visible on basic test form1.");

                // Check if this is a semantic control
                FrameworkUnitTestAssertion.Assert(prevBtn1.IsSemantic(), "Fail: Silver Previous Button is not semantic control.");

                // Check for help message
                FrameworkUnitTestAssertion.Assert(prevBtn1.HelpMessage == WebTestConstants.HelpMessage,
                    "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + prevBtn1.HelpMessage + "'");

                // Submit first form
                submitButton.Click();
                // This must finish before any lookup on form 2. The previous button there has its
                // own ID, different from the one on form 1.
                flowPage.WaitForFormSubmit();

                var prevBtn2 = flowPage.GetComponentByID<SilverPreviousButton>("f45500ec-730c-4976-9cc4-3645c6b15325");
                // Form 2 appears only after the submit, so visibility is checked with a wait. In
                // the expected label below, \" and \\ are C# escapes, so the rendered text must
                // contain a plain quote and a single backslash at those places.
                FrameworkUnitTestAssertion.Assert(prevBtn2.IsVisibleWithWait(), "'Previous button on second form' is not visible on basic test form2.");

                // Check previous button's display text
                prevBtn2.AssertUntilTextMatch("Previous button with fatal validation \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.",
                     "Fail: Given text with special character is not displayed on previous button.");

                // Go back to prev form 1 from form 2
                prevBtn2.Click();
                flowPage.WaitForFormSubmit();

                // Get new instance from form 1
                prevBtn1 = flowPage.GetComponentByID<SilverPreviousButton>("1181ee22-83b9-44b1-917e-2cbf8bdf767e");
                // The page model from before the round trip is not reused. The button is looked up
                // again after returning to form 1, and the visibility check waits because form 1
                // has just been shown again.
                FrameworkUnitTestAssertion.Assert(prevBtn1.IsVisibleWithWait(), "'Previous button on first form' is not visible on basic test form1 after coming back from basic test form2.");

                // Try clicking on prev when no previous form available. - Negative case
                prevBtn1.Click();

                // Check for the error dialog got loaded
                var errorDialog = new ErrorDialog(flowPage, "Flow Run Error");
                // The click above has no WaitForFormSubmit after it because no form change is
                // expected when there is no earlier form. The dialog titled "Flow Run Error" is
                // read instead, and its message is compared with ==, so any change to the wording
                // fails this check.
                string expectedErrorMessage = "There is no previous form step";
                string actualErrorMessage = errorDialog.GetErrorMessage();

                FrameworkUnitTestAssertion.Assert(actualErrorMessage == expectedErrorMessage, "Fail: Not getting expected error message when clicking on previous button when no previous form available, expected message as '" +
                    expectedErrorMessage + "' but getting " + actualErrorMessage);
            }), focusBrowserOnStart: false);
        }

        /// <summary>
        /// This test checks the button's key triggers on form 1: 'r' must not act, 'd' works once
        /// the input is valid, 'f' moves focus on, and 't' submits.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(new Action<RemoteWebDriver>(driver =>
            {
                var flowPage = new RunFlowPage(driver, "9261bd66-ace9-11e7-9bfa-902b34cef3f9");

                // Get input and output textboxes
                var inputTextbox = flowPage.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                var outputTextbox = flowPage.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");
                FrameworkUnitTestAssertion.Assert(inputTextbox.IsLoaded, "Fail: SilverTextBox as inputTextBox is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(outputTextbox.IsLoaded, "Fail: SilverTextBox as outputTextBox is not loaded on the form.");

                // Create page model for silver prev control
                var prevBtn = flowPage.GetComponentByID<SilverPreviousButton>("1181ee22-83b9-44b1-917e-2cbf8bdf767e");
                FrameworkUnitTestAssertion.Assert(prevBtn.IsLoaded, "Fail: SilverPreviousButton is not loaded on the form.");

                // Get submit button
                var submitButton = flowPage.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");

                // Set focus to previous Button
                prevBtn.SetFocus();

                // Trigger invalid input key in which won't work on triggering on this button (Here key 'r' which represents Reveal key)
                prevBtn.SendKey("r");

                // The input textbox is still empty, so the button is expected to carry at least
                // one fatal validation after the 'r' key. The 'r' key is expected to leave that
                // validation in place rather than act on the button.
                FrameworkUnitTestAssertion.Assert(prevBtn.GetAllFatalValidations().Length > 0,
                    "Previous button does not have validation after triggering R key.");

                // Enter valid value into input textbox
                inputTextbox.Text = "decisions";

                // Set focus to previous Button and trigger valid input key ('d' which represents 'Discard Key')
                prevBtn.SetFocus();
                prevBtn.SendKey("d");

                // Once the input holds "decisions", the 'd' key must leave the button with no
                // fatal validation, and the output textbox must then hold the same text as the
                // input.
                FrameworkUnitTestAssertion.Assert(prevBtn.GetAllFatalValidations().Length == 0,
                    "previous button still have validation after triggering d key.");

                FrameworkUnitTestAssertion.Assert(inputTextbox.Text == outputTextbox.Text,
                    "Textbox's value does not matched after tring d key on previous button. Textbox1: " + inputTextbox.Text + " and Textbox2: " + outputTextbox.Text);

                // Set focus to any other button what comes on tab el. Here we are using submit button
                prevBtn.SendKey("f");
                // The 'f' key is expected to move focus to the submit button, so this step depends
                // on the submit button coming next in the form's tab order.
                FrameworkUnitTestAssertion.Assert(submitButton.IsActiveWithWait(),
                    "Submit Button is not focused after triggering f key on previos button.");

                // Set focus back to previous button and trigger valid submit key ('T' represents 'Finish Key')
                prevBtn.SetFocus();
                // The 't' key has to submit the form, and WaitForFormSubmit must finish before the
                // second form's button is looked up, so the lookup below runs against form 2.
                prevBtn.SendKey("t");
                flowPage.WaitForFormSubmit();

                // Check created new instance of prev button in second form
                var prevBtn2 = flowPage.GetComponentByID<SilverPreviousButton>("f45500ec-730c-4976-9cc4-3645c6b15325");
                FrameworkUnitTestAssertion.Assert(prevBtn2.IsVisibleWithWait(), "'Previous button on second form' is not visible on basic test flow after triggering 'Right Key' on raise previous button on form 1.");
            }), focusBrowserOnStart: false);
        }

        /// <summary>
        /// This test checks visibility and enabled rules driven by textbox values, then the initial
        /// state on form 2 that is driven by flow data.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(new Action<RemoteWebDriver>(driver =>
            {
                // This flow differs from the one in the other tests. Its first form holds two
                // buttons whose initial state is driven by rules.
                var flowPage = new RunFlowPage(driver, "9261bd7c-ace9-11e7-9bfa-902b34cef3f9");

                #region Initialize Page Model
                // Get prev control where InitiallyVisible and InitiallyEnabled depends on value from flow data of previous form
                var prevButton1 = flowPage.GetComponentByID<SilverPreviousButton>("8e7a21dd-d99b-4293-974b-88650d0b4502");

                // Get prev control where InitiallyVisible and InitiallyEnabled depends on any expression from previous form
                var prevButton2 = flowPage.GetComponentByID<SilverPreviousButton>("6166f321-485b-415e-a995-fe9bbfa40b32");

                // Get submit button to submit/go next form
                var submitButton = flowPage.GetComponentByID<SilverButton>("9eb3aa4d-a2bc-4cd5-970c-7b8464989b8c");

                // Get textbox's in which we will enter both valid and invalid value to test prev buttons InitiallyVisible and InitiallyEnabled
                var textbox1 = flowPage.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
                var textbox2 = flowPage.GetComponentByID<SilverTextBox>("07d00f92-d3b8-47e9-b9bf-6cbfa72c4a3b");

                // Check whether controls successfully get initiated into page models
                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, "'TextBox1' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded, "'TextBox2' is not loaded on form");
                #endregion

                // Check prev controls visibility and enabled property before triggering its SharedVisibility Rule
                FrameworkUnitTestAssertion.Assert(prevButton1.IsHiddenWithWait(), "'Previous Button1' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(prevButton1.IsDisabledWithWait(), "Previous Button1' is enabled when InitiallyEnabled is set to false.");
                FrameworkUnitTestAssertion.Assert(prevButton2.IsHiddenWithWait(), "'Previous Button2' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(prevButton2.IsDisabledWithWait(), "'Previous Button2' is enabled when InitiallyEnabled is set to false.");

                // Enter valid text inside textbox and trigger rule
                textbox1.Text = "lumensoftlab";
                // Together with the line above, this enters the accepted values: "lumensoftlab" in
                // textbox1 and "decisions" in textbox2. These values should turn both buttons
                // visible and enabled.
                textbox2.Text = "decisions";

                // Check event control visible on enterig valid value
                FrameworkUnitTestAssertion.Assert(prevButton1.IsVisibleWithWait(), "'Event Button1' is not visible after entering valid value inside 'Textbox1'.");
                FrameworkUnitTestAssertion.Assert(prevButton1.IsEnabledWithWait(), "'Event Button1' is not enabled after entering valid value inside 'Textbox1'.");
                FrameworkUnitTestAssertion.Assert(prevButton2.IsVisibleWithWait(), "'Event Button2' is not visible after entering valid value inside 'Textbox2'.");
                FrameworkUnitTestAssertion.Assert(prevButton2.IsEnabledWithWait(), "'Event Button2' is not enabled after entering valid value inside 'Textbox2'.");

                // Enter invalid text inside textbox and check visibility rule effects
                textbox1.Text = "abc";
                // Any other value, here "abc" and "xyz", must hide and disable both buttons again.
                textbox2.Text = "xyz";

                // Check prev controls hidden on entering invalid value
                FrameworkUnitTestAssertion.Assert(prevButton1.IsHiddenWithWait(), "'Previous Button1' is visible when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(prevButton1.IsDisabledWithWait(), "Previous Button1' is enabled when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(prevButton2.IsHiddenWithWait(), "'Previous Button2' is visible when invalid value entered inside textebox2.");
                FrameworkUnitTestAssertion.Assert(prevButton2.IsDisabledWithWait(), "'Previous Button2' is enabled when invalid value entered inside textebox2.");

                // For external rule visibility, submit form as any special key trigger won't work on this button in certain state
                submitButton.Click();
                // Form 2's button takes its initial visible and enabled state from flow data set
                // on form 1, so it can only be checked after the submit has finished.
                flowPage.WaitForFormSubmit();

                // As initially visible and enabled both were mapped with true from flow data this time, So both buttons should be visible and enabled on second form 
                var prevButtonOnForm2 = flowPage.GetComponentByID<SilverPreviousButton>("d7d5a84d-1b33-4e49-9d3e-e1b6cff2b594");

                FrameworkUnitTestAssertion.Assert(prevButtonOnForm2.IsLoaded, "'Previous Button' is not loaded on second form");
                FrameworkUnitTestAssertion.Assert(prevButtonOnForm2.IsVisible(), "'Previous Button On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                FrameworkUnitTestAssertion.Assert(prevButtonOnForm2.IsEnabled, "'Previous Button On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");
            }), focusBrowserOnStart: false);
        }

        /// <summary>
        /// This test checks the button's validation issues under each mix of valid and invalid
        /// textbox values, and that its background override survives them.
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest(new Action<RemoteWebDriver>(driver =>
            {
                var flowPage = new RunFlowPage(driver, "9261bd66-ace9-11e7-9bfa-902b34cef3f9");

                // Get input and output textboxes
                var inputTextbox = flowPage.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                var outputTextbox = flowPage.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");
                FrameworkUnitTestAssertion.Assert(inputTextbox.IsLoaded, "Fail: SilverTextBox as inputTextBox is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(outputTextbox.IsLoaded, "Fail: SilverTextBox as outputTextBox is not loaded on the form.");

                // Get silver eventbutton control to trigger validation
                var eventBtn = flowPage.GetComponentByID<SilverEventButton>("2902486f-2ae5-456d-8ef5-7366f42f6385");
                FrameworkUnitTestAssertion.Assert(eventBtn.IsLoaded, "Fail: SilverEventButton is not loaded on the form.");

                // Create page model for silver prev control
                var prevBtn = flowPage.GetComponentByID<SilverPreviousButton>("1181ee22-83b9-44b1-917e-2cbf8bdf767e");
                FrameworkUnitTestAssertion.Assert(prevBtn.IsLoaded, "Fail: SilverPreviousButton is not loaded on the form.");

                // Check whether the button loaded - submit
                var submitButton = flowPage.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton is not loaded on the form.");

                // The background override is asserted three times: before validation, while issues
                // are shown, and after they clear. Validation styling must not replace it at any
                // stage.
                prevBtn.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property on previousButton.");

                // Use event action control on form to trigger event rule attached to the prev button

                eventBtn.Click();

                // Get all validation tooltips on prev button
                string[] validations = prevBtn.GetAllIssues();
                // With both textboxes empty, the event button is expected to put exactly two
                // issues on the button: a fatal one for the output textbox and a warning for the
                // input textbox. Contains on the array matches whole elements, so each string must
                // equal the tooltip text in full.
                FrameworkUnitTestAssertion.Assert(validations.Length == 2, String.Format("Validation tool tip on previous button before entering any value in TextBox's: Expected - {0}, Getting - {1}", 2, validations.Length));
                FrameworkUnitTestAssertion.Assert(validations.Contains("Please enter valid text in output text box."), "Fatal validation tool tip is not present on previous button.");
                FrameworkUnitTestAssertion.Assert(validations.Contains("Please enter valid text in input text box."), "Warning validation tool tip is not present on previous button.");

                prevBtn.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property after validation shown on previousButton.");

                // Trigger rule with different combination
                // First enter valid into input textbox and invalid into output textbox
                inputTextbox.Text = "decisions";
                outputTextbox.Text = "abc";
                string[] afterValidations1 = prevBtn.GetAllIssues();
                // With the input valid and the output still "abc", only the output's fatal issue
                // may remain.
                FrameworkUnitTestAssertion.Assert(afterValidations1.Length == 1, String.Format("Number of validation tool tip on previous button after entering valid text in input text box and invalid text in output textbox: Expected - {0}, Getting - {1}", 1, afterValidations1.Length));
                FrameworkUnitTestAssertion.Assert(afterValidations1.Contains("Please enter valid text in output text box."), "Fatal validation tool tip is not present on previous button after entering invalid text inside output textbox.");
                FrameworkUnitTestAssertion.Assert(!afterValidations1.Contains("Please enter valid text in input text box."), "Warning validation tool tip is still present on previous button after entering valid text inside input textbox.");

                // Here we will check for enter valid into output textbox and invalid into input textbox
                outputTextbox.Text = "decisions";
                inputTextbox.Text = "abc";
                // This is the reversed case: the output is valid and the input is "abc", so only
                // the input's warning may remain.
                string[] afterValidations2 = prevBtn.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(afterValidations2.Length == 1, String.Format("Number of validation tool tips after entering valid text in output text box: Expected - {0}, Getting - {1}", 0, afterValidations2.Length));
                FrameworkUnitTestAssertion.Assert(afterValidations2.Contains("Please enter valid text in input text box."), "Warning validation tool tip is not present on previous button after entering invalid text inside input textbox.");
                FrameworkUnitTestAssertion.Assert(!afterValidations2.Contains("Please enter valid text in output text box."), "Fatal validation tool tip is still present on previous button after entering valid text inside output textbox.");

                // Now enter valid value into both textbox and check whether validation has been cleared up
                inputTextbox.Text = "decisions";
                // Both textboxes now hold "decisions". This check waits for the issues to clear
                // instead of reading GetAllIssues once.
                FrameworkUnitTestAssertion.Assert(prevBtn.WaitUntilAllValidationsGone(), "Validation is shown on previousButton, even when all text box has correct value. ");
                prevBtn.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property after validation gone from previousButton.");

                #region Test validation with link button action
                // Here submit form to go to next form
                submitButton.Click();
                flowPage.WaitForFormSubmit();

                // Create two silver prev buton instance on form 2 to test validation rule
                var prevBtn1 = flowPage.GetComponentByID<SilverPreviousButton>("f45500ec-730c-4976-9cc4-3645c6b15325");
                var prevBtn2 = flowPage.GetComponentByID<SilverPreviousButton>("0e4a1ee6-abd6-4b2a-a838-68abc3a843be");
                FrameworkUnitTestAssertion.Assert(prevBtn1.IsLoaded, "Fail: SilverPreviousButton as previousButton1 is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(prevBtn2.IsLoaded, "Fail: SilverPreviousButton as previousButton2 is not loaded on the form.");

                // Create model for two texboxes here
                var firstTextBox = flowPage.GetComponentByID<SilverTextBox>("f24a9a53-c424-40b2-bff1-9bdfc87331fc");
                var secondTextBox = flowPage.GetComponentByID<SilverTextBox>("0a46c0a3-5ba6-4f98-ad33-de458e54a71b");
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded, "Fail: SilverTextBox as textbox1 is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(secondTextBox.IsLoaded, "Fail: SilverTextBox as textbox2 is not loaded on the form.");

                // Enter invalid value inside first textbox and check prev button tooltip for validation
                firstTextBox.Text = "abc";
                // Each button on form 2 follows one textbox. Button 1 gets a fatal issue from
                // textbox 1 and button 2 gets a warning from textbox 2, so each is read with the
                // matching getter.
                string[] fatalValidationsOnPrevBtn1 = prevBtn1.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(fatalValidationsOnPrevBtn1.Length == 1, "No fatal validation present on previous button 1 after entering invalid value inside text box 1.");

                // Enter invalid value inside secondtextbox and check prev button2 tooltip for warning validation
                secondTextBox.Text = "abc";
                string[] warningValidationsOnPrevBtn2 = prevBtn2.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(warningValidationsOnPrevBtn2.Length == 1, "No warning validation present on previous button 2 after entering invalid value inside text box 2.");

                // Now enter valid value inside both textboxes and check whether validation has been cleared up from both the buttons.
                firstTextBox.Text = "decisions";
                // "decisions" and "lumensoftlab" are both expected to pass, after which neither
                // button may report an issue of its kind.
                secondTextBox.Text = "lumensoftlab";
                string[] fatalValidationsAfterOnPrevBtn1 = prevBtn1.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(fatalValidationsAfterOnPrevBtn1.Length == 0, "Fatal validation present on previous button 1 after entering valid value inside text box 1.");
                string[] warningValidationsAfterOnPrevBtn2 = prevBtn2.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(warningValidationsAfterOnPrevBtn2.Length == 0, "Warning validation present on previous button 2 after entering valid value inside text box 2.");
                #endregion  Test validation with link button action
            }), focusBrowserOnStart: false);
        }

        /// <summary>
        /// This test checks three styling sources on separate buttons: a custom style, the form's
        /// font settings, and a CSS class.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(new Action<RemoteWebDriver>(driver =>
            {
                // DisplayAttributeTest and TranslationTest share this flow, and TranslationTest
                // opens it under a separate account.
                var flowPage = new RunFlowPage(driver, "9261bd5e-ace9-11e7-9bfa-902b34cef3f9");

                #region Initialize Page models
                // Silver prev button control with custom style
                var customStylePrevBtn = flowPage.GetComponentByID<SilverPreviousButton>("a6b337bd-55b0-43a9-a34e-430db36ea42e");

                // Silver prev button control with using font from the form settings
                var usingFormFontPrevBtn = flowPage.GetComponentByID<SilverPreviousButton>("d00313b6-c0c2-4241-a6d7-4ae7da4047a5");

                // Silver prev button with using css class
                var usingCssClassPrevBtn = flowPage.GetComponentByID<SilverPreviousButton>("fda33dce-9c4f-48f8-841b-993548551ad9");
                #endregion  Initialize Page models

                // Making sure that all buttons are initialized
                FrameworkUnitTestAssertion.Assert(customStylePrevBtn.IsLoaded, "Fail: SilverPreviousButton as customStylePreviousButton is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(usingFormFontPrevBtn.IsLoaded, "Fail: SilverPreviousButton as usingFormFontPreviousButton is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(usingCssClassPrevBtn.IsLoaded, "Fail: SilverPreviousButton as usingCssClassPreviousButton is not loaded on the form.");

                #region Assert Custom Style Pevious Button
                //Assert Custom Style Pevious Button
                FrameworkUnitTestAssertion.Assert(customStylePrevBtn.HasFontFamily("georgia"), "Custom Style Previous Button : font-family is not properly applied.");
                // Expected values are written as computed CSS values: sizes in px, weights as
                // numbers such as 700, and colors as rgba(r, g, b, a). Every style check in this
                // file uses the same form.
                customStylePrevBtn.AssertButtonStyle("font-Size", "14px", "Custom Style Previous Button font-size");
                customStylePrevBtn.AssertButtonStyle("color", "rgba(55, 4, 124, 1)", "Custom Style Previous Button font-color");
                customStylePrevBtn.AssertButtonStyle("font-weight", "700", "Custom Style Previous Button font-weight");
                customStylePrevBtn.AssertButtonStyle("text-decoration", "underline", "Custom Style Previous Button text-decoration");
                customStylePrevBtn.AssertButtonStyle("font-style", "italic", "Custom Style Previous Button font-style");
                customStylePrevBtn.AssertButtonStyle("background-color", "rgba(191, 191, 0, 1)", "Custom Style Previous Button background-color");

                #endregion Assert Custom Style Pevious Button

                #region Assert Use Font From Form Styles
                //Assert Use Font From Form Style

                FrameworkUnitTestAssertion.Assert(usingFormFontPrevBtn.HasFontFamily("times new roman"), "Custom Style Using Form Font On Previous Button : Inavlid font-family is applied");
                usingFormFontPrevBtn.AssertButtonStyle("font-Size", "14px", "Custom Style Using Form Font On Previous Button font-size");
                usingFormFontPrevBtn.AssertButtonStyle("color", "rgba(48, 117, 255, 1)", "Custom Style Using Form Font On Previous Button font-color");
                usingFormFontPrevBtn.AssertButtonStyle("background-color", "rgba(209, 237, 255, 1)", "Custom Style Using Form Font On Previous Button background-color");
                usingFormFontPrevBtn.AssertButtonStyle("font-weight", "700", "Custom Style Using Form Font On Previous Button font-weight");
                usingFormFontPrevBtn.AssertButtonStyle("text-decoration", "underline", "Custom Style Using Form Font On Previous Button text-decoration");
                usingFormFontPrevBtn.AssertButtonStyle("font-style", "italic", "Custom Style Using Form Font On Previous Button font-style");
                #endregion  Assert Use Font From Form Styles

                #region Assert Using Css Class Pevious Buton
                //Assert Using Css Class Pevious Buton
                usingCssClassPrevBtn.AssertButtonStyle("font-Size", "18px", "Custom style using css class Previous button font-size");
                usingCssClassPrevBtn.AssertButtonStyle("font-weight", "700", "Custom style using css class Previous button font-weight");
                usingCssClassPrevBtn.AssertButtonStyle("text-transform", "uppercase", "Custom style using css class Previous button text-transform");
                usingCssClassPrevBtn.AssertButtonStyle("color", "rgba(255, 255, 255, 1)", "Custom style using css class Previous button font-color");
                usingCssClassPrevBtn.AssertButtonStyle("background-color", "rgba(42, 164, 235, 1)", "Custom style using css class Previous button background-color");
                usingCssClassPrevBtn.AssertButtonStyle("border-top-width", "1px", "Custom style using css class previous button border-width");
                usingCssClassPrevBtn.AssertButtonStyle("border-top-style", "solid", "Custom style using css class previous button border-style");
                usingCssClassPrevBtn.AssertButtonStyle("border-top-color", "rgba(42, 164, 235, 1)", "Custom style using css class previous button border-color");
                #endregion  Assert Using Css Class Pevious Buton
            }), focusBrowserOnStart: false);
        }

        /// <summary>
        /// This test checks that the button's text is translated only when its translate setting is
        /// on.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(new Action<RemoteWebDriver>(driver =>
            {
                // The flow is opened under the translation account so that buttons with
                // translation enabled show translated text.
                var flowPage = new RunFlowPage(driver, "9261bd5e-ace9-11e7-9bfa-902b34cef3f9", "TRANSLATION ACCOUNT", "decisions");

                #region Initialize Page Models
                // With translation enabled, the first button must show "knopka". The second button
                // has translation off and must keep "Button".
                var translateTextTruePrevBtn = flowPage.GetComponentByID<SilverPreviousButton>("39609c60-2c8a-4b85-bdb4-3a32034fcb48");
                var translateTextFalsePrevBtn = flowPage.GetComponentByID<SilverPreviousButton>("d46b559b-ab66-4a25-87d5-d4f2e8733f56");
                #endregion Initialize Page Models

                // Assert whether controls are initialized
                FrameworkUnitTestAssertion.Assert(translateTextTruePrevBtn.IsLoaded, "Fail: SilverPreviousButton with translate text property as true is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(translateTextFalsePrevBtn.IsLoaded, "Fail: SilverPreviousButton with translate text property as false is not loaded on the form.");

                // Check first button whether text is translated or not
                translateTextTruePrevBtn.AssertUntilTextMatch("knopka", "Fail: Control 'SilverPreviousButton' is expected to have translated text");

                // Check second button as the translate text is disabled
                translateTextFalsePrevBtn.AssertUntilTextMatch("Button", "Fail: Control 'SilverPreviousButton' is not expected to have translated text");
            }), focusBrowserOnStart: false);
        }
    }
}
