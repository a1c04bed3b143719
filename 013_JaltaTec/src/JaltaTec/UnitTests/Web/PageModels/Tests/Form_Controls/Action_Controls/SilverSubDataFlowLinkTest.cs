/*
 * Selenium-driven UI tests for the sub data flow link control, run as NUnit tests. Each test
 * passes a lambda to WebTestRunner.RunTest, which gives it a driver. The lambda starts a flow
 * through RunFlowPage using a flow ID, looks up page-model controls by their component IDs, acts
 * on them, and checks the results with FrameworkUnitTestAssertion. Moving to another form always
 * follows the same order: click a link or button, call WaitForFormSubmit, and only then look up
 * the controls of the new form. The tests share no fields, and each one starts its own flow.
 */
using System;

using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Linq;
using Welnotec.Components;
using NUnit.Framework;
using TorveNor.Design.Properties;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverCheckBoxList = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCheckBoxList;
using SilverDynamicDataGrid = JaltaTec.UnitTests.Web.PageModels.Controls.SilverDynamicDataGrid;
using SilverEventButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventButton;
using SilverRadioButtonList = JaltaTec.UnitTests.Web.PageModels.Controls.SilverRadioButtonList;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// The category attribute files this fixture under both category names, and TestFixture lets
    /// NUnit find the class; every test below runs on its own.
    /// </summary>
    [FrameworkUnitTestCategory(new[] { "Form Controls", "Form Action Controls" })]
    [TestFixture]
    public class SilverSubDataFlowLinkTest : BaseUnitTest
    {
        // Exercises most of the link's behaviour on one flow: loading, visibility, semantic
        // markup, text with special characters, opening and submitting the sub dialog, return of
        // focus after cancelling, tab order, and link text fed by data flow.
        [Test]
        public void BasicTest()
        {
            // The whole scenario runs inside the lambda. Every control is reached through the page
            // model built from the driver it receives.
            WebTestRunner.RunTest(driver =>
            {
                // The string picks which flow is started. All later GetComponentByID calls search
                // the form this flow is currently showing.
                var moduleFlowPage = new RunFlowPage(driver, "1c0605cc-b98c-11e7-9bfc-902b34cef3f9");
                // textbox1 is looked up now, on the main form, and is read again only after the
                // sub dialog has been submitted and the main form is back.
                var textbox1 = moduleFlowPage.GetComponentByID<SilverTextBox>("85b778b5-28bf-4fe6-964f-1130fdf1055a");
                // This is the first link. Every focus check later in this test expects focus to
                // come back to this link, whichever of the two links opened the dialog.
                SilverSubDataFlowLink subDataFlowLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("c2761375-facd-4505-b134-874fcf8c325e");

                // IsLoaded is read as a property, with no wait. The visibility check below uses
                // the waiting form instead.
                FrameworkUnitTestAssertion.Assert(subDataFlowLink.IsLoaded, "Fail: 'Sub Data Flow Link' is not loaded on 'Basic Main Form'.");

                // The second link on the same form. It is used later to check tab order and which
                // control gets focus back after its dialog is cancelled.
                SilverSubDataFlowLink anotherSubDataFlowLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("64efe34f-f312-48a9-b5c2-f22f1edd0218");

                // ASSERTION : IS LOADED CHECK
                FrameworkUnitTestAssertion.Assert(anotherSubDataFlowLink.IsLoaded, "Fail: 'Sub Data Flow Link' second is not loaded on 'Basic Main Form'.");

                // ASSERTION : IS VISIBLE CHECK
                FrameworkUnitTestAssertion.Assert(subDataFlowLink.IsVisibleWithWait(), "'Sub Data Flow Link' is not visible on 'Basic Main Form'.");

                // ASSERTION : SUB DIALOG IS SEMANTIC CHECK
                FrameworkUnitTestAssertion.Assert(subDataFlowLink.IsSemantic(), "Fail: Sub-Dialog Link button is not semantic control.");

                // ASSERTION : GIVEN TEXT TO BUTTON
                subDataFlowLink.AssertUntilTextMatch("Sub Dialog Link (With Set Focus on Previous Control property) \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Fail: Given text with special character is not displayed on sub data flow link.");

                // CLICK SUB DIALOG LINK
                subDataFlowLink.Click();
                // The radio list and the buttons looked up next belong to the sub form, so they
                // are fetched only after this wait.
                moduleFlowPage.WaitForFormSubmit();

                // The variable is named like a checkbox list, but it is typed and driven as
                // SilverRadioButtonList, with its value set by item text through SelectedItem.
                var checkbox1List = moduleFlowPage.GetComponentByID<SilverRadioButtonList>("a8764215-a92f-4ade-a10e-06e7bc3668a2");
                // Submit and cancel on the sub form. RunAtStartupTest looks up controls with these
                // same IDs.
                var submitButton = moduleFlowPage.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                // This first cancel instance is checked for loading only. Each later cancel is
                // looked up again after its dialog opens.
                var cancelButton = moduleFlowPage.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");

                // ASSERTION : CHECK FOR LOADING
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as 'submit' is not loaded on the form.");
                // ASSERTION : CHECK FOR LOADING
                FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, "Fail: SilverButton as 'cancel' is not loaded on the form.");

                // ASSERTION FOR NEW FORM
                FrameworkUnitTestAssertion.Assert(checkbox1List.IsVisibleWithWait(), "'Account Id Radio Button List' is not visible on 'Basic Sub Data Form'.");
                // Reads HelpMessage from the first link, an object fetched on the main form, while
                // the sub form is shown. It compares the value with WebTestConstants.HelpMessage
                // and puts both values in the failure text.
                FrameworkUnitTestAssertion.Assert(subDataFlowLink.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + subDataFlowLink.HelpMessage + "'");

                // CHECKBOX LIST
                var selectedItem = "ADMINISTRATOR ACCOUNT";
                // The same string is expected in textbox1 after the submit. That shows the chosen
                // value travels from the sub form back into the main form.
                checkbox1List.SelectedItem = selectedItem;

                // ASSERTION FOR MAIN FORM
                submitButton.Click();
                // Wait for the main form to come back. Only then is textbox1 checked, with a
                // 2-second retry window instead of the default.
                moduleFlowPage.WaitForFormSubmit();

                // TO ASSERT VARIABLE GET SET
                textbox1.AssertUntilTextMatch(selectedItem, "TextBox on basic form: account id does not matched with selected account id", TimeSpan.FromSeconds(2));

                // CHECKING SET FOCUS ON NEXT
                textbox1.SetFocus();
                // Focus is put on the textbox first, so the focus checks after the next open and
                // cancel start from a known control.
                FrameworkUnitTestAssertion.Assert(textbox1.IsActiveWithWait(), "Fail: TextBox is not focused, after setting focus on TextBox.");

                // Opens the sub dialog a second time from the first link. This round ends with
                // cancel instead of submit.
                subDataFlowLink.Click();
                // Wait for the sub form before its cancel button is looked up.
                moduleFlowPage.WaitForFormSubmit();

                // The cancel button is fetched again by the same ID each time the sub form is
                // reopened, rather than reusing the instance from an earlier opening.
                cancelButton = moduleFlowPage.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                // Cancelling closes the sub form without the submit path, so nothing is mapped
                // back to textbox1 on this round.
                cancelButton.Click();
                // Wait until the main form is back before checking which control has focus.
                moduleFlowPage.WaitForFormSubmit();
                // After cancel, focus must be on the first link and not on textbox1, even though
                // textbox1 was focused just before the link was clicked.
                FrameworkUnitTestAssertion.Assert(subDataFlowLink.IsActiveWithWait(), "Fail: first subDataFlowLink is not focused, after closing Sub Dialog Data Flow which is opened by clicking on subDataFlowLink, even when 'Set Focus on Previous Control' property is set as False for first sub dialog link. ");

                // The same open-and-cancel round, now started from the second link.
                anotherSubDataFlowLink.Click();
                // Wait for the sub form that the second link opens.
                moduleFlowPage.WaitForFormSubmit();

                // Fetched again for the form the second link opened.
                cancelButton = moduleFlowPage.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                // Cancelling this dialog should trigger the focus handling tied to the second
                // link.
                cancelButton.Click();
                // Wait for the main form before checking focus.
                moduleFlowPage.WaitForFormSubmit();
                // Even though the second link opened this dialog, the expected focused control is
                // still the first link.
                FrameworkUnitTestAssertion.Assert(subDataFlowLink.IsActiveWithWait(), "Fail:first subDataFlowLink is not focused, after closing Sub Dialog Data Flow which is opened by clicking on SecondsubDataFlowLink, even when 'Set Focus on Previous Control' property is set as True for second sub dialog link. ");

                // USE TAB TO SET FOCUS ON NEXT SUBDATAFLOW LINK
                subDataFlowLink.Tabout();
                // Tabbing out of the first link must land on the second link. This wait is 5
                // seconds instead of the default.
                FrameworkUnitTestAssertion.Assert(anotherSubDataFlowLink.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: secondsubDataFlowLink is not focused, after setting focus on it using tab from first subDataFlowLink");

                // Opens the dialog from the second link again, now that focus reached it by
                // keyboard instead of from the main form's starting state.
                anotherSubDataFlowLink.Click();
                // Wait for the sub form before fetching its cancel button.
                moduleFlowPage.WaitForFormSubmit();

                // Same re-lookup of cancel as in the earlier rounds.
                cancelButton = moduleFlowPage.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                // Third cancel in this test.
                cancelButton.Click();
                // Wait for the main form before the focus check.
                moduleFlowPage.WaitForFormSubmit();
                // The expected result matches the earlier round, even though focus was on the
                // second link before it was clicked.
                FrameworkUnitTestAssertion.Assert(subDataFlowLink.IsActiveWithWait(), "Fail:first subDataFlowLink is not focused, after closing Sub Dialog Data Flow which is opened by clicking on SecondsubDataFlowLink, even when 'Set Focus on Previous Control' property is set as True  for second sub dialog link. ");

                // init data flow execution.
                SilverButton clickScriptButton = moduleFlowPage.GetComponentByID<SilverButton>("c074cccb-d74d-41f2-9e7f-0122ad9374fa");
                // Clicking this button starts the data flow execution named in the comment above.
                // The textbox and links read next come from the form it leads to.
                clickScriptButton.Click();
                // Wait for that form before looking up its controls.
                moduleFlowPage.WaitForFormSubmit();
                // Textbox on the data-flow form. The links checked below take their text from its
                // value.
                var dataFlowTextbox = moduleFlowPage.GetComponentByID<SilverTextBox>("8aaed747-98e7-4c71-9f18-87eae92abeba");
                // Checked for loading before its text is set.
                FrameworkUnitTestAssertion.Assert(dataFlowTextbox.IsLoaded, "Fail : TextBox is not loaded yet.");
                // Despite its variable name, this control is a sub data flow link, not a button.
                var flowSubDialogButton = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("f85b50d5-8863-4607-ad5c-82eb8eab367d");
                // Confirms the link exists before its text is polled.
                FrameworkUnitTestAssertion.Assert(flowSubDialogButton.IsLoaded, "Fail : Sub dialog linkButton has not loaded yet.");

                // Setting the text fires the textbox change event. The data flow then copies
                // "Hello" into the link's text, so the assertion below polls until the text
                // arrives.
                dataFlowTextbox.Text = "Hello";
                // AssertUntilTextMatch retries until the text matches, which allows for the delay
                // between the change event and the update.
                flowSubDialogButton.AssertUntilTextMatch("Hello", "Fail: SubDialogLinkButton text does not match when it gets value from TextBox via data flow which triggers on TextBox value change event.");

                // A second link on the same form. It is looked up under the name
                // lebelSubDialogButton.
                var lebelSubDialogButton = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("4bc70f59-c726-4e02-a308-8aab78cdc68f");
                // Same loading check as the first link on this form.
                FrameworkUnitTestAssertion.Assert(lebelSubDialogButton.IsLoaded, "Sub dialog linkButton has not loaded yet.");

                // Also expected to read "Hello" once the textbox value is set; the failure text
                // ties this link's value to a data name.
                lebelSubDialogButton.AssertUntilTextMatch("Hello", "Fail : Expected subDialogLinkButton constant value, is not matching with Data Name.");
            });
        }

        // Checks keys bound to the link: 'r' raises one fatal validation, 'd' clears it once the
        // input box holds an accepted value and copies input to output, 'f' moves focus to the
        // input box, and 't' moves to a second form.
        [Test]
        public void KeyTriggersTest()
        {
            // Runs the key-trigger scenario inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                // ValidationRuleTest starts this same flow and looks up the same link, textboxes
                // and submit button by the same IDs.
                var moduleFlowPage = new RunFlowPage(driver, "1c0605c4-b98c-11e7-9bfc-902b34cef3f9");
                // Source textbox. The 'd' key is expected to copy its value into the output
                // textbox.
                var inputTextbox = moduleFlowPage.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                // Target textbox, compared with the input after 'd'.
                var outputTextbox = moduleFlowPage.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");

                // Both textboxes must load before keys are sent.
                FrameworkUnitTestAssertion.Assert(inputTextbox.IsLoaded, "Fail: SilverTextBox as 'inputTextBox' is not loaded on the form.");
                // Output textbox loading check.
                FrameworkUnitTestAssertion.Assert(outputTextbox.IsLoaded, "Fail: SilverTextBox as 'outputTextBox' is not loaded on the form.");

                // The link that receives every key in this test.
                var subDialogLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("9ec4d89a-8bf3-4f72-b5ee-d9031031b714");
                // Checked for loading before any key is sent.
                FrameworkUnitTestAssertion.Assert(subDialogLink.IsLoaded, "Fail: SilverSubDataFlowLink as 'subDialogLink' is not loaded on the form.");

                // Fetched and checked for loading, but this test never clicks it.
                SilverButton submitButton = moduleFlowPage.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");

                // Loading check for the submit button.
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as 'submitButton' is not loaded on the form.");
                // The link must be visible before it is focused and sent keys.
                FrameworkUnitTestAssertion.Assert(subDialogLink.IsVisibleWithWait(), "'Sub Dialog Link' is not visible on 'Key Triggers And Validation Form 1'.");

                // SetFocus comes before SendKey so the key press goes to the link.
                subDialogLink.SetFocus();
                // 'r' is sent while the input textbox is still empty.
                subDialogLink.SendKey("r");
                // Exactly one fatal validation is expected: zero or two both fail this check.
                FrameworkUnitTestAssertion.Assert(subDialogLink.GetAllFatalValidations().Length == 1, "Sub dialog link does not have validation after triggering 'r' key.");

                // The 'd' outcome below depends on this value being in the input box first.
                inputTextbox.Text = "decisions";

                // Focus is put back on the link, since typing into the textbox may have moved it.
                subDialogLink.SetFocus();
                // 'd' is sent after the input box was filled.
                subDialogLink.SendKey("d");
                // The 'd' trigger must clear the fatal validation left by 'r', bringing the count
                // to zero.
                FrameworkUnitTestAssertion.Assert(subDialogLink.GetAllFatalValidations().Length == 0, "Sub dialog link still have validation after triggering 'd' key.");
                // Compares the two textboxes directly and shows both values on failure.
                FrameworkUnitTestAssertion.Assert(inputTextbox.Text == outputTextbox.Text, "TextBox's value does not matched after triggering 'd' key on sub dialog link. Textbox1: " + inputTextbox.Text + " and Textbox2: " + outputTextbox.Text);

                // Sent without a new SetFocus; it relies on focus still being on the link after
                // 'd'.
                subDialogLink.SendKey("f");
                // 'f' moves focus away from the link to the input box.
                FrameworkUnitTestAssertion.Assert(inputTextbox.IsActiveWithWait(), "Input TextBox is not focused after triggering 'f' key on sub dialog link.");

                // Focus is set again because the 'f' trigger left it on the input textbox.
                subDialogLink.SetFocus();
                // 't' is the only key here that is followed by WaitForFormSubmit, because it leads
                // to another form.
                subDialogLink.SendKey("t");
                // The next lookup targets that second form, so it waits for the submit first.
                moduleFlowPage.WaitForFormSubmit();
                // ValidationRuleTest looks up a link with this same ID on its second form.
                var subSubDialogLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("99af6201-a5f2-4a6f-bd55-142c33659a17");
                // Visibility of this link is the only check that the 't' trigger moved the flow
                // forward.
                FrameworkUnitTestAssertion.Assert(subSubDialogLink.IsVisibleWithWait(), "'Sub Dialog Link On Second Form' is not visible.");

            });
        }

        // Checks visibility and enabled rules: two links start hidden and disabled, become visible
        // and enabled when their textboxes hold accepted values, hide again for other values, and
        // a link on the next form takes both states from mapped flow data.
        [Test]
        public void VisibilityRuleTest()
        {
            // Runs the visibility scenario inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                // Flow whose first form holds two rule-driven links.
                var moduleFlowPage = new RunFlowPage(driver, "1c0605b6-b98c-11e7-9bfc-902b34cef3f9");

                // First rule-driven link. The failure messages tie it to textbox1.
                SilverSubDataFlowLink subDialogLink1 = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("d5afc621-e608-4d66-b826-0dd0ffa874c2");
                // Second rule-driven link. The failure messages tie it to textbox2.
                SilverSubDataFlowLink subDialogLink2 = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("d024560c-7de5-4989-a156-36b35433487c");
                // Submit button that leads to the second form.
                SilverButton submitButton = moduleFlowPage.GetComponentByID<SilverButton>("9eb3aa4d-a2bc-4cd5-970c-7b8464989b8c");
                // textbox1 drives the first link's rules.
                SilverTextBox textbox1 = moduleFlowPage.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
                // textbox2 drives the second link's rules.
                SilverTextBox textbox2 = moduleFlowPage.GetComponentByID<SilverTextBox>("07d00f92-d3b8-47e9-b9bf-6cbfa72c4a3b");

                // Both textboxes must load before their values are changed.
                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, "Fail: SilverTextBox as 'textbox1' is not loaded on the form.");
                // textbox2 loading check.
                FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded, "Fail: SilverTextBox as 'textbox2' is not loaded on the form.");

                // Initial state: hidden and disabled, as the failure text says, because
                // InitiallyVisible and InitiallyEnabled are false.
                FrameworkUnitTestAssertion.Assert(subDialogLink1.IsHiddenWithWait(), "'Sub dialog Link1' is visible when InitiallyVisible is set to false.");
                // The waiting check allows time for the disabled state to show.
                FrameworkUnitTestAssertion.Assert(subDialogLink1.IsDisabledWithWait(), "Sub dialog Link1' is enabled when InitiallyEnabled is set to false.");

                // The second link starts in the same state.
                FrameworkUnitTestAssertion.Assert(subDialogLink2.IsHiddenWithWait(), "'Sub dialog Link2' is visible when InitiallyVisible is set to false.");
                // Second link also starts disabled.
                FrameworkUnitTestAssertion.Assert(subDialogLink2.IsDisabledWithWait(), "'Sub dialog Link2' is enabled when InitiallyEnabled is set to false.");

                // Both boxes get accepted values before any check, so both links should switch on
                // together.
                textbox1.Text = "dalrovel";
                // textbox2 gets the value its rule accepts.
                textbox2.Text = "decisions";

                // The waiting forms allow time for the rule to re-run after the text change.
                FrameworkUnitTestAssertion.Assert(subDialogLink1.IsVisibleWithWait(), "'Sub Dialog Link1' is not visible after entering valid value inside 'Textbox1'.");
                // Enabled and visible are checked separately for each link.
                FrameworkUnitTestAssertion.Assert(subDialogLink1.IsEnabledWithWait(), "'Sub Dialog Link1' is not enabled after entering valid value inside 'Textbox1'.");
                // The second link must also turn visible.
                FrameworkUnitTestAssertion.Assert(subDialogLink2.IsVisibleWithWait(), "'Sub Dialog Link2' is not visible after entering valid value inside 'Textbox2'.");
                // The second link must also turn enabled.
                FrameworkUnitTestAssertion.Assert(subDialogLink2.IsEnabledWithWait(), "'Sub Dialog Link2' is not enabled after entering valid value inside 'Textbox2'.");

                // Values outside the accepted ones should turn both links off again.
                textbox1.Text = "abc";
                // textbox2 also gets a value its rule rejects.
                textbox2.Text = "xyz";

                // Hidden again after the rejected value.
                FrameworkUnitTestAssertion.Assert(subDialogLink1.IsHiddenWithWait(), "'Sub Dialog Link1' is visible when invalid value entered inside textebox1.");
                // Also disabled again.
                FrameworkUnitTestAssertion.Assert(subDialogLink1.IsDisabledWithWait(), "Sub Dialog Link1' is enabled when invalid value entered inside textebox1.");
                // The second link reverts the same way.
                FrameworkUnitTestAssertion.Assert(subDialogLink2.IsHiddenWithWait(), "'Sub Dialog Link2' is visible when invalid value entered inside textebox2.");
                // Second link disabled check.
                FrameworkUnitTestAssertion.Assert(subDialogLink2.IsDisabledWithWait(), "'Sub Dialog Link2' is enabled when invalid value entered inside textebox2.");

                // The form is submitted even though both links are hidden at this point.
                submitButton.Click();
                // Wait for the second form.
                moduleFlowPage.WaitForFormSubmit();
                // Link on the second form whose initial visible and enabled states come from flow
                // data mapped from the first form.
                var subSubDialogLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("9e37ebba-b457-465e-b1c9-cb1e25683d20");

                // Both states are expected true, as mapped from the previous form.
                FrameworkUnitTestAssertion.Assert(subSubDialogLink.IsVisibleWithWait(), "'Sub Dialog Link On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                // Enabled check for the second-form link.
                FrameworkUnitTestAssertion.Assert(subSubDialogLink.IsEnabledWithWait(), "'Sub Dialog Link On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");
            });
        }

        // Checks validation messages on the link: two issues with both textboxes empty, one issue
        // with only one box accepted, and on a second form separate fatal and warning rules that
        // appear for rejected text and clear for accepted text.
        [Test]
        public void ValidationRuleTest()
        {
            // Runs the validation scenario inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                // Same flow, link and textbox IDs as KeyTriggersTest.
                var moduleFlowPage = new RunFlowPage(driver, "1c0605c4-b98c-11e7-9bfc-902b34cef3f9");
                // The link whose validation issues are read on the first form.
                var subDialogLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("9ec4d89a-8bf3-4f72-b5ee-d9031031b714");
                // textbox1 is the input box, linked to the warning message.
                var textbox1 = moduleFlowPage.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                // textbox2 is the output box, linked to the fatal message.
                var textbox2 = moduleFlowPage.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");

                // Both boxes must load before their values are set.
                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, "Fail: SilverTextBox as 'inputTextBox' is not loaded on the form.");
                // Output box loading check.
                FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded, "Fail: SilverTextBox as 'outputTextBox' is not loaded on the form.");

                // Submit button that moves to the second form.
                var submitButton = moduleFlowPage.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                // The event button is clicked before the first read of issues.
                var eventButton = moduleFlowPage.GetComponentByID<SilverEventButton>("2902486f-2ae5-456d-8ef5-7366f42f6385");

                // Loading check for the submit button.
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as 'submitButton' is not loaded on the form.");
                // Loading check for the event button.
                FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, "Fail: SilverEventButton as 'eventButton' is not loaded on the form.");

                // The link must be visible before its issues are read.
                FrameworkUnitTestAssertion.Assert(subDialogLink.IsVisibleWithWait(), "'Sub Dialog Link' is not visible 'Key Triggers and Validation Form 1'.");

                // No WaitForFormSubmit follows this click, so the issues are read on the same
                // form.
                eventButton.Click();
                // GetAllIssues returns fatal and warning messages together, so both rules count
                // toward the length.
                string[] issues = subDialogLink.GetAllIssues();
                // With both boxes empty, both messages are expected: one fatal for the output box
                // and one warning for the input box.
                FrameworkUnitTestAssertion.Assert(issues.Length == 2, $"Validation tooltip on sub dialog link before entering any value in TextBox's: Expected - 2, Getting - {issues.Length}");
                // The fatal message names the output text box.
                FrameworkUnitTestAssertion.Assert(issues.Contains("Please enter valid text in output text box."), "Fatal validation tool tip is not present on sub dialog link.");
                // The warning message names the input text box.
                FrameworkUnitTestAssertion.Assert(issues.Contains("Please enter valid text in input text box."), "Warning validation tool tip is not present on sub dialog link.");

                // Input gets an accepted value and output a rejected one, so only the fatal output
                // message should stay.
                textbox1.Text = "decisions";
                // "abc" is rejected by the output rule.
                textbox2.Text = "abc";

                // Issues are read again after both changes.
                issues = subDialogLink.GetAllIssues();
                // One issue expected.
                FrameworkUnitTestAssertion.Assert(issues.Length == 1, $"Number of validation tool tip on sub dialog link after entering valid text in input TextBox and invalid text in output TextBox: Expected - 1, Getting - {issues.Length}");
                // The remaining issue must be the fatal one.
                FrameworkUnitTestAssertion.Assert(issues.Contains("Please enter valid text in output text box."), "Fatal validation tool tip is not present on sub dialog link after entering invalid text inside output TextBox.");
                // The warning must have cleared.
                FrameworkUnitTestAssertion.Assert(!(issues.Contains("Please enter valid text in input text box.")), "Warning validation tool tip is still present on sub dialog link after entering valid text inside input TextBox.");

                // The reverse case: output accepted and input rejected, so only the warning should
                // stay.
                textbox2.Text = "decisions";
                // Input now rejected.
                textbox1.Text = "abc";

                // Read after the reversed values.
                issues = subDialogLink.GetAllIssues();
                // Again one issue expected, this time the other one.
                FrameworkUnitTestAssertion.Assert(issues.Length == 1, $"Number of validation tool tip on sub dialog link after entering valid text in output TextBox and invalid in input TextBox: Expected - 1, Getting - {issues.Length}");
                // The warning must now be present.
                FrameworkUnitTestAssertion.Assert(issues.Contains("Please enter valid text in input text box."), "Warning validation tool tip is not present on sub dialog link after entering invalid text inside input TextBox.");
                // The fatal message must have cleared.
                FrameworkUnitTestAssertion.Assert(!(issues.Contains("Please enter valid text in output text box.")), "Fatal validation tool tip is still present on sub dialog link after entering valid text inside output TextBox.");

                // Submitting moves to the second form, where each of two links has one kind of
                // validation.
                submitButton.Click();
                // Wait for the second form.
                moduleFlowPage.WaitForFormSubmit();
                // KeyTriggersTest reaches a link with this same ID on its second form.
                var subDialogWithFatalValidation = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("99af6201-a5f2-4a6f-bd55-142c33659a17");
                // Second link on this form, checked only for warning validations.
                var subDialogWithWarningValidation = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("69852f8f-f544-43a3-bac7-15d1637cc6f0");
                // Drives the link with fatal validation.
                var dataflowTextbox1 = moduleFlowPage.GetComponentByID<SilverTextBox>("f24a9a53-c424-40b2-bff1-9bdfc87331fc");
                // Drives the link with warning validation.
                var dataflowTextbox2 = moduleFlowPage.GetComponentByID<SilverTextBox>("0a46c0a3-5ba6-4f98-ad33-de458e54a71b");

                // A rejected value in the first box should give one fatal validation on its link.
                dataflowTextbox1.Text = "abc";
                // Only fatal validations are read from this link.
                string[] fatalIssues = subDialogWithFatalValidation.GetAllFatalValidations();
                // Exactly one expected.
                FrameworkUnitTestAssertion.Assert(fatalIssues.Length == 1, "No fatal validation present on 'SubDialogWithFatalValidation' after entering invalid value inside TextBox 1.");

                // A rejected value in the second box should give one warning validation on the
                // other link.
                dataflowTextbox2.Text = "abc";
                // Only warning validations are read from this link.
                string[] warningIssues = subDialogWithWarningValidation.GetAllWarningValidations();
                // Exactly one expected.
                FrameworkUnitTestAssertion.Assert(warningIssues.Length == 1, "No warning validation present on 'SubDialogWithWarningValidation' after entering invalid value inside TextBox 2.");

                // Both boxes get accepted values before either count is read again.
                dataflowTextbox1.Text = "decisions";
                // Second box accepted value.
                dataflowTextbox2.Text = "dalrovel";

                // The fatal count must drop to zero.
                fatalIssues = subDialogWithFatalValidation.GetAllFatalValidations();
                // Zero fatal validations expected.
                FrameworkUnitTestAssertion.Assert(fatalIssues.Length == 0, "Fatal validation present on 'SubDialogWithFatalValidation' after entering valid value inside TextBox 1.");
                // The warning count must drop to zero.
                warningIssues = subDialogWithWarningValidation.GetAllWarningValidations();
                // Zero warning validations expected.
                FrameworkUnitTestAssertion.Assert(warningIssues.Length == 0, "Warning validation present on 'SubDialogWithWarningValidation' after entering valid value inside TextBox 2.");
            });
        }

        // Checks computed styles on three links styled three ways (control font settings, form
        // font, CSS class), their alignment, and on the next form the three underline options
        // before and after hover.
        [Test]
        public void StyleTest()
        {
            // Runs the style scenario inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                // TabbingTest and TranslationTest start this same flow.
                var moduleFlowPage = new RunFlowPage(driver, "1c06058b-b98c-11e7-9bfc-902b34cef3f9");
                // Link with control-specific font settings.
                SilverSubDataFlowLink customStyleSubDialogLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("aca9ae92-cc65-4731-ac72-e3a4b8b466a3");
                // Link that uses the form font.
                SilverSubDataFlowLink usingFormFontSubDialogLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("4a949b2c-1da4-441a-aac6-4d5660f0f395");
                // Link styled from a CSS class.
                SilverSubDataFlowLink usingCssClassSubDialogLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("a18880fd-1630-44dd-9353-9d62a606dfae");

                // All three links must load before styles are read.
                FrameworkUnitTestAssertion.Assert(customStyleSubDialogLink.IsLoaded, "Fail: SilverSubDataFlowLink as 'customStyleSubDialogLink' is not loaded on the form.");
                // Form-font link loading check.
                FrameworkUnitTestAssertion.Assert(usingFormFontSubDialogLink.IsLoaded, "Fail: SilverSubDataFlowLink as 'usingFormFontSubDialogLink' is not loaded on the form.");
                // CSS-class link loading check.
                FrameworkUnitTestAssertion.Assert(usingCssClassSubDialogLink.IsLoaded, "Fail: SilverSubDataFlowLink as 'usingCssClassSubDialogLink' is not loaded on the form.");

                // Used only to reach the underline-option links on the next form.
                SilverButton submitButton = moduleFlowPage.GetComponentByID<SilverButton>("4158dd74-5c93-4741-92f3-ab9f14892706");

                // ASSERTION STYLE APPLIED ON BUTTON - CONTROL SPECIFIC FONT-STYLES
                FrameworkUnitTestAssertion.Assert(customStyleSubDialogLink.HasFontFamily("Georgia"), "Custom Style Sub Dialog Link : font-family is not properly applied.");
                // AssertButtonStyle takes the CSS property, the expected value and a label for the
                // failure message. Expected values are written as browsers report computed styles:
                // pixel sizes, rgba colours, numeric weight 700 for bold.
                customStyleSubDialogLink.AssertButtonStyle("font-Size", "18px", "Custom Style Sub Dialog Link font-size");
                // Colour is given in rgba form.
                customStyleSubDialogLink.AssertButtonStyle("color", "rgba(110, 170, 46, 1)", "Custom Style Sub Dialog Link font-color");
                // Bold is given as the numeric weight 700.
                customStyleSubDialogLink.AssertButtonStyle("font-weight", "700", "Custom Style Sub Dialog Link font-weight");
                // Underline set on the control.
                customStyleSubDialogLink.AssertButtonStyle("text-decoration", "underline", "Custom Style Sub Dialog Link text-decoration");
                // Italic set on the control.
                customStyleSubDialogLink.AssertButtonStyle("font-style", "italic", "Custom Style Sub Dialog Link font-style");

                // ASSERTION STYLE APPLIED ON BUTTON - STYLE SPECIFIC FONT-STYLES (USE FORM FONT)
                FrameworkUnitTestAssertion.Assert(usingFormFontSubDialogLink.HasFontFamily("Times New Roman"), "Custom Style Using Form Font On Sub Dialog Link : Inavlid font-family is applied");
                // Form-font size.
                usingFormFontSubDialogLink.AssertButtonStyle("font-Size", "14px", "Custom Style Using Form Font On Sub Dialog Link font-size");
                // Same bold weight as the first link.
                usingFormFontSubDialogLink.AssertButtonStyle("font-weight", "700", "Custom Style Using Form Font On Sub Dialog Link font-weight");
                // Same underline as the first link.
                usingFormFontSubDialogLink.AssertButtonStyle("text-decoration", "underline", "Custom Style Using Form Font On Sub Dialog Link text-decoration");
                // Same italic as the first link.
                usingFormFontSubDialogLink.AssertButtonStyle("font-style", "italic", "Custom Style Using Form Font On Sub Dialog Link font-style");

                // ASSERTION STYLE APPLIED ON BUTTON - STYLE APPLIED FROM SEPARATE CSS CLASS
                usingCssClassSubDialogLink.AssertButtonStyle("font-Size", "18px", "Custom style using css class Sub Dialog Link font-size");
                // Weight from the CSS class.
                usingCssClassSubDialogLink.AssertButtonStyle("font-weight", "700", "Custom style using css class Sub Dialog Link font-weight");
                // Upper-case transform from the CSS class.
                usingCssClassSubDialogLink.AssertButtonStyle("text-transform", "uppercase", "Custom style using css class Sub Dialog Link text-transform");
                // Text colour from the CSS class.
                usingCssClassSubDialogLink.AssertButtonStyle("color", "rgba(255, 255, 255, 1)", "Custom style using css class Sub Dialog Link font-color");
                // Background colour from the CSS class.
                usingCssClassSubDialogLink.AssertButtonStyle("background-color", "rgba(42, 164, 235, 1)", "Custom style using css class Sub Dialog Link background-color");
                // Top border width.
                usingCssClassSubDialogLink.AssertButtonStyle("border-top-width", "1px", "Custom style using css class Sub Dialog Link border-width");
                // Top border style.
                usingCssClassSubDialogLink.AssertButtonStyle("border-top-style", "solid", "Custom style using css class Sub Dialog Link border-style");
                // Top border colour, the same value as the background.
                usingCssClassSubDialogLink.AssertButtonStyle("border-top-color", "rgba(42, 164, 235, 1)", "Custom style using css class Sub Dialog Link border-color");

                // ASSERTION STYLE VERTICALALIGNMENT PROPERTIES
                customStyleSubDialogLink.AssertVerticalAlignmet(LabelVerticalAlignment.Top);
                // Middle alignment for the form-font link.
                usingFormFontSubDialogLink.AssertVerticalAlignmet(LabelVerticalAlignment.Middle);
                // Bottom alignment for the CSS-class link.
                usingCssClassSubDialogLink.AssertVerticalAlignmet(LabelVerticalAlignment.Bottom);

                // ASSERTION STYLE HORIZONTALALIGNMENT PROPERTIES
                customStyleSubDialogLink.AssertHorizontalAlignmet(LabelAlignment.Left);
                // Right alignment for the form-font link.
                usingFormFontSubDialogLink.AssertHorizontalAlignmet(LabelAlignment.Right);
                // Center alignment for the CSS-class link.
                usingCssClassSubDialogLink.AssertHorizontalAlignmet(LabelAlignment.Center);

                // CLICK ON SUBMIT BUTTON : TO GO ON NEW FORM
                submitButton.Click();
                // Wait for that form.
                moduleFlowPage.WaitForFormSubmit();

                #region LinkStyleTest

                // Three links, one for each underline option: always, on hover, never.
                var alwaysShow = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("d98e3912-a6c0-45ce-8678-deb049de9bc4");
                // Link with the on-hover option.
                var onHoverShow = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("cafb4791-ad17-4a14-81f2-47650cdcb706");
                // Link with the never option.
                var showNever = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("270e11c2-d475-4b85-93de-aeef1c8844ba");

                // ASSERTION: OPTION ALWAYS SHOW WORKING PROPERLY
                alwaysShow.AssertButtonStyle("text-decoration", "underline", "'Always Show Underline Link' text-decoration");
                // Moving the pointer over the link must not change its underline.
                alwaysShow.Hover();
                // Still underlined after hover.
                alwaysShow.AssertButtonStyle("text-decoration", "underline", "'Always Show Underline Link' after hover text-decoration");

                // ASSERTION: OPTION ON HOVER SHOW UNDERLINE WORKING PROPERLY
                onHoverShow.AssertButtonStyle("text-decoration", "none", "'On Hover Show Underline Link' text-decoration");
                // Hover should add the underline.
                onHoverShow.Hover();
                // Underlined after hover.
                onHoverShow.AssertButtonStyle("text-decoration", "underline", "'On Hover Show Underline Link' after hover text-decoration");

                // ASSERTION : OPTION NEVER SHOW UNDERLINE WORKING PROPERLY
                showNever.AssertButtonStyle("text-decoration", "none", "'Never Show Underline Link' text-decoration");
                // Hover must not add an underline.
                showNever.Hover();
                // Still no underline after hover.
                showNever.AssertButtonStyle("text-decoration", "none", "'Never Show Underline Link' after hover text-decoration");
                #endregion
            });
        }

        // Checks focus styling and tab order on the same form as StyleTest: focus shows an orange
        // solid 1px border, and Tab moves from the first link to the submit button and then to the
        // form-font link.
        [Test]
        public void TabbingTest()
        {
            // Runs the tabbing scenario inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                // Same flow and control IDs as StyleTest.
                var moduleFlowPage = new RunFlowPage(driver, "1c06058b-b98c-11e7-9bfc-902b34cef3f9");
                // First link in the tab sequence.
                var customStyleSubDialogLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("aca9ae92-cc65-4731-ac72-e3a4b8b466a3");
                // Link reached by the second Tab.
                var usingFormFontSubDialogLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("4a949b2c-1da4-441a-aac6-4d5660f0f395");
                // Looked up and checked for loading, but not part of the tab sequence checked
                // here.
                var usingCssClassSubDialogLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("a18880fd-1630-44dd-9353-9d62a606dfae");

                // All three links must load before focus is changed.
                FrameworkUnitTestAssertion.Assert(customStyleSubDialogLink.IsLoaded, "Fail: SilverSubDataFlowLink as 'customStyleSubDialogLink' is not loaded on the form.");
                // Form-font link loading check.
                FrameworkUnitTestAssertion.Assert(usingFormFontSubDialogLink.IsLoaded, "Fail: SilverSubDataFlowLink as 'usingFormFontSubDialogLink' is not loaded on the form.");
                // CSS-class link loading check.
                FrameworkUnitTestAssertion.Assert(usingCssClassSubDialogLink.IsLoaded, "Fail: SilverSubDataFlowLink as 'usingCssClassSubDialogLink' is not loaded on the form.");

                // The button between the two links in tab order.
                SilverButton submitButton = moduleFlowPage.GetComponentByID<SilverButton>("4158dd74-5c93-4741-92f3-ab9f14892706");

                // ASSERTION VISIBILITY
                FrameworkUnitTestAssertion.Assert(customStyleSubDialogLink.IsVisibleWithWait(), "'Custom Style Sub Dialog Link' is not visible 'Style Test Form 1'.");

                // ASSERTION FOCUS 
                customStyleSubDialogLink.SetFocus();
                // The focus check comes first so the border assertions below run against the
                // focused state.
                FrameworkUnitTestAssertion.Assert(customStyleSubDialogLink.IsActiveWithWait(), "'Custom Style Sub Dialog Link' is not focused after setting focus on it.");
                // Focus border colour.
                customStyleSubDialogLink.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Custom Style Sub Dialog Link' border-color after setting focus on it.");
                // Focus border style.
                customStyleSubDialogLink.AssertButtonStyle("border-top-style", "solid", "'Custom Style Sub Dialog Link' border-style after setting focus on it.");
                // Focus border width.
                customStyleSubDialogLink.AssertButtonStyle("border-top-width", "1px", "'Custom Style Sub Dialog Link' border-width after setting focus on it.");

                // ASSERTION : GO TO NEXT CONTROL WITH TAB KEY WORKING PROPERLY
                customStyleSubDialogLink.SendKey(Keys.Tab);
                // IsActive here has no wait, unlike the next focus check, so it reads focus
                // straight after the Tab.
                FrameworkUnitTestAssertion.Assert(submitButton.IsActive(), "Button is not focus after tabbing out from 'Custom Style Sub Dialog Link.'");
                // Second Tab, sent from the button.
                submitButton.SendKey(Keys.Tab);
                // The tab order runs link, then button, then the form-font link.
                FrameworkUnitTestAssertion.Assert(usingFormFontSubDialogLink.IsActiveWithWait(), "'Custom Style Using Form Font Sub Dialog Link' is not focus after tabbing out from button.");

                // ASSERTION FOCUS STYLE ON NEXT LINK
                usingFormFontSubDialogLink.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Custom Style Using Form Font Sub Dialog Link' border-color after setting focus on it.");
                // Focus border style on the second link.
                usingFormFontSubDialogLink.AssertButtonStyle("border-top-style", "solid", "'Custom Style Using Form Font Sub Dialog Link' border-style after setting focus on it.");
                // Focus border width on the second link.
                usingFormFontSubDialogLink.AssertButtonStyle("border-top-width", "1px", "'Custom Style Using Form Font Sub Dialog Link' border-width after setting focus on it.");
            });
        }

        // Checks mapping into and out of the sub data flow: a text value, a set of checkbox
        // selections and data grid rows go in. Changed text and selections come back to the main
        // form's output controls, and the grid's Name column must match the input grid.
        [Test]
        public void InputsAndOutputsTest()
        {
            // Runs the inputs-and-outputs scenario inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                // Both values are reassigned later, and the later asserts compare against the new
                // values.
                var testString = "administrator";
                // Four names are selected on the main form. The sub form's checkbox list is
                // expected to contain exactly these four.
                string[] testAccountNames = { "Apple", "Banana", "Pineapple", "Papaya" };

                // Flow with input and output controls on the main form and a link to the sub flow.
                var moduleFlowPage = new RunFlowPage(driver, "1c060588-b98c-11e7-9bfc-902b34cef3f9");

                // The link that opens the sub flow.
                var subDataFlowLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("77303baa-815b-40b7-984d-bc2c9395d641");

                // Main Form Components
                var inputTextbox = moduleFlowPage.GetComponentByID<SilverTextBox>("37bf576c-dabe-4cc4-b09d-9c93336d27fa");
                // Receives the text returned from the sub flow.
                var outputTextbox = moduleFlowPage.GetComponentByID<SilverTextBox>("49754ebf-2fa2-4446-acba-022d48cbe59c");

                // Main-form textboxes must load before input is set.
                FrameworkUnitTestAssertion.Assert(inputTextbox.IsLoaded, "Fail: SilverTextBox as 'inputTextBox' is not loaded on the form.");
                // Output textbox loading check.
                FrameworkUnitTestAssertion.Assert(outputTextbox.IsLoaded, "Fail: SilverTextBox as 'outputTextBox' is not loaded on the form.");

                // Input and output checkbox lists on the main form.
                var inputCheckboxList = moduleFlowPage.GetComponentByID<SilverCheckBoxList>("c9d4ab7f-e8dc-4866-b8d4-793380bbf2bb");
                // Receives the selections returned from the sub flow.
                var outputCheckboxList = moduleFlowPage.GetComponentByID<SilverCheckBoxList>("730a6ce6-dfb1-4d07-b0d8-96bcc349106b");

                // Both checkbox lists must load.
                FrameworkUnitTestAssertion.Assert(inputCheckboxList.IsLoaded, "Fail: SilverCheckBoxList as 'inputCheckboxList' is not loaded on the form.");
                // Output checkbox list loading check.
                FrameworkUnitTestAssertion.Assert(outputCheckboxList.IsLoaded, "Fail: SilverCheckBoxList as 'outputCheckboxList' is not loaded on the form.");

                // Input and output grids on the main form.
                var inputDataGrid = moduleFlowPage.GetComponentByID<SilverDynamicDataGrid>("946dbe46-c672-477c-be3f-2009530e4006");
                // Compared with the input grid after return.
                var outputDataGrid = moduleFlowPage.GetComponentByID<SilverDynamicDataGrid>("8c7fe07c-ab93-4a28-9539-45840cd1cb7a");

                // Both grids must load.
                FrameworkUnitTestAssertion.Assert(inputDataGrid.IsLoaded, "Fail: SilverDynamicDataGrid as 'inputDataGrid' is not loaded on the form.");
                // Output grid loading check.
                FrameworkUnitTestAssertion.Assert(outputDataGrid.IsLoaded, "Fail: SilverDynamicDataGrid as 'outputDataGrid' is not loaded on the form.");

                // Inputs are set before the click so they are mapped into the sub flow when it
                // opens.
                inputTextbox.Text = testString;
                // All four names are selected.
                inputCheckboxList.Selected = testAccountNames;

                // Opens the sub flow with the current main-form values.
                subDataFlowLink.Click();
                // Wait for the sub form before its controls are looked up.
                moduleFlowPage.WaitForFormSubmit();

                // In Sub Data Flow
                var subTextbox = moduleFlowPage.GetComponentByID<SilverTextBox>("736e7b06-fd5e-4d5c-9bc8-399118aacb52");
                // Its checkboxes are compared with the names selected on the main form.
                var subCheckboxList = moduleFlowPage.GetComponentByID<SilverCheckBoxList>("2afe4ab5-2407-4078-8a82-657a010a8f49");
                // Its rows are compared with the main form's input grid.
                var subDataGrid = moduleFlowPage.GetComponentByID<SilverDynamicDataGrid>("c216d420-fca1-4697-bae2-f23a13fbcf86");

                // Submit buttons of sub form
                var submitButton = moduleFlowPage.GetComponentByID<SilverButton>("a7df3686-16ae-4e0d-adc4-b59244f2b9c7");
                // Looked up but not used.
                var submitButton2 = moduleFlowPage.GetComponentByID<SilverButton>("5f11451c-87d6-48d9-99de-9aa5b9bdb6a0");

                // Assert Sub Form
                subTextbox.AssertUntilTextMatch(testString, "TextBox on 'Inputs And Outputs Data Form' does not mapped correctly.", TimeSpan.FromSeconds(2));
                // HasCheckBoxes is evaluated first. The next assert adds a count check, so extra
                // checkboxes also fail even if all four names are present.
                var condition = subCheckboxList.HasCheckBoxes(testAccountNames);
                // Count check: expects 4 checkboxes.
                FrameworkUnitTestAssertion.Assert(subCheckboxList.AllCheckBoxes.Length == testAccountNames.Length,
                    $"Checkbox List on 'Inputs And Outputs Data Form'. Expected number of checkboxes - {testAccountNames.Length} and getting - {subCheckboxList.AllCheckBoxes.Length}");
                // Presence check for every expected name.
                FrameworkUnitTestAssertion.Assert(condition, "Checkbox List on 'Inputs And Outputs Data Form' : Expected - '" + string.Join(",", testAccountNames) + "' and Getting - " + string.Join(",", subCheckboxList.AllCheckBoxes));

                // Both grids' Name columns are joined with commas and compared as strings, so the
                // same values in a different row order also fail.
                var inputDataGridColumnValues = string.Join(",", inputDataGrid.GetCellValuesFromAllrowsByColumnName("Name"));
                // Name column of the sub grid.
                var outputDataGridColumnValues = string.Join(",", subDataGrid.GetCellValuesFromAllrowsByColumnName("Name"));
                // String equality of the two joined columns.
                var result = inputDataGridColumnValues.Equals(outputDataGridColumnValues);
                // The row count is fixed at 3 by the flow's data, not taken from the input grid.
                FrameworkUnitTestAssertion.Assert(subDataGrid.TotalRowCount() == 3,
                    $"Data Grid 'Inputs And Outputs Data Form' : Expected number of rows - 3 and getting - {subDataGrid.TotalRowCount()}");
                // Shows both joined strings on failure.
                FrameworkUnitTestAssertion.Assert(result, "Output Data Grid 'Inputs And Outputs Data Form' : Expected 'Name' column values - "
                                                          + inputDataGridColumnValues + " and getting - " + outputDataGridColumnValues);

                // Set new value in sub data form
                testString = "admin";
                // The new text is set in the sub form.
                subTextbox.Text = testString;
                // Only two of the four names are selected now.
                testAccountNames = new string[] { "Banana", "Pineapple" };
                // The two names are applied to the sub form's checkbox list.
                subCheckboxList.Selected = testAccountNames;

                // CLICK SUBMIT BUTTON
                submitButton.Click();
                // Wait for the main form.
                moduleFlowPage.WaitForFormSubmit();

                // Main Form After Changes
                outputTextbox.AssertUntilTextMatch(testString, "Output TextBox value on main form does not mapped correctly.", TimeSpan.FromSeconds(2));
                // The output list must hold exactly the two names.
                condition = outputCheckboxList.HasCheckBoxes(testAccountNames);
                // Count check: expects 2 checkboxes.
                FrameworkUnitTestAssertion.Assert(outputCheckboxList.AllCheckBoxes.Length == testAccountNames.Length,
                    $"Output Checkbox List on main form. Expected number of checkboxes - {testAccountNames.Length} and getting - {outputCheckboxList.AllCheckBoxes.Length}");
                // Presence check for both names.
                FrameworkUnitTestAssertion.Assert(condition, "Checkbox List on on main form : Expected - '" + string.Join(",", testAccountNames) + "' and Getting - " + string.Join(",", outputCheckboxList.AllCheckBoxes));

                // COMPARE DATA GRID 'NAME' COLUMN VALUES
                inputDataGridColumnValues = string.Join(",", inputDataGrid.GetCellValuesFromAllrowsByColumnName("Name"));
                // Name column of the main-form output grid.
                outputDataGridColumnValues = string.Join(",", outputDataGrid.GetCellValuesFromAllrowsByColumnName("Name"));
                // String equality of the two joined columns.
                result = inputDataGridColumnValues.Equals(outputDataGridColumnValues);
                // Row count check: 3 expected.
                FrameworkUnitTestAssertion.Assert(outputDataGrid.TotalRowCount() == 3,
                    $"Output Data Grid on main form : Expected number of rows - 3 and getting - {outputDataGrid.TotalRowCount()}");
                // Shows both joined strings on failure.
                FrameworkUnitTestAssertion.Assert(result, "Output Data Grid on main form : Expected 'Name' column values - "
                                                          + inputDataGridColumnValues + " and getting - " + outputDataGridColumnValues);
            });
        }

        // The link is never clicked here. The sub form's radio list, submit and cancel controls
        // (same IDs as BasicTest) are looked up straight after start, together with the main
        // form's controls. Submitting the chosen item must fill textbox1.
        [Test]
        public void RunAtStartupTest()
        {
            // Runs the startup scenario inside the runner's lambda.
            WebTestRunner.RunTest(driver =>
            {
                #region ASSERTION BASIC CLICK (VALUE INIT TEST)
                // A different flow from BasicTest, started with no further action.
                var moduleFlowPage = new RunFlowPage(driver, "6d9e23c7-e556-11e7-9bff-902b34cef3f9");
                // Textbox expected to receive the submitted item.
                var textbox1 = moduleFlowPage.GetComponentByID<SilverTextBox>("ab0b763b-ed35-44a3-bb31-d3f59fd2c949");
                // Loading check for the textbox.
                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, "Fail: SilverTextBox as 'textbox' is not loaded on the form.");
                // Looked up and checked for loading only.
                SilverSubDataFlowLink subDataFlowLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("c6a37429-ef9e-44e5-8071-8201484d62c8");
                // Link loading check.
                FrameworkUnitTestAssertion.Assert(subDataFlowLink.IsLoaded, "Fail: SilverSubDataFlowLink as 'subDataFlowLink' is not loaded on the form.");
                // Checked for loading only; never clicked.
                SilverButton anotherNextFormButton = moduleFlowPage.GetComponentByID<SilverButton>("22f063d6-dd99-4ed1-9d63-66a0e3ebbab4");
                // Loading check for that button.
                FrameworkUnitTestAssertion.Assert(anotherNextFormButton.IsLoaded, "Fail: SilverButton as 'button' is not loaded on the form.");
                // Same IDs as the sub form's submit and cancel in BasicTest.
                var submitButton = moduleFlowPage.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                // Cancel is only checked for loading.
                var cancelButton = moduleFlowPage.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");

                // ASSERTION : CHECK FOR LOADING
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as 'submit' is not loaded on the form.");
                // ASSERTION : CHECK FOR LOADING
                FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, "Fail: SilverButton as 'cancel' is not loaded on the form.");

                // Same ID as the radio list on BasicTest's sub form.
                var radioButtonList = moduleFlowPage.GetComponentByID<SilverRadioButtonList>("a8764215-a92f-4ade-a10e-06e7bc3668a2");
                // WaitUntil is given the IsVisible method itself, so visibility is checked
                // repeatedly before an item is selected.
                radioButtonList.WaitUntil(radioButtonList.IsVisible);
                // The same item text as in BasicTest.
                var selectedItem = "ADMINISTRATOR ACCOUNT";
                // Select by item text.
                radioButtonList.SelectedItem = selectedItem;
                // Submitting returns the choice to textbox1.
                submitButton.Click();
                // Wait for the form to change before checking the textbox.
                moduleFlowPage.WaitForFormSubmit();
                // Polls up to 2 seconds for the selected text.
                textbox1.AssertUntilTextMatch(selectedItem, "TextBox on basic form: account id does not matched with selected account id.", TimeSpan.FromSeconds(2));
                #endregion
            });
        }

        // Checks that a link with translation on shows translated text while one with translation
        // off keeps its own text.
        [Test]
        public void TranslationTest()
        {
            // The lambda parameter is named webDriver here, but it is used the same way as driver
            // elsewhere.
            WebTestRunner.RunTest((webDriver) =>
            {
                // Same flow as StyleTest, started with two more string arguments. The translated
                // text expected below depends on this run.
                var moduleFlowPage = new RunFlowPage(webDriver, "1c06058b-b98c-11e7-9bfc-902b34cef3f9", "TRANSLATION ACCOUNT", "decisions");

                // Link whose Translate text property is true.
                SilverSubDataFlowLink styleSubWithTranslationSubDataFlowLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("46c9c1be-25d7-4440-b689-de4982640a69");
                // Link whose Translate text property is false.
                SilverSubDataFlowLink styleSubWithoutTranslationSubDataFlowLink = moduleFlowPage.GetComponentByID<SilverSubDataFlowLink>("8c7bdb83-5139-4ec1-8f3b-b7c6b6970df8");

                // Both links must load before their text is polled.
                FrameworkUnitTestAssertion.Assert(styleSubWithTranslationSubDataFlowLink.IsLoaded, "Fail: SilverSubDataFlowLink with Translate text property as true is not loaded on the form.");
                // Loading check for the untranslated link.
                FrameworkUnitTestAssertion.Assert(styleSubWithoutTranslationSubDataFlowLink.IsLoaded, "Fail: SilverSubDataFlowLink with Translate text property as false is not loaded on the form.");

                // ASSERTION: WITH TRANSLATION POSSIBLE ON LABEL BUTTON
                styleSubWithTranslationSubDataFlowLink.AssertUntilTextMatch("Ssylka", "Fail: Control 'SilverSubDataFlowLink' is expected to have translated text");

                // ASSERTION: WITH TRANSLATION NOT POSSIBLE ON LABEL BUTTON
                styleSubWithoutTranslationSubDataFlowLink.AssertUntilTextMatch("Link", "Fail: Control 'SilverSubDataFlowLink' is not expected to have translated text");
            });
        }
    }
}
