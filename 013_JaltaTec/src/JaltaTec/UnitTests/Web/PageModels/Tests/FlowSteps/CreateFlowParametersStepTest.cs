/*
 * Runs a browser UI test of a flow step that creates flow parameters: five input values are
 * checked in three views before and after they are changed. The test opens a home list and
 * confirms that a different flow's action menu lacks "Set Flow Parameters". It then checks the
 * default values in the flow designer's step properties, in the data designer and on the form
 * shown when the flow runs. Next it sets new values through the "Set Flow Parameters" dialog and
 * repeats the designer and run checks. CheckValuesAtDesigner and CheckValueOnDataDefinationDialog
 * need an open flow designer, while RunFlowAndAssertValues needs the home list, so the test closes
 * the designer between them. A finally block reverts the designer to a named checkpoint whenever
 * one was opened.
 */
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using Decisions.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.FlowSteps
{
    /// <summary>
    /// Places the fixture under these two test categories in the framework's category filter.
    /// </summary>
    [FrameworkUnitTestCategory(new string[] { "Flow Steps", "End Form Session" })]
    [TestFixture]
    public class CreateFlowParametersStepTest
    {
        [Test]
        public void BasicTest()
        {
            // RunTest supplies the browser driver, and the whole scenario runs inside this lambda.
            WebTestRunner.RunTest((driver) =>
            {
                // Declared outside the try so the finally block can see it; if the test fails
                // before a designer is created it stays null and no revert is attempted.
                FlowDesignerPage designer1 = null;
                try
                {
                    // loading home page
                    HomePage homePage = new HomePage(driver, "f985edb3-051b-11ea-97d9-902b34399dbf", "List");
                    // Waits up to ten seconds for the portal spinner before asserting, so the grid
                    // check does not run against a half-loaded page.
                    homePage.WaitForPortalSpinner(System.TimeSpan.FromSeconds(10));
                    FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsViewLoaded(), "Fail: Report viewer is not loaded in the grid view.");

                    #region test data
                    // flowToVerify is used only for the negative action-menu check; flowToEdit is
                    // the flow whose parameters are changed.
                    string flowToVerify = "BackgroundColorAndFormSizingForOwnWindowTest";
                    string flowToEdit = "CreateFlowParametersStepFlow";
                    string existingBoolType = "Boolean";
                    // Default date and time expected both in the designer's step properties and on
                    // the run form.
                    DateTime dateTimeValue = new DateTime(2021, 2, 2, 12, 20, 00);
                    // Zero and the empty string are the defaults expected for the decimal, int and
                    // string inputs before any parameters are set.
                    decimal decimalval = 0M;
                    int intVal = 0;
                    string strVal = string.Empty;
                    // The same entity appears in a different form in each view: "[Bikes] Yamaha"
                    // in the step properties, "Bikes Yamaha" in the data designer and "Yamaha" on
                    // the run form.
                    string userDefinedEntityName = "[Bikes] Yamaha";
                    // The same moment as dateTimeValue, written as text because the data designer
                    // helper compares strings.
                    string designerDateTimeValue = "2/2/2021 12:20:00";
                    #endregion

                    //Check the action menu of another flow
                    homePage.ListPageGridView.ContextClickOnEntity(flowToVerify);
                    ContextMenu actionMenu = new ContextMenu(driver);
                    // The menu must appear before the action list can be checked, otherwise an
                    // absent action would prove nothing.
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on '" + flowToVerify + "' flow entity.");
                    // Negated check: the action is expected only on the flow under test, so its
                    // presence on another flow fails the test.
                    FrameworkUnitTestAssertion.Assert(!actionMenu.HasActionPresent("Set Flow Parameters", 2), "Fail: '" + "Set Flow Parameters" +
                        "' action is present on the '" + flowToVerify + "' flow action menu.");

                    //For Checking the Stepstab 
                    designer1 = new FlowDesignerPage(driver, "a60f0c65-71c9-11eb-9b74-0c9d9266b5e4", "dff7e2e5-71c4-11eb-985f-00155d0af403");
                    // Confirms that the designer opened the intended flow before any property
                    // values are read.
                    designer1.Header.AssertEntityName(flowToEdit, "Fail: Correct flow name is not displayed on the designer header.");
                    // First pass with the defaults: false, zero, empty string and the Yamaha
                    // entity.
                    CheckValuesAtDesigner(designer1, false, dateTimeValue, decimalval, intVal, strVal, userDefinedEntityName, "at default");
                    // The data designer receives the same defaults as strings, so "False" and "0"
                    // stand in for false and 0 here.
                    CheckValueOnDataDefinationDialog(designer1, "False", designerDateTimeValue, "0", "0", string.Empty, "Bikes Yamaha", "at default");

                    // Closing the designer and waiting for it to go away must come first;
                    // otherwise the new HomePage would be built while the designer still covers
                    // the list.
                    designer1.Header.Close();
                    designer1.WaitUntilDesignerClosed();

                    // Built without IDs, this page object wraps whatever page is showing once the
                    // designer has closed.
                    homePage = new HomePage(driver);
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsViewLoaded(), "Fail: Report viewer is not loaded in the grid view.");
                    
                    //to Assert the values on the Run flow slider with default values
                    RunFlowAndAssertValues(homePage, string.Empty, "0", "0.00", false, dateTimeValue, "Yamaha", "having default values");
                    // Waits for the spinner after the run form's button click, then checks for the
                    // flow row for up to ten seconds before acting on it.
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent(flowToEdit, 10), "Fail: '" + flowToEdit + "' is not displayed on report viewer.");
                    // Opens the parameter dialog from the row's own actions, the action that must
                    // be absent on flowToVerify.
                    homePage.ListPageGridView.ExecuteActionForRow(flowToEdit, "Set Flow Parameters");
                    PropertyGridDialog destDialog = new PropertyGridDialog(homePage, "Set Flow Parameters", true, true);

                    //Set value for Boolean
                    BoolEditor boolEditor = destDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>(existingBoolType);
                    // Each editor is looked up by its visible label, so these labels must match
                    // the dialog's field captions exactly.
                    boolEditor.Value = true;

                    //Set value for String
                    StringEditor stringEditor = destDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("String");
                    stringEditor.Text = "Auto";

                    //Set value for DateAndTime
                    DateAndTimeEditor dateAndTimeEditor = destDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("Date Time");
                    // Reassigns dateTimeValue to 2 Feb 2018 10:50, so the later designer and run
                    // checks expect this new moment.
                    dateTimeValue = new DateTime(2018, 02, 02, 10, 50, 00);
                    dateAndTimeEditor.SelectDateTimeFromCalendar(dateTimeValue, true);

                    //Set value for Int
                    DigitsEditor intEditor = destDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Int");
                    // The int and decimal editors share one type; ValueAsInt and ValueAsDecimal
                    // choose how the typed number is written.
                    intEditor.ValueAsInt = 3;

                    //Set value for Decimal
                    DigitsEditor decimalEditor = destDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Decimal");
                    decimalEditor.ValueAsDecimal = 3.3M;

                    //Set value for ugserdefinedType
                    GridPopupEditor userDefinedType = destDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>("UserDefinedTypes");
                    // Opens the picker dialog that the following lines drive; the user-defined
                    // value cannot be typed in directly.
                    userDefinedType.PickValue();

                    PickOrDefineDialog pickOrDefineDialog = new PickOrDefineDialog(homePage);
                    pickOrDefineDialog.Pick.Search.Text = "Kawasaki";
                    // Submitting the search filters the tree so the Kawasaki node can be asserted
                    // visible and clicked.
                    pickOrDefineDialog.Pick.Search.Submit();
                    FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.Pick.TreeView.IsNodeVisible("Kawasaki"), "Fail: 'Kawasaki' entity is not displayed on the 'Pick or Define' dialog after searching for it.");

                    pickOrDefineDialog.Pick.TreeView.Click("Kawasaki");
                    pickOrDefineDialog.Pick.ClickOnPickButton();
                    // The picker must be closed before the parameter dialog underneath can be
                    // submitted.
                    FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.IsDialogClosed(), "Fail: 'Pick Or Define' dialog doesn't get closed when clicked on 'Pick' button.");
                    // Saves all six values at once; the close assertion after it confirms the save
                    // finished.
                    destDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(destDialog.IsDialogClosed(), "Fail: '" + "Set Flow Parameters" + "' dialog doesn't get closed when clicked on 'Save' button.");

                    homePage.ListPageGridView.ExecuteActionForRow(flowToEdit, "Edit Flow");
                    // Opens the designer by flow name, unlike the ID-based constructor used for
                    // the first pass.
                    designer1 = new FlowDesignerPage(driver, flowToEdit, 0);

                    // For checking the Stepstab when Flow parameter values are set
                    CheckValuesAtDesigner(designer1, true, dateTimeValue, 3.3M, 3, "Auto", "[Bikes] Kawasaki", "when changed the value");
                    // Second pass with the new values: "3.3" and "3" appear as text, and the
                    // entity now reads "Bikes Kawasaki".
                    CheckValueOnDataDefinationDialog(designer1, "True", designerDateTimeValue, "3.3", "3", "Auto", "Bikes Kawasaki", "when changed the value");

                    designer1.Header.Close();
                    designer1.WaitUntilDesignerClosed();

                    homePage = new HomePage(driver);
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsViewLoaded(), "Fail: Report viewer is not loaded in the grid view.");

                    //to Assert the values on the Run flow slider with new values
                    RunFlowAndAssertValues(homePage, "Auto", "3", "3.30", true, dateTimeValue, "Kawasaki", "when changed the value");
                }
                finally
                {
                    // Reverting to the checkpoint runs even after a failed assertion, so the saved
                    // parameter values do not carry into later runs.
                    if (designer1 != null)
                        designer1.RevertToCheckPoint("CreateFlowParametersStepFlow_Checkpoint");
                }
            });
        }
        // Runs the flow from its row and reads the resulting form, asserting one value per
        // control; condition is only added to failure messages.
        private static void RunFlowAndAssertValues(HomePage homePage, string textboxValue, string numberBoxValue, string currencyBoxValue, bool checkBoxValue,
            DateTime expectedDateTime, string selectedUserDefinedEntity, string condition)
        {
            homePage.ListPageGridView.ExecuteActionForRow("CreateFlowParametersStepFlow", "Run Flow");
            homePage.WaitUntilSpinnerGone();

            // Get all controls from sliders            
            Slider slider = new Slider(homePage);
            // Each control is found by a fixed component ID on the run form, not by its label.
            SilverTextBox textBox = slider.GetComponentByID<SilverTextBox>("0c166abf-2ac8-4283-a140-9f81b9ecb532");
            SilverNumberBox numberBox = slider.GetComponentByID<SilverNumberBox>("d451325d-15f0-48f8-8534-0c75cd91dfa2");
            SilverCurrencyBox currencyBox = slider.GetComponentByID<SilverCurrencyBox>("46e91e87-d9cd-4e71-a0da-9b5d8c4c17ff");
            SilverCheckBox checkBox = slider.GetComponentByID<SilverCheckBox>("33f5ee58-b929-4fc9-bdd6-57b8a9210d18");
            SilverDateTimePicker dateTimePicker = slider.GetComponentByID<SilverDateTimePicker>("bab0e469-3054-4c68-b6dd-f42deb642873");
            SilverWizardPropertyGrid wPropertyGrid = slider.GetComponentByID<SilverWizardPropertyGrid>("4f25155d-695b-40fd-9377-37c531dacd5f");
            SilverButton buttonToClick = slider.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");

            // These assertions retry until the text matches and compare the displayed text, so
            // numbers come in already formatted, e.g. 3.3M appears in the currency box as "3.30"
            // and the int as "3".
            textBox.AssertUntilTextMatch(textboxValue, "Fail: Not getting expected values on the textbox control when running the flow " + condition + ".");
            numberBox.AssertUntilTextMatch(numberBoxValue, "Fail: Not getting expected values on the numberBox control when running the flow " + condition + ".");
            currencyBox.AssertUntilTextMatch(currencyBoxValue, "Fail: Not getting expected values on the currencyBox control when running the flow " + condition + ".");
            // Checkbox and date use wait-or-check methods wrapped in Assert, and the current value
            // goes into the message for diagnosis.
            FrameworkUnitTestAssertion.Assert(checkBox.IsCheckBoxValueMatchedWithWait(checkBoxValue), string.Format("Not getting expected values on the checkBox control when running the flow {0}, expected '{1}' but getting: {2}", 
                    condition, checkBoxValue, checkBox.Value));
            FrameworkUnitTestAssertion.Assert(dateTimePicker.DateControl.HasDateTimeValue(expectedDateTime), string.Format("Fail: Not getting expected values on the dateTimePicker control when running the flow {0}, Expected:'{1}' Getting:'{2}'", condition, expectedDateTime, dateTimePicker.DateControl.Value));

            // The selected entity appears in the wizard grid's Name field as the bare name, e.g.
            // "Kawasaki", with no category prefix.
            StringEditor stringEditor = wPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
            FrameworkUnitTestAssertion.Assert(stringEditor.MatchTextWithWait(selectedUserDefinedEntity, 10), "Fail: Not getting expected values on the name field of wizardPropertyGrid control when running the flow " + condition + 
                    ", expected '" + selectedUserDefinedEntity + "', but getting " + stringEditor.Text);
            // Clicking the form's button and waiting for the spinner leaves the home list ready
            // for the caller's next step.
            buttonToClick.Click();
            homePage.WaitUntilSpinnerGone();
        }

        // Opens the data designer from the step's "Data to Create" editor and checks the mapping
        // row for each input by its position.
        private static void CheckValueOnDataDefinationDialog(FlowDesignerPage flowDesigner, string boolValue, string dateTimeValue, string decimalVal, string intVal, string stringVal, string userDefinesType, string condition)
        {
            DataDesignerEditor dataDesignerEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<DataDesignerEditor>("Data to Create");
            DataDesignerPage dataDesignerPage = dataDesignerEditor.OpenDataDesigner();

            // Rows 0, 1, 3 and 4 are expected as Constant mappings holding Boolean, String,
            // Decimal and Int; each failure message shows the actual mapping path.
            FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.MatchSelectedMappingPathValue(0, MappingType.Constant, boolValue), "Fail: Not getting expected value for the Boolean input on the data definition page " + condition + ", expected '" + boolValue + "' but getting " + dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.Constant));
            FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.MatchSelectedMappingPathValue(1, MappingType.Constant, stringVal), "Fail: Not getting expected value for the String input on the data definition page " + condition + ", expected '" + stringVal + "' but getting " + dataDesignerPage.ListView.GetSelectedMappingPath(1, MappingType.Constant));
            FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.MatchSelectedMappingPathValue(3, MappingType.Constant, decimalVal), "Fail: Not getting expected value for the Decimal input on the data definition page " + condition + ", expected '" + decimalVal + "' but getting " + dataDesignerPage.ListView.GetSelectedMappingPath(3, MappingType.Constant));
            FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.MatchSelectedMappingPathValue(4, MappingType.Constant, intVal), "Fail: Not getting expected value for the Int input on the data definition page " + condition + ", expected '" + intVal + "' but getting " + dataDesignerPage.ListView.GetSelectedMappingPath(4, MappingType.Constant));
            // The user-defined type row, at index 5, is matched under the Ignore mapping type
            // rather than Constant.
            FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.MatchSelectedMappingPathValue(5, MappingType.Ignore, userDefinesType), "Fail: Not getting expected value for the UserDefinedTypes input on the data definition page " + condition + ", expected '" + userDefinesType + "' but getting " + dataDesignerPage.ListView.GetSelectedMappingPath(5, MappingType.Ignore));

            // Closes the data designer so the caller can go on using the flow designer's header.
            dataDesignerPage.CloseDesigner(false);
        }
        // Selects the "Create Flow Parameters" step and checks each input's editor in the right
        // sidebar; the caller closes the designer afterwards.
        private static void CheckValuesAtDesigner(FlowDesignerPage flowDesigner, bool boolValue, DateTime dateTimeValue, decimal decimalVal, int intVal, string stringVal, 
            string userDefinesType, string condition)
        {
            // For checking the Stepstab 
            flowDesigner.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
            // Clicking the step loads its properties, and the loading wait must finish before any
            // editor is looked up.
            flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("Create Flow Parameters");
            flowDesigner.RightSideBar.WaitForLoading();
            // Editors are found by data path; Boolean and String are read from their __constant
            // sub-paths, the other inputs from their direct paths.
            BoolEditor boolEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataPath<BoolEditor>("[Inputs,Boolean,Boolean__constant]");
            FrameworkUnitTestAssertion.Assert(boolEditor.IsValueMatchedWithWait(boolValue, 10), "Fail: Not getting value as " + boolValue + " for "
                + "boolean input on the flow designer " + condition + ".");

            //For DecimalEditor      
            DigitsEditor decimalEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataPath<DigitsEditor>("[Inputs,Decimal]");
            // Exact decimal comparison with no retry, unlike the Boolean check, so the value must
            // already be loaded; 3.3M must equal the editor's parsed value.
            FrameworkUnitTestAssertion.Assert(decimalEditor.ValueAsDecimal == decimalVal, string.Format("Fail: Decimal input does not has expected value on the flow designer {0}, expected value as '{1}' but getting '{2}'.",
                condition, decimalVal, decimalEditor.ValueAsDecimal));

            //For IntEditor
            DigitsEditor intDigitEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataPath<DigitsEditor>("[Inputs,Int]");
            FrameworkUnitTestAssertion.Assert(intDigitEditor.ValueAsInt == intVal, string.Format("Fail: Int input does not has expected value on the flow designer {0}, expected value as 'intVal' but getting '{1}'.",condition, intDigitEditor.ValueAsInt));

            //For StringEditor
            var fileNameEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataPath<StringEditor>("[Inputs,String,String__constant]");
            // Read once so the comparison and the failure message use the same text.
            string fileNameVal = fileNameEditor.Text;
            FrameworkUnitTestAssertion.Assert(fileNameVal == stringVal, "Fail: String input does not has expected value on the flow designer " + condition + 
                    ", expected " + stringVal + " value but getting '" + fileNameVal + "'.");

            //For  GridPopupEditor
            var listView = flowDesigner.RightSideBar.Properties.GetEditorByDataPath<GridPopupEditor>("[Inputs,User Defined Types]");
            // Retries for up to ten seconds until the popup editor shows the expected display
            // string, e.g. "[Bikes] Kawasaki".
            FrameworkUnitTestAssertion.Assert(listView.MatchValueWithWait(userDefinesType, 10), "Fail: User Defined Types input does not has expected value on the flow designer "
                + condition + ", expected value as '" + userDefinesType + "' but getting '" + listView.Value + "'");
        }
    }
}
