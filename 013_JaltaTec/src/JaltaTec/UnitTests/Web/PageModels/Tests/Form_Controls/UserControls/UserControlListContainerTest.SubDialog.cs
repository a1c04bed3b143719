/*
 * Drives one browser test through a run-flow page in two stages. First it edits row 0 of a
 * user-control list, opens a sub-dialog flow from that row, and checks that the row's values show
 * up there. It then changes them in the sub-dialog and checks that the changes come back to the
 * row after Done, before saving. Second, after the save, it adds four rows to another list by
 * alternating two event buttons, fills three of them, removes one through a form dialog, and
 * checks the question labels of the rows that remain. Controls are found by GUID on the page, the
 * list or the dialog, with a row index for list items, and each action is followed by a wait on
 * the page before the next lookup.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [TestFixture]
    public partial class UserControlListContainerTest : BaseUnitTest
    {
        /// <summary>
        /// Runs as a single NUnit test whose steps depend on each other: each stage reads state
        /// left by the one before, so the steps cannot be reordered or split without reworking the
        /// setup.
        /// </summary>
        [Test]
        public void SubDialogTest()
        {
            // All steps run inside the callback that receives the Selenium driver; every page
            // object below is built from that one driver.
            WebTestRunner.RunTest(driver =>
            {
                //constants
                var runFlowPage = new RunFlowPage(driver, "3e875137-134e-11e9-a390-902b34bb47a3");
                // The container must be found and loaded before its row controls are looked up,
                // because those lookups go through this object rather than through the page.
                var userControlList = runFlowPage.GetComponentByID<UserControlListContainer>("7153e4f0-f31a-4f69-87ed-e82d6dbff74e");
                FrameworkUnitTestAssertion.Assert(userControlList.IsLoaded, "Fail: UserControlListContainer is not loaded on the form");
                // The second argument is the row index, so these three controls all belong to the
                // first row (index 0) of the list.
                var accouIntdTextbox = userControlList.GetComponentByID<SilverTextBox>("7837d060-39d6-4de1-9145-3fd033315ec7", 0);
                var emailAddressTextbox = userControlList.GetComponentByID<SilverTextBox>("9d7c6b9f-14f7-4b84-acd0-8620c86ed451", 0);
                var subDialogButton = userControlList.GetComponentByID<SilverSubDataFlowButton>("2659c82d-510d-4a36-8788-1a8e6895aa53", 0);
                var saveButton = runFlowPage.GetComponentByID<SilverButton>("de6be0e5-1588-45b7-bdd2-4c7e5b141e41");
                FrameworkUnitTestAssertion.Assert(accouIntdTextbox.IsLoaded, "Fail: SilverTextBox as 'accountIdTextbox' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(emailAddressTextbox.IsLoaded, "Fail: SilverTextBox as 'emailAddressTextbox' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(subDialogButton.IsLoaded, "Fail: SilverLabel as 'subDialogButton' is not loaded on the 1st row");
                // Checks the starting values the form puts into row 0 before the test overwrites
                // them; the TimeSpan passed gives AssertUntilTextMatch three seconds.
                accouIntdTextbox.AssertUntilTextMatch("12345", $"Fail: Constant value of AccountIdTextbox does not match, Expected:'12345' Actual:'{accouIntdTextbox.Text}'", TimeSpan.FromSeconds(3));
                emailAddressTextbox.AssertUntilTextMatch("abc@gmail.com", $"Fail: Constant value of EmailAddressTextbox does not match, Expected:'abc@gmail.com' Actual:'{emailAddressTextbox.Text}'", TimeSpan.FromSeconds(3));
                //Setting Values
                accouIntdTextbox.Text = "xyz";
                // These typed values are what the sub-dialog is expected to receive, so the
                // expected texts checked at 48 and 49 must change together with them.
                emailAddressTextbox.Text = "xyz@gmail.com";
                // Clicking the row's sub-dialog button, then waiting for the form submit, must
                // come before any sub-dialog control lookup, or the lookups would run against the
                // old form.
                subDialogButton.Click();
                //Assertions on sub-Dialog Form
                runFlowPage.WaitForFormSubmit();
                // Sub-dialog controls are looked up on the page itself, not on the list container,
                // and without a row index.
                var accountIdTextboxOnSubDialogForm = runFlowPage.GetComponentByID<SilverTextBox>("1e036ca0-b77d-445f-a04b-77874ac8b782");
                var emailAddressTextboxOnSubDialogForm = runFlowPage.GetComponentByID<SilverTextBox>("3a76acb3-cf15-4aba-a3dc-a7641b9c3586");
                var cancelButtonOnSubDialogForm = runFlowPage.GetComponentByID<SilverButton>("fce2b1a6-f7f5-45e9-8aed-2e5c1940ff42");
                var doneButtonOnSubDialogForm = runFlowPage.GetComponentByID<SilverButton>("896e37a1-392d-427d-aeca-3ed1854685d2");
                FrameworkUnitTestAssertion.Assert(accountIdTextboxOnSubDialogForm.IsLoaded, "Fail: SilverTextBox as 'accountIdTextboxOnSubDialogForm' is not loaded");
                FrameworkUnitTestAssertion.Assert(emailAddressTextboxOnSubDialogForm.IsLoaded, "Fail: SilverTextBox as 'emailAddressTextboxOnSubDialogForm' is not loaded");
                FrameworkUnitTestAssertion.Assert(doneButtonOnSubDialogForm.IsLoaded, "Fail: SilverButton as 'doneButtonOnSubDialogForm' is not loaded");
                // The expected values are the ones typed into row 0 at 36 and 37, so this checks
                // that the row's data was passed into the sub-dialog flow.
                accountIdTextboxOnSubDialogForm.AssertUntilTextMatch("xyz", $"Fail: AccountIdTextboxOnSubDialogForm value does not match coming from sub dialog flow, Expected:'xyz' Actual:'{accountIdTextboxOnSubDialogForm.Text}'", TimeSpan.FromSeconds(3));
                emailAddressTextboxOnSubDialogForm.AssertUntilTextMatch("xyz@gmail.com", $"Fail: EmailAddressTextboxOnSubDialogForm value does not match coming from sub dialog flow, Expected:'xyz@gmail.com' Actual:'{emailAddressTextboxOnSubDialogForm.Text}'", TimeSpan.FromSeconds(3));
                //Setting Values
                emailAddressTextboxOnSubDialogForm.Text = "admin@gmail.com";
                // Both sub-dialog fields are overwritten, so that after Done the parent row can be
                // told apart from both its starting values and the values typed at 36 and 37.
                accountIdTextboxOnSubDialogForm.Text = "abc123";
                emailAddressTextboxOnSubDialogForm.AssertUntilTextMatch("admin@gmail.com", $"Fail: Constant value of EmailAddressTextboxOnSubDialogForm does not match, Expected:'admin@gmail.com' Actual:'{emailAddressTextboxOnSubDialogForm.Text}'", TimeSpan.FromSeconds(3));
                accountIdTextboxOnSubDialogForm.AssertUntilTextMatch("abc123", $"Fail: Constant value of AccountIdTextboxOnSubDialogForm does not match, Expected:'abc123' Actual:'{accountIdTextboxOnSubDialogForm.Text}'", TimeSpan.FromSeconds(3));
                // Done returns to the parent form; the wait that follows must finish before the
                // parent row is read again.
                doneButtonOnSubDialogForm.Click();
                //Assertions on parent form of SubDialog form
                runFlowPage.WaitForFormSubmit();

                // Reuses the row 0 text box references taken at 26 and 27 and expects the values
                // typed in the sub-dialog, for example the account id changes from "xyz" to
                // "abc123".
                emailAddressTextbox.AssertUntilTextMatch("admin@gmail.com",
                $"Fail: EmailAddressTextbox value does not updated, Expected:'admin@gmail.com' Actual:'{emailAddressTextbox.Text}'", TimeSpan.FromSeconds(3));
                accouIntdTextbox.AssertUntilTextMatch("abc123",
                $"Fail: Constant value of AccountIdTextbox does not match, Expected:'abc123' Actual:'{accouIntdTextbox.Text}'", TimeSpan.FromSeconds(3));
                // Saving, and waiting for the submit, comes before the lookups for the second
                // stage, which are made only after this round trip.
                saveButton.Click();
                runFlowPage.WaitForFormSubmit();

                //Assertions for Add/Update/Remove row is MTR located on form
                var subDataFlowButton = runFlowPage.GetComponentByID<SilverSubDataFlowButton>("307404d0-b1b0-4378-b97d-25113fc12731");
                var normalButton = runFlowPage.GetComponentByID<SilverButton>("dea72547-618a-4246-9965-7fd0a24f4183");
                var addRadioQuestionButton = runFlowPage.GetComponentByID<SilverEventButton>("a6405d3b-ba6a-4ffd-8c0b-f35d53d024ca");
                var addDropDownQuestionButton = runFlowPage.GetComponentByID<SilverEventButton>("d5b23796-7e50-4fd2-b21a-fa48a8b8ab8a");
                var mainItemList = runFlowPage.GetComponentByID<UserControlListContainer>("cf6da166-8fd3-4b94-b05b-553a45e5ecf4");
                FrameworkUnitTestAssertion.Assert(subDataFlowButton.IsLoaded, "Sub Data Flow Button is not loaded on main form");
                FrameworkUnitTestAssertion.Assert(normalButton.IsLoaded, "Silver Button as Save is not loaded on main form");
                FrameworkUnitTestAssertion.Assert(addRadioQuestionButton.IsLoaded, "Event button with text as 'Add Radio Question' is not loaded on main form");
                FrameworkUnitTestAssertion.Assert(addDropDownQuestionButton.IsLoaded, "Event button with text as 'Add DropDown Question' is not loaded on main form");
                // The list must start empty so that the counts 1 to 4 checked later line up with
                // the clicks. The interpolated message is built after MatchRowCountWithWait
                // returns, so its Actual count is read at that moment.
                FrameworkUnitTestAssertion.Assert(mainItemList.MatchRowCountWithWait(0), $"Fail: MTR is expected to be empty on form load but it has some items, Expected: '0' but Getting: '{mainItemList.GetAllItems().Count()}'");

                // Assertion for add row via MTR 'Add edit row' button first click to cover the scenario 260002
                addRadioQuestionButton.Click();
                // Row counts are checked before any row lookup, because the lookups at index 0 to
                // 3 assume each click has added exactly one row at the end of the list.
                FrameworkUnitTestAssertion.Assert(mainItemList.MatchRowCountWithWait(1), $"Fail: Item row count does not match. When row was expected to be added via data flow which gets triggered by event button. Expected: '1' but Getting: '{mainItemList.GetAllItems().Count()}'"); // one item was supposed to be added via event button flow
                // Radio rows and drop-down rows share the GUIDs of the question label, description
                // and choices controls, but use different GUIDs for the header label and the
                // selected answer box.
                var radioLbl = mainItemList.GetComponentByID<SilverLabel>("2a105094-b33e-4dde-b2b3-f29a1730898d", 0);
                var questionLblTextbox = mainItemList.GetComponentByID<SilverTextBox>("991b961c-8ad1-4b87-b930-98b60dbe77eb", 0);
                var questionDescTextbox = mainItemList.GetComponentByID<SilverTextBox>("8c4cf7c9-fd62-42e1-bfc2-26453ecba35d", 0);
                var choicesTextAreaControl = mainItemList.GetComponentByID<SilverTextArea>("45876f9a-e0fb-4bb8-9e40-2d368ab50e9d", 0);
                var selectedAnswerTextBox = mainItemList.GetComponentByID<SilverTextBox>("3f32aa72-66b5-466a-90c1-259256f83f22", 0);
                FrameworkUnitTestAssertion.Assert(radioLbl.IsLoaded, $"Radio label does not load on MTR 'Add Edit Radio Button'.");
                FrameworkUnitTestAssertion.Assert(questionLblTextbox.IsLoaded, $"Question Label TextBox does not load on MTR 'Add Edit Radio Button'.");
                FrameworkUnitTestAssertion.Assert(questionDescTextbox.IsLoaded, $"Question Description TextBox  does not load on MTR 'Add Edit Radio Button'.");
                FrameworkUnitTestAssertion.Assert(choicesTextAreaControl.IsLoaded, $"Choices TextArea  does not load on MTR 'Add Edit Radio Button'.");
                FrameworkUnitTestAssertion.Assert(selectedAnswerTextBox.IsLoaded, $"Selected Answer TextBox  does not load on MTR 'Add Edit Radio Button'.");
                //set values to just added row
                questionLblTextbox.Text = "A";
                questionDescTextbox.Text = "A";
                selectedAnswerTextBox.Text = "A";
                addDropDownQuestionButton.Click();  // Assertion for add row via MTR 'Add edit row' button second click to cover the scenario 260002
                FrameworkUnitTestAssertion.Assert(mainItemList.MatchRowCountWithWait(2), $"Fail: Item row count does not match. When row was expected to be added via data flow which gets triggered by event button. Expected: '2' but Getting: '{mainItemList.GetAllItems().Count()}'"); // one item was supposed to be added via event button flow
                // Index 1 is the row added by the drop-down button at 95, which is why the
                // drop-down label and answer GUIDs are used here.
                var dropDownLbl = mainItemList.GetComponentByID<SilverLabel>("2ab5a7e7-2634-4b59-8a10-c845727c39b3", 1);
                var questionLblTextboxDropDown = mainItemList.GetComponentByID<SilverTextBox>("991b961c-8ad1-4b87-b930-98b60dbe77eb", 1);
                var questionDescTextboxDropDown = mainItemList.GetComponentByID<SilverTextBox>("8c4cf7c9-fd62-42e1-bfc2-26453ecba35d", 1);
                var choicesTextAreaControlDropDown = mainItemList.GetComponentByID<SilverTextArea>("45876f9a-e0fb-4bb8-9e40-2d368ab50e9d", 1);
                var selectedAnswerTextBoxDropDown = mainItemList.GetComponentByID<SilverTextBox>("4cd4cd7a-8b89-4602-80c8-944a92efc560", 1);
                FrameworkUnitTestAssertion.Assert(dropDownLbl.IsLoaded, $"Radio label does not load on MTR 'Add Edit DropDownQuestion'.");
                FrameworkUnitTestAssertion.Assert(questionLblTextboxDropDown.IsLoaded, $"Question Label TextBox does not load on MTR 'Add Edit DropDownQuestion'.");
                FrameworkUnitTestAssertion.Assert(questionDescTextboxDropDown.IsLoaded, $"Question Description TextBox  does not load on MTR 'Add Edit DropDownQuestion'.");
                FrameworkUnitTestAssertion.Assert(choicesTextAreaControlDropDown.IsLoaded, $"Choices TextArea  does not load on MTR 'Add Edit DropDownQuestion'.");
                FrameworkUnitTestAssertion.Assert(selectedAnswerTextBoxDropDown.IsLoaded, $"Selected Answer TextBox  does not load on MTR 'Add Edit DropDownQuestion'.");
                //set values to just added row
                questionLblTextboxDropDown.Text = "B";
                questionDescTextboxDropDown.Text = "B";
                selectedAnswerTextBoxDropDown.Text = "B";
                addRadioQuestionButton.Click();
                // Assertion for add row via MTR 'Add edit row' button third click to cover the scenario 260002
                FrameworkUnitTestAssertion.Assert(mainItemList.MatchRowCountWithWait(3), $"Fail: Item row count does not match. When row was expected to be added via data flow which gets triggered by event button. Expected: '3' but Getting: '{mainItemList.GetAllItems().Count()}'"); // one item was supposed to be added via event button flow
                // The third click at 111 adds a radio row at index 2, so the radio GUIDs are used
                // again.
                var radioLblAtIndexTwo = mainItemList.GetComponentByID<SilverLabel>("2a105094-b33e-4dde-b2b3-f29a1730898d", 2);
                var questionLblTextboxAtIndexTwo = mainItemList.GetComponentByID<SilverTextBox>("991b961c-8ad1-4b87-b930-98b60dbe77eb", 2);
                var questionDescTextboxAtIndexTwo = mainItemList.GetComponentByID<SilverTextBox>("8c4cf7c9-fd62-42e1-bfc2-26453ecba35d", 2);
                var choicesTextAreaControlAtIndexTwo = mainItemList.GetComponentByID<SilverTextArea>("45876f9a-e0fb-4bb8-9e40-2d368ab50e9d", 2);
                var selectedAnswerTextBoxAtIndexTwo = mainItemList.GetComponentByID<SilverTextBox>("3f32aa72-66b5-466a-90c1-259256f83f22", 2);
                FrameworkUnitTestAssertion.Assert(radioLblAtIndexTwo.IsLoaded, $"Radio label does not load on MTR 'Add Edit Radio Button'.");
                FrameworkUnitTestAssertion.Assert(questionLblTextboxAtIndexTwo.IsLoaded, $"Question Label TextBox does not load on MTR 'Add Edit Radio Button'.");
                FrameworkUnitTestAssertion.Assert(questionDescTextboxAtIndexTwo.IsLoaded, $"Question Description TextBox  does not load on MTR 'Add Edit Radio Button'.");
                FrameworkUnitTestAssertion.Assert(choicesTextAreaControlAtIndexTwo.IsLoaded, $"Choices TextArea  does not load on MTR 'Add Edit Radio Button'.");
                FrameworkUnitTestAssertion.Assert(selectedAnswerTextBoxAtIndexTwo.IsLoaded, $"Selected Answer TextBox  does not load on MTR 'Add Edit Radio Button'.");
                //set values to just added row
                questionLblTextboxAtIndexTwo.Text = "C";
                questionDescTextboxAtIndexTwo.Text = "C";
                selectedAnswerTextBoxAtIndexTwo.Text = "C";
                // The fourth click adds a drop-down row; its values are never set, so its question
                // label is expected to be empty after the removal.
                addDropDownQuestionButton.Click();
                // Assertion for add row via MTR 'Add edit row' button fourth click to cover the scenario 260002
                FrameworkUnitTestAssertion.Assert(mainItemList.MatchRowCountWithWait(4), $"Fail: Item row count does not match. When row was expected to be added via data flow which gets triggered by event button. Expected: '4' but Getting: '{mainItemList.GetAllItems().Count()}'"); // one item was supposed to be added via event button flow
                // Despite the "AtIndexOne" names, these variables read row index 3, the row added
                // by the click at 128.
                var dropDownLblAtIndexOne = mainItemList.GetComponentByID<SilverLabel>("2ab5a7e7-2634-4b59-8a10-c845727c39b3", 3);
                var questionLblTextboxAtIndexOne = mainItemList.GetComponentByID<SilverTextBox>("991b961c-8ad1-4b87-b930-98b60dbe77eb", 3);
                var questionDescTextboxAtIndexOne = mainItemList.GetComponentByID<SilverTextBox>("8c4cf7c9-fd62-42e1-bfc2-26453ecba35d", 3);
                var choicesTextAreaControlAtIndexOne = mainItemList.GetComponentByID<SilverTextArea>("45876f9a-e0fb-4bb8-9e40-2d368ab50e9d", 3);
                var selectedAnswerTextBoxAtIndexOne = mainItemList.GetComponentByID<SilverTextBox>("4cd4cd7a-8b89-4602-80c8-944a92efc560", 3);
                FrameworkUnitTestAssertion.Assert(dropDownLblAtIndexOne.IsLoaded, $"Radio label does not load on MTR 'Add Edit DropDownQuestion'.");
                FrameworkUnitTestAssertion.Assert(questionLblTextboxAtIndexOne.IsLoaded, $"Question Label TextBox does not load on MTR 'Add Edit DropDownQuestion'.");
                FrameworkUnitTestAssertion.Assert(questionDescTextboxAtIndexOne.IsLoaded, $"Question Description TextBox  does not load on MTR 'Add Edit DropDownQuestion'.");
                FrameworkUnitTestAssertion.Assert(choicesTextAreaControlAtIndexOne.IsLoaded, $"Choices TextArea  does not load on MTR 'Add Edit DropDownQuestion'.");
                FrameworkUnitTestAssertion.Assert(selectedAnswerTextBoxAtIndexOne.IsLoaded, $"Selected Answer TextBox  does not load on MTR 'Add Edit DropDownQuestion'.");

                // click on row button
                subDataFlowButton.Click();
                // This button opens a dialog rather than a new form, so the test waits for the
                // spinner instead of a form submit before wrapping the page in FormDialog.
                runFlowPage.WaitUntilSpinnerGone();
                var formDialog = new FormDialog(runFlowPage);
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(), $"Fail: Form Sub-Dialog is not displayed after clicking on the SubDataFlowButton.");

                //variables of the sub-dialog form
                var removeQuestionDropDown = formDialog.GetComponentByID<SilverCombo>("00562e74-279a-42a3-ac1c-1dedafda8361");
                var cancelButton = formDialog.GetComponentByID<SilverButton>("ebb963b5-3849-4604-a2f2-3f58e540e436");
                var confirmButton = formDialog.GetComponentByID<SilverButton>("0d6e8059-c40d-433d-b651-d32e8a777939");
                FrameworkUnitTestAssertion.Assert(removeQuestionDropDown.IsLoaded, $"Remove Question drop down control is not loaded on sub-dialog form");
                FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, $"Cancel button is not loaded on sub-dialog form");
                FrameworkUnitTestAssertion.Assert(confirmButton.IsLoaded, $"Remove Question button is not loaded on sub-dialog form");
                // Picks option "B", which matches the question label typed into row 1; confirming
                // should remove that row from the parent list.
                removeQuestionDropDown.SelectItem("B");
                confirmButton.Click(); //back to parent page
                runFlowPage.WaitUntilSpinnerGone();

                // The same FormDialog instance is asked whether it has closed after the confirm,
                // once the spinner is gone.
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), $"Fail: Form Sub-Dialog does not get closed after clicking on the Remove Question button.");
                // Four rows minus the removed one leaves three, which shows the object passed back
                // from the dialog was applied to the parent list.
                FrameworkUnitTestAssertion.Assert(mainItemList.MatchRowCountWithWait(3), $"Fail: Item row count does not match. When parent form gets updated via SubDialog form where object data type is passed on parent form. Expected: '3' but Getting: '{mainItemList.GetAllItems().Count()}'");

                //Assertion for checking whether the data is refreshed in text area upon passing sub dialog data type object
                questionLblTextbox = mainItemList.GetComponentByID<SilverTextBox>("991b961c-8ad1-4b87-b930-98b60dbe77eb", 0);
                questionLblTextboxDropDown = mainItemList.GetComponentByID<SilverTextBox>("991b961c-8ad1-4b87-b930-98b60dbe77eb", 1);
                questionLblTextboxAtIndexTwo = mainItemList.GetComponentByID<SilverTextBox>("991b961c-8ad1-4b87-b930-98b60dbe77eb", 2);
                // Worked trace: before the removal the rows held A, B, C and an unset row;
                // removing B shifts them to A at index 0, C at index 1 and the unset row at index
                // 2, giving the expected texts A, C and empty. These three checks pass no timeout,
                // so the method's default applies.
                questionLblTextbox.AssertUntilTextMatch("A", $"Fail: QuestionLabel TextBox value for Item 1 does not match after updating MTR from sub-dialog form.");
                questionLblTextboxDropDown.AssertUntilTextMatch("C", $"Fail: QuestionLabel TextBox value for Item 2 does not match after updating MTR from sub-dialog form.");
                questionLblTextboxAtIndexTwo.AssertUntilTextMatch(string.Empty, $"Fail: QuestionLabel TextBox value for Item 3 does not match after updating MTR from sub-dialog form.");
            });
        }
    }
}
