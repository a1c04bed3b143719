/*
 * Runs browser-driven NUnit tests against a page designer. Each test runs inside
 * WebTestRunner.RunTest, which hands its lambda a Selenium driver. Every test opens the same
 * designer page and waits for the spinner to clear. It then takes the root SilverGrid and drops
 * named toolbox controls into grid cells, pairing names and cells by list index, and asserts that
 * each control lands where it was dropped. Four tests go further: deleting controls from the grid,
 * editing the last-dropped control's properties, or editing a rich text control on a second page,
 * checking for error dialogs, validation warnings and saved values.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium.Remote;
using Torsanix.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    [TestFixture]
    public partial class PageDesignerWebTest : BaseUnitTest
    {
        #region Controls Coverage

        /// <summary>
        /// Drops the four action-bar controls into the first four cells of row 1 and checks only
        /// where each one lands.
        /// </summary>
        [Test]
        public void ActionControl()
        {
            // RunTest supplies the Selenium driver that every page object in this lambda is built
            // on, so all steps of the test must stay inside this callback.
            WebTestRunner.RunTest((driver) =>
            {
                // Signs in with the admin account and opens the designer page named by
                // PAGE_DESIGNER_FOLDER_ID and PAGE_ID.
                PageDesigner designer = new PageDesigner(driver,
                    PAGE_DESIGNER_FOLDER_ID, PAGE_ID, "admin@company.example", "<ADMIN_PASSWORD>");

                // The grid and toolbox are queried next, so the load spinner has to be gone first
                // or lookups can hit a half-built designer.
                designer.WaitUntilSpinnerGone();

                // GRID_ROOT_CONTAINER_ID picks the page's root grid, which is both the drop target
                // and the object that turns cell pairs into points.
                SilverGrid grid = designer.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                // Entries are (column, row) pairs matched to control names by index: controls[0]
                // goes to (1, 1) and controls[3] to (4, 1).
                List<(int Col, int Row)> coordinates = new List<(int Col, int Row)>
                {
                    (1, 1), (2, 1), (3, 1), (4, 1)
                };

                // These strings are passed to DragAndDrop and AssertControlPosition as the toolbox
                // captions, so they must match the toolbox text.
                List<string> controls = new List<string>
                {
                    "Folder Actions Bar", "Actions Bar", "Report Actions Bar","Folder Actions"
                };

                // The array holds the same names in the same order as the list, and the loop
                // indexes it in place of the list.
                var names = controls.ToArray();

                // The bound is controls.Count, so coordinates needs at least that many entries; a
                // shorter list throws ArgumentOutOfRangeException at coordinates[i].
                for (int i = 0; i < controls.Count; i++)
                {
                    var position = coordinates[i];
                    // The resulting Point is used twice, as the drop target and as the expected
                    // position in the assert, so both refer to the same cell.
                    Point locationInGrid = grid.GetCellCoordinates(position.Col, position.Row);
                    designer.LeftSideBar.ToolBox.DragAndDrop(names[i], grid, locationInGrid, true);
                    // Each drop is checked before the next one starts, so a bad placement fails
                    // the test at that control rather than after all drops.
                    grid.AssertControlPosition(names[i], locationInGrid);
                }
            });
        }

        /// <summary>
        /// Drops 27 data controls over seven columns: rows 1 to 3 are full and row 4 reaches column
        /// 6. It then deletes two controls by two different routes, the context menu and the delete
        /// button, and checks that each cell empties with no error dialog.
        /// </summary>
        [Test]
        public void DataControl()
        {
            // All steps, including both deletions, share the one driver given here.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the same designer page as the other tests in this region.
                PageDesigner designer = new PageDesigner(driver,
                    PAGE_DESIGNER_FOLDER_ID, PAGE_ID, "admin@company.example", "<ADMIN_PASSWORD>");

                // Waits for the page to finish loading before the grid lookup.
                designer.WaitUntilSpinnerGone();

                // The root grid is the target for all 27 drops.
                SilverGrid grid = designer.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                // Exactly 27 cells, one per name below, in row-major order: index 1 is (2, 1) and
                // index 2 is (3, 1), the two cells the deletion checks use.
                List<(int Col, int Row)> coordinates = new List<(int Col, int Row)>
                {
                    (1, 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 1), (7, 1),
                    (1, 2), (2, 2), (3, 2), (4, 2), (5, 2), (6, 2), (7, 2),
                    (1, 3), (2, 3), (3, 3), (4, 3), (5, 3), (6, 3), (7, 3),
                    (1, 4), (2, 4), (3, 4), (4, 4), (5, 4), (6, 4)
                };

                // Order matters here. 'Date Range Filter' at index 1 lands on (2, 1) and 'Folder
                // Activity Panel' at index 2 lands on (3, 1), and the later asserts look for
                // component names at those cells.
                List<string> controls = new List<string>
                {
                    "AppStore", "Date Range Filter", "Folder Activity Panel", "Designer Folder Viewer",
                    "Image Folder Viewer", "Image Viewer", "Service Catalog",
                    "System Information", "Current Time", "Current User", "Data Label", "Image [Folder Data]",
                    "Rich Textbox", "Save Button", "Text Box",
                    "Assignments Viewer", "Folder Header Data", "Folder Horizontal Timeline", "Folder Timeline Gauge",
                    "Resources View", "State Label", "State Timeline", "Tag Browser", "Tags View",
                    "Google Map Search", "Google Search", "Page Data Viewer"
                };

                // The loop reads names by the same index it uses for coordinates.
                var names = controls.ToArray();

                //Drag & Drop all controls.
                for (int i = 0; i < controls.Count; i++)
                {
                    // Index i picks the cell paired with names[i].
                    var position = coordinates[i];
                    Point locationInGrid = grid.GetCellCoordinates(position.Col, position.Row);
                    // Every drop in this fixture passes true as the last argument.
                    designer.LeftSideBar.ToolBox.DragAndDrop(names[i], grid, locationInGrid, true);
                    // Placement is asserted right after each drop, before the deletion steps
                    // begin.
                    grid.AssertControlPosition(names[i], locationInGrid);
                }

                //Verifying Date Range Filter Part is present on cell (2 , 1).
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(grid.IsControlPresentByComponentName("DateRangeFilterPart", 2, 1, true),
                    "Fail: Cell on coordinate (2 , 1) from where the control is expected");

                //Deleting Date Range Filter Part from cell (2, 1).
                grid.ContextClickOnCell(2, 1);
                // The context click on (2, 1) has to come first so the menu exists, and this page
                // object wraps the menu that click opened.
                ContextMenu contextMenu = new ContextMenu(driver);
                // Delete removes the control at (2, 1). The next assert checks that cell with the
                // expected-presence flag set to false.
                contextMenu.ClickOnAction("Delete");

                //Verifying Date Range Filter Part is deleted from page, designer from cell (2, 1).
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(grid.IsControlPresentByComponentName("DateRangeFilterPart", 2, 1, false),
                  "Fail: Cell on coordinate (2 , 1) from where the control is deleted is expected to be empty");

                //Asserting there is no error dialog after deleting Date Range Filter Part.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(designer.GetErrorDialog(TimeSpan.FromSeconds(5)) == null,
                    "Getting error dialog when deleting Date Range Filter Part from page designer. " +
                    $"Error: '{designer.GetErrorDialog()?.GetErrorDetails()}'");

                //Verifying Folder Time-line Silver Part is present on cell (3 , 1).
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(grid.IsControlPresentByComponentName("FolderTimelineSilverPart", 3, 1, true),
                    "Fail: Cell on coordinate (3 , 1) from where the control is expected");

                //Deleting Folder Time-line Silver Part from cell (3 , 1) with Delete Button.
                grid.DeleteControlClickOnCell(3, 1);

                //Verifying Folder Time-line Silver Part is deleted from page, designer from cell (3, 1).
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(grid.IsControlPresentByComponentName("FolderTimelineSilverPart", 3, 1, false),
                  "Fail: Cell on coordinate (3 , 1) from where the control is deleted is expected to be empty");

                //Asserting there is no error dialog after deleting Folder Time-line Silver Part.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(designer.GetErrorDialog(TimeSpan.FromSeconds(5)) == null,
                    "Getting error dialog when deleting Folder Time-line Silver Part from page designer. " +
                    $"Error: '{designer.GetErrorDialog()?.GetErrorDetails()}'");
            });
        }

        /// <summary>
        /// Drops 18 controls onto the shared page, then moves to a second designer page that holds
        /// a saved rich text control. It edits that control's Rich Text property through a dialog
        /// and checks that the new value reaches the rendered control.
        /// </summary>
        [Test]
        public void OtherControl()
        {
            // Both designer pages in this test are opened on this one driver.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the shared designer page for the drag-and-drop part.
                PageDesigner designer = new PageDesigner(driver,
                    PAGE_DESIGNER_FOLDER_ID, PAGE_ID, "admin@company.example", "<ADMIN_PASSWORD>");

                // Waits for loading before the grid is looked up.
                designer.WaitUntilSpinnerGone();

                // The root grid receives the 18 drops.
                SilverGrid grid = designer.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                // Holds 19 cells but only 18 names follow. Because the loop runs on
                // controls.Count, (5, 3) is never used.
                List<(int Col, int Row)> coordinates = new List<(int Col, int Row)>
                {
                    (1, 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 1), (7, 1),
                    (1, 2), (2, 2), (3, 2), (4, 2), (5, 2), (6, 2), (7, 2),
                    (1, 3), (2, 3), (3, 3), (4, 3), (5, 3)
                };

                // Eighteen names fill the first 18 cells in order, ending with 'JSTextBoxControl'
                // at (4, 3).
                List<string> controls = new List<string>
                {
                   "Case Editor", "Runtime Case",
                    "Simple Tile", "Simple Tiles", "Form Tile", "Diagram Tile", "Flow Run Part",
                    "Run Assignments", "View Flow",
                    "Add Comment", "Add Document", "Display HTML", "Folder Viewer",
                    "Label", "Rich Text Display",  "Scratch Pad", "StyledJSTextBoxControl", "JSTextBoxControl"
                };

                // The loop reads from this array.
                var names = controls.ToArray();

                //Drag & Drop all controls.
                for (int i = 0; i < controls.Count; i++)
                {
                    // Index i pairs each name with its cell.
                    var position = coordinates[i];
                    Point locationInGrid = grid.GetCellCoordinates(position.Col, position.Row);
                    designer.LeftSideBar.ToolBox.DragAndDrop(names[i], grid, locationInGrid, true);
                    // Each control's position is checked right after it is dropped.
                    grid.AssertControlPosition(names[i], locationInGrid);
                }

                //Navigating to Rich Text Part
                designer = new PageDesigner(driver, "3c835d2c-a6ae-11e8-9c3a-902b34b3f4ae",
                  "685563ce-a6ae-11e8-9c3a-902b34b3f4ae", "admin@company.example", "<ADMIN_PASSWORD>");
                // The Explorer panel has to be shown before its node tree can be waited on and
                // clicked.
                designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                // Clicking before the tree has loaded could miss the node, so the wait comes
                // first.
                designer.LeftSideBar.Explorer.NodeTree.WaitForTreeLoading();
                // Node captions read 'Name [Type]'. Clicking this one selects the control so its
                // properties load in the right side bar.
                designer.LeftSideBar.Explorer.NodeTree.Click("RichTextPartAsDisabled [RichTextPart]");
                // GetEditorByDataLabel reads the properties just loaded for this selection, so the
                // panel has to finish loading first.
                designer.RightSideBar.WaitForLoading();

                //Editing Rich Text property
                RichTextInputEditor richTextEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<RichTextInputEditor>("Rich Text");
                // Opens the dialog that the next line wraps by its title, 'Rich Text Input'.
                richTextEditor.OpenRichTextDialog();

                //Verifying Rich Text Input opens up with existing text.
                RichTextInputDialog richTextInputDialog = new RichTextInputDialog(designer, "Rich Text Input");
                // The dialog is expected to open showing the value already stored on the control.
                string actualText = richTextInputDialog.RichText.GetValue();
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(actualText == "Disabled Rich Text Display",
                    $"Fail: Not getting expected text on 'Rich Text Input' dialog, expected text as 'Disabled Rich Text Display' but getting '{actualText}'");

                //Enter & submit with new text on 'Rich Text Input' dialog & asserting new text is present after entering new text.
                string newText = "Entering New Text";
                // Replaces the stored text in the dialog field.
                richTextInputDialog.RichText.SetValue(newText);
                // Reading the value back before OK checks the dialog field itself, apart from
                // whether the value is later saved.
                actualText = richTextInputDialog.RichText.GetValue();
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(actualText == newText,
                    $"Fail: Not getting expected text on 'Rich Text Input' dialog after entering value as '{newText}', but getting '{actualText}'");

                //Pressing Ok on 'Rich Text Input' dialog and asserting dialog get closed.
                richTextInputDialog.OK();
                // This confirms that OK dismissed the dialog. The spinner wait after it lets the
                // designer apply the change before the control is read.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(richTextInputDialog.IsDialogClosed(),
                    $"Fail: 'Rich Text Input' dialog does not get closed after clicking on the 'OK' button.");
                // The control is read next, so the update must finish first.
                designer.WaitUntilSpinnerGone();

                //Asserting newly entered text is present on control
                RichTextPart control = designer.GetComponentByID<RichTextPart>("27641f15-5683-459d-be38-556e4733f6aa");
                // The control is fetched by its component ID rather than by cell, and it must be
                // loaded before its Text is read.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(control.IsLoaded, "Fail: Rich Text Display control is not loaded on the page designer.");

                // Text should now equal the string entered in the dialog, which shows that OK
                // carried the value from the property to the rendered control.
                actualText = control.Text;
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(actualText == newText,
                    $"Fail: RichTextPart control does not has the expected text after giving new static text to it, expected '{newText}' but getting '{actualText}'.");
            });
        }

        /// <summary>
        /// Drops ten layout containers starting in column 2, then opens the Rows editor of the
        /// selected Grid Layout. It checks how each 'Resize type' choice shows or hides the MinSize
        /// field.
        /// </summary>
        [Test]
        public void LayoutControls()
        {
            // The dialog checks below run on the same driver as the drops.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the shared designer page.
                PageDesigner designer = new PageDesigner(driver,
                    PAGE_DESIGNER_FOLDER_ID, PAGE_ID, "admin@company.example", "<ADMIN_PASSWORD>");

                // Waits for loading before the grid is looked up.
                designer.WaitUntilSpinnerGone();

                // The root grid receives all ten containers.
                SilverGrid grid = designer.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);


                // Starts at column 2, not 1: eight cells on row 1, then (2, 2) and (3, 2), ten in
                // all to match the ten names.
                List<(int Col, int Row)> coordinates = new List<(int Col, int Row)>
                {
                    (2, 1), (3, 1), (4, 1), (5, 1), (6, 1), (7, 1), (8, 1), (9, 1),
                    (2,2), (3, 2)
                };

                // 'Grid Layout' comes last, so it is the control left selected after the loop and
                // the one whose Rows property is edited below.
                List<string> controls = new List<string>
                {
                   "Horizontal Split Panel", "Vertical Split Panel", "Scroll Panel", "Header Container",
                   "Canvas", "Vertical Stack", "Horizontal Stack", "Tab Container",
                    "Responsive Grid", "Grid Layout"
                };

                // The loop indexes this array.
                var names = controls.ToArray();

                //Drag & Drop all controls.
                for (int i = 0; i < controls.Count; i++)
                {
                    // Index i pairs each container with its cell.
                    var position = coordinates[i];
                    Point locationInGrid = grid.GetCellCoordinates(position.Col, position.Row);
                    designer.LeftSideBar.ToolBox.DragAndDrop(names[i], grid, locationInGrid, true);
                    grid.AssertControlPosition(names[i], locationInGrid);
                }

                // The properties panel has to finish loading for the last-dropped control before
                // its editors are looked up.
                designer.RightSideBar.WaitForLoading();

                //Verifying default value of 'Resize type' is 'Resize' when set 'Rows' property of Grid Layout.
                LayoutEntityEditor rowsEntityEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<LayoutEntityEditor>("Rows");
                // Opens entry 0 of the Rows list, which brings up the 'Edit Rows' dialog wrapped
                // on the next line.
                rowsEntityEditor.Edit(0);

                // The page object is told that the dialog has Cancel and Delete buttons alongside
                // its property grid.
                PropertyGridDialog dialog = new PropertyGridDialog(designer, "Edit Rows", CancelButton: true, DeleteButton: true);
                ComboEditor resizeTypeCombo = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Resize type");
                // A new row's Resize type is expected to default to 'Resize'.
                string currentValue = resizeTypeCombo.GetCurrentValue();
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(currentValue == "Resize",
                    "Fail: 'Resize' is not selected as default type for row of grid layout.");

                //Asserting 'MinSize' field is present when Resize option is selected as 'Resize type'.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.HasEditorByDataLabelWithWait("MinSize", 5, true),
                    "Fail: 'MinSize' field is not displayed when 'Resize' is selected as 'Resize type' property for row of grid layout.");

                //Selecting  'Grow' as Resize type & asserting 'MinSize' field is not Present when Grow option is selected as 'Resize type'.
                resizeTypeCombo.ClickOnDropDownButton();
                // The list must show exactly three options. Resize, Grow and Fixed are the three
                // this test uses.
                resizeTypeCombo.AssertListItemsCount(3, "Fail: Not getting expected count of items under 'Resize type' property list for row of grid layout.", 5);
                // Choosing Grow rebuilds the property grid. The spinner wait lets that finish,
                // because the MinSize check after it uses no wait and would otherwise see the old
                // grid.
                resizeTypeCombo.SelectItem("Grow");
                dialog.WaitUntilSpinnerGone();
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(!dialog.PropertyGrid.HasEditorByDataLabel("MinSize"),
                    "Fail: 'MinSize' field is displayed even when 'Grow' is selected as 'Resize type' property for row of grid layout.");

                //Selecting  'Fixed' as Resize type & asserting 'MinSize' field is present when Fixed option is selected as 'Resize type'.
                resizeTypeCombo.ClickOnDropDownButton();
                // Fixed, like Resize, should bring MinSize back, so the check after it waits for
                // the editor to reappear rather than testing once.
                resizeTypeCombo.SelectItem("Fixed");
                dialog.WaitUntilSpinnerGone();
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.HasEditorByDataLabelWithWait("MinSize", 5, true),
                    "Fail: 'MinSize' field is not displayed when 'Fixed' is selected as 'Resize type' property for row of grid layout.");
            });
        }

        /// <summary>
        /// Drops nine navigation controls, from (2, 1) through (9, 1) and then (2, 2), and checks
        /// only where each one lands.
        /// </summary>
        [Test]
        public void NavigationControls()
        {
            WebTestRunner.RunTest((driver) =>
            {
                PageDesigner designer = new PageDesigner(driver,
                    PAGE_DESIGNER_FOLDER_ID, PAGE_ID, "admin@company.example", "<ADMIN_PASSWORD>");

                designer.WaitUntilSpinnerGone();

                SilverGrid grid = designer.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                // Nine cells match the nine names below.
                List<(int Col, int Row)> coordinates = new List<(int Col, int Row)>
                {
                    (2, 1), (3, 1), (4, 1), (5, 1), (6, 1), (7, 1), (8, 1), (9, 1),
                    (2,2)
                };

                // Each name must match its toolbox caption.
                List<string> controls = new List<string>
                {
                   "Folders Bar", "Incremental Search", "Navigate To Folder", "Navigate To Parent Folder",
                   "Navigate To Parent Process", "Navigation Tree Part", "Open URL",
                    "Refresh Page", "Run Flow"
                };

                var names = controls.ToArray();

                //Drag & Drop all controls.
                for (int i = 0; i < controls.Count; i++)
                {
                    // Index i pairs each name with its cell.
                    var position = coordinates[i];
                    Point locationInGrid = grid.GetCellCoordinates(position.Col, position.Row);
                    designer.LeftSideBar.ToolBox.DragAndDrop(names[i], grid, locationInGrid, true);
                    grid.AssertControlPosition(names[i], locationInGrid);
                }
            });
        }

        /// <summary>
        /// Drops 20 report and chart controls, then checks that the last one, Report Viewer, is
        /// selected. It also checks that its 'No Data Message' property warns past 500 characters
        /// and that the stored value is cut to 500 once the control is selected again.
        /// </summary>
        [Test]
        public void ReportAndChartControl()
        {
            WebTestRunner.RunTest((driver) =>
            {
                PageDesigner designer = new PageDesigner(driver,
                    PAGE_DESIGNER_FOLDER_ID, PAGE_ID, "admin@company.example", "<ADMIN_PASSWORD>");

                designer.WaitUntilSpinnerGone();

                SilverGrid grid = designer.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                // Holds 22 cells for 20 names. With the loop bound to controls.Count, index 19
                // ('Report Viewer') lands on (4, 3) and the last two cells stay unused.
                List<(int Col, int Row)> coordinates = new List<(int Col, int Row)>
                {
                    (1, 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 1), (7, 1), (8, 1),
                    (1, 2), (2, 2), (3, 2), (4, 2), (5, 2), (6, 2), (7, 2), (8, 2),
                    (1, 3), (2, 3), (3, 3), (4, 3), (5, 3), (6, 3)
                };

                // 'Report Viewer' must stay last, because the Name assert below expects it to be
                // the selected control after the drops.
                List<string> controls = new List<string>
                {
                   "Report Actions Bar", "Rich Text Report Viewer",
                    "Text Report Viewer", "Entity Scroller", "Matrix", "Win Loss Bars",
                    "Areas", "Bars", "Bubbles",  "Bullets", "Chart Legend", "Columns", "Dots",
                    "Lines", "Mixed Bars", "Pie", "Ring", "Simple Bars", "Stacked Bars", "Report Viewer"
                };

                var names = controls.ToArray();

                //Drag & Drop all controls.
                for (int i = 0; i < controls.Count; i++)
                {
                    var position = coordinates[i];
                    Point locationInGrid = grid.GetCellCoordinates(position.Col, position.Row);
                    designer.LeftSideBar.ToolBox.DragAndDrop(names[i], grid, locationInGrid, true);
                    grid.AssertControlPosition(names[i], locationInGrid);
                }

                // The properties panel has to load for the last-dropped control before the Name
                // editor is read.
                designer.RightSideBar.WaitForLoading();

                //Asserting control is selected after dragging & dropping it.
                StringEditor nameEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");

                // Allows a limit of 10 for the Name field to read 'ReportViewerPart', which shows
                // that the dropped Report Viewer is the selected control.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("ReportViewerPart", 10),
                    $"Fail: Not getting expected value for name property of Report Viewer after dragging and dropping it, expected 'ReportViewerPart' but getting {nameEditor.Text}");

                //Verifying there is no 'No Data Message' warning validation is no present after dragging and dropping the control.
                designer.RightSideBar.Properties.Search.Text = "NoDataMessage";
                // The search text filters the property list, and this wait lets the filter apply
                // before the editor is looked up.
                designer.RightSideBar.WaitForLoading();
                StringEditor noDataMessageEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("No Data Message");

                // A fresh drop should carry no warning. The five-second window gives a late
                // warning time to appear before this check passes.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(!noDataMessageEditor.Validation.HasWarningValidations(TimeSpan.FromSeconds(5)),
                    $"Fail: Warning validation is displayed on 'No Data Message' property of Report Viewer after dragging and dropping it.");

                //Entering more than 500 characters on 'No Data Message' property of Report Viewer control and asserting warning validation is displayed.
                string text = @"Decisions operates on modern browser technologies that are capable of HTML5 and CSS3. Decisions does not have browser specific considerations, but we only certify the Designer Studio against IE and Chrome due to their prevalence in the business community. Decisions operates on modern browser technologies that are capable of HTML and CSS. Decisions does not have browser specifics considerations, but we only certify the Designer Studio against IE and Chrome due to their prevalence in the business community.";
                // Clearing first leaves only the long text in the field, so its length alone
                // decides whether the warning shows.
                noDataMessageEditor.Clear();
                // The text has to be longer than 500 characters, both to trigger the warning and
                // because Substring(0, 500) below throws ArgumentOutOfRangeException on a shorter
                // string.
                noDataMessageEditor.Text = text;

                // The warning is checked straight after typing, while the over-long value is still
                // in the field.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(noDataMessageEditor.Validation.HasWarningValidations(),
                    $"Fail: Warning validation is not displayed on 'No Data Message' property of Report Viewer after passing value to it with character more than 500.");

                // Besides the presence of a warning, its exact message text is also required.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(noDataMessageEditor.Validation.HasValidationWithMessage("Maximum 500 characters are allowed, More than that will be clipped"),
                    $"Fail: Correct Warning validation message is not displayed on 'No Data Message' property of Report Viewer after passing value to it with character more than 500.");

                // Checks the warning's outline around the editor: yellow and white as CSS rgba
                // strings, given in the background-then-border order of the method name.
                noDataMessageEditor.Validation.AssertBackgroundAndBorderColor(ValidationOutline.Surround, "rgba(255, 255, 0, 1)", "rgba(255, 255, 255, 1)");

                //Selecting Surface. 
                designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                // The tree has to load before the Surface node can be checked and clicked.
                designer.LeftSideBar.Explorer.NodeTree.WaitForTreeLoading();
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Surface"),
                  $"Fail: 'Surface' node is not present under 'Explorer'.");
                // Selecting Surface moves the selection away from the Report Viewer, so selecting
                // the viewer again reloads its property from what was stored.
                designer.LeftSideBar.Explorer.NodeTree.Click("Surface");

                //Asserting the control is selected using Explorer Node Tree.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("ReportViewerPart [ReportViewerPart]"),
                  $"Fail: 'ReportViewerPart [ReportViewerPart]' node is not present under 'Explorer'.");
                // Selecting the viewer again through the Explorer brings its properties back into
                // the right side bar.
                designer.LeftSideBar.Explorer.NodeTree.Click("ReportViewerPart [ReportViewerPart]");

                //Asserting the 'No Data Message' property value present is truncated to 500 characters.
                designer.RightSideBar.WaitForLoading();
                // The search filter is set again because the properties panel reloads for the new
                // selection.
                designer.RightSideBar.Properties.Search.Text = "NoDataMessage";
                designer.RightSideBar.WaitForLoading();
                // The editor is looked up again, because the earlier reference belongs to the
                // panel as it was before the selection changed.
                noDataMessageEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("No Data Message");
                // Once the value is reloaded, the warning is expected to be gone.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(!noDataMessageEditor.Validation.HasWarningValidations(TimeSpan.FromSeconds(5)),
                    $"Fail: Warning validation is still displayed on 'No Data Message' property of Report Viewer when selecting surface then again selecting it after passing value to it with character greater than 500.");

                // The expected value is the first 500 characters of the entered text. For example,
                // a 520-character input should read back as its first 500.
                string clippedText = text.Substring(0, 500);
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(noDataMessageEditor.MatchTextWithWait(clippedText, 10),
                    $"Fail: Not getting expected value on 'No Data Message' property of Report Viewer when selecting surface then again selecting it after passing value to it with character greater than 500, expected '{clippedText}' but getting {noDataMessageEditor.Text}");
            });
        }
        #endregion
    }
}
