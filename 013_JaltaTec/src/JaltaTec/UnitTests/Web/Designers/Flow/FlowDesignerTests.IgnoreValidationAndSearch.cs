/*
 * Runs three browser tests of the flow designer through WebTestRunner.RunTest, which hands each
 * test a Selenium driver that the page-model objects wrap. HelpCenterTest opens a fixed flow by id
 * and checks the help-center icons. IgnoreValidationTest edits the shared DesignerTestFlow until
 * it has a fatal validation, saves it, ignores the issue and checks after each save that the state
 * survived a reopen; a finally block restores the flow from a checkpoint.
 * SearchEntitiesOnDesignerTest checks the portal search bar and then the designer toolbox search
 * against a fixed folder. Both grid-based tests reuse one report viewer object across designer
 * sessions, so each save and close must bring that grid back before the next row action.
 */
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using Decisions.UnitTests.Web.PageModels.Tests.Portal;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using NUnit.Framework;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using System;

using Keys = OpenQA.Selenium.Keys;

namespace JaltaTec.UnitTests.Web.Designers.Flow
{
    [TestFixture]
    public partial class FlowDesignerTests : BaseUnitTest
    {
        #region Tests

        /// <summary>
        /// Opens the flow directly by flow id and folder id rather than through a grid action,
        /// checks the header name, then probes the documentation, tools and support chat icons in
        /// that order.
        /// </summary>
        [Test]
        public void HelpCenterTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // arrange
                const string flowId = "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4";
                const string flowFolderId = "1d6ee0fc-9c30-11ea-aba3-0c9d9266b5e4";
                FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, flowId, flowFolderId);
                // The header and help center are read only after the spinner is gone, so the name
                // assertion does not run against a half-loaded designer.
                flowDesigner.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(flowDesigner.Header.DesignerEntityName == "LoginUserFlowWithForm",
                                                  "Fail: Correct flow name is not displayed on designer header, expected 'LoginUserFlowWithForm' but getting '" + flowDesigner.Header.DesignerEntityName + "'");
                FrameworkUnitTestAssertion.Assert(flowDesigner.HelpCenter.IsHelpCenterDisplayed(5),
                                                  "Fail: Help center is not displayed on flow designer.");

                FrameworkUnitTestAssertion.Assert(flowDesigner.HelpCenter.HasDocumentIcon,
                                                  "Fail: Documentation icon is not displayed on the flow designer.");
                // The icon checks are shared helpers from PortalHelpCenterTest, so the designer's
                // help center is held to the same behaviour as the portal's; SwitchBack after the
                // first two returns to the designer before the next icon is probed, while the
                // support chat check runs last and needs none.
                PortalHelpCenterTest.CheckDocumentationIconWorking(flowDesigner, flowDesigner.HelpCenter);
                flowDesigner.SwitchBack();

                FrameworkUnitTestAssertion.Assert(flowDesigner.HelpCenter.HasToolsIcon,
                                                  "Fail: Tools icon is not displayed on the flow designer.");
                PortalHelpCenterTest.CheckToolsIconWorking(driver, flowDesigner, flowDesigner.HelpCenter);
                flowDesigner.SwitchBack();

