/*
 * Exercises the event image button form control through browser-driven tests. Each test runs
 * inside WebTestRunner.RunTest, opens a flow page by its identifier and looks up components on
 * that RunFlowPage by identifier. It then drives them through their page models by typing text,
 * clicking, sending keys and setting checkbox values, and checks the outcome with
 * FrameworkUnitTestAssertion.Assert, which reports the given message when the condition is false.
 * Whenever an action moves to another form, WaitForFormSubmit is called before the next components
 * are looked up, so the lookups target the newly shown form.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// The category attribute files these tests under form controls and form action controls,
    /// alongside the NUnit fixture attribute; shared setup comes from BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class EventImageButtonTest : BaseUnitTest
    {

        /// <summary>
        /// Checks properties of five buttons on one form: image from library, file and URL, a size
        /// set by expression, and a CSS class plus help message; no interaction happens first, so
        /// every check reflects the form as first rendered.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // The whole test body is a lambda that receives the driver, so every page model below
            // is built on the driver that RunTest supplies.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "84ba7248-53ab-11ea-97ff-902b34399dbf");

                // The generic type argument picks the page model that wraps the element found by
                // identifier; the five buttons differ only in how their image, size or style is
                // configured on the form.
                EventImageButton libImageButton = page.GetComponentByID<EventImageButton>("f39d1bf7-1300-4bb1-9088-71bf1a894bb6");
                EventImageButton fileImageButton = page.GetComponentByID<EventImageButton>("4323f706-d2f0-49f2-a2c0-a937d6279f85");
                EventImageButton urlImageButton = page.GetComponentByID<EventImageButton>("3d922431-a120-4233-b4a8-351ff2138f98");
                EventImageButton cssImageButton = page.GetComponentByID<EventImageButton>("f24fe3ad-e50a-451e-9981-2bab2246e9ec");
                EventImageButton sizeExpressionImageButton = page.GetComponentByID<EventImageButton>("d8f88ac6-1f62-4e71-9683-658a69029688");

                // Verification of Event Image Button for given properties
                FrameworkUnitTestAssertion.Assert(libImageButton.HasImage("/decisions/Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.flow%20step%20%7Cdecisions_105_105.png&width=48&height=48"), @$"Fail: Given image form library is not displayed on ImageEventButton.");
                // The library image is matched against a full handler URL with escaped query
                // values, the file image against its bare file name and the URL image against its
                // absolute address, so each expected string follows that source's form.
                FrameworkUnitTestAssertion.Assert(fileImageButton.HasImage("download.png"), @$"Fail: Image form file is not displayed on ImageEventButton.");
                FrameworkUnitTestAssertion.Assert(urlImageButton.HasImage("https://vendor.example/wp-content/uploads/2020/11/logo.png"), @$"Fail: Given image form URL is not displayed on ImageEventButton.");
                // The expected height of 100 and width of 150 are read from the rendered control's
                // Size, and the message interpolates the actual value so a mismatch shows what was
                // loaded.
                FrameworkUnitTestAssertion.Assert(sizeExpressionImageButton.Size.Height == 100, @$"Fail: ImageEventButton is not loaded in given height. Given height '100', loaded in height '{sizeExpressionImageButton.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(sizeExpressionImageButton.Size.Width == 150, @$"Fail: ImageEventButton is not loaded in given width. Given width '150', loaded in width '{sizeExpressionImageButton.Size.Width}'");

                // Verification of Event Image Button for given CSSClass
                cssImageButton.AssertButtonStyle("background-color", "rgba(122, 237, 199, 1)", "Fail: Given background-color via CSS class is not applied on ImageEventButton.");
                // Expected values are written the way the browser reports computed styles, for
                // example colours as rgba(...) strings and widths in px, not as they might be
                // authored in the CSS class.
                cssImageButton.AssertButtonStyle("border-style", "solid", "Fail: Given border-style via CSS class is not applied on ImageEventButton.");
                cssImageButton.AssertButtonStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Given border-color via CSS class is not applied on ImageEventButton.");
                cssImageButton.AssertButtonStyle("border-width", "2px", "Fail: Given border-width via CSS class is not applied on ImageEventButton.");

                //Verification of Event Image Button for given "help message"
                FrameworkUnitTestAssertion.Assert(cssImageButton.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched, expected '{WebTestConstants.HelpMessage}' and actual is '{cssImageButton.HelpMessage}'");
            });
        }

        /// <summary>
        /// Walks a flow back and forth between two forms to check rule-driven visibility and enable
        /// state on the first form and data-driven visibility and enable state on the second.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "1090821c-53b3-11ea-97ff-902b34399dbf");

                // Typing "show" into visibleTextBox is what reveals the hidden button, and typing
                // "enable" into disableTextBox is what enables it.
                SilverTextBox visibleTextBox = page.GetComponentByID<SilverTextBox>("615b686b-e440-45e6-9256-cf162be275f8");
                SilverTextBox disableTextBox = page.GetComponentByID<SilverTextBox>("03d22774-e062-473a-a059-ed9fb0f6f7fe");
                EventImageButton hiddenImageButton = page.GetComponentByID<EventImageButton>("7776c16b-a0d4-4d06-9d95-cc2a49e590bb");
                // The same identifier is looked up again after returning to the first form, and a
                // new wrapper is used for that second click.
                SilverButton displayFormNextButton = page.GetComponentByID<SilverButton>("68c2d54a-5ead-403d-8a82-94f1ecd28fb9");

                // Starting state: the button is hidden and disabled before any text is entered.
                FrameworkUnitTestAssertion.Assert(!hiddenImageButton.IsVisible(), "Fail: EventImageButton control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(hiddenImageButton.IsDisabled(), "Fail: EventImageButton control is still enable when InitiallyEnable is set to false.");

                // Validating 'Visibility Configuration' of 'EventImageButton' control after making it visible through 'SilverTextBox' control.
                visibleTextBox.Text = "show";
                // The WithWait variant is used after typing, because the rule reacts to the
                // entered text; the checks on the starting state use the immediate variants.
                FrameworkUnitTestAssertion.Assert(hiddenImageButton.IsVisibleWithWait(), "Fail: EventImageButton control is not visible, even after entering 'show' text into visibleTextBox. ");
                // Showing the button must not enable it: visibility and enable are driven by
                // separate text boxes, so it stays disabled until "enable" is typed.
                FrameworkUnitTestAssertion.Assert(hiddenImageButton.IsDisabled(), "Fail: EventImageButton control get enabled after making EventImageButton visible.");

                // Validating 'Enable Configuration' of 'EventImageButton' control after making it enabled through 'SilverTextBox' control.
                disableTextBox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(hiddenImageButton.IsEnabledWithWait(), "Fail: EventImageButton control is not enable, even after entering 'enable' text into disableTextBox. ");
                // Clicking next leaves the first form; the wait must come before any second-form
                // lookup.
                displayFormNextButton.Click();
                page.WaitForFormSubmit();

                // Validating 'Visibility' and 'Data Visibility' on 'second' flow page
                EventImageButton visibleSecondFormImageButton = page.GetComponentByID<EventImageButton>("161095a8-b53b-48b1-a7ca-ded8f22175b7");
                // These two identifiers are looked up again after the round trip through the first
                // form and checked for the opposite state.
                EventImageButton disableSecondFormImageButton = page.GetComponentByID<EventImageButton>("21d49470-050f-449c-9ae4-da1708fdcfc1");
                SilverPreviousButton silverPreviousButton = page.GetComponentByID<SilverPreviousButton>("44108314-5df4-40c0-a720-ba7760283a05");

                // A loaded previous button confirms the second form is showing before its buttons
                // are checked.
                FrameworkUnitTestAssertion.Assert(silverPreviousButton.IsLoaded, "Fail: silverPreviousButton control is not loaded on the form.");

                // Before the checkboxes are set, disableSecondFormImageButton is expected hidden
                // and visibleSecondFormImageButton disabled; later the same pair is expected
                // visible and enabled.
                FrameworkUnitTestAssertion.Assert(!disableSecondFormImageButton.IsVisible(), "Fail: HiddenEventImageButton control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(visibleSecondFormImageButton.IsDisabled(), "Fail: DisableEventImageButton control is still enabled when InitiallyEnable is set to false.");
                
                // Going back to the previous form, to verify DataVisibility of EventImageButton.
                silverPreviousButton.Click();
                // Going back submits too, so the wait is needed before the first form's checkboxes
                // are looked up.
                page.WaitForFormSubmit();

                // Validating 'Data Visibility' on 'first' flow page
                SilverCheckBox associatedEnableCheckbox = page.GetComponentByID<SilverCheckBox>("5af02157-f11a-412f-a07e-75654caad7f1");
                SilverCheckBox associatedVisibleCheckbox = page.GetComponentByID<SilverCheckBox>("2dd8c171-5e41-40e9-b0ec-ca523ae87ec0");
                SilverButton nextbutton = page.GetComponentByID<SilverButton>("68c2d54a-5ead-403d-8a82-94f1ecd28fb9");

                // Both checkboxes must be present before their values are set, otherwise the later
                // second-form checks would fail for an unrelated reason.
                FrameworkUnitTestAssertion.Assert(associatedEnableCheckbox.IsLoaded, "Fail: visibleSilverCheckBox control is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(associatedVisibleCheckbox.IsLoaded, "Fail: EnableSilverCheckBox control is not loaded on form.");

                // Passing value 'True' to both 'Visibility' and 'Enable' configurations, to verify display of Event Image Buttons.
                associatedEnableCheckbox.Value = true;
                // Both values are set to true before submitting, so the second form's buttons
                // receive them through their data visibility and data enable settings.
                associatedVisibleCheckbox.Value = true;
                nextbutton.Click();
                // After this wait the second form is shown again, with the values from the
                // checkboxes.
                page.WaitForFormSubmit();

                // Verify that 'EventImageButton' controls on 'second' flow page are visible and enabled, by passing value from first flow page.
                EventImageButton visibleFirstFormImageButton = page.GetComponentByID<EventImageButton>("161095a8-b53b-48b1-a7ca-ded8f22175b7");
                // Same identifiers as the earlier second-form lookups, bound to new wrappers for
                // the reloaded form.
                EventImageButton disableFirstFormImageButton = page.GetComponentByID<EventImageButton>("21d49470-050f-449c-9ae4-da1708fdcfc1");
                // Now expected visible and enabled; the WithWait variants allow for the state
                // being applied after load.
                FrameworkUnitTestAssertion.Assert(disableFirstFormImageButton.IsVisibleWithWait(), "Fail: HiddenEventImageButton control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
                FrameworkUnitTestAssertion.Assert(visibleFirstFormImageButton.IsEnabledWithWait(), "Fail: DisableEventImageButton control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
            });
        }

        /// <summary>
        /// A single button carries four key triggers: "v" runs validation, "d" runs a data flow,
        /// "c" moves focus to another control and "t" triggers an action. Keys only reach the
        /// button while it has focus, so focus is restored before each key that needs it.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "5a9ac463-53b5-11ea-97ff-902b34399dbf");

                // validation rule, data flow, goto control, & eventButtonClick key triggers validations.
                SilverTextBox firstTextbox = page.GetComponentByID<SilverTextBox>("abe84452-b13a-4bb3-bb6b-fc9e2603a74d");
                SilverTextBox secondTextBox = page.GetComponentByID<SilverTextBox>("e7022056-10b5-4fd6-8c2d-e14b039eb109");
                SilverButton nextButton = page.GetComponentByID<SilverButton>("2d970985-3cf8-404a-8478-fe0d70dd470d");
                EventImageButton eventImageButton = page.GetComponentByID<EventImageButton>("40c72cf2-1ca2-41cc-9d19-a6aefec6c9c7");

                FrameworkUnitTestAssertion.Assert(eventImageButton.IsLoaded, "Fail: eventImageButton control is not loaded on form.");
                // The button has tab index 1 and is expected to hold focus on load, so the first
                // key press reaches it without an explicit SetFocus.
                FrameworkUnitTestAssertion.Assert(eventImageButton.IsActive(), "Fail: eventImageButton control with tabIndex-1 does not have focus on form load.");

                page.SendKey("v");
                // Validation runs while firstTextbox is still empty, so the expected message is
                // the empty-text rule.
                FrameworkUnitTestAssertion.Assert(firstTextbox.HasValidationWithMessage("TextBox can not be empty."), " Fail: KeyTrigger - Run Validation, firstTextBox control does not have validation after pressing key 'v'.");

                // Text is entered before the data flow so there is a value to copy; focus is then
                // set back on the button so that the next key reaches its trigger.
                firstTextbox.Text = "Testing";
                eventImageButton.SetFocus();
                FrameworkUnitTestAssertion.Assert(eventImageButton.IsActive(), "Fail: eventImageButton control does not get focused, even after setting focus on it.");

                page.SendKey("d");
                // The expected value is firstTextbox.Text read at this point, that is "Testing";
                // the until-match assertion allows for the data flow finishing after the key
                // press.
                secondTextBox.AssertUntilTextMatch(firstTextbox.Text, " Fail: KeyTrigger - Run DataFlow , Text of secondTextBox is not matching with text of firstTextBox after running dataflow by pressing key 'd'.");
                // The data flow must leave focus on the button, otherwise the "c" key below would
                // not reach its trigger.
                FrameworkUnitTestAssertion.Assert(eventImageButton.IsActive(), "Fail: The focus of eventImageButton control has gone, after running dataflow.");

                page.SendKey("c");
                // "c" is the goto-control trigger; afterwards focus sits on nextButton rather than
                // the image button.
                FrameworkUnitTestAssertion.Assert(nextButton.IsActive(), "Fail: KeyTrigger - Goto Control, nextButton control does not get focused, even after setting focus on it by pressing key 'c'.");

                // Focus has to be moved back from nextButton before "t", or the key would not fire
                // the image button's trigger.
                eventImageButton.SetFocus();
                FrameworkUnitTestAssertion.Assert(eventImageButton.IsActive(), "Fail: eventImageButton control does not get focused, even after setting focus on it, after going to nextButton control");

                page.SendKey("t");
                // "t" triggers the action that, per the failure message, clicks nextButton and
                // submits the form, so a wait precedes the next lookup.
                page.WaitForFormSubmit();

                // Validation on next page loaded by eventImageButton triggers.
                SilverButton button = page.GetComponentByID<SilverButton>("2dd71f33-3e7a-40aa-91f8-3b0dc8244f2b");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: KeyTrigger - TrigerAction, button control does not loaded on second form, after pressing key 't' to trigger action (i.e. click on nextButton).");
            });
        }

        /// <summary>
        /// Four event image buttons each run a different trigger on click. The order matters: the
        /// first reveals secondTextBox, the second validates it, the third copies text into it, and
        /// the last submits the form.
        /// </summary>
        [Test]
        public void TriggersTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "a6930162-53bb-11ea-97ff-902b34399dbf");

                // Validation rule on client action and server side eventButtonPreprocess methods.
                SilverTextBox firstTextBox = page.GetComponentByID<SilverTextBox>("afb6e03d-7776-45be-9509-bff020eac391");
                SilverTextBox secondTextBox = page.GetComponentByID<SilverTextBox>("518d6f79-1fe8-452f-bb6d-7d7b0e1fd9cc");
                EventImageButton firstImageButton = page.GetComponentByID<EventImageButton>("897763d6-b80c-4f76-b7c6-df6639122863");
                EventImageButton thirdImageButton = page.GetComponentByID<EventImageButton>("91b00c61-b5bc-4c43-a6fc-957aaba60d57");
                EventImageButton secondImageButton = page.GetComponentByID<EventImageButton>("50de7084-3f3c-4e82-bffe-e444c2ffdae0");
                EventImageButton nextButton = page.GetComponentByID<EventImageButton>("4227c632-a88e-4c89-8bb1-85fafbc15765");

                // The starting state is checked before any click, so the later visible check shows
                // the effect of the first button.
                FrameworkUnitTestAssertion.Assert(secondTextBox.IsHiddenWithWait(), @$"Fail: Second Textbox is not hidden after passing value as false to its 'Initially Visible' property.");
                // This value is what the data flow later copies, so the expected text "Admin" must
                // match it exactly.
                firstTextBox.Text = "Admin";

                firstImageButton.Click();
                // The WithWait variant allows for the visibility rule applying after the click.
                FrameworkUnitTestAssertion.Assert(secondTextBox.IsVisibleWithWait(), @$"Fail: Second Textbox is not visible via visibility rule triggers on eventButtonImage click.");

                secondImageButton.Click();
                // The broken rule is expected to show the same message on both the clicked button
                // and secondTextBox; it is checked before the data flow click, so secondTextBox
                // has not yet received the copied value.
                FrameworkUnitTestAssertion.Assert(secondImageButton.HasValidationWithMessage("Validation Rule Broken:- Second Textbox should contain 'admin'."), @$"Fail: Expected fatal validation is not displayed on eventButtonImage, expected validation as 'Validation Rule Broken:- Second Textbox should contain 'admin'.'.");
                FrameworkUnitTestAssertion.Assert(secondTextBox.HasValidationWithMessage("Validation Rule Broken:- Second Textbox should contain 'admin'."), @$"Fail: Expected fatal validation is not displayed on second textbox, expected validation as 'Validation Rule Broken:- Second Textbox should contain 'admin'.'.");

                // This click runs the data flow checked just below.
                thirdImageButton.Click();

                // DataFlow trigger.
                secondTextBox.AssertUntilTextMatch("Admin", "Fail: SecondTextbox does not value from firstTextbox via dataflow triggers on eventButtonImage click.");

                // nextButton is also an EventImageButton, and clicking it submits the form; after
                // the wait a FlowCompleteDialog is built from the page as the last step.
                nextButton.Click();
                page.WaitForFormSubmit();

                // Goto trigger, displayCompleteDialog is only visible after OnExit goto trigger on Event Button Image executes.
                FlowCompleteDialog dialog = new FlowCompleteDialog(page);
            });
        }

    }
}
