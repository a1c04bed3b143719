/*
 * Runs browser UI tests against the Flow Run Silver Part through Selenium, with one NUnit test per
 * stored page in the folder named by FOLDERID. Each test hands a lambda to WebTestRunner.RunTest,
 * which supplies the driver. Inside it the test opens the page with HomePage and waits for the
 * portal spinner, then looks up parts by ID on the page and child controls by ID inside a part. It
 * then drives those controls and asserts on what they show. Several tests look components up again
 * after a click, row change or refresh instead of reusing earlier references. Two tests hand the
 * part to shared helpers in other test classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls;
using JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Background_Form;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Flows
{
    /// <see cref="FlowRunSilverPart"/>
    [FrameworkUnitTestCategory("Page Controls", "Page Flows Controls")]
    [TestFixture]
    public class FlowRunSilverPartTest : BaseUnitTest
    {
        //Page Folder Path is 'Dynamic Unit Test Stuff>Page Part Controls>Page Flows Controls>Flow Run Silver Part>'
        private const string FOLDERID = "1f76f6b6-44a0-11e8-9be9-902b34b816c8";
        /// <summary>
        /// Test the rendering of 'Flow Run Silver Part' with default values of its properties.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // The page name and FOLDERID together tell HomePage which stored page to open. Each
            // test in this class names a different page.
            string pageName = "BasicPropertyTestPage";
            // RunTest passes the Selenium driver into the lambda. Every arrange, act and assert
            // step of the test runs inside it.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                HomePage page = new HomePage(driver, FOLDERID, pageName);
                // Waits up to 10 seconds for the portal spinner so the part lookups below run
                // against a loaded page. The later tests use 5 seconds or the default wait.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10d));

                // Four parts on one page, one for each part type checked below. A single page load
                // covers BaseContent, Container, Child and Chromeless.
                FlowRunSilverPart flowRunSilverPartAsBaseContent = page.GetComponentByID<FlowRunSilverPart>("35b31f9a-ad66-4154-8230-b30314a3aa62");
                FlowRunSilverPart flowRunSilverPartAsContainer = page.GetComponentByID<FlowRunSilverPart>("4f18064a-65bd-4a5b-a7a1-6e934796cbfe");
                FlowRunSilverPart flowRunSilverPartAsChild = page.GetComponentByID<FlowRunSilverPart>("6f48a48c-2ff6-4c1f-a0fa-b04f53279171");
                FlowRunSilverPart flowRunSilverPartAsChromeless = page.GetComponentByID<FlowRunSilverPart>("92492120-0ef7-43c8-887d-6acbb3df32b2");
                //Asert
                //Test the part type for all flow run silver part.
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type on flowRunSilverPartAsBaseContent. ");
                // Each part-type check pairs one part with one type name. A part configured with a
                // different type fails only its own assertion and message.
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type on flowRunSilverPartAsContainer. ");
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsChild.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type on flowRunSilverPartAsChild.");
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsChromeless.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type on flowRunSilverPartAsChromeless.");
                //Test the "Flow Run" property of the petrol run Silver part.
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsContainer.IsFlowIdMatching("bda101a6-2db2-11e8-9bdf-902b34b816c8"), "Fail: Correct flow is not loaded on flowRunSilverPartAsContainer, Expected FlowId is not matching. ");
                // Flow IDs are checked only on the Container, Child and Chromeless parts. The
                // BaseContent part has no expected flow ID here.
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsChild.IsFlowIdMatching("2b5de96c-ae76-11e7-9c20-902b34b3b5cb"), "Fail: Correct flow is not loaded on flowRunSilverPartAsChild, Expected FlowId is not matching. ");
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsChromeless.IsFlowIdMatching("6e627518-2c1d-11e8-9bde-902b34b816c8"), "Fail: Correct flow is not loaded on flowRunSilverPartAsChromeless, Expected FlowId is not matching. ");
                //Test the 'Initially Visible’ property of the Flow Run Silver Part.
                FrameworkUnitTestAssertion.Assert(!flowRunSilverPartAsBaseContent.IsVisible, "Fail: flowRunSilverPartAsBaseContent is visible, even after making its 'initially visible' property as false");
                // BaseContent is expected hidden and Child visible, so both settings of the
                // initially-visible property are exercised on one page.
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsChild.IsVisible, "Fail: flowRunSilverPartAsChild is not visible, even after making its 'initially visible' property as true");
                //Test the 'Enabled' property of the Flow Run Silver Part.
                FrameworkUnitTestAssertion.Assert(!flowRunSilverPartAsContainer.IsEnable, "Fail: flowRunSilverPartAsContainer is enable, even after making its 'initially enable' property as false");
                // Container is expected disabled and Chromeless enabled, which covers both
                // settings of the enabled property.
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsChromeless.IsEnable, "Fail: flowRunSilverPartAsChromeless is not enable, even after making its 'initially enable' property as true");
                //Test the 'CSS Style' property of the petrol run Silver part.
                flowRunSilverPartAsChromeless.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on flowRunSilverPartAsChromeless");
                // All three style checks read the Chromeless part. Each call takes the CSS
                // property name, the exact expected value string and the message to show on
                // mismatch.
                flowRunSilverPartAsChromeless.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on flowRunSilverPartAsChromeless");
                flowRunSilverPartAsChromeless.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on flowRunSilverPartAsChromeless");
                //Test the 'Title' property on the 'Flow Run Silver Part'.
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsContainer.Header.Title == "Part Type as Container", "Fail: Title of flowRunSilverPartAsContainer is not matching to  expexted title.");
                // Titles are checked only on Container and Child. Chromeless is asserted below to
                // have its title bar hidden.
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsChild.Header.Title == "Part Type as Child", "Fail Title of flowRunSilverPartAsChild is not matching to expexted title.");
                //Test the 'Hide TitleBar'.
                FrameworkUnitTestAssertion.Assert(!flowRunSilverPartAsContainer.Header.IsTitleBarHidden, "Fail: TitleBar on flowRunSilverPartAsContainer is not visible, even after passing No to its 'Hide TitleBar' property.");
                // Container's title bar must be shown and Chromeless's must be hidden. The
                // negation on the first check expresses the "No" setting.
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsChromeless.Header.IsTitleBarHidden, "Fail: TitleBar on flowRunSilverPartAsChromeless is visible, even after passing Yes to its 'Hide TitleBar' property.");
                //Test the 'TitleBar Style' property.
                flowRunSilverPartAsChild.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                // Child expects the small title bar style and Container the large one, so both
                // enum values are checked.
                flowRunSilverPartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);
                //Test the 'Vertical Scrollbar' and 'Horizotal Scrollbar' properties using flowRunSilverPartAsChromeless.
                //For Horizontal Scroll bar
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsChromeless.IsHorizontalScrollBarPresent(), "Fail: Horizontal scrollbar is not present on flowRunSilverPartAsChromeless'");
                //For Vertical Scroll bar
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsChromeless.IsVerticalScrollBarPresent(), "Fail: Vertical scrollbar is not present on flowRunSilverPartAsChromeless'");
                //Test the 'Help message' property of flow run silver part.
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsContainer.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + flowRunSilverPartAsContainer.HelpMessage + "'");
                //Verify if the size of the flowRunSilverPartAsChromeless is same as specified size.
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsChromeless.Size.Height == 250, string.Format("Fail: FlowRunSilverPart is not loaded in given height. Given height '250', loaded in height '{0}'", flowRunSilverPartAsChromeless.Size.Height));
                // Size is checked on Chromeless: height must equal 250 and width 400 exactly. The
                // message includes the measured value so a mismatch such as 248 shows up directly
                // in the failure text.
                FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsChromeless.Size.Width == 400, string.Format("Fail: FlowRunSilverPart is not loaded in given width. Given width '400', loaded in width '{0}'", flowRunSilverPartAsChromeless.Size.Width));
            });
        }

        /// <summary>
        /// Test the behavior of Trigger type 'GoToControl', 'RunValidation', 'RunControl', 'ScrollToControl' using text boxes, buttons on FlowRunSilverPart.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            // Page holding the part whose text boxes carry keypress triggers.
            string pageName = "KeyTriggerTestPage";
            // All trigger checks run in one browser session, so each keypress acts on whatever
            // state the earlier keypresses left behind.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                HomePage page = new HomePage(driver, FOLDERID, pageName);
                // Waits up to 5 seconds for the portal spinner before the lookups.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5d));

                // The child controls are looked up through flowRunPart rather than page, so each
                // ID is resolved inside this part's form.
                FlowRunSilverPart flowRunPart = page.GetComponentByID<FlowRunSilverPart>("5071ff3d-1946-405e-8232-ee5c2d6bedd1");
                SilverTextBox textboxWithAppliedTrigger = flowRunPart.GetComponentByID<SilverTextBox>("8d1fafbc-d5f3-47ac-b71f-5f19602c172e");
                // Sets DataName on this text box wrapper to a fixed value right after lookup. None
                // of the other wrappers in this test get one.
                textboxWithAppliedTrigger.DataName = "TriggersAppliedTextBox";
                // Second text box, used below to observe what the triggers on the first box do to
                // another control.
                SilverTextBox textboxAfterFocusChange = flowRunPart.GetComponentByID<SilverTextBox>("8789d4e3-58bb-4a4e-91ae-326ea12b9cfe");
                SilverButton eventButton = flowRunPart.GetComponentByID<SilverButton>("b6dd3b45-a9cc-43d5-91ae-f930a599a246");
                // Button that the 'L' keypress trigger is expected to move focus to.
                SilverButton doneButton = flowRunPart.GetComponentByID<SilverButton>("a2f7146e-8ad2-4830-8bdc-50f08b591c9b");

                //Perform
                textboxWithAppliedTrigger.SetFocus();
                //Fatal validation is applied on textbox 1 for other values
                textboxWithAppliedTrigger.SetFocus().AppendText("J"); //"Run Validation" data flow is applied on 'keypress' event
                // Typing 'J' should run the validation flow bound to keypress. The check reads the
                // validation message on the same box it typed into.
                FrameworkUnitTestAssertion.Assert(textboxWithAppliedTrigger.HasValidationWithMessage("Validation Rule Broken"), "Trigger Type - RunValidation not working. Fatal validation was expected on Text Box 1 'triggerAppliedTextBox' but no validation found.");

                // Typing 'H' should trigger an action on another control. Success is detected as a
                // validation message on the second text box, not on the box typed into.
                textboxWithAppliedTrigger.SetFocus().AppendText("H"); //On pressing 'H', value is getting changed and action 'GoToControl' is getting triggered on Event button
                // The expected message text is the same as in the first validation check, so the
                // two checks differ only in which box they read.
                FrameworkUnitTestAssertion.Assert(textboxAfterFocusChange.HasValidationWithMessage("Validation Rule Broken"), "Trigger Type - TriggerAction not working.Validation on Text Box was expected when Event button get triggered.");

                // Typing the full word and then matching it with a 2-second timeout checks that
                // the box ends up showing exactly that text.
                textboxWithAppliedTrigger.SetFocus().AppendText("decisions");
                // AssertUntilTextMatch is given a 2-second timeout, so a trigger that updates the
                // box slightly late still passes.
                textboxWithAppliedTrigger.AssertUntilTextMatch("decisions", "Trigger Type - GoToControl not working on text box.", TimeSpan.FromSeconds(2));

                //Checking 'goToControl' button of part run mode dropdown in trigger
                textboxWithAppliedTrigger.SetFocus().AppendText("L");
                // WaitUntil gives focus up to 2 seconds to reach the Done button. The Assert that
                // follows reads IsActive again, so if the wait runs out the test still fails with
                // the GoToControl message.
                flowRunPart.WaitUntil(() => doneButton.IsActive(), TimeSpan.FromSeconds(2));
                // IsActive is read again here, after the wait, and the result decides the outcome.
                FrameworkUnitTestAssertion.Assert(doneButton.IsActive(), "Trigger Type - GoToControl not working. Done button is expected to get focus.");

                //Checking 'runDataFlow' button of part run mode dropdown in trigger
                textboxWithAppliedTrigger.SetFocus().AppendText("K");
                // The 'K' keypress should run a data flow that writes into the second text box.
                // The expected text is the same word typed earlier into the first box.
                textboxAfterFocusChange.AssertUntilTextMatch("decisions", "Trigger Type - RunDataFlow not working on text box. Expected data from DataFlow is :'decisions' but ", TimeSpan.FromSeconds(2));
            });
        }


        /// <summary>
        /// Test the behaviour of visibility rules based on rule, which is to show and hide control/a group of control based on expreesion and on text box whether control is in focus or not.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            // Page whose text boxes are wired to visibility and enable rules with different
            // trigger timings.
            string pageName = "VisibilityRuleTestPage";
            // The steps below depend on order: text is set, then focus leaves a box, then the text
            // is cleared. Each group of checks expects the state left by the step before it.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage page = new HomePage(driver, FOLDERID, pageName);
                // Waits up to 5 seconds for the portal spinner before the lookups.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5d));

                // Every control below is looked up inside this part.
                FlowRunSilverPart flowRunPart = page.GetComponentByID<FlowRunSilverPart>("2f1e3bf0-603b-4023-a707-fec7a3287ab0");
                // The only box whose Text the test sets. The rules on every other box react to
                // this box's value or to focus leaving it.
                SilverTextBox textBoxWithRules = flowRunPart.GetComponentByID<SilverTextBox>("aeb6859c-bc69-4519-8be8-a736691fe2bc");
                // Boxes 3 to 6 are checked for enabled or disabled. Boxes 8 to 11 further down are
                // checked for visible or hidden.
                SilverTextBox textBoxWithChangeOnRule = flowRunPart.GetComponentByID<SilverTextBox>("26c4f0f0-2812-4798-a1f6-616c0768e847");
                SilverTextBox textBoxWithExitOnRule = flowRunPart.GetComponentByID<SilverTextBox>("72b0949d-15a8-4ef2-b14a-f9e4c92e78b3");
                SilverTextBox textBoxWithStopTypingOnRule = flowRunPart.GetComponentByID<SilverTextBox>("7fa7434e-f707-4ed6-b175-f9b41a985651");
                SilverTextBox textBoxWithRunRuleOnChange = flowRunPart.GetComponentByID<SilverTextBox>("e16785ae-ec87-472a-8cdb-5a4dfff175e8");
                SilverTextBox textBoxWithRunOnExitRule = flowRunPart.GetComponentByID<SilverTextBox>("174fb91e-d89a-47e2-a732-b8d8feb3880a");
                // Boxes 8 to 11 are the ones the rules show or hide. Each is paired with one of
                // boxes 3 to 6 that shares its trigger timing.
                SilverTextBox textBoxThatShouldGetHiddenByChangeRule = flowRunPart.GetComponentByID<SilverTextBox>("fa36f537-815a-46d3-b7de-fb1300682c24");
                SilverTextBox textBoxThatShouldGetHiddenByStopTypingRule = flowRunPart.GetComponentByID<SilverTextBox>("f9418bd6-2ed3-4a73-a8ee-fcff6364659b");
                SilverTextBox textBoxThatShouldGetHiddenByExitRule = flowRunPart.GetComponentByID<SilverTextBox>("3385ee2c-563b-4a63-b2b4-7dc1c4b31d95");
                SilverTextBox textBoxThatShouldGetHiddenByRunOnChangeRule = flowRunPart.GetComponentByID<SilverTextBox>("4ef40277-69b2-4178-a733-425576404d95");
                SilverTextBox textBoxThatShouldGetHiddenByRunOnExitRule = flowRunPart.GetComponentByID<SilverTextBox>("de979360-9ecb-418a-83f7-b0ef3e901d20");
                // Looked up alongside the rule targets, but no step in this test clicks or reads
                // it.
                SilverButton doneButton = flowRunPart.GetComponentByID<SilverButton>("90fa3bc3-d030-45a4-a43c-7f6f64e2191c");

                //Visibilty Rule - Text Box 2 is disabled when Text Box 1 is empty.
                textBoxWithRules.Text = "admin";
                //Change rule Trigger 'On Value Change'
                FrameworkUnitTestAssertion.Assert(textBoxThatShouldGetHiddenByStopTypingRule.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Text Box 8 is expected to get visible when rule get trigger on value change, but it is hidden.");
                //Change rule Trigger 'When Typing Stop'
                FrameworkUnitTestAssertion.Assert(textBoxWithExitOnRule.IsEnabledWithWait(TimeSpan.FromSeconds(2)), "Text Box 3 is expected to get enable when rule get trigger on value change, but it is disabled");
                //Change rule Trigger 'On Exit'
                FrameworkUnitTestAssertion.Assert(textBoxWithStopTypingOnRule.IsEnabledWithWait(TimeSpan.FromSeconds(2)), "Text Box 4 is expected to get enable when rule get trigger when typing stopped, but it is disabled");
                // IsVisibleWithWait and IsEnabledWithWait take a timeout. Each check here gives
                // the rule up to 2 seconds to take effect after the text is set.
                FrameworkUnitTestAssertion.Assert(textBoxThatShouldGetHiddenByExitRule.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Text Box 9 is expected to get visible when rule get trigger when typing stopped, but it is hidden.");

                // Tabout moves focus out of the box. Leaving focus is what the exit-triggered
                // rules checked next react to.
                textBoxThatShouldGetHiddenByExitRule.Tabout();

                //Run Rule Trigger 'On Exit'
                FrameworkUnitTestAssertion.Assert(textBoxWithRunRuleOnChange.IsEnabledWithWait(TimeSpan.FromSeconds(4)), "Text Box 5 is expected to get enable when rule get trigger on exit, but it is disabled");
                // The first exit-rule check allows 4 seconds, the rest 2.
                FrameworkUnitTestAssertion.Assert(textBoxThatShouldGetHiddenByRunOnChangeRule.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Text Box 10 is expected to get visible when rule get trigger on exit, but it is hidden.");
                //Run Rule Trigger 'On Value Change'
                FrameworkUnitTestAssertion.Assert(textBoxWithRunOnExitRule.IsEnabledWithWait(TimeSpan.FromSeconds(2)), "Text Box 6 is expected to get enable when rule run on value change, but it is disabled");
                // These last two positive checks finish the enabled-and-visible state that the
                // clearing step below reverses.
                FrameworkUnitTestAssertion.Assert(textBoxThatShouldGetHiddenByRunOnExitRule.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Text Box 11 is expected to get visible when rule run on value change, but it is hidden.");

                //Assert in case of invalid value
                textBoxWithRules.Text = Keys.Backspace;
                //Change rule Trigger 'On Value Change'
                FrameworkUnitTestAssertion.Assert(textBoxWithExitOnRule.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "Text Box 3 is expected to get disable for incorrect values when rule get trigger on value change, but it is enabled");
                // After Backspace is sent as the text, the boxes that were enabled and visible are
                // expected to become disabled and hidden again. Only boxes 5 and 10 wait until
                // focus leaves the edited box.
                FrameworkUnitTestAssertion.Assert(!textBoxThatShouldGetHiddenByStopTypingRule.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Text Box 8 is expected to get hide for incorrect values when rule get trigger on value change, but it is visible.");
                //Change rule Trigger 'When Typing Stop'
                FrameworkUnitTestAssertion.Assert(textBoxWithStopTypingOnRule.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "Text Box 4 is expected to get disable for incorrect values when rule get trigger when typing stopped, but it is enabled");
                // The same box-9 target is checked here as the positive case above, now expecting
                // it hidden.
                FrameworkUnitTestAssertion.Assert(!textBoxThatShouldGetHiddenByExitRule.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Text Box 9 is expected to get hide for incorrect values when rule get trigger when typing stopped, but it is visible.");
                //Run Rule Trigger 'On Value Change'
                FrameworkUnitTestAssertion.Assert(textBoxWithRunOnExitRule.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "Text Box 6 is expected to get disable for incorrect values when rule run on value change, but it is enabled");
                // Box 6 and box 11 are checked as a pair, the same pairing used in the positive
                // case.
                FrameworkUnitTestAssertion.Assert(!textBoxThatShouldGetHiddenByRunOnExitRule.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Text Box 11 is expected to get hide for incorrect values when rule run on value change, but it is visible.");

                //Change rule Trigger: On Text Box onExit.
                textBoxWithRules.Tabout();
                //Run Rule Trigger 'On Exit'
                FrameworkUnitTestAssertion.Assert(textBoxWithRunRuleOnChange.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "Text Box 5 is expected to get disable for incorrect values when rule get trigger on exit, but it is enabled");
                // These checks follow the Tabout on the edited box. Box 5 and box 10 are therefore
                // checked only after focus has left it with the cleared value.
                FrameworkUnitTestAssertion.Assert(!textBoxThatShouldGetHiddenByRunOnChangeRule.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Text Box 10 is expected to get hide for incorrect values when rule get trigger on exit, but it is visible.");
            });
        }

        /// <summary>
        /// Test the behaviour of data flow whose trigger is at enter, enter and exit, run at startup and exit only
        /// Data displayed on all text box should be same which is from assigned empty string data type data flow.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            // Page whose text boxes get data-flow values at startup, on enter, on value change and
            // on exit.
            string pageName = "DataFlowTestPage";
            // The three trigger types are checked in that order: startup first, then focus
            // entering a box, then a value change, then focus leaving.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                HomePage page = new HomePage(driver, FOLDERID, pageName);
                // Waits up to 5 seconds for the portal spinner. The startup check below reads the
                // box directly with no further wait.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5d));

                // The same part ID is used again in DataMappingTest and PreviewPageTest.
                FlowRunSilverPart flowRunPart = page.GetComponentByID<FlowRunSilverPart>("4e02f655-b214-4d2d-b48d-33b7a7228a7e");
                // The box that receives focus, the typed text and the Tabout. Every other box here
                // is only read.
                SilverTextBox textboxForEnter = flowRunPart.GetComponentByID<SilverTextBox>("a610bb2e-ae7c-4f1c-b075-7a8f1715c625");
                // Expected to already show the startup value when the page loads. It is read once,
                // with no timeout.
                SilverTextBox textboxWithStartupAutorun = flowRunPart.GetComponentByID<SilverTextBox>("9f6800c4-fd85-437a-863e-f1baae158565");
                // Expected to receive the startup value once focus enters the first box.
                SilverTextBox textBoxWithEnterAndAutorunDataFlow = flowRunPart.GetComponentByID<SilverTextBox>("59d90553-5916-446b-b401-4c9471a203e7");
                SilverTextBox textBoxWithAutorunDataFlow = flowRunPart.GetComponentByID<SilverTextBox>("b278b864-cea7-478a-8bea-736f58723c39");
                // Boxes 5 to 7 are expected to copy the text typed into the first box, each on a
                // different trigger.
                SilverTextBox txtAtEnterWithDataFlow = flowRunPart.GetComponentByID<SilverTextBox>("9813949d-c7e7-4565-a3df-b59475007457");
                SilverTextBox txtAtValueChangeWithDataFlow = flowRunPart.GetComponentByID<SilverTextBox>("bb08a466-8143-4620-a588-eac74db844dd");
                // Updated only when focus leaves the first box.
                SilverTextBox txtAtExitWithDataFlow = flowRunPart.GetComponentByID<SilverTextBox>("8b6e632c-c799-415c-8cb0-39916b6de8fa");

                //Check Run at Autorun
                FrameworkUnitTestAssertion.Assert(textboxWithStartupAutorun.Text == "Hello", "Run At Startup data flow not working on text box 2, Expected:'Hello', Getting:" + textboxWithStartupAutorun.Text + ".");

                //Check At Enter
                textboxForEnter.SetFocus();
                // Confirms focus actually landed on the box before checking the flows that should
                // run on enter.
                FrameworkUnitTestAssertion.Assert(textboxForEnter.IsActive(), "Text Box does not get focus");
                //Check Enter and Autorun
                textBoxWithEnterAndAutorunDataFlow.AssertUntilTextMatch("Hello", "Data flow not working when Trigger is Enter only, Expected:Hello", TimeSpan.FromSeconds(5));
                // The autorun box gets the longest timeout in this test, 7 seconds against 5 for
                // the others.
                textBoxWithAutorunDataFlow.AssertUntilTextMatch("Hello", "AutoRun data flow not working on text box 4, Expected:Hello", TimeSpan.FromSeconds(7));

                //Enter input text in the text box that has data flow at on value change and on Enter
                textboxForEnter.Text = "Hi";
                //Check Data flow applied at Enter
                txtAtEnterWithDataFlow.AssertUntilTextMatch("Hi", "Data Flow - Trigger At Enter not working on Text Box 5, Expected:Hi", TimeSpan.FromSeconds(5));
                //Check Data flow applied at 'On Value Change'
                txtAtValueChangeWithDataFlow.AssertUntilTextMatch("Hi", "Run On Value Change data flow not working on text box 6, Expected:Hi", TimeSpan.FromSeconds(5));

                //To test data flow trigger at Exit
                textboxForEnter.Tabout();
                //Check Data flow applied at Exit
                txtAtExitWithDataFlow.AssertUntilTextMatch("Hi", "Data flow not working when Trigger is Exit only, Expected:Hi", TimeSpan.FromSeconds(5));
            });
        }

        /// <summary>
        /// Test the behaviour of data mapping between textboxes based on their data.
        /// Data of first textbox should be reflected to 'restoreTextbox'.
        /// </summary>
        [Test]
        public void DataMappingTest()
        {
            // Page with a form whose text boxes are mapped into a second form after submit.
            string pageName = "DataMappingTestPage";
            // The test fills the form, checks the two linked boxes, submits, checks the mapped
            // values on the next form, then submits again.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                HomePage page = new HomePage(driver, FOLDERID, pageName);
                // Waits up to 5 seconds for the portal spinner before the lookups.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5d));
                // Each post-submit assertion below runs through exceptionHolder.Execute.
                // exceptionHolder.Assert() is called once after all of them.
                ExceptionHolder exceptionHolder = new ExceptionHolder();

                // Same part ID as in DataFlowTest; the text boxes looked up inside it differ.
                FlowRunSilverPart flowRunPart = page.GetComponentByID<FlowRunSilverPart>("4e02f655-b214-4d2d-b48d-33b7a7228a7e");
                SilverTextBox txtAlphabet = flowRunPart.GetComponentByID<SilverTextBox>("53b84b78-6c59-42ad-a12f-937fcb898821");
                SilverTextBox txtNumericValue = flowRunPart.GetComponentByID<SilverTextBox>("bb48ff97-baf4-4ecd-9bc0-2cc0bdc85cc4");
                SilverTextBox txtSpecialCharacter = flowRunPart.GetComponentByID<SilverTextBox>("2033277d-6db3-45af-b1d8-4fe8807ab3b9");
                SilverTextBox txtAlphanumeric = flowRunPart.GetComponentByID<SilverTextBox>("9394655d-0919-49c6-848d-bf9670eaa111");
                // The static-input box is never written by the test. Its post-submit value is
                // expected to be the text it already holds.
                SilverTextBox txtStaticInput = flowRunPart.GetComponentByID<SilverTextBox>("0a9bd508-c1e1-430f-ba2d-8a7051e06e1d");
                SilverTextBox txtBadInput = flowRunPart.GetComponentByID<SilverTextBox>("5979aacb-aea3-4610-9b22-33248259ee5a");
                SilverTextBox txtCSSApplied = flowRunPart.GetComponentByID<SilverTextBox>("2f2b3a34-9296-4dfa-97e1-850b1458d687");
                // Required box, given a value first so the submit is not held back by it.
                SilverTextBox txtRequired = flowRunPart.GetComponentByID<SilverTextBox>("24f98673-4075-4a71-aeff-f8adcf91b00d");
                // Two boxes that share one data name. Writing either one is expected to show up in
                // the other.
                SilverTextBox firstTextboxWithSameDataName = flowRunPart.GetComponentByID<SilverTextBox>("f02ed52b-55c8-400e-b089-e2f6b592721f");
                SilverTextBox secondTextboxWithSameDataName = flowRunPart.GetComponentByID<SilverTextBox>("6519a6d2-ac28-46e3-b015-491ac9b5243e");

                //Passing the values before form submit.
                txtRequired.Text = "Hi";
                // Each value below is matched character for character against the same control
                // after submit.
                txtAlphabet.Text = "Bluefield Works";
                txtNumericValue.Text = "5550100123";
                // The special-character string is repeated verbatim in the assertion below. The
                // two literals must stay identical for the check to pass.
                txtSpecialCharacter.Text = "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                txtAlphanumeric.Text = "H1EL23OO";
                // Markup typed as plain text. It is expected back unchanged after submit.
                txtBadInput.Text = "<html><body></body></html>";
                txtCSSApplied.Text = "CSS";
                // Writing the first linked box should copy its text into the second.
                firstTextboxWithSameDataName.Text = "Decisions";
                // The expected value is read from the first box's Text when this call runs, not
                // taken from the literal above.
                secondTextboxWithSameDataName.AssertUntilTextMatch(firstTextboxWithSameDataName.Text,
                    "Fail: After entering text in 'firstTextboxWithSameDataName', given text should display in 'secondTextboxWithSameDataName'.", TimeSpan.FromSeconds(1));
                
                // Reverse direction. Afterwards both linked boxes should hold this value, which is
                // what the post-submit checks expect.
                secondTextboxWithSameDataName.Text = "Bluefield Works";
                // The expected value is read from the second box at call time and waited on for up
                // to 1 second.
                firstTextboxWithSameDataName.AssertUntilTextMatch(secondTextboxWithSameDataName.Text,
                    "Fail: After entering text in 'secondTextboxWithSameDataName', given text should display in 'firstTextboxWithSameDataName'.", TimeSpan.FromSeconds(1));

                // Button that submits the filled form.
                SilverButton btnCreateAccount = flowRunPart.GetComponentByID<SilverButton>("bcc204a7-1d2d-4d82-8ab5-e1dfdfe0a98f");
                // Submits the form. The next form replaces the one that was filled in.
                btnCreateAccount.Click();

                // Waits for the part's spinner so the next form has loaded before the lookups that
                // follow.
                flowRunPart.WaitUntilSpinnerGone();

                //Passing after form submit is done.
                SilverLabel submittedDataview = flowRunPart.GetComponentByID<SilverLabel>("b69e5eec-830a-45c0-b3a1-b9ba5ecf9109");
                // Controls are looked up again after the submit. Most reuse the earlier IDs, while
                // the linked pair below uses different IDs on the new form.
                SilverTextBox alphabetTextBoxAfterFormSubmit = flowRunPart.GetComponentByID<SilverTextBox>("53b84b78-6c59-42ad-a12f-937fcb898821");
                SilverTextBox numericValueTextBoxAfterFormSubmit = flowRunPart.GetComponentByID<SilverTextBox>("bb48ff97-baf4-4ecd-9bc0-2cc0bdc85cc4");
                SilverTextBox specialCharacterTextBoxAfterFormSubmit = flowRunPart.GetComponentByID<SilverTextBox>("2033277d-6db3-45af-b1d8-4fe8807ab3b9");
                SilverTextBox alphanumericTextBoxAfterFormSubmit = flowRunPart.GetComponentByID<SilverTextBox>("9394655d-0919-49c6-848d-bf9670eaa111");
                SilverTextBox staicInputTextBoxAfterFormSubmit = flowRunPart.GetComponentByID<SilverTextBox>("0a9bd508-c1e1-430f-ba2d-8a7051e06e1d");
                SilverTextBox badInputTextBoxAfterFormSubmit = flowRunPart.GetComponentByID<SilverTextBox>("5979aacb-aea3-4610-9b22-33248259ee5a");
                SilverTextBox customCSSTextBoxAfterFormSubmit = flowRunPart.GetComponentByID<SilverTextBox>("2f2b3a34-9296-4dfa-97e1-850b1458d687");
                SilverTextBox requiredInputTextBoxAfterFormSubmit = flowRunPart.GetComponentByID<SilverTextBox>("24f98673-4075-4a71-aeff-f8adcf91b00d");
                // The linked boxes on the post-submit form use new IDs, unlike the other fields.
                SilverTextBox firstTextBoxWithSameDataNameFormSubmit = flowRunPart.GetComponentByID<SilverTextBox>("b2beb139-3068-49c8-ac28-3ade19cd07c8");
                SilverTextBox secondTextBoxWithSameDataNameFormSubmit = flowRunPart.GetComponentByID<SilverTextBox>("ba8d4fdb-155a-4f73-9fca-222db2463662");
                // Same ID as btnCreateAccount, looked up after the submit. It therefore resolves
                // to the button at that ID on the new form.
                SilverButton btnSubmitSurvey = flowRunPart.GetComponentByID<SilverButton>("bcc204a7-1d2d-4d82-8ab5-e1dfdfe0a98f");

                //Assert the Values on submitted data card.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(alphabetTextBoxAfterFormSubmit.Text == "Bluefield Works", "Incorrect mapping when passing alphabets on textbox, Expected:'Bluefield Works', Getting:" + alphabetTextBoxAfterFormSubmit.Text + "."));
                // The numeric value is compared as text, so any formatting added by the mapping
                // would fail the check.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(numericValueTextBoxAfterFormSubmit.Text == "5550100123", "Incorrect mapping when passing numeric values on textbox, Expected:'5550100123', Getting:" + numericValueTextBoxAfterFormSubmit.Text + "."));
                // Unlike the other checks, this one passes the expected and actual strings as two
                // extra arguments after a message that has {0} and {1} placeholders.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(specialCharacterTextBoxAfterFormSubmit.Text == "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Incorrect mapping when passing alphabets on textbox, Expected:'{0}', Getting:'{1}'.", "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", specialCharacterTextBoxAfterFormSubmit.Text));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(alphanumericTextBoxAfterFormSubmit.Text == "H1EL23OO", "Incorrect mapping when passing alphanumeric value on textbox, Expected:'H1EL23OO', Getting:" + alphanumericTextBoxAfterFormSubmit.Text + "."));
                // "Static Input" is not typed anywhere in the test. It is the value the static box
                // is expected to carry through the mapping.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(staicInputTextBoxAfterFormSubmit.Text == "Static Input", "Incorrect mapping when textbox has static value on it, Expected:'Static Input', Getting:" + staicInputTextBoxAfterFormSubmit.Text + "."));
                // The markup must come back exactly as typed.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(badInputTextBoxAfterFormSubmit.Text == "<html><body></body></html>", "Incorrect mapping when passing bad input on textbox, Expected:'<html><body></body></html>', Getting:" + badInputTextBoxAfterFormSubmit.Text + "."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(customCSSTextBoxAfterFormSubmit.Text == "CSS", "Incorrect mapping when passing value on textbox which has custom CSS applied on it, Expected:'CSS', Getting:" + customCSSTextBoxAfterFormSubmit.Text + "."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(requiredInputTextBoxAfterFormSubmit.Text == "Hi", "Incorrect mapping when passing value on textbox which is required, Expected:'Hi', Getting:" + requiredInputTextBoxAfterFormSubmit.Text + "."));
                // Both linked boxes on the new form expect the value written last into the second
                // linked box before submit.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstTextBoxWithSameDataNameFormSubmit.Text == "Bluefield Works", "Incorrect mapping when two textboxes have same data name, Expected: 'Bluefield Works', Getting: " + firstTextBoxWithSameDataNameFormSubmit.Text + "."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(secondTextBoxWithSameDataNameFormSubmit.Text == "Bluefield Works", "Incorrect mapping when two textboxes have same data name, Expected: 'Bluefield Works', Getting: " + secondTextBoxWithSameDataNameFormSubmit.Text + "."));
                // The one call that follows all the Execute-wrapped checks above.
                exceptionHolder.Assert();

                //Track submitted data on Track3 folder
                btnSubmitSurvey.Click();

                // Waits for the spinner after the second submit before looking for the label.
                flowRunPart.WaitUntilSpinnerGone();
                // Label looked up on the form shown after the second submit.
                SilverLabel lblHiddenText = flowRunPart.GetComponentByID<SilverLabel>("d69c96f9-70c9-4a71-a35d-ee22587e42f3");
                // Passes when the label reports as loaded on the form shown after the second
                // submit.
                FrameworkUnitTestAssertion.Assert(lblHiddenText.IsLoaded, "Fail: first form is not displayed after clicking on the end step, also label is not loaded on first form.");
            });
        }

        /// <summary>
        /// Test that the account selected on a sub dialog form is passed back to the text box on the basic form.
        /// </summary>
        [Test]
        public void SubDialogFormTest()
        {
            // Page with a button that opens a sub dialog for choosing an account.
            string pageName = "SubDialogFormPage";
            // The sub dialog is opened twice with a different choice each time. This checks that
            // the text box follows the latest choice rather than only the first.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                HomePage page = new HomePage(driver, FOLDERID, pageName);
                // Waits up to 5 seconds for the portal spinner before the lookups.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5d));

                // The part holding the text box and the sub dialog button.
                FlowRunSilverPart flowRunPart = page.GetComponentByID<FlowRunSilverPart>("e0f0395b-c20a-48cb-a991-1b1007397066");
                // The text box that should receive the account chosen in the dialog.
                SilverTextBox accountIdTextBox = flowRunPart.GetComponentByID<SilverTextBox>("85b778b5-28bf-4fe6-964f-1130fdf1055a");
                // SilverSubDataFlowButton is the wrapper type for the button that opens the
                // dialog.
                SilverSubDataFlowButton subDialogButton = flowRunPart.GetComponentByID<SilverSubDataFlowButton>("b1efcd5d-63cc-4d1d-9a6b-92bf06c14631");

                //Open the sub dialog and select the first account.
                subDialogButton.Click();
                // FormDialog is built from page after the click. The dialog's controls are looked
                // up through it rather than through the part.
                FormDialog formDialog = new FormDialog(page);
                // Radio list of accounts in the dialog.
                SilverRadioButtonList accountRadioList = formDialog.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                SilverButton selectButton = formDialog.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                SilverButton otherButton = formDialog.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                string firstAccount = "ADMINISTRATOR ACCOUNT";
                // The item is selected by its display text. The same string is then expected in
                // the text box.
                accountRadioList.SelectedItem = firstAccount;
                // Confirms the choice so the dialog hands the value back to the form.
                selectButton.Click();
                // Waits up to 2 seconds for the chosen account to appear in the text box.
                accountIdTextBox.AssertUntilTextMatch(firstAccount, "Textbox on basic form: account id does not matched with selected account id", TimeSpan.FromSeconds(2));

                //Open the sub dialog again and select the second account.
                subDialogButton.Click();
                // A new FormDialog is built after the second click instead of reusing the first
                // instance, and its controls are looked up again.
                formDialog = new FormDialog(page);
                // The radio list is looked up again through the new dialog instance, with the same
                // ID as the first time.
                SilverRadioButtonList accountRadioListOnReopen = formDialog.GetComponentByID<SilverRadioButtonList>("54a9e61b-7fe0-4f39-afcf-76417dc44aef");
                SilverButton selectButtonOnReopen = formDialog.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                SilverButton otherButtonOnReopen = formDialog.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                string secondAccount = "SYSTEM ACCOUNT";
                // A different account from the first pass, so a text box stuck on the old value
                // fails.
                accountRadioListOnReopen.SelectedItem = secondAccount;
                // Confirms the second choice.
                selectButtonOnReopen.Click();
                // The same text box must now show the second account.
                accountIdTextBox.AssertUntilTextMatch(secondAccount, "Textbox on basic form: account id does not matched with selected account id", TimeSpan.FromSeconds(2));
            });
        }

        /// <summary>
        /// Test the behaviour of flow run silver part when two flow run silver part are applied on page.
        /// </summary>
        [Test]
        public void TwoSameFormOnPageTest()
        {
            // Page holding two copies of the same form, each in its own part.
            string pageName = "TwoSameFormOnPage";
            // The test checks that a change made in one copy does not affect the other copy.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the page that holds both parts.
                HomePage page = new HomePage(driver, FOLDERID, pageName);
                // Waits up to 5 seconds for the portal spinner before the lookups.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5d));

                //Arrange
                FlowRunSilverPart firstFlowRunPart = page.GetComponentByID<FlowRunSilverPart>("7a429cb8-07b6-4f6d-bb38-f42614861c23");
                // Second part on the same page, holding the same form as the first.
                FlowRunSilverPart secondFlowRunPart = page.GetComponentByID<FlowRunSilverPart>("4ef95b25-3354-42d3-b00a-bcc2834f5fe0");
                SilverCheckBox firstCheckBox = firstFlowRunPart.GetComponentByID<SilverCheckBox>("93435aa7-9b1f-4830-bee0-41d4266b3a93");
                // Both parts contain controls with identical IDs. Scoping each lookup to its own
                // part is what separates the two checkboxes and buttons.
                SilverCheckBox secondCheckBox = secondFlowRunPart.GetComponentByID<SilverCheckBox>("93435aa7-9b1f-4830-bee0-41d4266b3a93");
                SilverButton firstButton = firstFlowRunPart.GetComponentByID<SilverButton>("cd006414-3320-48b5-8590-974daf82f468");
                // The buttons also share one ID and are told apart only by which part the lookup
                // is scoped to.
                SilverButton secondButton = secondFlowRunPart.GetComponentByID<SilverButton>("cd006414-3320-48b5-8590-974daf82f468");

                //Assert
                //Form_Controls are loading even before running flow run silver part.
                FrameworkUnitTestAssertion.Assert(firstCheckBox.IsLoaded, "Fail: Checkbox on firstFlowRunPart is not loaded");
                // Both checkboxes and both buttons must be loaded before any value is changed.
                FrameworkUnitTestAssertion.Assert(secondCheckBox.IsLoaded, "Fail: Checkbox on firstFlowRunPart is not loaded");
                FrameworkUnitTestAssertion.Assert(firstButton.IsLoaded, "Fail: Button on firstFlowRunPart is not loaded");
                // Last of the four load checks, covering the second part's button.
                FrameworkUnitTestAssertion.Assert(secondButton.IsLoaded, "Fail: Button on firstFlowRunPart is not loaded");
                //'Run On Start Up' Data Flow is been applied on checkbox of both flow run silver part.
                FrameworkUnitTestAssertion.Assert(firstButton.IsVisible(), "Fail: Button on firstFlowRunPart is not visible by dataflow run on startup, after passing default value 'True' to checkbox.");
                // Both buttons are expected visible at start, from the checkbox default applied by
                // the startup data flow.
                FrameworkUnitTestAssertion.Assert(secondButton.IsVisible(), "Fail: Button on secondFlowRunPart is not visible by dataflow run on startup, after passing default value 'True' to checkbox.");
                //Form control values should be able to set and pass properly.
                firstCheckBox.Value = false;
                // Unchecking the first checkbox should hide only the first button. The second
                // button is read immediately, with no wait, and must still be visible.
                FrameworkUnitTestAssertion.Assert(firstButton.IsHiddenWithWait(), "Fail: Button on firstFlowRunPart is visible, after passing 'False' value to firstCheckBox.");
                // Immediate read, no wait: the second part's button must still be visible.
                FrameworkUnitTestAssertion.Assert(secondButton.IsVisible(), "Fail: Button on secondFlowRunPart is not visible, after passing 'False' value to firstCheckBox.");
                // Rechecking restores the first button before the second part is exercised.
                firstCheckBox.Value = true;
                // Waits for the first button to come back before moving on.
                FrameworkUnitTestAssertion.Assert(firstButton.IsVisibleWithWait(), "Fail: Button on firstFlowRunPart is not visible, after passing 'True' value to firstCheckBox.");

                // The same sequence in the other direction: the second checkbox should affect only
                // the second button.
                secondCheckBox.Value = false;
                // The first button is read immediately and must still be visible.
                FrameworkUnitTestAssertion.Assert(firstButton.IsVisible(), "Fail: Button on firstFlowRunPart is not visible, after passing 'False' value to secondCheckBox.");
                // The second button must become hidden.
                FrameworkUnitTestAssertion.Assert(secondButton.IsHiddenWithWait(), "Fail: Button on secondFlowRunPart is not visible, after passing 'False' value to secondCheckBox.");
                // Rechecking the second checkbox should bring its button back.
                secondCheckBox.Value = true;
                // Waits for the second button to become visible again.
                FrameworkUnitTestAssertion.Assert(secondButton.IsVisibleWithWait(), "Fail: Button on secondFlowRunPart is not visible, after passing 'True' value to secondCheckBox.");
            });
        }

        /// <summary>
        // Verify that Updates from the 'Silver Combo' controls' parent controls, should be reflected on it
        /// </summary>
        [Test]
        public void DependentSilverComboTest()
        {
            // Page with combos that depend on one another.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                HomePage page = new HomePage(driver, FOLDERID, "DependencyTestOnSilverCombo");
                // Waits up to 5 seconds for the portal spinner before the part lookup.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5d));

                // The part holding the dependent combos.
                FlowRunSilverPart flowRunPart = page.GetComponentByID<FlowRunSilverPart>("019f2082-03db-4fc3-abab-e4eb3f97a677");
                // Waits for the part's own spinner so the helper starts on a loaded form.
                flowRunPart.WaitUntilSpinnerGone();

                // The combo checks live in SilverComboWebTest.DependentTest. This test only
                // supplies the loaded part.
                SilverComboWebTest.DependentTest(flowRunPart);
            });
        }

        /// <summary>
        /// Verify that showing multiple background images on a single Flow Run Silver Part
        /// </summary>
        [Test]
        public void MultipleBackgroundFormTest()
        {
            // Page with a form that has several background images.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the page with the multi-background form.
                HomePage page = new HomePage(driver, FOLDERID, "MultipleBackgroundFormTestPage");
                // Waits up to 5 seconds for the portal spinner.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5d));

                // The part holding the form with the backgrounds.
                FlowRunSilverPart formRunPart = page.GetComponentByID<FlowRunSilverPart>("7bee3828-bb2a-487a-9515-38ea8807383d");
                // Waits for the part's spinner before handing it over.
                formRunPart.WaitUntilSpinnerGone();
                // The background checks are done in BackgroundFormTest.FormWithMultipleBackgrounds
                // on the loaded part.
                BackgroundFormTest.FormWithMultipleBackgrounds(formRunPart);
            });
        }

        /// <summary>
        /// Verify the Preview page
        /// </summary>
        [Test]
        public void PreviewPageTest()
        {
            // Opens a page with a report, then reaches the preview page through the report's
            // action menu.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                HomePage page = new HomePage(driver, FOLDERID, "List");
                // Waits up to 5 seconds for the portal spinner before using the report.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5d));

                // The report part that lists the entity to preview.
                ReportViewerPart reportViewerPart = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Switches the report to grid view before the context click below, which goes
                // through GridView.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                
                // Right-clicks the row of the named entity. The action menu is then read from the
                // driver, not from the report part.
                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("DataFlowTest");
                //Right click on entity 'DataFlowTest' to open 'Action Menu'.
                //Assert: 'Action Menu' for entit should appear.
                ContextMenu actionMenu = new ContextMenu(driver);
                // The integer arguments here are wait timeouts. The menu and its 'View' action
                // each get up to 5.
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on 'DataFlowTest' entity.");
                //Assert: We should get 'View' Action on 'Action Menu' for entity, so that we can view the sub menu actions.
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("View", 5), "Fail : 'View' action is not present on account action menu");
                //Click on View action to open a 'Sub Action Menu'.
                actionMenu.ClickOnAction("View");
                //Assert: Sub action menu should open.
                FrameworkUnitTestAssertion.Assert(actionMenu.HasSubMenuDialogDisplayed(), "Fail: Sub action menu is not displayed after hovering on 'View' action. ");
                //Assert: Preview Page Action should appear on sub action menu.
                FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent("Preview Page"), "Fail: 'Preview Page' Action is not displayed on sub action menu after hovering on 'View' action. ");
                //Click on 'Preview Page'.
                actionMenu.ClickOnSubAction("Preview Page");
                // Waits for the portal spinner after choosing 'Preview Page' so the preview has
                // loaded before the dialog is built.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5d));

                // The preview dialog is built from page and identified by its title.
                PreviewDialog dialogPreview = new PreviewDialog(page, "Preview Page");

                //Assert that the flow run is visible on Preview system.
                FlowRunSilverPart flowRunPart = page.GetComponentByID<FlowRunSilverPart>("4e02f655-b214-4d2d-b48d-33b7a7228a7e");
                // The part is looked up through page, with the same ID used in DataFlowTest, and
                // must be visible in the preview.
                FrameworkUnitTestAssertion.Assert(flowRunPart.IsVisible, "Fail: FlowRunSilverPart is not visible on preview page.");
                SilverTextBox txtAlphabet = flowRunPart.GetComponentByID<SilverTextBox>("a610bb2e-ae7c-4f1c-b075-7a8f1715c625");
            });
        }
   
        
        /// <summary>
        /// Test Flow Run Silver Part update on the run of the report row selection - displays the flow run part of selected entity after run
        /// </summary>
        [Test]
        public void ListenOnReportRowChange()
        {
            // Page where selecting a report row should reload the flow run part with that row's
            // data.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                HomePage page = new HomePage(driver, FOLDERID, "OnRowSelectionChanged");
                // Waits for the portal spinner using its default timeout.
                page.WaitForPortalSpinner();

                // SetMode returns the part, so the grid mode is set in the same statement as the
                // lookup.
                ReportViewerPart reportViewerPart = page.GetComponentByID<ReportViewerPart>("c8b5bc75-906b-4983-8553-a875e5c1b700").SetMode(ReportViewMode.Grid);
                // Waits for the report's own spinner before clicking rows.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // The part that should show the selected row's data.
                FlowRunSilverPart flowRunPart = page.GetComponentByID<FlowRunSilverPart>("39203899-ec82-4d6e-b2b1-647a6fa76c53");
                
                // The value serves both as the row to click and as the FirstName the part should
                // then show.
                string rw1 = "Jordan";
                // Clicks column 1 of the row that contains the value.
                reportViewerPart.ReportViewer.GridView.ClickOnSpecificColumnOfRow(rw1, 1); // Click on row 1
                // Waits for the part's spinner before reading the updated form.
                flowRunPart.WaitUntilSpinnerGone();
                // The property grid is looked up after the part reloads.
                SilverPropertyGrid prpGrid = flowRunPart.GetComponentByID<SilverPropertyGrid>("66552282-1be6-461a-a2c6-ea9b015154f1");
                // The editor is found by its data label inside the property grid.
                StringEditor strEditor = prpGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName");
                // MatchTextWithWait is given 10 as its wait. The message reads strEditor.Text
                // again to report what was shown.
                FrameworkUnitTestAssertion.Assert(strEditor.MatchTextWithWait(rw1, 10), "Fail: Data on flowRunPart is not matching after 'Update On Report Row Selection', Expected: " + rw1 + ", Actual: " + strEditor.Text);

                // Second row. Its value replaces rw1 for the click and both checks that follow.
                rw1 = "Taylor";
                reportViewerPart.ReportViewer.GridView.ClickOnSpecificColumnOfRow(rw1, 1); // Click on row 2
                flowRunPart.WaitUntilSpinnerGone();
                // Grid and editor are looked up again after the row change instead of reusing the
                // earlier references.
                prpGrid = flowRunPart.GetComponentByID<SilverPropertyGrid>("66552282-1be6-461a-a2c6-ea9b015154f1");
                strEditor = prpGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName");
                // Same check as above, now against the second row's value.
                FrameworkUnitTestAssertion.Assert(strEditor.MatchTextWithWait(rw1, 10), "Fail: Data on flowRunPart is not matching after 'Update On Report Row Selection', Expected: " + rw1 + ", Actual: " + strEditor.Text);

                // Reloads the browser, then looks up every component again from the page.
                page.RefreshBrowser();
                // Waits for the portal spinner after the reload.
                page.WaitForPortalSpinner();

                // The report is set back to grid mode after the reload.
                reportViewerPart = page.GetComponentByID<ReportViewerPart>("c8b5bc75-906b-4983-8553-a875e5c1b700").SetMode(ReportViewMode.Grid);
                // Waits for the report spinner after the reload.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                // The part is looked up fresh after the reload.
                flowRunPart = page.GetComponentByID<FlowRunSilverPart>("39203899-ec82-4d6e-b2b1-647a6fa76c53");
                // Waits for the part's spinner before reading its form.
                flowRunPart.WaitUntilSpinnerGone();
                // Property grid looked up fresh after the reload.
                prpGrid = flowRunPart.GetComponentByID<SilverPropertyGrid>("66552282-1be6-461a-a2c6-ea9b015154f1");
                strEditor = prpGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName");
                // rw1 still holds the second row's value. The part is therefore expected to show
                // the last selection again after the refresh.
                FrameworkUnitTestAssertion.Assert(strEditor.MatchTextWithWait(rw1, 10), "Fail: Data on flowRunPart is not matching after 'Update On Report Row Selection', Expected: " + rw1 + ", Actual: " + strEditor.Text);

            });
        }



        /// <summary>
        /// Verify that it should support 'Update On Flow Run', i.e., It should get changed if another flow gets run.
        /// </summary>
        [Test]
        public void ListenOnFlowRun()
        {
            // Page with two parts: running a flow from the first should update the property grid
            // in the second.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                HomePage page = new HomePage(driver, FOLDERID, "FlowRunToFlowRunPart");
                // Waits for the portal spinner using its default timeout.
                page.WaitForPortalSpinner();

                // The sending part, with a combo and a button that runs the flow.
                FlowRunSilverPart flowRunWithCombo = page.GetComponentByID<FlowRunSilverPart>("c0fab24e-19a4-40f8-8fbd-cd8de2f5512a");
                // Combo whose selected item is sent through the flow.
                SilverCombo flowRunCombo = flowRunWithCombo.GetComponentByID<SilverCombo>("16fe6ae3-dc26-4f7c-b085-8632d7b14189");
                // Button that runs the flow with the selected item.
                SilverButton flowRunButton = flowRunWithCombo.GetComponentByID<SilverButton>("1c5fb898-e06b-4ac0-bc74-753ba5829561");
                  
                 // The same value is selected in the combo and then expected in the other part's
                 // FirstName editor.
                 string comboItem = "Jordan";
                flowRunCombo.SelectItem(comboItem);
                // Clicking runs the flow that feeds the second part.
                flowRunButton.Click();

                // Waits for the sending part's spinner first, then for the receiving part's
                // spinner.
                flowRunWithCombo.WaitUntilSpinnerGone();
                // The receiving part with the property grid.
                FlowRunSilverPart flowRunPartWithPrpGrid = page.GetComponentByID<FlowRunSilverPart>("f5f23d99-4733-4ab8-912c-575f4388ac73");
                // Waits for the receiving part to finish reloading.
                flowRunPartWithPrpGrid.WaitUntilSpinnerGone();
                // The grid ID matches the one in ListenOnReportRowChange, here found inside a
                // different part.
                SilverPropertyGrid prpGridFromFlow = flowRunPartWithPrpGrid.GetComponentByID<SilverPropertyGrid>("66552282-1be6-461a-a2c6-ea9b015154f1");
                // Editor found by its data label inside the grid.
                StringEditor strEditor = prpGridFromFlow.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName");
                // Waits with a value of 10 for the editor to match the value selected in the
                // combo.
                FrameworkUnitTestAssertion.Assert(strEditor.MatchTextWithWait(comboItem, 10), "Fail: Data on flowRunPart is not matching after sending data from another flow run part, Expected: " + comboItem + ", Actual: " + strEditor.Text);

                // The sending part and its controls are looked up again before the second round
                // rather than reused.
                flowRunWithCombo = page.GetComponentByID<FlowRunSilverPart>("c0fab24e-19a4-40f8-8fbd-cd8de2f5512a");
                // Combo looked up again for the second round.
                flowRunCombo = flowRunWithCombo.GetComponentByID<SilverCombo>("16fe6ae3-dc26-4f7c-b085-8632d7b14189");
                // Button looked up again for the second round.
                flowRunButton = flowRunWithCombo
                .GetComponentByID<SilverButton>("1c5fb898-e06b-4ac0-bc74-753ba5829561");

                // A second value, so a part that kept the first one fails.
                comboItem = "Taylor";
                // Selects the second value in the combo.
                flowRunCombo.SelectItem(comboItem);
                // Runs the flow again with the new value.
                flowRunButton.Click();

                // The same spinner order as the first round: sending part first, then receiving
                // part.
                flowRunWithCombo.WaitUntilSpinnerGone();
                // Receiving part looked up again after the second run.
                flowRunPartWithPrpGrid = page.GetComponentByID<FlowRunSilverPart>("f5f23d99-4733-4ab8-912c-575f4388ac73");
                // Waits for the receiving part to reload.
                flowRunPartWithPrpGrid.WaitUntilSpinnerGone();
                // Grid looked up again from the freshly found part.
                prpGridFromFlow = flowRunPartWithPrpGrid.GetComponentByID<SilverPropertyGrid>("66552282-1be6-461a-a2c6-ea9b015154f1");
                // Editor looked up again from the freshly found grid.
                strEditor = prpGridFromFlow.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName");
                // The editor must now show the second value.
                FrameworkUnitTestAssertion.Assert(strEditor.MatchTextWithWait(comboItem, 10), "Fail: Data on flowRunPart is not matching after sending data from another flow run part, Expected: " + comboItem + ", Actual: " + strEditor.Text);

            });
        }

        /// <summary>
        /// Logs in with a dedicated account and checks that one button shows translated text while
        /// another keeps its base text.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            // The login account is chosen when HomePage is constructed, so the translation applies
            // from the first page load.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange - log in with the account that has translated text
                HomePage page = new HomePage(driver, FOLDERID, "TranslationTest", "TRANSLATION ACCOUNT", "PASSWORD_PLACEHOLDER");
                // Waits for the portal spinner using its default timeout.
                page.WaitForPortalSpinner();

                // The part holding both buttons.
                FlowRunSilverPart flowRunPart = page.GetComponentByID<FlowRunSilverPart>("f7a58caa-82e6-42aa-a486-fd5b8513324c");

                //Get the button that has Text and Tooltip values
                //Values are set for 'Nested TextSection' flow [Language to English: 'Button', Language to Slovenian: 'knopka']
                SilverButton buttonTranslated = flowRunPart.GetComponentByID<SilverButton>("beac3df4-3322-4459-80f9-d668968fa88e");

                //Get the button that has same values as text section for all languages
                SilverButton buttonNonTranslated = flowRunPart.GetComponentByID<SilverButton>("5b4d6b32-7f8e-4939-82e4-d02c251da2cf");

                //Assert
                FrameworkUnitTestAssertion.Assert(buttonTranslated.IsLoaded, "Fail: SilverButton as 'buttonTranslated' is not loaded on the form");
                // Both buttons must be loaded before their text is compared.
                FrameworkUnitTestAssertion.Assert(buttonNonTranslated.IsLoaded, "Fail: SilverButton as 'buttonNonTranslated' is not loaded on the form");
                // The translated button must show the translated word rather than its base text.
                buttonTranslated.AssertUntilTextMatch("knopka", "Fail: Control 'SilverButton' is expected to have translated text");
                // The other button has the same text for every language, so it must still read
                // "Button".
                buttonNonTranslated.AssertUntilTextMatch("Button", "Fail: Control 'SilverButton' is not expected to have translated text");
            });
        }
    }
}
