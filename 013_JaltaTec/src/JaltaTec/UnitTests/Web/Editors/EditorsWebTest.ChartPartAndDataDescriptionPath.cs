/*
 * Selenium-driven UI tests for individual property-grid editors, each run inside
 * WebTestRunner.RunTest, which supplies the WebDriver. The simpler tests open a shared editor test
 * dialog, type or read a value, then save and reopen the created entity to check that the value
 * persisted, and delete that entity in a finally block. The chart part test drops a Chart Legend
 * onto a stored page, picks a chart part, saves, reads the saved surface back from configuration
 * storage, reopens the designer to re-check the value, and finally writes the surface back with
 * the container emptied. The data description path test builds a new flow, walks one input through
 * the constant, ignore and select-from-flow mappings, saves and reopens it, then checks validation
 * messages on an existing rule before deleting the flow.
 */
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.Designers.Flow;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using Welnotec.Designers.Forms.Containers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.PageModels;
using SilverVerticalStack = Welnotec.Designers.Forms.Containers.SilverVerticalStack;

namespace JaltaTec.UnitTests.Web.Editors
{
    /// <summary>
    ///  All Editors Test Cases
    ///  Covers - Editors test cases for Classic 5.9 including editors added in branch DEC-312_NewEditors
    /// </summary>
    [TestFixture]
    public partial class EditorsWebTest : BaseUnitTest
    {
        /// <summary>
        ///  Test Coverage - All Editors - ReadOnlyEditor
        /// </summary>
        [Test]
        public void ReadOnlyEditorTest()
        {
            WebTestRunner.RunTest(
                driver =>
                {
                    string editorDataLabel = "ReadOnlyEditor";
                    // OpenEditorTestDialog returns the property grid dialog for the editor under
                    // test and hands back the home page through its out parameter. Nothing is
                    // saved in this test, so it needs no cleanup block.
                    var propertyGridDialog = OpenEditorTestDialog(driver, out var homePage, editorDataLabel);

                    // Editors are located by their data label, and the same label string is the
                    // one passed to the dialog helper.
                    var readOnlyEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ReadOnlyEditor>(editorDataLabel);

                    string textToVerify = readOnlyEditor.Value;
                    // This is an exact string comparison, so any extra whitespace or formatting in
                    // the displayed value fails the test.
                    FrameworkUnitTestAssertion.Assert(textToVerify == "ReadOnlyData",
                        "Fail: Given value is not displayed on readOnlyEditor, expected 'ReadOnlyData' but getting '" + textToVerify + "'.");

                    // A second editor in the same dialog is checked by swapping the local
                    // reference; the dialog itself stays open.
                    readOnlyEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ReadOnlyEditor>("MultilineReadOnlyEditor");

                    textToVerify = readOnlyEditor.Value;
                    // The expected multi-line value uses CRLF separators, so Value must return the
                    // lines joined by \r\n; lines joined by a bare \n would not compare equal.
                    var expectedText = "De\r\nCi\r\nSions";
                    FrameworkUnitTestAssertion.Assert(textToVerify == expectedText,
                        "Fail: Given value is not displayed on multi-line read only editor, expected '" + expectedText + "' but getting '" + textToVerify + "'.");
                });
        }

