/*
 * Runs flows in a browser through WebTestRunner and checks how progress bar components behave on
 * two flow pages. BasicTest reads a bar's constant value and help message. It then types numbers
 * into number boxes and checks one bar that follows a box before any submit. Finally it clicks a
 * button, waits for the form to submit and checks three bars on the refreshed page. PropertiesTest
 * checks initial disabled and hidden state, custom CSS, visibility and enablement switched by
 * rules from a text box, and state taken from flow data. Every component is found by a fixed ID,
 * so each expected value depends on the flow with that ID being set up to match.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Display_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form Display Controls")]
    [TestFixture]
    public class SilverProgressWebTest : BaseUnitTest
    {
        /// <summary>
        /// Covers the three ways a bar gets its value: a constant, a live link to a number box, and
        /// a mapping applied after a submit.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The page object and every component are built from the driver this callback
            // receives, so they are only used inside this lambda.
            WebTestRunner.RunTest(driver =>
            {
                // The second argument selects the flow to run, and every component ID below is
                // looked up on the form that flow produces.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "685cf19b-c08f-11e7-9c09-902b34b3f4ae");

                //Get all the controls from Page
                SilverProgress progressBarWithConstantValue = runFlowPage.GetComponentByID<SilverProgress>("9ad360d3-e774-4506-89a4-0c48880991fd");
                // numberBox1 to numberBox3 are the inputs whose values are expected later on
                // progressBar1 to progressBar3, which exist only after the submit.
                SilverNumberBox numberBox1 = runFlowPage.GetComponentByID<SilverNumberBox>("bdab0093-d753-4af2-8f2f-bdfe6f796289");
                SilverNumberBox numberBox2 = runFlowPage.GetComponentByID<SilverNumberBox>("8069b8b5-2107-43f4-a6e1-c5b74e325dde");
                SilverNumberBox numberBox3 = runFlowPage.GetComponentByID<SilverNumberBox>("28cdfdd2-4fa2-4551-ac82-79c02c89893a");
                // This box drives progressBarGetValueViaDataFlow on the same page, and that bar is
                // checked before the button is clicked.
                SilverNumberBox numberBoxToSendValueOnProgressBar = runFlowPage.GetComponentByID<SilverNumberBox>("afe6d4be-9ad0-408d-8e80-0be47c70838c");
                SilverProgress progressBarGetValueViaDataFlow = runFlowPage.GetComponentByID<SilverProgress>("249d8959-f900-4f31-8a42-330f46da4583");
                // Clicking this button starts the submit that brings in the second set of bars.
                SilverButton button = runFlowPage.GetComponentByID<SilverButton>("0e3322dd-7684-4bf4-a90a-60ca6a399d77");

                //Assertions
                FrameworkUnitTestAssertion.Assert(progressBarWithConstantValue.IsLoaded, "Fail: SilverProgress as 'progressBarWithConstantValue' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(numberBox1.IsLoaded, "Fail: SilverNumberBox as 'numberBox1' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(numberBox2.IsLoaded, "Fail: SilverNumberBox as 'numberBox2' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(numberBox3.IsLoaded, "Fail: SilverNumberBox as 'numberBox3' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(numberBoxToSendValueOnProgressBar.IsLoaded, "Fail: SilverNumberBox as 'numberBoxToSendValueOnProgressBar' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(progressBarGetValueViaDataFlow.IsLoaded, "Fail: SilverProgress as 'progressBarGetValueViaDataFlow' is not loaded on form load");
                // Every control is confirmed loaded before any value is read, so a missing control
                // is reported by name ahead of a value mismatch.
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: SilverButton is not loaded on form load");
                // 50 comes from a constant in the flow for this bar, not from any input on the
                // page.
                FrameworkUnitTestAssertion.Assert(progressBarWithConstantValue.Value == 50, $"Progress Bar does not shown the provided constant value, Expected:'50', Getting:{progressBarWithConstantValue.Value}.");
                // The bar's help message must equal WebTestConstants.HelpMessage exactly, as the
                // shared constant is compared with ==.
                FrameworkUnitTestAssertion.Assert(progressBarWithConstantValue.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + progressBarWithConstantValue.HelpMessage + "'");

                //Give inputs to the peoperty Value of progress Bar controls
                numberBoxToSendValueOnProgressBar.ValueAsInt = 40;

                // Worked case: numberBox1 and numberBox3 get 75 and numberBox2 gets 25, and after
                // the submit the bars are expected to read 75, 0 and 100.
                numberBox1.ValueAsInt = 75;
                numberBox2.ValueAsInt = 25;
                // The 40 typed into numberBoxToSendValueOnProgressBar must already show on
                // progressBarGetValueViaDataFlow here, because this check comes before the button
                // click and the submit.
                numberBox3.ValueAsInt = 75;

                //Assertion for the value which passed in RunTime
                FrameworkUnitTestAssertion.Assert(progressBarGetValueViaDataFlow.Value == 40, $"Progress Bar value via data flow does not match, Expected:'40', Getting:{progressBarGetValueViaDataFlow.Value}.");

                //Click on button to see the result
                button.Click();

                //Wait for refresh
                runFlowPage.WaitForFormSubmit();

                //Get all the controls from page after refesh
                SilverProgress progressBar1 = runFlowPage.GetComponentByID<SilverProgress>("ff9c0d78-a3e0-4e37-916d-330d1fc56c36");
                // These bars are looked up only after WaitForFormSubmit, because the comment above
                // places them on the page after the refresh.
                SilverProgress progressBar2 = runFlowPage.GetComponentByID<SilverProgress>("028a39d9-724e-4974-8a90-fe9c1e68b5ee");
                SilverProgress progressBar3 = runFlowPage.GetComponentByID<SilverProgress>("1dd55349-6f7c-49c6-9679-b88b9748e0ba");

                //Assertion after clicking on button
                FrameworkUnitTestAssertion.Assert(progressBar1.IsLoaded, "Fail: SilverProgress as 'progressBar1' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(progressBar2.IsLoaded, "Fail: SilverProgress as 'progressBar2' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(progressBar3.IsLoaded, "Fail: SilverProgress as 'progressBar3' is not loaded on form load");
                // progressBar1 shows its input unchanged: 75 in, 75 out.
                FrameworkUnitTestAssertion.Assert(progressBar1.Value == 75, $"Incorrect mapping between number box and progress bar, Expected:'75', Getting:{progressBar1.Value}.");
                // Input 25 gives 0 here, so this expectation depends on how this bar is set up in
                // the flow, not on the input alone.
                FrameworkUnitTestAssertion.Assert(progressBar2.Value == 0, $"Incorrect mapping between number box and progress bar when number box was provided with value which was greater than progress bar min value, Expected:'0', Getting:{progressBar2.Value}.");
                // This bar gets the same input as progressBar1, 75, yet 100 is expected. The
                // message ties this to the bar's maximum, so changing that range in the flow
                // changes this expectation.
                FrameworkUnitTestAssertion.Assert(progressBar3.Value == 100, $"Incorrect mapping between number box and progress bar when number box was provided with value which was greater than progress bar max value, Expected:'100', Getting:{progressBar3.Value}.");
            });
        }

        /// <summary>
        /// Checks initial state, custom CSS, rule-driven state and flow-data-driven state of
        /// progress bars on a second flow.
        /// </summary>
        [Test]
        public void PropertiesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow differs from BasicTest's, so only component IDs from this form are
                // valid here.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "5de7be46-c0a2-11e7-9c09-902b34b3f4ae");

                //Get all the controls from Page
                SilverProgress initiallyDisabledProgressBar = runFlowPage.GetComponentByID<SilverProgress>("564d3e71-194f-4a70-a82f-c71b79573e1a");
                SilverProgress initiallyHiddenProgressBar = runFlowPage.GetComponentByID<SilverProgress>("8abd741b-712e-4dcc-aa2c-82e84fe19acc");
                SilverProgress cssAppliedProgressBar = runFlowPage.GetComponentByID<SilverProgress>("a1369626-a0f1-4e34-b24f-32f51985493d");
                // Only the CSS bar and the text box are asserted loaded up front; the other bars
                // are covered by their state checks below.
                FrameworkUnitTestAssertion.Assert(cssAppliedProgressBar.IsLoaded, "Fail: SilverProgress as 'cssAppliedProgressBar' is not loaded on form load");
                SilverTextBox textBox = runFlowPage.GetComponentByID<SilverTextBox>("8ea40f6b-5b92-415d-a644-f9c34c77c600");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: SilverTextBox as 'textBox' is not loaded on form load");
                SilverProgress progressBarGetsEnableDisableViaRule = runFlowPage.GetComponentByID<SilverProgress>("05fc182c-7131-4595-90c4-5ba241c2035a");
                // These two bars answer to the text box through rules, so their expected state
                // flips with the text typed later.
                SilverProgress progressBarGetsHideShowViaRule = runFlowPage.GetComponentByID<SilverProgress>("10e77d56-8014-45a4-9b6e-b898e8d6b266");

                // Checks passed to Execute go through this holder. exceptionHolder.Assert at the
                // end of the lambda is the step that asserts on it, so that call must stay last
                // and any new wrapped check must come before it.
                ExceptionHolder exceptionHolder = new ExceptionHolder();

                //Assertion for Initially Disabled, Initially Hidden properties.
                exceptionHolder.Execute(() =>
                {
                    FrameworkUnitTestAssertion.Assert(initiallyDisabledProgressBar.IsDisabledWithWait(), "Initially disabled progress bar is enabled.");
                });
                // Both initial-state checks run before the text box is filled, so no rule has
                // acted yet.
                exceptionHolder.Execute(() =>
                {
                    FrameworkUnitTestAssertion.Assert(initiallyHiddenProgressBar.IsHiddenWithWait(), "Initially hidden progress bar is visible.");
                });
               
                //Assertions for CSS properties .
                exceptionHolder.Execute(() => cssAppliedProgressBar.AssertCssStyle("background-color",
                                                                                   "rgba(255, 255, 0, 1)",
                                                                                   "Custom CSS - Background Color applied on progress bar does not match"));
                // Colours are given in rgba(...) form, so a new expected colour must be written in
                // that same form.
                exceptionHolder.Execute(() => cssAppliedProgressBar.AssertCssStyle("border-top-color",
                                                                                   "rgba(255, 0, 0, 1)",
                                                                                   "Custom CSS - Border Top Color applied on progerss bar does not match"));
                exceptionHolder.Execute(() => cssAppliedProgressBar.AssertCssStyle("border-right-color",
                                                                                   "rgba(255, 0, 0, 1)",
                                                                                   "Custom CSS - Border Right Color applied on progerss bar does not match"));
                exceptionHolder.Execute(() => cssAppliedProgressBar.AssertCssStyle("border-bottom-color",
                                                                                   "rgba(255, 0, 0, 1)",
                                                                                   "Custom CSS - Border Bottom Color applied on progerss bar does not match"));
                exceptionHolder.Execute(() => cssAppliedProgressBar.AssertCssStyle("border-left-color",
                                                                                   "rgba(255, 0, 0, 1)",
                                                                                   "Custom CSS - Border Left Color applied on progerss bar does not match"));
                // Border colour is checked on all four sides, but width only on the top side, as
                // 4px.
                exceptionHolder.Execute(() => cssAppliedProgressBar.AssertCssStyle("border-top-width",
                                                                                   "4px",
                                                                                   "Custom CSS - Border width applied on progerss bar does not match"));
                //Provide input in textbox control
                textBox.Text = "admin";

                //Assertion for the hidden/show and enable/disable controls based on the rule applied for that controls.
                exceptionHolder.Execute(() =>
                {
                    // "admin" is the input under which the rule makes this bar visible and
                    // progressBarGetsEnableDisableViaRule enabled.
                    FrameworkUnitTestAssertion.Assert(progressBarGetsHideShowViaRule.IsVisibleWithWait(), "Progress Bary was expected to get visible when correct input was provided on text box and rule evaluates true, but it is hidden.");
                });
                exceptionHolder.Execute(() =>
                {
                    FrameworkUnitTestAssertion.Assert(progressBarGetsEnableDisableViaRule.IsEnabledWithWait(), "Progress Bar was expected to get enable when correct input was provided on text box and rule evaluates true, but it is disabled");
                });

                // "wave" must reverse both rule bars to disabled and hidden. The checks are
                // order-bound: each pair runs right after the input that sets its expected state.
                textBox.Text = "wave";

                exceptionHolder.Execute(() =>
                {
                    FrameworkUnitTestAssertion.Assert(progressBarGetsEnableDisableViaRule.IsDisabledWithWait(), "Progress Bar was expected to be disabled when rule evaluates false but it is enabled.");
                });
                exceptionHolder.Execute(() =>
                {
                    FrameworkUnitTestAssertion.Assert(progressBarGetsHideShowViaRule.IsHiddenWithWait(), "Progress Bar was expected to be hidden when rule evaluates false but it is visible.");
                });

                //Assertion for the hidden/show and enable/disable controls based on the value passed in runtime.
                SilverProgress progressBarVisibleFromFlowData = runFlowPage.GetComponentByID<SilverProgress>("4858691c-a8e6-4101-9cd7-39511d993563");
                // Per their messages, these four bars take their state from flow inputs: true for
                // visible and enabled, false for hidden and disabled. No text box input is
                // involved.
                SilverProgress progressBarEnableFromFlowData = runFlowPage.GetComponentByID<SilverProgress>("e906627d-e386-4517-ab4a-c4505fe3672f");
                SilverProgress progressBarHiddenFromFlowData = runFlowPage.GetComponentByID<SilverProgress>("959e0f11-67da-4d63-ad53-1b98f7e6ec24");
                SilverProgress progressBarDisableFromFlowData = runFlowPage.GetComponentByID<SilverProgress>("577294a4-faaa-45ed-a5fe-05da2bf1247b");
                // Unlike the earlier state checks, these four asserts are called directly rather
                // than through exceptionHolder.Execute.
                FrameworkUnitTestAssertion.Assert(progressBarEnableFromFlowData.IsEnabledWithWait(), "Fail : Given true to its FlowInput then also progressBarEnableFromFlowData is disabled on form ");
                FrameworkUnitTestAssertion.Assert(progressBarHiddenFromFlowData.IsHiddenWithWait(), "Fail : Given false to its FlowInput then also progressBarHiddenFromFlowData is displayed on form ");
                FrameworkUnitTestAssertion.Assert(progressBarDisableFromFlowData.IsDisabledWithWait(), "Fail : Given false to its FlowInput then also progressBarDisableFromFlowData is enabled on form ");
                FrameworkUnitTestAssertion.Assert(progressBarVisibleFromFlowData.IsVisibleWithWait(), "Fail : Given true to its FlowInput then also progressBarVisibleFromFlowData is not visible on form ");

                //Execute exceptionHolder to Assert.
                exceptionHolder.Assert();
            });
        }
    }
}
