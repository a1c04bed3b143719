/*
 * Runs browser tests of how form rules behave when an outcome path is taken. Each test types into
 * text box 1 so that text box 2 appears, then expects a fatal validation message on both text box
 * 2 and the Next button. That message stays until text box 2 holds the required value.
 * OutcomePathTriggerByOutcomeRule then moves forward, returns with Previous, and repeats the
 * checks after an event button refills text box 1 through a data flow.
 * OutcomePathTriggerByKeyTrigger runs the same checks on two forms; its assertion messages tie
 * them to a trigger on the control and a trigger on the form.
 */
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Miscellaneous
{
    [FrameworkUnitTestCategory("Form Controls", "Form Rules")]
    [TestFixture]
    public class RuleExecutionOnSequenceTest : BaseUnitTest
    {
        [Test]
        public void OutcomePathTriggerByOutcomeRule()
        {
            WebTestRunner.RunTest(
            (RemoteWebDriver driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "426369d9-7428-11ea-9cb9-902b34b3f4ae");

                // Waits for the loading spinner before any lookup, so the first component lookups
                // run against a loaded form.
                runFlowPage.WaitForPortalSpinner();

                SilverTextBox firstTextBox = runFlowPage.GetComponentByID<SilverTextBox>("73f0347c-ac13-4071-a5b8-7ec9438b84a3");
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded, "Fail: Text box 1 is not displayed on the first form.");

                SilverButton button = runFlowPage.GetComponentByID<SilverButton>("b393198d-dbd2-450d-b84f-1d05daa2e6a1");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Next button is not displayed on the first form.");

                firstTextBox.Text = "admin";
                // Typing into text box 1 sends the form round for rule evaluation; the test waits
                // for that before looking up text box 2, which only shows once the rule has run.
                runFlowPage.WaitForFormSubmit();
  
                SilverTextBox secondTextBox = runFlowPage.GetComponentByID<SilverTextBox>("a22ac22b-7df4-4509-9f15-8daed9cee535");
                FrameworkUnitTestAssertion.Assert(secondTextBox.IsVisibleWithWait(), "On 1st form: TextBox 2 is expected to get visible when valid value is provided on the TextBox 1 and rule evaluates true,");

                // Text box 2 has just appeared without the required value, so the validation rule
                // must already report on both the box and the Next button.
                FrameworkUnitTestAssertion.Assert(secondTextBox.HasValidationWithMessage("Validation Rule Broken - Text Box 2 Should Contain Value As Admin", null), "Fatal Validation is not shown on TextBox 2 when validation rule gets trigger via outcome rule and validation rule evaluates false");
                FrameworkUnitTestAssertion.Assert(button.HasValidationWithMessage("Validation Rule Broken - Text Box 2 Should Contain Value As Admin", null), "Fatal Validation is not shown on Next Button when validation rule gets trigger via outcome rule and validation rule evaluates false as textBox 2 does not have value as admin");

                // Entering the required value lets the Next click pass validation and move to the
                // second form.
                secondTextBox.Text = "admin";

                button.Click();

                runFlowPage.WaitForFormSubmit();
                // Looked up after the submit, because the Previous and Done buttons exist only on
                // the second form.
                SilverPreviousButton silverPreviousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("ce02dc67-b5a2-4d4e-bd2c-5e9ee29c35c8");
                FrameworkUnitTestAssertion.Assert(silverPreviousButton.IsLoaded, "Fail: Previous button is not displayed on the second form.");

                SilverButton dondeButton = runFlowPage.GetComponentByID<SilverButton>("6cac00c1-3a41-400e-aecb-242e73e1559c");
                FrameworkUnitTestAssertion.Assert(dondeButton.IsLoaded, "Fail: Done button is not displayed on the second form.");
                
                silverPreviousButton.Click();
                runFlowPage.WaitForFormSubmit();

                // The earlier references are replaced with fresh lookups, since they were taken
                // from the first form before the test moved away from it.
                firstTextBox = runFlowPage.GetComponentByID<SilverTextBox>("73f0347c-ac13-4071-a5b8-7ec9438b84a3");
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded, "Fail: Text box 1 is not displayed on the first form.");

                button = runFlowPage.GetComponentByID<SilverButton>("b393198d-dbd2-450d-b84f-1d05daa2e6a1");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Next button is not displayed on the first form.");

                SilverEventButton eventButton = runFlowPage.GetComponentByID<SilverEventButton>("42788e56-2405-42fd-89e5-33c0ed9d05d2");
                FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, "Fail: Event button is not displayed on the first form.");
                
                // The event button is expected to run a data flow that writes the value into text
                // box 1, without the user typing it.
                eventButton.Click();

                runFlowPage.WaitForFormSubmit();
                // The data flow's value arrives after the click, so this check retries until text
                // box 1 matches rather than reading it once.
                firstTextBox.AssertUntilTextMatch("admin", "Data flow does not get trigger via event button. Text Box 1 value does not get value expected value via data flow.");

                // The earlier text box 2 reference is looked up again after the event button's
                // submit, like the other controls after returning.
                secondTextBox = runFlowPage.GetComponentByID<SilverTextBox>("a22ac22b-7df4-4509-9f15-8daed9cee535");
                FrameworkUnitTestAssertion.Assert(secondTextBox.IsVisibleWithWait(), "On 1st form: TextBox 2 is expected to get visible when valid value is provided on the TextBox 1 and rule evaluates true,");

                // These checks match the first pass, so text box 2 is expected to lack the
                // required value again after returning to this form.
                FrameworkUnitTestAssertion.Assert(secondTextBox.HasValidationWithMessage("Validation Rule Broken - Text Box 2 Should Contain Value As Admin", null), "Fatal Validation is not shown on TextBox 2 when validation rule gets trigger via outcome rule and validation rule evaluates false");
                FrameworkUnitTestAssertion.Assert(button.HasValidationWithMessage("Validation Rule Broken - Text Box 2 Should Contain Value As Admin", null), "Fatal Validation is not shown on Next Button when validation rule gets trigger via outcome rule and validation rule evaluates false as textBox 2 does not have value as admin");
            }, null, false);
        }

        [Test]
        public void OutcomePathTriggerByKeyTrigger()
        {
            WebTestRunner.RunTest(
            (RemoteWebDriver driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "5b76dade-8532-11ea-9cc1-902b34b3f4ae");

                runFlowPage.WaitForPortalSpinner();

                SilverTextBox firstTextBox = runFlowPage.GetComponentByID<SilverTextBox>("73f0347c-ac13-4071-a5b8-7ec9438b84a3");
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded, "Fail: First Form: Textbox 1 is not displayed on the form.");

                SilverButton button = runFlowPage.GetComponentByID<SilverButton>("b393198d-dbd2-450d-b84f-1d05daa2e6a1");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: First Form: Next button is not displayed on the form.");

                // The typed value differs from the one used in the other test, yet text box 2 is
                // still expected to appear.
                firstTextBox.Text = "admins";
                runFlowPage.WaitForFormSubmit();

                SilverTextBox secondTextBox = runFlowPage.GetComponentByID<SilverTextBox>("a22ac22b-7df4-4509-9f15-8daed9cee535");
                FrameworkUnitTestAssertion.Assert(secondTextBox.IsVisibleWithWait(), "Fail: First Form: TextBox 2 is expected to get visible when valid value is provided on the TextBox 1 and rule evaluates true,");

                FrameworkUnitTestAssertion.Assert(secondTextBox.HasValidationWithMessage("Validation Rule Broken - Text Box 2 Should Contain Value As Admin", null), "Fail: First Form: Fatal Validation is not shown on TextBox 2 when validation rule evaluates false where validation rule gets trigger via outcome path which gets trigger by key trigger applied at control level.");
                FrameworkUnitTestAssertion.Assert(button.HasValidationWithMessage("Validation Rule Broken - Text Box 2 Should Contain Value As Admin", null), "Fail: First Form: Fatal Validation is not shown on Next Button when validation rule gets trigger via key trigger applied at control level and validation rule evaluates false as textBox 2 does not have value as admin");

                secondTextBox.Text = "admin";

                button.Click();
                runFlowPage.WaitForFormSubmit();
 
                // The second form uses its own control IDs; the same variables are reused to hold
                // its text boxes and Next button.
                firstTextBox = runFlowPage.GetComponentByID<SilverTextBox>("99278e0e-bd8a-4386-ada5-e725b171cd5a");
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded, "Fail: Second Form: Textbox 1 is not displayed on the form.");

                button = runFlowPage.GetComponentByID<SilverButton>("fc395943-7433-4829-bcdb-4fe9c1a9bd40");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Second Form: Next button is not displayed on the form.");

                // Repeats the first form's step on the second form: typing, waiting for the round
                // trip, then looking up text box 2.
                firstTextBox.Text = "admins";
                runFlowPage.WaitForFormSubmit();

                secondTextBox = runFlowPage.GetComponentByID<SilverTextBox>("856508ae-c17b-4234-95ef-9cbcbf8af38f");
                FrameworkUnitTestAssertion.Assert(secondTextBox.IsVisibleWithWait(), "Fail: Second Form: TextBox 2 is expected to get visible when valid value is provided on the TextBox 1 and rule evaluates true,");

                // The assertions are the same as on the first form; only their messages differ,
                // naming a form-level trigger instead of a control-level one.
                FrameworkUnitTestAssertion.Assert(secondTextBox.HasValidationWithMessage("Validation Rule Broken - Text Box 2 Should Contain Value As Admin", null), "Fail: Second Form: Fatal Validation is not shown on TextBox 2 when validation rule evaluates false where validation rule gets trigger via outcome path which gets trigger by key trigger applied at form level.");
                FrameworkUnitTestAssertion.Assert(button.HasValidationWithMessage("Validation Rule Broken - Text Box 2 Should Contain Value As Admin", null), "Fail: Second Form: Fatal Validation is not shown on Next Button when validation rule gets trigger via key trigger applied at form level and validation rule evaluates false as textBox 2 does not have value as admin");
            }, null, false);
        }
    }
}
