/*
 * Drives one flow page in a browser and checks that visibility and enable/disable rules react to
 * user input, both on user control list containers and on the controls inside them. Every control
 * is found by a fixed ID, first on the page and then inside a container by row index. Each check
 * follows the same pattern: set a value, then assert the new state through a call that takes a
 * timeout. After the page's own rules are checked, two button clicks (each followed by a wait for
 * the spinner) move the test on. The first leads to checks that values are hidden while controls
 * are disabled. The second leads to checks that data flows repaint nested repeaters.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    public partial class UserControlListContainerTest : BaseUnitTest
    {
        /// <summary>
        /// The whole scenario runs as one NUnit test, so a failed assertion stops every later stage
        /// and the stages below never run.
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            // All page access goes through the driver handed to this lambda. Every lookup and
            // assertion below must stay inside it.
            WebTestRunner.RunTest((driver) =>
            {
                // The page model is built from a fixed ID, and every component lookup below is
                // resolved through this instance or a container taken from it.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "ca02355c-af6b-11e8-9e88-902b34b80ee3");

                // Controls on the Page.
                SilverTextBox triggerVisibilityRuleTextbox = runFlowPage.GetComponentByID<SilverTextBox>("97482a35-4450-4ee7-ab8f-dd9653918d08");
                // Typing into this box drives the enable/disable rule of the container below. The
                // other box drives the visibility rule.
                SilverTextBox triggerEnableDisableRuleTextbox = runFlowPage.GetComponentByID<SilverTextBox>("b1aac1e3-73a5-496b-916c-4bc17102f0ca");
                // Containers are looked up on the page without a row index. Their child controls
                // are then looked up through the container with an explicit row.
                UserControlListContainer enableDisableUserControlListContainer = runFlowPage.GetComponentByID<UserControlListContainer>("e4ed51ab-e4d1-4a07-a8b6-8c5cd59fcc5c");
                UserControlListContainer visibilityUserControlListContainer = runFlowPage.GetComponentByID<UserControlListContainer>("7ef1736c-709d-427e-add8-5b91e2b15087");
                // These two containers are not touched by any input in this test. Only the states
                // they have at load are asserted further down.
                UserControlListContainer initiallyVisibleFromFlowDataUserControlListContainer = runFlowPage.GetComponentByID<UserControlListContainer>("5c5a3cb0-bb27-4209-b3c2-df28b5fe5ac4");
                UserControlListContainer initiallyHiddenFromFlowDataUserControlListContainer = runFlowPage.GetComponentByID<UserControlListContainer>("c55c754e-a737-4eb6-ae2a-1b3f739b6eae");

                // In the VisibilityUserControlListContainer
                SilverTextBox initiallyVisibleDisableTextbox = visibilityUserControlListContainer.GetComponentByID<SilverTextBox>("d1f1f61d-da51-48c9-be88-289ec831bda7", 0);
                // The trailing 0 selects the first row of the container, as the "1 st row"
                // messages further down confirm for the same call shape.
                SilverNumberBox enableVisibleNumberBox = visibilityUserControlListContainer.GetComponentByID<SilverNumberBox>("5117bad9-c1af-4b11-b25c-4e108da714fa", 0);
                // This box is asserted hidden at load. It is then shown or hidden purely by the
                // value typed into the number box above.
                SilverTextBox initiallyHideTextBox = visibilityUserControlListContainer.GetComponentByID<SilverTextBox>("52a794db-9d02-436c-a80b-510be9c77169", 0);
                // This textbox follows the same number-box rule as the box above and is asserted
                // alongside it at every step.
                SilverTextBox textbox = visibilityUserControlListContainer.GetComponentByID<SilverTextBox>("d8caeb23-09d4-4904-890a-4e6aa77cb0eb", 0);

                // In the EnableDisableUserControlListContainer
                SilverTextBox initiallyVisibleNumberbox = enableDisableUserControlListContainer.GetComponentByID<SilverTextBox>("969b1445-8952-4fab-9295-030270926138", 0);
                // This number box is enabled or disabled by the text typed into the sibling
                // textbox found just above it, in the same container row.
                SilverNumberBox initiallyVisibleNumberbox2 = enableDisableUserControlListContainer.GetComponentByID<SilverNumberBox>("0abe20d2-590b-4ea8-b84a-a4d56839e72b", 0);
                
                // Button for Refreshing UserControl
                SilverButton refreshUserControlButtonTRV = runFlowPage.GetComponentByID<SilverButton>("451e0fae-16d7-45c7-aa09-a0ff4c1e40df");

                // Testing the visibility and enable/disable rules triggered from the textboxes on the page.
                FrameworkUnitTestAssertion.Assert(visibilityUserControlListContainer.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Fail: VisibilityUserControlListContainer is expected to be visible initially.");
                // Each WithWait call gets its own ten-second limit. A slow rule on one control
                // does not shorten the time allowed for the next assertion.
                FrameworkUnitTestAssertion.Assert(enableDisableUserControlListContainer.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Fail: EnableDisableUserControlListContainer is expected to be disable initially.");

                // Setting Text is the only trigger here. The assertion that follows relies on the
                // wait to absorb the delay before the rule takes effect.
                triggerVisibilityRuleTextbox.Text = "show";
                FrameworkUnitTestAssertion.Assert(visibilityUserControlListContainer.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Fail: VisibilityUserControlListContainer is expected to be visible after triggering the visibility rule.");
                // Toggling back proves the rule runs on every change and not just on the first
                // one.
                triggerVisibilityRuleTextbox.Text = "hide";
                FrameworkUnitTestAssertion.Assert(visibilityUserControlListContainer.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Fail: VisibilityUserControlListContainer is expected to be hidden after triggering the visibility rule.");

                // The container is left visible at the end of this sequence, so later lookups
                // inside it find visible controls.
                triggerVisibilityRuleTextbox.Text = "show";
                FrameworkUnitTestAssertion.Assert(visibilityUserControlListContainer.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Fail: VisibilityUserControlListContainer is expected to be visible after triggering the visibility rule.");

                // The enable/disable rule gets the same on, off, on sequence as the visibility
                // rule above, and it ends enabled.
                triggerEnableDisableRuleTextbox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(enableDisableUserControlListContainer.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Fail: EnableDisableUserControlListContainer is expected to be enable after triggering the visibility rule.");
                triggerEnableDisableRuleTextbox.Text = "disable";
                // This assertion can fail only if the rule runs again when the text changes after
                // it has first been satisfied.
                FrameworkUnitTestAssertion.Assert(enableDisableUserControlListContainer.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Fail: EnableDisableUserControlListContainer is expected to be disable after triggering the visibility rule.");
                triggerEnableDisableRuleTextbox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(enableDisableUserControlListContainer.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Fail: EnableDisableUserControlListContainer is expected to be enable after triggering the visibility rule.");

                // Testing InitiallyVisibleDisableTextbox, EnableVisibleNumberBox, InitiallyHideTextBox and initiallyVisibleNumberbox2 by checking their state.
                FrameworkUnitTestAssertion.Assert(initiallyVisibleDisableTextbox.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Fail: InitiallyVisibleDisableTextbox is expected to be visible initially.");
                // A control can be visible and disabled at once, so visibility and enabled state
                // are asserted separately.
                FrameworkUnitTestAssertion.Assert(initiallyVisibleDisableTextbox.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Fail: InitiallyVisibleDisableTextbox is expected to be disable initially.");
                FrameworkUnitTestAssertion.Assert(enableVisibleNumberBox.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Fail: EnableVisibleNumberBox is expected to be visible initially.");
                FrameworkUnitTestAssertion.Assert(enableVisibleNumberBox.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Fail: EnableVisibleNumberBox is expected to be enable initially.");
                // Load-time state is checked here, before the number box is changed, so it
                // reflects the rules that run at startup.
                FrameworkUnitTestAssertion.Assert(initiallyHideTextBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Fail: InitiallyHideTextbox is expected to be hide initially.");
                // The decimal match gets a shorter five-second window. The message reads
                // ValueAsDecimal again, so it shows the value at the moment of failure.
                FrameworkUnitTestAssertion.Assert(enableVisibleNumberBox.IsDecimalValueMatched(8.00m, TimeSpan.FromSeconds(5)), $"Fail: Value in enableVisibleNumberBox does not match, Expected: '8.00' and Actual: {enableVisibleNumberBox.ValueAsDecimal}");

                // The textbox must already be hidden at load, with 8.00 in the number box.
                FrameworkUnitTestAssertion.Assert(textbox.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Fail: Textbox is visible on form load, even after rule evaluates false that run on startup");
                // The values below trace the rule. 8, 7 and 5 leave both controls hidden, and 10
                // and 16 show them, so the test covers several values on each side.
                enableVisibleNumberBox.ValueAsDecimal = 10.00m;
                // Both dependent controls are asserted after each change, so one rule evaluation
                // is checked against two targets.
                FrameworkUnitTestAssertion.Assert(initiallyHideTextBox.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Fail: InitiallyHideTextbox is not visible even after rule satisfied with the valid value.");
                FrameworkUnitTestAssertion.Assert(textbox.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Fail: Textbox is not visible even after rule evaluates true.");
                // Going from a valid value to an invalid one checks that a control shown by the
                // rule is hidden again.
                enableVisibleNumberBox.ValueAsDecimal = 7.00m;
                FrameworkUnitTestAssertion.Assert(initiallyHideTextBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Fail: InitiallyHideTextbox is visible even after rule run with the invalid value.");
                FrameworkUnitTestAssertion.Assert(textbox.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Fail: Textbox is visible even after rule evaluates false.");
                // A second valid value, larger than the first, shows both controls again, so it is
                // not only 10 that satisfies the rule.
                enableVisibleNumberBox.ValueAsDecimal = 16.00m;
                FrameworkUnitTestAssertion.Assert(initiallyHideTextBox.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Fail: InitiallyHideTextbox is not visible even after rule satisfied with the valid value.");
                FrameworkUnitTestAssertion.Assert(textbox.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Fail: Textbox is not visible even after rule evaluates true.");
                // Ending on an invalid value leaves both controls hidden. Nothing later in the
                // test depends on them.
                enableVisibleNumberBox.ValueAsDecimal = 5.00m;
                FrameworkUnitTestAssertion.Assert(initiallyHideTextBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Fail: InitiallyHideTextbox is visible even after rule run with the invalid value.");
                FrameworkUnitTestAssertion.Assert(textbox.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Fail: Textbox is visible even after rule evaluates false.");
                
                // The first text disables the sibling number box, and the second text enables it
                // again, so the assertions cover both outcomes of the rule.
                initiallyVisibleNumberbox.Text = "Decisions";
                FrameworkUnitTestAssertion.Assert(initiallyVisibleNumberbox2.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Fail: InitiallyVisibleNumberbox is expected to be disable after rule run with the invalid value.");
                initiallyVisibleNumberbox.Text = "tp";
                // The assertion message names InitiallyVisibleNumberbox, but the target being
                // checked is the second number box in the row.
                FrameworkUnitTestAssertion.Assert(initiallyVisibleNumberbox2.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Fail: InitiallyVisibleNumberbox is expected to be enable after rule satisfied with the valid value.");

                // Testing InitiallyVisibleUserControlContainer and InitiallyHiddenUserControlContainer
                FrameworkUnitTestAssertion.Assert(initiallyVisibleFromFlowDataUserControlListContainer.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Fail: initiallyVisibleFromFlowDataUserControlListContainer is expected to be visible initially.");
                // This container starts visible and disabled at once. The two asserts pin both
                // parts of that state set from flow data.
                FrameworkUnitTestAssertion.Assert(initiallyVisibleFromFlowDataUserControlListContainer.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Fail: initiallyVisibleFromFlowDataUserControlListContainer is expected to be disable initially.");
                // Only the hidden state is asserted for this container, and no input below changes
                // it.
                FrameworkUnitTestAssertion.Assert(initiallyHiddenFromFlowDataUserControlListContainer.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Fail: initiallyHiddenFromFlowDataUserControlListContainer is expected to be hidden initially.");

                // Clicking refresh comes after all earlier checks, because the controls used next
                // are looked up only once the refresh has finished.
                refreshUserControlButtonTRV.Click();
                // Waiting for the spinner makes the lookups that follow run against the refreshed
                // page, not against the page as it was during loading.
                runFlowPage.WaitUntilSpinnerGone();

                // The TRV controls are looked up only after the refresh has completed, so none of
                // the earlier lookups point at them.
                UserControlListContainer triggerVisibilityRuleContainerTRV = runFlowPage.GetComponentByID<UserControlListContainer>("34da0f0e-9bd8-415e-b295-853f96c882e2");
                SilverTextBox initiallyVisibleDisableInitiallyTRV = triggerVisibilityRuleContainerTRV.GetComponentByID<SilverTextBox>("65e6b8d6-5439-4de6-a49a-33470b6f342a", 0);
                // This number box is disabled at first. The textbox in the same row enables it
                // with one value and disables it again with another.
                SilverNumberBox enableVisibleNumberBoxTRV = triggerVisibilityRuleContainerTRV.GetComponentByID<SilverNumberBox>("28807ad1-2d05-4196-9881-ce9240855d19", 0);
                SilverButton repaintVisibilityTRV = runFlowPage.GetComponentByID<SilverButton>("80be0bc1-a605-4710-9e33-01a8c3e3fee2");
                // This container is switched by a textbox on the main page, outside the container.
                UserControlListContainer hideWhenControlIsDisabledContainerTRV = runFlowPage.GetComponentByID<UserControlListContainer>("77d4ba4d-3169-4630-84cd-2d8517fb03d4");
                // This textbox is looked up in the first row of that container. Its text colour
                // shows whether its value is hidden.
                SilverTextBox firstNameDisplayMTRTRV = hideWhenControlIsDisabledContainerTRV.GetComponentByID<SilverTextBox>("1cf2a541-a772-49d0-9587-ad9663e2c613", 0);
                SilverTextBox isHideOnDisableInputTRV = runFlowPage.GetComponentByID<SilverTextBox>("917f6a77-f497-423e-9cb2-aa95032bdee3");

                // Testing if on disable of control, the value is hidden.
                FrameworkUnitTestAssertion.Assert(enableVisibleNumberBoxTRV.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Fail: Numberbox was expected to get disabled when incorrect input is provided on textbox, but it is enable ");
                // A hidden value is checked two ways, by the control's own check and by the CSS
                // colour asserted on the next line.
                FrameworkUnitTestAssertion.Assert(enableVisibleNumberBoxTRV.IsValueHiddenWhenControlIsDisabled(), "Fail: Numberbox value is displayed when control is disabled even after 'HideValueWhenControlIsDisabled' set as true");
                // rgba(255, 255, 255, 0) has alpha 0, so the text is fully transparent. This
                // colour is what marks the value as hidden.
                enableVisibleNumberBoxTRV.AssertTextInputStyle("color", "rgba(255, 255, 255, 0)", "Fail: Expected color of numberBox as transparent(rgba(255, 255, 255, 0))");
                
                // "admin" is the value that enables the number box. Any other value tried below
                // disables it.
                initiallyVisibleDisableInitiallyTRV.Text = "admin";
                FrameworkUnitTestAssertion.Assert(enableVisibleNumberBoxTRV.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Fail: Numberbox was expected to get enabled when correct input is provided on textbox, but it is disable ");
                // Once the box is enabled, the text colour must go back to opaque black, rgba(0,
                // 0, 0, 1), with alpha 1.
                enableVisibleNumberBoxTRV.AssertTextInputStyle("color", "rgba(0, 0, 0, 1)", "Fail: Expected css property - color of numberBox as rgba(0, 0, 0, 1)");
                
                // Switching back to an invalid value checks that the value is hidden again, and
                // not just on the first pass.
                initiallyVisibleDisableInitiallyTRV.Text = "decisions";
                FrameworkUnitTestAssertion.Assert(enableVisibleNumberBoxTRV.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Fail: Numberbox was expected to get disabled when incorrect input is provided on textbox, but it is enable ");
                FrameworkUnitTestAssertion.Assert(enableVisibleNumberBoxTRV.IsValueHiddenWhenControlIsDisabled(), "Fail: Numberbox value is displayed when control is disabled even after 'HideValueWhenControlIsDisabled' set as true");
                enableVisibleNumberBoxTRV.AssertTextInputStyle("color", "rgba(255, 255, 255, 0)", "Fail: Expected color of numberBox as transparent(rgba(255, 255, 255, 0))"); 

                // This call passes no timeout, unlike the calls above, so it uses whatever default
                // the method applies.
                FrameworkUnitTestAssertion.Assert(hideWhenControlIsDisabledContainerTRV.IsEnabledWithWait(), "Fail: hideValueWhenControlIsDisabledMTR should be enable on form load");
                firstNameDisplayMTRTRV.AssertTextInputStyle("color", "rgba(0, 0, 0, 1)", "Fail: Expected css property - color of textbox as rgba(0, 0, 0, 1)");
                // The text is asserted while the container is enabled, which shows that a value
                // exists before it is hidden.
                firstNameDisplayMTRTRV.AssertUntilTextMatch("john", "Fail: FirstName does not matched");
                // Typing into the page-level box disables the whole container, not a single
                // control.
                isHideOnDisableInputTRV.Text = "decisions";
                FrameworkUnitTestAssertion.Assert(hideWhenControlIsDisabledContainerTRV.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Fail: hideValueWhenControlIsDisabledMTR should get disabled when incorrect input is provided on textbox on main form");
                // The child textbox takes on the transparent colour even though its own enabled
                // state is never asserted. Only the container's state is checked.
                firstNameDisplayMTRTRV.AssertTextInputStyle("color", "rgba(255, 255, 255, 0)", "Fail: Expected css property - color of textbox as rgba(255, 255, 255, 0)");
                // Here the hidden-value check is made on the container, while earlier it was made
                // on a single number box.
                FrameworkUnitTestAssertion.Assert(hideWhenControlIsDisabledContainerTRV.IsValueHiddenWhenControlIsDisabled(), "Fail: FirstName(textbox) value is displayed when control is disabled even after 'HideValueWhenControlIsDisabled' set as true");
                // Restoring the valid value must give back both the enabled state and the opaque
                // text colour, which are checked on the next two lines.
                isHideOnDisableInputTRV.Text = "admin";
                FrameworkUnitTestAssertion.Assert(hideWhenControlIsDisabledContainerTRV.IsEnabledWithWait(), "Fail: hideValueWhenControlIsDisabledMTR should gets enable when valid input is provided on textbox on main form");
                firstNameDisplayMTRTRV.AssertTextInputStyle("color", "rgba(0, 0, 0, 1)", "Fail: Expected css property - color of textbox as rgba(0, 0, 0, 1)");

                // Testing Data-Flow's execution by repainting.
                repaintVisibilityTRV.Click();
                // The repeaters below are looked up only after this wait, so they are read from
                // the repainted page.
                runFlowPage.WaitUntilSpinnerGone();

                // Two repeaters are set up the same way. The first is driven by changing its
                // value, and the second by a rule followed by an event button.
                UserControlListContainer firstMixedTypeRepeaterInsideMixedTypeRepeater = runFlowPage.GetComponentByID<UserControlListContainer>("1e0d0862-0755-42f7-8ff8-747382596514");
                // The same child ID is used again for the second repeater. The lookup is scoped to
                // the container, so the ID picks out a different control in each.
                SilverNumberBox sizeNumberBoxOfFirstRepeater = firstMixedTypeRepeaterInsideMixedTypeRepeater.GetComponentByID<SilverNumberBox>("2b630d16-e716-4d8a-b433-cda3fdd54d3b", 0);
                // IsLoaded is read once with no wait, so the repeater row must already exist at
                // this point.
                FrameworkUnitTestAssertion.Assert(sizeNumberBoxOfFirstRepeater.IsLoaded, "Fail: SilverNumberBox as 'sizeNumberBoxOfFirstRepeater' is not loaded on the 1 st row");
                SilverLabel firstRepeaterBrandLabel = firstMixedTypeRepeaterInsideMixedTypeRepeater.GetComponentByID<SilverLabel>("44be8495-3750-460f-acde-796b18c1ee0e", 0);
                // Brand and Material labels share IDs across the two repeaters and are told apart
                // only by the container they are looked up in.
                SilverLabel firstRepeaterMaterialLabel = firstMixedTypeRepeaterInsideMixedTypeRepeater.GetComponentByID<SilverLabel>("f84bc4b1-c282-46be-a719-e6849ae260ad", 0);

                UserControlListContainer secondMixedTypeRepeaterInsideMixedTypeRepeater = runFlowPage.GetComponentByID<UserControlListContainer>("d6c2c6e0-bbd1-42b2-817f-4928ede91877");
                SilverNumberBox sizeNumberBoxOfSecondRepeater = secondMixedTypeRepeaterInsideMixedTypeRepeater.GetComponentByID<SilverNumberBox>("2b630d16-e716-4d8a-b433-cda3fdd54d3b", 0);
                FrameworkUnitTestAssertion.Assert(sizeNumberBoxOfSecondRepeater.IsLoaded, "Fail: SilverNumberBox as 'sizeNumberBoxOfSecondRepeater' is not loaded on the 1 st row");
                SilverLabel secondRepeaterBrandLabel = secondMixedTypeRepeaterInsideMixedTypeRepeater.GetComponentByID<SilverLabel>("44be8495-3750-460f-acde-796b18c1ee0e", 0);
                SilverLabel secondRepeaterMaterialLabel = secondMixedTypeRepeaterInsideMixedTypeRepeater.GetComponentByID<SilverLabel>("f84bc4b1-c282-46be-a719-e6849ae260ad", 0);

                // This event button starts the data flow that repaints the second repeater with
                // constant data.
                SilverEventButton repaintBasedOnDynamicData = runFlowPage.GetComponentByID<SilverEventButton>("270184a8-e1c2-4f70-9256-1d02c9a4d335");
                SilverButton repaintButton = runFlowPage.GetComponentByID<SilverButton>("a16976d5-4139-4efd-9b1d-49a9132b2a35");

                // There must be exactly one row at load. The message reads the live item count, so
                // it shows the actual number when the check fails.
                FrameworkUnitTestAssertion.Assert(firstMixedTypeRepeaterInsideMixedTypeRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data flow at start-up is not executed. Mixed Type Repeater not loaded with one item/row on form load. Expected count: '1' and Actual count: '{firstMixedTypeRepeaterInsideMixedTypeRepeater.GetUserControlItemsCount()}'.");
                // At load, the startup rule makes Brand disabled and Material hidden. Later steps
                // then flip or keep these states.
                FrameworkUnitTestAssertion.Assert(firstRepeaterBrandLabel.IsDisabledWithWait(), "Fail: Brand label inside mixed type repeater is not disable on form load when visibility rule gets triggers at startup and evaluates as false");
                FrameworkUnitTestAssertion.Assert(firstRepeaterMaterialLabel.IsHiddenWithWait(), "Fail: Material label inside mixed type repeater is not hidden on form load when visibility rule gets triggers at startup and evaluates as false");
                // Setting 1 changes the value. The tab-out that follows ends the edit so the
                // change is handled.
                sizeNumberBoxOfFirstRepeater.ValueAsInt = 1;  //Modifying size value of first Repeater to 1
                sizeNumberBoxOfFirstRepeater.Tabout();
                // Waiting on the repeater's own spinner lets the data flow finish before the label
                // states are read.
                firstMixedTypeRepeaterInsideMixedTypeRepeater.WaitUntilSpinnerGone();
                // The labels stay disabled and hidden after this change. The repaint writes the
                // value 8, which does not satisfy the rule.
                FrameworkUnitTestAssertion.Assert(firstRepeaterBrandLabel.IsDisabledWithWait(TimeSpan.FromSeconds(5)), "Fail: Brand label inside mixed type repeater is not disable after execution of data flow which gets triggered by mixed type repeater value change event when rule evaluates as false");
                FrameworkUnitTestAssertion.Assert(firstRepeaterMaterialLabel.IsHiddenWithWait(TimeSpan.FromSeconds(5)), "Fail: Material label inside mixed type repeater is not hidden after execution of data flow which gets triggered by mixed type repeater value change event when rule evaluates as false");
                // 1 was entered but 8 is expected: the value comes from the repainting data flow
                // and not from what was typed.
                FrameworkUnitTestAssertion.Assert(sizeNumberBoxOfFirstRepeater.IsIntValueMatched(8, TimeSpan.FromSeconds(10)), $"Data flow does not repaint the mixed type repeater control via data flow which was triggered by mixed type repeater value change event. Size number box value does not match. Expected: '8' and Actual: '{sizeNumberBoxOfFirstRepeater.ValueAsInt}'.");
                // A second edit to 5 checks that the repaint happens again and resets the value to
                // 8 a second time.
                sizeNumberBoxOfFirstRepeater.ValueAsInt = 5;  //Modifying size value of first Repeater to 5
                sizeNumberBoxOfFirstRepeater.Tabout();
                firstMixedTypeRepeaterInsideMixedTypeRepeater.WaitUntilSpinnerGone();
                // The expected value is 8 each time, which shows the data flow repaints with the
                // same constant whatever value is entered.
                FrameworkUnitTestAssertion.Assert(sizeNumberBoxOfFirstRepeater.IsIntValueMatched(8, TimeSpan.FromSeconds(10)), $"Data flow does not repaint the mixed type repeater control via data flow more than once when data flow was triggered by mixed type repeater value change event. Size number box value does not match. Expected: '8' and Actual: '{sizeNumberBoxOfFirstRepeater.ValueAsInt}'.");

                // The second repeater gets the same load-time checks as the first: one row, Brand
                // disabled and Material hidden.
                FrameworkUnitTestAssertion.Assert(secondMixedTypeRepeaterInsideMixedTypeRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data flow at start-up is not executed. Mixed Type Repeater not loaded with one item/row on form load. Expected count: '1' and Actual count: '{secondMixedTypeRepeaterInsideMixedTypeRepeater.GetUserControlItemsCount()}'.");
                FrameworkUnitTestAssertion.Assert(secondRepeaterBrandLabel.IsDisabledWithWait(), "Fail: Brand label inside mixed type repeater is not disable on form load when visibility rule gets triggers at startup and evaluates as false");
                FrameworkUnitTestAssertion.Assert(secondRepeaterMaterialLabel.IsHiddenWithWait(), "Fail: Material label inside mixed type repeater is not hidden on form load when visibility rule gets triggers at startup and evaluates as false");
                // Setting 10 satisfies the rule, so, unlike in the first repeater, the labels are
                // expected to turn on.
                sizeNumberBoxOfSecondRepeater.ValueAsInt = 10;   //Modifying size (number box) value of second Repeater to 10
                secondMixedTypeRepeaterInsideMixedTypeRepeater.WaitUntilSpinnerGone();
                // Ten (10) makes Brand enabled and Material visible. These are the opposite states
                // to those after a repaint that writes 8.
                FrameworkUnitTestAssertion.Assert(secondRepeaterBrandLabel.IsEnabledWithWait(TimeSpan.FromSeconds(5)), "Fail: Brand label inside mixed type repeater does not get enable after execution of rule which results value as true where rule was trigger by 'size' number box value change event.");
                FrameworkUnitTestAssertion.Assert(secondRepeaterMaterialLabel.IsVisibleWithWait(TimeSpan.FromSeconds(5)), "Fail: Material label inside mixed type repeater does not get visible after execution of rule which results value as true where rule was trigger by 'size' number box value change event.");
                // The event button runs the data flow directly, without any value change on the
                // repeater.
                repaintBasedOnDynamicData.Click();
                secondMixedTypeRepeaterInsideMixedTypeRepeater.WaitUntilSpinnerGone();
                // The repaint sets the size back to 8, which undoes the 10 entered above.
                FrameworkUnitTestAssertion.Assert(sizeNumberBoxOfSecondRepeater.IsIntValueMatched(8, TimeSpan.FromSeconds(10)), $"Data flow does not repaint the mixed type repeater control via data flow which was triggered by event button. Size number box value does not match. Expected: '8' and Actual: '{sizeNumberBoxOfSecondRepeater.ValueAsInt}'.");
                // The 8 written by the repaint makes both rules false again, so Brand is disabled
                // and Material hidden, as they were at load.
                FrameworkUnitTestAssertion.Assert(secondRepeaterBrandLabel.IsDisabledWithWait(TimeSpan.FromSeconds(5)), "Fail: Brand label inside mixed type repeater does not get disable after execution of data flow which repaints the mixed type repeater with constant data where Size number box value becomes 8 making enable/disable rule resturns as false");
                FrameworkUnitTestAssertion.Assert(secondRepeaterMaterialLabel.IsHiddenWithWait(TimeSpan.FromSeconds(5)), "Fail: Material label inside mixed type repeater does not get hidden after execution of data flow which repaints the mixed type repeater with constant data where Size number box value becomes 8 making hide/show rule resturns as false");
            }, null, false);
        }
    }
}
