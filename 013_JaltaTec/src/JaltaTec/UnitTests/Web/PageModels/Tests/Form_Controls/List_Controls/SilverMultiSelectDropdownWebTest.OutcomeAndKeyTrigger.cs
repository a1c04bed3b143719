/*
 * Drives browser tests of a multi-select dropdown control on two flow pages, using
 * WebTestRunner.RunTest to hand a WebDriver to each lambda. OutcomeRuleTest selects and removes
 * items on several bound dropdowns, waiting for form submission before clicking a submit button.
 * KeyTriggerTest sets the dropdown's Text to single letters and then checks the effects: focus
 * moving to a div, selected checkboxes, validation messages, and the count of fatal validations on
 * an exit button. Steps in each test share one page object and run in order, so each assertion
 * depends on the page state left by the steps before it.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;
using OpenQA.Selenium;
using System.Net.Http;
using OpenQA.Selenium.Support.Extensions;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverMultiSelectDropdownWebTest : BaseUnitTest
    {
        /// <summary>
        /// The body contains no assertion of its own, so its outcome rests on every lookup,
        /// selection, removal, wait and click completing without throwing.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                #region Binding Test cases-->Select 2 items, remove one and submit form
                // The page is opened by a fixed flow identifier, and each control is found by its
                // own identifier, so these strings must match the flow that RunFlowPage loads.
                var runFlowPage = new RunFlowPage(driver, "b73227ba-a820-11e7-9c02-902b34b41aa4");
                var sampleMultiSelectBinding = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("52177e70-e481-4aed-880f-c3f1acd78517");
                sampleMultiSelectBinding.SelectItems(new[] { "BMW" });
                sampleMultiSelectBinding.SelectItems(new[] { "Nano" });
                // Selecting two items and then removing the first leaves only "Nano" selected when
                // the form is submitted.
                sampleMultiSelectBinding.RemoveItems(new[] { "BMW" });
                // The wait comes before the submit click, and every block below repeats this
                // wait-then-click order.
                runFlowPage.WaitForFormSubmit();
                var buttonSubmitForm = runFlowPage.GetComponentByID<SilverButton>("56d19c21-2426-471a-8342-f18b4f311a49");
                buttonSubmitForm.Click();

                #endregion


                #region Check that if a deleted item is passed in.

                // Same pattern on a second dropdown: after "Honda" is removed, only "Bentley"
                // remains selected for submission.
                var sampleSelectBindingDeleteItem = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("7199c3f0-6e59-4fde-9c40-412720455176");
                sampleSelectBindingDeleteItem.SelectItems(new[] { "Honda" });
                sampleSelectBindingDeleteItem.SelectItems(new[] { "Bentley" });
                sampleSelectBindingDeleteItem.RemoveItems(new[] { "Honda" });
                runFlowPage.WaitForFormSubmit();
                buttonSubmitForm = runFlowPage.GetComponentByID<SilverButton>("56d19c21-2426-471a-8342-f18b4f311a49");
                buttonSubmitForm.Click();

                #endregion


                #region Select items on min length binding and submit form
                // Two items are selected and none are removed, so this binding is submitted with
                // both "Z125 Pro" and "Rebel 300/500".
                var sampleSelectBindingMinLength = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("029b1c8f-ef9c-46a5-82b3-216e910ad5e4");
                sampleSelectBindingMinLength.SelectItems(new[] { "Z125 Pro" });
                sampleSelectBindingMinLength.SelectItems(new[] { "Rebel 300/500" });
                runFlowPage.WaitForFormSubmit();
                buttonSubmitForm = runFlowPage.GetComponentByID<SilverButton>("56d19c21-2426-471a-8342-f18b4f311a49");
                buttonSubmitForm.Click();
                #endregion


                #region Select items on another binding
                // "Rebel 300/500" is also selected here, on a different dropdown, after the
                // previous submission.
                var sampleSelectBindingBikes = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("1e2ee25d-ecdc-4903-97a1-a417a2a734bf");
                sampleSelectBindingBikes.SelectItems(new[] { "SuperSport" });
                sampleSelectBindingBikes.SelectItems(new[] { "Rebel 300/500" });
                runFlowPage.WaitForFormSubmit();
                var buttonOtherSubmit = runFlowPage.GetComponentByID<SilverButton>("5899269f-95b7-48fa-9c53-ba80081f289e");
                #endregion
            });
        }

        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                #region Key trigger test cases on value type and complex type
                var runFlowPage2 = new RunFlowPage(driver, "4af4da5d-a82b-11e7-9c02-902b34b41aa4");
                // Waits for the portal spinner before any control lookup.
                runFlowPage2.WaitForPortalSpinner();
                var sampleMultiSelectValidation = runFlowPage2.GetComponentByID<SilverMultiSelectDropdown>("f49fd2ce-a0bb-4aa5-8189-5617aa4e8c75");
                var carCheckBoxList = runFlowPage2.GetComponentByID<SilverCheckBoxList>("82247ca6-a12e-4a8f-828d-da0bf115e1fa");
                var exitButton = runFlowPage2.GetComponentByID<SilverButton>("8314b307-daf8-44ce-b21b-c2e1c836042e");

                // Going by the assertions that follow, "C" is checked by focus, "D" by checkbox
                // data, "A" by validation and "B" by the exit button.
                sampleMultiSelectValidation.Text = "C";
                                
                // ActiveElement returns whichever element currently has focus, and its tag name is
                // compared with "div" ignoring case.
                var activeElement = driver.SwitchTo().ActiveElement();
                var tagName = activeElement.TagName;
                FrameworkUnitTestAssertion.Assert(tagName.Equals("div", StringComparison.OrdinalIgnoreCase), $"GoToControl trigger is not working on CheckBoxList form control expected focused element:'div' getting:{tagName}.");

                //Run Data Flow On KeyTrigger
                sampleMultiSelectValidation.SelectItems(new[] { "Toyota Vios" });
                // After "Toyota Vios" is selected, "D" is expected to carry that selection into
                // carCheckBoxList, and WaitForCheckBoxes runs before the check so the list has
                // rendered.
                sampleMultiSelectValidation.Text = "D";
                carCheckBoxList.WaitForCheckBoxes();
                FrameworkUnitTestAssertion.Assert(carCheckBoxList.HasSelectedCheckBoxes("Toyota Vios"), "Fail: Unable to run key trigger RunDataFlow on value type. carCheckBoxList doesn't got data flow value.");

                //Run Validation On KeyTrigger
                sampleMultiSelectValidation.Text = "A";
                // With only "Toyota Vios" selected, the expected message says the selection needs
                // "Maruti Suzuki Ignis" or "Tata Nexon", so a fatal validation must be present.
                FrameworkUnitTestAssertion.Assert(carCheckBoxList.HasValidationWithMessage("Validation Rule Broken. Selected item should contain Maruti Suzuki Ignis / Tata Nexon."), "Fail: Fatal validation not shown on carCheckBoxList for value type when rule run on KeyTrigger.");
                // Adding "Tata Nexon" keeps "Toyota Vios", so the next data check expects both
                // boxes and the following "A" expects no fatal validations.
                sampleMultiSelectValidation.SelectItems(new[] { "Tata Nexon" });
                sampleMultiSelectValidation.Text = "D";
                carCheckBoxList.WaitForCheckBoxes();
                FrameworkUnitTestAssertion.Assert(carCheckBoxList.HasSelectedCheckBoxes("Toyota Vios","Tata Nexon"), "Fail: Unable to run key trigger RunDataFlow on value type. carCheckBoxList doesn't got data flow value.");
                sampleMultiSelectValidation.Text = "A";
                FrameworkUnitTestAssertion.Assert(!carCheckBoxList.HasFatalValidations(),$"Fail: Unable to run key trigger RunValidation on value type. carCheckBoxList still shows validation error.Actual value {carCheckBoxList.HasFatalValidations()} & Expected value False");

                //Run ActionControl On KeyTrigger
                sampleMultiSelectValidation.Text = "B";
                // Success is measured as exactly one fatal validation on the exit button.
                FrameworkUnitTestAssertion.Assert(exitButton.GetAllFatalValidations().Count() == 1, $"Fail: Unable to run key trigger ActionControl on value type. ActionControl trigger doesn't click Exit button.");

                // The same letter sequence repeats on a second dropdown bound to bikeCheckBoxList,
                // where the validation outcomes come in the opposite order.
                var sampleComplexMultiSelect = runFlowPage2.GetComponentByID<SilverMultiSelectDropdown>("97800fae-c6d9-4407-bcc8-70cffa2874b3");
                var bikeCheckBoxList = runFlowPage2.GetComponentByID<SilverCheckBoxList>("a6ee9566-d885-4790-a86c-b5799999c325");

                sampleComplexMultiSelect.Text = "C";

                activeElement = driver.SwitchTo().ActiveElement();
                tagName = activeElement.TagName;
                FrameworkUnitTestAssertion.Assert(tagName.Equals("div", StringComparison.OrdinalIgnoreCase), $"GoToControl trigger is not working on CheckBoxList form control expected focused element:'div' getting:{tagName}.");

                //Run Data Flow On KeyTrigger
                sampleComplexMultiSelect.SelectItems(new[] { "SuperSport" });
                sampleComplexMultiSelect.Text = "D";
                bikeCheckBoxList.WaitForCheckBoxes();
                FrameworkUnitTestAssertion.Assert(bikeCheckBoxList.HasSelectedCheckBoxes("SuperSport"), "Fail: Unable to run key trigger RunDataFlow on Complex type. bikeCheckBoxList doesn't got data flow value.");

                //Run Validation On KeyTrigger
                sampleComplexMultiSelect.Text = "A";
                // With "SuperSport" selected, the rule is satisfied, so no fatal validation is
                // expected.
                FrameworkUnitTestAssertion.Assert(!bikeCheckBoxList.HasFatalValidations(), $"Fail: Unable to run key trigger RunValidation on Complex type. bikeCheckBoxList does show validation error.Actual value {bikeCheckBoxList.HasFatalValidations()} & Expected value False");

                // Swapping "SuperSport" for "SCR 950" leaves the selection without either required
                // item, so the "A" below must show the broken-rule message.
                sampleComplexMultiSelect.RemoveItems(new[] { "SuperSport" });
                sampleComplexMultiSelect.SelectItems(new[] { "SCR 950" });
                sampleComplexMultiSelect.Text = "D";
                bikeCheckBoxList.WaitForCheckBoxes();
                FrameworkUnitTestAssertion.Assert(bikeCheckBoxList.HasSelectedCheckBoxes("SCR 950"), "Fail: Unable to run key trigger RunDataFlow on Complex type. bikeCheckBoxList doesn't got data flow value.");

                sampleComplexMultiSelect.Text = "A";
                FrameworkUnitTestAssertion.Assert(bikeCheckBoxList.HasValidationWithMessage("Validation Rule Broken. Selected item should contain SuperSport/Z125 Pro."), $"Fail: Fatal validation not shown for Complex type when rule run On KeyTrigger.");

                //Run ActionControl On KeyTrigger
                sampleComplexMultiSelect.Text = "B";
                // exitButton is the reference looked up at the start, and the expected count is
                // still exactly one after this second "B".
                FrameworkUnitTestAssertion.Assert(exitButton.GetAllFatalValidations().Count() == 1, $"Fail: Unable to run key trigger ActionControl on Complex type. ActionControl trigger doesn't click Exit button.");

                #endregion
            });
        }

    }
}
