/*
 * Drives a flow designer page through Selenium to check the input mapping dialog of a flow's "Show
 * Form" step, whose inputs cover many data types. The test opens the dialog and checks its eleven
 * input nodes and their types. It picks a constant mapping for most inputs and enters values for
 * several of them, then confirms with OK. After that it reads the same values back from the
 * designer's properties panel. Finally it debugs the flow and checks that the form controls show
 * those constants. Each phase depends on the state the previous one left in the browser, so the
 * steps must run in this order.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaltaTec.UnitTests;
using Torsanix.UnitTests.Web.PageModels.Dialogs;

namespace Decisions.UnitTests.Web.PageModels.Tests.Form_Controls.Miscellaneous
{
    /// <summary>
    /// Fixture that groups the mapping dialog tests under the "Mapping Dialog" category. It
    /// inherits its setup from BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory("Mapping Dialog")]
    [TestFixture]
    public class MappingDialogTest : BaseUnitTest
    {
        /// <summary>
        /// One long scenario: each mapping is set on the dialog, then checked on the properties
        /// panel, then checked on the running form. The values set early (true, 12.34, the arrays
        /// and 10:20:30) are reused as expected values at the end.
        /// </summary>
        [Test]
        public void InputMappingOfAllDataTypeAsConstantTest()
        {
            // The whole scenario runs inside the lambda, so every page model below is built on the
            // same driver instance that RunTest passes in.
            WebTestRunner.RunTest((driver) =>
            {
                // The header name assertion that follows confirms that these two identifiers
                // opened the flow the rest of the test expects.
                var flowDesignerPage = new FlowDesignerPage(driver, "1fca010b-022c-11ea-9ca2-902b34b3f4ae", "dfdd3fcb-3460-11eb-9b37-0c9d9266b5e4");
                flowDesignerPage.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(flowDesignerPage.Header.DesignerEntityName == "FlowHavingFormWithAllDataTypesOfControls", $"Fail: Correct flow name is not displayed on designer header, expected 'FlowHavingFormWithAllDataTypesOfControls' but getting '{flowDesignerPage.Header.DesignerEntityName}'");

                // Open Show Form step's confige dialog.
                flowDesignerPage.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                // The step explorer must finish loading before the "Show Form" node can be clicked
                // in its tree.
                flowDesignerPage.LeftSideBar.WaitUntilSpinnerGone();
                flowDesignerPage.LeftSideBar.StepExplorer.NodeTree.Click("Show Form");
                flowDesignerPage.RightSideBar.WaitForLoading();
                // The number in the action label is the input count. It must agree with the 11
                // checked by AssertNumberOfInputNodes and with the eleven names listed below.
                FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasActionWithWait("Edit Input Mappings (11)"), "Fail: 'Edit Input Mappings (11)' action is not displayed under properties panel after debugging.");
                flowDesignerPage.RightSideBar.Properties.ClickOnAction("Edit Input Mappings (11)");
                // The dialog model is bound to the designer page and the step name. Every input
                // node call below goes through it until OK closes the dialog.
                var inputMappingDialog = new InputMappingDialog(flowDesignerPage, "Show Form");
                inputMappingDialog.WaitUntilSpinnerGone();
                // Checks the node count separately from the names, so an extra or missing node is
                // reported even if all listed names are present.
                inputMappingDialog.AssertNumberOfInputNodes(11);

                // Asserting details and Setting constant value for the all input nodes.                                                                                               
                var inputNames = new string[] { "Check Box", "Check Box List", "Currency Box", "Date Time Picker", "File Download",
                                                "Image", "selected Check Box List", "selected Simple List", "Simple List", "Text Box",
                                                "Time Picker"};
                // Two of the listed nodes, "selected Check Box List" and "selected Simple List",
                // are only checked for presence and never get a mapping in this test.
                inputMappingDialog.AssertInputNodes(inputNames, "Fail: Not getting correct input nodes on input mapping dialog.");

                #region Check Box input mapping dialog assertion and Setting the constant value by selecting 'Constant' action from mapping.
                inputMappingDialog.AssertInputNodeType("Check Box", "Boolean [System]");
                // Before any mapping is chosen, the dialog shows "Unknown" as the selected mapping
                // type for the node.
                inputMappingDialog.AssertMappingTypeSelectedForInput("Check Box", "Unknown", "Fail: NOt getting correct mapping type as selected for 'Check Box' input node by default.");
                inputMappingDialog.ClickOnInputNodeActionIcon("Check Box");
                // Clicking a node's action icon opens a context menu. A new ContextMenu wraps it
                // each time, which is why every later region builds its own instance.
                var contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after clicking on the 'Check Box' input node action icon.");
                // The offered actions depend on the input's type. Compare this list with the extra
                // "Build Array" and "Join Arrays" entries for the list type and the date entries
                // for DateTime.
                var expectedActions = new string[] { "Clear", "Constant", "Select From Flow", "Null", "Ignore", "Run Converter", "Converters" };
                contextMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected mapping type for 'Check Box' input node", 10);
                contextMenu.ClickOnAction("Constant");
                // Once "Constant" is picked, an editor appears in the dialog's property grid. Its
                // data path is the input name followed by the same name with "__constant"
                // appended. Every later constant editor is located with this pattern.
                var constantCheckBox = inputMappingDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>("[\"Check Box\",\"Check Box__constant\"]");
                constantCheckBox.Value = true;
                // Reads the value back from the editor so a setter that did not take effect fails
                // here rather than later on the properties panel.
                FrameworkUnitTestAssertion.Assert(constantCheckBox.Value, "Fail: CheckBox's constant value is not set to true.");
                #endregion

                #region Currency Box input mapping dialog assertion and Setting the constant value by selecting 'Constant' action from mapping.
                inputMappingDialog.AssertInputNodeType("Currency Box", "Double [System]");
                inputMappingDialog.ClickOnInputNodeActionIcon("Currency Box");
                contextMenu = new ContextMenu(driver);
                contextMenu.ClickOnAction("Constant");
                var ConstantCurrencyInput = inputMappingDialog.PropertyGrid.GetEditorByDataPath<DigitsEditor>("[\"Currency Box\",\"Currency Box__constant\"]");
                // The value is a decimal literal, so the equality checks here and after OK and
                // debugging compare exactly 12.34, with no floating point tolerance.
                ConstantCurrencyInput.ValueAsDecimal = 12.34m;
                var EnteredCurrency = ConstantCurrencyInput.ValueAsDecimal;
                FrameworkUnitTestAssertion.Assert(EnteredCurrency == 12.34m, $"Fail: Currency Box's constant value does not has expected value, expected value as '12.34' but getting '{EnteredCurrency}'.");
                #endregion

                #region Date Time Picker input mapping dialog assertion and Setting the constant value by selecting 'Constant' action from mapping.
                inputMappingDialog.AssertInputNodeType("Date Time Picker", "DateTime [System]");
                inputMappingDialog.ClickOnInputNodeActionIcon("Date Time Picker");
                contextMenu = new ContextMenu(driver);
                expectedActions = new string[] { "Clear", "Constant Date", "Constant Date and Time", "Select From Flow", "Null", "Ignore", "Run Converter", "Compute Date", "Current Date Time", "Converters" };
                contextMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected mapping type for 'Date Time Picker' input node", 10);
                // For DateTime the menu offers separate "Constant Date" and "Constant Date and
                // Time" actions. Only the mapping type is chosen here; no date value is entered,
                // and the later checks do not cover this input.
                contextMenu.ClickOnAction("Constant Date and Time");
                #endregion

                #region File Download input mapping dialog assertions and Setting the constant value by selecting 'Constant' action from mapping.
                inputMappingDialog.AssertInputNodeType("File Download", "FileData [TorveNor.Data.DataTypes]");
                inputMappingDialog.ClickOnInputNodeActionIcon("File Download");
                contextMenu = new ContextMenu(driver);
                contextMenu.ClickOnAction("Constant");

                // Only the editor's presence is checked for the FileData input; no file is
                // supplied.
                var isEditorVisible = inputMappingDialog.PropertyGrid.HasEditorByPathWithWait("[\"File Download\",\"File Download__constant\"]", 5);
                FrameworkUnitTestAssertion.Assert(isEditorVisible, "Fail: File Download's _constant editor is not displayed.");
                #endregion

                #region Check Box List input mapping dialog assertions and Setting the constant value by selecting 'Constant' action from mapping.
                inputMappingDialog.AssertInputNodeType("Check Box List", "List of Int32 [System]");
                inputMappingDialog.ClickOnInputNodeActionIcon("Check Box List");
                contextMenu = new ContextMenu(driver);
                expectedActions = new string[] { "Clear", "Constant", "Select From Flow", "Null", "Ignore", "Build Array", "Join Arrays", "Run Converter", "Converters" };
                contextMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected mapping type for 'Check Box List' input node", 10);
                contextMenu.ClickOnAction("Constant");
                var constantTextCheckBoxArrayEditor = inputMappingDialog.PropertyGrid.GetEditorByDataPath<NumericArrayEditor>("[\"Check Box List\",\"Check Box List__constant\"]");
                // The input's type is List of Int32, but the numeric array editor takes doubles.
                // Whole numbers are used, so on the form 1234d shows as the checkbox label "1234",
                // as asserted after debugging.
                double[] enteredValue = { 1234d, 5678d, 90d };
                constantTextCheckBoxArrayEditor.Text = enteredValue;
                // HasExpectedValues compares the editor's current numbers with the array just
                // written. The failure message joins both lists for comparison.
                FrameworkUnitTestAssertion.Assert(constantTextCheckBoxArrayEditor.HasExpectedValues(enteredValue), $"Fail: Check Box List's constant numeric array editor does not has expected value, expected '{string.Join(", ", enteredValue)}' but getting '{string.Join((", "), constantTextCheckBoxArrayEditor.Text)}'.");
                #endregion

                #region Simple List input mapping dialog assertions and Setting the constant value by selecting 'Constant' action from mapping.
                inputMappingDialog.AssertInputNodeType("Simple List", "List of String [System]");
                inputMappingDialog.ClickOnInputNodeActionIcon("Simple List");
                contextMenu = new ContextMenu(driver);
                contextMenu.ClickOnAction("Constant");
                var simpleListConstant = inputMappingDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>("[\"Simple List\",\"Simple List__constant\"]");
                var ExpectedSimpleListItems = new string[] { "Low", "Medium", "High" };
                simpleListConstant.Text = ExpectedSimpleListItems;
                // SequenceEqual is order sensitive, so "Low", "Medium", "High" must come back in
                // exactly that order.
                var actualValue = simpleListConstant.Text;
                FrameworkUnitTestAssertion.Assert(actualValue.SequenceEqual(ExpectedSimpleListItems), $"Fail: Simple List's constant string array editor does not has expected value, expected '{string.Join(", ", ExpectedSimpleListItems)}' but getting '{string.Join(", ", actualValue)}'.");
                #endregion

                #region Text Box input mapping dialog assertions and Setting the constant value by selecting 'Constant' action from mapping.
                inputMappingDialog.AssertInputNodeType("Text Box", "String [System]");
                inputMappingDialog.ClickOnInputNodeActionIcon("Text Box");
                contextMenu = new ContextMenu(driver);
                contextMenu.ClickOnAction("Constant");
                var textBoxConstant = inputMappingDialog.PropertyGrid.GetEditorByDataPath<SuggestStringEditor>("[\"Text Box\",\"Text Box__constant\"]");
                #endregion

                #region Time Picker input mapping dialog assertions and Setting the constant value by selecting 'Constant' action from mapping.
                inputMappingDialog.AssertInputNodeType("Time Picker", "TimeSpan [System]");
                inputMappingDialog.ClickOnInputNodeActionIcon("Time Picker");
                contextMenu = new ContextMenu(driver);
                contextMenu.ClickOnAction("Constant");
                var timeInput = inputMappingDialog.PropertyGrid.GetEditorByDataPath<TimespanEditor>("[\"Time Picker\",\"Time Picker__constant\"]");
                // Holds 10 hours, 20 minutes and 30 seconds. It is used only as the expected value
                // for the form's time picker at the end, while the editor below is filled one part
                // at a time.
                TimeSpan cs = new TimeSpan(10, 20, 30);
                // The minutes, hours and seconds fields of the timespan editor are set separately.
                // Each field is read back right after it is written, before the next one is
                // touched.
                timeInput.TimeSpan.Minutes = 20;
                var selectedVal = timeInput.TimeSpan.Minutes;
                FrameworkUnitTestAssertion.Assert(selectedVal == 20, $"Fail: Time picker's minutes input doesn't has the entered value on the mapping dialog, expected value as '20' but getting '{selectedVal}'.");
                timeInput.TimeSpan.Hours = 10;
                selectedVal = timeInput.TimeSpan.Hours;
                FrameworkUnitTestAssertion.Assert(selectedVal == 10, $"Fail: Time picker's hours input doesn't has the entered value on the mapping dialog, expected value as '10' but getting '{selectedVal}'.");
                timeInput.TimeSpan.Seconds = 30;
                selectedVal = timeInput.TimeSpan.Seconds;
                FrameworkUnitTestAssertion.Assert(selectedVal == 30, $"Fail:Time picker's days input doesn't has the entered value on the mapping dialog, when entered value as '30' but getting '{selectedVal}'.");
                #endregion          

                #region Image input mapping dialog assertions and Setting the constant value by selecting 'Constant' action from mapping.
                // Byte arrays are listed as "List of Byte". Only the presence of the constant
                // editor is checked, with no content entered.
                inputMappingDialog.AssertInputNodeType("Image", "List of Byte [System]");
                inputMappingDialog.ClickOnInputNodeActionIcon("Image");
                contextMenu = new ContextMenu(driver);
                contextMenu.ClickOnAction("Constant");
                // This path is written without the inner quotes used by the other dialog paths.
                FrameworkUnitTestAssertion.Assert(inputMappingDialog.PropertyGrid.HasEditorByPathWithWait("[Image,Image__constant]"), "Fail: Not getting correct editor for 'List of Byte' type input on the 'Input Mapping' dialog.");
                #endregion

                // OK commits all constant mappings chosen above. The properties panel checks that
                // follow only pass if the dialog saved them.
                inputMappingDialog.OK();
                // The dialog must be closed before the right sidebar is read, since the same
                // editors are looked up there next.
                FrameworkUnitTestAssertion.Assert(inputMappingDialog.IsDialogClosed(), "Fail: Input mapping dialog does not get closed after clicking on the 'OK' button.");

                #region Verify changes after getting selecting constant mapping for the inputs through mapping dialog.
                // The properties panel reloads after the dialog closes; reading editors before
                // that could find stale or missing ones.
                flowDesignerPage.RightSideBar.WaitForLoading();
                // On the properties panel the paths start with an "Inputs" segment. Scalar inputs
                // keep the "__constant" segment, while the list inputs below are addressed by the
                // input name alone.
                constantCheckBox = flowDesignerPage.RightSideBar.Properties.GetEditorByDataPath<BoolEditor>("[Inputs,Check Box,Check Box__constant]");
                // IsValueMatchedWithWait allows the panel time to show the committed value rather
                // than reading it once.
                FrameworkUnitTestAssertion.Assert(constantCheckBox.IsValueMatchedWithWait(true), $"Fail: Not getting value as true for check box input on the flow designer after passing value to it on the mapping dialog.");
                constantTextCheckBoxArrayEditor = flowDesignerPage.RightSideBar.Properties.GetEditorByDataPath<NumericArrayEditor>("[Inputs,Check Box List]");
                FrameworkUnitTestAssertion.Assert(constantTextCheckBoxArrayEditor.HasExpectedValues(enteredValue), $"Fail: Check Box List input does not has expected value on the flow designer after passing value to it on the mapping dialog, expected '{string.Join(", ", enteredValue)}' but getting '{string.Join((", "), constantTextCheckBoxArrayEditor.Text)}'.");
                ConstantCurrencyInput = flowDesignerPage.RightSideBar.Properties.GetEditorByDataPath<DigitsEditor>("[Inputs,Currency Box,Currency Box__constant]");
                EnteredCurrency = ConstantCurrencyInput.ValueAsDecimal;
                FrameworkUnitTestAssertion.Assert(EnteredCurrency == 12.34m, $"Fail: Currency Box's input does not has expected value on the flow designer after passing value to it on the mapping dialog, expected value as '12.34' but getting '{EnteredCurrency}'.");
                simpleListConstant = flowDesignerPage.RightSideBar.Properties.GetEditorByDataPath<StringArrayEditor>("[Inputs,Simple List]");
                actualValue = simpleListConstant.Text;
                FrameworkUnitTestAssertion.Assert(actualValue.SequenceEqual(ExpectedSimpleListItems), $"Fail: Simple List's input does not has expected value on the flow designer after passing value to it on the mapping dialog, expected '{string.Join(", ", ExpectedSimpleListItems)}' but getting '{string.Join(", ", actualValue)}'.");
                timeInput = flowDesignerPage.RightSideBar.Properties.GetEditorByDataPath<TimespanEditor>("[Inputs,Time Picker,Time Picker__constant]");
                // The expected string is a zero followed by the 10, 20 and 30 entered on the
                // dialog, so it checks all three fields together.
                timeInput.TimeSpan.AssertSelectedTime("0:10:20:30", "Fail: Time picker's hours input doesn't has expected value on the flow designer after passing value to it on the mapping dialog.");
                #endregion

                #region Verify changes in flow after debugging by getting input passed as constant through mapping.
                // The image constant is again checked only for editor presence before debugging
                // starts.
                FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs,Image,Image__constant]"), "Fail: Not getting correct editor for image' mapping on the flow designer, after selecting constant mapping for it on the 'Input Mapping' dialog.");
                // Debugging runs the flow, so the constants now have to reach the form that the
                // "Show Form" step displays.
                flowDesignerPage.Header.Debug();
                flowDesignerPage.WaitUntilSpinnerGone();
                var debugDialog = new DebugDialog(flowDesignerPage, "FlowHavingFormWithAllDataTypesOfControls");
                // Starting the debug session brings up the form. FormDialog below wraps it, and
                // its controls are fetched by component ID.
                debugDialog.StartDebugging();
                var formDialog = new FormDialog(flowDesignerPage);
                var silverTextBox = formDialog.GetComponentByID<SilverTextBox>("0c166abf-2ac8-4283-a140-9f81b9ecb532");
                var silverList = formDialog.GetComponentByID<SilverList>("e8b12ea7-e152-4460-b21c-a3acd3cf7592");
                var silverCheckBoxList = formDialog.GetComponentByID<SilverCheckBoxList>("9a5c1e23-7150-480d-a3cd-5cf1b0bf8496");
                var silverCurrencyBox = formDialog.GetComponentByID<SilverCurrencyBox>("46e91e87-d9cd-4e71-a0da-9b5d8c4c17ff");
                var silverCheckBox = formDialog.GetComponentByID<SilverCheckBox>("33f5ee58-b929-4fc9-bdd6-57b8a9210d18");
                // The date time picker is fetched with the other controls, but none of the
                // following checks read its value.
                SilverDateTimePicker silverdateTimePicker = formDialog.GetComponentByID<SilverDateTimePicker>("bab0e469-3054-4c68-b6dd-f42deb642873");
                var silverTimePicker = formDialog.GetComponentByID<SilverTimePicker>("d08c067d-f2ea-4202-a4e1-8bf8b14dcdd8");
                // The list control must contain the same three strings entered in the Simple List
                // constant editor.
                FrameworkUnitTestAssertion.Assert(silverList.IsInList(new string[] { "Low", "Medium", "High" }), $"Fail: List box does not has given input value after debugging flow when selected mapping type as constant, expected 'Low', 'Medium', 'High' but getting '{string.Join(", ", silverList.GetListItems())}'");
                // Checkbox labels are compared as strings, which is why the doubles 1234, 5678 and
                // 90 appear here as "1234", "5678" and "90".
                FrameworkUnitTestAssertion.Assert(silverCheckBoxList.HasCheckBoxes(new string[] { "1234", "5678", "90" }), $"Fail: silverCheckBoxList does not has given list of values after debugging flow when selected mapping type as constant, actual:{string.Join(",", silverCheckBoxList.AllCheckBoxes)}, expected:${string.Join(",", enteredValue)}");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBox.ValueAsDecimal == 12.34m, $"Fail: silverCurrencyBox does not has given value after debugging flow when selected mapping type as constant, Expected 12.34 received {silverCurrencyBox.ValueAsDecimal}");
                FrameworkUnitTestAssertion.Assert(silverCheckBox.Value == true, $"Fail: silverCheckBox does not has given value after debugging flow when selected mapping type as constant, expected 'True' but getting '{silverCheckBox.Value}'");
                // Compares the running form's time picker with the 10:20:30 value held in cs. The
                // constant therefore has to survive the dialog, the properties panel and the debug
                // run.
                silverTimePicker.AssertSelectedTime(cs, "Fail: silverTimePicker does not has given value after debugging flow when selected mapping type as constant");
                #endregion
            });
        }
    }
}
