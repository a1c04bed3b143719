/*
 * Browser tests that run flows holding checkbox-list controls and check how those lists behave.
 * Each test passes a lambda to WebTestRunner.RunTest, which supplies the RemoteWebDriver. The
 * lambda opens a RunFlowPage for one flow id and waits for the portal spinner. It then fetches
 * controls by component id, acts on them and asserts. After any step that submits the form, the
 * controls are fetched again by the same ids before anything else is checked.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// The class has no fields, so the tests share no state: each one builds its own page and
    /// controls inside its own runner call.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Simple Form Controls")]
    public class CheckBoxListCompositeControlTest
    {
        /// <summary>
        /// Round trip: sets the selections on a static list and a data-bound list, submits with OK,
        /// then reads both lists again on the form that follows to check the values carried
        /// through.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage RunFlowPage = new RunFlowPage(driver, "b6c2ed49-3ea1-11eb-aa81-408d5c973c5c");
                // Waiting for the spinner first means the component lookups below run against a
                // loaded form.
                RunFlowPage.WaitForPortalSpinner();

                ButtonPanel okCancelButtonPanel = RunFlowPage.GetComponentByID<ButtonPanel>("8d3b56b3-59f8-4d80-894e-2cd872426db1");
                CheckBoxListCompositeControl staticListSelectedItemcheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("07108e28-6f04-43af-96f7-ffa464f9f54c");
                CheckBoxListCompositeControl dynamicListSelectedItemscheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("ef1207c4-5d5e-41fc-a872-9844952cefcd");
                // The failure text embeds both the expected constant and the actual help message,
                // so a mismatch can be read straight from the test output.
                FrameworkUnitTestAssertion.Assert(staticListSelectedItemcheckboxList.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{staticListSelectedItemcheckboxList.HelpMessage}'");

                staticListSelectedItemcheckboxList.AssertLabelText("Static List and Static Selected Item");
                dynamicListSelectedItemscheckboxList.AssertLabelText("List and Selected Items from data name");

                // Item texts are matched exactly as given, so lowercase "x" and "z" here differ
                // from the uppercase items used elsewhere in this fixture.
                dynamicListSelectedItemscheckboxList.EnsureSelectedItems(new String[] { "x", "z" });
                staticListSelectedItemcheckboxList.EnsureSelectedItems(new String[] { "A", "C" });

                okCancelButtonPanel.ClickOk();
                // The wait has to finish before the lookups below, or they would run while the
                // submit is still in progress.
                RunFlowPage.WaitForFormSubmit();

                // The same component ids are looked up again instead of reusing the earlier
                // objects, so the checks below read the form shown after OK.
                staticListSelectedItemcheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("07108e28-6f04-43af-96f7-ffa464f9f54c");
                dynamicListSelectedItemscheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("ef1207c4-5d5e-41fc-a872-9844952cefcd");

                // After the submit the data-bound list must hold exactly the two items chosen
                // before, both as its item list and as its selection.
                dynamicListSelectedItemscheckboxList.EnsureListItems(new String[] { "x", "z" });
                dynamicListSelectedItemscheckboxList.EnsureSelectedItems(new String[] { "x", "z" });

                staticListSelectedItemcheckboxList.EnsureSelectedItems(new String[] { "A", "C" });
            });
        }

        /// <summary>
        /// Checks design-time properties of four separate lists: disabled, hidden, required and
        /// horizontal layout.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage RunFlowPage = new RunFlowPage(driver, "9196a625-3ea9-11eb-aa81-408d5c973c5c");
                RunFlowPage.WaitForPortalSpinner();

                ButtonPanel okCancelButtonPanel = RunFlowPage.GetComponentByID<ButtonPanel>("75ff6e31-1c43-4091-87c9-8fa426a0b241");

                CheckBoxListCompositeControl disabledListCheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("73c878ee-2d45-4974-ab20-5e1f0dad5e7d");
                CheckBoxListCompositeControl hiddenListCheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("4134b7b7-6145-4bf8-a043-3c1f390de658");
                CheckBoxListCompositeControl requiredListCheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("37b0343d-5bba-4854-b708-37731915385c");
                CheckBoxListCompositeControl horizontalListCheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("3a46d6a3-c8c2-4b93-8775-593148bffb5d");
                disabledListCheckboxList.EnsureControlIsDisabled();


                hiddenListCheckboxList.EnsureControlIsHidden();
                // The required list has nothing selected, so clicking OK is what brings up its
                // validation message. No submit wait follows, because the form is expected to stay
                // in place.
                okCancelButtonPanel.ClickOk();
                requiredListCheckboxList.AssertHasValidationWithMessage("Any item should be selected");
                // The horizontal check runs after the failed OK click, on the same form that is
                // still showing.
                horizontalListCheckboxList.EnsureListDisplayedAsHorizontal();

            });

        }

        /// <summary>
        /// Checks lists whose items and selections come from data: on startup, after a delay, and
        /// after another control changes.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage RunFlowPage = new RunFlowPage(driver, "0c119633-3eae-11eb-aa81-408d5c973c5c");
                RunFlowPage.WaitForPortalSpinner();

                ButtonPanel okCancelButtonPanel = RunFlowPage.GetComponentByID<ButtonPanel>("80d8d249-d735-4bc7-9e0c-a63925913b3c");

                CheckBoxListCompositeControl getSelectedItemsOnStartupcheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("d47eca74-cb42-4b4b-be13-45bfcf4cb269");
                CheckBoxListCompositeControl getListAndSelectedItemson5seccheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("05178a32-a074-45fc-ab8b-8e35dc1a1916");
                CheckBoxListCompositeControl getListAndSelectedItemsOnValueChangeaheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("c81f38ab-982d-4f7c-801b-65d65c9899e7");

                getSelectedItemsOnStartupcheckboxList.EnsureListItems(new String[] { "A", "B", "C", "D" });
                getSelectedItemsOnStartupcheckboxList.EnsureSelectedItems(new String[] { "A", "B" });
                getSelectedItemsOnStartupcheckboxList.AssertLabelText("Get Selected Items On Startup");

                // The label names a five-second delay, and no explicit wait comes before these
                // checks, so the timing rests on how EnsureListItems and EnsureSelectedItems find
                // the items.
                getListAndSelectedItemson5seccheckboxList.EnsureListItems(new String[] { "X", "Y", "Z" });
                getListAndSelectedItemson5seccheckboxList.EnsureSelectedItems(new String[] { "X", "Z" });
                getListAndSelectedItemson5seccheckboxList.AssertLabelText("Get List and Selected Items in 5 sec");

                // Selecting C in the first list is the value change; only after it are the third
                // list's items and selection checked, so this step must stay before those checks.
                getSelectedItemsOnStartupcheckboxList.SelectItems(new String[] { "C"});
                getListAndSelectedItemsOnValueChangeaheckboxList.EnsureListItems(new String[] { "India", "England", "US", "Australia" });
                getListAndSelectedItemsOnValueChangeaheckboxList.EnsureSelectedItems(new String[] { "India", "US" });

                getListAndSelectedItemsOnValueChangeaheckboxList.AssertLabelText("Get List and Selected Items on Value change");
            });
        }

        /// <summary>
        /// Checks a required rule, an expression rule that is fatal, and a warning rule, including
        /// how each one clears when the selection changes.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage RunFlowPage = new RunFlowPage(driver, "139e30e9-3eb7-11eb-aa81-408d5c973c5c");
                RunFlowPage.WaitForPortalSpinner();

                CheckBoxListCompositeControl requiredListcheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("195e9d7b-514b-4df3-91d5-dff81c97ce70");
                CheckBoxListCompositeControl fatalExpressionListcheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("ca1ef087-4eaa-4ddc-808c-548306c2cb0a");
                CheckBoxListCompositeControl warningTypeListcheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("766ef1b0-60d6-4eda-ab0a-ff0215a20e7b");
                ButtonPanel buttonPanel = RunFlowPage.GetComponentByID<ButtonPanel>("92f297cc-1b2d-45c3-9c54-e90924ca2952");

                // The required list shows its fatal validation as soon as the form loads, before
                // any submit.
                requiredListcheckboxList.AssertHasValidationWithMessage("A should be selected");
                requiredListcheckboxList.AssertHasFatalValidation();

                // The expression list's message is only checked after OK is clicked.
                buttonPanel.ClickOk();
                fatalExpressionListcheckboxList.AssertHasValidationWithMessage("X should be selected");

                // Selecting X clears the message and deselecting X brings it back, so the rule is
                // checked again on every change, not only when the form submits.
                fatalExpressionListcheckboxList.SelectItems(new string[] { "X" });
                fatalExpressionListcheckboxList.EnsureNoValidation();

                fatalExpressionListcheckboxList.DeSelectItems(new string[] { "X" });
                fatalExpressionListcheckboxList.AssertHasValidationWithMessage("X should be selected");

                // With only Eng selected, the rule produces a warning, not a fatal error, and the
                // warning names Ind. Adding Ind clears it.
                warningTypeListcheckboxList.SelectItems(new string[] { "Eng"});

                warningTypeListcheckboxList.AssertHasWarningValidation();
                warningTypeListcheckboxList.AssertHasWarningValidationWithMessage("Ind is not selected");

                warningTypeListcheckboxList.SelectItems(new string[] { "Ind" });
                warningTypeListcheckboxList.EnsureNoValidation();
            }
            );
        }

        /// <summary>
        /// Checks rule-driven state. The first list is expected to be disabled, and the second
        /// list's visibility follows what is chosen in the third.
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage RunFlowPage = new RunFlowPage(driver, "849a156d-3eb8-11eb-aa81-408d5c973c5c");
                RunFlowPage.WaitForPortalSpinner();

                CheckBoxListCompositeControl checkBoxSelect = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("74460c99-e9a9-4cd3-9b52-0c514b18af7f");
                CheckBoxListCompositeControl visibleWhenEqualTocheckBoxSelect = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("327669b3-9b76-4b4a-8a1e-eeea14495880");
                CheckBoxListCompositeControl disabledWhenCheckBoxSelect = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("96ea7583-a7d1-4f31-8cfd-15e621792f30");
                ButtonPanel okCancelButtonPanel = RunFlowPage.GetComponentByID<ButtonPanel>("9b5b05eb-d513-458e-bb8b-00e8c2894246");

                checkBoxSelect.EnsureControlIsDisabled();

                // Choosing England leaves the rule-bound list hidden, while choosing India makes
                // it visible. Both selections are made on the same list, one after the other.
                disabledWhenCheckBoxSelect.SelectItems(new string[] { "England" });
                visibleWhenEqualTocheckBoxSelect.EnsureControlIsHidden();

                disabledWhenCheckBoxSelect.SelectItems(new string[] { "India" });
                visibleWhenEqualTocheckBoxSelect.EnsureControlIsVisible();

            }
           );
        }

        /// <summary>
        /// Selecting A fires an outcome that submits the form without any button. Cancel on the
        /// next form returns to this one, and then deselecting A must not submit again.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage RunFlowPage = new RunFlowPage(driver, "1b8dbbfe-3ebf-11eb-aa81-408d5c973c5c");
                RunFlowPage.WaitForPortalSpinner();

                CheckBoxListCompositeControl onSelectedItemsChange = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("d55e56f5-a484-4a9b-948c-62b216f8cabc");
                ButtonPanel okCancelButtonPanelonSelectedItemsChange = RunFlowPage.GetComponentByID<ButtonPanel>("f9bc73e6-0296-4d58-bc51-bebf3d782927");

                onSelectedItemsChange.SelectItems(new string[] { "A" });
                RunFlowPage.WaitForFormSubmit();

                // This button panel id is the same one fetched in BasicTest, and it belongs to the
                // form reached after A is selected.
                ButtonPanel okCancelButtonPanelOnCancel = RunFlowPage.GetComponentByID<ButtonPanel>("8d3b56b3-59f8-4d80-894e-2cd872426db1");
                okCancelButtonPanelOnCancel.ClickCancel();
                RunFlowPage.WaitForFormSubmit();

                // Fetched again because the form shown after Cancel is a fresh page for the same
                // flow.
                onSelectedItemsChange = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("d55e56f5-a484-4a9b-948c-62b216f8cabc");
                okCancelButtonPanelonSelectedItemsChange = RunFlowPage.GetComponentByID<ButtonPanel>("f9bc73e6-0296-4d58-bc51-bebf3d782927");

                onSelectedItemsChange.DeSelectItems(new string[] { "A" });
                // Waiting for the spinner lets any submit triggered by the deselect finish, so
                // that IsLoaded reflects the settled page and not one still changing.
                RunFlowPage.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(okCancelButtonPanelonSelectedItemsChange.IsLoaded, "Outcome rule gets triggered even after providing wrong value");

            }
            );
        }

        /// <summary>
        /// Uses the same flow as VisibilityTest and walks the tab order: each list container, then
        /// every item in it, then Cancel before OK, and finally back to the first list checked.
        /// </summary>
        [Test]
        public void TabbingTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage RunFlowPage = new RunFlowPage(driver, "849a156d-3eb8-11eb-aa81-408d5c973c5c");
                RunFlowPage.WaitForPortalSpinner();

                CheckBoxListCompositeControl checkBoxSelect = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("74460c99-e9a9-4cd3-9b52-0c514b18af7f");
                CheckBoxListCompositeControl visibleWhenEqualTocheckBoxSelect = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("327669b3-9b76-4b4a-8a1e-eeea14495880");
                CheckBoxListCompositeControl disabledWhenCheckBoxSelect = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("96ea7583-a7d1-4f31-8cfd-15e621792f30");
                ButtonPanel okCancelButtonPanel = RunFlowPage.GetComponentByID<ButtonPanel>("9b5b05eb-d513-458e-bb8b-00e8c2894246");

                // Focus starts on the rule-bound list's container, and each Tabout moves focus one
                // step forward in the order that follows.
                visibleWhenEqualTocheckBoxSelect.EnsureElementIsActive();
                visibleWhenEqualTocheckBoxSelect.Tabout();

                visibleWhenEqualTocheckBoxSelect.EnsureItemIsActive("X");
                visibleWhenEqualTocheckBoxSelect.Tabout();

                visibleWhenEqualTocheckBoxSelect.EnsureItemIsActive("Y");
                visibleWhenEqualTocheckBoxSelect.Tabout();

                visibleWhenEqualTocheckBoxSelect.EnsureItemIsActive("Z");
                visibleWhenEqualTocheckBoxSelect.Tabout();

                // After the last item Z, focus moves to the next list's container, then to its
                // items India and England.
                disabledWhenCheckBoxSelect.EnsureElementIsActive();
                visibleWhenEqualTocheckBoxSelect.Tabout();

                disabledWhenCheckBoxSelect.EnsureItemIsActive("India");
                visibleWhenEqualTocheckBoxSelect.Tabout();

                disabledWhenCheckBoxSelect.EnsureItemIsActive("England");
                visibleWhenEqualTocheckBoxSelect.Tabout();

                // Cancel comes before OK in the tab order.
                okCancelButtonPanel.EnsureCancelButtonIsActive();
                okCancelButtonPanel.Tabout();

                okCancelButtonPanel.EnsureOkButtonIsActive();
                okCancelButtonPanel.Tabout();

                // Tabbing out of OK brings focus back to the list container that started the
                // sequence.
                visibleWhenEqualTocheckBoxSelect.EnsureElementIsActive();

            });
        }

        /// <summary>
        /// Opens the same flow id as BasicPropertyTest but signs in with the account and password
        /// passed to RunFlowPage, and expects the label in that account's translated text.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage RunFlowPage = new RunFlowPage(driver, "9196a625-3ea9-11eb-aa81-408d5c973c5c", "translator@tests.example", "PASSWORD_PLACEHOLDER");
                RunFlowPage.WaitForPortalSpinner();

                CheckBoxListCompositeControl requiredListcheckboxList = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("7a1d0e3d-c0e3-492b-a2ab-1c35bb01ea29");
                requiredListcheckboxList.AssertLabelText("Perevod");

            });
        }

        /// <summary>
        /// Each key sent to the first list fires a different action. A moves focus to the second
        /// list, B brings up a required message on the text box, C brings up the second list's
        /// fatal message, and D fills the text box with "Hello".
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage RunFlowPage = new RunFlowPage(driver, "8c6fc0de-3ed8-11eb-aa81-408d5c973c5c");
                RunFlowPage.WaitForPortalSpinner();

                CheckBoxListCompositeControl checkBoxListControl = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("a8607f39-ae58-43c9-a772-646bef723f97");
                CheckBoxListCompositeControl requiredValidationMessageControl = RunFlowPage.GetComponentByID<CheckBoxListCompositeControl>("499582d9-0fe0-4028-8bda-a0b3cde6e0bd");
                ButtonCompositeControl buttonControl = RunFlowPage.GetComponentByID<ButtonCompositeControl>("2247e262-59e9-4422-b8d3-eb46977c460e");
                TextBoxCompositeControl resultTextBoxControl = RunFlowPage.GetComponentByID<TextBoxCompositeControl>("5767a71a-2ef4-48bc-a34c-ada9f3c6f54c");
                ButtonPanel buttonPanel = RunFlowPage.GetComponentByID<ButtonPanel>("cb8e75c3-4bd2-474e-ae5e-2381fe118ce7");

                // The load check comes first, so a missing control fails here with a clear message
                // instead of failing later on focus.
                FrameworkUnitTestAssertion.Assert(checkBoxListControl.IsLoaded, "CheckBoxList control is not loaded");

                //the tests should be able to focus on the CheckBox control
                checkBoxListControl.EnsureElementIsActive();

                //this test should fire the key input defined in the CheckBox control
                checkBoxListControl.SendKey("A");

                // Focus on the second list is how the effect of key A is observed. The first list
                // is then focused again so the next key goes to it.
                requiredValidationMessageControl.EnsureElementIsActive();
                checkBoxListControl.Focus();


                checkBoxListControl.SendKey("B");
                // Key B is expected to leave the result text box with a required-validation
                // message naming the flow value.
                resultTextBoxControl.AssertHasRequiredValidation("Flow: value");

                // The first list is focused again before each key, because each key is sent to
                // that list and an earlier action may have moved focus away.
                checkBoxListControl.Focus();

                checkBoxListControl.SendKey("C");
                requiredValidationMessageControl.AssertHasFatalValidation();
                requiredValidationMessageControl.AssertHasValidationWithMessage("X should be selected");

                checkBoxListControl.Focus();

                checkBoxListControl.SendKey("D");
                // The text box may fill only after the key's action completes, so the match is
                // retried, with 10 passed as the limit.
                resultTextBoxControl.AssertUntilTextMatch("Hello",10);


            }
           );
        }
    }
}
