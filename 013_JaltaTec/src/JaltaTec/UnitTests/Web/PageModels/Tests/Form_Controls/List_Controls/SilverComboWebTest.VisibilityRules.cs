/*
 * Drives a rendered flow form through Selenium to check that rules attached to SilverCombo
 * controls hide, disable, re-show and re-enable other combos when a trigger combo's selection
 * changes. The private VisibilityRules helper takes an already opened RunFlowPage, finds eight
 * combos by fixed component IDs, and walks a value-type group and a complex-type group through
 * item selections. After each selection it asserts the dependent combos' state, allowing each
 * state up to five seconds to appear. The test method opens its own flow page and repeats a
 * shorter set of checks, where the expected outcomes differ from the helper's. Steps must stay in
 * order, because each selection sets the state that later assertions read.
 */
using System;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
    [TestFixture]
    public partial class SilverComboWebTest : BaseUnitTest
    {
        /// <summary>
        /// Requires a page whose form holds all eight combos. It leaves them changed: the
        /// value-type trigger ends on Hockey and the complex-type trigger on Jordan, so any later
        /// use of the same page starts from those states.
        /// </summary>
        private void VisibilityRules(RunFlowPage runFlowPage)
        {           
            // Each trigger and dependent is checked for IsLoaded right after lookup, so a missing
            // control fails with a load message before any selection is attempted.
            SilverCombo silverComboVisibilityRuleOnValueChange = runFlowPage.GetComponentByID<SilverCombo>("ff73467f-8da2-4671-b6ad-6fd46e4f6b64");
            FrameworkUnitTestAssertion.Assert(silverComboVisibilityRuleOnValueChange.IsLoaded, "Fail: Silver Combo with value type with static values does not load on form");

            SilverCombo silverComboVisibilityRuleOnTriggerValueChange = runFlowPage.GetComponentByID<SilverCombo>("02831f4f-8eb8-4370-b9b9-bbdd3a766bba");
            FrameworkUnitTestAssertion.Assert(silverComboVisibilityRuleOnTriggerValueChange.IsLoaded, "Fail: Silver Combo with value type which triggers visibility rule on value change event does not load on form");

            SilverCombo silverComboVisibilityRuleOnTriggerSelectionitemChange = runFlowPage.GetComponentByID<SilverCombo>("b79253f2-9762-40f0-ae9e-ef8ed038f748");
            FrameworkUnitTestAssertion.Assert(silverComboVisibilityRuleOnTriggerSelectionitemChange.IsLoaded, "Fail: Silver Combo with value type which triggers visibility rule on selection change event does not load on form");

            // The two AtStartup combos get no IsLoaded check; their state is asserted later, after
            // other selections have run, and no selection in this method targets them directly.
            SilverCombo silverComboVisibilityRuleAtStartup = runFlowPage.GetComponentByID<SilverCombo>("b900693b-5ea7-4b1e-a6f2-fe9882044683");          

            SilverCombo silverComboComplexTypeVisibilityRuleOnValueChange = runFlowPage.GetComponentByID<SilverCombo>("ff95e122-5d94-4d8d-8e18-1c06cd0fe889"); 
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeVisibilityRuleOnValueChange.IsLoaded, "Fail: Silver Combo with complex type with static values does not load on form");

            SilverCombo silverComboComplexTypeVisibilityRuleOnTriggerValueChange = runFlowPage.GetComponentByID<SilverCombo>("a98229b6-e48f-462b-bff3-80aa6da88a48");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeVisibilityRuleOnTriggerValueChange.IsLoaded, "Fail: Silver Combo with complex type which triggers visibility rule on value change event does not load on form");


            SilverCombo silverComboComplexTypeVisibilityRuleOnTriggerSelectionitemChange = runFlowPage.GetComponentByID<SilverCombo>("d6febadc-9446-46df-ab53-67264e9a8f97");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeVisibilityRuleOnTriggerSelectionitemChange.IsLoaded, "Fail: Silver Combo with complex type which triggers visibility rule on selection change event does not load on form");

            SilverCombo silverComboComplexTypeVisibilityRuleAtStartup = runFlowPage.GetComponentByID<SilverCombo>("56d1d471-7e30-4d36-8d94-37b00e2d7154");

            //Changing the value of value type silver combo triggering OnValueChange visibility rule
            silverComboVisibilityRuleOnValueChange.SelectItem("Hockey");
            // Selecting Hockey must hide the OnValueChange dependent and disable the OnTrigger
            // dependent; each wait gives the rule up to five seconds before the assertion fails.
            FrameworkUnitTestAssertion.Assert(
                silverComboVisibilityRuleOnTriggerValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(5)),
                "Fail: Unable to run visibility rule OnValueChange of value type. silver combo still visible. Control is expected to be hidden but it is visible");

            //Changing the value of value type silver combo triggering OnTrigger visibility rule
            FrameworkUnitTestAssertion.Assert(
                silverComboVisibilityRuleOnTriggerSelectionitemChange.IsDisabledWithWait(TimeSpan.FromSeconds(5)),
                "Fail: Unable to run visibility rule OnTrigger of value type. silver combo still enable. Control is expected to be disabled but it is enabled");

            //Changing the value back to Chess of value type silver combo triggering OnValueChange visibility rule
            silverComboVisibilityRuleOnValueChange.SelectItem("Chess");
            // Going back to Chess must reverse both effects, visible again and enabled again,
            // which shows the rules revert and do not just apply once.
            FrameworkUnitTestAssertion.Assert(
                silverComboVisibilityRuleOnTriggerValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(5)),
                "Fail: Unable to run visibility rule OnValueChange of value type. silver combo still not visible. Control is expected to be visible but it is hidden");
                       
            //Changing the value back to Chess of value type silver combo triggering OnTrigger visibility rule
            FrameworkUnitTestAssertion.Assert(
                silverComboVisibilityRuleOnTriggerSelectionitemChange.IsEnabledWithWait(TimeSpan.FromSeconds(5)),
                "Fail: Unable to run visibility rule OnTrigger of value type. silver combo still not enable. Control is expected to be enabled but it is disabled");

            // Expected disabled here; the test method below expects this same control hidden, so
            // the startup outcome depends on the flow the page was opened with.
            FrameworkUnitTestAssertion.Assert(
                silverComboVisibilityRuleAtStartup.IsDisabledWithWait(TimeSpan.FromSeconds(5)),
                "Fail: Unable to run visibility rule AtStartup of value type. silver combo does not disable atstartup. Control is expected to be disabled but it is enabled");

            //Changing the value of complex type silver combo triggering OnValueChange visibility rule
            silverComboComplexTypeVisibilityRuleOnValueChange.SelectItem("Jordan");
            // The complex-type group mirrors the value-type checks with the effects swapped:
            // Jordan disables the OnTrigger-value dependent and hides the OnTrigger-selection
            // dependent, and Morgan then restores both.
            FrameworkUnitTestAssertion.Assert(
                silverComboComplexTypeVisibilityRuleOnTriggerValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(5)),
                "Fail: Unable to run visibility rule OnValueChange of complex type. silver combo still enable. Control is expected to be disabled but it is enabled");

            //Changing the value of complex type silver combo triggering OnTrigger visibility rule
            FrameworkUnitTestAssertion.Assert(
                silverComboComplexTypeVisibilityRuleOnTriggerSelectionitemChange.IsHiddenWithWait(TimeSpan.FromSeconds(5)),
                "Fail: Unable to run visibility rule OnTrigger of complex type. silver combo still enable. Control is expected to be hidden but it is visible");

            //Changing the value of complex type silver combo triggering OnValueChange visibility rule
            silverComboComplexTypeVisibilityRuleOnValueChange.SelectItem("Morgan");
            FrameworkUnitTestAssertion.Assert(
                silverComboComplexTypeVisibilityRuleOnTriggerValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(5)),
                "Fail: Unable to run visibility rule OnValueChange of complex type. silver combo still not enable. Control is expected to be enabled but it is disabled");

            //Changing the value of complex type silver combo triggering OnTrigger visibility rule
            FrameworkUnitTestAssertion.Assert(
                silverComboComplexTypeVisibilityRuleOnTriggerSelectionitemChange.IsVisibleWithWait(TimeSpan.FromSeconds(5)),
                "Fail: Unable to run visibility rule OnTrigger of complex type. silver combo still not visible. Control is expected to be visible but it is hidden");

            //Loading the form
            FrameworkUnitTestAssertion.Assert(
                silverComboComplexTypeVisibilityRuleAtStartup.IsHiddenWithWait(TimeSpan.FromSeconds(5)),
                "Fail: Unable to run visibility rule AtStartup of value type. silver combo still visible atstartup. Control is expected to be hidden but it is visible");

            //Changing the value of complex type silver combo triggering OnValueChange visibility rule
            silverComboComplexTypeVisibilityRuleOnValueChange.SelectItem("Jordan");
            // Jordan is selected again after Morgan so the dependent is back in the disabled
            // state, which the hide-value and colour checks below need.
            FrameworkUnitTestAssertion.Assert(
                silverComboComplexTypeVisibilityRuleOnTriggerValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(5)),
                "Fail: Unable to run visibility rule OnValueChange of complex type. Control is expected to be disabled but it is enabled");

            // Beyond being disabled, the combo must not show its selected value while disabled,
            // matching its HideValueWhenControlIsDisabled setting.
            FrameworkUnitTestAssertion.Assert(
                silverComboComplexTypeVisibilityRuleOnTriggerValueChange.IsValueHiddenWhenControlIsDisabled(),
                "Fail: Combobox selected value is displayed when control is disabled even after 'HideValueWhenControlIsDisabled' set as true");

            // A CSS colour with alpha 0, as in rgba(255, 255, 255, 0), is fully transparent, so
            // the selected text stays in the box but cannot be seen.
            silverComboComplexTypeVisibilityRuleOnTriggerValueChange.AssertTextBoxStyle("color", "rgba(255, 255, 255, 0)", "Fail: Expected  color of silverComboComplexTypeVisibilityRuleOnValueChange as transparent(rgba(255, 255, 255, 0))");

            // Hockey disables the value-type OnTrigger dependent again so its text colour can be
            // compared with the hidden-value case above.
            silverComboVisibilityRuleOnValueChange.SelectItem("Hockey");
            FrameworkUnitTestAssertion.Assert(
                silverComboVisibilityRuleOnTriggerSelectionitemChange.IsDisabledWithWait(TimeSpan.FromSeconds(5)),
                "Fail: Unable to run visibility rule OnTrigger of value type. silver combo still enable. Control is expected to be disabled but it is enabled");
            // Opaque black (alpha 1) shows this disabled combo still displays its value, unlike
            // the complex-type combo checked just before.
            silverComboVisibilityRuleOnTriggerSelectionitemChange.AssertTextBoxStyle("color", "rgba(0, 0, 0, 1)", "Fail: Expected css property - color of silverComboVisibilityRuleOnTrigger as rgba(0, 0, 0, 1))");
        }

        /// <summary>
        /// Opens its own flow page instead of taking one, and expects different startup results
        /// than VisibilityRules: the value-type AtStartup combo hidden rather than disabled, and
        /// the complex-type one visible rather than hidden.
        /// </summary>
        [Test]
        public void VisibilityRuleUsingFormInputDataTest()
        {
            // RunTest passes the Selenium driver to the lambda, and every step below runs against
            // that driver.
            WebTestRunner.RunTest((driver) =>
            {
                // The page is built from the driver and the flow identifier passed as the second
                // argument; the component IDs below refer to controls on that flow's form.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "24e9b303-a062-11e7-9c00-902b34b41aa4");

                // The same component IDs as in VisibilityRules, so these are the same six
                // controls, but here they are used without IsLoaded checks, and the two
                // OnTrigger-value dependents are not looked up at all.
                SilverCombo silverComboVisibilityRuleOnValueChange = runFlowPage.GetComponentByID<SilverCombo>("ff73467f-8da2-4671-b6ad-6fd46e4f6b64");
                SilverCombo silverComboVisibilityRuleOnTriggerSelectionitemChange = runFlowPage.GetComponentByID<SilverCombo>("b79253f2-9762-40f0-ae9e-ef8ed038f748");
                SilverCombo silverComboVisibilityRuleAtStartup = runFlowPage.GetComponentByID<SilverCombo>("b900693b-5ea7-4b1e-a6f2-fe9882044683");

                SilverCombo silverComboComplexTypeVisibilityRuleOnValueChange = runFlowPage.GetComponentByID<SilverCombo>("ff95e122-5d94-4d8d-8e18-1c06cd0fe889");
                SilverCombo silverComboComplexTypeVisibilityRuleOnTriggerSelectionitemChange = runFlowPage.GetComponentByID<SilverCombo>("d6febadc-9446-46df-ab53-67264e9a8f97");
                SilverCombo silverComboComplexTypeVisibilityRuleAtStartup = runFlowPage.GetComponentByID<SilverCombo>("56d1d471-7e30-4d36-8d94-37b00e2d7154");

                //Changing the value of value type silver combo triggering OnValueChange visibility rule
                silverComboVisibilityRuleOnValueChange.SelectItem("Football");
                // Football, a value the helper never selects, must still disable the value-type
                // OnTrigger dependent, so the rule reacts to more than the Hockey case.
                FrameworkUnitTestAssertion.Assert(
                    silverComboVisibilityRuleOnTriggerSelectionitemChange.IsDisabledWithWait(TimeSpan.FromSeconds(5)),
                    "Fail: Unable to run visibility rule OnTrigger of value type. silver combo does not enable. Control is expected to be disabled but it is enabled");

                //Loading the form
                FrameworkUnitTestAssertion.Assert(
                    silverComboVisibilityRuleAtStartup.IsHiddenWithWait(TimeSpan.FromSeconds(5)),
                    "Fail: Unable to run visibility rule AtStartup of value type. silver combo still visible atstartup. Control is expected to be hidden but it is visible");

                //Changing the value of complex type silver combo triggering OnValueChange visibility rule
                silverComboComplexTypeVisibilityRuleOnValueChange.SelectItem("Jordan");
                // Jordan must hide the complex-type OnTrigger dependent, as in the helper; the
                // complex-type AtStartup combo is then expected visible, the opposite of the
                // helper's expectation.
                FrameworkUnitTestAssertion.Assert(
                    silverComboComplexTypeVisibilityRuleOnTriggerSelectionitemChange.IsHiddenWithWait(TimeSpan.FromSeconds(5)),
                    "Fail: Unable to run visibility rule OnTrigger of complex type. silver combo still visible. Control is expected to be hidden but it is visible");

                //Loading the form
                FrameworkUnitTestAssertion.Assert(
                    silverComboComplexTypeVisibilityRuleAtStartup.IsVisibleWithWait(TimeSpan.FromSeconds(5)),
                    "Fail: Unable to run visibility rule AtStartup of value type. silver combo does not visible atstartup. Control is expected to be visible but it is hidden");
            });
        }
    }
}
