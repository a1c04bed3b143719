/*
 * Selenium-driven UI tests open a flow by its ID and find controls on the page and inside user
 * control list containers, where each control is addressed by component ID plus a zero-based row
 * index. They then type values or submit the form and assert which fatal, warning or valid
 * messages appear or disappear, and with what custom outline, display and colours. Each test is
 * one long sequence against a single page, so every assertion depends on the values and submits
 * that came before it. Reordering steps or removing a value change will shift which rule state the
 * next assertion sees.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [FrameworkUnitTestCategory("Form Controls", "Form User Controls")]
    [TestFixture]
    public partial class UserControlListContainerTest : BaseUnitTest
    {

        /// <summary>
        /// Covers rules that run on submit and rules that run on value change, for controls in the
        /// list container's two rows and for a text box placed directly on the form.
        /// </summary>
        [Test]
        public void ValidationTest() {
            // The whole test runs inside the lambda that WebTestRunner.RunTest calls with a
            // driver, and every lookup below goes through that driver via the page object.
            WebTestRunner.RunTest((driver) => {
                // The string is the flow ID; the component IDs below only resolve on the form this
                // flow renders.
                var page = new RunFlowPage(driver, "d70f6988-ac40-11e8-9e88-902b34b80ee3");

                // Get Components
                SilverTextBox validationOnFormTxtBox = page.GetComponentByID<SilverTextBox>("308ef951-b1c8-4a4b-8e77-019661610ad8");
                // The submit button is clicked three times in this test, and each click is
                // followed by WaitForFormSubmit before anything is asserted.
                SilverButton btnSubmit = page.GetComponentByID<SilverButton>("884ebabe-4316-49c8-bb1e-7d894a7ca833");
                // Controls inside the container are not found through page but through this
                // container object, which takes a row index as the second argument.
                UserControlListContainer listContainer = page.GetComponentByID<UserControlListContainer>("d7dc371d-cbd3-410f-8fe8-3887eb1debd2");

                // Get each component and assert it is loaded
                SilverTextBox cableTypeTextBox = listContainer.GetComponentByID<SilverTextBox>("a8f0fb47-d93c-4787-93e3-6c221a0d3968", 0);
                // Row index 0 is the first row; the cable type and diameter controls come from it,
                // while band and router type are taken from index 1, the second row.
                FrameworkUnitTestAssertion.Assert(cableTypeTextBox.IsLoaded, "Fail: SilverTextBox showing cable value is not loaded on the 1st row");
                SilverNumberBox diameterNumberBox = listContainer.GetComponentByID<SilverNumberBox>("3e7e1dbe-c3a2-41cb-bcc2-e822f0ab1724", 0);
                FrameworkUnitTestAssertion.Assert(diameterNumberBox.IsLoaded, "Fail: SilverNumberBox showing diameter is not loaded on the 1st row");
                SilverNumberBox bandInGhzNumberbox = listContainer.GetComponentByID<SilverNumberBox>("50826356-31f9-4440-b6db-0dd6a7d4452c", 1);
                FrameworkUnitTestAssertion.Assert(bandInGhzNumberbox.IsLoaded, "Fail: SilverNumberBox showing bandInGhz value is not loaded on the 2nd row");
                SilverTextBox routerTypeTextbox = listContainer.GetComponentByID<SilverTextBox>("b7b6eeb5-7650-4fee-ba3a-8fa8083e9cd9", 1);
                FrameworkUnitTestAssertion.Assert(routerTypeTextbox.IsLoaded, "Fail: SilverTextBox showing routerType value is not loaded on the 2nd row");
                
                // Clear all TextBoxes for validation check
                cableTypeTextBox.Text = Keys.Clear;
                // The submit-time assertions further down expect required-value messages, so all
                // four container fields must carry no usable value before the first click.
                diameterNumberBox.Text = Keys.Clear;
                bandInGhzNumberbox.Text = Keys.Clear;
                routerTypeTextbox.Text = Keys.Clear;

                // Submit the form clicking button.
                btnSubmit.Click();
                // Waiting after the click keeps the validation checks from reading the form as it
                // was before the submit finished.
                page.WaitForFormSubmit();

                // Assert if *fatal* required validations are applied when form is submitted without filling proper values.
                FrameworkUnitTestAssertion.Assert(diameterNumberBox.HasValidationWithMessage("'CabelType.Diameter' must be specified"), "Required validation does not appear on 'CableType.Diameter' numberbox.");
                // This text box sits on the form itself, not in the container, and is never given
                // a value before this point, so its required rule fires on this submit.
                FrameworkUnitTestAssertion.Assert(validationOnFormTxtBox.HasValidationWithMessage("'ValidationTextbox' must be specified"), "Required validation does not appear on validation textbox.");
                // The band rule already fires on submit with an empty value; later it is checked
                // again at value change with 2.00 and 2.5.
                FrameworkUnitTestAssertion.Assert(bandInGhzNumberbox.HasValidationWithMessage("Band size should be greater than 2GHz"), "Required validation does not appear on 'bandInGhzNumberbox' numberbox, when run rule at outcome(button click).");
                // Warnings are read as a list and matched with Any, so the check passes if at
                // least one warning equals this exact text, and extra warnings do not fail it.
                FrameworkUnitTestAssertion.Assert(cableTypeTextBox.GetAllWarningValidations().Any(a => a == "Cabel type should be of 'Twisted Pair' type."), "Warning Validation is not shown on 'CableType' textbox, when run rule at outcome(button click).");

                // Enter values that still break the rules.
                diameterNumberBox.ValueAsDecimal = 20.00m;
                // Both values still break their rules (20.00 is not below 10, and the cable text
                // is not the expected type), and there is no submit here, so the following
                // assertions test the rules that run on value change.
                cableTypeTextBox.Text = "Coaxial Cabel";

                // Show *fatal* required validations as rule return true. 
                FrameworkUnitTestAssertion.Assert(diameterNumberBox.HasValidationWithMessage("Cabel diameter should be less than 10"), "Required validation does not appear on 'CableType.Diameter' numberbox.");
                // The same warning text as at submit time, now produced by the change-time rule.
                FrameworkUnitTestAssertion.Assert(cableTypeTextBox.GetAllWarningValidations().Any(a => a == "Cabel type should be of 'Twisted Pair' type."), "Warning Validation is not shown on 'CableType' textbox, when run rule at value change.");

                // CableType:  Set Values to get the Valid Value message.
                diameterNumberBox.ValueAsDecimal = 5.00m;
                // 5.00 is below 10 and the new cable text names the expected type, so both rules
                // should stop reporting.
                cableTypeTextBox.Text = "Unshielded Twisted Pair";

                // Assert disappearance of *fatal* required validations as rule return false. 
                FrameworkUnitTestAssertion.Assert(diameterNumberBox.WaitUntilAllValidationsGone(), "Fatal validation is displayed though rule evaluates true, when rule run at value change.");
                FrameworkUnitTestAssertion.Assert(cableTypeTextBox.WaitUntilAllValidationsGone(), "Warning validation is displayed though rule evaluates true, when rule run at value change.");

                // BandInGHz: Set Values to get the Valid Value message and check validation of CustomOptions.
                bandInGhzNumberbox.ValueAsDecimal = 2.00m; 

                // Test the Warning CustomOptions.
                bandInGhzNumberbox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 32, 96, 1)", "rgba(255, 255, 102, 1)");

                // Assert *fatal* required validations.
                FrameworkUnitTestAssertion.Assert(bandInGhzNumberbox.HasValidationWithMessage("Band size should be greater than 2GHz"), "Required validation does not appear on 'bandInGhzNumberbox' numberbox, when run rule at value change.");

                // Set Values to get the Valid Value message.
                bandInGhzNumberbox.ValueAsDecimal = 2.5m;

                // Assert disappearance of required validations.
                FrameworkUnitTestAssertion.Assert(bandInGhzNumberbox.WaitUntilAllValidationsGone(), "Fatal validation is displayed though rule evaluates true, when rule run at value change.");

                // RouterType: Set Values to get the Valid Value message and check validation of CustomOptions.
                routerTypeTextbox.Text = "azad";

                // Test the Warning CustomOptions.
                routerTypeTextbox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 112, 192, 1)", "rgba(190, 227, 150, 1)");

                // Assert *fatal* required validations.
                FrameworkUnitTestAssertion.Assert(routerTypeTextbox.HasValidationWithMessage("Router Type should be wireless"), "Required validation does not appear on 'routerTypeTextbox' textbox, when run rule at value change.");

                // Set Values to get the Valid Value message.
                routerTypeTextbox.Text = "wireless";

                // Wait for disappearance of required validations.
                routerTypeTextbox.WaitUntilAllValidationsGone();

                // Test the Valid CustomOptions.
                routerTypeTextbox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(191, 0, 0, 1)", "rgba(147, 226, 255, 1)");

                // Assert *Valid* required validations.
                FrameworkUnitTestAssertion.Assert(routerTypeTextbox.HasValidMessage("All Ok"), "Required valid message does not appear on 'routerTypeTextbox' textbox, when run rule at value change.");

                // Submit the form clicking button.
                btnSubmit.Click();
                // The container rows now hold values that pass their rules, but the form-level
                // text box is still empty, so this submit exercises the form-level and
                // container-level messages.
                page.WaitForFormSubmit();

                // Assert *fatal* required validations. 
                FrameworkUnitTestAssertion.Assert(validationOnFormTxtBox.HasValidationWithMessage("'ValidationTextbox' must be specified"), "Required validation does not appear on validation textbox.");

                // UserControl: Assert *fatal* required validations. 
                FrameworkUnitTestAssertion.Assert(listContainer.HasValidationWithMessage("Textbox value should be admin"), "Required validation does not appear on validation textbox when rule run at outcome(button click).");

                // Assert disappearance of all validation on valid values (enter value).
                validationOnFormTxtBox.Text = "admin";

                // Assert disappearance of validations. 
                FrameworkUnitTestAssertion.Assert(validationOnFormTxtBox.WaitUntilAllValidationsGone(), "Fatal validation is displayed though rule evaluates true, when rule run at value change.");

                // UserControl: Assert disappearance of required validations. 
                FrameworkUnitTestAssertion.Assert(listContainer.WaitUntilAllValidationsGone(), "Fatal validation is displayed though rule evaluates true, when rule run at value change.");

                // Reset to initial screen state.
                btnSubmit.Click();
                // The wait after this last click means the lambda does not return while the submit
                // is still in progress.
                page.WaitForFormSubmit();
            });
        }

        /// <summary>
        /// Uses a second flow whose container has two rows: the first row's rules are set on the
        /// controls themselves, and the second row's messages are bound at form level. A third
        /// container is checked once for the option that shows the valid message only after the
        /// field is filled in. The test asserts when each rule first shows (start up, value change
        /// or submit) and the custom styling for the fatal, warning and valid states.
        /// </summary>
        [Test]
        public void CustomValidationTest() {
            // Runs as a separate browser session from ValidationTest, with its own page on a
            // different flow ID.
            WebTestRunner.RunTest((driver) => {
                var page = new RunFlowPage(driver, "f0fd7625-15ba-11ea-9c52-e0d55e923878");
                // The container's IsLoaded check comes first, because every row lookup below goes
                // through this object.
                UserControlListContainer componentControlListContainer = page.GetComponentByID<UserControlListContainer>("b0e2ad5a-592b-47ea-ab0e-e035b61f91c6");
                FrameworkUnitTestAssertion.Assert(componentControlListContainer.IsLoaded, "Fail: UserControlListContainer is not loaded on the form");

                // This button is clicked only once, for the on-change fatal box in the second row
                // near the end.
                SilverButton submit = page.GetComponentByID<SilverButton>("afeb92b9-3def-4533-ba08-fe8d97dd0000");

                // 1st row
                SilverTextBox fatalOnControlTextBox = componentControlListContainer.GetComponentByID<SilverTextBox>("07259e8c-e212-47fe-bc2a-a4e3bef703cc", 0);
                // All three first-row boxes use row index 0; the second-row boxes below use index
                // 1.
                SilverTextBox warningOnControlTextBox = componentControlListContainer.GetComponentByID<SilverTextBox>("a1d0f466-d224-4019-b7db-5c6c76049ee9", 0);
                SilverTextBox validOnControlTextBox = componentControlListContainer.GetComponentByID<SilverTextBox>("7676a989-c131-4e27-b082-573cb3968b4a", 0);
                FrameworkUnitTestAssertion.Assert(fatalOnControlTextBox.IsLoaded, "Fail: SilverTextBox as 'fatalOnControl' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(warningOnControlTextBox.IsLoaded, "Fail: SilverTextBox as 'warningOnControl' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(validOnControlTextBox.IsLoaded, "Fail: SilverTextBox as 'validOnControl' is not loaded on the 1st row");

                // 2nd row (has form level validation messages bind)
                SilverTextBox fatalFromFormTextBox = componentControlListContainer.GetComponentByID<SilverTextBox>("bedfe89c-a4d8-4bd7-9aae-432a1cde9e3b", 1);
                SilverTextBox warningFromFormTextBox = componentControlListContainer.GetComponentByID<SilverTextBox>("417e64b7-b3c8-461f-ac8c-0954100e506d", 1);
                SilverTextBox validFromFormTextBox = componentControlListContainer.GetComponentByID<SilverTextBox>("e19891c7-b847-41b4-9515-7f862f73561b", 1);
                FrameworkUnitTestAssertion.Assert(fatalFromFormTextBox.IsLoaded, "Fail: SilverTextBox as 'fatalFromForm' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(warningFromFormTextBox.IsLoaded, "Fail: SilverTextBox as 'warningFromForm' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(validFromFormTextBox.IsLoaded, "Fail: SilverTextBox as 'validFromForm' is not loaded on the 2nd row");

                // Fatal on Start up
                FrameworkUnitTestAssertion.Assert(fatalOnControlTextBox.HasValidations(), "Fail: Text-box labeled 'On Start Up - Fatal' expected to have fatal validation on form start up");
                FrameworkUnitTestAssertion.Assert(fatalOnControlTextBox.HasValidationWithMessage("Name must be 'admin'"), "Fail: Text-box labeled 'On Start Up - Fatal' does not have expected validation message");
                // The same outline, display and two colour strings are asserted for every fatal
                // state in this test.
                fatalOnControlTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 204, 204, 1)");
                // "admin" is the value that satisfies this rule; the next line waits for the fatal
                // message to clear before the valid message is checked.
                fatalOnControlTextBox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(fatalOnControlTextBox.WaitUntilAllValidationsGone(), "Fail: Text-box labeled 'On Start Up - Fatal' expected have no validation after submitting valid value");
                FrameworkUnitTestAssertion.Assert(fatalOnControlTextBox.HasValidMessage("This is valid"), "Fail: Text-box labeled 'On Start Up - Fatal' expected to have valid message");
                // After the fix the box switches to the valid styling; this same pair of colour
                // strings is asserted for every valid state in this test.
                fatalOnControlTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 176, 80, 1)", "rgba(188, 255, 219, 1)");

                // warning on Change
                // Text box is loaded with initial warning validation message. ClientSide validation wont run until some change takes place in front end. So this assertion must be false
                FrameworkUnitTestAssertion.Assert(!warningOnControlTextBox.HasValidations(), "Fail: Text-box labeled 'On Change - Warning' expected to have no validation on start up");
                // Any value other than "admin" breaks this rule, and the edit is what makes the
                // change-time rule run for the first time.
                warningOnControlTextBox.Text = "invalid";
                FrameworkUnitTestAssertion.Assert(warningOnControlTextBox.HasWarningValidations(), "Fail: Text-box labeled 'On Change - Warning' expected to have no warning validation on after submitting invalid value");
                FrameworkUnitTestAssertion.Assert(warningOnControlTextBox.HasValidationWithMessage("Expected name is 'admin'"), "Fail: Text-box labeled 'On Change - Warning' does not have expected validation message");
                // This is the only box in the file checked with an Underline outline; all the
                // other AssertCustomValidation calls expect Surround.
                warningOnControlTextBox.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.IconAndText, "rgba(146, 208, 80, 1)", "rgba(255, 242, 204, 1)");
                // Entering the expected name clears the warning, and no valid message is asserted
                // for this box.
                warningOnControlTextBox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(warningOnControlTextBox.WaitUntilAllValidationsGone(), "Fail: Text-box labeled 'On Change - Warning' expected to have no validations after submitting valid value");

                // valid on start-up
                FrameworkUnitTestAssertion.Assert(validOnControlTextBox.HasValidMessage("This is valid"), "Fail: Text-box labeled 'On Start up - Valid' expected to have valid message on form start up");
                validOnControlTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 176, 80, 1)", "rgba(188, 255, 219, 1)");

                // Submit the value that make it invalid
                validOnControlTextBox.Text = "admin";

                // Expected fatal validation
                FrameworkUnitTestAssertion.Assert(validOnControlTextBox.HasValidationWithMessage("Value cant be 'admin'"), "Fail: Text-box labeled 'On Start up - Valid' expected to have fatal validation message after submitting invalid value");
                // The same fatal styling as the first-row fatal box, applied after the valid state
                // turns into a fatal one.
                validOnControlTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 204, 204, 1)");

                // Submitted value that make it valid
                validOnControlTextBox.Text = "user";
                // "user" is not "admin", so the fatal message must clear again.
                FrameworkUnitTestAssertion.Assert(validOnControlTextBox.WaitUntilAllValidationsGone(), "Fail: Text-box labeled 'On Start up - Valid' expected to have no validation message after submitting valid value");

                // Show Valid Message depends on value getting filled in.
                UserControlListContainer componentControlListContainer3 = page.GetComponentByID<UserControlListContainer>("e20478ca-5b5a-47c5-ba24-1a18b5df8e66");
                SilverTextBox fatalFromFormTextBox3 = componentControlListContainer3.GetComponentByID<SilverTextBox>("7ab20f84-c883-447b-a007-519716fe440d", 0);
                // The assertion is negated: the box has not been filled in yet, so "This is valid"
                // must not appear.
                FrameworkUnitTestAssertion.Assert(!fatalFromFormTextBox3.HasValidMessage("This is valid"), "Fail: Text-box labeled 'Only Show Valid Message When FilledIn : ON' does show valid message even when it is not filled yet.");
                // Alternate Fatal Valid UserControl 2nd row
                FrameworkUnitTestAssertion.Assert(validFromFormTextBox.HasValidMessage("This is valid"), "Fail: Text-box labeled 'On Start up - Valid' expected to have valid message on form start up");
                validFromFormTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 176, 80, 1)", "rgba(188, 255, 219, 1)");

                // Submit the value that make it invalid
                validFromFormTextBox.Text = "admin";

                // Expected fatal validation
                FrameworkUnitTestAssertion.Assert(validFromFormTextBox.HasValidationWithMessage("Value cant be 'admin'"), "Fail: Text-box labeled 'On Start up - Valid' expected to have fatal validation message after submitting invalid value");
                // The same fatal styling as in the first row is expected, even though these
                // messages are bound at form level.
                validFromFormTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 204, 204, 1)");

                // Submitted value that make it valid
                validFromFormTextBox.Text = "user";
                // Clears on "user" in the same way as the first-row valid box.
                FrameworkUnitTestAssertion.Assert(validFromFormTextBox.WaitUntilAllValidationsGone(), "Fail: Text-box labeled 'On Start up - Valid' expected to have no validation message after submitting valid value");

                // On Change, Warning - Form Level
                FrameworkUnitTestAssertion.Assert(warningFromFormTextBox.HasWarningValidations(), "Fail: Text-box labeled 'On Start Up - Warning' expected to have no warning validation on after submitting invalid value");
                FrameworkUnitTestAssertion.Assert(warningFromFormTextBox.HasValidationWithMessage("Expected value is 'admin'"), "Fail: Text-box labeled 'On Start Up - Warning' does not have expected validation message");
                // This warning box uses a Surround outline and a different first colour from the
                // first-row warning box, while the second colour string is the same.
                warningFromFormTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 192, 0, 1)", "rgba(255, 242, 204, 1)");
                warningFromFormTextBox.Text = "admin";
                // "admin" is the expected value, so the warning must clear after it is entered.
                FrameworkUnitTestAssertion.Assert(warningFromFormTextBox.WaitUntilAllValidationsGone(), "Fail: Text-box labeled 'On Start Up - Warning' expected to have no validations after submitting valid value");

                // On Change, Fatal - Component Level
                FrameworkUnitTestAssertion.Assert(!fatalFromFormTextBox.HasValidations(), "Fail: Text-box labeled 'On Change - Fatal' expected to have no validation on form start up");
                // Clicking submit is what makes the fatal message appear here, and the next line
                // asserts it right after the click.
                submit.Click();
                FrameworkUnitTestAssertion.Assert(fatalFromFormTextBox.HasValidationWithMessage("Name must be 'admin'"), "Fail: Text-box labeled 'On Change - Fatal' does not have expected validation message");
                fatalFromFormTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 204, 204, 1)");
                // Entering "admin" satisfies the rule, so the fatal message should clear and the
                // valid message should take its place.
                fatalFromFormTextBox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(fatalFromFormTextBox.WaitUntilAllValidationsGone(), "Fail: Text-box labeled 'On Change - Fatal' expected have no validation after submitting valid value");
                FrameworkUnitTestAssertion.Assert(fatalFromFormTextBox.HasValidMessage("This is valid"), "Fail: Text-box labeled 'On Change - Fatal' expected to have valid message");
                // The final check is that the box has switched to the same valid styling asserted
                // for the first-row boxes.
                fatalFromFormTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 176, 80, 1)", "rgba(188, 255, 219, 1)");
            });
        }
    }
}
