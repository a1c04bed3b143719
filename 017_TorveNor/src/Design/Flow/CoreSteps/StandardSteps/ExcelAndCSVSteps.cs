/*
 * Exposes ExcelUtility's reading and editing of Excel and CSV FileData to flows, one static method
 * per step, almost all passing their arguments straight through. The methods fall into three
 * kinds: converters and removers that return a FileData, readers that return values, names or
 * counts, and setters that return nothing. AddWorkSheet is the one with logic of its own. It
 * refuses plain CSV, changes the workbook that GetFile returns for the input, and then calls
 * UpdateFileWithData.
 */
using System;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	/// <summary>
	/// Flow steps that read and change Excel and CSV files, over ExcelUtility. Rows are 0-based,
	/// columns 1-based and worksheets 0-based, as in ExcelUtility.
	/// </summary>
	[ShapeImageAndColorProvider(null, "flow step images|excel.svg")]
	[AutoRegisterMethodsOnClass(true, "Data", "Excel and CSV")]
	public static class ExcelAndCSVSteps
	{
		/// <summary>
		/// The three flags default to false, so a bare call keeps blank lines and the first line
		/// and does not try to format numbers.
		/// </summary>
		public static FileData ConvertCsvToExcel(FileData input, CsvFileType fileType, bool skipBlankLines = false, bool ignoreFirstLine = false, bool tryToFormatNumbers = false)
		{
			return ExcelUtility.ConvertCsvToExcel(input, fileType, skipBlankLines, ignoreFirstLine, tryToFormatNumbers);
		}

		public static FileData ConvertExcelToCsv(FileData input, CsvFileType fileType, bool skipBlankLines = false, bool ignoreFirstLine = false)
		{
			return ExcelUtility.ConvertExcelToCsv(input, fileType, skipBlankLines, ignoreFirstLine);
		}

		public static FileData CreateNewExcelFile(string fileName, string[] worksheetNames)
		{
			return ExcelUtility.CreateNewExcelFile(fileName, worksheetNames);
		}

		/// <summary>
		/// Adds a worksheet at the given 0-based position, or after the last one when none is given.
		/// </summary>
		public static void AddWorkSheet(FileData input, CsvFileType fileType, string worksheetName, int? position = null)
		{
			// CSV has no worksheets, so this type is refused before the file is read. AutoSelect,
			// xls and xlsx pass.
			if (fileType == CsvFileType.Csv)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}
			var workbook = ExcelUtility.GetFile(input, fileType);
			// Insert puts the new sheet at that 0-based index, so position 0 makes it the first
			// sheet.
			if (position.HasValue)
				workbook.Worksheets.Insert(position.Value, Aspose.Cells.SheetType.Worksheet, worksheetName);
			else
				workbook.Worksheets.Add(worksheetName);
			// UpdateFileWithData is given only the input and type, so it must come after the
			// workbook change for the new sheet to be written.
			ExcelUtility.UpdateFileWithData(input, fileType);
		}

		public static int GetWorksheetCount(FileData input, CsvFileType fileType)
		{
			return ExcelUtility.GetWorksheetCount(input, fileType);
		}

		public static string GetWorksheetNameFromIndex(FileData input, CsvFileType fileType, int worksheetIndex)
		{
			return ExcelUtility.GetWorksheetNameFromIndex(input, fileType, worksheetIndex);
		}

		public static int GetWorksheetIndexFromName(FileData input, CsvFileType fileType, string worksheetName)
		{
			return ExcelUtility.GetWorksheetIndexFromName(input, fileType, worksheetName);
		}

		public static FileData RemoveWorksheetByName(FileData input, CsvFileType fileType, string worksheetName)
		{
			return ExcelUtility.RemoveWorksheetByName(input, fileType, worksheetName);
		}

		public static FileData RemoveWorksheetByIndex(FileData input, CsvFileType fileType, int worksheetIndex)
		{
			return ExcelUtility.RemoveWorksheetByIndex(input, fileType, worksheetIndex);
		}

		public static int GetLineCount(FileData input, CsvFileType fileType, bool ignoreFirstRow = false, int? worksheetNumber = null)
		{
			return ExcelUtility.GetLineCount(input, fileType, ignoreFirstRow, worksheetNumber);
		}

		/// <summary>
		/// The three value readers share one generic call and differ only in the type argument, so
		/// conversion is done by ExcelUtility.
		/// </summary>
		public static string GetValue(FileData input, CsvFileType fileType, int row, int column, bool ignoreFirstRow = false, int? worksheetNumber = null)
		{
			return ExcelUtility.GetValue<string>(input, fileType, row, column, ignoreFirstRow, worksheetNumber);
		}

		public static decimal GetNumericValue(FileData input, CsvFileType fileType, int row, int column, bool ignoreFirstRow = false, int? worksheetNumber = null)
		{
			return ExcelUtility.GetValue<decimal>(input, fileType, row, column, ignoreFirstRow, worksheetNumber);
		}

		public static DateTime GetDateTimeValue(FileData input, CsvFileType fileType, int row, int column, bool ignoreFirstRow = false, int? worksheetNumber = null)
		{
			return ExcelUtility.GetValue<DateTime>(input, fileType, row, column, ignoreFirstRow, worksheetNumber);
		}

		/// <summary>
		/// Unlike the value readers, the formula reader takes no ignoreFirstRow.
		/// </summary>
		public static string GetFormulaValue(FileData input, CsvFileType fileType, int row, int column, int? worksheetNumber = null)
		{
			return ExcelUtility.GetFormulaValue(input, fileType, row, column, worksheetNumber);
		}

		/// <summary>
		/// These setters return nothing and make no UpdateFileWithData call here, unlike
		/// AddWorkSheet. UpdateFileWithData is offered as its own step.
		/// </summary>
		public static void SetNumericValue(FileData input, CsvFileType fileType, int row, int column, decimal newValue, int? worksheetNumber = null)
		{
			ExcelUtility.SetValue(input, fileType, row, column, newValue, worksheetNumber);
		}

		public static void SetDateTimeValue(FileData input, CsvFileType fileType, int row, int column, DateTime newValue, int? worksheetNumber = null)
		{
			ExcelUtility.SetValue(input, fileType, row, column, newValue, worksheetNumber);
		}

		/// <summary>
		/// tryToParseNumbers has no default. Values starting with "=" are taken as formulae only
		/// when fieldsStartWithEqualsAreFormulae is true.
		/// </summary>
		public static void SetValuesInRow(FileData input, CsvFileType fileType, int row, int column, string[] values, bool tryToParseNumbers, bool fieldsStartWithEqualsAreFormulae = false, int? worksheetNumber = null)
		{
			ExcelUtility.SetValuesInRow(input, fileType, row, column, values, tryToParseNumbers, fieldsStartWithEqualsAreFormulae, worksheetNumber);
		}

		public static void SetValuesInColumn(FileData input, CsvFileType fileType, int row, int column, string[] values, bool tryToParseNumbers, bool fieldsStartWithEqualsAreFormulae = false, int? worksheetNumber = null)
		{
			ExcelUtility.SetValuesInColumn(input, fileType, row, column, values, tryToParseNumbers, fieldsStartWithEqualsAreFormulae, worksheetNumber);
		}

		/// <summary>
		/// These row and column edits default worksheetNumber to 0. The readers and setters above
		/// take a nullable number that defaults to null.
		/// </summary>
		public static void ReplaceValueInColumn(FileData input, CsvFileType fileType, int column, string oldValue, string newValue, int worksheetNumber = 0)
		{
			ExcelUtility.ReplaceValueInColumn(input, fileType, column, oldValue, newValue, worksheetNumber);
		}

		public static void SplitExcelColumn(FileData input, CsvFileType fileType, int column, string delimiter, int numberOfResultingColumns, int worksheetNumber = 0)
		{
			ExcelUtility.SplitExcelColumn(input, fileType, column, delimiter, numberOfResultingColumns, worksheetNumber);
		}

		/// <summary>
		/// ReplaceRow returns a FileData, while DeleteRow returns nothing.
		/// </summary>
		public static FileData ReplaceRow(FileData input, CsvFileType fileType, int rowNumber, string newRow, int worksheetNumber = 0)
		{
			return ExcelUtility.ReplaceRow(input, fileType, rowNumber, newRow, worksheetNumber);
		}

		public static void DeleteRow(FileData input, CsvFileType fileType, int rowNumber, bool ignoreFirstRow = false, int worksheetNumber = 0)
		{
			ExcelUtility.DeleteRow(input, fileType, rowNumber, ignoreFirstRow, worksheetNumber);
		}

		public static void UpdateFileWithData(FileData input, CsvFileType fileType)
		{
			ExcelUtility.UpdateFileWithData(input, fileType);
		}

		/// <summary>
		/// The two CSV row helpers work on one line of text, not on a file. columnNumber picks the
		/// field, and the setter returns the new row text.
		/// </summary>
		public static string GetValueInCsvRow(string row, int columnNumber)
		{
			return ExcelUtility.GetValueInCsvRow(row, columnNumber);
		}

		public static string SetValueInCsvRow(string row, int columnNumber, string newValue)
		{
			return ExcelUtility.SetValueInCsvRow(row, columnNumber, newValue);
		}
	}
}
