/*
 * Drives browser tests of the event button control through WebTestRunner, which hands each test a
 * driver. Each test opens a flow page by its flow ID, looks up controls by component ID, acts on
 * them, and asserts on load state, visibility, enabled state, validations, styling or text. Five
 * of the six tests then move to a second form: a submit click or a Right key, followed by
 * WaitForFormSubmit, and only then the lookup of second-form controls. BasicTest, KeyTriggersTest
 * and ValidationRuleTest open the same flow and reuse the same first-form event button and submit
 * button IDs.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// Files the fixture under the form action controls category and inherits BaseUnitTest; each
    /// test method covers one behaviour of the event button and runs in its own WebTestRunner
    /// session.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverEventButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the first-form event button for load, visibility, help message, semantic markup
        /// and label text, then submits and checks that a different event button is visible on the
        /// second form.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // All steps run inside this lambda against the driver that RunTest provides, so page
            // objects created here must not outlive the callback.
            WebTestRunner.RunTest((driver) =>
            {
                // This flow ID is also opened by KeyTriggersTest and ValidationRuleTest, so a
                // change to that flow's first form affects all three tests.
                RunFlowPage runFlow = new RunFlowPage(driver, "6d5269bc-ab2b-11e7-9bfa-902b34cef3f9");
                // The same component ID is used for the first-form event button in KeyTriggersTest
                // and ValidationRuleTest.
                SilverEventButton silverEventButton = runFlow.GetComponentByID<SilverEventButton>("2902486f-2ae5-456d-8ef5-7366f42f6385");
                // The submit button is checked as well as the event button, because the end of
                // this test depends on clicking it to reach the second form.
                FrameworkUnitTestAssertion.Assert(silverEventButton.IsLoaded, "'Event button' is not loaded on the first form.");
                SilverButton silverButton = runFlow.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "'Silver button' is not loaded on the first form.");
                FrameworkUnitTestAssertion.Assert(silverEventButton.IsVisible(), "'Event button on first form' is not visible on basic test flow.");
                // The help message is compared with == against the shared constant, so any
                // difference in case or whitespace fails the test.
                FrameworkUnitTestAssertion.Assert(silverEventButton.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + silverEventButton.HelpMessage + "'");
                FrameworkUnitTestAssertion.Assert(silverEventButton.IsSemantic(), "Fail: Silver Event Button control is not semantic control.");
                // Because of the C# escapes, the expected label contains literal double quotes and
                // backslashes, along with braces and brackets, so the button must render those
                // characters unchanged.
                silverEventButton.AssertUntilTextMatch("Raise Event \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Given text with special character is not displayed on event button.");
                // Clicking the plain button submits the first form; the wait that follows has to
                // finish before any second-form component is looked up.
                silverButton.Click();
                runFlow.WaitForFormSubmit();
                // This second-form ID is also looked up as the second button on the next form in
                // ValidationRuleTest.
                SilverEventButton eventButtonOnSecondForm = runFlow.GetComponentByID<SilverEventButton>("0f39ab5c-cc49-44f4-8906-628666d50c13");
                // The wait variant is used here because the new form may still be rendering right
                // after the submit.
                FrameworkUnitTestAssertion.Assert(eventButtonOnSecondForm.IsVisibleWithWait(), "'Event button on second form' is not visible on basic test flow.");
            });
        }

        /// <summary>
        /// Sends single keys to the focused event button and checks the outcome of each. The order
        /// matters: 'r' runs while the input box is still empty and must produce fatal validations,
        /// 'd' runs after valid input and must leave none, 'f' moves focus to the submit button,
        /// and Right submits the form.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            // Inside this test the two text boxes are only the inputs that the validations depend
            // on; the output box is checked for loading but is never written.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "6d5269bc-ab2b-11e7-9bfa-902b34cef3f9");
                SilverTextBox silverInputTextBox = runFlow.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                FrameworkUnitTestAssertion.Assert(silverInputTextBox.IsLoaded, "'inputTextBox' is not loaded on the first form.");
                SilverTextBox outputSilverTextBox = runFlow.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");
                FrameworkUnitTestAssertion.Assert(outputSilverTextBox.IsLoaded, "'outputTextBox' is not loaded on the first form.");
                SilverEventButton silverEventButton = runFlow.GetComponentByID<SilverEventButton>("2902486f-2ae5-456d-8ef5-7366f42f6385");
                SilverButton silverButton = runFlow.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");

                //Testing Raise(r) key
                silverEventButton.SetFocus();
                // The input text box has not been filled at this point, so the key is expected to
                // leave at least one fatal validation on the button.
                silverEventButton.SendKey("r");
                FrameworkUnitTestAssertion.Assert(silverEventButton.GetAllFatalValidations().Length > 0, "Raise event button does not have validation after triggering R key.");

                //Testing Default(d) key
                silverInputTextBox.Text = "decisions";
                // Focus is set on the button again because the previous step typed into the input
                // text box.
                silverEventButton.SetFocus();
                silverEventButton.SendKey("d");
                FrameworkUnitTestAssertion.Assert(silverEventButton.GetAllFatalValidations().Length == 0, "Raise event button still have validation after triggering d key.");

                //Testing Focus(f) key
                silverEventButton.SendKey("f");
                // No SetFocus precedes the 'f' key, so it goes to the button that still has focus
                // from the 'd' step; IsActiveWithWait waits for the submit button to become the
                // active element.
                FrameworkUnitTestAssertion.Assert(silverButton.IsActiveWithWait(), "Submit Button is not focused after triggering f key on raise event button.");

                //Testing Right Key
                silverEventButton.SetFocus();
                // Focus is restored because 'f' moved it to the submit button; the Right key is
                // expected to submit, which is why WaitForFormSubmit follows.
                silverEventButton.SendKey(Keys.Right);
                runFlow.WaitForFormSubmit();
                // This second-form ID is the one ValidationRuleTest later clicks to get a fatal
                // validation, not the one BasicTest checks.
                SilverEventButton eventButtonOnSecondForm = runFlow.GetComponentByID<SilverEventButton>("585f00b8-64af-4118-882d-71ed2617c25c");
                FrameworkUnitTestAssertion.Assert(eventButtonOnSecondForm.IsVisibleWithWait(), "'Event button on second form' is not visible on basic test flow after triggering 'Right Key' on raise event button on form 1.");
            });
        }

        /// <summary>
        /// Uses a separate flow in which both event buttons start hidden and disabled and depend on
        /// values typed into the two text boxes; after submit, the second-form button must be
        /// visible and enabled.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The text boxes are the only controls checked for IsLoaded before the assertions,
                // and the event buttons are expected to be hidden at this point.
                RunFlowPage runFlow = new RunFlowPage(driver, "b0f3cbb7-ab32-11e7-9bfa-902b34cef3f9");
                SilverEventButton silverEventButton1 = runFlow.GetComponentByID<SilverEventButton>("cefecebb-2e4e-409a-86c6-3f522f4bbf54");
                SilverEventButton silverEventButton2 = runFlow.GetComponentByID<SilverEventButton>("94be0261-c1de-4f94-87b4-784b882f75f3");
                SilverButton silverButton = runFlow.GetComponentByID<SilverButton>("9eb3aa4d-a2bc-4cd5-970c-7b8464989b8c");
                SilverTextBox branchTextbox = runFlow.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
                FrameworkUnitTestAssertion.Assert(branchTextbox.IsLoaded, "'Textbox1' is not loaded on the first form.");
                SilverTextBox emailTextbox = runFlow.GetComponentByID<SilverTextBox>("07d00f92-d3b8-47e9-b9bf-6cbfa72c4a3b");
                FrameworkUnitTestAssertion.Assert(emailTextbox.IsLoaded, "'Textbox2' is not loaded on the first form.");

                // The button is checked for hidden and disabled before any input is entered, so
                // these checks describe its initial state.
                FrameworkUnitTestAssertion.Assert(!silverEventButton1.IsVisible(), "'Event Button1' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(silverEventButton1.IsDisabled(), "Event Button1' is enabled when InitiallyEnabled is set to false.");

                // The second button is held to the same initial state, hidden and disabled, as the
                // first.
                FrameworkUnitTestAssertion.Assert(!silverEventButton2.IsVisible(), "'Event Button2' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(silverEventButton2.IsDisabled(), "'Event Button2' is enabled when InitiallyEnabled is set to false.");

                // These two values are what the later assertions expect to satisfy the rules for
                // Event Button1 and Event Button2.
                branchTextbox.Text = "dalrovel";
                emailTextbox.Text = "decisions";

                // Visibility is polled with a wait because the rule reacts after the text changes;
                // the enabled check that follows runs without a wait and relies on this one.
                FrameworkUnitTestAssertion.Assert(silverEventButton1.IsVisibleWithWait(), "'Event Button1' is not visible after entering valid value inside 'Branch Textbox'.");
                FrameworkUnitTestAssertion.Assert(!silverEventButton1.IsDisabled(), "'Event Button1' is not enabled after entering valid value inside 'Branch Textbox'.");

                // The second button is checked the same way, visibility with a wait, then enabled.
                FrameworkUnitTestAssertion.Assert(silverEventButton2.IsVisibleWithWait(), "'Event Button2' is not visible after entering valid value inside 'Email Textbox'.");
                FrameworkUnitTestAssertion.Assert(!silverEventButton2.IsDisabled(), "'Event Button2' is not enabled after entering valid value inside 'Email Textbox'.");

                // Submitting carries the first form's flow data forward, and the second-form
                // button's initial visible and enabled state is checked against it.
                silverButton.Click();
                runFlow.WaitForFormSubmit();
                SilverEventButton silverEventButtonOnSecondForm = runFlow.GetComponentByID<SilverEventButton>("61a80885-f0c3-49fb-8b06-569cd401c024");
                // IsVisible without a wait is used here, and this load check is the only guard
                // before it.
                FrameworkUnitTestAssertion.Assert(silverEventButtonOnSecondForm.IsLoaded, "Event button is not loaded on the second form..");
                FrameworkUnitTestAssertion.Assert(silverEventButtonOnSecondForm.IsVisible(), "'Event Button On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                FrameworkUnitTestAssertion.Assert(!silverEventButtonOnSecondForm.IsDisabled(), "'Event Button On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");
            });
        }

        /// <summary>
        /// Clicks the first-form event button with both text boxes in different states and counts
        /// the validation issues it reports, checking that the background colour holds throughout;
        /// then it submits and checks one fatal and one warning validation on the second form.
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Uses the same flow and first-form IDs as KeyTriggersTest, so the input and
                // output text boxes start empty here as well.
                RunFlowPage runFlow = new RunFlowPage(driver, "6d5269bc-ab2b-11e7-9bfa-902b34cef3f9");
                SilverTextBox silverInputTextBox = runFlow.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                SilverTextBox outputSilverTextBox = runFlow.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");
                SilverEventButton silverEventButton1 = runFlow.GetComponentByID<SilverEventButton>("2902486f-2ae5-456d-8ef5-7366f42f6385");
                FrameworkUnitTestAssertion.Assert(silverEventButton1.IsLoaded, "'Event button' is not loaded on the first form.");
                SilverButton silverButton = runFlow.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                // The background colour is checked three times (before validation, while it is
                // shown, and after it clears) to show that validation styling does not replace the
                // overridden colour.
                silverEventButton1.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property on eventButton.");
                // Clicking with both boxes empty is what makes the issues appear on the button.
                silverEventButton1.Click();
                string[] errorsAndWarning1 = silverEventButton1.GetAllIssues();
                // Both boxes are empty, so two issues are expected: one for the output box and one
                // for the input box.
                FrameworkUnitTestAssertion.Assert(errorsAndWarning1.Length == 2, "Validation tooltip on event button before entering any value in textbox's: Expected - 3, Getting - " + errorsAndWarning1.Length);
                FrameworkUnitTestAssertion.Assert(errorsAndWarning1.Contains("Please enter valid text in output text box."), "Custom validation tooltip is not present on event button.");
                FrameworkUnitTestAssertion.Assert(errorsAndWarning1.Contains("Please enter valid text in input text box."), "Warning validation tooltip is not present on event button.");
                silverEventButton1.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property after validation shown on eventButton.");
                // With input "decisions" and output "abc", only the output-box message should
                // remain, giving a count of 1.
                silverInputTextBox.Text = "decisions";
                outputSilverTextBox.Text = "abc";
                string[] errorsAndWarning2 = silverEventButton1.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(errorsAndWarning2.Length == 1, "Number of validation tooltip after entering valid text in output textbox: Expected - 1, Getting - " + errorsAndWarning2.Length);
                FrameworkUnitTestAssertion.Assert(errorsAndWarning2.Contains("Please enter valid text in output text box."), "Custom validation tooltip is not present after entering invalid text inside output textbox.");
                // The values are swapped, so only the input-box message should remain, again
                // giving a count of 1.
                outputSilverTextBox.Text = "decisions";
                silverInputTextBox.Text = "abc";
                string[] errorsAndWarning3 = silverEventButton1.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(errorsAndWarning3.Length == 1, "Number of validation tooltips after entering valid text in output textbox: Expected - 0, Getting - " + errorsAndWarning3.Length);
                FrameworkUnitTestAssertion.Assert(errorsAndWarning3.Contains("Please enter valid text in input text box."), "Warning validation tooltip is not present after entering invalid text inside input textbox.");
                // With both boxes set to "decisions", every issue should clear, and
                // WaitUntilAllValidationsGone polls until that happens.
                silverInputTextBox.Text = "decisions";
                FrameworkUnitTestAssertion.Assert(silverEventButton1.WaitUntilAllValidationsGone(), "Validation is shown on eventButton, even when all textbox has correct value. ");
                silverEventButton1.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property after validation gone from eventButton.");
                // Submitting with no issues left reaches the second form, where each of the two
                // event buttons is clicked in turn.
                silverButton.Click();
                runFlow.WaitForFormSubmit();
                SilverEventButton eventButtonOnSecondForm = runFlow.GetComponentByID<SilverEventButton>("585f00b8-64af-4118-882d-71ed2617c25c");
                SilverEventButton eventButtonOnSecondForm2 = runFlow.GetComponentByID<SilverEventButton>("0f39ab5c-cc49-44f4-8906-628666d50c13");
                SilverTextBox silverTextBox1 = runFlow.GetComponentByID<SilverTextBox>("f24a9a53-c424-40b2-bff1-9bdfc87331fc");
                SilverTextBox silverTextBox2 = runFlow.GetComponentByID<SilverTextBox>("0a46c0a3-5ba6-4f98-ad33-de458e54a71b");
                // The first second-form button must report exactly one fatal validation after its
                // click.
                eventButtonOnSecondForm.Click();
                string[] errorsAndWarning4 = eventButtonOnSecondForm.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(errorsAndWarning4.Length == 1, "No fatal validation present on event button1 after clicking on it.");
                // The second second-form button is checked through its warning validations and
                // must report exactly one.
                eventButtonOnSecondForm2.Click();
                string[] errorsAndWarning5 = eventButtonOnSecondForm2.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(errorsAndWarning5.Length == 1, "No warning validation present on event button 2 after clicking on it.");
            });
        }

        /// <summary>
        /// Opens a flow with three event buttons styled three ways (custom style, form font, CSS
        /// class) and compares computed style values with AssertButtonStyle, which takes a property
        /// name, the expected value and a failure message.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This flow ID differs from the one used in BasicTest, so these buttons belong to
                // a separate flow.
                RunFlowPage runFlow = new RunFlowPage(driver, "6d5269b4-ab2b-11e7-9bfa-902b34cef3f9");
                SilverEventButton silverEventButton1 = runFlow.GetComponentByID<SilverEventButton>("372858f1-5afa-4451-b8ff-398a6c97bb9e");
                SilverEventButton silverEventButton2 = runFlow.GetComponentByID<SilverEventButton>("72af483c-4c12-46e6-842a-33d301639f32");
                SilverEventButton silverEventButton3 = runFlow.GetComponentByID<SilverEventButton>("7a7bb3a2-b111-4920-967b-61d34431dfe4");
                FrameworkUnitTestAssertion.Assert(silverEventButton1.IsLoaded, "'customStyleEventButton' is not loaded on the first form.");
                FrameworkUnitTestAssertion.Assert(silverEventButton2.IsLoaded, "'usingFormFontEventButton' is not loaded on the first form.");
                FrameworkUnitTestAssertion.Assert(silverEventButton3.IsLoaded, "'usingCssClassEventButton' is not loaded on the first form.");
                // Font family is checked through HasFontFamily with a lowercase name rather than
                // AssertButtonStyle.
                FrameworkUnitTestAssertion.Assert(silverEventButton1.HasFontFamily("georgia"), "Custom Style Event Button : font-family is not properly applied.");
                silverEventButton1.AssertButtonStyle("font-Size", "14px", "Custom Style Event Button font-size");
                // Colours are given in the rgba form that the browser reports for computed styles,
                // so a hex or named colour would not match.
                silverEventButton1.AssertButtonStyle("color", "rgba(55, 4, 124, 1)", "Custom Style Event Button font-color");
                silverEventButton1.AssertButtonStyle("font-weight", "700", "Custom Style Event Button font-weight");
                silverEventButton1.AssertButtonStyle("text-decoration", "underline", "Custom Style Event Button text-decoration");
                silverEventButton1.AssertButtonStyle("font-style", "italic", "Custom Style Event Button font-style");
                silverEventButton1.AssertButtonStyle("background-color", "rgba(146, 208, 80, 1)", "Custom Style Event Button background-color");
                // The second button's font family comes from the form font setting, not from a
                // value set on the button.
                FrameworkUnitTestAssertion.Assert(silverEventButton2.HasFontFamily("times new roman"), "Custom Style Using Form Font On Event Button : Inavlid font-family is applied");
                silverEventButton2.AssertButtonStyle("font-Size", "14px", "Custom Style Using Form Font On Event Button font-size");
                silverEventButton2.AssertButtonStyle("color", "rgba(48, 117, 255, 1)", "Custom Style Using Form Font On Event Button font-color");
                silverEventButton2.AssertButtonStyle("background-color", "rgba(209, 237, 255, 1)", "Custom Style Using Form Font On Event Button background-color");
                silverEventButton2.AssertButtonStyle("font-weight", "700", "Custom Style Using Form Font On Event Button font-weight");
                silverEventButton2.AssertButtonStyle("text-decoration", "underline", "Custom Style Using Form Font On Event Button text-decoration");
                silverEventButton2.AssertButtonStyle("font-style", "italic", "Custom Style Using Form Font On Event Button font-style");
                // The third button gets its look from a CSS class, so text-transform and border
                // properties are also checked here.
                silverEventButton3.AssertButtonStyle("font-Size", "18px", "Custom style using css class event button font-size");
                silverEventButton3.AssertButtonStyle("font-weight", "700", "Custom style using css class event button font-weight");
                silverEventButton3.AssertButtonStyle("text-transform", "uppercase", "Custom style using css class event button text-transform");
                silverEventButton3.AssertButtonStyle("color", "rgba(255, 255, 255, 1)", "Custom style using css class event button font-color");
                silverEventButton3.AssertButtonStyle("background-color", "rgba(42, 164, 235, 1)", "Custom style using css class event button background-color");
                // The border is checked on the top side only, as width, style and colour
                // separately.
                silverEventButton3.AssertButtonStyle("border-top-width", "1px", "Custom style using css class event button border-width");
                silverEventButton3.AssertButtonStyle("border-top-style", "solid", "Custom style using css class event button border-style");
                silverEventButton3.AssertButtonStyle("border-top-color", "rgba(42, 164, 235, 1)", "Custom style using css class event button border-color");
            });
        }

        /// <summary>
        /// Types a first name on the first form, submits, and checks how the second form's event
        /// buttons pick up flow data. One button shows the submitted name, a run-at-startup button
        /// follows the text box within about two seconds, and an auto-run button reaches the same
        /// value only within a seven-second timeout.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "0d5b59e1-fde3-11e8-a38c-902b34bb47a3");
                SilverTextBox firstNameTextBox = runFlow.GetComponentByID<SilverTextBox>("583efb9f-9794-431b-a3e9-953d8f0339d2");
                FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsLoaded, "TextBox is not loaded on the first form.");
                SilverButton nextButton = runFlow.GetComponentByID<SilverButton>("1a6a7323-54d1-45a8-b25d-f80ebf8e8754");
                FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Silver button is not loaded on the first form.");
                // The value typed here, "Jordan", is what the second-form event button is later
                // expected to show.
                firstNameTextBox.Text = "Jordan";
                // The message string is built before AssertUntilTextMatch waits, so its Actual
                // part shows the text as it was at call time; the third argument sets a
                // three-second timeout.
                firstNameTextBox.AssertUntilTextMatch("Jordan", "Fail: Textbox value does not match, Expected : 'Jordan'  Actual :'" + firstNameTextBox.Text + "' .", TimeSpan.FromSeconds(3));
                nextButton.Click();
                runFlow.WaitForFormSubmit();
                SilverEventButton eventButtonTextForm = runFlow.GetComponentByID<SilverEventButton>("a62a9ad7-cc3b-4076-a2e7-5f06f81bfb0c");
                FrameworkUnitTestAssertion.Assert(eventButtonTextForm.IsLoaded, "'silverEventButtonTextFromFlow' is not loaded on the second form.");
                SilverEventButton eventButtonLoadOnForm = runFlow.GetComponentByID<SilverEventButton>("2a4bbbae-566f-45e1-b818-fb13fe85a934");
                FrameworkUnitTestAssertion.Assert(eventButtonLoadOnForm.IsLoaded, "'silverEventButtonTextFromFlow' is not loaded on the second form.");
                SilverEventButton eventButtonAutoRun = runFlow.GetComponentByID<SilverEventButton>("178e6e1f-3cf8-40ef-9393-91d815ea550a");
                FrameworkUnitTestAssertion.Assert(eventButtonAutoRun.IsLoaded, "'silverEventButtonTextFromAutoRun' is not loaded on the second form.");
                SilverTextBox flowDataTextbox = runFlow.GetComponentByID<SilverTextBox>("6b202000-b3aa-437e-8c29-7ed1ad558372");
                FrameworkUnitTestAssertion.Assert(flowDataTextbox.IsLoaded, "TextBox is not loaded on the second form.");
                SilverButton silverButton = runFlow.GetComponentByID<SilverButton>("9ae43c60-f0db-4a12-9f9c-b023a0317606");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "SilverButton is not loaded on the second form.");

                // The button's label is expected to come from the name submitted on the first
                // form.
                eventButtonTextForm.AssertUntilTextMatch("Jordan", "Fail:  Value of Event Button does not match, Expected : 'Jordan',  Actual :'" + eventButtonTextForm.Text + "' ", TimeSpan.FromSeconds(2));
                // Right after the form loads, the auto-run button must not yet show the text box
                // value.
                FrameworkUnitTestAssertion.Assert(eventButtonAutoRun.Text != "Event Button", "Fail: Value of Event Button does not match on Auto Run After 7 seconds, Expected: '',  Actual: '" + eventButtonAutoRun.Text + "' ", TimeSpan.FromSeconds(2));
                // The text box starts with "Event Button", which the two other buttons are then
                // expected to pick up.
                flowDataTextbox.AssertUntilTextMatch("Event Button", "Fail: Default value of Textbox does not match, Expected : 'Event Button',  Actual :'" + flowDataTextbox.Text + "' ", TimeSpan.FromSeconds(2));
                eventButtonLoadOnForm.AssertUntilTextMatch("Event Button", "Fail: Value of Event Button does not match on Run At Startup, Expected : 'Event Button',  Actual :'" + eventButtonLoadOnForm.Text + "' ", TimeSpan.FromSeconds(2));
                // The auto-run button gets up to seven seconds to show the text box value, longer
                // than the two seconds given elsewhere.
                eventButtonAutoRun.AssertUntilTextMatch("Event Button", "Fail: Value of Event Button does not match on Auto Run After 7 seconds, Expected : 'Event Button',  Actual :'" + eventButtonAutoRun.Text + "' ", TimeSpan.FromSeconds(7));
                // Changing the text box to "Morgan" checks that the two buttons track later edits
                // at different speeds.
                flowDataTextbox.Text = "Morgan";
                flowDataTextbox.AssertUntilTextMatch("Morgan", "Fail: Default value of Textbox does not match, Expected : 'Morgan',  Actual :'" + flowDataTextbox.Text + "' ", TimeSpan.FromSeconds(2));
                // Within two seconds of the edit, the auto-run button must still show the old
                // value.
                eventButtonAutoRun.AssertUntilTextMatch("Event Button", "Fail: Value of Event Button does not match on Auto Run After 7 seconds, Expected : 'Event Button',  Actual :'" + eventButtonAutoRun.Text + "' ", TimeSpan.FromSeconds(2));
                FrameworkUnitTestAssertion.Assert(eventButtonAutoRun.Text != "Morgan", "Fail: Value of Event Button does not match on Auto Run After 7 seconds, Expected: 'Event Button',  Actual: '" + eventButtonAutoRun.Text + "' ", TimeSpan.FromSeconds(2));
                // The run-at-startup button is expected to follow the edit within two seconds.
                eventButtonLoadOnForm.AssertUntilTextMatch("Morgan", "Fail: Value of Event Button does not match on Run At Startup, Expected : 'Event Button',  Actual :'" + eventButtonLoadOnForm.Text + "' ", TimeSpan.FromSeconds(2));

                // The auto-run button is given another seven-second window to reach the new value.
                eventButtonAutoRun.AssertUntilTextMatch("Morgan", "Fail: Value of Event Button does not match on Auto Run After 7 seconds, Expected : 'Morgan',  Actual :'" + eventButtonAutoRun.Text + "' ", TimeSpan.FromSeconds(7));
                // This click is not followed by WaitForFormSubmit, so the test ends without
                // checking what comes after it.
                silverButton.Click();
            });
        }
    }
}
