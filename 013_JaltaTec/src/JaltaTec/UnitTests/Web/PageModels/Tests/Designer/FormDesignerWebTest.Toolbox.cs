/*
 * Three NUnit tests drive the web form designer through the browser driver that
 * WebTestRunner.RunTest hands to each lambda. They open a designer page by folder and form id
 * constants, find controls in the left sidebar toolbox node tree, drag them into containers looked
 * up by id, and assert where they land. The favorites test also edits favorites through a property
 * grid dialog, closes the form without saving, reopens it from a report viewer grid on the home
 * page, and checks that the favorite carried over before unfavoriting it. The vertical stack test
 * saves the form, reads its stored surface back through the configuration storage service, and
 * clears the stacks in a finally block.
 */
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using TorveNor.Data.ORMapper;
using TorveNor;
using TorveNor.ComponentData;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class FormDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the favorites lifecycle for one control: the default favorites list, adding Link
        /// List with the star icon, setting it to last for this session only, dropping it onto the
        /// grid, then reopening the form without saving to confirm it is still a favorite before
        /// marking it as unfavorite.
        /// </summary>
        [Test]
        public void AddFavoriteComponents()
        {
            // All steps run inside the lambda with the driver that RunTest supplies; each test in
            // this file passes forceReset as false.
            WebTestRunner.RunTest((driver) =>
            {
                // Open the form in designer.
                FormDesigner page = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);

                // The toolbox tree is read only after this wait, so the count and membership
                // checks below run after the spinner wait completes.
                page.WaitForPortalSpinner();

                // Verify the Favourites default count.
                page.LeftSideBar.ToolBox.NodeTree.AssertChildNodeCount("Favorites", 12, "Fail: Not getting correct count of controls under Favorites.", 10);
                // Twelve names, matching the count of 12 asserted above; Link List is not among
                // them, so adding it should raise the count to 13 when the designer is reopened.
                string[] favoriteComponentsNodes = { "Button", "Check Box", "Data Grid", "Date Time Picker", "Drop Down List", "File Download", "File Upload", "Image", "Label", "Number Box", "Text Box", "Text Box Multi Line" };
                page.LeftSideBar.ToolBox.NodeTree.AssertChildNodes("Favorites", favoriteComponentsNodes, "Fail: Expected control is not added as Favorites.");
                // Baseline check that Link List is not yet a favorite, so the later presence
                // checks show that the star click added it.
                FrameworkUnitTestAssertion.Assert(!page.LeftSideBar.ToolBox.NodeTree.HasChildNode("Favorites", "Link List"), "Fail: Link List control is added as Favorites.");

                // Add 'Link List' control inside 'Actions' node.
                page.LeftSideBar.ToolBox.NodeTree.Expand("Actions");
                // Waiting for the tree to finish loading after the expand means IsExpanded and
                // IsNodeVisible run against the expanded tree rather than a half-built one.
                page.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(page.LeftSideBar.ToolBox.NodeTree.IsExpanded("Actions"), "Fail: 'Actions' folder has not expanded in node tree after clicking on it");
                FrameworkUnitTestAssertion.Assert(page.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Link List"), "Fail: 'Link List' node is not visible on node tree.");
                // Starring the node found under Actions adds it to Favorites; the tree reloads, so
                // the wait that follows must finish before Favorites is checked.
                page.LeftSideBar.ToolBox.ClickOnFavoriteStarIcon("Link List");
                page.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(page.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorites", new string[] { "Link List" }),"Fail: 'Link List' node should be present inside 'Favorite Components' nodes");

                // Set the type of favorite to 'this session'
                page.LeftSideBar.ToolBox.EditFavorites("Link List");
                // EditFavorites opens this dialog by its title; the same construction, with the
                // spinner wait and the IsColumnPropertyEditorDialog flag, is repeated for the
                // second edit further down.
                PropertyGridDialog dialog = new PropertyGridDialog(page, "Edit FormControl Favorite", waitUntillSpinnerGone: true) { IsColumnPropertyEditorDialog = true };
                // The favorite type is a radio list found by its data label, TypeOfFavorite; the
                // selection is read back before submitting so a missed click fails here rather
                // than later.
                RadioListEditor radioListEditor = dialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("TypeOfFavorite");
                radioListEditor.SelectOption("For This Session Only");
                FrameworkUnitTestAssertion.Assert(radioListEditor.SelectedOption == "For This Session Only", "Fail: 'For This Session Only' option does not select. Actual selected option is '" + radioListEditor.SelectedOption + "'");
                dialog.SubmitValueOnPropertyGrid();
                // Submitting must close the property grid; the tree is then reloaded and Link List
                // must still be listed under Favorites after its type changed.
                FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add FormControl Favorite' dialog does not get closed after submitting value on property grid");
                page.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(page.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorites", new string[] { "Link List" }), "Fail: 'Link List' node should be present inside 'Favorite Components' nodes");

                // Drag 'Link List' control and assert it is inseting at proper position.
                SilverGrid container = page.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                // The same point is passed both to the drop and to AssertControlPosition, so the
                // position check compares against exactly where the drop was aimed.
                Point targetPoint = container.GetCellCoordinates(2, 1);
                page.LeftSideBar.ToolBox.DragAndDrop("Link List", container, targetPoint);
                container.AssertControlPosition("Link List", targetPoint);

                //Close the Form Designer
                page.Header.ClickOnCloseIcon();
                // Closing the edited form raises the Save Form dialog; DontSave discards the
                // dropped Link List, so the reopen below checks that the favorite survives even
                // though the form was not saved.
                ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog(page, "Save Form");
                elementRegistrationDialog.DontSave();
                page.WaitUntilSpinnerGone();

                // Now assert whether form has been opened from under 'FormForControlTemplateTesting' form context menu. 
                HomePage homePage = new HomePage(driver);
                // The report viewer part is found on the home page by a fixed component id; the
                // trailing comment gives the designer path it lists.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e"); // Form Designer > Designer Project > FormForControlTemplateTesting.df > Controls
                // Grid mode is set before GridView is queried, so the row lookup and row action
                // run against the grid view.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("FormForControlTemplateTesting", 10), "Fail: 'FormForControlTemplateTesting' form is not present under 'Form Designer' " + "Designer Project".ToLower() + ".");
                // The Edit Form row action opens the designer for that form from the report row,
                // instead of navigating by folder and form id.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FormForControlTemplateTesting", "Edit Form");
                page.WaitUntilSpinnerGone();

                // Assert whether we are getting 'Link List' control by default opened in new form even though control is not favortied yet/
                // or we are not saving a form after drag and dropping control inside form.
                page = new FormDesigner(driver, 0);
                // The 12 default favorites plus Link List give 13.
                page.LeftSideBar.ToolBox.NodeTree.AssertChildNodeCount("Favorites", 13, "Fail: Not getting correct count of controls under Favorites after adding a control.", 10);
                FrameworkUnitTestAssertion.Assert(page.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorites", new string[] { "Link List" }), "Fail: 'Link List' control is not added as favorite with overridden name when opening new designer without saving the form.");

                // Remove the control from favorites.
                page.LeftSideBar.ToolBox.EditFavorites("Link List");
                dialog = new PropertyGridDialog(page, "Edit FormControl Favorite", waitUntillSpinnerGone: true) { IsColumnPropertyEditorDialog = true };
                // OverrideName is expected to hold Link List, the name under which the control
                // appears in Favorites.
                StringEditor overrideNameStringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("OverrideName");
                FrameworkUnitTestAssertion.Assert(overrideNameStringEditor.MatchTextWithWait("Link List"), "Fail: Not getting expected value under 'OverrideName' field at 'Add FormControl Favorite' dialog, expected 'Link List' but getting '" + overrideNameStringEditor.Text + "'");
                radioListEditor = dialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("TypeOfFavorite");
                // Choosing Unfavorite and submitting removes the control; the negated check at the
                // end mirrors the baseline check made before it was starred.
                radioListEditor.SelectOption("Unfavorite");
                FrameworkUnitTestAssertion.Assert(radioListEditor.SelectedOption == "Unfavorite", "Fail: 'Unfavorite' option does not selected for 'Type Of Favorite' field, getting selected option as '" + radioListEditor.SelectedOption + "'");
                dialog.SubmitValueOnPropertyGrid();
                FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add FormControl Favorite' dialog does not get closed after submitting its value");
                page.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(!page.LeftSideBar.ToolBox.NodeTree.HasChildNode("Favorites", "Link List"), "Fail: 'Link List' control is still added as favorite after removing it from favorites.");
            }, forceReset: false);
        }

        /// <summary>
        /// For four controls in turn, expands the control's folder, clicks its node, drags it into
        /// the grid root container at its own cell, and asserts that it landed at that cell's
        /// coordinates.
        /// </summary>
        [Test]
        public void DragAndDropControlByTraversingNodeTree()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Open the form in designer.
                FormDesigner page = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);
                page.WaitUntilSpinnerGone();

                // Assert that there is no 'Composite Control' folder present on node tree.
                FrameworkUnitTestAssertion.Assert(page.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Composite Controls", false), "Composite Controls are exposed to the normal form.");

                // Drag and drop the Date time picker  Control
                page.LeftSideBar.ToolBox.NodeTree.Expand("Data").Click("Date Picker");
                // Find Container
                SilverGrid container = page.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                // The four drops use cells (2,1), (2,2), (3,1) and (3,2), all different, so no two
                // controls are aimed at the same position.
                Point targetPoint = container.GetCellCoordinates(2, 1);
                page.LeftSideBar.ToolBox.DragAndDrop("Date Picker", container, targetPoint);
                container.AssertControlPosition("Date Picker", targetPoint);

                // Drag and drop the image Control
                page.LeftSideBar.ToolBox.NodeTree.Expand("Images").Click("Image");
                // The container is looked up again before each drop, so cell coordinates come from
                // a fresh lookup after the previous drop changed the grid.
                container = page.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                targetPoint = container.GetCellCoordinates(2, 2);
                page.LeftSideBar.ToolBox.DragAndDrop("Image", container, targetPoint);
                container.AssertControlPosition("Image", targetPoint);

                // Drag and drop the Post Back Button  Control
                page.LeftSideBar.ToolBox.NodeTree.Expand("Actions").Click("Post Back Button");
                container = page.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                targetPoint = container.GetCellCoordinates(3, 1);
                page.LeftSideBar.ToolBox.DragAndDrop("Post Back Button", container, targetPoint);
                container.AssertControlPosition("Post Back Button", targetPoint);

                // Drag and drop the Data Repeater  Control
                page.LeftSideBar.ToolBox.NodeTree.Expand("User Controls").Click("Data Repeater");
                container = page.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                targetPoint = container.GetCellCoordinates(3, 2);
                page.LeftSideBar.ToolBox.DragAndDrop("Data Repeater", container, targetPoint);
                container.AssertControlPosition("Data Repeater", targetPoint);
            }, forceReset: false);
        }

        /// <summary>
        /// <para>Verifics children size mode and scroll bar of a vertical stack control whiling drag-drop control into Vertical Stack </para>
        /// <para>Verified Scenario:</para>
        /// <para>Add multiple controls, Children size mode as Fit, Show scroll bar as always, verify the control are fit the container and
        /// scroll bar should be always visible</para>
        /// <para>Add controls more than the container space, fit children size and Show scroll bar as none, it should no show scroll bar
        /// but need to verify control is visible out of the container</para>
        /// <para>Add controls more than a container space, expand children then scroll. should show scrollbar.</para>
        /// </summary>
        [Test]
        public void DragDropOnVerticalStack()
        {
            // The user context is captured outside the browser lambda and used later to read the
            // saved form from configuration storage.
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            // Stays null until the saved surface has been read, which is what the finally block
            // checks before cleaning up.
            FormSurface formSurface = null;
            WebTestRunner.RunTest((driver) =>
            {
                FormDesigner formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, VERTICAL_STACK_FORM_ID);
                formDesigner.WaitUntilSpinnerGone();

                // If anything fails before the surface is read, formSurface is still null and the
                // finally block skips ClearVerticalStack.
                try
                {
                    //Adding control in verticalStackWithScrollBar Vertical stack
                    SilverVerticalStack verticalStack = formDesigner.GetContainerById<SilverVerticalStack>("deec1fcc-5264-4eb4-88c2-afae01901374");

                    // Four controls go into the first stack; addedControls collects every name
                    // dragged across all three stacks (4 + 2 + 3 = 9) for the final comparison
                    // with the saved surface.
                    var expectedControl = new List<string>()
                {
                    "Drop Down List","Image", "Data Repeater","Merge Editor"
                };
                    var addedControls = new List<string>();
                    addedControls.AddRange(expectedControl);
                    // The loop bound uses expectedControl.Count while indexing this array; both
                    // come from the same list, so their lengths match.
                    string[] controlToDrag = expectedControl.ToArray();

                    // adding more controls in verticalStackWithScrollBar Vertical stack, so that verticalStack displays vertical scrollbar
                    for (int i = 0; i < expectedControl.Count; i++)
                    {
                        // Each control is dropped with the same point (100, 100) and the trailing
                        // true flag, which the inline comment describes as an out-of-container
                        // target.
                        formDesigner.LeftSideBar.ToolBox.DragAndDrop(controlToDrag[i], verticalStack, new Point(100, 100), true); // out of container target
                    }
                    // After four drops the first stack must show a vertical scroll bar.
                    FrameworkUnitTestAssertion.Assert(verticalStack.HasVerticalScrollBar(),"Fail: Expected scroll bar on verticalStackWithScrollBar, but no scrollbar displayed.");

                    // Adding controls to the verticalStackWithOutScrollBar. Result will be, all controls visible and no scroll bar should be displayed.
                    SilverVerticalStack verticalStack2 = formDesigner.GetContainerById<SilverVerticalStack>("453da89a-8b61-48a6-849c-89f6c4f4d67d");
                    // expectedControl is replaced with a new list; addedControls is unaffected
                    // because AddRange copied the earlier names into it.
                    expectedControl = new List<string>()
                {
                "Check Box","List Box"
                };
                    controlToDrag = expectedControl.ToArray();
                    addedControls.AddRange(expectedControl);


                    for (int i = 0; i < expectedControl.Count; i++)
                    {
                        formDesigner.LeftSideBar.ToolBox.DragAndDrop(controlToDrag[i], verticalStack2, new Point(100, 100),true); // out of container target
                    }

                    // The second stack must show no scroll bar after its two drops, and
                    // AssertRemainingSpaces with 0 requires it to have no remaining space.
                    FrameworkUnitTestAssertion.Assert(!verticalStack2.HasVerticalScrollBar(), "Fail: Expected no scroll bar on verticalStackAsFitChildren, but scrollbar displayed.");
                    verticalStack2.AssertRemainingSpaces(0, "Fail: verticalStackAsFitChildren has some remaining spaces.");

                    // The third stack gets three controls and must both show a scroll bar and
                    // report zero remaining space.
                    SilverVerticalStack verticalStack3 = formDesigner.GetContainerById<SilverVerticalStack>("b68aa213-1b30-4d95-991d-77f212b32460");
                    expectedControl = new List<string>(){
                "Check Box List", "Compact Merge Editor","Mixed Type Repeater Control"
            };
                    controlToDrag = expectedControl.ToArray();
                    addedControls.AddRange(expectedControl);

                    for (int i = 0; i < expectedControl.Count; i++)
                    {
                        formDesigner.LeftSideBar.ToolBox.DragAndDrop(controlToDrag[i], verticalStack3, new Point(100, 100), true);
                    }
                    FrameworkUnitTestAssertion.Assert(verticalStack3.HasVerticalScrollBar(), "Fail: Expected scroll bar on verticalStackAsExpandChildrenThenScroll, but no scrollbar displayed.");
                    verticalStack3.AssertRemainingSpaces(0, "Fail: verticalStackAsExpandChildrenThenScroll has some remaining spaces.");

                    // Close and check data based of drag-drop controls
                    formDesigner.Header.Close();

                    ElementRegistrationDialog dialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    dialog.Save();
                    // The spinner wait lets the save finish before the stored bytes are read back.
                    formDesigner.WaitUntilSpinnerGone();
                   // The stored configuration bytes for the form id are fetched with the captured
                   // user context, parsed into a FormSurface, and flattened by GetAllControls into
                   // the result compared with addedControls.
                   var byteArray = ConfigurationStorageService.Instance.GetConfigurationData(userContext, VERTICAL_STACK_FORM_ID);
                   formSurface = FormSurfaceHelpers.ReadSurface(byteArray, VERTICAL_STACK_FORM_ID);
                    var result = FormSurfaceHelpers.GetAllControls(formSurface);


                    FrameworkUnitTestAssertion.Assert(addedControls.Except(result).Count() != 0, "Fail: Drag and drop doesn't perform correctly on vertical stack when Children size mode as Scroll ");
                }
                finally
                {
                    // The surface that was read back is passed to ClearVerticalStack, and only
                    // when that read happened.
                    if (formSurface != null) ClearVerticalStack(formSurface);
                }

            }, forceReset: false);
        }

    }
}