                FrameworkUnitTestAssertion.Assert(flowDesigner.HelpCenter.HasSupportChatIcon,
                                                  "Fail: Support chat icon is not displayed on the flow designer.");
                PortalHelpCenterTest.CheckSupportChatIconWorking(driver, flowDesigner.HelpCenter);
            });
        }

        /// <summary>
        /// Verifies that a flow with a fatal validation can still be saved, that ignoring the issue
        /// from the validation panel clears the fatal count, and that the ignore persists after
        /// saving and reopening.
        /// </summary>
        [Test]
        public void IgnoreValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // arrange
                HomePage homePage = new HomePage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, "list");
                // The portal spinner must be gone before the report viewer part is looked up by
                // its component id.
                homePage.WaitForPortalSpinner();
                var reportViewPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Forcing grid mode makes the later IsRowPresent and ExecuteActionForRow calls
                // work against the grid view whatever view was last used.
                reportViewPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewPage.ReportViewer.GridView.IsViewLoaded(),
                                                  "Fail: Grid view is not loaded as default view on report viewer of '" + TestFolderNameConstants.FlowDesigner + "' " + TestFolderNameConstants.DesignerProject.ToLower() + ".");

                FrameworkUnitTestAssertion.Assert(reportViewPage.ReportViewer.GridView.IsRowPresent(FlowEntityNameConstants.DesignerTestFlow, 10),
                                      "Fail: '" + FlowEntityNameConstants.DesignerTestFlow + "' flow is not present under '" + TestFolderNameConstants.FlowDesigner + "' " + TestFolderNameConstants.DesignerProject.ToLower() + ".");

                // act
                reportViewPage.ReportViewer.GridView.ExecuteActionForRow(FlowEntityNameConstants.DesignerTestFlow, "Edit Flow");
                // This constructor takes the flow name instead of ids and attaches to the designer
                // that the Edit Flow row action just opened.
                var flowDesigner = new FlowDesignerPage(driver, FlowEntityNameConstants.DesignerTestFlow, 0);
                flowDesigner.WaitUntilSpinnerGone();

                // Everything that modifies the shared flow sits inside try so the checkpoint
                // revert in finally runs even when an assertion fails; because flowDesigner is
                // reassigned on each reopen, finally reverts through the most recent designer
                // object.
                try
                {
                    // add input data in test flow and set its mapping to select from flow
                    var inputDataDesigner = flowDesigner.OpenInputDataDesigner(fromLeftPanel: true);
                    inputDataDesigner.ListView.AddRow("inputTest");
                    // Row index 0 is the input row added just above, since the test expects the
                    // list to start empty.
                    PropertyGridDialog inputDataDialog = inputDataDesigner.ListView.EditInputMapping(0);
                    inputDataDialog.IsColumnPropertyEditorDialog = true;
                    inputDataDialog.WaitUntilSpinnerGone();
                    // The editor is found by its display label "input Test", which is spaced
                    // differently from the row name "inputTest" used elsewhere.
                    MappingTypeSelectorEditor mappingEditor = inputDataDialog.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("input Test");
                    mappingEditor.SelectMappingType(MappingType.SelectFromFlow);
                    // Selecting Select From Flow opens the pick-data dialog for the named input;
                    // it is closed straight away because only its close icon is under test here.
                    var pickDataForInputDialog = new PickDataForInputDialog(flowDesigner, "inputTest");
                    pickDataForInputDialog.Close();
                    // assert 'PickDataForInputDialog' get closed when clicking on its close icon
                    FrameworkUnitTestAssertion.Assert(pickDataForInputDialog.IsDialogClosed(), "Fail: 'Pick Data For Input' dialog does not get closed when clicking on its cross icon.");
                    // Submitting the value is what closes the input mapping pop layer, which the
                    // next assertion checks.
                    inputDataDialog.SubmitValueOnPropertyGrid();// 'Close' it after test done.

                    // assert close button on input pop layer works.
                    FrameworkUnitTestAssertion.Assert(inputDataDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: InputPopLayer does not get closed after clicking on its 'Close' button");
                    // Saving the input data designer returns control to the flow designer, whose
                    // spinner must clear before the steps explorer is used.
                    inputDataDesigner.SaveAndClose();
                    flowDesigner.WaitUntilSpinnerGone();

                    // removing input step, designer form step and mapping from dataprovider steps is resulting multiple validations.
                    // test done in such way to make sure it does not fail, in future if we add, remove or edit any steps.
                    // there still one validation added because of stepsDesignForm.
                    flowDesigner.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                    // Selecting the form step loads its properties in the right sidebar; waiting
                    // for that keeps the validation count from being read mid-refresh.
                    flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("Test Designer Form");
                    flowDesigner.RightSideBar.WaitForLoading();
                    // Exactly one fatal validation is expected at this point; any other count
                    // fails the test before the save-with-issues path is reached.
                    flowDesigner.Validation.AssertFatalValidationCount(1);
                    // Closing a modified flow raises the Save Flow dialog, and saving it while a
                    // fatal validation exists is the behaviour being tested; WaitForSaving must
                    // finish before the grid is touched again.
                    flowDesigner.Header.ClickOnCloseIcon();
                    // close flow
                    ElementRegistrationDialog saveFlowDialog = new ElementRegistrationDialog(flowDesigner, "Save Flow");
                    saveFlowDialog.Save();
                    flowDesigner.Header.WaitForSaving();

                    // assert flow can saved with validation issues
                    FrameworkUnitTestAssertion.Assert(reportViewPage.ReportViewer.GridView.IsViewLoaded(),
                                                      "Fail: Grid view is not loaded as default view on report viewer of '" + TestFolderNameConstants.FlowDesigner + "' " + TestFolderNameConstants.DesignerProject.ToLower() + ".");

                    // Reopening through the grid checks the saved flow rather than the designer's
                    // in-memory state.
                    reportViewPage.ReportViewer.GridView.ExecuteActionForRow(FlowEntityNameConstants.DesignerTestFlow, "Edit Flow");
                    flowDesigner = new FlowDesignerPage(driver, FlowEntityNameConstants.DesignerTestFlow, 0);
                    flowDesigner.WaitUntilSpinnerGone();

                    // open validation panel
                    flowDesigner.HelpCenter.Validation.ClickOnFatalValidationIcon();
                    // assert validation issues are present
                    FrameworkUnitTestAssertion.Assert(flowDesigner.HelpCenter.Validation.IsFatalValidationLayerDisplayed(5),
                        "Fail: Fatal validation layer is not displayed after clicking on fatal validation icon.");

                    // SequenceEqual needs the same items in the same order, so the start step must
                    // report exactly one issue, "Data not found"; any extra message fails the
                    // test.
                    var validations = flowDesigner.HelpCenter.Validation.GetValidationsOnControl("[StartStep]");
                    var expectedValidations = new[] { "Data not found" };
                    FrameworkUnitTestAssertion.Assert(validations.SequenceEqual(expectedValidations),
                                                      "Fail: StartStep validations does not matched. Expected '" + string.Join(",", expectedValidations) + "' and actual is '" + string.Join(",", validations) + "' ");

                    // choose to ignore validation issue reported by validation panel
                    flowDesigner.HelpCenter.Validation.ClickOnValidationIssueAction("Data not found",
                                                                                    "IGNORE");
                    // assert validation panel does not get closed when clicking on ignore action.
                    FrameworkUnitTestAssertion.Assert(flowDesigner.HelpCenter.Validation.IsFatalValidationLayerDisplayed(5),
                                          "Fail: Fatal validation layer is not displayed after clicking on ignore action of validation issue.");

                    // close validation panel
                    flowDesigner.HelpCenter.Validation.ClickOnFatalValidationIcon();
                    // assert validation panel get closed
                    FrameworkUnitTestAssertion.Assert(!flowDesigner.HelpCenter.Validation.IsFatalValidationLayerDisplayed(5),
                                          "Fail: Fatal validation layer is still displayed after clicking on fatal validation icon to close it.");
                    // With the only fatal issue ignored, the designer's fatal count must drop from
                    // one to zero.
                    flowDesigner.Validation.AssertFatalValidationCount(0);

                    // close flow should pop up save dialog
                    flowDesigner.Header.ClickOnCloseIcon();
                    // A new dialog object is built because the earlier one belonged to the
                    // designer session that has since closed.
                    saveFlowDialog = new ElementRegistrationDialog(flowDesigner, "Save Flow");
                    // ensure save flow pop-up appears
                    FrameworkUnitTestAssertion.Assert(saveFlowDialog.IsDialogDisplayed(), "Fail: Save dialog is not displayed after clicking on close icon when ignoring the issues.");
                    saveFlowDialog.Save();
                    flowDesigner.Header.WaitForSaving();

                    // assert flow can be saved once its issues are ignored
                    FrameworkUnitTestAssertion.Assert(reportViewPage.ReportViewer.GridView.IsViewLoaded(),
                                          "Fail: Grid view is not loaded as default view on report viewer of '" + TestFolderNameConstants.FlowDesigner + "' " + TestFolderNameConstants.DesignerProject.ToLower() + ".");
                    // A third reopen confirms that the ignored issue stays out of the fatal count
                    // once it has been saved.
                    reportViewPage.ReportViewer.GridView.ExecuteActionForRow(FlowEntityNameConstants.DesignerTestFlow, "Edit Flow");
                    flowDesigner = new FlowDesignerPage(driver, FlowEntityNameConstants.DesignerTestFlow, 0);
                    flowDesigner.WaitUntilSpinnerGone();

                    // assert ignored validation issues stay ignored after reopening
                    flowDesigner.Validation.AssertFatalValidationCount(0);
                }
                finally
                {
                    // revert changes done by test
                    flowDesigner.RevertToCheckPoint("DesignerTestFlowCheckpoint");
                }
            });
        }

        /// <summary>
        /// Runs against a fixed folder expected to hold AdvancedMaskedFlow, SimpleTextboxRule and
        /// ImageFlow; it only searches and opens a designer, changes nothing, so it has no revert
        /// step.
        /// </summary>
        [Test]
        public void SearchEntitiesOnDesignerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // arrange
                HomePage homePage = new HomePage(driver, "a992c9f0-450e-11e6-b239-902b34b80ee3", "List");
                homePage.WaitForPortalSpinner();
                var reportViewPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The grid and both entity rows are checked first so that a missing entity fails
                // here, not as a confusing search result later.
                FrameworkUnitTestAssertion.Assert(reportViewPage.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with Grid view is not loaded on 'Designer Page Filter Test' designer folder.");
                FrameworkUnitTestAssertion.Assert(reportViewPage.ReportViewer.GridView.IsRowPresent(FlowEntityNameConstants.AdvancedMaskedFlow, 10), "Fail: '" + FlowEntityNameConstants.AdvancedMaskedFlow + "' entity is not present on 'Designer Page Filter Test' designer folder.");
                FrameworkUnitTestAssertion.Assert(reportViewPage.ReportViewer.GridView.IsRowPresent(RuleEntityNameConstants.SimpleTextboxRule, 10), "Fail: '" + RuleEntityNameConstants.SimpleTextboxRule + "' entity is not present on 'Designer Page Filter Test' designer folder.");

                //Search Flow from studio portal
                var flowSearchBox = homePage.TopBar.Header.SearchBar;
                // Setting Text and then pressing Enter starts the portal search; the list must be
                // open before WaitForSearchLoading, and the count assertion expects exactly one
                // match.
                flowSearchBox.Text = FlowEntityNameConstants.AdvancedMaskedFlow;
                flowSearchBox.Enter();
                FrameworkUnitTestAssertion.Assert(flowSearchBox.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion list does not displayed after search on the Studio portal.");
                flowSearchBox.SuggestionList.WaitForSearchLoading();
                flowSearchBox.SuggestionList.AssertListItemsCount(1, "Fail: Not getting expected item count after searching for '" + FlowEntityNameConstants.AdvancedMaskedFlow + "'.");
                // Each suggestion shows the entity name followed by its folder path in brackets,
                // and HasItemInList compares that whole text, so moving the test folder breaks
                // this assertion.
                FrameworkUnitTestAssertion.Assert(flowSearchBox.SuggestionList.HasItemInList("AdvancedMaskedFlow [ Unit Tests/UI Testing/Page Controls/Designer Page Filter Test ]"), "Fail: Suggestion list does not has '" + FlowEntityNameConstants.AdvancedMaskedFlow + "' item, when searching for " + FlowEntityNameConstants.AdvancedMaskedFlow + " text.");

                //search rule from studio portal
                flowSearchBox.Text = RuleEntityNameConstants.SimpleTextboxRule;
                // Repeats the same open, wait, count and match sequence for the rule, reusing the
                // same search box.
                flowSearchBox.Enter();
                FrameworkUnitTestAssertion.Assert(flowSearchBox.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion list does not displayed after search on the Studio portal.");
                flowSearchBox.SuggestionList.WaitForSearchLoading();
                flowSearchBox.SuggestionList.AssertListItemsCount(1, "Fail: Not getting expected item count after searching for '" + RuleEntityNameConstants.SimpleTextboxRule + "'.");
                FrameworkUnitTestAssertion.Assert(flowSearchBox.SuggestionList.HasItemInList("SimpleTextboxRule [ Unit Tests/UI Testing/Page Controls/Designer Page Filter Test ]"), "Fail: Suggestion list does not has '" + RuleEntityNameConstants.SimpleTextboxRule + "' item, when searching for " + RuleEntityNameConstants.SimpleTextboxRule + " text.");

                //flow designer search
                reportViewPage.ReportViewer.GridView.ExecuteActionForRow(FlowEntityNameConstants.ImageFlow, "Edit Flow");
                // ImageFlow is opened from the same folder so the toolbox's Current Folder node
                // lists its sibling entities.
                var flowDesigner = new FlowDesignerPage(driver, FlowEntityNameConstants.ImageFlow, 0);
                // The toolbox tree loads on its own, so each lookup waits for tree loading first,
                // and again after expanding a node.
                flowDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(flowDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Current Folder", true, 5, false), "Fail: 'Current Folder' node is not visible under tool box.");
                flowDesigner.LeftSideBar.ToolBox.NodeTree.Click("Current Folder");
                flowDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(flowDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible(FlowEntityNameConstants.AdvancedMaskedFlow, true, 20, false), "Fail: '" + FlowEntityNameConstants.AdvancedMaskedFlow + "' node is not visible after expanding 'Current Folder' node under tool box.");
                FrameworkUnitTestAssertion.Assert(flowDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible(RuleEntityNameConstants.SimpleTextboxRule, true, 20, false), "Fail: '" + RuleEntityNameConstants.SimpleTextboxRule + "' node is not visible after expanding 'Current Folder' node under tool box.");
                // Current Folder must hold exactly 8 children; adding or removing any entity in
                // the test folder changes that count and fails the test.
                flowDesigner.LeftSideBar.ToolBox.NodeTree.AssertChildNodeCount("Current Folder", 8, "Fail: Not getting correct count of entities under Current Folder under tool box.");

                // search for fetch
                flowDesigner.LeftSideBar.ToolBox.SearchBox.Text = "Fetch";
                // Submit and, further down, SendKey(Enter) are the two ways of starting a toolbox
                // search; each is followed by a check that no error dialog appears within five
                // seconds.
                flowDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                var errorDialog = homePage.GetErrorDialog(TimeSpan.FromSeconds(5));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialog, "Error dialog displayed when searching 'Fetch' on the left panel");
                flowDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                // Searching "Fetch" must surface the built-in Fetch Entities step, so the toolbox
                // search covers steps as well as entities in the folder.
                FrameworkUnitTestAssertion.Assert(flowDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Fetch Entities", true, 30, false), "Fail: 'Fetch Entities' step is not displayed search is made using Fetch text.");

                // Clearing the search returns the tree to its unfiltered state before the next
                // query, and the reload is awaited.
                flowDesigner.LeftSideBar.ToolBox.SearchBox.Remove();
                flowDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();

                // search for flow
                flowDesigner.LeftSideBar.ToolBox.SearchBox.Text = FlowEntityNameConstants.AdvancedMaskedFlow;
                flowDesigner.LeftSideBar.ToolBox.SearchBox.SendKey(Keys.Enter);
                errorDialog = homePage.GetErrorDialog(TimeSpan.FromSeconds(5));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialog, "Error dialog displayed when searching on the left panel and pressing enter");
                flowDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(flowDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible(FlowEntityNameConstants.AdvancedMaskedFlow, true, 30, false), "Fail: " + FlowEntityNameConstants.AdvancedMaskedFlow + " is not displayed under tool box after search.");
                // A search by the full flow name must leave exactly one root node in the toolbox.
                flowDesigner.LeftSideBar.ToolBox.NodeTree.AssertRootNodesCount(1, "Fail: Not getting expected count of entities under tool box after searching for '" + FlowEntityNameConstants.AdvancedMaskedFlow + "'.");

                // search for rule
                flowDesigner.LeftSideBar.ToolBox.SearchBox.Text = "SimpleTextboxRule";
                // No Remove comes before this query, so the rule search is run while the flow
                // search is still applied; it must again leave exactly one root node.
                flowDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                flowDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(flowDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible(RuleEntityNameConstants.SimpleTextboxRule, true, 5, false), "Fail: " + RuleEntityNameConstants.SimpleTextboxRule + " is displayed under tool box after search.");
                flowDesigner.LeftSideBar.ToolBox.NodeTree.AssertRootNodesCount(1, "Fail: Not getting expected count of entities under tool box after searching for '" + RuleEntityNameConstants.SimpleTextboxRule + "'.");
            });
        }

        #endregion
    }
}
