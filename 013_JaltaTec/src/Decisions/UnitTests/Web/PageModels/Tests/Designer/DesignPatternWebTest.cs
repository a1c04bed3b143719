/*
 * Browser-driven NUnit tests cover design patterns in the portal. They create patterns in folders,
 * turn a pattern's folder-default flag on and off, and apply patterns to new elements. They also
 * pick and replace a pattern from a flow's input prompt, generate a pattern from an existing flow,
 * and toggle the Create Other actions. Each test runs its steps through WebTestRunner.RunTest,
 * which hands it a Selenium driver, and builds page models (HomePage, PortalActionsBar, dialogs,
 * designer pages) over that driver, building new ones after steps that reload or replace the page.
 * Server-side services are called directly to prepare or look up data, and each test has a finally
 * block that deletes or resets what it set up, so the shared folder is left as it was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using TorveNor.ServiceLayer.Actions.Common;
using NUnit.Framework;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Portal.LeftPanel;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests;
using Torsanix.UnitTests.Web.PageModels.Dialogs;

namespace Decisions.UnitTests.Web.PageModels.Tests.Designer
{
    /// <summary>
    /// Fixture grouping the design pattern web tests; every test except
    /// DesignPatternDefaultForFolder works inside the folder named by FOLDER_ID.
    /// </summary>
    [FrameworkUnitTestCategory("Design Pattern")]
    [TestFixture]
    public class DesignPatternWebTest : BaseUnitTest
    {
        /// <summary>
        /// Id of the folder most tests open in list view and store their flows and patterns in;
        /// several tests expect patterns such as TestDesignPattern and DesignPatternTest to already
        /// exist there.
        /// </summary>
        private const string FOLDER_ID = "ecfc6567-5400-11eb-aa87-408d5c973c5c";

        #region Tests
        /// <summary>
        /// Checks that a folder's default design pattern is offered in the Create Flow dialog only
        /// in that folder, and stops being offered once its Default for Folder flag is cleared.
        /// </summary>
        [Test]
        public void DesignPatternDefaultForFolder()
        {
            // RunTest supplies the driver; everything the test creates is removed in the finally
            // block at the end of the lambda, even when an assertion throws.
            WebTestRunner.RunTest(driver =>
            {
                // Folder1 receives the design pattern and Folder2 is the control folder without
                // one.
                String folderNameCreateDesignPattern = "Folder1";
                String folderNameNotCreateDesignPattern = "Folder2";

                HomePage homePage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
                homePage.WaitForPortalSpinner();
                try
                {
                    // The assertions below rely on each CreateFolder leaving the new folder
                    // selected: the pattern lands in Folder1, and the first Create Flow runs while
                    // Folder2 is selected.
                    homePage.LeftPanel.FolderTree.CreateFolder(folderNameCreateDesignPattern, true, true);
                    // Null inputs and outputs create a pattern with no data; its name "Design
                    // Pattern" is what the dialog choice text checked below contains, which is why
                    // the words repeat there.
                    homePage.LeftPanel.FolderTree.CreateDesignPattern("Design Pattern", null, null);
                    homePage.LeftPanel.FolderTree.CreateFolder(folderNameNotCreateDesignPattern, true, true);

                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    // In Folder2 Create Flow is reached as its own primary action, while in
                    // Folder1 the test reaches it through the "Create Other" menu.
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Create Flow");

                    EitherOrDialog createFlowDialog = new EitherOrDialog(homePage, "Create Flow");
                    bool IsDesignPatternPresent = createFlowDialog.IsChoicePresent("Use Default Design Pattern Design Pattern");
                    // Folder2 has no default pattern, so the pattern choice must be absent.
                    FrameworkUnitTestAssertion.Assert(!IsDesignPatternPresent, $"Incorrect Design Pattern shown in Folder");
                    // The dialog is closed before navigating, so it does not cover the folder
                    // tree.
                    createFlowDialog.Close();

                    homePage.LeftPanel.FolderTree.Click(folderNameCreateDesignPattern);
                    homePage.WaitUntilSpinnerGone();

                    portalActionsBar = new PortalActionsBar(homePage);
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Primary, "Create Other", "Flow");

                    createFlowDialog = new EitherOrDialog(homePage, "Create Flow");
                    IsDesignPatternPresent = createFlowDialog.IsChoicePresent("Use Default Design Pattern Design Pattern");
                    // Folder1 holds the new pattern, which evidently starts as the folder's
                    // default, so the choice must be present here.
                    FrameworkUnitTestAssertion.Assert(IsDesignPatternPresent, $"Incorrect Design Pattern shown in Folder");
                    createFlowDialog.Close();
                    // The folder list is switched to grid mode so the pattern row can be found by
                    // name and its default action opens it in the data designer.
                    ReportViewerPart reportViewPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                    reportViewPart.ReportViewer.GridView.RunDefaultActionByName("Design Pattern");
                    DataDesignerPage designer = new DataDesignerPage(driver);
                    designer.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    var boolEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Default for Folder");
                    // Clearing Default for Folder and saving should remove the pattern from the
                    // Create Flow dialog, which the last check verifies.
                    boolEditor.Value = false;
                    designer.SaveAndClose();

                    // A fresh actions bar is built after the designer closes instead of reusing
                    // the earlier instance.
                    portalActionsBar = new PortalActionsBar(homePage);
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Primary, "Create Other", "Flow");

                    createFlowDialog = new EitherOrDialog(homePage, "Create Flow");
                    IsDesignPatternPresent = createFlowDialog.IsChoicePresent("Use Default Design Pattern Design Pattern");
                    // Same folder as before, but with the flag cleared the choice must now be
                    // gone.
                    FrameworkUnitTestAssertion.Assert(!IsDesignPatternPresent, $"Incorrect Design Pattern shown in Folder");
                }
                finally
                {
                    // Both folders are deleted by name whatever the outcome, so a rerun can create
                    // them again.
                    WebTestsHelper.DeleteFolder(folderNameCreateDesignPattern);
                    WebTestsHelper.DeleteFolder(folderNameNotCreateDesignPattern);
                }
            });
        }

        /// <summary>
        /// Creates a pattern with two inputs and two outputs, then creates one element of each kind
        /// in DesignPatternUtils.ApplyBehaviors from it and asserts the result through
        /// CreateAndAssertFromDesignPattern.
        /// </summary>
        [Test]
        public void EditDataDesignerFromOtherDesigner()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                // A unique name keeps reruns from colliding with leftovers of earlier runs.
                string designPatternName = WebTestsHelper.GetUniqueText("test");
                DataDescription[] inputs = new DataDescription[]
                {
                    new DataDescription(typeof(String), "Name"),
                    new DataDescription(typeof(Int32), "Age")
                };
                DataDescription[] outputs = new DataDescription[]
                {
                    new DataDescription(typeof(String), "Address"),
                    new DataDescription(typeof(Boolean), "Is Married")
                };
                // This object is built only in memory to describe the expected pattern to the
                // assertion helper; the stored pattern is the one created through the folder tree
                // below.
                DeclaredInterface designPattern = new DeclaredInterface(inputs, outputs);
                designPattern.EntityName = designPatternName;
                try
                {
                    homePage.LeftPanel.FolderTree.CreateDesignPattern(designPatternName, inputs, outputs);

                    // Only the ElementType key of each entry is used here; one element is created
                    // per key, each with its own unique name.
                    foreach (KeyValuePair<ElementType, Type> behavior in DesignPatternUtils.ApplyBehaviors)
                    {
                        string element = WebTestsHelper.GetUniqueText("test");
                        // The final argument is true here and false in
                        // UsingEmptyDesignPatternTest, which uses a pattern with no inputs or
                        // outputs.
                        homePage.CreateAndAssertFromDesignPattern(designPattern, behavior.Key, element, true, true);
                    }
                }
                finally
                {
                    // Cleanup deletes the first pattern the service returns for the folder; the
                    // null-conditional calls make an empty or null result a no-op.
                    DeclaredInterface[] designPatterns = DesignPatternService.Instance.GetByFolderID(UserContextHolder.GetCurrent(), FOLDER_ID);
                    designPatterns?.FirstOrDefault()?.Delete();
                }
            });
        }


        /// <summary>
        /// Same flow as EditDataDesignerFromOtherDesigner but with a pattern that has no inputs or
        /// outputs, created in the UI with nulls and described by a parameterless
        /// DeclaredInterface.
        /// </summary>
        [Test]
        public void UsingEmptyDesignPatternTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                string designPatternName = WebTestsHelper.GetUniqueText("test");

                DeclaredInterface designPattern = new DeclaredInterface();
                designPattern.EntityName = designPatternName;
                try
                {
                    homePage.LeftPanel.FolderTree.CreateDesignPattern(designPatternName, null, null);

                    foreach (KeyValuePair<ElementType, Type> behavior in DesignPatternUtils.ApplyBehaviors)
                    {
                        string element = WebTestsHelper.GetUniqueText("test");
                        homePage.CreateAndAssertFromDesignPattern(designPattern, behavior.Key, element, true, false);
                    }
                }
                finally
                {
                    DeclaredInterface[] designPatterns = DesignPatternService.Instance.GetByFolderID(UserContextHolder.GetCurrent(), FOLDER_ID);
                    designPatterns?.FirstOrDefault()?.Delete();
                }
            });
        }

        /// <summary>
        /// Walks the flow input prompt between defining data directly and using a design pattern:
        /// apply a pattern, refuse and accept the removal warning, reapply, then swap to a second
        /// pattern.
        /// </summary>
        [Test]
        public void PickAndReplaceDesignPatternTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // A flow is created through the storage service, and its returned id is used both
                // to open the designer and to delete the flow at the end.
                string elementId = ConfigurationStorageService.Instance.CreateFlow(UserContextHolder.GetCurrent(), FOLDER_ID, "test-flow");
                string designPatternName = "TestDesignPattern";
                string[] designPatternInputNames = new string[] { "BoolData", "DateTimeData", "Bike Data" };
                string diffDesignPattern = "DesignPatternTest";
                string[] diffDesignPatternInputNames = new string[] { "text", "num", "date", "list" };
                // Title shared by the input prompt dialogs; the page models use it to locate the
                // right dialog.
                string inputPromptIcon = "Flow Input Data";
                string pickOption = "Use Design Pattern";
                try
                {
                    FlowDesignerPage flowForm = new FlowDesignerPage(driver, FOLDER_ID, elementId);
                    flowForm.WaitForPortalSpinner();
                    flowForm.ClickOnInputDataPromptButton();

                    EitherOrDialog dialog = new EitherOrDialog(flowForm, inputPromptIcon);
                    // Defining data opens the data designer, where rows A and B are added so the
                    // test can later confirm they survive applying and removing a pattern.
                    dialog.Create("Define Input Data");

                    DataDesignerPage dataDesigner = new DataDesignerPage(driver);
                    dataDesigner.ListView.AddRow("A").AddRow("B");

                    // Picking "Use Design Pattern" on the same prompt dialog opens the template
                    // picker.
                    CreateEntityDialog createEntityDialog = dialog.Pick<CreateEntityDialog>(pickOption);
                    createEntityDialog.SelectTemplate(designPatternName);

                    // The details dialog is located by the CSS class dpc-pattern-details; after
                    // Ok, the prompt must list the pattern's inputs instead of A and B.
                    DesignPatternDetailsDialog designPatternDetailsDialog = new DesignPatternDetailsDialog(flowForm, inputPromptIcon, ".dpc-pattern-details", false, false);
                    designPatternDetailsDialog.AssertInputs(designPatternInputNames);
                    designPatternDetailsDialog.Ok();
                    flowForm.CheckPromptShowsInputsFromDesignPattern(designPatternName, designPatternInputNames);

                    flowForm.ClickOnInputDataPromptButton();
                    dialog = new EitherOrDialog(flowForm, inputPromptIcon);
                    // The picker model is built before clicking Create so it can confirm below
                    // that the picker is still shown after the warning is refused.
                    createEntityDialog = new CreateEntityDialog(flowForm, inputPromptIcon);
                    dialog.Create("Define Input Data");

                    // With a pattern applied, choosing Define Input Data raises a warning about
                    // removing the pattern.
                    RemoveDesignPatternWarningDialog removeDesignPatternWarningDialog = new RemoveDesignPatternWarningDialog(flowForm);
                    removeDesignPatternWarningDialog.ClickNo();
                    // Answering No must keep the pattern, so the picker is still displayed.
                    FrameworkUnitTestAssertion.Assert(createEntityDialog.IsDialogDisplayed(), $"Design pattern gets removed even after click on cancel button");

                    dialog.Create("Define Input Data");
                    removeDesignPatternWarningDialog = new RemoveDesignPatternWarningDialog(flowForm);
                    // Answering Yes removes the pattern, and the data designer must show rows A
                    // and B that were defined before the pattern was applied.
                    removeDesignPatternWarningDialog.ClickYes();
                    dataDesigner = new DataDesignerPage(driver);
                    dataDesigner.ListView.AssertHasRows("A", "B");

                    createEntityDialog = dialog.Pick<CreateEntityDialog>(pickOption);
                    FrameworkUnitTestAssertion.Assert(createEntityDialog.IsDialogDisplayed(), $"Use Design pattern dialog is not displayed");

                    // No pattern is selected at this point, so switching back to Define Input Data
                    // raises no warning, and the rows must still be present.
                    dialog.Create("Define Input Data");
                    dataDesigner = new DataDesignerPage(driver);
                    dataDesigner.ListView.AssertHasRows("A", "B");

                    createEntityDialog = dialog.Pick<CreateEntityDialog>(pickOption);
                    createEntityDialog.SelectTemplate(designPatternName);
                    designPatternDetailsDialog = new DesignPatternDetailsDialog(flowForm, inputPromptIcon, ".dpc-pattern-details", false, false);
                    designPatternDetailsDialog.EnsureDesignPatternName(designPatternName);
                    designPatternDetailsDialog.AssertInputs(designPatternInputNames);
                    // ChooseDifferentPattern returns to the template list, so a new picker model
                    // is built for the second selection.
                    designPatternDetailsDialog.ChooseDifferentPattern();

                    createEntityDialog = new CreateEntityDialog(flowForm, inputPromptIcon);
                    createEntityDialog.SelectTemplate(diffDesignPattern);
                    designPatternDetailsDialog = new DesignPatternDetailsDialog(flowForm, inputPromptIcon, ".dpc-pattern-details", false, false);
                    designPatternDetailsDialog.Ok();

                    // After Ok, the prompt must list the four inputs of DesignPatternTest,
                    // confirming the first pattern was replaced.
                    flowForm.CheckPromptShowsInputsFromDesignPattern(diffDesignPattern, diffDesignPatternInputNames);
                }
                finally
                {
                    // The flow is deleted only if its creation returned an id.
                    if (elementId != null)
                        ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), elementId);
                }
            });
        }

        /// <summary>
        /// Uses ManageDefaultDesignPatterns to set the folder's default patterns to one, both, one,
        /// then none, checking after each step that a primary "Create &lt;pattern name&gt;" action
        /// exists exactly for the defaults.
        /// </summary>
        [Test]
        public void SetDefaultDesignPatternActionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Both patterns are loaded by id; the as cast yields null if the entity is not a
                // DeclaredInterface, which is why cleanup checks for null.
                DeclaredInterface pattern = AbstractEntity.GetEntityById("88a02367-1d0b-462f-9388-0876bff07af0") as DeclaredInterface;

                DeclaredInterface anotherPattern = AbstractEntity.GetEntityById("25b6ddf8-77b7-4bc8-98c1-6d6d7148f26d") as DeclaredInterface;
                try
                {
                    HomePage homePage = new HomePage(driver, FOLDER_ID, "List");
                    homePage.WaitForPortalSpinner();
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    // A default pattern shows up as a primary "Create <pattern name>" action, so
                    // neither action may exist before any default is set.
                    FrameworkUnitTestAssertion.Assert(!portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, $"Create {pattern.EntityName}"), $"Fail: Folder is not expected to have '{pattern.EntityName}' design pattern as a default design pattern");
                    FrameworkUnitTestAssertion.Assert(!portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, $"Create {anotherPattern.EntityName}"), $"Fail: Folder is not expected to have '{anotherPattern.EntityName}' design pattern as a default design pattern");

                    FolderTree folderTree = homePage.LeftPanel.FolderTree;
                    folderTree.ManageDefaultDesignPatterns(folderTree.SelectedNode, new string[] { pattern.EntityName });
                    portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, $"Create {pattern.EntityName}"), $"Fail: Folder is expected to have '{pattern.EntityName}' design pattern as a default design pattern");
                    FrameworkUnitTestAssertion.Assert(!portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, $"Create {anotherPattern.EntityName}"), $"Fail: Folder is not expected to have '{anotherPattern.EntityName}' design pattern as a default design pattern");

                    folderTree.ManageDefaultDesignPatterns(folderTree.SelectedNode, new string[] { pattern.EntityName, anotherPattern.EntityName });
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, $"Create {pattern.EntityName}"), $"Fail: Folder is expected to have '{pattern.EntityName}' design pattern as a default design pattern");
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, $"Create {anotherPattern.EntityName}"), $"Fail: Folder is expected to have '{anotherPattern.EntityName}' design pattern as a default design pattern");

                    folderTree.ManageDefaultDesignPatterns(folderTree.SelectedNode, new string[] { pattern.EntityName });
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, $"Create {pattern.EntityName}"), $"Fail: Folder is expected to have '{pattern.EntityName}' design pattern as a default design pattern");
                    FrameworkUnitTestAssertion.Assert(!portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, $"Create {anotherPattern.EntityName}"), $"Fail: Folder is expected to have '{anotherPattern.EntityName}' design pattern as a default design pattern");

                    folderTree.ManageDefaultDesignPatterns(folderTree.SelectedNode, null);
                    FrameworkUnitTestAssertion.Assert(!portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, $"Create {pattern.EntityName}"), $"Fail: Folder is not expected to have '{pattern.EntityName}' design pattern as a default design pattern");
                    FrameworkUnitTestAssertion.Assert(!portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, $"Create {anotherPattern.EntityName}"), $"Fail: Folder is not expected to have '{anotherPattern.EntityName}' design pattern as a default design pattern");
                }
                finally
                {
                    // Defaults are cleared through DesignPatternUtils rather than the UI, so
                    // cleanup works even if the UI steps failed partway.
                    if (pattern != null)
                        DesignPatternUtils.UnSetPatternDefaultForFolder(pattern, FOLDER_ID);
                    if (anotherPattern != null)
                        DesignPatternUtils.UnSetPatternDefaultForFolder(anotherPattern, FOLDER_ID);
                }
            });
        }

        /// <summary>
        /// Runs "Make Design Pattern" on a copied flow and checks the new pattern carries the
        /// flow's inputs, becomes the folder default, blocks its own deletion while used, and is
        /// applied to the flow.
        /// </summary>
        [Test]
        public void MakeDesignPatternActionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                string newFlowName = "CopyOfTestMakeDesignPatternFlow";
                // An existing flow is copied into the folder under newFlowName; the copy's id is
                // used to open its designer and delete it afterwards.
                string copyElementId = ConfigurationStorageService.Instance.CreateFlowCopy(UserContextHolder.GetCurrent(), "2a9c42d6-623f-11eb-96e7-1c1b0d5450bd", newFlowName, FOLDER_ID);

                string makeDesignPatternAction = "Make Design Pattern";
                string newDesignPatternName = "TestPattern123";
                try
                {
                    FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, FOLDER_ID, copyElementId);
                    // Before the action, the copy has no pattern and its prompt shows the three
                    // inputs Emp Name, Emp Age and Emp Groups.
                    FrameworkUnitTestAssertion.Assert(!flowDesigner.HasDesignPatternApplied, $"Fail: Flow not expected to have Design Pattern applied");
                    flowDesigner.CheckPromptShowsInputs(new string[] { "Emp Name", "Emp Age", "Emp Groups" });

                    HomePage homePage = new HomePage(driver, FOLDER_ID, "List");
                    homePage.WaitForPortalSpinner();
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    // The action is expected to make the new pattern a folder default, so its
                    // Create action must not exist yet.
                    FrameworkUnitTestAssertion.Assert(!portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, $"Create {newDesignPatternName}"), $"Fail: Folder is NOT expected to have '{newDesignPatternName}' design pattern as a default design pattern");

                    GridView gridView = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid).ReportViewer.GridView;
                    gridView.WaitUntilSpinnerGone();
                    // The action sits under Edit > Advanced in the flow row's context menu.
                    gridView.ContextClickOnEntity(newFlowName);
                    ContextMenu contextMenu = new ContextMenu(driver);
                    contextMenu.HoverOnAction("Edit").HoverOnSubAction("Advanced");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryActionPresent(makeDesignPatternAction), $"Fail: Flow does not have action '{makeDesignPatternAction}'");
                    contextMenu.ClickOnSubCategoryAction(makeDesignPatternAction);

                    // The action prompts for the pattern name as short text.
                    StringActionHandler handler = new StringActionHandler(homePage, GetTextType.ShortText, makeDesignPatternAction);
                    handler.Text = newDesignPatternName;
                    handler.ClickOnOkButton();
                    homePage.WaitUntilSpinnerGone();

                    DataDesignerPage dataDesignerForm = new DataDesignerPage(driver);
                    // The data designer opens on the new pattern, which must hold the same three
                    // inputs as the flow; it is closed without saving.
                    dataDesignerForm.DiagramView.AssertHasInputDatas(new string[] { "Emp Name", "Emp Age", "Emp Groups" });
                    dataDesignerForm.CloseDesigner(false);

                    portalActionsBar = new PortalActionsBar(homePage);
                    // The pattern is now the folder default, so its Create action appears.
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, $"Create {newDesignPatternName}"), $"Fail: Folder is expected to have '{newDesignPatternName}' design pattern as a default design pattern");

                    gridView.ContextClickOnEntity(newFlowName);
                    contextMenu = new ContextMenu(driver);
                    contextMenu.HoverOnAction("Edit").HoverOnSubAction("Advanced");
                    // Once the flow uses a pattern, the action is no longer offered for it.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasSubCategoryActionPresent(makeDesignPatternAction), $"Fail: Flow should not have action '{makeDesignPatternAction}' after it is already executed");

                    // Any exception from the delete attempt is captured so its type and message
                    // can be asserted.
                    Exception exception = null;
                    try
                    {
                        DesignPatternService.Instance.GetByFolderID(UserContextHolder.GetCurrent(), FOLDER_ID).Where(x => x.EntityName == newDesignPatternName).FirstOrDefault().Delete();
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    FrameworkUnitTestAssertion.Assert(exception is BusinessRuleException, $"Fail: Expected to have BusinessRuleException on trying to delete design pattern which is used");
                    // For these names the message must contain "'TestPattern123' is used by
                    // [CopyOfTestMakeDesignPatternFlow]".
                    FrameworkUnitTestAssertion.Assert(exception.Message.Contains($"'{newDesignPatternName}' is used by [{newFlowName}]"), $"Fail: Warning message do not match");

                    flowDesigner = new FlowDesignerPage(driver, FOLDER_ID, copyElementId);
                    // Reopening the designer shows the flow now has the pattern applied, with the
                    // same three inputs sourced from it.
                    FrameworkUnitTestAssertion.Assert(flowDesigner.HasDesignPatternApplied, $"Fail: Flow expected to have Design Pattern applied");
                    flowDesigner.CheckPromptShowsInputsFromDesignPattern(newDesignPatternName, new string[] { "Emp Name", "Emp Age", "Emp Groups" });
                }
                finally
                {
                    // The flow copy is deleted before the pattern, because deleting a pattern
                    // still in use raises a BusinessRuleException.
                    if (copyElementId != null)
                        ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), copyElementId);

                    // The null-conditional Delete skips the step if the action never created the
                    // pattern.
                    DesignPatternService.Instance.GetByFolderID(UserContextHolder.GetCurrent(), FOLDER_ID).Where(x => x.EntityName == newDesignPatternName).FirstOrDefault()?.Delete();
                }
            });
        }
        #endregion

        /// <summary>
        /// Checks that hiding the Create Other actions removes "Create Other" and shows "Create
        /// DataTypes/Integration", and that turning the option off reverses both.
        /// </summary>
        [Test]
        public void HideCreateOtherActionsTest()
        {
            // The pattern is stored and made the folder default outside the browser run, with one
            // string input "a" and no outputs.
            DeclaredInterface designPattern = new DeclaredInterface(new DataDescription[] { new DataDescription(typeof(string), "a") }, new DataDescription[] { })
            { EntityName = "TestPattern", EntityFolderID = FOLDER_ID };
            designPattern.Store();
            DesignPatternUtils.SetPatternDefaultForFolder(designPattern, designPattern.EntityFolderID);

            // The try wraps the whole browser run, so the stored pattern is deleted even if the
            // run fails.
            try
            {
                WebTestRunner.RunTest(driver =>
                {
                    HomePage homePage = new HomePage(driver, FOLDER_ID, "List");
                    homePage.WaitForPortalSpinner();

                    homePage.LeftPanel.FolderTree.HideCreateOtherActions(true);
                    PortalActionsBar bar = new PortalActionsBar(homePage);
                    bool createOtherAvailable = bar.ActionBar.HasActionByCategory(ActionCategory.Primary, "Create Other");
                    FrameworkUnitTestAssertion.Assert(!createOtherAvailable, "Create Other action is still displayed even after HideCreateOtherActions value set as true");
                    bool createDtiAvailable = bar.ActionBar.HasActionByCategory(ActionCategory.Primary, "Create DataTypes/Integration");
                    FrameworkUnitTestAssertion.Assert(createDtiAvailable, "Create DataTypes/Integration action is not displayed even after HideCreateOtherActions value set as true");

                    homePage.LeftPanel.FolderTree.HideCreateOtherActions(false);
                    createOtherAvailable = bar.ActionBar.HasActionByCategory(ActionCategory.Primary, "Create Other");
                    FrameworkUnitTestAssertion.Assert(createOtherAvailable, "Create Other action is not displayed even after HideCreateOtherActions value set as false");
                    createDtiAvailable = bar.ActionBar.HasActionByCategory(ActionCategory.Primary, "Create DataTypes/Integration");
                    FrameworkUnitTestAssertion.Assert(!createDtiAvailable, "Create DataTypes/Integration action is still displayed even after HideCreateOtherActions value set as false");

                    homePage.LeftPanel.FolderTree.EnsureHideCreateOtherActionsIsHidden("Unit Tests");
                });
            }
            finally
            {
                designPattern?.Delete();
            }
        }
    }
}
