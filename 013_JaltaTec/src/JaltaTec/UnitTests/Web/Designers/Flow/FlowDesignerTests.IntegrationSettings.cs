/*
 * Drives the flow designer in a browser through Selenium page models and checks two behaviours of
 * the test flow 'DesignerTestFlow'. The first test checks that the integration type and its
 * dependent settings stay in step between the Integration Settings layer and the right-side
 * Properties panel, including after the flow is saved by viewing its integration page and reopened
 * from the home page report grid. The second test checks that the Properties panel stays open
 * after a debug run and then follows step selection in the Steps Explorer. Each test runs inside
 * WebTestRunner.RunTest, which passes a driver to the lambda, and UI actions are followed by
 * spinner or loading waits before anything is asserted. The first test edits and saves the flow,
 * so it restores a named checkpoint in a finally block; the second only opens and closes a debug
 * session.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;

namespace JaltaTec.UnitTests.Web.Designers.Flow
{
    public partial class FlowDesignerTests : BaseUnitTest
    {
        /// <summary>
        /// Walks the integration type through API Service, None, User Interface, Webhook and back
        /// to None. After each change it asserts which editors appear in the Properties panel or
        /// the Integration Settings layer, and whether the designer's type button shows the same
        /// choice.
        /// </summary>
        [Test]
        public void ConfigureIntegrationSettingsTest() 
        {
            // debugJS is passed as false for this run; the whole scenario runs inside this lambda
            // using the supplied driver.
            WebTestRunner.RunTest((driver) => {
                // Opening 'DesignerTestFlow'
                FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                // The designer loads asynchronously, so the header is read only after the spinner
                // has gone.
                flowDesigner.WaitUntilSpinnerGone();

                // This check sits before the try block, so if it fails the checkpoint revert in
                // finally does not run; nothing has been changed at this point.
                FrameworkUnitTestAssertion.Assert(flowDesigner.Header.DesignerEntityName == "DesignerTestFlow", "Fail: Correct flow name is not displayed on designer header, expected 'DesignerTestFlow' but getting '" + flowDesigner.Header.DesignerEntityName + "'");
                // Every step that edits the flow is inside this try, so the finally block restores
                // the checkpoint even when an assertion throws partway through.
                try
                {
                    // The run expects the flow to start with API Service chosen, and a chosen type
                    // is what makes the View button appear.
                    flowDesigner.AssertSelectedType("API Service", "Fail: 'API Service' integration type is not selected by default.");
                    FrameworkUnitTestAssertion.Assert(flowDesigner.IsViewButtonDisplayed(), "Fail: 'View' button is not displayed when 'API Service' integration type is selected.");
                    // The class's SelectIntegrationType helper makes the choice on the Integration
                    // Settings layer, which is then closed and waited on before the designer is
                    // inspected.
                    SelectIntegrationType(flowDesigner, "None");
                    flowDesigner.CloseIntegrationSettingsLayer();
                    flowDesigner.WaitUntilSpinnerGone();
                    // With None chosen the type button shows the caption 'Configure Integration'
                    // instead of a type name, so that caption is what AssertSelectedType compares
                    // against.
                    flowDesigner.AssertSelectedType("Configure Integration", "Fail: 'None' integration type is not selected.");
                    // Expands the Properties panel; WaitForLoading lets its editors render before
                    // the waiting lookup below.
                    flowDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    flowDesigner.RightSideBar.WaitForLoading();
                    // The WithWait variant is used where an editor must appear, because the panel
                    // may still be filling in.
                    FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Integration Type"), "Fail: 'Integration Type' property is not displayed on the flow designer. ");

                    // Check by default Integration type is selected, 'None'
                    var integrationTypeEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Integration Type");
                    // currentText is reused for every later combo read, each time after a fresh
                    // Text read.
                    string currentText = integrationTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(currentText == "None", "Fail: 'None' integration type is not selected by default for the 'Integration Type' property.");
                    // Absence is checked with the plain, non-waiting lookup. None must hide
                    // Reference Type along with the two webhook-related editors.
                    FrameworkUnitTestAssertion.Assert(!flowDesigner.RightSideBar.Properties.HasEditorByDataLabel("Reference Type"), "Fail: 'Reference Type' property is displayed on the flow designer when 'None' integration type is selected.");
                    FrameworkUnitTestAssertion.Assert(!flowDesigner.RightSideBar.Properties.HasEditorByDataLabel("Override Service URL"), "Fail: 'Override Service URL' property is displayed on the flow designer when 'None' integration type is selected.");
                    FrameworkUnitTestAssertion.Assert(!flowDesigner.RightSideBar.Properties.HasEditorByDataLabel("Configure HTTP Methods"), "Fail: 'Configure HTTP Methods' property is displayed on the flow designer when 'None' integration type is selected.");

                    // Check changing Integration type from Properties panel, corresponding changes should get reflects on Integration layer as well
                    integrationTypeEditor.ClickOnDropDownButton();
                    // These are the four options the Integration Type combo is expected to offer
                    // once its drop-down is open.
                    string[] listItems = { "API Service", "User Interface", "Webhook", "None" };
                    integrationTypeEditor.AssertListItems(listItems);
                    // Choosing User Interface in the panel should bring in Reference Type and
                    // leave Override Service URL and Configure HTTP Methods hidden; the next
                    // assertions check exactly that split.
                    integrationTypeEditor.SelectItem("User Interface");
                    currentText = integrationTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(currentText == "User Interface", "Fail: 'User Interface' integration type is not selected on list when clicking on it.");
                    FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Reference Type"), "Fail: 'Reference Type' property is not displayed on the flow designer when 'User Interface' integration type is selected.");
                    FrameworkUnitTestAssertion.Assert(!flowDesigner.RightSideBar.Properties.HasEditorByDataLabel("Override Service URL"), "Fail: 'Override Service URL' property is displayed on the flow designer when 'User Interface' integration type is selected.");
                    FrameworkUnitTestAssertion.Assert(!flowDesigner.RightSideBar.Properties.HasEditorByDataLabel("Configure HTTP Methods"), "Fail: 'Configure HTTP Methods' property is displayed on the flow designer when 'User Interface' integration type is selected.");

                    // A change made from the Properties panel must also show on the designer's
                    // type button, and the View button must be present for the new type.
                    flowDesigner.AssertSelectedType("User Interface", "Fail: 'User Interface' integration type is not selected on the 'Configure Integration' when selected it on the properties panel.");
                    FrameworkUnitTestAssertion.Assert(flowDesigner.IsViewButtonDisplayed(), "Fail: 'View' button is not displayed when 'User Interface' integration type is selected.");
                    // Opens and closes the integration page for this flow; the selected type must
                    // survive that round trip, as the next line asserts.
                    ViewIntegrationPage(flowDesigner, "DesignerTestFlow", "Flow");
                    flowDesigner.AssertSelectedType("User Interface", "Fail: 'User Interface' integration type is not selected on the 'Configure Integration' when closing integration page window.");

                    // Check changing Integration type from Configure Integration, corresponding changes should get reflects on properties panel as well
                    SelectIntegrationType(flowDesigner, "Webhook");
                    FrameworkUnitTestAssertion.Assert(flowDesigner.IntegrationSettingsPropertyGrid.HasEditorByDataLabelWithWait("Override Service URL"), "Fail: 'Override Service URL' property is not displayed on Integration Settings Layer when 'Webhook' integration type is selected.");
                    FrameworkUnitTestAssertion.Assert(flowDesigner.IntegrationSettingsPropertyGrid.HasEditorByDataLabelWithWait("Configure HTTP Methods"), "Fail: 'Configure HTTP Methods' property is not displayed on Integration Settings Layer when 'Webhook' integration type is selected.");

                    // Reference Type starts at 'Id or Path' when Webhook is first chosen.
                    var referenceTypeEditor = flowDesigner.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<ComboEditor>("Reference Type");
                    currentText = referenceTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(currentText == "Id or Path", "Fail: 'Id or Path' reference type is not selected.");

                    // Override Service URL' property should be set to false for selecting 'Id' or 'Path' reference type
                    var overrideServARBool = flowDesigner.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<BoolEditor>("Override Service URL");
                    // With 'Id or Path' the override flag is expected to start out false.
                    FrameworkUnitTestAssertion.Assert(!overrideServARBool.Value, "Fail: 'Override Service URL' property is not set to false by default.");

                    // Change reference type to 'URL', it should set 'Override Service URL' to true
                    referenceTypeEditor.ClickOnDropDownButton();
                    // The four reference type options the drop-down must list before 'Url' is
                    // picked.
                    string[] items = { "Id", "Id or Path", "Path", "Url" };
                    referenceTypeEditor.AssertListItems(items);
                    referenceTypeEditor.SelectItem("Url");
                    currentText = referenceTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(currentText == "Url", "Fail: 'Url' reference type is not selected on list when clicking on it.");
                    // The override flag changes in response to the selection rather than at once,
                    // so the same editor is polled for up to 10 (the value passed) until it reads
                    // true.
                    FrameworkUnitTestAssertion.Assert(overrideServARBool.IsValueMatchedWithWait(true, 10), "Fail: 'Override Service URL' property is not set to true when selected 'Url' as reference type.");

                    // Service URL editor should be displayed for 'Url' reference type, with validation if Override Service URL is true
                    var serviceURLEditor = flowDesigner.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<StringEditor>("Service URL");
                    // An empty Service URL with reference type Url must raise this exact
                    // validation message.
                    FrameworkUnitTestAssertion.Assert(serviceURLEditor.Validation.HasValidationWithMessage("Property Service Url must be specified if the Service Reference Type is Url."), "Fail: Correct validation is not displayed on the 'Service URL' editor when its empty");
                    // 'flow' is the value later expected after reopening the layer and after the
                    // save, at the MatchTextWithWait check on the Properties panel.
                    serviceURLEditor.Text = "flow";
                    // Clearing the validation is also asynchronous, so this waits up to 5 for all
                    // validation to disappear.
                    FrameworkUnitTestAssertion.Assert(serviceURLEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed on the 'Service URL' editor when entered value in it.");

                    referenceTypeEditor.ClickOnDropDownButton();
                    referenceTypeEditor.SelectItem("Id");
                    currentText = referenceTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(currentText == "Id", "Fail: 'Id' reference type is not selected on list when clicking on it.");
                    // Switching back to Id does not reset the override flag. Traced: 'Id or Path'
                    // gives false, 'Url' sets true, and 'Id' leaves it true, which the later panel
                    // check also relies on.
                    FrameworkUnitTestAssertion.Assert(overrideServARBool.Value, "Fail: 'Override Service URL' property is not set to true when selected 'Id' as reference type after 'URL'.");

                    // Closing the layer and waiting for the spinner comes before reopening it, so
                    // the reopened layer shows the stored settings.
                    flowDesigner.CloseIntegrationSettingsLayer();
                    flowDesigner.WaitUntilSpinnerGone();

                    // Opening integration setting after closing it, corresponding setting should still get reflected in properties panel
                    flowDesigner.ClickOnConfigureIntegration();
                    // Reopening must show the layer again with the Webhook choice still in place.
                    FrameworkUnitTestAssertion.Assert(flowDesigner.IsIntegrationSettingsLayerDisplayed(), "Fail: Integration Settings Layer is not displayed after clicking on 'Configure Integration'.");
                    // The variable is pointed at the layer's grid here, because the earlier
                    // reference belonged to the Properties panel.
                    integrationTypeEditor = flowDesigner.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<ComboEditor>("Integration Type");
                    currentText = integrationTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(currentText == "Webhook", "Fail: 'Webhook' integration type is not selected when again opening the Integration Settings layer after selecting it.");
                    flowDesigner.AssertSelectedType("Webhook", "Fail: 'Webhook' integration type is not selected as 'Integration Type'.");
                    flowDesigner.CloseIntegrationSettingsLayer();

                    // Each editor below is fetched again from the Properties panel, so the values
                    // checked are the ones the panel renders from the layer's edits: Webhook,
                    // override true, Id and 'flow'.
                    flowDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    flowDesigner.RightSideBar.WaitForLoading();
                    integrationTypeEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Integration Type");
                    currentText = integrationTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(currentText == "Webhook", "Fail: 'Webhook' integration type is not selected for the 'Integration Type' property when selected it on integration setting layer.");
                    // Override Service URL must read true here, matching the value left by the
                    // earlier switch from 'Url' to 'Id'.
                    overrideServARBool = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Override Service URL");
                    FrameworkUnitTestAssertion.Assert(overrideServARBool.Value, "Fail: 'Override Service URL' property is not set to true after setting it on integration setting layer.");
                    referenceTypeEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Reference Type");
                    currentText = referenceTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(currentText == "Id", "Fail: 'Id' reference type is not selected when selected it on integration setting layer.");
                    serviceURLEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Service URL");
                    // The text may arrive after the panel loads, so it is polled for up to 10; the
                    // failure message includes the text actually read.
                    FrameworkUnitTestAssertion.Assert(serviceURLEditor.MatchTextWithWait("flow", 10), "Fail: Not getting correct value inside 'Service URL' property after setting it on integration setting layer, expected 'flow' but getting " + serviceURLEditor.Text);

                    // Opening integration page, corresponding integration settings should be saved as well and post saving, it should get reflected on flow properties panel
                    ViewIntegrationPage(flowDesigner, "DesignerTestFlow", "Flow");
                    // The designer is closed and its spinner waited on before the home page is
                    // read.
                    flowDesigner.Header.ClickOnCloseIcon();
                    flowDesigner.WaitUntilSpinnerGone();
                    
                    // Builds the home page model on the same driver and looks up the report viewer
                    // part by its fixed component id.
                    var homePage = new HomePage(driver);
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // The view mode is forced to Grid so that the row action below can be run from
                    // the grid view.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded as default view on report viewer of 'Flow Designer' "
                            + "Designer Project".ToLower() + ".");
                    // Runs the 'Edit Flow' row action on the DesignerTestFlow row, which reopens
                    // the designer.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("DesignerTestFlow", "Edit Flow");
                    // flowDesigner is reassigned to a new page model for the reopened designer,
                    // and the finally block reverts through this reassigned instance from here on.
                    flowDesigner = new FlowDesignerPage(driver, "DesignerTestFlow", 0);
                    // Webhook must still be chosen after the save and reopen, both on the type
                    // button and in the Properties panel.
                    flowDesigner.AssertSelectedType("Webhook", "Fail: Designer changes does not get save after clicking on view integration, 'Webhook' integration type is not selected as 'Integration Type' when editing the flow.");
                    flowDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    flowDesigner.RightSideBar.WaitForLoading();
                    integrationTypeEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Integration Type");
                    currentText = integrationTypeEditor.Text;
                    // The integration type read from the reopened designer's Properties panel must
                    // still be Webhook after the save.
                    FrameworkUnitTestAssertion.Assert(currentText == "Webhook", "Fail: 'Webhook' integration type is not selected for the 'Integration Type' property when saving the flow and opening it.");
                    // The panel is toggled back before the layer is used again, pairing with the
                    // toggle that opened it above.
                    flowDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    flowDesigner.RightSideBar.WaitForLoading();

                    // Check changing Integration Type to 'None' on integration setting layer
                    SelectIntegrationType(flowDesigner, "None");

                    // As before, None shows as the 'Configure Integration' caption rather than a
                    // type name.
                    flowDesigner.AssertSelectedType("Configure Integration", "Fail: 'None' integration type is not selected.");
                    // Check inside integration setting, 'Override Service URL', 'Configure HTTP Method', 'Service URL' and 'Allowed HTTP Methods' editor, it should not get displayed
                    FrameworkUnitTestAssertion.Assert(!flowDesigner.IntegrationSettingsPropertyGrid.HasEditorByDataLabel("Override Service URL"), "Fail: 'Override Service URL' property is displayed on Integration Settings Layer when 'None' integration type is selected.");
                    FrameworkUnitTestAssertion.Assert(!flowDesigner.IntegrationSettingsPropertyGrid.HasEditorByDataLabel("Configure HTTP Methods"), "Fail: 'Configure HTTP Methods' property is displayed on Integration Settings Layer when 'None' integration type is selected.");
                    FrameworkUnitTestAssertion.Assert(!flowDesigner.IntegrationSettingsPropertyGrid.HasEditorByDataLabel("Service URL"), "Fail: 'Service URL' property is displayed on Integration Settings Layer when 'None' integration type is selected.");
                    FrameworkUnitTestAssertion.Assert(!flowDesigner.IntegrationSettingsPropertyGrid.HasEditorByDataLabel("Allowed HTTP Methods"), "Fail: 'Allowed HTTP Methods' property is displayed on Integration Settings Layer when 'None' integration type is selected.");
                }
                finally 
                {
                    // Revert to saved flow version
                    flowDesigner.RevertToCheckPoint("DesignerTestFlowCheckpoint");
                }
            }, debugJS: false);
        }

        /// <summary>
        /// Debugs the flow up to its form, then checks that the Properties panel is still open and
        /// that selecting steps in the Steps Explorer loads each step's editors and actions.
        /// </summary>
        [Test]
        public void StepPropertiesAfterDebugTest() 
        {
            // Same runner setup as the first test. This one saves no changes to the flow, so it
            // has no checkpoint revert.
            WebTestRunner.RunTest((driver) => {
                // Opening 'DesignerTestFlow'
                FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                // The spinner wait comes before the header entity name is asserted.
                flowDesigner.WaitUntilSpinnerGone();
                flowDesigner.Header.AssertEntityName("DesignerTestFlow", "Fail: Correct flow name is not displayed on the designer header.");
                
                // By default, properties panel should be collapsed for 'DesignerTestFlow'
                FrameworkUnitTestAssertion.Assert(!flowDesigner.RightSideBar.IsPanelActive(PropertyGridToggler.Properties), "Fail: Properties panel is expanded by default.");
                // The panel is expected to start collapsed, so a single toggle must expand it, as
                // the next assertion checks.
                flowDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
                flowDesigner.RightSideBar.WaitForLoading();
                FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.IsPanelActive(PropertyGridToggler.Properties), "Fail: Properties panel is not expanded after clicking on it.");

                // About 'Flow Properties' by default flow properties panel should be displayed on properties panel
                FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Flow Input Data"), "Fail: 'Flow Input Data' property is not displayed after expanding properties panel.");
                
                // Check properties panel after debugging
                flowDesigner.Header.Debug();
                // Debug opens its dialog after a spinner, which has to clear before the dialog
                // model is built.
                flowDesigner.WaitUntilSpinnerGone();

                // The dialog model is tied to this designer and to the flow name.
                DebugDialog debugDialog = new DebugDialog(flowDesigner, "DesignerTestFlow");
                // After debugging starts, the form shown inside the debug dialog is wrapped as a
                // FormDialog on top of it.
                debugDialog.StartDebugging();
                FormDialog formDialog = new FormDialog(debugDialog);

                // Looks up the form's label by its fixed component id; IsLoaded being true shows
                // the debug run got as far as rendering the form.
                SilverLabel silverLabel = formDialog.GetComponentByID<SilverLabel>("87df1edb-5fbf-4da2-bfe1-17d473e11a59");
                FrameworkUnitTestAssertion.Assert(silverLabel.IsLoaded, "Fail: Label control is not loaded on the form dialog when debugging the flow.");
                // The dialog is closed from its cross icon and must report itself closed before
                // the designer is inspected again.
                debugDialog.Close();
                FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogClosed(), "Fail: Debug dialog does not gets closed after clicking on cross icon.");
                // The wait lets the designer settle before the panel state is checked.
                flowDesigner.WaitUntilSpinnerGone();

                // After debugging, properties panel should still be visible, it gets closed sometime
                FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.IsPanelActive(PropertyGridToggler.Properties), "Fail: Properties panel gets collapsed after debugging.");
                // Flow Input Data is the flow-level editor, so seeing it again shows the panel
                // still holds flow properties rather than being empty.
                FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Flow Input Data"), "Fail: 'Flow Input Data' property is not displayed on the properties panel after debugging.");
                
                // Check if 'Steps explorer' has open, select 'Test Designer Form', corresponding step properties should get reflected on properties panel and, it should have an action to edit the step
                flowDesigner.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                // The root node is polled for up to 10 after the Steps Explorer is opened, since
                // the tree fills in after the toggle.
                FrameworkUnitTestAssertion.Assert(flowDesigner.LeftSideBar.StepExplorer.NodeTree.HasRootNode("Test Designer Form", 10), "Fail: 'Test Designer Form' root node is not displayed under Steps Explorer' tab.");
                // Clicking a step node replaces the panel contents with that step's properties, so
                // the panel is reloaded before its editors are queried.
                flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("Test Designer Form");
                flowDesigner.RightSideBar.WaitForLoading();
                FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Assignment Type"), "Fail: 'Assignment Type' property is not displayed under the properties panel after selecting 'Test Designer Form' on the Steps explorer.");
                // The step's edit action is expected within a wait of 2, alongside its Assignment
                // Type editor.
                FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.HasActionWithWait("Edit Test Designer Form", 2), "Fail: 'Edit Test Designer Form' action is not displayed under properties panel after debugging.");

                // Check 'EndStep' properties after selecting it
                flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("EndStep");
                // Selecting the end step reloads the panel again; its expected editor is Output.
                flowDesigner.RightSideBar.WaitForLoading();
                FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Output"), "Fail: 'Output' property is not displayed under the properties panel after selecting 'EndStep' on the Steps explorer.");
            }, debugJS: false);
        }
    }
}
