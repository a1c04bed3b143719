/*
 * Browser tests for the silver event hyperlink control, each run through WebTestRunner with a
 * RemoteWebDriver. Every test opens a flow page by its flow ID, looks up components by ID with
 * GetComponentByID, checks that the key components have loaded, and then drives them by clicking,
 * typing into text boxes, sending keys, hovering, and reading text, styles and validation issues.
 * Most tests then click a raise-event button or press a key and call WaitForFormSubmit. Only after
 * that wait do they look up controls on the flow's second form. Every failure is reported through
 * FrameworkUnitTestAssertion with a message naming the behavior that was checked.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using Welnotec.Components;
using TorveNor.Design.Properties;
using JaltaTec.UnitTests.Web.Extenders;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverEventButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventButton;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;
using SilverEventHyperlink = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventHyperlink;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// NUnit fixture grouped under the form action controls category. Each test builds its own
    /// RunFlowPage inside its own RunTest call, so the tests share no page state and can run in any
    /// order.
    /// </summary>
    [NUnit.Framework.TestFixture]
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    public class SilverEventHyperlinkTest : BaseUnitTest
    {
        /// <summary>
        /// Test case ID: 52612
        /// Test description: Silver Event Hyperlink component basic test.
        /// </summary>
        [NUnit.Framework.Test]
        public void BasicTest()
        {
            // All steps run inside the delegate that RunTest supplies with a driver. The flow ID
            // here is also used by KeyTriggersTest and ValidationRuleTest, so the first-form
            // components looked up below appear in all three tests.
            WebTestRunner.RunTest(delegate(RemoteWebDriver driver)
            {
                //Create flow page where all the component's functionality are tested.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "2c2338e5-acbf-11e7-9bfa-902b34cef3f9");

                //Test case: Validation of load, visibility and help message behavior.
                SilverEventHyperlink eventLink = runFlowPage.GetComponentByID<SilverEventHyperlink>("3f1fa92b-19af-4c70-86e1-e0fc6b8c4edb");
                // The link must be loaded before the semantic, visibility, help message and text
                // checks below read it. A failure here points at page load rather than at any
                // single property.
                FrameworkUnitTestAssertion.Assert(eventLink.IsLoaded, "Fail: SilverEventHyperlinkButton is not loaded on the form");
                //Get raise event button
                SilverButton raiseEventButton = runFlowPage.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                
                //Semantic control.
                FrameworkUnitTestAssertion.Assert(eventLink.IsSemantic(), "Fail: Silver Event Link control is not semantic control.");
                //Visibility.
                FrameworkUnitTestAssertion.Assert(eventLink.IsVisible(), "'Event link on first form' is not visible on basic test flow.");
                //Help Message.
                FrameworkUnitTestAssertion.Assert(eventLink.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{eventLink.HelpMessage}'");
                //Text
                eventLink.AssertUntilTextMatch("Raise Event \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Given text with special character is not displayed on event link.");

                //Fire event.
                raiseEventButton.Click();
                //Wait for form submit.
                runFlowPage.WaitForFormSubmit();

                //Event link2.
                SilverEventHyperlink eventLink2 = runFlowPage.GetComponentByID<SilverEventHyperlink>("db0f0bbc-a404-42f0-aebe-97d906945f58");
                // The second-form link is looked up only after WaitForFormSubmit returns. Looking
                // it up before the submit finished would search the first form, which does not
                // hold this ID.
                FrameworkUnitTestAssertion.Assert(eventLink2.IsLoaded, "Fail: SilverEventHyperlinkButton is not loaded on the second form");
                // The test passes only if clicking the raise-event button actually moved the flow
                // to a form where the second link is visible.
                FrameworkUnitTestAssertion.Assert(eventLink2.IsVisible(), "'Event link on second form' is not visible on basic test flow.");
            });
        }
        
        /// <summary>
        ///	Test case ID: 52946
        /// Test description: Silver Event Hyperlink test for various mnemonic matches and validate outcome.
        /// </summary>
        [NUnit.Framework.Test]
        public void KeyTriggersTest()
        {
            // Runs four key cases in sequence on one page. Each case depends on the focus and text
            // left behind by the case before it, so their order cannot be changed freely.
            WebTestRunner.RunTest(delegate(RemoteWebDriver driver)
            {
                //Create flow page where this specific component is tested.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "2c2338e5-acbf-11e7-9bfa-902b34cef3f9");

                // The input box is left empty until case 2, which is why case 1 can still expect a
                // validation on the link.
                SilverTextBox inputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                // Loading is checked for each text box before it is used, so a missing box fails
                // here with a clear message rather than later inside a key case.
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: TextBox as 'inputTextBox' is not loaded on the form");

                //Textbox.
                SilverTextBox outputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");
                // The output box is looked up and checked for loading, but this test never writes
                // to it.
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: TextBox as 'outputTextBox' is not loaded on the form");

                //Event hyper link
                SilverEventHyperlink eventLink = runFlowPage.GetComponentByID<SilverEventHyperlink>("3f1fa92b-19af-4c70-86e1-e0fc6b8c4edb");
                // Same link ID as in BasicTest and ValidationRuleTest, so it is the link that
                // carries the input box validation.
                FrameworkUnitTestAssertion.Assert(eventLink.IsLoaded, "Fail: Silver Event HyperLink Button is not loaded on the form");
                //Get raise event button
                SilverButton raiseEventButton = runFlowPage.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");

                //Test Cases: Wrong Key, Matching Key, Focus change key, Submit key.

                //Case 1: Wrong Key triggering will not impact the default behaviour of the component
                eventLink.SetFocus();
                // The key goes to the link because SetFocus ran just before it. A key with no
                // assigned action should leave the link's validation untouched.
                eventLink.SendKey("r");
                // Any positive count passes. The input box is still empty here, so the link's
                // validation remains after the unmatched key.
                FrameworkUnitTestAssertion.Assert(eventLink.GetAllFatalValidations().Length > 0, "Raise event link does not have validation after triggering R key.");

                //Case 2: Matching Key without disable scenario.
                inputTextBox.Text = "examplecorp";
                // Focus is set again after the text box assignment, which may have moved focus
                // into the box, so that the key reaches the link.
                eventLink.SetFocus();
                // The 'd' key is sent only after the input box holds text, so that the link's
                // validations can clear.
                eventLink.SendKey("d");
                // Passes only when the wait helper reports that the link's validations have
                // cleared after the 'd' key.
                FrameworkUnitTestAssertion.Assert(eventLink.WaitUntilAllValidationsGone(),"Raise event link still have validation after triggering d key.");

                //Case 3: Key triggering moves focus to the submit button.
                eventLink.SendKey("f");
                // No SetFocus precedes the 'f' key, so this case relies on the link still holding
                // focus after case 2. The button is checked rather than the link because the key
                // should move focus away from the link.
                FrameworkUnitTestAssertion.Assert(raiseEventButton.IsActiveWithWait(), "Submit Button is not focused after triggering f key on raise event link.");

                //Case 4: Key triggering submits the form.
                eventLink.SetFocus();
                // SetFocus is called again above because case 3 left focus on the button. Without
                // it, the 't' key would go to the button instead of the link.
                eventLink.SendKey("t");
                //Wait for form submit.
                runFlowPage.WaitForFormSubmit();

                //Event link2.
                SilverEventHyperlink eventLink2 = runFlowPage.GetComponentByID<SilverEventHyperlink>("db0f0bbc-a404-42f0-aebe-97d906945f58");
                // Reaching the second form proves the 't' key submitted the form. The raise-event
                // button is never clicked in this test.
                FrameworkUnitTestAssertion.Assert(eventLink2.IsLoaded, "Fail: Silver Event HyperLink Button as 'eventLinkOnSecondForm' is not loaded on the second form");
                // Visibility of the second-form link is checked after its load state, so both
                // conditions must hold for the key-submit case to pass.
                FrameworkUnitTestAssertion.Assert(eventLink2.IsVisible(), "'Event link on second form' is not visible on basic test flow after triggering 'Right Key' on raise event link on form 1.");
            });
        }

        /// <summary>
        /// Test case ID: 51887
        /// Test description: Silver Event Hyperlink visibility rule test.
        /// </summary>
        [NUnit.Framework.Test]
        public void VisibilityRuleTest()
        {
            // Uses a separate flow whose first form holds two links that start hidden and
            // disabled, and whose second form holds an event button driven by flow data.
            WebTestRunner.RunTest(delegate(RemoteWebDriver driver)
            {
                //Create flow page where all the component's functionality are tested.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "2c2338fb-acbf-11e7-9bfa-902b34cef3f9");

                //Event links.
                SilverEventHyperlink eventLink = runFlowPage.GetComponentByID<SilverEventHyperlink>("be272b4d-9189-46b0-ac0c-9d7d0c9d419a");
                // Both links are read before any text is entered, so the initial-state asserts
                // below see the flow's starting values.
                SilverEventHyperlink eventLink2 = runFlowPage.GetComponentByID<SilverEventHyperlink>("d9ffa87f-0b34-4ab5-9117-845f603eb07f");

                // The button that submits the first form so the mapped state can be checked on the
                // second form.
                SilverButton setVisibilityButton = runFlowPage.GetComponentByID<SilverButton>("9eb3aa4d-a2bc-4cd5-970c-7b8464989b8c");
                // The text in this box drives the visibility and enabled state of the first link.
                SilverTextBox textBox1 = runFlowPage.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
                // The text in this box drives the visibility and enabled state of the second link.
                SilverTextBox textBox2 = runFlowPage.GetComponentByID<SilverTextBox>("07d00f92-d3b8-47e9-b9bf-6cbfa72c4a3b");

                // Both boxes must be loaded before their text is set below. Otherwise the rule
                // checks would fail for an unrelated reason.
                FrameworkUnitTestAssertion.Assert(textBox1.IsLoaded, "Fail: TextBox as 'textbox1' is not loaded on the form");
                // Loading of the second box is checked separately so that a failure names which
                // box is missing.
                FrameworkUnitTestAssertion.Assert(textBox2.IsLoaded, "Fail: TextBox as 'textbox2' is not loaded on the form");

                //Test Case: Test initial visibility and disabled state - initial visible is set to false and use the method as visible or enable dependent on textbox input to validate.
                FrameworkUnitTestAssertion.Assert(!eventLink.IsVisible(),"'Event Link' is visible when InitiallyVisible is set to false.");
                // The link must be both hidden and disabled before any input, which confirms that
                // the two initial settings are applied independently.
                FrameworkUnitTestAssertion.Assert(eventLink.IsDisabled(),"Event Link' is enabled when InitiallyEnabled is set to false.");

                // The second link is held to the same initial rule as the first.
                FrameworkUnitTestAssertion.Assert(!eventLink2.IsVisible(),"'Event Link2' is visible when InitiallyVisible is set to false.");
                // The second link must also start disabled. Its failure message names the first
                // link.
                FrameworkUnitTestAssertion.Assert(eventLink2.IsDisabled(),"'Event Link' is enabled when InitiallyEnabled is set to false.");

                // Setting the text is what should make the first link visible and enabled through
                // its rule.
                textBox1.Text = "sampleworks";
                // A different value goes into the second box. Each link reacts to its own box, so
                // both values must be valid for their rules.
                textBox2.Text = "examplecorp";

                //Validations.
                FrameworkUnitTestAssertion.Assert(eventLink.IsVisibleWithWait(),"'Event Link1' is not visible after entering valid value inside 'Branch Textbox'.");
                // The WithWait variants are used because the rule result appears only after the
                // text change is processed, not at the moment the text is set.
                FrameworkUnitTestAssertion.Assert(eventLink.IsEnabledWithWait(),"'Event Link1' is not enabled after entering valid value inside 'Branch Textbox'.");

                // The second link's visibility is checked with a wait, like the first link's.
                FrameworkUnitTestAssertion.Assert(eventLink2.IsVisibleWithWait(),"'Event Link2' is not visible after entering valid value inside 'Email Textbox'.");
                // The second link's enabled state is checked with a wait as well. All four waits
                // must pass before the form is submitted.
                FrameworkUnitTestAssertion.Assert(eventLink2.IsEnabledWithWait(),"'Event Link2' is not enabled after entering valid value inside 'Email Textbox'.");

                //Fire the event
                setVisibilityButton.Click();
                //Wait for form submit.
                runFlowPage.WaitForFormSubmit();

                //On the second form event button, visibility is controlled using initially visibility = Event Link 1 visibility and Enable = Event link 1 enabled.
                SilverEventButton secondEventButton = runFlowPage.GetComponentByID<SilverEventButton>("181882e2-f7c5-4a1d-af86-0d98e9f032ae");
                // The second-form control is read as a SilverEventButton, not a hyperlink. Its
                // state comes from flow data mapped from form 1, so it reflects whatever the first
                // link showed at submit time.
                FrameworkUnitTestAssertion.Assert(secondEventButton.IsVisibleWithWait(),"'Event Link On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                // Enabled is checked after visibility. Both values come from the earlier mapping,
                // so a wrong mapping for either fails here.
                FrameworkUnitTestAssertion.Assert(secondEventButton.IsEnabledWithWait(),"'Event Link On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");
            });
        }

        /// <summary>
        /// Test case ID: 52139
        /// Test description: Silver Event Hyperlink validation rule test.
        /// </summary>
        [NUnit.Framework.Test]
        public void ValidationRuleTest()
        {
            // Shares the flow of BasicTest. The first form checks the issue tooltips that the two
            // text boxes produce on the link, and the second form checks tolerance levels on two
            // other links.
            WebTestRunner.RunTest(delegate(RemoteWebDriver driver)
            {
                //Create flow page where all the component's functionality are tested.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "2c2338e5-acbf-11e7-9bfa-902b34cef3f9");

                //Text boxes.
                SilverTextBox inputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                // The output box feeds the custom validation, and the input box feeds the warning
                // validation, as the expected messages below show.
                SilverTextBox outputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");

                // Both boxes are confirmed loaded before the link's issues are read, because those
                // issues depend on the boxes' contents.
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: TextBox as 'inputTextBox' is not loaded on the form");
                // The output box is checked for loading separately so that a failure names which
                // box is missing.
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: TextBox as 'outputTextBox' is not loaded on the form");

                //Event retrieval.
                SilverEventHyperlink firstEventLink = runFlowPage.GetComponentByID<SilverEventHyperlink>("3f1fa92b-19af-4c70-86e1-e0fc6b8c4edb");
                // The link is confirmed loaded before it is clicked.
                FrameworkUnitTestAssertion.Assert(firstEventLink.IsLoaded, "Fail: Silver Event HyperLink Button is not loaded on the form");
                // The raise-event button is looked up now but only clicked after the three tooltip
                // cases.
                SilverButton raiseEvent = runFlowPage.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");

                //Test Case: WARNING and Custom Validation display test - custom validation is showed when both are empty and warning is shown when one text box is empty.
                firstEventLink.Click();
                // The link is clicked first so that its issues are raised before GetAllIssues
                // reads them.
                string[] validations = firstEventLink.GetAllIssues();
                // With both boxes empty, exactly two issues are expected, one for each box. A
                // third issue or a missing one fails here.
                FrameworkUnitTestAssertion.Assert(validations.Length == 2, $"Validation tooltip on event link before entering any value in textbox's: Expected - 2, Getting - {validations.Length}");
                // Contains is used, so the order of the returned issues does not matter.
                FrameworkUnitTestAssertion.Assert(validations.Contains("Please enter valid text in output text box."),"Custom validation tooltip is not present on event link.");
                // The input box message is the warning-level issue in this pair.
                FrameworkUnitTestAssertion.Assert(validations.Contains("Please enter valid text in input text box."),"Warning validation tooltip is not present on event link.");

                //Test case:Validation text check - validation tooltip should be different when invalid text is entered in custom validation.
                inputTextBox.Text = "examplecorp";
                // The value given to the input box clears its warning. The value given to the
                // output box still fails the custom rule, so one issue should remain.
                outputTextBox.Text = "sampleworks";
                // Read again after both assignments, so the count reflects both text changes.
                string[] validations2 = firstEventLink.GetAllIssues();
                // Worked through: two issues with both boxes empty, then the input warning clears,
                // which leaves one issue.
                FrameworkUnitTestAssertion.Assert(validations2.Length == 1, $"Number of validation tooltip after entering valid text in output textbox: Expected - 1, Getting - {validations2.Length}");
                // The remaining issue must be the output box message, not the input one.
                FrameworkUnitTestAssertion.Assert(validations2.Contains("Please enter valid text in output text box."),"Custom validation tooltip is not present after entering invalid text inside output textbox.");

                //Test case: Validation switch check - only the input textbox validation remains after swapping the values.
                outputTextBox.Text = "examplecorp";
                // The two values are swapped. Now the output box holds the value that passes its
                // rule and the input box holds the one that fails.
                inputTextBox.Text = "sampleworks";
                // Issues are read again after the swap.
                string[] validations3 = firstEventLink.GetAllIssues();
                // After the swap the count stays at one, but the remaining issue changes from the
                // output message to the input message.
                FrameworkUnitTestAssertion.Assert(validations3.Length == 1, $"Number of validation tooltips after entering valid text in output textbox: Expected - 0, Getting - {validations3.Length}");
                // Confirms which message remains. A count of one alone would also pass if the old
                // output message had stayed.
                FrameworkUnitTestAssertion.Assert(validations3.Contains("Please enter valid text in input text box."),"Warning validation tooltip is not present after entering invalid text inside input textbox.");
                
                //Fire the event and raise validation to get fatal and warning validations.
                raiseEvent.Click();
                //Wait for form submit.
                runFlowPage.WaitForFormSubmit();

                // After the submit wait, these IDs belong to the second form, which holds one link
                // with fatal tolerance and one with warning tolerance.
                SilverEventHyperlink eventLink = runFlowPage.GetComponentByID<SilverEventHyperlink>("db0f0bbc-a404-42f0-aebe-97d906945f58");
                // The second link on this form is expected to raise a warning rather than a fatal
                // validation.
                SilverEventHyperlink eventLink2 = runFlowPage.GetComponentByID<SilverEventHyperlink>("b819a6be-3139-4f72-93e3-a461914c4eb7");

                // Both second-form links must load before they are clicked.
                FrameworkUnitTestAssertion.Assert(eventLink.IsLoaded, "Fail: SilverEventHyperlinkButton as 'eventLink1' is not loaded on the form");
                // The second link's load is asserted separately so that a failure names it.
                FrameworkUnitTestAssertion.Assert(eventLink2.IsLoaded, "Fail: SilverEventHyperlinkButton as 'eventLink2' is not loaded on the form");

                // Second-form text boxes that feed these links' validations. No text is entered
                // into them here.
                SilverTextBox textBox1 = runFlowPage.GetComponentByID<SilverTextBox>("f24a9a53-c424-40b2-bff1-9bdfc87331fc");
                // Left empty, like the first box, so the links see invalid input when clicked.
                SilverTextBox textBox2 = runFlowPage.GetComponentByID<SilverTextBox>("0a46c0a3-5ba6-4f98-ad33-de458e54a71b");

                // These boxes are only checked for loading. Their emptiness is what produces the
                // validations below.
                FrameworkUnitTestAssertion.Assert(textBox1.IsLoaded, "Fail: TextBox as 'textbox1' is not loaded on the form");
                // The second box is checked for loading separately.
                FrameworkUnitTestAssertion.Assert(textBox2.IsLoaded, "Fail: TextBox as 'textbox2' is not loaded on the form");

                //Test Case: Tolerance Invalid entries test - fatal validation on the first link and warning validation on the second link.
                eventLink.Click();
                // Clicking raises the validation, then only fatal-level entries are read.
                string[] fatalValidationMessage = eventLink.GetAllFatalValidations();
                // Exactly one fatal entry is required. Zero or two both fail.
                FrameworkUnitTestAssertion.Assert(fatalValidationMessage.Length == 1, "No fatal validation present on event button1 after clicking on it.");

                // The second link is clicked separately so that its own validation is raised.
                eventLink2.Click();
                // Only warning-level entries are read for this link.
                string[] warningValidationMessage = eventLink2.GetAllWarningValidations();
                // Exactly one warning entry is expected.
                FrameworkUnitTestAssertion.Assert(warningValidationMessage.Length == 1, "No warning validation present on event link 2 after clicking on it.");

            });
        }

        /// <summary>
        /// Test case ID: 52272
        /// Test description: Silver Event Hyperlink style test.
        /// </summary>
        [NUnit.Framework.Test]
        public void CustomStyleTest()
        {
            // The first form checks the computed styles and alignments of three links. The second
            // form checks underline behavior before and after hover.
            WebTestRunner.RunTest(delegate(RemoteWebDriver driver)
            {
                //Create flow page where all the component's functionality are tested.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "2c2338dd-acbf-11e7-9bfa-902b34cef3f9");

                //Events.
                SilverEventHyperlink customStyleLink = runFlowPage.GetComponentByID<SilverEventHyperlink>("7be2a519-1e9d-4274-a24b-fb80cef9b54d");
                // This link takes its font from the form, as the family check below expects a
                // different family than the first link.
                SilverEventHyperlink customStyleUsingFormFontLink = runFlowPage.GetComponentByID<SilverEventHyperlink>("9c448fbb-508d-4933-8c62-2c2a879bae8e");
                // This link is styled through a CSS class, so it is checked for class properties
                // such as background and border.
                SilverEventHyperlink customStyleUsingCssClassLink = runFlowPage.GetComponentByID<SilverEventHyperlink>("7c421fb7-ea08-4259-be1a-928e1bf31a24");
                
                // All three links must load before any style is read.
                FrameworkUnitTestAssertion.Assert(customStyleLink.IsLoaded, "Fail: SilverEventHyperlinkButton as 'customStyleLink' is not loaded on the form");
                // The form-font link is checked for loading separately.
                FrameworkUnitTestAssertion.Assert(customStyleUsingFormFontLink.IsLoaded, "Fail: SilverEventHyperlinkButton as 'customStyleUsingFormFontLink' is not loaded on the form");
                // The CSS class link is checked for loading separately.
                FrameworkUnitTestAssertion.Assert(customStyleUsingCssClassLink.IsLoaded, "Fail: SilverEventHyperlinkButton as 'customStyleUsingCssClassLink' is not loaded on the form");
                //Raise event button.
                SilverButton raiseEvent = runFlowPage.GetComponentByID<SilverButton>("4158dd74-5c93-4741-92f3-ab9f14892706");


                //Test cases: Font family, Size, Font Color, Underline, Set Font as Italic.
                FrameworkUnitTestAssertion.Assert(customStyleLink.HasFontFamily("georgia"), "Custom Style Link : font-family is not properly applied.");
                // Each AssertButtonStyle call takes a CSS property name, the expected computed
                // value and a label for the failure message.
                customStyleLink.AssertButtonStyle("font-Size", "14px", "Custom Style Link font-size");
                // The expected color is written in rgba form with alpha 1, the form in which the
                // computed color is expected.
                customStyleLink.AssertButtonStyle("color", "rgba(55, 4, 124, 1)", "Custom Style Link font-color");
                // A computed font-weight of bold is numeric, so 700 is expected rather than the
                // word bold.
                customStyleLink.AssertButtonStyle("font-weight", "700", "Custom Style Link font-weight");
                // Underline is checked here on the first form. Hover behavior is tested separately
                // on the second form.
                customStyleLink.AssertButtonStyle("text-decoration", "underline", "Custom Style Link text-decoration");
                // Italic completes the first link's set of font checks.
                customStyleLink.AssertButtonStyle("font-style", "italic", "Custom Style Link font-style");

                // The family is checked through HasFontFamily rather than an exact style value,
                // like the first link.
                FrameworkUnitTestAssertion.Assert(customStyleUsingFormFontLink.HasFontFamily("times new roman"), "Custom Style using form font link : font-family is not properly applied");
                // 15px here against 14px on the first link, so the two links' size settings cannot
                // be confused.
                customStyleUsingFormFontLink.AssertButtonStyle("font-Size", "15px", "Custom style using form font link font-size");
                // No color is checked for this link, only size, weight, decoration and style.
                customStyleUsingFormFontLink.AssertButtonStyle("font-weight", "700", "Custom style using form font link font-weight");
                // Underline is expected on this link as well.
                customStyleUsingFormFontLink.AssertButtonStyle("text-decoration", "underline", "Custom style using form font link text-decoration");
                // Italic is expected on this link as well.
                customStyleUsingFormFontLink.AssertButtonStyle("font-style", "italic", "Custom style using form font link font-style");

                // 18px, distinct from the other two links' sizes.
                customStyleUsingCssClassLink.AssertButtonStyle("font-Size", "18px", "Custom style using css class link font-size");
                // Weight is expected as the numeric 700 here too.
                customStyleUsingCssClassLink.AssertButtonStyle("font-weight", "700", "Custom style using css class link font-weight");
                // text-transform is checked only on the class link, so uppercase must come from
                // the class.
                customStyleUsingCssClassLink.AssertButtonStyle("text-transform", "uppercase", "Custom style using css class link text-transform");
                // White text is expected on this link.
                customStyleUsingCssClassLink.AssertButtonStyle("color", "rgba(255, 255, 255, 1)", "Custom style using css class link font-color");
                // The background matches the border color checked below.
                customStyleUsingCssClassLink.AssertButtonStyle("background-color", "rgba(42, 164, 235, 1)", "Custom style using css class link background-color");
                // Only the top border's width, style and color are checked.
                customStyleUsingCssClassLink.AssertButtonStyle("border-top-width", "1px", "Custom style using css class link border-width");
                // Only the top border's style is checked.
                customStyleUsingCssClassLink.AssertButtonStyle("border-top-style", "solid", "Custom style using css class link border-style");
                // Same rgba value as the background, so the border blends with the fill.
                customStyleUsingCssClassLink.AssertButtonStyle("border-top-color", "rgba(42, 164, 235, 1)", "Custom style using css class link border-color");

                //Test Case: Vertical and horizontal alignment test case.
                customStyleLink.AssertVerticalAlignmet(LabelVerticalAlignment.Top);
                // Each link expects a different vertical alignment, so a setting applied to the
                // wrong link would fail.
                customStyleUsingFormFontLink.AssertVerticalAlignmet(LabelVerticalAlignment.Middle);
                // Bottom completes the three vertical alignments.
                customStyleUsingCssClassLink.AssertVerticalAlignmet(LabelVerticalAlignment.Bottom);

                // Horizontal alignment is spread the same way, center, right and left, across the
                // three links.
                customStyleLink.AssertHorizontalAlignmet(LabelAlignment.Center);
                // Right is expected for the form-font link.
                customStyleUsingFormFontLink.AssertHorizontalAlignmet(LabelAlignment.Right);
                // Left is expected for the CSS class link.
                customStyleUsingCssClassLink.AssertHorizontalAlignmet(LabelAlignment.Left);

                //Fire the event.
                raiseEvent.Click();
                //Wait for form submit.
                runFlowPage.WaitForFormSubmit();

                //Second form for styles.
                SilverEventHyperlink eventUnderlineShowAsAlways = runFlowPage.GetComponentByID<SilverEventHyperlink>("e90c2321-eca0-4454-924f-9bdd013b88c3");
                // The hover-only link. Its plain state must be checked before Hover is called on
                // it.
                SilverEventHyperlink eventUnderlineOnHover = runFlowPage.GetComponentByID<SilverEventHyperlink>("0821d148-6d0b-4977-8940-2f85b1cd3ae5");
                // The link that never shows an underline, whether hovered or not.
                SilverEventHyperlink eventUnderlineShowAsNone = runFlowPage.GetComponentByID<SilverEventHyperlink>("1eca115a-d2a2-445d-8f50-1b10084830cf");

                //Test cases: Text-decoration 1.Underline is always visible ,2.Underline is visible on hover ,3.Underline is not visible at all
                eventUnderlineShowAsAlways.AssertButtonStyle("text-decoration", "underline", "Text-decoration of control with property 'Show Underline as Always' does not match");
                // Hovering must not remove the underline from the always-underlined link.
                eventUnderlineShowAsAlways.Hover();
                // The underline must still show after hovering.
                eventUnderlineShowAsAlways.AssertButtonStyle("text-decoration", "underline", "After hovering text-decoration of control with property 'Show Underline as Always' does not match");
                // Checked before Hover. Calling Hover first would make this check expect the wrong
                // state.
                eventUnderlineOnHover.AssertButtonStyle("text-decoration", "none", "Text-decoration of control with property 'Show Underline as OnHover' does not match");
                // Hovering is the only step that should turn this link's underline on.
                eventUnderlineOnHover.Hover();
                // Worked through: none before hover, then underline after hover.
                eventUnderlineOnHover.AssertButtonStyle("text-decoration", "underline", "After hovering text-decoration of control with property 'Show Underline as OnHover' does not match");
                // The none link must show no underline before hover.
                eventUnderlineShowAsNone.AssertButtonStyle("text-decoration", "none", "Text-decoration of control with property 'Show Underline as None' does not match");
                // Hovering must not add an underline to this link.
                eventUnderlineShowAsNone.Hover();
                // The none link stays undecorated in both states.
                eventUnderlineShowAsNone.AssertButtonStyle("text-decoration", "none", "After hovering text-decoration of control with property 'Show Underline as None' does not match");
            });
        }  
     
        /// <summary>
        ///	Test case ID : 51885
        ///	Test description: Silver event hyperlink translation test
        /// </summary>
        [NUnit.Framework.Test]
        public void TranslationTest()
        {
            // Same flow ID as CustomStyleTest, but opened with an explicit account through the
            // RunFlowPage overload that takes credentials, so the page is served under that
            // account's language.
            WebTestRunner.RunTest(delegate(RemoteWebDriver driver)
            {
                //Create flow page where all the component's functionality are tested.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "2c2338dd-acbf-11e7-9bfa-902b34cef3f9", 
                    "TRANSLATION ACCOUNT", "<password>");

                //Event links.
                SilverEventHyperlink linkTranslated = runFlowPage.GetComponentByID<SilverEventHyperlink>("510e5cb5-ab98-4fc6-b898-1c38b922c966");
                // This link has no translation, so it keeps its source text under the same
                // account.
                SilverEventHyperlink linkNotTranslated = runFlowPage.GetComponentByID<SilverEventHyperlink>("30059d18-0aff-49da-984a-195d0c098824");

                // Both links must load before their text is read.
                FrameworkUnitTestAssertion.Assert(linkTranslated.IsLoaded, "Fail: SilverEventHyperlinkButton as 'linkTranslated' is not loaded on the form");
                // The untranslated link is checked for loading separately.
                FrameworkUnitTestAssertion.Assert(linkNotTranslated.IsLoaded, "Fail: SilverEventHyperlinkButton as 'linkNotTranslated' is not loaded on the form");

                // AssertUntilTextMatch compares the link's displayed text with the expected
                // string. The translated link must show its translated text.
                linkTranslated.AssertUntilTextMatch("Ssylka", "Fail: Control 'SilverEventHyperlink' is expected to have translated text");
                // The untranslated link must keep its source text, which confirms that translation
                // is applied per control and not to the whole form.
                linkNotTranslated.AssertUntilTextMatch("Link", "Fail: Control 'SilverEventHyperlink' is not expected to have translated text");
            });
        }
    }
}
