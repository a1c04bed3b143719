/*
 * Browser-driven NUnit tests for the unit-test features of a designer portal: the Unit Test
 * Results report, the folder-level run actions, context-menu actions on test rows (run, copy,
 * edit, delete), a flow's project membership, the test-on-save setting, and debugging a rule
 * together with its evaluation rule. Each test hands a lambda to WebTestRunner.RunTest, which
 * supplies a RemoteWebDriver, and builds page models (HomePage, ReportViewerPart, ContextMenu,
 * dialogs, designer pages) on top of that driver. Steps follow a click-then-wait pattern: after
 * each UI action a spinner or notification wait runs before the next lookup, so grids and dialogs
 * are read after the server has answered. The tests rely on stored fixtures such as the flows
 * UnitTestFlow, AddInputs and DeleteMe, the rule "Rule", and the tests FullNameContainsJohnson and
 * AgeShouldBeGreaterThan20. Some tests change that data (renames, deletions, project membership,
 * settings); two of them put it back themselves.
 */
using System;
using NUnit.Framework;
using Decisions.UnitTests.Web.Designers;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction;
using TorveNor.ServiceLayer.Actions.Common;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.Designers.Rule;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design;
using System.Linq;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using JaltaTec.UnitTests.Web.Designers;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Unit_Test
{
    /// <summary>
    /// Fixture in the "Unit Tests" category of the framework test runner, derived from
    /// BaseUnitTest; every test method runs its whole browser session inside WebTestRunner.RunTest.
    /// </summary>
    [FrameworkUnitTestCategory("Unit Tests")]
    [TestFixture]
    public class UnitTest : BaseUnitTest
    {
        /// <summary>
        /// Moves the AddInputs flow into a project through the row's Import/Export &gt; Add To
        /// Project action. reportViewerPart must already show the grid that contains the AddInputs
        /// row. When isExisting is false, projectName is typed into a text box as a new project.
        /// When it is true, projectName is picked from a combo, so it must match an entry in that
        /// list.
        /// </summary>
        private void AddToProject(RemoteWebDriver driver, ReportViewerPart reportViewerPart, HomePage homePage,
            string projectName, bool isExisting)
        {
            // The right-click is made on the AddInputs row only; projectName decides only the
            // dialog input, never which row is used.
            reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("AddInputs");
            ContextMenu contextMenu = new ContextMenu(driver);
            contextMenu.HoverOnAction("Import/Export");
            contextMenu.ClickOnSubAction("Add To Project");
            homePage.WaitForPortalSpinner();

            // The dialog is wrapped only after the portal spinner is gone, so component lookups
            // run against the loaded form.
            FormDialog formDialog = new FormDialog(homePage);

            if (!isExisting)
            {
                SilverTextBox projectNameTextBox =
                    formDialog.GetComponentByID<SilverTextBox>("43cacd08-2c49-4504-a415-a6481dc26b49"); //project name
                projectNameTextBox.Text = projectName;
            }
            else
            {
                SilverCombo projectNameCombo =
                    formDialog.GetComponentByID<SilverCombo>("f974b96c-2520-4172-bac6-a365880f25a0"); //project name
                // The combo is clicked open before SelectItem so its list items are there to be
                // chosen.
                projectNameCombo.Click();
                projectNameCombo.SelectItem(projectName);
            }

            SilverButton addButton = formDialog.GetComponentByID<SilverButton>("96f2484a-e264-48a2-9b46-083b56dd2b64");
            addButton.Click();
            // The add request has to finish before the dialog is wrapped again and closed; closing
            // earlier could cut off the submit.
            formDialog.WaitUntilSpinnerGone();

            // A fresh FormDialog is built after the spinner, so Close acts on the dialog as it
            // stands after Add rather than on the wrapper that found the button.
            formDialog = new FormDialog(homePage);
            formDialog.Close();
            homePage.WaitForPortalSpinner();
        }

        /// <summary>
        /// Undoes AddToProject for AddInputs. The submenu label carries the project name in
        /// brackets: for projectName "test" the clicked item is "Remove from Project [test]". The
        /// call therefore fails unless the flow currently belongs to that project.
        /// </summary>
        private void RemoveFromProject(RemoteWebDriver driver, ReportViewerPart reportViewerPart, HomePage homePage, string projectName)
        {
            reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("AddInputs");
            ContextMenu contextMenu = new ContextMenu(driver);
            contextMenu.HoverOnAction("Import/Export");
            contextMenu.ClickOnSubAction($"Remove from Project [{projectName}]");
            homePage.WaitForPortalSpinner();

            FormDialog dialog = new FormDialog(homePage);
            // The same button ID is looked up and clicked twice, with a spinner wait after each
            // click, so the dialog moves through two steps before the method returns.
            SilverButton assemblyButton = dialog.GetComponentByID<SilverButton>("94654df2-4f7b-4376-9bca-149d9782cede");
            assemblyButton.Click();
            dialog.WaitUntilSpinnerGone();
            // The button is fetched again rather than reusing the first reference, because the
            // dialog has been redrawn by the first click.
            assemblyButton = dialog.GetComponentByID<SilverButton>("94654df2-4f7b-4376-9bca-149d9782cede");
            assemblyButton.Click();
            dialog.WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Checks the two folder run actions from both the action bar and the folder tree. It first
        /// runs only the current folder, then the current folder plus sub folders, and verifies
        /// results and the grouping of result rows. It ends on the sub folder's own results page.
        /// </summary>
        [Test]
        public void RunUnitTestForCurrentAndSubFolderActionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                string runCurrentFolder = "Run For Current Folder";
                string runCurrentFolderSub = "Run For Current Folder & Sub Folders";

                // Opens the Unit Test Results page of the folder given by the ID string; the later
                // GetComponentByID lookups only work once this page is loaded.
                HomePage homePage = new HomePage(driver, "05778a0b-cc18-11ea-aa48-408d5c973c5c", "Unit Test Results");

                homePage.WaitForPortalSpinner();

                //Verifying Action Bar Part of the page 
                FolderActionBarPart actionbarPart =
                    homePage.GetComponentByID<FolderActionBarPart>("a3bebb40-6129-476e-a14c-616cffa37de6");

                // The action bar must report itself loaded within the bounded wait given by the
                // argument; otherwise the test fails with the message below.
                FrameworkUnitTestAssertion.Assert(actionbarPart.ActionBar.IsActionBarLoadedWithWait(5),
                    "Action bar part does not loaded on Unit Test Results Page");

                // Both run labels must appear among the Secondary actions; the message names both
                // because the check covers them together.
                actionbarPart.ActionBar.AssertActionsByCategory(ActionCategory.Secondary,
                    new string[] { runCurrentFolder, runCurrentFolderSub },
                    runCurrentFolder + " or " + runCurrentFolderSub + " action does not loaded on Unit Test Results Page",
                    2);

                //Verifying reports(grid) are displayed

                ReportViewerPart reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("58a8ca77-61e6-494b-b051-c29258f5676e")
                        .SetMode(ReportViewMode.Grid); //unittest result

                // Both fixture tests must be listed before any run. AgeShouldBeGreaterThan20 lives
                // in the sub folder, so this page lists sub-folder tests too.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart.ReportViewer.GridView.IsRowPresent("FullNameContainsJohnson", 10),
                    "Unit test with name FullNameContainsJohnson is not displayed");
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPart.ReportViewer.GridView.IsRowPresent("AgeShouldBeGreaterThan20", 10),
                    "Unit test for sub folder with name AgeShouldBeGreaterThan20 is not displayed");

                // The same run actions are also reached from the folder tree: the right-click on
                // the selected node opens a menu whose "Unit Test" item holds them as sub actions.
                ContextMenu contextMenu = homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();

                contextMenu.HoverOnAction("Unit Test");

                FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent(runCurrentFolder),
                    " Designer Project should have " + runCurrentFolder + " action");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent(runCurrentFolderSub),
                    " Designer Project should have " + runCurrentFolderSub + " action");

                // Runs only the current folder's tests; the sub-folder test is checked next with
                // the default expected result of AssertUnitTestResult.
                contextMenu.ClickOnSubAction(runCurrentFolder);
                homePage.WaitUntilSpinnerGone();

                reportViewerPart.ReportViewer.GridView.AssertUnitTestResult("FullNameContainsJohnson",
                    TestResult.Passed);
                // The sub-folder test gets up to 60 seconds and no explicit result, unlike the
                // current-folder test above, which must show Passed.
                reportViewerPart.ReportViewer.GridView.AssertUnitTestResult("AgeShouldBeGreaterThan20",
                    waitTimeInSeconds: 60);

                NotificationBox notificationBox = new NotificationBox(homePage);
                // The run's notification is awaited and closed before the second run is started
                // from the action bar.
                notificationBox.WaitUntillNotificationDisplayed().CheckAndCloseNotification(5);

                // This run includes sub folders, so after it both fixtures are expected to show
                // Passed.
                actionbarPart.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, runCurrentFolderSub);
                homePage.WaitUntilSpinnerGone();

                reportViewerPart.ReportViewer.GridView.AssertUnitTestResult("FullNameContainsJohnson",
                    TestResult.Passed);
                reportViewerPart.ReportViewer.GridView.AssertUnitTestFlowOrRuleName("FullNameContainsJohnson",
                    "UnitTestFlow");
                reportViewerPart.ReportViewer.GridView.AssertUnitTestResult("AgeShouldBeGreaterThan20",
                    TestResult.Passed);

                // Each array is a path of grouping rows from outer to inner: the flow/rule group,
                // then the result group, then the test row. A label pairs the value with its
                // column in brackets, e.g. "Pass [Result]". AgeShouldBeGreaterThan20 must sit
                // under the element "Rule", and FullNameContainsJohnson under "UnitTestFlow".
                bool hasRowGroup =
                    reportViewerPart.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(new string[]
                    {
                        "Rule [Flow/Rule Name]", "Pass [Result]", "AgeShouldBeGreaterThan20"
                    });
                FrameworkUnitTestAssertion.Assert(hasRowGroup,
                    "Correct grouping is not displayed for test: AgeShouldBeGreaterThan20, expected grouping order: Rule [Flow/Rule Name], Pass [Result], AgeShouldBeGreaterThan20");

                hasRowGroup = reportViewerPart.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(
                    new string[] { "UnitTestFlow [Flow/Rule Name]", "Pass [Result]", "FullNameContainsJohnson" });
                FrameworkUnitTestAssertion.Assert(hasRowGroup,
                    "Correct grouping is not displayed for test: FullNameContainsJohnson, expected grouping order: UnitTestFlow [Flow/Rule Name], Pass [Result], FullNameContainsJohnson");

                // Selects the sub folder and then its own Unit Test Results page, so the last
                // checks see only that folder's report.
                homePage.LeftPanel.FolderTree.Click("Unit Test Results_Sub");
                homePage.WaitForPortalSpinner();

                homePage.TopBar.NavigationBar.ClickOnPage("Unit Test Results");
                homePage.WaitUntilSpinnerGone();

                // The report part is fetched again because the page has changed; the old reference
                // belongs to the parent folder's page.
                reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("58a8ca77-61e6-494b-b051-c29258f5676e")
                        .SetMode(ReportViewMode.Grid); //unittest result
                reportViewerPart.ReportViewer.GridView.AssertUnitTestResult("AgeShouldBeGreaterThan20",
                    TestResult.Passed);

                hasRowGroup =
                    reportViewerPart.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(new string[]
                    {
                        "Rule [Flow/Rule Name]", "Pass [Result]", "AgeShouldBeGreaterThan20"
                    });
                FrameworkUnitTestAssertion.Assert(hasRowGroup,
                    "Correct grouping is not displayed for test: AgeShouldBeGreaterThan20, expected grouping order: Rule [Flow/Rule Name], Pass [Result], AgeShouldBeGreaterThan20");
            });
        }

        /// <summary>
        /// Full life cycle of one new unit test on UnitTestFlow. The test is created with an
        /// evaluation rule, the flow is saved, and the test is checked on the results page. It is
        /// then run alone and with all tests of its flow, renamed, opened in its flow, and deleted.
        /// Finally the flow DeleteMe is deleted and the results page is checked again.
        /// </summary>
        [Test]
        public void AddRunAndDeleteUnitTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow designer for a flow ID inside the folder used by the other
                // results-page tests.
                FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, "05778a0b-cc18-11ea-aa48-408d5c973c5c",
                    "276526a8-cc18-11ea-aa48-408d5c973c5c");
                flowDesignerPage.WaitForPortalSpinner();

                // A GUID suffix keeps the new test's name apart from rows left by earlier runs,
                // since the name is used to find its row later.
                string testName = $"test_{Guid.NewGuid()}";

                //Adding new unit test with inputs 
                UnitTestInputData[] inputs =
                {
                    new UnitTestInputData
                    {
                        Name = "Name",
                        Value = "john",
                        Type = typeof (string)
                    },
                };

                // AddUnitTestAndEditEvaluationRule returns the designer for the new test's
                // evaluation rule. In that designer input data must not be addable, so
                // CanAddInputData has to be false.
                var ruleDesignerPage = flowDesignerPage.AddUnitTestAndEditEvaluationRule(testName, inputs);
                FrameworkUnitTestAssertion.Assert(!ruleDesignerPage.CanAddInputData,
                    "Unit Test: Evaluation Rule: User is able to add Input data");

                // The evaluation rule checks that "Outcome_ Done_ Full Name" contains "john", the
                // value given to the test's Name input. Later steps expect the test to pass on
                // that basis.
                ruleDesignerPage.BuildCondition("Contains", new RuleBuilderInput()
                {
                    Type = typeof(string),
                    DataLabel = "value",
                    Value = "john"
                }, "Outcome_ Done_ Full Name");

                // Closing the designer raises the Save Rule dialog; it is saved and the header's
                // saving state is awaited before the flow designer is used again.
                ruleDesignerPage.Header.ClickOnCloseIcon();
                new ElementRegistrationDialog(ruleDesignerPage, "Save Rule").Save();
                ruleDesignerPage.Header.WaitForSaving();

                // Control returns to the flow designer, which is wrapped by name and index 0. The
                // Edit Unit Test grid that is still open there has to be closed before the flow
                // itself can be closed and saved.
                flowDesignerPage = new FlowDesignerPage(driver, "UnitTestFlow", 0);
                new PropertyGridDialog(flowDesignerPage, "Edit Unit Test").Close();
                flowDesignerPage.WaitForPortalSpinner();
                flowDesignerPage.Header.ClickOnCloseIcon();
                new ElementRegistrationDialog(flowDesignerPage, "Save Flow").Save();
                flowDesignerPage.Header.WaitForSaving();

                //verifying unit test is added in the result page
                HomePage homePage = new HomePage(driver);
                // After the flow is saved the portal home page is wrapped without a folder ID,
                // then the Unit Test Results page is chosen from the navigation bar.
                homePage.WaitUntilSpinnerGone();
                homePage.TopBar.NavigationBar.ClickOnPage("Unit Test Results");
                homePage.WaitUntilSpinnerGone();

                var reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("58a8ca77-61e6-494b-b051-c29258f5676e")
                        .SetMode(ReportViewMode.Grid);

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(testName, 10),
                    "Unit test Results page does not get updated after addding new test");
                // A new test's result is awaited for up to 60 seconds with the default expected
                // result, and its state with the default state.
                reportViewerPart.ReportViewer.GridView.AssertUnitTestResult(testName, waitTimeInSeconds: 60);
                reportViewerPart.ReportViewer.GridView.AssertUnitTestState(testName);

                // Saving UnitTestFlow is expected to leave its existing test
                // FullNameContainsJohnson "Stale"; Run All Tests For Flow below is expected to
                // turn it "Current".
                reportViewerPart.ReportViewer.GridView.AssertUnitTestState("FullNameContainsJohnson", "Stale");

                //Checking Run Test Action of unit test

                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(testName);

                // The ContextMenu is wrapped after each right-click, because each right-click
                // opens a new menu.
                ContextMenu ctx = new ContextMenu(driver);
                ctx.ClickOnAction("Run Test");
                homePage.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertUnitTestResult(testName, TestResult.Passed, waitTimeInSeconds: 60);
                reportViewerPart.ReportViewer.GridView.AssertUnitTestState(testName, "Current");

                // Checking Run Test for whole folder action
                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(testName);

                ctx = new ContextMenu(driver);
                // Runs every test of the row's flow, which covers both the new test and
                // FullNameContainsJohnson.
                ctx.ClickOnAction("Run All Tests For Flow");
                homePage.WaitUntilSpinnerGone();

                reportViewerPart.ReportViewer.GridView.AssertUnitTestState("FullNameContainsJohnson", "Current");
                reportViewerPart.ReportViewer.GridView.AssertUnitTestResult(testName, TestResult.Passed, waitTimeInSeconds: 60);

                // Checking the Edit Unit Test
                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(testName);

                ctx = new ContextMenu(driver);
                ctx.ClickOnAction("Edit Unit Test");
                homePage.WaitUntilSpinnerGone();

                PropertyGridDialog propertyGridDialog =
                    new PropertyGridDialog(homePage, "Edit Unit Test");

                string newTestName = "NewTestName";
                // The editor is found by its data label "Test Name"; its value becomes the row
                // name checked on the results page.
                StringEditor descriptionEditor =
                        propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");

                // The field is cleared before the new text is set, so the submitted name is
                // newTestName alone.
                descriptionEditor.Clear();
                descriptionEditor.Text = newTestName;

                propertyGridDialog.SubmitValueOnPropertyGrid();

                homePage.WaitUntilSpinnerGone();
                // A rename must show the new row and drop the old one; both checks use the same
                // failure message.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(newTestName, 10),
                     "Unit test Results page does not get updated after editing unit test name");
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent(testName, 10),
                    "Unit test Results page does not get updated after editing unit test name");

                //verify in the edit flow the changes in unit test
                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(newTestName);

                ctx = new ContextMenu(driver);
                // Edit Flow opens UnitTestFlow in the designer; it is closed straight away, so
                // only the opening itself is tested.
                ctx.ClickOnAction("Edit Flow");

                flowDesignerPage = new FlowDesignerPage(driver, "UnitTestFlow", 0);
                flowDesignerPage.WaitUntilSpinnerGone();
                flowDesignerPage.Header.ClickOnCloseIcon();

                homePage.WaitUntilSpinnerGone();

                //checking Delete Unit Test
                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(newTestName);

                ctx = new ContextMenu(driver);
                ctx.ClickOnAction("Delete Unit Test");

                // Deleting asks for confirmation. After Yes the report is refreshed from its
                // header, so the absence check reads current rows.
                ConfirmBoxDialog confirmBoxDialog = new ConfirmBoxDialog(homePage);
                confirmBoxDialog.ClickYes();
                homePage.WaitUntilSpinnerGone();

                reportViewerPart.ReportViewer.ReportHeader.Refresh();
                reportViewerPart.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent(newTestName, 10),
                    "Unit test Results page does not get updated after deleting unit test");

                //delete the flow
                homePage.TopBar.NavigationBar.ClickOnPage("List");
                // The List page holds a different report ID, listing elements rather than test
                // results.
                homePage.WaitUntilSpinnerGone();

                reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e")
                        .SetMode(ReportViewMode.Grid);

                // Deleting the flow DeleteMe is expected to remove the unit tests that belong to
                // it from the results report.
                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("DeleteMe"); //flow name is DeleteMe

                ctx = new ContextMenu(driver);
                ctx.ClickOnAction("Delete Flow");

                confirmBoxDialog = new ConfirmBoxDialog(homePage);
                confirmBoxDialog.ClickYes();
                homePage.WaitUntilSpinnerGone();


                //verify unit test is deleted
                homePage.TopBar.NavigationBar.ClickOnPage("Unit Test Results");
                homePage.WaitUntilSpinnerGone();

                reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("58a8ca77-61e6-494b-b051-c29258f5676e")
                        .SetMode(ReportViewMode.Grid);
                // The results report is fetched again after navigation; the row
                // PageRefreshTestUnitTest must no longer be listed.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent("PageRefreshTestUnitTest", 10),
                    "Unit test for rule/flow is still displayed even after deleting rule/flow. ");
            });
        }

        /// <summary>
        /// Copies FullNameContainsJohnson under a unique name and checks that the copy is listed,
        /// gets a result, and after Run Test shows Passed and "Current". The copy is left in place.
        /// </summary>
        [Test]
        public void CopyUnitTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "05778a0b-cc18-11ea-aa48-408d5c973c5c", "Unit Test Results");
                homePage.WaitForPortalSpinner();

                var reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("58a8ca77-61e6-494b-b051-c29258f5676e")
                        .SetMode(ReportViewMode.Grid); //unittest result

                //Checking Copy Action
                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("FullNameContainsJohnson");

                ContextMenu ctx = new ContextMenu(driver);
                ctx.ClickOnAction("Copy");
                homePage.WaitUntilSpinnerGone();

                // Wraps the text prompt titled "Copy Test" that the Copy action opens; its text
                // becomes the copy's name.
                StringActionHandler stringActionHandler = new StringActionHandler(homePage, GetTextType.Text, "Copy Test");

                // The name comes from the helper with prefix "CopyUT", so repeated runs don't
                // collide with earlier copies.
                string copiedUnitTestName = WebTestsHelper.GetUniqueText("CopyUT");

                stringActionHandler.Text = copiedUnitTestName;
                stringActionHandler.ClickOnOkButton();
                homePage.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(copiedUnitTestName, 10),
                    "Copied Unit Test does not displayed on Unit Test Results Page");
                reportViewerPart.ReportViewer.GridView.AssertUnitTestResult(copiedUnitTestName, waitTimeInSeconds: 60);
                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(copiedUnitTestName);

                //checking Run test action
                ctx = new ContextMenu(driver);
                ctx.ClickOnAction("Run Test");
                homePage.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertUnitTestResult(copiedUnitTestName, TestResult.Passed, waitTimeInSeconds: 60);
                reportViewerPart.ReportViewer.GridView.AssertUnitTestState(copiedUnitTestName, "Current");
            });
        }

        /// <summary>
        /// Works on the All Unit Tests page of the management folder. It checks the three primary
        /// run actions, the active page, and that more than 20 tests are listed. It then runs every
        /// test and requires each row to be "Current".
        /// </summary>
        [Test]
        public void UnitTestManagementFolder()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "ELEMENT-REGISTRATION-UNIT-TEST-FOLDER", "All Unit Tests");
                homePage.WaitForPortalSpinner();

                string runAll = "RUN ALL TESTS";
                string runByFlow = "RUN BY FLOW/RULE";
                string runByProject = "RUN BY PROJECT";

                //Verifying Action Bar Part of the page 
                ActionsBar actionbarPart =
                    homePage.GetComponentByID<ActionsBar>("6ba84b81-fa04-4a72-b7b6-d60a169e460a");

                FrameworkUnitTestAssertion.Assert(actionbarPart.ActionBar.IsActionBarLoadedWithWait(5),
                    "Action bar part does not loaded on Unit Test Results Page");

                actionbarPart.ActionBar.AssertActionsByCategory(ActionCategory.Primary,
                    new string[] { runAll, runByFlow, runByProject },
                    runAll + " or " + runByFlow + " or " + runByProject + "action does not loaded on Unit Test Results Page",
                    2);

                // ActivePage is lowercased before comparing, so the check does not depend on how
                // the label is cased.
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.ActivePage.ToLower() == "all unit tests",
                    "ALL UNIT TESTS page is not selected on load");

                //Verifying reports(grid) are displayed
                ReportViewerPart reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("71b7331a-6c5e-430c-84d0-eaedef886d15")
                        .SetMode(ReportViewMode.Grid); //unittest result

                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // More than 20 data rows is the threshold taken as "all tests are listed"; 20 rows
                // exactly fails.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.GetDataRowsCount() > 20,
                    "All unit tests are not displayed on ALL UNIT TESTS page inside Unit Test Management folder");

                actionbarPart.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, runAll);

                // RUN ALL TESTS asks for confirmation. The notification is awaited before the
                // spinner, so the row states are read only after the run has reported back.
                ConfirmBoxDialog confirmBoxDialog = new ConfirmBoxDialog(homePage);
                confirmBoxDialog.ClickYes();

                NotificationBox notificationBox = new NotificationBox(homePage);
                notificationBox.WaitUntillNotificationDisplayed();

                homePage.WaitUntilSpinnerGone();

                //verifying expected unit tests are passed
                reportViewerPart.ReportViewer.GridView.AssertAllUnitTestsState("Current");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("FullNameContainsJohnson", 10),
                    "Unit test with name FullNameContainsJohnson is not displayed");
            });
        }

        /// <summary>
        /// Copies AgeShouldBeGreaterThan20 in another folder, then opens the rule "Rule" from the
        /// List page. The copy must show in the rule's Samples and Unit Tests side bar and in the
        /// debug dialog's unit-test runner. There it is run and deleted, and its absence is checked
        /// in the side bar and on the results page.
        /// </summary>
        [Test]
        public void CopyUnitTestAndCheckOnDebugger()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "b4b4b803-cc18-11ea-aa48-408d5c973c5c", "Unit Test Results");
                homePage.WaitForPortalSpinner();

                var reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("58a8ca77-61e6-494b-b051-c29258f5676e")
                        .SetMode(ReportViewMode.Grid); //unittest result

                //Checking Copy Action
                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("AgeShouldBeGreaterThan20");

                ContextMenu ctx = new ContextMenu(driver);
                ctx.ClickOnAction("Copy");
                homePage.WaitUntilSpinnerGone();

                StringActionHandler stringActionHandler = new StringActionHandler(homePage, GetTextType.Text, "Copy Test");

                // The GUID-based name keeps the copy distinct so that the later presence and
                // absence checks match only this run's copy.
                string copiedUnitTestName = $"Copy_{Guid.NewGuid()}";

                stringActionHandler.Text = copiedUnitTestName;
                stringActionHandler.ClickOnOkButton();
                homePage.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(copiedUnitTestName, 10),
                    "Copied Unit Test does not displayed on Unit Test Results Page");
                reportViewerPart.ReportViewer.GridView.AssertUnitTestResult(copiedUnitTestName, waitTimeInSeconds: 60);

                homePage.TopBar.NavigationBar.ClickOnPage("List");
                homePage.WaitUntilSpinnerGone();

                reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e")
                        .SetMode(ReportViewMode.Grid);

                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("Rule"); 

                ctx = new ContextMenu(driver);
                ctx.ClickOnAction("Edit Rule");

                // The rule designer that Edit Rule opened is wrapped by rule ID, name "Rule" and
                // index 0.
                RuleDesignerPage ruleDesignerPage = new RuleDesignerPage(driver, "c2361b86-cc18-11ea-aa48-408d5c973c5c", "Rule", 0);
                ruleDesignerPage.WaitForPortalSpinner();

                ruleDesignerPage.LeftSideBar.Toggle(LeftSideToggler.SamplesAndUnitTests);
                DataSamples dataSamples = ruleDesignerPage.LeftSideBar.DataSamples;
                // The second argument is the expected presence: true here, false after deletion,
                // and the assertion passes when the list matches it.
                FrameworkUnitTestAssertion.Assert(dataSamples.IsUnitTestPresent(copiedUnitTestName, true),
                    "Fail: Unit test does not get added for the rule");

                ruleDesignerPage.OpenUnitTestsPage();

                // OpenUnitTestsPage shows the unit tests inside a debug dialog, so the runner page
                // is reached through a DebugDialog wrapper.
                DebugDialog debugDialog = new DebugDialog(ruleDesignerPage);
                var unitTestsPage = debugDialog.UnitTestsRunnerPage;

                FrameworkUnitTestAssertion.Assert(unitTestsPage.IsUnitTestPresent(copiedUnitTestName, true),
                    "Unit test does not get copied");

                unitTestsPage.RunAll();
                unitTestsPage.WaitUntilSpinnerGone();
                unitTestsPage.AssertUnitTestsResult(copiedUnitTestName);

                // The copy is deleted from the runner page, not from the results report; the
                // checks that follow confirm the deletion reached the rule and the report.
                unitTestsPage.DeleteUnitTest(copiedUnitTestName);
                FrameworkUnitTestAssertion.Assert(unitTestsPage.IsUnitTestPresent(copiedUnitTestName, false),
                    $"Added unit tests is not get deleted after deleting it, Expected unit tests after deleting one is: '5' but getting: {unitTestsPage.UnitTestCount()}");

                debugDialog.Close();

                // test the unit test is deleted for the rule
                ruleDesignerPage = new RuleDesignerPage(driver, "c2361b86-cc18-11ea-aa48-408d5c973c5c", "Rule", 0);
                // After the debug dialog closes, the designer is wrapped again with the same
                // arguments before its side bar is read.
                ruleDesignerPage.WaitForPortalSpinner();

                dataSamples = ruleDesignerPage.LeftSideBar.DataSamples;
                FrameworkUnitTestAssertion.Assert(dataSamples.IsUnitTestPresent(copiedUnitTestName, false),
                    "Fail: Unit test does not get deleted for the rule");

                ruleDesignerPage.Header.ClickOnCloseIcon();
                homePage.TopBar.NavigationBar.ClickOnPage("Unit Test Results");
                homePage.WaitUntilSpinnerGone();

                reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("58a8ca77-61e6-494b-b051-c29258f5676e")
                        .SetMode(ReportViewMode.Grid);
                // The results page must no longer list the copy deleted inside the rule designer.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent(copiedUnitTestName, 2),
                    "Deleted Unit Test is still displayed on Unit Test Results Page");

            });
        }

        /// <summary>
        /// Moves AddInputs out of its original project into a new project "test". It opens the flow
        /// to check that all five of its unit tests are still attached. It then moves the flow
        /// back, which leaves project membership as it was when the steps all pass.
        /// </summary>
        [Test]
        public void UnitTestProjectRelationship()
        {
            WebTestRunner.RunTest(driver =>
            {
                // switch to List page
                HomePage homePage = new HomePage(driver, "aae4451b-8871-11ea-81b3-9cb6d0e0433d", "List");
                homePage.WaitForPortalSpinner();

                var reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e")
                        .SetMode(ReportViewMode.Grid);

                // remove the UnitTests and add it to a different project
                RemoveFromProject(driver, reportViewerPart, homePage, "Decisions.UnitTests");
                // isExisting is false, so "test" is typed as a new project name.
                AddToProject(driver, reportViewerPart, homePage, "test", false);

                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("AddInputs");
                ContextMenu ctx = new ContextMenu(driver);
                ctx.ClickOnAction("Edit Flow");
                FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, "AddInputs", 0);
                flowDesignerPage.WaitForPortalSpinner();
                flowDesignerPage.LeftSideBar.Toggle(LeftSideToggler.SamplesAndUnitTests);
                DataSamples dataSamples = flowDesignerPage.LeftSideBar.DataSamples;
                // The count of 5 is the number of tests AddInputs is expected to keep after the
                // project change.
                dataSamples.AssertUnitTestsCount(5); // check the for default 5 items are present inside this flow.
                flowDesignerPage.Header.ClickOnCloseIcon(); 
                homePage.WaitUntilSpinnerGone();

                //Remove from TestProject and add it to UnitTestsProject
                RemoveFromProject(driver, reportViewerPart, homePage, "test");
                // The original project already exists, so isExisting is true and the name is
                // chosen from the combo.
                AddToProject(driver, reportViewerPart, homePage, "Decisions.UnitTests", true);
            });
        }

        /// <summary>
        /// Turns on the TestOnSave designer setting and changes the inputs of the rule "Rule", then
        /// expects its test AgeShouldBeGreaterThan20 to fail on its own after the rule is saved.
        /// The finally block restores the setting and removes the added input through the storage
        /// service, even when a step throws.
        /// </summary>
        [Test]
        public void RunUnitTestsAfterSave()
        {
            // The setting is changed and stored before the browser starts; the old value is kept
            // so the finally block can put it back.
            DesignerSettings designerSettings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            bool oldSetting = designerSettings.TestOnSave;
            designerSettings.TestOnSave = true;
            designerSettings.Store();

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "b4b4b803-cc18-11ea-aa48-408d5c973c5c", "Unit Test Results");
                homePage.WaitForPortalSpinner();

                // try/finally sits inside the lambda, so cleanup runs within the driver session,
                // before RunTest returns.
                try
                {
                    var reportViewerPart =
                        homePage.GetComponentByID<ReportViewerPart>("58a8ca77-61e6-494b-b051-c29258f5676e")
                            .SetMode(ReportViewMode.Grid);
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("AgeShouldBeGreaterThan20");
                    ContextMenu ctx = new ContextMenu(driver);
                    ctx.ClickOnAction("Edit Unit Test");
                    homePage.WaitUntilSpinnerGone();
                    PropertyGridDialog dialog = new PropertyGridDialog(homePage, "Edit Unit Test");
                    string newName = "TestName";
                    var nameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    // The current value of the "Name" editor is kept in oldName and written back
                    // at the end of the try block; the row is still found by
                    // AgeShouldBeGreaterThan20 after the change.
                    string oldName = nameEditor.Text;

                    nameEditor.Clear();
                    nameEditor.Text = newName;
                    dialog.SubmitValueOnPropertyGrid();
                    homePage.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("AgeShouldBeGreaterThan20");
                    ctx = new ContextMenu(driver);
                    ctx.ClickOnAction("Edit Rule");
                    RuleDesignerPage ruleDesignerPage = new RuleDesignerPage(driver, "c2361b86-cc18-11ea-aa48-408d5c973c5c", "Rule", 0);
                    ruleDesignerPage.WaitForPortalSpinner();
                    var inputDesigner = ruleDesignerPage.OpenInputDataDesigner(false);
                    // Adds a String input "Name12" to the rule; the finally block removes an input
                    // by this exact name, so both places must use the same text.
                    inputDesigner.ListView.AddRow("Name12", "String", false, false, false, false);
                    inputDesigner.SaveAndClose();
                    ruleDesignerPage.WaitUntilSpinnerGone();
                    ruleDesignerPage.Header.ClickOnCloseIcon();
                    new ElementRegistrationDialog(ruleDesignerPage, "Save Rule").Save();
                    ruleDesignerPage.Header.WaitForSaving();
                    homePage.IsNotificationPopupVisible();


                    // With TestOnSave on, saving the rule reruns its tests, and the changed inputs
                    // are expected to turn this test Failed. The wait is up to 180 seconds because
                    // the run follows the save.
                    reportViewerPart.ReportViewer.GridView.AssertUnitTestResult("AgeShouldBeGreaterThan20",
                        TestResult.Failed,
                        waitTimeInSeconds: 180);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("AgeShouldBeGreaterThan20");
                    ctx = new ContextMenu(driver);
                    ctx.ClickOnAction("Edit Unit Test");
                    homePage.WaitUntilSpinnerGone();
                    dialog = new PropertyGridDialog(homePage, "Edit Unit Test");

                    nameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");

                    nameEditor.Clear();
                    // Puts back the editor value that was saved before the change.
                    nameEditor.Text = oldName;
                    dialog.SubmitValueOnPropertyGrid();
                    homePage.WaitUntilSpinnerGone();
                }
                finally
                {
                    // Setting is restored first, then the rule registration is read straight from
                    // configuration storage by the rule's ID with the current user context.
                    designerSettings.TestOnSave = oldSetting;
                    designerSettings.Store();
                    var ruleToRestoreDataDesc =
                        ((IBaseEntityService<ElementRegistration>)ConfigurationStorageService.Instance).GetByID(UserContextHolder.GetCurrent(),
                            "c2361b86-cc18-11ea-aa48-408d5c973c5c");

                    // Looks up the input added through the UI by its name "Name12" and stores the
                    // rule without it.
                    var input12Desc =
                        ruleToRestoreDataDesc.InputData.FirstOrDefault(m => m.Name == "Name12");

                    ruleToRestoreDataDesc.InputData = ruleToRestoreDataDesc.InputData.Remove(input12Desc);

                    ruleToRestoreDataDesc.Store();

                }
            });
        }

        /// <summary>
        /// Creates a new rule "EmptyRule" with a string input Name and the condition Name is
        /// "admin", then opens the debugger and saves a run with Name "admin" as a unit test. It
        /// changes that test's evaluation rule to check that Name exists and adds test Temp3.
        /// Running Temp3 must show a true result for both the rule and its evaluation rule.
        /// </summary>
        [Test]
        public void DebugEvaluationRule()
        {
            WebTestRunner.RunTest(driver =>
            {
                // newToProject: true creates the rule as new in the folder given by the ID rather
                // than opening a stored one.
                RuleDesignerPage ruleDesigner = new RuleDesignerPage(driver, "06552adb-3819-493c-9179-17c4a341dcae",
                    "EmptyRule", null, newToProject:true);
                var inputDesigner = ruleDesigner.OpenInputDataDesigner();
                inputDesigner.ListView.AddRow(new DataDescription(new QuameVex(typeof (string)), "Name"));
                inputDesigner.SaveAndClose();
                // The condition compares input Name with "admin", the same value entered in the
                // debugger below, so step 0 later reads "admin is admin".
                ruleDesigner.BuildCondition("Is", new RuleBuilderInput(typeof(string),"Name","admin"),"Name");

                DebugDialog debugDialog = ruleDesigner.Header.Debug();
                debugDialog.WaitUntilSpinnerGone();
                debugDialog.UnitTestsRunnerPage.InputsPropertyGrid
                    .GetEditorByDataLabel<StringEditor>("Name").Text = "admin";
                debugDialog.UnitTestsRunnerPage.SaveAsUnitTest();

                // The evaluation rule's name is read from the editor's edit button before editing,
                // because the designer page model below is opened by that name.
                var evaluationRuleEditorComboBox = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Test Result Evaluation Rule");
                string testEvaluationRuleName = evaluationRuleEditorComboBox.GetEntityNameFromEditButton;
                evaluationRuleEditorComboBox.CreatePickOrEditEntity(EntityAction.Edit, ElementType.Rule, null, null, true);
                debugDialog.WaitUntilSpinnerGone();

                // The evaluation rule designer is wrapped by name with index 1.
                RuleDesignerPage evaluationRuleDesignerPage = new RuleDesignerPage(driver, testEvaluationRuleName, 1);

                evaluationRuleDesignerPage.BuildCondition("Exists", null, "Name");
                evaluationRuleDesignerPage.Header.ClickOnCloseIcon();
                new SaveDialog(evaluationRuleDesignerPage, "Save Rule").Save();
                // The waits run in this order, debug dialog spinner, then save, then designer
                // closed, so Temp3 is added only after the evaluation rule has been stored.
                debugDialog.WaitUntilSpinnerGone();
                evaluationRuleDesignerPage.Header.WaitForSaving();
                evaluationRuleDesignerPage.WaitUntilDesignerClosed(); 
                debugDialog.UnitTestsRunnerPage.AddUnitTest(newtestName : "Temp3");
                
                FrameworkUnitTestAssertion.Assert(debugDialog.UnitTestsRunnerPage.IsUnitTestPresent("Temp3", true),
                    "Unit test is not adding after clicking on Save As Unit Test button");

                // RunTest opens the rule debugger; its first checks cover the main rule, where
                // step 0 compares "admin" with "admin".
                debugDialog.UnitTestsRunnerPage.RunTest("Temp3");
                RuleDebuggerPage debuggerPage = new RuleDebuggerPage(driver);
                debuggerPage.EnsureLogicalResult(true);
                debuggerPage.EnsureRuleStepEval(0, "admin is admin");

                // Selecting the "Temp3 Unit Test Rule" tree node switches the debugger to the
                // evaluation rule, whose step 0 must read "admin Exists" with a true result.
                debuggerPage.SelectTreeNode("Temp3 Unit Test Rule", 0);
                debuggerPage.WaitUntilSpinnerGone();
                debuggerPage.EnsureRuleStepEval(0, "admin Exists");
                debuggerPage.EnsureLogicalResult(true);
            });
        }

    }
}