        /// <summary>
        ///  Test Coverage - All Editors - ShortcutEditor
        /// </summary>
        [Test]
        public void ShortcutEditorTest()
        {
            WebTestRunner.RunTest(
                driver =>
                {
                    string editorDataLabel = "ShortcutEditor";

                    // The try also wraps opening the dialog, so DeleteCreatedEntity still runs
                    // when a failure happens before the entity is ever saved.
                    try
                    {
                        var propertyGridDialog = OpenEditorTestDialog(driver, out var homePage, editorDataLabel);

                        var shorCutEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ShortcutEditor>(editorDataLabel);

                        // The string mixes Selenium's Control key code with " h". The editor is
                        // expected to render this chord as "Control + H", with the key name
                        // upper-cased.
                        var shortcutText = Keys.Control + " h";
                        shorCutEditor.Text = shortcutText;

                        // MatchTextWithWait retries the comparison with a wait of 10 rather than
                        // reading the text once, because the editor updates its display after the
                        // keys arrive.
                        FrameworkUnitTestAssertion.Assert(shorCutEditor.MatchTextWithWait("Control + H", 10),
                            "Fail: Not getting entered value inside shortcut editor, expected 'Control + H' but getting " + shorCutEditor.Text);

                        // SaveAndEditCreatedEntity saves the entity and reopens it in a new
                        // dialog. Editors must be looked up again on the returned dialog, because
                        // the earlier editor object belongs to the dialog that was closed.
                        var propertyGridDialogOfCreatedEntity = SaveAndEditCreatedEntity(driver, propertyGridDialog, homePage, editorDataLabel);
                        shorCutEditor = propertyGridDialogOfCreatedEntity.PropertyGrid.GetEditorByDataLabel<ShortcutEditor>(editorDataLabel);
                        FrameworkUnitTestAssertion.Assert(shorCutEditor.MatchTextWithWait("Control + H", 10),
                            $"Fail: Shortcut editor does not has entered text when editing created entity, expected text as 'Control + H' but getting '{shorCutEditor.Text}'.");

                        // Typing "Auto" is expected to leave only "O". The editor keeps just the
                        // last key it receives, so of A, u, t and o only the final o remains,
                        // shown upper-cased.
                        shorCutEditor.Text = "Auto";
                        FrameworkUnitTestAssertion.Assert(shorCutEditor.MatchTextWithWait("O",10),
                            "Fail: Not getting expected value inside shortcut editor, when entering text as 'Auto' expected values as 'O' but getting " + shorCutEditor.Text);
                    }
		            finally
                    {
                        // Runs whether the assertions pass or throw, and removes the entity saved
                        // under this label so a rerun does not find it left over.
                        DeleteCreatedEntity(editorDataLabel);
                    }

                });
        }

        /// <summary>
        ///  Test Coverage - All Editors - PasswordTextModeEditor
        /// </summary>
        [Test]
        public void PasswordTextModeEditorTest()
        {
            WebTestRunner.RunTest(
                driver =>
                {
                    string editorDataLabel = "PasswordTextEditor";

                    try
                    {
                        var propertyGridDialog = OpenEditorTestDialog(driver, out var homePage, editorDataLabel);

                        var passwordTextModeType = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>(editorDataLabel);

                        // The value includes @ and $ so that the test checks that special
                        // characters survive typing, saving and reloading.
                        passwordTextModeType.Text = "Automation@$123";

                        // Reading Text back checks the field's stored value rather than the masked
                        // characters shown to the user.
                        string textToVerify = passwordTextModeType.Text;
                        FrameworkUnitTestAssertion.Assert(textToVerify == "Automation@$123",
                            "Fail: Password text mode editor does not has entered value, entered value as 'Automation@$123' but getting '" + textToVerify + "' ");

                        // Saving and reopening proves that the password value was persisted with
                        // the entity and not just kept in the browser.
                        var propertyGridDialogOfCreatedEntity = SaveAndEditCreatedEntity(driver, propertyGridDialog, homePage, editorDataLabel);

                        passwordTextModeType = propertyGridDialogOfCreatedEntity.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>(editorDataLabel);
                        textToVerify = passwordTextModeType.Text;

                        FrameworkUnitTestAssertion.Assert(textToVerify == "Automation@$123",
                            "Fail: Password text mode editor does not has entered text when editing created entity, expected text as 'Automation@$123' but getting '" + textToVerify + "' ");

                        // The field is emptied first, so the check below sees only the new string
                        // and not one combined with the value reloaded from storage.
                        passwordTextModeType.Clear();
                        passwordTextModeType.Text = "Testing123!@#$%*";

                        textToVerify = passwordTextModeType.Text;

                        FrameworkUnitTestAssertion.Assert(textToVerify == "Testing123!@#$%*",
                             "Fail: Not getting expected value inside password text mode editor, when entering value as 'Testing123!@#$%*', getting value as " + textToVerify);
                    }
                finally
                    {
                        // Deletes the entity created under this label, whether or not the
                        // assertions above passed.
                        DeleteCreatedEntity(editorDataLabel);
                    }
                });
        }

