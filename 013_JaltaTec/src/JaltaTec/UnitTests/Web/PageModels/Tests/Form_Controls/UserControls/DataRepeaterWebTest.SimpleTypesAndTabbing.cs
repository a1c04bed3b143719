/*
 * Browser tests for the data repeater control; each test runs inside WebTestRunner.RunTest, which
 * passes a driver to the test body. Each test opens a flow or page by a fixed ID and waits for a
 * spinner. It then finds repeaters, and the controls inside them, by component ID plus a row
 * index, where index 0 is the first row. Actions such as clicks, focus, typing and tabbing are
 * each followed by FrameworkUnitTestAssertion checks on row counts, focus, enabled state, row
 * highlight or displayed text. Those checks use waiting helpers, so they tolerate a late repaint.
 * Rows must exist before their controls are looked up, and forms are submitted last so the next
 * page's outputs can be read.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System.Globalization;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [TestFixture]
    public partial class DataRepeaterWebTest : BaseUnitTest
    {
        /// <summary>
        /// Culture used only to parse the date label text in SimpleTypesTest, so the parse reads
        /// month-first text the same way whatever the test machine's current culture is.
        /// </summary>
        private const string Default_Culture = "en-US";

        /// <summary>
        /// Two data repeaters of the same type sit in one flow run part; each gets its own add,
        /// focus and remove cycle, run one repeater after the other, so the second cycle starts
        /// with the first repeater back at one row.
        /// </summary>
        [Test]
        public void DataRepeaterOnFlowRunPart()
        {
            // The whole scenario runs inside this callback; every page object below is built from
            // the driver it receives.
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, "20360727-946a-11e7-9c78-fcaa149e83d6", "FlowRunPartWithDataRepeaterOfSameType");
                // Waits up to five seconds for the portal spinner before any lookup, so components
                // are not searched while the page is still loading.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The repeaters and their buttons below are all looked up inside this part rather
                // than on the whole page.
                var flowRunSilverPart = homePage.GetComponentByID<FlowRunSilverPart>("54c6ffef-8e72-4984-aafe-c6a192408b69");
                var firstDataRepeater = flowRunSilverPart.GetComponentByID<DataRepeater>("90b33faf-75fd-406c-94c9-2bde65d7df57");
                var firstDataRepeaterAddButton = flowRunSilverPart.GetComponentByID<DataRepeaterAddButton>("81500d9d-db0c-47ff-acb7-45c08dc50366");
                var firstDataRepeaterRemoveButton = flowRunSilverPart.GetComponentByID<DataRepeaterRemoveButton>("7502a8ca-4fd7-4e36-a3bc-55b79af32f67");

                var secondDataRepeater = flowRunSilverPart.GetComponentByID<DataRepeater>("fcab241e-1bc1-4216-b4e2-aeea99b3cf0f");
                var secondDataRepeaterAddButton = flowRunSilverPart.GetComponentByID<DataRepeaterAddButton>("d6bafdbc-36b7-408b-b0fa-1aa1b245616c");
                var secondDataRepeaterRemoveButton = flowRunSilverPart.GetComponentByID<DataRepeaterRemoveButton>("9dc8a03d-d7ea-4ef1-bb19-18d15e9890be");

                ////clicked on the first data repeater add button and add new item row 
                firstDataRepeaterAddButton.Click();
                // The expected count of 2 assumes the repeater starts with one row. The count in
                // the message is read after MatchRowCountWithWait returns, because C# evaluates
                // arguments left to right, so a failure reports the count seen once the
                // four-second wait ended.
                FrameworkUnitTestAssertion.Assert(
                    firstDataRepeater.MatchRowCountWithWait(2,
                        TimeSpan.FromSeconds(4)),
                    $"New row is not added on the first data repeater when clicked on the data repeater add button. Row count - Expected: '2' but Getting: '{firstDataRepeater.GetAllItems().Count()}'");

                //// active a textbox on first data repeater
                var secondRowFirstDataRepeaterTextbox = firstDataRepeater.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
                // Row index 1 is the row just added; focusing its textbox selects that row before
                // remove is clicked, and the check after the click looks only at the count going
                // from 2 back to 1.
                secondRowFirstDataRepeaterTextbox.SetFocus();
                // Focus is asserted before the remove click, so a failed removal below cannot be
                // caused by the row never getting focus.
                FrameworkUnitTestAssertion.Assert(
                    secondRowFirstDataRepeaterTextbox.IsActiveWithWait(TimeSpan.FromSeconds(2)),
                    $"Second row textbox on first data repeater does not get active after focusing on it");

                //// clicked on the first data repeater remove button and remove selected row
                firstDataRepeaterRemoveButton.Click();
                FrameworkUnitTestAssertion.Assert(
                    firstDataRepeater.MatchRowCountWithWait(1,
                        TimeSpan.FromSeconds(4)),
                    $"Selected row is not removed from the first data repeater when clicked on the data repeater remove button. Row count - Expected: '1' but Getting: '{firstDataRepeater.GetAllItems().Count()}'");

                //// clicked on the data repeater add button and add new item row where both data repeater are of same type
                secondDataRepeaterAddButton.Click();
                // Same add check as on the first repeater: one existing row plus the added one
                // makes 2, waited for up to four seconds.
                FrameworkUnitTestAssertion.Assert(
                    secondDataRepeater.MatchRowCountWithWait(2,
                        TimeSpan.FromSeconds(4)),
                    $"New row is not added on the second data repeater when clicked on the data repeater add button where both data repeater are of same type. Row count - Expected: '2' but Getting: '{secondDataRepeater.GetAllItems().Count()}'");

                ////active a textbox on second data repeater where both data repeat are of same type
                var secondRowSecondDataRepeaterTextbox = secondDataRepeater.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
                // The textbox was found with the same ID as in the first repeater; because the
                // lookup ran on secondDataRepeater, this focuses a row in the second repeater.
                secondRowSecondDataRepeaterTextbox.SetFocus();
                FrameworkUnitTestAssertion.Assert(
                    secondRowSecondDataRepeaterTextbox.IsActiveWithWait(TimeSpan.FromSeconds(2)),
                    $"Second row textbox on second data repeater does not get active after focusing on it");

                ////clicked on second data repeater remove button and remove selected row where both data repeater are of same type
                secondDataRepeaterRemoveButton.Click();
                // Leaves the second repeater at one row; nothing after this re-checks the first
                // repeater.
                FrameworkUnitTestAssertion.Assert(
                    secondDataRepeater.MatchRowCountWithWait(1,
                        TimeSpan.FromSeconds(4)),
                    $"Selected row is not removed from the second data repeater when clicked on the data repeater remove butto nwhere both data repeater are of same type. Row count - Expected: '1' but Getting: '{secondDataRepeater.GetAllItems().Count()}'");
            });
        }

        /// <summary>
        /// Four repeaters, one each for date-time, text, boolean and integer values, are checked
        /// for their preset first-row values. Three of them are then edited, and after submit the
        /// edited values are read back from output controls.
        /// </summary>
        [Test]
        public void SimpleTypesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opened by flow ID; WaitUntilSpinnerGone is called before any component lookup
                // and again after submit.
                var flowPage = new RunFlowPage(driver, "5217aaba-c588-11e9-a3b0-902b34bb47a3");
                flowPage.WaitUntilSpinnerGone();
                var dateTimeDataRepeater = flowPage.GetComponentByID<DataRepeater>("ce3f2340-89ba-476c-ae9a-d1cb38095b07");
                var textDataRepeater = flowPage.GetComponentByID<DataRepeater>("7eae6a17-297d-4006-8cb6-51c0a0a7fa2d");
                var boolDataRepeater = flowPage.GetComponentByID<DataRepeater>("673affe6-78f2-4e1d-bbc2-f962fa6d9a61");
                var numberDataRepeater = flowPage.GetComponentByID<DataRepeater>("edea977c-9088-42e7-8a47-52eba64bd543");
                var submitButton = flowPage.GetComponentByID<SilverButton>("8182b350-3331-43c9-ba7e-f9140a740080");

                // Each repeater must be loaded before its row-0 controls are looked up below.
                FrameworkUnitTestAssertion.Assert(dateTimeDataRepeater.IsLoaded, $"Fail: Data repeater with date time type is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(textDataRepeater.IsLoaded, $"Fail: Data repeater with string type is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(boolDataRepeater.IsLoaded, $"Fail: Data repeater with boolean type is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(numberDataRepeater.IsLoaded, $"Fail: Data repeater with integer type is not loaded on form load");

                //Data repeater with date time type control
                var firstRowDateTimeControl = dateTimeDataRepeater.GetComponentByID<SilverDateTimePicker>("55363447-4711-44c7-9e82-bccebb264b16", 0);
                var firstRowLabelDateTime = dateTimeDataRepeater.GetComponentByID<SilverLabel>("fe334d63-7283-48c0-8aa9-14180a55e528", 0);

                //Data repeater with text control
                var firstRowTextControl = textDataRepeater.GetComponentByID<SilverTextBox>("37c7f5a4-13d5-4fe3-abdc-df0d0bf1e6b4", 0);
                var firstRowLabelText = textDataRepeater.GetComponentByID<SilverLabel>("a254b215-5182-4894-b33b-a78986da289e", 0);

                //Data repeater with boolean control
                var firstRowBoolControl = boolDataRepeater.GetComponentByID<SilverCheckBox>("b9996bf0-9a06-4957-86d5-e055aad13e40", 0);
                var firstRowLabelBool = boolDataRepeater.GetComponentByID<SilverLabel>("0cec032c-404c-4cea-839e-9951a54c5833", 0);

                //Data repeater with integer control
                var firstRowNumberControl = numberDataRepeater.GetComponentByID<SilverNumberBox>("53d9f84d-9c3b-45b4-aa86-b43190447d3d", 0);
                var firstRowLabelNumber = numberDataRepeater.GetComponentByID<SilverLabel>("082ed8df-3fae-43b6-9eec-101a743dcaa2", 0);

                // Only row index 0 is used. Each type has an edit control and a label showing the
                // same value, and both must be loaded before values are compared.
                FrameworkUnitTestAssertion.Assert(firstRowDateTimeControl.IsLoaded, $"Fail: Datetime picker is not loaded on data repeater first row");
                FrameworkUnitTestAssertion.Assert(firstRowLabelDateTime.IsLoaded, $"Fail: Label is not loaded on data repeater first row");
                FrameworkUnitTestAssertion.Assert(firstRowTextControl.IsLoaded, $"Fail: Textbox is not loaded on data repeater first row");
                FrameworkUnitTestAssertion.Assert(firstRowLabelText.IsLoaded, $"Fail: Label is not loaded on data repeater first row");
                FrameworkUnitTestAssertion.Assert(firstRowBoolControl.IsLoaded, $"Fail: Checkbox is not loaded on data repeater first row");
                FrameworkUnitTestAssertion.Assert(firstRowLabelBool.IsLoaded, $"Fail: Label is not loaded on data repeater first row");
                FrameworkUnitTestAssertion.Assert(firstRowNumberControl.IsLoaded, $"Fail: Numberbox is not loaded on data repeater first row");
                FrameworkUnitTestAssertion.Assert(firstRowLabelNumber.IsLoaded, $"Fail: Label is not loaded on data repeater first row");

                //Fill data
                DateTime expectedDateTime = new DateTime(2018, 3, 23, 0, 0, 0);
                // The picker must already hold expectedDateTime, which has a zero time of day.
                FrameworkUnitTestAssertion.Assert(firstRowDateTimeControl.DateControl.HasDateTimeValue(expectedDateTime), $"Fail: DateTime value does not matched. Expected DateTime:'{expectedDateTime}' Getting:'{firstRowDateTimeControl.DateControl.Value}'");
                var dateText = firstRowLabelDateTime.Text;
                // The label text is parsed with en-US rules, so it must be month-first. A
                // day-first text whose day is above 12 would make DateTime.Parse throw
                // FormatException instead of failing the assertion, and a text with no time part
                // parses to midnight.
                DateTime actualDateTimeVal = DateTime.Parse(dateText, new CultureInfo(Default_Culture));
                // DateTime.Equals compares ticks, so a label carrying any time of day other than
                // midnight fails here.
                FrameworkUnitTestAssertion.Assert(DateTime.Equals(expectedDateTime, actualDateTimeVal), $"Fail: DateTime value does not matched on label. Expected DateTime:'{expectedDateTime}' Getting:'{actualDateTimeVal}'");

                // Both the textbox and its label must show the preset value before the text is
                // changed. The new value "admin" is not checked on this form, only in the output
                // after submit.
                firstRowTextControl.AssertUntilTextMatch("Decisions", $"Textbox value does not matched");
                firstRowLabelText.AssertUntilTextMatch("Decisions", $"Textbox label value does not matched");
                firstRowTextControl.Text = "admin";

                //Fill integer value
                FrameworkUnitTestAssertion.Assert(firstRowNumberControl.IsIntValueMatched(12), "Number-box value does not matched");
                // The label shows the preset 12 as text; the new value 22 set next is verified
                // only through the number output after submit.
                firstRowLabelNumber.AssertUntilTextMatch("12", "Numberbox label value does not matched");
                firstRowNumberControl.ValueAsInt = 22;

                //Fill boolean value
                FrameworkUnitTestAssertion.Assert(firstRowBoolControl.Value == true, $"Fail: Checkbox value does not matched, Expected: 'true' but Actual: {firstRowBoolControl.Value}");
                // A true value shows on the label as "True", the same casing as .NET's bool text.
                // After the checkbox is cleared, the output is expected to read "False".
                firstRowLabelBool.AssertUntilTextMatch("True", "Label Boolean value does not matched");
                firstRowBoolControl.Value = false;

                //Submit the form
                submitButton.Click();
                // Waits for the post to finish before reading outputs. The date repeater is not
                // edited and has no output checked.
                flowPage.WaitUntilSpinnerGone();

                //Outputs displaying the correct values after form submit
                var textboxOutput = flowPage.GetComponentByID<SilverTextBox>("59ddfb7b-5236-447e-b52d-b6f90b1a1b69");
                // Outputs are looked up only after the wait because they show the state after
                // submit; the boolean output is a textbox, so its value is compared as text.
                var numberOutput = flowPage.GetComponentByID<SilverNumberBox>("b9a6dcca-4a19-4f22-94f3-8eb14155584f");
                var booleanOutput = flowPage.GetComponentByID<SilverTextBox>("cdbd5146-e661-4a70-b607-b7abc367c1f9");

                // Each expected text mirrors an edit above: "admin" from the textbox, "22" from
                // ValueAsInt, and "False" from clearing the checkbox.
                textboxOutput.AssertUntilTextMatch("admin", "Simple Types - Correct value is not displaying in output after submitting the form");
                numberOutput.AssertUntilTextMatch("22", "Simple Types - Correct value is not displaying in output after submitting the form");
                booleanOutput.AssertUntilTextMatch("False", "Simple Types - Correct value is not displaying in output after submitting the form");
            });
        }

        /// <summary>
        /// Checks that focus and the selected-row highlight survive data flow repaints triggered by
        /// option changes. It also checks that Tab moves from each row's options list to the next,
        /// then to the submit button and back to the first row's list.
        /// </summary>
        [Test]
        public void TabbingTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var flowPage = new RunFlowPage(driver, "42b1c528-426b-11ea-9ed8-902b34b80ee3");
                // Called without a timeout here, unlike the five-second call in
                // DataRepeaterOnFlowRunPart.
                flowPage.WaitForPortalSpinner();
                var dataRepeater = flowPage.GetComponentByID<DataRepeater>("728b7e83-feef-4d60-91d3-3294d5085720");
                // Row-0 controls can be fetched now; rows 1 and 2 appear only after later option
                // changes, so their controls are looked up after those waits.
                var questionTextbox = dataRepeater.GetComponentByID<SilverTextBox>("738e8886-61af-451e-9d1f-396658803914", 0);
                var optionsControl = dataRepeater.GetComponentByID<SilverCheckBoxList>("2c142e93-43f3-4c2b-a2ab-2f9c7cd33342", 0);
                var submitButton = flowPage.GetComponentByID<SilverButton>("ce240279-c8ec-4e68-aaf9-d5838d7912a4");

                FrameworkUnitTestAssertion.Assert(dataRepeater.IsLoaded, $"Data Repeater is loaded on form");
                // The question textbox is expected to be disabled and the options list focused on
                // load; the tab chain checked below passes only through options lists and the
                // submit button.
                FrameworkUnitTestAssertion.Assert(questionTextbox.IsDisabledWithWait(), $"Fail: 'Question' textbox does not disabled initially.");
                FrameworkUnitTestAssertion.Assert(optionsControl.IsActiveWithWait(), "Fail: 'Option' radio button list does not active on form load");
                // IsRowSelected takes a colour string and a row index; every selection check in
                // this test passes the same string, so a change to the highlight style means
                // changing each call.
                FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 0), $"Fail: Data Repeater first row should be selected on form load");
                //Select the option-1
                optionsControl.Selected = new[] { "1" };
                // Choosing option 1 in row 0 triggers a data flow refresh. After the spinner
                // clears, a row at index 1 is looked up, so the count is expected to go from 1 to
                // 2.
                flowPage.WaitUntilSpinnerGone();

                var newRow1Textbox = dataRepeater.GetComponentByID<SilverTextBox>("738e8886-61af-451e-9d1f-396658803914", 1);
                var newRow1OptionsControl = dataRepeater.GetComponentByID<SilverCheckBoxList>("2c142e93-43f3-4c2b-a2ab-2f9c7cd33342", 1);
                // After the repaint, focus and the highlight must still be on row 0 and not lost
                // to the refresh.
                FrameworkUnitTestAssertion.Assert(optionsControl.IsActiveWithWait(), $"Fail: Focus is lost from 'Options' checkboxlist after data flow refreshes list on value change");
                FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 0), $"Fail: Data Repeater first row should be selected when repaint data repeater via dataflow");

                //Tab out from Options checkbox list
                optionsControl.Tabout();
                // Tab from row 0's list must land on row 1's list, and the highlight moves with it
                // to index 1.
                FrameworkUnitTestAssertion.Assert(newRow1OptionsControl.IsActiveWithWait(), "Fail: Second Options does not have focus on it after tabbing from the First Options.");
                FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 1), $"Fail: Data Repeater second row should be selected when repaint data repeater via dataflow");
               
                //Uncheck all options
                newRow1OptionsControl.Uncheck(new[] {"1" });
                // Unchecking option 1 in row 1 triggers another refresh, after which a row at
                // index 2 is looked up, so the repeater is expected to hold three rows.
                flowPage.WaitUntilSpinnerGone();
                var newRow2Textbox = dataRepeater.GetComponentByID<SilverTextBox>("738e8886-61af-451e-9d1f-396658803914", 2);
                var newRow2OptionsControl = dataRepeater.GetComponentByID<SilverCheckBoxList>("2c142e93-43f3-4c2b-a2ab-2f9c7cd33342", 2);
                // As after the first refresh, focus and highlight must stay on the row that was
                // edited, here index 1.
                FrameworkUnitTestAssertion.Assert(newRow1OptionsControl.IsActiveWithWait(), $"Fail: Focus is lost from 'Options' checkboxlist after data flow refreshes list on value change");
                FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 1), $"Fail: Data Repeater second row should be selected when repaint data repeater via dataflow");

                //Tab out from the options checkbox list
                newRow1OptionsControl.Tabout();
                // Same tab check one row further: focus and highlight move to index 2.
                FrameworkUnitTestAssertion.Assert(newRow2OptionsControl.IsActiveWithWait(), "Fail: Second Options does not have focus on it after tabbing from the First Options.");
                FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 2), $"Fail: Data Repeater third row should be selected when repaint data repeater via dataflow");

                //Tab out from second options checkbox list
                newRow2OptionsControl.Tabout();
                // Tab from the last row's list leaves the repeater and lands on the submit button.
                FrameworkUnitTestAssertion.Assert(submitButton.IsActiveWithWait(), "Fail: Submit button does not have focus on it after tabbing from the Third Options.");

                //Tab out from the submit button
                submitButton.Tabout();
                // Tab from the submit button wraps back to row 0's options list, closing the tab
                // cycle.
                FrameworkUnitTestAssertion.Assert(optionsControl.IsActiveWithWait(), "Fail: First Options does not have focus on it after tabbing from the Submit button.");

                //Click on submit button
                submitButton.Click();
            });
        }

        /// <summary>
        /// Uses a repeater whose row holds a textbox and a JS-based data component. It checks
        /// preset values, add and remove, a value the component builds from the textbox, and a rule
        /// that disables the component. It then checks the values carried to the next form after
        /// submit.
        /// </summary>
        [Test]
        public void DataRepeaterWithJSControlTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This test waits on WaitForPortalSpinner before lookups and on WaitForFormSubmit
                // after submit, not on WaitUntilSpinnerGone.
                var flowPage = new RunFlowPage(driver, "b53b9a33-36c5-11ea-9c34-a253c4b42d0d");
                flowPage.WaitForPortalSpinner();
                var dataRepeater = flowPage.GetComponentByID<DataRepeater>("aecb3a98-ced1-4a13-9975-c021d2bd3440");
                var submitButton = flowPage.GetComponentByID<SilverButton>("666b4905-c61b-4638-b7a9-c300a3117b36");

                FrameworkUnitTestAssertion.Assert(dataRepeater.IsLoaded, $"Data Repeater with name: dataRepeaterWithJSControl does not loaded on form");

                var firstNameTextbox = dataRepeater.GetComponentByID<SilverTextBox>("f3105982-6817-4fef-a973-cf2da44d417f", 0);
                // Both row-0 controls are looked up before the add and remove clicks and are
                // reused after them.
                var jsComponent = dataRepeater.GetComponentByID<JSBasedFormDataComponent>("0c5d5637-984c-48c8-808e-7a261641ad60", 0);
                FrameworkUnitTestAssertion.Assert(firstNameTextbox.IsLoaded, "TextBox is not loaded in data repeater");
                FrameworkUnitTestAssertion.Assert(jsComponent.IsLoaded, "JS data control does not loaded in data repeater");

                // The add and remove buttons are found on the page, not inside the repeater as the
                // row controls are.
                var dataRepeaterAddButton = flowPage.GetComponentByID<DataRepeaterAddButton>("cd39bb3d-a6c3-4e03-96cf-e8c0bfded262");
                var dataRepeaterRemoveButton = flowPage.GetComponentByID<DataRepeaterRemoveButton>("664352d9-1b01-4fbc-be6a-6048302fc412");
                FrameworkUnitTestAssertion.Assert(dataRepeaterAddButton.IsLoaded, "DataRepeaterAddButton is not loaded in data repeater");
                FrameworkUnitTestAssertion.Assert(dataRepeaterRemoveButton.IsLoaded, "DataRepeaterRemoveButton is not loaded in data repeater");

                // Preset values: the textbox holds "decisions" and the component holds "Johnson".
                firstNameTextbox.AssertUntilTextMatch("decisions", "Textbox value does not matched in data repeater");
                jsComponent.AssertUntilTextMatch("Johnson", "JS data control value does not matched that present inside data repeater");

                dataRepeaterAddButton.Click();
                // Uses a ten-second wait, longer than the four seconds in
                // DataRepeaterOnFlowRunPart; the count goes from 1 to 2 here and back to 1 after
                // remove.
                FrameworkUnitTestAssertion.Assert(dataRepeater.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Item row count does not match. New row does not get added when clicked on the data repeater add button. Expected row count: '2' but Getting: '{dataRepeater.GetAllItems().Count()}'");

                dataRepeaterRemoveButton.Click();
                FrameworkUnitTestAssertion.Assert(dataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)), $"Item row count does not match. Row does not get deleted when clicked on the data repeater remove button. Expected row count: '1' but Getting: '{dataRepeater.GetAllItems().Count()}'");

                // Text typed straight into the component is expected to show as typed until the
                // textbox changes.
                jsComponent.Text = "admin";
                jsComponent.AssertUntilTextMatch("admin", "JS data control value does not matched that present inside data repeater");

                // Changing the first name rewrites the component to that name plus " Johnson",
                // replacing the typed "admin"; with "David" the component must stay enabled.
                firstNameTextbox.Text = "David";
                jsComponent.AssertUntilTextMatch("David Johnson", "JS data control value does not matched that present inside data repeater");
                FrameworkUnitTestAssertion.Assert(jsComponent.IsEnabledWithWait(), "Js Control in data repeater gets disabled even after rule evaluates false");

                // A first name of "admin" makes the rule disable the component; the next step sets
                // "Matt" and expects it enabled again, so the rule is re-evaluated on each change.
                firstNameTextbox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(jsComponent.IsDisabledWithWait(), "Js Control in data repeater does not get disabled even after rule evaluates true");

                firstNameTextbox.Text = "Matt";
                // The component must show the latest first name, so "Matt Johnson" replaces "David
                // Johnson".
                jsComponent.AssertUntilTextMatch("Matt Johnson", "JS data control value does not matched that present inside data repeater");
                FrameworkUnitTestAssertion.Assert(jsComponent.IsEnabledWithWait(), "Js Control in data repeater gets enable even after rule evaluates true");

                submitButton.Click();
                // The components looked up after this wait belong to the next form, not to the
                // repeater's form.
                flowPage.WaitForFormSubmit();

                var firstNameLabel = flowPage.GetComponentByID<SilverTextBox>("313a627f-f091-4e43-b7be-c71512fa08ad");
                var jsComponentLabel = flowPage.GetComponentByID<SilverTextBox>("f029f7bf-16db-4f3c-843e-8134194c9315");

                // The next form must show the last values set, "Matt" and "Matt Johnson", and not
                // the earlier "David" or "admin".
                firstNameLabel.AssertUntilTextMatch("Matt", "Textbox value on next form does not matched.");
                jsComponentLabel.AssertUntilTextMatch("Matt Johnson", "JS Control value on next form does not matched.");
            });
        }
    }
}
