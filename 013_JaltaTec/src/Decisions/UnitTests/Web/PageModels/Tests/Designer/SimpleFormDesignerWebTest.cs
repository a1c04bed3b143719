using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using NorbeTix.UI.Forms;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels.Portal.LeftPanel;
using CyroTec;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using SeleniumExtras.PageObjects;
using Welnotec.Designers.Forms.Containers;
using JaltaTec.UnitTests;
using SilverVerticalStack = JaltaTec.UnitTests.Web.PageModels.Controls.Layouts.SilverVerticalStack;
using GridLayout = JaltaTec.UnitTests.Web.PageModels.Controls.Layouts.GridLayout;

namespace Decisions.UnitTests.Web.PageModels.Tests.Designer
{
	/// <summary>
	/// Browser tests for the simple form designer. Every test opens forms from one shared designer
	/// folder, so a test that saves has to restore that form's surface in a finally block, or later
	/// tests start from a changed layout.
	/// </summary>
	[FrameworkUnitTestCategory("Designer")]
    [TestFixture]
    public class SimpleFormDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// These GUIDs refer to the shared designer folder and to the two fixture forms inside it.
        /// The tests open these existing entities by ID, so the values have to match the fixture
        /// data the tests run against.
        /// </summary>
        private const string SIMPLE_FORM_DESIGNER_FOLDER_ID = "645d81f1-a0f9-11eb-9c25-0c9d9266b5e4";
        private const string FORM_WITH_VERTICAL_STACK = "96346a65-773c-11eb-aa8c-408d5c973c5c";
        private const string FORM_WITH_GRID_LAYOUT = "64105270-7821-11eb-aa8c-408d5c973c5c";
        /// <summary>
        /// Toolbox display names in the order they get dropped. DragAndDropOnVerticalStackTest
        /// checks the Recent node against this order reversed, and other tests reach into it by
        /// index (0 is "Button", 10 is "Text Box"). Inserting or reordering entries therefore
        /// changes what those tests drop and what they expect.
        /// </summary>
        private List<string> AllControls = new List<string>();

        /// <summary>
        /// Runs once for the fixture. Because AllControls is an instance field filled here, calling
        /// Init a second time on the same instance would add every name twice.
        /// </summary>
        [OneTimeSetUp]
        public override void Init()
        {
            // base.Init has to run first so the base test setup is in place before any test uses
            // the fixture.
            base.Init();
			//Note: we can move these hard coded names (Control Name) to configuration file if needed
			// Basic
			AllControls.Add("Button");
			AllControls.Add("Check Box");
			AllControls.Add("Combo Box");
			AllControls.Add("Currency Box");
			AllControls.Add("Date Picker");
			AllControls.Add("Date Time Picker");
			AllControls.Add("Label");
			AllControls.Add("Masked Text Box");
			AllControls.Add("Number Box");
			AllControls.Add("Number Spinner");
			AllControls.Add("Text Box");
			AllControls.Add("Time Picker");
			// Click To Edit
			AllControls.Add("File Download");
			AllControls.Add("File Upload");
			AllControls.Add("File Upload Area");
			// Multi Value
			AllControls.Add("Files Download");
			AllControls.Add("Files Upload Area");
			AllControls.Add("Radio Button List");
			AllControls.Add("Text Area");
			AllControls.Add("Rich Text");
			AllControls.Add("List Box");
			// Data
			AllControls.Add("Signature Pad");
			AllControls.Add("Multiselect Combo Box");
			AllControls.Add("Check Box List");
			AllControls.Add("Files Upload");
		}

        #region Test Methods
        /// <summary>
		/// APP-10618
		/// Steps to test how this bug fixed:
		/// 1) Open simple findings form
		/// 2) Drag and drop a control on child controls, SilverStackBase control
		/// 3) Check Recents. Only 20 of them should appear in the designer instead of all
		///
		/// Summary:
		/// Check designer to see whether drop items or new controls are enabled after adding 20+ controls.
		/// Acceptance Criteria:
		/// 1) Select and drag & drop a new control (basic, click to edit etc)
		/// onto the design surface, Enable drop new control option and can save
		/// after drop control on design surface.
		/// 
		/// Same test: FW-7170
		/// </summary>
		[Test]
		public void DragAndDropOnVerticalStackTest()
		{
			// Drops every control in AllControls onto the vertical stack, then checks that the
			// Recent node lists only the last 20 dropped, with the newest first.
			WebTestRunner.RunTest((driver) =>
			{
				SimpleFormDesigner formDesigner = new SimpleFormDesigner(driver, SIMPLE_FORM_DESIGNER_FOLDER_ID, FORM_WITH_VERTICAL_STACK);
				formDesigner.WaitForPortalSpinner();
				// This is the component ID of the vertical stack inside FORM_WITH_VERTICAL_STACK.
				// Several tests use the same literal, so it has to change in all of them together.
				SilverVerticalStack silverVerticalStack = formDesigner.GetContainerById<SilverVerticalStack>("5dbfdfad-b9cd-40f1-b5d9-6eb17ee62a38");

				// Each drop lands 10 px below the previous one. The first drop is at y = 160, and
				// with 26 controls the last is at y = 410.
				int y = 150;
				for (int i = 0; i < AllControls.Count; i++)
				{
					y += 10;
					formDesigner.LeftSideBar.ToolBox.DragAndDrop(AllControls[i], silverVerticalStack, new Point(100, y));
				}

				// Remove search box term so that mandatory title 'Recent' is display
				formDesigner.LeftSideBar.ToolBox.SearchBox.Remove();

				//Check: Only 20 controls must be display in recent node
				formDesigner.LeftSideBar.ToolBox.NodeTree.Click("Recent");
				// Recent is expected to be newest-first and capped at 20. With 26 controls, the
				// expected list runs from "Files Upload" back to "Combo Box", and the first six
				// dropped are left out.
				formDesigner.LeftSideBar.ToolBox.NodeTree.AssertChildNodes(
					"Recent",
					AllControls.Reverse<string>().Take(20).ToArray(),
					messageOnUnMatched: "Added Controls are not displayed in 'Recent' at the design time"
				);
			});
		}

