/*
 * Runs approval chain controls in a browser through Selenium and NUnit. Each test hands a lambda
 * to WebTestRunner.RunTest, opens a flow page or the designer folder, and finds controls by fixed
 * component IDs. It then changes levels, assignees, expiration or rules, submits, and looks the
 * control up again to confirm the change was kept. Several tests share one flow and the same
 * control and button IDs, so their expected counts depend on the levels that flow shows at load.
 * The two move tests collect their checks in an ExceptionHolder, and the designer test deletes the
 * chain it creates in a finally block.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Approvals;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// Files the fixture under the form input controls category. Each test gets its browser driver
    /// from WebTestRunner rather than from fixture setup.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    class ApprovalChainTest : BaseUnitTest
    {
        #region Tests

        /// <summary>
        ///     -Check whether new Approval Chain Level is added on Approval Chain form.
        ///     -Check help message is displayed for add level button.
        /// </summary>
        [Test]
        public void AddLevelTest()
        {
            // Every step runs inside the lambda, which receives the driver that RunTest supplies.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow by its ID. WaitForPortalSpinner comes before any lookup so the
                // components exist when GetComponentByID searches for them.
                var page = new RunFlowPage(driver, "500d3490-c4bf-11e7-a230-c01885cff1d3");
                page.WaitForPortalSpinner();

                // This component ID is looked up again after submit, because the form is mounted
                // anew once it has been submitted.
                var approvalChain = page.GetComponentByID<ApprovalChainControl>("28d22d83-9f1b-4aa5-864e-013299ceaecc");

                var submitButton = page.GetComponentByID<SilverButton>("f723f59f-8e2d-4e62-89b9-4d24ac7da591");

                var beforeLevelCount = approvalChain.CountLevels();
                // WaitUntilSpinnerGone follows AddLevel, so the next count is read only after the
                // added level has rendered.
                approvalChain.AddLevel();
                page.WaitUntilSpinnerGone();
                var afterLevelCount = approvalChain.CountLevels();

                // Expects exactly 2 levels, so the test relies on the flow loading with one level.
                // If the flow definition gains a level, the check fails with 3.
                FrameworkUnitTestAssertion.Assert(afterLevelCount == 2, $" '2' levels is expected, but {afterLevelCount} levels exists");
                // The help text must equal WebTestConstants.HelpMessage exactly. Any wording
                // change on either side fails this check.
                FrameworkUnitTestAssertion.Assert(approvalChain.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + approvalChain.HelpMessage + "'");

                // Submitting is followed by two waits: one for the form submit and one for an
                // element with class dpc-approval-level to mount. The level count is read only
                // once the rebuilt form has levels on it.
                submitButton.Click();
                page.WaitForFormSubmit();
                page.WaitToBeMounted(By.ClassName("dpc-approval-level"));

                // The control is looked up again instead of reusing approvalChain, so the count
                // comes from the form shown after submit.
                var approvalChainAfter = page.GetComponentByID<ApprovalChainControl>("28d22d83-9f1b-4aa5-864e-013299ceaecc");
                afterLevelCount = approvalChainAfter.CountLevels();
                // The same count of 2 after submit shows that the added level was saved and not
                // just drawn on the client.
                FrameworkUnitTestAssertion.Assert(afterLevelCount == 2, $" '2' levels is expected, but {afterLevelCount} levels exists");
            });
        }

        /// <summary>
        ///     - Check level deletion is successfully.
        /// </summary>
        [Test]
        public void DeleteLevel()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow ID is shared with MoveUpLevel, MoveDownLevel and ExpirationTime. All
                // four depend on it loading with at least two levels.
                var page = new RunFlowPage(driver, "0d8cf4d6-c4d0-11e7-a230-c01885cff1d3");
                page.WaitForPortalSpinner();

                var approvalChain = page.GetComponentByID<ApprovalChainControl>("28d22d83-9f1b-4aa5-864e-013299ceaecc");

                var submitButton = page.GetComponentByID<SilverButton>("f723f59f-8e2d-4e62-89b9-4d24ac7da591");

                // The count is taken before any deletion and is the baseline for the final
                // expected value.
                var beforeLevelCount = approvalChain.CountLevels();

                // Position 1 is deleted twice. After the first delete, the former second level
                // becomes the first, so the two calls remove the two leading levels. With 3 levels
                // at load, the expected count is 3 - 2 = 1.
                approvalChain.GetLevel(1).Delete();
                approvalChain.GetLevel(1).Delete();

                // Submit, then wait for a level element to mount before reading the saved chain.
                submitButton.Click();
                page.WaitForFormSubmit();
                page.WaitToBeMounted(By.ClassName("dpc-approval-level"));

                var approvalChainAfter = page.GetComponentByID<ApprovalChainControl>("28d22d83-9f1b-4aa5-864e-013299ceaecc");

                var afterLevelCount = approvalChainAfter.CountLevels();
                afterLevelCount = approvalChainAfter.CountLevels();
                // Passes only if both deletions were saved. If one delete was lost on submit, the
                // count is beforeLevelCount - 1 and the message shows both numbers.
                FrameworkUnitTestAssertion.Assert(afterLevelCount == (beforeLevelCount - 2), $"{beforeLevelCount - 2} level is expected, but {afterLevelCount} levels exists");
            });
        }

        /// <summary>
        /// - Approver and order of both levels swaps when MoveUp command is executed. 
        /// </summary>
        [Test]
        public void MoveUpLevel()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Each check wrapped in exceptionHolder.Execute is collected instead of stopping
                // the test, so all checks before and after the move run. The collected result
                // surfaces at exceptionHolder.Assert().
                var exceptionHolder = new ExceptionHolder();
                // An account and a group are used so that the two levels can be told apart by
                // assignee after they swap.
                var accountApprover = "admin@company.example";
                var groupApprover = "All Users";
                var page = new RunFlowPage(driver, "0d8cf4d6-c4d0-11e7-a230-c01885cff1d3");
                page.WaitForPortalSpinner();

                var approvalChainBefore = page.GetComponentByID<ApprovalChainControl>("28d22d83-9f1b-4aa5-864e-013299ceaecc");

                var submitButton = page.GetComponentByID<SilverButton>("f723f59f-8e2d-4e62-89b9-4d24ac7da591");
                                
                // AddAssignee returns a level object, and the later assignee checks run against
                // that object.
                var beforeLevel1 = approvalChainBefore.GetLevel(1).AddAssignee(accountApprover);
                var beforeLevel2 = approvalChainBefore.GetLevel(2).AddAssignee(groupApprover);

                // The assignee names are joined with "|" only to show the full membership in
                // failure messages.
                var before1Items = string.Join("|", beforeLevel1.AssigneeList.GetAllAssignees());
                var before2Items = string.Join("|", beforeLevel2.AssigneeList.GetAllAssignees());

                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(beforeLevel1.AssigneeList.HasAssignee(accountApprover), $"Approval Level 1 should has '{accountApprover}'. All members: {before1Items}"));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(beforeLevel2.AssigneeList.HasAssignee(groupApprover), $"Approval Level 2 should has '{groupApprover}'. All members: {before2Items}"));

                // Moving level 2 up should swap it with level 1. The spinner wait keeps the next
                // read from seeing the old order.
                beforeLevel2.MoveUp();
                page.WaitUntilSpinnerGone();

                // Position 1 is read again on the same control before submit. It should now hold
                // the group approver that was added to level 2.
                var afterLevel1 = approvalChainBefore.GetLevel(1);
                var after1Items = string.Join("|", afterLevel1.AssigneeList.GetAllAssignees());
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(afterLevel1.AssigneeList.HasAssignee(groupApprover), $"Approval Level 1 should has '{groupApprover}' after moving UP. All members: {after1Items}"));

                // Submit, then wait for a level element to mount, so the checks below read the
                // saved order and not the client-side one.
                submitButton.Click();
                page.WaitForFormSubmit();
                page.WaitToBeMounted(By.ClassName("dpc-approval-level"));

                // After reload both swapped positions are checked: the group at level 1 and the
                // account at level 2.
                var approvalChainAfter = page.GetComponentByID<ApprovalChainControl>("28d22d83-9f1b-4aa5-864e-013299ceaecc");
                afterLevel1 = approvalChainAfter.GetLevel(1);
                var afterLevel2 = approvalChainAfter.GetLevel(2);
                after1Items = string.Join("|", afterLevel1.AssigneeList.GetAllAssignees());
                var after2Items = string.Join("|", afterLevel2.AssigneeList.GetAllAssignees());

                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(afterLevel1.AssigneeList.HasAssignee(groupApprover), $"Approval Level 1 should has '{groupApprover}'. All members: {after1Items}"));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(afterLevel2.AssigneeList.HasAssignee(accountApprover), $"Approval Level 2 should has '{accountApprover}'. All members: {after2Items}"));

                // Raises whatever the Execute calls collected. Without this line, failed checks
                // would not fail the test.
                exceptionHolder.Assert();
            });
        }
        
        /// <summary>
        /// - Check whether approver and order of both levels swaps when MoveDown command is executed successfully. 
        /// </summary>
        [Test]
        public void MoveDownLevel()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Same setup as MoveUpLevel. Here the swap is driven from the upper level with
                // MoveDown instead of from the lower one.
                var exceptionHolder = new ExceptionHolder();
                var accountApprover = "admin@company.example";
                var groupApprover = "All Users";
                var page = new RunFlowPage(driver, "0d8cf4d6-c4d0-11e7-a230-c01885cff1d3");
                page.WaitForPortalSpinner();

                var approvalChain = page.GetComponentByID<ApprovalChainControl>("28d22d83-9f1b-4aa5-864e-013299ceaecc");
                var submitButton = page.GetComponentByID<SilverButton>("f723f59f-8e2d-4e62-89b9-4d24ac7da591");

                // Level 1 gets the account and level 2 gets the group, so after MoveDown on level
                // 1 the group should be first.
                var beforeLevel1 = approvalChain.GetLevel(1).AddAssignee(accountApprover);
                var beforeLevel2 = approvalChain.GetLevel(2).AddAssignee(groupApprover);

                var before1Items = string.Join("|", beforeLevel1.AssigneeList.GetAllAssignees());
                var before2Items = string.Join("|", beforeLevel2.AssigneeList.GetAllAssignees());

                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(beforeLevel1.AssigneeList.HasAssignee(accountApprover), $"Approval Level 1 should has '{accountApprover}'. All members: {before1Items}"));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(beforeLevel2.AssigneeList.HasAssignee(groupApprover), $"Approval Level 2 should has '{groupApprover}'. All members: {before2Items}"));

                // Level 1 is fetched again instead of using beforeLevel1. The spinner wait follows
                // before position 1 is re-read.
                approvalChain.GetLevel(1).MoveDown();
                page.WaitUntilSpinnerGone();

                var afterLevel1 = approvalChain.GetLevel(1);
                var after1Items = string.Join("|", afterLevel1.AssigneeList.GetAllAssignees());
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(afterLevel1.AssigneeList.HasAssignee(groupApprover), $"Approval Level 1 should has '{groupApprover}' after moving UP. All members: {after1Items}"));

                // Submit, then wait for a level element to mount before reading the saved order.
                submitButton.Click();
                page.WaitForFormSubmit();
                page.WaitToBeMounted(By.ClassName("dpc-approval-level"));

                var approvalChainAfter = page.GetComponentByID<ApprovalChainControl>("28d22d83-9f1b-4aa5-864e-013299ceaecc");
                // HasAssignee is evaluated here, outside exceptionHolder.Execute. An exception
                // thrown while reading these levels escapes the holder, and only the false results
                // are collected below.
                var hasApproverLevel1 = approvalChainAfter.GetLevel(1).AssigneeList.HasAssignee(groupApprover);
                var hasApproverLevel2 = approvalChainAfter.GetLevel(2).AssigneeList.HasAssignee(accountApprover);

                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(hasApproverLevel1, $"Approval Level 1 should has '{groupApprover}'"));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(hasApproverLevel2, $"Approval Level 2 should has '{accountApprover}'"));

                // Raises the collected failures once every check has run.
                exceptionHolder.Assert();
            });
        }

        /// <summary>
        /// - Check visibility and enabled state driven by rules and by flow data.
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow holds two text boxes that drive rules, plus controls whose visibility
                // or enabled state comes from flow inputs.
                var page = new RunFlowPage(driver, "45c6baec-e8da-11e8-b135-e0d55e9239a6");
                page.WaitForPortalSpinner();

                #region Enter On TextBoxes

                // Text typed into these two boxes is what the visibility and enable rules react
                // to.
                var enableTextBox = page.GetComponentByID<SilverTextBox>("4baf6d4e-5c12-463c-b873-910e9bf71e80");
                var visibleTextBox = page.GetComponentByID<SilverTextBox>("33b010cd-6587-4cf6-bd13-1d64f80c6cf0");

                #endregion

                #region define approvalchain controls

                // Two controls are driven by rules, and four are driven by flow data: enabled
                // true, disabled, visible true, and hidden.
                var approvalChainVisibleByRule = page.GetComponentByID<ApprovalChainControl>("cf8fc9c9-0ecf-4c13-b5de-fd677d0b4eb7");
                
                var approvalChainEnableByRule = page.GetComponentByID<ApprovalChainControl>("7f8b5e97-f0ac-4dd6-bbc2-8470ac1070b1");
                var approvalChainEnableByFlowData = page.GetComponentByID<ApprovalChainControl>("cffb49ea-acf8-488a-9e02-a35ddc548cad");
                var approvalChainDisableByFlowData = page.GetComponentByID<ApprovalChainControl>("caa60c3a-554a-4d38-832f-1616d72b0d9f");

                var approvalChainVisibleByFlowData = page.GetComponentByID<ApprovalChainControl>("f2e802bb-6e35-4e79-b448-b5762e1ac6a8");
                var approvalChainHiddenByFlowData = page.GetComponentByID<ApprovalChainControl>("91ac79b6-69c6-4fe8-91e6-10aacab649ae");

                #endregion

                #region Validations on Form Load

                // On load, the rule-driven controls must start hidden and disabled, before any
                // text is entered. Plain checks are used because the page has already finished
                // loading.
                FrameworkUnitTestAssertion.Assert(!approvalChainVisibleByRule.IsVisible(), "Fail :- approvalChainVisibleByRule its not hidden, even after making it initially hidden.");
                FrameworkUnitTestAssertion.Assert(approvalChainEnableByRule.IsDisabled(), "Fail :- approvalChainEnableByRule its not disable, even after making it initially disable.");

                #endregion

                #region Validate By rule on TextBoxes

                // After a text change, the WithWait checks allow time for the rule's effect to
                // appear on the page.
                visibleTextBox.Text = "visible";
                FrameworkUnitTestAssertion.Assert(approvalChainVisibleByRule.IsVisibleWithWait(), "Fail: approvalChainVisibleByRule control is not visible, even after enterting 'visible' text into visibleTextBox. ");
                // Entering the visibility text must leave the other control disabled, so each rule
                // acts only on its own control.
                FrameworkUnitTestAssertion.Assert(approvalChainEnableByRule.IsDisabled(), "Fail: approvalChainEnableByRule control get enabled after making approvalChainVisibleByRule visible.");

                // Only the exact text "enable" should turn the enable rule on.
                enableTextBox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(approvalChainEnableByRule.IsEnabledWithWait(), "Fail: approvalChainEnableByRule control is not enable, even after enterting 'enable' text into enableTextBox. ");

                // Any other text, such as "show", should hide the control again. In the same way
                // "byrule" should disable the other control again.
                visibleTextBox.Text = "show";
                FrameworkUnitTestAssertion.Assert(approvalChainVisibleByRule.IsHiddenWithWait(), "Fail: approvalChainVisibleByRule control is not hidden, even after enterting incorrect text into visibleTextBox. ");
                enableTextBox.Text = "byrule";
                FrameworkUnitTestAssertion.Assert(approvalChainEnableByRule.IsDisabledWithWait(),
                    "Fail: approvalChainEnableByRule control is not disable, even after enterting incorrect text into enableTextBox. ");
                #endregion

                #region validations on provided flow data

                // Flow inputs are applied at load and not by typing, so these checks use no waits.
                // Per the messages, enabled and visible were given true, while disabled and hidden
                // were given false.
                FrameworkUnitTestAssertion.Assert(!approvalChainEnableByFlowData.IsDisabled(), "Fail : Given true to its FlowInput then also approvalchainEnableByFlowData is disabled on form ");
                FrameworkUnitTestAssertion.Assert(!approvalChainHiddenByFlowData.IsVisible(), "Fail : Given false to its FlowInput then also approvalchainHiddenByFlowData is displayed on form ");

                FrameworkUnitTestAssertion.Assert(approvalChainDisableByFlowData.IsDisabled(),"Fail : Given false to its FlowInput then also approvalchainDisableByFlowData is enabled on form ");
                FrameworkUnitTestAssertion.Assert(approvalChainVisibleByFlowData.IsVisible(), "Fail : Given true to its FlowInput then also approvalchainVisibleByFlowData is visible on form ");
                #endregion
            });
       }

        /// <summary>
        /// - Check Expiration time is set successfully.
        /// </summary>
        [Test]
        public void ExpirationTime()
        {
            WebTestRunner.RunTest(driver =>
            {
                #region Filling flow data
                // Expiration is set on level 1 of the shared flow.
                var page = new RunFlowPage(driver, "0d8cf4d6-c4d0-11e7-a230-c01885cff1d3");
                page.WaitForPortalSpinner();

                var approvalChain = page.GetComponentByID<ApprovalChainControl>("28d22d83-9f1b-4aa5-864e-013299ceaecc");
                
                var submitButton = page.GetComponentByID<SilverButton>("f723f59f-8e2d-4e62-89b9-4d24ac7da591");

                
                // OpenExpirationTimeDialog returns the dialog whose TimeSpan fields are filled in
                // next.
                var timeSpanDialog = approvalChain.GetLevel(1).OpenExpirationTimeDialog();

                // With 2 minutes and 12 seconds, the text expected after submit is "2 minutes 12
                // seconds".
                var seconds = 12;
                var minutes = 2;
                timeSpanDialog.TimeSpan.Seconds = seconds;
                timeSpanDialog.TimeSpan.Minutes = minutes;
                // ClickOk applies the values to level 1 before the form is submitted.
                timeSpanDialog.ClickOk();
                #endregion

                // Submit, then wait for a level element to mount, so the expiration is read from
                // the saved chain.
                submitButton.Click();
                page.WaitForFormSubmit();
                page.WaitToBeMounted(By.ClassName("dpc-approval-level"));

                var approvalChainAfter = page.GetComponentByID<ApprovalChainControl>("28d22d83-9f1b-4aa5-864e-013299ceaecc");

                // The expected text is built from the same variables that were set in the dialog,
                // so changing either value keeps the two in step.
                var expectedExpirationTime = $"{minutes} minutes {seconds} seconds";
                // EqualExpirationTime compares level 1's displayed expiration with the expected
                // text and returns whether they match.
                var actualExpirationTimeMatched = approvalChainAfter.GetLevel(1).EqualExpirationTime(expectedExpirationTime);
                FrameworkUnitTestAssertion.Assert(actualExpirationTimeMatched, $"Expiration time should be '{expectedExpirationTime}'");
            });
        }

        /// <summary>
        /// Checks that the levels and assignees supplied as flow data are shown at load, without
        /// any submit.
        /// </summary>
        [Test]
        public void ShouldGetDataFromFlow()
        {
            WebTestRunner.RunTest(driver =>
            {
                #region Flow data
                var page = new RunFlowPage(driver, "35987f29-e322-11e8-b132-e0d55e9239a6");
                page.WaitForPortalSpinner();

                var approvalChain = page.GetComponentByID<ApprovalChainControl>("4895e957-9bd0-43a8-bf58-07e296d0f526");

                var submitButton = page.GetComponentByID<SilverButton>("a6506287-131b-4d39-bf65-00c165788d0b");
                #endregion
                // AssertCountLevels checks the count itself, so there is no separate Assert call
                // for the count.
                approvalChain.AssertCountLevels(2);
                FrameworkUnitTestAssertion.Assert(approvalChain.GetLevel(1).AssigneeList.HasAssignee("admin@company.example"), "Fail: Not getting 'admin@company.example' assignee for level 1.");
                // Each level must show the assignee the flow put on it, confirming that levels
                // keep their order from the flow data.
                FrameworkUnitTestAssertion.Assert(approvalChain.GetLevel(2).AssigneeList.HasAssignee("designer@company.example"), "Fail: Not getting 'designer@company.example' assignee for level 2.");
            });
        }

        [Test]
        public void CreateRule()
        {
            FrameworkUnitTestAssertion.AssertTestMissing(); 
            WebTestRunner.RunTest(driver =>
            {
            });

        }

        /// <summary>
        /// Creates an approval chain named "Test" in the designer folder with two levels, and
        /// checks that Allow Expiration and Allow Rules show controls on every level. It then
        /// reopens the saved chain to confirm everything persisted.
        /// </summary>
        [Test]
        public void AllowExpirationAndRulesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The try/finally makes sure a chain saved by this test is deleted even when an
                // assertion fails partway through.
                try
                {
                    // Go to approval chains folder
                    var homePage = new HomePage(driver, "APPROVAL CHAINS FOLDER", "Folder View");
                    // The action bar can only be built and used once the folder page has finished
                    // loading.
                    homePage.WaitForPortalSpinner();
                    var actionBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(actionBar.ActionBar.IsActionBarLoadedWithWait(5),
                        "Fail: Portal action bar not loaded on the 'Approval Chains' designer folder.");

                    // Click on add create approval chain button
                    actionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All",
                        "Create Approval Chain");
                    // The dialog is found by its title, "Add Approval Chain".
                    var dialog = new PropertyGridDialog(homePage, "Add Approval Chain");
                    // Levels are expected to be present by default, since the "Levels" editor is
                    // looked up and used right after this.
                    FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.HasEditorByDataLabelWithWait("Levels", 5),
                        "Fail: 'Levels' editor is not displayed by default on the 'Add Approval Chain' dialog.");

                    // Fill some values like name and levels
                    var nameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    // The name "Test" is also the row key in the report and the entity_name the
                    // cleanup searches for, so all of these must change together.
                    nameEditor.Text = "Test";
                    
                    var levels = dialog.PropertyGrid.GetEditorByDataLabel<ApprovalLevelsEditor>("Levels");
                    // Level 1 already exists by default, so an assignee is added before any level
                    // is added.
                    levels.GetLevel(1).AddAssignee("admin@company.example");
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(1).AssigneeList.HasAssignee("admin@company.example"), $"Fail: Not getting expected account as assignee for first level, expected assignee as 'admin@company.example', but getting {string.Join("|", levels.GetLevel(1).AssigneeList.GetAllAssignees())}");
                    // The count of 2 checked next relies on the dialog starting with exactly one
                    // level.
                    levels.AddLevel();
                    var levelsCount = levels.CountLevels();
                    FrameworkUnitTestAssertion.Assert(levelsCount == 2, $"Fail: Not getting expected level count when adding a level, expected level count as '2' but getting {levelsCount}");
                    var groupAssignee = "All Users";
                    levels.GetLevel(2).AddAssignee(groupAssignee);
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(2).AssigneeList.HasAssignee(groupAssignee), $"Fail: Not getting expected group as assignee for second level, expected assignee as '{groupAssignee}', but getting {string.Join("|", levels.GetLevel(2).AssigneeList.GetAllAssignees())}");

                    // Both flags start false, so neither expiration nor rule may appear yet. These
                    // checks must run before the BoolEditor values are set below.
                    FrameworkUnitTestAssertion.Assert(!levels.GetLevel(1).HasExpiration(2), "Fail: Expiration is displayed even when 'Allow Expiration' is set to false.");
                    FrameworkUnitTestAssertion.Assert(!levels.GetLevel(1).HasRule(2), "Fail: Rule is displayed even when 'Allow Rules' is set to false.");

                    // After filling naming and assignees, make advanced properites true
                    var allowExpiration = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Allow Expiration");
                    // Turning Allow Expiration on should add expiration to every existing level,
                    // so both levels are checked.
                    allowExpiration.Value = true;
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(1).HasExpiration(5), "Fail: Expiration is not displayed on the level 1 even when 'Allow Expiration' is set to true.");
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(2).HasExpiration(5), "Fail: Expiration is not displayed on the level 2 even when 'Allow Expiration' is set to true.");

                    var allowRule = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Allow Rules");
                    // Same check for Allow Rules, again on both levels.
                    allowRule.Value = true;
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(1).HasRule(5), "Fail: Rule is not displayed on the level 1 even when 'Allow Rules' is set to true.");
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(2).HasRule(5), "Fail: Rule is not displayed on the level 2 even when 'Allow Rules' is set to true.");
                    // The assignees are checked again to confirm that turning the flags on left
                    // them in place.
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(1).AssigneeList.HasAssignee("admin@company.example"), $"Fail: Not getting expected account as assignee for first level after making 'Allow Expiration' and 'Allow Rules' property to true, expected assignee as 'admin@company.example', but getting {string.Join("|", levels.GetLevel(1).AssigneeList.GetAllAssignees())}");
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(2).AssigneeList.HasAssignee(groupAssignee), $"Fail: Not getting expected group as assignee for second level after making 'Allow Expiration' and 'Allow Rules' property to true, expected assignee as '{groupAssignee}', but getting {string.Join("|", levels.GetLevel(2).AssigneeList.GetAllAssignees())}");

                    // Save it
                    dialog.SubmitValueOnPropertyGrid();
                    // Waiting for the spinner after saving keeps the folder page from being
                    // re-read before the chain is stored.
                    homePage.WaitUntilSpinnerGone();

                    // Validate it is listed on the folder report
                    homePage = new HomePage(driver);
                    // A new HomePage object is built after the save, and the folder report is
                    // found by its component ID.
                    var report = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    // Grid mode is set first because the row lookup and row action below go
                    // through GridView.
                    report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(report.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer of 'Approval Chains' designer folder is not loaded.");
                    FrameworkUnitTestAssertion.Assert(report.ReportViewer.GridView.IsRowPresent("Test"), "Fail: 'Test' approval chain is not displayed on report viewer of 'Approval Chains' designer folder.");

                    // Edit it and validate all values exist on editor
                    report.ReportViewer.GridView.ExecuteActionForRow("Test", "Edit Approval Chain");
                    // The edit dialog is titled "Edit Entity", and its Levels editor holds what
                    // was actually saved.
                    var edit = new PropertyGridDialog(homePage, "Edit Entity");
                    levels = edit.PropertyGrid.GetEditorByDataLabel<ApprovalLevelsEditor>("Levels");
                    // Assignees, level count, expiration and rules are all checked again on the
                    // saved chain.
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(1).AssigneeList.HasAssignee("admin@company.example"), $"Fail: Not getting expected account as assignee for first level after editing the entity, expected assignee as 'admin@company.example', but getting {string.Join("|", levels.GetLevel(1).AssigneeList.GetAllAssignees())}");
                    levelsCount = levels.CountLevels();
                    FrameworkUnitTestAssertion.Assert(levelsCount == 2, $"Fail: Not getting expected level count after editing the entity, expected level count as '2' but getting {levelsCount}");
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(2).AssigneeList.HasAssignee(groupAssignee), $"Fail: Not getting expected group as assignee for second level after editing the entity, expected assignee as '{groupAssignee}', but getting {string.Join("|", levels.GetLevel(2).AssigneeList.GetAllAssignees())}");
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(1).HasExpiration(5), "Fail: Expiration is not displayed on the level 1 even when 'Allow Expiration' is set to true.");
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(2).HasExpiration(5), "Fail: Expiration is not displayed on the level 2 even when 'Allow Expiration' is set to true.");
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(1).HasRule(5), "Fail: Rule is not displayed on the level 1 even when 'Allow Rules' is set to true.");
                    FrameworkUnitTestAssertion.Assert(levels.GetLevel(2).HasRule(5), "Fail: Rule is not displayed on the level 2 even when 'Allow Rules' is set to true.");
                }
                finally
                {
                    // Cleanup looks up chains whose entity_name equals "Test" and keeps the first
                    // match. Only that one is deleted.
                    var orm = new ORM<ApprovalChainEntity>();
                    var myApprovalChain = orm.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, "Test")).FirstOrDefault();
                    // The lookup gives null when nothing was saved, for example when an assertion
                    // failed before the dialog was submitted, so there is nothing to delete.
                    if (myApprovalChain != null)
                    {
                        // The entity is deleted by its ID, so it does not stay in the designer
                        // folder after the test.
                        orm.Delete(myApprovalChain.GetEntityId());
                    }
                }
            });
        }
        #endregion


    }
}