        /// <summary>
        ///  Test Coverage - All Editors - XChartEditor
        /// </summary>
        [Test]
        public void ChartPartPickerEditorTest()
        {
            // Declared outside the lambda so the finally block can reach them. They stay null if
            // the test fails before the save, which is why the cleanup uses null-conditional
            // access.
            FormSurface pageSurface = null;
            SilverVerticalStack rightVerticalStackControl = null;

            WebTestRunner.RunTest(
                driver =>
                {
                    // Opens the designer for a stored page, identified by two ids, and logs in
                    // with the given credentials.
                    var pageDesignerPage = new PageDesigner(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109","2f87bf3a-1cdd-408c-a0f9-b2c162fdbf59", "admin@portal.example", "admin");
                    pageDesignerPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // Confirms that the expected page is loaded before the test changes anything
                    // on it.
                    FrameworkUnitTestAssertion.Assert(pageDesignerPage.Header.DesignerEntityName == "EditorTestPage",
                        "Fail: Correct page name is not displayed on designer header, expected 'EditorTestPage' but getting '" +
                        pageDesignerPage.Header.DesignerEntityName + "'");

                    // Finds the target container in the browser by its component id. The same id
                    // is used after saving to find that container in the stored surface.
                    var rightVerticalStackBox = pageDesignerPage.GetContainerById<JaltaTec.UnitTests.Web.PageModels.Controls.Layouts.SilverVerticalStack>("f5523443-0308-4f17-a75c-8bae1756d469");
                    // Drags "Chart Legend" from the toolbox into the container at a zero offset.
                    // The right sidebar then loads the new control's properties, so the test waits
                    // for it before reading any editor.
                    pageDesignerPage.LeftSideBar.ToolBox.DragAndDrop("Chart Legend", rightVerticalStackBox, Point.Empty, true);
                    pageDesignerPage.RightSideBar.WaitForLoading();

                    // The "Chart" editor lists the chart parts that the legend can be linked to.
                    var chartPartPickerEditor = pageDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<ChartPartPickerEditor>("Chart");
                    chartPartPickerEditor.ComboBox.ClickOnArrowIcon();
                    // The list must be open before ItemCount and HasItem can read its entries.
                    FrameworkUnitTestAssertion.Assert(chartPartPickerEditor.ComboBox.IsListDisplayed(5),
                        "Fail: Combo list doesn't get open after clicking on its cross icon.");

                    var actualChartPartsCount = chartPartPickerEditor.ComboBox.ItemCount;
                    // Exactly one entry is expected, so the page must contain a single chart part,
                    // the "Areas Chart" checked next.
                    FrameworkUnitTestAssertion.Assert(actualChartPartsCount == 1,
                        $"Fail: List of 'ChartPartPickerEditor' does not have expected number of chart parts, expected '1' but getting '{actualChartPartsCount}'");

                    FrameworkUnitTestAssertion.Assert(chartPartPickerEditor.ComboBox.HasItem("Areas Chart", 10),
                        "Fail: 'Areas Chart' is not present under opened list of 'ChartPartPickerEditor'.");

                    // Choosing the item should make it the combo box's displayed Value, which is
                    // read back straight away.
                    chartPartPickerEditor.ComboBox.SelectItem("Areas Chart");
                    var actualChartPart = chartPartPickerEditor.ComboBox.Value;

                    FrameworkUnitTestAssertion.Assert(actualChartPart == "Areas Chart",
                        "Fail: Not getting Areas Chart as selected on 'ChartPartPickerEditor' after clicking on it, getting selected item as '" + actualChartPart + "'");

                    //Save Control
                    try
                    {
                        // Closing the designer brings up the "Save Page" dialog, and saving it
                        // persists the legend and its chosen chart part.
                        pageDesignerPage.Header.ClickOnCloseIcon();

                        var dialog = new ElementRegistrationDialog(pageDesignerPage, "Save Page");
                        dialog.Save();

                        //Verify that Control is saved properly
                        var configurationData = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), "2f87bf3a-1cdd-408c-a0f9-b2c162fdbf59");
                        // Parses the stored configuration for the page into a FormSurface. This
                        // copy reflects the saved state, including the new legend, and it is the
                        // object the finally block cleans and writes back.
                        pageSurface = FormSurfaceHelpers.ReadSurface(configurationData, "2f87bf3a-1cdd-408c-a0f9-b2c162fdbf59", false, false);

                        // GetAllChildren flattens the surface's component tree, so the container
                        // is found by id at any depth.
                        var allComponents = pageDesignerPage.GetAllChildren(pageSurface);

                        // The as cast yields null if the component with that id is not a
                        // SilverVerticalStack, and the cleanup then skips clearing its children.
                        rightVerticalStackControl = (allComponents.FirstOrDefault(c => c.ComponentId == "f5523443-0308-4f17-a75c-8bae1756d469") as SilverVerticalStack);

                        // A fresh PageDesigner reloads the page, so every value checked after this
                        // point comes from storage and not from the earlier browser state.
                        pageDesignerPage = new PageDesigner(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109","2f87bf3a-1cdd-408c-a0f9-b2c162fdbf59", "admin@portal.example", "admin");
                        pageDesignerPage.WaitUntilSpinnerGone();

                        //Verify that edited control gets displayed on page explorer
                        pageDesignerPage.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                        // Explorer nodes are named "name [type]", so the saved legend appears as
                        // ChartLegendPart under its own type.
                        FrameworkUnitTestAssertion.Assert(pageDesignerPage.LeftSideBar.Explorer.NodeTree.IsNodeVisible("ChartLegendPart [ChartLegendPart]"),
                            "Fail: ChartLegendPart control is not displayed on page explorer.");

                        // Selecting the node loads its properties into the right sidebar, which is
                        // awaited before the editor is read.
                        pageDesignerPage.LeftSideBar.Explorer.NodeTree.Click("ChartLegendPart [ChartLegendPart]");
                        pageDesignerPage.RightSideBar.WaitForLoading();

                        // The editor is fetched again because the page was reloaded, and the old
                        // reference points at elements that no longer exist.
                        chartPartPickerEditor = pageDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<ChartPartPickerEditor>("Chart");
                        actualChartPart = chartPartPickerEditor.ComboBox.Value;
                        FrameworkUnitTestAssertion.Assert(actualChartPart == "Areas Chart",
                            "Fail: Selected value is not displayed on chartPartPickerEditor after editing the created entity, expected selected value as 'Areas Chart' but getting '" + actualChartPart +
                            "'.");
                    }
                    finally
                    {
                        // Removes every child of the stored container, which takes out the dropped
                        // legend along with any other control held in that container.
                        rightVerticalStackControl?.Children.Clear();
                        // Loads the page's registration by the surface's RegistrationId so that
                        // SaveSurface can write the cleaned surface back under the same
                        // registration.
                        var elementRegistration = (new ORM<ElementRegistration>()).Fetch(pageSurface?.RegistrationId);
                        pageSurface?.SaveSurface(elementRegistration);
                    }
                });
        }