        /// <summary>
		/// APP-10634
		/// Summary:
		/// 1) Open Grid Layout form 
		/// 2) Drag and drop the controls inside the Grid Layout
		/// 3) Verify the control is being snapped on the specific point where you dropped it.
		///
		/// Acceptance Criteria:
		/// User should be able to drag and drop controls on Grid Layout accurately. i.e., the control should drop on the specific point rather than calculated point
		/// </summary>
		[Test]
		public void DragAndDropOnGridLayoutTest()
		{
			// Drops each control into a different grid cell and checks that it lands on that cell,
			// not on a position the designer recalculates.
			WebTestRunner.RunTest((driver) =>
			{
				SimpleFormDesigner formDesigner = new SimpleFormDesigner(driver, SIMPLE_FORM_DESIGNER_FOLDER_ID, FORM_WITH_GRID_LAYOUT);
				formDesigner.WaitForPortalSpinner();
				GridLayout gridLayout = formDesigner.GetContainerById<GridLayout>("196e1e39-893d-4c81-86b9-23a5442b8b36");

				for (int i = 0; i < AllControls.Count; i++)
				{
					// Cell i gets control i, so the grid must have at least AllControls.Count
					// cells to hold them all.
					Point point = gridLayout.GetCellCoordinates(i);
					formDesigner.LeftSideBar.ToolBox.DragAndDrop(AllControls[i], gridLayout, point);

					// The Properties panel is toggled before the position check on each pass
					// through the loop.
					formDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
					gridLayout.AssertControlPosition(AllControls[i], point);
				}
			});
		}

