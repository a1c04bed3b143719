/*
 * Runs one browser test of data flows and field rules on a form page, driving the controls in a
 * fixed sequence and checking each rule's effect. Typing into the first text box must copy its
 * value into the second, and the second box's validation must appear or clear depending on its
 * text. Toggling a checkbox must show or hide one text box and enable or disable another.
 * Appending text must trigger a data flow. Each step builds on the state left by the previous one,
 * and most results are polled with two-second waits rather than read once.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Miscellaneous
{
    [FrameworkUnitTestCategory("Form Controls")]
    [TestFixture]
    public class FlowPageDataTest : BaseUnitTest
    {

        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the "BasicTest" page of the given folder; the spinner wait is capped at
                // five seconds.
                HomePage homePage = new HomePage(driver, "e147dc34-79fd-11e8-9c2c-902b34b3f4ae", "BasicTest");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                SilverTextBox text1 =
                    homePage.GetComponentByID<SilverTextBox>("9f3bf5ac-f4d3-4620-b4a6-0da91a812b4f");
                SilverTextBox text2 =
                    homePage.GetComponentByID<SilverTextBox>("a6f0c490-eccb-4a50-a092-54e1b9b020e5");
                SilverTextBox text3 =
                    homePage.GetComponentByID<SilverTextBox>("a55e63f1-bc92-4125-81ea-ed79127c7a3d");
                SilverTextBox text4 =
                    homePage.GetComponentByID<SilverTextBox>("aea48c79-9651-4fbe-b8bc-ebf667aa6487");
                SilverCheckBox check =
                    homePage.GetComponentByID<SilverCheckBox>("34e9ccdf-adc5-4537-87ce-758cb7eba76a");
                SilverButton button =
                    homePage.GetComponentByID<SilverButton>("70b3e78b-5876-4d25-a9aa-a805906a2546");

                /* Data Flow Section */

                text1.Text = "Hola";
                // The data flow should copy "Hola" from text1 into text2; the check retries for up
                // to two seconds.
                text2.AssertUntilTextMatch("Hola", "Data flow not working. Text Box 2 value does not match",
                    TimeSpan.FromSeconds(2));

                /* Field Rule section with validation  OnValidateComponent */
                FrameworkUnitTestAssertion.Assert(
                    text2.HasValidationWithMessage("Validation Rule Broken"),
                    "Validation rule not working. Validation is not shown on second text box for invalid input");

                // Replacing "Hola", which triggered the validation message above, with a value the
                // rule accepts must clear all validations on text2.
                text2.Text = "Torsanix";
                FrameworkUnitTestAssertion.Assert(text2.WaitUntilAllValidationsGone(),
                    "Validation rule not working. Validation is still visible on the second text box for valid input");

                /* Field Rule section with Onclick */
                check.Value = true;

                // The checkbox value is confirmed first, so a click that did not register is
                // reported apart from the rule checks that follow.
                FrameworkUnitTestAssertion.Assert(
                    check.IsCheckBoxValueMatchedWithWait(true, TimeSpan.FromSeconds(2)),
                    "Check box value does match after clicking on it.");


                /* Field Rule section with Visible and Enabled */
                FrameworkUnitTestAssertion.Assert(
                    text3.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box Three is expected to get visible when rule get trigger on value change of checkbox, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(
                    text4.IsEnabledWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box Three is expected to get enable when rule get trigger on value change of checkbox, but it is disabled");


                /* Field Rule section with Visible and Enabled */
                check.Value = false;
                // Clearing the checkbox must reverse both rules: text3 hidden and text4 disabled.
                FrameworkUnitTestAssertion.Assert(
                    check.IsCheckBoxValueMatchedWithWait(false, TimeSpan.FromSeconds(2)),
                    "Check box value does match after clicking on it.");
                FrameworkUnitTestAssertion.Assert(
                    text3.IsHiddenWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box Three is expected to get hidden when rule get trigger on value change of checkbox, but it is visible.");

                FrameworkUnitTestAssertion.Assert(
                    text4.IsDisabledWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box Three is expected to get disable when rule get trigger on value change of checkbox, but it is enabled");

                /* Field Rule section with RunDataFlow */
                check.Value = true;
                // The checkbox is set back to true so text4 is enabled again before text is typed
                // into it.
                FrameworkUnitTestAssertion.Assert(
                    check.IsCheckBoxValueMatchedWithWait(true, TimeSpan.FromSeconds(2)),
                    "Check box value does match after clicking on it.");

                // Focus is set before appending "J"; the changed value of text4 should fire the
                // RunDataFlow rule, which writes "Hello" into text3.
                text4.SetFocus().AppendText("J");
                text3.AssertUntilTextMatch("Hello",
                    "Trigger Type - RunDataFlow not working on text box., TimeSpan.FromSeconds(2)");
                
                /* Flow with data flow dataField mapping */
                text3.Text = "admin";
                
                // Setting text3 starts a flow, so the spinner wait lets its result appear before
                // the next controls are looked up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                
                SilverLabel text5 =
                    homePage.GetComponentByID<SilverLabel>("7c3de94b-06d2-4ed2-be82-0ba4ce3ad91d");
                
                SilverTextBox text6 =
                    homePage.GetComponentByID<SilverTextBox>("db7c4a0f-9d59-471f-971f-6112d51bc2f8");
                
                // text6 is expected to hold "Hola", the value first typed into text1, mapped
                // across to the second form; it is read once, with no wait.
                FrameworkUnitTestAssertion.Assert(text6.Text == "Hola",
                    $"Incorrect mapping between textbox of twoforms. Expected:'Hola', Getting:{text6.Text}.");
            });
        }
    }
}
