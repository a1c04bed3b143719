/*
 * Runs browser tests of the list box composite control through WebTestRunner.RunTest, which hands
 * each test lambda a driver. Each test opens a run-flow page by its identifier, waits for the
 * portal spinner, then looks up list boxes and button panels by component identifier. It then
 * asserts on labels, listed and selected items, disabled, hidden and visible states, validation
 * messages and outcome rules. Tests share no state. Within a test the order of steps matters:
 * after any form submit, handles are fetched again before further checks rather than reused.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// The category attribute groups these tests with the other form control tests in the
    /// framework's test listings.
    /// </summary>
    [NUnit.Framework.TestFixture,FrameworkUnitTestCategory("Simple Form Controls")]
    public class ListBoxCompositeControlTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // The lambda receives the driver from the runner and builds every page object from it;
            // all lookups and assertions happen inside this callback.
            WebTestRunner.RunTest(
                (driver) =>
                {
                    var runflow = new RunFlowPage(driver, "f781286d-3f66-11eb-aa81-408d5c973c5c");
                    // Components are looked up only after this wait, so the lookups below run
                    // against the loaded form.
                    runflow.WaitForPortalSpinner();

                    ButtonPanel buttonPanel = runflow.GetComponentByID<ButtonPanel>("74783db3-a676-433f-8fbc-86db8cc4c47d");
                    ListBoxCompositeControl listBoxCompositeControl = runflow.GetComponentByID<ListBoxCompositeControl>("d6b4c043-bff7-46cf-9461-c018b7c1b0ed");
                    ListBoxCompositeControl listBoxCompositeControlFromData = runflow.GetComponentByID<ListBoxCompositeControl>("495b0de2-b9dc-4599-9239-c5469d6d89e1");

                    // The failure text embeds both the expected constant and the actual help
                    // message, so a mismatch shows both values in the report.
                    FrameworkUnitTestAssertion.Assert(listBoxCompositeControl.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{listBoxCompositeControl.HelpMessage}'");
                    listBoxCompositeControl.AssertLabelText("Static Single Select List");
                    listBoxCompositeControlFromData.AssertLabelText("MultipleSetectListFromDataName");
                    // Selections are checked before submitting: the data-bound list must start
                    // with two items selected, the static list with one.
                    listBoxCompositeControlFromData.EnsureSelectedItems(new string[] { "India", "England" });
                    listBoxCompositeControl.EnsureSelectedItems(new string[] { "A" });
                    // The submit wait must follow the click before the same identifiers are looked
                    // up again on the resulting form.
                    buttonPanel.ClickOk();
                    runflow.WaitForFormSubmit();

                    // These lookups use the same identifiers as the handles fetched before the
                    // submit, and the same selections are asserted again after it.
                    ListBoxCompositeControl listBoxCompositeControl1 = runflow.GetComponentByID<ListBoxCompositeControl>("d6b4c043-bff7-46cf-9461-c018b7c1b0ed");
                    ListBoxCompositeControl listBoxCompositeControl2 = runflow.GetComponentByID<ListBoxCompositeControl>("495b0de2-b9dc-4599-9239-c5469d6d89e1");
                    listBoxCompositeControl2.EnsureSelectedItems(new string[] { "India", "England" });
                    listBoxCompositeControl1.EnsureSelectedItems(new string[] { "A" });
                });
        }

        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    var runflow = new RunFlowPage(driver, "282acee6-3f6e-11eb-aa81-408d5c973c5c");
                    runflow.WaitForPortalSpinner();

                    ButtonPanel buttonPanel = runflow.GetComponentByID<ButtonPanel>("6ff9f59e-8aae-4385-86d1-9fe3becddb40");
                    ListBoxCompositeControl listBoxCompositeControl1 = runflow.GetComponentByID<ListBoxCompositeControl>("e0a3ba8a-8d8b-499d-93af-43a01320d721");
                    ListBoxCompositeControl listBoxCompositeControl2 = runflow.GetComponentByID<ListBoxCompositeControl>("280daaf9-f96d-4710-83d1-663970a2f406");
                    ListBoxCompositeControl listBoxCompositeControl3 = runflow.GetComponentByID<ListBoxCompositeControl>("8df610ed-a21b-41f9-9abf-1d7ba944e15c");

                    // Each of the three controls covers one property: disabled, hidden, and a
                    // selection requirement checked once OK is clicked.
                    listBoxCompositeControl1.EnsureControlIsDisabled();
                    listBoxCompositeControl2.EnsureControlIsHidden();
                    buttonPanel.ClickOk();
                    // This assertion comes after ClickOk, so the message is checked after a submit
                    // attempt with nothing selected in this control.
                    listBoxCompositeControl3.AssertHasValidationWithMessage("Any item should be selected");
                });
        }

        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    var runflow = new RunFlowPage(driver, "3a5b6cd1-3f70-11eb-aa81-408d5c973c5c");
                    runflow.WaitForPortalSpinner();

                    ButtonPanel buttonPanel = runflow.GetComponentByID<ButtonPanel>("8b2718be-93ce-4725-a673-47c4b49138f1");
                    ListBoxCompositeControl listBoxCompositeControl1 = runflow.GetComponentByID<ListBoxCompositeControl>("ec417f17-a832-41ac-b4ce-a9edfbb7264b");
                    ListBoxCompositeControl listBoxCompositeControl2 = runflow.GetComponentByID<ListBoxCompositeControl>("485b7169-e5c7-44b9-b7b5-45c7c5fbf2e5");
                    ListBoxCompositeControl listBoxCompositeControl3 = runflow.GetComponentByID<ListBoxCompositeControl>("c220e1ca-d092-4bb7-8aae-dd27ef2723be");
                    ListBoxCompositeControl listBoxCompositeControl4 = runflow.GetComponentByID<ListBoxCompositeControl>("d011dd72-0639-4169-9cab-af0b5d593147");

                    // Expects four items with "14" preselected, under the label GetValueOnStartup.
                    listBoxCompositeControl1.EnsureListItems(new string[] { "11", "12", "13", "14" });
                    listBoxCompositeControl1.EnsureSelectedItems(new string[] { "14" });
                    listBoxCompositeControl1.AssertLabelText("GetValueOnStartup");

                    // Expects two of the four items already selected, under the label "Get Value
                    // After 5 Sec".
                    listBoxCompositeControl2.EnsureListItems(new string[] { "John", "Dwayne", "Bob", "Roman" });
                    listBoxCompositeControl2.EnsureSelectedItems(new string[] { "John", "Dwayne" });
                    listBoxCompositeControl2.AssertLabelText("Get Value After 5 Sec");

                    // Control 4 is changed before control 3 is read, because control 3's expected
                    // items ("A" to "D") and selection ("C") go with its GetValueOnSelectionChange
                    // label.
                    listBoxCompositeControl4.SelectItems("India");
                    listBoxCompositeControl3.EnsureListItems(new string[] { "A", "B", "C", "D" });
                    listBoxCompositeControl3.EnsureSelectedItems(new string[] { "C" });
                    listBoxCompositeControl3.AssertLabelText("GetValueOnSelectionChange");
                });
        }

        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    var runflow = new RunFlowPage(driver, "2f6ad611-3f74-11eb-aa81-408d5c973c5c");
                    runflow.WaitForPortalSpinner();

                    ListBoxCompositeControl listBoxCompositeControl1 = runflow.GetComponentByID<ListBoxCompositeControl>("74b77dcd-7834-44a1-b0fb-d5bca73c5f77");
                    ListBoxCompositeControl listBoxCompositeControl2 = runflow.GetComponentByID<ListBoxCompositeControl>("d97c1146-a50f-43b5-bce2-9a1b385a6efe");
                    ListBoxCompositeControl listBoxCompositeControl3 = runflow.GetComponentByID<ListBoxCompositeControl>("b277e69f-9667-42b3-8374-9aba1661dfed");
                    ButtonPanel buttonpanel = runflow.GetComponentByID<ButtonPanel>("f07f9c18-9384-4dd1-997d-f280e35a2c41");

                    // Controls 1 and 2 are checked on load, before any click. Control 2 is
                    // expected to show a warning rather than a blocking message.
                    listBoxCompositeControl1.AssertHasValidationWithMessage("India should be selected");
                    listBoxCompositeControl2.AssertHasWarningValidation();
                    listBoxCompositeControl2.AssertHasWarningValidationWithMessage("A is not selected");
                    // Control 3 is checked only after OK is clicked, where it must show a fatal
                    // validation.
                    buttonpanel.ClickOk();

                    listBoxCompositeControl3.AssertHasFatalValidation();
                    listBoxCompositeControl3.AssertHasValidationWithMessage("12 should be selected");
                    // Selecting "12" must clear the validation, and deselecting it must bring back
                    // the same fatal message. This round trip checks that validation is evaluated
                    // again in both directions.
                    listBoxCompositeControl3.SelectItems("12");
                    listBoxCompositeControl3.EnsureNoValidation();
                    listBoxCompositeControl3.DeSelectItems("12");
                    listBoxCompositeControl3.AssertHasFatalValidation();
                    listBoxCompositeControl3.AssertHasValidationWithMessage("12 should be selected");
                });
        }

        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    var runflow = new RunFlowPage(driver, "2abee3fb-3f73-11eb-aa81-408d5c973c5c");
                    runflow.WaitForPortalSpinner();

                    ListBoxCompositeControl listBoxCompositeControl1 = runflow.GetComponentByID<ListBoxCompositeControl>("4e9e4fd5-1609-42e5-b086-228f3efecebb");
                    ListBoxCompositeControl listBoxCompositeControl2 = runflow.GetComponentByID<ListBoxCompositeControl>("ba42c032-e2be-41c6-aee1-be8cb8f80e58");
                    ListBoxCompositeControl listBoxCompositeControl3 = runflow.GetComponentByID<ListBoxCompositeControl>("05a140de-c87e-4c67-becd-b41b28513606");
                    ButtonPanel buttonPanel = runflow.GetComponentByID<ButtonPanel>("0c77ddd6-a885-4ed5-9ee8-6843295ca702");

                    // Choosing "England" must hide control 2. Choosing "India" afterwards must
                    // show it again, so the hidden check has to come before the second selection.
                    listBoxCompositeControl3.SelectItems("England");
                    listBoxCompositeControl2.EnsureControlIsHidden();

                    listBoxCompositeControl3.SelectItems("India");
                    listBoxCompositeControl2.EnsureControlIsVisible();
                });
        }

        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    var runflow = new RunFlowPage(driver, "07bbf7e1-3f75-11eb-aa81-408d5c973c5c");
                    runflow.WaitForPortalSpinner();

                    ListBoxCompositeControl listBoxCompositeControl = runflow.GetComponentByID<ListBoxCompositeControl>("153db223-a8e2-42f3-9fab-d653e0944825");
                    ButtonPanel buttonPanel = runflow.GetComponentByID<ButtonPanel>("0df60ad9-a041-42c5-b841-5ddc3dc62871");

                    // Selecting "12" alone is expected to submit the form through an outcome rule,
                    // with no button click, so the test waits for the submit.
                    listBoxCompositeControl.SelectItems("12");
                    runflow.WaitForFormSubmit();

                    // This button panel belongs to the form reached after the outcome. Its
                    // identifier is the same one BasicTest uses, and Cancel leads back to the list
                    // form.
                    ButtonPanel buttonPanel1 = runflow.GetComponentByID<ButtonPanel>("74783db3-a676-433f-8fbc-86db8cc4c47d");
                    buttonPanel1.ClickCancel();
                    runflow.WaitForFormSubmit();

                    // Both handles are fetched again after returning, because the earlier ones
                    // were obtained before two submits.
                    listBoxCompositeControl = listBoxCompositeControl = runflow.GetComponentByID<ListBoxCompositeControl>("153db223-a8e2-42f3-9fab-d653e0944825");
                    buttonPanel = runflow.GetComponentByID<ButtonPanel>("0df60ad9-a041-42c5-b841-5ddc3dc62871");
                    // Deselecting "12" must not fire the outcome. After the spinner clears, the
                    // original button panel still being loaded shows that the form was not
                    // submitted.
                    listBoxCompositeControl.DeSelectItems("12");
                    runflow.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(buttonPanel.IsLoaded, "Outcome rule gets triggered even after providing wrong value");
                });
        }

    }
}
