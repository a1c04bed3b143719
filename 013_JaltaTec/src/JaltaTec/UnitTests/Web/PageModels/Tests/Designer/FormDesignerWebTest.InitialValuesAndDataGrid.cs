/*
 * UI tests drive the form designer in a browser to check three things: that static initial values
 * typed into property editors show up on design-time controls, that entities picked once appear in
 * the Recent tab of the pick dialog, and that a data grid keeps only the columns added after Clear
 * All when its flow runs. Each test does its work inside WebTestRunner.RunTest, which supplies a
 * driver to the page models. The usual step order is to select a control, wait for the right side
 * bar, look up an editor by its label, set it, and then use a wait-based assertion on the
 * component. The data grid test starts a flow before opening the browser, and its finally block
 * calls RevertToCheckPoint and starts another flow even when an assertion fails.
 */
using System;
using System.Linq;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.Utilities;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Designers.Flow;
using Decisions.UnitTests.Web.PageModels.Action;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.ComponentData;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    [TestFixture]
    public partial class FormDesignerWebTest : BaseUnitTest
    {

        #region[Form Designer Tests]

        /// <summary>
        /// Controls in the root grid are visited one cell at a time. Each cell click changes what
        /// the right side bar shows, so every editor is fetched again after the wait instead of
        /// reusing the object from the previous section.
        /// </summary>
        [Test]
        public void StaticInitialValueAtDesignerTimeTest()
        {
            // The lambda receives the browser driver, and every page model below is built on it,
            // either directly or through formDesigner.
            WebTestRunner.RunTest(driver =>
            {
                // The constructor gets the driver plus several string arguments. The header
                // assertion that follows checks that the form actually loaded is the one titled
                // "Data Controls".
                FormDesigner formDesigner = new FormDesigner(driver, "65befdc4-c625-11e4-ab69-902b34ce825b", "784aa973-30a9-4099-83fd-7e984bf8c522", "formId", "admin@portal.example", "admin");
                //Assert form designer is loaded with correct form
                formDesigner.Header.AssertEntityName("Data Controls", "Fail: Correct form designer is not loaded.");

                // All later control lookups go through rootGrid, so the IsLoaded check below
                // guards every section of the test.
                SilverGrid rootGrid = formDesigner.GetComponentByID<SilverGrid>("162981aa-9c64-4d9d-938a-7eade574f1f0");
                FrameworkUnitTestAssertion.Assert(rootGrid.IsLoaded, "Fail: Root grid container is not loaded.");

                #region Advanced Masked TextBox static value input test.

                // Clicking a cell selects the control in it, and the side bar then switches to
                // that control's properties. WaitForLoading comes before any GetEditorByDataLabel
                // call so the lookup runs against the refreshed property grid.
                rootGrid.ClickOnCell(3, 2);
                formDesigner.RightSideBar.WaitForLoading();

                // Static Input is switched on first and then the value editor is used. The
                // TextBox, TextArea, PasswordBox and DateTimePicker sections repeat this two-step
                // order.
                BoolEditor staticInputPropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Static Input");
                staticInputPropertyEditor.Value = true;

                // Enter the text 'Advanced Static Value'
                StringEditor textPropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Text");
                // The design surface may not update at once, so the check below uses
                // AssertUntilTextMatch and waits for the text rather than reading it a single
                // time.
                textPropertyEditor.Text = "Advanced Static Value";

                // Assert that Advanced Masked TextBox text is updated at design time.
                SilverAdvancedMaskedTextBox advancedMaskedTextBox = rootGrid.GetComponentByID<SilverAdvancedMaskedTextBox>("0b1ffa80-1f51-4cd1-9b44-c64c8d0e5f5e");
                advancedMaskedTextBox.AssertUntilTextMatch("Advanced Static Value",
                                                                    "Fail: Given static value to the AdvancedMaskedTextBox control is not updated at design time.");
                #endregion

                #region TextBox static value input test.

                // Same pattern as above, applied to the TextBox in the next cell.
                rootGrid.ClickOnCell(5, 2);
                formDesigner.RightSideBar.WaitForLoading();

                staticInputPropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Static Input");
                staticInputPropertyEditor.Value = true;

                // Enter the text 'TextBox Static Value'
                textPropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Text");
                textPropertyEditor.Text = "TextBox Static Value";

                // Assert that TextBox text is updated at design time.
                SilverTextBox textBox = rootGrid.GetComponentByID<SilverTextBox>("052a47f1-486d-4bd0-8d53-359478b8c703");
                textBox.AssertUntilTextMatch("TextBox Static Value", "Fail: Given static value to the TextBox control is not updated at design time.");
                #endregion

                #region TextArea static value input test.

                rootGrid.ClickOnCell(7, 2);
                formDesigner.RightSideBar.WaitForLoading();

                staticInputPropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Static Input");
                staticInputPropertyEditor.Value = true;

                // Enter the text - "TextArea
                //                  Static Value"
                StringArrayEditor stringArrayEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringArrayEditor>("Text");
                // For a text area the Text property uses a StringArrayEditor, and each array
                // element becomes one line. For example, {"TextArea", "Static Value"} is expected
                // back as "TextArea\r\nStatic Value" in the assertion below.
                stringArrayEditor.Text = new[] { "TextArea", "Static Value" };

                // Assert that TextArea text is updated at design time.
                SilverTextArea textArea = rootGrid.GetComponentByID<SilverTextArea>("8fdf6d5a-30ec-47a2-ac0b-531763e1c61f");
                textArea.AssertUntilTextMatch("TextArea\r\nStatic Value", "Fail: Given static value to the TextArea control is not updated at design time.");
                #endregion

                #region PasswordBox static value input test.

                rootGrid.ClickOnCell(9, 2);
                formDesigner.RightSideBar.WaitForLoading();

                staticInputPropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Static Input");
                staticInputPropertyEditor.Value = true;

                // Enter the text 'PasswordBox Static Value'
                textPropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Default Password");
                // The password box has no "Text" editor, so its static value goes through the
                // "Default Password" editor.
                textPropertyEditor.Text = "PasswordBox Static Value";

                // Assert that PasswordBox text is updated at design time.
                SilverPasswordBox passwordBox = rootGrid.GetComponentByID<SilverPasswordBox>("19b175e2-ef00-4bb2-9554-15e27391997c");
                passwordBox.AssertUntilTextMatch("PasswordBox Static Value", "Fail: Given static value to the PasswordBox control is not updated at design time.");
                #endregion

                #region Date picker static value input test.

                // This section sets no Static Input flag; only the Date editor is used before the
                // control is checked.
                rootGrid.ClickOnCell(11, 2);
                formDesigner.RightSideBar.WaitForLoading();

                DateEditor dateEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<DateEditor>("Date");
                DateTime date = new DateTime(2018, 2, 1);
                // After the calendar selection, the side bar wait gives the designer time to apply
                // the date before the picker control is read.
                dateEditor.SelectDateFromCalendar(date, true);
                formDesigner.RightSideBar.WaitForLoading();

                SilverDatePicker datePicker = rootGrid.GetComponentByID<SilverDatePicker>("c39c4339-a35c-4710-b4cc-f89cbb988c2d");

                // The date control's culture is fixed to en-US before the comparison, and the
                // DateTimePicker section below does the same. The failure message includes the
                // control's current Value so a mismatch can be diagnosed.
                datePicker.DateControl.Culture = "en-US";
                FrameworkUnitTestAssertion.Assert(datePicker.DateControl.HasDateTimeValueMatchWithWait(date),
                                                                $"Fail: Given static value to the DatePicker control is not updated at design time, expected '{date}' but getting '{datePicker.DateControl.Value}'");
                #endregion

                #region DateTimePicker static value input test

                rootGrid.ClickOnCell(13, 2);
                formDesigner.RightSideBar.WaitForLoading();

                staticInputPropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Static Input");
                staticInputPropertyEditor.Value = true;

                DateAndTimeEditor dateAndTimeEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<DateAndTimeEditor>("DateTime");
                DateTime dateTime = new DateTime(2018, 2, 2, 10, 30, 0);
                dateAndTimeEditor.SelectDateTimeFromCalendar(dateTime, true);
                // This section waits with WaitUntilSpinnerGone instead of the side bar wait used
                // after the date picker.
                formDesigner.WaitUntilSpinnerGone();

                SilverDateTimePicker dateTimePicker = rootGrid.GetComponentByID<SilverDateTimePicker>("b8c0c376-220c-44bc-86df-b59918bde3b2");

                dateTimePicker.DateControl.Culture = "en-US";
                FrameworkUnitTestAssertion.Assert(dateTimePicker.DateControl.HasDateTimeValueMatchWithWait(dateTime),
                                                                        $"Fail: Given static value to the DateTimePicker control is not updated at design time, expected '{dateTime}' but getting '{dateTimePicker.DateControl.Value}'");
                #endregion

                #region NumberBox static value input test

                rootGrid.ClickOnCell(15, 2);
                formDesigner.RightSideBar.WaitForLoading();

                DigitsEditor digitsEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Initial Value");
                // The NumberBox takes its value through ValueAsDecimal, and IsDecimalValueMatched
                // compares against 30. The failure message shows the expected value as '30.00'.
                digitsEditor.ValueAsDecimal = 30;

                SilverNumberBox numberBox = rootGrid.GetComponentByID<SilverNumberBox>("a16c658a-40c9-4615-9519-41cb1f015baf");
                FrameworkUnitTestAssertion.Assert(numberBox.IsDecimalValueMatched(30),
                                                                $"Fail: Given static value to the NumberBox control is not updated at design time, expected '30.00' but getting {numberBox.ValueAsDecimal}");
                #endregion

                #region NumberSpinner static value input test

                rootGrid.ClickOnCell(17, 2);
                formDesigner.RightSideBar.WaitForLoading();

                digitsEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Initial Value");
                // The spinner is set with ValueAsInt, unlike the NumberBox, and IsIntValueMatched
                // checks the same integer 45.
                digitsEditor.ValueAsInt = 45;

                SilverNumberSpinner numberSpinner = rootGrid.GetComponentByID<SilverNumberSpinner>("feafc1f0-e6ac-4b83-81ae-cb9ee5056d46");
                FrameworkUnitTestAssertion.Assert(numberSpinner.IsIntValueMatched(45),
                                                                $"Fail: Given static value to the NumberSpinner control is not updated at design time, expected '{45}' but getting {numberSpinner.ValueAsInt}");
                #endregion

                #region Image static value input test

                rootGrid.ClickOnCell(29, 2);
                formDesigner.RightSideBar.WaitForLoading();

                //Add image
                ImagePickerEditor imagePickerEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<ImagePickerEditor>("Image");
                // PickValue opens the "Pick Image" dialog. The ImagePickerDialog model below finds
                // that dialog by its title.
                imagePickerEditor.PickValue();

                ImagePickerDialog imagePickerDialog = new ImagePickerDialog(formDesigner, "Pick Image");
                // The image comes from the Library source and is found by searching for its icon
                // name. The Pick button should then close the dialog, which the next assertion
                // checks.
                imagePickerDialog.SelectSource(ImageSource.Library);
                imagePickerDialog.SearchAndselectIcon("youtube-logo");
                imagePickerDialog.ClickOnPickButton();

                FrameworkUnitTestAssertion.Assert(imagePickerDialog.IsDialogClosed(), "Fail: 'Pick Image' dialog does not get closed after clicking on 'Pick' button.");

                SilverImage imageComponent = rootGrid.GetComponentByID<SilverImage>("6419e330-0804-49fe-8c78-0bd18c3059da");
                // The expected source is the running site's base URL followed by a fixed handler
                // path and query string. AssertSourceContent compares the image component's source
                // against this value.
                String ExpectedUrl = Helpers.GetBaseUrl() + "/Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.material-d%7Cyoutube-logo_100_100.png&width=48&height=48";
                imageComponent.AssertSourceContent(ExpectedUrl, "Fail: Given static image to the Image control is not updated at design time");
                #endregion

                // The last control has no region. It is a calendar, and its "Date" property uses a
                // DateAndTimeEditor, unlike the date picker's DateEditor.
                rootGrid.ClickOnCell(15, 5);
                formDesigner.RightSideBar.WaitForLoading();

                //Date
                dateAndTimeEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<DateAndTimeEditor>("Date");
                // The date variable is reused here. HasDate then checks the calendar against 12
                // June 1995, and the failure message prints the calendar's current Value.
                date = new DateTime(1995, 6, 12);
                dateAndTimeEditor.SelectDateTimeFromCalendar(date, true);
                formDesigner.WaitUntilSpinnerGone();

                SilverCalendar calendar = rootGrid.GetComponentByID<SilverCalendar>("bd8d1ef4-11f6-46ac-9efa-9e661b9dc4df");
                FrameworkUnitTestAssertion.Assert(calendar.HasDate(date), $"Fail: Given static value to the Calendar control is not updated at design time, expected '{date}' but getting '{calendar.Value}'");
            });
        }

        /// <summary>
        /// Each entity is picked once through CreatePickOrEditEntity so it enters the Recent list.
        /// The selection is then removed, the entity is picked again from the Recent tab, and the
        /// test checks that the editor shows it. Data flows go through this sequence first, then
        /// validation rules.
        /// </summary>
        [Test]
        public void PickDataFlowAndValidationRuleFromRecentTab()
        {
            WebTestRunner.RunTest(driver =>
            {
                // FORM_DESIGNER_FOLDER_ID and FORM_ID are fixture constants. The main property
                // grid is captured once and reused for both the data flow and validation rule
                // editors.
                FormDesigner formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID, "formId", "admin@portal.example", "admin");

                BasePropertyGrid propertyGrid = formDesigner.RightSideBar.Properties;

                // The "Form Rules" and "Legacy" groups are expanded before the "Data Flows" and
                // "Validation Rules" editors are looked up from this grid.
                propertyGrid.Expand(new[] { "Form Rules", "Legacy" });

                //Add Data Flow
                LinkArrayEditor dataFlowLinkArrayEditor = propertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Data Flows");
                // Add opens the "Add Data Flows" dialog, and the PropertyGridDialog model below
                // attaches to it by that title.
                dataFlowLinkArrayEditor.Add();

                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(formDesigner, "Add Data Flows", true, true);

                // Inside the dialog the flow selector is found by data path, not by label.
                SelectElementRegistrationEditor selectElementRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>(new[] { "Flow Data", "FlowId" });

                const string dataFlowNameForPick = "DF-SendValueAsAdmin";

                // This first pick is what should put the flow's name into the Recent list. The two
                // calls after it clear the selection and reopen the create-or-pick choice.
                selectElementRegistrationEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, dataFlowNameForPick, dataFromPath: null, closePreviouslyOpenedTab: true);
                selectElementRegistrationEditor.RemoveSelectedEntity();
                selectElementRegistrationEditor.ClickOnEntityAction(EntityAction.Pick);

                // EitherOrDialog offers a choice between creating and picking. Choosing "Pick
                // Existing" returns the model for the pick dialog.
                PickElementRegistrationDialog pickElementRegistrationDialog = new EitherOrDialog(formDesigner, "Create or Pick Flow").Pick<PickElementRegistrationDialog>("Pick Existing");

                // The behavior under test is that the Recent tab already lists the flow picked a
                // moment earlier.
                FrameworkUnitTestAssertion.Assert(pickElementRegistrationDialog.Recent.HasItem(dataFlowNameForPick), "Recent tab is not getting updated");

                pickElementRegistrationDialog.Recent.SelectItem(dataFlowNameForPick);
                pickElementRegistrationDialog.Pick();
                // MatchSelectedEntityWithWait waits for the editor to show the picked name. On
                // failure the message prints the editor's current SelectedEntity.
                FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.MatchSelectedEntityWithWait(dataFlowNameForPick), $"Select entity name does not matched, expected: { dataFlowNameForPick} and getting: { selectElementRegistrationEditor.SelectedEntity}");

                // The dialog is closed and the spinner cleared before the main property grid is
                // used again for validation rules.
                propertyGridDialog.Close();
                formDesigner.WaitUntilSpinnerGone();

                //Add Validation Rule
                LinkArrayEditor validationRulesEditor = propertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Validation Rules");
                validationRulesEditor.Add();

                propertyGridDialog = new PropertyGridDialog(formDesigner, "Add Validation Rules", true, true);

                selectElementRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>(new[] { "Validation Setup", "RuleId" });

                const string ruleNameForPick = "RuleToCheckAdmin";

                selectElementRegistrationEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.ValidationRule, ruleNameForPick, dataFromPath: null, closePreviouslyOpenedTab: true);
                selectElementRegistrationEditor.RemoveSelectedEntity();
                selectElementRegistrationEditor.ClickOnEntityAction(EntityAction.Pick);

                pickElementRegistrationDialog = new EitherOrDialog(formDesigner, "Create or Pick Rule").Pick<PickElementRegistrationDialog>("Pick Existing");

                FrameworkUnitTestAssertion.Assert(pickElementRegistrationDialog.Recent.HasItem(ruleNameForPick), "Recent tab is not getting updated");

                pickElementRegistrationDialog.Recent.SelectItem(ruleNameForPick);
                pickElementRegistrationDialog.Pick();
                FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.MatchSelectedEntityWithWait(ruleNameForPick), $"Select entity name does not matched, expected: {ruleNameForPick} and getting: { selectElementRegistrationEditor.SelectedEntity}");

                propertyGridDialog.Close();
                formDesigner.WaitUntilSpinnerGone();
            });
        }

        /// <summary>
        /// A data grid typed as EmployeeDetails starts with 32 generated columns. The test clears
        /// them, adds only EmployeeName, saves the form, and reads the saved form to learn the new
        /// grid's component id. It then maps flow data to the grid, runs the flow, and checks that
        /// the rendered grid has just that one column with its values.
        /// </summary>
        [Test]
        public void DataGridClearAllColumnsTest()
        {
            // A flow is started by id with null as its second argument before the browser session
            // opens.
            FlowEngine.Start("c67ef397-2ea4-11e8-9c3a-902b34b3b5cb", null);

            WebTestRunner.RunTest(driver =>
            {
                FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, "df9588bb-b805-11e7-9bfc-902b34cef3f9", "73aabc18-b88d-11e7-9bfc-902b34cef3f9");
                flowDesignerPage.WaitForPortalSpinner();

                // With the steps explorer open, the test selects the "Basic Main Form" step, and
                // its "Edit Basic Main Form" action opens the form designer in the same browser.
                flowDesignerPage.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                flowDesignerPage.LeftSideBar.StepExplorer.NodeTree.Click("Basic Main Form");
                flowDesignerPage.RightSideBar.WaitForLoading();

                flowDesignerPage.RightSideBar.Properties.ClickOnAction("Edit Basic Main Form");

                // Built from the driver alone, this FormDesigner attaches to the designer that was
                // just opened from the flow step, rather than opening one by id.
                FormDesigner formDesigner = new FormDesigner(driver);
                formDesigner.WaitUntilSpinnerGone();

                // Everything in the try runs before the finally block, which reverts to the
                // checkpoint and starts a flow even if an assertion throws.
                try
                {
                    #region Scenario 1 - Clear All

                    #region Add Data Grid

                    SilverGrid rootGrid = formDesigner.GetComponentByID<SilverGrid>("ee313f13-1781-4f5d-9483-85b8543ab205");
                    // The computed cell point is used twice: as the drop target and as the
                    // position that AssertControlPosition expects "Data Grid" to occupy.
                    Point point = rootGrid.GetCellCoordinates(10, 0);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Data Grid", rootGrid, point, false);
                    rootGrid.AssertControlPosition("Data Grid", point);
                    
                    formDesigner.RightSideBar.WaitForLoading();
                    
                    StringEditor stringEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Data Name");
                    // The data name is set to "Dynamic DataGrid". After saving, the component is
                    // found by the name "Dynamic DataGrid 1".
                    stringEditor.Text = "Dynamic DataGrid";

                    TypePickerEditor typePickerEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<TypePickerEditor>("Type");
                    // Typing narrows the type list before the item is clicked. The combo then
                    // shows the type name followed by a bracketed namespace, and that full text is
                    // compared exactly.
                    typePickerEditor.ComboBox.Text = "EmployeeDetails";
                    typePickerEditor.OpenList().Click("EmployeeDetails");
                    String selectedType = typePickerEditor.ComboBox.Text;
                    String expectedType = "EmployeeDetails   [UnitTests.UITesting.PageControls.ReportViewer.GridView]";
                    FrameworkUnitTestAssertion.Assert(selectedType == expectedType, $"Fail: Not getting expected type as selected, expected selected type as '{expectedType}' but getting '{selectedType}'");

                    LinkArrayEditor linkArrayEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Columns");

                    // Picking the EmployeeDetails type fills Columns with 32 entries.
                    // MatchItemCountWithWait waits for that count, and the count is later compared
                    // with 0 after ClearAll.
                    FrameworkUnitTestAssertion.Assert(linkArrayEditor.MatchItemCountWithWait(32), $"Fail: Not getting expected number of columns for data grid when selecting 'EmployeeDetails' type, expected '32' but getting '{linkArrayEditor.GetItemCount()}'");

                    linkArrayEditor.ClearAll();
                    FrameworkUnitTestAssertion.Assert(linkArrayEditor.MatchItemCountWithWait(0), $"Fail: Not getting expected number of columns for 'EmployeeDetails' type after clicking on 'Clear All', expected '0' but getting '{linkArrayEditor.GetItemCount()}'");

                    // Add opens the "Add Columns" dialog, where the "Field Name" combo is set to
                    // EmployeeName.
                    linkArrayEditor.Add();
                    
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(formDesigner, "Add Columns", true, true);
                    ComboEditor comboEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Field Name");
                    comboEditor.ClickOnDropDownButton();
                    comboEditor.SelectItem("EmployeeName");
                    
                    // Submitting the value should close the dialog. Only after that does
                    // AssertItemAdded check that EmployeeName is listed under Columns.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add Columns' dialog does not get closed after submitting value on property grid");

                    linkArrayEditor.AssertItemAdded(expectedValueUnderColumn: "EmployeeName", 
                                                    assertionMsgForColumnField: "Added column is not displayed under the 'Columns' property of data grid.");
                    #endregion

                    #region Save Form

                    // Closing the designer brings up a "Save Form" dialog. After saving, the test
                    // waits for the save and for the designer to close.
                    formDesigner.Header.Close();
                    
                    // Clicking on 'Close' button will display 'Save Dialog', so save the form
                    SaveDialog saveDialog = new SaveDialog(formDesigner, "Save Form");
                    saveDialog.Save();
                    formDesigner.Header.WaitForSaving();

                    FrameworkUnitTestAssertion.Assert(formDesigner.IsDesignerGetsClosed(10), "Fail: Flow designer does not get closed.");
                    
                    #endregion

                    #region Read saved Form

                    // The grid was added during this test, so its component id is not known ahead
                    // of time. The saved form is read from configuration storage under the current
                    // user context and parsed into a FormSurface to find that id.
                    byte[] xmlBytes = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), "8a2b62bc-b88d-11e7-9bfc-902b34cef3f9");

                    FormSurface surface = FormSurfaceHelpers.ReadSurface(xmlBytes, "8a2b62bc-b88d-11e7-9bfc-902b34cef3f9", false, false);
                    
                    IFormComponent[] childrens = formDesigner.GetAllChildren(surface);
                    // The grid is matched by its saved name. If no child matches, FirstOrDefault
                    // gives null and reading ComponentId on the next line throws, failing the test
                    // there.
                    var form = childrens.FirstOrDefault(c => c.ComponentName == "Dynamic DataGrid 1");
                    var controlID = form.ComponentId;

                    #endregion

                    #region Add Map Data for Dynamic Data Grid

                    // With the form designer closed, the flow designer's property grid shows an
                    // input for the grid. Choosing SelectFromFlow opens the "Dynamic DataGrid"
                    // data picker.
                    MappingTypeSelectorEditor mappingTypeSelectorEditor = flowDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<MappingTypeSelectorEditor>("Dynamic Data Grid");
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.SelectFromFlow);

                    PickDataForInputDialog pickDataForInputDialog = new PickDataForInputDialog(flowDesignerPage, "Dynamic DataGrid");
                    // "Entity Results" is chosen as the source. After the spinner clears, the
                    // dialog has to report it as selected before Done is clicked.
                    pickDataForInputDialog.SelectProperty("Entity Results");
                    pickDataForInputDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(pickDataForInputDialog.IsPropertySelected("From Entity Results", 5), "Fail: 'Entity Results' property is not selected after clicking on it on 'Pick Data For Input' dialog.");

                    pickDataForInputDialog.Done();
                    FrameworkUnitTestAssertion.Assert(pickDataForInputDialog.IsDialogClosed(), "Fail: 'Pick Data For Input' dialog does not get closed when clicking on its 'Done' button.");

                    #endregion

                    #region Debug and Run Form

                    // Debug first opens a dialog, which is closed. The flow is then run through
                    // the header's Debug → RunFlow sub-action.
                    flowDesignerPage.Header.Debug();
                    DebugDialog debugDialog = new DebugDialog(flowDesignerPage, "Basic Main Flow");
                    debugDialog.Close();

                    FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogClosed(), "Fail: Debug dialog does not gets closed after clicking on cross icon.");

                    flowDesignerPage.Header.ClickOnSubAction(DesignerHeaderAction.Debug, DesignerHeaderSubAction.RunFlow);

                    // The running form appears in a FormDialog, where the grid is found by the
                    // controlID read from the saved form.
                    FormDialog formDialog = new FormDialog(flowDesignerPage);
                    SilverDynamicDataGrid silverDynamicDataGrid = formDialog.GetComponentByID<SilverDynamicDataGrid>(controlID);

                    FrameworkUnitTestAssertion.Assert(silverDynamicDataGrid.IsLoaded, "Fail: Added data grid is not loaded on the form after 'Run Form' action.");

                    // After Clear All only the single added column should render. The next check
                    // expects the values "abc" and "xyz", in that order, under it.
                    silverDynamicDataGrid.AssertColumnNames(new[] { "EmployeeName" }, "Fail: Not getting expected columns when adding column after 'Clear All'.");

                    silverDynamicDataGrid.AssertColumnValues("EmployeeName", new[] { "abc", "xyz" }, "Fail: Not getting correct values under the 'EmployeeName' column.");
                    #endregion
                    #endregion
                }
                finally
                {
                    // Runs whether or not the try block succeeded: the form designer reverts to
                    // the named checkpoint, then a second flow is started by id with null input.
                    formDesigner.RevertToCheckPoint("SubDataFlowMainFormCheckPoint");
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb", null);
                }
            });
        }

        #endregion
    }
}
