/*
 * Drives the truth table designer in a browser through Selenium page models, checking table
 * structure, cell editing, outputs, validations, external data, filtering, debugging and unit
 * tests on stored truth tables. Each test passes a lambda to WebTestRunner.RunTest, which hands it
 * a remote driver. The lambda opens a TruthtableDesignerPage by entity id and name, then chains
 * page-model calls, many of which return the page itself. Paired tests run one private body under
 * two sign-ins, so culture-sensitive text is built from the signed-in user's culture or date
 * format. Several tests open the same stored table id, so rows or columns one test adds may
 * already be there when another runs.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Globalization;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using Decisions.UnitTests.Web.Designers.Rule.Pages;

namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    /// <summary>
    /// Registers the fixture under the "Designer" / "Rule Designer" framework category as well as
    /// NUnit's TestFixture, and inherits the shared setup of BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory("Designer", "Rule Designer")]
    [TestFixture]
    public class TruthTableDesignerTests : BaseUnitTest
    {
        /// <summary>
        /// Each id/name pair identifies one stored truth table; the TruthtableDesignerPage
        /// constructor takes both, so the id and the name must refer to the same entity.
        /// </summary>
        public const string SINGLE_DATA_RETURN_TRUTHTABLE_ID = "8e37f17d-77b2-48f5-8aa9-30967a38ba74";
        public const string SINGLE_DATA_RETURN_TRUTHTABLE_NAME = "SingleDataReturnTruthTable";
        public const string MULTIPLE_DATA_RETURN_TRUTHTABLE_ID = "0a360a79-3469-4071-98ae-442b743805df";
        public const string MULTIPLE_DATA_RETURN_TRUTHTABLE_NAME = "MultipleDataReturnTruthTable";
        /// <summary>
        /// Table whose rows come from an external data source; TruthTableExternalData relies on it
        /// holding 250 rows at first and 500 after loading more.
        /// </summary>
        private const string TRUTHTABLE_EXTERNALDATA_ID = "a2d6fc48-2089-11e9-9374-f8633fdc1c65";
        private static string TRUTHTABLE_EXTERNALDATA_NAME = "Truth Table with External Data Selenium";
        /// <summary>
        /// Table with numeric input columns, used by the inline number editing tests for both
        /// cultures.
        /// </summary>
        private const string TRUTHTABLE_DECIMALDATA_ID = "d520b5cb-e9c1-11e9-818c-9eb6d0e0433d";
        private static string TRUTHTABLE_DECIMALDATA_NAME = "DecimalInlineEditing";
        /// <summary>
        /// Table with date and time data, shared by the SetUpDateTime and DateTimeInlineEditor
        /// bodies.
        /// </summary>
        private const string TRUTHTABLE_DATETIME_ID = "08b7768c-e9d2-11e9-818c-9eb6d0e0433d";
        private static string TRUTHTABLE_DATETIME_NAME = "DateTimeEditing";
        /// <summary>
        /// Table whose result cells are actions, so BuildActionTruthTable attaches flows instead of
        /// data values.
        /// </summary>
        public const string ACTION_TRUTHTABLE_ID = "2bcdbdc3-4954-11e9-9e8c-2016d8b5209f";
        public const string ACTION_TRUTHTABLE_NAME = "ActionTruthTable";
        /// <summary>
        /// Table with a sample data file attached, read by EvaluateSampleDataTest through
        /// PickSample.
        /// </summary>
        public const string SAMPLE_DATA_TRUTHTABLE_ID = "44183ab6-500d-11eb-aa86-408d5c973c5c";
        public const string SAMPLE_DATA_TRUTHTABLE_NAME = "Truth Table With Data Sample";

        /// <summary>
        /// Grows the table one row at a time and then one column at a time, checking the row,
        /// column and cell counts after each step.
        /// </summary>
        [Test]
        public void TruthTableStructure()
        {
            // The second argument is a predicate on the browser capabilities, so this test runs
            // only when the browser is neither firefox nor internet explorer.
            WebTestRunner.RunTest(remoteDriver =>
            {
                TruthtableDesignerPage page = new TruthtableDesignerPage(remoteDriver, SINGLE_DATA_RETURN_TRUTHTABLE_ID, SINGLE_DATA_RETURN_TRUTHTABLE_NAME, "admin@tenant.example", "<admin-password>");

                // The argument is a column index; an unbound condition column shows a header
                // validation, so column 0 is expected to have one before anything is built.
                page.EnsureHeaderValidation(0);

                // Before each AddRow the table has i+1 rows of 5 columns; for i=3 that is 4 rows
                // and 20 cells. After the seventh AddRow the table has 8 rows.
                for (int i = 0; i < 7; ++i)
                {
                    page.EnsureRowCount(1 + i);
                    page.AssertColumnCount(5);
                    page.AssertTableCellCount(5 * (i + 1));
                    page.AddRow();
                }
                // With 8 rows fixed, each AddColumn adds one cell per row; for i=2 the check
                // expects 7 columns and 40+16=56 cells before the add, and the new column at index
                // 3 then shows its header validation.
                for (int i = 0; i < 7; ++i)
                {
                    page.EnsureRowCount(8);
                    page.AssertColumnCount(5 + i);
                    page.AssertTableCellCount(40 + i * 8);
                    page.AddColumn();
                    page.EnsureHeaderValidation(i + 1);
                }
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        [Test]
        public void BuildSingleDataReturnTruthTable()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var page = new TruthtableDesignerPage(remoteDriver, SINGLE_DATA_RETURN_TRUTHTABLE_ID, SINGLE_DATA_RETURN_TRUTHTABLE_NAME, "admin@tenant.example", "<admin-password>");
              
                // Binding column 0 to the "check" input through BuildSimpleColumn must clear the
                // header validation that the unbound column showed.
                page.EnsureHeaderValidation(0);
                page.BuildSimpleColumn(0, "check");
                page.EnsureNoHeaderValidation(0);
                // Arguments are row, column, value and the property to set; cell (0,2) receives
                // the same value as the condition in (0,0), so each row carries one expected value
                // and one result.
                page.SetBoolConstantToCell(0, 0, true, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);
                page.AssertBoolCellValue(0, 0, true).SetBoolConstantToCell(0, 2, true, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);
                page.AssertBoolCellValue(0, 2, true);
                // Adds the second row only when the table has fewer than six tr elements, so a
                // table that already has the row is not extended further.
                if (page.GetTTElementNumber("tr") < 6) page.AddRow();
                page.SetBoolConstantToCell(1, 0, false, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);
                page.AssertBoolCellValue(1, 0, false).SetBoolConstantToCell(1, 2, false, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);
                // The AddRow here creates the third row that the next two calls fill in.
                page.AssertBoolCellValue(1, 2, false).AddRow();
                page.SetBoolConstantToCell(2, 0, true, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);
                page.AssertBoolCellValue(2, 0, true).SetBoolConstantToCell(2, 2, true, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);
                page.AssertBoolCellValue(2, 2, true);

                // Saves a checkpoint of the truth table in configuration storage under the name
                // "checkpointTT", using a session user context obtained by logging in through
                // Helpers.
                ConfigurationStorageService.Instance.CreateCheckpoint(Helpers.LoginAndGetSessionUserContext(), SINGLE_DATA_RETURN_TRUTHTABLE_ID, "checkpointTT");

                // Runs the debugger with "check" set to true; the expected array has one flag per
                // row, matching rows 0 and 2 set to true and row 1 set to false.
                var debugPage = page.RunDebuggerWithBooleanInput("check", true);
                //validate the records
                debugPage.EnsureDebugResult(new bool[] { true, false, true });                

            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        [Test]
        public void BuildMultipleDataReturnTruthTable()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                //setup
                var page = new TruthtableDesignerPage(remoteDriver, MULTIPLE_DATA_RETURN_TRUTHTABLE_ID, MULTIPLE_DATA_RETURN_TRUTHTABLE_NAME, "admin@tenant.example", "<admin-password>");

                // BuildSimpleColumn returns the page, so the first condition value can be set in
                // the same chain.
                page.BuildSimpleColumn(0, "check")
                    .SetBoolConstantToCell(0, 0, true, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);
                page.AssertBoolCellValue(0, 0, true);

                // Same guard as in the single-output test: a second row is added only when the
                // table shows fewer than six tr elements.
                if (page.GetTTElementNumber("tr") < 6) page.AddRow();

                page
                    .SetBoolConstantToCell(1, 0, false, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);

                page.AssertBoolCellValue(1, 0, false);

                // The first added output lands in table column 3, after the condition column;
                // EnsureLinkAtCellHasText checks that the value written to (0,3) shows as link
                // text in that cell.
                page
                    .AddOutputData("Output1", "String")
                    .SpecifyResultCellStringValue("Output1", 0, 3, "o1_true")
                    .EnsureLinkAtCellHasText(0, 3, 0, "o1_true", false);

                page.SpecifyResultCellStringValue("Output1", 1, 3, "o1_false")
                    .EnsureLinkAtCellHasText(1, 3, 0, "o1_false", false);

                // Each further output takes the next column index, so Output2 is written to column
                // 4 and Output3 to column 5.
                page.AddOutputData("Output2", "String")
                    .SpecifyResultCellStringValue("Output2", 0, 4, "o2_true")
                    .EnsureLinkAtCellHasText(0, 4, 0, "o2_true", false);

                page.SpecifyResultCellStringValue("Output2", 1, 4, "o2_false")
                    .EnsureLinkAtCellHasText(1, 4, 0, "o2_false", false);

                page.AddOutputData("Output3", "String")
                    .SpecifyResultCellStringValue("Output3", 0, 5, "o3_true")
                    .EnsureLinkAtCellHasText(0, 5, 0, "o3_true", false);

                page.SpecifyResultCellStringValue("Output3", 1, 5, "o3_false")
                    .EnsureLinkAtCellHasText(1, 5, 0, "o3_false", false);

                // finish up
                page.CloseRuleBuilderLayerIfOpened();

                // Removes the three outputs added above, in the same order they were added.
                page.DeleteOutputCells("Output1")
                .DeleteOutputCells("Output2")
                .DeleteOutputCells("Output3");

            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        [Test]
        public void BuildActionTruthTable()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                //setup
                var page = new TruthtableDesignerPage(remoteDriver, ACTION_TRUTHTABLE_ID, ACTION_TRUTHTABLE_NAME, "admin@tenant.example", "<admin-password>");
                var waitableDriver = new WebDriverWait(remoteDriver, TimeSpan.FromSeconds(60));

                // Rows 0 and 1 get opposite condition values, and column 3 of each row is then
                // bound to its own action flow.
                page.BuildSimpleColumn(0, "check");
                page.SpecifyBooleanValueCell(0, 0, true, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);
                page.AssertBoolCellValue(0, 0, true);

                page.SpecifyBooleanValueCell(1, 0, false, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);
                // AddAction takes row, column and flow name and returns the page, so both actions
                // are attached in one chain.
                page.AssertBoolCellValue(1, 0, false).AddAction(0, 3, "True Action Flow")
                    .AddAction(1, 3, "False Action Flow");

            }, null, false);
        }

        /// <summary>
        /// Same body as the admin test, run under a second account so that numbers are formatted
        /// and parsed in that user's culture.
        /// </summary>
        [Test]
        public void TestInlineEditingNumbersForGermanCulture()
        {
            TestInlineEditingNumbersForAdmin("german@tenant.example", "<german-password>");
        }

        [Test]
        public void TestInlineEditingNumbersForAdmin()
        {
            TestInlineEditingNumbersForAdmin("admin@tenant.example", "<admin-password>");
        }

        /// <summary>
        /// Enters numbers of four types, each formatted with the user's culture, into the first row
        /// and expects each cell to show the same text it was given.
        /// </summary>
        private void TestInlineEditingNumbersForAdmin(string email, string password)
        {
            WebTestRunner.RunTest(remoteDriver =>
                {
                    var page = new TruthtableDesignerPage(remoteDriver, TRUTHTABLE_DECIMALDATA_ID, TRUTHTABLE_DECIMALDATA_NAME, email, password);

                    // The culture is read from the browser session rather than assumed, so the
                    // expected text matches what the designer displays for this user.
                    var cultureInfo = CultureInfo.GetCultureInfo(DesignerTestHelper.GetUserCulture(remoteDriver));

                    // Built from low bits 1234565789, no high bits, positive sign and scale 5,
                    // giving 1234565789 / 10^5 = 12345.65789.
                    var decimalValue = new decimal(1234565789, 0, 0, false, 5);

                    // Formatting with the user's culture changes the decimal separator: 123456.789
                    // becomes "123456.789" under en-US and "123456,789" under de-DE, and 3.56f
                    // becomes "3.56" or "3,56".
                    var decimalStringValue = decimalValue.ToString(cultureInfo);
                    var doubleStringValue = (123456.789).ToString(cultureInfo);
                    var floatStringValue = (3.56f).ToString(cultureInfo);
                    var intStringValue = (123456789).ToString(cultureInfo);

                    // Arguments are row, column, the text typed and the text expected; the last
                    // call types non-numeric text into column 4 and expects "0" to be shown.
                    page.SetIntersectionValue(0, 0, decimalStringValue, decimalStringValue)
                        .SetIntersectionValue(0, 1, doubleStringValue, doubleStringValue)
                        .SetIntersectionValue(0, 2, floatStringValue, floatStringValue)
                        .SetIntersectionValue(0, 3, intStringValue, intStringValue)
                        .SetIntersectionValue(0, 4, "eqweqw.we", "0");                    

                    
                }, null, false); 
        }

        /// <summary>
        /// Runs the date and time setup as the admin user with the short date pattern of en-US.
        /// </summary>
        [Test]
        public void TestSetupDateTimeForAdminCulture()
        {
            SetUpDateTime("admin@tenant.example", "<admin-password>", "en-US");
        }

        /// <summary>
        /// Same body under the second account with the de-DE short date pattern.
        /// </summary>
        [Test]
        public void TestSetupDateTimeForGermanCulture()
        {
            SetUpDateTime("german@tenant.example", "<german-password>", "de-DE");
        }

        /// <summary>
        /// Adds two date-time outputs, sets them as constant date-and-time values, edits each
        /// through the date editor, then switches both to constant date type.
        /// </summary>
        private void SetUpDateTime(string email, string password, string culture)
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var page = new TruthtableDesignerPage(remoteDriver, TRUTHTABLE_DATETIME_ID, TRUTHTABLE_DATETIME_NAME, email, password);

                // The user's own date-time format string drives every expected text below, so the
                // test holds for both cultures.
                var dateFormat = DesignerTestHelper.GetUserDateTimeFormat(remoteDriver);

                // Both outputs take the Date Time type; with one condition column they land in
                // table columns 3 and 4.
                page.AddOutputData("Output1", "Date Time")
                    .AddOutputData("Output2", "Date Time");

                // The "d" format gives the short date pattern of the given culture, for example
                // month/day/year under en-US and day.month.year under de-DE.
                page.SetIntersectionConstantType(0, 3, "Constant Date and Time", DateTime.Now.ToString("d", new CultureInfo(culture)))
                    .SetIntersectionConstantType(0, 4, "Constant Date and Time", DateTime.Now.ToString("d", new CultureInfo(culture)));

                // The expected text is the value formatted in the user's format with its last
                // three characters cut off, so a 20-character string is compared by its first 17
                // characters.
                var dummyDateTime = new DateTime(2029, 4, 12, 23, 24, 12);
                var dummyText = dummyDateTime.ToString(dateFormat);
                // Arguments are row, column, the value to pick, the editor label and the expected
                // text; this call targets the second output column.
                page.SetIntersectionDateTimeValue(0, 4, dummyDateTime, "Specified Output2", dummyText.Substring(0, dummyText.Length - 3));

                dummyDateTime = new DateTime(2008, 1, 1, 5, 20, 0);
                dummyText = dummyDateTime.ToString(dateFormat);
                // The first output column gets the second value, and its expected text is
                // shortened the same way.
                page.SetIntersectionDateTimeValue(0, 3, dummyDateTime, "Specified Output1", dummyText.Substring(0, dummyText.Length - 3));

                // Switching both cells to "Constant Date" checks that the constant type can still
                // be changed after a date and time were set.
                page.SetIntersectionConstantType(0, 3, "Constant Date")
                    .SetIntersectionConstantType(0, 4, "Constant Date");

            }, null, false);

        }

        [Test]
        public void DateTimeInlineEditorForAdminCulture()
        {
            DateTimeInlineEditor("admin@tenant.example", "<admin-password>", "en-US");
        }

        [Test]
        public void DateTimeInlineEditorForGermanCulture()
        {
            DateTimeInlineEditor("german@tenant.example", "<german-password>", "de-DE");
        }

        /// <summary>
        /// Same setup as SetUpDateTime, but the values are typed into the inline editor as full
        /// text in the user's format instead of being picked.
        /// </summary>
        private void DateTimeInlineEditor(string email, string password, string culture)
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var page = new TruthtableDesignerPage(remoteDriver, TRUTHTABLE_DATETIME_ID, TRUTHTABLE_DATETIME_NAME, email, password);

                var dateFormat = DesignerTestHelper.GetUserDateTimeFormat(remoteDriver);

                page.AddOutputData("Output1", "Date Time")
                    .AddOutputData("Output2", "Date Time");

                page.SetIntersectionConstantType(0, 3, "Constant Date and Time", DateTime.Now.ToString("d", new CultureInfo(culture)))
                    .SetIntersectionConstantType(0, 4, "Constant Date and Time", DateTime.Now.ToString("d", new CultureInfo(culture)));

                var queryDate = new DateTime(2029, 4, 12, 23, 24, 12);
                var queryText = queryDate.ToString(dateFormat);
                // The typed text and expected text are the same formatted string, so the inline
                // editor must keep the whole value, seconds included.
                page.SetIntersectionValue(0, 3, queryDate.ToString(dateFormat), queryText);

                queryDate = new DateTime(2008, 1, 1, 5, 20, 0);
                queryText = queryDate.ToString(dateFormat);
                page.SetIntersectionValue(0, 4, queryDate.ToString(dateFormat), queryText);

            }, null, false);

        }

        /// <summary>
        /// Picks a data element by name from the open rule layer and asserts that the picker now
        /// shows it, with its type, at sequence position 1.
        /// </summary>
        private void SelectAnchorData(BasePage page, WebDriverWait waitableDriver, string name, string type)
        {
            // Waits for the element with class rule-layer through the WebDriverWait extension; all
            // further picking happens inside that layer.
            IWebElement pickerLayer = waitableDriver.GetElementByCssSelector(".rule-layer", false);
            var sequentialPicker = new SequentialPicker(page, pickerLayer).PickNext(name);
            FrameworkUnitTestAssertion.Assert(sequentialPicker.SequenceContainsItem(1, name, type), "Added data input is not displayed: {0} should be displayed", name);
        }

        /// <summary>
        /// Builds a condition on external data, adds three outputs, checks counts over the loaded
        /// rows, edits the data report, deletes an output, then evaluates a sample against the
        /// loaded rows.
        /// </summary>
        [Test]
        public void TruthTableExternalData()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var page = new TruthtableDesignerPage(remoteDriver, TRUTHTABLE_EXTERNALDATA_ID, TRUTHTABLE_EXTERNALDATA_NAME, "admin@tenant.example", "<admin-password>");
                var waitableDriver = new WebDriverWait(remoteDriver, TimeSpan.FromSeconds(60));
                //Add input column
                page.AddColumn();

                //verify available steps are displayed and select one
                page.EnsureHeaderPhraseCount(2);

                // The selector uses :contains and :visible, which are jQuery extensions rather
                // than standard CSS; the check waits up to 60 seconds for the "Select Data
                // Element" phrase.
                WebElementHelper.AssertIfElementIsPresent(remoteDriver, ".tt-table .tt-header-phrase .tt-phrase-item:contains('Select Data Element'):visible", "Truth Table does not show Select Data Element", 60);
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, remoteDriver, ".tt-table .tt-header-phrase .tt-phrase-item:contains('Select Data Element'):visible", "Truth Table does not show Select Data Element");

                //select the first item
                SelectAnchorData(page, waitableDriver, "b", "String");
                // Closes the picker layer once "b" is chosen, so the verb picker can open next.
                page.CloseLayer();

                //is_not verb picker
                FrameworkUnitTestAssertion.Assert(page.IsVerbPickerLayerDisplayed(), "Verb Picker Layer is not displayed");
                page.SelectVerb("Is Not");
                page.CloseLayer();
                // Changing the verb makes the external data reload, so the test waits for that
                // before reading the expected value in cell (1,1).
                page.WaitExternalDataUpdating();
                page.EnsurePhraseExpectedValue(1, 1, "y");

                page.AddOutputData("d");
                page.AddOutputData("c");
                page.AddOutputData("e");
                // Three outputs are checked once here and again after the rows load, because the
                // fields load asynchronously.
                page.EnsureHeaderOutputCount(3);
                //check the second time because of async loading fields
                page.EnsureRowCount(250);
                page.EnsureHeaderOutputCount(3);
                // 250 rows times 3 outputs gives 750 result cells.
                page.EnsureResultCellCount(750);

                // test
                page.EnsureTTElementNumber(".tt-lock-layer", 1);
                page.EditExternalData();
                page.WaitUntilSpinnerGone();
                var reportDesigner = new ReportDesigner(remoteDriver);
                // The report's full name is the truth table name followed by ".External Data
                // Report".
                reportDesigner.Header.AssertEntityName("Truth Table with External Data Selenium.External Data Report", "Designer Header has wrong report name");
                reportDesigner.Header.ClickOnCloseIcon();
                // The test waits until the report designer has closed before it works on the truth
                // table again.
                reportDesigner.WaitUntilDesignerClosed();
                page.DeleteOutcome("c");
                page.EnsureHeaderOutputCount(2);//d, e      
                // Deleting output "c" leaves "d" and "e", so 250 rows times 2 outputs gives 500
                // result cells.
                page.EnsureResultCellCount(500);
                page.EnsureResultValue(1, 0, "k");
                // Row 1 is expected to show "k" for the first remaining output and "10.1" for the
                // second.
                page.EnsureResultValue(1, 1, "10.1");

                //unit tests
                page.OpenSamplesAndUnitTestsTab();
                page.PickSample("5rows.csv", 3);

                //Ensure Evaluation results
                page.EnsureRuleStepEval(1, 1, "y is not y", false, 0);

                //check the full set
                page.LoadMore();
                // LoadMore doubles the loaded rows from 250 to 500, so row 498 near the end can be
                // checked with the same evaluation.
                page.EnsureRowCount(500);
                page.EnsureRuleStepEval(498, 1, "y is not y", false, 0);

            }, null, false);
        }

        /// <summary>
        /// Starts from an empty external truth table and follows its fatal validations as inputs,
        /// outputs and data source fields are added and removed again.
        /// </summary>
        [Test]
        public void ExternalTruthTableValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Uses the constructor overload that takes an id, a name and credentials for a
                // table that has no data source columns yet.
                var page = new TruthtableDesignerPage(driver, "de698bcb-7f1c-11ea-aa1a-408d5c973c5c", "EmptyExternalTruthTable", "admin@tenant.example", "<admin-password>");
                page.WaitForPortalSpinner();

                DesignerValidation globalValidation = page.Validation;
                FrameworkUnitTestAssertion.Assert(globalValidation.IsValidationDisplayed(), "Fail: Group validation icon does not visible on the truth table designer");
                // The empty external table is expected to start with exactly two fatal
                // validations.
                FrameworkUnitTestAssertion.Assert(globalValidation.FatalValidationCount == 2,
                    string.Format("Fail: Group validation count does not matched. Expected is '2' and actual is '{0}'.", globalValidation.FatalValidationCount));

                DataDesignerPage inputPage = page.OpenInputDataDesigner();
                inputPage.ListView.AddRow("Age", "Int32");
                // "Name" is added without a type, leaving the list view to assign its own default
                // type.
                inputPage.ListView.AddRow("Name");
                inputPage.SaveAndClose();
                page.WaitUntilSpinnerGone();
                page.BuildSimpleColumn(0, "Age");
                // Replaces the default output with a Boolean "IsMarried", which the external data
                // source does not contain yet.
                page.EditOutputData("Default Output Data", "IsMarried", "Boolean");

                globalValidation = page.Validation;
                FrameworkUnitTestAssertion.Assert(globalValidation.IsValidationDisplayed(), "Fail: Group validation icon does not visible on the truth table designer");
                // The count stays at two, but now each validation names a column that the external
                // data source is missing, as checked after the icon is clicked.
                FrameworkUnitTestAssertion.Assert(globalValidation.FatalValidationCount == 2,
                    string.Format("Fail: Group validation count does not matched. Expected is '2' and actual is '{0}'.", globalValidation.FatalValidationCount));
                globalValidation.ClickOnFatalValidationIcon();
                FrameworkUnitTestAssertion.Assert(globalValidation.HasValidations("The external data source is missing column: Age is", "The external data source is missing column: Is Married"),
                                                    "Fail: Expected validations does not displayed on truthtable designer");

                //check validations on external data source
                BasePropertyGrid propertyGrid = page.RightSideBar.Properties;
                // Finds the data source editor by its group and data path, so it does not depend
                // on the label text.
                var dataSource = propertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>("Data Source", "ExternalDataSourceId");
                FrameworkUnitTestAssertion.Assert(dataSource.Validation.HasValidations(10), "Fail: Validation should be displayed on external data source");

                //navigate to data source
                dataSource.ClickOnEntityAction(EntityAction.Edit);
                var dataSourceDesigner = new ReportDesigner(driver);

                FrameworkUnitTestAssertion.Assert(dataSourceDesigner.IsValidationDisplayed(), "Fail: Required fields validation is not displayed in data source");
                FrameworkUnitTestAssertion.Assert(dataSourceDesigner.HasRequiredFields("Age is", "Is Married"), "Fail: Required fields validation is not displayed in data source");
                dataSourceDesigner.AddDataSource("Person Info");
                FrameworkUnitTestAssertion.Assert(dataSourceDesigner.IsDataSourceAdded("Person Info"), "Wrong Data Source Selected");

                //add data fields 
                dataSourceDesigner.AddDataFields("Age", "Is Married");
                dataSourceDesigner.SelectDataField("Age");
                propertyGrid = dataSourceDesigner.RightSideBar.Properties;

                ComboEditor titleEditor = propertyGrid.GetEditorByDataLabel<ComboEditor>("Title");
                titleEditor.ClickOnDropDownButton();
                // Setting the titles to "Age is" and "Is Married" satisfies the required field
                // validations shown earlier.
                titleEditor.SelectItem("Age is");
                dataSourceDesigner.SelectDataField("Is Married");
                // The property grid is read again after selecting the second field, because it is
                // rebuilt for that field.
                dataSourceDesigner.WaitUntilSpinnerGone();
                propertyGrid = dataSourceDesigner.RightSideBar.Properties;
                ComboEditor titleEditor2 = propertyGrid.GetEditorByDataLabel<ComboEditor>("Title");
                titleEditor2.ClickOnDropDownButton();
                titleEditor2.SelectItem("Is Married");
                FrameworkUnitTestAssertion.Assert(dataSourceDesigner.WaitForAllValidationsGone(), "Required field validation is still displayed even after providing it.");

                //close the data source designer
                dataSourceDesigner.Header.ClickOnCloseIcon();
                // Closing the designer brings up a "Save Report" dialog, which must be saved
                // before the designer closes.
                new ElementRegistrationDialog(dataSourceDesigner, "Save Report").Save();
                dataSourceDesigner.WaitUntilDesignerClosed();

                //checking validation with default output data
                var debugDialog = page.Header.Debug();
                var dataSourceEditor = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
                // The debug input Age is set to 25 so that row 0's condition evaluates to "25 is
                // 25" and returns true.
                dataSourceEditor.ValueAsInt = 25;

                debugDialog.StartDebugging();
                var debugPage = new TruthTableDebuggerPage(driver);
                debugPage.EnsureRuleStepEval(0, 0, "25 is 25", true, 0);
                debugPage.Close();

                //check validations on external data source
                propertyGrid = page.RightSideBar.Properties;
                dataSource = propertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>("Data Source", "ExternalDataSourceId");
                // Waits up to 5 for the data source validation to disappear once the fields exist.
                FrameworkUnitTestAssertion.Assert(dataSource.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation should not be displayed on external data source after providing default output data");

                //validation check
                globalValidation.AssertFatalValidationCount(0);
                // An added empty column gives one fatal validation; removing it brings the count
                // back to zero.
                page.AddColumn();
                globalValidation.AssertFatalValidationCount(1);
                page.RemoveColumn();
                globalValidation.AssertFatalValidationCount(0);

                page.AddOutputData("Name");
                // Adding an output "Name" that the data source lacks gives two fatal validations;
                // deleting it brings the count back to zero.
                globalValidation.AssertFatalValidationCount(2);
                page.DeleteOutcome("Name");
                globalValidation.AssertFatalValidationCount(0);

                //clear the case data
                propertyGrid = page.RightSideBar.Properties;
                dataSource = propertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>("Data Source", "ExternalDataSourceId");
                dataSource.ClickOnEntityAction(EntityAction.Edit);
                dataSourceDesigner = new ReportDesigner(driver);

                FrameworkUnitTestAssertion.Assert(!dataSourceDesigner.IsValidationDisplayed(), "Fail: Required fields validation should not not displayed in data source");
                // Removing the "Age is" field makes the required field validation for it appear
                // again in the report designer.
                dataSourceDesigner.RemoveDataField("Age is");
                FrameworkUnitTestAssertion.Assert(dataSourceDesigner.HasRequiredFields("Age is"), "Fail: Required fields validation is not displayed in data source after removing data fields");
                // The data source itself is then removed, which undoes the setup steps above.
                dataSourceDesigner.RemoveDataSource("Person Info");

                //close the data source designer
                dataSourceDesigner.Header.ClickOnCloseIcon();
                new ElementRegistrationDialog(dataSourceDesigner, "Save Report").Save();
                propertyGrid = page.RightSideBar.Properties;
                dataSource = propertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>("Data Source", "ExternalDataSourceId");
                FrameworkUnitTestAssertion.Assert(dataSource.Validation.HasValidations(10), "Fail: Validation should not be displayed on external data source after providing default output data");
                // With the data source fields gone, the truth table again shows two fatal
                // validations, as it did at the start.
                globalValidation.AssertFatalValidationCount(2);

            }, null, false);
        }

        /// <summary>
        /// Opens an external truth table without credentials, edits its data source and checks that
        /// all five data fields are present with no required field validation.
        /// </summary>
        [Test]
        public void ReportDataStructureMemberAllowsNullMapping()
        {
            string externalTruthTableId = "7556b0b3-3153-11ea-a952-000d3a219d2d";
            WebTestRunner.RunTest(remoteDriver =>
            {
                var page = new TruthtableDesignerPage(remoteDriver, externalTruthTableId, "Test External Truth Table");
                var waitableDriver = new WebDriverWait(remoteDriver, TimeSpan.FromSeconds(60));
                var properties = page.RightSideBar.Properties;
                var dataSource = properties.GetEditorByDataPath<SelectElementRegistrationEditor>("Data Source", "ExternalDataSourceId");
                dataSource.ClickOnEntityAction(EntityAction.Edit);
                var dataSourceDesigner = new ReportDesigner(remoteDriver);
                //check the data fields count
                FrameworkUnitTestAssertion.Assert(dataSourceDesigner.AddedDataFieldsCount == 5, string.Format("Data fields count does not matched, expected: 5 and getting: {0}", dataSourceDesigner.AddedDataFieldsCount));
                FrameworkUnitTestAssertion.Assert(!dataSourceDesigner.IsValidationDisplayed(), "Required fields validation should not be displayed");

            }, null, false);
        }

        /// <summary>
        /// Follows the fatal validation count as the header, expected value, results and default
        /// result are filled in one by one.
        /// </summary>
        [Test]
        public void TruthTableValidation()
        {
            // Test truth table
            string validationTruthTableId = "6e58157b-98f2-11ea-b852-f8633fd1a537";
            string validationTruthTableName = "ValidationTest";

            WebTestRunner.RunTest(remoteDriver =>
            {
                var page = new TruthtableDesignerPage(remoteDriver, validationTruthTableId, validationTruthTableName, "admin@tenant.example", "<admin-password>");

                // At the start the only fatal issue is the unbound header of column 0, so the
                // expected value cell has no validation yet.
                page.CheckValidationIssues(1, BreakLevel.Fatal);
                page.EnsureHeaderValidation(0);
                page.EnsureNoExpectedValueValidation(0, 0);

                page.BuildSimpleColumn(0, "check");
                page.EnsureNoHeaderValidation(0);
                // Binding the column clears the header validation, but the count stays at one
                // because the expected value in (0,0) is now null.
                page.CheckValidationIssues(1, BreakLevel.Fatal);
                page.EnsureExpectedValueValidation(0, 0, BreakLevel.Fatal, "Property check can't be null.");

                page.Validation.ClickOnFatalValidationIcon();
                page.Validation.AssertFatalValidationCount(1);
                FrameworkUnitTestAssertion.Assert(page.Validation.HasValidations("Property check can't be null."), "Global validations should contain 'Property check can't be null.'");

                page.SetIntersectionValue(0, 0, "text value", "text value");
                page.EnsureNoExpectedValueValidation(0, 0);
                // Typing a text value clears the last fatal issue, so the count drops to zero.
                page.CheckValidationIssues(0, BreakLevel.Fatal);

                page.EnsureHeaderOutputCount(1);
                page.ClickOnAddOutputIcon();
                // Opening the Add Output dialog and closing it without submitting must leave the
                // output count at one.
                var dialog = new PropertyGridDialog(page, "Add Output Data", isColumnPropertyEditorDialog: true);
                dialog.Close();
                page.WaitUntilSpinnerGone();
                page.EnsureHeaderOutputCount(1);
                page.AddOutputData("New Output 1", "String");

                // A new String output adds two fatal issues: its null result in row 0 and its null
                // default result.
                page.CheckValidationIssues(2, BreakLevel.Fatal);

                // Result indexes count outputs only, so the new output is index 1 after the
                // existing one.
                page.EnsureResultValidation(0, 1, BreakLevel.Fatal, "Property Specified New Output 1 can't be null.");
                page.SetInlineResultValue(0, 1, "text result", "text result");
                page.EnsureNoResultValidation(0, 1);

                page.CheckValidationIssues(1, BreakLevel.Fatal);
                // Clearing the result with an empty string brings the null validation back and
                // raises the count to two again.
                page.SetInlineResultValue(0, 1, string.Empty, string.Empty);
                page.CheckValidationIssues(2, BreakLevel.Fatal);
                page.EnsureResultValidation(0, 1, BreakLevel.Fatal, "Property Specified New Output 1 can't be null.");
                page.Validation.ClickOnFatalValidationIcon();

                FrameworkUnitTestAssertion.Assert(page.Validation.HasValidations("Property Specified New Output 1 can't be null."), "Global validations should contain 'Property Specified New Output 1 can't be null..'");
                page.SetInlineResultValue(0, 1, "text result", "text result");
                page.EnsureNoResultValidation(0, 1);
                page.CheckValidationIssues(1, BreakLevel.Fatal);

                // The remaining fatal issue is the default result of output 1; filling it brings
                // the count to zero.
                page.EnsureDefaultResultValidation(1, BreakLevel.Fatal, "Property New Output 1 can't be null.");
                page.SetInlineDefaultResultValue(1, "default text result", "default text result");
                page.EnsureNoDefaultResultValidation(1);
                page.CheckValidationIssues(0, BreakLevel.Fatal);

                BasePropertyGrid propertyGrid = page.RightSideBar.Properties;
                propertyGrid.Expand("Output");
                var divideOutputByYearOrTypeEditor = propertyGrid.GetEditorByDataLabel<BoolEditor>("Create Composite Type");
                // Turning on "Create Composite Type" adds one fatal issue, because the output name
                // 'New Output 1' is rejected in a composite type.
                divideOutputByYearOrTypeEditor.Value = true;
                page.Validation.AssertFatalValidationCount(1);
                page.Validation.ClickOnFatalValidationIcon();
                FrameworkUnitTestAssertion.Assert(page.Validation.HasValidations("Output Data name 'New Output 1' can not be used in Composite Type"), "Global validations should contain 'Output Data name 'New Output 1' can not be used in Composite Type'");

            }, null, false);
        }

        /// <summary>
        /// Checks the null validation on the single default output, first in its edit dialog and
        /// then through the no-match outcome toggle.
        /// </summary>
        [Test]
        public void TruthTableValidation_SingleOutput()
        {
            string truthTableId = "f6d92a05-a0ed-11ea-aa1a-f8633fd1a537";
            string truthTableName = "Single Data Return Validation";

            WebTestRunner.RunTest(remoteDriver =>
            {
                var page = new TruthtableDesignerPage(remoteDriver, truthTableId, truthTableName);
                page.WaitForPortalSpinner();
                page.EditInlineResultValue(0);
                // The dialog is found inside the rule-layer section and treated as a column
                // property editor dialog.
                PropertyGridDialog dialog = new PropertyGridDialog(".rule-layer__section", page) { IsColumnPropertyEditorDialog = true };
                var valueEditor = dialog.PropertyGrid.GetEditorByDataLabel<SuggestStringEditor>("Value");
                FrameworkUnitTestAssertion.Assert(valueEditor.Validation.HasValidationWithMessage("Property Outcome Data [ Default] can't be null."), "Fail: Not getting expected validation on the 'Value' field.");
                // The validation outline colours are checked before and after hovering, because
                // the hover changes the editor's classes.
                valueEditor.Validation.AssertBackgroundAndBorderColor(ValidationOutline.Surround, "rgba(230, 0, 0, 1)", "rgba(255, 255, 255, 1)");
                valueEditor.HoverOnEditor();//need to hover on editor here, because now the editor success class is removing after hover
                valueEditor.Validation.AssertBackgroundAndBorderColor(ValidationOutline.Surround, "rgba(230, 0, 0, 1)", "rgba(255, 255, 255, 1)");
                dialog.SubmitValueOnPropertyGrid();
                page.WaitUntilSpinnerGone();
                page.CheckValidationIssues(1, BreakLevel.Fatal);
                // Toggling the no-match outcome off clears the fatal issue; toggling it back shows
                // the default result validation at index 0.
                page.ToggleNoMatchOutcome();
                page.CheckValidationIssues(0, BreakLevel.Fatal);
                page.ToggleNoMatchOutcome();
                page.EnsureDefaultResultValidation(0, BreakLevel.Fatal, "Property Outcome Data can't be null.");
                page.SetInlineDefaultResultValue(0, "default text result", "default text result");
                page.EnsureNoDefaultResultValidation(0);
                page.CheckValidationIssues(0, BreakLevel.Fatal);

            }, null, false);
        }

        /// <summary>
        /// The stored table starts with no fatal issues and one warning on the expected value in
        /// (0,0), for an object type that cannot be picked.
        /// </summary>
        [Test]
        public void TruthTableValidation_Warning_InExpectedValueCell()
        {
            // Test truth table
            WebTestRunner.RunTest(remoteDriver =>
            {
                string truthTableId = "17cdc84f-a31f-11ea-aa1d-f8633fd1a537";
                string truthTableName = "Truth Table Warning";

                var page = new TruthtableDesignerPage(remoteDriver, truthTableId, truthTableName);
                page.CheckValidationIssues(0, BreakLevel.Fatal);

                page.CheckValidationIssues(1, BreakLevel.Warning);
                page.EnsureExpectedValueValidation(0, 0, BreakLevel.Warning, "Object cannot be picked, parameterless constructor not found");
                // Switching the cell's constant type to "Null" removes the warning, so both the
                // warning and fatal counts become zero.
                page.SetIntersectionConstantType(0, 0, "Null");
                page.CheckValidationIssues(0, BreakLevel.Fatal);
                page.CheckValidationIssues(0, BreakLevel.Warning);
                page.EnsureNoExpectedValueValidation(0, 0);

            }, null, false);
        }
        
        /// <summary>
        /// Adds a unit test and deletes it from the samples sidebar, then adds a second one with an
        /// evaluation rule, runs it in the debugger and deletes it there.
        /// </summary>
        [Test]
        public void AddUnitTest()
        {
            string truthTableId = "b223649e-cb35-11ea-aa48-408d5c973c5c";
            string truthTableName = "SingleOutputReturnSingleValueRule";

            WebTestRunner.RunTest(driver =>
            {
                var page = new TruthtableDesignerPage(driver, truthTableId, truthTableName);
                page.WaitForPortalSpinner();
                page.LeftSideBar.Toggle(LeftSideToggler.SamplesAndUnitTests);
                var sidebar = page.LeftSideBar.DataSamples;
                var dialog = sidebar.AddNew("Unit Tests", "New Unit Test");
                var nameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
                nameEditor.Clear();
                // A Guid in the test name keeps each run's test distinct from any test already in
                // the sidebar.
                var testName = string.Format("test_{0}", Guid.NewGuid());
                nameEditor.Text = testName;
                var checkEditor = dialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
                checkEditor.ValueAsInt = 12;
                dialog.IsColumnPropertyEditorDialog = true;
                dialog.SubmitValueOnPropertyGrid();
                page.WaitUntilSpinnerGone();

                //check the unit test is saved properly
                FrameworkUnitTestAssertion.Assert(sidebar.NodeTree.HasChildNode("Unit Tests", testName), "Fail: After adding unit test from flow desginer it does't get added");
                // The first test only checks that saving adds a node under "Unit Tests"; it is
                // deleted right away.
                sidebar.DeleteUnitTest(testName);

                //now do a assert unit test
                dialog = sidebar.AddNew("Unit Tests", "New Unit Test");
                nameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
                nameEditor.Clear();
                testName = string.Format("test_{0}", Guid.NewGuid());
                nameEditor.Text = testName;
                checkEditor = dialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
                // The second test sets both Age and Name, so the evaluation rule added next has
                // data to run against.
                checkEditor.ValueAsInt = 42;
                var matcher = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                matcher.Text = "john";
                dialog.IsColumnPropertyEditorDialog = true;
                dialog.SubmitValueOnPropertyGrid();
                page.WaitUntilSpinnerGone();

                //edit this test and to add a rule
                dialog = sidebar.EditUnitTest(testName);
                var evalRuleEdit = dialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Test Result Evaluation Rule");
                evalRuleEdit.ClickOnEntityAction(EntityAction.Edit);
                page.WaitUntilSpinnerGone();
                // Finds the stored rule by its behaviour type's full name and by the entity name,
                // which is the test name followed by " Unit Test Rule".
                var element = ConfigurationStorageService.Instance.FindConfigurationsByBehaviour(UserContextHolder.GetCurrent(), typeof(RuleUnitTestRuleBehavior).FullName).FirstOrDefault(s => s.EntityName == testName + " Unit Test Rule");
                RuleDesignerPage rulePage = new RuleDesignerPage(driver, element.ComponentRegistrationId, testName + " Unit Test Rule", 1);
                // The rule gets an "Is False" condition on the "Rule Run Result" key.
                rulePage.BuildCondition("Is False", key: "Rule Run Result", conditionParameters: null);

                //nav to the flow and svae the rule
                rulePage.Header.ClickOnCloseIcon();

                // Closing the rule designer prompts a "Save Rule" dialog; the test waits for
                // saving and for the designer to close before going back to the truth table.
                new ElementRegistrationDialog(page, "Save Rule").Save();
                rulePage.Header.WaitForSaving();
                rulePage.WaitUntilDesignerClosed();
                // The page model is rebuilt after returning, and the "Edit Unit Test" dialog that
                // is still open is closed before debugging.
                page = new TruthtableDesignerPage(driver, truthTableId, truthTableName, 0);
                new PropertyGridDialog(page, "Edit Unit Test", isColumnPropertyEditorDialog: true).Close();
                page.Header.Debug();
                page.Header.WaitForSaving();
                page.WaitUntilSpinnerGone();
                var unitTestsRunner = new UnitTestsRunnerPage(driver);
                unitTestsRunner.RunAll();
                unitTestsRunner.WaitUntilSpinnerGone();
                // Runs every unit test in the debugger and expects the new test to pass.
                unitTestsRunner.AssertUnitTestsResult(testName, true);
                unitTestsRunner.DeleteUnitTest(testName);
                // Waits for the unit test count to reach the expected value after the delete,
                // reading the count again for the failure message.
                FrameworkUnitTestAssertion.Assert(unitTestsRunner.UnitTestCountWithWait(2, 5), "Added unit tests is not get deleted after deleting it, Expected unit tests after deleting one is: '5' but getting: " + unitTestsRunner.UnitTestCount());
                // Closes the application debugger dialog through its title bar close button.
                WebElementHelper.FindElementAndClickOnIt(WebTestsHelper.GetWaitableDriver(driver, 60), driver, ".ui-dialog-titlebar-close", "Close button on dialog does not found");//close application debugger
                page.WaitUntilSpinnerGone();

                // Opening the designer again checks that a unit test deleted in the debugger is
                // also gone from the designer sidebar.
                page = new TruthtableDesignerPage(driver, truthTableId, truthTableName, 0);
                sidebar = page.LeftSideBar.DataSamples;
                FrameworkUnitTestAssertion.Assert(!sidebar.NodeTree.HasChildNode("Unit Tests", testName), "Fail: After deleting unit test from debugger it is still displaying in flow desginer");

            }, null, false);
        }

        /// <summary>
        /// Searches the external table's nine rows for text, numbers and a date, then sorts by "Out
        /// City" both ways and resets to the original order.
        /// </summary>
        public void ExternalTruthTableFilterTest()
        {
            string externalTTId = "d6212e8e-11df-11ea-9ed1-902b34b80ee3";
            string externalTTName = "IgnoreRulesWithSpecifiedValuesTestTable";
            WebTestRunner.RunTest(driver =>
            {
                var page = new TruthtableDesignerPage(driver, externalTTId, externalTTName);
                page.WaitForPortalSpinner();
                page.CheckFilterButtonIsDisplayed();

                //Filter Test - Starts With and Search in All Columns
                var filterLayer = page.OpenFilterLayer();
                filterLayer.Search("Simon");
                filterLayer.Apply();
                // A search keeps only the matching rows; here one row is left, and its first cell
                // is checked.
                page.EnsureRowCount(1);
                page.AssertCellValue(0, 0, "Simon Cowell");

                //filter with invalid value
                filterLayer = page.OpenFilterLayer();
                filterLayer.Search("Simon122");
                filterLayer.Apply();
                // A search with no match leaves zero rows rather than an error.
                page.EnsureRowCount(0);

                //Starts With Multiple Column search
                filterLayer = page.OpenFilterLayer();
                filterLayer.Search("Simon");
                filterLayer.Apply();
                page.EnsureRowCount(1);
                page.AssertCellValue(0, 0, "Simon Cowell");

                // Ensure all data is shown
                filterLayer = page.OpenFilterLayer();
                filterLayer.Search(string.Empty);
                filterLayer.Apply();
                // An empty search removes the filter and shows all nine rows again.
                page.EnsureRowCount(9);

                //Equals Search and Search in All Columns
                filterLayer = page.OpenFilterLayer();
                filterLayer.Search("102");
                filterLayer.Apply();
                page.EnsureRowCount(1);
                page.AssertCellValue(0, 0, "Glenn Maxwell");

                //Search Date
                string dateString = WebTestsHelper.ConvertDateTimeToDifferentFormat(new DateTime(1997, 4, 17), "d", new CultureInfo("en-US"));
                filterLayer = page.OpenFilterLayer();
                filterLayer.Search(dateString);
                filterLayer.Apply();
                page.EnsureRowCount(1);
                page.AssertCellValue(0, 0, "John");
                page.AssertCellValue(0, 1, "45");

                //Reset
                filterLayer = page.OpenFilterLayer();
                filterLayer.Reset();
                page.EnsureRowCount(9);

                filterLayer = page.OpenFilterLayer();
                // Sorts ascending on "Out City", which is table column 4; column 0 is also read to
                // check which row moved to the top or bottom.
                filterLayer.SortBy("Out City", Order.ASC, 0);
                filterLayer.Apply();
                page.EnsureRowCount(9);
                page.AssertCellValue(0, 4, "Alwar");
                page.AssertCellValue(0, 0, "[null]"); //NULL
                page.AssertCellValue(1, 4, "Bazargate");
                page.AssertCellValue(1, 0, "Leo Tolstoy");
                page.AssertCellValue(8, 4, "Sydney");
                page.AssertCellValue(8, 0, "[empty string]"); //EMPTY STRING

                filterLayer = page.OpenFilterLayer();
                // Descending order reverses the rows, so the values checked at rows 0 and 8 above
                // swap places.
                filterLayer.SortBy("Out City", Order.DESC, 0);
                filterLayer.Apply();
                page.EnsureRowCount(9);
                page.AssertCellValue(0, 4, "Sydney");
                page.AssertCellValue(0, 0, "[empty string]"); //EMPTY STRING
                page.AssertCellValue(8, 4, "Alwar");
                page.AssertCellValue(8, 0, "[null]"); //NULL
                page.AssertCellValue(7, 4, "Bazargate");
                page.AssertCellValue(7, 0, "Leo Tolstoy");

                filterLayer = page.OpenFilterLayer();
                filterLayer.Reset();
                page.EnsureRowCount(9);
                page.AssertCellValue(0, 0, "Simon Cowell");
            }, null, false);
        }

        /// <summary>
        /// Test truth table filter functionality.
        /// </summary>
        [Test]
        public void TruthTableFilterTest()
        {
            // Same flow as the external filter test on a five-row table that is not external; a
            // search with no match shows a no-data message instead of zero rows.
            string externalTTId = "8d47d639-0d1c-11eb-aa6d-408d5c973c5c";
            string externalTTName = "Truth Table (Filter Test)";
            WebTestRunner.RunTest(driver =>
            {
                var page = new TruthtableDesignerPage(driver, externalTTId, externalTTName);
                page.WaitForPortalSpinner();
                page.CheckFilterButtonIsDisplayed();

                //Filter test - Contains in all columns and Search Input Column
                var filterLayer = page.OpenFilterLayer();
                filterLayer.Search("Dwayne");
                filterLayer.Apply();
                page.EnsureRowCount(1);
                page.AssertCellValue(0, 1, "Dwayne");

                //filter with invalid value
                filterLayer = page.OpenFilterLayer();
                filterLayer.Search("Simon122");
                filterLayer.Apply();
                page.EnsureHasNoDataMessage();

                //Load all data into the table
                filterLayer = page.OpenFilterLayer();
                filterLayer.Search(string.Empty);
                filterLayer.Apply();
                // An empty search restores all five rows.
                page.EnsureRowCount(5);

                //Equals Search and Search in All Columns
                filterLayer = page.OpenFilterLayer();
                filterLayer.Search("17");
                filterLayer.Apply();
                // Searching "17" matches two rows and "23" matches one, so value matching applies
                // to more than one column.
                page.EnsureRowCount(2);

                //filter test - Value Search(In Multiple column) and Truth Table Mapping input Column.
                filterLayer = page.OpenFilterLayer();
                filterLayer.Search("23");
                filterLayer.Apply();
                page.EnsureRowCount(1);
                page.AssertCellValue(0, 1, "John");

                //Filter test - Date parameter search.
                string dateString = WebTestsHelper.ConvertDateTimeToDifferentFormat(new DateTime(1982, 08, 12), "d", new CultureInfo("en-US"));
                filterLayer = page.OpenFilterLayer();
                filterLayer.Search(dateString);
                filterLayer.Apply();

                page.EnsureRowCount(1);
                page.AssertCellValue(0, 1, "Sachin");
                page.AssertCellValue(0, 2, "24");

                //Ensure all data is shown
                filterLayer = page.OpenFilterLayer();
                filterLayer.Reset();
                page.EnsureRowCount(5);

                //Sort By one Column Ascending
                filterLayer = page.OpenFilterLayer();
                // SortBy without an order sorts ascending, so the five rows are then expected in
                // alphabetical order of column 1.
                filterLayer.SortBy("Name Equals");
                filterLayer.Apply();
                page.EnsureRowCount(5);
                page.AssertCellValue(0, 1, "David");
                page.AssertCellValue(1, 1, "Dwayne");
                page.AssertCellValue(2, 1, "John");
                page.AssertCellValue(3, 1, "Pankaj");
                page.AssertCellValue(4, 1, "Sachin");

                //Sort By one Column Descending
                filterLayer = page.OpenFilterLayer();
                // With Order.DESC the same five names are expected from row 4 up to row 0.
                filterLayer.SortBy("Name Equals", Order.DESC);
                filterLayer.Apply();
                page.EnsureRowCount(5);
                page.AssertCellValue(4, 1, "David");
                page.AssertCellValue(3, 1, "Dwayne");
                page.AssertCellValue(2, 1, "John");
                page.AssertCellValue(1, 1, "Pankaj");
                page.AssertCellValue(0, 1, "Sachin");

                //clean up
                filterLayer = page.OpenFilterLayer();
                // After Reset the original row order comes back, which the first-row check
                // confirms.
                filterLayer.Reset();
                page.EnsureRowCount(5);
                page.AssertCellValue(0, 1, "Dwayne");
            }, null, false);
        }

        /// <summary>
        /// Adds Name and Age inputs, builds two negated conditions, then debugs with values that
        /// make both plain conditions false.
        /// </summary>
        [Test]
        public void TestTruthTableWithNotCondition()
        {
            WebTestRunner.RunTest(driver =>
            {
                var page = new TruthtableDesignerPage(driver, SINGLE_DATA_RETURN_TRUTHTABLE_ID, SINGLE_DATA_RETURN_TRUTHTABLE_NAME);
                var dataDesignerPage = page.OpenInputDataDesigner(inputRequired: true);
                dataDesignerPage.ListView.AddRow("Name", "String");
                dataDesignerPage.ListView.AddRow("Age", "Int32");
                dataDesignerPage.SaveAndClose();
                page.WaitUntilSpinnerGone();
                // isNot makes the condition negated, which the header shows as "NOT Name
                // Contains".
                page.BuildCondition(0, "Contains", isNot: true, inputDataKeyValuePairs: "Name");
                
                //second condition
                page.AddColumn();
                page.WaitUntilSpinnerGone();
                page.BuildCondition(1, "Greater Than", isNot: true, inputDataKeyValuePairs: "Age");
                page.EnsureHeaderPhraseColumn("NOT Name Contains", "NOT Age Greater Than");
                page.SetStringConstantToCell(0, 0, "John", "value");
                // The expected values go into "value" and "value2", the property names the two
                // condition types use for their operand.
                page.SetStringConstantToCell(0, 1, "46", "value2");

                //Start debug
                page.Header.Debug();
                page.WaitUntilSpinnerGone();
                var debugDialog = new DebugDialog(page);
                var inputTab = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid;
                var nameEditor = inputTab.GetEditorByDataLabel<StringEditor>("Name");
                nameEditor.Text = "David";
                var ageEditor = inputTab.GetEditorByDataLabel<DigitsEditor>("Age");
                ageEditor.ValueAsInt = 34;
                debugDialog.StartDebugging();

                //Ensure debugger result
                var debugPage = new TruthTableDebuggerPage(driver);
                // With Name "David" and Age 34, "David Contains John" and "34 Greater Than 46" are
                // both false, so their negations evaluate to true.
                debugPage.EnsureRuleStepEval(0, 0, "not David Contains John", true, 0);
                debugPage.EnsureRuleStepEval(0, 1, "not 34 Greater Than 46", true, 0);
                debugPage.Close();

            }, null, false);
        }

        /// <summary>
        /// Builds an "Is True" condition, debugs it, adds a second row and debugs again to check
        /// that both rows evaluate.
        /// </summary>
        [Test]
        public void TestTruthTableWithLogicalRule()
        {
            WebTestRunner.RunTest(driver =>
            {
                var page = new TruthtableDesignerPage(driver, SINGLE_DATA_RETURN_TRUTHTABLE_ID, SINGLE_DATA_RETURN_TRUTHTABLE_NAME);
                page.BuildCondition(0, "Is True", isNot: false, inputDataKeyValuePairs: "check");
                page.SetBoolConstantToCell(0, 0, true, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);
                page.SetBoolConstantToCell(0, 2, true, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);
                var debugDialog = page.Header.Debug();
                // Sets the "check" input checkbox to true so that row 0's condition evaluates to
                // "True Is True".
                debugDialog.UnitTestsRunnerPage.InputCheckBox("check", true);
                debugDialog.StartDebugging();
                var evaluationPage = new TruthTableDebuggerPage(driver);
                evaluationPage.EnsureRuleStepEval(0, 0, "True Is True");
                evaluationPage.Close();
                // A row with the same condition value is added, so the second debug run must show
                // the same evaluation for rows 0 and 1.
                page.AddRow();
                page.SetBoolConstantToCell(1, 0, true, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY);
                debugDialog = page.Header.Debug();
                debugDialog.UnitTestsRunnerPage.InputCheckBox("check", true);
                debugDialog.StartDebugging();
                evaluationPage = new TruthTableDebuggerPage(driver);
                evaluationPage.EnsureRuleStepEval(0, 0, "True Is True");
                evaluationPage.EnsureRuleStepEval(1, 0, "True Is True");

            }, null, false);
        }
        /// <summary>
        /// Picks two sample rows in turn and checks that the evaluation phrases and results in the
        /// table follow the chosen row.
        /// </summary>
        [Test]
        public void EvaluateSampleDataTest()
        {
            WebTestRunner.RunTest(driver =>
            {

                var page = new TruthtableDesignerPage(driver, SAMPLE_DATA_TRUTHTABLE_ID, SAMPLE_DATA_TRUTHTABLE_NAME, "admin@tenant.example", "<admin-password>");

                page.PickSample("500rows.csv", 2);
                page.EnsureRuleStepEval(0, 0, "3 Greater Than 1", true);
                page.EnsureRuleStepEval(0, 1, "3 Less Than 65", true);
                page.EnsureRuleStepEval(0, 2, "True Is True", true);
                page.EnsureRuleStepEval(2, 0, "3 Greater Than 0", true);
                page.EnsureRuleStepEval(2, 1, "3 Less Than 20", true);
                page.EnsureRuleStepEval(2, 2, "True Is True", true);

                // After the second pick the operand changes from 3 to 2, and row 2's conditions,
                // true before, are now expected to be false.
                page.PickSample("500rows.csv", 3);
                page.EnsureRuleStepEval(3, 0, "2 Greater Than 0", true);
                page.EnsureRuleStepEval(3, 1, "2 Less Than 10", true);
                page.EnsureRuleStepEval(3, 2, "False Is True", true);
                page.EnsureRuleStepEval(2, 0, "2 Greater Than 0", false);
                page.EnsureRuleStepEval(2, 1, "2 Less Than 20", false);
                page.EnsureRuleStepEval(2, 2, "False Is True", false);

            }, null, false);
        }

        /// <summary>
        /// Checks that enum values are shown as their text and that debugging with "1.6EL" matches
        /// row 2 but not row 0.
        /// </summary>
        [Test]
        public void TestTruthTableWithEnumDataType()
        {
            WebTestRunner.RunTest(driver =>
            {
                var page = new TruthtableDesignerPage(driver, "c35e963b-fda3-11ea-80e0-00155d0a2c10", "TruthTableWithEnumDataType");
                page.AssertCellValue(0, 0, "1");
                page.AssertCellValue(2, 0, "1.6EL");

                var debugDialog = page.Header.Debug();
                var editor = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<ComboEditor>("val");
                editor.ClickOnDropDownButton();
                editor.SelectItem("1.6EL");
                debugDialog.StartDebugging();
                var evaluationPage = new TruthTableDebuggerPage(driver);
                evaluationPage.EnsureRuleStepEval(0, 0, "1.6EL is 1", false);
                evaluationPage.EnsureRuleStepEval(2, 0, "1.6EL is 1.6EL", true);
            }, null, false);
        }

        /// <summary>
        /// For each of four input types, ignores the input mapping of a cell and sets a value, then
        /// checks that a null validation disappears once the mapping is ignored.
        /// </summary>
        [Test]
        public void IgnoreInputMappingTest()
        {
            // Test truth table
            WebTestRunner.RunTest(remoteDriver =>
            {
                // Ignore input mapping test
                var page = new TruthtableDesignerPage(remoteDriver, "1ad0791a-66d8-11eb-aa8b-408d5c973c5c", "Truth Table Ignore Input Mapping", "admin@tenant.example", "<admin-password>");

                // Input data as null
                page.SelectOutputCellInputMappingType(0, 0, MappingType.Clear)
                .IgnoreInputMappingFromLayer(0, 0)
                .EnsureInputMappingIgnored(0, 0)
                .SetStringConstantToCell(0, 0, "admin", WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY)
                .AssertCellValue(0, 0, "admin")
                .IgnoreInputMapping(0, 0)
                .EnsureInputMappingIgnored(0, 0);

                // Input data as composite type
                page.IgnoreInputMappingFromLayer(0, 1)
                .EnsureInputMappingIgnored(0, 1)
                .SetStringConstantToCell(0, 1, "12", "Low Value")
                .AssertCellValue(0, 1, "12 and 100")
                .IgnoreInputMapping(0, 1)
                .EnsureInputMappingIgnored(0, 1)
                .SetStringConstantToCell(0, 1, "13", "Low Value")
                .AssertCellValue(0, 1, "13 and 100")
                .SetStringConstantToCell(0, 1, "45", "Low Value")
                .AssertCellValue(0, 1, "45 and 100")
                .IgnoreInputMappingFromLayer(0, 1)
                .EnsureInputMappingIgnored(0, 1);

                // Input data as date type
                page.IgnoreInputMappingFromLayer(0, 2)
                .EnsureInputMappingIgnored(0, 2)
                .SetIntersectionDateValue(0, 2, new DateTime(2012, 02, 03), "end Date")
                .AssertCellValue(0, 2, "2/3/2012")
                .IgnoreInputMapping(0, 2)
                .EnsureInputMappingIgnored(0, 2);

                // Input data as boolean
                page.IgnoreInputMappingFromLayer(0, 3)
                .EnsureInputMappingIgnored(0, 3)
                .SetBoolConstantToCell(0, 3, false, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY)
                .AssertBoolCellValue(0, 3, false)
                .IgnoreInputMapping(0, 3)
                .EnsureInputMappingIgnored(0, 3);

                // Ignore input mapping while validation occurs
                page.SetStringConstantToCell(0, 0, string.Empty, WebTestsHelper.TRUTHTABLE_VALUE_PROPERTY)
                    .AssertCellValue(0, 0, string.Empty)
                    .EnsureExpectedValueValidation(0, 0, BreakLevel.Fatal, "Property Name can't be null.");

                // Cell (0,0) was just cleared and shows a null validation; ignoring its input
                // mapping must remove that validation.
                page.IgnoreInputMapping(0, 0)
                    .EnsureInputMappingIgnored(0, 0)
                    .EnsureNoExpectedValueValidation(0, 0);

            }, null);
        }

        /// <summary>
        /// Copies a stored truth table through the list page context menu, checks the copy's
        /// columns, outputs and values, and deletes the copy in the finally block.
        /// </summary>
        [Test]
        public void CopyTruthTableTest()
        {
            // Declared outside the lambda so the finally block can see the id captured inside the
            // try.
            string truthTableId = string.Empty;
            WebTestRunner.RunTest(driver =>
            {
                var page = new HomePage(driver, "fadd7010-bb82-11ea-aa37-408d5c973c5c", "List");
                page.WaitForPortalSpinner();
                try
                {
                    page.ListPageGridView.ContextClickOnEntity("DateGreaterThanAndNumberEqualsWithoutDecimal");
                    var contextMenu = new ContextMenu(driver);
                    // Hovering "Edit" opens its sub-menu, where "Copy Truth Table" can then be
                    // clicked.
                    contextMenu.HoverOnAction("Edit").ClickOnSubAction("Copy Truth Table");

                    //in this dialog
                    var dialog = new PropertyGridDialog(page, "Copy Truth Table", isColumnPropertyEditorDialog: true);
                    var nameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    nameEditor.Clear();
                    string name = "TruthTableCopy";
                    nameEditor.Text = name;
                    dialog.SubmitValueOnPropertyGrid();
                    dialog.WaitUntilSpinnerGone();

                    //truth table
                    var ttPage = new TruthtableDesignerPage(driver, name, 0);
                    // The copy's id is captured as soon as its designer opens, so any later failed
                    // assertion still leads to cleanup.
                    truthTableId = ttPage.EntityId;
                    ttPage.EnsureHeaderPhraseColumn("Date Greater Than", "Number Equals Without Decimal");
                    ttPage.EnsureHeaderOutputCount(2);
                    ttPage.EnsureHasOutputs("Is Married", "City");
                    ttPage.EnsureRowCount(3);
                    // The date is checked in the en-US short date pattern through the test helper.
                    ttPage.AssertCellValue(0, 0, WebTestsHelper.ConvertDateTimeToDifferentFormat(new DateTime(2020, 07, 01), "d", new CultureInfo("en-US")));
                    ttPage.AssertCellValue(0, 1, "56");
                    ttPage.AssertCellValue(0, 3, "Miami");
                }
                finally
                {
                    // Deletes the copy only when its id was captured; if the test fails before the
                    // designer opens, the id is still empty and nothing is deleted.
                    if (!string.IsNullOrEmpty(truthTableId))
                        TruthTableService.Instance.DeleteTruthTable(UserContextHolder.GetCurrent(), truthTableId);
                }

            }, null, false);

        }
        }
}
