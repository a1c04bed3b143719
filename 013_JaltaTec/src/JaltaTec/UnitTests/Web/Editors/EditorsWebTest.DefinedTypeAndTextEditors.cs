/*
 * Drives Selenium browser tests of designer property editors, each running inside
 * WebTestRunner.RunTest with the WebDriver it supplies. DefinedTypeEditor and
 * RowLinkTextEditorTest open the same form, drop a Data Grid into one layout cell and then work
 * the editors in the right side bar. MergeTextEditor maps a flow input to merged text, saves the
 * flow and runs it. RichTextInputEditorTest goes through OpenEditorTestDialog,
 * SaveAndEditCreatedEntity and DeleteCreatedEntity. Three of the four tests undo stored changes in
 * a finally block: a data structure removal plus checkpoint revert, a backup restore, or an entity
 * deletion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Editors.Data_Structure_Editor;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Remote;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;

namespace JaltaTec.UnitTests.Web.Editors
{
    [FrameworkUnitTestCategory("Editors")]
    [TestFixture]
    public partial class EditorsWebTest : BaseUnitTest
    {
        /// <summary>
        /// Builds a data structure from the Defined Columns editor of a new data grid. It checks
        /// that the grid's columns follow the structure's members, that they survive a save and
        /// reopen of the form, and that they change when the structure is edited.
        /// </summary>
        [Test]
        public void DefinedTypeEditor()
        {
            WebTestRunner.RunTest((driver) => {
                // The header check below guards the rest of the test, since the layout lookup and
                // the checkpoint revert both assume this specific form is open.
                var formDesigner = new FormDesigner(driver, "a86011e7-82e0-11e9-9eac-902b34b80ee3",
                    "ab263526-1c04-11ea-97e3-902b34399dbf", "formId");

                formDesigner.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(formDesigner.Header.DesignerEntityName == "FormForControlTemplateTesting", $"Fail: Correct form name is not displayed on designer header, expected 'FormForControlTemplateTesting' but getting '{formDesigner.Header.DesignerEntityName}'");

                // The grid layout is found by its component ID, and the new Data Grid is dropped
                // into the cell addressed by (3, 1).
                var layout = formDesigner.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
                formDesigner.LeftSideBar.ToolBox.NodeTree.Click("Data Grid");

                var destination = layout.GetCellCoordinates(3, 1);
                formDesigner.LeftSideBar.ToolBox.DragAndDrop("Data Grid", layout, destination);
                // The property side bar reloads for the dropped grid, and its editors must not be
                // read until that finishes.
                formDesigner.RightSideBar.WaitForLoading();

                // From here on, any failure still reaches the finally block, which removes the
                // created data structure and reverts the form to its checkpoint.
                try
                {
                    //assert property editor
                    FrameworkUnitTestAssertion.Assert(formDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("PickTypes", 10), "Fail: 'Pick Types' combo editor is not displayed on formDesigner after taking 'Data Grid' on the form.");
                    // Choosing DefinedColumn in the PickTypes combo is what makes the Defined
                    // Columns editor available to the next lookup.
                    var comboEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("PickTypes");
                    comboEditor.ClickOnDropDownButton();
                    comboEditor.SelectItem("DefinedColumn");
                    var definedTypeEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<DefinedTypeEditor>("Defined Columns");
                    // The Create action opens a data structure designer in the portal; the spinner
                    // wait gives it up to ten seconds before the DataStructure page model attaches
                    // to it.
                    definedTypeEditor.ClickOnEntityAction(EntityAction.Create);

                    formDesigner.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    DataStructure dataStructure = new DataStructure(driver);
                    dataStructure.DataStructureName = "AutomatedDataStructreTesting";

                    // The first member gives only a name, so its type is left to whatever
                    // AddNewDataMembers uses by default. The other two set Boolean and Int32
                    // explicitly.
                    List<DataMemberInfo> dataMembers = new List<DataMemberInfo>();
                    dataMembers.Add(new DataMemberInfo { DataMemberName = "String" });
                    dataMembers.Add(new DataMemberInfo { DataMemberName = "Boolean", DataMemberType = "Boolean" });
                    dataMembers.Add(new DataMemberInfo { DataMemberName = "Age", DataMemberType = "Int32" });

                    // Add data member
                    dataStructure.AddNewDataMembers(dataMembers.ToArray());
                    // Issues are allowed to clear before SaveDataStructure(true) is called, and
                    // the spinner wait keeps the notification check from running while the save is
                    // still in progress.
                    dataStructure.WaitUntilAllGlobalIssuesIsGone();
                    dataStructure.SaveDataStructure(true);
                    dataStructure.WaitUntilSpinnerGone();

                    var notification = new NotificationBox(formDesigner);
                    notification.CheckAndCloseNotification();

                    // After the save the side bar reloads, so the Defined Columns editor is looked
                    // up again rather than reused. The expected entity is the structure name
                    // prefixed with Designers.DataStructures., the same full name the finally
                    // block removes.
                    formDesigner.RightSideBar.WaitForLoading();
                    definedTypeEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<DefinedTypeEditor>("Defined Columns");
                    FrameworkUnitTestAssertion.Assert(definedTypeEditor.MatchSelectedEntityWithWait("Designers.DataStructures.AutomatedDataStructreTesting", 5), $"Fail: Created data structure is not displayed as selected on DefinedTypeEditor, expected selected entity as 'Designers.DataStructures.AutomatedDataStructreTesting',but getting '{definedTypeEditor.SelectedEntity}'");

                    //assert updateColumnsEditor
                    FrameworkUnitTestAssertion.Assert(formDesigner.RightSideBar.Properties.HasEditorByPathWithWait("[Column Information,UpdateRuleDataTrigger]", 5), "Fail: 'Update Columns' property is not displayed after selecting 'DefinedColumn' type for data grid.");
                    // UpdateInput on Update Columns regenerates the grid's column list from the
                    // selected structure. The count is then waited on for up to five seconds
                    // before the names are compared.
                    var updateRateDataTriggerEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<UpdateRuleDataTriggerEditor>("Update Columns");
                    updateRateDataTriggerEditor.UpdateInput();
                    
                    var columnsEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Columns");
                    FrameworkUnitTestAssertion.Assert(columnsEditor.MatchItemCountWithWait(3, 5), $"Fail: Not getting expected number of columns for data grid when selecting defined types, expected '3' but getting '{columnsEditor.GetItemCount()}'");
                    // The expected names are given as Age, Boolean, String, not in the order the
                    // members were added (String, Boolean, Age).
                    columnsEditor.AssertItems(new[] { "Age", "Boolean", "String" },"Fail: Not getting expected columns for data grid when selecting defined types.");

                    // Closing the designer brings up the Save Form dialog. Saving there persists
                    // the grid so the reopen below can check stored state rather than what is on
                    // screen.
                    formDesigner.Header.ClickOnCloseIcon();
                    var dialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    dialog.Save();
                    formDesigner.WaitUntilSpinnerGone();

                    var homePage = new HomePage(driver);
                    // The form is reopened through the Edit Form row action of the report viewer
                    // in grid mode, and a FormDesigner is then built from the driver alone for the
                    // designer that action opened.
                    var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer of 'Form Designer' folder is not loaded.");
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow("FormForControlTemplateTesting", "Edit Form");
                    formDesigner.WaitUntilSpinnerGone();
                    formDesigner = new FormDesigner(driver);
                    // The Explorer tab is used to select the existing grid by its display name,
                    // which brings its properties back into the right side bar.
                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click("Dynamic DataGrid [SilverDynamicDataGrid]");
                    string selectedComponentShortName = formDesigner.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selectedComponentShortName == "Dynamic DataGrid [SilverDynamicDataGrid]", $"Fail: Dynamic data grid control is not selected on explorer tab after clicking on it, getting selected control as '{selectedComponentShortName}'");

                    formDesigner.RightSideBar.WaitForLoading();
                    comboEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("PickTypes");
                    // These checks confirm that the pick type, the selected structure and the
                    // three columns were all stored with the form.
                    FrameworkUnitTestAssertion.Assert(comboEditor.GetCurrentValue() == "DefinedColumn", "Fail: 'DefinedColumn' is not selected as 'PickType' after editing the form.");
                    definedTypeEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<DefinedTypeEditor>("Defined Columns");
                    FrameworkUnitTestAssertion.Assert(definedTypeEditor.MatchSelectedEntityWithWait("Designers.DataStructures.AutomatedDataStructreTesting", 5), $"Fail: Data structure is displayed as selected on DefinedTypeEditor after editing the form, expected selected entity as 'Designers.DataStructures.AutomatedDataStructreTesting',but getting '{definedTypeEditor.SelectedEntity}'");
                    columnsEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Columns");
                    columnsEditor.AssertItems(new[] { "Age", "Boolean", "String" }, "Fail: Not getting expected columns for data grid after editing the form.");
                    // The Edit action reopens the same data structure. The test removes Boolean
                    // and adds a DateTime member whose type label is "Date Time".
                    definedTypeEditor.ClickOnEntityAction(EntityAction.Edit);

                    formDesigner.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    dataStructure = new DataStructure(driver);
                    dataStructure.DeleteDataMembers(new[] { "Boolean" });
                    dataMembers = new List<DataMemberInfo>();
                    dataMembers.Add(new DataMemberInfo { DataMemberName = "DateTime", DataMemberType = "Date Time" });

                    // Add data member
                    dataStructure.AddNewDataMembers(dataMembers.ToArray());
                    dataStructure.SaveDataStructure(true);
                    dataStructure.WaitUntilSpinnerGone();
                    // The NotificationBox created before the form was reopened is reused here.
                    notification.CheckAndCloseNotification();

                    formDesigner.RightSideBar.WaitForLoading();
                    definedTypeEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<DefinedTypeEditor>("Defined Columns");
                    // Update Columns has to be triggered again, because changing the structure
                    // does not by itself refresh the grid's columns in this flow.
                    updateRateDataTriggerEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<UpdateRuleDataTriggerEditor>("Update Columns");
                    updateRateDataTriggerEditor.UpdateInput();
                    formDesigner.RightSideBar.WaitForLoading();
                    columnsEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Columns");
                    // Three columns are still expected: the three original members, minus Boolean,
                    // plus DateTime, which gives 3 - 1 + 1 = 3, now listed as Age, DateTime,
                    // String.
                    FrameworkUnitTestAssertion.Assert(columnsEditor.MatchItemCountWithWait(3, 5), $"Fail: Not getting expected number of columns for data grid when editing values under created defined types, expected '3' but getting '{columnsEditor.GetItemCount()}'");
                    columnsEditor.AssertItems(new[] { "Age", "DateTime", "String" }, "Fail: Not getting expected columns for data grid when editing values under created defined types.");
                }
                finally
                {
                    // The structure is only removed if it exists, because a failure before the
                    // Create action leaves nothing to delete. The service call runs under the
                    // current user context instead of going through the browser.
                    if (DataStructureService.Instance.GetDataStructureByName(UserContextHolder.GetCurrent(), "Designers.DataStructures.AutomatedDataStructreTesting") != null)
                        DataStructureService.Instance.RemoveDataStructureByName(UserContextHolder.GetCurrent(), "Designers.DataStructures.AutomatedDataStructreTesting");

                    //Revert the Check point
                    formDesigner?.RevertToCheckPoint("UnitTestCheckPoint");
                }
            });
        }

        /// <summary>
        /// Sets the flow's Name input mapping to merged plain text that joins the First field with
        /// a literal. It then runs the flow and checks the combined output shown in the
        /// notification.
        /// </summary>
        [Test]
        public void MergeTextEditor()
        {
            // The same flow ID is used to open the designer and to create the backup checkpoint.
            string flowId = "ac73fc07-73dd-11ea-aa18-408d5c973c5c";
            WebTestRunner.RunTest((driver) =>
            {
                // The checkpoint is taken before any designer change, and the finally block below
                // restores the flow from its ComponentRegistrationId.
                var checkpoint = ElementRegistrationBackup.CreateCheckpoint(Tests.Utilities.Helpers.LoginAndGetSessionUserContext(), flowId, "MergeTextEditorTestBackup");

                var flowDesigner = new FlowDesignerPage(driver, "730b116e-57ae-11e9-9e90-08606edaf372", flowId);

                flowDesigner.WaitForPortalSpinner();

                // The Name input is switched to the MergePlainText mapping, and its editor is then
                // opened from the property grid layer found by the CSS selector.
                var dataDesigner = flowDesigner.OpenInputDataDesigner(true);
                dataDesigner.ListView.SetMapping("Name", MappingType.MergePlainText, false);

                var dialog = new PropertyGridDialog(".dp-property-grid-layer", flowDesigner);
                var mergeEditor = dialog.PropertyGrid.GetEditorByDataLabel<MergeTextEditor>("Name");
                mergeEditor.ShowEditor();

                flowDesigner.WaitUntilSpinnerGone();

                // Clicking First in the merge tree inserts that field; the literal text is then
                // appended after it in the rich text control.
                var mergeDialog = new MergeEditorDialog(flowDesigner);
                mergeDialog.MergeTree.Click("First");

                var iframe = driver.FindElementSafe(By.CssSelector("iframe"));

                mergeDialog.RichTextControl.AppendText("Cena");

                mergeDialog.WaitUntilSpinnerGone();
                mergeDialog.Save();

                // The column property editor flag is set before submitting, as it is again for the
                // run dialog further down.
                dialog.IsColumnPropertyEditorDialog = true;
                dialog.SubmitValueOnPropertyGrid();
                dialog.IsDialogClosed();

                // The input data designer is saved and closed before the flow designer, whose
                // close icon raises the Save Flow dialog handled inside the try.
                dataDesigner.SaveAndClose();

                flowDesigner.Header.ClickOnCloseIcon();
                flowDesigner.WaitUntilSpinnerGone();

                try
                {
                    var eleDia = new ElementRegistrationDialog(flowDesigner, "Save Flow");
                    eleDia.Save();
                    flowDesigner.WaitUntilSpinnerGone();

                    var homePage = new HomePage(driver);
                    var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Running the flow from its report viewer row opens a Flow Input Data dialog,
                    // where a value is supplied for First.
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow("MergeTextEditorTest", "Run Flow");
                    homePage.WaitUntilSpinnerGone();

                    dialog = new PropertyGridDialog(homePage, "Flow Input Data", true, true);
                    dialog.IsColumnPropertyEditorDialog = true;
                    var bindingEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("First");
                    bindingEditor.Text = "John";
                    dialog.SubmitValueOnPropertyGrid();

                    var notification = new NotificationBox(homePage);
                    // The notification has to contain the entered First value directly followed by
                    // the appended literal, which shows that the merge text joined the field and
                    // the literal with nothing in between.
                    FrameworkUnitTestAssertion.Assert(notification.HasExpectedContent("JohnCena"), $"Fail: Expected Value is not displayed in notification popup, Expected: 'JohnCena' and Actual: " + notification.NotificationText);
                }
                finally
                {
                    ElementRegistrationBackup.RestoreBackup(Tests.Utilities.Helpers.LoginAndGetSessionUserContext(), checkpoint.ComponentRegistrationId);
                }
            });
        }

        /// <summary>
        /// Checks the row link URL editor of a data grid typed to the Bikes entity. This covers its
        /// initial empty length, text entry through the merge dialog with a field inserted, and the
        /// text being kept when the dialog is reopened.
        /// </summary>
        [Test]
        public void RowLinkTextEditorTest()
        {
            WebTestRunner.RunTest((driver) => {
                var formDesigner = new FormDesigner(driver, "a86011e7-82e0-11e9-9eac-902b34b80ee3",
                    "ab263526-1c04-11ea-97e3-902b34399dbf", "formId");

                formDesigner.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(formDesigner.Header.DesignerEntityName == "FormForControlTemplateTesting", $"Fail: Correct form name is not displayed on designer header, expected 'FormForControlTemplateTesting' but getting '{formDesigner.Header.DesignerEntityName}'");

                var layout = formDesigner.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
                formDesigner.LeftSideBar.ToolBox.NodeTree.Click("Data Grid");

                var destination = layout.GetCellCoordinates(3, 1);
                formDesigner.LeftSideBar.ToolBox.DragAndDrop("Data Grid", layout, destination);
                formDesigner.RightSideBar.WaitForLoading();

                // The entity is chosen by walking the type picker tree from User Defined Types to
                // Entities to Bikes. The tree has to finish loading after Entities is expanded
                // before Bikes can be found.
                var typePickerEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<TypePickerEditor>("Type");
                var typesTreeView = typePickerEditor.OpenList();

                FrameworkUnitTestAssertion.Assert(typesTreeView.IsNodeVisible("User Defined Types"), "Fail: 'User Defined Types' node is not present under list of type picker editor.");
                typesTreeView.Expand("User Defined Types");
                FrameworkUnitTestAssertion.Assert(typesTreeView.IsNodeVisible("Entities"), "Fail: 'UserEntities' node is not displayed after expanding 'User Defined Types' node under list of type picker editor.");
                typesTreeView.Expand("Entities");
                typesTreeView.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(typesTreeView.IsNodeVisible("Bikes"), "Fail: 'Bikes' node is not displayed after expanding 'Entities' node under list of type picker editor.");
                typesTreeView.Click("Bikes");
                
                formDesigner.WaitUntilSpinnerGone();
                // Show Row Link only appears once a type is set, and setting it to true is what
                // reveals the Link URL editor.
                FrameworkUnitTestAssertion.Assert(formDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Show Row Link", 5), "Fail: 'Show Row Link' bool editor is not displayed under properties when taking dynamic data grid control on the form.");
                var boolEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Show Row Link");
                boolEditor.Value = true;
                FrameworkUnitTestAssertion.Assert(formDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Link URL", 5), "Fail: 'Link URL' editor is not displayed under properties after setting value of 'Show Row Link' bool editor to true.");
                //Asserting URL editor
                var rowLinkTextEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<RowLinkTextEditor>("Link URL");
                // A new grid starts with an empty URL, so its length is expected to be 0.
                FrameworkUnitTestAssertion.Assert(rowLinkTextEditor.MatchURLLength(0), $"Fail: Not getting expected URL length, expected '0' but getting '{rowLinkTextEditor.URLLength}'");
                rowLinkTextEditor.ShowEditor();

                //Asserting Merge(Edit text) editor
                var mergeDialog = new MergeEditorDialog(formDesigner);
                // The merge tree lists the fields of the chosen type, so BikeModel and BikePrice
                // are expected there because Bikes was selected.
                FrameworkUnitTestAssertion.Assert(mergeDialog.MergeTree.IsNodeVisible("BikeModel"), "Fail: 'BikeModel' field is not displayed on merge tree when selected type as 'Bikes'");
                FrameworkUnitTestAssertion.Assert(mergeDialog.MergeTree.IsNodeVisible("BikePrice"), "Fail: 'BikePrice' field is not displayed on merge tree when selected type as 'Bikes'");
                string textToBeProvided = "https://maker.example/ ";
                mergeDialog.Text = textToBeProvided;
                mergeDialog.MergeTree.Click("BikeName");
                // Clicking BikeName after text has been entered puts the field on a new line, so
                // the expected text is the typed string, then CR LF, then the field name.
                string expectedMergeDialogText = textToBeProvided + "\r\nBikeName";
                FrameworkUnitTestAssertion.Assert(mergeDialog.Text == expectedMergeDialogText, $"Fail: Expected text is not displayed on merger editor of MergeTextEditor, expected '{expectedMergeDialogText}' but getting '{mergeDialog.Text}'.");
                mergeDialog.Save();
                FrameworkUnitTestAssertion.Assert(mergeDialog.IsDialogClosed(), "Fail: Merger editor dialog does not get closed after clicking on its 'Save' button.");
                // After saving, the editor is expected to report a length of 22.
                FrameworkUnitTestAssertion.Assert(rowLinkTextEditor.MatchURLLength(22), $"Fail: Not getting expected URL length after giving it a URL value, expected '22' but getting '{rowLinkTextEditor.URLLength}'");
                rowLinkTextEditor.ShowEditor();
                // The earlier dialog instance is closed, so a new MergeEditorDialog is built after
                // reopening the editor to check that the saved text is still there.
                mergeDialog = new MergeEditorDialog(formDesigner);
                FrameworkUnitTestAssertion.Assert(mergeDialog.Text == expectedMergeDialogText, $"Fail: Expected text is not displayed on merger editor of MergeTextEditor, expected '{expectedMergeDialogText}' but getting '{mergeDialog.Text}'.");
            });
        }

        /// <summary>
        /// Enters formatted text into a RichTextInputEditor, saves the entity and reopens it to
        /// check that the text and formatting were kept, then replaces the text with italic
        /// content.
        /// </summary>
        [Test]
        public void RichTextInputEditorTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The label names both the editor looked up in the property grid and the entity
                // that the finally block deletes.
                string propertyLabel = "RichTextInputEditor";
                try
                {
                    // OpenEditorTestDialog returns the property grid dialog and also passes out
                    // the home page, which is later handed to SaveAndEditCreatedEntity.
                    var propertyGridDialog = OpenEditorTestDialog(driver, out var homePage, propertyLabel);
                    var richTextInputEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<RichTextInputEditor>(propertyLabel);

                    // A run of punctuation that includes escaped double quotes and backslashes,
                    // used to check that they come back unchanged.
                    string textToBeEntered = "Automation \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                    richTextInputEditor.RichText.SetValue(textToBeEntered);
                    // The Enter key starts a new line, which is why the expected value contains CR
                    // LF before the second word.
                    richTextInputEditor.RichText.AppendText(Keys.Enter); //new line
                    richTextInputEditor.RichText.AppendText("Testing");
                    // Bold and underline are applied to the selected word by chained calls, and
                    // each is then checked on that word alone.
                    richTextInputEditor.RichText.SelectParticularText("Testing");
                    richTextInputEditor.RichText.MakeBold().PutUnderline();
                    FrameworkUnitTestAssertion.Assert(richTextInputEditor.RichText.GetValue() == $"{textToBeEntered}\r\nTesting", $"Fail: Not getting expected text on richTextInputEditor, entered text as '{textToBeEntered}\r\nTesting' but getting '{richTextInputEditor.RichText.GetValue()}'");
                    FrameworkUnitTestAssertion.Assert(richTextInputEditor.RichText.HasBold("Testing"), $"Fail: 'Testing' is not bold after making it bold.");
                    FrameworkUnitTestAssertion.Assert(richTextInputEditor.RichText.HasUnderline("Testing"), $"Fail: 'Testing' is not underlined after underlining it.");

                    // Saving and reopening yields a new dialog, so the editor is looked up again
                    // to read the stored text and formatting.
                    propertyGridDialog = SaveAndEditCreatedEntity(driver, propertyGridDialog, homePage, propertyLabel);
                    richTextInputEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<RichTextInputEditor>(propertyLabel);

                    FrameworkUnitTestAssertion.Assert(richTextInputEditor.RichText.GetValue() == $"{textToBeEntered}\r\nTesting", $"Fail: Not getting expected text on richTextInputEditor after editing created entity, entered text as '{textToBeEntered}\r\nTesting' but getting '{richTextInputEditor.RichText.GetValue()}'");
                    FrameworkUnitTestAssertion.Assert(richTextInputEditor.RichText.HasBold("Testing"), $"Fail: 'Testing' is not bold after editing created entity,");
                    FrameworkUnitTestAssertion.Assert(richTextInputEditor.RichText.HasUnderline("Testing"), $"Fail: 'Testing' is not underlined after editing created entity,");

                    // The text is cleared before the new word is set, so the expected value is
                    // that word alone with nothing left from before.
                    richTextInputEditor.RichText.ClearText();
                    richTextInputEditor.RichText.SetValue("Decisions");
                    richTextInputEditor.RichText.SelectParticularText("Decisions");
                    richTextInputEditor.RichText.MakeItalic();
                    FrameworkUnitTestAssertion.Assert(richTextInputEditor.RichText.GetValue() == $"Decisions", $"Fail: Not getting expected text on richTextInputEditor, entered text as 'Decisions' but getting '{richTextInputEditor.RichText.GetValue()}'");
                    FrameworkUnitTestAssertion.Assert(richTextInputEditor.RichText.HasItalic("Decisions"), $"Fail: 'Decisions' is not italic after making it italic.");
                }
                finally
                {
                    // The created entity is deleted whether or not an assertion above failed.
                    DeleteCreatedEntity(propertyLabel);
                }
            });
        }
    }
}
