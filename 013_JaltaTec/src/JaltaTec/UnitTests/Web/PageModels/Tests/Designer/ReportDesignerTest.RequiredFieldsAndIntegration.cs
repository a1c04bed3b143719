/*
 * Selenium UI tests for the report designer. Each test gets a browser driver from WebTestRunner,
 * opens a ReportDesigner page model on a folder and report, drives its side bar, property grids
 * and dialogs, and checks results with FrameworkUnitTestAssertion. Steps within a test build on
 * each other: later assertions expect the fields, titles and settings that earlier steps left in
 * place. The three tests that edit the blank report do so inside try/finally and revert it to the
 * named checkpoint "Don't Delete This Checkpoint". The run-flow test also deletes the flow
 * configurations it created.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Designers.Flow;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Tests.Utilities;
using Decisions.UnitTests.Web.PageModels.Tests.Portal;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
	public partial class ReportDesignerTest : BaseUnitTest
	{
        #region Test Methods

        /// <summary>
        /// Opens an existing report and checks the help center and its icons. Nothing is edited, so
        /// unlike the other tests there is no checkpoint revert.
        /// </summary>
        [Test]
        public void HelpCenterTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The two ids are passed in the same positions as the folder and report constants
                // used by the other tests.
                ReportDesigner designer = new ReportDesigner(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "ab2f5505-d006-11ea-ac6c-0c9d9266b5e4");
                // The page must finish loading before the header name is read, or the equality
                // check can see an empty or partial title.
                designer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == "ReportWithPaginationAsFalse", "Fail: Correct report name is not displayed on designer header, expected 'ReportWithPaginationAsFalse' but getting '" + designer.Header.DesignerEntityName + "'");
                FrameworkUnitTestAssertion.Assert(designer.HelpCenter.IsHelpCenterDisplayed(5), "Fail: Help center is not displayed on report designer.");
                // Both validation checks must be false, so the saved report is expected to open
                // with no fatal and no warning issues.
                FrameworkUnitTestAssertion.Assert(!designer.HelpCenter.Validation.HasFatalValidationAction, "Fail: Fatal validation icon is displayed on the report designer under help center.");
                FrameworkUnitTestAssertion.Assert(!designer.HelpCenter.Validation.HasWarningValidationAction, "Fail: Warning validation icon is displayed on the report designer under help center.");

                FrameworkUnitTestAssertion.Assert(designer.HelpCenter.HasDocumentIcon, "Fail: Documentation icon is not displayed on the report designer.");
                // The documentation and tools checks move the driver's context away from the
                // designer; SwitchBack after each one makes the next icon lookup run against the
                // designer again.
                PortalHelpCenterTest.CheckDocumentationIconWorking(designer, designer.HelpCenter);
                designer.SwitchBack();

                FrameworkUnitTestAssertion.Assert(designer.HelpCenter.HasToolsIcon, "Fail: Tools icon is not displayed on the report designer.");
                PortalHelpCenterTest.CheckToolsIconWorking(driver, designer, designer.HelpCenter);
                designer.SwitchBack();

                FrameworkUnitTestAssertion.Assert(designer.HelpCenter.HasSupportChatIcon, "Fail: Support chat icon is not displayed on the report designer.");
                // The support chat check is the last step, so no SwitchBack follows it.
                PortalHelpCenterTest.CheckSupportChatIconWorking(driver, designer.HelpCenter, false);

            });
        }

        /// <summary>
        /// Tests required fields on a blank report: adding them, satisfying them by renaming a
        /// field title or picking a matching field, and keeping them after a run, a close and a
        /// reopen for editing. The validation message must appear whenever a required field has no
        /// matching data field and disappear once every one is matched.
        /// </summary>
        [Test]
        public void RequiredFieldsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                ReportDesigner designer = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                designer.WaitForPortalSpinner();
                // The test edits the shared blank report, so the finally block restores it even
                // when an assertion fails partway through.
                try
                {
                    // The group is expanded first, because the editor is then looked up by its
                    // label.
                    designer.RightSideBar.Properties.Expand("Required Fields");
                    var requiredFieldsEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<DataDefinitionsPropertyEditor>("Required Fields");
                    requiredFieldsEditor.ShowEditor();
                    // ShowEditor opens the dialog; this wraps it by its "Data Definitions" title
                    // so rows can be added.
                    var dataDefinitionEditor = new DataDefinitionEditor(designer, "Data Definitions");
                    // One required field named "Test" is added with no type given.
                    dataDefinitionEditor.AddRow("Test");
                    dataDefinitionEditor.CloseDialog();
                    FrameworkUnitTestAssertion.Assert(dataDefinitionEditor.IsDialogClosed(), "Fail: 'Data Definitions' dialog does not gets closed after clicking on the 'Close' button");
                    designer.WaitUntilSpinnerGone();
                    requiredFieldsEditor.AssertAddedData("Test");
                    // With a required field but no data source, the designer must show the
                    // required-field message, and "Test" must be listed as missing.
                    FrameworkUnitTestAssertion.Assert(designer.IsRequiredFieldValidationMessageDisplayed(), "Fail: Required field message is not displayed, when added required fields but not added any data source.");
                    designer.AssertRequiredFields("Test");

                    designer.AddDataSource("Faculty");
                    FrameworkUnitTestAssertion.Assert(designer.IsDataSourceAdded("Faculty"), "Fail: 'Faculty' data source is not added on report designer.");
                    designer.AddDataFields("First Name", "Is Married");
                    designer.AssertAddedDataFields(new string[] { "First Name", "Is Married" }, "Fail: Correct data fields are not added after adding it on report designer.");
                    // "First Name" and "Is Married" do not satisfy "Test", so the message and the
                    // "Test" entry must remain.
                    FrameworkUnitTestAssertion.Assert(designer.IsRequiredFieldValidationMessageDisplayed(), "Fail: Required field message is not displayed, when not added required data fields.");
                    designer.AssertRequiredFields("Test");
                    // The plain "[ Settings,Title]" path is expected for the boolean field here,
                    // unlike the "[ Settings,TitleWithSuggestions]" path expected once the string
                    // field "First Name" is selected.
                    FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.HasEditorByPathWithWait("[ Settings,Title]", 5), "Fail: 'Title' property of 'Is Married' bool column has suggestion, when added required field of type string.");

                    designer.SelectDataField("First Name");
                    FrameworkUnitTestAssertion.Assert(designer.IsDataFieldSelected("First Name"), "Fail: 'First Name' data filed does not get selected after clicking on it.");
                    designer.RightSideBar.WaitForLoading();
                    // The side bar is awaited first so the path check reads the newly selected
                    // field's properties and not the previous one's.
                    FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.HasEditorByPathWithWait("[ Settings,TitleWithSuggestions]",5), "Fail: 'Title' property of 'First Name' string column does not has suggestion, when added required field of type string.");

                    var titleEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Title");
                    titleEditor.ClickOnDropDownButton();
                    // Exactly one suggestion is expected, the required field "Test".
                    titleEditor.AssertListItemsCount(1, "Fail: Not getting expected count of items under 'Title' suggestion list.", 5);
                    titleEditor.SelectItem("Test");
                    designer.WaitUntilSpinnerGone();
                    // The title "Test" replaces "First Name" in the field list and preview
                    // headers, in the original position.
                    designer.AssertAddedDataFields(new string[] { "Test", "Is Married" }, "Fail: 'First Name' data field's title does not gets change after selecting new title from suggestion list.");
                    designer.GridView.AssertExpectedColumnNames(new string[] { "Test", "Is Married" }, "Fail: 'First Name' data field's title does not gets change under preview after selecting new title from suggestion list.", 5);
                    // Values are still looked up by the field name "First Name" at column index 0,
                    // while the header shows the new title; the four names are the Faculty rows in
                    // preview order.
                    designer.GridView.AssertColumnValues("First Name", 0, new string[] { "Steve", "Martina", "Shane", "Mike" }, "Fail: Data fields are not displayed With correct values under preview, when change its title from suggestion list.", 5);
                    // A title that matches the required field's name counts as satisfying it, so
                    // the message must be gone.
                    FrameworkUnitTestAssertion.Assert(!designer.IsRequiredFieldValidationMessageDisplayed(), "Fail: Required field message is displayed, when change the title of one  data field from suggestion list to the required data field.");

                    // The field is removed by its current title, "Test", not by "First Name".
                    designer.RemoveDataField("Test");
                    designer.AssertAddedDataFields(new string[] { "Is Married"}, "Fail: Data field does not get removed after removing it.");
                    // Removing the only field titled "Test" makes the requirement unmet again, so
                    // the message returns.
                    FrameworkUnitTestAssertion.Assert(designer.IsRequiredFieldValidationMessageDisplayed(), "Fail: Required field message is not displayed, when removed added required data field.");
                    designer.AssertRequiredFields("Test");

                    // A data field was selected last, so the side bar shows field properties;
                    // switching back to report settings is needed before "Required Fields" can be
                    // found again.
                    designer.ShowReportSetting();
                    designer.RightSideBar.WaitForLoading();
                    designer.RightSideBar.Properties.Expand("Required Fields");
                    // The editor is fetched again after the side bar reloads, instead of reusing
                    // the earlier reference.
                    requiredFieldsEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<DataDefinitionsPropertyEditor>("Required Fields");
                    requiredFieldsEditor.ShowEditor();
                    dataDefinitionEditor = new DataDefinitionEditor(designer, "Data Definitions");
                    // Row 0, the existing "Test" entry, is renamed to "Height" and its type set to
                    // Boolean; a second required field, "Age" of type Int32, is then added. Two
                    // requirements now exist.
                    dataDefinitionEditor.SelectRow(0).SetRowName("Height");
                    dataDefinitionEditor.SetRowType("Boolean");
                    dataDefinitionEditor.AddRow("Age", "Int32");
                    dataDefinitionEditor.CloseDialog();
                    FrameworkUnitTestAssertion.Assert(dataDefinitionEditor.IsDialogClosed(), "Fail: 'Data Definitions' dialog does not gets closed after clicking on the 'Close' button");
                    designer.WaitUntilSpinnerGone();
                    requiredFieldsEditor.AssertAddedData("Height", "Age");
                    designer.AssertRequiredFields("Height", "Age");

                    designer.AddDataFields("Age", "Last Name");
                    designer.AssertAddedDataFields(new string[] { "Is Married", "Age", "Last Name" }, "Fail: not getting expected data fields on report designer");
                    // Adding the "Age" data field satisfies the "Age" requirement, so only
                    // "Height" is still listed as missing.
                    designer.AssertRequiredFields("Height");
                    // The field added last, "Last Name", is expected to be selected, so its
                    // "Field" property can be edited next.
                    FrameworkUnitTestAssertion.Assert(designer.IsDataFieldSelected("Last Name"), "Fail: 'Last Name' data filed does not get selected after clicking on it.");
                    var fieldEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Field");
                    fieldEditor.ClickOnDropDownButton();
                    // The "Field" combo is expected to list exactly 27 entries.
                    fieldEditor.AssertListItemsCount(27, "Fail: Not getting expected count of items under 'Field' property.");
                    // Choosing "Height" replaces the selected "Last Name" field with the source's
                    // Height field, keeping the third position.
                    fieldEditor.SelectItem("Height");
                    designer.WaitUntilSpinnerGone();

                    designer.AssertAddedDataFields(new string[] { "Is Married", "Age", "Height" }, "Fail: 'Height' data field does not get added after selecting it from 'Field' property.");
                    designer.GridView.AssertExpectedColumnNames(new string[] { "Is Married", "Age", "Height" }, "Fail: 'Height' data field does not get added after selecting it from 'Field' property.", 5);
                    // "Height" stays missing even though a field with that name exists, because
                    // the required field is Boolean and the source field is not, as the
                    // assertion's message states.
                    designer.AssertRequiredFields(new string[] { "Height" }, "When adding data field having name same as required field but different type.");
                    // The decimal values at column index 2 show the new field reads numeric
                    // heights from the source.
                    designer.GridView.AssertColumnValues("Height", 2, new string[] { "5.560000000", "5.210000000", "4.950000000", "4.110000000" }, "Fail: Correct values are not displayed for Height column after selecting it from 'Field' property.", 5);
                    // At run time the same three columns and all four rows must appear; the row
                    // count is polled for up to 10 seconds before failing.
                    RunReportDialog reportDialog = RunReportAndAssertGridViewLoaded(designer, "BlankReport");
                    reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "Is Married", "Age", "Height" }, "Fail: Correct column names are not displayed at runtime.");
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(10)), $"Fail: Not getting expected number of rows on report after running it, expected number of rows as '4' but getting '{reportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'.");
                    CloseRunReportDialog(reportDialog);
                    // Running and closing the report must not change validation: "Height" is still
                    // unmet.
                    FrameworkUnitTestAssertion.Assert(designer.IsRequiredFieldValidationMessageDisplayed(), "Fail: Required field message is not displayed, when closing the run report dialog.");
                    designer.AssertRequiredFields(new string[] { "Height" }, "After closing the run report dialog.");

                    // The designer is closed and reopened through the portal, so the checks that
                    // follow read the saved state, not the in-memory session.
                    designer.Header.Close();
                    designer.WaitUntilDesignerClosed();

                    HomePage portalHomePage = new HomePage(driver);
                    var reportPart = portalHomePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Grid mode is set before the row action, because the action is addressed by
                    // the row's "BlankReport" cell in the grid view.
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportPart.ReportViewer.GridView.ExecuteActionForRow("BlankReport", "Edit Report");

                    // No ids are passed; this model attaches to the designer that "Edit Report"
                    // just opened.
                    designer = new ReportDesigner(driver);
                    // The fields, the message and the missing "Height" entry must all survive
                    // saving and reopening.
                    designer.AssertAddedDataFields(new string[] { "Is Married", "Age", "Height" }, "Fail: Not getting correct data field as selected when editing the report.");
                    FrameworkUnitTestAssertion.Assert(designer.IsRequiredFieldValidationMessageDisplayed(), "Fail: Required field message is not displayed, when editing the report.");
                    designer.AssertRequiredFields(new string[] { "Height" }, "When editing the report.");

                    designer.SelectDataField("Is Married");
                    designer.RightSideBar.WaitForLoading();
                    // Now that the remaining unmet requirement is typed Boolean, the boolean "Is
                    // Married" field is expected to offer title suggestions.
                    FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.HasEditorByPathWithWait("[ Settings,TitleWithSuggestions]", 5), "Fail: 'Title' property of 'Is Married' string column does not has suggestion, when added required field of type string.");

                    titleEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Title");
                    titleEditor.ClickOnDropDownButton();
                    // The single suggestion is the unmet required field, "Height".
                    titleEditor.AssertListItemsCount(1, "Fail: Not getting expected count of items under 'Title' suggestion list.", 5);
                    titleEditor.SelectItem("Height");
                    designer.WaitUntilSpinnerGone();
                    // Two fields may carry the same title: the retitled boolean and the decimal
                    // "Height" field both show "Height".
                    designer.AssertAddedDataFields(new string[] { "Height", "Age", "Height" } , "Fail: 'Is Married' data field's title does not gets change after selecting new title from suggestion list.");
                    designer.GridView.AssertExpectedColumnNames(new string[] { "Height", "Age", "Height" }, "Fail: 'Is Married' data field's title does not gets change under preview after selecting new title from suggestion list.", 5);
                    // The retitled column is still addressed by its field name "Is Married" at
                    // index 0.
                    designer.GridView.AssertColumnValues("Is Married", 0, new string[] { "False", "False", "True", "True" }, "Fail: Data fields are not displayed With correct values under preview, when change its title from suggestion list.", 5);
                    // A boolean field titled "Height" matches both the name and the type of the
                    // requirement, so the message must disappear.
                    FrameworkUnitTestAssertion.Assert(!designer.IsRequiredFieldValidationMessageDisplayed(), "Fail: Required field message is displayed, when change the title of one  data field from suggestion list to the required data field.");
                }
                finally
                {
                    // This runs whether the test passed or failed, so later tests start from the
                    // same saved state of the blank report.
                    designer.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });

        }

        /// <summary>
        /// Checks the integration settings layer: defaults, the list of integration types and the
        /// HTTP method options. It also checks that values chosen in the layer show up in the right
        /// side bar and when the layer is reopened, then opens the integration page.
        /// </summary>
        [Test]
        public void ConfigureIntegrationSettingsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                ReportDesigner designer = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                designer.WaitForPortalSpinner();
                try
                {
                    // A new blank report is expected to start with "API Service" as its
                    // integration type.
                    designer.AssertSelectedType("API Service", "Fail: 'API Service' integration type is not selected by default.");

                    designer.ClickOnConfigureIntegration();
                    FrameworkUnitTestAssertion.Assert(designer.IsIntegrationSettingsLayerDisplayed(5), "Fail: Integration Settings Layer is not displayed after clicking on 'Configure Integration'.");
                    var integrationTypeEditor = designer.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<ComboEditor>("Integration Type");
                    integrationTypeEditor.ClickOnDropDownButton();
                    string[] expectedListItems = new string[] { "API Service", "User Interface", "None" };
                    // The dropdown must list exactly these three types.
                    integrationTypeEditor.AssertListItems(expectedListItems);
                    integrationTypeEditor.SelectItem("API Service");
                    string selectedValue = integrationTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedValue == "API Service", "Fail: 'API Service' integration type is not selected on list when clicking on it.");
                    var dataFormatEditor = designer.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<ComboEditor>("Data Format");
                    // "All" is expected as the default data format once "API Service" is selected.
                    FrameworkUnitTestAssertion.Assert(dataFormatEditor.Text == "All", "Fail: 'All' data format is not selected by default.");
                    var configureHttpMethodProperty = designer.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<BoolEditor>("Configure HTTP Methods");
                    FrameworkUnitTestAssertion.Assert(!configureHttpMethodProperty.Value, "Fail: 'Configure HTTP Methods' property is not set to false by default.");
                    // While "Configure HTTP Methods" is off, the "Allowed HTTP Methods" editor
                    // must not be present at all.
                    FrameworkUnitTestAssertion.Assert(!designer.IntegrationSettingsPropertyGrid.HasEditorByDataLabel("Allowed HTTP Methods"), "Fail: 'Allowed HTTP Methods' property is displayed on the integration setting layer when 'Configure HTTP Methods' property is not set to false.");

                    // Turning the flag on makes the methods editor appear, which is why it is
                    // looked up only after this assignment.
                    configureHttpMethodProperty.Value = true;
                    var allowedHttpMethodsEditor = designer.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<CheckListEditor>("Allowed HTTP Methods");
                    int itemCount = allowedHttpMethodsEditor.AllItemsCount;
                    // Three methods are expected and none selected, so one "Select/Deselect All"
                    // click must select all three.
                    FrameworkUnitTestAssertion.Assert(itemCount == 3, $"Fail: Not getting expect count of items on 'Allowed HTTP Methods' editor, expected '3' getting '{itemCount}'.");
                    allowedHttpMethodsEditor.AssertSelectedItemCount(0, "Fail: Expected no item to be selected of 'Allowed HTTP Methods' editor by default.");
                    allowedHttpMethodsEditor.SelectDeselectAll();
                    string[] expectedSelectedItems = new string[] { "GET", "POST", "PUT" };
                    allowedHttpMethodsEditor.AssertSelectedItems(expectedSelectedItems, "Fail: Not getting expected items as selected after clicking on 'Select/Deselect All' of 'Allowed HTTP Methods' editor.");

                    designer.CloseIntegrationSettingsLayer();
                    // After closing, the designer must still show "API Service", and the "View"
                    // button that goes with that type must appear.
                    designer.AssertSelectedType("API Service", "Fail: 'API Service' integration type is not selected as 'Integration Type'.");
                    FrameworkUnitTestAssertion.Assert(designer.IsViewButtonDisplayed(5), "Fail: 'View' button is not displayed when 'API Service' integration type is selected.");

                    // The layer is reopened and the editor fetched again to prove the choice was
                    // kept, not just shown before closing.
                    designer.ClickOnConfigureIntegration();
                    integrationTypeEditor = designer.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<ComboEditor>("Integration Type");
                    selectedValue = integrationTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedValue == "API Service", "Fail: 'API Service' integration type is not selected when again opening the Integration Settings layer after selecting it.");
                    designer.CloseIntegrationSettingsLayer();

                    // The right side bar has editors with the same labels as the layer; each must
                    // show the values set in the layer, including the flag and all three methods.
                    integrationTypeEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Integration Type");
                    selectedValue = integrationTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedValue == "API Service", "Fail: 'API Service' integration type is not selected for the 'API Service' property when selected it on integration setting layer.");
                    dataFormatEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Data Format");
                    selectedValue = dataFormatEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedValue == "All", "Fail: 'All' data format is not selected for the 'Data Format' property by default.");

                    configureHttpMethodProperty = designer.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Configure HTTP Methods");
                    FrameworkUnitTestAssertion.Assert(configureHttpMethodProperty.Value, "Fail: 'Configure HTTP Methods' property is not set to true when setting it on integration setting layer.");
                    allowedHttpMethodsEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<CheckListEditor>("Allowed HTTP Methods");
                    allowedHttpMethodsEditor.AssertSelectedItems(expectedSelectedItems, "Fail: Not getting expected items as selected for 'Allowed HTTP Methods' property when selected it on integration setting layer.");

                    // Opens the integration page for this report, using its name and the "Report"
                    // entity kind.
                    FlowDesignerTests.ViewIntegrationPage(designer, "BlankReport", "Report");
                }
                finally
                {
                    // Undoes the integration changes so the blank report keeps its default "API
                    // Service" settings for other tests.
                    designer.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }

        /// <summary>
        /// Adds two run-flow inline fields to a report, each creating a new flow configuration. It
        /// checks their link text in preview and at run time, clicks each link to run its flow, and
        /// finally deletes both created configurations.
        /// </summary>
        [Test]
        public void AddRunFlowInlineFieldTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Both names start as null so the finally block can run even if a failure happens
                // before either flow is created.
                string flowConfig1 = null;
                string flowConfig2 = null;
                ReportDesigner designer = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                designer.WaitForPortalSpinner(); 
                try
                {
                    designer.AddDataSource("Faculty");
                    designer.AddDataFields("Age");

                    // A unique name lets the cleanup find exactly the configuration this run
                    // created by searching for that name.
                    flowConfig1 = WebTestsHelper.GetUniqueText("Flow");
                    // Arguments are the link text shown in each cell, the flow to base the field
                    // on, and the name for the new flow configuration.
                    AddRunFlowInlineField(designer, "Run THe Flow", "Report Field Action Handler Flow", flowConfig1, driver);
                    designer.AssertAddedDataFields(new string[] { "Age", "Run Flow" }, "Fail: 'Run Flow' calculated column is not added after adding it on report designer.");
                    // The first field gets the column id "run_flow_inline_field" at index 1 and
                    // shows its link text in all four rows.
                    designer.GridView.AssertColumnValues("run_flow_inline_field", 1, new string[] { "Run THe Flow", "Run THe Flow", "Run THe Flow", "Run THe Flow" }, "Fail: Correct values are not displayed for 'RunFlowInlineField' calculated column under preview.", 5);

                    flowConfig2 = WebTestsHelper.GetUniqueText("Flow");
                    AddRunFlowInlineField(designer, "Run", "RunFlowInlineWithOverrideActionContextFlow", flowConfig2, driver);
                    designer.AssertAddedDataFields(new string[] { "Age", "Run Flow", "Run Flow" }, "Fail: 'Run Flow' calculated column is not added after adding it on report designer.");
                    // The second field of the same kind gets the suffixed id
                    // "run_flow_inline_field1" at index 2, while both keep the "Run Flow" title.
                    designer.GridView.AssertColumnValues("run_flow_inline_field1", 2, new string[] { "Run", "Run", "Run", "Run" }, "Fail: Correct values are not displayed for 'RunFlowInlineField' calculated column under preview when adding it for second time.", 5);
                    // The row-0 link is clicked in the preview before running the report.
                    designer.GridView.ClickOnCellLink(0, "run_flow_inline_field", 1);

                    RunReportDialog reportDialog = RunReportAndAssertGridViewLoaded(designer, "BlankReport");
                    reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "Age", "Run Flow", "Run Flow" }, "Fail: Not getting expected column after running the report.");
                    // At run time both columns must keep their ids, positions and link text from
                    // the preview.
                    reportDialog.ReportViewerPart.GridView.AssertColumnValues("run_flow_inline_field", 1, new string[] { "Run THe Flow", "Run THe Flow", "Run THe Flow", "Run THe Flow" }, "Fail: Correct values are not displayed for 'RunFlowInlineField' calculated column after running the report.", 5);
                    reportDialog.ReportViewerPart.GridView.AssertColumnValues("run_flow_inline_field1", 2, new string[] { "Run", "Run", "Run", "Run" }, "Fail: Correct values are not displayed for 'RunFlowInlineField' calculated column after running the report.", 5);
                    reportDialog.ReportViewerPart.GridView.ClickOnCellLink(0, "run_flow_inline_field", 1);
                    // Clicking the row-0 link opens a form from the flow; the dialog model is
                    // wrapped over the report dialog so its label and button can be found by
                    // component id.
                    var flowDialog = new FormDialog(reportDialog);
                    var textOfLabel = flowDialog.GetComponentByID<SilverLabel>("8edd05b7-2eba-4ed3-95c1-de8e700b6837");
                    var nextButton = flowDialog.GetComponentByID<SilverButton>("3c3a942b-7d96-4cad-8946-24a106ff3f1a");
                    // The form must finish loading before the label text is checked and the button
                    // clicked.
                    flowDialog.WaitUntilSpinnerGone();
                    textOfLabel.AssertUntilTextMatch("Form Is Displayed", "Fail: Correct text is not displayed on the label, when clicked on the 'Run THe Flow' link.");
                    // Clicking the button advances the flow; the report dialog is then awaited
                    // until its spinner is gone.
                    nextButton.Click();
                    reportDialog.WaitUntilSpinnerGone();

                    // The report dialog is wrapped again and switched back to grid mode before its
                    // rows are used.
                    reportDialog = new RunReportDialog(designer, "BlankReport");
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Created report is not loaded in grid view after running it.");
                    // The second field's link is clicked on row 2 to run the second flow.
                    reportDialog.ReportViewerPart.GridView.ClickOnCellLink(2, "run_flow_inline_field1", 2);
                    flowDialog = new FormDialog(reportDialog);
                    var textOfLabel1 = flowDialog.GetComponentByID<SilverLabel>("01a25c65-cc39-4bfa-9c9e-ff5ce91e0627");
                    // The second flow's form must show a label beginning with "Car Name :-".
                    textOfLabel1.AssertUntilTextMatch($"Car Name :-", "Fail: Correct text is not displayed on the label, when clicked on the 'Run' link.");
                }
                finally
                {
                    // The checkpoint revert removes the fields from the report, but the flow
                    // configurations created alongside them are deleted separately below.
                    designer.RevertToCheckPoint("Don't Delete This Checkpoint");
                    // Each lookup searches the report folder by the unique name; the
                    // null-conditional chain gives a null id when the name is null or no
                    // configuration is found.
                    var flowId1 = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(Helpers.LoginAndGetSessionUserContext(), REPORT_DESIGNER_FOLDER_ID, flowConfig1)?.FirstOrDefault()?.GetEntityId();
                    var flowId2 = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(Helpers.LoginAndGetSessionUserContext(), REPORT_DESIGNER_FOLDER_ID, flowConfig2)?.FirstOrDefault()?.GetEntityId();
                    // An ORM over ElementRegistration deletes each found configuration by its
                    // entity id.
                    var orm = new ORM<TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration>();
                    orm.Delete(flowId1);
                    orm.Delete(flowId2);
                }
            });
        }

        #endregion
    }
}
