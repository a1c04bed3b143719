/*
 * UI tests that drive three property-grid editors in a browser: a grid popup editor, a color
 * picker and a type picker. Each test runs inside WebTestRunner.RunTest, opens the "Editors Test"
 * dialog from the 'Editor Test' folder action, and fills one editor. It then saves the record and
 * reopens it to check that the value was stored, then changes or clears the value again. The
 * record's Name is the entityName string, and a finally block passes that same string to
 * DeleteCreatedEntity so the row is removed even when an assertion fails. Editors and dialogs are
 * fetched again after every action that waits on a spinner, so later steps read the page as it is
 * after that action.
 */
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor;
using TorveNor.Design.Properties.Attributes;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.ConfigurationStorage.Attributes;
using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web.Editors
{
    [TestFixture]
    public partial class EditorsWebTest : BaseUnitTest
    {
        /// <summary>
        /// Follows one grid popup editor through this cycle: define a new account, save, reopen
        /// from the report viewer, pick an existing account instead, save again, reopen, then
        /// clear. Here entityName is both the record's Name and the data label of the grid popup
        /// editor. This test opens the dialog by clicking the folder action itself instead of
        /// calling OpenEditorTestDialog, so it can also check the Name validation.
        /// </summary>
        [Test]
        public void ComplexTypeGridPopupEditorTest()
        {
            // All browser work happens inside this lambda on the driver supplied by RunTest.
            WebTestRunner.RunTest((driver) =>
            {
                // Checking simple grid popup editor.
                string entityName = "ComplexTypeGridPopupEditor";

                // The try/finally makes DeleteCreatedEntity run after a failed assertion too.
                // Without it, a leftover row with this Name could make IsRowPresent pass in a
                // later run before anything is saved.
                try
                {
                    // The home page is opened on the editors test folder's view, and the test
                    // waits up to 20 seconds for the portal spinner before touching the action
                    // bar.
                    var homePage = new HomePage(driver, "EDITORS-TEST-FOLDER", "Folder View");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(20));

                    // Click on 'Editor Test' folder's action to open Editors Test dialog to check validation.
                    var actionBar = new PortalActionsBar(homePage);
                    // Clicks the "Editor Test" action, listed under "All" in the Secondary action
                    // category, which opens the "Editors Test" property grid dialog.
                    actionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Editor Test");

                    // Check validation message when folder's action is clicked.
                    var propertyGridDialog = new PropertyGridDialog(homePage, "Editors Test", true, true);
                    // The flag is set on this dialog object before any editor lookup. It is set
                    // again on every new PropertyGridDialog below, because each new object starts
                    // without it.
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;
                    var name = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    // A freshly opened dialog must already show the required-field message while
                    // Name is empty.
                    FrameworkUnitTestAssertion.Assert(name.Validation.HasValidationWithMessage("Name is Required"), $"Fail: 'Name is Required' Validation is not displayed on 'Name' property when opening 'Editors Test' dialog.");

                    // Check validation message gets removed when entering text in 'Name' property.
                    name.Text = entityName;
                    // Waits for the validation to disappear instead of checking once, since it
                    // goes away only after the typed text is processed.
                    FrameworkUnitTestAssertion.Assert(name.Validation.WaitUntilAllValidationsGone(), $"Fail: 'Name' property has value then also validation is displayed on it.");

                    // Open Define Dialog
                    GridPopupEditor gridPopupEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>(entityName);
                    // PickValue opens the Pick Or Define dialog. The spinner wait comes first so
                    // the PickOrDefineDialog below is built on a loaded dialog.
                    gridPopupEditor.PickValue();
                    propertyGridDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // The dialog has two halves: Define builds a new item from its own property
                    // grid, and Pick chooses an existing node from a tree.
                    PickOrDefineDialog pickOrDefineDialog = new PickOrDefineDialog(homePage);
                    name = pickOrDefineDialog.Define.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    string newEntityName = "TestAccount";
                    name.Text = newEntityName;
                    // Name and EmailAddress are both filled before Define is clicked. The popup
                    // editor later shows the EmailAddress value, not the Name.
                    StringEditor emailAddress = pickOrDefineDialog.Define.PropertyGrid.GetEditorByDataLabel<StringEditor>("EmailAddress");
                    string emailAddressText = "New@Test.Account";
                    emailAddress.Text = emailAddressText;
                    pickOrDefineDialog.Define.ClickOnDefineButton();
                    // A successful Define must close the Pick Or Define dialog and return to the
                    // Editors Test grid.
                    FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.IsDialogClosed(), $"Fail: 'Pick Or Define' dialog doesn't get closed when clicked on 'Define' button.");
                    propertyGridDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // Reopen form again to check that defined value gets shown on popup editor.
                    propertyGridDialog = new PropertyGridDialog(homePage, "Editors Test", true, true);
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;
                    gridPopupEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>(entityName);
                    // Value is the text the popup editor displays. For a defined item that text is
                    // the email address, which is why it is compared with emailAddressText and not
                    // newEntityName.
                    string defindeValue = gridPopupEditor.Value;
                    FrameworkUnitTestAssertion.Assert(defindeValue == emailAddressText, $"Fail: Defined value is not displayed on grid popup editor, expected value as '{emailAddressText}' but getting '{defindeValue}'");

                    // Save popup
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    // The submit is followed by a spinner wait so the closed-check below doesn't
                    // run while the save is still in progress.
                    propertyGridDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Editors Test' dialog does not get closed after clicking on 'OK' button");

                    // Check that entity is saved properly
                    homePage = new HomePage(driver);
                    // The report viewer part is located by its component ID and switched to grid
                    // mode before its GridView is queried for rows.
                    ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer of 'Testing Editor' folder is not loaded.");
                    // The row is found by entityName, the Name typed into the dialog, so its
                    // presence shows the record was saved.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(entityName),
                        $"Fail: '{entityName}' is not displayed on report viewer of 'Testing Editor' folder, editor's data doesn't save.");
                    // The "Edit Editor" row action opens the stored record in a dialog titled
                    // "Edit Form Editors", not "Editors Test".
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow(entityName, "Edit Editor");
                    reportViewer.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // Check that edition of saved value is working.
                    propertyGridDialog = new PropertyGridDialog(homePage, "Edit Form Editors", true, true);
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;
                    gridPopupEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>(entityName);
                    defindeValue = gridPopupEditor.Value;
                    // The define result must survive the save: the reopened editor still shows the
                    // email address.
                    FrameworkUnitTestAssertion.Assert(defindeValue == emailAddressText, $"Fail: Defined value is not displayed on grid popup editor when editing created entity, expected value as '{emailAddressText}' but getting '{defindeValue}'");
                    // Opening the popup again on the saved record must prefill the Define grid
                    // with the earlier Name and EmailAddress.
                    gridPopupEditor.PickValue();
                    propertyGridDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    pickOrDefineDialog = new PickOrDefineDialog(homePage);
                    name = pickOrDefineDialog.Define.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    FrameworkUnitTestAssertion.Assert(name.Text == newEntityName,
                        $"Fail: Entered entity name is not displayed inside 'Name' property on define property grid when editing created entity again, expected '{newEntityName}' but getting '{name.Text}'.");
                    emailAddress = pickOrDefineDialog.Define.PropertyGrid.GetEditorByDataLabel<StringEditor>("EmailAddress");
                    FrameworkUnitTestAssertion.Assert(emailAddress.Text == emailAddressText,
                        $"Fail: Entered email address is not displayed inside 'EmailAddress' property on define property grid when editing created entity again, expected '{emailAddressText}' but getting '{emailAddress.Text}'.");

                    // Clear empties the Define grid. Name is fetched again afterwards, and being
                    // empty brings back the same required-field message as on a fresh dialog.
                    pickOrDefineDialog.Define.Clear();
                    pickOrDefineDialog.WaitUntilSpinnerGone();
                    name = pickOrDefineDialog.Define.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    FrameworkUnitTestAssertion.Assert(name.Text == string.Empty,
                        $"Fail: 'Name' property is not getting empty when clearing define property grid by clicking on clear button, getting value as '{name.Text}'.");
                    FrameworkUnitTestAssertion.Assert(name.Validation.HasValidationWithMessage("Name is Required"),
                        $"Fail: 'Name is Required' Validation is not displayed on 'Name' property when making it empty by clicking on clear button.");
                    // The Pick half lists accounts under an "Accounts" node, which must be visible
                    // and already expanded without a click.
                    FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.Pick.TreeView.IsNodeVisible("Accounts", true, 5, false), $"Fail: 'Account' node is not displayed for 'Pick Account'.");
                    FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.Pick.TreeView.IsExpanded("Accounts", true), $"Fail: 'Accounts' node is not expanded by default for 'Pick Account'.");
                    // nodeName is an existing account under "Accounts". Picking it replaces the
                    // defined value in the popup editor.
                    string nodeName = "designer@vendor.example";
                    FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.Pick.TreeView.IsNodeVisible(nodeName, true, 5, false), $"Fail: '{nodeName}' node is not displayed when 'Account' node is expanded.");
                    pickOrDefineDialog.Pick.TreeView.Click(nodeName);
                    // The click must make this node the tree's selected node before Pick is
                    // pressed, so the Pick below uses this node.
                    FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.Pick.TreeView.SelectedNode == nodeName,
                        $"Fail: Expected node is not selected after clicking on it, expected node as selected '{nodeName}' nut getting '{pickOrDefineDialog.Pick.TreeView.SelectedNode}'");
                    pickOrDefineDialog.Pick.ClickOnPickButton();
                    // As with Define, a successful Pick closes the dialog and returns to the "Edit
                    // Form Editors" grid.
                    FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.IsDialogClosed(), $"Fail: 'Pick Or Define' dialog doesn't get closed when clicked on 'Pick' button.");
                    propertyGridDialog = new PropertyGridDialog(homePage, "Edit Form Editors", true, true);
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;
                    gridPopupEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>(entityName);
                    defindeValue = gridPopupEditor.Value;
                    // For a picked account the editor shows the node text itself, so the expected
                    // value is nodeName.
                    FrameworkUnitTestAssertion.Assert(defindeValue == nodeName, $"Fail: Picked value is not displayed on grid popup editor, expected value as '{nodeName}' but getting '{defindeValue}'");

                    // Save popup
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    // This second save, reload and reopen repeats the earlier steps, now checking
                    // that the picked account is stored instead of the defined one.
                    propertyGridDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Editors Test' dialog does not get closed after clicking on 'OK' button");

                    // Check that entity is saved properly
                    homePage = new HomePage(driver);
                    // Same report viewer component and grid-mode switch as before, on the newly
                    // wrapped home page.
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer of 'Testing Editor' folder is not loaded.");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(entityName),
                        $"Fail: '{entityName}' is not displayed on report viewer of 'Testing Editor' folder, editor's data doesn't save.");
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow(entityName, "Edit Editor");
                    reportViewer.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // Check that edition of saved value is working.
                    propertyGridDialog = new PropertyGridDialog(homePage, "Edit Form Editors", true, true);
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;
                    gridPopupEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>(entityName);
                    defindeValue = gridPopupEditor.Value;
                    // The reopened record must show the picked account, which confirms the pick
                    // replaced the earlier defined value in storage.
                    FrameworkUnitTestAssertion.Assert(defindeValue == nodeName, $"Fail: Picked account is not displayed on grid popup editor when editing created entity, expected value as '{nodeName}' but getting '{defindeValue}'");

                    // Click on remove button to make grid popup empty
                    gridPopupEditor.Clear();
                    propertyGridDialog.WaitUntilSpinnerGone();
                    gridPopupEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>(entityName);
                    FrameworkUnitTestAssertion.Assert(gridPopupEditor.HasNoValue(), $"Fail: Picked account is not removed from grid popup editor when clicking on its remove button.");
                }
                finally
                {
                    // Deletes the record named entityName, whether the test passed or failed.
                    DeleteCreatedEntity(entityName);
                }
            });
        }

        /// <summary>
        /// Picks a color, checks the dialog preview and the editor swatch, saves and reopens,
        /// clears, then picks again. Hex input is expected to appear as CSS rgba: "#FF0000" has red
        /// FF = 255 and green and blue 00 = 0, with no alpha digits, so it shows as rgba(255, 0, 0,
        /// 1).
        /// </summary>
        [Test]
        public void ColorPickerEditorTest()
        {
            // Same structure as the other tests: RunTest lambda, try for the steps, finally for
            // cleanup.
            WebTestRunner.RunTest((driver) =>
            {                
                string entityName = "ColorPickerEditor";

                try
                {
                    // Open Property grid dialog.
                    PropertyGridDialog propertyGridDialog = OpenEditorTestDialog(driver, out HomePage homePage, entityName);

                    // Check pick color.
                    ColorEditor colorEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>(entityName);
                    // Pick opens the "Pick Color" dialog, which is built only after the spinner
                    // wait.
                    colorEditor.Pick();
                    propertyGridDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    ColorPickerDialog colorPickerDialog = new ColorPickerDialog(homePage, "Pick Color");
                    colorPickerDialog.PickColor("#FF0000");
                    // The dialog's current color must already match the typed hex, in rgba form,
                    // before Pick is pressed.
                    colorPickerDialog.AssertCurrentColor("rgba(255, 0, 0, 1)");
                    colorPickerDialog.Pick();
                    colorPickerDialog.WaitUntilSpinnerGone();
                    // Pick must close the color dialog before the editor swatch is read.
                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(), $"Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");
                    propertyGridDialog.WaitUntilSpinnerGone();
                    // The editor is fetched again after the dialog closes, so the preview is read
                    // from the updated grid.
                    colorEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>(entityName);
                    colorEditor.AssertSolidColorPreview("rgba(255, 0, 0, 1)", "after selecting a color.");

                    // Save and reopen entity to check saved data.
                    PropertyGridDialog editableEditorGrid = SaveAndEditCreatedEntity(driver, propertyGridDialog, homePage, entityName);
                    colorEditor = editableEditorGrid.PropertyGrid.GetEditorByDataLabel<ColorEditor>(entityName);
                    // The same red swatch after reopening shows that the color was saved.
                    colorEditor.AssertSolidColorPreview("rgba(255, 0, 0, 1)", "when editing created entity.");

                    // Clear selected color.
                    colorEditor.Clear();
                    propertyGridDialog.WaitUntilSpinnerGone();
                    colorEditor = editableEditorGrid.PropertyGrid.GetEditorByDataLabel<ColorEditor>(entityName);
                    // A cleared editor shows rgba(0, 0, 0, 0): all channels 0 and alpha 0, which
                    // is a fully transparent swatch.
                    colorEditor.AssertSolidColorPreview("rgba(0, 0, 0, 0)", "when removing color.");

                    // Again check pick color.
                    colorEditor.Pick();
                    propertyGridDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    colorPickerDialog = new ColorPickerDialog(homePage, "Pick Color");
                    // A second, different color (#FFFF00 is 255 red, 255 green, 0 blue, so
                    // rgba(255, 255, 0, 1)) checks that picking still works on the reopened record
                    // after a clear.
                    colorPickerDialog.PickColor("#FFFF00");
                    colorPickerDialog.AssertCurrentColor("rgba(255, 255, 0, 1)");
                    colorPickerDialog.Pick();
                    colorPickerDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(), $"Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");
                    propertyGridDialog.WaitUntilSpinnerGone();
                    colorEditor = editableEditorGrid.PropertyGrid.GetEditorByDataLabel<ColorEditor>(entityName);
                    colorEditor.AssertSolidColorPreview("rgba(255, 255, 0, 1)", "when selecting color after editing created entity.");
                }
                finally
                {
                    // Removes the record whatever the outcome.
                    DeleteCreatedEntity(entityName);
                }
            });
        }

        /// <summary>
        /// Sets a type in three ways: walking the dropdown tree, typing for auto-complete, and the
        /// "Pick Type" dialog. It also checks clearing, saving and keyboard navigation. The
        /// editor's data label is "DecisionsTypePickerEditor", while entityName is only the record
        /// Name used for saving and deletion.
        /// </summary>
        [Test]
        public void TypePickerEditorTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Used for the record Name and for cleanup, not to look up the type picker.
                string entityName = "TypePickerEditor";

                try
                {
                    // Open Property grid dialog.
                    PropertyGridDialog propertyGridDialog = OpenEditorTestDialog(driver, out HomePage homePage, entityName);

                    // Open Drop down list of type picker and select a type.
                    TypePickerEditor typePickerEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<TypePickerEditor>("DecisionsTypePickerEditor");
                    // OpenList returns the dropdown's tree. Each Expand comes after a visibility
                    // check on that node, so the next child looked for is already loaded.
                    TreeView treeView = typePickerEditor.OpenList();
                    FrameworkUnitTestAssertion.Assert(treeView.IsNodeVisible("User Defined Types", true, 5, false), $"Fail: 'User Defined Types' node is not present under list of type picker editor.");
                    treeView.Expand("User Defined Types");
                    FrameworkUnitTestAssertion.Assert(treeView.IsNodeVisible("Entities", true, 5, false),
                        $"Fail: 'UserEntities' node is not displayed after expanding 'User Defined Types' node under list of type picker editor.");
                    treeView.Expand("Entities");
                    FrameworkUnitTestAssertion.Assert(treeView.IsNodeVisible("Bikes", true, 5, false), $"Fail: 'Bikes' node is not displayed after expanding 'Entities' node under list of type picker editor.");
                    // Clicking a leaf type selects it. The editor is fetched again after the
                    // spinner because the selection updates the grid.
                    treeView.Click("Bikes");

                    // Check for selected type after selecting it.
                    propertyGridDialog.WaitUntilSpinnerGone();
                    typePickerEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<TypePickerEditor>("DecisionsTypePickerEditor");
                    // Dropdown selections show the type name, three spaces, then the full type
                    // name in brackets. The comparison is exact, spaces included.
                    string selectedText = typePickerEditor.ComboBox.Text;
                    FrameworkUnitTestAssertion.Assert(selectedText == "Bikes   [UnitTests.UITesting.FormControls.SilverMultiSelectDropDown]",
                        $"Fail: Not getting expected item as selected, expected selected item as 'Bikes   [UnitTests.UITesting.FormControls.SilverMultiSelectDropDown]' but getting '{selectedText}'");

                    // Click on cross icon to clear selection.
                    typePickerEditor.ComboBox.ClickOnCrossIcon();
                    propertyGridDialog.WaitUntilSpinnerGone();
                    typePickerEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<TypePickerEditor>("DecisionsTypePickerEditor");
                    selectedText = typePickerEditor.ComboBox.Text;
                    FrameworkUnitTestAssertion.Assert(selectedText == string.Empty, $"Fail: Selected type is not removed when clicking on cross icon, expected empty value' but getting '{selectedText}'");

                    // Check auto complete selection.
                    typePickerEditor.ComboBox.Text = "Folder";
                    FrameworkUnitTestAssertion.Assert(typePickerEditor.ComboBox.IsListOpen(), $"Fail: Auto complete list is not opened after entering text as 'Folder' under input of type picker Editor");
                    treeView = typePickerEditor.OpenList();
                    FrameworkUnitTestAssertion.Assert(treeView.IsNodeVisible("Folder", true, 5, false),
                        $"Fail: 'Folder' node is not present under auto complete list when entering text as 'Folder' under input of type picker editor.");
                    treeView.Click("Folder");
                    propertyGridDialog.WaitUntilSpinnerGone();
                    typePickerEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<TypePickerEditor>("DecisionsTypePickerEditor");
                    selectedText = typePickerEditor.ComboBox.Text;
                    // An auto-complete choice uses the same "name   [full name]" format as a
                    // dropdown choice.
                    FrameworkUnitTestAssertion.Assert(selectedText == "Folder   [TorveNor.ServiceLayer.Services.Folder]", $"Fail: Not getting expected item as selected, expected selected item as 'Folder   [TorveNor.ServiceLayer.Services.Folder]' but getting '{selectedText}'");

                    // Save and reopen entity to check saved data.
                    PropertyGridDialog editableEditorGrid = SaveAndEditCreatedEntity(driver, propertyGridDialog, homePage, entityName);
                    typePickerEditor = editableEditorGrid.PropertyGrid.GetEditorByDataLabel<TypePickerEditor>("DecisionsTypePickerEditor");
                    selectedText = typePickerEditor.ComboBox.Text;
                    FrameworkUnitTestAssertion.Assert(selectedText == "Folder   [TorveNor.ServiceLayer.Services.Folder]",
                        $"Fail: Not getting expected item as selected after editing created entity, expected selected item as 'Folder   [TorveNor.ServiceLayer.Services.Folder]' but getting '{selectedText}'");

                    // Open 'Pick Type' dialog and pick a type.
                    treeView = typePickerEditor.OpenList();
                    FrameworkUnitTestAssertion.Assert(treeView.IsNodeVisible("All/Search...", true, 5, false), $"Fail: 'All/Search...' node is not present under list of type picker editor.");
                    treeView.Click("All/Search...");

                    // Handle further checks on open 'Pick Type' dislog.
                    propertyGridDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // The dialog's tree is checked category by category. Each node is expanded and
                    // its expanded state confirmed before its children are inspected.
                    PickEntityDialog pickEntityDialog = new PickEntityDialog(homePage, "Pick Type");
                    pickEntityDialog.TreeView.Expand("All");
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsExpanded("All", true), $"Fail: 'All' category does not expanded after clicking on it.");
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.HasChildrenNodes("All", new string[] { "System", "Unit Tests" }), $"Fail: Not getting correct folders under 'All' category");
                    pickEntityDialog.TreeView.Expand("System");
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsExpanded("System", true), $"Fail: 'System' category does not expanded after clicking on it.");
                    // AssertChildNodes reports its own failure with the given message, so it is
                    // not wrapped in FrameworkUnitTestAssertion.Assert like the surrounding
                    // checks.
                    pickEntityDialog.TreeView.AssertChildNodes("System", new string[] { "Designers" }, "Fail: Not getting correct folders under 'System' category");
                    pickEntityDialog.TreeView.Expand("Unit Tests");
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsExpanded("Unit Tests", true), $"Fail: 'Unit Tests' category does not expanded after clicking on it.");
                    // Under "Unit Tests", "BreadCrumb Testing" must be absent while "UI Testing"
                    // must be present.
                    FrameworkUnitTestAssertion.Assert(!pickEntityDialog.TreeView.HasChildNode("Unit Tests", "BreadCrumb Testing", true), $"Fail: 'BreadCrumb Testing' folder is present under 'Unit Tests' category");
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.HasChildNode("Unit Tests", "UI Testing", true), $"Fail: 'UI Testing' folder is not present under 'Unit Tests' category");
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("Date Time", true, 5, false),
                        $"Fail: 'Date Time' node is not visible on pick entity dialog when clicked on 'All/Search...' node of tree view list of type picker editor.");
                    pickEntityDialog.TreeView.Click("Date Time");
                    pickEntityDialog.ClickOnPickButton();
                    // Pick must close the dialog before the editor is read again.
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(), $"Fail: 'Pick Type' dialog does not get closed when clicked on its 'Pick' button.");

                    // Check selected type on type picker editor.
                    propertyGridDialog.WaitUntilSpinnerGone();
                    typePickerEditor = editableEditorGrid.PropertyGrid.GetEditorByDataLabel<TypePickerEditor>("DecisionsTypePickerEditor");
                    selectedText = typePickerEditor.ComboBox.Text;
                    // A type picked through the dialog shows only its name, "Date Time", without
                    // the bracketed full name seen for dropdown picks.
                    FrameworkUnitTestAssertion.Assert(selectedText == "Date Time", $"Fail: Not getting expected item as selected after selecting type from 'Pick Type' dialog, expected selected item as 'Date Time' but getting '{selectedText}'");

                    // Checking navigation of keys.
                    typePickerEditor.ComboBox.Text = Keys.ArrowDown;
                    FrameworkUnitTestAssertion.Assert(typePickerEditor.IsListOpen(), $"Fail: List does not get open after pressing the ArrowDown key.");
                    // Each key below is checked against the focus left by the previous one, so the
                    // order matters. The first ArrowDown moves to "Favorites".
                    typePickerEditor.OpenList().SendKey(Keys.ArrowDown);
                    FrameworkUnitTestAssertion.Assert(typePickerEditor.OpenList().NodeHasFocus("Favorites", 10), $"Fail: 'Favorites' node does not selected after pressing the ArrowDown key, when the list is open.");
                    typePickerEditor.OpenList().SendKey(Keys.End);
                    // End moves to the last node, "All/Search...", and ArrowUp then moves back
                    // one, to "User Defined Types".
                    FrameworkUnitTestAssertion.Assert(typePickerEditor.OpenList().NodeHasFocus("All/Search...", 10), $"Fail: 'All/Search...' node does not selected after pressing the End key, when 'Favorites' node has the focus.");
                    typePickerEditor.OpenList().SendKey(Keys.ArrowUp);
                    FrameworkUnitTestAssertion.Assert(typePickerEditor.OpenList().NodeHasFocus("User Defined Types", 10), $"Fail: 'User Defined Types' node does not selected after pressing the ArrowUp key, when 'All/Search...' node has the focus.");
                    typePickerEditor.OpenList().SendKey(Keys.Home);
                    // Home returns to the first node, "Favorites", and the next ArrowDown lands on
                    // "Boolean", the node shown right after it.
                    FrameworkUnitTestAssertion.Assert(typePickerEditor.OpenList().NodeHasFocus("Favorites", 10), $"Fail: 'Favorites' node does not selected after pressing the Home key, when 'User Defined Types' node has the focus.");
                    typePickerEditor.OpenList().SendKey(Keys.ArrowDown);
                    FrameworkUnitTestAssertion.Assert(typePickerEditor.OpenList().NodeHasFocus("Boolean", 10), $"Fail: 'Boolean' node does not selected after pressing the ArrowDown key, when 'Favorites' node has the focus.");
                    // Enter selects the focused node. The combo text is then read straight away,
                    // without a spinner wait.
                    typePickerEditor.OpenList().SendKey(Keys.Enter);
                    selectedText = typePickerEditor.ComboBox.Text;
                    // Selection by keyboard shows the text "Boolean [Logical]", with a single
                    // space before the bracket.
                    FrameworkUnitTestAssertion.Assert(selectedText == "Boolean [Logical]", $"Fail: Boolean [Logical]' type is not selected after pressing the Enter key when the 'Boolean' node has the focus, getting selected type as '{selectedText}'");
                }
                finally
                {
                    // Deletes the record whatever the outcome.
                    DeleteCreatedEntity(entityName);
                }
            });
        }
    }
}
