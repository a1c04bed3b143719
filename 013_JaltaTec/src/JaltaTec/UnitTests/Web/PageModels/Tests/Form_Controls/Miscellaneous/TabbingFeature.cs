/*
 * Runs NUnit browser tests that check the keyboard tab order of form controls in five tests,
 * grouped as input, list, action, file and end-form controls. Each test hands a lambda to
 * WebTestRunner.RunTest and builds a RunFlowPage with the driver it receives. It then waits for
 * the portal spinner, fetches the controls by component identifier and, for nearly all of them,
 * asserts IsLoaded. Next it asserts which control holds focus, calls Tabout on it and checks the
 * next one, until focus wraps back to the first control. The input test also submits its form and
 * repeats a short walk on a second form that focuses nothing at load.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling;
using JaltaTec.UnitTests.Web.PageModels.End_Form_Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Miscellaneous {

    /// <summary>
    /// The category attribute files these tests under form controls for the test framework.
    /// TestFixture lets NUnit discover the class, and each Test attribute below marks one
    /// independent walk over a single form.
    /// </summary>
    [FrameworkUnitTestCategoryAttribute("Form Controls")]
    [TestFixture]

    public class TabbingFeature : BaseUnitTest {

        /// <summary>
        /// Walks focus through fourteen input controls in order and checks that it wraps from the
        /// button back to the first control. It then submits the form with the button and checks
        /// focus on a second form that does not focus anything at load. Both forms run inside one
        /// RunTest call, so the second half depends on the first half's submit going through.
        /// </summary>
        [Test]
        public void InputControlTabbingTest() {
            // Everything runs inside the lambda handed to WebTestRunner.RunTest, which supplies
            // the Selenium driver. The driver is used only to build the RunFlowPage. Every later
            // lookup and action goes through that page object or the controls it returns.
            WebTestRunner.RunTest((driver) =>
            {
                // The string names the flow to open. If it is changed, every component identifier
                // below must match controls on the new form, or the load assertions fail first.
                RunFlowPage RFPage = new RunFlowPage(driver, "6e627518-2c1d-11e8-9bde-902b34b816c8");
                // WaitForPortalSpinner comes right after the page is built and before the first
                // lookup, so controls are searched for only once the spinner wait has returned.
                // The other four tests keep the same order.
                RFPage.WaitForPortalSpinner();

                // Each control is fetched by its component identifier and checked with IsLoaded
                // before any focus check, so a missing control fails with a "not loaded" message
                // rather than as a focus failure further down. The variables are declared in the
                // same order as the expected tab order.
                SilverAdvancedMaskedTextBox silverAdvancedMaskedTextBox = RFPage.GetComponentByID<SilverAdvancedMaskedTextBox>("cccbbe1e-1d51-4702-86d5-7a14a5f3e3a7");
                FrameworkUnitTestAssertion.Assert(silverAdvancedMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox is not loaded on form.");

                SilverCheckBox silverCheckBox = RFPage.GetComponentByID<SilverCheckBox>("0a2b5f3c-5e2a-40a3-8cdc-150ececce0e8");
                FrameworkUnitTestAssertion.Assert(silverCheckBox.IsLoaded, "Fail: SilverCheckBox is not loaded on form.");

                SilverDatePicker silverDatePicker = RFPage.GetComponentByID<SilverDatePicker>("cdfe8bc4-d692-482d-9de3-7e56c23c06b5");
                FrameworkUnitTestAssertion.Assert(silverDatePicker.IsLoaded, "Fail: silverDatePicker is not loaded on form.");

                SilverDateTimePicker silverDateTimePicker = RFPage.GetComponentByID<SilverDateTimePicker>("ecb48b09-d2f5-4814-b1fc-d9db65534af0");
                FrameworkUnitTestAssertion.Assert(silverDateTimePicker.IsLoaded, "Fail: silverDateTimePicker is not loaded on form.");

                SilverNumberBox silverNumberBox = RFPage.GetComponentByID<SilverNumberBox>("503b3cfd-5f08-4e7a-8666-cc11f0215337");
                FrameworkUnitTestAssertion.Assert(silverNumberBox.IsLoaded, "Fail: silverNumberBox is not loaded on form.");

                SilverNumberSpinner silverNumberSpinner = RFPage.GetComponentByID<SilverNumberSpinner>("303e882f-066f-4665-ab35-bea8e3536584");
                FrameworkUnitTestAssertion.Assert(silverNumberSpinner.IsLoaded, "Fail: silverNumberSpinner is not loaded on form.");

                SilverPasswordBox silverPasswordBox = RFPage.GetComponentByID<SilverPasswordBox>("41970a1c-facf-453e-a931-1f632422cdeb");
                FrameworkUnitTestAssertion.Assert(silverPasswordBox.IsLoaded, "Fail: silverPasswordBox is not loaded on form.");

                SilverRichTextbox silverRichTextbox = RFPage.GetComponentByID<SilverRichTextbox>("8deb3d6f-b5e1-46fe-a359-6416fe12eac8");
                FrameworkUnitTestAssertion.Assert(silverRichTextbox.IsLoaded, "Fail: silverRichTextbox is not loaded on form.");

                SilverTextArea silverTextArea = RFPage.GetComponentByID<SilverTextArea>("af0aab2e-8170-4bfc-99cd-fae316dbb145");
                FrameworkUnitTestAssertion.Assert(silverTextArea.IsLoaded, "Fail: silverTextArea is not loaded on form.");

                SilverTextBox silverTextBox = RFPage.GetComponentByID<SilverTextBox>("2dd91d4e-dbbd-402e-ae4e-025ab6b44567");
                FrameworkUnitTestAssertion.Assert(silverTextBox.IsLoaded, "Fail: silverTextBox is not loaded on form.");

                SilverCalendar silverCalendar = RFPage.GetComponentByID<SilverCalendar>("b45ffdb4-d528-4ca7-bd7f-bcd38e037b09");
                FrameworkUnitTestAssertion.Assert(silverCalendar.IsLoaded, "Fail: silverCalendar is not loaded on form.");

                SilverTimePicker silverTimePicker = RFPage.GetComponentByID<SilverTimePicker>("2415e3b7-4b75-4be4-a846-afbf0f661d84");
                FrameworkUnitTestAssertion.Assert(silverTimePicker.IsLoaded, "Fail: silverTimePicker is not loaded on form.");

                SilverCurrencyBox silverCurrencyBox = RFPage.GetComponentByID<SilverCurrencyBox>("258c421d-a5be-4e9f-95ee-d73e8c1d272a");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBox.IsLoaded, "Fail: silverCurrencyBox is not loaded on form.");

                SilverButton silverButton = RFPage.GetComponentByID<SilverButton>("2cc6eac3-930d-44b5-9048-9f0641eaf3d4");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton is not loaded on form.");

                // The chain starts without any click: the masked text box must already hold focus
                // after load. IsActiveWithWait gives the page time to apply that initial focus. If
                // the form-level auto-focus setting changed, this first assertion is the one that
                // fails.
                FrameworkUnitTestAssertion.Assert(silverAdvancedMaskedTextBox.IsActiveWithWait(), "Fail: silverAdvancedMaskedTextBox control with tabIndex-1 does not have focus on form load even when 'Auto Focus First Control' is set to true at form level.");
                // From here each step is the same pair: assert that the expected control is
                // focused, then call Tabout on it, so the next assertion checks where focus went.
                // Reordering the controls on the form means reordering these pairs to match.
                silverAdvancedMaskedTextBox.Tabout();

                // Unlike the list, action and file tests, this walk never asserts that the control
                // just left has lost focus. It checks only that the next control gained it, and it
                // waits with IsActiveWithWait at every step.
                FrameworkUnitTestAssertion.Assert(silverCheckBox.IsActiveWithWait(), "Fail: silverCheckBox control does not get focused after tabbing out from silverAdvancedMaskedTextBox control.");
                silverCheckBox.Tabout();

                // The date picker and the date-time picker each take a single Tabout to pass focus
                // on, the same as a plain text box. No extra key is sent to leave them.
                FrameworkUnitTestAssertion.Assert(silverDatePicker.IsActiveWithWait(), "Fail: silverDatePicker control does not get focused after tabbing out from silverCheckBox control.");
                silverDatePicker.Tabout();

                FrameworkUnitTestAssertion.Assert(silverDateTimePicker.IsActiveWithWait(), "Fail: silverDateTimePicker control does not get focused after tabbing out from silverDatePicker control.");
                silverDateTimePicker.Tabout();

                FrameworkUnitTestAssertion.Assert(silverNumberBox.IsActiveWithWait(), "Fail: silverNumberBox control does not get focused after tabbing out from silverDateTimePicker control.");
                silverNumberBox.Tabout();

                FrameworkUnitTestAssertion.Assert(silverNumberSpinner.IsActiveWithWait(), "Fail: silverNumberSpinner control does not get focused after tabbing out from silverNumberBox control.");
                silverNumberSpinner.Tabout();

                FrameworkUnitTestAssertion.Assert(silverPasswordBox.IsActiveWithWait(), "Fail: silverPasswordBox control does not get focused after tabbing out from silverNumberSpinner control.");
                silverPasswordBox.Tabout();

                // The rich text box is left with Tabout like every other input here. The next
                // assertion therefore expects the tab to move focus on to the text area rather
                // than stay inside the editor.
                FrameworkUnitTestAssertion.Assert(silverRichTextbox.IsActiveWithWait(), "Fail: silverRichTextbox control does not get focused after tabbing out from silverPasswordBox control.");
                silverRichTextbox.Tabout();

                FrameworkUnitTestAssertion.Assert(silverTextArea.IsActiveWithWait(), "Fail: silverTextArea control does not get focused after tabbing out from silverRichTextbox control.");
                silverTextArea.Tabout();

                FrameworkUnitTestAssertion.Assert(silverTextBox.IsActiveWithWait(), "Fail: silverTextBox control does not get focused after tabbing out from silverTextArea control.");
                silverTextBox.Tabout();

                // The calendar sits in the chain like the text inputs, and one Tabout is expected
                // to move focus past it to the time picker.
                FrameworkUnitTestAssertion.Assert(silverCalendar.IsActiveWithWait(), "Fail: silverCalendar control does not get focused after tabbing out from silverTextBox control.");
                silverCalendar.Tabout();

                FrameworkUnitTestAssertion.Assert(silverTimePicker.IsActiveWithWait(), "Fail: silverTimePicker control does not get focused after tabbing out from silverCalendar control.");
                silverTimePicker.Tabout();

                FrameworkUnitTestAssertion.Assert(silverCurrencyBox.IsActiveWithWait(), "Fail: silverCurrencyBox control does not get focused after tabbing out from silverTimePicker control.");
                silverCurrencyBox.Tabout();

                // The button is the fourteenth and last tab stop on this form, after the currency
                // box.
                FrameworkUnitTestAssertion.Assert(silverButton.IsActiveWithWait(), "Fail: silverButton control does not get focused after tabbing out from silverTimePicker control.");
                silverButton.Tabout();

                // After the last control, focus is expected to cycle back to the masked text box,
                // the first stop, instead of leaving the form. This wrap-around is checked before
                // anything is clicked.
                FrameworkUnitTestAssertion.Assert(silverAdvancedMaskedTextBox.IsActiveWithWait(), "Fail: silverAdvancedMaskedTextBox control does not get focused after tabbing out from silverTimePicker control.");
                // Clicking the button moves on to the next form. The click is made while focus
                // sits on the masked text box, so it does not rely on the button being focused.
                silverButton.Click();

                // The lookups that follow are for the second form, so waiting for the submit first
                // keeps them from running while the first form is still shown.
                RFPage.WaitForFormSubmit();

                // Only two controls are used on the second form, a text box and a button, and both
                // are checked for load before focus is tested.
                SilverTextBox silverTextBox2 = RFPage.GetComponentByID<SilverTextBox>("70b2c012-597f-43db-8ac4-4da8564ffd0e");
                FrameworkUnitTestAssertion.Assert(silverTextBox2.IsLoaded, "Fail: silverCurrencyBox is not loaded on 2nd form.");

                // silverButton is reassigned here, so from this point it refers to the second
                // form's button, not the one clicked above. Code placed after this line that needs
                // the first form's button would need its own variable.
                silverButton = RFPage.GetComponentByID<SilverButton>("bb9f3f2c-97ec-4b1d-b1dd-e90af5a98f65");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton is not loaded on 2nd form.");

                // These two checks call IsActive without a wait and are negated. They assert that
                // at load neither control on the second form has focus, the opposite of the first
                // form's start.
                FrameworkUnitTestAssertion.Assert(!silverButton.IsActive(), "Fail: SilverButton control with tabIndex-1 have focus on form load even when 'Auto Focus First Control' is set to false at form level.");

                FrameworkUnitTestAssertion.Assert(!silverTextBox2.IsActive(), "Fail: SilverTextBox control with tabIndex-2 have focus on form load even when 'Auto Focus First Control' is set to false at form level.");

                // Because nothing is focused at load, the walk has to be started by hand. SetFocus
                // puts focus on the text box, and IsActiveWithWait confirms it took before any
                // tabbing.
                silverTextBox2.SetFocus();
                FrameworkUnitTestAssertion.Assert(silverTextBox2.IsActiveWithWait(), "Fail: SilverTextBox control with tabIndex-2 have focus when clicked on it.");

                // With two tab stops on this form, one Tabout from the text box is expected to
                // reach the button, and one more from the button to come back to the text box.
                // This pair therefore checks both the forward step and the wrap-around.
                silverTextBox2.Tabout();
                FrameworkUnitTestAssertion.Assert(silverButton.IsActiveWithWait(), "Fail: SilverButton control does not get focused after tabbing out from SilverTextBox control.");

                silverButton.Tabout();
                // The return to the text box is the last assertion; the test ends with focus there
                // and the second form is not submitted.
                FrameworkUnitTestAssertion.Assert(silverTextBox2.IsActiveWithWait(), "Fail: SilverTextBox control does not get focused after tabbing out from SilverButton control.");
            });
        }

        /// <summary>
        /// Follows the same pattern as the input test, but for ten list-style controls ending on a
        /// button, and checks the wrap back to the auto-complete box. Each step checks both sides:
        /// the control just left is no longer active and the next one is. There is no second form
        /// and nothing is clicked.
        /// </summary>
        [Test]
        public void ListControlTabbingTest() {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage RFPage = new RunFlowPage(driver, "19c6e6bf-2cf9-11e8-9bdf-902b34b816c8");
                // As in every test in this class, the spinner wait comes before the first
                // component lookup.
                RFPage.WaitForPortalSpinner();

                // The auto-complete box is the first tab stop and the one that focus must return
                // to at the end.
                SilverAutoCompleteBox silverAutoCompleteBox = RFPage.GetComponentByID<SilverAutoCompleteBox>("b01adb9d-0d0b-438d-855f-c93d821a9f22");
                FrameworkUnitTestAssertion.Assert(silverAutoCompleteBox.IsLoaded(), "Fail: silverAutoCompleteBox is not loaded on form.");

                SilverCheckBoxList silverCheckBoxList = RFPage.GetComponentByID<SilverCheckBoxList>("71120ca2-28ce-4b29-add8-ad3378a1ff31");
                FrameworkUnitTestAssertion.Assert(silverCheckBoxList.IsLoaded, "Fail: silverCheckBoxList is not loaded on form.");

                SilverCombo silverCombo = RFPage.GetComponentByID<SilverCombo>("71ec6e1b-049c-4abd-8b74-d55d67a1b88b");
                FrameworkUnitTestAssertion.Assert(silverCombo.IsLoaded, "Fail: silverCombo is not loaded on form.");

                SilverDropDownButton silverDropDownButton = RFPage.GetComponentByID<SilverDropDownButton>("d058cd2d-517a-4316-b434-704b1581bfde");
                FrameworkUnitTestAssertion.Assert(silverDropDownButton.IsLoaded, "Fail: silverDropDownButton is not loaded on form.");

                SilverList silverList = RFPage.GetComponentByID<SilverList>("be3d697c-f457-48fc-8e37-7be4765a60c9");
                FrameworkUnitTestAssertion.Assert(silverList.IsLoaded, "Fail: silverList is not loaded on form.");

                SilverRadioButtonList silverRadioButtonList = RFPage.GetComponentByID<SilverRadioButtonList>("eeb86728-23b4-4a3e-a9a4-478e928e3660");
                FrameworkUnitTestAssertion.Assert(silverRadioButtonList.IsLoaded, "Fail: silverRadioButtonList is not loaded on form.");

                SilverSortableCheckBoxList silverSortableCheckBoxList = RFPage.GetComponentByID<SilverSortableCheckBoxList>("72eb99e2-922e-4a1e-8c5b-7dc1c7769974");
                FrameworkUnitTestAssertion.Assert(silverSortableCheckBoxList.IsLoaded, "Fail: silverSortableCheckBoxList is not loaded on form.");

                SilverMultiSelectDropdown silverMultiSelectDropdown = RFPage.GetComponentByID<SilverMultiSelectDropdown>("42f9600c-3452-4eb4-9fef-610f6777be13");
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdown.IsLoaded, "Fail: silverMultiSelectDropdown is not loaded on form.");

                // AccountAndGroupList is the only type here without the Silver prefix. It is
                // looked up and checked the same way as the others and sits between the
                // multi-select drop-down and the button in the chain.
                AccountAndGroupList accountAndGroupList = RFPage.GetComponentByID<AccountAndGroupList>("ec9119e6-fb45-4731-8545-b9aef2a174bb");
                FrameworkUnitTestAssertion.Assert(accountAndGroupList.IsLoaded, "Fail: accountAndGroupList is not loaded on form.");

                // The button is the tenth and last stop before focus wraps to the auto-complete
                // box.
                SilverButton silverButton = RFPage.GetComponentByID<SilverButton>("e4c9e80c-84bf-45c2-95d5-c5bd15f765a9");
                // Only this first check waits. Every later check in this test uses IsActive
                // straight after the preceding Tabout, so those steps expect focus to have moved
                // by the time Tabout returns.
                FrameworkUnitTestAssertion.Assert(silverAutoCompleteBox.IsActiveWithWait(), "Fail: silverAutoCompleteBox control with tabIndex-1 does not have focus on form load.");
                silverAutoCompleteBox.Tabout();

                // Each step after a Tabout makes two checks: first that the control just left has
                // lost focus, then that the next control has it. A Tabout that leaves focus in
                // place is reported with its own message.
                FrameworkUnitTestAssertion.Assert(!silverAutoCompleteBox.IsActive(), "Fail: silverAutoCompleteBox control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverCheckBoxList.IsActive(), "Fail: silverCheckBoxList control does not get focused after tabbing out from silverAutoCompleteBox control.");
                silverCheckBoxList.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverCheckBoxList.IsActive(), "Fail: silverCheckBoxList control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverCombo.IsActive(), "Fail: silverCombo control does not get focused after tabbing out from silverCheckBoxList control.");
                silverCombo.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverCombo.IsActive(), "Fail: silverCombo control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverDropDownButton.IsActive(), "Fail: silverDropDownButton control does not get focused after tabbing out from silverCombo control.");
                silverDropDownButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverDropDownButton.IsActive(), "Fail: silverDropDownButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverList.IsActive(), "Fail: silverList control does not get focused after tabbing out from silverDropDownButton control.");
                silverList.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverList.IsActive(), "Fail: silverList control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverRadioButtonList.IsActive(), "Fail: silverRadioButtonList control does not get focused after tabbing out from silverList control.");
                silverRadioButtonList.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverRadioButtonList.IsActive(), "Fail: silverRadioButtonList control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverSortableCheckBoxList.IsActive(), "Fail: silverSortableCheckBoxList control does not get focused after tabbing out from silverRadioButtonList control.");
                silverSortableCheckBoxList.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverSortableCheckBoxList.IsActive(), "Fail: silverSortableCheckBoxList control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdown.IsActive(), "Fail: silverMultiSelectDropdown control does not get focused after tabbing out from silverSortableCheckBoxList control.");
                silverMultiSelectDropdown.Text = OpenQA.Selenium.Keys.Tab;  // Sent Tab key because the drop down is still open and we need to close it before we can tabout

                // No Tabout call is made for the multi-select drop-down: the Tab key assigned as
                // Text is the only key sent. These checks expect that one key both to have left
                // the drop-down and to have put focus on accountAndGroupList.
                FrameworkUnitTestAssertion.Assert(!silverMultiSelectDropdown.IsActive(), "Fail: silverMultiSelectDropdown control still have focus on it even after tabbing out from it.");

                FrameworkUnitTestAssertion.Assert(accountAndGroupList.IsActive(), "Fail: accountAndGroupList control does not get focused after tabbing out from silverMultiSelectDropdown control.");
                // accountAndGroupList is left with the normal Tabout, so the special Tab handling
                // applies only to the multi-select drop-down.
                accountAndGroupList.Tabout();

                FrameworkUnitTestAssertion.Assert(!accountAndGroupList.IsActive(), "Fail: accountAndGroupList control still have focus on it even after tabbing out from it.");
                // The button is the last stop; after its Tabout, focus is expected to wrap round
                // to the auto-complete box.
                FrameworkUnitTestAssertion.Assert(silverButton.IsActive(), "Fail: silverButton control does not get focused after tabbing out from accountAndGroupList control.");
                silverButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverButton.IsActive(), "Fail: silverButton control still have focus on it even after tabbing out from it.");
                // This final check ends the test. It closes the loop at the first control without
                // calling Tabout again.
                FrameworkUnitTestAssertion.Assert(silverAutoCompleteBox.IsActive(), "Fail: silverAutoCompleteBox control does not get focused after tabbing out from silverSortableCheckBoxList control.");

            });
        }

        /// <summary>
        /// Walks focus through nineteen action controls, from the open-URL button to the close
        /// button, with the same two-sided check per step as the list test. It ends by checking
        /// that focus wraps to the first control. No control in this test is clicked; only Tabout
        /// is called on them.
        /// </summary>
        [Test]
        public void ActionControlTabbingTest() {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the action-control form. The previous, loop-back, sub-flow, toggle and
                // close buttons share the form with plain buttons, and the test treats them all as
                // ordinary tab stops.
                RunFlowPage RFPage = new RunFlowPage(driver, "ea71d22a-2d95-11e8-9bdf-902b34b816c8");
                RFPage.WaitForPortalSpinner();

                // The open-URL button is looked up first because it is the first tab stop and the
                // one the walk must end on.
                SilverButtonOpenURL silverButtonOpenURL = RFPage.GetComponentByID<SilverButtonOpenURL>("6d0ccb32-b462-4f1b-8a92-023cafd10d2c");
                FrameworkUnitTestAssertion.Assert(silverButtonOpenURL.IsLoaded, "Fail: silverButtonOpenURL is not loaded on form.");

                SilverButton silverButton = RFPage.GetComponentByID<SilverButton>("b96b1dcc-59a9-4078-ac45-848a6a87b87e");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: silverButton is not loaded on form.");

                // The dynamic data grid add and remove buttons are looked up straight from the
                // page like the others and take the third and fourth places in the chain.
                SilverDynamicDataGridAddButton silverDynamicDataGridAddButton = RFPage.GetComponentByID<SilverDynamicDataGridAddButton>("8b37b4e4-b8a5-4e5d-b855-3ff73e5243d3");
                FrameworkUnitTestAssertion.Assert(silverDynamicDataGridAddButton.IsLoaded, "Fail: silverDynamicDataGridAddButton is not loaded on form.");

                SilverDynamicDataGridRemoveButton silverDynamicDataGridRemoveButton = RFPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("38d73ca8-2f09-4650-88ac-2a03a2990318");
                FrameworkUnitTestAssertion.Assert(silverDynamicDataGridRemoveButton.IsLoaded, "Fail: silverDynamicDataGridRemoveButton is not loaded on form.");

                SilverEventButton silverEventButton = RFPage.GetComponentByID<SilverEventButton>("3de215be-f61d-4f6f-b6b9-6344380128f2");
                FrameworkUnitTestAssertion.Assert(silverEventButton.IsLoaded, "Fail: silverEventButton is not loaded on form.");

                SilverEventHyperlink silverEventHyperlink = RFPage.GetComponentByID<SilverEventHyperlink>("65d48b3f-1b24-4fbc-a7a3-74a9383801cc");
                FrameworkUnitTestAssertion.Assert(silverEventHyperlink.IsLoaded, "Fail: silverEventHyperlink is not loaded on form.");

                SilverHyperLinkButtonOpenURL silverHyperLinkButtonOpenURL = RFPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("b9d7854a-4b51-4857-a342-7d8bdd45a141");
                FrameworkUnitTestAssertion.Assert(silverHyperLinkButtonOpenURL.IsLoaded, "Fail: silverHyperLinkButtonOpenURL is not loaded on form.");

                SilverHyperlinkButton silverHyperlinkButton = RFPage.GetComponentByID<SilverHyperlinkButton>("9f46db69-465a-48ae-9177-3d649ba9bd78");
                FrameworkUnitTestAssertion.Assert(silverHyperlinkButton.IsLoaded, "Fail: silverHyperlinkButton is not loaded on form.");

                SilverHyperLinkPreviousButton silverHyperLinkPreviousButton = RFPage.GetComponentByID<SilverHyperLinkPreviousButton>("c9753cde-2db0-4fd0-852a-6e6b16c91ec5");
                FrameworkUnitTestAssertion.Assert(silverHyperLinkPreviousButton.IsLoaded, "Fail: silverHyperLinkPreviousButton is not loaded on form.");

                SilverImageButtonOpenURL silverImageButtonOpenURL = RFPage.GetComponentByID<SilverImageButtonOpenURL>("80b4e5a9-14ed-4093-9155-93af718d635e");
                FrameworkUnitTestAssertion.Assert(silverImageButtonOpenURL.IsLoaded, "Fail: silverImageButtonOpenURL is not loaded on form.");

                SilverImageButton silverImageButton = RFPage.GetComponentByID<SilverImageButton>("ad5e242e-b35c-455f-9e48-0fae4cecd939");
                FrameworkUnitTestAssertion.Assert(silverImageButton.IsLoaded, "Fail: silverImageButton is not loaded on form.");

                SilverImagePreviousButton silverImagePreviousButton = RFPage.GetComponentByID<SilverImagePreviousButton>("4550dc97-70ef-494a-a839-a91f9cb8f507");
                FrameworkUnitTestAssertion.Assert(silverImagePreviousButton.IsLoaded, "Fail: silverImagePreviousButton is not loaded on form.");

                // The loop-back and previous buttons are only focused and tabbed past here, never
                // clicked, so the walk never invokes what they do when pressed.
                SilverLoopBackButton silverLoopBackButton = RFPage.GetComponentByID<SilverLoopBackButton>("e5022dd5-e225-4e55-a2c2-2b2cd976ffa6");
                FrameworkUnitTestAssertion.Assert(silverLoopBackButton.IsLoaded, "Fail: silverLoopBackButton is not loaded on form.");

                SilverPreviousButton silverPreviousButton = RFPage.GetComponentByID<SilverPreviousButton>("4692304e-d1d9-4752-bf4b-a16c2912bf89");
                FrameworkUnitTestAssertion.Assert(silverPreviousButton.IsLoaded, "Fail: silverPreviousButton is not loaded on form.");

                SilverSubDataFlowButton silverSubDataFlowButton = RFPage.GetComponentByID<SilverSubDataFlowButton>("c31e8639-b8dc-451c-9960-20d92f8d9b39");
                FrameworkUnitTestAssertion.Assert(silverSubDataFlowButton.IsLoaded, "Fail: silverSubDataFlowButton is not loaded on form.");

                SilverSubDataFlowLink silverSubDataFlowLink = RFPage.GetComponentByID<SilverSubDataFlowLink>("87ebc829-d614-4b20-8ec3-5a585b8c30bb");
                FrameworkUnitTestAssertion.Assert(silverSubDataFlowLink.IsLoaded, "Fail: silverSubDataFlowLink is not loaded on form.");

                SilverSubDataFlowImage silverSubDataFlowImage = RFPage.GetComponentByID<SilverSubDataFlowImage>("3454fde4-f358-4e5a-9cf5-e2a35766f0a0");
                FrameworkUnitTestAssertion.Assert(silverSubDataFlowImage.IsLoaded, "Fail: silverSubDataFlowImage is not loaded on form.");

                SilverToggleButton silverToggleButton = RFPage.GetComponentByID<SilverToggleButton>("f307e31e-9f1d-4d55-a587-a662703f19b5");
                FrameworkUnitTestAssertion.Assert(silverToggleButton.IsLoaded, "Fail: silverToggleButton is not loaded on form.");
                
                // The close button is the nineteenth and last control looked up. Its load check is
                // the last thing done before the focus walk starts.
                SilverCloseButton silverCloseButton = RFPage.GetComponentByID<SilverCloseButton>("1e4a9ef5-8d1a-42ba-ad1b-1e925f94ca1b");
                FrameworkUnitTestAssertion.Assert(silverCloseButton.IsLoaded, "Fail: silverCloseButton is not loaded on form.");


                // As in the list test, only this first focus check waits, since it depends on the
                // form's initial focus. The rest use IsActive right after each Tabout.
                FrameworkUnitTestAssertion.Assert(silverButtonOpenURL.IsActiveWithWait(), "Fail: silverButtonOpenURL control with tabIndex-1 does not have focus on form load.");
                silverButtonOpenURL.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverButtonOpenURL.IsActive(), "Fail: silverButtonOpenURL control still have focus on it even after tabbing out from it.");
                // From here every step repeats the two-sided check: the control just left must
                // report not active, and the next one must report active.
                FrameworkUnitTestAssertion.Assert(silverButton.IsActive(), "Fail: silverButton control does not get focused after tabbing out from silverButtonOpenURL control.");
                silverButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverButton.IsActive(), "Fail: silverButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverDynamicDataGridAddButton.IsActive(), "Fail: silverDynamicDataGridAddButton control does not get focused after tabbing out from silverButton control.");
                silverDynamicDataGridAddButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverDynamicDataGridAddButton.IsActive(), "Fail: silverDynamicDataGridAddButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverDynamicDataGridRemoveButton.IsActive(), "Fail: SilverDynamicDataGridRemoveButton control does not get focused after tabbing out from silverDynamicDataGridAddButton control.");
                silverDynamicDataGridRemoveButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverDynamicDataGridRemoveButton.IsActive(), "Fail: silverDynamicDataGridRemoveButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverEventButton.IsActive(), "Fail: silverEventButton control does not get focused after tabbing out from silverDynamicDataGridRemoveButton control.");
                silverEventButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverEventButton.IsActive(), "Fail: silverEventButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverEventHyperlink.IsActive(), "Fail: silverEventHyperlink control does not get focused after tabbing out from silverEventButton control.");
                silverEventHyperlink.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverEventHyperlink.IsActive(), "Fail: silverEventHyperlink control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverHyperLinkButtonOpenURL.IsActive(), "Fail: silverHyperLinkButtonOpenURL control does not get focused after tabbing out from silverEventHyperlink control.");
                silverHyperLinkButtonOpenURL.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverHyperLinkButtonOpenURL.IsActive(), "Fail: silverHyperLinkButtonOpenURL control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverHyperlinkButton.IsActive(), "Fail: silverHyperlinkButton control does not get focused after tabbing out from silverHyperLinkButtonOpenURL control.");
                silverHyperlinkButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverHyperlinkButton.IsActive(), "Fail: silverHyperlinkButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverHyperLinkPreviousButton.IsActive(), "Fail: silverHyperLinkPreviousButton control does not get focused after tabbing out from silverHyperlinkButton control.");
                silverHyperLinkPreviousButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverHyperLinkPreviousButton.IsActive(), "Fail: silverHyperLinkPreviousButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverImageButtonOpenURL.IsActive(), "Fail: silverImageButtonOpenURL control does not get focused after tabbing out from silverHyperLinkPreviousButton control.");
                silverImageButtonOpenURL.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverImageButtonOpenURL.IsActive(), "Fail: silverImageButtonOpenURL control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverImageButton.IsActive(), "Fail: silverImageButton control does not get focused after tabbing out from silverImageButtonOpenURL control.");
                silverImageButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverImageButton.IsActive(), "Fail: silverImageButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverImagePreviousButton.IsActive(), "Fail: silverImagePreviousButton control does not get focused after tabbing out from silverImageButton control.");
                silverImagePreviousButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverImagePreviousButton.IsActive(), "Fail: silverImagePreviousButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverLoopBackButton.IsActive(), "Fail: silverLoopBackButton control does not get focused after tabbing out from silverImagePreviousButton control.");
                silverLoopBackButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverLoopBackButton.IsActive(), "Fail: silverLoopBackButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverPreviousButton.IsActive(), "Fail: silverPreviousButton control does not get focused after tabbing out from silverLoopBackButton control.");
                silverPreviousButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverPreviousButton.IsActive(), "Fail: silverPreviousButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverSubDataFlowButton.IsActive(), "Fail: silverSubDataFlowButton control does not get focused after tabbing out from silverPreviousButton control.");
                silverSubDataFlowButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverSubDataFlowButton.IsActive(), "Fail: silverSubDataFlowButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverSubDataFlowLink.IsActive(), "Fail: silverSubDataFlowLink control does not get focused after tabbing out from silverSubDataFlowButton control.");
                silverSubDataFlowLink.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverSubDataFlowLink.IsActive(), "Fail: silverSubDataFlowLink control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverSubDataFlowImage.IsActive(), "Fail: silverSubDataFlowImage control does not get focused after tabbing out from silverSubDataFlowLink control.");
                silverSubDataFlowImage.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverSubDataFlowImage.IsActive(), "Fail: silverSubDataFlowImage control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverToggleButton.IsActive(), "Fail: silverToggleButton control does not get focused after tabbing out from silverSubDataFlowImage control.");
                silverToggleButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverToggleButton.IsActive(), "Fail: silverToggleButton control still have focus on it even after tabbing out from it.");
                // The close button is the last tab stop. After tabbing out of it, the test expects
                // focus to wrap round to the open-URL button rather than leave the form.
                FrameworkUnitTestAssertion.Assert(silverCloseButton.IsActive(), "Fail: silverCloseButton control  does not have focus after tabbing out from silverToggleButton.");
                silverCloseButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverCloseButton.IsActive(), "Fail: silverCloseButton control still have focus on it even after tabbing out from it.");
                // This last assertion closes the cycle at the first control and ends the test,
                // with no further Tabout.
                FrameworkUnitTestAssertion.Assert(silverButtonOpenURL.IsActive(), "Fail: silverButtonOpenURL control does not get focused after tabbing out from silverToggleButton control.");
            });
        }

        /// <summary>
        /// Walks focus through nine controls on the file-control form. These are single file upload
        /// and download controls in button and link styles, a single upload in clip style,
        /// multi-file uploads in all three styles, and a closing button. The walk then checks the
        /// wrap back to the first upload.
        /// </summary>
        [Test]
        public void FileControlTabbingTest() {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the file-control form. As in the other walks, all lookups come after the
                // spinner wait has returned.
                RunFlowPage RFPage = new RunFlowPage(driver, "bda101a6-2db2-11e8-9bdf-902b34b816c8");
                RFPage.WaitForPortalSpinner();

                // SilverFileUpload is used for three controls and SilverMultiFileUpload for three
                // more. The variable names tell the styles apart, while the page finds each
                // control by its own component identifier, so one type serves a button, a link and
                // a clip.
                SilverFileUpload silverFileUploadAsButton = RFPage.GetComponentByID<SilverFileUpload>("2de124ae-7e4c-4070-aed6-cb87d76a6da7");
                FrameworkUnitTestAssertion.Assert(silverFileUploadAsButton.IsLoaded, "Fail: SilverFileUpload as button is not loaded on form.");

                SilverFileDownload silverFileDownloadAsButton = RFPage.GetComponentByID<SilverFileDownload>("ac495704-0c9d-43ae-9eb1-ff79c7ba372c");
                FrameworkUnitTestAssertion.Assert(silverFileDownloadAsButton.IsLoaded, "Fail: SilverFileDownload as button is not loaded on form.");

                SilverFileUpload silverFileUploadAsLink = RFPage.GetComponentByID<SilverFileUpload>("15de85e2-55f8-4ad3-9f1f-17bcd2de3ce3");
                FrameworkUnitTestAssertion.Assert(silverFileUploadAsLink.IsLoaded, "Fail: SilverFileUpload as link is not loaded on form.");

                SilverFileDownload silverFileDownloadAsLink = RFPage.GetComponentByID<SilverFileDownload>("68e9231b-5bce-4cf2-b7a1-5970be88e173");
                FrameworkUnitTestAssertion.Assert(silverFileDownloadAsLink.IsLoaded, "Fail: SilverFileDownload as link is not loaded on form.");

                SilverFileUpload silverFileUploadAsClip = RFPage.GetComponentByID<SilverFileUpload>("356ab886-d13b-4b5b-8abc-d67cdfebee66");
                FrameworkUnitTestAssertion.Assert(silverFileUploadAsClip.IsLoaded, "Fail: SilverFileUpload as clip is not loaded on form.");

                SilverMultiFileUpload silverMultiFileUploadAsButton = RFPage.GetComponentByID<SilverMultiFileUpload>("f733af98-7ddc-4bc4-8296-f43c5a561b78");
                FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsButton.IsLoaded, "Fail: SilverMultiFileUpload as button is not loaded on form.");

                SilverMultiFileUpload silverMultiFileUploadAsLink = RFPage.GetComponentByID<SilverMultiFileUpload>("50a4a9fb-d4f6-4c4f-af45-e77b3f3fed1d");
                FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsLink.IsLoaded, "Fail: SilverMultiFileUpload as link is not loaded on form.");

                SilverMultiFileUpload silverMultiFileUploadAsClip = RFPage.GetComponentByID<SilverMultiFileUpload>("f7bda732-6bee-43df-8bd1-42eda16615e1");
                FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsClip.IsLoaded, "Fail: SilverMultiFileUpload as clip is not loaded on form.");

                // This button is the last tab stop in this form's chain, the control that focus
                // leaves before wrapping to the first upload.
                SilverButton silverButton = RFPage.GetComponentByID<SilverButton>("eafa398a-aa05-404b-96e3-97306aec8c74");
                
                // The walk starts the same way as the other tests: focus on the first control is
                // awaited with IsActiveWithWait, then each later step calls IsActive immediately
                // after Tabout.
                FrameworkUnitTestAssertion.Assert(silverFileUploadAsButton.IsActiveWithWait(), "Fail: silverFileUploadAsButton control with tabIndex-1 does not have focus on form load.");
                silverFileUploadAsButton.Tabout();

                // Each step checks that the control just left has lost focus before checking that
                // the next control has gained it.
                FrameworkUnitTestAssertion.Assert(!silverFileUploadAsButton.IsActive(), "Fail: silverFileUploadAsButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverFileDownloadAsButton.IsActive(), "Fail: silverFileDownloadAsButton control does not get focused after tabbing out from silverFileUploadAsButton control.");
                silverFileDownloadAsButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverFileDownloadAsButton.IsActive(), "Fail: silverFileDownloadAsButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverFileUploadAsLink.IsActive(), "Fail: silverFileUploadAsLink control does not get focused after tabbing out from silverFileDownloadAsButton control.");
                silverFileUploadAsLink.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverFileUploadAsLink.IsActive(), "Fail: silverFileUploadAsLink control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverFileDownloadAsLink.IsActive(), "Fail: silverFileDownloadAsLink control does not get focused after tabbing out from silverFileUploadAsLink control.");
                silverFileDownloadAsLink.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverFileDownloadAsLink.IsActive(), "Fail: silverFileDownloadAsLink control still have focus on it even after tabbing out from it.");
                // The clip-style single upload is the last single-file control. The three
                // multi-file uploads follow it in button, link and clip order, the same order as
                // the single uploads.
                FrameworkUnitTestAssertion.Assert(silverFileUploadAsClip.IsActive(), "Fail: silverFileUploadAsClip control does not get focused after tabbing out from silverFileDownloadAsLink control.");
                silverFileUploadAsClip.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverFileUploadAsClip.IsActive(), "Fail: silverFileUploadAsClip control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsButton.IsActive(), "Fail: silverMultiFileUploadAsButton control does not get focused after tabbing out from silverFileUploadAsClip control.");
                silverMultiFileUploadAsButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverMultiFileUploadAsButton.IsActive(), "Fail: silverMultiFileUploadAsButton control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsLink.IsActive(), "Fail: silverMultiFileUploadAsLink control does not get focused after tabbing out from silverMultiFileUploadAsButton control.");
                silverMultiFileUploadAsLink.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverMultiFileUploadAsLink.IsActive(), "Fail: silverMultiFileUploadAsLink control still have focus on it even after tabbing out from it.");
                FrameworkUnitTestAssertion.Assert(silverMultiFileUploadAsClip.IsActive(), "Fail: silverMultiFileUploadAsClip control does not get focused after tabbing out from silverMultiFileUploadAsLink control.");
                silverMultiFileUploadAsClip.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverMultiFileUploadAsClip.IsActive(), "Fail: silverMultiFileUploadAsClip control still have focus on it even after tabbing out from it.");
                // The button is the ninth and last stop. After it, the walk expects focus to
                // return to the button-style file upload.
                FrameworkUnitTestAssertion.Assert(silverButton.IsActive(), "Fail: silverButton control does not get focused after tabbing out from silverMultiFileUploadAsClip control.");
                silverButton.Tabout();

                FrameworkUnitTestAssertion.Assert(!silverButton.IsActive(), "Fail: silverButton control still have focus on it even after tabbing out from it.");
                // This final check closes the cycle at the first control; the test ends without
                // another Tabout.
                FrameworkUnitTestAssertion.Assert(silverFileUploadAsButton.IsActive(), "Fail: silverFileUploadAsButton control does not get focused after tabbing out from silverButton control.");

            });
        }

        /// <summary>
        /// Test tabbing out from the top left to bottom right. 
        /// Close button -> StartflowButton -> HyperLinkButtonOpenURL - > ButtonOpenURL -> CloseLink -> StartFlowHyperlinkButton -> startFlowImageButton -> imageButtonOpenURL.
        /// Not tabbing from board which overflow the browser view hence we could not distinquish the order based on its tabindex.
        /// Note order is updated to tabindex order from Left to right and top to bottom.
        /// </summary>
        [Test]
        public void EndFormControlTabbingTest() {
            // Unlike the other walks, every check after the first passes a five-second TimeSpan to
            // IsActiveWithWait. No step asserts that the control just left has lost focus; each
            // step only waits for the next control to become active.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the end-form flow and waits for the spinner. The lookups below are not in
                // tab order: the start-flow button is fetched first, while the close button is the
                // first tab stop.
                RunFlowPage RFPage = new RunFlowPage(driver, "47fc7e49-76de-11e9-a39f-902b34bb47a3");
                RFPage.WaitForPortalSpinner();

                // Eight controls are fetched. The hyperlink and image variants of start-flow,
                // close and open-URL sit beside their button forms, and each is a separate tab
                // stop.
                SilverStartFlowButton startflowButton = RFPage.GetComponentByID<SilverStartFlowButton>("c27b0db2-bd15-4d09-8991-9fccf3013311");
                FrameworkUnitTestAssertion.Assert(startflowButton.IsLoaded, "Fail: startflowButton is not loaded on form.");
                SilverCloseButton closeButton = RFPage.GetComponentByID<SilverCloseButton>("a4538fac-e5cf-4a02-942e-bffa1a0507c5");
                FrameworkUnitTestAssertion.Assert(closeButton.IsLoaded, "Fail: closeButton is not loaded on form.");
                SilverHyperLinkButtonOpenURL silverHyperLinkButtonOpenURL = RFPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("6d00fee7-3de6-4520-addd-130de945bd9a");
                FrameworkUnitTestAssertion.Assert(silverHyperLinkButtonOpenURL.IsLoaded, "Fail: silverHyperLinkButtonOpenURL is not loaded on form.");                
                SilverButtonOpenURL silverButtonOpenURL = RFPage.GetComponentByID<SilverButtonOpenURL>("6ab52a15-0109-4592-9d97-edb2836001ad");
                FrameworkUnitTestAssertion.Assert(silverButtonOpenURL.IsLoaded, "Fail: silverButtonOpenURL is not loaded on form.");                
                SilverHyperLinkCloseButton silverCloseLink = RFPage.GetComponentByID<SilverHyperLinkCloseButton>("e4ca89cd-e56d-417f-92a3-eb2d65ea721e");
                FrameworkUnitTestAssertion.Assert(silverCloseLink.IsLoaded, "Fail: silverCloseLink is not loaded on form.");                
                SilverStartFlowHyperlinkButton silverStartFlowHyperlinkButton = RFPage.GetComponentByID<SilverStartFlowHyperlinkButton>("8f1aa997-a381-481f-a184-6cb857b8bbd0");
                FrameworkUnitTestAssertion.Assert(silverStartFlowHyperlinkButton.IsLoaded, "Fail: silverStartFlowHyperlinkButton is not loaded on form.");

                SilverStartFlowImageButton silverStartFlowImageButton = RFPage.GetComponentByID<SilverStartFlowImageButton>("83c3e6ba-a1ef-4e43-a1b9-f3073ff5f865");
                FrameworkUnitTestAssertion.Assert(silverStartFlowImageButton.IsLoaded, "Fail: silverStartFlowImageButton is not loaded on form.");
                SilverImageButtonOpenURL silverImageButtonOpenURL = RFPage.GetComponentByID<SilverImageButtonOpenURL>("7e404b9c-9eee-48ea-a6d1-0bf520b23495");
                FrameworkUnitTestAssertion.Assert(silverImageButtonOpenURL.IsLoaded, "Fail: silverImageButtonOpenURL is not loaded on form.");

                // The first check calls IsActiveWithWait with no argument, so it uses whatever
                // wait that overload has by default, while the steps below give it five seconds
                // each.
                FrameworkUnitTestAssertion.Assert(closeButton.IsActiveWithWait(), "Fail : On form load focus is not set on close button which has tab index as 1");
                closeButton.Tabout();

                // Each step waits up to the five seconds given for the next control to become
                // active, then calls Tabout on it, moving the chain on by one.
                FrameworkUnitTestAssertion.Assert(startflowButton.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail : Start flow button does not get active after tabbing out from the close button");
                startflowButton.Tabout();

                FrameworkUnitTestAssertion.Assert(silverHyperLinkButtonOpenURL.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail : HyperLinkButtonOpenURL does not get active after tabbing out from the start flow button");
                silverHyperLinkButtonOpenURL.Tabout();

                FrameworkUnitTestAssertion.Assert(silverButtonOpenURL.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail : silverButtonOpenURL does not get active after tabbing out from the open url hyper link button");
                silverButtonOpenURL.Tabout();

                // The hyperlink close control follows the open-URL button and is followed by the
                // start-flow hyperlink, so link and button forms of the actions are interleaved in
                // the expected order.
                FrameworkUnitTestAssertion.Assert(silverCloseLink.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail : silverCloseLink does not get active after tabbing out from the silverButtonOpenURL");
                silverCloseLink.Tabout();

                FrameworkUnitTestAssertion.Assert(silverStartFlowHyperlinkButton.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail : SilverStartFlowHyperlinkButton does not get active after tabbing out from the silverCloseLink");
                silverStartFlowHyperlinkButton.Tabout();

                FrameworkUnitTestAssertion.Assert(silverStartFlowImageButton.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail : SilverStartFlowImageButton does not get active after tabbing out from the silverStartFlowHyperlinkButton");
                silverStartFlowImageButton.Tabout();

                // The image open-URL button is the eighth and last stop.
                FrameworkUnitTestAssertion.Assert(silverImageButtonOpenURL.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail : SilverImageButtonOpenURL does not get active after tabbing out from the silverStartFlowImageButton");
                silverImageButtonOpenURL.Tabout();
                
                // This final wait checks that focus wraps from the last control back to the close
                // button, completing the cycle. No Tabout follows, and the test ends here.
                FrameworkUnitTestAssertion.Assert(closeButton.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail : Close Button does not get active after tabbing out from the silverImageButtonOpenURL");


            });
        }
    }
}
