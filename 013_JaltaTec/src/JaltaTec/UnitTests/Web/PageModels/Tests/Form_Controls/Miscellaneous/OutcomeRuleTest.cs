/*
 * Runs two browser tests of an outcome rule on a flow form, each starting a flow by ID through
 * WebTestRunner. Picking the first combo value should fill a text box on the same form. Picking
 * the second value should submit the form, after which a text box on the next form must hold that
 * second value. Both tests use the same control IDs and steps and differ only in the flow they
 * open.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Miscellaneous
{
    [FrameworkUnitTestCategory("Form Controls")]
    [TestFixture]
    public class OutcomeRuleTest : BaseUnitTest
    { 
        [Test]
        public void OutcomeRuleWithDataFlow()
        {
            WebTestRunner.RunTest(
            (RemoteWebDriver driver) =>
            {          
                // The flow to run is chosen by this ID; the components below are then looked up on
                // that flow's first form by their own IDs.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "a400f20b-3354-11e8-9c1f-902b34b80ee3");
                
                SilverCombo silverCombo = runFlowPage.GetComponentByID<SilverCombo>("30092fce-741b-4970-a1a7-8f47803eefe1");
                SilverTextBox silverTextSilveTextBox1 = runFlowPage.GetComponentByID<SilverTextBox>("26228bbf-6769-44ba-83b7-8de346afa8ee");
                SilverButton silverButton = runFlowPage.GetComponentByID<SilverButton>("a5931d65-3cc0-4b83-adbf-5dd228c79fd2");

                silverCombo.SelectItem("user@company.example");
                // The failure message reads the text box once, when the message string is built
                // before the call, so the actual value it reports comes from before any retrying.
                silverTextSilveTextBox1.AssertUntilTextMatch("user@company.example", "Fail: Textbox value does not matched. Expected 'user@company.example' and actual is '" + silverTextSilveTextBox1.Text + "'");

                // No button is clicked after this selection: the change itself is expected to take
                // the outcome and submit the form, so the test only waits for the submit.
                silverCombo.SelectItem("admin@company.example");

                runFlowPage.WaitForFormSubmit();

                // Looked up only after the submit, because this text box belongs to the form shown
                // after the outcome is taken.
                SilverTextBox silverTextSilveTextBox2 = runFlowPage.GetComponentByID<SilverTextBox>("1901c291-efff-48ef-a4d5-ae48936f7918");
                // A single read with no retry, so it depends on WaitForFormSubmit having let the
                // new form finish loading.
                FrameworkUnitTestAssertion.Assert(silverTextSilveTextBox2.Text == "admin@company.example", "Fail: Textbox value does not matched. Expected 'admin@company.example' and actual is '" + silverTextSilveTextBox2.Text + "'");
            }, null, false);
        }

        [Test]
        public void OutcomeRuleWithDifferentInputAndDifferentTriggerValue()
        {
            WebTestRunner.RunTest(
            (RemoteWebDriver driver) =>
            {
                // Same control IDs and steps as OutcomeRuleWithDataFlow; only this flow ID
                // differs, so any difference in result comes from that flow's rule setup.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "6dac8023-39a5-11e8-9c20-902b34b80ee3");

                SilverCombo silverCombo = runFlowPage.GetComponentByID<SilverCombo>("30092fce-741b-4970-a1a7-8f47803eefe1");
                SilverTextBox silverTextSilveTextBox1 = runFlowPage.GetComponentByID<SilverTextBox>("26228bbf-6769-44ba-83b7-8de346afa8ee");
                SilverButton silverButton = runFlowPage.GetComponentByID<SilverButton>("a5931d65-3cc0-4b83-adbf-5dd228c79fd2");

                silverCombo.SelectItem("user@company.example");

                // The data flow fills the text box after the selection, so the check keeps
                // retrying until the text matches.
                silverTextSilveTextBox1.AssertUntilTextMatch("user@company.example", "Fail: Textbox value does not matched. Expected 'user@company.example' and actual is '" + silverTextSilveTextBox1.Text + "'");

                silverCombo.SelectItem("admin@company.example");
               
                // As in the first test, the second selection alone is expected to submit the form.
                runFlowPage.WaitForFormSubmit();

                SilverTextBox silverTextSilveTextBox2 = runFlowPage.GetComponentByID<SilverTextBox>("1901c291-efff-48ef-a4d5-ae48936f7918");
                FrameworkUnitTestAssertion.Assert(silverTextSilveTextBox2.Text == "admin@company.example", "Fail: Textbox value does not matched. Expected 'admin@company.example' and actual is '" + silverTextSilveTextBox2.Text + "'");
            }, null, false);
        }
    }
}
