using System.Drawing;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System.Linq;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels.Tests.Portal;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    [TestFixture]
    public partial class FormDesignerWebTest : BaseUnitTest
    {

        [Test]
        public void AllowRunTimeCSSFileNameTest()
		{
			//Need to revert to Predefined check point as this test case depends on previous test case results.
			WebTestRunner.RunTest(driver =>
			{
				// The flow, its form step and the form are fixed fixtures in the
				// "UnitTestCheckPoint" data set; every GUID here must match that checkpoint or the
				// lookups find nothing.
				FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, FORM_DESIGNER_FOLDER_ID, "9fccf2e2-e6a2-11ea-9b03-0c9d9266b5e4");
				flowDesigner.WaitForPortalSpinner();
				try
				{
					//Asserting flow designer loaded.
					flowDesigner.Header.AssertEntityName("FlowWithObjectTypeInput", "Fail: Not getting correct flow name.");

					flowDesigner.Canvas.SelectStep("a6cdbb13-771e-460e-9dd2-fd3a98c488c5");
					flowDesigner.RightSideBar.WaitForLoading();
					//Asserting 'Inputs' category is not displayed on the flow designer when form has no input.
					FrameworkUnitTestAssertion.Assert(!flowDesigner.RightSideBar.Properties.HasCategory("Inputs"), "Fail: 'Inputs' category is displayed on the flow designer even when form does not has any input.");


					flowDesigner.RightSideBar.Properties.ClickOnAction("Edit FormForControlTemplateTesting");
					flowDesigner.WaitUntilSpinnerGone();

					// The form designer opens as a second designer on top of the flow designer,
					// hence index 1; in case 2 the flow designer is re-created by name first, so
					// the form designer there is index 0.
					FormDesigner formDesigner = new FormDesigner(driver, 1);
					//Asserting form designer loaded.
					formDesigner.Header.AssertEntityName("FormForControlTemplateTesting", "Fail: Correct form designer is not loaded.");

					//Enabling form properties to set 'Allow Runtime CSS File Name' property to true.
					formDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
					formDesigner.RightSideBar.WaitForLoading();
					var allowRunTimeCSSFileNameEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Allow Runtime CSS File Name");
					allowRunTimeCSSFileNameEditor.Value = true;

					// This editor only appears once "Allow Runtime CSS File Name" is true, so the
					// bool must be set before it is looked up; case 2 asserts it disappears when
					// the bool is false.
					StringEditor dataNameEditor = formDesigner.RightSideBar.Properties.GetEditorByDataPath<StringEditor>("[Style,CssDocumentDataName]");
					// This data name becomes the name of the new flow input, which the flow
					// designer later shows with the label "Allow Run Time CSSData Name".
					dataNameEditor.Text = "AllowRunTimeCSSDataName";

					SilverGrid rootGrid = formDesigner.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
					//Dragging and dropping label to bottom cell of root grid.
					Point bottomCell = rootGrid.GetCellCoordinates(3, 1);
					formDesigner.LeftSideBar.ToolBox.DragAndDrop("Label", rootGrid, bottomCell, false);

					//Saving the form
					formDesigner.Header.ClickOnCloseIcon();
					new ElementRegistrationDialog(formDesigner, "Save Form").Save();
					formDesigner.WaitUntilSpinnerGone();

					//Reading the form data
					var formData = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), "ab263526-1c04-11ea-97e3-902b34399dbf");
					FormSurface formSurface = FormSurfaceHelpers.ReadSurface(formData, "ab263526-1c04-11ea-97e3-902b34399dbf", false, false);
					string[] controlIDs = FormSurfaceHelpers.GetAllControls(formSurface);
					//Getting the ID of label control, which is added to root grid.
					string labelId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Label")?.ComponentId;

					// The flow designer is recreated by entity name at index 0 because the form
					// designer closed and the old page object refers to the previous state.
					flowDesigner = new FlowDesignerPage(driver, "FlowWithObjectTypeInput", 0);

					flowDesigner.WaitUntilSpinnerGone();
					//Asserting 'Inputs' category is being displayed on the flow designer now when form is having an input.
					FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs]", 5), "Fail: Input is not added for the form on the flow designer after making 'Allow RunTime CSS FileName' Property to true.");

					//Checking 'Data Name' property is displayed on 'Inputs' category.
					MappingTypeSelectorEditor dataNamePropertyEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<MappingTypeSelectorEditor>("Allow Run Time CSSData Name");
					// The mapping type must be switched to Constant first; only then is the string
					// array editor for the same label rendered.
					dataNamePropertyEditor.SelectMappingType(MappingType.Constant);
					StringArrayEditor stringArrayEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringArrayEditor>("Allow Run Time CSSData Name");

					//Setting constant value of the data name input.
					stringArrayEditor.Text = new[] { "d55ef3cc-ed10-11ea-9b04-0c9d9266b5e4" };

					flowDesigner.Header.Debug();
					flowDesigner.WaitUntilSpinnerGone();
					DebugDialog debugDialog = new DebugDialog(flowDesigner, "FlowWithObjectTypeInput");
					debugDialog.StartDebugging();
					FormDialog formDialog = new FormDialog(debugDialog);
					//Asserting values on the form dialog control.
					var labelControl = formDialog.GetComponentByID<SilverLabel>(labelId);
					FrameworkUnitTestAssertion.Assert(labelControl.IsLoaded, "Fail: Label control is not loaded on the form dialog when debugging the flow.");
					// Expected values come from the runtime stylesheet: 40px, red text and blue
					// background; the browser reports colors in rgba form, so the strings must
					// match that exactly.
					labelControl.AssertLabelStyle("font-size", "40px", "Font size does not matched on label control.");
					labelControl.AssertLabelStyle("color", "rgba(255, 0, 0, 1)", "Font color does not matched on label control.");
					labelControl.AssertLabelStyle("background-color", "rgba(0, 0, 255, 1)", "Background color does not matched on label control.");

					// The debug dialog must be closed before the flow designer can be reopened for
					// case 2.
					debugDialog.Close();
					//Asserting debug dialog got closed after clicking on cross icon.
					FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogClosed(), "Fail: Debug dialog does not gets closed after clicking on cross icon.");

					//Case 2 - Setting 'Allow Runtime CSS File Name' property to false

					
					flowDesigner.WaitUntilSpinnerGone();
					// The flow designer is opened anew so the step selection and sidebar reflect
					// the form saved in case 1.
					flowDesigner = new FlowDesignerPage(driver, "FlowWithObjectTypeInput", 0);
					flowDesigner.Canvas.SelectStep("a6cdbb13-771e-460e-9dd2-fd3a98c488c5");
					flowDesigner.RightSideBar.WaitForLoading();

					flowDesigner.RightSideBar.Properties.ClickOnAction("Edit FormForControlTemplateTesting");
					flowDesigner.WaitUntilSpinnerGone();

					formDesigner = new FormDesigner(driver, 0);
					//Asserting form designer loaded.
					formDesigner.Header.AssertEntityName("FormForControlTemplateTesting", "Fail: Correct form designer is not loaded.");

					//Enabling form properties to set 'Allow Runtime CSS File Name' property to false.
					formDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
					formDesigner.RightSideBar.WaitForLoading();
					allowRunTimeCSSFileNameEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Allow Runtime CSS File Name");
					allowRunTimeCSSFileNameEditor.Value = false;
					// Wait for the property grid to redraw after the bool change, otherwise the
					// dependent editor may still be present when checked.
					formDesigner.RightSideBar.WaitForLoading();
					//Asserting 'Data Name' property is not displayed now after setting 'Allow Runtime CSS File Name' property to false.
					FrameworkUnitTestAssertion.Assert(!formDesigner.RightSideBar.Properties.HasEditorByPath("[Style,CssDocumentDataName]"), "Fail: After setting 'Allow Runtime CSS File Name' property to false, 'Data Name' property is still displayed.");

					//Saving the form
					formDesigner.Header.ClickOnCloseIcon();
					new ElementRegistrationDialog(formDesigner, "Save Form").Save();
					formDesigner.WaitUntilSpinnerGone();

					// Reopening the flow shows whether the form's input was removed; the step is
					// not reselected here, so the sidebar state comes from reopening.
					flowDesigner = new FlowDesignerPage(driver, "FlowWithObjectTypeInput", 0);
					flowDesigner.RightSideBar.WaitForLoading();
					//Asserting 'Inputs' category is not displayed now when form does not has any input.
					FrameworkUnitTestAssertion.Assert(!flowDesigner.RightSideBar.Properties.HasEditorByPath("[Inputs]"), "Fail: Input is displayed for form on the flow designer after making 'Allow RunTime CSS FileName' Property to false.");

					flowDesigner.Header.Debug();
					flowDesigner.WaitUntilSpinnerGone();
					debugDialog = new DebugDialog(flowDesigner, "FlowWithObjectTypeInput");
					debugDialog.StartDebugging();
					formDialog = new FormDialog(debugDialog);

					//Asserting values on the form dialog control.
					labelControl = formDialog.GetComponentByID<SilverLabel>(labelId);
					FrameworkUnitTestAssertion.Assert(labelControl.IsLoaded, "Fail: Label control is not loaded on the form dialog when debugging the flow.");
					// These are the default label styles (15px, black, transparent background),
					// proving the stylesheet no longer applies even though the label added in case
					// 1 remains.
					labelControl.AssertLabelStyle("font-size", "15px", "Font size does not matched, After setting 'Allow RunTime CSS FileName' property to false still CSS style is applied to the label control.");
					labelControl.AssertLabelStyle("color", "rgba(0, 0, 0, 1)", "Font color does not matched, After setting 'Allow RunTime CSS FileName' property to false still CSS style is applied to the label control.");
					labelControl.AssertLabelStyle("background-color", "rgba(255, 255, 255, 0)", "Background color does not matched, After setting 'Allow RunTime CSS FileName' property to false still CSS style is applied to the label control.");
				}
                finally
                {
					// Always revert, even on failure, because the test saves the form twice and
					// later tests expect the form without the added label and with the runtime CSS
					// option off.
					flowDesigner.RevertToCheckPoint("UnitTestCheckPoint");
				}
			});
		}

        [Test]
        public void CopingControlsFormOneToAnotherTabOnTabContainerTest()
        {
            //Need to revert to Predefined check point as this test case depends on previous test case results.
            WebTestRunner.RunTest(driver =>
            {
                // Declared before try so it is visible in later steps; it is filled only after the
                // first save.
                var formSurface = null as FormSurface;
                var ctx = UserContextHolder.GetCurrent();
                // Opens the same form used by the CSS test directly, which is why both tests must
                // start from the reverted checkpoint.
                FormDesigner formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "ab263526-1c04-11ea-97e3-902b34399dbf", "formId");
                formDesigner.WaitForPortalSpinner();
                try
                {
                    SilverGrid rootGrid = formDesigner.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
                    //Dragging and dropping tab container to bottom cell of root grid.
                    Point bottomCell = rootGrid.GetCellCoordinates(3, 1);
                    // Unlike the CSS test, the drop passes true, and the form is saved through the
                    // header before the registration dialog.
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Tab Container", rootGrid, bottomCell, true);

                    //Saving the form.
                    formDesigner.RightSideBar.WaitForLoading();
                    formDesigner.Header.Save();
                    new ElementRegistrationDialog(formDesigner, "Save Form").Save();
                    formDesigner.Header.WaitForSaving();
                    formDesigner.WaitUntilSpinnerGone();

                    //Reading the form data
                    var formData = ConfigurationStorageService.Instance.GetConfigurationData(ctx, "ab263526-1c04-11ea-97e3-902b34399dbf");
                    formSurface = FormSurfaceHelpers.ReadSurface(formData, "ab263526-1c04-11ea-97e3-902b34399dbf", false, false);
                    string[] controlIDs = FormSurfaceHelpers.GetAllControls(formSurface);
                    //Getting the ID of tab container control, which is added to root grid.
                    string tabContainerId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "TabContainer")?.ComponentId;

                    var tabContainer = formDesigner.GetComponentByID<SilverTabContainer>(tabContainerId);
                    //Asserting tab container is loaded.
                    FrameworkUnitTestAssertion.Assert(tabContainer.IsLoaded, "Fail: Tab Container is not loaded on the form after saving the form.");

                    //Dragging label to first tab
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Label", tabContainer, new Point(), true);

                    //Checking the properties of Label
                    formDesigner.RightSideBar.WaitForLoading();
                    var nameEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("Label"),
                        $"Fail: 'Name' property does not has expected value, expected 'Label' but getting '{nameEditor.Text}'.");

                    var getAttributeOfLabel = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Label Text");
                    FrameworkUnitTestAssertion.Assert(getAttributeOfLabel.MatchTextWithWait("Label"),
                        $"Fail: 'Label Text' property does not has expected value, expected 'Label' but getting '{getAttributeOfLabel.Text}'.");

                    //Re-fetching tab container so stale instances does not matter.
                    tabContainer = formDesigner.GetComponentByID<SilverTabContainer>(tabContainerId);

                    //Context clicking on tab panel
                    tabContainer.TabControl.ContextClickOnTabPanel();
                    var contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after context clicking on tab panel when label control is present on it.");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Copy"), "Fail: 'Copy' Action is not displayed after context clicking on tab panel when label control is present on it.");

                    //Clicking on copy button
                    contextMenu.ClickOnAction("Copy");

                    //Selecting tab "Tab C" on tab container
                    tabContainer.TabControl.SelectTab("Tab C");
                    FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabSelectedWithWait("Tab C"),
                        "Fail: 'Tab C' is not selected, after clicking on it.");

                    tabContainer.TabControl.ContextClickOnTabPanel();
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after context clicking on tab panel.");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Paste"), "Fail: 'Paste' Action is not displayed after context clicking on tab panel when label control is present on it.");

                    //Clicking on paste button
                    contextMenu.ClickOnAction("Paste");

                    //Checking the properties of Label after switching from "Tab A" to "Tab C" after copying
                    formDesigner.RightSideBar.WaitForLoading();
                    nameEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    // The pasted copy gets a new unique name, "Label 1", while its label text
                    // stays "Label", showing the copy is separate from the original.
                    FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("Label 1"),
                        $"Fail: 'Name' property does not has expected value after copy and pasting label control from one tab to another, expected 'Label 1' but getting '{nameEditor.Text}'.");

                    getAttributeOfLabel = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Label Text");
                    FrameworkUnitTestAssertion.Assert(getAttributeOfLabel.MatchTextWithWait("Label"),
                        $"Fail: 'Label Text' property does not has expected value after copy and pasting label control from one tab to another, expected 'Label' but getting '{getAttributeOfLabel.Text}'.");

                    //Re-fetching tab container so stale instances does not matter.
                    tabContainer = formDesigner.GetComponentByID<SilverTabContainer>(tabContainerId);

                    //Selecting tab "Tab A" on tab container
                    tabContainer.TabControl.SelectTab("Tab A");
                    FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabSelectedWithWait("Tab A"),
                        "Fail: 'Tab A' is not selected, after clicking on it.");

                    //Clicking on placeholder on tab container and checking the properties of Label
                    tabContainer.TabControl.ClickOnTabPanel();
                    formDesigner.RightSideBar.WaitForLoading();
                    getAttributeOfLabel = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Label Text");
                    FrameworkUnitTestAssertion.Assert(getAttributeOfLabel.MatchTextWithWait("Label"),
                        $"Fail: 'Label Text' property does not has expected value after switching to 'Tab A', expected 'Label' but getting '{getAttributeOfLabel.Text}'.");

                    //Setting new text to Label
                    getAttributeOfLabel.Text = "Testing";
                    FrameworkUnitTestAssertion.Assert(getAttributeOfLabel.MatchTextWithWait("LabelTesting"),
                        $"Fail: 'Label Text' property does not has expected value after setting value to it', expected 'LabelTesting' but getting '{getAttributeOfLabel.Text}'.");

                    //Re-fetching tab container so stale instances does not matter.
                    tabContainer = formDesigner.GetComponentByID<SilverTabContainer>(tabContainerId);

                    //Selecting tab "Tab C" on tab container and checking whether label values remain unchanged.
                    //i.e. Changing values in tab A does not change values in tab C
                    tabContainer.TabControl.SelectTab("Tab C");
                    FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabSelectedWithWait("Tab C"),
                        "Fail: 'Tab C' is not selected, after clicking on it.");
                    tabContainer.TabControl.ClickOnTabPanel();
                    formDesigner.RightSideBar.WaitForLoading();

                    getAttributeOfLabel = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Label Text");
                    // Tab C must still read "Label", proving the pasted copy does not share state
                    // with the Tab A original.
                    FrameworkUnitTestAssertion.Assert(getAttributeOfLabel.MatchTextWithWait("Label"),
                        $"Fail: 'Label Text' property does not has expected value after setting new text value to to Label of 'Tab A' and then switching to 'Tab C', expected 'Label' but getting '{getAttributeOfLabel.Text}'.");

                    //DELETE LABEL ON TAB C
                    tabContainer.TabControl.ContextClickOnTabPanel();
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after context clicking on tab panel when label control is present on it.");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Delete"), "Fail: 'Delete' Action is not displayed after context clicking on tab panel when label control is present on it.");

                    contextMenu.ClickOnAction("Delete");
                    // Wait for the delete to finish before refetching, or the container may still
                    // hold the removed label.
                    tabContainer.WaitUntilSpinnerGone();

                    //Re-fetching tab container so stale instances does not matter.
                    tabContainer = formDesigner.GetComponentByID<SilverTabContainer>(tabContainerId);

                    //Clicking on last tab panel
                    tabContainer.TabControl.ClickOnTabPanel();

                    formDesigner.RightSideBar.WaitForLoading();
                    nameEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    // With the label gone, clicking the empty panel selects the tab container
                    // itself, so its name is expected.
                    FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("TabContainer"),
                        $"Fail: 'Name' property does not has expected value after deleting label control and clicking on tab panel, expected 'TabContainer' but getting '{nameEditor.Text}'.");

                    tabContainer.TabControl.SelectTab("Tab A");
                    FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabSelectedWithWait("Tab A"),
                        "Fail: 'Tab A' is not selected, after clicking on it.");

                    //Clicking on placeholder on tab container and checking the properties of Label
                    tabContainer.TabControl.ClickOnTabPanel();

                    formDesigner.RightSideBar.WaitForLoading();
                    nameEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("Label"),
                        $"Fail: 'Name' property does not has expected value when deleting label control from 'Tab C' and switching to 'Tab A' and clicking on tab panel, expected 'Label' but getting '{nameEditor.Text}'.");
                }
                finally
                {
                    // Reverts the saved tab container and labels so later tests see the original
                    // form.
                    formDesigner.RevertToCheckPoint("UnitTestCheckPoint");
                }
            });
        }

        [Test]
        public void HelpCenterTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDesigner formDesigner = new FormDesigner(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "6834adb0-9c30-11ea-aba3-0c9d9266b5e4", "formId");
                formDesigner.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(formDesigner.Header.DesignerEntityName == "LoginUserForm",
                    $"Fail: Correct form name is not displayed on designer header, expected 'LoginUserForm' but getting '{formDesigner.Header.DesignerEntityName}'");
                FrameworkUnitTestAssertion.Assert(formDesigner.HelpCenter.IsHelpCenterDisplayed(),
                    $"Fail: Help center is not displayed on form designer.");

                //Asserting help center icon and working
                FrameworkUnitTestAssertion.Assert(formDesigner.HelpCenter.HasDocumentIcon, "Fail: Documentation icon is not displayed on the form designer.");
                // After each help link check the driver is on another window or frame, so
                // SwitchBack is needed before the next icon is checked.
                PortalHelpCenterTest.CheckDocumentationIconWorking(formDesigner, formDesigner.HelpCenter);
                formDesigner.SwitchBack();
                FrameworkUnitTestAssertion.Assert(formDesigner.HelpCenter.HasToolsIcon, "Fail: Tools icon is not displayed on the form designer.");
                PortalHelpCenterTest.CheckToolsIconWorking(driver, formDesigner, formDesigner.HelpCenter);
                formDesigner.SwitchBack();
                FrameworkUnitTestAssertion.Assert(formDesigner.HelpCenter.HasSupportChatIcon, "Fail: Support chat icon is not displayed on the form designer.");
                PortalHelpCenterTest.CheckSupportChatIconWorking(driver, formDesigner.HelpCenter);
            });
        }
    }
}
