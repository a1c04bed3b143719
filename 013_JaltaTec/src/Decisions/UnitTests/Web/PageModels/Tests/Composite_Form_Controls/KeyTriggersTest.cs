/*
 * Drives a browser test of key triggers set on a form. It opens a flow page, finds a masked text
 * box, a text box and a button by fixed component ids, and checks that each is loaded. It then
 * focuses one control at a time, sends a single key, and asserts the visible result: focus moving
 * to the text box, a required-field message, "Hello" appearing in the text box, and a validation
 * message. The steps must run in this order because each key is sent to whichever control was just
 * focused.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls;

[FrameworkUnitTestCategory("Simple Form Controls")]
[TestFixture]
public class KeyTriggersTest : BaseUnitTest
{
        [Test]
        public void KeyTriggersAtFormLevelTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage _page = new RunFlowPage(driver, "d8e5ec87-4d2c-11eb-9d06-902b34b3f4ae");
                // Waits for the portal spinner so that the component lookups below run against a
                // fully rendered form.
                _page.WaitForPortalSpinner();
            
                MaskedTextBoxCompositeControl maskedTextBoxFromForm = _page.GetComponentByID<MaskedTextBoxCompositeControl>("933e6515-f661-4155-8823-c2d88673ae1f");
                TextBoxCompositeControl textBoxFromForm = _page.GetComponentByID<TextBoxCompositeControl>("528c8227-0fe2-439e-a2de-8ccc72a0e3a5");
                ButtonCompositeControl buttonFromForm = _page.GetComponentByID<ButtonCompositeControl>("46aa3559-a7c4-4c7b-ac72-5dcbdd1fa427");
            
                FrameworkUnitTestAssertion.Assert(maskedTextBoxFromForm.IsLoaded, $"Fail: MaskedTextBox as 'MaskedBox' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textBoxFromForm.IsLoaded, $"Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonFromForm.IsLoaded, $"Fail: ButtonCompositeControl as 'Button' is not loaded on the form");
            
                maskedTextBoxFromForm.SetFocus();
                // Focus is confirmed before typing so that "F" reaches the masked box.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxFromForm.IsActiveWithWait(),$"Fail: MaskedTextBoxCompositeControl does not get focus.");
                maskedTextBoxFromForm.AppendText("F");
     
                // The focus move to the text box is the only evidence that the "F" trigger fired.
                FrameworkUnitTestAssertion.Assert(textBoxFromForm.IsActiveWithWait(),
                    $"Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");

                // Refocuses the text box explicitly before sending "T".
                textBoxFromForm.SetFocus();
                FrameworkUnitTestAssertion.Assert(textBoxFromForm.IsActiveWithWait(),$"Fail: TextBoxCompositeControl does not get focus.");
                textBoxFromForm.AppendText("T");
     
                // "T" should raise the required-field message on the masked box; the check allows
                // up to 10 seconds for it to appear.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxFromForm.HasValidationWithMessage("'MaskedBox' must be specified", TimeSpan.FromSeconds(10)),
                    $"Fail: Key Trigger as Trigger Action  does not get trigger.");
                maskedTextBoxFromForm.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxFromForm.IsActiveWithWait(),$"Fail: MaskedTextBoxCompositeControl does not get focus.");
                maskedTextBoxFromForm.AppendText("P");
     
                // "P" should run a data flow that writes "Hello" into the text box, so the check
                // retries until the text matches.
                textBoxFromForm.AssertUntilTextMatch("Hello",10,"Key Trigger as Run Data Flow does not trigger the data flow");
            
            
                buttonFromForm.SetFocus();
                FrameworkUnitTestAssertion.Assert(buttonFromForm.IsActiveWithWait(),$"Fail: ButtonCompositeControl does not get focus.");
     
                // The button has no text to append to, so the key is sent to it directly.
                buttonFromForm.SendKey("V");
     
                FrameworkUnitTestAssertion.Assert(textBoxFromForm.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)),
                    $"Fail: Key Trigger as Run Validation does not get trigger.");
            });
        }
}