        /// <summary>
        ///  Test Coverage - All Editors - DataDescriptionPathEditor
        /// </summary>
        [Test]
        public void DataDescriptionPathEditorTest()
        {
            // Held outside the lambda so the finally block can delete the flow; it is set through
            // the out parameter when the flow is created.
            var flowID = (string)null;

            WebTestRunner.RunTest(
                driver =>
                {
                    try
                    {
                        // Creates a new flow under the given id, opens its designer, and returns
                        // the new flow's id, the home page and the designer page through out
                        // parameters.
                        CreateNewFlowAndOpenItsDesigner(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", "DataDescriptionPathEditorTestFlow", out flowID, out HomePage homePage, out FlowDesignerPage flowDesignerPage);

                        //Open 'Input Data Designer'
                        var dataDesignerPage = flowDesignerPage.OpenInputDataDesigner(true);

                        //Click on 'Add' button
                        dataDesignerPage.ListView.AddRow(name: "DataDescriptionPathEditor");

                        //Select mapping type as 'Constant' and click on edit icon
                        dataDesignerPage.ListView.SetMapping(0, MappingType.Constant);

                        //Open property grid dialog
                        var propertyGridDialog = new PropertyGridDialog(".dp-property-grid-layer", homePage)
                        {
                            IsColumnPropertyEditorDialog = true
                        };

                        // Set constant path value on input
                        var dataDefinitionPathEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("[Data Description Path Editor,Data Description Path Editor__constant]");
                        // The editor is reached by its data path, where the "__constant" suffix
                        // selects the constant-value field of this input.
                        dataDefinitionPathEditor.Text = "Test Value";
                        // Submitting closes the property grid layer and writes the constant back
                        // into the input's row.
                        propertyGridDialog.SubmitValueOnPropertyGrid();

                        FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), "Fail: Input's pop-up layer does nor gets closed after submitting its value.");

                        //Verify that value is set against input
                        var actualPathValue = dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.Constant);
                        // The list row should now show the constant itself as the input's mapping
                        // path.
                        FrameworkUnitTestAssertion.Assert(actualPathValue == "Test Value",
                            "Fail: Not getting correct selected path value for input on 'Data Definitions' dialog, expected selected path as 'Test Value' but getting '" + actualPathValue + "'.");

                        //Check 'Is List'
                        dataDesignerPage.ListView.ClickIsListCheckBox();

                        // Turning on "Is List" switches the mapping to Ignore. The row then shows
                        // "ignore" in lower case, while the selector below names it "Ignore".
                        actualPathValue = dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.Ignore);
                        FrameworkUnitTestAssertion.Assert(actualPathValue == "ignore",
                            "Fail: Not getting correct selected path value for input after setting its 'Is List' property to true on 'Data Definitions' dialog, expected selected path as 'ignore' but getting '" + actualPathValue + "'.");

                        // Open property grid dialog and verify 'Input Type' for input
                        propertyGridDialog = dataDesignerPage.ListView.ClickOnEditIconOfSelectedRow();
                        // Set to match the dialogs built directly in this test, which are all
                        // marked as column property editor dialogs.
                        propertyGridDialog.IsColumnPropertyEditorDialog = true;

                        var mappingTypeSelector = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Data Description Path Editor");

                        var actualInputTypeName = mappingTypeSelector.InputType;
                        // With "Is List" checked, the input's type becomes a list of its earlier
                        // type, shown as "List of String [System]".
                        FrameworkUnitTestAssertion.Assert(actualInputTypeName == "List of String [System]",
                            "Fail: Not getting expected input type name on 'MappingTypeSelector' Editor after setting its 'Is List' property to true, expected input type name as 'List of String [System]' but getting '" + actualInputTypeName + "'.");

                        var actualSelectedMappingType = mappingTypeSelector.SelectedMappingType;
                        FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Ignore",
                            "Fail: Not getting expected default selected mapping type for input on 'MappingTypeSelector' Editor after setting its 'Is List' property to true, expected selected mapping type as 'Ignore' but getting '" + actualSelectedMappingType + "'.");

