/*
 * Drives the form designer in a browser through one long scenario that checks the designer's
 * validation indicators as controls are dropped onto the root grid and their problems are then
 * fixed one at a time. Toolbox names and grid cells come from two dictionaries that share the same
 * keys. After each step the test compares the fatal count shown on the designer, the count inside
 * the validation dialog and the ordered list of messages for each control. The validation dialog
 * opens and closes with the same icon click, so every open is paired with a close before the next
 * drag. Every expected count depends on the steps before it, so the regions must run in the order
 * written.
 */
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class FormDesignerWebTest: BaseUnitTest
    {
        /// <summary>
        /// To validate the validation appearance and cell validation
        /// </summary>
        [Test]
        public void ValidationTest()
        {

            //initializing required objects
            WebTestRunner.RunTest(driver =>
            {
                // The whole scenario runs inside one WebTestRunner delegate and uses this single
                // designer instance and its driver throughout. The folder and form ids come from
                // class constants shared with the other parts of this partial class.
                FormDesigner formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID, "formId", "admin@portal.example", "admin");

                //to wait for loading
                formDesigner.WaitForPortalSpinner();

                // All drops in this test target this one grid, looked up by a class constant, and
                // every cell coordinate is computed from it.
                SilverGrid gridRootContainer = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                // Maps each scenario key to the toolbox caption that DragAndDrop and
                // AssertControlPosition look up by text. The same caption also forms part of
                // Explorer node labels later, as with the Open URL Button.
                Dictionary<string, string> controls = new Dictionary<string, string>()
                {
                    { "InputControl", "Text Box"},
                    { "ListControl", "Drop Down List" },
                    { "ActionControl", "Button" },
                    { "DisplayControl", "Label" },
                    { "LayoutControl", "Canvas" },
                    { "SecondActionControl", "Open URL Button" },
                    { "UserControl", "Mixed Type Repeater Control" },
                    { "FileControl", "File Upload" }
                };
                // Gives each key a (row, col) cell in the root grid. All eight sit in column 1,
                // rows 1 to 8, so no two drops share a cell; the later loop uses column 2 for the
                // same reason.
                Dictionary<string, (int, int)> positions = new Dictionary<string, (int, int)>()
                {
                    { "InputControl", (1, 1) },
                    { "ListControl", (2, 1) },
                    { "ActionControl", (3, 1) },
                    { "DisplayControl", (4, 1) },
                    { "LayoutControl", (5, 1) },
                    { "SecondActionControl", (6, 1) },
                    { "UserControl", (7, 1) },
                    { "FileControl", (8, 1) }
                };

                #region Add Input Control
                //Add text box input control and assert it
                var (row, col) = positions["InputControl"];
                // Converts the grid row and column into a screen Point, which serves both as the
                // drop target and as the expected position in the assertion that follows.
                Point cell = gridRootContainer.GetCellCoordinates(row, col);
                // Drags the Text Box caption from the toolbox onto the computed cell of the root
                // grid.
                formDesigner.LeftSideBar.ToolBox.DragAndDrop(controls["InputControl"], gridRootContainer, cell, true);
                // Confirms that the dropped control landed in the intended cell before any
                // validation is checked.
                gridRootContainer.AssertControlPosition(controls["InputControl"], cell);

                // Accepts the quick add panel without typing anything, so the Text Box is left
                // with no data name. The later lists depend on this, since they expect 'Data Name
                // cannot be empty' for it.
                formDesigner.QuickAddPanel.DoEnter();

                // Keeps one reference to the validation component. Later steps use it together
                // with fresh formDesigner.Validation reads, and all of them check the same
                // designer-wide counts.
                DesignerValidation validationComponent = formDesigner.Validation;

                //to assert the group validation icon count if triggered from element
                FrameworkUnitTestAssertion.Assert(validationComponent.IsValidationDisplayed(),
                    "Fail: Group validation icon does not visible on the form designer");
                // Expects 2 fatal validations, both on the Text Box: its empty data name and 'No
                // Outcome paths to select'. This check reads the count at once, while the later
                // steps poll with WaitUntil.
                FrameworkUnitTestAssertion.Assert(validationComponent.FatalValidationCount == 2,
                    $"Fail: Group validation count does not matched. Expected is '2' and actual is '{validationComponent.FatalValidationCount}'.");
                #endregion Add Input Control

                #region Add List Control
                //Add drop down list and assert it
                (row, col) = positions["ListControl"];
                // Same pattern as the Text Box: compute the cell, drag, then assert the position.
                cell = gridRootContainer.GetCellCoordinates(row, col);
                formDesigner.LeftSideBar.ToolBox.DragAndDrop(controls["ListControl"], gridRootContainer, cell, true);
                gridRootContainer.AssertControlPosition(controls["ListControl"], cell);

                // A Drop Down List brings up the 'Set Data Name' panel, so the test checks for it
                // before pressing Enter.
                FrameworkUnitTestAssertion.Assert(formDesigner.QuickAddPanel.IsLoaded(),
                    "Fail: 'Set Data Name' quick add panel does not loaded after adding drop down list control.");

                // Pressing Enter again leaves the data name empty, which the expected lists below
                // reflect.
                formDesigner.QuickAddPanel.DoEnter();

                // This flag stores the result of the last comparison made inside each WaitUntil,
                // so the assertion after the wait reports whether the count was reached. The same
                // variable is reused by every later wait.
                bool isUpdate = false;
                formDesigner.WaitUntil(() =>
                {
                    // Expects 5 = 2 on the Text Box + 3 on the Drop Down List, as listed further
                    // down.
                    isUpdate = formDesigner.Validation.FatalValidationCount == 5;
                    return isUpdate;
                });
                // The failure message reads the count again, so it shows the value at the moment
                // of failure, not the last value seen during polling.
                FrameworkUnitTestAssertion.Assert(isUpdate,
                    $"Fail: Validation count does not update after adding List control '{controls["ListControl"]}' control. " +
                    $"Expected count is 5 and actual is '{formDesigner.Validation.FatalValidationCount}'.");

                //to open the validation dialog
                validationComponent.ClickOnFatalValidationIcon();

                //to assert the count
                FrameworkUnitTestAssertion.Assert(validationComponent.IsValidationCountMatched(5),
                    "Fail: Validations count value does not matched. Expected is 5");

                //to assert the list validations
                string[] listValidations = validationComponent.GetValidationsOnControl("TextBox");
                // The dialog groups messages by control type name ('TextBox', 'ComboBox'), not by
                // the toolbox caption used for dragging.
                FrameworkUnitTestAssertion.Assert(listValidations.Count() == 2,
                    $"Fail: Textbox validations count value does not matched. Expected is 2 and actual is {listValidations.Count()}");

                // SequenceEqual compares in order, so these arrays must list messages exactly as
                // the dialog does, not just contain the same set.
                string[] expectedValidation = new string[]
                {
                    "Data Name cannot be empty",
                    "No Outcome paths to select"
                };
                // Checks the Text Box's two messages in the order the dialog lists them.
                FrameworkUnitTestAssertion.Assert(listValidations.SequenceEqual(expectedValidation),
                    $"Fail: Textbox validations does not matched. Expected are '{string.Join(",", expectedValidation)}' and actual are '{string.Join(",", listValidations)}' ");

                //to assert the list validations
                string[] dropDownValidations = validationComponent.GetValidationsOnControl("ComboBox");
                // The Drop Down List adds three messages of its own, which together with the Text
                // Box's two make up the total of 5.
                FrameworkUnitTestAssertion.Assert(dropDownValidations.Count() == 3,
                    $"Fail: Dropdown list validations count value does not matched. Expected is 3 and actual is {dropDownValidations.Count()}");

                // The three Drop Down List messages in dialog order; 'No Outcome paths to select'
                // is the one shared with the Text Box.
                expectedValidation = new string[]
                {
                    "Input Type should be selected",
                    "No Outcome paths to select",
                    "You must select a list input source."
                };
                // Same order-sensitive comparison for the Drop Down List messages.
                FrameworkUnitTestAssertion.Assert(dropDownValidations.SequenceEqual(expectedValidation),
                    $"Fail: Dropdown list validations does not matched. Expected are '{string.Join(",", expectedValidation)}' and actual are '{string.Join(",", dropDownValidations)}' ");

                //to close the validation dialog
                validationComponent.ClickOnFatalValidationIcon();
                #endregion Add List Control

                #region Add Action Control
                //Add button control and assert it
                (row, col) = positions["ActionControl"];
                // The Button goes in row 3, directly below the two input controls.
                cell = gridRootContainer.GetCellCoordinates(row, col);
                // Drags the Button from the toolbox into row 3 of the root grid.
                formDesigner.LeftSideBar.ToolBox.DragAndDrop(controls["ActionControl"], gridRootContainer, cell, true);
                // Confirms that the Button sits in its cell before the validation checks that
                // follow.
                gridRootContainer.AssertControlPosition(controls["ActionControl"], cell);

                //assert the quick add panel
                FrameworkUnitTestAssertion.Assert(formDesigner.QuickAddPanel.IsLoaded(),
                    "Fail: 'Set Data Name' quick add panel does not loaded after adding button control.");

                // The Button's data name panel is accepted empty, like the earlier ones.
                formDesigner.QuickAddPanel.DoEnter();
                // Expects the total to fall from 5 to 3 once the Button is on the form. The
                // per-control lists below show that both 'No Outcome paths to select' entries are
                // gone.
                formDesigner.WaitUntil(() =>
                {
                    // 3 = 1 remaining on the Text Box + 2 remaining on the Drop Down List; the
                    // Button adds none.
                    isUpdate = formDesigner.Validation.FatalValidationCount == 3;
                    return isUpdate;
                });
                // Fails the test if the polled count never reached 3.
                FrameworkUnitTestAssertion.Assert(isUpdate,
                    "Fail: Validation count does not update after adding button control. " +
                    $"Expected count is 3 and actual is '{formDesigner.Validation.FatalValidationCount}'.");

                //to open the validation dialog
                validationComponent.ClickOnFatalValidationIcon();

                //to assert the count
                FrameworkUnitTestAssertion.Assert(validationComponent.IsValidationCountMatched(3),
                    "Fail: Validations count value does not matched. Expected is 3");

                //to assert the list validations
                listValidations = validationComponent.GetValidationsOnControl("TextBox");
                // The Text Box is now down to one message.
                FrameworkUnitTestAssertion.Assert(listValidations.Count() == 1,
                    $"Fail: Textbox validations count value does not matched. Expected is 1 and actual is {listValidations.Count()}");

                // Only the empty data name message remains for the Text Box.
                expectedValidation = new string[]
                {
                    "Data Name cannot be empty"
                };
                // Compares the single remaining Text Box message.
                FrameworkUnitTestAssertion.Assert(listValidations.SequenceEqual(expectedValidation),
                    $"Fail: Textbox validations does not matched. Expected are '{string.Join(",", expectedValidation)}' and actual are '{string.Join(",", listValidations)}' ");

                //to assert the list validations
                dropDownValidations = validationComponent.GetValidationsOnControl("ComboBox");
                // The Drop Down List is now down to two messages.
                FrameworkUnitTestAssertion.Assert(dropDownValidations.Count() == 2,
                    $"Fail: Dropdown list validations count value does not matched. Expected is 2 and actual is {dropDownValidations.Count()}");

                // Its two remaining messages in dialog order, now without the outcome path entry.
                expectedValidation = new string[]
                {
                    "Input Type should be selected",
                    "You must select a list input source."
                };
                // Compares the Drop Down List's remaining messages in order.
                FrameworkUnitTestAssertion.Assert(dropDownValidations.SequenceEqual(expectedValidation),
                    $"Fail: Dropdown list validations does not matched. Expected are '{string.Join(",", expectedValidation)}' and actual are '{string.Join(",", dropDownValidations)}' ");

                //to close the validation dialog
                validationComponent.ClickOnFatalValidationIcon();
                #endregion Add Action Control

                #region Add Warning Control
                //Add label control and assert it
                (row, col) = positions["DisplayControl"];
                // The Label is dropped in row 4; the test expects it to add no fatal validation.
                cell = gridRootContainer.GetCellCoordinates(row, col);
                // Drags the Label from the toolbox into row 4.
                formDesigner.LeftSideBar.ToolBox.DragAndDrop(controls["DisplayControl"], gridRootContainer, cell, true);
                // Confirms the Label's position before the Canvas is added.
                gridRootContainer.AssertControlPosition(controls["DisplayControl"], cell);

                //Add canvas control and assert it
                (row, col) = positions["LayoutControl"];
                // The Canvas follows in row 5 with no Enter in between, since neither control
                // opens the data name panel.
                cell = gridRootContainer.GetCellCoordinates(row, col);
                // Drags the Canvas from the toolbox into row 5.
                formDesigner.LeftSideBar.ToolBox.DragAndDrop(controls["LayoutControl"], gridRootContainer, cell, true);
                // Confirms the Canvas's position.
                gridRootContainer.AssertControlPosition(controls["LayoutControl"], cell);

                // Checks that the panel is absent after these two drops, which is why this region
                // presses no Enter and the count must stay at 3.
                FrameworkUnitTestAssertion.Assert(!formDesigner.QuickAddPanel.IsLoaded(),
                    $"Fail: 'Set Data Name' quick add panel loaded after adding display(label) and layout(canvas) control.");

                //to assert the count
                validationComponent.ClickOnFatalValidationIcon();
                // This opens the dialog. It is closed again before the drops in the next region.
                FrameworkUnitTestAssertion.Assert(validationComponent.IsValidationCountMatched(3),
                    "Fail: Validations count value does not matched. Expected is 3");

                //to close the validation dialog
                validationComponent.ClickOnFatalValidationIcon();
                #endregion Add Warning Control

                #region Add Remaining Control
                //Add Open url button control and assert it
                (row, col) = positions["SecondActionControl"];
                // The next three controls are dropped back to back, and a single Enter below deals
                // with whatever panel is showing afterwards.
                cell = gridRootContainer.GetCellCoordinates(row, col);
                // Drags the Open URL Button into row 6.
                formDesigner.LeftSideBar.ToolBox.DragAndDrop(controls["SecondActionControl"], gridRootContainer, cell, true);
                // Confirms the Open URL Button's position.
                gridRootContainer.AssertControlPosition(controls["SecondActionControl"], cell);

                //Add user control and assert it
                (row, col) = positions["UserControl"];
                // The toolbox caption is 'Mixed Type Repeater Control', but the dialog and
                // Explorer refer to this control as 'User Control List Container'.
                cell = gridRootContainer.GetCellCoordinates(row, col);
                // Drags the Mixed Type Repeater Control into row 7.
                formDesigner.LeftSideBar.ToolBox.DragAndDrop(controls["UserControl"], gridRootContainer, cell, true);
                // Confirms the repeater's position.
                gridRootContainer.AssertControlPosition(controls["UserControl"], cell);

                //Add file upload control and assert it
                (row, col) = positions["FileControl"];
                // The File Upload is the last control dropped in this region, so the property grid
                // shows it when the resolve region starts.
                cell = gridRootContainer.GetCellCoordinates(row, col);
                // Drags the File Upload into row 8.
                formDesigner.LeftSideBar.ToolBox.DragAndDrop(controls["FileControl"], gridRootContainer, cell, true);
                // Confirms the File Upload's position.
                gridRootContainer.AssertControlPosition(controls["FileControl"], cell);

                // The panel is checked only after the File Upload, the last drop of the three.
                FrameworkUnitTestAssertion.Assert(formDesigner.QuickAddPanel.IsLoaded(),
                    "Fail: 'Set Data Name' quick add panel does not loaded after adding file upload control.");

                // Accepts the panel without a data name, as in the earlier steps.
                formDesigner.QuickAddPanel.DoEnter();
                // Expects 6 = the earlier 3 + 1 each for the Open URL Button, File Upload and
                // repeater.
                formDesigner.WaitUntil(() =>
                {
                    // Compares the live fatal count with the expected 6.
                    isUpdate = formDesigner.Validation.FatalValidationCount == 6;
                    return isUpdate;
                });
                // Fails the test if the count never reached 6.
                FrameworkUnitTestAssertion.Assert(isUpdate,
                    $"Fail: Validation count does not update after adding OpenURLButton, FileUpload and MixedTypeRepeater controls. " +
                    $"Expected count is 6 and actual is '{formDesigner.Validation.FatalValidationCount}'.");

                //to assert the count
                validationComponent.ClickOnFatalValidationIcon();
                // The dialog must show the same total of 6 as the designer icon.
                FrameworkUnitTestAssertion.Assert(validationComponent.IsValidationCountMatched(6),
                    "Fail: Validations count value does not matched. Expected is 6");

                //to assert the list validations
                string[] openButtonValidation = validationComponent.GetValidationsOnControl("Open URL Button");
                // The Open URL Button adds exactly one message, about its missing URL.
                FrameworkUnitTestAssertion.Assert(openButtonValidation.Count() == 1,
                    $"Fail: 'Open URL Button' validations count value does not matched. Expected is 1 and actual is {openButtonValidation.Count()}");

                // The Open URL Button's only expected message.
                expectedValidation = new string[]
                {
                    "You must provide a URL for this control to function."
                };
                // Order-sensitive comparison, even though only one message is expected.
                FrameworkUnitTestAssertion.Assert(openButtonValidation.SequenceEqual(expectedValidation),
                    $"Fail: 'Open URL Button' validations does not matched. Expected are '{string.Join(",", expectedValidation)}' and actual are '{string.Join(",", openButtonValidation)}' ");

                //to assert the list validations
                string[] fileUploadValidations = validationComponent.GetValidationsOnControl("File Upload");
                // The File Upload adds exactly one message, about its missing data name.
                FrameworkUnitTestAssertion.Assert(fileUploadValidations.Count() == 1,
                    $"Fail: 'File Upload' validations count value does not matched. Expected is 1 and actual is {fileUploadValidations.Count()}");

                // The File Upload's message wording differs from the Text Box's 'Data Name cannot
                // be empty'.
                expectedValidation = new string[]
                {
                    "DataName is required"
                };
                // Compares the File Upload's single message.
                FrameworkUnitTestAssertion.Assert(fileUploadValidations.SequenceEqual(expectedValidation),
                    $"Fail: 'File Upload' validations does not matched. Expected are '{string.Join(",", expectedValidation)}' and actual are '{string.Join(",", fileUploadValidations)}' ");

                //to assert the list validations
                string[] mixedRepeaterValidation = validationComponent.GetValidationsOnControl("User Control List Container");
                // The repeater is looked up under its dialog name, 'User Control List Container'.
                FrameworkUnitTestAssertion.Assert(mixedRepeaterValidation.Count() == 1,
                    $"Fail: 'Mixed Type Repeater Control' validations count value does not matched. Expected is 1 and actual is {mixedRepeaterValidation.Count()}");

                // The repeater's message has the same wording as the File Upload's.
                expectedValidation = new string[]
                {
                    "DataName is required"
                };
                // Compares the repeater's single message.
                FrameworkUnitTestAssertion.Assert(mixedRepeaterValidation.SequenceEqual(expectedValidation),
                    $"Fail: 'Mixed Type Repeater Control' validations does not matched. Expected are '{string.Join(",", expectedValidation)}' and actual are '{string.Join(",", mixedRepeaterValidation)}' ");

                //to close the validation dialog
                validationComponent.ClickOnFatalValidationIcon();
                #endregion Add Remaining Control

                #region Resolve the added control validation on one by one
                //to resolve file upload validaiton 
                BasePropertyGrid properties = formDesigner.RightSideBar.Properties; //To get the properties tab which uses to assert the dynamic properties from different form types
                // No control is selected first: the property grid is expected to still show the
                // last-dropped File Upload, so this DataName editor belongs to that control.
                StringEditor editor = properties.GetEditorByDataPath<StringEditor>("Common Properties", "DataName");
                // Giving the File Upload a data name should remove its one message, taking the
                // count from 6 to 5.
                editor.Text = "FileUploadData";
                // Polls until the designer-wide fatal count reaches 5.
                formDesigner.WaitUntil(() =>
                {
                    // Compares the live count with 5.
                    isUpdate = formDesigner.Validation.FatalValidationCount == 5;
                    return isUpdate;
                });
                // Fails the test if the count never reached 5.
                FrameworkUnitTestAssertion.Assert(isUpdate,
                    $"Fail: Validation count does not update after resolving file upload validation. " +
                    $"Expected count is 5 and actual is '{formDesigner.Validation.FatalValidationCount}'.");

                //to resolve open url button validation
                formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                // From here on, controls are selected through the Explorer tree, so the property
                // grid switches to the chosen control.
                Explorer explorer = formDesigner.LeftSideBar.Explorer; //To get the explorer tab which uses to navigate the control hierarchy
                // The node label is built from the toolbox caption plus the bracketed component
                // type, matching how the Explorer names nodes.
                explorer.NodeTree.Click($"{controls["SecondActionControl"]} [SilverButtonOpenURL]");
                // Waits for the right sidebar to load the newly selected control before its
                // editors are read.
                formDesigner.RightSideBar.WaitForLoading();

                // The grid is read again after the new selection, so its editors belong to the
                // Open URL Button rather than the File Upload.
                properties = formDesigner.RightSideBar.Properties;
                // Declared outside the delegate so that the editor set inside it stays in scope
                // after the block.
                StringEditor openButtonURL = null;
                // The editor lookup, the edit and both waits all sit inside the delegate, so each
                // run of it works with an editor looked up at that time.
                formDesigner.DoSafeFromStaling(() =>
                {
                    // Looks up the URL editor under 'Common Properties' of the Open URL Button.
                    openButtonURL = properties.GetEditorByDataPath<StringEditor>("Common Properties", "URL");
                    // Setting a URL should remove the Open URL Button's only message.
                    openButtonURL.Text = "https://www.google.co.in/";
                    // The editor's own validation marker must clear first; then the designer-wide
                    // count is expected to drop from 5 to 4.
                    FrameworkUnitTestAssertion.Assert(openButtonURL.Validation.WaitUntilAllValidationsGone(5)
                        , $"Fail: Validation from '{controls["SecondActionControl"]}' URL property does not remove even we set the URL value.");

                    // Polls for 4 inside the same delegate as the edit.
                    formDesigner.WaitUntil(() =>
                    {
                        // Compares the live count with 4.
                        isUpdate = formDesigner.Validation.FatalValidationCount == 4;
                        return isUpdate;
                    });
                });
                // Fails the test if the count never reached 4.
                FrameworkUnitTestAssertion.Assert(isUpdate,
                    $"Fail: Validation count does not update after resolving open url button validation. " +
                    $"Expected count is 4 and actual is '{formDesigner.Validation.FatalValidationCount}'.");

                //to resolve mixed type repeater validation
                explorer = formDesigner.LeftSideBar.Explorer; //To get the explorer tab which uses to navigate the control hierarchy
                // The repeater's Explorer node uses its container name and bracketed type.
                explorer.NodeTree.Click("User Control List Container [UserControlListContainer]");
                // Waits for the sidebar to show the repeater's properties.
                formDesigner.RightSideBar.WaitForLoading();
                // Reads the grid again for the repeater.
                properties = formDesigner.RightSideBar.Properties;
                // The repeater's data name lives under 'Common Properties', as the File Upload's
                // does.
                StringEditor mixedRepeaterEditor = properties.GetEditorByDataPath<StringEditor>("Common Properties", "DataName");
                // Fixing the repeater's data name should take the count from 4 to 3.
                mixedRepeaterEditor.Text = "MixedTypeData";
                // The editor's own validation marker must clear before the designer count is
                // polled.
                FrameworkUnitTestAssertion.Assert(mixedRepeaterEditor.Validation.WaitUntilAllValidationsGone(5)
                        , "Fail: Validation from 'Mixed Type Repeater' data name property does not remove even we set the data name.");

                // Polls until the count reaches 3.
                formDesigner.WaitUntil(() =>
                {
                    // Compares the live count with 3.
                    isUpdate = formDesigner.Validation.FatalValidationCount == 3;
                    return isUpdate;
                });
                // Fails the test if the count never reached 3.
                FrameworkUnitTestAssertion.Assert(isUpdate,
                    $"Fail: Validation count does not update after resolving mixed type repeater validation. " +
                    $"Expected count is 3 and actual is '{formDesigner.Validation.FatalValidationCount}'.");

                //to resolve textbox validation 
                explorer = formDesigner.LeftSideBar.Explorer; //To get the explorer tab which uses to navigate the control hierarchy
                // Selects the Text Box node by its type name alone, without a bracketed suffix.
                explorer.NodeTree.Click("TextBox");
                // Waits for the Text Box's properties to load.
                formDesigner.RightSideBar.WaitForLoading();
                // Reads the grid again for the Text Box.
                properties = formDesigner.RightSideBar.Properties;
                // Looks up the Text Box's DataName editor.
                StringEditor dataNameEditor = properties.GetEditorByDataPath<StringEditor>("Common Properties", "DataName");
                // Fixing the Text Box's data name should take the count from 3 to 2, leaving only
                // the Drop Down List's two messages.
                dataNameEditor.Text = "textboxData";
                // The editor's marker must clear before the count is polled.
                FrameworkUnitTestAssertion.Assert(dataNameEditor.Validation.WaitUntilAllValidationsGone(5)
                    , "Fail: Validation from 'TextBox' data name property does not remove even we set the data name.");

                // Polls until the count reaches 2.
                formDesigner.WaitUntil(() =>
                {
                    // Compares the live count with 2.
                    isUpdate = formDesigner.Validation.FatalValidationCount == 2;
                    return isUpdate;
                });
                // Fails the test if the count never reached 2.
                FrameworkUnitTestAssertion.Assert(isUpdate,
                    $"Fail: Validation count does not update after resolving textbox validation. " +
                    $"Expected count is 2 and actual is '{formDesigner.Validation.FatalValidationCount}'.");

                //to resolve list control validations
                explorer = formDesigner.LeftSideBar.Explorer; //To get the explorer tab which uses to navigate the control hierarchy
                // The Drop Down List's remaining two messages are fixed through three editors in
                // turn.
                explorer.NodeTree.Click("ComboBox [SilverCombo]");
                // Waits for the Drop Down List's properties to load.
                formDesigner.RightSideBar.WaitForLoading();
                // Reads the grid again for the Drop Down List.
                properties = formDesigner.RightSideBar.Properties;
                // This editor is found by its visible label 'Type', while the others here are
                // found by category and data path.
                TypePickerEditor typeEditor = properties.GetEditorByDataLabel<TypePickerEditor>("Type");

                // Opens the type list as a tree view and chooses String, which is meant to clear
                // 'Input Type should be selected'.
                TreeView typeDropDown = typeEditor.OpenList();
                // Clicks the String node in the opened type tree.
                typeDropDown.Click("String");
                // Checks the combo box for the 'String [Text]' entry after String is chosen.
                typeEditor.ComboBox.IsItemSelected("String [Text]");

                // The Type editor's own marker must clear before the list source is set.
                FrameworkUnitTestAssertion.Assert(typeEditor.Validation.WaitUntilAllValidationsGone(5)
                    , "Fail: Validation from 'Type' property does not remove even we set the type.");

                // Choosing DataName as the list input source is meant to clear 'You must select a
                // list input source.'
                ComboEditor inputSourceComboEditor = properties.GetEditorByDataPath<ComboEditor>("Input Data", "ListInputSource");
                // Opens the input source drop-down and selects DataName.
                inputSourceComboEditor.ClickOnDropDownButton().SelectItem("DataName");
                // The input source editor's marker must clear before the next editor is read.
                FrameworkUnitTestAssertion.Assert(inputSourceComboEditor.Validation.WaitUntilAllValidationsGone(5)
                    , "Fail: Validation from 'List Input Source' property does not remove even we set the list input source.");

                // Declared outside the delegate so that the later assertion can read the editor
                // set inside it.
                StringEditor listItemDataName = null;
                formDesigner.DoSafeFromStaling(() =>
                {
                    // The InputDataName editor is looked up only after the input source has been
                    // set to DataName.
                    listItemDataName = properties.GetEditorByDataPath<StringEditor>("Input Data", "InputDataName");
                    // Enters a data name for the list items.
                    listItemDataName.Text = "DropDownData";
                });
                // The list items data name editor's marker must clear before the final check.
                FrameworkUnitTestAssertion.Assert(listItemDataName.Validation.WaitUntilAllValidationsGone(5)
                    , "Fail: Validation from 'List Items DataName' property does not remove even we set the data name.");

                // With all three Drop Down List entries fixed, no fatal validations should remain.
                // The count is read once here, with no polling.
                FrameworkUnitTestAssertion.Assert(validationComponent.FatalValidationCount == 0,
                    $"Fail: Group validation icon still visible on the form designer even all the validations resolve.");
                #endregion Resolve the added control validation on one by one

                #region Add Validation type 
                // Switches the left sidebar back from Explorer to Toolbox so that the next drags
                // can find their captions.
                formDesigner.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
                // Column 2, rows 6 and 7, avoids the column 1 cells already taken.
                List<(int row, int col)> warningValidationControlPositions = new List<(int row, int col)>()
                {
                    { (6, 2) },
                    { (7, 2) }
                };
                // A second Text Box and a Check Box List are added, paired with the positions
                // above by index.
                List<string> warningValidationControlNames = new List<string>()
                {
                    controls["InputControl"], "Check Box List"
                };
                // The names are copied to an array and indexed with the same i as the positions
                // list, so both collections must stay the same length and order.
                string[] validationControlNames = warningValidationControlNames.ToArray();
                for (int i = 0; i < warningValidationControlNames.Count; i++)
                {
                    // Picks the cell that shares index i with the current control name.
                    var position = warningValidationControlPositions[i];
                    // Converts that row and column into a drop point on the root grid.
                    cell = gridRootContainer.GetCellCoordinates(position.row, position.col);
                    // Drags the control named at index i onto that point.
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop(validationControlNames[i], gridRootContainer, cell, true);
                    // Confirms the control landed in its cell.
                    gridRootContainer.AssertControlPosition(validationControlNames[i], cell);
                }

                // No Enter is pressed after these drops; the grid is expected to show the
                // last-dropped Check Box List.
                properties = formDesigner.RightSideBar.Properties;
                // Gets the Type editor by label, as was done for the Drop Down List.
                typeEditor = properties.GetEditorByDataLabel<TypePickerEditor>("Type");
                // Opens the type tree for the Check Box List.
                typeDropDown = typeEditor.OpenList();
                // Sets the control's type to String.
                typeDropDown.Click("String");
                // Waits after the type change before reading the 'List Items Data Name' editor.
                formDesigner.RightSideBar.WaitForLoading();
                // The data name is chosen through the editor's pick-from-data button rather than
                // typed.
                FormDataPickerEditor typeListItemsDataName = properties.GetEditorByDataLabel<FormDataPickerEditor>("List Items Data Name");
                // Opens the pick-from-data dialog for the list items data name.
                typeListItemsDataName.ClickOnPickFromData();
                // Wraps the dialog that the click opened so its tree and Pick button can be used.
                PickFromDataDialog pickerDialog = new PickFromDataDialog(formDesigner);
                // The 'name' item must appear in the dialog's tree before it can be clicked.
                FrameworkUnitTestAssertion.Assert(pickerDialog.TreeView.IsNodeVisible("name", true, 5, false)
                    , "Fail: Added item in form 'Input Data' is not displayed on 'Pick Data' Dialog of FormDataPickerEditor.");

                // Selects the 'name' item in the dialog's tree.
                pickerDialog.TreeView.Click("name");
                // Confirms the choice with the dialog's Pick button.
                pickerDialog.Pick();
                // Pick must close the dialog before the designer's counts are read.
                FrameworkUnitTestAssertion.Assert(pickerDialog.IsDialogClosed(),
                    "Fail: 'Pick Data' dialog does not get closed when clicked on its 'Pick' button.");

                // Waits for the sidebar to reload after the pick.
                formDesigner.RightSideBar.WaitForLoading();
                #endregion Add Validation type 

                #region To assert the incompatible error mssage
                // Expects one warning (the Check Box List bound to 'name' while expecting a list
                // of String) and one fatal (the second Text Box's empty data name).
                formDesigner.Validation.AssertWarningValidationCount(1);
                // The single fatal entry comes from the new Text Box.
                formDesigner.Validation.AssertFatalValidationCount(1);
                // Opens the fatal list to check its one message.
                formDesigner.Validation.ClickOnFatalValidationIcon();
                // The fatal list must contain the new Text Box's empty data name message.
                FrameworkUnitTestAssertion.Assert(formDesigner.Validation.HasValidations("Data Name cannot be empty"), $"Fail: " +
                    $"Validation 'Data Name cannot be empty' should be displayed after drag drop a textbox");
                // The warning icon opens the warning messages; each is checked with HasValidations
                // instead of an ordered list compare.
                formDesigner.Validation.ClickOnWarningValidationIcon();
                // The warning text names the data name, the component type and the expected list
                // type.
                FrameworkUnitTestAssertion.Assert(formDesigner.Validation.HasValidations("DataName 'name' on component 'CheckBoxList' is expecting a list of 'String'"), $"Fail: " +
                    $"Validation 'DataName 'name' on component 'CheckBoxList' is expecting a list of 'String'' should be displayed after providing incompatible type");
                // Switching back to the fatal list and then again to the warning list checks that
                // each icon still shows its own entries after the other has been opened.
                formDesigner.Validation.ClickOnFatalValidationIcon();
                // Checks the fatal message again after the warning list has been opened.
                FrameworkUnitTestAssertion.Assert(formDesigner.Validation.HasValidations("Data Name cannot be empty"), $"Fail: " +
                    $"Validation 'Data Name cannot be empty' should be displayed after drag drop a textbox");
                // Reopens the warning list.
                formDesigner.Validation.ClickOnWarningValidationIcon();
                // Checks the warning message again on the second switch.
                FrameworkUnitTestAssertion.Assert(formDesigner.Validation.HasValidations("DataName 'name' on component 'CheckBoxList' is expecting a list of 'String'"), $"Fail: " +
                    $"Validation 'DataName 'name' on component 'CheckBoxList' is expecting a list of 'String'' should be displayed after providing incompatible type");
                #endregion To assert the incompatible error mssage
            });
        }
    }
}
