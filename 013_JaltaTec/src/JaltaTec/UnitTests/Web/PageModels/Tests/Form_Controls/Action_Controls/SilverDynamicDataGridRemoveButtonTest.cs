/*
 * Browser-driven tests check the dynamic data grid remove button on rendered flow forms, with one
 * test each for rule-driven visibility and enablement, keyboard triggers, display styling and
 * translation. Each test passes WebTestRunner.RunTest a delegate that receives a RemoteWebDriver,
 * opens a RunFlowPage by flow identifier and looks up controls by fixed component identifiers.
 * Results are checked through FrameworkUnitTestAssertion or the controls' own assert helpers.
 * Within a delegate, later steps depend on earlier ones: a checkbox toggle drives the rule checks
 * that follow, and a form submit comes before the controls read afterwards. In the key trigger
 * test, an account count read before the browser run sets the expected grid size.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using TorveNor.Design.Properties;
using NUnit.Framework;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// The category attribute files this fixture under form action controls, next to the other form
    /// control fixtures that use the same attribute pairs.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverDynamicDataGridRemoveButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Four remove buttons start in opposite states. One checkbox flips all of them, and a
        /// second round restores them. After a form submit, four more buttons are checked for
        /// states set from form data.
        /// </summary>
        [Test]
        public void VisibiltityTest()
        {
            // Every test in this fixture passes null and false as the trailing RunTest arguments,
            // so a new test should follow the same pattern unless it needs a different runner
            // setup.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
                {
                    RunFlowPage page = new RunFlowPage(driver, "5485dc26-b28d-11e7-9c21-902b34b3b5cb");
                    // The checkbox is the only input the visibility and enablement rules read in
                    // this test; its value decides the state of all four buttons checked below.
                    SilverCheckBox toggle = page.GetComponentByID<SilverCheckBox>("e40dfa67-c3ea-4db2-bdbe-d7e392ced160");
                    SilverDynamicDataGridRemoveButton initiallyVisibleThenHidden=page.GetComponentByID<SilverDynamicDataGridRemoveButton>("171a4df2-f151-441c-b522-6f32537a0a1e");
                    // The loaded check comes first, so a missing control fails with a clear
                    // message rather than inside the visibility or semantic checks.
                    FrameworkUnitTestAssertion.Assert(initiallyVisibleThenHidden.IsLoaded, "Fail: Silver Dynamic Data Remove button is not loaded on the form");
                    FrameworkUnitTestAssertion.Assert(initiallyVisibleThenHidden.IsVisible(), $"Silver Dynamic Data Grid Remove Button: 'Initially Visible then Hidden' is expected to be initially 'visible' but it is not");
                    FrameworkUnitTestAssertion.Assert(initiallyVisibleThenHidden.IsSemantic(), "Fail: Silver Data Grid Remove button is not semantic control.");
                    SilverDynamicDataGridRemoveButton initiallyHiddenThenVisible=page.GetComponentByID<SilverDynamicDataGridRemoveButton>("71fb208e-057b-4600-a14c-4d12e10d93a4");
                    // Hidden is asserted by comparing IsVisible with false, so this passes
                    // immediately at page load with no wait.
                    FrameworkUnitTestAssertion.Assert(initiallyHiddenThenVisible.IsVisible() == false, $"Silver Dynamic Data Grid Remove Button: 'Initially Hidden Then Visible' is expected to be initially 'hidden' but it is not");
                    SilverDynamicDataGridRemoveButton initiallyEnableThenDisable = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("bb5ed6f7-f9c4-4258-be1d-1d07b92fedc0");
                    // Enablement is read through IsDisabled, so the initially enabled button is
                    // asserted by expecting false.
                    FrameworkUnitTestAssertion.Assert(initiallyEnableThenDisable.IsDisabled() == false, $"Silver Dynamic Data Grid Remove Button: 'Initially Enable Then Disable' is expected to be initially 'enable' but it is not");
                    SilverDynamicDataGridRemoveButton initiallyDisableThenEnable = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("01658e79-977b-4383-8444-36430cbf503e");
                    FrameworkUnitTestAssertion.Assert(initiallyDisableThenEnable.IsDisabled(), $"Silver Dynamic Data Grid Remove Button: 'Initially Disable then Enable' is expected to be initially 'disable' but it is not");
                    
                    // The style check runs while this button is still visible and before the
                    // toggle changes any rule state. After the toggle it is expected to be hidden.
                    initiallyVisibleThenHidden.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)","Fail: Override BackGround Color Property on initiallyVisibleThenHidden.");


                    // Setting the checkbox to true should switch each of the four buttons to its
                    // opposite state. The four checks that follow cover the hidden, visible,
                    // disabled and enabled outcomes in that order.
                    toggle.Value = true;

                    // Only this check waits, for up to ten seconds. The next three read state at
                    // once, so they depend on the rules having applied by the time this button is
                    // seen as hidden.
                    FrameworkUnitTestAssertion.Assert(initiallyVisibleThenHidden.IsHiddenWithWait(TimeSpan.FromSeconds(10)), $"Silver Dynamic Data Grid Remove Button: 'Initially Visible then Hidden' is expected to be 'hidden' after visibility rule returns true value, but it is not");
                    FrameworkUnitTestAssertion.Assert(initiallyHiddenThenVisible.IsVisible(), $"Silver Dynamic Data Grid Remove Button: 'Initially Hidden Then Visible' is expected to be 'visible' after visibility rule returns true value, but it is not");
                    FrameworkUnitTestAssertion.Assert(initiallyEnableThenDisable.IsDisabled(), $"Silver Dynamic Data Grid Remove Button: 'Initially Enable Then Disable' is expected to be 'disable' after visibility rule returns true value, but it is not");
                    // Mirrors the initial disabled check: the rule result now enables the button
                    // that started disabled.
                    FrameworkUnitTestAssertion.Assert(initiallyDisableThenEnable.IsDisabled()==false, $"Silver Dynamic Data Grid Remove Button: 'Initially Disable then Enable' is expected to be 'enable' after visibility rule returns true value, but it is not");


                    // Setting the checkbox back to false should return every button to its initial
                    // state. The same kind of wait is repeated below because the change is applied
                    // asynchronously on the page.
                    toggle.Value = false;

                    // Only this check waits, as in the first round. The other three again rely on
                    // the rule pass having finished once this one succeeds.
                    FrameworkUnitTestAssertion.Assert(initiallyVisibleThenHidden.IsVisibleWithWait(TimeSpan.FromSeconds(10)), $"Silver Dynamic Data Grid Remove Button: 'Initially Visible then Hidden' is expected to be 'visible' after visibility rule returns false value, but it is not");
                    FrameworkUnitTestAssertion.Assert(initiallyHiddenThenVisible.IsVisible()==false, $"Silver Dynamic Data Grid Remove Button: 'Initially Hidden Then Visible' is expected to be 'hidden' after visibility rule returns false value, but it is not");
                    FrameworkUnitTestAssertion.Assert(initiallyEnableThenDisable.IsDisabled()==false, $"Silver Dynamic Data Grid Remove Button: 'Initially Enable Then Disable' is expected to be 'enable' after visibility rule returns false value, but it is not");
                    FrameworkUnitTestAssertion.Assert(initiallyDisableThenEnable.IsDisabled(), $"Silver Dynamic Data Grid Remove Button: 'Initially Disable then Enable' is expected to be 'disable' after visibility rule returns false value, but it is not");

                    // The variable named form holds the button that submits the page. The controls
                    // checked after the submit are looked up only once WaitForFormSubmit returns.
                    SilverButton form = page.GetComponentByID<SilverButton>("4ae60bc3-8843-4e9a-8111-959de07ae6c2");
                    form.Click();
                    // Waiting here keeps the following GetComponentByID calls from resolving
                    // against the page as it was before the submit.
                    page.WaitForFormSubmit();

                    SilverDynamicDataGridRemoveButton formVisibilityEnable = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("7329ed2f-bfbb-4278-878b-e15affd1f313");
                    // These wait helpers take no timeout argument, so they use whatever default
                    // the control helpers supply, unlike the ten-second waits above.
                    FrameworkUnitTestAssertion.Assert(formVisibilityEnable.IsEnabledWithWait(), $"Silver Dynamic Data Grid Remove Button: 'Enable' not gets enable from 'form Data' value");
                    SilverDynamicDataGridRemoveButton formVisibilityDisable = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("34b5be8f-f24e-4d73-aaac-a0219055e1e5");
                    FrameworkUnitTestAssertion.Assert(formVisibilityDisable.IsDisabledWithWait(), $"Silver Dynamic Data Grid Remove Button: 'Disable' not gets disable from 'form Data' value");
                    SilverDynamicDataGridRemoveButton formVisibilityVisible = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("d059d665-aff0-4880-9682-a3a0855c9099");
                    FrameworkUnitTestAssertion.Assert(formVisibilityVisible.IsVisibleWithWait(), $"Silver Dynamic Data Grid Remove Button: 'Visible' not gets visible from 'form Data' value");
                    SilverDynamicDataGridRemoveButton formVisibilityHidden = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("80115886-11d1-4b8c-8ad5-f62eba6e5418");
                    // The four form-data controls together cover enabled, disabled, visible and
                    // hidden. Each state is set by form data rather than by the checkbox rule.
                    FrameworkUnitTestAssertion.Assert(formVisibilityHidden.IsHiddenWithWait(), $"Silver Dynamic Data Grid Remove Button: 'Hidden' not gets hidden from 'form Data' value");
                },
                null, false
            );
        }

        /// <summary>
        /// Each button in this flow is configured with a key that fires one action type:
        /// go-to-control, run data flow, run validation and trigger action. Trigger action runs
        /// last because it submits the form.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            // The account total is read through the service layer with the current user context
            // before the browser starts. It becomes the row count the grid must reach after the
            // data flow key runs.
            int totalAccounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent()).Length;
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
                {
                    RunFlowPage page = new RunFlowPage(driver, "5485dc3c-b28d-11e7-9c21-902b34b3b5cb");
                    SilverDynamicDataGridRemoveButton goTo = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("071e4106-242a-4d43-9458-63e235dd6ddd");
                    SilverDynamicDataGridRemoveButton triggerAction = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("0c265a47-ab4a-4b85-ad60-bfc021528df9");
                    FrameworkUnitTestAssertion.Assert(goTo.IsLoaded, "Fail: Data Grid Remove Button as 'goToControl' is not loaded on form");
                    FrameworkUnitTestAssertion.Assert(triggerAction.IsLoaded, "Fail: Data Grid Remove Button as 'triggerAction' is not loaded on form");

                    // Focus is set before every SendKey so the key event reaches this button and
                    // not whatever element held focus before.
                    goTo.SetFocus();
                    goTo.SendKey("A");
                    // Success here means focus moved to the trigger action button, which IsActive
                    // reports.
                    FrameworkUnitTestAssertion.Assert(triggerAction.IsActive(), "Silver Dynamic Data Grid Remove Button: Key triggers not working for 'Go To Control' option, Expected behaviour is focus needs to be shift from 'Go To Control' to 'Trigger Action' data grid remove button after sending keys 'A' to it");

                    SilverDynamicDataGridRemoveButton runDataFlow = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("81f58a92-5326-41ed-800e-093e8856c101");
                    FrameworkUnitTestAssertion.Assert(runDataFlow.IsLoaded, "Fail: Data Grid Remove Button as 'runDataFlow' is not loaded on form");
                    SilverDynamicDataGrid dataGrid3 = page.GetComponentByID<SilverDynamicDataGrid>("748b9d48-c909-41b6-b69f-7d013dd40600");
                    // The grid must start empty; otherwise a non-zero row count after the 'C' key
                    // would not prove that the data flow filled it.
                    FrameworkUnitTestAssertion.Assert(dataGrid3.TotalRowCount() == 0, "Data Grid: Expected to be initially empty, but it is not");

                    runDataFlow.SetFocus();
                    runDataFlow.SendKey("C");
                    // Waits up to ten seconds for the grid row count to match the service total.
                    // For example, if GetAll returned 12 accounts, the grid must show 12 rows.
                    FrameworkUnitTestAssertion.Assert(dataGrid3.TotalRowCountWithWait(totalAccounts,TimeSpan.FromSeconds(10)), "Silver Dynamic Data Grid Remove Button: Key triggers not working for 'Run Data Flow' option, Expected behavior is data grid populated with data after sending keys 'C' to 'Run Data Flow' data grid remove button");

                    SilverDynamicDataGridRemoveButton runValidation = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("98f2f686-ddf6-459f-8e08-ff238ad82481");
                    FrameworkUnitTestAssertion.Assert(runValidation.IsLoaded, "Fail: Data Grid Remove Button as 'runValidation' is not loaded on form");

                    // The row is chosen by its text, and with it selected the validation key is
                    // expected to produce the 'Validation Rule Broken' message.
                    dataGrid3.SelectRow("DESIGNER ACCOUNT");
                    runValidation.SetFocus();
                    runValidation.SendKey("D");
                    FrameworkUnitTestAssertion.Assert(runValidation.HasValidationWithMessage("Validation Rule Broken") == true, "Silver Dynamic Data Grid Remove Button: Key triggers not working for 'Run Validation' option, Expected behaviour is validation should get run after sending keys 'D' to 'Run Validation' data grid remove button");

                    // Here the row is chosen by index instead. After the same 'D' key, every
                    // validation message on the button is expected to clear, so the two runs
                    // differ only in the selected row.
                    dataGrid3.SelectRow(1);
                    runValidation.SetFocus();
                    runValidation.SendKey("D");
                    FrameworkUnitTestAssertion.Assert(runValidation.WaitUntilAllValidationsGone(), "Silver Dynamic Data Grid Remove Button: Key triggers not working for 'Run Validation' option, Expected behaviour is validation should get run after sending keys 'D' to 'Run Validation' data grid remove button");

                    // Trigger action comes after every other check because it submits the form.
                    // After the submit, the label looked up next is the evidence that the submit
                    // happened.
                    triggerAction.SetFocus();
                    triggerAction.SendKey("B");
                    page.WaitForFormSubmit();
                    SilverLabel form = page.GetComponentByID<SilverLabel>("fa8b36f8-5ccd-4c7a-b8d1-f5839d97bfbe");
                    FrameworkUnitTestAssertion.Assert(form.IsLoaded, "Fail: Silver Dynamic Data Grid Remove Button: Key triggers not working for 'Trigger action' option, Expected behaviour is form gets submitted after sending keys 'B' to 'Trigger Action' data grid remove button, but form is not submitted");
                },
                null, false
            );
        }

        /// <summary>
        /// This test reads the button text and its styling: custom fonts on one button, a CSS class
        /// on another and a custom background color on a third. Each style assertion pairs one CSS
        /// property with the value expected in rgba or px form.
        /// </summary>
        [Test]
        public void DisplayAttributesTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
                {
                    RunFlowPage page = new RunFlowPage(driver, "676b1d54-b348-11e7-9c21-902b34b3b5cb");
                    SilverDynamicDataGridRemoveButton customFontButton = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("4d6e2615-5c41-4fb1-97e1-36d33fc85645");
                    FrameworkUnitTestAssertion.Assert(customFontButton.IsLoaded, "Fail: Data Grid Remove Button as 'notUsedFormFonts' is not loaded on the form");
                    SilverDynamicDataGridRemoveButton cssClassButton = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("a1db92b4-fd47-4bfa-a1c0-6d5ae37020aa");
                    FrameworkUnitTestAssertion.Assert(cssClassButton.IsLoaded, "Fail: Data Grid Remove Button as 'cssClass' is not loaded on the form");
                    SilverDynamicDataGridRemoveButton useCustomColorButton = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("0a6836f9-009d-4e8d-ba55-56f2faf19300");
                    FrameworkUnitTestAssertion.Assert(useCustomColorButton.IsLoaded, "Fail: Data Grid Remove Button as 'useBackgroundColor' is not loaded on the form");
                    // The text comparison uses Equals, so it is exact and case-sensitive; the
                    // actual text is appended to the failure message.
                    FrameworkUnitTestAssertion.Assert(customFontButton.Text.Equals("Not Used Form Fonts"), "Silver dynamic data grid remove button: given text does not matched, expected text is 'Not Used Form Fonts' and getting " + customFontButton.Text);
                    customFontButton.AssertButtonStyle("font-style", "italic", "Silver dynamic data grid Remove button: custom Fonts Styles not working, font-style is not applied correctly");
                    customFontButton.AssertButtonStyle("font-size", "15px", "Silver dynamic data grid Remove button: custom Fonts Styles not working, font-size is not applied correctly");
                    customFontButton.AssertButtonStyle("color", "rgba(191, 0, 0, 1)", "Silver dynamic data grid Remove button: custom Fonts Styles not working, color is not applied correctly");
                    // The CSS class button is checked for background, color, font style and font
                    // size, four properties in all, so a change to the class on the form must keep
                    // all four in line.
                    cssClassButton.AssertButtonStyle("background-color", "rgba(127, 255, 212, 1)", "Silver Dynamic Data Grid Remove Button: Css class not working, background-color is not applied correctly");
                    cssClassButton.AssertButtonStyle("color", "rgba(255, 0, 0, 1)", "Silver Dynamic Data Grid Remove Button: Css class not working, color is not applied correctly");
                    cssClassButton.AssertButtonStyle("font-style", "italic", "Silver dynamic data grid Remove button: Css class not working, font-style is not applied correctly");
                    cssClassButton.AssertButtonStyle("font-size", "13px", "Silver dynamic data grid Remove button: Css class not working, font-size is not applied correctly");
                    // Only the background color is asserted for the custom color option; its other
                    // properties are not checked.
                    useCustomColorButton.AssertButtonStyle("background-color", "rgba(227, 209, 241, 1)", "Silver Dynamic Data Grid Remove Button: Use background color option not working, background-color is not applied correctly");
                },
                null, false
            );
        }

        /// <summary>
        /// This test opens the same flow as the display test but signs in with a separate account.
        /// One button is expected to show translated text and the other to keep its default text.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
                {
                    // This RunFlowPage constructor overload takes an account name and password
                    // after the flow identifier, so the page renders for that account rather than
                    // for the default one.
                    RunFlowPage page = new RunFlowPage(driver, "676b1d54-b348-11e7-9c21-902b34b3b5cb", "TRANSLATION ACCOUNT", "<password>");
                    SilverDynamicDataGridRemoveButton buttonTranslated = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("09a979d2-1317-4ab1-a964-5c3f9fa22c3d");
                    SilverDynamicDataGridRemoveButton buttonNonTranslated = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("7efeaf04-1770-4dd9-be8c-f073f7d13074");
                    FrameworkUnitTestAssertion.Assert(buttonTranslated.IsLoaded, $"Fail: Data Grid Remove Button as 'buttonTranslated' is not loaded on the form");
                    FrameworkUnitTestAssertion.Assert(buttonNonTranslated.IsLoaded, $"Fail: Data Grid Remove Button as 'buttonNonTranslated' is not loaded on the form");
                    // The translated button is expected to read 'knopka', while the untranslated
                    // one below keeps 'Button'. Checking both separates a working translation from
                    // text that changed for every control.
                    buttonTranslated.AssertUntilTextMatch("knopka", "Fail: Control 'SilverDynamicDataGridAddButton' is expected to have translated text");
                    buttonNonTranslated.AssertUntilTextMatch("Button", "Fail: Control 'SilverDynamicDataGridAddButton' is not expected to have translated text");
                },
                null, false
            );
        }
    }
}
