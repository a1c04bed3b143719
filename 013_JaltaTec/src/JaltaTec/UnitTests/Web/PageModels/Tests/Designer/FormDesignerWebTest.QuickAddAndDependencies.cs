/*
 * Two Selenium browser tests drive the form designer. The first test drops controls onto cells of
 * the root grid and checks that each one shows a data-name validation. It then sets each name
 * through the quick add panel with Enter or Shift+Enter, and for Shift+Enter saves the form and
 * reads the stored surface to check that a Label was added. The second test edits forms that flows
 * depend on, checks the dependency count in the warning shown on close, and runs those flows from
 * a report list page. Both tests undo their changes in finally blocks.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using System.Drawing;
using TorveNor.ComponentData;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using NorbeTix.UI.Forms;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Design;
using TorveNor.Design.Form;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Portal;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class FormDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// Four controls each go through the same cycle: drop, check the quick add panel loaded,
        /// check the empty-name validation, type a name, submit and wait for the validation to
        /// clear. The name is submitted three ways across the controls: DoEnter,
        /// SendKey(Keys.Enter) and DoShiftEnter.
        /// </summary>
        [Test]
        public void SetDataNameUsingQuickAddPanel()
        {
            // The user context is captured before the browser runs and is used later to read the
            // saved form's bytes from ConfigurationStorageService.
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            // Declared outside the lambda's try so the finally block can hand it to
            // ClearFormSurface; it stays null if a failure comes before the first read of saved
            // data.
            FormSurface formSurface = null;

            WebTestRunner.RunTest((driver) =>
            {
                // The designer is opened on FORM_ID inside FORM_DESIGNER_FOLDER_ID, and the
                // spinner wait comes before any element lookup on the page.
                FormDesigner formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID, "formId", "admin@testsite.example", "admin");
                formDesigner.WaitUntilSpinnerGone();

                SilverGrid gridRootContainer = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                // Maps each control to the (Row, Column) grid cell it is dropped into; every
                // control gets a distinct cell, e.g. Textbox goes to row 6, column 1. The entries
                // are read in the order Textbox, TextArea, FileUpload, DateTimePicker, not in
                // insertion order.
                Dictionary<string, (int Row, int Column)> controlsPosition = new Dictionary<string, (int Row, int Column)>();
                controlsPosition.Add("Textbox", (6, 1));
                controlsPosition.Add("FileUpload", (2, 1));
                controlsPosition.Add("TextArea", (3, 1));
                controlsPosition.Add("DateTimePicker", (5, 2));

                var position = controlsPosition["Textbox"];
                // GetCellCoordinates turns the row and column into a Point that serves both as the
                // drop target and as the position checked by AssertControlPosition.
                Point coordinatesForTextbox = gridRootContainer.GetCellCoordinates(position.Row, position.Column);
                formDesigner.LeftSideBar.ToolBox.DragAndDrop("Text Box", gridRootContainer, coordinatesForTextbox);
                gridRootContainer.AssertControlPosition("Text Box", coordinatesForTextbox);
                // The quick add panel is looked up only after the drop, because the test expects
                // it to appear once a control has been added.
                QuickAddPanel quickAddPanel = formDesigner.QuickAddPanel;
                FrameworkUnitTestAssertion.Assert(quickAddPanel.IsLoaded(), "Fail: 'Set Data Name' quick add panel does not loaded after adding textbox control.");

                BasePropertyGrid properties = formDesigner.RightSideBar.Properties;
                // The DataName editor under "Common Properties" belongs to the control that was
                // just dropped; its name is still empty at this point, so the validation message
                // must be present.
                StringEditor dataNameOfTextboxControl = properties.GetEditorByDataPath<StringEditor>("Common Properties", "DataName");
                FrameworkUnitTestAssertion.Assert(dataNameOfTextboxControl.Validation.HasValidationWithMessage("Data Name cannot be empty"), "Fail: Validation does not appear on the data name property of textbox control.");

                // Setting Text and pressing Enter commits the name; WaitUntilAllValidationsGone is
                // then given a timeout argument of 5 and must return true for the assertion to
                // pass.
                quickAddPanel.Text = "RequiredTextbox";
                formDesigner.QuickAddPanel.DoEnter();
                FrameworkUnitTestAssertion.Assert(dataNameOfTextboxControl.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation from textbox data name property does not remove even we set the data name.");

                position = controlsPosition["TextArea"];
                Point coordinatesForTextArea = gridRootContainer.GetCellCoordinates(position.Row, position.Column);
                formDesigner.LeftSideBar.ToolBox.DragAndDrop("Text Box Multi Line", gridRootContainer, coordinatesForTextArea);
                gridRootContainer.AssertControlPosition("Text Box Multi Line", coordinatesForTextArea);
                // The panel and the property grid are fetched again for every control instead of
                // reusing the earlier objects, so each lookup reflects the newly selected control.
                quickAddPanel = formDesigner.QuickAddPanel;
                FrameworkUnitTestAssertion.Assert(quickAddPanel.IsLoaded(), "Fail: 'Set Data Name' quick add panel does not loaded after adding textarea control.");

                properties = formDesigner.RightSideBar.Properties;
                StringEditor dataNameOfTextAreaControl = properties.GetEditorByDataPath<StringEditor>("Common Properties", "DataName");
                FrameworkUnitTestAssertion.Assert(dataNameOfTextAreaControl.Validation.HasValidationWithMessage("Data Name cannot be empty"), "Fail: Validation does not appear on the data name property of textarea control.");

                quickAddPanel.Text = "RequiredTextArea";
                // Keys.Enter is sent as a raw Selenium key rather than through DoEnter, so both
                // ways of submitting are exercised.
                formDesigner.QuickAddPanel.SendKey(Keys.Enter);
                FrameworkUnitTestAssertion.Assert(dataNameOfTextAreaControl.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation from textarea data name property does not remove even we set the data name.");

                // Whatever assertion fails inside this block, the finally block still clears the
                // form surface that was last read from storage.
                try
                {
                    position = controlsPosition["FileUpload"];
                    Point coordinatesForFileUpload = gridRootContainer.GetCellCoordinates(position.Row, position.Column);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("File Upload", gridRootContainer, coordinatesForFileUpload);
                    gridRootContainer.AssertControlPosition("File Upload", coordinatesForFileUpload);
                    quickAddPanel = formDesigner.QuickAddPanel;
                    FrameworkUnitTestAssertion.Assert(quickAddPanel.IsLoaded(), "Fail: 'Set Data Name' quick add panel does not loaded after adding File Upload control.");

                    properties = formDesigner.RightSideBar.Properties;
                    StringEditor dataNameOfFileUploadControl = properties.GetEditorByDataPath<StringEditor>("Common Properties", "DataName");
                    FrameworkUnitTestAssertion.Assert(dataNameOfFileUploadControl.Validation.HasValidationWithMessage("DataName is required"), "Fail: Validation does not appear on the data name property of file upload control.");

                    // This name contains spaces and is submitted with DoShiftEnter, which the
                    // later checks expect to add a Label control as well as setting the name.
                    quickAddPanel.Text = "File Upload Data";
                    formDesigner.QuickAddPanel.DoShiftEnter();
                    // This waits on dataNameOfFileUploadControl. The file
                    // upload message also differs: "DataName is required" rather than "Data Name
                    // cannot be empty".
                    FrameworkUnitTestAssertion.Assert(dataNameOfFileUploadControl.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation from file upload data name property does not remove even we set the data name.");

                    // The form has to be saved through the "Save Form" registration dialog, and
                    // the spinner must finish, before the check, because the check reads persisted
                    // configuration data rather than the page.
                    formDesigner.Header.Save();
                    ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.Save();
                    formDesigner.WaitUntilSpinnerGone();

                    // The saved bytes for FORM_ID are read back and deserialized with
                    // FormSurfaceHelpers.ReadSurface; the resulting formSurface is also what the
                    // finally block clears.
                    byte[] formSurfaceData = ConfigurationStorageService.Instance.GetConfigurationData(userContext, FORM_ID);
                    formSurface = FormSurfaceHelpers.ReadSurface(formSurfaceData, FORM_ID);

                    // The first component whose DefaultComponentName is "Label" is taken as the
                    // one Shift+Enter created, and its ComponentId is kept so the second label can
                    // be told apart from it later.
                    IFormComponent[] childComponents = formDesigner.GetAllChildren(formSurface).ToArray();
                    IFormComponent labelControlCreatedForFileUpload = childComponents.FirstOrDefault(c => c.DefaultComponentName == "Label");
                    string componentIdofLabelCreatedForFileUpload = labelControlCreatedForFileUpload.ComponentId;

                    FrameworkUnitTestAssertion.Assert(labelControlCreatedForFileUpload.DefaultComponentName == "Label", "Fail: Label control does not get added after shift + enter on quick add panel.");

                    // The date time picker repeats the Shift+Enter path, which should produce a
                    // second Label after the next save.
                    position = controlsPosition["DateTimePicker"];
                    Point coordinatesForDateTimePicker = gridRootContainer.GetCellCoordinates(position.Row, position.Column);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Date Time Picker", gridRootContainer, coordinatesForDateTimePicker);
                    gridRootContainer.AssertControlPosition("Date Time Picker", coordinatesForDateTimePicker);
                    quickAddPanel = formDesigner.QuickAddPanel;
                    FrameworkUnitTestAssertion.Assert(quickAddPanel.IsLoaded(), "Fail: 'Set Data Name' quick add panel does not loaded after adding DateTimePicker control.");

                    properties = formDesigner.RightSideBar.Properties;
                    StringEditor dataNameOfDateTimePickerControl = null;
                    // The editor lookup runs inside DoSafeFromStaling and assigns the variable
                    // from within the lambda, which is why the variable is declared as null just
                    // before.
                    formDesigner.DoSafeFromStaling(() => dataNameOfDateTimePickerControl = properties.GetEditorByDataPath<StringEditor>("Common Properties", "DataName"));

                    FrameworkUnitTestAssertion.Assert(dataNameOfDateTimePickerControl.Validation.HasValidationWithMessage("Data Name cannot be empty"), "Fail: Validation does not appear on the data name property of date time picker control.");

                    quickAddPanel.Text = "Date time picker data";
                    formDesigner.QuickAddPanel.DoShiftEnter();
                    FrameworkUnitTestAssertion.Assert(dataNameOfDateTimePickerControl.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation from date time picker data name property does not remove even we set the data name.");

                    // A second save and read-back are needed because the label for the date time
                    // picker exists only in the designer until the form is saved again.
                    formDesigner.Header.Save();
                    elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.Save();
                    formDesigner.WaitUntilSpinnerGone();

                    formSurfaceData = ConfigurationStorageService.Instance.GetConfigurationData(userContext, FORM_ID);
                    formSurface = FormSurfaceHelpers.ReadSurface(formSurfaceData, FORM_ID);

                    childComponents = formDesigner.GetAllChildren(formSurface).ToArray();

                    // Excluding the first label's id forces a match on a different Label; if only
                    // the file upload's label had been saved, FirstOrDefault would return null
                    // here.
                    IFormComponent labelControlForDateTimePicker = childComponents.FirstOrDefault(c => c.DefaultComponentName == "Label" && c.ComponentId != componentIdofLabelCreatedForFileUpload);

                    FrameworkUnitTestAssertion.Assert(labelControlForDateTimePicker.DefaultComponentName == "Label", "Fail: Label control does not get added after shift + enter on quick add panel.");
                }
                finally
                {
                    // Clears the surface read from storage, so the controls added by this test are
                    // removed from the saved form.
                    formDesigner.ClearFormSurface(formSurface);
                }
            });

        }


        /// <summary>
        /// A threshold setting is read first and then lowered during the test. The warning count is
        /// checked on two forms: one used by four flows, then one used by one flow. Both forms are
        /// then run through the portal list page.
        /// </summary>
        [Test]
        public void FormDependencyWarningMessage()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            FormSurface formSurfaceForFormUsedInMultipleEntities = null;
            FormSurface formSurfaceForFormUsedInSingleEntities = null;

            // The designer settings come from PortalSettingsService, and the original threshold is
            // kept so the finally block can restore it.
            DesignerSettings designerSettings = PortalSettingsService.Instance.GetDesignerSettings(userContext);
            int initialValueOfDependentEntities = designerSettings.ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows;
            WebTestRunner.RunTest((driver) =>
            {
                // The designer opens the form from DEPENDENCY_ENTITY_FOLDER_ID that the four flows
                // depend on.
                FormDesigner formDesigner = new FormDesigner(driver, DEPENDENCY_ENTITY_FOLDER_ID, FORM_ID_WHICH_USED_IN_MULTIPLE_ENTITIES, "formId", "admin@testsite.example", "admin");
                formDesigner.WaitUntilSpinnerGone();

                SilverGrid gridRootContainer = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                // The text box is dropped at row 2, column 2; unlike the first test, its position
                // is not asserted.
                Point coordinatesForTextbox = gridRootContainer.GetCellCoordinates(2, 2);
                formDesigner.LeftSideBar.ToolBox.DragAndDrop("Text Box", gridRootContainer, coordinatesForTextbox);

                QuickAddPanel quickAddPanel = formDesigner.QuickAddPanel;
                FrameworkUnitTestAssertion.Assert(quickAddPanel.IsLoaded(), "Fail: 'Set Data Name' quick add panel does not loaded after adding textbox control.");

                BasePropertyGrid properties = formDesigner.RightSideBar.Properties;
                StringEditor dataNameOfTextboxControl = properties.GetEditorByDataPath<StringEditor>("Common Properties", "DataName");
                FrameworkUnitTestAssertion.Assert(dataNameOfTextboxControl.Validation.HasValidationWithMessage("Data Name cannot be empty"), "Fail: Validation does not appear on the data name property of textbox control.");

                quickAddPanel.Text = "RequiredTextbox";
                formDesigner.QuickAddPanel.DoEnter();
                FrameworkUnitTestAssertion.Assert(dataNameOfTextboxControl.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation from textbox data name property does not remove even we set the data name.");

                // Closing the designer, instead of saving from the header, still raises the "Save
                // Form" dialog, and saving there leads to the dependency warning.
                formDesigner.Header.Close();
                ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                elementRegistrationDialog.Save();

                WarningMessageDialog warningMessageDialog = new WarningMessageDialog(formDesigner);
                FrameworkUnitTestAssertion.Assert(warningMessageDialog.IsDialogLoaded(), "Fail: Warning dialog does not get loaded.");

                // The expected count of 4 matches the four flows that are run below with this
                // form's controls.
                string expectedMessage = "This Form has 4 dependencies, you may need to change them too. Do you want to continue?";
                string actualMessage = warningMessageDialog.GetMessage();
                FrameworkUnitTestAssertion.Assert(actualMessage == expectedMessage, $"Fail: Warning message does not matched. Expected is '{expectedMessage}' and actual is '{actualMessage}'");

                // Confirming with Yes lets the designer close; both waits must finish before the
                // portal page with the report viewer is used.
                warningMessageDialog.ClickYes();
                formDesigner.WaitUntilDesignerClosed();

                formDesigner.WaitUntilSpinnerGone();

                // Declared outside the try so the finally block removes only the components that
                // were actually found in the saved surfaces.
                IFormComponent componentForMultipleEntityUsage = null;
                IFormComponent componentForSingleEntityUsage = null;

                try
                {
                    byte[] formSurfaceData = ConfigurationStorageService.Instance.GetConfigurationData(userContext, FORM_ID_WHICH_USED_IN_MULTIPLE_ENTITIES);
                    formSurfaceForFormUsedInMultipleEntities = FormSurfaceHelpers.ReadSurface(formSurfaceData, FORM_ID_WHICH_USED_IN_MULTIPLE_ENTITIES);
                    IFormComponent[] childComponents = formDesigner.GetAllChildren(formSurfaceForFormUsedInMultipleEntities).ToArray();
                    // The Button and the TextBox are located in the saved surface, and their ids
                    // are later used to find the same controls inside each flow's form dialog.
                    IFormComponent button = childComponents.FirstOrDefault(c => c.DefaultComponentName == "Button");
                    string buttonComponentId = button.ComponentId;
                    componentForMultipleEntityUsage = childComponents.FirstOrDefault(c => c.DefaultComponentName == "TextBox");
                    string textboxComponentId = componentForMultipleEntityUsage.ComponentId;

                    Dictionary<string, string> componentIds = new Dictionary<string, string>
                    {
                        { "Textbox", textboxComponentId},
                        { "Button", buttonComponentId }
                    };

                    formDesigner.WaitUntilSpinnerGone();

                    // Each of the four flows is started from the list page, and its form is filled
                    // and submitted before the next one begins.
                    RunFlowsUsingSameEntity(formDesigner, "First Dependent Flow", componentIds);
                    RunFlowsUsingSameEntity(formDesigner, "Second Dependent Flow", componentIds);
                    RunFlowsUsingSameEntity(formDesigner, "Third Dependent Flow", componentIds);
                    RunFlowsUsingSameEntity(formDesigner, "Fourth Dependent Flow", componentIds);

                    //disabling the feature to check for warning message while form usage and save change the value back to previous
                    designerSettings.ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows = 0;
                    // SaveSettings persists the changed designerSettings object; even with the
                    // value set to 0, the test still expects the warning for the second form,
                    // showing "1 dependencies".
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

                    // formDesigner is replaced with a designer for the form used by a single flow,
                    // and the finally block calls RemoveComponentFromSurface on this newer
                    // instance.
                    formDesigner = new FormDesigner(driver, DEPENDENCY_ENTITY_FOLDER_ID, FORM_ID_WHICH_USED_IN_SINGLE_ENTITIES, "formId", "admin@testsite.example", "admin");
                    formDesigner.WaitUntilSpinnerGone();

                    gridRootContainer = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                    // The date time picker is dropped at row 4, column 2 of the second form's root
                    // grid.
                    Point coordinatesForDateTimePicker = gridRootContainer.GetCellCoordinates(4, 2);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Date Time Picker", gridRootContainer, coordinatesForDateTimePicker);

                    quickAddPanel = formDesigner.QuickAddPanel;
                    FrameworkUnitTestAssertion.Assert(quickAddPanel.IsLoaded(), "Fail: 'Set Data Name' quick add panel does not loaded after adding date time picker control.");

                    properties = formDesigner.RightSideBar.Properties;
                    StringEditor dataNameOfDateTimePickerControl = properties.GetEditorByDataPath<StringEditor>("Common Properties", "DataName");
                    FrameworkUnitTestAssertion.Assert(dataNameOfDateTimePickerControl.Validation.HasValidationWithMessage("Data Name cannot be empty"), "Fail: Validation does not appear on the data name property of date time picker control.");

                    quickAddPanel.Text = "DateTimeValue";
                    formDesigner.QuickAddPanel.DoEnter();
                    FrameworkUnitTestAssertion.Assert(dataNameOfDateTimePickerControl.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation from date time picker data name property does not remove even we set the data name.");

                    formDesigner.Header.Close();
                    elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.Save();

                    warningMessageDialog = new WarningMessageDialog(formDesigner);
                    FrameworkUnitTestAssertion.Assert(warningMessageDialog.IsDialogLoaded(), "Fail: Warning dialog does not get loaded.");

                    // The count of 1 matches the single "Fifth Dependent Flow" that uses this
                    // form.
                    expectedMessage = "This Form has 1 dependencies, you may need to change them too. Do you want to continue?";
                    actualMessage = warningMessageDialog.GetMessage();
                    FrameworkUnitTestAssertion.Assert(actualMessage == expectedMessage, $"Fail: Warning message does not matched. Expected is '{expectedMessage}' and actual is '{actualMessage}'");

                    warningMessageDialog.ClickYes();

                    // As with the multi-use form above, the designer closes after the warning is
                    // confirmed. The test therefore waits for the designer to close so that
                    // AssertListPage finds the report viewer on the portal list.
                    formDesigner.WaitUntilDesignerClosed();

                    formDesigner.WaitUntilSpinnerGone();

                    // Reads the second form's saved surface so that its Button and date time
                    // picker ids can be used inside the flow's form dialog.
                    formSurfaceData = ConfigurationStorageService.Instance.GetConfigurationData(userContext, FORM_ID_WHICH_USED_IN_SINGLE_ENTITIES);
                    formSurfaceForFormUsedInSingleEntities = FormSurfaceHelpers.ReadSurface(formSurfaceData, FORM_ID_WHICH_USED_IN_SINGLE_ENTITIES);
                    childComponents = formDesigner.GetAllChildren(formSurfaceForFormUsedInSingleEntities).ToArray();
                    button = childComponents.FirstOrDefault(c => c.DefaultComponentName == "Button");
                    buttonComponentId = button.ComponentId;
                    // The date time picker is matched on ComponentName "DateTime Picker", while
                    // every other lookup in this file matches on DefaultComponentName.
                    componentForSingleEntityUsage = childComponents.FirstOrDefault(c => c.ComponentName == "DateTime Picker");
                    string dataTimePickerComponentId = componentForSingleEntityUsage.ComponentId;

                    // The fifth flow is only started; the check is that its form dialog shows the
                    // newly added date time picker, and the dialog is not filled or submitted.
                    AssertListPage(formDesigner, "Fifth Dependent Flow");

                    FormDialog formDialog = new FormDialog(formDesigner);

                    SilverDateTimePicker dateTimePicker = formDialog.GetComponentByID<SilverDateTimePicker>(dataTimePickerComponentId);
                    SilverButton buttonControl = formDialog.GetComponentByID<SilverButton>(buttonComponentId);

                    FrameworkUnitTestAssertion.Assert(dateTimePicker.IsLoaded, "Fail: Date time picker control does not loaded on the form.");
                }
                finally
                {
                    // The original threshold is restored and saved before the components are
                    // removed, so the setting is reset even if a removal fails.
                    designerSettings.ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows = initialValueOfDependentEntities;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

                    // Each removal runs only if that component was found, pairing it with the
                    // surface read from the same form.
                    if (componentForMultipleEntityUsage != null)
                        formDesigner.RemoveComponentFromSurface(formSurfaceForFormUsedInMultipleEntities, componentForMultipleEntityUsage);

                    if (componentForSingleEntityUsage != null)
                        formDesigner.RemoveComponentFromSurface(formSurfaceForFormUsedInSingleEntities, componentForSingleEntityUsage);
                }
            });
        }

        /// <summary>
        /// Starts the named flow from the list page, types fixed text into the form's text box,
        /// waits until the box shows that text, then clicks the button. It waits for the dialog to
        /// close so the next flow starts from the list page. componentIds must hold the keys
        /// "Textbox" and "Button", otherwise the dictionary indexer throws.
        /// </summary>
        private void RunFlowsUsingSameEntity(BasePage page, string flowName, Dictionary<string, string> componentIds)
        {
            AssertListPage(page, flowName);

            FormDialog formDialog = new FormDialog(page);

            SilverTextBox textbox = formDialog.GetComponentByID<SilverTextBox>(componentIds["Textbox"]);
            SilverButton button = formDialog.GetComponentByID<SilverButton>(componentIds["Button"]);
            textbox.Text = "Brightwater";
            textbox.AssertUntilTextMatch("Brightwater", "Textbox value does not matched.");
            button.Click();
            formDialog.WaitForFormDialogClosed();
        }

        /// <summary>
        /// Looks up the report viewer part by its fixed component id and switches it to Grid mode.
        /// It asserts that both the part and the grid view have loaded, then runs the "Run Flow"
        /// row action on the row identified by flowName. Callers create a FormDialog right after
        /// this, so the final portal spinner wait has to finish first.
        /// </summary>
        private static void AssertListPage(BasePage page, string flowName)
        {
            ReportViewerPart reportViewerPart = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Page is not loaded with report viewer having right side as preview panel with actions.");
            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report viewer with rightside preview panel with actions is not loaded on Grid View");

            reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(flowName, "Run Flow");

            page.WaitForPortalSpinner();
        }
    }
}
