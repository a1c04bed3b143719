/*
 * Uses Selenium to drive forms in a browser and checks how a user control list container handles
 * the keyboard, where the container repeats one set of child controls for each row. TabbingTest
 * presses Tab from control to control and asserts which control gets focus next. It also covers
 * rows that appear only after a checkbox list selection makes a data request. KeyTriggerTest types
 * single keys into row controls and checks the action each key is set to fire: moving focus,
 * raising a validation, updating another control or refreshing a dropdown's options. Page controls
 * are found by ID, and controls inside the container by ID plus a zero-based row index.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    using System;
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;
    using JaltaTec.UnitTests.Web.PageModels.Controls;
    using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
    using OpenQA.Selenium;

    /// <summary>
    /// Contains User Control List Container Test.
    /// </summary>
    [TestFixture]
    public partial class UserControlListContainerTest : BaseUnitTest
    {
        /// <summary>
        /// Test case to verify tabbing in a user control repeater.
        /// </summary>
        [Test]
        public void TabbingTest()
        {
            // The runner passes in the driver, and every page object in this block is built from
            // it, so the whole scenario runs inside this callback.
            WebTestRunner.RunTest(driver =>
            {
                #region Tabbing - Order. Form has 2 rows in user control list editor.
                // The form is opened by its ID. The tab order asserted below depends on this form
                // having exactly two rows in the container and on the order of the controls within
                // each row.
                RunFlowPage page = new RunFlowPage(driver, "d70f6988-ac40-11e8-9e88-902b34b80ee3");
                // The validation textbox and the submit button are page-level controls outside the
                // container; they are the tab stops that come after the last row.
                SilverTextBox validationTextbox = page.GetComponentByID<SilverTextBox>("308ef951-b1c8-4a4b-8e77-019661610ad8");
                SilverButton submitButton = page.GetComponentByID<SilverButton>("884ebabe-4316-49c8-bb1e-7d894a7ca833");

                // User Control List Container
                UserControlListContainer userControlListContainer = page.GetComponentByID<UserControlListContainer>("d7dc371d-cbd3-410f-8fe8-3887eb1debd2");
                // The container has to be loaded first, because the row controls below are found
                // through the container and not through the page.
                FrameworkUnitTestAssertion.Assert(userControlListContainer.IsLoaded, "Fail: UserControlListContainer is not loaded on the form");

                // 1st row
                SilverTextBox firstRowtextbox = userControlListContainer.GetComponentByID<SilverTextBox>("a8f0fb47-d93c-4787-93e3-6c221a0d3968", 0);
                // The second argument is the zero-based row index, so 0 selects the first row of
                // the repeater.
                SilverNumberBox firstRowNumberbox = userControlListContainer.GetComponentByID<SilverNumberBox>("3e7e1dbe-c3a2-41cb-bcc2-e822f0ab1724", 0);
                FrameworkUnitTestAssertion.Assert(firstRowtextbox.IsLoaded, "Fail: SilverTextBox as 'cableTypeTextbox' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(firstRowNumberbox.IsLoaded, "Fail: SilverNumberBox as 'diameterNumberbox' is not loaded on the 1st row");

                // 2nd row
                SilverNumberBox secondRowNumberbox = userControlListContainer.GetComponentByID<SilverNumberBox>("50826356-31f9-4440-b6db-0dd6a7d4452c", 1);
                // Row two uses different child IDs from row one. The order in which the controls
                // are fetched here does not matter; only the Tab sequence asserted below does.
                SilverTextBox secondRowtextbox = userControlListContainer.GetComponentByID<SilverTextBox>("b7b6eeb5-7650-4fee-ba3a-8fa8083e9cd9", 1);
                FrameworkUnitTestAssertion.Assert(secondRowNumberbox.IsLoaded, "Fail: SilverNumberBox as 'bandInGhzNumberbox' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(secondRowtextbox.IsLoaded, "Fail: SilverTextBox as 'routerTypeTextbox' is not loaded on the 2nd row");

                // The expected cycle is: row one textbox, row one number box, row two textbox, row
                // two number box, validation textbox, submit button, and back to the row one
                // textbox.
                FrameworkUnitTestAssertion.Assert(firstRowtextbox.IsActiveWithWait(), "Fail: 'cableTypeTextbox' does not have focus on it initially.");
                // Each Tabout moves focus onward from the given control, and the assertion after
                // it names the next stop in the cycle.
                firstRowtextbox.Tabout();
                FrameworkUnitTestAssertion.Assert(firstRowNumberbox.IsActiveWithWait(), "Fail: 'diameterNumberbox' does not have focus on it after tabbing from the 'cableTypeTextbox'.");

                firstRowNumberbox.Tabout();
                // Tabbing from the last control of row one must cross into row two and stay inside
                // the container.
                FrameworkUnitTestAssertion.Assert(secondRowtextbox.IsActiveWithWait(), "Fail: 'routerTypeTextbox' does not have focus on it after tabbing from the 'diameterNumberbox'.");

                secondRowtextbox.Tabout();
                FrameworkUnitTestAssertion.Assert(secondRowNumberbox.IsActiveWithWait(), "Fail: 'bandInGhzNumberbox' does not have focus on it after tabbing from the 'routerTypeTextbox'.");

                secondRowNumberbox.Tabout();
                // After the last row, focus leaves the container and goes to the page-level
                // validation textbox.
                FrameworkUnitTestAssertion.Assert(validationTextbox.IsActiveWithWait(), "Fail: 'validationTextbox' does not have focus on it after tabbing from the 'bandInGhzNumberbox'.");

                validationTextbox.Tabout();
                FrameworkUnitTestAssertion.Assert(submitButton.IsActiveWithWait(), "Fail: Button does not have focus on it after tabbing from the 'validationTextbox'.");

                submitButton.Tabout();
                // Tabbing from the submit button wraps focus back to the first row, which closes
                // the cycle.
                FrameworkUnitTestAssertion.Assert(firstRowtextbox.IsActiveWithWait(), "Fail: 'cableTypeTextbox' does not have focus on it after tabbing from the button.");
                #endregion

                #region Tabbing - On Radiobutton press. Form has only 3 rows in user control list editor.
                // Repeater - Tabbing - Onclick on options radiobutton makes request for data, could change both question and options fields
                page = new RunFlowPage(driver, "9557bc96-8380-11e9-a3a2-902b34bb47a3");
                // This second form makes a data request, so the test waits for the spinner to go
                // before it looks up any controls.
                page.WaitUntilSpinnerGone();
                UserControlListContainer mixedTypeRepeater = page.GetComponentByID<UserControlListContainer>("7153e4f0-f31a-4f69-87ed-e82d6dbff74e");
                FrameworkUnitTestAssertion.Assert(mixedTypeRepeater.IsLoaded, "Fail: UserControlListContainer is not loaded on the form");

                SilverTextBox firstRowQuestion = mixedTypeRepeater.GetComponentByID<SilverTextBox>("5b0e01bf-b242-45f2-a001-940b3b435e42", 0);
                SilverCheckBoxList firstRowOptions = mixedTypeRepeater.GetComponentByID<SilverCheckBoxList>("eca787d4-6524-4491-ba9f-6b209061a86c", 0);
                FrameworkUnitTestAssertion.Assert(firstRowQuestion.IsLoaded, "Fail: SilverTextBox as 'question' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(firstRowOptions.IsLoaded, "Fail: SilverCheckBoxList as 'options' is not loaded on the 1st row");

                SilverButton btnSubmit = page.GetComponentByID<SilverButton>("8c6b706f-09e8-4ac4-b942-4b96843a84ab");
                FrameworkUnitTestAssertion.Assert(mixedTypeRepeater.IsLoaded, "Mixed Type Repeater is loaded on form");
                // The row one question textbox starts disabled, so the first focus stop in the
                // repeater is the options checkbox list.
                FrameworkUnitTestAssertion.Assert(firstRowQuestion.IsDisabledWithWait(), "Fail: 'Question' textbox does not disabled initially.");
                FrameworkUnitTestAssertion.Assert(firstRowOptions.IsActiveWithWait(), "Fail: 'Option' radio button list does not active on form load");
                // Selecting option "1" starts a data request that adds a second row. The spinner
                // wait has to finish before row index 1 is looked up.
                firstRowOptions.Selected = new[] { "1" };
                page.WaitUntilSpinnerGone();

                SilverTextBox secondRowQuestion = mixedTypeRepeater.GetComponentByID<SilverTextBox>("5b0e01bf-b242-45f2-a001-940b3b435e42", 1);
                SilverCheckBoxList secondRowOptions = mixedTypeRepeater.GetComponentByID<SilverCheckBoxList>("eca787d4-6524-4491-ba9f-6b209061a86c", 1);
                FrameworkUnitTestAssertion.Assert(secondRowQuestion.IsLoaded, "Fail: SilverTextBox as 'secondQuestion' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(secondRowOptions.IsLoaded, "Fail: SilverCheckBoxList as 'secondOptions' is not loaded on the 2nd row");
                // When the data flow refreshes the list, focus must stay on the row one options
                // list and must not jump elsewhere.
                FrameworkUnitTestAssertion.Assert(firstRowOptions.IsActiveWithWait(), "Fail: Focus is lost from 'Options' checkboxlist after data flow refreshes list on value change");

                firstRowOptions.Tabout();
                // Tabbing from the row one options goes straight to the row two options, with no
                // question textbox as a stop in between.
                FrameworkUnitTestAssertion.Assert(secondRowOptions.IsActiveWithWait(), "Fail: Second Options does not have focus on it after tabbing from the First Options.");

                // Unchecking "1" in row two starts another request that adds the third row, giving
                // the three rows this region expects.
                secondRowOptions.Uncheck("1");
                page.WaitUntilSpinnerGone();

                SilverTextBox thirdRowQuestion = mixedTypeRepeater.GetComponentByID<SilverTextBox>("5b0e01bf-b242-45f2-a001-940b3b435e42", 2);
                SilverCheckBoxList thirdRowOptions = mixedTypeRepeater.GetComponentByID<SilverCheckBoxList>("eca787d4-6524-4491-ba9f-6b209061a86c", 2);
                FrameworkUnitTestAssertion.Assert(thirdRowQuestion.IsLoaded, "Fail: SilverTextBox as 'thirdQuestion' is not loaded on the 3rd row");
                FrameworkUnitTestAssertion.Assert(thirdRowOptions.IsLoaded, "Fail: SilverCheckBoxList as 'thirdOptions' is not loaded on the 3rd row");
                // After this second refresh, focus must again stay on the control the user was
                // changing.
                FrameworkUnitTestAssertion.Assert(secondRowOptions.IsActiveWithWait(), "Fail: Focus is lost from 'Options' checkboxlist after data flow refreshes list on value change");

                secondRowOptions.Tabout();
                FrameworkUnitTestAssertion.Assert(thirdRowOptions.IsActiveWithWait(), "Fail: Second Options does not have focus on it after tabbing from the First Options.");

                thirdRowOptions.Tabout();
                // The third row is the last, so tabbing from it leaves the repeater and reaches
                // the submit button.
                FrameworkUnitTestAssertion.Assert(btnSubmit.IsActiveWithWait(), "Fail: Submit button does not have focus on it after tabbing from the Third Options.");

                btnSubmit.Tabout();
                // Tabbing from the submit button wraps focus back to the row one options list, and
                // not to a disabled question textbox.
                FrameworkUnitTestAssertion.Assert(firstRowOptions.IsActiveWithWait(), "Fail: First Options does not have focus on it after tabbing from the Submit button.");

                // Clicking submit ends the scenario; no assertion follows it.
                btnSubmit.Click();
                #endregion
            });
        }

        /// <summary>
        /// Test case to verify key stroke trigger actions in user control repeater.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            // The key-trigger scenario runs in its own callback with its own driver and form.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "d98a2c64-c622-11e8-9e8d-902b34b80ee3");
                UserControlListContainer userControlListContainer = page.GetComponentByID<UserControlListContainer>("257294cc-9fa0-458d-825a-e4bb90f3b82e");
                FrameworkUnitTestAssertion.Assert(userControlListContainer.IsLoaded, "Fail: UserControlListContainer is not loaded on the form");
                // Waits up to 10 seconds for exactly one row; the lookups below all use row index
                // 0 and rely on that count.
                FrameworkUnitTestAssertion.Assert(userControlListContainer.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)), "Fail: User control list container should have 1 count.");

                // 1st row
                SilverTextBox firstUCLDiskTypeTextbox = userControlListContainer.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 0);
                SilverTextBox firstUCLDiskTypeVehicleNameTextbox = userControlListContainer.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 0);
                // The three controls of row one each have a different key trigger set on them,
                // which is exercised below.
                SilverNumberBox firstUCLDiskTypeDiameterNumberbox = userControlListContainer.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 0);
                FrameworkUnitTestAssertion.Assert(firstUCLDiskTypeTextbox.IsLoaded, "Fail: SilverTextBox as 'diskTypeTextbox' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(firstUCLDiskTypeVehicleNameTextbox.IsLoaded, "Fail: SilverTextBox as 'diskTypeVehicleNameTextbox' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(firstUCLDiskTypeDiameterNumberbox.IsLoaded, "Fail: SilverNumberBox as 'diskTypeDiameterNumberbox' is not loaded on the 1st row");

                // This textbox and the controls below are page-level targets of the row's trigger
                // actions and are not part of the container.
                SilverTextBox validationTextbox = page.GetComponentByID<SilverTextBox>("6d65aca2-9e5a-433e-9047-2b5d85a73016");
                FrameworkUnitTestAssertion.Assert(validationTextbox.IsLoaded, "Fail: SilverTextBox as 'validationTextbox' is not loaded on the form");

                SilverTextBox updatedTextboxByDF = page.GetComponentByID<SilverTextBox>("0f9da5ce-6029-4e58-87e3-1cc30b874085");
                FrameworkUnitTestAssertion.Assert(updatedTextboxByDF.IsLoaded, "Fail: SilverTextBox as 'updatedTextboxByDF' is not loaded on the form");

                SilverEventButton updateDropdownListEventButton = page.GetComponentByID<SilverEventButton>("89e10b32-67e3-4823-ac2a-9b89a8422388");
                FrameworkUnitTestAssertion.Assert(updateDropdownListEventButton.IsLoaded, "Fail: SilverEventButton as 'updateDropdownListEventButton' is not loaded on the form");

                SilverCombo dropdownList = page.GetComponentByID<SilverCombo>("e7b4f0dd-5c99-4cc0-a54e-d5cca0efda0f");
                FrameworkUnitTestAssertion.Assert(dropdownList.IsLoaded, "Fail: SilverCombo as 'dropdownList' is not loaded on the form");

                SilverButton saveButton = page.GetComponentByID<SilverButton>("dc7e4c16-642b-4b54-9b08-9d5ed0d1cc01");
                FrameworkUnitTestAssertion.Assert(saveButton.IsLoaded, "Fail: SilverButton is not loaded on the form");

                // Entering text in 1st row textbox - 'diskTypeTextbox' make focus will go to the save button as a trigger action of 'Goto Control'
                firstUCLDiskTypeTextbox.AppendText("G");
                // Typing "G" fires a GoToControl action that moves focus to the save button. This
                // check uses IsActive and not the waiting variant, so focus must already have
                // moved when it runs.
                FrameworkUnitTestAssertion.Assert(saveButton.IsActive(), "Trigger Type - GoToControl not working. Done button is expected to get focus.");

                // Entering text in 1st row textbox - 'diskTypeVehicleNameTextbox' make validationTextbox - fatal validation as a result of 'Run Validation'
                firstUCLDiskTypeVehicleNameTextbox.AppendText("R");
                // Typing "R" runs validation on validationTextbox, which does not hold "admin" at
                // this point, so the expected fatal message must be shown.
                FrameworkUnitTestAssertion.Assert(
                    validationTextbox.HasValidationWithMessage("Value should be admin"),
                    "Trigger Type - RunValidation not working. Fatal validation was expected on 'validationTextbox' but no validation found.");

                // Entering text in validationTextbox - 'validationTextbox', makes updatedTextboxByDF - updated by 'Data Flow'
                validationTextbox.Text = "admin";
                // The text "admin" is set first, so that the value expected in updatedTextboxByDF
                // is there when the NumberPad1 key fires the data flow from the number box.
                firstUCLDiskTypeDiameterNumberbox.AppendText(Keys.NumberPad1);
                // Waits for the text to match and does not read it only once, because the data
                // flow updates the textbox after the keystroke.
                updatedTextboxByDF.AssertUntilTextMatch("admin", "Textbox value does not update properly via data flow trigger type.");

                // Entering text in 1st row textbox - 'diskTypeTextbox' will update the options in dropdown list.
                firstUCLDiskTypeTextbox.AppendText("T");
                // Typing "T" refreshes the dropdown's options. IsInList checks that all three
                // expected items are now present.
                FrameworkUnitTestAssertion.Assert(dropdownList.IsInList("BMW", "Audi", "Ferrari"), "Fail : Dropdown list does not update via key trigger type trigger action.");
                // An item is chosen from the refreshed list before the form is saved.
                dropdownList.SelectItem("Audi");

                saveButton.Click();
                // The same page object is used after the submit. The mixed data types container is
                // looked up only after the wait for the form submit returns.
                page.WaitForFormSubmit();

                // 'Mixed data types' user control list
                SilverButton submitMixedDataTypesBtn = page.GetComponentByID<SilverButton>("5cdde106-52e1-4a29-8d3a-94e937adf8d1");
                // The second container uses one row layout whose controls hold different data
                // types: textbox, number box, event button and labels.
                UserControlListContainer userControlListContainer2 = page.GetComponentByID<UserControlListContainer>("2511f33c-720c-4d98-b638-f696d57a6348");
                FrameworkUnitTestAssertion.Assert(userControlListContainer2.IsLoaded, "Fail: UserControlListContainer is not loaded on the form");

                // 1st row
                SilverTextBox firstUCL_OvalStampTypeTextbox = userControlListContainer2.GetComponentByID<SilverTextBox>("aabbc4fa-33a2-46c2-a3e0-2c5017d3bd7f", 0);
                SilverNumberBox firstUCL_OvalStampTypeDiameterNumberbox = userControlListContainer2.GetComponentByID<SilverNumberBox>("52d7abf2-7a7a-4990-9b7a-ef036880b70c", 0);
                SilverEventButton firstUCL_OvalStampTypeEventButton = userControlListContainer2.GetComponentByID<SilverEventButton>("05a2ff51-76c2-4849-8537-65b21eb14c4f", 0);
                SilverLabel firstUCL_updateLabelByTriggeringDataFlow = userControlListContainer2.GetComponentByID<SilverLabel>("1a270708-ee54-4746-8906-d3d4328c9a5e", 0);
                // The two labels are targets: one is written by a trigger action, the other by a
                // data flow.
                SilverLabel firstUCL_updateLabelByTriggeringAction = userControlListContainer2.GetComponentByID<SilverLabel>("4300d987-bb74-40e1-95cf-6bf188ace0bf", 0);
                FrameworkUnitTestAssertion.Assert(firstUCL_OvalStampTypeTextbox.IsLoaded, "Fail: SilverTextBox as 'ovalStampTypeTextbox' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(firstUCL_OvalStampTypeDiameterNumberbox.IsLoaded, "Fail: SilverNumberBox as 'diameterNumberbox' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(firstUCL_OvalStampTypeEventButton.IsLoaded, "Fail: SilverEventButton as 'eventButton' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(firstUCL_updateLabelByTriggeringDataFlow.IsLoaded, "Fail: SilverLabel as 'updateLabelByTriggeringDataFlow' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(firstUCL_updateLabelByTriggeringAction.IsLoaded, "Fail: SilverLabel as 'updateLabelByTriggeringAction' is not loaded on the 1st row");

                // Entering text in 1st row textbox - 'ovalStampTypeTextbox' make focus will go to the 'diameterNumberbox' as a trigger action of 'Goto Control'
                firstUCL_OvalStampTypeTextbox.AppendText("G");
                // Each AppendText is one keystroke, and each letter is set to fire one trigger
                // type: G moves focus, V validates, C runs an action and D runs a data flow. Here
                // focus moves to the number box in the same row.
                FrameworkUnitTestAssertion.Assert(
                    firstUCL_OvalStampTypeDiameterNumberbox.IsActiveWithWait(),
                    "Trigger Type - GoToControl not working. DiameterNumberbox is expected to get focus.");

                // Entering text in textbox - 'ovalStampTypeTextbox' will have validation on numberbox 'diameterNumberbox' - Fatal validation
                firstUCL_OvalStampTypeTextbox.AppendText("V");
                // The "V" keystroke sets a fatal validation on the row's number box, not on the
                // textbox that was typed into.
                FrameworkUnitTestAssertion.Assert(
                    firstUCL_OvalStampTypeDiameterNumberbox.HasValidationWithMessage("Value should be less than 10"),
                    "Trigger Type - RunValidation not working. Fatal validation was expected on numberbox 'diameterNumberbox' but no validation found.");

                // Entering text in 1st row textbox - 'ovalStampTypeTextbox' will be updated in label 'updateLabelByTriggeringAction'
                firstUCL_OvalStampTypeTextbox.AppendText("C");
                // Waits until the action-driven label shows "Rubber".
                firstUCL_updateLabelByTriggeringAction.AssertUntilTextMatch("Rubber", "Label value does not matched.");

                // Entering text in 1st row textbox - 'ovalStampTypeTextbox' will update label 'updateLabelByTriggeringDataFlow' via data flow.
                firstUCL_OvalStampTypeTextbox.AppendText("D");
                // The data flow writes a whole sentence built from the row's values, so the full
                // text has to match.
                firstUCL_updateLabelByTriggeringDataFlow.AssertUntilTextMatch("Rubber has '15' inch diameter.", "Label value does not matched.");

                #region 2nd row
                // The container is fetched again under the same ID before row index 1 is read.
                userControlListContainer2 = page.GetComponentByID<UserControlListContainer>("2511f33c-720c-4d98-b638-f696d57a6348");
                FrameworkUnitTestAssertion.Assert(userControlListContainer2.IsLoaded, "Fail: UserControlListContainer is not loaded on the form");
                // The firstUCL_ variables are reused here for row index 1. This row's vehicle name
                // textbox has the same ID that row 0 used for the oval stamp textbox.
                SilverTextBox firstUCL_DiscTypeTextbox = userControlListContainer2.GetComponentByID<SilverTextBox>("a800814e-ab40-4ef0-b596-6d309af1668c", 1);
                SilverTextBox firstUCL_VehicleNameTextbox = userControlListContainer2.GetComponentByID<SilverTextBox>("aabbc4fa-33a2-46c2-a3e0-2c5017d3bd7f", 1);
                firstUCL_OvalStampTypeDiameterNumberbox = userControlListContainer2.GetComponentByID<SilverNumberBox>("52d7abf2-7a7a-4990-9b7a-ef036880b70c", 1);
                firstUCL_OvalStampTypeEventButton = userControlListContainer2.GetComponentByID<SilverEventButton>("05a2ff51-76c2-4849-8537-65b21eb14c4f", 1);
                // The number box and event button IDs are the same as in row 0, so the row index
                // alone picks them; the two labels have their own IDs in this row.
                firstUCL_updateLabelByTriggeringDataFlow = userControlListContainer2.GetComponentByID<SilverLabel>("f832a7be-840b-4dbf-ba1d-3248827e7026", 1);
                firstUCL_updateLabelByTriggeringAction = userControlListContainer2.GetComponentByID<SilverLabel>("2ded9e69-f3e1-4067-91ff-37a994c03a63", 1);

                FrameworkUnitTestAssertion.Assert(firstUCL_DiscTypeTextbox.IsLoaded, "Fail: SilverTextBox as 'discTypeTextbox' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(firstUCL_VehicleNameTextbox.IsLoaded, "Fail: SilverTextBox as 'vehicleNameTextbox' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(firstUCL_OvalStampTypeDiameterNumberbox.IsLoaded, "Fail: SilverNumberBox as 'diameterNumberbox' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(firstUCL_OvalStampTypeEventButton.IsLoaded, "Fail: SilverEventButton as 'eventButton' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(firstUCL_updateLabelByTriggeringDataFlow.IsLoaded, "Fail: SilverLabel as 'updateLabelByTriggeringDataFlow' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(firstUCL_updateLabelByTriggeringAction.IsLoaded, "Fail: SilverLabel as 'updateLabelByTriggeringAction' is not loaded on the 2nd row");

                // Entering text in 2nd row textbox - 'discTypeTextbox' make focus will go to the 'diameterNumberbox' as a trigger action of 'Goto Control'
                firstUCL_DiscTypeTextbox.AppendText("G");
                // In row two, the "G" trigger is set on the disc type textbox and moves focus to
                // that row's number box.
                FrameworkUnitTestAssertion.Assert(
                    firstUCL_OvalStampTypeDiameterNumberbox.IsActiveWithWait(),
                    "Trigger Type - GoToControl not working. DiameterNumberbox is expected to get focus.");

                // Entering text in textbox - 'vehicleNameTextbox' will have validation on numberbox 'diameterNumberbox' - Fatal validation
                firstUCL_VehicleNameTextbox.AppendText("V");
                // The validation message for row two differs from row 0's, which shows that each
                // row's trigger runs its own rule.
                FrameworkUnitTestAssertion.Assert(
                    firstUCL_OvalStampTypeDiameterNumberbox.HasValidationWithMessage("Disk diameter should be less than 10m"),
                    "Trigger Type - RunValidation not working. Fatal validation was expected on numberbox 'diameterNumberbox' but no validation found.");

                // Entering text in 2nd row textbox - 'vehicleNameTextbox' will be updated in label 'updateLabelByTriggeringAction'
                firstUCL_VehicleNameTextbox.AppendText("C");
                // Waits until the action-driven label in row two shows "Creta".
                firstUCL_updateLabelByTriggeringAction.AssertUntilTextMatch("Creta", "Label value does not matched.");

                // Entering text in 2nd row textbox - 'vehicleNameTextbox' will update label 'updateLabelByTriggeringDataFlow' via data flow.
                firstUCL_VehicleNameTextbox.AppendText("D");
                // The data flow for row two builds its sentence from that row's values, giving a
                // result different from row 0.
                firstUCL_updateLabelByTriggeringDataFlow.AssertUntilTextMatch("Grooved discs has '20' inch diameter.", "Label value does not matched.");
                #endregion
            });
        }
    }
}
