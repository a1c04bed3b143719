/*
 * A Selenium test of the form designer checks that CSS classes chosen in the designer reach the
 * controls it renders. It opens one stored form, adds a style sheet to it, and drags a label, a
 * text box, a button and a drop down list into a nested grid. It then saves the form and reads the
 * saved bytes back through the configuration storage service to learn the new controls' component
 * ids. Next it sets CSS classes in two ways: through the form's own class properties, and per
 * control after selecting each one in the Explorer. Finally it compares computed styles on the
 * rendered controls, and a finally block reverts the form to a checkpoint.
 */
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    [TestFixture]
	public partial class FormDesignerWebTest : BaseUnitTest
	{


		[Test]
		public void ControlCSSStyleTest()
		{
			// RunTest hands the lambda a web driver, and every page model below is built on that
			// one driver, so all the steps share a single browser session.
			WebTestRunner.RunTest(driver =>
			{
				string userName = "admin@testcompany.example";
				string password = "admin";

				// The form id given here is repeated at the storage read and the surface parse
				// below. All three must name the same form, or the ids looked up later come from a
				// different form than the one being edited.
				FormDesigner designer = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "ab263526-1c04-11ea-97e3-902b34399dbf", "formId", userName, password);
				// The spinner must be gone before the header is checked. This check sits outside
				// the try, so a wrong or unloaded form stops the test before anything is changed
				// or reverted.
				designer.WaitForPortalSpinner();
				designer.Header.AssertEntityName("FormForControlTemplateTesting", "Fail: Correct form designer is not loaded.");

				// Every step from here on edits the stored form. The finally block reverts it even
				// when an assertion throws partway through.
				try
				{
					//Add CSS style sheet to the form using property grid.
					designer.RightSideBar.Toggle(PropertyGridToggler.Properties);
					// The properties panel loads after the toggle, so looking up an editor before
					// this wait could miss it.
					designer.RightSideBar.WaitForLoading();
					// No control has been selected yet, so this grid shows the form's own
					// properties; the form-level Css Class editors below are found in the same
					// grid.
					CheckListEditor cssStylesEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<CheckListEditor>("Style Sheets");
					string[] stylesSheetList = new string[] { "TestCSSFormControls" };
					// The same array is passed to the toggle and to the check on the next line, so
					// both must change together if the style sheet name changes.
					cssStylesEditor.ToggleSelectionOfItem(stylesSheetList);
					cssStylesEditor.AssertSelectedItems(stylesSheetList);

					// Drag and Drop controls, to the designer and applying css style to them.
					SilverGrid nestedGrid1 = designer.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
					// Only the first argument changes between drops (0, 1, 3, 5) while the second
					// stays 1, so each control lands in a different cell. The coordinates variable
					// is reused for each drop.
					System.Drawing.Point cellCoordinates = nestedGrid1.GetCellCoordinates(0, 1);
					designer.LeftSideBar.ToolBox.DragAndDrop("Label", nestedGrid1, cellCoordinates, useOffset: false);
					cellCoordinates = nestedGrid1.GetCellCoordinates(1, 1);
					designer.LeftSideBar.ToolBox.DragAndDrop("Text Box", nestedGrid1, cellCoordinates, useOffset: false);
					cellCoordinates = nestedGrid1.GetCellCoordinates(3, 1);
					designer.LeftSideBar.ToolBox.DragAndDrop("Button", nestedGrid1, cellCoordinates, useOffset: false);
					cellCoordinates = nestedGrid1.GetCellCoordinates(5, 1);
					designer.LeftSideBar.ToolBox.DragAndDrop("Drop Down List", nestedGrid1, cellCoordinates, useOffset: false);

					// Saving the designer, and fetching all the form's controls id to perform operation on their css style.
					designer.Header.Save();
					// Save on the header opens a dialog titled Save Form, and this wrapper
					// confirms it.
					ElementRegistrationDialog dialog = new ElementRegistrationDialog(designer, "Save Form");
					dialog.Save();
					// Both waits must finish before storage is read, or the read could return the
					// form as it was before the dragged controls were saved.
					designer.Header.WaitForSaving();
					designer.WaitUntilSpinnerGone();
					// This reads the saved form straight from the service layer under the current
					// user context, not through the browser, so it sees what was actually
					// persisted.
					byte[] formData = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), "ab263526-1c04-11ea-97e3-902b34399dbf");
					FormSurface formSurface = FormSurfaceHelpers.ReadSurface(formData, "ab263526-1c04-11ea-97e3-902b34399dbf", false, false);
					string[] controlList = FormSurfaceHelpers.GetAllControls(formSurface, false, true);
					// All controls below the root container are searched, those in the nested grid
					// included. If a control is not found, the id is null, and the later
					// GetComponentByID call for it gets a null id.
					string labelId = formSurface.RootContainer.EnumerateChildren().FirstOrDefault((s) => s.ComponentName == "Label")?.ComponentId;
					string textBoxId = formSurface.RootContainer.EnumerateChildren().FirstOrDefault((s) => s.ComponentName == "TextBox")?.ComponentId;
					string buttonId = formSurface.RootContainer.EnumerateChildren().FirstOrDefault((s) => s.ComponentName == "Button")?.ComponentId;
					string comboBoxId = formSurface.RootContainer.EnumerateChildren().FirstOrDefault((s) => s.ComponentName == "ComboBox")?.ComponentId;


					// Applying CSS class to each controls of the form.
					//Applying css to the Button Control on the form.
					designer.RightSideBar.Properties.Expand(new string[] { "View" }, false);
					// This editor and the next one set class names at form level, for every button
					// and text box, before any single control is given its own class.
					ComboEditor buttonControlCssClass = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Button Css Class");
					// Each combo editor follows the same pattern: open the drop-down, pick the
					// item, then read Text back to confirm the choice took effect.
					buttonControlCssClass.ClickOnDropDownButton();
					buttonControlCssClass.SelectItem("MyNavigationTree");
					string selectedItemText = buttonControlCssClass.Text;
					FrameworkUnitTestAssertion.Assert(selectedItemText == "MyNavigationTree", $"Fail: Not getting expected item as selected under 'Button Css Class' list, expected selected item as 'MyNavigationTree' but getting '{selectedItemText}'");

					//Applying css to the TextBox Control on the form.
					ComboEditor textBoxCssClass = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("TextBox Css Class");
					textBoxCssClass.ClickOnDropDownButton();
					textBoxCssClass.SelectItem("MyEntityViewer");
					selectedItemText = textBoxCssClass.Text;
					FrameworkUnitTestAssertion.Assert(selectedItemText == "MyEntityViewer", $"Fail: Not getting expected item as selected under 'TextBox Css Class' list, expected selected item as 'MyEntityViewer' but getting '{selectedItemText}'");


					//Applying css to the Label Control on the form.
					designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
					// Checking that the node is visible before clicking it makes a missing node
					// fail with this message instead of an error from the click.
					FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Label"), "Fail: 'Label' node is not present under 'Explorer'.");
					designer.LeftSideBar.Explorer.NodeTree.Click("Label");
					// The property grid reloads for the newly selected control. Expanding View and
					// looking up the editor only after this wait makes the generic "Css Class"
					// label resolve to the label's editor, not the previous selection's.
					designer.RightSideBar.WaitForLoading();
					designer.RightSideBar.Properties.Expand(new string[] { "View" }, false);
					ComboEditor label1CssClass = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Css Class");
					label1CssClass.ClickOnDropDownButton();
					label1CssClass.SelectItem("MyLabel");
					selectedItemText = label1CssClass.Text;
					FrameworkUnitTestAssertion.Assert(selectedItemText == "MyLabel", $"Fail: Not getting expected item as selected under 'CSS Class' list, expected selected item as 'MyLabel' but getting '{selectedItemText}'");


					//Applying css to the TextBox Control on the form.
					designer.LeftSideBar.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("TextBox"), "Fail: 'TextBox' node is not present under 'Explorer'.");
					designer.LeftSideBar.Explorer.NodeTree.Click("TextBox");
					designer.RightSideBar.WaitForLoading();
					designer.RightSideBar.Properties.Expand(new string[] { "View" }, false);
					ComboEditor textBox1CssClass = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Css Class");
					textBox1CssClass.ClickOnDropDownButton();
					// The text box and the button get classes here as well as at form level; the
					// style checks below decide which settings must show on the rendered controls.
					textBox1CssClass.SelectItem("MyCloseButton");
					selectedItemText = textBox1CssClass.Text;
					FrameworkUnitTestAssertion.Assert(selectedItemText == "MyCloseButton", $"Fail: Not getting expected item as selected under 'CSS Class' list, expected selected item as 'MyCloseButton' but getting '{selectedItemText}'");


					//Applying css to the Button Control on the form.
					designer.LeftSideBar.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Button"), "Fail: 'Button' node is not present under 'Explorer'.");
					designer.LeftSideBar.Explorer.NodeTree.Click("Button");
					designer.RightSideBar.WaitForLoading();
					designer.RightSideBar.Properties.Expand(new string[] { "View" }, false);
					ComboEditor button1CssClass = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Css Class");
					button1CssClass.ClickOnDropDownButton();
					button1CssClass.SelectItem("MyHyperlinkButton");
					selectedItemText = button1CssClass.Text;
					FrameworkUnitTestAssertion.Assert(selectedItemText == "MyHyperlinkButton", $"Fail: Not getting expected item as selected under 'CSS Class' list, expected selected item as 'MyHyperlinkButton' but getting '{selectedItemText}'");
					// The designer re-renders after the last class change, and computed styles are
					// read only after its spinner clears.
					designer.WaitUntilSpinnerGone();


					// Checking whether the CSS style has been applied to the control on the form?.
					SilverCombo comboBoxControl = designer.GetComponentByID<SilverCombo>(comboBoxId);
					FrameworkUnitTestAssertion.Assert(comboBoxControl.IsLoaded, "Fail: comboList control is not loaded on the form designer.");
					// Expected values are strings in the form the browser reports computed styles:
					// colors as rgba(r, g, b, a) with spaces after the commas, and lengths in px.
					// A value that is equal but written another way fails the comparison. The text
					// box part and the button part of the drop down list are checked separately.
					comboBoxControl.AssertTextBoxStyle("background-color", "rgba(122, 237, 199, 1)", "Fail: DropDownList control does not has correct background-color via CSS Class.");
					comboBoxControl.AssertTextBoxStyle("border-top-width", "2px", "Fail: DropDownList control does not has correct border-top-width via CSS Class.");
					comboBoxControl.AssertTextBoxStyle("border-top-style", "solid", "Fail: DropDownList control does not has correct border-top-style via CSS Class.");
					comboBoxControl.AssertTextBoxStyle("border-top-color", "rgba(255, 0, 0, 1)", "Fail: DropDownList control does not has correct border-top-color via CSS Class.");
					comboBoxControl.AssertButtonStyle("background-color", "rgba(0, 128, 0, 1)", "Fail: DropDownList's button control does not has correct background-color via CSS Class.");
					comboBoxControl.AssertButtonStyle("border-top-width", "1px", "Fail: DropDownList's button control does not has correct border-top-width via CSS Class.");
					comboBoxControl.AssertButtonStyle("border-top-style", "solid", "Fail: DropDownList's button control does not has correct border-top-style via CSS Class.");
					comboBoxControl.AssertButtonStyle("border-top-color", "rgba(0, 0, 0, 1)", "Fail: DropDownList's button control does not has correct border-top-color via CSS Class.");

					// Checking whether the CSS style has been applied to the Label?.
					SilverLabel labelControl = designer.GetComponentByID<SilverLabel>(labelId);
					FrameworkUnitTestAssertion.Assert(labelControl.IsLoaded, "Fail: label control is not loaded on the form designer.");
					// verifying css styles applied to the label via CSS class 'MyLabel'.
					FrameworkUnitTestAssertion.Assert(labelControl.HasFontFamily("chiller"), "Fail: Label control does not has correct font-family via CSS Class.");
					labelControl.AssertLabelStyle("font-size", "15px", "Fail: Label control does not has correct font-size via CSS Class.");
					labelControl.AssertLabelStyle("color", "rgba(255, 255, 255, 1)", "Fail: Label control does not has correct color via CSS Class.");
					labelControl.AssertLabelStyle("background-color", "rgba(0, 0, 0, 1)", "Fail: Label control does not has correct background-color via CSS Class.");
					labelControl.AssertLabelStyle("border-top-width", "4px", "Fail: Label control does not has correct border-top-width via CSS Class.");
					labelControl.AssertLabelStyle("border-top-style", "solid", "Fail: Label control does not has correct border-top-style via CSS Class.");
					labelControl.AssertLabelStyle("border-top-color", "rgba(51, 102, 255, 1)", "Fail: Label control does not has correct border-top-color via CSS Class.");
					// Apart from border-top-radius on the text box, this left border color is the
					// only side other than the top that any of the checks read.
					labelControl.AssertLabelStyle("border-left-color", "rgba(0, 128, 0, 1)", "Fail: Label control does not has correct border-left-color via CSS Class.");

					// Checking whether the CSS style has been applied to the textBox control on the designer?.
					SilverTextBox textBoxControl = designer.GetComponentByID<SilverTextBox>(textBoxId);
					FrameworkUnitTestAssertion.Assert(textBoxControl.IsLoaded, "Fail: textBox control is not loaded on the form designer.");
					// The text box and the button are both expected to report the same font family
					// and font style, and the checks that follow compare the properties that
					// differ.
					FrameworkUnitTestAssertion.Assert(textBoxControl.HasFontFamily("arial black"), "Fail: TextBox control does not has correct font-family via CSS Class.");
					textBoxControl.AssertTextInputStyle("font-style", "italic", "Fail: TextBox control does not has correct font-style via CSS Class.");
					textBoxControl.AssertTextInputStyle("color", "rgba(255, 255, 255, 1)", "Fail: TextBox control does not has correct color via CSS Class.");
					textBoxControl.AssertTextInputStyle("background-color", "rgba(128, 0, 128, 1)", "Fail: TextBox control does not has correct background-color via CSS Class.");
					textBoxControl.AssertTextInputStyle("border-top-width", "2px", "Fail: TextBox control does not has correct border-top-width via CSS Class.");
					textBoxControl.AssertTextInputStyle("border-top-style", "solid", "Fail: TextBox control does not has correct border-top-style via CSS Class.");
					textBoxControl.AssertTextInputStyle("border-top-color", "rgba(0, 128, 0, 1)", "Fail: TextBox control does not has correct border-top-color via CSS Class.");
					textBoxControl.AssertTextInputStyle("border-top-left-radius", "6px", "Fail: TextBox control does not has correct border-top-left-radius via CSS Class.");

					// Checking whether the CSS style has been applied to the button control on the designer?.
					SilverButton buttonControl = designer.GetComponentByID<SilverButton>(buttonId);
					FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: button control is not loaded on the form designer.");
					FrameworkUnitTestAssertion.Assert(buttonControl.HasFontFamily("arial black"), "Fail: Button control does not has correct font-family via CSS Class.");
					buttonControl.AssertButtonStyle("font-style", "italic", "Fail: Button control does not has correct font-style via CSS Class.");
					// The button's checks cover its text color and top border but not its
					// background color, unlike the other controls.
					buttonControl.AssertButtonStyle("color", "rgba(255, 192, 203, 1)", "Fail: Button control does not has correct color via CSS Class.");
					buttonControl.AssertButtonStyle("border-top-width", "2px", "Fail: Button control does not has correct border-top-width via CSS Class.");
					buttonControl.AssertButtonStyle("border-top-style", "solid", "Fail: Button control does not has correct border-top-style via CSS Class.");
					buttonControl.AssertButtonStyle("border-top-color", "rgba(0, 0, 0, 1)", "Fail: Button control does not has correct border-top-color via CSS Class.");
				}
				finally
				{
					// The checkpoint name must already exist on the server. Reverting to it undoes
					// the added style sheet, the dropped controls and the class settings, so later
					// tests that open this form see it unchanged.
					designer.RevertToCheckPoint("UnitTestCheckPoint");
				}
			});
		}
	}
}
