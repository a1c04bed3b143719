/*
 * Browser tests for the timer exit form control, each run through WebTestRunner.RunTest with a
 * Selenium driver. Every test opens a RunFlowPage for one flow ID, looks up controls on the
 * rendered form by component ID, drives them (typing text, clicking buttons) and asserts on what
 * the page then shows. BasicTest walks through three forms in order, PropertiesTest checks
 * styling, initial state, rule-driven state and flow-data-driven state on one form, and
 * OutcomeRuleTest checks that an outcome rule decides whether the form is left. Component lookups
 * must follow the form-submit waits, because each form's controls are only present after the
 * previous form has been submitted.
 */
using System;
using System.Linq;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using OpenQA.Selenium;
using Decisions.UnitTests.Web.PageModels.Tests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests
{
    namespace Form_Controls.Action_Controls
    {
        /// <summary>
        /// The two strings place these tests under a category and subcategory in the test
        /// framework's grouping; TestFixture and BaseUnitTest make the class runnable by NUnit.
        /// </summary>
        [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
        [TestFixture]
        public class SilverTimerExitTest : BaseUnitTest
        {
            /// <summary>
            /// Takes the flow across three consecutive forms, one per kind of timer exit. On each
            /// form the text box is left empty. The test treats the required-field validation
            /// appearing within the timeout as the sign that the timer exit fired and tried to
            /// leave the form.
            /// </summary>
            [Test]
            public void BasicTest()
            {
                // All page work happens inside this lambda, which receives the driver that RunTest
                // supplies; nothing in the test touches the driver outside it.
                WebTestRunner.RunTest((driver) =>
                {
                    // Opens the flow identified by this ID; every later GetComponentByID call is
                    // resolved against whatever form this page currently shows.
                    RunFlowPage page = new RunFlowPage(driver, "356259c4-c44c-11e7-9c09-902b34b3f4ae");

                    // Controls of the first form; they are looked up before any submit, so they
                    // refer to the form shown on load.
                    var abortableTimerExit = page.GetComponentByID<SilverTimerExit>("17103393-5eef-4099-8802-e0c1f2d4f6b5");
                    var firstTextBox = page.GetComponentByID<SilverTextBox>("f7e25528-9d9b-4f98-b67f-a65e213e7b39");
                    var firstButton = page.GetComponentByID<SilverButton>("2b0d9e4f-1811-422d-8128-e4d29ed85f68");
                    // Compares with ==, so the help text must match the shared constant exactly,
                    // including case and whitespace; the failure message quotes both strings so a
                    // mismatch shows the difference.
                    FrameworkUnitTestAssertion.Assert(abortableTimerExit.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + 
                                                                                                        "' and actual is '" + abortableTimerExit.HelpMessage + "'");
                    // The failure message speaks of a 2 second timer, and the 4 second wait leaves
                    // a margin for it. Shortening the wait to 2 seconds or less could fail
                    // whenever the exit fires late.
                    FrameworkUnitTestAssertion.Assert(firstTextBox.HasValidationWithMessage("'Text Box' must be specified", TimeSpan.FromSeconds(4)),
                        "Validation is not shown on text box. Abortable Timer Exit does not get exit form after 2 seconds");
                    // The click and the WaitForFormSubmit must come before the next lookups.
                    // Otherwise the second form's components would be searched for while the first
                    // form is still shown.
                    firstButton.Click();
                    page.WaitForFormSubmit();

                    // visibleTimerExit is fetched but not asserted on; the check for this form
                    // goes through the text box validation alone.
                    var visibleTimerExit = page.GetComponentByID<SilverTimerExit>("5d0fcc8e-7980-4aee-af1e-08ef20a48bff");
                    var secondTextBox = page.GetComponentByID<SilverTextBox>("a29636b7-4c10-4fd4-9e7e-397a04e35110");
                    var thirdButton = page.GetComponentByID<SilverButton>("e1e12375-1be2-4e3d-9937-2ad33887971c");
                    // Here the wait is 3 seconds, against the same 2 second timer named in the
                    // message.
                    FrameworkUnitTestAssertion.Assert(secondTextBox.HasValidationWithMessage("'Text Box' must be specified", TimeSpan.FromSeconds(3)),
                        "Validation is not shown on text box. Visible Timer Exit does not get exit form after 2 seconds");
                    thirdButton.Click();
                    page.WaitForFormSubmit();

                    // Last form of the flow. No button is clicked after its check, so the test
                    // ends on this form once the validation is confirmed.
                    var invisibleTimerExit = page.GetComponentByID<SilverTimerExit>("10a878ab-84fa-4b25-afa1-00bca27e1475");
                    var fourthTextBox = page.GetComponentByID<SilverTextBox>("36c20bc2-5b43-445e-86d9-ffe5ff34d78a");
                    var fifthButton = page.GetComponentByID<SilverButton>("b772e712-f5af-4c7a-9d1d-d08e8897406e");
                    FrameworkUnitTestAssertion.Assert(fourthTextBox.HasValidationWithMessage("'Text Box' must be specified", TimeSpan.FromSeconds(3)),
                        "Validation is not shown on text box. Invisible Timer Exit does not get exit form after 2 seconds");
                });
            }

            /// <summary>
            /// Checks that auto exit can be turned off, plus custom CSS, initial disabled and
            /// hidden state, rule-driven enable and visibility, and state set from flow data. Most
            /// checks run inside exceptionHolder.Execute and are settled together by
            /// exceptionHolder.Assert at the very end.
            /// </summary>
            [Test]
            public void PropertiesTest()
            {
                WebTestRunner.RunTest((driver) =>
                {
                    // One form holds every control this test needs, so no submit happens until the
                    // end.
                    RunFlowPage page = new RunFlowPage(driver, "b92e8a01-c454-11e7-9c09-902b34b3f4ae");

                    //Writing the following to use as locator
                    var abortableTimerExit = page.GetComponentByID<SilverTimerExit>("8b008f52-07a4-4ae8-9c57-4b9a1715ff20");
                    // Used to prove auto exit is off: if the abortable exit still fired, this
                    // empty text box would show a fatal validation.
                    var textBoxShowsValidationIfAutoExitIsNotTurnedOff = page.GetComponentByID<SilverTextBox>("55b6ce8f-dd4e-4f61-9524-88a350937f97");
                    // Two exits carrying custom CSS; the abortable one is checked on both its
                    // abort panel and its timer panel, the visible one on its timer panel only.
                    var cssAppliedAbortableTimerExit = page.GetComponentByID<SilverTimerExit>("54ec57f8-bd0c-459d-b8d6-a0b537c89ca7");
                    var cssAppliedVisibleTimerExit = page.GetComponentByID<SilverTimerExit>("2bc2925a-2b1e-4b71-a6f8-d2d424b3b894");
                    // Expected to be disabled and hidden from page load, with no input given.
                    var initiallyDisableTimerExit = page.GetComponentByID<SilverTimerExit>("677de454-53dd-49a6-ae25-fc57971f366e");
                    var initiallyHiddenTimerExit = page.GetComponentByID<SilverTimerExit>("0f48975d-5e76-49c0-989b-76e8ad6a2814");
                    // Typing into this text box drives the rules behind the next two exits.
                    var textBoxToSetVisibiltyAndEnableOfExitViaRule = page.GetComponentByID<SilverTextBox>("39384d9b-d70e-4eb1-87d3-1437b89e5ca5");
                    var abortableTimerExitGetsEnableDisableViaRule = page.GetComponentByID<SilverTimerExit>("754932b9-82bb-4a9c-9b4c-6c7a56071a98");
                    var visibleTimerExitGetsHideShowViaRule = page.GetComponentByID<SilverTimerExit>("636245ea-aff5-4c2c-bd8c-ea8cd7c70e85");
                    // Clicked only at the end, after every state check has been made.
                    var submitButton = page.GetComponentByID<SilverButton>("ccd961f5-ad9d-4963-9c7a-98df2e1f6a29");
                    // A single holder is shared by all wrapped checks below. It must be created
                    // before the first Execute call, and its Assert must be the last call in the
                    // test.
                    ExceptionHolder exceptionHolder = new ExceptionHolder();

                    //Turing off auto exit for abortable timer
                    abortableTimerExit.TurnOffAutoExit(); 

                    //Assert section
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(
                        textBoxShowsValidationIfAutoExitIsNotTurnedOff.GetAllFatalValidations
                        (TimeSpan.FromSeconds(11)).Length == 0, "Validation is shown on text box. Turn Off Auto Exit does not work for abortable timer exit"));

                    //(Visible Timer)Timer exit initially disable should of disable from when page loads
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert
                        (initiallyDisableTimerExit.IsDisabled(), "Initially disabled visible timer exit  is enabled."));

                    //(Abortable Timer)Timer exit initially hidden should be hidden from when page loads
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert
                        (!initiallyHiddenTimerExit.IsVisible(), "Initially hidden abortable timer exit is visible."));

                    //Abortable Timer exit should apply custom CSS
                    //Assert the Abort panel on timer exit
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyleOfAbortPanel(
                        "border-top-color",
                        "rgba(51, 102, 255, 1)",
                        "Custom CSS - Border Top Color applied on Abortable Timer Exit - Abort panel does not match"));
                    // Each call checks one CSS property of the abort panel. Colours are written as
                    // rgba strings with alpha 1, so a new expectation has to use the same form to
                    // compare equal.
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyleOfAbortPanel(
                        "border-right-color",
                        "rgba(51, 102, 255, 1)",
                        "Custom CSS - Border Right Color applied on Abortable Timer Exit - Abort panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyleOfAbortPanel(
                        "border-left-color",
                        "rgba(51, 102, 255, 1)",
                        "Custom CSS - Border Left Color applied on Abortable Timer Exit - Abort panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyleOfAbortPanel(
                        "border-top-width",
                        "5px",
                        "Custom CSS - Border top width applied on Abortable Timer Exit - Abort panel does not match"));
                    // The bottom border is styled apart from the other sides: it has its own
                    // colour and a 3px width, against the 5px top width checked above.
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyleOfAbortPanel(
                        "border-bottom-color",
                        "rgba(255, 192, 203, 1)",
                        "Custom CSS - Border Bottom Color applied on Abortable Timer Exit - Abort panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyleOfAbortPanel(
                        "border-bottom-width",
                        "3px",
                        "Custom CSS - Border bottom width applied on Abortable Timer Exit - Abort panel does not match"));
                    // Font checks on the abort panel; weight is given as the number 700, not as a
                    // keyword.
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyleOfAbortPanel(
                        "font-weight",
                        "700",
                        "Custom CSS - Font Weight applied on Abortable Timer Exit - Abort panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyleOfAbortPanel(
                        "font-style",
                        "italic",
                        "Custom CSS - Font Style applied on Abortable Timer Exit - Abort panel does not match"));

                    //Assert the Timer panel on Abortable timer 
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyle(
                        "background-color",
                        "rgba(42, 164, 235, 1)",
                        "Custom CSS - Background Color applied on Abortable Timer Exit - Timer panel does not match"));
                    // AssertCssStyle, unlike AssertCssStyleOfAbortPanel, targets the timer panel.
                    // It expects the same colour as the background on all four border sides.
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyle(
                        "border-top-color",
                        "rgba(42, 164, 235, 1)",
                        "Custom CSS - Border Top Color applied on Abortable Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyle(
                        "border-right-color",
                        "rgba(42, 164, 235, 1)",
                        "Custom CSS - Border Right Color applied on Abortable Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyle(
                        "border-bottom-color",
                        "rgba(42, 164, 235, 1)",
                        "Custom CSS - Border Bottom Color applied on Abortable Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyle(
                        "border-left-color",
                        "rgba(42, 164, 235, 1)",
                        "Custom CSS - Border Left Color applied on Abortable Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyle(
                        "border-top-width",
                        "1px",
                        "Custom CSS - Border width applied on Abortable Timer Exit - Timer panel does not match"));
                    // Property names are passed as written here, and the mixed-case name is kept
                    // as it stands.
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyle(
                        "font-Size",
                        "18px",
                        "Custom CSS - Font Size applied on Abortable Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyle(
                        "font-weight",
                        "700",
                        "Custom CSS - Font Weight applied on Abortable Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedAbortableTimerExit.AssertCssStyle(
                        "text-transform",
                        "uppercase",
                        "Custom CSS - Text Transform applied on Abortable Timer Exit - Timer panel does not match"));

                    //Visible Timer exit should apply custom CSS
                    //Assert the Background panel on Visible timer 
                    exceptionHolder.Execute(() => cssAppliedVisibleTimerExit.AssertCssStyle(
                        "background-color",
                        "rgba(42, 164, 235, 1)",
                        "Custom CSS - Background Color applied on Visible Timer Exit - Timer panel does not match"));
                    // The visible timer exit is expected to carry exactly the timer-panel styling
                    // given to the abortable one: same background, border colours, 1px width, 18px
                    // font, weight 700 and uppercase text.
                    exceptionHolder.Execute(() => cssAppliedVisibleTimerExit.AssertCssStyle(
                        "border-top-color",
                        "rgba(42, 164, 235, 1)",
                        "Custom CSS - Border Top Color applied on Visible Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedVisibleTimerExit.AssertCssStyle(
                        "border-right-color",
                        "rgba(42, 164, 235, 1)",
                        "Custom CSS - Border Right Color applied on Visible Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedVisibleTimerExit.AssertCssStyle(
                        "border-bottom-color",
                        "rgba(42, 164, 235, 1)",
                        "Custom CSS - Border Bottom Color applied on Visible Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedVisibleTimerExit.AssertCssStyle(
                        "border-left-color",
                        "rgba(42, 164, 235, 1)",
                        "Custom CSS - Border Left Color applied on Visible Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedVisibleTimerExit.AssertCssStyle(
                        "border-top-width",
                        "1px",
                        "Custom CSS - Border width applied on Visible Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedVisibleTimerExit.AssertCssStyle(
                        "font-Size",
                        "18px",
                        "Custom CSS - Font Size applied on Visible Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedVisibleTimerExit.AssertCssStyle(
                        "font-weight",
                        "700",
                        "Custom CSS - Font Weight applied on Visible Timer Exit - Timer panel does not match"));
                    exceptionHolder.Execute(() => cssAppliedVisibleTimerExit.AssertCssStyle(
                        "text-transform",
                        "uppercase",
                        "Custom CSS - Text Transform applied on Visible Timer Exit - Timer panel does not match"));

                    //Abortable Timer Exit and Visible Timer Exit gets visibility and enable/disable via rule.
                    textBoxToSetVisibiltyAndEnableOfExitViaRule.Text = "admin";
                    // The 1 second waits give the rule time to run after the text changes; an
                    // immediate check could see the state from before the rule ran.
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert
                        (visibleTimerExitGetsHideShowViaRule.IsVisibleWithWait(TimeSpan.FromSeconds(1)), "Visible Timer Exit was expected to get visible when correct input was provided on text box and rule evaluates true, but it is hidden."));
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert
                        (abortableTimerExitGetsEnableDisableViaRule.IsEnabledWithWait(TimeSpan.FromSeconds(1)), "Abortable Timer Exit was expected to get enable when correct input was provided on text box and rule evaluates true, but it is disabled"));

                    // Any value other than the one that makes the rule true should reverse both
                    // effects: the abortable exit disabled and the visible exit hidden again.
                    textBoxToSetVisibiltyAndEnableOfExitViaRule.Text = "wave";
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert
                        (abortableTimerExitGetsEnableDisableViaRule.IsDisabledWithWait(TimeSpan.FromSeconds(1)), "Abortable Timer Exit was expected to be disabled when rule evaluates false but it is enabled."));
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert
                        (visibleTimerExitGetsHideShowViaRule.IsHiddenWithWait(TimeSpan.FromSeconds(1)), "Visible Timer Exit was expected to be hidden when rule evaluates false but it is visible."));

                    //Timer Exits Visibility and Enable state set via flow data
                    var timerExitVisibleFromFlowData = page.GetComponentByID<SilverTimerExit>("268b53a0-292f-4acf-b542-23f1ac38472d");
                    // Each of these four exits gets its enabled or visible state from a flow
                    // input, as the failure messages state: true for enable and visible, false for
                    // disable and hidden.
                    var timerExitEnableFromFlowData = page.GetComponentByID<SilverTimerExit>("3cfe3d00-0ab6-430e-b80d-2c75d7e01272");
                    var timerExitHiddenFromFlowData = page.GetComponentByID<SilverTimerExit>("2202004b-9724-41ff-b9bc-2be1d8e3d9d5");
                    var timerExitDisableFromFlowData = page.GetComponentByID<SilverTimerExit>("2ade074c-f1d5-421e-91d7-a4dda43fca99");

                    // These four asserts are not wrapped in exceptionHolder.Execute, unlike the
                    // checks above. They are called directly, in the order enable, hidden,
                    // disable, visible.
                    FrameworkUnitTestAssertion.Assert(!timerExitEnableFromFlowData.IsDisabled(), "Fail : Given true to its FlowInput then also timerExitEnableFromFlowData is disabled on form ");
                    FrameworkUnitTestAssertion.Assert(!timerExitHiddenFromFlowData.IsVisible(), "Fail : Given false to its FlowInput then also timerExitHiddenFromFlowData is displayed on form ");
                    FrameworkUnitTestAssertion.Assert(timerExitDisableFromFlowData.IsDisabled(), "Fail : Given false to its FlowInput then also timerExitDisableFromFlowData is enabled on form ");
                    FrameworkUnitTestAssertion.Assert(timerExitVisibleFromFlowData.IsVisible(), "Fail : Given true to its FlowInput then also timerExitVisibleFromFlowData is visible on form ");

                    // The form is submitted and the spinner waited out before the held results are
                    // checked, so the test leaves the form even when earlier wrapped checks
                    // failed.
                    submitButton.Click();
                    page.WaitUntilSpinnerGone();
                    // Settles every check that ran inside exceptionHolder.Execute, as the last
                    // step of the test.
                    exceptionHolder.Assert();
                });
            }

            /// <summary>
            /// Checks that an outcome rule keeps the flow on the first form for an invalid value
            /// and lets it move on for a valid one. A button found only on the second form marks
            /// that the move happened.
            /// </summary>
            [Test]
            public void OutcomeRuleTest()
            {
                WebTestRunner.RunTest((driver) =>
                {
                    // This flow's first form holds the text box and timer exit; its second form
                    // holds the button looked up at the end.
                    RunFlowPage page = new RunFlowPage(driver, "3a24a359-74b5-11ea-b21b-e8b1fc946be0");

                    //writing the following to use as locator
                    var textBoxToFireOutcome = page.GetComponentByID<SilverTextBox>("6d4b2541-3335-45a6-9bcf-8f5ae9aebd74");
                    // This reference is reused after the invalid input to confirm that the same
                    // exit is still on the page.
                    var outCome_TimerExitComponent = page.GetComponentByID<SilverTimerExit>("c970567c-c0ac-4826-aae4-445379132eef");

                    //Assert step1: TimerExits presence scenario on first form
                    FrameworkUnitTestAssertion.Assert(outCome_TimerExitComponent.IsLoaded, "Fail: TimerExit is not present on form.");
                    // Both controls must be loaded before any input is given, or the later checks
                    // would not show anything about the rule.
                    FrameworkUnitTestAssertion.Assert(textBoxToFireOutcome.IsLoaded, "Fail: TextBox is not present on form.");

                    //Assert step2: Timer1(timerExit Component) should be present till invalid input is provided
                    textBoxToFireOutcome.Text = "not";
                    // Typing "not" lets a submit attempt happen, as the comments below explain,
                    // but the outcome rule is expected to block navigation. The wait gives that
                    // attempt time to finish before presence is checked again.
                    page.WaitForFormSubmit();
                    //Due to the fact that invalid input provided to TextBox, Outcome rule gets triggered and we should not navigate to new form.
                    //So, We are asserting whether same timerExit component which we have will be present on form or not 
                    FrameworkUnitTestAssertion.Assert(outCome_TimerExitComponent.IsLoaded, "Fail: Unable to find timerExit on first form as outcome rule gets triggered for invalid value ");
                    // "admin" is the value the rule accepts; after the submit wait the page should
                    // show the second form.
                    textBoxToFireOutcome.Text = "admin";
                    page.WaitForFormSubmit();

                    //Assert step3: Timer1(timerExit Component) should not be accessible after valid input
                    var silverButtonPresentOnSecondForm = page.GetComponentByID<SilverButton>("9ef7b9f4-44ac-4bda-b507-f7b8d585a44f");
                    //silverButtonPresentOnSecondForm component is only present on second form. So, if we are able to locate the component then we are fine 
                    FrameworkUnitTestAssertion.Assert(silverButtonPresentOnSecondForm.IsLoaded, "Fail: Unable to find silver button on second form. Outcome rule does not get triggered for valid value");

                });
            }
        }
    }
}
