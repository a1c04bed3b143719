/*
 * Drives the form designer in a browser through WebTestRunner, edits form-surface and control
 * properties through the property grid, and checks the effect both in the designer and on a
 * running form. The first test changes font and design-size settings on one form, then outcome,
 * background and CSS settings on a second form, saves it and runs it. Its finally block writes the
 * stored surface of that second form back with those settings cleared. The second test picks a
 * form background and checks that background and form controls stay loaded while a new control is
 * dropped and named.
 */
using System;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
	public partial class FormDesignerWebTest : BaseUnitTest
    {
		/// <summary>
		/// Covers surface font defaults, design size and registration id on one form, then outcome
		/// scenario, form background and style sheets on a second form. The second form is saved,
		/// run, and reset in finally.
		/// </summary>
		[Test]
		public void FormSurfacePropertiesTest()
		{
			// Declared outside the lambda so the finally block inside it can assign the surface
			// read back from configuration storage.
			FormSurface formSurface = null;

			WebTestRunner.RunTest(driver =>
			{
				var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_SURFACE_PROPERTIES_TEST_FORM_ID);
				// The designer is loaded behind a portal spinner, so editors are only looked up
				// once it is gone or the 20 second wait ends.
				formDesigner.WaitForPortalSpinner(TimeSpan.FromSeconds(20));
				var rightSide = formDesigner.RightSideBar.Properties;

				try
				{
					// Opening the FormFont popup is what creates the "Edit" dialog that the next
					// statement wraps.
					var fontProperty = rightSide.GetEditorByDataPath<GridPopupEditor>("Appearance", "FormFont");
					fontProperty.PickValue();
					var editPopup = new PropertyGridDialog(formDesigner, "Edit")
					{
						IsColumnPropertyEditorDialog = true
					};
					var formFont = editPopup.PropertyGrid.GetEditorByDataPath<ComboEditor>("Label Attributes", "FontFamily");
					// Checks the defaults before anything is changed: Roboto, size 15, not bold,
					// italic or underlined, and a solid black label color.
					FrameworkUnitTestAssertion.Assert(formFont.GetCurrentValue() == "Roboto", "Fail: Default font family does not matched. Expected: 'Roboto' and Actual: " + formFont.GetCurrentValue());
					var fontSize = editPopup.PropertyGrid.GetEditorByDataPath<DigitsEditor>("Label Attributes", "FontSize");
					FrameworkUnitTestAssertion.Assert(fontSize.ValueAsInt == 15, $"Fail: Default font size does not matched. Expected: '15' and Actual: {fontSize.ValueAsInt}");
					var font = editPopup.PropertyGrid.GetEditorByDataPath<BoolEditor>("Label Attributes", "IsBold");
					FrameworkUnitTestAssertion.Assert(!font.Value, $"Fail: Default IsBold value does not matched. Expected: 'false' and Actual: {font.Value}");
					var isItalic = editPopup.PropertyGrid.GetEditorByDataPath<BoolEditor>("Label Attributes", "IsItalic");
					FrameworkUnitTestAssertion.Assert(!isItalic.Value, $"Fail: Default IsItalic value does not matched. Expected: 'false' and Actual: {isItalic.Value}");
					var isUnderlined = editPopup.PropertyGrid.GetEditorByDataPath<BoolEditor>("Label Attributes", "IsUnderlined");
					FrameworkUnitTestAssertion.Assert(!isUnderlined.Value, $"Fail: Default IsUnderlined value does not matched. Expected: 'false' and Actual: {isUnderlined.Value}");
					var textColor = editPopup.PropertyGrid.GetEditorByDataPath<ColorEditor>("Label Attributes", "LabelColor");
					textColor.AssertSolidColorPreview("rgba(0, 0, 0, 1)");
					// Clearing the color is expected to leave black at alpha 0, not remove the
					// preview, which is asserted next.
					textColor.Clear();
					textColor.AssertSolidColorPreview("rgba(0, 0, 0, 0)");
					formFont.ClickOnDropDownButton().SelectItem("Verdana");
					fontSize.Clear();
					fontSize.Text = "20";
					font.Value = true;
					isItalic.Value = true;
					isUnderlined.Value = true;
					textColor.Pick();

					var colorPickerDialog = new ColorPickerDialog(formDesigner, "Pick Color");
					// The hex value expands to the rgba that is asserted: 0x98 = 152, 0xBA = 186,
					// 0xFF = 255, with alpha 1.
					colorPickerDialog.PickColor("#98BAFF", 10);
					colorPickerDialog.AssertCurrentColor("rgba(152, 186, 255, 1)");
					colorPickerDialog.Pick();
					textColor.AssertSolidColorPreview("rgba(152, 186, 255, 1)");
					// Submitting must close the grid before the root grid is read again, because
					// the designer re-renders behind a spinner.
					editPopup.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(editPopup.PropertyGrid.IsPropertyGridClosed(), "Fail: Property grid does not get closed after click on submit button");
					formDesigner.WaitUntilSpinnerGone();
					var gridAfterModification = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
					// The canvas is still 600 high and 800 wide at this point, because the design
					// size editors are only changed below.
					FrameworkUnitTestAssertion.Assert(gridAfterModification.Size.Height == 600, $"Fail: Default form designer height does not matched Expected: '600', and Actual: '{gridAfterModification.Size.Height}' ");
					FrameworkUnitTestAssertion.Assert(gridAfterModification.Size.Width == 800, $"Fail: Default form designer width does not matched Expected: '800', and Actual: '{gridAfterModification.Size.Width}' ");

					var designerWidth = rightSide.GetEditorByDataPath<DigitsEditor>("Design Size", "DesignerWidth");
					designerWidth.Clear();
					// Width 900 and height 800 are the values HasGridSize(800, 900) checks further
					// down, height first.
					designerWidth.Text = "900";

					var designerHeight = rightSide.GetEditorByDataPath<DigitsEditor>("Design Size", "DesignerHeight");
					designerHeight.Clear();
					designerHeight.Text = "800";
					formDesigner.WaitUntilSpinnerGone();
					var registrationId = rightSide.GetEditorByDataPath<ReadOnlyEditor>("[Settings]", "RegistrationId");
					// The surface shows the registration id of the form that was opened, so it
					// must equal the id passed to the FormDesigner constructor.
					FrameworkUnitTestAssertion.Assert(registrationId.Value == FORM_SURFACE_PROPERTIES_TEST_FORM_ID, $"Fail: Registration Id does not matched on surface property. Expected: '{FORM_SURFACE_PROPERTIES_TEST_FORM_ID}' and Actual: '{registrationId.Value}'");
					// The label is fetched inside the delegate, so each run of it works on an
					// element looked up after the re-render. The expected styles mirror the edits
					// above; CSS reports bold as weight 700.
					formDesigner.DoSafeFromStaling(() =>
					{
						var label = formDesigner.GetContainerById<SilverLabel>("f9853d34-d483-4bd5-a92d-b4ff4e87fa19");
						label.AssertLabelStyle("font-family", "Verdana", "Label font-family does not matched");
						label.AssertLabelStyle("font-size", "20px", "Label font-size does not matched");
						label.AssertLabelStyle("font-weight", "700", "Label font-weight does not matched");
						label.AssertLabelStyle("font-style", "italic", "Label font-style does not matched");
						label.AssertLabelStyle("text-decoration", "underline", "Label text-decoration does not matched");
						label.AssertLabelStyle("color", "rgba(152, 186, 255, 1)", "Label color does not matched");
					});
					// The grid is fetched again instead of reusing the earlier instance, because
					// the design size change re-renders the surface.
					gridAfterModification = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
					FrameworkUnitTestAssertion.Assert(gridAfterModification.HasGridSize(800, 900), $"Fail: Default form designer height and width does not matched. Expected height and width: '800 & 900', and Actual height and width: '{gridAfterModification.Size.Height} & {gridAfterModification.Size.Width}' ");

					// From here every change is made on the second form, which is the one the
					// finally block reads and resets.
					formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, DEFAULT_OUTCOME_SCENARIO_TEST_FORM_ID);
					formDesigner.WaitForPortalSpinner();
					rightSide = formDesigner.RightSideBar.Properties;
					// These sections start collapsed; their editors are only found by label after
					// they are expanded.
					rightSide.Expand(new[] { "Form Rules", "Legacy" });
					CheckListEditor runRulesOutcome = rightSide.GetEditorByDataLabel<CheckListEditor>("Run Rules Assuming Outcomes");
					runRulesOutcome.ToggleSelectionOfItem("Save");
					runRulesOutcome.AssertSelectedItems(new[] { "Save" }, "RunRulesAssumingOutcomes selected value does not matched");
					ComboEditor defaultOutcome = rightSide.GetEditorByDataLabel<ComboEditor>("Outcome Scenario on Enter Key Press");
					// "Save" becomes the outcome used when Enter is pressed on the running form,
					// which the Enter key press on the text box relies on later.
					defaultOutcome.ClickOnDropDownButton().SelectItem("Save");

					FrameworkUnitTestAssertion.Assert(defaultOutcome.GetCurrentValue() == "Save", "Default Outcome value does not matched Expected: 'Save', and Actual: '" + defaultOutcome.GetCurrentValue() + "' ");

					// Test case where we assign a form background to a designer checking the Css property grid setting value for form background with empty Css can be checked from here			
					var formBackgroundId = rightSide.GetEditorByDataPath<SelectElementRegistrationEditor>("Form Background", "FormBackgroundId");
					// The background is picked by this element name, not by id.
					string formBackground = "FormBackground(FormDesignerTest)";
					formBackgroundId.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Interface, formBackground);

					CheckListEditor cssEditor = rightSide.GetEditorByDataPath<CheckListEditor>("Style", "CssDocumentsNames");
					// Selecting this style sheet is what supplies the "MyTextBox" class offered in
					// the text box CssClass combo.
					cssEditor.ToggleSelectionOfItem("TestCSSFormControls");
					cssEditor.AssertSelectedItems(new[] { "TestCSSFormControls" }, "Fail: Selected style sheets value does not matched");

					//Check  SilverTextBox control's view > CssClass in Design mode after selecting form background with css settings.
					formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
					var explorer = formDesigner.LeftSideBar.Explorer;
					// Selecting the node changes the property grid to the text box, so the grid is
					// waited for and fetched again.
					explorer.NodeTree.Click("Name [TextBox]");
					formDesigner.RightSideBar.WaitForLoading();
					rightSide = formDesigner.RightSideBar.Properties;
					rightSide.Expand(new[] {"View"}, false);
					ComboEditor cssClasses = rightSide.GetEditorByDataPath<ComboEditor>("View", "CssClass");
					cssClasses.ClickOnDropDownButton().SelectItem("MyTextBox");
					FrameworkUnitTestAssertion.Assert(cssClasses.GetCurrentValue() == "MyTextBox", "Fail Selected css class value does not matched. Expected: 'MyTextBox' and Actual: '" + cssClasses.GetCurrentValue() + "' ");

					// Closing the designer with unsaved edits opens the "Save Form" dialog. Saving
					// it stores the changes that the run page below depends on.
					formDesigner.Header.Close();
					var saveFormDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
					saveFormDialog.Save();
					formDesigner.WaitUntilSpinnerGone();

					// Runs a flow by fixed id. It is expected to show the saved second form,
					// because its component ids match the text box reset in finally.
					RunFlowPage runFlowPage = new RunFlowPage(driver, "dff6e279-e690-11e9-9ec8-902b34b80ee3");
					var textBox = runFlowPage.GetComponentByID<SilverTextBox>("8775c197-4d88-494e-94e4-1ebc056324f5");
					var cancelButton = runFlowPage.GetComponentByID<SilverButton>("99d84d63-c644-4260-b3f4-91ed1d6cdd48");
					var textArea = runFlowPage.GetComponentByID<SilverTextArea>("d6478b2e-52ec-4bbc-9121-16579e7772de");
					textBox.DataName = "Name";
					// The empty text box must show the required validation as soon as the form
					// loads, before any input.
					FrameworkUnitTestAssertion.Assert(textBox.HasRequiredValidation(),"Outcome rule does not trigger on startup even after RunOutcomeRulesAtStartup set as true ");
					textBox.Text = "admin";
					FrameworkUnitTestAssertion.Assert(textBox.WaitUntilAllValidationsGone(), "Validation still appear on the validationTextbox control even validation rule execute with correct value. ");
					// The borders come from the selected style sheet and CSS class. Three sides
					// share one color while the left border differs, so all four sides are checked
					// separately.
					textBox.AssertTextInputStyle("background-color", "rgba(255, 255, 255, 1)", "Fail: Textbox background color does not matched.");
					textBox.AssertTextInputStyle("border-bottom-color", "rgba(51, 102, 255, 1)", "Fail: Textbox border-bottom-color does not matched.");
					textBox.AssertTextInputStyle("border-right-color", "rgba(51, 102, 255, 1)", "Fail: Textbox border-right-color does not matched.");
					textBox.AssertTextInputStyle("border-top-color", "rgba(51, 102, 255, 1)", "Fail: Textbox border-top-color does not matched.");
					textBox.AssertTextInputStyle("border-left-color", "rgba(255, 192, 203, 1)", "Fail: Textbox border-left-color does not matched.");
					textArea.Text = "Test";
					// Enter inside the text area must only add a line break, "Test\r\n", and must
					// not fire the Enter key outcome.
					textArea.AppendText(Keys.Enter);
					textArea.AssertUntilTextMatch("Test\r\n", "Fail: Not getting expected text under the text area control, after pressing enter key look like form is submitted.");
					// Enter in the text box fires the "Save" outcome chosen earlier. The label
					// read next is expected to show the text set by the outcome rule.
					textBox.AppendText(Keys.Enter);
					runFlowPage.WaitUntilSpinnerGone();
					var outcomeErrorMsg = runFlowPage.GetComponentByID<SilverLabel>("9bdc6367-d444-42a6-b57b-a7c6bba95eda");
					// Assert that an success script outcome rule do execute on run form
					outcomeErrorMsg.AssertUntilTextMatch("Outcome Rule Executed Successfully", "Next form label value does not matched.");
				}
				finally
				{
					// reset original value
					var configData = ConfigurationStorageService.Instance.GetConfigurationData(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), DEFAULT_OUTCOME_SCENARIO_TEST_FORM_ID);
					// If no surface comes back, nothing is reset or saved.
					formSurface = FormSurfaceHelpers.ReadSurface(configData, DEFAULT_OUTCOME_SCENARIO_TEST_FORM_ID, false, false);
					if (formSurface != null)
					{
						// These four surface settings and the text box CssClass are exactly the
						// values the second form set through the UI. The first form's font and
						// size edits are not touched here.
						formSurface.DefaultOutcomeSenario = null;
						formSurface.RunOutcomeRulesAtStartup = null;
						formSurface.CssDocumentIds = null;
						formSurface.FormBackgroundId = null;
						// Searches only the direct children of the root container for the text
						// box, by its component id.
						var textBox = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentId == "8775c197-4d88-494e-94e4-1ebc056324f5") as Welnotec.Components.SilverTextBox;
						textBox.CssClass = null;
						// SaveSurface needs the registration record, which is fetched through the
						// ORM by the surface's own RegistrationId.
						var form = new ORM<ElementRegistration>().Fetch(formSurface.RegistrationId);
						FormSurfaceHelpers.SaveSurface(formSurface, form);
					}
				}
			});
		}

		/// <summary>
		/// Opens a form with a fixed id, picks a form background and checks three things:
		/// background and form controls load, existing controls can still be selected, and a newly
		/// dropped control can be given a data name.
		/// </summary>
		[Test]
		public void FormWithBackgroundTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "8af296b7-1a8b-11ea-97e1-902b34399dbf");
				formDesigner.WaitForPortalSpinner();

				// Confirms the designer opened the intended form before anything is changed.
				FrameworkUnitTestAssertion.Assert(formDesigner.Header.DesignerEntityName == "Form Template Testing", $"Fail: Correct form name is not displayed on designer header, expected 'Form Template Testing' but getting '{formDesigner.Header.DesignerEntityName}'");

				var gridContainer = formDesigner.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290"); //GridContainer on silver grid
				// The button must be in grid cell (5,1) before the background is picked. Its
				// properties are read from the same cell later.
				FrameworkUnitTestAssertion.Assert(gridContainer.IsControlPresentInTheCell("8f18aeae-2e6d-4e5a-bc9b-b02057d92c5f", 5, 1), "Fail: Button control is not present on the grid's cell (5,1)");

				// The Properties panel is toggled open here, so the background editor can be found
				// by its label.
				formDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
				formDesigner.RightSideBar.WaitForLoading();
				var formBackgroundId = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<SelectElementRegistrationEditor>("Form Background");
				formBackgroundId.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Interface, "FormBackgroundWithAllControls");

				// The link button, image and video come from the picked background. The button and
				// label belong to the form itself. All five must report loaded.
				var silverLinkButton = formDesigner.GetComponentByID<SilverHyperLinkButtonOpenURL>("5162b8da-bf26-498a-ab7c-a2f8d002c9fd");
				var image = formDesigner.GetComponentByID<SilverImage>("3ecdeae5-2272-40c5-8281-16ffb02a7e70");
				var silverVideo = formDesigner.GetComponentByID<SilverVideo>("ea013bb7-48fc-41d1-b562-a6a53b7e8ee6");
				var button = formDesigner.GetComponentByID<SilverButton>("8f18aeae-2e6d-4e5a-bc9b-b02057d92c5f");
				var silverLabel = formDesigner.GetComponentByID<SilverLabel>("5ed06dd1-eaa0-4054-bff9-b8fc54a55e47");
				FrameworkUnitTestAssertion.Assert(silverLinkButton.IsLoaded, "Fail: LinkOpenURL control is not loaded on form background when form background picked on the form designer.");
				FrameworkUnitTestAssertion.Assert(image.IsLoaded, "Fail: Image control is not loaded on form background when form background picked on the form designer.");
				FrameworkUnitTestAssertion.Assert(silverVideo.IsLoaded, "Fail: SilverVideo control is not loaded on form background when form background picked on the form designer.");
				FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form when form background picked on the form designer.");
				FrameworkUnitTestAssertion.Assert(silverLabel.IsLoaded, "Fail: Label control is not loaded on form when form background picked on the form designer.");

				// Clicking the cell selects the button, so the property grid reloads with button
				// properties such as "Button Text".
				gridContainer.ClickOnCell(5, 1);
				formDesigner.RightSideBar.WaitForLoading();
				var buttonText = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Button Text");
				// Waits for the text to match instead of reading it once, because the grid fills
				// in after loading.
				FrameworkUnitTestAssertion.Assert(buttonText.MatchTextWithWait("Button", 10),
					"Fail: Not getting expected text under 'Button Text' property on button control when form background picked on the form designer, " +
					$"expected button text as 'Button' but getting '{buttonText.Text}'");

				// Drops a text box into cell (3,1). The quick add panel that opens takes its data
				// name.
				var containerPoint = gridContainer.GetCellCoordinates(3, 1);
                formDesigner.LeftSideBar.ToolBox.DragAndDrop("Text Box", gridContainer, containerPoint, true);
                var quickAddPanel = formDesigner.QuickAddPanel;
                FrameworkUnitTestAssertion.Assert(quickAddPanel.IsLoaded(), "Fail: 'Set Data Name' quick add panel does not loaded after adding textbox control.");
                quickAddPanel.Text = "New Text Box Control";
                quickAddPanel.DoEnter();
                // Pressing Enter must both apply the name and close the panel.
                FrameworkUnitTestAssertion.Assert(!quickAddPanel.IsLoaded(), "Fail: 'Set Data Name' quick add panel still displayed after giving data name and pressing enter/");
				// The background controls must survive a new control being added to the form.
				FrameworkUnitTestAssertion.Assert(silverLinkButton.IsLoaded, "Fail: LinkOpenURL control is not loaded on form background when dragging new control on form having form background.");
				FrameworkUnitTestAssertion.Assert(image.IsLoaded, "Fail: Image control is not loaded on form background when dragging new control on form having form background.");
				FrameworkUnitTestAssertion.Assert(silverVideo.IsLoaded, "Fail: SilverVideo control is not loaded on form background when dragging new control on form having form background.");
				
				// Cell (1,1) is clicked before (3,1), so the property grid reloads for the new
				// text box on a fresh selection.
				gridContainer.ClickOnCell(1, 1);
				gridContainer.ClickOnCell(3, 1);
                formDesigner.RightSideBar.WaitForLoading();
				var dataName = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<FormDataPickerEditor>("Data Name");
				// The data name typed into the quick add panel must be the one stored on the
				// dropped control.
				FrameworkUnitTestAssertion.Assert(dataName.Text == "New Text Box Control", $"Fail: Textbox control does not has given data name , expected data name as 'New Text Box Control' but getting '{dataName.Text}'.");
			});
		}
	}
}
