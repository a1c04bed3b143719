/*
 * Browser tests that drag toolbox controls onto a form in the form designer and check where they
 * land and, for some, what they show. Each run builds a FormDesigner for the same folder and
 * FORM_ID from the driver it is given, waits for the loading spinner, and finds the root
 * SilverGrid by GRID_ROOT_CONTAINER_ID. It then walks a list of grid cells and a list of toolbox
 * labels side by side, dropping control i into cell i and asserting its position before the next
 * drop. Most tests then toggle the toolbox, wait for the spinner again, and check the name shown
 * in chosen cells. InputControl and ListControl go on to the right sidebar's property editors,
 * where they check URL validation and how choosing a Type hides and then restores the Output
 * Member Only editor.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
	/// <summary>
	/// This file contains a series of tests for testing the various controls in the form designer.
	/// </summary>
	[TestFixture]
	public partial class FormDesignerWebTest : BaseUnitTest
	{
		private const string FORM_ID = "ed704b26-82e5-11e9-9eac-902b34b80ee3"; // Form used to test controls.
		private const string FORM_ID_WHICH_USED_IN_MULTIPLE_ENTITIES = "681dac9f-adf7-11e9-9eb4-902b34b80ee3";
		private const string FORM_ID_WHICH_USED_IN_SINGLE_ENTITIES = "9a98779f-adf8-11e9-9eb4-902b34b80ee3";
		private const string VERTICAL_STACK_FORM_ID = "bc274645-ade0-11e9-a3ab-902b34bb47a3";
		private const string DEPENDENCY_ENTITY_FOLDER_ID = "8ae1f162-af92-11e9-9eb4-902b34b80ee3";
		private const string DEFAULT_OUTCOME_SCENARIO_TEST_FORM_ID = "4977c1b8-e68d-11e9-9ec8-902b34b80ee3";
		/// <summary>
		/// Every test looks up the root SilverGrid with this id and asks that grid for the point of
		/// each target cell.
		/// </summary>
		private const string GRID_ROOT_CONTAINER_ID = "5a6a7b68-33d8-423d-b9d5-88173b53492e";

		#region Test Custom Controls

		/// <summary>
		/// Places 15 input controls: row 1 columns 1–8, then row 2 columns 1–7. The property checks
		/// then use the editors the right sidebar shows at that point, so changing the order of
		/// controlNames can change which control's properties are being read.
		/// </summary>
		[Test]
		public void InputControl()
		{
			WebTestRunner.RunTest(driver =>
			{
				var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);
				// Only this test waits with WaitForPortalSpinner; the others call
				// WaitUntilSpinnerGone. In both cases the wait comes before the grid lookup.
				formDesigner.WaitForPortalSpinner();
				var rootGrid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

				// Entries are matched to controlNames by index, and each pair's Item1 and Item2 go
				// to GetCellCoordinates in that order. The list needs at least as many entries as
				// controlNames, because the loop reads both lists by i up to controlNames.Length
				// and a shorter list would throw ArgumentOutOfRangeException. Example: entry 11 is
				// (4,2), which is where "Rich Text Box" lands.
				var coordinatesToPlaceControl = new List<(int, int)>
				{
					(1 , 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 1), (7, 1), (8, 1), (1, 2), (2, 2), (3, 2), (4, 2), (5, 2), (6, 2), (7,2)
				};
				var controlNames = new List<string>
				{
					"Text Box",
					"Text Box Multi Line",
					"Number Box",
					"Number Spinner",
					"Currency Box",
					"Password Text Box",
					"Masked Text Box",
					"Check Box",
					"Time Picker",
					"Date Picker",
					"Date Time Picker",
					"Rich Text Box",
					"Rich Text Display",
					"Calendar",
					"Html Display"
				}.ToArray();

				// Each control's position is asserted right after its own drop, so a failed drop
				// stops the test at that control instead of surfacing later as a wrong position.
				for (var i = 0; i < controlNames.Length; i++)
				{
					var coordinates = coordinatesToPlaceControl[i];
					var point = rootGrid.GetCellCoordinates(coordinates.Item1, coordinates.Item2);
					formDesigner.LeftSideBar.ToolBox.DragAndDrop(controlNames[i], rootGrid, point, true);
					rootGrid.AssertControlPosition(controlNames[i], point);
				}

				// The toolbox is toggled and any spinner that causes is allowed to clear before
				// control names are read from the grid.
				formDesigner.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
				formDesigner.WaitUntilSpinnerGone();

				// Some cells are checked against a displayed name that differs from the toolbox
				// label ("Rich Text Box" shows as "RichTextBox"). Others are checked against the
				// label itself: index 12, "Rich Text Display", sits at (5,2).
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(4, 2), "RichTextBox");
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(5, 2), controlNames[12]);

				// Is Relative To Base must start as false; the URL checks below depend on that
				// starting mode.
				var isRelativeToBase = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Is Relative To Base");
				FrameworkUnitTestAssertion.Assert(isRelativeToBase.IsValueMatchedWithWait(false),
								"Fail: 'Is Relative To Base' property is not set to false, by default.");

				// Check the URL validation.
				var urlPropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("URL");
				FrameworkUnitTestAssertion.Assert(urlPropertyEditor.Validation.HasValidationWithMessage("URL must be supplied"),
						$"Fail: Correct validation is not displayed on the 'URL' property when its empty.");

				urlPropertyEditor.Text = "www.google.com";
				FrameworkUnitTestAssertion.Assert(urlPropertyEditor.Validation.HasValidationWithMessage("Protocol must be included in absolute URLs (http://)"),
						$"Fail: Validation as 'Protocol must be included in absolute URLs (http://)' is not displayed on the 'URL' property when entered URL as 'www.google.com' and its 'Is Relative To Base' property is set to false.");

				urlPropertyEditor.Clear();
				urlPropertyEditor.Text = "http://www.google.com";
				// WaitUntilAllValidationsGone gets a limit of 5, so the message has a bounded time
				// to clear before the assertion fails.
				FrameworkUnitTestAssertion.Assert(urlPropertyEditor.Validation.WaitUntilAllValidationsGone(5),
						$"Fail: Validation is still displayed even after providing correct URL when its 'Is Relative To Base' property is set to false.");

				// The URL text is left as it is here; only the mode changes. An absolute URL that
				// was valid becomes invalid once relative URLs are expected.
				isRelativeToBase.Value = true;
				FrameworkUnitTestAssertion.Assert(isRelativeToBase.IsValueMatchedWithWait(true),
								"Fail: 'Is Relative To Base' property is not set to true.");

				FrameworkUnitTestAssertion.Assert(urlPropertyEditor.Validation.HasValidationWithMessage("A leading slash must be included in relative URLs."),
						$"Fail: Validation as 'A leading slash must be included in relative URLs.' is not displayed on the 'URL' property when entered URL as 'http://www.google.com' and its 'Is Relative To Base' property is set to true.");

				urlPropertyEditor.Clear();
				// Any relative path that begins with "/" meets the relative rule, even with a
				// query string.
				urlPropertyEditor.Text = "/?FolderId=ea4eb0a4-14fb-11eb-80e5-089798729692&pageName=List";
				FrameworkUnitTestAssertion.Assert(urlPropertyEditor.Validation.WaitUntilAllValidationsGone(5),
						$"Fail: Validation is still displayed even after providing correct URL when its 'Is Relative To Base' property is set to true.");
			});
		}

		/// <summary>
		/// Places 12 list controls: row 1 columns 1–7, then row 2 columns 2–6, leaving (8,1) and
		/// (1,2) empty. It then checks that Output Member Only keeps its value after the editor is
		/// hidden by a Type choice and shown again when the Type is cleared.
		/// </summary>
		[Test]
		public void ListControl()
		{
			WebTestRunner.RunTest(driver =>
			{
				var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);
				formDesigner.WaitUntilSpinnerGone();
				var rootGrid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

				var coordinatesToPlaceControl = new List<(int, int)>
				{
					(1 , 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 1), (7, 1), (2, 2), (3, 2), (4, 2), (5, 2), (6, 2)
				};
				var controlNames = new List<string>
				{
					"Radio Button List",
					"List Box",
					"Multi Select Drop Down",
					"Check Box List",
					"Drop Down Button",
					"Auto Complete Search",
					"Link List",
					"Data Grid",
					"Data Grid (Advanced)",
					"Check Box List [Sortable]",
					"Data Repeater",
					"Drop Down List"
				}.ToArray();

				for (var i = 0; i < controlNames.Length; i++)
				{
					var coordinates = coordinatesToPlaceControl[i];
					var point = rootGrid.GetCellCoordinates(coordinates.Item1, coordinates.Item2);
					formDesigner.LeftSideBar.ToolBox.DragAndDrop(controlNames[i], rootGrid, point, true);
					rootGrid.AssertControlPosition(controlNames[i], point);
				}

				formDesigner.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
				formDesigner.WaitUntilSpinnerGone();

				// Three cells have displayed names that differ from their labels: Radio Button
				// List, Check Box List, and Auto Complete Search, which shows as "Auto Complete
				// Box" at (6,1). The other checked cells compare against controlNames by index.
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(1, 1), "RadioButtonList");
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(2, 1), controlNames[1]);
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(4, 1), "CheckBoxList");
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(6, 1), "Auto Complete Box");
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(7, 1), controlNames[6]);
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(2, 2), controlNames[7]);
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(3, 2), controlNames[8]);
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(4, 2), controlNames[9]);

				// Check the output member only property.
				var outputMemberOnly = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Output Member Only");
				// The value is set to true before the Type is chosen, so the check after the
				// editor comes back can tell whether the value was kept.
				outputMemberOnly.Value = true;
				FrameworkUnitTestAssertion.Assert(outputMemberOnly.IsValueMatchedWithWait(true),
								"Fail: 'Output Member Only' property is not set to true.");

				var typePicker = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<TypePickerEditor>("Type");
				// The list item is picked as "String", but the combo box then shows it as "String
				// [Text]".
				var list = typePicker.OpenList();
				list.Click("String");

				FrameworkUnitTestAssertion.Assert(typePicker.ComboBox.IsItemSelected("String [Text]"),
								$"Fail: 'String [Text]' type is not selected after selecting it from list, getting selected type as '{typePicker.ComboBox.Text}'.");

				// The test waits for the spinner after the Type change before asserting that the
				// editor is gone.
				formDesigner.WaitUntilSpinnerGone();
				FrameworkUnitTestAssertion.Assert(!formDesigner.RightSideBar.Properties.HasEditorByDataLabel("Output Member Only"),
								$"Fail: 'Output Member Only' property does not get hidden after selecting 'String' as type.");

				// Clearing with the cross icon should leave no item selected, which is checked as
				// an empty selection.
				typePicker.ComboBox.ClickOnCrossIcon();
				FrameworkUnitTestAssertion.Assert(typePicker.ComboBox.IsItemSelected(""),
					$"Fail: 'String [Text]' type is not removed after removing it, getting selected type as '{typePicker.ComboBox.Text}'.");

				// The editor's return is polled with a limit of 5, since it may reappear only
				// after the type is cleared.
				FrameworkUnitTestAssertion.Assert(formDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Output Member Only", 5),
					$"Fail: 'Output Member Only' property does not get visible after removing selected type.");

				// The editor is looked up again instead of reusing the first object, because the
				// assertions above show it was removed and then shown again.
				outputMemberOnly = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Output Member Only");
				FrameworkUnitTestAssertion.Assert(outputMemberOnly.IsValueMatchedWithWait(true),
								"Fail: 'Output Member Only' property is not set to true.");
			});
		}

		/// <summary>
		/// Places 7 display controls: row 1 columns 1–5, then (2,2) and (3,2). Names are checked
		/// only in the first, second and fifth cells, which hold indices 0, 1 and 4.
		/// </summary>
		[Test]
		public void DisplayControl()
		{
			WebTestRunner.RunTest(driver =>
			{
				var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);
				formDesigner.WaitUntilSpinnerGone();
				var rootGrid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

				var coordinatesToPlaceControl = new List<(int, int)>
				{
					(1 , 1), (2, 1), (3, 1), (4, 1), (5, 1), (2, 2), (3, 2)
				};
				var controlNames = new List<string>
				{
					"All Form Validations Display",
					"Control Validation Display",
					"Current Time",
					"Current User",
					"Horizontal Timeline",
					"Image",
					"Label"
				}.ToArray();

				for (var i = 0; i < controlNames.Length; i++)
				{
					var coordinates = coordinatesToPlaceControl[i];
					var point = rootGrid.GetCellCoordinates(coordinates.Item1, coordinates.Item2);
					formDesigner.LeftSideBar.ToolBox.DragAndDrop(controlNames[i], rootGrid, point, true);
					rootGrid.AssertControlPosition(controlNames[i], point);
				}

				formDesigner.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
				formDesigner.WaitUntilSpinnerGone();

				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(1, 1), controlNames[0]);
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(2, 1), controlNames[1]);
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(5, 1), controlNames[4]);
			});
		}

		/// <summary>
		/// Places 25 action controls in two runs of 15 and 10, each with its own FormDesigner. Only
		/// positions are asserted; there are no name checks after the toolbox.
		/// </summary>
		[Test]
		public void ActionControl()
		{
			WebTestRunner.RunTest(driver =>
			{
				var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);
				formDesigner.WaitUntilSpinnerGone();
				var rootGrid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

				var coordinatesToPlaceControl = new List<(int, int)>
				{
					(1 , 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 1), (7, 1), (8, 1), (1, 2), (2, 2), (3,2), (4, 2), (5, 2), (6, 2), (7,2),
				};

				var controlNames = new List<string>
				{
					"Button",
					"Close Button",
					"Data Grid Add Button",
					"Data Grid Remove Button",
					"Data Repeater Add Button",
					"Data Repeater Remove Button",
					"Event Button",
					"Event Link",
					"Image Button",
					"Link Button",
					"Open URL Button",
					"Open URL Image Button",
					"Open URL Link",
					"Post Back Button",
					"Previous Button"
				}.ToArray();

				for (var i = 0; i < controlNames.Length; i++)
				{
					var coordinates = coordinatesToPlaceControl[i];
					var point = rootGrid.GetCellCoordinates(coordinates.Item1, coordinates.Item2);
					formDesigner.LeftSideBar.ToolBox.DragAndDrop(controlNames[i], rootGrid, point, true);
					rootGrid.AssertControlPosition(controlNames[i], point);
				}
			});

			// The second batch starts again at (1,1) and fills row 1 columns 1–6, then row 2
			// columns 2–5.
			WebTestRunner.RunTest(driver =>
			{
				var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);
				formDesigner.WaitUntilSpinnerGone();
				var rootGrid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

				var coordinatesToPlaceControl = new List<(int, int)>
				{
					(1 , 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 1) , (2, 2), (3, 2), (4, 2), (5, 2)
				};

				var controlNames = new List<string>
				{
					"Previous Button Image",
					"Previous Button Link",
					"Property Grid",
					"Slider",
					"Sub Dialog Button",
					"Sub Dialog Image Button",
					"Sub Dialog Link",
					"Timer Form Exit",
					"User Defined",
					"Toggle Button"
				}.ToArray();

				for (var i = 0; i < controlNames.Length; i++)
				{
					var coordinates = coordinatesToPlaceControl[i];
					var point = rootGrid.GetCellCoordinates(coordinates.Item1, coordinates.Item2);
					formDesigner.LeftSideBar.ToolBox.DragAndDrop(controlNames[i], rootGrid, point, true);
					rootGrid.AssertControlPosition(controlNames[i], point);
				}
			});
		}

		/// <summary>
		/// The first run places 15 controls and puts the last one, Wizard Previous Button, at
		/// (8,2), so (7,2) stays empty. The second run places three more. Each run checks displayed
		/// names only in chosen cells.
		/// </summary>
		[Test]
		public void RarelyUsedControl()
		{
			WebTestRunner.RunTest(driver =>
			{
				var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);
				formDesigner.WaitUntilSpinnerGone();
				var rootGrid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

				var coordinatesToPlaceControl = new List<(int, int)>()
				{
					(1 , 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 1), (7,1), (8, 1), (1, 2), (2, 2), (3, 2), (4, 2), (5, 2), (6, 2), (8, 2)
				};

				var controlNames = new List<string>
				{
					"Toggle Button",
					"Current Logo",
					"Image Gallery",
					"Video",
					"Progress Bar",
					"Latitude And Longitude",
					"Entity Viewer",
					"Document Viewer",
					"Tag Editor",
					"Approval Chain Editor",
					"Vertical Timeline",
					"Navigation Tree",
					"Wizard Property Grid",
					"Wizard Next Button",
					"Wizard Previous Button",
				}.ToArray();

				for (var i = 0; i < controlNames.Length; i++)
				{
					var coordinates = coordinatesToPlaceControl[i];
					var point = rootGrid.GetCellCoordinates(coordinates.Item1, coordinates.Item2);
					formDesigner.LeftSideBar.ToolBox.DragAndDrop(controlNames[i], rootGrid, point, true);
					rootGrid.AssertControlPosition(controlNames[i], point);
				}

				formDesigner.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
				formDesigner.WaitUntilSpinnerGone();

				// Each cell here is matched to the control placed there by index. For example,
				// (2,2) is entry 9, Approval Chain Editor, and (5,2) is entry 12, Wizard Property
				// Grid.
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(2, 1), controlNames[1]);
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(4, 1), controlNames[3]);
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(7, 1), controlNames[6]);
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(8, 1), controlNames[7]);
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(2, 2), controlNames[9]);
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(5, 2), controlNames[12]);
			});

			WebTestRunner.RunTest(driver =>
			{
				var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);
				formDesigner.WaitUntilSpinnerGone();
				var rootGrid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

				// This run uses only three cells in row 1, and only Tree View at (3,1) gets a name
				// check.
				var coordinatesToPlaceControl = new List<(int, int)>
				{
					(1 , 1), (2, 1), (3, 1)
				};
				var controlNames = new List<string>
				{
					"Form Steps",
					"Capture Image Panel",
					"Tree View"
				}.ToArray();

				for (var i = 0; i < controlNames.Length; i++)
				{
					var coordinates = coordinatesToPlaceControl[i];
					var point = rootGrid.GetCellCoordinates(coordinates.Item1, coordinates.Item2);
					formDesigner.LeftSideBar.ToolBox.DragAndDrop(controlNames[i], rootGrid, point, true);
					rootGrid.AssertControlPosition(controlNames[i], point);
				}

				formDesigner.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
				formDesigner.WaitUntilSpinnerGone();
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(3, 1), controlNames[2]);
			});
		}

		/// <summary>
		/// Places seven file-handling controls along row 1, columns 1–7. Only CSV Editor at (3,1)
		/// gets a name check, and it is expected to show as "CSVEditor".
		/// </summary>
		[Test]
		public void FileHandlingControls()
		{
			WebTestRunner.RunTest(driver =>
			{
				var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);
				formDesigner.WaitUntilSpinnerGone();
				var rootGrid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

				var coordinatesToPlaceControl = new List<(int, int)>
				{
					(1 , 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 1), (7,1)
				};
				var controlNames = new List<string>
				{
					"File Upload",
					"File Upload Area",
					"CSV Editor",
					"File Download",
					"Multiple File Upload",
					"Multiple File Upload Area",
					"Multiple File Download"
				}.ToArray();

				for (var i = 0; i < controlNames.Length; i++)
				{
					var coordinates = coordinatesToPlaceControl[i];
					var point = rootGrid.GetCellCoordinates(coordinates.Item1, coordinates.Item2);
					formDesigner.LeftSideBar.ToolBox.DragAndDrop(controlNames[i], rootGrid, point, true);
					rootGrid.AssertControlPosition(controlNames[i], point);
				}

				formDesigner.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
				formDesigner.WaitUntilSpinnerGone();
				rootGrid.AssertControlsName(rootGrid.GetCellCoordinates(3, 1), "CSVEditor");
			});
		}

		#endregion
	}
}
