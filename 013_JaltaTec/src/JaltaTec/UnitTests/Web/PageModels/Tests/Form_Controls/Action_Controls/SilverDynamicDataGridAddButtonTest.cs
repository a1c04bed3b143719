/*
 * Browser-driven NUnit tests for the dynamic data grid add button. Each test hands a lambda to
 * WebTestRunner.RunTest, which supplies the WebDriver, with useAutoLogin set to false. The lambda
 * opens a flow page by its ID through RunFlowPage, fetches controls with GetComponentByID using
 * component IDs, and checks them with FrameworkUnitTestAssertion. The tests cover rule-driven
 * visibility and enablement, keyboard triggers, display styling and translated text. Inside each
 * test the steps are order-dependent, because every assertion reads the page state left by the
 * actions before it.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using OpenQA.Selenium;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// Tags the fixture with a category and sub-category pair through FrameworkUnitTestCategory;
    /// the class derives from BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverDynamicDataGridAddButtonTest : BaseUnitTest
    {
        /// <summary>
        /// One checkbox drives four buttons whose rules come in inverted pairs: visible then
        /// hidden, hidden then visible, enabled then disabled, disabled then enabled. The test
        /// checks the initial state, the state after the checkbox is set true, the state after it
        /// is set false, and then the states on the form reached after submit.
        /// </summary>
        [Test]
        public void VisibiltityTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The flow ID selects which form the browser runs; the component IDs fetched below
                // must exist on that form.
                var uiForm = new RunFlowPage(driver, "fed12405-b288-11e7-9c21-902b34b3b5cb");

                // Get all components
                var displayControl = uiForm.GetComponentByID<SilverCheckBox>("e40dfa67-c3ea-4db2-bdbe-d7e392ced160");
                // This first button is checked with the immediate IsVisible, while the other three
                // use the WithWait variants with a 10-second limit.
                var button = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("369a6546-a4fa-4fe7-964f-ef2f60bf2639"); // Button - Visible Then Hidden
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Silver Dynamic Data Add button is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(button.IsVisible(),
                    $"Silver Dynamic Data Grid Add Button: 'Initially Visible then Hidden' is expected to be initially 'visible' but it is not");
                // IsSemantic is asserted only on this button, not on the other three.
                FrameworkUnitTestAssertion.Assert(button.IsSemantic(), "Fail: Silver Data Grid Add button is not semantic control.");
                var button2 = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("57855392-9d68-4f1c-8f79-7c7a6f577713"); // Button - Hidden Then Visible
                FrameworkUnitTestAssertion.Assert(button2.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    $"Silver Dynamic Data Grid Add Button: 'Initially Hidden Then Visible' is expected to be initially 'hidden' but it is not");
                var button3 = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("32f01a22-67b9-47d3-8bae-7410f64194a4"); // Button - Enable Then Disable
                FrameworkUnitTestAssertion.Assert(button3.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    $"Silver Dynamic Data Grid Add Button: 'Initially Enable Then Disable' is expected to be initially 'enable' but it is not");
                var button4 = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("13225993-ce1d-46b9-885d-476bc3585777"); // Button - Disable Then Enable
                FrameworkUnitTestAssertion.Assert(button4.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    $"Silver Dynamic Data Grid Add Button: 'Initially Disable then Enable' is expected to be initially 'disable' but it is not");
                // The style check runs while this button is still visible, before the checkbox
                // hides it.
                button.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", $"Fail: Override BackGround Color Property on initiallyVisibleThenHidden.");
                
                // Set value on control and assert
                displayControl.Value = true;
                // Setting the checkbox true should flip every pair. The first button hides, the
                // second shows, the third disables and the fourth enables. The messages speak of
                // the visibility rule for all four, including the two enablement cases.
                FrameworkUnitTestAssertion.Assert(button.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    $"Silver Dynamic Data Grid Add Button: 'Initially Visible then Hidden' is expected to be 'hidden' after visibility rule returns true value, but it is not");
                FrameworkUnitTestAssertion.Assert(button2.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    $"Silver Dynamic Data Grid Add Button: 'Initially Hidden Then Visible' is expected to be 'visible' after visibility rule returns true value, but it is not");
                FrameworkUnitTestAssertion.Assert(button3.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    $"Silver Dynamic Data Grid Add Button: 'Initially Enable Then Disable' is expected to be 'disable' after visibility rule returns true value, but it is not");
                FrameworkUnitTestAssertion.Assert(button4.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    $"Silver Dynamic Data Grid Add Button: 'Initially Disable then Enable' is expected to be 'enable' after visibility rule returns true value, but it is not");

                // Setting the checkbox back to false must restore all four initial states. This
                // shows the rules are evaluated again on each change, not applied once.
                displayControl.Value = false;
                FrameworkUnitTestAssertion.Assert(button.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    $"Silver Dynamic Data Grid Add Button: 'Initially Visible then Hidden' is expected to be 'visible' after visibility rule returns false value, but it is not");
                FrameworkUnitTestAssertion.Assert(button2.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    $"Silver Dynamic Data Grid Add Button: 'Initially Hidden Then Visible' is expected to be 'hidden' after visibility rule returns false value, but it is not");
                FrameworkUnitTestAssertion.Assert(button3.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    $"Silver Dynamic Data Grid Add Button: 'Initially Enable Then Disable' is expected to be 'enable' after visibility rule returns false value, but it is not");
                FrameworkUnitTestAssertion.Assert(button4.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    $"Silver Dynamic Data Grid Add Button: 'Initially Disable then Enable' is expected to be 'disable' after visibility rule returns false value, but it is not");

                // Submit and assert
                var submitButton = uiForm.GetComponentByID<SilverButton>("4ae60bc3-8843-4e9a-8111-959de07ae6c2");
                // Submitting leaves the current form, so WaitForFormSubmit must finish before any
                // control on the next form is looked up.
                submitButton.Click();
                uiForm.WaitForFormSubmit();
                // The same component IDs are fetched again on the same page object rather than
                // reusing button to button4. Those earlier handles belong to the form as it was
                // before submission.
                var form2Button = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("32f01a22-67b9-47d3-8bae-7410f64194a4"); // Button - Enable Then Disable
                // These waits pass no timeout argument. The expected states are set by the form
                // data passed on at submit: enabled, disabled, visible and hidden, in that order.
                FrameworkUnitTestAssertion.Assert(form2Button.IsEnabledWithWait(), "Silver Dynamic Data Grid Add Button: 'Enable' not gets enable from 'form Data' value");
                var form2Button2 = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("13225993-ce1d-46b9-885d-476bc3585777"); // Button - Disable Then Enable
                FrameworkUnitTestAssertion.Assert(form2Button2.IsDisabledWithWait(), "Silver Dynamic Data Grid Add Button: 'Disable' not gets disable from 'form Data' value");
                var form2Button3 = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("369a6546-a4fa-4fe7-964f-ef2f60bf2639"); // Button - Visible Then Hidden
                FrameworkUnitTestAssertion.Assert(form2Button3.IsVisibleWithWait(), "Silver Dynamic Data Grid Add Button: 'Visible' not gets visible from 'form Data' value");
                var form2Button4 = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("57855392-9d68-4f1c-8f79-7c7a6f577713"); // Button - Hidden Then Visible
                FrameworkUnitTestAssertion.Assert(form2Button4.IsHiddenWithWait(), "Silver Dynamic Data Grid Add Button: 'Hidden' not gets hidden from 'form Data' value");
            }, useAutoLogin: false);
        }

        /// <summary>
        /// Four buttons are each bound to a key: A goes to another control, B triggers an action, C
        /// runs a data flow and D runs a validation. The test sends each key to its focused button
        /// and checks the effect. Trigger action goes last because it submits the form.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            // Counts the accounts through the service layer under the current user context before
            // the browser starts. The Run Data Flow step expects the grid to end with exactly this
            // many rows.
            var totalAccounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent()).Length;


            WebTestRunner.RunTest((driver) =>
            {
                // This form uses the same button component IDs as the visibility test, but here
                // each ID plays a different trigger role.
                var uiForm = new RunFlowPage(driver, "e3fb3f76-b28b-11e7-9c21-902b34b3b5cb");
                var button = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("369a6546-a4fa-4fe7-964f-ef2f60bf2639"); // Button - Go to control
                var button2 = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("57855392-9d68-4f1c-8f79-7c7a6f577713"); // Button - Trigger action
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Data Grid Add Button as 'goToControl' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(button2.IsLoaded, "Fail: Data Grid Add Button as 'triggerAction' is not loaded on form");


                //Go To Control Key Trigger
                button.SetFocus();
                // The key is sent to the focused Go To Control button. Success means focus moves
                // to button2, which IsActive checks.
                button.SendKey("A");
                FrameworkUnitTestAssertion.Assert(button2.IsActive(), $"Silver Dynamic Data Grid Add Button: Key triggers not working for 'Go To Control' option, Expected " +
                                                                      $"behaviour is focus needs to be shift from 'Go To Control' to 'Trigger Action' data grid add button after sending keys 'A' to it");

                //Run Data Flow Key Trigger
                var button3 = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("32f01a22-67b9-47d3-8bae-7410f64194a4"); // Button - Run Data Flow
                FrameworkUnitTestAssertion.Assert(button3.IsLoaded, "Fail: Data Grid Add Button as 'runDataFlow' is not loaded on form");

                // The grid must start empty, so that a later row count equal to totalAccounts can
                // only come from the data flow triggered by C.
                var dataGrid = uiForm.GetComponentByID<SilverDynamicDataGrid>("748b9d48-c909-41b6-b69f-7d013dd40600");
                FrameworkUnitTestAssertion.Assert(dataGrid.TotalRowCount() == 0, $"Data Grid: Expected to be initially empty, but it is not");

                button3.SetFocus();
                button3.SendKey("C");
                // Waits up to 10 seconds for the row count to equal totalAccounts exactly. For
                // example, if the service returned 5 accounts, the grid must reach 5 rows.
                FrameworkUnitTestAssertion.Assert(dataGrid.TotalRowCountWithWait(totalAccounts, TimeSpan.FromSeconds(10)), $"Silver Dynamic Data Grid Add Button: Key " +
                                                                                                                            $"triggers not working for 'Run Data Flow' option, Expected behavior is data grid populated with data after sending keys 'C' to 'Run Data Flow' " +
                                                                                                                            $"data grid add button");

                //Validation Trigger
                var button4 = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("13225993-ce1d-46b9-885d-476bc3585777"); // Button - Run Validation
                FrameworkUnitTestAssertion.Assert(button4.IsLoaded, "Fail: Data Grid Add Button as 'runValidation' is not loaded on form");
                // The validation result depends on the selected row. With the row matching
                // "DESIGNER ACCOUNT" selected, pressing D must show the message "Validation Rule
                // Broken" on the button.
                dataGrid.SelectRow("DESIGNER ACCOUNT");
                button4.SetFocus();
                button4.SendKey("D");
                FrameworkUnitTestAssertion.Assert(button4.HasValidationWithMessage("Validation Rule Broken"), $"Silver Dynamic Data Grid Add Button: Key triggers not working for 'Run Validation' option, " +
                                                                                                                       $"Expected behaviour is validation should get run after sending keys 'D' to 'Run Validation' data grid add button");

                // Selecting the row at index 1 and pressing D again must clear all validations.
                // Focus is set again before each SendKey, because selecting a row goes through the
                // grid, not the button.
                dataGrid.SelectRow(1);
                button4.SetFocus();
                button4.SendKey("D");
                FrameworkUnitTestAssertion.Assert(button4.WaitUntilAllValidationsGone(), $"Silver Dynamic Data Grid Add Button: Key triggers not working for 'Run Validation' option, " +
                                                                                                   $"Expected behaviour is validation should get run after sending keys 'D' to 'Run Validation' data grid add button");

                //Trigger action key trigger
                button2.SetFocus();
                // B submits the form, so WaitForFormSubmit must finish before the label is looked
                // up. That label being loaded is the only evidence that submission happened.
                button2.SendKey("B");
                uiForm.WaitForFormSubmit();
                var label = uiForm.GetComponentByID<SilverLabel>("fa8b36f8-5ccd-4c7a-b8d1-f5839d97bfbe"); // Form Label
                FrameworkUnitTestAssertion.Assert(label.IsLoaded, $"Fail: Silver Dynamic Data Grid Add Button: Key triggers not working for 'Trigger action' option, " +
                                                                  $"Expected behaviour is form gets submitted after sending keys 'B' to 'Trigger Action' data grid add button, but form is not submitted");
            }, useAutoLogin: false);
        }

        /// <summary>
        /// Three buttons on one form are checked for display attributes. The first tests its text
        /// and custom font settings, the second tests styling from a CSS class, and the third tests
        /// the background colour option.
        /// </summary>
        [Test]
        public void DisplayAttributesTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var uiForm = new RunFlowPage(driver, "bc1f8103-b341-11e7-9c21-902b34b3b5cb");
                var btn = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("369a6546-a4fa-4fe7-964f-ef2f60bf2639"); // Button - Not Used Form Fonts
                FrameworkUnitTestAssertion.Assert(btn.IsLoaded, "Fail: Data Grid Add Button as 'notUsedFormFonts' is not loaded on the form");
                var btn2 = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("57855392-9d68-4f1c-8f79-7c7a6f577713"); // Button - Css Class
                FrameworkUnitTestAssertion.Assert(btn2.IsLoaded, "Fail: Data Grid Add Button as 'cssClass' is not loaded on the form");
                var btn3 = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("32f01a22-67b9-47d3-8bae-7410f64194a4"); // Button - Use Background Color
                FrameworkUnitTestAssertion.Assert(btn3.IsLoaded, "Fail: Data Grid Add Button as 'useBackgroundColor' is not loaded on the form");

                //Assert given text styles
                FrameworkUnitTestAssertion.Assert(btn.Text == "Not Used Form Font", "Silver dynamic data grid add button: given text not matched, expected text is 'Not Used Form Font' and getting " + btn.Text);

                //Assert custom font styles
                btn.AssertButtonStyle("font-style", "italic", "Silver dynamic data grid add button: custom Fonts Styles not working, font-style is not applied correctly");
                btn.AssertButtonStyle("font-size", "15px", "Silver dynamic data grid add button: custom Fonts Styles not working, font-size is not applied correctly");
                // Expected colours are written as rgba strings with an alpha of 1, for example
                // rgba(191, 0, 0, 1). A colour changed on the form needs the same notation here.
                btn.AssertButtonStyle("color", "rgba(191, 0, 0, 1)", "Silver dynamic data grid add button: custom Fonts Styles not working, color is not applied correctly");

                //Assert CSS class
                btn2.AssertButtonStyle("background-color", "rgba(127, 255, 212, 1)", "Silver dynamic data grid add button: Css class not working, background-color is not applied correctly");
                btn2.AssertButtonStyle("color", "rgba(255, 0, 0, 1)", "Silver dynamic data grid add button: Css class not working, color is not applied correctly");
                btn2.AssertButtonStyle("font-style", "italic", "Silver dynamic data grid add button: Css class not working, font-style is not applied correctly");
                btn2.AssertButtonStyle("font-size", "13px", "Silver dynamic data grid add button: Css class not working, font-size is not applied correctly");

                //Assert background color
                btn3.AssertButtonStyle("background-color", "rgba(227, 209, 241, 1)", "Silver dynamic data grid add button: Use background color option not working, background-color is not applied correctly");
            }, useAutoLogin: false);
        }

        /// <summary>
        /// Checks that one button's text is translated and another's is not.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the same flow as DisplayAttributesTest but passes the extra argument
                // "TRANSLATION ACCOUNT". The two buttons fetched below use IDs that the display
                // test does not use.
                var uiForm = new RunFlowPage(driver, "bc1f8103-b341-11e7-9c21-902b34b3b5cb", "TRANSLATION ACCOUNT");
                var button = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("7b325c76-1882-4c3c-ac7b-8d2ca1240415"); // Button - Translation
                var button2 = uiForm.GetComponentByID<SilverDynamicDataGridAddButton>("e3a5e499-2211-43be-8b39-7051d20a5ab0"); // Button - Non Translation
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Data Grid Add Button as 'buttonTranslated' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(button2.IsLoaded, "Fail: Data Grid Add Button as 'buttonNonTranslated' is not loaded on the form");

                // AssertUntilTextMatch checks until the text matches. The translated button must
                // show "knopka", while the non-translated button must keep "Button".
                button.AssertUntilTextMatch("knopka", $"Fail: Control 'SilverDynamicDataGridAddButton' is expected to have translated text");
                button2.AssertUntilTextMatch("Button", $"Fail: Control 'SilverDynamicDataGridAddButton' is not expected to have translated text");
            }, useAutoLogin: false);
        }
    }
}
