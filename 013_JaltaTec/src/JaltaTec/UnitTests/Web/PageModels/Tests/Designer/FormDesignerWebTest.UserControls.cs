/*
 * Selenium tests for the form designer page, run through WebTestRunner. Each test opens a stored
 * form, finds a grid inside a user control and drags toolbox controls into chosen cells, checking
 * where each one lands. The first test goes on to set the type, output data name and data bindings
 * in the property editors. After each step it checks the fatal and warning validation counts. It
 * then deletes the report registrations it created, even when an assertion fails.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System.Collections.Generic;
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer {
    public partial class FormDesignerWebTest : BaseUnitTest {

        /// <summary>
        /// Testing user controls rendering as well as few features of report viewer (changing type, input data name)
        /// </summary>
        [Test]
        public void UserControlsDesignerTest() {
            WebTestRunner.RunTest((driver) => {
                FormDesigner designer = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "de20f87a-abb9-11ea-aa31-408d5c973c5c");

                designer.WaitForPortalSpinner();

                SilverGrid container = designer.GetContainerById<SilverGrid>("e4c4f5f8-bf7b-420b-81b0-72e7bc7607d7"); //grid inside user control

                // Positions and names are paired by index, so (2, 1) receives "Date Time Picker".
                // The loop below runs to userControlNames.Count, so cellPosition needs at least
                // that many entries.
                List<(int row, int column)> cellPosition = new List<(int row, int column)>() { (1, 1), (1, 2), (2, 1), (2, 2), (3, 1), (4, 1) };
                List<string> userControlNames = new List<string>() { "Text Box", "Check Box", "Date Time Picker", "Text Box Multi Line", "Data Grid (Advanced)", "Wizard Property Grid" };
                string[] toDropControlNames = userControlNames.ToArray();

                for (int i = 0; i < userControlNames.Count; i++) {
                    (int row, int column) = cellPosition[i];
                    // Cell coordinates are read from the grid on each pass. The same point is then
                    // used both as the drop target and as the expected position in the assertion.
                    Point cellLocation = container.GetCellCoordinates(row, column);
                    designer.LeftSideBar.ToolBox.DragAndDrop(toDropControlNames[i], container, cellLocation);
                    container.AssertControlPosition(toDropControlNames[i], cellLocation);
                }

                // With all six controls dropped and nothing bound yet, the form is expected to
                // show 9 fatal validations. Each later binding step below lowers this count by a
                // known amount.
                designer.Validation.AssertFatalValidationCount(9);

                //Dealing with input data name and changing type
                TypePickerEditor typePicker = designer.RightSideBar.Properties.GetEditorByDataLabel<TypePickerEditor>("Type");
                // Typing the name filters the type list, and the click then selects the matching
                // entry. After selection, the combo box shows the type followed by its namespace
                // in brackets, which is why expectedType differs from the typed text.
                typePicker.ComboBox.Text = "PersonInfo";
                typePicker.OpenList().Click("PersonInfo");

                string actualType = typePicker.ComboBox.Text;
                string expectedType = "PersonInfo   [UnitTests.UITesting.PageControls.ReportViewer]";
                FrameworkUnitTestAssertion.Assert(
                    actualType == expectedType,
                    $"Fail: Not getting expected type as selected, expected selected type as '{expectedType}' but getting '{actualType}'"
                );

                StringEditor dataPath = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Output Data Name");
                dataPath.Text = "Output";
                PickFormData(designer, "WizardPropertyGrid", "LastName", "Input Data Name", true);
                // After the type, output name and input binding are set, fatal validations fall
                // from 9 to 6 and one warning appears.
                designer.Validation.AssertFatalValidationCount(6);
                designer.Validation.AssertWarningValidationCount(1);

                designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);

                // Each binding here lowers the fatal count by exactly one: 6, 5, 4, 3, 2. Controls
                // are named by their explorer labels, so these strings must match the node text.
                PickFormData(designer, "TextBox", "FirstName", "Data Name", false);
                designer.Validation.AssertFatalValidationCount(5);

                PickFormData(designer, "CheckBox", "Archived", "Data Name", false);
                designer.Validation.AssertFatalValidationCount(4);

                PickFormData(designer, "DateTime Picker [SilverDateTimePicker]", "ArchivedDate", "Data Name", false);
                designer.Validation.AssertFatalValidationCount(3);

                PickFormData(designer, "TextArea [SilverTextArea]", "Age", "Data Name", false);
                designer.Validation.AssertFatalValidationCount(2);
                designer.Validation.AssertWarningValidationCount(2);

                // Rebinding the same text area from Age to FirstName leaves fatal validations at 2
                // but drops warnings from 2 to 1. This shows that the Age binding was the source
                // of one warning.
                PickFormData(designer, "TextArea [SilverTextArea]", "FirstName", "Data Name", false);
                designer.Validation.AssertFatalValidationCount(2);
                designer.Validation.AssertWarningValidationCount(1);

                // The try/finally makes sure the registration cleanup below runs even if a wait or
                // assertion throws partway through the grid steps.
                try {
                    designer.LeftSideBar.Explorer.NodeTree.Click("AdvancedDataGrid [SilverAdvancedDataGrid]");
                    designer.RightSideBar.WaitForLoading();
                    typePicker = designer.RightSideBar.Properties.GetEditorByDataLabel<TypePickerEditor>("Type");
                    typePicker.ComboBox.Text = "PersonInfo";
                    designer.WaitUntil(() => typePicker.ComboBox.Text == "PersonInfo", timeout: System.TimeSpan.FromSeconds(3)); //using until because sometimes value entered is picked again so input dataname will not be required

                    designer.RightSideBar.WaitForLoading();
                    typePicker.OpenList().Click("PersonInfo");
                    PickFormData(designer, "AdvancedDataGrid", "State", "Input Data Name", true);

                    designer.RightSideBar.WaitForLoading();
                    designer.Validation.AssertWarningValidationCount(2);
                    // Binding the advanced grid clears the last two fatal validations, leaving 0
                    // fatal and 2 warnings.
                    designer.Validation.AssertFatalValidationCount(0);

                }
                finally { //Removing 'AdvancedDataGrid Report'
                    // The delete is limited to FORM_DESIGNER_FOLDER_ID and matches names with
                    // Contains. Any registration in that folder whose name includes
                    // "AdvancedDataGrid Report" is removed, not only an exact match.
                    new ORM<ElementRegistration>().Delete(new WhereCondition[] {
                        new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, FORM_DESIGNER_FOLDER_ID),
                        new FieldWhereCondition("entity_name", QueryMatchType.Contains, "AdvancedDataGrid Report")
                    });
                }
            });
        }


        /// <summary>
        /// Uses the same drag-and-drop loop as the test above, but on a different form and with a
        /// different set of six controls. It checks only the landing positions, with no validation
        /// or binding steps.
        /// </summary>
        [Test]
        public void DragDropOnDataRepeaterForm() {
            WebTestRunner.RunTest((driver) => {
                FormDesigner designer = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "2d30da16-abba-11ea-aa31-408d5c973c5c");

                designer.WaitForPortalSpinner();

                SilverGrid container = designer.GetContainerById<SilverGrid>("9cf28111-3c12-4de6-8068-042912ce34cf"); //grid inside user control

                // Six cells fill three rows of two columns, in row-major order.
                List<(int row, int column)> cellPosition = new List<(int row, int column)>() { (1, 1), (1, 2), (2, 1), (2, 2), (3, 1), (3, 2) };
                List<string> userControlNames = new List<string>() { "Text Box", "Check Box", "Date Time Picker", "Check Box List", "Drop Down List", "Data Grid" };
                string[] toDropControlNames = userControlNames.ToArray();

                for (int i = 0; i < userControlNames.Count; i++) {
                    (int row, int column) = cellPosition[i];
                    Point cellLocation = container.GetCellCoordinates(row, column);
                    designer.LeftSideBar.ToolBox.DragAndDrop(toDropControlNames[i], container, cellLocation);
                    container.AssertControlPosition(toDropControlNames[i], cellLocation);
                }
            });
        }
    }
}
