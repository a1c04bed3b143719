/*
 * Drives Selenium browser tests for three property-grid editors: a tag picker used inside a link
 * array of tag entries, a report field picker in the report designer's layout based view, and a
 * color palette. Each test runs inside WebTestRunner.RunTest, which hands it a driver. The test
 * builds page models such as dialogs, editors and context menus over that driver, acts on them,
 * and checks results with FrameworkUnitTestAssertion, which fails the test with the given message.
 * The tag and color tests open a test dialog with OpenEditorTestDialog and then call
 * SaveAndEditCreatedEntity to save and reopen, so values are checked again after a round trip; a
 * finally block passes the same name to DeleteCreatedEntity. Spinner waits come between steps that
 * trigger page work, so the next read or click sees the updated page.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using Decisions.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.Editors
{
    public partial class EditorsWebTest : BaseUnitTest
    {
        /// <summary>
        /// Adds two tag entries to the FormTagsEditor link array and checks them after a save and
        /// reopen, then removes one, edits the other and checks again. The expected list is [After
        /// Save, subflow] after the first phase and [Validation] after the second.
        /// </summary>
        [Test]
        public void FormsTagsAndSelectTagsEditorTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The finally block deletes "TagsEditor" even when an assertion throws, so the
                // saved entity does not outlive a failed run.
                try
                {
                    PropertyGridDialog userTasksDialog = OpenEditorTestDialog(driver, out HomePage homePage, "TagsEditor");
                    LinkArrayEditor linkArrayEditor = userTasksDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("FormTagsEditor");
                    // Add opens a nested "Add FormTagsEditor" dialog; the spinner wait on the
                    // parent comes before the nested dialog's page model is built.
                    linkArrayEditor.Add();

                    userTasksDialog.WaitForPortalSpinner();

                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(userTasksDialog, "Add FormTagsEditor");
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;

                    // The first entry is chosen by opening the list with the arrow icon; the
                    // second entry types instead, to exercise autocomplete.
                    SelectTagsEditor selectTagsEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectTagsEditor>("Tag");
                    selectTagsEditor.ComboBox.ClickOnArrowIcon();
                    selectTagsEditor.ComboBox.SelectItem("After Save", false);
                    string comboValue = selectTagsEditor.ComboBox.Value;
                    FrameworkUnitTestAssertion.Assert(comboValue == "After Save", $"Fail: Not getting expected item as selected, expected selected item as 'After Save' but getting '{comboValue}'");

                    LongTextEditor longTextEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<LongTextEditor>("TagNote");
                    // Text takes a string array; a single element is set here, and the same
                    // single-element array is expected back when this entry is edited later.
                    longTextEditor.Text = new[] { "Testing editor" };

                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    propertyGridDialog.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add FormTagsEditor' dialog does not get closed after clicking on its OK button");

                    linkArrayEditor.Add();

                    userTasksDialog.WaitForPortalSpinner();
                    // A new page model is built for each nested dialog, because each Add or Edit
                    // opens its own dialog under the parent title.
                    propertyGridDialog = new PropertyGridDialog(userTasksDialog, "Add FormTagsEditor");
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;

                    selectTagsEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectTagsEditor>("Tag");
                    // Setting Value types the partial text "sub". The autocomplete list must show
                    // and contain "subflow" before that item is selected.
                    selectTagsEditor.ComboBox.Value = "sub";
                    FrameworkUnitTestAssertion.Assert(selectTagsEditor.ComboBox.IsListDisplayed(), "Fail: After entering text as 'sub' under input, auto complete list is not displayed.");
                    FrameworkUnitTestAssertion.Assert(selectTagsEditor.ComboBox.HasItem("subflow", 10), "Fail: After entering text as 'sub' under input, 'subflow' item is not displayed under auto complete list.");
                    selectTagsEditor.ComboBox.SelectItem("subflow", false);
                    comboValue = selectTagsEditor.ComboBox.Value;
                    FrameworkUnitTestAssertion.Assert(comboValue == "subflow", $"Fail: Not getting expected item as selected, expected selected item as 'subflow' but getting '{comboValue}'");

                    longTextEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<LongTextEditor>("TagNote");
                    longTextEditor.Text = new[] { "Automation Testing" };

                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    propertyGridDialog.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add FormTagsEditor' dialog does not get closed after clicking on its OK button");

                    // The expected order matches the order of adding: the first entry, then the
                    // second.
                    linkArrayEditor.AssertItems(new[] { "After Save", "subflow" }, "Fail: Not getting expected added tags on formTagsEditor link editor.");

                    // The returned dialog is the reopened one, so the link array editor is fetched
                    // again from it rather than reusing the old page model.
                    PropertyGridDialog createdUserTasksDialog = SaveAndEditCreatedEntity(driver, userTasksDialog, homePage, "TagsEditor");

                    linkArrayEditor = createdUserTasksDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("FormTagsEditor");
                    linkArrayEditor.AssertItems(new[] { "After Save", "subflow" }, "Fail: Not getting expected added tags on formTagsEditor link editor after editing created entity.");

                    // Positions are zero-based in [After Save, subflow]. Remove(1) drops
                    // "subflow", leaving "After Save" at index 0 for Edit(0), which the kept note
                    // "Testing editor" below confirms.
                    linkArrayEditor.Remove(1);
                    linkArrayEditor.Edit(0);
                    userTasksDialog.WaitForPortalSpinner();

                    propertyGridDialog = new PropertyGridDialog(userTasksDialog, "Edit FormTagsEditor");
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;

                    // Only the tag changes to "Validation"; the note is left alone and read back
                    // to prove the edited entry kept its original note.
                    selectTagsEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectTagsEditor>("Tag");
                    selectTagsEditor.ComboBox.ClickOnArrowIcon();
                    selectTagsEditor.ComboBox.SelectItem("Validation", false);
                    comboValue = selectTagsEditor.ComboBox.Value;
                    FrameworkUnitTestAssertion.Assert(comboValue == "Validation", $"Fail: Not getting expected item as selected, expected selected item as 'Validation' but getting '{comboValue}'");

                    longTextEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<LongTextEditor>("TagNote");
                    string[] longTextEditorValue = longTextEditor.Text;
                    FrameworkUnitTestAssertion.Assert(longTextEditorValue.SequenceEqual(new[] { "Testing editor" }), $"Fail: 'Tag Note' LongTextEditor does not has entered text, expected text as {string.Join(", ", new[] { "Testing editor" })} but getting {string.Join(", ", longTextEditorValue)}.");

                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    propertyGridDialog.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit FormTagsEditor' dialog does not get closed after clicking on its OK button");

                    linkArrayEditor.AssertItems(new[] { "Validation" }, "Fail: Not getting expected added tags on formTagsEditor link editor, after removing and editing added tags.");
                    // A second save and reopen checks that the remove and the edit were persisted,
                    // not only shown in the open dialog.
                    createdUserTasksDialog = SaveAndEditCreatedEntity(driver, createdUserTasksDialog, homePage, "TagsEditor");

                    linkArrayEditor = createdUserTasksDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("FormTagsEditor");
                    linkArrayEditor.AssertItems(new[] { "Validation" }, "Fail: Not getting expected added tags on formTagsEditor link editor after removing and editing added tags when editing created entity .");
                }
                finally
                {
                    DeleteCreatedEntity("TagsEditor");
                }
            });
        }

        /// <summary>
        /// Opens a fixed report in the designer, adds a layout based view, binds its cell to a
        /// nested field picked from a tree, then rebinds it to a top-level field. Each time it
        /// checks both the combo text, which holds a dotted path, and the cell text, which holds a
        /// display label.
        /// </summary>
        [Test]
        public void ReportFieldSelectorEditorTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The waitable driver serves the raw selector lookups below that have no page
                // model of their own.
                WebDriverWait waitableDriver = WebTestsHelper.GetWaitableDriver(driver, 60);

                // The header name check that follows confirms which report these two identifier
                // strings opened.
                ReportDesigner reportDesignerPage = new ReportDesigner(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", "2b41706d-cd1a-4f21-8052-a9c69162e660");
                reportDesignerPage.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportDesignerPage.Header.DesignerEntityName == "ReportForEditorTest", $"Fail: Correct report name is not displayed on designer header, expected 'ReportForEditorTest' but getting '{reportDesignerPage.Header.DesignerEntityName}'");

                reportDesignerPage.AddView("Layout Based View");
                // The expected order shows the new view placed third, among the views the report
                // already has.
                reportDesignerPage.AssertAddedViews(new[] { "Data", "Matrix", "Layout Based View", "AreaChart" }, "Fail: View is not added after adding it.");
                FrameworkUnitTestAssertion.Assert(reportDesignerPage.IsViewSelected("Layout Based View"), "Fail: 'Layout Based View' is not selected after adding it.");

                // ".cellaction" is the '+' icon of the empty layout cell. Its context menu offers
                // "Add Data", which opens a property grid titled "Edit".
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".cellaction", "Fail: '+' icon is not present after adding layout based view.");
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after clicking on '+' icon of layout based view.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Add Data"), "Fail: 'Add Data' Action is not displayed after clicking on 'All' action of designer portal.");
                contextMenu.ClickOnAction("Add Data");

                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(reportDesignerPage, "Edit");

                ReportFieldSelectorEditor reportFieldSelectorEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ReportFieldSelectorEditor>("Column");
                // Empty combo text shows that a new cell starts with no field bound.
                FrameworkUnitTestAssertion.Assert(reportFieldSelectorEditor.ComboBox.Text == string.Empty, $"Fail: NOt getting correct item as selected on column ReportFieldSelectorEditor, expected no item to be selected but getting selected item as '{reportFieldSelectorEditor.ComboBox.Text}'.");
                TreeView listTreeView = reportFieldSelectorEditor.OpenList();
                FrameworkUnitTestAssertion.Assert(reportFieldSelectorEditor.IsListOpen(), "Fail: On column ReportFieldSelectorEditor, list does not gets open after clicking on arrow icon.");
                FrameworkUnitTestAssertion.Assert(listTreeView.IsNodeVisible("Archived Date [archived_date]"), "Fail: 'Archived Date [archived_date]' node is not present under list of column ReportFieldSelectorEditor.");
                // Worked path: expanding "Archived Date [archived_date]" and then "Day of year",
                // and clicking "Currency", gives the combo text "archived_date.Day of
                // year.Currency". That is the bracketed field name followed by each child node
                // label, joined by dots.
                listTreeView.Expand("Archived Date [archived_date]");
                FrameworkUnitTestAssertion.Assert(listTreeView.IsNodeVisible("Day of year"), "Fail: 'Day of year' node is not displayed after expanding 'Archived Date [archived_date]' node under list of column ReportFieldSelectorEditor.");
                listTreeView.Expand("Day of year");
                FrameworkUnitTestAssertion.Assert(listTreeView.IsNodeVisible("Currency"), "Fail: 'Currency' node is not displayed after expanding 'Day of year' node under list of column ReportFieldSelectorEditor.");
                listTreeView.Click("Currency");
                // The wait after the tree click comes before the combo text is read.
                propertyGridDialog.WaitUntilSpinnerGone();
                string currentComboText = reportFieldSelectorEditor.ComboBox.Text;
                FrameworkUnitTestAssertion.Assert(currentComboText == "archived_date.Day of year.Currency", $"Fail: NOt getting correct item as selectedoOn column ReportFieldSelectorEditor, expected 'archived_date.Day of year.Currency' to be selected but getting selected item as '{reportFieldSelectorEditor.ComboBox.Text}'.");

                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After submitting value, 'Edit' property grid dialog does not get closed");
                // ":visible" is a jQuery pseudo-class, not CSS. For a nested pick, the cell shows
                // only the leaf label "Currency", not the dotted path.
                string addedText = waitableDriver.GetElementByCssSelector(".celldata:visible").Text;
                FrameworkUnitTestAssertion.Assert(addedText == "Currency", $"Fail: Correct data is not added on layout based view, expected added data as 'Currency' but getting '{addedText}'.");

                // Switching to Data and back checks that the binding survives a view change inside
                // the designer without any save.
                reportDesignerPage.SelectView("Data");
                FrameworkUnitTestAssertion.Assert(reportDesignerPage.IsViewSelected("Data"), "Fail: 'Data' view is not selected after selecting it.");
                reportDesignerPage.SelectView("Layout Based View");
                FrameworkUnitTestAssertion.Assert(reportDesignerPage.IsViewSelected("Layout Based View"), "Fail: 'Layout Based View' view is not selected after selecting it.");
                addedText = waitableDriver.GetElementByCssSelector(".celldata:visible").Text;
                FrameworkUnitTestAssertion.Assert(addedText == "Currency", $"Fail: Correct data is not added on layout based view when navigating on it from data view, expected added data as 'Currency' but getting '{addedText}'.");

                // Clicking the now bound cell opens a menu offering "Edit" in place of "Add Data".
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".celldata:visible", "Fail: cell data is not present on layout based view after adding a data.");
                contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after clicking on cell data of layout based view.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Edit"), "Fail: 'Edit' Action is not displayed after clicking on 'All' action of designer portal.");
                contextMenu.ClickOnAction("Edit");

                propertyGridDialog = new PropertyGridDialog(reportDesignerPage, "Edit");

                reportFieldSelectorEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ReportFieldSelectorEditor>("Column");
                // On reopening, the combo shows the stored dotted path, so the editor starts from
                // the cell's current binding.
                FrameworkUnitTestAssertion.Assert(reportFieldSelectorEditor.ComboBox.Text == "archived_date.Day of year.Currency", $"Fail: NOt getting correct item as selected on column ReportFieldSelectorEditor, expected 'archived_date.Day of year.Currency' to be selected but getting selected item as '{reportFieldSelectorEditor.ComboBox.Text}'.");
                listTreeView = reportFieldSelectorEditor.OpenList();
                FrameworkUnitTestAssertion.Assert(reportFieldSelectorEditor.IsListOpen(), "Fail: On column ReportFieldSelectorEditor, list does not gets open after clicking on arrow icon.");
                FrameworkUnitTestAssertion.Assert(listTreeView.IsNodeVisible("Entity Name [entity_name]"), "Fail: 'Entity Name [entity_name]' node is not present under list of column ReportFieldSelectorEditor.");
                // A top-level node is clicked without expanding anything. The combo then holds
                // only "entity_name", while the cell shows the full node label "Entity Name
                // [entity_name]"; this differs from the nested case, where the cell shows just the
                // leaf.
                listTreeView.Click("Entity Name [entity_name]");
                FrameworkUnitTestAssertion.Assert(reportFieldSelectorEditor.ComboBox.Text == "entity_name", $"Fail: NOt getting correct item as selected on column ReportFieldSelectorEditor, expected 'entity_name' to be selected but getting selected item as '{reportFieldSelectorEditor.ComboBox.Text}'.");
                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After submitting value, 'Edit' property grid dialog does not get closed");
                addedText = waitableDriver.GetElementByCssSelector(".celldata:visible").Text;
                FrameworkUnitTestAssertion.Assert(addedText == "Entity Name [entity_name]", $"Fail: Correct data is not added on layout based view, expected added data as 'Entity Name [entity_name]' but getting '{addedText}'.");
            });
        }

        /// <summary>
        /// Exercises the color palette's add, select, move left, move right, edit through the
        /// picker and remove actions, including duplicate colors, and checks which actions are
        /// enabled for each selection. Colors go into the picker as hex and are read back as rgba
        /// strings; for example "#FF0000" shows as "rgba(255, 0, 0, 1)" because FF is 255. The
        /// short names used below are red, yellow, green (after the edit) and blue.
        /// </summary>
        [Test]
        public void ColorPaletteEditorTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                string columnName = "ColorPaletteEditor";

                try
                {
                    PropertyGridDialog propertyGridDialog = OpenEditorTestDialog(driver, out HomePage homePage, columnName);

                    ColorPaletteEditor colorPaletteEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ColorPaletteEditor>(columnName);
                    // The indexes used below are 0 Edit, 1 Left, 2 Right and 3 Remove. With
                    // nothing selected, all four are expected to be disabled.
                    ColorPaletteAction[] leftRightRemoveActions =
                    {
                        ColorPaletteAction.Edit, 
                        ColorPaletteAction.Left, 
                        ColorPaletteAction.Right, 
                        ColorPaletteAction.Remove
                    };
                    colorPaletteEditor.AssertDisabledAction(leftRightRemoveActions, "Fail: At default when no color is selected");

                    string addedColor = "rgba(255, 0, 0, 1)";
                    AddColorOnColorPaletteEditor(homePage, colorPaletteEditor, addedColor, "#FF0000");
                    colorPaletteEditor.AssertAddedColor(new[] { addedColor }, "Fail: Color is not added after adding it.");
                    // Adding a color does not select it, so all four actions stay disabled until
                    // SelectColor is called.
                    colorPaletteEditor.AssertDisabledAction(leftRightRemoveActions, "Fail:After adding a color when no color is selected");
                    colorPaletteEditor.SelectColor(addedColor);
                    colorPaletteEditor.AssertSelectedColor(addedColor);
                    // With a single color selected, Edit and Remove are enabled, while Left and
                    // Right stay disabled because the color has no neighbour.
                    colorPaletteEditor.AssertEnabledAction(new [] { leftRightRemoveActions[0], leftRightRemoveActions[3] }, "Fail: After selecting a color when only one color is added");
                    colorPaletteEditor.AssertDisabledAction(new [] { leftRightRemoveActions[1], leftRightRemoveActions[2] }, "Fail: After selecting a color when only one color is added");

                    string addedColor2 = "rgba(255, 255, 0, 1)";
                    AddColorOnColorPaletteEditor(homePage, colorPaletteEditor, addedColor2, "#FFFF00");
                    colorPaletteEditor.AssertAddedColor(new[] { addedColor, addedColor2 }, "Fail: Colors are not added after adding it.");
                    colorPaletteEditor.AssertDisabledAction(leftRightRemoveActions, "Fail:After adding a color when no color is selected");
                    colorPaletteEditor.WaitUntilSpinnerGone();
                    colorPaletteEditor.SelectColor(addedColor2);
                    colorPaletteEditor.AssertSelectedColor(addedColor2);
                    // With the last of two colors selected, Left is enabled and Right is disabled.
                    colorPaletteEditor.AssertEnabledAction(new [] { leftRightRemoveActions[0], leftRightRemoveActions[1], leftRightRemoveActions[3] }, "Fail: After selecting the last color");
                    colorPaletteEditor.AssertDisabledAction(new [] { leftRightRemoveActions[2] }, "Fail: After selecting the last color");
                    colorPaletteEditor.ClickOnAction(ColorPaletteAction.Left);
                    // Move Left swaps the pair: [red, yellow] becomes [yellow, red]. Yellow is
                    // selected again before Edit is clicked.
                    colorPaletteEditor.AssertAddedColor(new[] { addedColor2, addedColor }, "Fail: Color is not moved to left after clicking on Move Left action.");
                    colorPaletteEditor.WaitUntilSpinnerGone();
                    colorPaletteEditor.SelectColor(addedColor2);
                    colorPaletteEditor.AssertSelectedColor(addedColor2);
                    colorPaletteEditor.ClickOnAction(ColorPaletteAction.Edit);
                    colorPaletteEditor.WaitUntilSpinnerGone();

                    // Edit opens "Pick Color" on the home page. The hex "#00B050" reads back as
                    // rgba(0, 176, 80, 1), since B0 is 176 and 50 is 80. Picking replaces yellow
                    // in place, giving [green, red].
                    ColorPickerDialog colorPickerDialog = new ColorPickerDialog(homePage, "Pick Color");
                    colorPickerDialog.PickColor("#00B050");
                    string pickedColor = "rgba(0, 176, 80, 1)";
                    colorPickerDialog.AssertCurrentColor(pickedColor);
                    colorPickerDialog.Pick();
                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");
                    colorPaletteEditor.AssertAddedColor(new[] { pickedColor, addedColor }, "Fail: Colors are not added after editing and selecting new color.");
                    colorPaletteEditor.SelectColor(pickedColor);
                    colorPaletteEditor.AssertSelectedColor(pickedColor);
                    // With green now first, Left is disabled and Edit, Right and Remove are
                    // enabled.
                    colorPaletteEditor.AssertEnabledAction(new [] { leftRightRemoveActions[0], leftRightRemoveActions[2], leftRightRemoveActions[3] }, "Fail: After selecting the last color");
                    colorPaletteEditor.AssertDisabledAction(new [] { leftRightRemoveActions[1] }, "Fail: After selecting the last color");
                    colorPaletteEditor.ClickOnAction(ColorPaletteAction.Right);
                    // Move Right swaps the pair back: [red, green].
                    colorPaletteEditor.AssertAddedColor(new[] { addedColor, pickedColor }, "Fail: Color is not moved to right after clicking on Move Right action.");
                    colorPaletteEditor.WaitUntilSpinnerGone();
                    colorPaletteEditor.SelectColor(addedColor);
                    colorPaletteEditor.AssertSelectedColor(addedColor);
                    // Removing red leaves [green]. With no selection left, all four actions are
                    // expected to be disabled again.
                    colorPaletteEditor.ClickOnAction(ColorPaletteAction.Remove);
                    colorPaletteEditor.WaitUntilSpinnerGone();
                    colorPaletteEditor.AssertAddedColor(new[] { pickedColor }, "Fail: Color is not removed after clicking on Remove action.");
                    colorPaletteEditor.AssertDisabledAction(leftRightRemoveActions, "Fail: After Removing a color when no color is selected");

                    // After the save and reopen, only green is expected in the palette.
                    PropertyGridDialog createdDialog = SaveAndEditCreatedEntity(driver, propertyGridDialog, homePage, columnName);
                    colorPaletteEditor = createdDialog.PropertyGrid.GetEditorByDataLabel<ColorPaletteEditor>(columnName);
                    colorPaletteEditor.AssertAddedColor(new[] { pickedColor }, "Fail: Color is not removed after clicking on Remove action.");

                    string addedColor3 = "rgba(0, 112, 192, 1)";
                    AddColorOnColorPaletteEditor(homePage, colorPaletteEditor, addedColor3, "#0070C0");
                    colorPaletteEditor.AssertAddedColor(new[] { pickedColor, addedColor3 }, "Fail: Colors are not added after adding it when editing the entity.");

                    // Duplicates are accepted and each add appends to the end, giving [green,
                    // blue, red, green, blue].
                    AddColorOnColorPaletteEditor(homePage, colorPaletteEditor, addedColor, "#FF0000");
                    AddColorOnColorPaletteEditor(homePage, colorPaletteEditor, pickedColor, "#00B050");
                    AddColorOnColorPaletteEditor(homePage, colorPaletteEditor, addedColor3, "#0070C0");
                    colorPaletteEditor.AssertAddedColor(new[] { pickedColor, addedColor3, addedColor, pickedColor, addedColor3 }, "Fail: All colors are not added when adding multiple same colors.");

                    colorPaletteEditor.WaitUntilSpinnerGone();
                    // Red occurs once, so removing it gives [green, blue, green, blue].
                    colorPaletteEditor.SelectColor(addedColor);
                    colorPaletteEditor.ClickOnAction(ColorPaletteAction.Remove);
                    colorPaletteEditor.WaitUntilSpinnerGone();
                    colorPaletteEditor.AssertAddedColor(new[] { pickedColor, addedColor3, pickedColor, addedColor3 }, "Fail: Color is not removed.");
                    // With duplicates, selecting by value takes the first match. Removing blue
                    // gives [green, green, blue], so the blue at index 1 went, not the one at
                    // index 3.
                    colorPaletteEditor.SelectColor(addedColor3);
                    colorPaletteEditor.ClickOnAction(ColorPaletteAction.Remove);
                    colorPaletteEditor.WaitUntilSpinnerGone();
                    colorPaletteEditor.AssertAddedColor(new[] { pickedColor, pickedColor, addedColor3 }, "Fail: Color is not removed.");
                    // The two greens are now adjacent, so either one removed gives [green, blue].
                    colorPaletteEditor.SelectColor(pickedColor);
                    colorPaletteEditor.ClickOnAction(ColorPaletteAction.Remove);
                    colorPaletteEditor.WaitUntilSpinnerGone();
                    colorPaletteEditor.AssertAddedColor(new[] { pickedColor, addedColor3 }, "Fail: Color is not removed.");
                    colorPaletteEditor.SelectColor(pickedColor);
                    colorPaletteEditor.AssertSelectedColor(pickedColor);
                    colorPaletteEditor.ClickOnAction(ColorPaletteAction.Remove);
                    colorPaletteEditor.WaitUntilSpinnerGone();
                    // The final state is [blue]. The entity is not saved again; the finally block
                    // deletes it.
                    colorPaletteEditor.AssertAddedColor(new[] { addedColor3 }, "Fail: Color is not removed.");
                }
                finally
                {
                    DeleteCreatedEntity(columnName);
                }
            });
        }

        [Test]
        private void FilePickerEditor()
        {

        }

        [Test]
        private void FileContentPickerEditor()
        {

        }

        [Test]
        private void MultiFilePickerEditor()
        {

        }

        /// <summary>
        /// Works through an edit template dialog using raw selectors. It clicks the first cell of
        /// #CellDataView, chooses Edit from the action menu, opens the SelectedValue dropdown in
        /// the "Edit" dialog, and picks the item whose text contains columnName. It then confirms
        /// the inner dialog and after that the outer one. Each lookup is asserted non-null before
        /// use, so a missing element fails with a message naming the step.
        /// </summary>
        private void SetDataOnEditTemplateDialog(WebDriverWait waitableDriver, RemoteWebDriver driver, string columnName)
        {
            IWebElement cellDataView = waitableDriver.GetElementByCssSelector("#CellDataView");
            FrameworkUnitTestAssertion.AssertNotNull(cellDataView, "Fail : Cell data view not found after clicked on edit template dialog button");
            // ":eq(0)" and ":contains" are jQuery selector extensions; this one takes the cell in
            // the first row.
            IWebElement firstCell = waitableDriver.GetElementByCssSelector("#CellDataView tr:eq(0) .celldata");
            FrameworkUnitTestAssertion.AssertNotNull(firstCell, "Fail : First cell on cell data view not found.");
            firstCell.Click();
            IWebElement actionMenu = waitableDriver.GetElementByCssSelector(".menu-holder-base li span:contains(Edit)");
            FrameworkUnitTestAssertion.AssertNotNull(actionMenu, "Fail : Edit action on action list menu not found.");

            actionMenu.Click();
            // The dialog element is kept so that its OK button is searched only inside it, not
            // across the whole page.
            IWebElement dialog = WebElementHelper.GetDialogByTitle(waitableDriver, "Edit");

            IWebElement dropdownArrow = waitableDriver.GetElementByCssSelector("[data-path*='SelectedValue'] .arrow-down:visible");
            FrameworkUnitTestAssertion.AssertNotNull(dropdownArrow, "Fail : Dropdown arrow not found on selected value combo box.");
            dropdownArrow.Click();

            // The anchor found here is used only to check that the item is present. The click
            // itself goes through a jQuery script on a span that has the same text.
            IWebElement listItem = waitableDriver.GetElementByCssSelector($".viewPicker li a:contains({columnName}):visible");
            FrameworkUnitTestAssertion.AssertNotNull(listItem, $"Fail : '{columnName}' list item not found on opened dropdown list.");
            driver.ExecuteScript($"$('.viewPicker li span:contains({columnName})').click()");

            IWebElement okButton = waitableDriver.GetElementByCssSelector(dialog, ".dp-button");
            FrameworkUnitTestAssertion.AssertNotNull(okButton, "Fail : Ok button on edit dialog not found.");
            // The inner Edit dialog's OK comes first; "#btnOk" then closes the outer template
            // dialog.
            okButton.Click();

            okButton = waitableDriver.GetElementByCssSelector("#btnOk");
            FrameworkUnitTestAssertion.AssertNotNull(okButton, "Fail : Ok button on edit template dialog not found.");
            okButton.Click();
        }

    }
}
