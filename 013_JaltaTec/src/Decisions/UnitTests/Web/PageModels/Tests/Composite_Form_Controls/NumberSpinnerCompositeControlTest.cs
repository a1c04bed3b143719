using System;
using System.Linq;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;

using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// Each test opens a flow by its ID and finds controls by their component IDs. A change to the
    /// flow or form designs must keep these IDs, or the lookups fail.
    /// </summary>
    [FrameworkUnitTestCategoryAttribute("Simple Form Controls")]
    [TestFixture]
    public class NumberSpinnerCompositeControlTest : BaseUnitTest
    {

        [Test()]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "06fb5925-361d-11eb-9cf9-902b34b3f4ae");
                // Each test waits for the portal spinner before looking up controls by ID, because
                // the form is not yet rendered while it is showing.
                runFlowPage.WaitForPortalSpinner();

                NumberSpinnerCompositeControl SilverNumberSpinnerWithNoDecimal = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("8425dc46-947e-4528-a65b-f9427a63ea0b");
                NumberSpinnerCompositeControl SilverNumberSpinnerWithDecimal = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("de65ea81-8e61-410b-8e83-1ed68c745396");
                ButtonCompositeControl SilverButtonNext = runFlowPage.GetComponentByID<ButtonCompositeControl>("5ec54410-67c7-48e4-ad82-9e62b7f428ca");

                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithNoDecimal.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithNoDecimal' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDecimal.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithDecimal' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(SilverButtonNext.IsLoaded, "Fail: SilverButton as 'Next' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithNoDecimal.ValueAsInt == 10, "Initial value on control as numberSpinnerWithNoDecimal Expected: '10' but Received: '" + SilverNumberSpinnerWithNoDecimal.Text + "'");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDecimal.ValueAsDecimal == 10.00M && SilverNumberSpinnerWithDecimal.DecimalCount == 2, "Initial value on control as numberSpinnerWithDecimal Expected '10.00' but Received: '" + SilverNumberSpinnerWithDecimal.Text + "'");
               
                // The new values are set before the Next button is clicked. What is checked after
                // submit is what comes back from the flow, not what the browser still shows.
                SilverNumberSpinnerWithNoDecimal.ValueAsInt = 15;
                SilverNumberSpinnerWithDecimal.ValueAsDecimal = 9.123M;
                SilverButtonNext.Click();
                runFlowPage.WaitForFormSubmit();
                NumberSpinnerCompositeControl SilverNumberSpinnerWithNoDecimalAfterSubmit = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("e4098479-344e-4c38-a360-0ae52152b669");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithNoDecimalAfterSubmit.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithNoDecimalAfterSubmit' is not loaded on the form");
                NumberSpinnerCompositeControl SilverNumberSpinnerWithDecimalAfterSubmit = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("de65ea81-8e61-410b-8e83-1ed68c745396");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDecimalAfterSubmit.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithDecimalAfterSubmit' is not loaded on the form");

                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithNoDecimalAfterSubmit.ValueAsInt == 15, "Value on NumberSpinner as 'numberSpinnerWithNoDecimalAfterSubmit' does not match. Expected: '15' but Received: '" + SilverNumberSpinnerWithNoDecimalAfterSubmit.Text + "'");
                // The decimal spinner was given 9.123 before submit, and 9.12 is expected back
                // because it shows two decimal places (DecimalCount of 2 was checked on load), so
                // the third decimal is dropped.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDecimalAfterSubmit.ValueAsDecimal == 9.12M, "Value on NumberSpinner as 'numberSpinnerWithDecimalAfterSubmit' does not match. Expected: '9.12' but Received: '" + SilverNumberSpinnerWithDecimalAfterSubmit.Text + "'");
            });
        }

        [Test()]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "133a04d5-38c2-11eb-9cfc-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                NumberSpinnerCompositeControl SilverButtonNumberSpinnerWithValueChangeEvent = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("11cfeccd-fb5c-4a9b-ab7e-bf52ec88055e");
                FrameworkUnitTestAssertion.Assert(SilverButtonNumberSpinnerWithValueChangeEvent.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithValueChangeEvent' is not loaded on the form");
               
                // Setting the value alone fires the value change event. The outcome rule then
                // submits the form, so a form submit is awaited with no button click.
                SilverButtonNumberSpinnerWithValueChangeEvent.ValueAsInt = 5; //Outcome rule triggers on value change event and routes to outcome path.
                runFlowPage.WaitForFormSubmit();
                ButtonCompositeControl SilverButtonBackButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(SilverButtonBackButton.IsLoaded, "Fail: SilverButton as 'backButton' is not loaded on the form. Outcome rule does not get trigger on Value Change event of number spinner");

                SilverButtonBackButton.Click();
                runFlowPage.WaitForFormSubmit();

                NumberSpinnerCompositeControl SilverButtonNumberSpinnerWithExitEvent = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("66182a26-768e-45b4-967a-63d7f8693669");
                FrameworkUnitTestAssertion.Assert(SilverButtonNumberSpinnerWithExitEvent.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithExitEvent' is not loaded on the form");

                // This control listens for the exit event instead. Setting the value alone must
                // not route, so the form moves on only after Tabout.
                SilverButtonNumberSpinnerWithExitEvent.ValueAsInt = 5;
                SilverButtonNumberSpinnerWithExitEvent.Tabout();   //Outcome rule triggers on exit event and routes to outcome path.
                runFlowPage.WaitForFormSubmit();

                // The back button is fetched again because the form was submitted and rebuilt. The
                // earlier reference belongs to the page that was replaced.
                SilverButtonBackButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(SilverButtonBackButton.IsLoaded, "Fail: SilverButton as 'backButton' is not loaded on the form. Outcome rule does not get trigger on Exit event of number spinner");
            });
        }

        [Test()]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "5293d123-38c6-11eb-9cfc-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                NumberSpinnerCompositeControl SilverNumberSpinnerWithValidationTrigger = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("1e765f96-456c-4a9c-bb3a-2e4fb46b97ab");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithValidationTrigger.IsLoaded, "Fail: SilverNumberSpinner which triggers validation rule via key is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithDataFlowTrigger = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("018c3e18-1526-4e9c-a861-d9977d5959c0");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDataFlowTrigger.IsLoaded, "Fail: SilverNumberSpinner which triggers data flow via key is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithActionControlTrigger = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("f0d182bc-7266-406e-a7d3-bf351111f475");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithActionControlTrigger.IsLoaded, "Fail: SilverNumberSpinner which triggers action control via key is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithFocusTrigger = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("7906d0f2-5b63-4a7e-9d90-d0cf9b818b59");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithFocusTrigger.IsLoaded, "Fail: SilverNumberSpinner which sets focus on control via key is not loaded on the form");

                TextBoxCompositeControl SilverTextBoxWithFocus = runFlowPage.GetComponentByID<TextBoxCompositeControl>("c7a9ebfb-b663-42a6-801c-eef92cd86e89");
                FrameworkUnitTestAssertion.Assert(SilverTextBoxWithFocus.IsLoaded, "Fail: TextBox is not loaded on the form");

                ButtonCompositeControl SilverButtonDone = runFlowPage.GetComponentByID<ButtonCompositeControl>("73e28d9a-ab1c-4bcd-9fca-f8c8f94c9e75");
                FrameworkUnitTestAssertion.Assert(SilverButtonDone.IsLoaded, "Fail: SilverButton as 'Done' is not loaded on the form");

                // Focus must be on the spinner before the key is sent, because key triggers run
                // only on the control that has focus.
                SilverNumberSpinnerWithFocusTrigger.SetFocus(); // Focus on control
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithFocusTrigger.IsActiveWithWait(),
                                        "Fail: NumberSpinnerCompositeControl does not get focus.");

                // Sending "F" runs a GoToControl action, so focus moves to the text box. The key
                // is not expected to enter text in the spinner.
                SilverNumberSpinnerWithFocusTrigger.AppendText("F"); //Press key 'F' which runs GoToControl action

                FrameworkUnitTestAssertion.Assert(SilverTextBoxWithFocus.IsActiveWithWait(),
                                        "Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");
                // The text box is still empty at this point, so the ShowValidation action gives
                // the "must be specified" message. This step must come before the text box is
                // filled.
                SilverNumberSpinnerWithActionControlTrigger.AppendText("A"); //Press key 'A' which runs Action Control as ActionButton with trigger action as ShowValidation

                FrameworkUnitTestAssertion.Assert(SilverTextBoxWithFocus.HasValidationWithMessage("'TextBox' must be specified", TimeSpan.FromSeconds(10)),
                                        "Fail: Key Trigger as Trigger Action does not get trigger when focusing on control and pressing 'A' key");

                // The text box is filled first, so that the required-field message goes away and
                // the validation rule's own message can be seen.
                SilverTextBoxWithFocus.Text = "Hello";
                SilverNumberSpinnerWithValidationTrigger.AppendText("V"); //Press key 'V' which runs the validation rule
                FrameworkUnitTestAssertion.Assert(SilverTextBoxWithFocus.HasValidationWithMessage("Value Should Be Admin", TimeSpan.FromSeconds(10)),
                                        "Fail: Key Trigger as Run Validation does not get trigger when focusing on control and pressing 'V' key");

                SilverNumberSpinnerWithDataFlowTrigger.AppendText("D"); //Press key 'D' which runs Action Control as ActionButton with trigger action as RunDataFlow
                // The "D" key runs a data flow that writes "admin" into the text box.
                // AssertUntilTextMatch polls for up to 10 seconds because this happens
                // asynchronously.
                SilverTextBoxWithFocus.AssertUntilTextMatch("admin", 10, "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'D' key");
            });
        }

        [Test()]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage firstFormRunFlowPage = new RunFlowPage(driver, "5dd6a706-3958-11eb-9cfc-902b34b3f4ae");
                firstFormRunFlowPage.WaitForPortalSpinner();

                NumberSpinnerCompositeControl SilverNumberSpinnerWithValueChangeEvent = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("84364312-0b8a-4284-8c6c-8c3c523c2818");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithValueChangeEvent.IsLoaded, "Fail: SilverNumberSpinner which triggers rule at different events is not loaded on the form");

                NumberSpinnerCompositeControl DisableViaRule = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("4c79d7ac-43c1-4308-bb16-341ce30231e0");
                NumberSpinnerCompositeControl DisableViaExit = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("95b7ef3d-5259-4895-beba-917ec7267436");
                NumberSpinnerCompositeControl DisableViaBehaviour = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("a14cb880-f065-47db-bf96-51c0652384ce");
                NumberSpinnerCompositeControl DisableViaBehaviourRule = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("8b72211d-8288-4a72-9a9d-a02cf482d703");

                NumberSpinnerCompositeControl EnableViaBehaviour = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("0280bb59-ba9a-4396-a58a-659e090fbc54");
                NumberSpinnerCompositeControl EnableViaBehaviourRule = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("ca4552d0-c1a1-4bb8-99fb-ca07623570af");


                ButtonCompositeControl OpenFormTwoButton = firstFormRunFlowPage.GetComponentByID<ButtonCompositeControl>("d1034684-e1c7-4be6-a7f1-c1359854e024");
                FrameworkUnitTestAssertion.Assert(OpenFormTwoButton.IsLoaded, "Fail: SilverButton is not loaded on the first form");

                // At load, controls that are disabled by a rule or a behavior must already be
                // disabled, before any value is entered. Controls enabled by a behavior must be
                // enabled.
                DisableViaRule.EnsureControlIsDisabled("Rule does not trigger at startup.");
                DisableViaExit.EnsureControlIsDisabled("Rule does not trigger at startup.");
                DisableViaBehaviour.EnsureControlIsDisabled("Control not disabled at form load when making control as disable via behavior.");
                DisableViaBehaviourRule.EnsureControlIsDisabled("Control not disabled at form load when making control as disable via behavior.");
                EnableViaBehaviour.EnsureControlIsEnabled("Control not disabled at form load when making control as enable via behavior.");
                EnableViaBehaviourRule.EnsureControlIsEnabled("Control not disabled at form load when making control as enable via behavior.");

                SilverNumberSpinnerWithValueChangeEvent.ValueAsInt = 5;
                // A value of 5 makes the enable rule evaluate true. Only controls tied to the
                // value change event are checked here, because the exit-event controls must not
                // react until Tabout.
                DisableViaRule.EnsureControlIsEnabled("Rule does not get trigger on value change event making control as enable when rule evaluates true where control was disable via rule at startup but");
                DisableViaBehaviour.EnsureControlIsEnabled("Rule does not get trigger on value change event making control as enable when rule evaluates true where control was disable via behavior at startup but");
                EnableViaBehaviour.EnsureControlIsEnabled("Control which is initially enable via behavior is expected to be enable when rule evaluates true but");

                // The exit event fires only now, so the controls that listen for the exit event
                // are checked after this step, at the same value of 5.
                SilverNumberSpinnerWithValueChangeEvent.Tabout();
                DisableViaExit.EnsureControlIsEnabled("Rule does not get trigger on exit event making control as enable when rule evaluates true where control was disable via rule at startup but");
                DisableViaBehaviourRule.EnsureControlIsEnabled("Rule does not get trigger on exit event making control as enable when rule evaluates true where control was disable via behavior at startup but");
                EnableViaBehaviourRule.EnsureControlIsEnabled("Control which is initially enable via behavior is expected to be enable when rule evaluates true but");

                // A value of 8 makes the rule evaluate false. Controls driven by the value change
                // event turn disabled again, including the one that started enabled through its
                // behavior.
                SilverNumberSpinnerWithValueChangeEvent.ValueAsInt = 8;
                DisableViaRule.EnsureControlIsDisabled("Rule does not get trigger on value change event making control as disable when rule evaluates false where control was disable via rule at startup but");
                DisableViaBehaviour.EnsureControlIsDisabled("Rule does not get trigger on value change event making control as disable when rule evaluates true where control was disable via behavior at startup but");
                EnableViaBehaviour.EnsureControlIsDisabled("Rule does not get trigger on value change event, control which was initially enable via behavior is expected to get disable when rule evaluates false but");

                // A second Tabout fires the exit event with the value still at 8, so the
                // exit-event controls are expected to go back to disabled.
                SilverNumberSpinnerWithValueChangeEvent.Tabout();
                DisableViaExit.EnsureControlIsDisabled("Rule does not get trigger on exit event making control as disable when rule evaluates false where control was disable via rule at startup but");
                DisableViaBehaviourRule.EnsureControlIsDisabled("Rule does not get trigger on exit event making control as disable when rule evaluates true where control was disable via behavior at startup but");
                EnableViaBehaviourRule.EnsureControlIsDisabled("Rule does not get trigger on exit event, control which was initially enable via behavior is expected to get disable when rule evaluates false but");

                // The second form checks visibility instead of enablement. The same order is kept:
                // state at load, then 5 on value change, then exit, then 8 on value change, then
                // exit again.
                OpenFormTwoButton.Click();
                firstFormRunFlowPage.WaitForFormSubmit();

                NumberSpinnerCompositeControl SilverNumberSpinnerWithValueChangeEventForHide = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("f7d81ca0-1004-42bd-ab4d-0135e016b31d");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithValueChangeEventForHide.IsLoaded, "Fail: SilverNumberSpinner which triggers rule at different events is not loaded on the form");

                NumberSpinnerCompositeControl HideViaRule = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("9f72a3c0-2b05-46e9-adc1-90c5713a7d9a");
                NumberSpinnerCompositeControl HideViaExit = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("95b7ef3d-5259-4895-beba-917ec7267436");
                NumberSpinnerCompositeControl HideViaBehaviour = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("a14cb880-f065-47db-bf96-51c0652384ce");
                NumberSpinnerCompositeControl HideViaBehaviourRule = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("8b72211d-8288-4a72-9a9d-a02cf482d703");

                NumberSpinnerCompositeControl VisibleViaBehaviour = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("0280bb59-ba9a-4396-a58a-659e090fbc54");
                NumberSpinnerCompositeControl VisibleViaBehaviourRule = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("ca4552d0-c1a1-4bb8-99fb-ca07623570af");


                // Hidden-at-load checks run before any input, so that a later visible state can
                // only come from the rule firing.
                HideViaRule.EnsureControlIsHidden("Rule does not trigger at startup.");
                HideViaExit.EnsureControlIsHidden("Rule does not trigger at startup.");
                HideViaBehaviour.EnsureControlIsHidden("Control not hidden at form load when making control as hidden via behavior.");
                HideViaBehaviourRule.EnsureControlIsHidden("Control not hidden at form load when making control as hidden via behavior.");
                VisibleViaBehaviour.EnsureControlIsVisible("Control not hidden at form load when making control as visible via behavior.");
                VisibleViaBehaviourRule.EnsureControlIsVisible("Control not hidden at form load when making control as visible via behavior.");

                // A value of 5 makes the visibility rule true, so the controls hidden by a
                // value-change rule are expected to appear. The exit-event controls stay as they
                // were until Tabout.
                SilverNumberSpinnerWithValueChangeEventForHide.ValueAsInt = 5;
                HideViaRule.EnsureControlIsVisible("Rule does not get trigger on value change event making control as visible when rule evaluates true where control was hidden via rule at startup but");
                HideViaBehaviour.EnsureControlIsVisible("Rule does not get trigger on value change event making control as visible when rule evaluates true where control was hidden via behavior at startup but");
                VisibleViaBehaviour.EnsureControlIsVisible("Control which is initially visible via behavior is expected to be visible when rule evaluates true but");

                SilverNumberSpinnerWithValueChangeEventForHide.Tabout();
                HideViaExit.EnsureControlIsVisible("Rule does not get trigger on exit event making control as visible when rule evaluates true where control was hidden via rule at startup but");
                HideViaBehaviourRule.EnsureControlIsVisible("Rule does not get trigger on exit event making control as visible when rule evaluates true where control was hidden via behavior at startup but");
                VisibleViaBehaviourRule.EnsureControlIsVisible("Control which is initially visible via behavior is expected to be visible when rule evaluates true but");

                // A value of 8 makes the rule false, so value-change controls are hidden again,
                // including the one made visible by a behavior at load.
                SilverNumberSpinnerWithValueChangeEventForHide.ValueAsInt = 8;
                HideViaRule.EnsureControlIsHidden("Rule does not get trigger on value change event making control as hidden when rule evaluates false where control was hidden via rule at startup but");
                HideViaBehaviour.EnsureControlIsHidden("Rule does not get trigger on value change event making control as hidden when rule evaluates true where control was hidden via behavior at startup but");
                VisibleViaBehaviour.EnsureControlIsHidden("Rule does not get trigger on value change event, control which was initially visible via behavior is expected to get hidden when rule evaluates false but");

                // The exit event at 8 hides the exit-driven controls again. This is what sets them
                // apart from the value-change controls checked just before.
                SilverNumberSpinnerWithValueChangeEventForHide.Tabout();
                HideViaExit.EnsureControlIsHidden("Rule does not get trigger on exit event making control as hidden when rule evaluates false where control was hidden via rule at startup but");
                HideViaBehaviourRule.EnsureControlIsHidden("Rule does not get trigger on exit event making control as hidden when rule evaluates true where control was hidden via behavior at startup but");
                VisibleViaBehaviourRule.EnsureControlIsHidden("Rule does not get trigger on exit event, control which was initially visible via behavior is expected to get hidden when rule evaluates false but");
            });
        }

        [Test()]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "795e18a1-38bb-11eb-9cfc-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                NumberSpinnerCompositeControl SilverNumberSpinnerWhichGetsValueAtStartup = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("85fa4604-3805-496c-ba17-53fe8db29a81");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsValueAtStartup.IsLoaded, "Fail: SilverNumberSpinner which gets value via data flow at startup is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWhichGetsValueFromNumberBoxAutoRun = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("cf8f0df5-1fb9-459c-8055-6a6d2251fca4");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsValueFromNumberBoxAutoRun.IsLoaded, "Fail: SilverNumberSpinner which gets value via auto run data flow is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWhichTriggerDataFlowAtDifferentEvents = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("3fb1c5a3-a7d8-4652-85f6-56f349eaf245");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichTriggerDataFlowAtDifferentEvents.IsLoaded, "Fail: SilverNumberSpinner which triggers data flow at different events is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWhichGetsValueViaDataFlowTriggerViaValueChangeEvent = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("e74384ac-9d9e-48ba-94ee-4bbfc4261c4d");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsValueViaDataFlowTriggerViaValueChangeEvent.IsLoaded, "Fail: SilverNumberSpinner which gets value via data flow trigger via value change event is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWhichGetsValueViaDataFlowTriggerOnExitEvent = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("0b595c54-63c8-4050-81cd-79c283ae5346");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsValueViaDataFlowTriggerOnExitEvent.IsLoaded, "Fail: SilverNumberSpinner which gets value via data flow trigger on exit event is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithInputData1 = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("3d075266-5886-4888-a22f-06f3f0f5e0b1");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithInputData1.IsLoaded, "Fail: SilverNumberSpinner1 with same data name with SilverNumberSpinner2 is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithInputDataFromNumberSpinner1 = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("ee1e3a0d-4f8f-4463-8836-ff56ec9da17e");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithInputDataFromNumberSpinner1.IsLoaded, "Fail: SilverNumberSpinner2 with same data name with SilverNumberSpinner1 is not loaded on the form");

                NumberBoxCompositeControl SilverNumberBoxNumberSpinnerWithAutoRun = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("3acbe548-1b68-4f6d-9d5b-0e82ea6cd1ed");
                FrameworkUnitTestAssertion.Assert(SilverNumberBoxNumberSpinnerWithAutoRun.IsLoaded, "Fail: NumberBox which sends value to NumberSpinner via auto run data flow is not loaded on form");

                // This value is given by a data flow at startup, so it is read straight away with
                // no wait, after WaitForPortalSpinner.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsValueAtStartup.ValueAsInt == 5,
                                        $"Data flow does not get trigger on startup. Value on NumberSpinner does not match. Expected: '5' but Received: '{SilverNumberSpinnerWhichGetsValueAtStartup.ValueAsInt}'");

                // The number box feeds this spinner through an auto-run data flow. The 5 is
                // expected at load, before any user input.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsValueFromNumberBoxAutoRun.IsIntValueMatched(5),
                                                    $"Fail: Data flow does not get trigger via auto run. Value does not match. Expected value: '5' but Actual Value: '{SilverNumberSpinnerWhichGetsValueFromNumberBoxAutoRun.ValueAsInt}'.");
                
                SilverNumberBoxNumberSpinnerWithAutoRun.ValueAsInt = 11;
                // Changing the number box to 11 should rerun the auto-run flow with no exit or
                // button press, so the check waits for the spinner to show 11.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsValueFromNumberBoxAutoRun.IsIntValueMatched(11),
                                                    $"Fail: AutoRun data flow does not sends the updated value of the NumberBox to the NumberSpinner. Expected value: '11' but Actual Value: '{SilverNumberSpinnerWhichGetsValueFromNumberBoxAutoRun.ValueAsInt}'.");

                // The default of 0 must be present before the source changes, so that the later 8
                // proves the data flow ran rather than a preset value.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsValueViaDataFlowTriggerViaValueChangeEvent.ValueAsInt == 0,
                                                    $"Default value is not present on form load. Value on NumberSpinner does not match. Expected: '0' but Received: '{SilverNumberSpinnerWhichGetsValueViaDataFlowTriggerViaValueChangeEvent.ValueAsInt}'");

                SilverNumberSpinnerWhichTriggerDataFlowAtDifferentEvents.ValueAsInt = 8;
                // Setting 8 fires the value change event, and a data flow copies the value into
                // the target spinner. IsIntValueMatched waits for it, because the copy is not
                // immediate.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsValueViaDataFlowTriggerViaValueChangeEvent.IsIntValueMatched(8), 
                                                    $"Fail: Data flow does not get trigger on value change event. Value does not match. Expected value: '8' but Actual Value: '{SilverNumberSpinnerWhichGetsValueViaDataFlowTriggerViaValueChangeEvent.ValueAsInt}'.");


                // The exit-event target is checked at its default of 0 after the value change to
                // 8. This shows the value change event alone did not trigger the exit-event data
                // flow.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsValueViaDataFlowTriggerOnExitEvent.ValueAsInt == 0,
                                                    $"Default value is not present on form load. Value on NumberSpinner does not match. Expected: '0' but Received: '{SilverNumberSpinnerWhichGetsValueViaDataFlowTriggerOnExitEvent.ValueAsInt}'");

                // Only now does leaving the source spinner fire the exit event, so the exit-event
                // target is expected to take the 8 set earlier.
                SilverNumberSpinnerWhichTriggerDataFlowAtDifferentEvents.Tabout();
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsValueViaDataFlowTriggerOnExitEvent.IsIntValueMatched(8),
                                                    $"Fail: Data flow does not get trigger on on exit event. Value does not match. Expected value: '8' but Actual Value: '{SilverNumberSpinnerWhichGetsValueViaDataFlowTriggerOnExitEvent.ValueAsInt}'.");

                // Both sides of the && read the first spinner. The constant 5 is checked against
                // it first, then the two spinners are compared to each other.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithInputData1.ValueAsInt == 5 && SilverNumberSpinnerWithInputData1.ValueAsInt == SilverNumberSpinnerWithInputDataFromNumberSpinner1.ValueAsInt,
                                                    $"Fail: Value on both NumberSpinner 1 and 2 does not match, when both control has same data name. Expected constant value: '5', value On First NumberSpinner:'{SilverNumberSpinnerWithInputData1.ValueAsInt}' and Value On Second NumberSpinner:{SilverNumberSpinnerWithInputDataFromNumberSpinner1.ValueAsInt}.");

                SilverNumberSpinnerWithInputData1.AppendText(Keys.Up); // change value via up key button

                // Both spinners share one data name and both start at 5. The Up key on the first
                // one adds one step, giving 6, and the second spinner is expected to follow
                // through the shared data.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithInputData1.IsIntValueMatched(6),
                                                    $"Fail: NumberSpinner 1 value not changed when clicked on up arrow. Expected value: '6' but Actual value: '{SilverNumberSpinnerWithInputData1.ValueAsInt}'.");

                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithInputDataFromNumberSpinner1.IsIntValueMatched(6),
                                                    $"Fail: NumberSpinner 2 does not get updated when changing value on the NumberSpinner 1 when both have same input data name. Expected value: '6' but Actual value: '{SilverNumberSpinnerWithInputDataFromNumberSpinner1.ValueAsInt}'.");
             });
        }

        [Test()]
        public void OtherPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "60d1cc25-38c8-11eb-9cfc-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                NumberSpinnerCompositeControl SilverNumberSpinnerWithDataHelp = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl> ("99278479-ade8-4a83-b03f-40bad16f906d");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDataHelp.IsLoaded, "Fail: SilverNumberSpinner is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithTabIndex1 = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("635de183-7e06-43d5-a4ba-4c02411c99d6");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithTabIndex1.IsLoaded, "Fail: SilverNumberSpinner is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithDataReadOnly = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("90664ece-59a5-4a50-97f6-dd953ab2018c");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDataReadOnly.IsLoaded, "Fail: Non editable SilverNumberSpinner is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithDecimalValueAsTwo = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("59d7c558-f2b8-4d1d-992c-df1ed9c0c02c");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDecimalValueAsTwo.IsLoaded, "Fail: SilverNumberSpinner with two decimal value is not loaded on the form");

                ButtonCompositeControl SilverButtonWithOneId = runFlowPage.GetComponentByID<ButtonCompositeControl>("27add893-94b4-48f1-8de7-1fc5c215d1be");
                FrameworkUnitTestAssertion.Assert(SilverButtonWithOneId.IsLoaded,"Fail: Button control is not loaded on form.");

                NumberSpinnerCompositeControl SilverNumberSpinnerWhichGetsLabelFromDataName = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("dea2ebbd-c3e2-45aa-8da1-18e53a74af91");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsLabelFromDataName.IsLoaded, "Fail: NumberSpinnerCompositeControl which gets label text from the data name is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWhichGetsLabelFromDataFlow = runFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("4682b3e1-808b-434a-b2c5-c8eda33380ff");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWhichGetsLabelFromDataFlow.IsLoaded, "Fail: NumberSpinnerCompositeControl which gets label text from the data flow is not loaded on the form");

                SilverNumberSpinnerWithTabIndex1.SetFocus();

                // Focus is set explicitly before checking it, so this check covers only the
                // control taking focus, not which control holds focus when the form loads.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithTabIndex1.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                    "Fail: NumberSpinnerCompositeControl with label text as 'NumberSpinnerWithSpinnerData-Min5-Max100-Initial10-Increment5-Decimal0' and tab index as 1 does not have focus on form load.");
                SilverNumberSpinnerWithTabIndex1.Tabout();

                // Tab order is 1, then 3, then 4. The control with index 2 is disabled, so a
                // single Tabout from index 1 is expected to land on index 3. If that control were
                // enabled, this check would fail.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDecimalValueAsTwo.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                    "Fail: NumberSpinnerCompositeControl with label text as 'NumberSpinnerWithSpinnerData-DecimalAsTwo' and tab index 3 does not have focus when tabbing out from control whose index is 1 when in between we have disabled number spinner with index as 2");
                SilverNumberSpinnerWithDecimalValueAsTwo.Tabout();

                // A Tabout from index 3 moves focus on to the button at index 4, which confirms
                // that tab order continues past the spinners into other control types.
                FrameworkUnitTestAssertion.Assert(SilverButtonWithOneId.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                    "Fail: ButtonCompositeControl with label text as 'Button' and tab index as 4 does not get focus when tabbing out from the number spinner.");

                SilverNumberSpinnerWhichGetsLabelFromDataName.AssertLabelText("Hello World", "when provided via data name from flow designer level");
                SilverNumberSpinnerWithDecimalValueAsTwo.AssertLabelText("NumberSpinnerWithSpinnerData-DecimalAsTwo", "when provided as Static from form designer level");
                SilverNumberSpinnerWhichGetsLabelFromDataFlow.AssertLabelText("Hello", "when provided via data flow");

                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDataHelp.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '"+ WebTestConstants.HelpMessage + "' and actual is '"+ SilverNumberSpinnerWithDataHelp.HelpMessage + "'");
                SilverNumberSpinnerWithDataReadOnly.AssertAsNonEditable("The number spinner labeled as 'Non Editable Number Spinner' not in read only mode even 'Is Editable' property set to false.");

                // Validating that number spinner accepts the number of decimal places that is set in the control
                SilverNumberSpinnerWithDecimalValueAsTwo.ValueAsDecimal = 4.123M;
                SilverNumberSpinnerWithDecimalValueAsTwo.Tabout();
                // 4.123 given to a two-decimal spinner is expected to read back as 4.12 after
                // tabbing out. IsDecimalValueMatched is used rather than a direct comparison, so
                // the value has time to settle after the exit event.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDecimalValueAsTwo.IsDecimalValueMatched(4.12M),
                                                    $"Fail: Value does not match when providing 3 decimal value on the control which accepts only 2 decimal. Expected value: '4.12' but Actual Value: '{SilverNumberSpinnerWithDecimalValueAsTwo.ValueAsDecimal}'.");

                // Validate for min, max and initial and increment value of the control
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDataHelp.ValueAsInt == 5,
                                                    $"Min value does not match when min value was 5, initial value was 5 and max value as 100 set on the control. Expected min value: '5' but Actual Value: '{SilverNumberSpinnerWithDataHelp.ValueAsInt}'");
                SilverNumberSpinnerWithDataHelp.ValueAsInt = 2;
                SilverNumberSpinnerWithDataHelp.Tabout();

                // A value of 2 is below the minimum of 5. The spinner is expected to pull it back
                // up to 5 once focus leaves, which is why Tabout runs before this check.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDataHelp.IsIntValueMatched(5),
                                                    $"Fail: User is able to set value less than min value. Expected value: '5' but Actual Value: '{SilverNumberSpinnerWithDataHelp.ValueAsInt}'.");
               
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithTabIndex1.ValueAsInt == 10,
                                                    $"Initial value does not match when min value was 5, initial value was 10 and max value as 100 set on the control. Expected initial value: '10' but Actual Value: '{SilverNumberSpinnerWithTabIndex1.ValueAsInt}'");
                SilverNumberSpinnerWithDataHelp.ValueAsInt = 150;
                SilverNumberSpinnerWithDataHelp.Tabout();

                // A value of 150 is above the maximum of 100, so it is expected to be held at 100
                // after the exit event. This relies on the same control whose minimum was checked
                // above.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithDataHelp.IsIntValueMatched(100),
                                                    $"Fail: User is able to set value greater than max value. Expected value: '100' but Actual Value: '{SilverNumberSpinnerWithDataHelp.ValueAsInt}'.");
               
                SilverNumberSpinnerWithTabIndex1.AppendText(Keys.Up);

                // The spinner starts at 10 with an increment of 5, so one Up key press gives 10 +
                // 5 = 15.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithTabIndex1.IsIntValueMatched(15),
                                                    $"Fail: Unable to change value via key up button. Expected value: '15' but Actual Value: '{SilverNumberSpinnerWithTabIndex1.ValueAsInt}'.");

                SilverNumberSpinnerWithTabIndex1.AppendText(Keys.Down);

                // One Down key press after the Up step takes the value back by the same increment:
                // 15 - 5 = 10.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithTabIndex1.IsIntValueMatched(10),
                                                    $"Fail: Unable to change value via key up button. Expected value: '10' but Actual Value: '{SilverNumberSpinnerWithTabIndex1.ValueAsInt}'.");
            });
        }

        [Test()]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage firstFormRunFlowPage = new RunFlowPage(driver, "f9697805-3967-11eb-9cfc-902b34b3f4ae");
                firstFormRunFlowPage.WaitForPortalSpinner();

                NumberSpinnerCompositeControl SilverNumberSpinnerWithAtStartupValidationRule = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("baa03144-ca1c-45e9-9f89-68f75156d799");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithAtStartupValidationRule.IsLoaded, "Fail: SilverNumberSpinner which triggers rule at startup is not loaded on the form");
                
                NumberSpinnerCompositeControl SilverNumberSpinnerWithValueChangeEventValidationRule = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("d3863df2-663e-4824-ba16-19ff6da09fa9");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithValueChangeEventValidationRule.IsLoaded, "Fail: SilverNumberSpinner which triggers rule at value change event is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithExitEventValidationRule = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("0bac0c7b-869c-4efe-9ba7-c02740adb923");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithExitEventValidationRule.IsLoaded, "Fail: SilverNumberSpinner which triggers rule at exit event is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithValidationRuleOnAllOutcomePath = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("c9142f7a-c007-45e9-b8de-60be6b56091f");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithValidationRuleOnAllOutcomePath.IsLoaded, "Fail: SilverNumberSpinner which triggers rule on all outcome path is not loaded on the form");

                ButtonCompositeControl SilverButtonOpenSecondFormId = firstFormRunFlowPage.GetComponentByID<ButtonCompositeControl>("a09e1b0b-7e6a-47d7-a63a-428ff982c2c5");
                FrameworkUnitTestAssertion.Assert(SilverButtonOpenSecondFormId.IsLoaded, "Fail: SilverButton is not loaded on the first form");

                // The value-change, exit and outcome-path spinners must show no validation at
                // load. Only the startup rule fires before any user action.
                SilverNumberSpinnerWithValueChangeEventValidationRule.EnsureNoValidation();
                SilverNumberSpinnerWithExitEventValidationRule.EnsureNoValidation();
                SilverNumberSpinnerWithValidationRuleOnAllOutcomePath.EnsureNoValidation();

                // Validating rule triggers at startup
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithAtStartupValidationRule.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                                                    "Fail: Validation rule does not get trigger on startup. Fatal validation is not shown on the control when rule evaluates false.");

                // Clicking the outcome button runs validation on all outcome paths. The failing
                // validation is expected to block submit, so the form stays and the message
                // appears.
                SilverButtonOpenSecondFormId.Click();
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithValidationRuleOnAllOutcomePath.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                                                    "Fail: Validation rule does not trigger via outcome path. Fatal validation is not shown on the control  when rule evaluates false.");

                // Validating rule triggers on value change and exit event
                SilverNumberSpinnerWithValidationRuleOnAllOutcomePath.ValueAsInt = 5;
                SilverNumberSpinnerWithValueChangeEventValidationRule.EnsureNoValidation(); //Previous validation goes before triggering new ValueChange event

                // A value of 8 fails the rule, but this spinner reacts only on exit, so no
                // validation shows until Tabout.
                SilverNumberSpinnerWithExitEventValidationRule.ValueAsInt = 8; //Not trigger any event
                SilverNumberSpinnerWithExitEventValidationRule.Tabout();
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithExitEventValidationRule.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                                                    "Fail: Validation rule does not trigger via exit event. Validation is not shown on the control when rule evaluates false.");

                // Setting 5 and leaving the control makes the rule true, so the validation must
                // clear. The next step sets 8 again to prove the exit event fires more than once.
                SilverNumberSpinnerWithExitEventValidationRule.ValueAsInt = 5;
                SilverNumberSpinnerWithExitEventValidationRule.Tabout();
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithExitEventValidationRule.WaitUntilAllValidationsGone(), 
                                                    "Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");

                SilverNumberSpinnerWithExitEventValidationRule.ValueAsInt = 8;
                SilverNumberSpinnerWithExitEventValidationRule.Tabout();
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithExitEventValidationRule.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                                                    "Fail: Validation rule does not trigger via exit event for the second time. Validation is not shown on the control when rule evaluates false.");

                // The value change spinner shows validation as soon as 8 is set, with no Tabout.
                SilverNumberSpinnerWithValueChangeEventValidationRule.ValueAsInt = 8;
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithValueChangeEventValidationRule.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                                                    "Fail: Validation rule does not trigger via value change event. Validation is not shown on the control when rule evaluates false.");

                SilverNumberSpinnerWithValueChangeEventValidationRule.ValueAsInt = 5;
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithValueChangeEventValidationRule.WaitUntilAllValidationsGone(), 
                                                    "Fail: Validation rule does not trigger via value change event. Validation should get hide when rule evaluates true.");

                // The exit-event validation set earlier must still be there after the value-change
                // spinner's validation clears, which shows that clearing one does not clear the
                // other.
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithExitEventValidationRule.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                                                    "Fail: Validation trigger via exit event gets hide after sometime. Validation is not shown on the control when rule evaluates false.");
                SilverNumberSpinnerWithExitEventValidationRule.ValueAsInt = 5;
                SilverNumberSpinnerWithExitEventValidationRule.Tabout();
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithExitEventValidationRule.WaitUntilAllValidationsGone(), 
                                                    "Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");
                
                // All spinners now hold 5, so every rule passes and the outcome click submits to
                // the second form.
                SilverButtonOpenSecondFormId.Click();
                firstFormRunFlowPage.WaitForFormSubmit();

                NumberSpinnerCompositeControl SilverNumberSpinnerWithAtStartupValidationRuleToCreateWarning = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("ec6c26b5-35a9-4896-98d1-646760f6e5e3");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithAtStartupValidationRuleToCreateWarning.IsLoaded, "Fail: SilverNumberSpinner which triggers rule at startup is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithValueChangeEventValidationRuleToCreateWarning = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("b7979f2f-ba99-4596-9d1c-c86af7185e1e");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithValueChangeEventValidationRuleToCreateWarning.IsLoaded, "Fail: SilverNumberSpinner which triggers rule at value change event is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithExitEventValidationRuleToCreateWarning = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("9b5d094f-d86d-4465-b75e-b73c679e9904");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithExitEventValidationRuleToCreateWarning.IsLoaded, "Fail: SilverNumberSpinner which triggers rule at exit event is not loaded on the form");

                NumberSpinnerCompositeControl SilverNumberSpinnerWithValidationRuleOnAllOutcomePathToCreateWarning = firstFormRunFlowPage.GetComponentByID<NumberSpinnerCompositeControl>("c0fd7e2a-b779-4537-b538-8295cc65e655");
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithValidationRuleOnAllOutcomePathToCreateWarning.IsLoaded, "Fail: SilverNumberSpinner which triggers rule on all outcome path is not loaded on the form");

                ButtonCompositeControl SilverButtonOpenThirdFormId = firstFormRunFlowPage.GetComponentByID<ButtonCompositeControl>("522b08ce-9d30-400a-9bf3-bac5c459f4fb");
                FrameworkUnitTestAssertion.Assert(SilverButtonOpenThirdFormId.IsLoaded, "Fail: SilverButton is not loaded on the second form");

                // The second form repeats the checks with warning-level validation. Warnings are
                // checked with AssertHasWarningValidationWithMessage rather than
                // HasValidationWithMessage.
                SilverNumberSpinnerWithValueChangeEventValidationRuleToCreateWarning.EnsureNoValidation();
                SilverNumberSpinnerWithExitEventValidationRuleToCreateWarning.EnsureNoValidation();
                SilverNumberSpinnerWithValidationRuleOnAllOutcomePathToCreateWarning.EnsureNoValidation();

                // Validating rule triggers at startup
                SilverNumberSpinnerWithAtStartupValidationRuleToCreateWarning.AssertHasWarningValidationWithMessage("Value should be 5", 
                                                    "Rule does not get triggered at startup");

                // The outcome click shows a warning on the all-outcome-path spinner. The next
                // lines work on the same form, so the warning is not expected to take the flow
                // away from this form.
                SilverButtonOpenThirdFormId.Click();
                SilverNumberSpinnerWithValidationRuleOnAllOutcomePathToCreateWarning.AssertHasWarningValidationWithMessage("Value should be 5", 
                                                    "Rule does not get triggered when clicked on the outcome path");

                // Validating rule triggers on value change and exit event
                SilverNumberSpinnerWithValueChangeEventValidationRuleToCreateWarning.EnsureNoValidation(); //In silver would not remove the outcome path validation if validation is not associated to a particular input.
                SilverNumberSpinnerWithValueChangeEventValidationRuleToCreateWarning.ValueAsInt=8;
                SilverNumberSpinnerWithValueChangeEventValidationRuleToCreateWarning.AssertHasWarningValidationWithMessage("Value should be 5",
                                                    "Rule does not get triggered on value change event, here rule evaluates false");
                SilverNumberSpinnerWithValueChangeEventValidationRuleToCreateWarning.ValueAsInt = 5;
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithValueChangeEventValidationRuleToCreateWarning.WaitUntilAllValidationsGone(),
                                                    "Fail: Validation rule does not trigger via value change event. Warning validation should get hide when rule evaluates true.");

                // The exit-event warning spinner follows the same pattern: 8 then Tabout shows the
                // warning, and 5 then Tabout clears it.
                SilverNumberSpinnerWithExitEventValidationRuleToCreateWarning.ValueAsInt = 8;
                SilverNumberSpinnerWithExitEventValidationRuleToCreateWarning.Tabout();
                SilverNumberSpinnerWithExitEventValidationRuleToCreateWarning.AssertHasWarningValidationWithMessage("Value should be 5",
                                                    "Rule does not get triggered on exit event, here rule evaluates false");
                
                SilverNumberSpinnerWithExitEventValidationRuleToCreateWarning.ValueAsInt = 5;
                SilverNumberSpinnerWithExitEventValidationRuleToCreateWarning.Tabout();
                FrameworkUnitTestAssertion.Assert(SilverNumberSpinnerWithExitEventValidationRuleToCreateWarning.WaitUntilAllValidationsGone(),
                                                    "Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");
            });
        }
    }
}
