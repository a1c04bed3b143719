/*
 * Browser tests for the account-and-group list form control, run through WebTestRunner.RunTest
 * with a Selenium driver. Most tests share one pattern: open a RunFlowPage for a flow id, look up
 * components by id, assert they loaded, change the list, click the button, wait for the submit,
 * then look up the output list on the next form and check its contents. Each test builds its own
 * RunFlowPage inside its lambda. The delete and restore tests depend on the input list starting
 * with the designer account and the Administrators group, which AddAccountTest asserts.
 * VisibilityTest instead checks how four lists react to values typed into text boxes.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    /// <summary>
    /// NUnit picks this class up as a fixture, and the category attribute files it under form list
    /// controls. Shared setup comes from BaseUnitTest.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
    class AccountAndGroupListTest : BaseUnitTest
    {
        /// <summary>
        /// Checks how the Show Result setting filters suggestions on three lists, then adds an
        /// account and follows it through to the output form.
        /// </summary>
        [Test]
        public void AddAccountTest()
        {
            WebTestRunner.RunTest(
            (driver) =>
            {
                //Input
                string inputOfTextBox = "admin@company.example";
                // The add, delete and restore tests all use this same flow id, and each one builds
                // its own RunFlowPage for it.
                RunFlowPage runFlow = new RunFlowPage(driver, "27cf5085-bfc8-11e7-a22e-c01885cff1d3");
                // This list's starting contents come from the flow input. That is why it already
                // holds the designer account and the Administrators group that the later delete
                // and restore tests act on.
                var accountAndGroupListControlbyInput = runFlow.GetComponentByID<AccountAndGroupList>("1f515b6f-189d-4046-b339-c56aba7f2290"); // Input control is accountAndGroupListWithShowAll
                var staticControlAccountOnly = runFlow.GetComponentByID<AccountAndGroupList>("73f8433b-5b57-46d7-be0d-c3a155a32837"); // static data accountAndGroupListAccountOnly
                var staticControlGroupOnly = runFlow.GetComponentByID<AccountAndGroupList>("bb0f59fa-ce60-4a21-844e-c3e0875362fe"); // static data accountAndGroupListGroupOnly
                // The button is what submits the form. Every test that checks output needs it
                // loaded.
                var buttonControl = runFlow.GetComponentByID<SilverButton>("b2d55b11-399e-4409-88a6-53f22f9fcee6");

                // These IsLoaded checks run before any interaction, so a missing control fails the
                // test with a clear message instead of a later, vaguer error.
                FrameworkUnitTestAssertion.Assert(accountAndGroupListControlbyInput.IsLoaded, "Fail: Account and Group List control is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: Silver button control is not loaded on the form");

                // testcase for accountAndGroupListWithShowAll
                //Check for input value
                FrameworkUnitTestAssertion.Assert(accountAndGroupListControlbyInput.HasAccount("designer@company.example"), "Fail: 'designer@company.example' account is not present when passed as input from flow.");
                // Chek the group is present in the control coming from flow input
                FrameworkUnitTestAssertion.Assert(accountAndGroupListControlbyInput.HasGroup("Administrators"), "Fail: 'Administrators' Group is not present when passed as input from flow.");           
                // Typing the partial text "admin" should open the suggestion list. Because this
                // list is set to show all results, both the admin account and the Administrators
                // group are expected among the suggestions.
                accountAndGroupListControlbyInput.AssigneeList.Combobox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(accountAndGroupListControlbyInput.AssigneeList.Combobox.IsListOpen(), "Fail: Suggestion list is not displayed after entering text as 'admin' under accountAndGroupListWithShowAll.");
                FrameworkUnitTestAssertion.Assert(accountAndGroupListControlbyInput.AssigneeList.Combobox.HasItemInist(inputOfTextBox), "Fail: '" + inputOfTextBox + "' account is not displayed under suggestion list after entering text as 'admin', when 'Show Result' property is to All.");
                FrameworkUnitTestAssertion.Assert(accountAndGroupListControlbyInput.AssigneeList.Combobox.HasItemInist("Administrators"), "Fail: 'Administrators' group is not displayed under suggestion list after entering text as 'admin', when 'Show Result' property is to All.");

                // testcase for staticControlAccountOnly
                //check for static data incoming from control
                FrameworkUnitTestAssertion.Assert(staticControlAccountOnly.HasAccount(inputOfTextBox), "Fail: '" + inputOfTextBox + "' account is not present when passed as static input.");
                FrameworkUnitTestAssertion.Assert(staticControlAccountOnly.HasGroup("Administrators"), "Fail: 'Designers' Group is not present when passed as static input.");
                // The account-only list gets the same "admin" text. It must suggest the account
                // but not the group, and the group check below is negated to test that.
                staticControlAccountOnly.AssigneeList.Combobox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(staticControlAccountOnly.AssigneeList.Combobox.IsListOpen(), "Fail: Suggestion list is not displayed after entering text as 'admin' under accountAndGroupListWithShowAll.");
                FrameworkUnitTestAssertion.Assert(staticControlAccountOnly.AssigneeList.Combobox.HasItemInist(inputOfTextBox), "Fail: '" + inputOfTextBox + "' account is not displayed under suggestion list after entering text as 'admin', when 'Show Result' property is to Account Only.");
                FrameworkUnitTestAssertion.Assert(!staticControlAccountOnly.AssigneeList.Combobox.HasItemInist("Administrators"), "Fail: 'Administrators' group is displayed under suggestion list after entering text as 'admin', when 'Show Result' property is to Account Only.");
                // testcase for staticControlGroupOnly
                //check for static data incoming from control
                staticControlGroupOnly.AssigneeList.Combobox.Text = "admin";
                // The group-only list is the reverse case: for the same text, the account must be
                // absent and the Administrators group present.
                FrameworkUnitTestAssertion.Assert(staticControlGroupOnly.AssigneeList.Combobox.IsListOpen(), "Fail: Suggestion list is not displayed after entering text as 'admin' under accountAndGroupListWithShowAll.");
                FrameworkUnitTestAssertion.Assert(!staticControlGroupOnly.AssigneeList.Combobox.HasItemInist(inputOfTextBox), "Fail: '" + inputOfTextBox + "' account is displayed under suggestion list after entering text as 'admin', when 'Show Result' property is to Group Only.");
                FrameworkUnitTestAssertion.Assert(staticControlGroupOnly.AssigneeList.Combobox.HasItemInist("Administrators"), "Fail: 'Administrators' group is not displayed under suggestion list after entering text as 'admin', when 'Show Result' property is to Group Only.");

                //Add the admin account to the control.
                accountAndGroupListControlbyInput.AddAccount(inputOfTextBox);
                // Submitting moves the flow to the next form. The lookup of the output control has
                // to wait until WaitForFormSubmit returns, because that control only exists on the
                // second form.
                buttonControl.Click();

                runFlow.WaitForFormSubmit();

                // The output control has a different id from the input list. Its IsLoaded check
                // confirms the second form appeared before its contents are checked.
                AccountAndGroupList account = runFlow.GetComponentByID<AccountAndGroupList>("1238e0c4-37b8-42f4-9ecb-7d07c4256814"); // output control;

                FrameworkUnitTestAssertion.Assert(account.IsLoaded, "Fail: Account and Group List control is not loaded on the second form");
                // The account added before submit must appear in the output list.
                FrameworkUnitTestAssertion.Assert(account.HasAccount(inputOfTextBox), "Account with email '$" + inputOfTextBox + "' is expected");

            }
            );
        }

        /// <summary>
        /// Adds the "All Users" group to the input list and expects it in the output list after
        /// submit.
        /// </summary>
        [Test]
        public void AddGroupTest()
        {
            WebTestRunner.RunTest(
            (driver) =>
            {
                //Input
                string inputOfTextBox = "All Users";

                RunFlowPage runFlow = new RunFlowPage(driver, "27cf5085-bfc8-11e7-a22e-c01885cff1d3");
                var control = runFlow.GetComponentByID<AccountAndGroupList>("1f515b6f-189d-4046-b339-c56aba7f2290"); // Input control
                var buttonControl = runFlow.GetComponentByID<SilverButton>("b2d55b11-399e-4409-88a6-53f22f9fcee6");

                FrameworkUnitTestAssertion.Assert(control.IsLoaded, "Fail: Account and Group List control is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: Silver button control is not loaded on the form");

                //Add 'All Users' group to the control.
                control.AddGroup(inputOfTextBox);
                // This is the same submit-then-wait order as AddAccountTest. The output lookup
                // below depends on it.
                buttonControl.Click();
                runFlow.WaitForFormSubmit();

                AccountAndGroupList account = runFlow.GetComponentByID<AccountAndGroupList>("1238e0c4-37b8-42f4-9ecb-7d07c4256814"); // output control;

                FrameworkUnitTestAssertion.Assert(account.IsLoaded, "Fail: Account and Group List control is not loaded on the second form");
                // Passes only if the group added on the first form reached the output control.
                FrameworkUnitTestAssertion.Assert(account.HasGroup(inputOfTextBox), "Group with name '$" + inputOfTextBox + "' is expected");

            }
            );
        }

        /// <summary>
        /// Removes the Administrators group, which the flow input supplies, and expects it to be
        /// missing from the output list.
        /// </summary>
        [Test]
        public void DeleteGroupTest()
        {
            WebTestRunner.RunTest(
            (driver) =>
            {
                //Input
                string inputOfTextBox = "Administrators";

                RunFlowPage runFlow = new RunFlowPage(driver, "27cf5085-bfc8-11e7-a22e-c01885cff1d3");
                var control = runFlow.GetComponentByID<AccountAndGroupList>("1f515b6f-189d-4046-b339-c56aba7f2290"); // Input control
                var buttonControl = runFlow.GetComponentByID<SilverButton>("b2d55b11-399e-4409-88a6-53f22f9fcee6");

                FrameworkUnitTestAssertion.Assert(control.IsLoaded, "Fail: Account and Group List control is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: Silver button control is not loaded on the form");

                //Delete 'Administrators' group from the control
                control.DeleteGroup(inputOfTextBox);
                // The group is deleted only on the form, so the click is what sends the shorter
                // list onward.
                buttonControl.Click();
                runFlow.WaitForFormSubmit();

                AccountAndGroupList account = runFlow.GetComponentByID<AccountAndGroupList>("1238e0c4-37b8-42f4-9ecb-7d07c4256814"); // output control;

                FrameworkUnitTestAssertion.Assert(account.IsLoaded, "Fail: Account and Group List control is not loaded on the second form");
                // This assertion is negated: it fails if the deleted group still shows up in the
                // output.
                FrameworkUnitTestAssertion.Assert(!account.HasGroup(inputOfTextBox), "Group with name '$" + inputOfTextBox + "' should not exist");

            }
            );
        }

        /// <summary>
        /// Removes the designer account, which the flow input supplies, and expects it to be
        /// missing from the output list.
        /// </summary>
        [Test]
        public void DeleteAccountTest()
        {
            WebTestRunner.RunTest(

            (driver) =>
            {
                //Input
                string inputOfTextBox = "designer@company.example";
                RunFlowPage runFlow = new RunFlowPage(driver, "27cf5085-bfc8-11e7-a22e-c01885cff1d3");
                var control = runFlow.GetComponentByID<AccountAndGroupList>("1f515b6f-189d-4046-b339-c56aba7f2290"); // Input control
                var buttonControl = runFlow.GetComponentByID<SilverButton>("b2d55b11-399e-4409-88a6-53f22f9fcee6");

                FrameworkUnitTestAssertion.Assert(control.IsLoaded, "Fail: Account and Group List control is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: Silver button control is not loaded on the form");

                //Delete the designer account from the control
                control.DeleteAccount(inputOfTextBox);
                // The account is deleted only on the form, so the click is what sends the shorter
                // list onward.
                buttonControl.Click();
                runFlow.WaitForFormSubmit();

                AccountAndGroupList account = runFlow.GetComponentByID<AccountAndGroupList>("1238e0c4-37b8-42f4-9ecb-7d07c4256814"); // output control;

                FrameworkUnitTestAssertion.Assert(account.IsLoaded, "Fail: Account and Group List control is not loaded on the second form");
                // This assertion is negated: it fails if the deleted account still shows up in the
                // output.
                FrameworkUnitTestAssertion.Assert(!account.HasAccount(inputOfTextBox), "Account with name '$" + inputOfTextBox + "' should not exist");

            }
            );
        }

        /// <summary>
        /// Deletes and then restores the same account before submitting. Passing requires
        /// RestoreAccount to undo the pending delete, so the account reaches the output as if it
        /// had never been removed.
        /// </summary>
        [Test]
        public void RestoreAccountTest()
        {
            WebTestRunner.RunTest(
            (driver) =>
            {
                //Input
                string inputOfTextBox = "designer@company.example";
                RunFlowPage runFlow = new RunFlowPage(driver, "27cf5085-bfc8-11e7-a22e-c01885cff1d3");
                var control = runFlow.GetComponentByID<AccountAndGroupList>("1f515b6f-189d-4046-b339-c56aba7f2290"); // Input control
                var buttonControl = runFlow.GetComponentByID<SilverButton>("b2d55b11-399e-4409-88a6-53f22f9fcee6");

                FrameworkUnitTestAssertion.Assert(control.IsLoaded, "Fail: Account and Group List control is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: Silver button control is not loaded on the form");

                //Delete & Restore the designer account from the control
                control.DeleteAccount(inputOfTextBox);
                // The restore must come after the delete and before the click. Restoring after
                // submit would leave the output without the account.
                control.RestoreAccount(inputOfTextBox);
                buttonControl.Click();
                runFlow.WaitForFormSubmit();

                AccountAndGroupList account = runFlow.GetComponentByID<AccountAndGroupList>("1238e0c4-37b8-42f4-9ecb-7d07c4256814"); // output control;

                FrameworkUnitTestAssertion.Assert(account.IsLoaded, "Fail: Account and Group List control is not loaded on the second form");
                // The account is expected here, unlike in DeleteAccountTest, which starts the same
                // way.
                FrameworkUnitTestAssertion.Assert(account.HasAccount(inputOfTextBox), "Account with name '$" + inputOfTextBox + "' is not restored");

            }
            );
        }


        /// <summary>
        /// The group version of the restore test: delete and then restore Administrators before
        /// submit, and expect it in the output.
        /// </summary>
        [Test]
        public void RestoreGroupTest()
        {
            WebTestRunner.RunTest(
            (driver) =>
            {
                //Input
                string inputOfTextBox = "Administrators";
                RunFlowPage runFlow = new RunFlowPage(driver, "27cf5085-bfc8-11e7-a22e-c01885cff1d3");
                var control = runFlow.GetComponentByID<AccountAndGroupList>("1f515b6f-189d-4046-b339-c56aba7f2290"); // Input control
                var buttonControl = runFlow.GetComponentByID<SilverButton>("b2d55b11-399e-4409-88a6-53f22f9fcee6");

                FrameworkUnitTestAssertion.Assert(control.IsLoaded, "Fail: Account and Group List control is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: Silver button control is not loaded on the form");

                //Delete & Restore 'Administrators' group from the control
                control.DeleteGroup(inputOfTextBox);
                // The restore must follow the delete within the same form, before the click, for
                // the group to reach the output.
                control.RestoreGroup(inputOfTextBox);
                buttonControl.Click();
                runFlow.WaitForFormSubmit();

                AccountAndGroupList account = runFlow.GetComponentByID<AccountAndGroupList>("1238e0c4-37b8-42f4-9ecb-7d07c4256814"); // output control;

                FrameworkUnitTestAssertion.Assert(account.IsLoaded, "Fail: Account and Group List control is not loaded on the second form");
                // The group is expected here, unlike in DeleteGroupTest, which starts the same
                // way.
                FrameworkUnitTestAssertion.Assert(account.HasGroup(inputOfTextBox), "Group with name '$" + inputOfTextBox + "' is not restored");

            }
            );
        }

        /// <summary>
        /// Uses a different flow, whose list is preloaded with constant accounts. It checks that
        /// those accounts and the values added on the form are all in the output.
        /// </summary>
        [Test]
        public void ConstantDataShouldBeInOutput()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    // These are the accounts the constant is expected to preload. The same array
                    // is checked again after submit.
                    var accountNames = new[] { "designer@company.example", "admin@company.example" };
                    // The component ids are kept in variables because the same ids are looked up
                    // again on the form shown after submit.
                    var buttonName = "a8c3aaa7-8cea-4206-aa16-ec3d0f56216c";
                    var listName = "955cb36b-6392-4abf-b10e-f09c046c029a";


                    // This flow id is separate from the one the other list tests use.
                    RunFlowPage runFlow = new RunFlowPage(driver, "cf49deb8-c28f-11e9-8445-00155d73172c");
                    AccountAndGroupList list = runFlow.GetComponentByID<AccountAndGroupList>(listName);
                    var silverButton = runFlow.GetComponentByID<SilverButton>(buttonName);

                    //Assert there is data loaded in on this flow.
                    FrameworkUnitTestAssertion.Assert(list.IsLoaded, "Fail: Account and Group List control is not loaded on the form");
                    // Both controls must load before the constant data is checked, so a missing
                    // control is reported as such.
                    FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: Silver button control is not loaded on the form");
                    //Assert if the Constant Value is loaded correctly
                    list.AssertHasAccounts(accountNames);

                    // This account and group are added on top of the constant values. They must
                    // appear in the output next to the preloaded accounts.
                    var user = "user@company.example";
                    var group = "Designers";

                    //Modify the list
                    list.AddAccount(user);
                    // The group is added before the click, so one submit carries both additions.
                    list.AddGroup(group);
                    //Submit the Form
                    silverButton.Click();
                    // The lookups below reuse the input ids. They must come after this wait so
                    // they resolve against the form shown after submit.
                    runFlow.WaitForFormSubmit();


                    //Get the RunFlow the data is loaded into
                    var outputList = runFlow.GetComponentByID<AccountAndGroupList>(listName);
                    // The button is looked up again only to confirm that the form after submit has
                    // loaded.
                    var outputButton = runFlow.GetComponentByID<SilverButton>(buttonName);

                    //Assert There is a form in the output
                    FrameworkUnitTestAssertion.Assert(outputList.IsLoaded, "Fail: Account and Group List control is not loaded on the form");
                    // The loaded checks fail the test plainly if no form follows the submit.
                    FrameworkUnitTestAssertion.Assert(outputButton.IsLoaded, "Fail: Silver button control is not loaded on the form");

                    //Assert that the modified data is stored in the constant
                    outputList.AssertHasAccounts(accountNames);
                    // AssertHasAccounts is called here with a single name and above with an array.
                    // The preloaded accounts and the added user must all be present.
                    outputList.AssertHasAccounts(user);
                    // The added group must also be in the output list.
                    outputList.AssertHasGroups(group);
                }
            );
        }

        /// <summary>
        /// Four text boxes drive enable, disable, show and hide rules on four lists. Each state
        /// check is wrapped in ExceptionHolder.Execute, and ExceptionHolder.Assert is called only
        /// after all four.
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(
            (driver) =>
            {

                // The one holder is shared by all four checks and is asserted once at the end.
                var exceptionHolder = new ExceptionHolder();
                // This flow id differs from those used by the other tests in this class.
                RunFlowPage runFlow = new RunFlowPage(driver, "74eab6d6-c356-11e7-a230-c01885cff1d3");

                var textBox1Enable = runFlow.GetComponentByID<SilverTextBox>("64b46caa-3d76-4b19-b3d2-0b10a0d7c770"); // Input to Enable control, contains "enable"
                var list1Enable = runFlow.GetComponentByID<AccountAndGroupList>("2d56403f-453d-438f-bc61-b977183fb416"); // This should be enabled by "enable" value
                FrameworkUnitTestAssertion.Assert(textBox1Enable.IsLoaded, "Fail: Silver button control is not loaded on the form");
                // Typing the trigger word is what should enable the list. The WithWait check is
                // used because the state changes only after the text is entered.
                textBox1Enable.Text = "enable";
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(list1Enable.IsEnabledWithWait(), $"AccountAndGroupList1 is expected to get enable when {textBox1Enable} has value 'enable', but it is disabled"));

                var textBox2Disable = runFlow.GetComponentByID<SilverTextBox>("9d508d9f-9c46-4d9b-ae71-ceff44fe1df7"); // Input to Disable control, contains "disable"
                var list2Disable = runFlow.GetComponentByID<AccountAndGroupList>("ba4ad2f8-3297-436f-81a4-9cbc2f3362a5"); // AccountAndGroupList should be disabled by "disable" value
                FrameworkUnitTestAssertion.Assert(textBox2Disable.IsLoaded, "Fail: Silver button control is not loaded on the form");
                // The trigger word "disable" should make the second list disabled.
                textBox2Disable.Text = "disable";
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(list2Disable.IsDisabledWithWait(), $"AccountAndGroupList2 is expected to get disable when {textBox2Disable} has value 'enable', but it is enabled"));

                var list3Show = runFlow.GetComponentByID<AccountAndGroupList>("9d650be5-7499-472e-bc57-7107269ca6e4"); // AccountAndGroupList should be visible by "show" value
                var textBox3Show = runFlow.GetComponentByID<SilverTextBox>("3e698b54-0abe-4637-bc08-30592427efcc"); // Input to Show control, contains "show"
                FrameworkUnitTestAssertion.Assert(textBox3Show.IsLoaded, "Fail: Silver button control is not loaded on the form");
                // The trigger word "show" should make the third list visible.
                textBox3Show.Text = "show";
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(list3Show.IsVisibleWithWait(), $"AccountAndGroupList3 is expected to get visible when {textBox3Show} has value 'show', but it is hidden"));

                var textBox4Hide = runFlow.GetComponentByID<SilverTextBox>("929d5981-45eb-42ba-9b2e-8c30b8f67c96"); // Input Hide control, contains "hide"
                var list4Hide = runFlow.GetComponentByID<AccountAndGroupList>("ae21296d-41d9-40b7-a74b-e324feb53509"); // AccountAndGroupList should be hidden by "hide" value
                FrameworkUnitTestAssertion.Assert(textBox4Hide.IsLoaded, "Fail: Silver button control is not loaded on the form");
                // The trigger word "hide" should make the fourth list hidden.
                textBox4Hide.Text = "hide";
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(list4Hide.IsHiddenWithWait(), $"AccountAndGroupList4 is expected to get hide when {textBox4Hide} has value 'show', but it is hidden"));

                // This runs after all four checks have gone through Execute, so each rule gets
                // checked before the result is asserted.
                exceptionHolder.Assert();
            }
            );
        }
    }
}