		/// <summary>
		/// APP-9049
		/// Summary:
		/// 1) Open the DatePickerForm.
		/// 2) Select Date And Time Picker control.
		/// 3) Select a date on Default Value property
		/// 4) Open TimePicker control.
		/// 5) Verify Default value property is displayed for the TimePicker control. Note: Before this bug fix default value property is overlapped
		/// 6) Save and reload the form again.
		/// 7) Verify behavior of SetForm1 data flow action after changing the selection
		/// 
		/// Acceptance Criteria:
		/// When user set date and time from calendar on 'Default value property' of 'Date and Time' control, second control of 'Date and Time' control should not be disappear.
		/// 
		/// Same test: FW-9829
		/// </summary>
		[Test]
		public void SetDateAndTimePickerStaticValueTest()
		{
			// Sets a static date on a Date Picker, checks that the Time Picker default value
			// editor follows its Static Input switch, then saves and reads the stored surface back
			// to confirm the date.
			WebTestRunner.RunTest((driver) =>
			{
				SimpleFormDesigner formDesigner = new SimpleFormDesigner(driver, SIMPLE_FORM_DESIGNER_FOLDER_ID, FORM_WITH_VERTICAL_STACK);
				formDesigner.WaitForPortalSpinner();
				SilverVerticalStack silverVerticalStack = formDesigner.GetContainerById<SilverVerticalStack>("5dbfdfad-b9cd-40f1-b5d9-6eb17ee62a38");

				// Dropping a control selects it, so the property grid below belongs to the Date
				// Picker.
				formDesigner.LeftSideBar.ToolBox.DragAndDrop("Date Picker", silverVerticalStack, new Point(100, 150));

				var propertyGrid = formDesigner.RightSideBar.Properties;
				propertyGrid.GetEditorByDataLabel<BoolEditor>("Static Input").Value = true;
				var dateEditor = propertyGrid.GetEditorByDataLabel<DateEditor>("Date");
				// A fixed date keeps the value read back from the saved surface predictable.
				DateTime date = new DateTime(2012, 12, 1);
				dateEditor.SelectDateFromCalendar(date);

				// The Time Picker is dropped at the same point as the Date Picker. After the drop
				// it is the selected control, so the grid is fetched again rather than reusing the
				// old reference.
				formDesigner.LeftSideBar.ToolBox.DragAndDrop("Time Picker", silverVerticalStack, new Point(100, 150));
				propertyGrid = formDesigner.RightSideBar.Properties;
				// The "Time" editor should appear only while Static Input is on, so a freshly
				// dropped Time Picker must not show it yet.
				FrameworkUnitTestAssertion.Assert(
					expectedCondition: !propertyGrid.HasEditorByDataLabel("Time"),
					messageOnFalse: "Default Value property is displayed even after Static Input set as false"
				);

				propertyGrid.GetEditorByDataLabel<BoolEditor>("Static Input").Value = true;
				// The editor is added asynchronously after the switch changes, so this check waits
				// up to 5 seconds and for the loading icon.
				FrameworkUnitTestAssertion.Assert(
					conditionResult: propertyGrid.HasEditorByDataLabelWithWait("Time", waitTimeOut: 5, waitForLoadingIcon: true),
					messageOnFalse: "Default Value property is not displayed even after Static Input set as true"
				);

				formDesigner.Header.Save();
				// This stays null if the save dialog or the read fails. ClearFormSurface is still
				// called with it in the finally block.
				FormSurface formSurface = null;
				try
				{
					new SaveDialog(formDesigner, "Save SimpleForm").Save();
					formDesigner.Header.WaitForSaving();
					formDesigner.WaitUntilSpinnerGone();

					// Read newly form surface
					byte[] surfaceData = ConfigurationStorageService.Instance.GetConfigurationData(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), FORM_WITH_VERTICAL_STACK);
					formSurface = FormSurfaceHelpers.ReadSurface(surfaceData, FORM_WITH_VERTICAL_STACK);
					SilverStackChildInfo[] silverStackChildInfo = (formSurface.RootContainer as Welnotec.Designers.Forms.Containers.SilverVerticalStack).Children.ToArray();

					// The saved child is matched by the component name "Date Picker". If no child
					// has that name, FirstOrDefault returns null and the following member access
					// throws.
					string datePickerControlId = silverStackChildInfo.FirstOrDefault(c => c.ChildControl.ComponentName == "Date Picker").ChildControl.ComponentId;
					DatePickerCompositeControl datePickerCompositeControl = formDesigner.GetComponentByID<DatePickerCompositeControl>(datePickerControlId);
					datePickerCompositeControl.AssertDateTimeValueMatched(date);
				}
				finally
				{
					// Put the shared fixture form back, whether or not the assertions passed.
					formDesigner.ClearFormSurface(formSurface);
				}
			});
		}

		/// <summary>
		/// APP-8418
		/// Steps:
		/// 1) Open the "DatePickerForm" simple form
		/// 2) Verify 'Button Name' property is getting disappear after clicking on 'Show Button Panel' property
		/// 3) Set 'Cancel Button Name' and 'Ok Button Name' properties as 'Button'
		/// 4) Verify those properties should not be able to save
		/// 5) Save and reload the form again. Verify 'Show Button Panel' property transformation after save and reload property changes
		/// 
		/// Acceptance Criteria.
		/// The 'Cancel Button Name' and 'Ok Button Name' properties should not be able to save if they are given invalid values. Validation contain:
		/// - Don't allow to save if button name is 'Button'
		/// - Don't allow to save if button name is blank
		/// 
		/// Same test: FW-10612
		/// </summary>
		[Test]
		public void HideShowButtonPanelTest()
		{
			// Switches Show Button Panel on and off, and checks that the Cancel and Ok name
			// editors and the panel on the surface follow it.
			WebTestRunner.RunTest((driver) =>
			{
				SimpleFormDesigner simpleFormDesigner = new SimpleFormDesigner(driver, SIMPLE_FORM_DESIGNER_FOLDER_ID, FORM_WITH_VERTICAL_STACK);
				simpleFormDesigner.WaitForPortalSpinner();
				var propertyGrid = simpleFormDesigner.RightSideBar.Properties;
				// The button panel properties sit under the "View" group, which has to be expanded
				// before its editors can be found.
				propertyGrid.Expand(new[] { "View" }, toggleArrow: false);
				BoolEditor showButtonPanelEditor = propertyGrid.GetEditorByDataLabel<BoolEditor>("Show Button Panel");
				showButtonPanelEditor.Value = true;

				FrameworkUnitTestAssertion.Assert(
					conditionResult: propertyGrid.HasEditorByDataLabelWithWait("Cancel Button Name", waitTimeOut: 5, waitForLoadingIcon: true),
					messageOnFalse: "Cancel Button Name editor is not displayed after clicking on Show Button Panel"
				);

				FrameworkUnitTestAssertion.Assert(
					conditionResult: propertyGrid.HasEditorByDataLabelWithWait("Ok Button Name", waitTimeOut: 5, waitForLoadingIcon: true),
					messageOnFalse: "Ok Button Name editor is not displayed after clicking on Show Button Panel"
				);

				// Need to wait to check contents of buttons, sometimes it takes extra time than just waiting for class on form
				simpleFormDesigner.EnsureButtonPanelVisibility(true, "Cancel", "Ok");

				// Save button should be disabled for Cancel and OK button names
				StringEditor cancelButtonNameEditor = propertyGrid.GetEditorByDataLabel<StringEditor>("Cancel Button Name");
				cancelButtonNameEditor.Text = "Button";
				StringEditor okButtonNameEditor = propertyGrid.GetEditorByDataLabel<StringEditor>("Ok Button Name");
				okButtonNameEditor.Text = "Button";
				// The expected texts "CancelButton" and "OkButton" are what the panel shows after
				// "Button" is typed into the name editors.
				simpleFormDesigner.EnsureButtonPanelVisibility(true, "CancelButton", "OkButton");

				// APP-9479
				// Check: Enable Cancel/Ok button and hide buttons after toggling 'ShowButtonPanel'.
				// Check: Button Panel does not get display after adding controls and clicking on 'ShowButtonPanel'
				showButtonPanelEditor.Value = false;
				// After the switch is turned off, the panel must be hidden entirely.
				simpleFormDesigner.EnsureButtonPanelVisibility(false);
			});
		}

		/// <summary>
		/// APP-2874
		/// Steps: 
		/// 1) Open the simple form "DatePickerForm".
		/// 2) Drag and Drop "Number Box" control
		/// 3) Verify at design time it displays the 'Initial value' as '0'
		/// 4) Enter some value like '12' to initial value and save the form
		/// 5) Verify at run time it displays the initial value as '12'
		/// 
		/// Acceptance Criteria
		/// "Initial Value" set for "Number Box" control should be rendered at both design time ans run time.
		/// 
		/// Same test: FW-7677
		/// </summary>
		[Test]
		public void NumberAndCurrencyBoxInitialValueTest()
		{
			// Sets Initial Value 12 and Minimum 10 on a number box, a currency box and a number
			// spinner, then saves and checks that each one shows 12 on the design surface.
			WebTestRunner.RunTest((driver) =>
			{
				SimpleFormDesigner simpleFormDesigner = new SimpleFormDesigner(driver, SIMPLE_FORM_DESIGNER_FOLDER_ID, FORM_WITH_VERTICAL_STACK);
				simpleFormDesigner.WaitForPortalSpinner();
				SilverVerticalStack silverVerticalStack = simpleFormDesigner.GetContainerById<SilverVerticalStack>("5dbfdfad-b9cd-40f1-b5d9-6eb17ee62a38");

				// The y values 150, 160 and 170 put the three controls in that order on the stack.
				simpleFormDesigner.LeftSideBar.ToolBox.DragAndDrop("Number Box", silverVerticalStack, new Point(100, 150));
				var propertyGrid = simpleFormDesigner.RightSideBar.Properties;
				// 12 is above the Minimum of 10, so the initial value stays within range.
				propertyGrid.GetEditorByDataLabel<DigitsEditor>("Initial Value").ValueAsInt = 12;
				propertyGrid.GetEditorByDataLabel<BoolEditor>("Define Min And Max").Value = true;
				propertyGrid.GetEditorByDataLabel<DigitsEditor>("Minimum").ValueAsInt = 10;

				simpleFormDesigner.LeftSideBar.ToolBox.DragAndDrop("Currency Box", silverVerticalStack, new Point(100, 160));
				propertyGrid = simpleFormDesigner.RightSideBar.Properties;
				propertyGrid.GetEditorByDataLabel<DigitsEditor>("Initial Value").ValueAsInt = 12;
				propertyGrid.GetEditorByDataLabel<BoolEditor>("Define Min And Max").Value = true;
				propertyGrid.GetEditorByDataLabel<DigitsEditor>("Minimum").ValueAsInt = 10;

				// Unlike the other two, the spinner's Minimum is set without first turning on
				// "Define Min And Max".
				simpleFormDesigner.LeftSideBar.ToolBox.DragAndDrop("Number Spinner", silverVerticalStack, new Point(100, 170));
				propertyGrid = simpleFormDesigner.RightSideBar.Properties;
				propertyGrid.GetEditorByDataLabel<DigitsEditor>("Initial Value").ValueAsInt = 12;
				propertyGrid.GetEditorByDataLabel<DigitsEditor>("Minimum").ValueAsInt = 10;

				simpleFormDesigner.Header.Save();
				FormSurface formSurface = null;
				try
				{
					new SaveDialog(simpleFormDesigner, "Save SimpleForm").Save();
					simpleFormDesigner.Header.WaitForSaving();
					simpleFormDesigner.WaitUntilSpinnerGone();

					// Read newly form surface
					byte[] surfaceData = ConfigurationStorageService.Instance.GetConfigurationData(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), FORM_WITH_VERTICAL_STACK);
					formSurface = FormSurfaceHelpers.ReadSurface(surfaceData, FORM_WITH_VERTICAL_STACK);
					SilverStackChildInfo[] silverStackChildInfo = (formSurface.RootContainer as Welnotec.Designers.Forms.Containers.SilverVerticalStack).Children.ToArray();

					// Match on the component names as the saved surface stores them: "NumberBox"
					// and "CurrencyBox" have no space, while "Number Spinner" does. A name that
					// matches nothing makes the following access throw.
					var numberBoxId = silverStackChildInfo.FirstOrDefault(c => c.ChildControl.ComponentName == "NumberBox").ChildControl.ComponentId;
					var currencyBoxId = silverStackChildInfo.FirstOrDefault(c => c.ChildControl.ComponentName == "CurrencyBox").ChildControl.ComponentId;
					var numberSpinnerId = silverStackChildInfo.FirstOrDefault(c => c.ChildControl.ComponentName == "Number Spinner").ChildControl.ComponentId;

					NumberBoxCompositeControl numberBoxCompositeControl = simpleFormDesigner.GetComponentByID<NumberBoxCompositeControl>(numberBoxId);
					FrameworkUnitTestAssertion.Assert(
						numberBoxCompositeControl.IsDoubleValueMatched(12),
						"Number Box at design time does not show the initial value."
					);

					CurrencyBoxCompositeControl currencyBoxCompositeControl = simpleFormDesigner.GetComponentByID<CurrencyBoxCompositeControl>(currencyBoxId);
					FrameworkUnitTestAssertion.Assert(
						currencyBoxCompositeControl.IsDoubleValueMatched(12),
						"Currency Box at design time does not show the initial value."
					);

					NumberSpinnerCompositeControl numberSpinnerCompositeControl = simpleFormDesigner.GetComponentByID<NumberSpinnerCompositeControl>(numberSpinnerId);
					FrameworkUnitTestAssertion.Assert(
						numberSpinnerCompositeControl.IsIntValueMatched(12),
						"Currency Box at design time does not show the initial value."
					);
				}
				finally
				{
					// Put the shared fixture form back, whether or not the assertions passed.
					simpleFormDesigner.ClearFormSurface(formSurface);
				}
			});
		}

		/// <summary>
		/// APP-10773
		/// Steps:
		/// 1) Open the simple form "DatePickerForm".
		/// 2) Drag and drop a button on the form 'Button'
		/// 3) Verify at designer the button contains the complete text, should not be made empty after dragging the button control on form
		/// 4) Save and reload the form. Verify button displaying the text. 
		/// 5) Need to change button text assert, make sure that button showing the updated text after changing it
		///
		/// Acceptance Criteria:
		/// The 'Save' button of the 'Button' component in 'Simple form' should not be disabled which contain some text.
		///
		/// Same test: FW-8228 
		/// </summary>
		[Test]
		public void ChangeButtonTextTest()
		{
			// Drops a Button, saves the form, and checks that the button text survives both the
			// save and a later edit.
			WebTestRunner.RunTest((driver) =>
			{
				SimpleFormDesigner simpleFormDesigner = new SimpleFormDesigner(driver, SIMPLE_FORM_DESIGNER_FOLDER_ID, FORM_WITH_VERTICAL_STACK);
				simpleFormDesigner.WaitForPortalSpinner();
				SilverVerticalStack silverVerticalStack = simpleFormDesigner.GetContainerById<SilverVerticalStack>("5dbfdfad-b9cd-40f1-b5d9-6eb17ee62a38");

				// AllControls[0] is "Button".
				simpleFormDesigner.LeftSideBar.ToolBox.DragAndDrop(AllControls[0], silverVerticalStack, new Point(100, 150));
				simpleFormDesigner.Header.Save();
				FormSurface formSurface = null;
				try
				{
					new SaveDialog(simpleFormDesigner, "Save SimpleForm").Save();
					simpleFormDesigner.Header.WaitForSaving();
					simpleFormDesigner.WaitUntilSpinnerGone();

					// Read newly form surface
					byte[] surfaceData = ConfigurationStorageService.Instance.GetConfigurationData(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), FORM_WITH_VERTICAL_STACK);
					formSurface = FormSurfaceHelpers.ReadSurface(surfaceData, FORM_WITH_VERTICAL_STACK);
					SilverStackChildInfo[] silverStackChildInfo = (formSurface.RootContainer as Welnotec.Designers.Forms.Containers.SilverVerticalStack).Children.ToArray();

					var buttonControlId = silverStackChildInfo.FirstOrDefault(c => c.ChildControl.ComponentName == "Button").ChildControl.ComponentId;
					var buttonCompositeControl = simpleFormDesigner.GetComponentByID<ButtonCompositeControl>(buttonControlId);
					// A freshly dropped button has to show its default text "Button", not an empty
					// string.
					buttonCompositeControl.AssertButtonText("Button", "Button text is displayed as blank when dragging it on the form.");

					// APP-10773
					// Before fixing it issue
					// 'BUG: createDataStore' been throw on the simple form when changing the button text after loading simple form.
					simpleFormDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Button Text").Text = "test";
					// The expected value is "Buttontest", which shows that "test" is added to the
					// existing text rather than replacing it.
					buttonCompositeControl.AssertButtonText("Buttontest", "Button text does not get updated after changing it form property grid");
				}
				finally
				{
					simpleFormDesigner.ClearFormSurface(formSurface);
				}
			});
		}

		/// <summary>
		/// Epic: APP-8347
		/// Test Coverage for bugs:
		/// 1) APP-8419
		/// 2) APP-10198
		/// 3) APP-9388
		/// 
		/// Steps:
		/// 1) Open the "DatePickerForm" simple form.
		/// 2) Verify 'Pick From Data' action should be disabled for the 'Label Text', if we can't use simple data pick logic like
		/// 'Data Name' of 'Label' control is set as 'Label: Text' and 'Label: Name'.
		/// 3) Verify 'Pick From Data' should be disabled only for control , not for 'Label Text' property
		/// 4) Add dataflow, click on 'Pick From Data' action, verify 'Pick Data' dialog get opens. 
		/// 5) Select 'Flow: value' and click on 'Pick' button
		/// 6) Verify 'Pick Data' dialog get closed and 'Label Text' property is shown as 'Flow: value'
		/// 7) Click on 'Label Data Name' property, select check box choice, click on 'Pick From Data' button
		/// 8) Verify 'Pick Data' dialog get opens and select 'Flow: value' with it's children
		/// 9) In child data click on 'Pick' button and 'Pick Data' dialog should get closed. After a while 'label' control displaying the text as 'Flow: value'
		/// 
		/// Acceptance Criteria:
		/// 1) Don't show 'Pick from Data' for 'Label Text' property if we can't use simple data pick logic eg if 'Label Text' is 'Name: Data'.
		/// 2) Don't show 'Pick from Data' for label control data name property if the 'LabelText' is not static text.
		/// 3) Should able to select child data from 'Pick From Data' dialog by clicking on 'Pick' button. Pick From Data dialog should get closed and required label text should be displayed after a while.
		/// 
		/// Same test: FW-9681
		/// </summary>
		[Test]
		public void LabelTextPickFromDataNameTest()
		{
			// Adds a data flow to the form, then checks that Pick From Data works both for a
			// control's Data Name and for its label's data name.
			WebTestRunner.RunTest((driver) =>
			{
				SimpleFormDesigner simpleFormDesigner = new SimpleFormDesigner(driver, SIMPLE_FORM_DESIGNER_FOLDER_ID, FORM_WITH_VERTICAL_STACK);
				simpleFormDesigner.WaitForPortalSpinner();
				// The form needs a data flow so that "Flow: value" exists in the pick dialog.
				simpleFormDesigner.AddDataFlow("testDataFlow", "DataFlow-SendConstantStringAsHello");
				SilverVerticalStack silverVerticalStack = simpleFormDesigner.GetContainerById<SilverVerticalStack>("5dbfdfad-b9cd-40f1-b5d9-6eb17ee62a38");

				// AllControls[10] is "Text Box".
				simpleFormDesigner.LeftSideBar.ToolBox.DragAndDrop(AllControls[10], silverVerticalStack, new Point(100, 150));
				var dataNameEditor = simpleFormDesigner.RightSideBar.Properties.GetEditorByDataLabel<FormDataPickerEditor>("Data Name");
				FrameworkUnitTestAssertion.Assert(
					expectedCondition: dataNameEditor.HasPickFromData,
					messageOnFalse: "Fail: 'Pick From Data' is not displayed for the 'textbox' when form has input."
				);

				dataNameEditor.ClickOnPickFromData();
				// The dialog is opened by the click just above it, so the page object is created
				// only after that click.
				PickFromDataDialog pickFromDataDialog = new PickFromDataDialog(simpleFormDesigner);
				pickFromDataDialog.TreeView.Click("Flow: value");
				pickFromDataDialog.Pick();
				FrameworkUnitTestAssertion.Assert(
					expectedCondition: pickFromDataDialog.IsDialogClosed(),
					messageOnFalse: "Fail: 'Pick Data' dialog does not get closed when clicked on its 'Pick' button."
				);

				// The label's data name editor appears only after StaticLabel is switched off.
				simpleFormDesigner.RightSideBar.Properties.GetEditorByDataPath<BoolEditor>("Label Properties", "StaticLabel").Value = false;
				var dataNameEditorOfLabel = simpleFormDesigner.RightSideBar.Properties.GetEditorByDataLabel<FormDataPickerEditor>("Label DataName");
				FrameworkUnitTestAssertion.Assert(
					expectedCondition: dataNameEditorOfLabel.HasPickFromData,
					messageOnFalse: "Fail: 'Pick From Data' is not displayed for the 'Label' when form has input."
				);

				dataNameEditorOfLabel.ClickOnPickFromData();
				// A new dialog instance is created, because the previous one has already closed.
				pickFromDataDialog = new PickFromDataDialog(simpleFormDesigner);
				pickFromDataDialog.TreeView.Click("Flow: value");
				pickFromDataDialog.Pick();
				// The picked value fills the editor asynchronously, so the spinner must be gone
				// before the text is read.
				simpleFormDesigner.WaitUntilSpinnerGone();

				FrameworkUnitTestAssertion.AssertEqual(dataNameEditorOfLabel.Text, "Flow: value", "Unable to pick label text from data name");
			});
		}

		/// <summary>
		/// APP-9776
		/// Steps:
		/// 1) Open designer folder and verify Simple Form Designer folder present or not
		/// 2) Open 'Simple Form Designer' folder
		/// 3) Add some controls to favorite control which does not present under 'Favorite Components' in designer treeview, eg: 'Radio Button Item'
		/// 4) Verify verified control get added to 'Favorite Components' subfolder node after clicking on star icon
		/// 5) Add more control to favorite control which does not present under 'Favorite Components', eg 'List Box'
		/// 6) - 'Favorite Components' subfolder node should contains recently added control always
		///    - 'Favorite Components' subfolder node should contains last 5 added controls only
		/// 7) Some times, 'Favorite Components' node is not displayed at the right sight. Should display 'Favorite Components' node always at the right sight
		/// 8) Should have a mechanism to overwrite favorite components. favorite icon(star icon) should display in all control, if could need customize as development
		/// 9) Plugin editor icon is getting disappear after updating existing favorite control. as when click on edit icon,that control is being added to favorite node. this secnario had broken
		/// 10) 'Unfavorite' should reset star icon properties
		/// 11) Should able to rearrange favorite controls inside 'Favorite Components' node or in its necessary sub folder
		/// 12) Verify favorite controls should not be present under other pages
		///
		/// Summary:
		/// The favorite control should be accessible in the designer when we click on star icon instead of ctrl+click.
		/// 
		/// Acceptance Criteria.
		/// 1) Verified control should be added inside the 'Favorite Components' subfolder node in the designer side.
		///
		///
		/// FW-10433
		///
		/// IMPORTANT NOTE: THIS TEST IS DEPENDS ON APP-10393.
		///
		/// Sub task:
		/// - APP-10421
		/// - APP-10393
		/// </summary>
		[Test]
		public void AddControlToFavoriteTest()
		{
			// Adds and removes Date Time Picker and Radio Button List as favorites, using the star
			// icon, the unfavorite layer and the edit dialog. It also checks that favorites do not
			// appear on another form and are still there after the original form is reloaded.
			WebTestRunner.RunTest((driver) =>
			{
				SimpleFormDesigner simpleFormDesigner = new SimpleFormDesigner(driver, SIMPLE_FORM_DESIGNER_FOLDER_ID, FORM_WITH_VERTICAL_STACK);
				simpleFormDesigner.WaitForPortalSpinner();
				
				// The star icons sit on the nodes under Controls > Data, so that branch is
				// expanded before each favorite action.
				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree
					.Expand("Controls")
					.Expand("Data");
				// After every star click, the test waits for the tree to reload before checking
				// the Favorites node.
				simpleFormDesigner.LeftSideBar.ToolBox.ClickOnFavoriteStarIcon("Date Time Picker");
				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
				
				// APP-10393
				// Assert Favorite Components > Date Time Picker
				FrameworkUnitTestAssertion.Assert(
					simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorites", new[] { "Date Time Picker" }),
					"Fail: 'Date Time Picker' node should be present inside 'Favorite Components' nodes"
				);
				
				// With the folder argument "Data", the click is made on the copy under Data while
				// the control is already a favorite, and here that removes it from Favorites.
				simpleFormDesigner.LeftSideBar.ToolBox.ClickOnFavoriteStarIcon("Date Time Picker", "Data");
				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
				// APP-10393
				// Assert Favorite Components > Date Time Picker
				FrameworkUnitTestAssertion.Assert(
					!simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.HasChildNode("Favorites", "Date Time Picker"),
					"Fail: 'Date Time Picker' node should not be present inside 'Favorite Components' nodes"
				);
				
				// Favorite date times again and use in plugin editor
				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree
					.Expand("Controls")
					.Expand("Data");
				simpleFormDesigner.LeftSideBar.ToolBox.ClickOnFavoriteStarIcon("Date Time Picker");
				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
				FrameworkUnitTestAssertion.Assert(
					simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorites", new[] { "Date Time Picker" }),
					"Fail: 'Date Time Picker' node should be present inside 'Favorite Components' nodes"
				);

				// Clicking the star on a control that is already a favorite opens the favorite
				// type layer. Choosing Unfavorite there is what removes the control.
				simpleFormDesigner.LeftSideBar.ToolBox.ClickOnFavoriteStarIcon("Date Time Picker");
				var favoriteIconLayer = new FavoriteIconLayer(simpleFormDesigner);
				favoriteIconLayer.SelectType(FavoriteType.Unfavorite);
				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
				FrameworkUnitTestAssertion.Assert(
					!simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.HasChildNode("Favorites", "Date Time Picker"),
					"Fail: 'Date Time Picker' node should not be present inside 'Favorite Components' nodes"
				);
				
				// Assert: APP-9986 Plugin editor icon is getting disappear after updating existing favorite control. as when click on edit icon,that control is being added to favorite node.
				// Make 'Date Time Picker' control as favorite and edit it.
				// Verify  'Add FormControl Favorite'
				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree
					.Expand("Controls")
					.Expand("Data");
				simpleFormDesigner.LeftSideBar.ToolBox.ClickOnFavoriteStarIcon("Date Time Picker");
				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
				FrameworkUnitTestAssertion.Assert(
					simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorites", new[] { "Date Time Picker" }),
					"Fail: 'Date Time Picker' node should be present inside 'Favorite Components' nodes"
				);

				simpleFormDesigner.LeftSideBar.ToolBox.EditFavorites("Date Time Picker");
				// IsColumnPropertyEditorDialog is set on this dialog before any of its editors are
				// looked up.
				PropertyGridDialog propertyGridDialog = new PropertyGridDialog(simpleFormDesigner, "Edit FormControl Favorite")
				{
					IsColumnPropertyEditorDialog = true
				};
				RadioListEditor typeOfFavoriteEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("TypeOfFavorite");
				typeOfFavoriteEditor.SelectOption("Unfavorite");
				FrameworkUnitTestAssertion.Assert(
					typeOfFavoriteEditor.SelectedOption == "Unfavorite",
					$"Fail: Unfavorite' option does not select. Actual selected option is '{typeOfFavoriteEditor.SelectedOption}'"
				);
				propertyGridDialog.SubmitValueOnPropertyGrid();
				FrameworkUnitTestAssertion.Assert(
					propertyGridDialog.PropertyGrid.IsPropertyGridClosed(),
					$"Fail: 'Add FormControl Favorite' dialog does not get closed after submitting value on property grid"
				);
				// Verify: APP-10393 'Favorite Components' node is not displayed after unfavoriting date time picker
				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
				// APP-10393
				// Assert Favorite Components > Date Time Picker
				FrameworkUnitTestAssertion.Assert(
					!simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.HasChildNode("Favorites", "Date Time Picker"),
					"Fail: 'Date Time Picker' node should not be present inside 'Favorite Components' nodes"
				);

				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree
					.Expand("Controls")
					.Expand("Data");
				simpleFormDesigner.LeftSideBar.ToolBox.ClickOnFavoriteStarIcon("Radio Button List");
				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
				// APP-10393
				// Assert Favorite Components > Radio Button List
				FrameworkUnitTestAssertion.Assert(
					simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorites", new[] { "Radio Button List" }),
					"Fail: 'Date Time Picker' node should be present inside 'Favorite Components' nodes"
				);

				// Load another form.
				// Verify: Control favorites should not present for other forms and pages.
				simpleFormDesigner = new SimpleFormDesigner(driver, SIMPLE_FORM_DESIGNER_FOLDER_ID, "ed704b26-82e5-11e9-9eac-902b34b80ee3");
				simpleFormDesigner.WaitForPortalSpinner();
				FrameworkUnitTestAssertion.Assert(
					!simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.HasChildNode("Favorites", "Radio Button List"),
					"Recently used or favorite marked composite controls are displayed on the normal form."
				);

				// Reopening the original form confirms that its favorite was kept.
				simpleFormDesigner = new SimpleFormDesigner(driver, SIMPLE_FORM_DESIGNER_FOLDER_ID, FORM_WITH_VERTICAL_STACK);
				simpleFormDesigner.WaitForPortalSpinner();
				
				// Assert on where control present
				// APP-9988
				// This scenario should be broken due to multi pages render in UI. This issue observed when  User selects all pages, due to which they would not know what page the control is available on.  We expect this to pull the data from all the pages.
				FrameworkUnitTestAssertion.Assert(
					simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorites", new[] { "Radio Button List" }),
					"Fail: 'Date Time Picker' node should be present inside 'Favorite Components' nodes"
				);

				// APP-9986
				// Verify favorite control still exists under its sub folder node
				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree
					.Expand("Controls")
					.Expand("Data");
				// Removes the favorite again so the next run starts with an empty Favorites node.
				simpleFormDesigner.LeftSideBar.ToolBox.ClickOnFavoriteStarIcon("Radio Button List", "Data");
				simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
				FrameworkUnitTestAssertion.Assert(
					!simpleFormDesigner.LeftSideBar.ToolBox.NodeTree.HasChildNode("Favorites", "Radio Button List"),
					"Fail: 'Radio Button List' node should not be present inside 'Favorite Components' nodes"
				);
			});
		}
        #endregion

        #region Add Form functionality

        /// <summary>
        /// Steps:
        /// 1) Create a new simple form from the gallery
        /// 2) Drop a button on its root vertical stack, save and run the form
        /// 3) Edit the form and replace the button text
        /// 4) Save, run again and assert the text has changed
        /// </summary>
        [Test]
        public void CreateSimpleFormTest()
        {
            // Creates a simple form from the gallery, runs it, edits its button text, and runs it
            // again. The created form is deleted in the finally block.
            WebTestRunner.RunTest((driver) =>
            {
                // This stays null if creation fails. Delete is still called with it in the finally
                // block.
                string createdFormID = null;
                var homePage = new HomePage(driver, SIMPLE_FORM_DESIGNER_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                try
                {
                    // A unique name keeps runs from colliding. The ID is then looked up by that
                    // name.
                    var formName = WebTestsHelper.GetUniqueText("SimpleForm");
                    homePage.CreateElementRegistrationFromGallery(default(ElementType), "Simple Form", "Simple Form", formName);
                    createdFormID = DataFormHelper.GetEntityIDByName(SIMPLE_FORM_DESIGNER_FOLDER_ID, formName);

                    var formDesigner = new SimpleFormDesigner(driver, formName);
                    FormSurface formSurface = formDesigner.GetFormSurface(createdFormID);
                    string rootContainerId = formSurface.RootContainer.ComponentId;
                    var rootContainer = formDesigner.GetContainerById<SilverVerticalStack>(rootContainerId);
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: rootContainer.IsLoaded,
                        messageOnFalse: "Fail: Vertical stack root container is not loaded on newly created simple form"
                    );

                    // The button is dropped onto the root stack of the new form, which is located
                    // through the ID stored on the saved surface.
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Button", rootContainer, new Point(100, 150), false);
                    formDesigner.Header.ClickOnCloseIcon();
                    new SaveDialog(formDesigner, "Save SimpleForm").Save();
                    // The surface is read again only after the designer has closed, because the
                    // button's ID exists only once the form has been saved.
                    formDesigner.WaitUntilDesignerClosed();
                    formSurface = formDesigner.GetFormSurface(createdFormID);
                    // The same button ID is used at run time in both runs. If no Button child is
                    // found, it is null.
                    string buttonID = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Button")?.ComponentId;

                    // Run form
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: homePage.ListPageGridView.IsRowPresent(formName),
                        messageOnFalse: "Fail: Created simple form is not present on the designer folder."
                    );
                    homePage.ListPageGridView.ExecuteActionForRow(formName, "Run Form");
                    var formDialog = new FormDialog(homePage);
                    var button = formDialog.GetComponentByID<ButtonCompositeControl>(buttonID);
                    button.AssertButtonText("Button", "Fail: Not getting expected text on the button control");
                    button.Click();
                    // Clicking the button has to close the run dialog.
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: formDialog.IsDialogClosed(),
                        messageOnFalse: "Fail: Form dialog does not get closed after clicking on button control."
                    );

                    // Edit the button text
                    homePage.WaitUntilSpinnerGone();
                    homePage.ListPageGridView.ExecuteActionForRow(formName, "Edit Form");
                    formDesigner = new SimpleFormDesigner(driver, formName);
                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click("Button");
                    formDesigner.RightSideBar.WaitForLoading();
                    StringEditor buttonTextEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Button Text");
                    // The field is cleared before typing, so the new text replaces "Button"
                    // instead of being added to it.
                    buttonTextEditor.Clear();
                    buttonTextEditor.Text = "Click ME!";
                    formDesigner.Header.ClickOnCloseIcon();
                    new SaveDialog(formDesigner, "Save SimpleForm").Save();
                    formDesigner.WaitUntilDesignerClosed();

                    // Run form again
                    homePage.WaitUntilSpinnerGone();
                    homePage.ListPageGridView.ExecuteActionForRow(formName, "Run Form");
                    formDialog = new FormDialog(homePage);
                    button = formDialog.GetComponentByID<ButtonCompositeControl>(buttonID);
                    button.AssertButtonText("Click ME!", "Fail: Not getting expected text on the button control");
                    button.Click();
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: formDialog.IsDialogClosed(),
                        messageOnFalse: "Fail: Form dialog does not get closed after clicking on button control."
                    );
                }
                finally
                {
                    new ORM<ElementRegistration>().Delete(createdFormID);
                }
            });
        }

        /// <summary>
        /// APP-10968
        /// Steps: 
        /// 1) Navigate to the 'Simple Form Designer' folder
        /// 2) Right click on 'DatePickerForm' and select edit -> Advanced option , then click on make template.
        /// APP-9355
        /// 1) Navigate to
        /// 2) On Create New, create simple form with button
        /// 3) Test it runs
        /// 4) Edit the newly created simple form and replace the text
        /// 5) Save and re-run and assert the text has changed
        ///
        /// Same as test: FW-4287
        /// 
        /// Summary: 
        /// 'Make Template' got disabled after clicking on Actions -> Template.
        ///
        /// Acceptance Criteria.
        /// SimpleForm template option should be enabled .
        /// </summary>
        [Test]
        public void SimpleFormAsTemplate()
        {
            // Marks the fixture form "SimpleFormTemplate" as a template, builds a form from it,
            // runs that form, then removes the template marker and checks that the template is no
            // longer offered.
            WebTestRunner.RunTest((driver) =>
            {
                // The template is looked up by this display name both in the list and in the
                // cleanup SQL.
                var templateName = "SimpleFormTemplate";
                string createdFormID = null;
                try
                {
                    // Given: Go to input
                    var homePage = new HomePage(driver, SIMPLE_FORM_DESIGNER_FOLDER_ID, "List");
                    homePage.WaitForPortalSpinner();
                    
                    #region 10968: Assert simple form should able to make as template

                    // Then: assert and verify whether the designer has the simple form named as "SimpleForm"
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: homePage.ListPageGridView.IsRowPresent(templateName),
                        messageOnFalse: $"Fail: '{templateName}' form is not present under the 'Simple Form Designer' folder."
                    );

                    // Right click in the file and click on Edit -> Advanced
                    homePage.ListPageGridView.ContextClickOnEntity(templateName);
                    var contextMenu = new ContextMenu(driver);
                    contextMenu.HoverOnAction("Edit");
                    contextMenu.HoverOnSubAction("Advanced");
                    contextMenu.ClickOnSubCategoryAction("Make Template");

                    // Then: confirm the popup shows up about making a template and say "Yes"
                    homePage.WaitForPortalSpinner();
                    // Assert confirmation dialog title
                    var confirmBoxDialog = new ConfirmBoxDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: confirmBoxDialog.GetTitle() == "Make current item a template",
                        messageOnFalse: $"Fail: Correct confirmation dialog is not displayed after clicking on 'Make Template' action, expected dialog title as 'Make current item a template', but getting '{confirmBoxDialog.GetTitle()}'"
                    );
                    
					confirmBoxDialog.ClickYes();
                    homePage.WaitUntilSpinnerGone();

                    // Then: confirm we can create a new form from the template
                    // Given: assert create new simple from template
                    var portalActionsBar = new PortalActionsBar(homePage);
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    contextMenu = new ContextMenu(driver);
                    contextMenu.ClickOnAction("Create Form");

                    // Then: Create simple form from template
                    var eitherOrDialog = new EitherOrDialog(homePage, "Create Form");
                    var createEntityDialog = eitherOrDialog.Create<CreateEntityDialog>("Create New");
                    createEntityDialog.SelectCategory("Simple Form");
                    createEntityDialog.AssertTemplateNames(new[] { templateName });
                    createEntityDialog.SelectTemplate(templateName);

                    // Then: Should set a name for the form then save
                    var createEntityNameDialog = new CreateEntityNameDialog(homePage, "Create Simple Form");
                    var formName = WebTestsHelper.GetUniqueText("SimpleForm");
                    createEntityNameDialog.Name = formName;
                    createEntityNameDialog.Create();
                    homePage.WaitForPortalSpinner();
                    #endregion

                    #region 9355: Assert Resulting form should not show FormControlRoot if empty
                    // Get form ID.
                    createdFormID = DataFormHelper.GetEntityIDByName(SIMPLE_FORM_DESIGNER_FOLDER_ID, formName);

                    // Add a control to the form grid
                    var formDesigner = new SimpleFormDesigner(driver, formName);
                    // These IDs come from the components in the template. A form created from it
                    // is expected to keep the same IDs.
                    var gridLayout = formDesigner.GetComponentByID<GridLayout>("ba507770-570d-42f1-a436-1d549bec5e05");
                    var button = formDesigner.GetComponentByID<ButtonCompositeControl>("ebe49ee5-2d88-4086-b936-f3426b4bf465");
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: button.IsLoaded,
                        messageOnFalse: $"Fail: Button control is not loaded on the simple form which is created using template."
                    );

                    // APP-9355
                    // The form now should get saved as only the grid being present not the FormControlRoot
                    // Save
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Label", gridLayout, gridLayout.GetCellCoordinates(13), false);
                    formDesigner.RightSideBar.WaitForLoading();
                    gridLayout.AssertControlPosition("Label", gridLayout.GetCellCoordinates(13));
                    formDesigner.Header.ClickOnCloseIcon();
                    new SaveDialog(formDesigner, "Save SimpleForm").Save();
                    formDesigner.WaitUntilDesignerClosed();
                    FormSurface formSurface = formDesigner.GetFormSurface(createdFormID);
                    // The label is looked up among the root container's direct children.
                    string labelID = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Label")?.ComponentId;

                    // Run form
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: homePage.ListPageGridView.IsRowPresent(formName),
                        messageOnFalse: $"Fail: Created simple form is not present on the designer folder."
                    );
                    homePage.ListPageGridView.ExecuteActionForRow(formName, "Run Form");
                    var formDialog = new FormDialog(homePage);
                    // At run time the grid is looked up under a different ID from the one used in
                    // the designer.
                    gridLayout = formDialog.GetComponentByID<GridLayout>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
                    button = formDialog.GetComponentByID<ButtonCompositeControl>("ebe49ee5-2d88-4086-b936-f3426b4bf465");
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: button.IsLoaded,
                        messageOnFalse: $"Fail: Button control is not loaded on the simple form at run time."
                    );
                    LabelSimpleFormControl label = formDialog.GetComponentByID<LabelSimpleFormControl>(labelID);
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: label.IsLoaded,
                        messageOnFalse: $"Fail: Added Label control is not loaded on the simple form at run time."
                    );
                    // Make sure form works at run-time
                    button.Click();
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: formDialog.IsDialogClosed(),
                        messageOnFalse: $"Fail: Form dialog does not get closed after clicking on button control."
                    );

                    // Assert: APP-10968
                    // After successful creation of simple form in designer folder verify if template tick mark is removed from parent. Actual behavior - Template tick mark doesn't go away after form is created on Decisions.
                    homePage.WaitUntilSpinnerGone();
                    // The template form has to still be present after a form is created from it.
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: homePage.ListPageGridView.IsRowPresent(templateName),
                        messageOnFalse: $"Fail: '{templateName}' form is not present under the 'Simple Form Designer' folder."
                    );

                    // Given: Simple form is marked as template
                    homePage.ListPageGridView.ContextClickOnEntity(templateName);
                    contextMenu = new ContextMenu(driver);
                    contextMenu.HoverOnAction("Edit");
                    contextMenu.HoverOnSubAction("Advanced");
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: contextMenu.HasSubCategoryActionPresent("Remove Template Marker"),
                        messageOnFalse: $"Fail: 'Remove Template Marker' Action is not displayed after hovering on 'Advanced' action of template form."
                    );

                    // When: Click on remove template marker
                    contextMenu.ClickOnSubCategoryAction("Remove Template Marker");
                    homePage.WaitForPortalSpinner();

                    // Assert: Confirmation dialog title
                    confirmBoxDialog = new ConfirmBoxDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: confirmBoxDialog.GetTitle() == "Remove template marker",
                        messageOnFalse: $"Fail: Correct confirmation dialog is not displayed after clicking on 'Remove template marker' action, expected 'Remove template marker', but getting '{confirmBoxDialog.GetTitle()}'"
                    );
                    
                    confirmBoxDialog.ClickYes();
                    homePage.WaitUntilSpinnerGone();

                    // Then: confirm we CAN NOT create a new form from the template  
                    // Given: assert create new simple from template
                    portalActionsBar = new PortalActionsBar(homePage);
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    contextMenu = new ContextMenu(driver);
                    contextMenu.ClickOnAction("Create Form");

                    // Then: Create simple form from template
                    eitherOrDialog = new EitherOrDialog(homePage, "Create Form");
                    createEntityDialog = eitherOrDialog.Create<CreateEntityDialog>("Create New");
                    createEntityDialog.SelectCategory("Simple Form");
                    // Assert template not display under create entity dialog
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: !createEntityDialog.HasTemplate(templateName, 5),
                        messageOnFalse: $"Fail: After removing '{templateName}' from template, '{templateName}' is still displayed under 'Create Entity' dialog."
                    );
                    createEntityDialog.Close();
                    // Assert create entity dialog is closed
                    FrameworkUnitTestAssertion.Assert(
                        expectedCondition: createEntityDialog.IsDialogClosed(),
                        messageOnFalse: $"Fail: 'Create Entity' dialog doesn't get closed after clicking on its cross icon."
                    );
                    #endregion
                }
                finally
                {
                    // ███ Cleanup ███

                    // Delete
                    new ORM<ElementRegistration>().Delete(createdFormID);
                    // There is no easy way to delete these templates so instead, just unset them
                    new DynamicORM().RunQuery("update element_registration set is_template = '0' where entity_name = '" + templateName + "'");
                }
            });
        }

        #endregion
    }
}
