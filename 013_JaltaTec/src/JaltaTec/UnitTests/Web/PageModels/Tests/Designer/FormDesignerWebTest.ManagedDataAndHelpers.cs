/*
 * Browser-driven form designer tests and their helpers, written as one part of a partial NUnit
 * test class. ActiveFlowManagedDataTest works through a flow step and the form it edits. It checks
 * that each form control appears as a step input, moves those controls' data into 'Active Flow
 * Managed Data', then checks which inputs are left. The helpers share no fields; each one expects
 * the UI in a given state when called. ClearVerticalStack edits and saves a form surface directly
 * through the ORM, and the other helpers drive pages through page models and assert as they go.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    using TorveNor.Data.ORMapper;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;
    using OpenQA.Selenium.Remote;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using TorveNor.ComponentData;
    using JaltaTec.UnitTests.Web.PageModels.Action;
    using JaltaTec.UnitTests.Web.PageModels.Common.Action;
    using JaltaTec.UnitTests.Web.PageModels.Controls;
    using JaltaTec.UnitTests.Web.PageModels.Designer;
    using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
    using JaltaTec.UnitTests.Web.PageModels.Dialogs;
    using JaltaTec.UnitTests.Web.PageModels.PageControls;
    using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
    using JaltaTec.UnitTests.Web.PageModels.Report;
    using NorbeTix.UI.Forms;
    using Welnotec.Designers.Forms.Containers;
    using Decisions.UnitTests.Web.Designers.InputDataDesigner;
    using Decisions.UnitTests.Web.PageModels.Dialogs;

    public partial class FormDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// Scenario: at first every form control shows up as an input on the selected flow step.
        /// After nine data items are added under 'Active Flow Managed Data' and the form is saved,
        /// the step must keep only the two 'selected' inputs. Reopening the form must then show the
        /// nine items still there.
        /// </summary>
        [Test]
        public void ActiveFlowManagedDataTest()
        {
            // Everything below runs inside the runner's callback, which supplies the web driver
            // used by every page model.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow designer by fixed identifiers and selects one canvas step by its
                // id. The right sidebar then shows that step's inputs.
                var flowDesignerPage = new Designers.Flow.FlowDesignerPage(driver, "1fca010b-022c-11ea-9ca2-902b34b3f4ae", "dfdd3fcb-3460-11eb-9b37-0c9d9266b5e4");
                flowDesignerPage.Canvas.SelectStep("0d1c9fbb-874e-4373-af28-16e4c9cd1031");
                // The sidebar reloads after a step is selected, so editors are only looked up once
                // loading is done.
                flowDesignerPage.RightSideBar.WaitForLoading();
                // The steps below change and save the form. The finally block reverts to the named
                // checkpoint even when an assertion throws, so the next run again starts with zero
                // managed data items.
                try
                {
                    // Baseline: each of the eleven input editors must be present before any data
                    // is moved. Each check passes 5 as its wait argument because the sidebar may
                    // still be filling in.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,Check Box]", 5), "Fail: Input for CheckBox control is not present on the flow designer.");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,Check Box List]", 5), "Fail: Input for CheckBoxList control is not present on the flow designer.");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,Currency Box]", 5), "Fail: Input for CurrencyBox control is not present on the flow designer.");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,Date Time Picker]", 5), "Fail: Input for DateTimePicker control is not present on the flow designer.");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,File Download]", 5), "Fail: Input for FileDownload control is not present on the flow designer.");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,Image]", 5), "Fail: Input for Image control is not present on the flow designer.");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,Simple List]", 5), "Fail: Input for SimpleList control is not present on the flow designer.");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,Text Box]", 5), "Fail: Input for TextBox control is not present on the flow designer.");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,Time Picker]", 5), "Fail: Input for TimePicker control is not present on the flow designer.");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,selected Check Box List]", 5), "Fail: Input for selected CheckBoxList control is not present on the flow designer.");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,selected Simple List]", 5), "Fail: Input for selected SimpleList control is not present on the flow designer.");

                    // The sidebar action named after the form opens the form designer on top of
                    // the flow designer.
                    flowDesignerPage.RightSideBar.Properties.ClickOnAction("Edit FormWithAllDataTypesOfControls");

                    FormDesigner formDesigner = new FormDesigner(driver, 1);
                    // The spinner must be gone before the property grid is toggled, or the toggle
                    // can hit a designer that is still loading.
                    formDesigner.WaitUntilSpinnerGone();
                    formDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    formDesigner.RightSideBar.WaitForLoading();

                    // The editor is found by its visible data label. A count of 0 here depends on
                    // the checkpoint revert from the previous run.
                    DataDefinitionsPropertyEditor dataDefinitionsPropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<DataDefinitionsPropertyEditor>("Active Flow Managed Data");
                    dataDefinitionsPropertyEditor.AssertItemCounts(0, "Fail: Not getting expected count of data under 'Active Flow Managed Data' at default,");
                    dataDefinitionsPropertyEditor.ShowEditor();

                    // ShowEditor opens the data designer, which this page model then wraps.
                    DataDesignerPage dataDesignerPage = new DataDesignerPage(driver);
                    // The optional arguments after the name and type are flags passed straight to
                    // AddRow. Nine rows are added, yet ten are expected below, so the list view's
                    // count includes one row besides these nine.
                    dataDesignerPage.ListView.AddRow("TextBox");
                    dataDesignerPage.ListView.AddRow("Simple List", "String", true);
                    dataDesignerPage.ListView.AddRow("CheckBoxList", "Int32", true);
                    dataDesignerPage.ListView.AddRow("Currency Box", "Double", false, false, true);
                    dataDesignerPage.ListView.AddRow("CheckBox", "Boolean");
                    dataDesignerPage.ListView.AddRow("DateTime Picker", "Date Time");
                    dataDesignerPage.ListView.AddRow("TimePicker", "timespan", false, false, true);
                    dataDesignerPage.ListView.AddRow("File Download", "File Data");
                    dataDesignerPage.ListView.AddRow("Image", "Byte", true, false, true);
                    dataDesignerPage.ListView.AssertRowsCount(10);
                    // Saving returns to the form designer, which shows a spinner while it
                    // refreshes. The added data is only checked after that spinner is gone.
                    dataDesignerPage.SaveAndClose();
                    formDesigner.WaitUntilSpinnerGone();
                    dataDefinitionsPropertyEditor.AssertAddedData(new []{"TextBox", "Simple List",  "CheckBoxList", "CheckBox", "DateTime Picker", "TimePicker", "File Download", "Image"});

                    //save and close form designer
                    formDesigner.Header.Close();
                    // Closing the changed form brings up a 'Save Form' dialog. Saving and then
                    // waiting for the header to finish saving must happen before the check that
                    // the designer closed within 10.
                    SaveDialog dialog = new SaveDialog(formDesigner, "Save Form");
                    dialog.Save();
                    formDesigner.Header.WaitForSaving();
                    FrameworkUnitTestAssertion.Assert(formDesigner.IsDesignerGetsClosed(10), "Fail: Flow designer does not get closed.");

                    //Asserting flow designer
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,selected Check Box List]", 5), "Fail: Input for selected CheckBoxList control is not present on the flow designer when not added under 'Active Flow Managed Data'.");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,selected Simple List]", 5), "Fail: Input for selected SimpleList control is not present on the flow designer when not added under 'Active Flow Managed Data'.");
                    // These negative checks use HasEditorByPath without a wait. They can only be
                    // trusted because the two waited checks just above have already shown that the
                    // sidebar has reloaded. Otherwise an empty panel would let them all pass.
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.RightSideBar.Properties.HasEditorByPath("[Inputs,Check Box]"), "Fail: Input for CheckBox control is present on the flow designer even after adding it to 'Active Flow Managed Data'.");
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.RightSideBar.Properties.HasEditorByPath("[Inputs,Check Box List]"), "Fail: Input for CheckBoxList control is present on the flow designer even after adding it to 'Active Flow Managed Data'.");
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.RightSideBar.Properties.HasEditorByPath("[Inputs,Currency Box]"), "Fail: Input for CurrencyBox control is present on the flow designer even after adding it to 'Active Flow Managed Data'.");
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.RightSideBar.Properties.HasEditorByPath("[Inputs,Date Time Picker]"), "Fail: Input for DateTimePicker control is present on the flow designer even after adding it to 'Active Flow Managed Data'.");
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.RightSideBar.Properties.HasEditorByPath("[Inputs,File Download]"), "Fail: Input for FileDownload control is present on the flow designer even after adding it to 'Active Flow Managed Data'.");
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.RightSideBar.Properties.HasEditorByPath("[Inputs,Image]"), "Fail: Input for Image control is present on the flow designer even after adding it to 'Active Flow Managed Data'.");
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.RightSideBar.Properties.HasEditorByPath("[Inputs,Simple List]"), "Fail: Input for SimpleList control is present on the flow designer even after adding it to 'Active Flow Managed Data'.");
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.RightSideBar.Properties.HasEditorByPath("[Inputs,Text Box]"), "Fail: Input for TextBox control is present on the flow designer even after adding it to 'Active Flow Managed Data'.");
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.RightSideBar.Properties.HasEditorByPath("[Inputs,Time Picker]"), "Fail: Input for TimePicker control is present on the flow designer even after adding it to 'Active Flow Managed Data'.");

                    //Again opening form and asserting
                    flowDesignerPage.RightSideBar.Properties.ClickOnAction("Edit FormWithAllDataTypesOfControls");

                    // A fresh FormDesigner page model is built for the reopened designer. This
                    // time the editor must report the nine saved items, and the data designer must
                    // still show ten rows.
                    formDesigner = new FormDesigner(driver, 1);
                    formDesigner.WaitUntilSpinnerGone();
                    formDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    formDesigner.RightSideBar.WaitForLoading();

                    dataDefinitionsPropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<DataDefinitionsPropertyEditor>("Active Flow Managed Data");
                    dataDefinitionsPropertyEditor.AssertItemCounts(9, "Fail: Not getting expected count of data under 'Active Flow Managed Data'.");
                    dataDefinitionsPropertyEditor.ShowEditor();

                    dataDesignerPage = new DataDesignerPage(driver);
                    dataDesignerPage.ListView.AssertRowsCount(10);
                }
                finally
                {            
                    //Resetting form
                    flowDesignerPage.RevertToCheckPoint("FormWithAllDataTypesOfControlsCheckpoint");
                }
            });
        }

        /// <summary>
        /// For each vertical stack placed directly under the root container, removes all of its
        /// children. Other child types, and stacks nested deeper, are left as they are. If the root
        /// has no children, nothing is fetched or saved. Otherwise the surface's element
        /// registration is loaded by its RegistrationId and passed to SaveSurface, with null as the
        /// third argument.
        /// </summary>
        private void ClearVerticalStack(FormSurface formSurface)
        {
            FormSurface mainForm = formSurface;
            if (mainForm.RootContainer.Children.Count() > 0)
            {
                foreach (IFormComponent child in mainForm.RootContainer.Children)
                {
                    // Only the stack's own child collection is cleared. The root's collection,
                    // which the loop is enumerating, is not changed.
                    if (child is SilverVerticalStack currentContainer)
                        currentContainer.Children.Clear();
                }
                ElementRegistration rego = new ORM<ElementRegistration>().Fetch(formSurface.RegistrationId);
                FormSurfaceHelpers.SaveSurface(mainForm, rego, null);
            }
        }

        /// <summary>
        /// Binds a control's data picker to an existing form data item through the 'Pick From Data'
        /// dialog. When isControlSelected is true, the caller has already selected the control, so
        /// the explorer click and sidebar wait are skipped. datalabel picks the picker editor, with
        /// "Data Name" as the default. A form input named inputData must exist, or the node checks
        /// fail.
        /// </summary>
        private void PickFormData(FormDesigner formDesigner, string controlName, string inputData , string datalabel = "Data Name", bool isControlSelected = false)
        {
            if (!isControlSelected)
            {
                formDesigner.LeftSideBar.Explorer.NodeTree.Click(controlName);
                formDesigner.RightSideBar.WaitForLoading();
            }

            FormDataPickerEditor formDataPickerEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<FormDataPickerEditor>(datalabel);
            // 'Pick From Data' is only expected when the form has input data, which is why the
            // message names that condition.
            FrameworkUnitTestAssertion.Assert(formDataPickerEditor.HasPickFromData, $"Fail: 'Pick From Data' is not displayed for the '{controlName}' when form has input.");

            formDataPickerEditor.ClickOnPickFromData();

            PickFromDataDialog pickAsInputDialog = new PickFromDataDialog(formDesigner);
            // The 'Form Data' root must be visible before it is expanded, because inputData is
            // only visible once that node is open.
            FrameworkUnitTestAssertion.Assert(pickAsInputDialog.TreeView.IsNodeVisible("Form Data", true, 5, false), $"Fail: Added item in form 'Input Data' is not displayed on 'Pick Data' Dialog of FormDataPickerEditor.");
            pickAsInputDialog.TreeView.Expand("Form Data");
            FrameworkUnitTestAssertion.Assert(pickAsInputDialog.TreeView.IsNodeVisible(inputData, true, 5, false), $"Fail: Added item in form 'Input Data' is not displayed on 'Pick Data' Dialog of FormDataPickerEditor.");

            pickAsInputDialog.TreeView.Click(inputData);
            pickAsInputDialog.Pick();
            // After Pick, the dialog must close and the sidebar must reload before the caller
            // reads the updated editor.
            FrameworkUnitTestAssertion.Assert(pickAsInputDialog.IsDialogClosed(), $"Fail: 'Pick Data' dialog does not get closed when clicked on its 'Pick' button.");
            formDesigner.RightSideBar.WaitForLoading();
        }

        /// <summary>
        /// Expects the home page to show the report viewer part with the fixed id. It switches that
        /// part to grid mode and runs 'Run Form' on the row "FormForControlTemplateTesting", then
        /// checks three computed styles on the label found by labelComponentId. The form dialog is
        /// closed before the part is returned, so the caller can keep using the grid.
        /// </summary>
        private static ReportViewerPart RunFormAndAssertCSSStyle(string labelComponentId, HomePage homePage)
        {
            ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            // The row action is run through the grid view, so the view mode is set to Grid and
            // loading is awaited first.
            reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            reportViewerPart.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer of 'Form Designer' folder is not loaded.");
            reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FormForControlTemplateTesting", "Run Form");

            reportViewerPart.WaitForPortalSpinner();
            FormDialog baseFormDialog = new FormDialog(homePage);

            SilverLabel labelControl = baseFormDialog.GetComponentByID<SilverLabel>(labelComponentId);
            FrameworkUnitTestAssertion.Assert(labelControl.IsLoaded, $"Fail: Label control is not loaded on the form when running the form via 'Run Form' action.");

            // Expected values are in the form browsers use for computed styles. Colours come as
            // rgba strings: pure red is "rgba(255, 0, 0, 1)" and pure blue is "rgba(0, 0, 255,
            // 1)".
            labelControl.AssertLabelStyle("font-size", "40px", $"Font size does not matched on label control.");
            labelControl.AssertLabelStyle("color", "rgba(255, 0, 0, 1)", $"Font color does not matched on label control.");
            labelControl.AssertLabelStyle("background-color", "rgba(0, 0, 255, 1)", $"Background color does not matched on label control.");

            // Waiting for the dialog to close keeps it from covering the report viewer when the
            // caller uses the returned part.
            baseFormDialog.CloseFormDialog();
            baseFormDialog.WaitForFormDialogClosed();
            return reportViewerPart;
        }

        //Reusable method
        public static string AssertDefaultContainerOnForm(HomePage homePage, RemoteWebDriver driver, string subEntity, string templateWithinSubEntity, string nameOfTheForm, string baseRootContainer)
        {
            // Creates a form through the portal path 'All' → 'Create Form' → 'Create New', using
            // subEntity as the category and templateWithinSubEntity as the template. It opens the
            // new form's designer and checks that the default root container type equals
            // baseRootContainer. The list of container types must have seven items, including
            // "Grid". The designer is then closed and the new form's id is returned. The id is
            // looked up by nameOfTheForm in FORM_DESIGNER_FOLDER_ID.
            PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
            portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

            ContextMenu contextMenuControl = new ContextMenu(driver);
            FrameworkUnitTestAssertion.Assert(contextMenuControl.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' action designer portal.");
            FrameworkUnitTestAssertion.Assert(contextMenuControl.HasActionPresent("Create Form", 5), "Fail: 'Create Form' Action is not displayed after clicking on 'All' action designer portal.");

            contextMenuControl.ClickOnAction("Create Form");
            // 'Create Form' first offers a choice of options, and 'Create New' leads to the entity
            // dialog with categories and templates.
            EitherOrDialog eitherOrDialog = new EitherOrDialog(homePage, "Create Form");
            CreateEntityDialog createEntityDialog = eitherOrDialog.Create<CreateEntityDialog>("Create New");

            FrameworkUnitTestAssertion.Assert(createEntityDialog.IsCategoryDisplayed(subEntity), $"Fail: 'Create Form' dialog does not have '{subEntity}' sub entity.");
            createEntityDialog.SelectCategory(subEntity);

            FrameworkUnitTestAssertion.Assert(createEntityDialog.HasTemplate(templateWithinSubEntity, 5), $"Fail: '{templateWithinSubEntity}' option, is not displayed within '{subEntity}' category on 'Create Form' entity dialog.");
            createEntityDialog.SelectTemplate(templateWithinSubEntity);

            // The name dialog is looked up by its title, which is built from subEntity. For
            // example, a subEntity of "Form" gives "Create Form".
            CreateEntityNameDialog createEntityNameDialog = new CreateEntityNameDialog(homePage, $"Create {subEntity}");
            FrameworkUnitTestAssertion.Assert(createEntityNameDialog.IsDialogDisplayed(), $"Fail: Create {subEntity} dialog is not displayed when clicked on the {templateWithinSubEntity} present within the {subEntity} category on Create Form dialog.");

            // The name is cleared and the required-field message is checked before Create is
            // pressed on an empty name. The name is then set and Create pressed again, so the
            // dialog must still be open after the first press.
            createEntityNameDialog.ClearName();
            createEntityNameDialog.EnsureHasRequiredValidaion("Name cannot be empty");
            createEntityNameDialog.Create();

            createEntityNameDialog.Name = nameOfTheForm;
            // Focus leaves the name field before Create is pressed the second time.
            createEntityNameDialog.Tabout();
            createEntityNameDialog.Create();

            homePage.WaitForPortalSpinner();
            FormDesigner formDesigner = new FormDesigner(driver, 0);
            formDesigner.WaitUntilSpinnerGone();
            formDesigner.Header.AssertEntityName(nameOfTheForm, "Fail: Provided name of the form is not displayed on header.");
            // The lookup goes by name only, so the name should not match another entity in that
            // folder.
            string formID = DataFormHelper.GetEntityIDByName(FORM_DESIGNER_FOLDER_ID, nameOfTheForm);
            
            //Asserting Default Container Type
            formDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
            formDesigner.RightSideBar.WaitForLoading();

            // The combo is found by its data path rather than its label. Its Text gives the value
            // currently selected.
            ComboEditor comboEditor = formDesigner.RightSideBar.Properties.GetEditorByDataPath<ComboEditor>("[Layout,RootContainerType]");
            string actualContainerType = comboEditor.Text;
            FrameworkUnitTestAssertion.Assert(actualContainerType == baseRootContainer , $"Fail: For {subEntity}, default container type value does not match. Expected: '{baseRootContainer}' and Actual: '{actualContainerType}.");
            // The drop-down is opened first, because the item count and the "Grid" check read the
            // open list.
            comboEditor.ClickOnDropDownButton();
            comboEditor.AssertListItemsCount(7, $"Fail: Not getting expect count of items under the container type list on the {subEntity} designer.");
            FrameworkUnitTestAssertion.Assert(comboEditor.HasItem("Grid"), $"Fail: 'Grid' container type is not present under the container type list on the {subEntity} designer.");

            formDesigner.Header.ClickOnCloseIcon(); // Close the designer
            // The designer is closed with the cross icon, and closing is awaited before the
            // 10-wait check.
            formDesigner.WaitUntilDesignerClosed();
            FrameworkUnitTestAssertion.Assert(formDesigner.IsDesignerGetsClosed(10), $"Fail: Form designer does not gets closed after closing it via cross icon.");
            return formID;
        }

        /// <summary>
        /// Each of the five controls must report edges, via HasEdges(2), exactly when
        /// controlEdgesDisplayed is true. Any control that differs fails its own assertion.
        /// </summary>
        private static void AssertControlEdges(
            SilverTextBox textBox,
            SilverNumberBox numberBox,
            SilverCheckBox checkBox,
            SilverDateTimePicker dateTimePicker,
            SilverButton button,
            bool controlEdgesDisplayed)
        {
            // edgesData only fills in the failure message. For example, with true the failure
            // message reads "Control edges is Not displayed …". With false it is empty, so the
            // message reads "is  displayed".
            string edgesData = controlEdgesDisplayed ? "Not": string.Empty;
            FrameworkUnitTestAssertion.Assert(textBox.HasEdges(2) == controlEdgesDisplayed, $"Fail: Control edges is {edgesData} displayed for the textBox when the 'Show Control Edges' is set to {controlEdgesDisplayed}.");
            FrameworkUnitTestAssertion.Assert(numberBox.HasEdges(2) == controlEdgesDisplayed, $"Fail: Control edges is {edgesData} displayed for the numberBox when the 'Show Control Edges' is set to {controlEdgesDisplayed}.");
            FrameworkUnitTestAssertion.Assert(checkBox.HasEdges(2) == controlEdgesDisplayed, $"Fail: Control edges is {edgesData} displayed for the checkBox when the 'Show Control Edges' is set to false {controlEdgesDisplayed}.");
            FrameworkUnitTestAssertion.Assert(dateTimePicker.HasEdges(2) == controlEdgesDisplayed, $"Fail: Control edges is {edgesData} displayed for the dateTimePicker when the 'Show Control Edges' is set to false {controlEdgesDisplayed}.");
            FrameworkUnitTestAssertion.Assert(button.HasEdges(2) == controlEdgesDisplayed, $"Fail: Control edges is {edgesData} displayed for the button when the 'Show Control Edges' is set to false {controlEdgesDisplayed}.");
        }
    }
}
