/*
 * Browser tests that drive running flows through WebTestRunner and check data repeater behaviour.
 * KeyTriggerTest types single letters into repeater controls and checks what each key trigger
 * does: moving focus, running validation, running a data flow or triggering an action. It then
 * submits the form and repeats the checks on a second repeater, where the effects show up as
 * row-count changes. Most checks go through one ExceptionHolder, so a failing step does not stop
 * later ones, and all failures are reported together at the end. The two validation tests open
 * different flows and pass each page to the shared ValidationRule routine of this class.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using NUnit.Framework;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [TestFixture]
    public partial class DataRepeaterWebTest: BaseUnitTest
    {

        /// <summary>
        /// Covers the four key-trigger types (GoToControl, RunValidation, RunDataFlow,
        /// TriggerAction) on two repeaters, one before and one after a form submit.
        /// </summary>
        [Test ]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "31b15e7a-4490-11e8-9c24-902b34b3f4ae");

                // Collects failures from the Execute calls below and reports them at
                // errorHolder.Assert, so one broken trigger does not hide the results of the
                // others.
                ExceptionHolder errorHolder = new ExceptionHolder();

                DataRepeater dataRepeater = page.GetComponentByID<DataRepeater>("d61f5cd7-6ddc-446e-8e6d-90f1c19ea43b");

                FrameworkUnitTestAssertion.Assert(dataRepeater.IsLoaded, $"Data repeater with applied key triggers is not loaded on the form load");

                // Arguments are evaluated in order, so the message's row count is read after the
                // wait returns and shows the count at that moment.
                FrameworkUnitTestAssertion.Assert(dataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Row items count does not match. Expected: '1' but getting: '{dataRepeater.GetAllItems().Count()}'");

                // The trailing 0 selects the control inside the first repeater row.
                SilverTextBox itemNameTextBox = dataRepeater.GetComponentByID<SilverTextBox>("2bee4bfd-7ba2-403e-b292-b4a8e5c46cc9", 0);

                SilverNumberBox quantityNumberbox = dataRepeater.GetComponentByID<SilverNumberBox>("66cb1475-d0a3-4929-b6fc-d7490e625220", 0);
                quantityNumberbox.DataName = "QTY and PRICE should be more than 0";

                SilverNumberBox priceNumberbox = dataRepeater.GetComponentByID<SilverNumberBox>("ab894c8a-4ce8-48b1-9f7d-dc420c1e1381", 0);
                priceNumberbox.DataName = "QTY and PRICE should be more than 0";

                SilverLabel localGSTLabel = dataRepeater.GetComponentByID<SilverLabel>("54ecb093-a322-4805-81f8-b82f1bd40847", 0);

                SilverLabel totalLabel = dataRepeater.GetComponentByID<SilverLabel>("5273bda7-b86c-47fa-982a-8493f5a56948", 0);

                SilverEventButton processButton = dataRepeater.GetComponentByID<SilverEventButton>("d7dfa5f1-7eae-49f6-be0d-1e9d54b753ce", 0);

                SilverButton doneButton = page.GetComponentByID<SilverButton>("c4d9cf58-95e7-442b-a674-70905e7dd8c2");

                // The text box gets focus before the letter is typed, so the key trigger fires
                // from within the repeater row.
                itemNameTextBox.SetFocus().Text = "F";
                errorHolder.Execute(() => FrameworkUnitTestAssertion.Assert(priceNumberbox.IsActiveWithWait(), "Trigger Type - GoToControl not working on data repeater. Price numberbox is expected to get focus."));

                // Price is set to 100 first, so the "V" check below can only be satisfied by the
                // still-unset quantity failing the "more than 0" rule.
                priceNumberbox.ValueAsInt = 100;
                itemNameTextBox.SetFocus().Text = "V";
                errorHolder.Execute(()=>FrameworkUnitTestAssertion.Assert(quantityNumberbox.HasValidationWithMessage("QTY and PRICE should be more than 0"), "Trigger Type - RunValidation not working on data repeater. Fatal validation was expected on Quantity numberbox but no validation found."));

                // With quantity 5 and price 100, the "D" data flow is expected to write "30.00"
                // into the local GST label within 5 seconds.
                quantityNumberbox.ValueAsInt = 5;
                itemNameTextBox.SetFocus().Text = "D";
                errorHolder.Execute(() => localGSTLabel.AssertUntilTextMatch("30.00", "Trigger Type - RunDataFlow not working on data repeater. Local GST label value does no match", TimeSpan.FromSeconds(5)));

                itemNameTextBox.SetFocus().Text = "A";
                errorHolder.Execute(() => totalLabel.AssertUntilTextMatch("530", "Trigger Type - TriggerAction not working on data repeater. Total label value does no match", TimeSpan.FromSeconds(5)));

                // The second repeater and its buttons are looked up only after WaitForFormSubmit
                // returns.
                doneButton.Click();
                page.WaitForFormSubmit();

                DataRepeater dataRepeaterWithKeyTriggers = page.GetComponentByID<DataRepeater>("c95be346-43ce-4360-a84a-8901b7586a9f");

                DataRepeaterAddButton dataRepeaterAddButton = page.GetComponentByID<DataRepeaterAddButton>("5b668dfe-ec1e-45ef-9efe-ddbe116f048c");
                FrameworkUnitTestAssertion.Assert(dataRepeaterAddButton.IsLoaded, "Fail: Data repeater add button not loaded");

                DataRepeaterRemoveButton dataRepeaterRemoveButton = page.GetComponentByID<DataRepeaterRemoveButton>("36bcbfe1-1fec-4563-83c5-8e0608641af4");
                FrameworkUnitTestAssertion.Assert(dataRepeaterRemoveButton.IsLoaded, "Fail: Data repeater remove button not loaded");


                SilverButton doneSilverButton = page.GetComponentByID<SilverButton>("6a9d308f-d044-40ec-93e0-822acab77f25");

                // The add button is expected to leave the key-trigger repeater with exactly one
                // row, which gives row index 0 below a control to fetch.
                dataRepeaterAddButton.Click();

                errorHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterWithKeyTriggers.MatchRowCountWithWait(1, TimeSpan.FromSeconds(4)), $"New row not added when click on data reapter add button. Expected row count: '1' but Getting: '{ dataRepeaterWithKeyTriggers.GetAllItems().Count()}'"));

                SilverTextBox firstNameTextBox = dataRepeaterWithKeyTriggers.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 0);

                // Focus is confirmed before each letter because the GoToControl trigger moves
                // focus away to the done button.
                firstNameTextBox.SetFocus();

                errorHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsActiveWithWait(TimeSpan.FromSeconds(2)), "First row FirstName textbox does not get active after focusing on it"));

                firstNameTextBox.AppendText("F");
                errorHolder.Execute(() => FrameworkUnitTestAssertion.Assert(doneSilverButton.IsActiveWithWait(TimeSpan.FromSeconds(1)), "Trigger Type - GoToControl applied on data repeater not working. Silver Button is expected to get focus but it is not."));

                // Focus is moved back, because the "F" trigger left it on doneSilverButton.
                firstNameTextBox.SetFocus();
                errorHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsActiveWithWait(TimeSpan.FromSeconds(2)), "First row FirstName textbox does not get active after focusing on it"));

                firstNameTextBox.AppendText("D");
                // "D" runs a data flow that is expected to raise the row count from 1 to 2.
                errorHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterWithKeyTriggers.MatchRowCountWithWait(2, TimeSpan.FromSeconds(2)), $"Trigger Type - RunDataFlow applied on data repeater not working. Row count does not match. Expected row count: '2' but Getting: '{ dataRepeaterWithKeyTriggers.GetAllItems().Count()}'"));


                firstNameTextBox.SetFocus();

                errorHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsActiveWithWait(TimeSpan.FromSeconds(2)), "First row FirstName textbox does not get active after focusing on it"));

                firstNameTextBox.AppendText("A");
                // "A" triggers an action that is expected to bring the row count back from 2 to 1.
                errorHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterWithKeyTriggers.MatchRowCountWithWait(1, TimeSpan.FromSeconds(2)), $"Trigger Type - TriggerAction applied on data repeater not working. Row count does not match. Expected row count: '1' but Getting: '{ dataRepeaterWithKeyTriggers.GetAllItems().Count()}'"));

                // The text box is fetched again because the row set changed after "D" and "A", so
                // the earlier reference may not be the current first-row element.
                firstNameTextBox = dataRepeaterWithKeyTriggers.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 0);

                firstNameTextBox.SetFocus();

                errorHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsActiveWithWait(TimeSpan.FromSeconds(2)), "First row FirstName textbox does not get active after focusing on it"));

                firstNameTextBox.AppendText("V");
                // With one row left, the rule "Row count should be equal to 2" evaluates false, so
                // the repeater itself must show this validation message.
                errorHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterWithKeyTriggers.HasValidationWithMessage("Row count should be equal to 2"), $"Trigger Type - RunValidation applied on data repeater not working. Validation is not displayed on Data Repeater though rule evaluates false when rule gets trigger via shortcutkey"));

                // Throws if any Execute call above recorded a failure.
                errorHolder.Assert();

            }, null, false);
        }

        /// <summary>
        /// Runs the shared ValidationRule checks against one flow, waiting for the portal spinner
        /// first so the helper starts on a loaded page.
        /// </summary>
        [Test]
        public void ValidationRuleTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "af2bcab3-8039-11e8-9c2d-902b34b3f4ae");
                page.WaitForPortalSpinner();

                ValidationRule(page);
            },
            null, false);
        }


        /// <summary>
        /// Runs the same ValidationRule checks as the test above, on a different flow, so both
        /// flows are held to the same expectations.
        /// </summary>
        [Test]
        public void ValdationRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "2ee04da4-a505-11ea-9ccf-902b34b3f4ae");
                page.WaitForPortalSpinner();

                ValidationRule(page);
            },
            null, false);
        }

    }
}
