/*
 * Drives the page designer and the portal through browser automation to check two flows. The first
 * uses a fixed page to test the left side panel: toolbox search and drag and drop, plus the info,
 * comments and files tabs. The second makes a page a template, creates a new page from it, removes
 * the template marker, then checks the stored result. Each test runs inside WebTestRunner.RunTest,
 * which passes a driver to a lambda from which all page models are built. Every step depends on
 * the screen left by the one before, so each click, search or save is followed by a spinner, tree
 * or dialog wait before the next lookup. The template test also reads stored configuration through
 * the service layer, and its finally block deletes the created page and resets the template flag
 * in the database.
 */
using Decisions.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium.Remote;
using System;
using System.Drawing;
using System.Linq;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Data.ORMapper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    [FrameworkUnitTestCategory("Designer", "Page Designer")]
    [TestFixture]
    public partial class PageDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// Identifiers of seeded data: the folder that both tests open, the page the side panel
        /// test loads in the designer, and that page's root grid container; the tests cannot locate
        /// their targets if this data is absent.
        /// </summary>
        private const string PAGE_DESIGNER_FOLDER_ID = "d8d747b7-8ddb-11e9-9eb0-902b34b80ee3";
        private const string PAGE_ID = "ef344625-8ddb-11e9-9eb0-902b34b80ee3";
        private const string GRID_ROOT_CONTAINER_ID = "1f316d8c-7b4b-40a7-9c49-daa619d78296";

        /// <summary>
        /// Checks toolbox search, dragging a control onto the root grid, and the info, comments and
        /// files tabs of the left side bar against the seeded page's metadata.
        /// </summary>
        [Test]
        public void LeftSidePanelTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the designer for PAGE_ID inside PAGE_DESIGNER_FOLDER_ID, signed in with
                // the account whose name the owner check further down expects.
                var pageDesigner = new PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID, PAGE_ID, "admin@vendor.example", "admin");

                // The grid lookup below needs the design surface loaded, so the spinner must be
                // gone first.
                pageDesigner.WaitUntilSpinnerGone();
                var rootGrid = pageDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                // The same coordinate value is used as the drop target and in the position
                // assertion, so both refer to the one cell addressed by (2, 1).
                var cordinate = rootGrid.GetCellCoordinates(2, 1);
                pageDesigner.LeftSideBar.ToolBox.DragAndDrop("Text Box", rootGrid, cordinate, true);
                rootGrid.AssertControlPosition("Text Box", cordinate);

                // Submit applies the filter and WaitForTreeLoading blocks until the tree is
                // redrawn, so the visibility checks see filtered results rather than the previous
                // tree.
                pageDesigner.LeftSideBar.ToolBox.SearchBox.Text = "Tile";
                pageDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                pageDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                // The single keyword "Tile" is expected to show both "Diagram Tile" and "Form
                // Tile", so each is asserted separately.
                FrameworkUnitTestAssertion.Assert(pageDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Diagram Tile"),
                    "Fail: 'Diagram Tile' control is not displayed when searching with keyword as Tile.");
                FrameworkUnitTestAssertion.Assert(pageDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Form Tile"),
                    "Fail: 'Form Tile' control is not displayed when searching with keyword as Tile.");

                // Clearing the search and waiting for the tree restores the full list, so the next
                // search is not applied on top of the previous filter.
                pageDesigner.LeftSideBar.ToolBox.SearchBox.Remove();
                pageDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                pageDesigner.LeftSideBar.ToolBox.SearchBox.Text = "Report Viewer";
                pageDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                pageDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(pageDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Report Viewer"),
                    "Fail: 'Report Viewer' control is not displayed when searching with keyword as 'Report Viewer'.");
                pageDesigner.LeftSideBar.ToolBox.SearchBox.Remove();
                pageDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                #region Info section assert

                // Switches the side bar to the info section; name, description and owner below are
                // compared exactly with the seeded page's values.
                pageDesigner.LeftSideBar.Toggle(LeftSideToggler.Info);
                var pageName = pageDesigner.LeftSideBar.InfoSection.Name;
                FrameworkUnitTestAssertion.Assert(pageName == "DragAndDropTestPage",
                    $"Page name does not match in page designer info section. Expected is 'DragAndDropTestPage' " +
                    $"and actual is '{pageName}'");

                var pageDescription = pageDesigner.LeftSideBar.InfoSection.Description;
                var expectedDescription = "This page used for the smoke test of page designer";
                FrameworkUnitTestAssertion.Assert(pageDescription == expectedDescription,
                    $"Page description does not match in page designer info section. Expected is '{expectedDescription}' " +
                    $"and actual is '{pageDescription}'");

                // The expected owner is the same account used to open the designer.
                string pageOwner = pageDesigner.LeftSideBar.InfoSection.Owner;
                FrameworkUnitTestAssertion.Assert(pageOwner == "admin@vendor.example",
                    $"Owner value of page does not match in page designer info section. Expected is 'admin@vendor.example' " +
                    $"and actual is '{pageOwner}'");

                // Only the "Created In Version" label is matched with Contains, so the check does
                // not depend on the version value shown with it.
                Details tabDetails = pageDesigner.LeftSideBar.InfoSection.GetTabData<Details>("Details");
                string data = tabDetails.Value;
                string expectedData = "Created In Version";
                FrameworkUnitTestAssertion.Assert(data.Contains(expectedData),
                    $"Fail: Actual details - '{data}' does not contains expected detail - '{expectedData}'.");

                #endregion

                #region Comment Tab

                // The tab must be selected before GetTabData reads its content.
                pageDesigner.LeftSideBar.InfoSection.TabControl.SelectTab("Comments");
                Comments commentTab = pageDesigner.LeftSideBar.InfoSection.GetTabData<Comments>("Comments");
                var commentsData = commentTab.Value;
                // Each entry shows its title and its author line joined by a carriage return and
                // line feed, so the expected text includes that separator.
                var expectedComments = "Imported\r\nby SYSTEM";

                FrameworkUnitTestAssertion.Assert(commentsData.Contains(expectedComments),
                    $"Fail: Actual comments - '{commentsData}' does not contains expected comment - '{expectedComments}'.");

                // AddComment returns the title and description dialog; Tabout after each field
                // moves focus away before OK is clicked.
                var titleAndDescdialog = commentTab.AddComment();
                titleAndDescdialog.Title = "Test Comment";
                titleAndDescdialog.Tabout();
                titleAndDescdialog.Description = "Testing add comment here";
                titleAndDescdialog.Tabout();
                titleAndDescdialog.ClickOnOkButton();
                pageDesigner.WaitUntil(() => titleAndDescdialog.IsDialogClosed());
                // This value is read right after the dialog closes and is used only in the failure
                // message; the polling below reads Value again on every attempt.
                commentsData = commentTab.Value;
                expectedComments = "Test Comment\r\nby admin@vendor.example";
                // The flag is assigned inside the polled lambda, so after WaitUntil returns it
                // holds the result of the last check for the assertion.
                bool isCommentAdded = false;
                pageDesigner.WaitUntil(() =>
                {
                    isCommentAdded = commentTab.Value.Contains(expectedComments);
                    return isCommentAdded;
                });

                FrameworkUnitTestAssertion.Assert(isCommentAdded,
                    $"Fail: Actual comments - '{commentsData}' does not contains added comment - '{expectedComments}'.");

                // Deletes the entry by its title and returns the confirmation handler that must be
                // accepted for the delete to go ahead.
                ConfirmActionHandler deletePopup = commentTab.DeleteComment("Test Comment");
                deletePopup.ClickOnOkButton();
                pageDesigner.WaitUntil(() => titleAndDescdialog.IsDialogClosed());
                bool isCommentDeleted = false;
                pageDesigner.WaitUntil(() =>
                {
                    // Polls until the comment text disappears, because the list may still show the
                    // entry briefly after the confirmation closes.
                    isCommentDeleted = !commentTab.Value.Contains(expectedComments);
                    return isCommentDeleted;
                });

                FrameworkUnitTestAssertion.Assert(isCommentDeleted,
                    $"Fail: Actual comments - '{commentsData}' should not contains deleted comment - '{expectedComments}'.");

                #endregion

                #region File tab

                // The files tab is expected to list the preview image attached to the seeded page
                // by the system account.
                pageDesigner.LeftSideBar.InfoSection.TabControl.SelectTab("Files");
                Files files = pageDesigner.LeftSideBar.InfoSection.GetTabData<Files>("Files");
                var actualFilesData = files.Value;
                var expectedFilesData = "Preview Image\r\nby SYSTEM";

                FrameworkUnitTestAssertion.Assert(actualFilesData.Contains(expectedFilesData),
                    $"Fail: Actual file data - '{actualFilesData}' does not contains expected file data - '{expectedFilesData}'.");

                #endregion
            });
        }

        /// <summary>
        /// Marks a page as a template, creates "Page With Template" from it, adds a control and
        /// saves, removes the marker, then checks the stored page's control count.
        /// </summary>
        [Test]
        public void PageAsTemplate()
        {
            WebTestRunner.RunTest(driver =>
            {
                var templateName = "Page Template Testing";
                // Stays null until the new page is found in configuration storage; the finally
                // block passes it to the delete.
                string id = null;
                try
                {
                    var homePage = new HomePage(driver, PAGE_DESIGNER_FOLDER_ID, "List");
                    homePage.WaitForPortalSpinner();
                    // The list part is switched to grid mode so rows can be found and
                    // context-clicked by entity name.
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(templateName, 10),
                        $"Fail: '{templateName}' page is not present under 'Page Designer' " + $"Designer Project".ToLower() + ".");
                    // Right-clicking the row opens the action menu; the menu path Edit, Advanced,
                    // Make Template is walked level by level, asserting each entry before hovering
                    // or clicking it.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(templateName);

                    var contextMenu = new JaltaTec.UnitTests.Web.PageModels.Action.ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after right clicking on {templateName} page");
                    contextMenu.HoverOnAction("Edit");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Advanced"), $"Fail: 'Advanced' Action is not displayed after hovering on 'Edit' action of page.");
                    contextMenu.HoverOnSubAction("Advanced");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryActionPresent("Make Template"), $"Fail: 'Make Template' Action is not displayed after hovering on 'Advanced' action of page.");
                    contextMenu.ClickOnSubCategoryAction("Make Template");
                    // The spinner wait is given ten seconds here before the confirmation dialog is
                    // looked up.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // The title is checked before clicking Yes so the test confirms the
                    // make-template prompt and not some other dialog.
                    var confirmDialog = new ConfirmBoxDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(confirmDialog.GetTitle() == "Make current item a template",
                        $"Fail: Correct confirmation dialog is not displayed after clicking on 'Make Template' action, " +
                        $"expected dialog title as 'Make current item a template', but getting '{confirmDialog.GetTitle()}'");

                    confirmDialog.ClickYes();
                    reportViewerPart.WaitUntilSpinnerGone();

                    // The "All" action in the secondary category opens the menu that holds "Create
                    // Form".
                    var portaalAction = new JaltaTec.UnitTests.Web.PageModels.Common.Action.PortalActionsBar(homePage);
                    portaalAction.ActionBar.ClickOnActionByCategory(JaltaTec.UnitTests.Web.PageModels.PageControls.ActionCategory.Secondary, "All");
                    contextMenu = new JaltaTec.UnitTests.Web.PageModels.Action.ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after clicking on 'All' action designer portal.");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Create Form", 5), $"Fail: 'Create Form' Action is not displayed after clicking on 'All' action designer portal.");
                    contextMenu.ClickOnAction("Create Form");

                    // The "Create Form" dialog offers a choice; "Create New" returns the entity
                    // creation dialog as a CreateEntityDialog.
                    EitherOrDialog eitherOrDialog = new EitherOrDialog(homePage, "Create Form");
                    var entityDialog = eitherOrDialog.Create<CreateEntityDialog>("Create New");

                    // Templates are listed per category, so "Page/Dashboard" must be active before
                    // the new template can be found and selected.
                    entityDialog.SelectCategory("Page/Dashboard");
                    FrameworkUnitTestAssertion.Assert(entityDialog.GetActiveCategory() == "Page/Dashboard", "Fail: On 'Create Form' dialog 'Page/Dashboard' " +
                        $"entity list is not selected after clicking on it, getting selected entity category as '{entityDialog.GetActiveCategory()}'");

                    entityDialog.AssertTemplateNames(templateName);
                    entityDialog.SelectTemplate(templateName);

                    // Choosing the template opens the name dialog; the name typed here is later
                    // used to find the page in storage and in the list.
                    var createEntityName = new CreateEntityNameDialog(homePage, "Create Page/Dashboard");
                    FrameworkUnitTestAssertion.Assert(createEntityName.NameHasFocus, "Fail: Name field does not has focus on create page entity name dialog.");
                    var dialogName = "Page With Template";
                    createEntityName.Name = dialogName;
                    createEntityName.Create();
                    homePage.WaitForPortalSpinner();

                    // Looks up the new page by name within the folder through the service layer
                    // and keeps its entity id for the final check and the cleanup.
                    id = TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.Instance.FindConfigurationsInFolderByName
                        (JaltaTec.UnitTests.Tests.Utilities.Helpers.LoginAndGetSessionUserContext(), PAGE_DESIGNER_FOLDER_ID, dialogName).FirstOrDefault().GetEntityId();

                    // Creation opens the designer on the new page, so this model is built from the
                    // driver alone and the header is checked for the chosen name.
                    var pageDesigner = new JaltaTec.UnitTests.Web.PageModels.Designer.PageDesigner(driver);
                    pageDesigner.Header.AssertEntityName(dialogName, "Correct page name is not displayed on designer header");

                    // Components are found by an id carried over from the template, showing the
                    // template's content was copied into the new page.
                    SilverGrid grid = pageDesigner.GetComponentByID<SilverGrid>("ad2a1499-f451-49b0-91a7-02e791fad84c");
                    JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBlock textBlock = pageDesigner.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBlock>("ad2a1499-f451-49b0-91a7-02e791fad84c");
                    
                    FrameworkUnitTestAssertion.Assert(grid.IsLoaded, $"Fail: Grid control is not loaded on the page which is created using template.");
                    FrameworkUnitTestAssertion.Assert(textBlock.IsLoaded, $"Fail: TextBlock control is not loaded on the page which is created using template.");

                    // Drops a "Refresh Page" control into the grid cell at (3, 1) so the saved
                    // page differs from the template.
                    var cordinate = grid.GetCellCoordinates(3, 1);
                    pageDesigner.LeftSideBar.ToolBox.DragAndDrop("Refresh Page", grid, cordinate, true);
                    grid.AssertControlPosition("Refresh Page", cordinate);

                    // Closing the designer with unsaved changes brings up the "Save Page" dialog;
                    // saving returns to the folder list, whose spinner is then awaited.
                    pageDesigner.Header.ClickOnCloseIcon();
                    ElementRegistrationDialog dialog = new ElementRegistrationDialog(pageDesigner, "Save Page");
                    dialog.Save();
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(dialogName, 10),
                        $"Fail: {dialogName} page is not created under 'Page Designer' " + $"Designer Project".ToLower() + ".");

                    //remove template marker
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(templateName);
                    // The earlier menu closed after its action, so a new menu model is built; the
                    // path Edit, Advanced, Remove Template Marker mirrors the make-template steps.
                    contextMenu = new JaltaTec.UnitTests.Web.PageModels.Action.ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after right clicking on {templateName} page");
                    contextMenu.HoverOnAction("Edit");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Advanced"), $"Fail: 'Advanced' Action is not displayed after hovering on 'Edit' action of page.");
                    contextMenu.HoverOnSubAction("Advanced");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryActionPresent("Remove Template Marker"), $"Fail: 'Remove Template Marker' Action is not displayed after hovering on 'Advanced' action of template page.");
                    contextMenu.ClickOnSubCategoryAction("Remove Template Marker");
                    homePage.WaitForPortalSpinner();
                    // The confirmation title is checked again so the remove-marker prompt, not
                    // another dialog, is accepted.
                    confirmDialog = new ConfirmBoxDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(confirmDialog.GetTitle() == "Remove template marker",
                        $"Fail: Correct confirmation dialog is not displayed after clicking on 'Remove template marker' action, " +
                        $"expected 'Remove template marker', but getting '{confirmDialog.GetTitle()}'");

                    confirmDialog.ClickYes();
                    reportViewerPart.WaitUntilSpinnerGone();

                    // Reopens "Create Form" to check that the template list no longer offers the
                    // page.
                    portaalAction = new JaltaTec.UnitTests.Web.PageModels.Common.Action.PortalActionsBar(homePage);
                    portaalAction.ActionBar.ClickOnActionByCategory(JaltaTec.UnitTests.Web.PageModels.PageControls.ActionCategory.Secondary, "All");
                    contextMenu = new JaltaTec.UnitTests.Web.PageModels.Action.ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after clicking on 'All' action designer portal.");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Create Form", 5), $"Fail: 'Create Form' Action is not displayed after clicking on 'All' action designer portal.");
                    contextMenu.ClickOnAction("Create Form");

                    eitherOrDialog = new EitherOrDialog(homePage, "Create Form");
                    entityDialog = eitherOrDialog.Create<CreateEntityDialog>("Create New");

                    entityDialog.SelectCategory("Page/Dashboard");
                    FrameworkUnitTestAssertion.Assert(entityDialog.GetActiveCategory() == "Page/Dashboard", "Fail: On 'Create Form' dialog 'Page/Dashboard' " +
                       $"entity list is not selected after clicking on it, getting selected entity category as '{entityDialog.GetActiveCategory()}'");
                    // After the marker is removed, the page must be missing from the template list
                    // of the "Page/Dashboard" category.
                    FrameworkUnitTestAssertion.Assert(!entityDialog.HasTemplate(templateName), $"Fail: After removing '{templateName}' from template, " +
                        $"'{templateName}' is still displayed under 'Create Entity' dialog.");
                    // The dialog is closed through its cross icon and checked, so the list behind
                    // it is usable for the row check below.
                    entityDialog.Close();
                    FrameworkUnitTestAssertion.Assert(entityDialog.IsDialogClosed(),
                        $"Fail: 'Create Entity' dialog doesn't get closed after clicking on its cross icon.");

                    // Removing the marker does not delete the page created from the template; it
                    // must still be listed.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(dialogName, 10),
                        $"Fail: {dialogName} page is not present under 'Page Designer' " + $"Designer Project".ToLower() + ".");

                    //verify created page
                    var page = ((TorveNor.ServiceLayer.IBaseEntityService<ElementRegistration>)TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.Instance).GetByID
                        (JaltaTec.UnitTests.Tests.Utilities.Helpers.LoginAndGetSessionUserContext(), id);
                    // Reads the saved page from storage: the registration is fetched by id, its
                    // component registration id gives the stored bytes, and those are parsed into
                    // a form surface whose controls are counted.
                    var bytes = TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.Instance.GetConfigurationData
                        (JaltaTec.UnitTests.Tests.Utilities.Helpers.LoginAndGetSessionUserContext(), page.ComponentRegistrationId);
                    var surface = TorveNor.ComponentData.FormSurfaceHelpers.ReadSurface(bytes, page.ComponentRegistrationId);
                    var controlCount = TorveNor.ComponentData.FormSurfaceHelpers.GetAllControls(surface).Count();
                    // The saved surface must report exactly 2 controls from GetAllControls.
                    FrameworkUnitTestAssertion.Assert(controlCount == 2,
                        $"Fail: Created page doesn't have expected count of controls, expected '{2}' but getting '{controlCount}'");
                }
                finally
                {
                    // The finally block runs even when an assertion above fails, so the created
                    // page is deleted by the id captured earlier.
                    new ORM<ElementRegistration>().Delete(id);
                    TorveNor.Data.ORMapper.DynamicORM orm = new TorveNor.Data.ORMapper.DynamicORM();
                    // Clears the template flag straight in the element_registration table for rows
                    // named like the template, so the marker is reset even if the UI removal steps
                    // never ran; single quotes in the name are doubled to keep the SQL string
                    // literal intact.
                    orm.RunQuery($"update element_registration set is_template = '0' where entity_name = '{templateName.Replace("'", "''")}'");

                }

            });
        }
    }
}
