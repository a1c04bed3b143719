/*
 * Browser-driven NUnit tests check the multi-select combo box composite control on forms opened by
 * flow id. Each test passes a lambda to WebTestRunner.RunTest, which supplies the driver. The
 * lambda opens a RunFlowPage, waits for the portal spinner, looks up the button panel and combo
 * boxes by component id, then drives them and checks the results. After a form submit, controls
 * are looked up again before they are checked further. Between them, the tests cover labels and
 * help text, list and selected items, disabled and hidden state, validation messages and severity,
 * visibility rules, outcome rules and key triggers.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests;
using JaltaTec.UnitTests.Web.Extenders;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// The framework category attribute groups this fixture under "Simple Form Controls" for the
    /// framework's own runner, alongside NUnit's TestFixture attribute.
    /// </summary>
    [FrameworkUnitTestCategory(new string[] { "Simple Form Controls" })]
    [TestFixture]
    public class MultiSelectComboBoxCompositeControlTest
    {
        // Checks help text, labels and the starting lists of two boxes, adds items to the second
        // box, submits with OK, then reads both boxes again.
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //ARRANGE
                RunFlowPage page = new RunFlowPage(driver, "38966d89-4415-11eb-aa85-408d5c973c5c");
                // Components are looked up only after the spinner wait, so the lookups run against
                // a loaded form.
                page.WaitForPortalSpinner();
                ButtonPanel buttonPanel = page.GetComponentByID<ButtonPanel>("d661fd33-d73a-40f0-a0d3-9e7f64b89db2");
                MultiSelectComboBoxCompositeControl multiSelectComboBox_1 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("0be2681f-7963-4b4c-b60c-5b406dd94a4e");
                MultiSelectComboBoxCompositeControl multiSelectComboBox_2 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("f19e6f92-0e45-4172-b82b-b9d99a1271dc");
                // The help message must equal the shared constant exactly, and the failure text
                // shows both the expected and the actual value.
                FrameworkUnitTestAssertion.Assert(multiSelectComboBox_1.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + multiSelectComboBox_1.HelpMessage + "'");
                multiSelectComboBox_1.AssertLabelText("StaticListAndSelectedItems");
                multiSelectComboBox_2.AssertLabelText("GetValuesFromDataName");

                //ASSERT
                multiSelectComboBox_2.EnsureSelectedItems(new string[] { "Aus", "Eng" });
                // The second box starts with Aus and Eng selected out of the four countries in its
                // list.
                multiSelectComboBox_2.EnsureListItems(new string[] { "Ind", "Pak", "Aus", "Eng" });

                //ACT (select new items)
                multiSelectComboBox_2.SelectItems(new string[] { "Ind", "Pak" });
                // Selecting Ind and Pak adds to the existing selection rather than replacing it,
                // so all four items are expected to be selected afterwards.
                multiSelectComboBox_2.EnsureSelectedItems(new string[] { "Ind", "Pak", "Aus", "Eng" });
                multiSelectComboBox_1.EnsureSelectedItems(new string[] { "A", "D" });
                multiSelectComboBox_1.EnsureListItems(new string[] { "A", "B", "C", "D" });
                buttonPanel.ClickOk();
                // The test waits for the submit to finish before the same component ids are used
                // to look up fresh references.
                page.WaitForFormSubmit();

                //ASSERT
                MultiSelectComboBoxCompositeControl multiSelectComboBox_1_1 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("0be2681f-7963-4b4c-b60c-5b406dd94a4e");
                MultiSelectComboBoxCompositeControl multiSelectComboBox_2_1 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("f19e6f92-0e45-4172-b82b-b9d99a1271dc");
                // After submission the expected arrays list Aus and Eng before Ind and Pak, and
                // the list holds the same four items as the selection.
                multiSelectComboBox_2_1.EnsureSelectedItems(new string[] { "Aus", "Eng", "Ind", "Pak" });
                multiSelectComboBox_2_1.EnsureListItems(new string[] { "Aus", "Eng", "Ind", "Pak" });
                // The first box is not changed by the test, so it keeps A and D selected through
                // the submit.
                multiSelectComboBox_1_1.EnsureSelectedItems(new string[] { "A", "D"});

            });
        }

        // Checks that box 1 is disabled and box 2 is hidden, then that clicking OK with box 3
        // empty raises its required message, and that selecting A clears it.
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //ARRANGE
                RunFlowPage page = new RunFlowPage(driver, "142f4d78-441b-11eb-aa85-408d5c973c5c");
                page.WaitForPortalSpinner();
                ButtonPanel buttonPanel = page.GetComponentByID<ButtonPanel>("b0a3fb60-31ee-4a5b-81b2-002ae7e86604");
                MultiSelectComboBoxCompositeControl multiSelectComboBox_1 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("ec3abf5f-d879-49ef-9ff1-ac5d21faa804");
                MultiSelectComboBoxCompositeControl multiSelectComboBox_2 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("ebdfbd68-4c55-4310-96a0-483ee3ac689b");
                MultiSelectComboBoxCompositeControl multiSelectComboBox_3 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("7bfd9e0c-258c-4155-9b47-400f8e56854c");

                //ASSERT
                multiSelectComboBox_1.EnsureControlIsDisabled();
                // Only box 1 is checked for disabled and only box 2 for hidden; box 3 stays usable
                // for the validation steps.
                multiSelectComboBox_2.EnsureControlIsHidden();

                //ACT
                buttonPanel.ClickOk();

                //Assert validation message
                multiSelectComboBox_3.AssertHasValidationWithMessage("Any item should be selected");

                //Reselect item and ensure no validatoin message
                multiSelectComboBox_3.SelectItems(new string[] {"A"});
                // The message is expected to clear once an item is selected, without clicking OK
                // again.
                multiSelectComboBox_3.EnsureNoValidation();
            });
        }

        // Three boxes are filled from different sources: values loaded at startup, values that
        // arrive later, and values derived after box 1 changes.
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //ARRANGE
                RunFlowPage page = new RunFlowPage(driver, "a58f6e96-441c-11eb-aa85-408d5c973c5c");
                page.WaitForPortalSpinner();
                ButtonPanel buttonPanel = page.GetComponentByID<ButtonPanel>("f39a4ba5-2e0b-4ba0-9050-1cea879941e0");
                MultiSelectComboBoxCompositeControl multiSelectComboBox_1 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("9df6fb7b-eea3-4c5e-82a0-03c157ea3011");
                MultiSelectComboBoxCompositeControl multiSelectComboBox_2 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("e1c98d8a-c00b-421c-84b2-5b2664abb836");
                MultiSelectComboBoxCompositeControl multiSelectComboBox_3 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("8d133782-c29e-490f-80a7-003413e749f2");

                //ASSERT
                multiSelectComboBox_1.EnsureListItems(new string[] { "A", "B", "C", "D" });
                // Box 1 starts with every item selected, A through D.
                multiSelectComboBox_1.EnsureSelectedItems(new string[] { "A", "B", "C", "D" });
                multiSelectComboBox_1.AssertLabelText("Get value on startup");

                multiSelectComboBox_2.EnsureListItems(new string[] { "11", "12", "13", "14" });
                // Box 2 has 13 and 14 selected out of 11 to 14. Its label says its values arrive
                // after a delay.
                multiSelectComboBox_2.EnsureSelectedItems(new string[] { "13", "14" });
                multiSelectComboBox_2.AssertLabelText("Get value in 5 sec");

                //ACT
                multiSelectComboBox_1.DeSelectItems(new string[] { "C" });

                //ASSERT
                multiSelectComboBox_3.EnsureListItems(new string[] { "Ind", "Eng", "Pak", "Aus" });
                // Box 3 is checked only after C is removed from box 1, because its list and
                // selection depend on that change.
                multiSelectComboBox_3.EnsureSelectedItems(new string[] { "Eng", "Aus" });
                multiSelectComboBox_3.AssertLabelText("Get value after startup value change");
            });
        }

        // Box 1 shows a warning from load, and box 2 shows a fatal error after OK. Selecting Ind
        // clears the error on box 2, and deselecting Ind brings it back.
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //ARRANGE
                RunFlowPage page = new RunFlowPage(driver, "5c761d2a-441d-11eb-aa85-408d5c973c5c");
                page.WaitForPortalSpinner();
                MultiSelectComboBoxCompositeControl multiSelectComboBox_1 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("0df2bfce-d31b-448c-b263-2209bf1f6f58");
                MultiSelectComboBoxCompositeControl multiSelectComboBox_2 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("94ed392e-0dfd-4920-bde9-957411e1101d");
                ButtonPanel buttonPanel = page.GetComponentByID<ButtonPanel>("7835f297-cb32-40f0-ac67-66588b0798c8");

                //ASSERT Initial
                multiSelectComboBox_1.AssertHasWarningValidation();
                // This warning appears before any user action, so it comes from the form's initial
                // state, not from a submit.
                multiSelectComboBox_1.AssertHasValidationWithMessage("A is not selected");

                //ACT
                buttonPanel.ClickOk();

                //ASSERT
                multiSelectComboBox_2.AssertHasValidationWithMessage("Ind should be selected");
                // The message and the severity are checked separately, so a fatal message shown as
                // a warning would fail here.
                multiSelectComboBox_2.AssertHasFatalValidation();

                //ACT (Try fixing validation)
                multiSelectComboBox_2.SelectItems(new string[] { "Ind" });

                //ASSERT
                multiSelectComboBox_2.EnsureNoValidation();

                //ACT (Again set back to invalid value)
                multiSelectComboBox_2.DeSelectItems(new string[] { "Ind" });

                //ASSERT
                multiSelectComboBox_2.AssertHasValidationWithMessage("Ind should be selected");
            });
        }

        // Box 1 is expected to be disabled. Box 2's visibility follows box 3's selection:
        // selecting Eng hides box 2, and then adding Ind shows it again.
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //ARRANGE
                RunFlowPage page = new RunFlowPage(driver, "55534b4c-441e-11eb-aa85-408d5c973c5c");
                page.WaitForPortalSpinner();
                MultiSelectComboBoxCompositeControl multiSelectComboBox_1 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("88c6ae0e-cf6f-4526-b4da-b8c793c5e22c");
                MultiSelectComboBoxCompositeControl multiSelectComboBox_2 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("8b409655-f205-4d3b-ad6f-e16bee9cd971");
                MultiSelectComboBoxCompositeControl multiSelectComboBox_3 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("284f1bfd-a808-41cd-b9ab-16e87c17e039");
                ButtonPanel buttonPanel = page.GetComponentByID<ButtonPanel>("545d4f0e-d205-4459-b5b0-448cf4b2c3a7");

                //ASSERT 
                multiSelectComboBox_1.EnsureControlIsDisabled();

                //ACT
                multiSelectComboBox_3.SelectItems(new string[] { "Eng" });
                //ASSERT
                multiSelectComboBox_2.EnsureControlIsHidden();

                //ACT 
                multiSelectComboBox_3.SelectItems(new string[] { "Ind" });

                //Assert 
                multiSelectComboBox_2.EnsureControlIsVisible();
            });
        }

        // Selecting A fires an outcome rule that moves to a form with its own button panel.
        // Cancelling returns to the first form, and deselecting A there must not fire the rule.
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //ARRANGE
                RunFlowPage page = new RunFlowPage(driver, "5339c453-441f-11eb-aa85-408d5c973c5c");
                page.WaitForPortalSpinner();
                MultiSelectComboBoxCompositeControl multiSelectComboBox_1 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("b15c4505-bbd6-4540-b452-aff56c841a5e");
                ButtonPanel buttonPanel = page.GetComponentByID<ButtonPanel>("16779f31-94d3-419f-b049-5dfcc6cb9562");

                //ACT (Select correct value and assert)
                multiSelectComboBox_1.SelectItem("A");
                // The outcome rule submits the form, so the test waits for the submit before
                // looking for the next form's panel.
                page.WaitForFormSubmit();
                ButtonPanel okPanel = page.GetComponentByID<ButtonPanel>("d661fd33-d73a-40f0-a0d3-9e7f64b89db2");

                // The panel found after the submit uses the same component id as the button panel
                // in BasicTest's flow.
                FrameworkUnitTestAssertion.Assert(okPanel.IsLoaded, "Outcome rule does not get triggered even after selecting correct value");
                okPanel.ClickCancel();
                // Cancel submits as well, so the test waits again before looking up the first
                // form's controls.
                page.WaitForFormSubmit();

                //ACT (Deselect and assert)
                multiSelectComboBox_1 = multiSelectComboBox_1 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("b15c4505-bbd6-4540-b452-aff56c841a5e");
                // The box and panel are looked up again after returning, in the same way BasicTest
                // refreshes its controls after a submit.
                buttonPanel = page.GetComponentByID<ButtonPanel>("16779f31-94d3-419f-b049-5dfcc6cb9562");

                multiSelectComboBox_1.DeSelectItem("A");
                // Here the test waits only for the spinner, because no submit is expected when the
                // rule does not fire.
                page.WaitUntilSpinnerGone();

                // If the original panel is still loaded, the form did not move on.
                FrameworkUnitTestAssertion.Assert(buttonPanel.IsLoaded, "Outcome rule gets triggered even after providing wrong value");
            });
        }

        // Each key sent to the focused box 1 fires a different reaction. A makes box 2 active, B
        // raises required validation on the text box, C raises a message on box 2, and D sets the
        // text box to Hello.
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //ARRANGE
                RunFlowPage page = new RunFlowPage(driver, "e0ba7fdb-4421-11eb-aa85-408d5c973c5c");
                // The text box, both boxes and the button are all looked up only after the spinner
                // wait.
                page.WaitForPortalSpinner();
                TextBoxCompositeControl textBox = page.GetComponentByID<TextBoxCompositeControl>("fbd85538-5f76-420d-b833-31230b24562b");
                MultiSelectComboBoxCompositeControl multiSelect_1 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("5ebac7be-827c-451c-b21b-bf374ec245e0");
                MultiSelectComboBoxCompositeControl multiSelect_2 = page.GetComponentByID<MultiSelectComboBoxCompositeControl>("b7ec0994-d508-4a0b-bb38-5edc3357e17c");
                ButtonCompositeControl button = page.GetComponentByID<ButtonCompositeControl>("d595c211-f58e-4e53-a4c5-9f24efedfc0f");

                //ACT (Focus and send keys keys)
                multiSelect_1.Focus();
                multiSelect_1.SendKey("A");

                //ASSERT
                multiSelect_2.EnsureElementIsActive();
                
                // Box 1 is focused again before each key, because the A trigger has just made box
                // 2 the active element.
                multiSelect_1.Focus();
                multiSelect_1.SendKey("B");

                //ASSERT
                textBox.AssertHasRequiredValidation("CompositeTextBox");

                //ACT
                multiSelect_1.Focus();
                multiSelect_1.SendKey("C");

                // Box 2 now shows the same required message that BasicPropertyTest expects when a
                // box is empty.
                multiSelect_2.AssertHasValidationWithMessage("Any item should be selected");

                multiSelect_1.Focus();
                multiSelect_1.SendKey("D");
                //ASSERT
                textBox.AssertUntilTextMatch("Hello"); //Event though key trigger runs only when multiselect is focused and should have triggered first time, the flow is destined to execute 3 times
            });
        }
    }
}
