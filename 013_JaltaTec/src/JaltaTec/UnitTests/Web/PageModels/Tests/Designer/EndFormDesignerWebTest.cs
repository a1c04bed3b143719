/*
 * Drives the end form designer through a browser driver supplied by WebTestRunner.RunTest, in two
 * NUnit tests. The first opens a known form in the designer and drags five toolbox items into set
 * cells of its root grid, checking where each lands. The second makes a full template round trip
 * from the designer portal. It marks an existing form as a template through its context menu,
 * creates a new form from that template, adds a control and saves, then removes the template
 * marker and checks the template no longer appears. Finally it reads the saved form surface
 * through the service layer to count its controls, and its finally block deletes the new form and
 * resets the template flag in the database.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.Data.ORMapper;
using JaltaTec.UnitTests.Web.PageModels.Action;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using Decisions.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    /// <summary>
    /// Both tests use the folder constant below, and the first also needs the form and grid
    /// identifiers, so the entities they name must already exist in the test data.
    /// </summary>
    [FrameworkUnitTestCategory("Designer", "End Form Designer")]
    [TestFixture]
    public class EndFormDesignerWebTest : BaseUnitTest
    {
        // Drag and Drop Data
        private const string END_FORM_DESIGNER_FOLDER_ID = "bcc9aa0f-9f1c-11e9-9eb2-902b34b80ee3";
        /// <summary>
        /// Form opened by DragAndDropTest; it must live in the folder above for the designer to
        /// load it.
        /// </summary>
        private const string END_FORM_ID = "dceb6ea4-9f1c-11e9-9eb2-902b34b80ee3";
        /// <summary>
        /// Root grid container of that form, looked up by id after the designer loads.
        /// </summary>
        private const string GRID_ROOT_CONTAINER_ID = "7c67f0fd-91a4-4813-a526-f72f02b1dd31";

        [Test]
        public void DragAndDropTest()
        {
            // RunTest hands the lambda a driver, and every page model below is built on it.
            WebTestRunner.RunTest(
                driver =>
                {
                    EndFormDesigner designer = new EndFormDesigner(driver, END_FORM_DESIGNER_FOLDER_ID, END_FORM_ID);
                    // The designer loads behind a spinner, so waiting here keeps the container
                    // lookup from running against a half-built page.
                    designer.WaitUntilSpinnerGone();

                    SilverGrid grid = designer.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                    // Target cells as (row, column) pairs, matched by index to dragFormList: for
                    // example, i = 2 drops "Image Close Button" into row 2, column 2.
                    var cellList = new List<(int, int)>
                    {
                        (1,1),
                        (2,1),
                        (2,2),
                        (3,1),
                        (3,2)
                    };
                    // Toolbox item names; the loop runs over this list's count, so cellList needs
                    // at least as many entries or cellList[i] throws.
                    var dragFormList = new List<string>()
                    {
                        "Start Flow Button",
                        "Close Link",
                        "Image Close Button",
                        "Start Flow Link",
                        "Start Flow Image Button"
                    };
                    // Array copy in the same order as the list, used for indexing inside the loop.
                    var dragFormArray = dragFormList.ToArray();

                    for (var i = 0; i < dragFormList.Count; i++)
                    {
                        (int row, int column) gridCell = cellList[i];
                        // The grid turns a logical cell into a screen point, and the same point is
                        // used for both the drop and the position check.
                        Point cellPoint = grid.GetCellCoordinates(gridCell.row, gridCell.column);
                        designer.LeftSideBar.ToolBox.DragAndDrop(dragFormArray[i], grid, cellPoint, true);

                        // Checking after each drop makes a failure point at the first item that
                        // landed in the wrong place, not only at the end.
                        grid.AssertControlPosition(dragFormArray[i], cellPoint);
                    }
                });
        }

        [Test]
        public void EndFormAsTemplate()
        {
            WebTestRunner.RunTest(
                driver =>
                {
                    // Existing form in the designer folder that is turned into a template and
                    // later has its template marker removed.
                    const string END_FORM_NAME = "End Form Template Testing";
                    // Stays null until the new form's id is looked up, and the finally block uses
                    // whatever value it holds by then.
                    string endFormId = null;
                    try
                    {
                        var homePage = new HomePage(driver, END_FORM_DESIGNER_FOLDER_ID);
                        homePage.WaitForPortalSpinner();
                        // Portal part listing the folder's entities; later row checks and context
                        // clicks all go through it.
                        var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                        // Grid view mode is set first because the row presence checks and context
                        // clicks use GridView.
                        reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                        // The message lowercases "Designer Project" only for display.
                        FrameworkUnitTestAssertion.Assert(
                            reportViewerPart.ReportViewer.GridView.IsRowPresent(END_FORM_NAME, 10),
                            $"Fail: '{END_FORM_NAME}' end form is not present under 'End Form Designer' {"Designer Project".ToLower()}.");
                        // A right click on the form's row opens the action menu that the following
                        // steps walk through.
                        reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(END_FORM_NAME);

                        var contextMenu = new ContextMenu(driver);

                        FrameworkUnitTestAssertion.Assert(
                            contextMenu.IsVisibleWithWait(),
                            $"Fail: Action menu is not displayed after right clicking on {END_FORM_NAME} end form");
                        // The menu is walked level by level (Edit, then Advanced, then Make
                        // Template), and each level is checked before hovering the next, so a
                        // failure names the missing step.
                        contextMenu.HoverOnAction("Edit");
                        FrameworkUnitTestAssertion.Assert(
                            contextMenu.HasSubActionPresent("Advanced"),
                            "Fail: 'Advanced' Action is not displayed after hovering on 'Edit' action of end form.");
                        contextMenu.HoverOnSubAction("Advanced");
                        FrameworkUnitTestAssertion.Assert(
                            contextMenu.HasSubCategoryActionPresent("Make Template"),
                            "Fail: 'Make Template' Action is not displayed after hovering on 'Advanced' action of end form.");
                        contextMenu.ClickOnSubCategoryAction("Make Template");

                        homePage.WaitForPortalSpinner();
                        // The confirmation title is compared before clicking Yes, so a different
                        // dialog is never confirmed by mistake.
                        var confirmDialog = new ConfirmBoxDialog(homePage);

                        FrameworkUnitTestAssertion.Assert(
                            confirmDialog.GetTitle() == "Make current item a template",
                            $"Fail: Correct confirmation dialog is not displayed after clicking on 'Make Template' action, expected dialog title as 'Make current item a template', but getting '{confirmDialog.GetTitle()}'");
                        confirmDialog.ClickYes();
                        // Marking the template refreshes the report viewer, so its spinner must
                        // clear before the action bar is used.
                        reportViewerPart.WaitUntilSpinnerGone();

                        var portalActionsBar = new PortalActionsBar(homePage);

                        // The secondary "All" action opens the menu that holds "Create Form".
                        portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                        contextMenu = new ContextMenu(driver);
                        FrameworkUnitTestAssertion.Assert(
                            contextMenu.IsVisibleWithWait(),
                            "Fail: Action menu is not displayed after clicking on 'All' action designer portal.");
                        FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Create Form"),
                            "Fail: 'Create Form' Action is not displayed after clicking on 'All' action designer portal.");
                        contextMenu.ClickOnAction("Create Form");
                        var eitherOrDialog = new EitherOrDialog(homePage, "Create Form");
                        // Picking "Create New" in the either-or dialog yields the entity dialog
                        // where a category and template are chosen.
                        var createEntityDialog = eitherOrDialog.Create<CreateEntityDialog>("Create New");
                        createEntityDialog.SelectCategory("End Form");
                        FrameworkUnitTestAssertion.Assert(createEntityDialog.GetActiveCategory() == "End Form", $"Fail: On 'Create Form' dialog 'End Form' entity list is not selected after clicking on it, getting selected entity category as '{createEntityDialog.GetActiveCategory()}'");
                        // The template list must contain the form that was just marked, which
                        // proves the Make Template step took effect.
                        createEntityDialog.AssertTemplateNames(new[] { END_FORM_NAME });
                        createEntityDialog.SelectTemplate(END_FORM_NAME);

                        // Choosing a template leads to a naming dialog titled "Create End Form".
                        var endFormNameDialog = new CreateEntityNameDialog(homePage, "Create End Form");
                        const string END_FORM_NAME_TO_USE = "End Form With Template";
                        endFormNameDialog.Name = END_FORM_NAME_TO_USE;
                        endFormNameDialog.Create();
                        homePage.WaitForPortalSpinner();

                        // The new form's id comes from configuration storage by folder and name
                        // rather than from the browser, and is kept for the later surface read and
                        // for cleanup.
                        endFormId = ConfigurationStorageService.Instance
                            .FindConfigurationsInFolderByName(Helpers.LoginAndGetSessionUserContext(), END_FORM_DESIGNER_FOLDER_ID, END_FORM_NAME_TO_USE)
                            .FirstOrDefault().GetEntityId();
                        // Built from the driver alone after creation; the header check that
                        // follows confirms it shows the form just named.
                        var endFormDesigner = new EndFormDesigner(driver);

                        FrameworkUnitTestAssertion.Assert(endFormDesigner.Header.DesignerEntityName == END_FORM_NAME_TO_USE,
                            $"Fail: Correct end form name is not displayed on designer header, expected '{END_FORM_NAME_TO_USE}' but getting '{endFormDesigner.Header.DesignerEntityName}'");

                        // verify that created end form contains control
                        const string GRID_ID = "01431ec8-679c-4418-9375-5f2dd841d64b";
                        // Control ids carried over from the template; seeing both loaded shows the
                        // new form was copied from it.
                        const string LABEL_ID = "5601841c-d6f8-4fe6-aab6-cab56e73a070";

                        const string LABEL_TEXT = "Current Time";
                        // Cell where the extra "Current Time" toolbox item is dropped.
                        const int LABEL_ROW = 3;
                        const int LABEL_COLUMN = 1;
                        var grid = endFormDesigner.GetComponentByID<SilverGrid>(GRID_ID);
                        var label = endFormDesigner.GetComponentByID<SilverLabel>(LABEL_ID);

                        FrameworkUnitTestAssertion.Assert(grid.IsLoaded, "Fail: Grid control is not loaded on the end form which is created using template.");
                        FrameworkUnitTestAssertion.Assert(label.IsLoaded, "Fail: Label control is not loaded on the end form which is created using template.");

                        // add new control and save form
                        var cellPoint = grid.GetCellCoordinates(LABEL_ROW, LABEL_COLUMN);
                        // The same drag and position check used in DragAndDropTest, applied to the
                        // template's grid.
                        endFormDesigner.LeftSideBar.ToolBox.DragAndDrop(LABEL_TEXT, grid, cellPoint, true);

                        grid.AssertControlPosition(LABEL_TEXT, cellPoint);
                        // Closing the designer brings up the "Save Form" registration dialog, and
                        // saving it returns to the portal list.
                        endFormDesigner.Header.ClickOnCloseIcon();
                        var strongTypedElementDialog = new ElementRegistrationDialog(endFormDesigner, "Save Form");
                        strongTypedElementDialog.Save();
                        reportViewerPart.WaitUntilSpinnerGone();

                        // Verify that created form with template is displayed on the Elements portal.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(END_FORM_NAME_TO_USE, 10),
                            $"Fail: {END_FORM_NAME_TO_USE} end form is not created under 'End Form Designer' {"Designer Project".ToLower()}.");

                        ///////////////////////////////////////////////// REMOVE FORM AS TEMPLATE
                        reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(END_FORM_NAME);
                        // The context menu is rebuilt on each new right click instead of reusing
                        // the earlier instance.
                        contextMenu = new ContextMenu(driver);
                        FrameworkUnitTestAssertion.Assert(
                            contextMenu.IsVisibleWithWait(),
                            $"Fail: Action menu is not displayed after right clicking on {END_FORM_NAME} end form");
                        contextMenu.HoverOnAction("Edit");
                        FrameworkUnitTestAssertion.Assert(
                            contextMenu.HasSubActionPresent("Advanced"),
                            "Fail: 'Advanced' Action is not displayed after hovering on 'Edit' action of end form.");
                        contextMenu.HoverOnSubAction("Advanced");
                        FrameworkUnitTestAssertion.Assert(
                            contextMenu.HasSubCategoryActionPresent("Remove Template Marker"),
                            "Fail: 'Remove Template Marker' Action is not displayed after hovering on 'Advanced' action of template page.");
                        // Same Edit and Advanced path as before, now ending in "Remove Template
                        // Marker" for the original form.
                        contextMenu.ClickOnSubCategoryAction("Remove Template Marker");

                        homePage.WaitForPortalSpinner();
                        // The expected title here is "Remove template marker", with lowercase
                        // words unlike the menu item.
                        confirmDialog = new ConfirmBoxDialog(homePage);
                        FrameworkUnitTestAssertion.Assert(confirmDialog.GetTitle() == "Remove template marker",
                            $"Fail: Correct confirmation dialog is not displayed after clicking on 'Remove template marker' action, expected 'Remove template marker', but getting '{confirmDialog.GetTitle()}'");
                        confirmDialog.ClickYes();
                        reportViewerPart.WaitUntilSpinnerGone();

                        portalActionsBar = new PortalActionsBar(homePage);
                        portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                        contextMenu = new ContextMenu(driver);
                        FrameworkUnitTestAssertion.Assert(
                            contextMenu.IsVisibleWithWait(),
                            "Fail: Action menu is not displayed after clicking on 'All' action designer portal.");
                        FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Create Form"),
                            "Fail: 'Create Form' Action is not displayed after clicking on 'All' action designer portal.");
                        contextMenu.ClickOnAction("Create Form");
                        eitherOrDialog = new EitherOrDialog(homePage, "Create Form");
                        createEntityDialog = eitherOrDialog.Create<CreateEntityDialog>("Create New");
                        createEntityDialog.SelectCategory("End Form");
                        FrameworkUnitTestAssertion.Assert(createEntityDialog.GetActiveCategory() == "End Form", $"Fail: On 'Create Form' dialog 'End Form' entity list is not selected after clicking on it, getting selected entity category as '{createEntityDialog.GetActiveCategory()}'");
                        // After the marker is removed, the original form must no longer be offered
                        // as a template.
                        FrameworkUnitTestAssertion.Assert(!createEntityDialog.HasTemplate(END_FORM_NAME),
                            $"Fail: After removing '{END_FORM_NAME}' from template, '{END_FORM_NAME}' is still displayed under 'Create Entity' dialog.");
                        // The dialog is closed and checked so that the portal grid below can be
                        // read.
                        createEntityDialog.Close();
                        FrameworkUnitTestAssertion.Assert(createEntityDialog.IsDialogClosed(),
                            $"Fail: 'Create Entity' dialog doesn't get closed after clicking on its cross icon.");

                        // Verify that removed make template form is displayed on the Elements portal.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(END_FORM_NAME_TO_USE, 10),
                            $"Fail: {END_FORM_NAME_TO_USE} end form is not present under 'End Form Designer' {"Designer Project".ToLower()}.");

                        // confirm that end form contains control
                        var elementRegistration = ConfigurationStorageService.Instance.GetByID(Helpers.LoginAndGetSessionUserContext(), endFormId);

                        // The saved surface is read straight from configuration storage via the
                        // form's component registration id, parsed, and all its controls counted;
                        // exactly 2 are required.
                        byte[] surfaceData = ConfigurationStorageService.Instance.GetConfigurationData(
                            Helpers.LoginAndGetSessionUserContext(), elementRegistration.ComponentRegistrationId);
                        FormSurface surface = FormSurfaceHelpers.ReadSurface(surfaceData, elementRegistration.ComponentRegistrationId);
                        int controlCount = FormSurfaceHelpers.GetAllControls(surface).Count();

                        FrameworkUnitTestAssertion.Assert(controlCount == 2,
                            $"Fail: Created end form doesn't have expected count of controls, expected '2' but getting '{controlCount}'");

                    }
                    finally
                    {
                        // clean newly created end form from details.
                        new ORM<ElementRegistration>().Delete(endFormId);
                        // Clears the template flag on the source form with a direct query, so the
                        // next run can mark it again even if this run failed before "Remove
                        // Template Marker" ran.
                        new DynamicORM().RunQuery($"update element_registration set is_template = '0' where entity_name = '{END_FORM_NAME}'");
                    }
                });
        }
    }
}