                        // Submitting without changes keeps Ignore as the mapping and closes the
                        // layer again.
                        propertyGridDialog.SubmitValueOnPropertyGrid();
                        FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), "Fail: Input's pop-up layer does nor gets closed after submitting its value.");

                        //Select mapping type as 'Select Form Flow' and click on edit icon
                        dataDesignerPage.ListView.SetMapping(0, MappingType.SelectFromFlow);

                        //Open and Close 'Pick Data For Input' dialog
                        var pickDataForInputDialog = new PickDataForInputDialog(homePage, "DataDescriptionPathEditor");
                        // Switching to select-from-flow opens the "Pick Data For Input" dialog on
                        // its own; the page model only attaches to it, and closing it here leaves
                        // no path chosen.
                        pickDataForInputDialog.Close();
                        FrameworkUnitTestAssertion.Assert(pickDataForInputDialog.IsDialogClosed(), "Fail: 'Pick Data For Input' dialog does not get closed when clicking on its cross icon.");

                        //Open Property grid and open 'Pick Data For Input' dialog
                        propertyGridDialog = new PropertyGridDialog(".dp-property-grid-layer", homePage);
                        // The "__path" suffix selects the path field of the same input, and Edit
                        // reopens the picker dialog from that field.
                        var dataDescriptionPathEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DataDescriptionPathEditor>("[Data Description Path Editor,Data Description Path Editor__path]");
                        dataDescriptionPathEditor.Edit();

                        // Validate properties on opened dialog and select property
                        pickDataForInputDialog = new PickDataForInputDialog(homePage, "DataDescriptionPathEditor");

                        FrameworkUnitTestAssertion.Assert(pickDataForInputDialog.HasProperty("Flow Data"), "Fail: 'Flow Data' property is not displayed on 'Pick Data For Input' dialog.");
                        // Selecting a property loads its children into the dialog, so the spinner
                        // must be gone before the next property is looked up.
                        pickDataForInputDialog.SelectProperty("Flow Data");
                        pickDataForInputDialog.WaitUntilSpinnerGone();

                        FrameworkUnitTestAssertion.Assert(pickDataForInputDialog.IsPropertySelected("Flow Data"), "Fail: 'Flow Data' property is not selected after clicking on it on 'Pick Data For Input' dialog.");
                        // Picking the top-level node alone yields the one-segment path "Flow
                        // Data".
                        FrameworkUnitTestAssertion.Assert(pickDataForInputDialog.SelectedPath == "Flow Data", "Fail: Not getting correct selected path on 'Pick Data For Input' dialog, expected selected path as 'Flow Data' but getting '" +
                                                                                                               pickDataForInputDialog.SelectedPath + "'.");

                        FrameworkUnitTestAssertion.Assert(pickDataForInputDialog.HasProperty("BaseUrlToPortal"), "Fail: 'BaseUrlToPortal' property is not displayed on 'Pick Data For Input' dialog.");
                        pickDataForInputDialog.SelectProperty("BaseUrlToPortal");
                        pickDataForInputDialog.WaitUntilSpinnerGone();

                        // Picking a child adds to the path with a dot: "Flow Data" followed by
                        // "BaseUrlToPortal" gives "Flow Data.BaseUrlToPortal".
                        FrameworkUnitTestAssertion.Assert(pickDataForInputDialog.SelectedPath == "Flow Data.BaseUrlToPortal", "Fail: Not getting correct selected path on 'Pick Data For Input' dialog, expected selected path as 'Flow Data.BaseUrlToPortal' but getting '" +
                                                                                                                                pickDataForInputDialog.SelectedPath + "'.");
                        // Done closes the picker and writes the chosen path into the path editor
                        // of the property grid.
                        pickDataForInputDialog.Done();
                        FrameworkUnitTestAssertion.Assert(pickDataForInputDialog.IsDialogClosed(), "Fail: 'Pick Data For Input' dialog does not get closed when clicking on its 'Done' button.");

                        // Verify selected path value on 'DataDefinition' editor of 'Pick Data For Input' dialog
                        propertyGridDialog = new PropertyGridDialog(".dp-property-grid-layer", homePage)
                        {
                            IsColumnPropertyEditorDialog = true
                        };
                        // A new dialog object is bound to the same layer because the picker has
                        // closed, and the editor is looked up again through it.
                        dataDescriptionPathEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<DataDescriptionPathEditor>("[Data Description Path Editor,Data Description Path Editor__path]");

                        FrameworkUnitTestAssertion.Assert(dataDescriptionPathEditor.IsTextMatched("Flow Data.BaseUrlToPortal"), "Fail: DataDescriptionPath editor does not has selected path from 'Pick Data For Input' dialog, expected selected path as 'Flow Data.BaseUrlToPortal' but getting '" + dataDescriptionPathEditor.Text + "'.");
                        propertyGridDialog.SubmitValueOnPropertyGrid();
                        // Closure is checked here through the property grid itself rather than
                        // through the dialog.
                        FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: InputPopLayer does not get closed after clicking on its 'Close' button");

                        // A new page model binds again to the data designer, which is back in
                        // front once the layer has closed.
                        dataDesignerPage = new DataDesignerPage(driver);

                        // The row should now show the picked path under the select-from-flow
                        // mapping.
                        FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.SelectFromFlow) == "Flow Data.BaseUrlToPortal",
                            "Fail: Not getting correct selected path value for 'DataDescriptionPathEditor' input on 'Data Definitions' dialog when selecting select form flow mapping type, expected selected path as 'Flow Data.BaseUrlToPortal' but getting '" + dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.SelectFromFlow) +
                            "'.");
                        // Saves the input definitions into the flow and closes the data designer.
                        dataDesignerPage.SaveAndClose();

                        // Save Flow
                         flowDesignerPage = new FlowDesignerPage(driver, "DataDescriptionPathEditorTestFlow");
                        // Closing the flow designer brings up the "Save Flow" dialog, which
                        // persists the flow with its input mapping.
                        flowDesignerPage.Header.ClickOnCloseIcon();

                        var dialog = new ElementRegistrationDialog(flowDesignerPage, "Save Flow");
                        dialog.Save();

                        // Open just created flow to verify selected path on input
                         flowDesignerPage = new FlowDesignerPage(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", flowID);
                        // Reopens the flow by its new id so that the following checks read the
                        // saved data rather than the browser state.
                        flowDesignerPage.WaitUntilSpinnerGone();

                        //Open 'Input Data Designer'
                        dataDesignerPage = flowDesignerPage.OpenInputDataDesigner(true);

                        FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.SelectFromFlow) == "Flow Data.BaseUrlToPortal",
                            "Fail: Not getting correct selected path value for 'DataDescriptionPathEditor' input on 'Data Definitions' dialog when editing the created flow, expected selected path as 'Flow Data.BaseUrlToPortal' but getting '" + dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.SelectFromFlow) +
                            "'.");

                        // Opens the property grid for the first input's mapping so that the stored
                        // path can be checked in its editor.
                        dataDesignerPage.ListView.EditInputMapping(0);

                        //Check selected path on property grid from Flow
                        propertyGridDialog = new PropertyGridDialog(".dp-property-grid-layer", homePage)
                        {
                            IsColumnPropertyEditorDialog = true
                        };
                        dataDescriptionPathEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<DataDescriptionPathEditor>("[Data Description Path Editor,Data Description Path Editor__path]");
                        FrameworkUnitTestAssertion.Assert(dataDescriptionPathEditor.IsTextMatched("Flow Data.BaseUrlToPortal"),
                            "Fail: DataDescriptionPath editor does not has selected path from 'Pick Data For Input' dialog when editing the created flow, expected selected path as 'Flow Data.BaseUrlToPortal' but getting '" +
                            dataDescriptionPathEditor.Text + "'.");

                        // Opens a separate stored rule that already holds inputs with path
                        // mappings; it is not created or changed by this test.
                        var ruleDesignerPage = new RuleDesignerPage(driver, "14a195c1-ec4d-11e9-8da1-461ca8e40b61", "DataDefinitionEditorTest");
                        ruleDesignerPage.WaitForPortalSpinner();

                        //Open Rule Builder To Check Import - Issue#2272
                        ruleDesignerPage = ruleDesignerPage.OpenRuleBuilderLayer(2);
                        propertyGridDialog = new PropertyGridDialog(".rule-layer", ruleDesignerPage);
                        // This input's path is expected to show "Data not found", because it
                        // refers to data that the rule cannot resolve.
                        dataDescriptionPathEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<DataDescriptionPathEditor>("[Inputs,Before Or After Today,Before Or After Today__path]");
                        FrameworkUnitTestAssertion.Assert(dataDescriptionPathEditor.Validation.HasValidationWithMessage("Data not found"),
                            "Validation should be displayed on dataDescriptionPathEditor");
                        dataDescriptionPathEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<DataDescriptionPathEditor>("[Inputs,Days,Days__path]");
                        // This input's path is expected to fail with "Selected path is not valid",
                        // a different message from the input above.
                        FrameworkUnitTestAssertion.Assert(dataDescriptionPathEditor.Validation.HasValidationWithMessage("Selected path is not valid"),
                            "Validation should be displayed on dataDescriptionPathEditor");
                    }
                    finally
                    {
                        // Deletes the flow created by this test through its registration id,
                        // whether or not the checks above passed.
                        new ORM<ElementRegistration>().Delete(flowID);
                    }
                });
        }
    }
}
