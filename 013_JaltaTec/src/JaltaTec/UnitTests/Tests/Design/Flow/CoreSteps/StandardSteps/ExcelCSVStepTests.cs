/*
 * Exercises the spreadsheet and CSV flow steps. Most tests build a FileData from inline bytes or
 * from a workbook in the unit-test module's Resources folder, call static operations on
 * ExcelAndCSVSteps, ExcelAndCSVStylingSteps or ExcelUtility, and check the results with
 * FrameworkUnitTestAssertion. The steps mutate the FileData passed to them, and later calls on the
 * same object see those changes. Where persistence matters, UpdateFileWithData runs first, and the
 * bytes are written to a temp file and reloaded. The remaining tests start stored flows through
 * FlowEngine and read named entries from ResultData. In the calls whose results show it, rows
 * count from 0 and columns count from 1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Holds no fields, so no state is shared between tests. Each test reads its own fresh copy of
    /// the resource bytes, and edits are only ever written to temp files, never to the workbooks in
    /// the Resources folder.
    /// </summary>
    [FrameworkUnitTestCategory("Flow Steps")]
    public class ExcelCSVStepTests : IUnitTest
    {

        #region Public Class methods

        /// <summary>
        /// Carries the setup attribute, but the body is empty, so no state is prepared before the
        /// tests run.
        /// </summary>
        [UnitTestSetupMethod]
        public void SetLicense()
        {
        }

        /// <summary>
        /// Tests converting a CSV to an excel file.
        /// </summary>
        public void ConvertCSVToExcel()
        {
            // Three CRLF-separated lines: a header row (note the space before Column2) and two
            // data rows whose second field is numeric. ASCII is enough because every character is
            // in that range.
            var csvData = Encoding.ASCII.GetBytes("Column 1, Column2\r\nTest Value 1,32\r\nTest Value 2,45");
            var csvFile = new FileData("Test.csv", csvData);

            // Only the output type is given here, so every other conversion option takes its
            // default. The later tests pass explicit flags instead.
            var excelFile = ExcelAndCSVSteps.ConvertCsvToExcel(csvFile, CsvFileType.Excel_xlsx);

            FrameworkUnitTestAssertion.AssertNotNull(excelFile, "file result was null.");
            // Three lines are expected because the header row is kept as an ordinary row in the
            // sheet when the options are left at their defaults.
            int lineCount = ExcelAndCSVSteps.GetLineCount(excelFile, CsvFileType.Excel_xlsx);
            // Reads row 1, column 2 of worksheet 0 as text. Row 0 is the header, so row 1 is "Test
            // Value 1,32", and its second field gives "32".
            string outValue = ExcelAndCSVSteps.GetValue(excelFile, CsvFileType.Excel_xlsx, 1, 2, false, 0);
            FrameworkUnitTestAssertion.Assert(lineCount == 3, $"Expected 3, but got {lineCount}");
            FrameworkUnitTestAssertion.Assert(outValue == "32", "Expected 32, but got " + outValue);
        }

        /// <summary>
        /// testing for bug XP-323
        /// </summary>
        public void SettingFormulaAddedByStep()
        {
            // Identifies a stored flow definition; the test relies on that flow's content and does
            // not build anything itself.
            string flowName = "a6291dd3-75a9-11e4-a972-00155d0f1101";
            // Starts the flow with an empty input array, so the flow runs only on the values it
            // defines itself.
            FlowExecutionStateInstruction flow = FlowEngine.Start(flowName, new DataPair[0]);
            // Reads back the value recorded under the "FORMULA RESULT" token while the flow ran.
            string result = UnitTestController.GetTokenValue("FORMULA RESULT");
            // Passes only when the recorded value is the literal "novalue". Any other result,
            // including an empty one, means the formula set by an earlier step was lost.
            FrameworkUnitTestAssertion.Assert(result == "novalue", "Formula got cleared out.");
        }
       
        /// <summary>
        /// test creating new excel file
        /// </summary>
        public void TestCreateNewExcelFile()
        {
            string fileName;

            string[] worksheetNames;

            // One loop pass per scenario. The switch below has cases 0 through 6, and each case
            // sets its own fileName and worksheetNames before calling CreateNewExcelFile.
            const int NUMBER_OF_TESTS = 7;

            for (int i = 0; i < NUMBER_OF_TESTS; i++)
            {
                FileData excelFile;
                // Each case is independent: it creates a fresh file and asserts on it, and no case
                // reads the output of another.
                switch (i)
                {
                    // Baseline case: three named sheets and a plain base name, which should yield
                    // "test.xlsx" with every name findable.
                    case 0: // when the fileName and the worksheetNames are both valid. 

                        fileName = "test";

                        worksheetNames = new string[] { "A", "B", "C" };

                        excelFile = ExcelAndCSVSteps.CreateNewExcelFile(fileName, worksheetNames);

                        FrameworkUnitTestAssertion.AssertNotNull(excelFile, "Fail: Test [0] File data is null");

                        // FileType is compared without a leading dot, while FileName below
                        // includes ".xlsx", so the two properties use different forms.
                        FrameworkUnitTestAssertion.Assert(excelFile.FileType == "xlsx", "Fail: File type isn't a .xlsx");

                        FrameworkUnitTestAssertion.Assert(excelFile.FileName == fileName+".xlsx", "Fail: File name was incorrectly set");

                        // The sheet count must equal the number of names supplied, so no default
                        // sheet is added next to the named ones.
                        FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetCount(excelFile, CsvFileType.Excel_xlsx) == worksheetNames.Length, "Fail: Not all worksheets were added.");

                        for (int index = 0; index < worksheetNames.Length; index++)
                        {
                            // GetWorksheetIndexFromName returns -1 for a missing name, so any
                            // non-negative index counts as found.
                            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, worksheetNames[index]) != -1, "Fail: Worksheet name is missing or corrupt");
                        }

                        break;
                    // An empty base name still gets the extension appended, giving exactly
                    // ".xlsx".
                    case 1: // when the fileName is an empty string

                        fileName = "";

                        worksheetNames = new string[] {"A","B","C"};

                        excelFile = ExcelAndCSVSteps.CreateNewExcelFile(fileName, worksheetNames);

                        FrameworkUnitTestAssertion.AssertNotNull(excelFile, "Fail: File data is null");

                        // fileName is "" here, so the expected value is ".xlsx"; the concatenation
                        // just documents how it is formed.
                        FrameworkUnitTestAssertion.Assert(excelFile.FileName == fileName+ ".xlsx", "Fail: File name was incorrectly set");

                        FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetCount(excelFile, CsvFileType.Excel_xlsx) == worksheetNames.Length, "Fail: Not all worksheets were added.");

                        for (int index = 0; index < worksheetNames.Length; index++)
                        {
                            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, worksheetNames[index]) != -1, "Fail: Worksheet name is missing or corrupt");
                        }

                        break;
                    // A null base name is treated like an empty one, so the result is again
                    // ".xlsx" rather than an exception.
                    case 2: // when the fileName is a null object

                        fileName = null;

                        worksheetNames = new string[] { "A","B","C" };

                        excelFile = ExcelAndCSVSteps.CreateNewExcelFile(fileName, worksheetNames);

                        FrameworkUnitTestAssertion.AssertNotNull(excelFile, "Fail: File data is null");

                        // The expected name is written as a literal because fileName + ".xlsx"
                        // with a null fileName also evaluates to ".xlsx" in C#.
                        FrameworkUnitTestAssertion.Assert(excelFile.FileName == ".xlsx", "Fail: File name was incorrectly set. Should be '.xlsx'");

                        FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetCount(excelFile, CsvFileType.Excel_xlsx) == worksheetNames.Length, "Fail: Not all worksheets were added.");

                        for (int index = 0; index < worksheetNames.Length; index++)
                        {
                            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, worksheetNames[index]) != -1, "Fail: Worksheet name is missing or corrupt");
                        }

                        break;
                    // Two blank names should still produce two sheets, each given a generated
                    // default name.
                    case 3: // When the worksheetNames contains unnamed worksheets 

                        fileName = "test";

                        worksheetNames = new string[] { "", "" };

                        excelFile = ExcelAndCSVSteps.CreateNewExcelFile(fileName, worksheetNames);

                        FrameworkUnitTestAssertion.AssertNotNull(excelFile, "Fail: File data is null");

                        FrameworkUnitTestAssertion.Assert(excelFile.FileName == fileName + ".xlsx", "Fail: File name was incorrectly set. Should be 'test.xlsx'");

                        FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetCount(excelFile, CsvFileType.Excel_xlsx) == worksheetNames.Length, "Fail: Not all worksheets were added.");

                        for (int index = 0; index < worksheetNames.Length; index++)
                        {
                            // Blank names become "Sheet" plus a 1-based position: index 0 gives
                            // "Sheet1" and index 1 gives "Sheet2".
                            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, "Sheet" + (index + 1)) != -1, "Fail: Worksheet name is missing or corrupt");
                        }


                        break;
                    // With no names at all, the file is expected to contain exactly one sheet,
                    // named "Sheet1".
                    case 4: // When worksheetNames is null

                        fileName = "test";

                        worksheetNames = null;

                        excelFile = ExcelAndCSVSteps.CreateNewExcelFile(fileName, worksheetNames);

                        FrameworkUnitTestAssertion.AssertNotNull(excelFile, "Fail: File data is null");

                        FrameworkUnitTestAssertion.Assert(excelFile.FileName == fileName + ".xlsx", " Fail: File name was incorrectly set. Should be 'test.xlsx'");

                        // A count of exactly 1 confirms that a single default sheet is created
                        // when no names are given.
                        FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetCount(excelFile, CsvFileType.Excel_xlsx) == 1, "Fail: There should be 1 worksheet.");

                        FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, "Sheet"+ 1) != -1, "Fail: Worksheet name should have been Sheet1");

                        break;
                    // An empty array behaves the same as null: one sheet named "Sheet1".
                    case 5: // when worksheetNames is an empty array

                        worksheetNames = new string[0];

                        fileName = "test";

                        excelFile = ExcelAndCSVSteps.CreateNewExcelFile(fileName, worksheetNames);

                        FrameworkUnitTestAssertion.AssertNotNull(excelFile, "Fail: File data is null");

                        FrameworkUnitTestAssertion.Assert(excelFile.FileName == fileName + ".xlsx", " Fail: File name was incorrectly set. Should be 'test.xlsx'");

                        FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetCount(excelFile, CsvFileType.Excel_xlsx) == 1, "Fail: There should be 1 worksheet.");

                        FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, "Sheet" + 1) != -1, "Fail: Worksheet name should have been Sheet1");

                        break;
                    // Combines both fallbacks: the name becomes ".xlsx" and a single default
                    // "Sheet1" is created.
                    case 6: // when fileName is null and worksheetNames is null

                        fileName = null;

                        worksheetNames = null;

                        excelFile = ExcelAndCSVSteps.CreateNewExcelFile(fileName, worksheetNames);

                        FrameworkUnitTestAssertion.AssertNotNull(excelFile, "Fail: File data is null");

                        FrameworkUnitTestAssertion.Assert(excelFile.FileName == ".xlsx", " Fail: File name was incorrectly set. Should be '.xlsx'");

                        FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetCount(excelFile, CsvFileType.Excel_xlsx) == 1, "Fail: There should be 1 worksheet.");

                        FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, "Sheet" + 1) != -1, "Fail: Worksheet name should have been Sheet1");

                        break;
                }


            }

        }
        /// <summary>
        /// testing to ensure the unicode characters are not getting stripped when
        /// using import csv step. 
        /// </summary>
        public void TestSpecialCharactersInCSV()
        {
            // UTF-8 bytes carry the non-ASCII letters in the second data field. Encoding these
            // strings with ASCII would turn each such letter into '?'.
            var csvData = Encoding.UTF8.GetBytes("Column 1, Column2\r\nTest Value 1,tëst\r\nTest Value 2,Fußball");
            var csvFile = new FileData("Test.csv", csvData);

            var row = new DynamicDataRow(csvFile, CsvFileType.Csv, lineIndex: 1, separator: CSVSeparator.Comma, firstRowIsFieldNames: false, worksheetIndex: null);

            // Field02 is the second comma-separated field of that line, and it must come back with
            // its accented character intact.
            var catValue = row.Field02.TextValue;
            FrameworkUnitTestAssertion.Assert(catValue.Equals("tëst"), "Values do not match");
        }


        /// <summary>
        /// Tests converting a CSV to an excel file with numbers,
        /// using the step with number format true
        /// </summary>
        public void ConvertCSVToExcelTestNumberFormat()
        {
            // Same three-line CSV as ConvertCSVToExcel, so the expected counts and values match
            // that test's trace.
            var csvData = Encoding.ASCII.GetBytes("Column 1, Column2\r\nTest Value 1,32\r\nTest Value 2,45");
            var csvFile = new FileData("Test.csv", csvData);

            // The fourth argument is false, so the header row is kept (ConvertCSVToExcelSkip shows
            // true drops it). The final true is the option that, per the summary, enables number
            // formatting.
            var excelFile = ExcelAndCSVSteps.ConvertCsvToExcel(csvFile, CsvFileType.Excel_xlsx, true, default(bool), true);


            FrameworkUnitTestAssertion.AssertNotNull(excelFile, "File is null, should not be");
            int lineCount = ExcelAndCSVSteps.GetLineCount(excelFile, CsvFileType.Excel_xlsx);

            //testing reading number as decimal 
            decimal outValue = ExcelAndCSVSteps.GetNumericValue(excelFile, CsvFileType.Excel_xlsx, 1, 2, false, 0);
            // The header is kept, so the count is 3: one header line and two data lines.
            FrameworkUnitTestAssertion.Assert(lineCount == 3, $"Expected 3, but got {lineCount}");
            // Row 1, column 2 holds the text "32" in the CSV; GetNumericValue must return it as
            // the decimal 32.
            FrameworkUnitTestAssertion.Assert(outValue == 32, $"Expected 32, but got {outValue}");
        }

        /// <summary>
        /// Tests converting a CSV to an excel file with numbers,
        /// using the step with number format true
        /// </summary>
        public void CSVConvertingNumerics()
        {
            // Resolves the resource CSV relative to the unit-test module's deploy folder, so the
            // file has to be deployed alongside the module.
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                           "Resources", "simple numeric csv.csv");
            // The CSV content comes only from the deployed resource, so the expected values below
            // depend on that file staying unchanged.
            var csvData = File.ReadAllBytes(fullName);
            var csvFile = new FileData("Test.csv", csvData);

            // Uses the same flag combination as ConvertCSVToExcelTestNumberFormat: the first row
            // kept and number formatting on.
            var excelFile = ExcelAndCSVSteps.ConvertCsvToExcel(csvFile, CsvFileType.Excel_xlsx, true, default(bool), true);


            FrameworkUnitTestAssertion.AssertNotNull(excelFile, "File is null but should not be.");

            int lineCount = ExcelAndCSVSteps.GetLineCount(excelFile, CsvFileType.Excel_xlsx);

            //testing reading number as decimal 
            decimal outValue = ExcelAndCSVSteps.GetNumericValue(excelFile, CsvFileType.Excel_xlsx, 1, 2, false, 0);
            // The resource is expected to give three lines, and row 1, column 2 of worksheet 0
            // must read back as the decimal 2.
            FrameworkUnitTestAssertion.Assert(lineCount == 3, $"Expected 3, but got {lineCount}");
            FrameworkUnitTestAssertion.Assert(outValue == 2, $"Expected 2, but got {outValue}");
        }

        /// <summary>
        /// tests that for a CSV file the GetValue function throws an error
        /// </summary>
        public void GetValueDoesntWorkWithCSV()
        {
            // Same small CSV used by the Excel conversion tests, passed here as a plain CSV file.
            var csvData = Encoding.ASCII.GetBytes("Column 1, Column2\r\nTest Value 1,32\r\nTest Value 2,45");
            var csvFile = new FileData("Test.csv", csvData);

            // With worksheetNumber null, GetValue works on a CSV and must return a non-null value
            // for row 1, column 1.
            var outValue = ExcelAndCSVSteps.GetValue(csvFile, CsvFileType.Csv, 1, 1, false, null);
            FrameworkUnitTestAssertion.AssertNotNull(outValue, "GetValue result was null.");

            try
            {
                // Supplying a worksheet number for a CSV input is the case under test. The boolean
                // argument is omitted, so its default is used.
                outValue = ExcelAndCSVSteps.GetValue(csvFile, CsvFileType.Csv, 1, 1, worksheetNumber: 1);
                
            }
            catch (BusinessRuleException)
            {
                // Reaching this catch means GetValue threw the expected exception type, so the
                // test ends here as a pass.
                return;
            }

            // Runs only when no BusinessRuleException was thrown, and fails the test
            // unconditionally. Any other exception type propagates out of the method.
            FrameworkUnitTestAssertion.AssertAlways("GetValue should have thrown an exception if used with CSV and worksheet number is shown.");
        }

        /// <summary>
        /// Tests converting a CSV to an excel file with skipping the first row.
        /// </summary>
        public void ConvertCSVToExcelSkip()
        {
            // Same input as ConvertCSVToExcel, so the two tests can be compared directly.
            var csvData = Encoding.ASCII.GetBytes("Column 1, Column2\r\nTest Value 1,32\r\nTest Value 2,45");
            var csvFile = new FileData("Test.csv", csvData);

            // The fourth argument is true here, and the asserts show it drops the header row. The
            // sheet keeps only the two data lines.
            var excelFile = ExcelAndCSVSteps.ConvertCsvToExcel(csvFile, CsvFileType.Excel_xlsx, true, true);
            FrameworkUnitTestAssertion.AssertNotNull(excelFile, "Expected the file to not be null");
            int lineCount = ExcelAndCSVSteps.GetLineCount(excelFile, CsvFileType.Excel_xlsx);
            string outValue = ExcelAndCSVSteps.GetValue(excelFile, CsvFileType.Excel_xlsx, 1, 2, false, 0);
            FrameworkUnitTestAssertion.Assert(lineCount == 2, $"Expected 2, but got {lineCount}");
            // With the header gone, row 1 is the former third line "Test Value 2,45", so column 2
            // is "45" rather than "32".
            FrameworkUnitTestAssertion.Assert(outValue == "45", "Expected 45, but got " + outValue);
        }
        /// <summary>
        /// tests converting a excel file to a csv file
        /// </summary>
        public void ConvertExcelToCSV()
        {
            // The workbook comes from the deployed Resources folder, and the expected length and
            // character positions below are tied to its content.
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"), 
                                           "Resources", "TestSheet.xlsx");
            var excelData = File.ReadAllBytes(fullName);
            var exelFile = new FileData("Test.xslx",excelData);
            // Converts with default options, so the output includes every row of the sheet.
            var csvFile = ExcelAndCSVSteps.ConvertExcelToCsv(exelFile, CsvFileType.Excel_xlsx);
            FrameworkUnitTestAssertion.AssertNotNull(csvFile, "File is null but should not be.");
            // ASCII decoding maps each byte to exactly one char, so data.Length equals the byte
            // count of the produced CSV.
            string data = Encoding.ASCII.GetString(csvFile.Contents);
            // 147, and the characters at offsets 10 and 140, are fixed facts about this resource.
            // Editing TestSheet.xlsx or changing separators or line endings in the converter
            // shifts them.
            FrameworkUnitTestAssertion.Assert(147 == data.Length, "Expected 147, but got {0}", data.Length);
            FrameworkUnitTestAssertion.Assert('e' == data[10], "Expected the letter e, but got {0}", data[10]);
            FrameworkUnitTestAssertion.Assert('a' == data[140], "Expected the letter a, but got {0}", data[140]);
        }
        /// <summary>
        /// tests converting an excel file to a csv file useing the step
        /// </summary>
        public void ConvertExcelToCSVSkip()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                           "Resources", "TestSheet.xlsx");
            var excelData = File.ReadAllBytes(fullName);
            var exelFile = new FileData("Test.xslx", excelData);
            // Passes two extra true flags, which shorten the output from 147 to 101 characters,
            // and then checks a single offset in the shorter text.
            var csvFile = ExcelAndCSVSteps.ConvertExcelToCsv(exelFile, CsvFileType.Excel_xlsx, true, true);
            FrameworkUnitTestAssertion.AssertNotNull(csvFile, "File is null.  Should not be.");
            string data = Encoding.ASCII.GetString(csvFile.Contents);
            FrameworkUnitTestAssertion.Assert(101 == data.Length, "Expected 101 but got {0}", data.Length);
            // Offset 94 lies near the end of the 101-character output, so a change in row content
            // or separators moves it.
            FrameworkUnitTestAssertion.Assert('a' == data[94], "Expected the letter a but got {0}", data[94]);
        }
        /// <summary>
        /// tests trying to split columns using the step.
        /// </summary>
        public void TrySplitColumn()
        {
            // The resource is a workbook prepared so that column 1 holds comma-separated text to
            // split.
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                           "Resources", "TestColSplit.xlsx");
            var excelData = File.ReadAllBytes(fullName);
            var excelFile = new FileData("Test.xslx", excelData);
            // Splits column 1 on "," with count argument 3 on worksheet 0. The step works on
            // excelFile in place and returns nothing.
            ExcelAndCSVSteps.SplitExcelColumn(excelFile, CsvFileType.Excel_xlsx, 1, ",", 3, 0);
            // Writes the in-place changes back into excelFile.Contents before the reads below.
            ExcelAndCSVSteps.UpdateFileWithData(excelFile, CsvFileType.Excel_xlsx);
            FrameworkUnitTestAssertion.AssertNotNull(excelFile.Contents, "file is null, should not be.");
            int lineCount = ExcelAndCSVSteps.GetLineCount(excelFile, CsvFileType.Excel_xlsx);
            // Row 1, column 4 must hold "Value 4", so the split has spread text across new columns
            // to the right.
            string value1= ExcelAndCSVSteps.GetValue(excelFile, CsvFileType.Excel_xlsx, 1, 4, false, 0);
            // Row 2, column 3 must keep its leading space and the embedded ", Value 4", so the
            // split neither trims whitespace nor always breaks at every comma in that row.
            string value2 = ExcelAndCSVSteps.GetValue(excelFile, CsvFileType.Excel_xlsx, 2, 3, false, 0);
            // The split adds columns only: the row count stays at 3.
            FrameworkUnitTestAssertion.Assert(lineCount == 3, $"Expected 3, but got {lineCount}");
            FrameworkUnitTestAssertion.Assert(value1 == "Value 4", "Expected Value 4, but got " + value1);
            FrameworkUnitTestAssertion.Assert(value2 == " Value 3, Value 4", "Expected ' Value 3, Value 4', but got " + value2);
        }
        /// <summary>
        /// Reads the formula text of the cell at row 6, column 4 in TestExcel.xlsx.
        /// </summary>
        public void TestGetFormula()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            // GetFormulaValue returns the formula as written, not its computed result.
            string result = ExcelAndCSVSteps.GetFormulaValue(excelFile, CsvFileType.Excel_xlsx, 6, 4);

            // The expected text includes the leading "=", so callers receive the formula exactly
            // as stored.
            FrameworkUnitTestAssertion.Assert(result == "=A2*B1", "Expected formula: {0}", "=A2*B1");
        }

        /// <summary>
        /// Applies red borders on all four sides of one cell through SetBorders, then reads each
        /// side back through ExcelUtility.
        /// </summary>
        public void TestSetBorders()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            // Builds the color from its name "Red", which the asserts compare with
            // System.Drawing's Color.Red.
            DesignerColor color = new DesignerColor()
            {
                ColorName = "Red"
            };
            // The cell is row 6, column 4; the four true flags enable top, bottom, left and right,
            // and Light is the line weight.
            ExcelAndCSVStylingSteps.SetBorders(excelFile, 6, 4, color, true, true, true, true,
                                TorveNor.Utilities.Data.LineWeight.Light, CsvFileType.Excel_xlsx);
            // Each border side is read separately, so a failure message identifies the side that
            // did not take the color.
            Color topBorderColor = ExcelUtility.GetTopBorderColor(excelFile, 6, 4, CsvFileType.Excel_xlsx);
            Color bottomBorderColor = ExcelUtility.GetBottomBorderColor(excelFile, 6, 4, CsvFileType.Excel_xlsx);
            Color leftBorderColor = ExcelUtility.GetLeftBorderColor(excelFile, 6, 4, CsvFileType.Excel_xlsx);
            Color rightBorderColor = ExcelUtility.GetRightBorderColor(excelFile, 6, 4, CsvFileType.Excel_xlsx);
            // Compares ToArgb values because Color equality also compares the name and known-color
            // state; a color read back from the file would not equal Color.Red even when its ARGB
            // matches.
            FrameworkUnitTestAssertion.Assert(topBorderColor.ToArgb() == Color.Red.ToArgb(), "Expected {0}, but got {1}", Color.Red.ToArgb(), topBorderColor.ToArgb());
            FrameworkUnitTestAssertion.Assert(bottomBorderColor.ToArgb() == Color.Red.ToArgb(), "Expected {0}, but got {1}", Color.Red.ToArgb(), bottomBorderColor.ToArgb());
            FrameworkUnitTestAssertion.Assert(leftBorderColor.ToArgb() == Color.Red.ToArgb(), "Expected {0}, but got {1}", Color.Red.ToArgb(), leftBorderColor.ToArgb());
            FrameworkUnitTestAssertion.Assert(rightBorderColor.ToArgb() == Color.Red.ToArgb(), "Expected {0}, but got {1}", Color.Red.ToArgb(), rightBorderColor.ToArgb());
        }
        /// <summary>
        /// Same arguments and checks as TestSetBorders, but through SetExcelBorders, so both step
        /// methods must produce identical borders.
        /// </summary>
        public void TestSetExcelBorders()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            DesignerColor color = new DesignerColor()
            {
                ColorName = "Red"
            };
            ExcelAndCSVStylingSteps.SetExcelBorders(excelFile, 6, 4, color, true, true, true, true,
                                TorveNor.Utilities.Data.LineWeight.Light, CsvFileType.Excel_xlsx);
            Color topBorderColor = ExcelUtility.GetTopBorderColor(excelFile, 6, 4, CsvFileType.Excel_xlsx);
            Color bottomBorderColor = ExcelUtility.GetBottomBorderColor(excelFile, 6, 4, CsvFileType.Excel_xlsx);
            Color leftBorderColor = ExcelUtility.GetLeftBorderColor(excelFile, 6, 4, CsvFileType.Excel_xlsx);
            Color rightBorderColor = ExcelUtility.GetRightBorderColor(excelFile, 6, 4, CsvFileType.Excel_xlsx);
            FrameworkUnitTestAssertion.Assert(topBorderColor.ToArgb() == Color.Red.ToArgb(), "Expected {0}, but got {1}", Color.Red.ToArgb(), topBorderColor.ToArgb());
            FrameworkUnitTestAssertion.Assert(bottomBorderColor.ToArgb() == Color.Red.ToArgb(), "Expected {0}, but got {1}", Color.Red.ToArgb(), bottomBorderColor.ToArgb());
            FrameworkUnitTestAssertion.Assert(leftBorderColor.ToArgb() == Color.Red.ToArgb(), "Expected {0}, but got {1}", Color.Red.ToArgb(), leftBorderColor.ToArgb());
            FrameworkUnitTestAssertion.Assert(rightBorderColor.ToArgb() == Color.Red.ToArgb(), "Expected {0}, but got {1}", Color.Red.ToArgb(), rightBorderColor.ToArgb());
        }
        /// <summary>
        /// Sets the font size of cell row 1, column 1 to 20 and reads it back from the same
        /// FileData without saving in between.
        /// </summary>
        public void TestSetFontSize()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestSheet.xlsx");
            FileData excelFile = new FileData("TestSheet.xlsx", File.ReadAllBytes(fullName));
            ExcelAndCSVStylingSteps.SetFontSize(excelFile, 1, 1, 20, CsvFileType.Excel_xlsx);
            int actual = ExcelUtility.GetFontSize(excelFile, 1, 1, CsvFileType.Excel_xlsx);
            FrameworkUnitTestAssertion.Assert(actual == 20, "Expected 20, but got {0}", actual);
        }
        /// <summary>
        /// tests replacing values when replacing a column
        /// </summary>
        public void TestReplaceValueInColumn()
        {
            // Starts as null so that the finally block skips deletion if the test fails before the
            // temp file is created.
            FileInfo copiedTestFile = null;
            try
            {
                string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                              "Resources", "TestExcel.xlsx");
                FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
                // Replaces "old value" with "new value" in column 1. Column numbers start at 1
                // here, as TestInvalidColumnNumber confirms.
                ExcelAndCSVSteps.ReplaceValueInColumn(excelFile, CsvFileType.Excel_xlsx, 1, "old value", "new value");
                // Serializes the edited workbook into Contents; the reread below sees only what
                // this call wrote.
                ExcelAndCSVSteps.UpdateFileWithData(excelFile, CsvFileType.Excel_xlsx);
                // Path.GetTempFileName creates an empty file on disk, which is then overwritten
                // with the workbook bytes.
                copiedTestFile = new FileInfo(Path.GetTempFileName());
                FileUtilities.WriteFile(copiedTestFile, excelFile.Contents);
                // Reloads the bytes from disk and reads row 0, column 1, so the check covers the
                // value after a full write and read.
                string result = ExcelUtility.GetValue<string>(FileData.ReadFileData(copiedTestFile.FullName), CsvFileType.Excel_xlsx, 0, 1);
                FrameworkUnitTestAssertion.Assert(result == "new value", "Expected new value in column");
            }
            finally
            {
                // Removes the temp file whether the assert passed or failed.
                if (copiedTestFile != null)
                    copiedTestFile.Delete();
            }
        }
        /// <summary>
        /// tests to ensure that when a row is replaced current rows are removed
        /// </summary>
        public void TestReplaceRow()
        {
            // ReplaceRow below works on an unsaved copy loaded from the resource, and the result
            // is read from the same object.
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            // Replaces row 0 with the single value "new value".
            ExcelAndCSVSteps.ReplaceRow(excelFile, CsvFileType.Excel_xlsx, 0, "new value");
            // Column 1 of row 0 must hold the replacement. No save is done, so the read goes
            // through the same FileData.
            string result = ExcelUtility.GetValue<string>(excelFile, CsvFileType.Excel_xlsx, 0, 1);
            FrameworkUnitTestAssertion.Assert(result == "new value", "Expected 'new value' in row");
        }
        /// <summary>
        /// tests retrieving the worksheet count
        /// </summary>
        public void TestGetWorksheetCount()
        {
            // TestExcel.xlsx is expected to contain exactly three sheets. The add and remove tests
            // below build on that count.
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            int result = ExcelAndCSVSteps.GetWorksheetCount(excelFile, CsvFileType.Excel_xlsx);
            FrameworkUnitTestAssertion.Assert(result == 3, 
                                              "Expected " + 3 + " worksheet number");
        }
        /// <summary>
        /// tests retrieval of worksheet name from index
        /// </summary>
        public void TestGetWorksheetNameFromIndex()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            // Index 1 must map to "Sheet2", so worksheet indexes start at 0.
            string result = ExcelAndCSVSteps.GetWorksheetNameFromIndex(excelFile, CsvFileType.Excel_xlsx, 1);
            FrameworkUnitTestAssertion.Assert(result == "Sheet2", 
                                              "Expected Sheet2 worksheet number");
        }
        /// <summary>
        /// tests retrieving worksheet index from a name
        /// </summary>
        public void TestGetWorksheetIndexFromName()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            // The inverse lookup: "Sheet2" maps back to index 1.
            int result = ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, "Sheet2");
            FrameworkUnitTestAssertion.Assert(result == 1, 
                                              "Expected " + 1 + " worksheet number");
        }
        /// <summary>
        /// Checks that deleting a row shifts the rows below it up by one.
        /// </summary>
        public void TestDeleteRow()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            // Before the delete, row 1, column 2 holds "second". This confirms the starting state,
            // so a failure after the delete points at DeleteRow.
            string result = ExcelUtility.GetValue<string>(excelFile, CsvFileType.Excel_xlsx, 1, 2);
            FrameworkUnitTestAssertion.Assert(result == "second", "Expected 'second' in row");
            // Deletes row 0 on worksheet defaults; the content of former row 1 should now sit at
            // row 0.
            ExcelAndCSVSteps.DeleteRow(excelFile, CsvFileType.Excel_xlsx, 0);
            // Reading row 0 after the delete must return "second", which shows the shift from row
            // 1 to row 0.
            result = ExcelUtility.GetValue<string>(excelFile, CsvFileType.Excel_xlsx, 0, 2);
            FrameworkUnitTestAssertion.Assert(result == "second", "Expected 'second' in row");
        }
        /// <summary>
        /// Checks that column number 0 is rejected, because columns start at 1.
        /// </summary>
        public void TestInvalidColumnNumber()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            try
            {
                // Column 0 is below the first valid column, so the call is expected to throw
                // before changing any cell.
                ExcelAndCSVSteps.ReplaceValueInColumn(excelFile, CsvFileType.Excel_xlsx, 0, "old value", "new value");
            }
            catch (Exception e)
            {
                // The whole message is compared exactly, including the double space, so any
                // rewording in the step makes this assert fail.
                FrameworkUnitTestAssertion.Assert(e.Message == "In excel files, the first column is 1.  0 is not an acceptable value.", "Expected an exception invalid column number");
                return;
            }
            // Reached only when no exception was thrown, and fails unconditionally.
            FrameworkUnitTestAssertion.AssertAlways("Expected an exception invalid column number");
        }
        /// <summary>
        /// Reads and then overwrites one field of a comma-separated row held as a plain string.
        /// </summary>
        public void TestGetAndSetInCsvRow()
        {
            // Four fields; the fourth begins with a space, so fields are split on the comma alone.
            string csvRow = "0x003D,0x00D1,Lockheed Martin Corp, i740 PCI";
            // Column 3 is the third field, so numbering here starts at 1 as with the Excel
            // columns.
            var value = ExcelAndCSVSteps.GetValueInCsvRow(csvRow, 3);
            FrameworkUnitTestAssertion.Assert(value == "Lockheed Martin Corp", "Expected 'Lockheed Martin Corp' in the colum with number 2");
            // SetValueInCsvRow returns a new row string, so the result has to be assigned back;
            // csvRow is not changed in place.
            csvRow = ExcelAndCSVSteps.SetValueInCsvRow(csvRow, 3, "mx98715/25");
            // Reading column 3 again must return the newly set value, so the other fields were not
            // shifted.
            value = ExcelAndCSVSteps.GetValueInCsvRow(csvRow, 3);
            FrameworkUnitTestAssertion.Assert(value == "mx98715/25", "Expected 'mx98715/25' in the colum with number 2");
        }
        /// <summary>
        /// Reads a number and a date, overwrites both, saves, reloads from disk and checks that the
        /// new values persisted.
        /// </summary>
        public void TestGetAndSetInExcel()
        {
            DateTime firstDate = new DateTime(2015, 1, 14);
            // The double literal 12.4 converts to the decimal 12.4, so the equality check below
            // compares exact decimals.
            decimal firstDecimal = (decimal) 12.4;
            DateTime setDate = new DateTime(2015, 1, 15);
            decimal setDecimal = (decimal) 10.8;
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            // Row 10, column 2 holds the number; worksheetNumber null selects the default sheet.
            decimal result = ExcelAndCSVSteps.GetNumericValue(excelFile, CsvFileType.Excel_xlsx, 10, 2, false, null);
            FrameworkUnitTestAssertion.Assert(result == firstDecimal, "Got a wrong number value");
            // Row 11, column 2 holds the date, which must match midnight of the expected day
            // exactly.
            DateTime dateValue = ExcelAndCSVSteps.GetDateTimeValue(excelFile, CsvFileType.Excel_xlsx, 11, 2);
            FrameworkUnitTestAssertion.Assert(dateValue == firstDate, "Got a wrong date time value");
            // The set calls change only the in-memory workbook until UpdateFileWithData is called
            // below.
            ExcelAndCSVSteps.SetNumericValue(excelFile, CsvFileType.Excel_xlsx, 10, 2, setDecimal);
            ExcelAndCSVSteps.SetDateTimeValue(excelFile, CsvFileType.Excel_xlsx, 11, 2, setDate);
            // 'save' file
            ExcelUtility.UpdateFileWithData(excelFile, CsvFileType.Excel_xlsx);
            // Write the byte array to a file
            string fileLocation = Path.GetTempFileName();
            // Writes the saved bytes to the temp file before the try, so the finally block always
            // has a file to delete.
            File.WriteAllBytes(fileLocation, excelFile.Contents);
            // Everything that reads the reloaded file sits inside the try, so a failing assert
            // still removes the temp file.
            try
            {
                // 'Reread' file and values.
                excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fileLocation));
                // Reloading from disk checks the saved bytes, not state left on the earlier
                // FileData object.
                result = ExcelAndCSVSteps.GetNumericValue(excelFile, CsvFileType.Excel_xlsx, 10, 2, false, null);
                FrameworkUnitTestAssertion.Assert(result == setDecimal, "Got a wrong number value after setting");
                dateValue = ExcelAndCSVSteps.GetDateTimeValue(excelFile, CsvFileType.Excel_xlsx, 11, 2);
                // The date must reload as exactly the value set, with no time-of-day or offset
                // change.
                FrameworkUnitTestAssertion.Assert(dateValue == setDate, "Got a wrong date time value after setting");
            }
            finally
            {
                File.Delete(fileLocation);
            }
        }
        /// <summary>
        /// Writes four one-letter values across row 21 starting at column 1, saves, reloads, and
        /// concatenates the cells.
        /// </summary>
        public void TestSetValuesInRow()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            // Stays null until the temp file exists, which gates deletion in the finally block.
            string copiedTestFilePath = null;
            try
            {
                // Row 21, starting column 1; the four strings go into columns 1 to 4.
                ExcelAndCSVSteps.SetValuesInRow(excelFile, CsvFileType.Excel_xlsx, 21, 1, new string[] { "o", "l", "y", "a" }, false);
                ExcelAndCSVSteps.UpdateFileWithData(excelFile, CsvFileType.Excel_xlsx);
                copiedTestFilePath = Path.GetTempFileName();
                File.WriteAllBytes(copiedTestFilePath, excelFile.Contents);
                excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(copiedTestFilePath));
                string result = string.Empty;
                // Columns 1 to 4 inclusive, matching the four values written.
                for (int i = 1; i < 5; i++)
                {
                    // Concatenating the cells in column order gives "olya" only if each value
                    // landed in its own cell and in the right order.
                    result = result + ExcelUtility.GetValue<string>(excelFile, CsvFileType.Excel_xlsx, 21, i);
                }
                FrameworkUnitTestAssertion.Assert(result == "olya", "Expected 'olya' in row");
            }
            finally
            {
                // Deletes the temp copy after the test; the resource workbook itself is never
                // written.
                if (copiedTestFilePath != null && File.Exists(fullName))
                    File.Delete(copiedTestFilePath);
            }
        }
        /// <summary>
        /// tests to ensure that setting values overwrite any existing 
        /// values in the column.
        /// </summary>
        public void TestSetValuesInColumn()
        {
            // Same data and flow as TestSetValuesInRow, but the values go down column 1 from row
            // 21.
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            string copiedTestFilePath = null;
            try
            {
                // Row 21, column 1; the four strings fill rows 21 to 24 of that column.
                ExcelAndCSVSteps.SetValuesInColumn(excelFile, CsvFileType.Excel_xlsx, 21, 1, new string[] { "o", "l", "y", "a" }, false);
                ExcelAndCSVSteps.UpdateFileWithData(excelFile, CsvFileType.Excel_xlsx);
                copiedTestFilePath = Path.GetTempFileName();
                File.WriteAllBytes(copiedTestFilePath, excelFile.Contents);
                excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(copiedTestFilePath));
                string result = string.Empty;
                // Reads rows 21 + 0 through 21 + 3 in column 1, matching the four values written
                // downward.
                for (int i = 0; i < 4; i++)
                {
                    result = result + ExcelUtility.GetValue<string>(excelFile, CsvFileType.Excel_xlsx, 21 + i, 1);
                }
                FrameworkUnitTestAssertion.Assert(result == "olya", "Expected 'olya' in row");
            }
            finally
            {
                if (copiedTestFilePath != null && File.Exists(fullName))
                    File.Delete(copiedTestFilePath);
            }
        }
        /// <summary>
        /// tests to ensure that the foreach csv row works with comma delimeters.
        /// </summary>
        public void TestForeachCsvRowCommas()
        {
            // Four rows with no header. The third field holds ages 7, 2, 0 and 1, which sum to 10.
            const string rawCsv = "Heath,Annabelle,7,Dog\r\nAaron,Fido,2,Cat\r\nCatface,Linda,0,Dog\r\nPat,Goldie,1,Fish";
            // Stored flow that iterates the CSV rows and outputs TotalAge; this test depends on
            // its content.
            const string flowName = "74861cc9-0205-11e8-b35f-3c970e3ecc53";
            // UTF-8 bytes with a .csv name; the flow receives the file as data, not as a path.
            var file = new FileData("commas.csv", Encoding.UTF8.GetBytes(rawCsv));
            // The input name "CsvFile" must match the flow's input name, or the flow gets no file.
            var data = FlowEngine.StartSyncFlow(flowName, new[]{new DataPair("CsvFile", file)});
            // Single throws if TotalAge is missing or appears more than once in the results.
            DataPair pair = data.ResultData.Single(p => p.Name == "TotalAge");
            // Unboxing with (decimal) requires the boxed value to be a decimal; any other numeric
            // type throws InvalidCastException instead of failing the assert.
            FrameworkUnitTestAssertion.Assert(10.0M == (decimal) pair.OutputValue, "Expected 10 but got {0}", pair.OutputValue);
        }
        /// <summary>
        /// tests to ensure that the foreach csv row works with pipe delimeters.
        /// </summary>
        public void TestForeachCsvRowPipes()
        {
            // The same four records with "|" as the separator, so the total must again be 7 + 2 +
            // 0 + 1 = 10.
            const string rawCsv = "Heath|Annabelle|7|Dog\r\nAaron|Fido|2|Cat\r\nCatface|Linda|0|Dog\r\nPat|Goldie|1|Fish";
            // A different stored flow, set up for pipe-separated input.
            const string flowName = "3777eac6-02a9-11e8-861d-9cb6d0d53f40";
            var file = new FileData("pipes.csv", Encoding.UTF8.GetBytes(rawCsv));
            var data = FlowEngine.StartSyncFlow(flowName, new[] { new DataPair("CsvFile", file) });
            DataPair pair = data.ResultData.Single(p => p.Name == "TotalAge");
            FrameworkUnitTestAssertion.Assert(10.0M == (decimal)pair.OutputValue, "Expected 10 but got {0}", pair.OutputValue);
        }
        /// <summary>
        /// tests to ensure proper output for Convert CSV to List Step
        /// </summary>
        public void TestConvertCSVToList()
        {
            // The same stored flow serves TestConvertCSVToObject, which reads other outputs from
            // it.
            const string flowName = "ba97d8e4-f320-11e8-8c71-0800270eb7c4";
            // No inputs are passed; the flow supplies its own CSV data.
            var result = FlowEngine.StartSyncFlow(flowName);
            //Ensure the step output was correct
            var dataPair = result.ResultData.FirstOrDefault(p => p.Name == "CSV_TO_LIST_OUTPUT");
            // FirstOrDefault returns null if the output name is missing, and then this line throws
            // a NullReferenceException instead of failing an assert.
            var actualOutput = (DateTime[])dataPair.OutputValue;
            // The shared helper checks the four expected dates; the empty entry appears as
            // DateTime(1,1,1).
            AssertConvertedCSVToListOrObjectValue(actualOutput);

            // Ensure the step output is the variable value at all times
            var dataPair2 = result.ResultData.FirstOrDefault(p => p.Name == "DateTimeOrNullList_OUTPUTS");
            // The variable bound to the step's output must match the step output itself, so the
            // same helper is reused.
            var actualOutput2 = (DateTime[])dataPair2.OutputValue;
            AssertConvertedCSVToListOrObjectValue(actualOutput2);
        }
        /// <summary>
        /// tests to ensure proper output for Convert CSV to Object Step
        /// </summary>
        public void TestConvertCSVToObject()
        {
            // Same flow as TestConvertCSVToList; this test reads the object-conversion outputs.
            const string flowName = "ba97d8e4-f320-11e8-8c71-0800270eb7c4";
            var result = FlowEngine.StartSyncFlow(flowName);

            //Ensure the step output was correct
            var dataPair = result.ResultData.FirstOrDefault(p => p.Name == "CSV_TO_OBJECT_OUTPUT");
            // The object step's output is also read as DateTime[], so its empty entry follows the
            // same convention as the list output.
            var actualOutput = (DateTime[])dataPair.OutputValue;
            AssertConvertedCSVToListOrObjectValue(actualOutput);

            // Ensure the step output is the variable value at all times
            var dataPair2 = result.ResultData.FirstOrDefault(p => p.Name == "DateTimeOrNullObject_OUTPUTS");
            // The variable holds objects, and each one has a DateOfBirth member read below.
            object[] varValue = (object[]) dataPair2.OutputValue;
            // DataUtilities.GetValue fetches DateOfBirth from each object; casting to DateTime?
            // lets an empty CSV cell come through as null.
            DateTime?[] actualOutput2 = varValue.Select(s => (DateTime?) DataUtilities.GetValue(s, "DateOfBirth")).ToArray();
	
	        // A fixed culture makes ToString output independent of the machine's regional
	        // settings.
	        var Culture = "en-US";
            // The first entry is null here, whereas the list output's helper expects
            // DateTime(1,1,1) for the same empty cell.
            var expectedOutput2 = new DateTime?[]
            {
                null,
                new DateTime(2018, 12, 21),
	            new DateTime(2018, 06, 23),
	            new DateTime(2018, 2, 11)
            };
            
	        // The ?. operator turns a null date into a null string instead of throwing.
	        IEnumerable<string> expectedOutput2Strings = expectedOutput2.Select(date => 
                date?.ToString(new CultureInfo(Culture)));
            IEnumerable<string> actualOutput2Strings = actualOutput2.Select(date => 
                date?.ToString(new CultureInfo(Culture)));

            // Except yields the distinct expected strings that do not occur anywhere in the actual
            // strings.
            IEnumerable<string> difference = expectedOutput2Strings.Except(actualOutput2Strings);
	        // The assert passes when every expected string, including the null, appears among the
	        // actual values.
	        FrameworkUnitTestAssertion.Assert(difference.Count() == 0, "Step output value does not matched. Expected "
                                                                     + string.Join(", ", expectedOutput2Strings)
                                                                     + " and Actual " + string.Join(", ", actualOutput2));
        }

        /// <summary>
        /// This unit test fixes an issue where the dataTable had some empty entries. Then, when there is an empty CSV column
        /// it could map wrongly. This tests populates all rows of the data table and tests a CSV with empty columns.
        /// </summary>
        /// 
        public void TestCSVToListWithNullableFields()
        {
            // Stored flow whose CSV has empty cells; its list outputs are read as non-nullable
            // arrays.
            const string flowName = "ca16477c-167b-11ea-9ed1-902b34b80ee3";
            var result = FlowEngine.StartSyncFlow(flowName);
            //Ensure the step output was correct

            var dataPairAge = result.ResultData.FirstOrDefault(p => p.Name == "CSVToList_OUTPUTS");
            // Ages come out as int[], so an empty cell appears as 0.
            int[] age = (int[])dataPairAge.OutputValue;

            // 0 stands for the row with an empty age; the other three ages follow the CSV order.
            int[] expectedOutput2 = new int[]
            {
                0,
                22,
	            32,
	            54
            };

            // Passes when every expected age appears among the actual ages.
            IEnumerable<int> difference = expectedOutput2.Except(age);
            FrameworkUnitTestAssertion.Assert(difference.Count() == 0, "Step output value does not matched. Expected "
                                                                       + string.Join(", ", expectedOutput2)
                                                                       + " and Actual " + string.Join(", ", age));

            //Ensure the step output was correct
            const string flowName2 = "f0b8a44a-1681-11ea-9ed1-902b34b80ee3";
            // A second flow covers a boolean column with empty cells.
            var result2 = FlowEngine.StartSyncFlow(flowName2);

            var dataPairBool = result2.ResultData.FirstOrDefault(p => p.Name == "CSVToList_OUTPUTS");
            // bool[] cannot hold null, so an empty cell maps to false.
            bool[] isMarriedArray = (bool[])dataPairBool.OutputValue;

            // The first false comes from an empty cell; the last row is the only true value.
            bool[] expectedOutput3 = new bool[]
	        {
                false,
	            false,
	            false,
                true
            };

            // Except treats the duplicate false values as one, so this passes if the actual array
            // contains at least one false and one true.
            IEnumerable<bool> difference2 = expectedOutput3.Except(isMarriedArray);
            FrameworkUnitTestAssertion.Assert(difference2.Count() == 0, "Step output value does not matched. Expected "
                                                                       + string.Join(", ", expectedOutput3)
                                                                       + " and Actual " + string.Join(", ", isMarriedArray));

        }

        /// <summary>
        /// This unit test fixes an issue where the dataTable had some empty entries. Then, when there is an empty CSV column
        /// it could map wrongly. This tests populates all rows of the data table and tests a CSV with empty columns.
        /// </summary>
        /// 
        public void TestCSVToObjectWithNullableFields()
        {
            // Same flow as TestCSVToListWithNullableFields, but this test reads the object output,
            // where empty cells can stay null.
            const string flowName = "ca16477c-167b-11ea-9ed1-902b34b80ee3";
            var result = FlowEngine.StartSyncFlow(flowName);
            //Ensure the step output was correct

            var dataPairObjOutput = result.ResultData.FirstOrDefault(p => p.Name == "CSVToObject_OUTPUTS");
            object[] age = (object[])dataPairObjOutput.OutputValue;
            // Reads Age from each output object; the int? cast keeps an empty cell as null.
            int?[] agesArray = age.Select(s => (int?)DataUtilities.GetValue(s, "Age")).ToArray();

            // null here corresponds to the 0 that the list output produces for the same empty
            // cell.
            int?[] expectedOutput2 = new int?[]
            {
                null,
                22,
                32,
                54
            };

            // Passes when every expected value, the null included, is present in the actual ages.
            IEnumerable<int?> difference = expectedOutput2.Except(agesArray);
            FrameworkUnitTestAssertion.Assert(difference.Count() == 0, "Step output value does not matched. Expected "
                                                                       + string.Join(", ", expectedOutput2)
                                                                       + " and Actual " + string.Join(", ", agesArray));

            //Ensure the step output was correct
            const string flowName2 = "f0b8a44a-1681-11ea-9ed1-902b34b80ee3";
            // The boolean flow again, this time checking its object output.
            var result2 = FlowEngine.StartSyncFlow(flowName2);

            var dataPairObjOutput2 = result2.ResultData.FirstOrDefault(p => p.Name == "CSVToObject_OUTPUTS");
            object[] marriedArray = (object[])dataPairObjOutput2.OutputValue;
            // IsMarried is read as bool?, so an empty cell stays null instead of becoming false.
            bool?[] isMarriedArray = marriedArray.Select(s => (bool?)DataUtilities.GetValue(s, "IsMarried")).ToArray();

            // Compare with the list version: the first entry is null here instead of false.
            bool?[] expectedOutput3 = new bool?[]
            {
                null,
                false,
                false,
                true
            };

            // Passes when null, false and true each appear among the actual values.
            IEnumerable<bool?> difference2 = expectedOutput3.Except(isMarriedArray);
            FrameworkUnitTestAssertion.Assert(difference2.Count() == 0, "Step output value does not matched. Expected "
                                                                       + string.Join(", ", expectedOutput3)
                                                                       + " and Actual " + string.Join(", ", isMarriedArray));

        }

        /// <summary>
        /// Shared by TestConvertCSVToList and TestConvertCSVToObject. It formats expected and
        /// actual dates with en-US and checks that every expected string is present.
        /// </summary>
        private void AssertConvertedCSVToListOrObjectValue(DateTime[] actualOutput)
        {
	        // A fixed culture keeps the formatted strings stable across machines.
	        var Culture = "en-US";
            // new DateTime(1,1,1) equals DateTime.MinValue, which is the value a non-nullable
            // DateTime array holds for an empty cell.
            var expectedOutput2 = new[]
            {
                new DateTime(1,1,1),
                new DateTime(2018, 12, 21),
	            new DateTime(2018, 06, 23),
	            new DateTime(2018, 2, 11)
            };
	        // Formats each expected date the same way as the actual dates, so the comparison is
	        // string against string.
	        IEnumerable<string> expectedOutput2Strings = expectedOutput2.Select(date => date.ToString(new CultureInfo(Culture)));
            IEnumerable<string> actualOutput2Strings = actualOutput.Select(date => date.ToString(new CultureInfo(Culture)));

            // Empty only when every expected date string occurs among the actual ones.
            IEnumerable<string> difference2 = expectedOutput2Strings.Except(actualOutput2Strings);
	        FrameworkUnitTestAssertion.Assert(difference2.Count() == 0, "Step output value does not matched. Expected "
                                                                     + string.Join(", ", expectedOutput2Strings)
                                                                     + " and Actual " + string.Join(", ", actualOutput));
        }
        /// <summary>
        /// tests to ensure that a worksheet can be added.
        /// </summary>
        public void TestAddWorksheet()
        {
            // TestExcel.xlsx starts with three sheets, at indexes 0, 1 and 2.
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            // With no index given, the new sheet is appended after the existing three.
            ExcelAndCSVSteps.AddWorkSheet(excelFile, CsvFileType.Excel_xlsx, "NewSheet");
            // The count goes from 3 to 4, and the appended sheet lands at index 3.
            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetCount(excelFile, CsvFileType.Excel_xlsx) == 4, 
                                              "Count was expected to be 4 after add");
            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, "NewSheet") == 3, 
                                              "Index was expected to be 3");
        }
        /// <summary>
        /// test that the worksheet can be added at a specific index
        /// </summary>
        public void TestAddWorksheetAtIndex()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            // Inserting at index 1 pushes the sheets previously at 1 and 2 to 2 and 3.
            ExcelAndCSVSteps.AddWorkSheet(excelFile, CsvFileType.Excel_xlsx, "NewSheet", 1);
            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetCount(excelFile, CsvFileType.Excel_xlsx) == 4, 
                                              "Count was expected to be 4 after add");
            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, "NewSheet") == 1, 
                                              "Index was expected to be 1");
            // Both lookups are checked so that the name-to-index and index-to-name mappings agree
            // after the insert.
            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetNameFromIndex(excelFile, CsvFileType.Excel_xlsx, 1) == "NewSheet", 
                                              "Index 1 expected to be NewSheet");
        }
        /// <summary>
        /// test for removal of worksheet by name
        /// </summary>
        public void TestRemoveWorksheetByName()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            // Removing "Sheet2" leaves two sheets, and "Sheet3" moves down from index 2 to 1.
            ExcelAndCSVSteps.RemoveWorksheetByName(excelFile, CsvFileType.Excel_xlsx, "Sheet2");
            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetCount(excelFile, CsvFileType.Excel_xlsx) == 2, 
                                              "Count was expected to be 2 after remove");
            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, "Sheet3") == 1, 
                                              "Index was expected to be 1");
            // The removed name must now report -1 from the lookup.
            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, "Sheet2") == -1,
                                              "Index was expected to be -1");
        }
        /// <summary>
        /// test to remove worksheet by index.
        /// </summary>
        public void TestRemoveWorksheetByIndex()
        {
            string fullName = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"),
                                          "Resources", "TestExcel.xlsx");
            FileData excelFile = new FileData("TestExcel.xlsx", File.ReadAllBytes(fullName));
            // Removing index 0 drops "Sheet1", and "Sheet2" moves from index 1 to 0.
            ExcelAndCSVSteps.RemoveWorksheetByIndex(excelFile, CsvFileType.Excel_xlsx, 0);
            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetCount(excelFile, CsvFileType.Excel_xlsx) == 2, 
                                              "Count was expected to be 2 after remove");
            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, "Sheet2") == 0, 
                                              "Index was expected to be 0");
            // -1 confirms that the first sheet itself was removed, not just renamed.
            FrameworkUnitTestAssertion.Assert(ExcelAndCSVSteps.GetWorksheetIndexFromName(excelFile, CsvFileType.Excel_xlsx, "Sheet1") == -1,
                                              "Index was expected to be -1");
        }

        /// <summary>
        /// Contains no asserts: it passes as long as the stored flow runs to completion without
        /// throwing.
        /// </summary>
        public void TestImportCSVEmptyString()
        {
            const string flowName = "7319c6b0-96f8-11ea-8649-9cb6d0d53f40";
            // StartSyncFlow runs the flow to completion before returning; an exception raised
            // inside the flow fails the test.
            var result = FlowEngine.StartSyncFlow(flowName);
        }

        #endregion
    }
    
    
}
