/*
 * Loads spreadsheets and delimited text held in FileData objects into Aspose.Cells workbooks,
 * edits their cells, rows, worksheets, styles and page headers and footers, and turns them back
 * into bytes. Most operations go through GetFile, which caches the loaded workbook on the
 * FileData's Tag inside an ExcelFileHolder, so a series of calls on the same FileData all edit one
 * in-memory workbook. Those edits reach FileData.Contents only when UpdateFileWithData,
 * GetExcelData or the holder's Process saves the workbook, or when a method returns a new FileData
 * built from saved bytes. The cell-value methods take 1-based columns, which EnsureColumn turns
 * into 0-based indices; rows and worksheet numbers are 0-based. Separate helpers build Excel
 * number and date format codes from a CultureInfo, infer column types from rows of text, and merge
 * flow data into header and footer sections.
 */
using System;
using System.IO;
using System.Text;
using Aspose.Cells;
using FontUnderlineType = Aspose.Cells.FontUnderlineType;
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using NorbeTix.UI.Utilities;
using System.Globalization;
using System.Linq;
using CyroTec.HtmlToOpenXml;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.Data.Import;
using System.Collections;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.CoreSteps.Excel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Theme;


namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// Utility methods for dealing with XLS and CSV Files.
	/// </summary>
	public static class ExcelUtility
    {
		private static Log LOG = new Log(typeof(ExcelUtility));
		/// <summary>
		/// The group and decimal separators in every mask built here are fixed to comma and dot
		/// rather than taken from the culture, so the generated format codes always use these two
		/// symbols.
		/// </summary>
		private const string EXCEL_GROUP_DIGITS_SEPARATOR = ",";
		private const string EXCEL_DECIAMLS_DIGITS_SEPARATOR = ".";

		/// <summary>
		/// Indexed by NumberFormatInfo.NumberNegativePattern, with "n" later replaced by the digit
		/// mask; for example, index 1 "-n" with mask "#,##0.00" gives "-#,##0.00". The entry order
		/// must match that pattern numbering.
		/// </summary>
		private static readonly string[] NUMBER_NEGATIVE_PATTERN_STRINGS = new string[] { "(n)", "-n", "- n", "n-", "n -" };

		/// <summary>
		/// Indexed by NumberFormatInfo.CurrencyPositivePattern; "n" becomes the digit mask and "$"
		/// becomes "[$symbol]" in BuildExcelCurrencyFormatString.
		/// </summary>
		private static readonly string[] CURRENCY_POSITIVE_PATTERN_STRINGS = new string[]
		{
			"$n",
			"n$",
			"$ n",
			"n $"
		};

		/// <summary>
		/// Indexed by NumberFormatInfo.CurrencyNegativePattern, so the sixteen entries must stay in
		/// that pattern's order; "n" and "$" are substituted the same way as in the positive list.
		/// </summary>
		private static readonly string[] CURRENCY_NEGATIVE_PATTERN_STRINGS = new string[]
		{
			"($n)",
			"-$n",
			"$-n",
			"$n-",
			"(n$)",
			"-n$",
			"n-$",
			"n$-",
			"-n $",
			"-$ n",
			"n $-",
			"$ n-",
			"$ -n",
			"n- $",
			"($ n)",
			"(n $)"
		};

		/// <summary>
		/// Indexed by NumberFormatInfo.PercentPositivePattern; "n" is replaced by the digit mask
		/// and the "%" stays as written.
		/// </summary>
		private static readonly string[] PERCENTANGE_POSITIVE_PATTERN_STRINGS = new string[]
		{
			"n %",
			"n%",
			"%n",
			"% n"
		};

		/// <summary>
		/// Indexed by NumberFormatInfo.PercentNegativePattern, so the twelve entries must keep that
		/// pattern's order.
		/// </summary>
		private static readonly string[] PERCENTANGE_NEGATIVE_PATTERN_STRINGS = new string[]
		{
			"-n %",
			"-n%",
			"-%n",
			"%-n",
			"%n-",
			"n-%",
			"n%-",
			"-% n",
			"n %-",
			"% n-",
			"% -n",
			"n- %"
		};
		/// <summary>
		/// Upper limit on worksheet name length that GetSafeWorksheetName enforces.
		/// </summary>
		public const int MAX_WORKSHEET_NAME_CHAR = 31;

		/// <summary>
		/// Returns names of up to 31 characters unchanged. A longer name is cut to 28 characters,
		/// stripped of trailing dots, spaces, commas and colons, and given "..." so the result is
		/// at most 31 long. For example, a 40-character name whose 28th character is a comma comes
		/// back as 27 characters plus "...", 30 in all. The name must not be null, because Length
		/// is read first.
		/// </summary>
		public static string GetSafeWorksheetName(string name)
		{
			if (name.Length > MAX_WORKSHEET_NAME_CHAR)
			{
				// Trimming happens after the cut so the ellipsis never directly follows
				// punctuation or a space left at the cut point; the 28 plus 3 characters keep the
				// total within the limit.
				name = name.Substring(0, MAX_WORKSHEET_NAME_CHAR - 3).TrimEnd(new char[] { '.', ' ', ',', ':' }) + "...";
			}
			return name;
		}

		/// <summary>
		/// Converts an Excel File to a CSV File.
		/// </summary>
		/// <param name="input">The File to convert.</param>
		/// <param name="Type">The Type of file.  Autoselect will select based on the file extension.</param>
		/// <param name="skipBlankLines">If True, Blank lines will be skipped.</param>
		/// <returns>A FileData Object with the same basic content, but transformed into CSV Format.</returns>
		public static FileData ConvertExcelToCsv(FileData input, CsvFileType Type, bool skipBlankLines, bool ignoreFirstLine)
		{
			// GetFile returns the workbook cached on input.Tag, so the row removals below change
			// that same workbook. The returned FileData's Tag then points to it too, and later
			// edits through either FileData are seen by both.
			Workbook efOutput = GetFile(input, Type, CSVSeparator.Comma);
			if (ignoreFirstLine)
			{
				// The first row is removed before blank rows are deleted. In the reverse order a
				// blank first row would vanish in DeleteBlankRows, and the first data row would
				// then be dropped as the header.
				RemoveFirstLine(efOutput);
			}

			if (skipBlankLines)
			{
				RemoveBlankLines(efOutput);
			}

			using (Stream ms = new MemoryStream())
			{
				// QuoteType Always wraps every written value in quotes, whether or not it contains
				// the separator.
				efOutput.Save(ms, new TxtSaveOptions(SaveFormat.CSV) { QuoteType = TxtValueQuoteType.Always });
				// ".csv" is appended to input.FileName as it stands, so any existing extension is
				// kept in front of it. The Tag holds the bare workbook, which GetFile wraps in an
				// ExcelFileHolder the first time the result is read.
				return new FileData($"{input.FileName}.csv", (ms as MemoryStream).ToArray(), input.Id) { Tag = efOutput };
			}
		}

		/// <summary>
		/// Saves the workbook as xlsx bytes and attaches a holder typed Excel_xlsx, so a later
		/// GetFile on the result returns this same instance instead of parsing the bytes again.
		/// </summary>
		private static FileData StoreForCreateNewExcelFile(Workbook fileInput, string fileName)
		{
			using (Stream ms = new MemoryStream())
			{
				fileInput.Save(ms, SaveFormat.Xlsx);
				ExcelFileHolder holder = new ExcelFileHolder(fileInput, CsvFileType.Excel_xlsx, CSVSeparator.Comma);
				return new FileData($"{fileName}.xlsx", (ms as MemoryStream).ToArray()) { Tag = holder };
			}
		}

		/// <summary>
		/// Creates a new Excel File
		/// </summary>
		/// <param name="fileName">Name of the file to create.</param>
		/// <param name="sheetName">Name of the first worksheet</param>
		/// <returns>An Empty Excel File with the given name.</returns>
	
		public static FileData CreateNewExcelFile(string fileName, string[] sheetName)
		{
			// When sheetName is null, the worksheets of a freshly constructed Workbook are kept as
			// they are and no names are applied.
			Workbook fileInput = new Workbook();
			if (fileName == null)
			{
				LOG.Warn("Excel File name can't be null");
				// A null name becomes empty, so the stored file is named ".xlsx".
				fileName = "";
			}
			if (sheetName != null)
			{
				// Clearing first means only the requested names end up in the workbook.
				fileInput.Worksheets.Clear();
				for (int i = 0; i < sheetName.Length; i++)
				{
					// An add that throws, such as one for a duplicate or invalid name, is logged
					// and skipped, and the remaining names are still added. For example, {"A",
					// "A"} yields a single sheet "A".
					try
					{
						fileInput.Worksheets.Add(sheetName[i]);
					}
					catch
					{
						LOG.Warn("Failed to add worksheet. Invalid name or duplicate entry");
					}
				}
				// If every add failed or the array was empty, "Sheet1" is added so the workbook is
				// never saved with no worksheet.
				if (fileInput.Worksheets.Count <= 0)
				{
					fileInput.Worksheets.Add("Sheet1");
				}
			}
			return StoreForCreateNewExcelFile(fileInput, fileName);
		}

		/// <summary>
		/// Single-name variant: clears the default sheets and adds exactly one. Unlike the array
		/// overload it neither catches a failing Add nor checks the file name.
		/// </summary>
		[Obsolete]
		public static FileData CreateNewExcelFile(string fileName, string sheetName)
		{
			Workbook fileInput = new Workbook();
			fileInput.Worksheets.Clear();
			fileInput.Worksheets.Add(sheetName);
			return StoreForCreateNewExcelFile(fileInput, fileName);
		}

		/// <summary>
		/// Converts a CSV file to an Excel Format.
		/// </summary>
		/// <param name="input">The File to convert from CSV Format.</param>
		/// <param name="Type">The type of File to convert to.  Must be either Excel_xls or Excel_xlsx.</param>
		/// <param name="skipBlankLines">If true, blank lines will be skipped.</param>
		/// <param name="ignoreFirstLine">If true, The first line will be removed (i.e. used as the header row.)</param>
		/// <returns>A New File in the specified format with the data from the input file.</returns>
		public static FileData ConvertCsvToExcel(FileData input, CsvFileType Type, bool skipBlankLines, bool ignoreFirstLine, bool tryToFormatNumbers = false)
		{
			// The target must be a concrete Excel format, and this is checked before any parsing
			// work is done.
			if (Type == CsvFileType.Csv || Type == CsvFileType.AutoSelect)
			{
				throw new BusinessRuleException("Please select the appropriate excel file type - Excel_xlsx or Excel_xls");
			}

			// The source is always parsed as CSV, whatever its extension. GetFile caches that
			// parse on input.Tag; the clone is what gets edited and saved, so the row removals
			// below leave input's cached workbook untouched.
			Workbook efInput = CloneExcelFile(GetFile(input, CsvFileType.Csv, tryToFormatNumbers: tryToFormatNumbers));

			if (ignoreFirstLine)
			{
				RemoveFirstLine(efInput);
			}

			if (skipBlankLines)
			{
				RemoveBlankLines(efInput);
			}

			using (Stream ms = new MemoryStream())
			{
				// Only the two Excel formats can reach this switch, because the others were
				// rejected at the top, so the stream always receives data.
				switch (Type)
				{
					case CsvFileType.Excel_xls:
						efInput.Save(ms, SaveFormat.Excel97To2003);
						break;
					case CsvFileType.Excel_xlsx:
						efInput.Save(ms, SaveFormat.Xlsx);
						break;
				}

				// The extension follows the requested format and is appended to the input name as
				// it stands.
				string ext = (Type == CsvFileType.Excel_xls) ? "xls" : "xlsx";
				return new FileData($"{input.FileName}.{ext}", (ms as MemoryStream).ToArray()) { Tag = efInput};
			}
		}

		/// <summary>
		/// Replaces the value in a column and row.
		/// </summary>
		/// <param name="input">The File to change data in.</param>
		/// <param name="fileType">The type of file.</param>
		/// <param name="column">The column where the text is to be replaced. 1-based.</param>
		/// <param name="oldValue">The value to replace.</param>
		/// <param name="newValue">The replacement value.</param>
		/// <param name="worksheetNumber">The 0-based index of the worksheet.</param>
		public static void ReplaceValueInColumn(FileData input, CsvFileType fileType, int column, string oldValue, string newValue, int worksheetNumber = 0)
		{
			// The column is converted to a 0-based index. The edit goes into the workbook cached
			// on input, and nothing is saved here; input.Contents changes only after a later
			// UpdateFileWithData or Process call.
			column = EnsureColumn(column);
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(input, fileType);

			// Builds a message listing the valid range. With three worksheets it reads "Valid
			// worksheets are 0 to 2"; with one it reads "Valid worksheet is 0".
			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Worksheet sheet = efInput.Worksheets[worksheetNumber];

			// MaxRow is the last used row, so every row up to it is scanned, including rows after
			// blank ones.
			for (int i = 0; i <= sheet.Cells.MaxRow; i++)
			{
				// CheckCell returns null for cells that were never created, so the scan does not
				// add empty cells. Values are compared through ToString, so a numeric cell holding
				// 5 matches "5", and the replacement is always stored as a string.
				Cell cell = sheet.Cells.CheckCell(i, column);
				if (cell?.Value != null && cell.Value.ToString() == oldValue)
				{
					cell.Value = newValue;
				}
			}
		}

		/// <summary>
		/// Splits the text of one column into numberOfResultingColumns adjacent columns on the
		/// delimiter. Column is 1-based on input; the new columns are inserted in front of the
		/// original one.
		/// </summary>
		public static void SplitExcelColumn(FileData input, CsvFileType fileType, int column, string delimiter, int numberOfResultingColumns, int worksheetNumber = 0)
		{
			column = EnsureColumn(column);
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Worksheet sheet = efInput.Worksheets[worksheetNumber];
			// Inserting N-1 columns at the target index pushes the original column to
			// columnToJoin. For example, column 2 (index 1) with N = 3 inserts two columns at
			// index 1, so the original data moves to index 3 = 1 + 3 - 1.
			sheet.Cells.InsertColumns(column, numberOfResultingColumns - 1);

			int columnToJoin = column + numberOfResultingColumns - 1;
			foreach (Row row in sheet.Cells.Rows)
			{
				Cell cell = row[columnToJoin];
				if (cell != null)
				{
					// Only string values are split. Numbers, dates and other non-string values
					// stay in the shifted column, with the inserted columns to their left left
					// empty.
					string value = cell.Value as string;
					if (value != null)
					{
						// StringSplitOptions.None keeps empty pieces, so "a;;b" yields three
						// pieces and positions stay aligned with the columns.
						string[] values = value.Split(new[] { delimiter }, StringSplitOptions.None);
						for (int i = 0; i < numberOfResultingColumns; i++)
						{
							if (values.Length > i)
							{
								// The last target column gets every remaining piece joined back
								// with the delimiter, so no text is lost. For example, "a;b;c;d"
								// with ";" and N = 3 gives "a", "b" and "c;d".
								if (column + i == columnToJoin)
								{
									row[column + i].Value = string.Join(delimiter, values.Skip(i));
								}
								else
								{
									row[column + i].Value = values[i];
								}
							}
							else
							{
								// Rows with fewer pieces than columns get empty strings in the
								// leftover columns. For example, "a" with N = 3 gives "a", "" and
								// "".
								row[column + i].Value = string.Empty;
							}
						}
					}
				}
			}
			// Replaces the holder that GetFile stored with the bare workbook, which is the same
			// instance. The next GetFile call wraps it again using that call's fileType and
			// separator.
			input.Tag = efInput;
		}

		/// <summary>
		/// Sets the value of a column in every row that has any value. ie it pads with the default.
		/// </summary>
		/// <param name="input">The File to change data in.</param>
		/// <param name="fileType">The type of file.</param>
		/// <param name="column">The column to change the value on - must be between 1 and 256.</param>
		/// <param name="defaultValue">The value to set it to.</param>
		/// <param name="worksheetNumber">The Worksheet to get the value from (0-based index)</param>
		public static void SupplyDefaultForColumn(FileData input, CsvFileType fileType, int column, string defaultValue, int worksheetNumber = 0)
		{
			column = EnsureColumn(column);
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Worksheet thisSheet = efInput.Worksheets[worksheetNumber];
			// Writes defaultValue into every row from 0 through the last used row, overwriting any
			// existing value and filling blank rows between data rows too. When the sheet has no
			// cells, MaxRow is -1 and nothing is written.
			int maxRow = thisSheet.Cells.MaxRow + 1;

			for (int i = 0; i < maxRow; i++)
			{
				thisSheet.Cells[i, column].Value = defaultValue;
			}
		}

		/// <summary>
		/// Saves the workbook cached on input back into input.Contents in the given format. This is
		/// how edits made through the other methods on this FileData become bytes.
		/// </summary>
		public static void UpdateFileWithData(FileData input, CsvFileType fileType)
		{
			Workbook efInput = GetFile(input, fileType);
			input.Contents = GetExcelData(input, efInput, fileType);
		}

		/// <summary>
		/// Serialises a workbook into bytes. With AutoSelect, the input's extension decides: "xlsx"
		/// and "xls" (in any letter case) give those formats, and anything else is saved as CSV
		/// with every value quoted.
		/// </summary>
		public static byte[] GetExcelData(FileData input, Workbook efOutput, CsvFileType fileType)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				switch (fileType)
				{
					case CsvFileType.AutoSelect:
						if (input.FileType.Equals("xlsx", StringComparison.OrdinalIgnoreCase))
						{
							efOutput.Save(ms, SaveFormat.Xlsx);
						}
						else if (input.FileType.Equals("xls", StringComparison.OrdinalIgnoreCase))
						{
							efOutput.Save(ms, SaveFormat.Excel97To2003);
						}
						else
						{
							efOutput.Save(ms, new TxtSaveOptions(SaveFormat.CSV) { QuoteType = TxtValueQuoteType.Always });
						}
						break;
					case CsvFileType.Csv:
						efOutput.Save(ms, new TxtSaveOptions(SaveFormat.CSV) { QuoteType = TxtValueQuoteType.Always });
						break;
					case CsvFileType.Excel_xls:
						efOutput.Save(ms, SaveFormat.Excel97To2003);
						break;
					case CsvFileType.Excel_xlsx:
						efOutput.Save(ms, SaveFormat.Xlsx);
						break;
				}
				byte[] output = ms.ToArray();
				return output;
			}
		}

		/// <summary>
		/// Replaces a row in a given CSV/XLS(X) File.
		/// </summary>
		/// <param name="input">The File to change data in.</param>
		/// <param name="fileType">The type of file.</param>
		/// <param name="rowNumber">The row number to replace, must be positive.</param>
		/// <param name="newRow">The new value.</param>
		/// <param name="worksheetNumber">The worksheet to replace on.</param>
		/// <returns>File with row replaced</returns>
		public static FileData ReplaceRow(FileData input, CsvFileType fileType, int rowNumber, string newRow, int worksheetNumber = 0)
		{
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Worksheet thisSheet = efInput.Worksheets[worksheetNumber];
			// The new row is split on plain commas with no quote handling, so "a,\"b,c\"" becomes
			// three pieces.
			string[] temp = newRow.Split(',');
			for (int i = 0; i < temp.Length; i++)
			{
				// Values are written from column 0. The loop stops at the first position whose
				// cell does not already exist, so the row keeps its existing width and is never
				// extended.
				Cell cell = thisSheet.Cells.CheckCell(rowNumber, i);
				if (cell == null)
				{
					break;
				}

				cell.Value = temp[i];
			}

			// The edit is also left in input's cached workbook. The returned FileData is built
			// from the saved bytes under the same file name.
			byte[] output = GetExcelData(input, efInput, fileType);

			return new FileData(input.FileName, output);
		}

		public static int GetWorksheetCount(FileData input, CsvFileType fileType)
		{
			// Only an explicit Csv type is refused; with AutoSelect a file whose extension is not
			// xls or xlsx is parsed as CSV and counted.
			if (fileType == CsvFileType.Csv)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}

			return GetFile(input, fileType).Worksheets.Count;
		}

		public static string GetWorksheetNameFromIndex(FileData input, CsvFileType fileType, int WorksheetIndex)
		{
			if (fileType == CsvFileType.Csv)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}

			Workbook efInput = GetFile(input, fileType);
			// An index outside 0 to Count-1 gives null instead of throwing.
			if (WorksheetIndex < efInput.Worksheets.Count && WorksheetIndex > -1)
			{
				return efInput.Worksheets[WorksheetIndex].Name;
			}

			return null;
		}

		public static int GetWorksheetIndexFromName(FileData input, CsvFileType fileType, string worksheetName)
		{
			if (fileType == CsvFileType.Csv)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}

			// Matching ignores letter case (see GetWorksheetByCaseInsensitiveName), and -1 means
			// no sheet matched.
			Worksheet selectedSheet = GetFile(input, fileType).Worksheets.GetWorksheetByCaseInsensitiveName(worksheetName);
			return selectedSheet?.Index ?? -1;
		}

		public static FileData RemoveWorksheetByName(FileData input, CsvFileType fileType, string sheetName)
		{
			if (string.IsNullOrEmpty(sheetName))
			{
				throw new BusinessRuleException("Sheet name is empty or null.");
			}
			if (fileType == CsvFileType.Csv)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}

			// The sheet is removed from input's cached workbook as well as from the returned
			// bytes.
			Workbook efInput = GetFile(input, fileType);
			efInput.Worksheets.RemoveAt(sheetName);
			byte[] output = GetExcelData(input, efInput, fileType);
			return new FileData(input.FileName, output);
		}

		public static FileData RemoveWorksheetByIndex(FileData input, CsvFileType fileType, int worksheetIndex)
		{
			if (fileType == CsvFileType.Csv)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}

			// As with removal by name, input's cached workbook loses the sheet too, and the saved
			// bytes go into a new FileData.
			Workbook efInput = GetFile(input, fileType);
			efInput.Worksheets.RemoveAt(worksheetIndex);
			byte[] output = GetExcelData(input, efInput, fileType);
			return new FileData(input.FileName, output);
		}

		/// <summary>
		/// Sets values in a row, starting at the given column.
		/// </summary>
		/// <param name="input">The File to change data in.</param>
		/// <param name="fileType">The type of file.</param>
		/// <param name="row">The row to insert at - This is 0-based.</param>
		/// <param name="column">The column to insert at - This is 1-based.</param>
		/// <param name="values">The values to insert</param>
		/// <param name="worksheetNumber">The 0-based number of worksheet to insert into.</param>
		public static void SetValuesInRow(FileData input, CsvFileType fileType, int row, int column, string[] values, Boolean tryToParseNumbers, Boolean fieldsStartWithEqualsAreFormulae, int? worksheetNumber)
		{
			// Writes values left to right along one row. A CSV file may only be addressed as
			// worksheet 0 or with no worksheet given.
			column = EnsureColumn(column);
			if (fileType == CsvFileType.Csv && worksheetNumber.HasValue && worksheetNumber.Value > 0)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}
			if (!worksheetNumber.HasValue)
			{
				worksheetNumber = 0;
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber.Value > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Worksheet thisSheet = efInput.Worksheets[worksheetNumber.Value];

			// A null or empty value writes nothing but still moves one column on, so the existing
			// content in that cell stays. For example, values {"1", "", "=A1*2"} at row 0, column
			// 1 with both flags set give A1 = 1 as a decimal, leave B1 untouched, and put a
			// formula in C1.
			foreach (string value in values)
			{
				if (!string.IsNullOrEmpty(value))
				{
					// Without the formula flag, a value starting with "=" is stored as plain text.
					if (fieldsStartWithEqualsAreFormulae && value.StartsWith("="))
					{
						thisSheet.Cells[row, column].Formula = value;
						column++;
					}
					else
					{
						Decimal resultNumeric;
						// Decimal.TryParse uses the current culture, so whether "1,5" counts as a
						// number depends on the thread's culture settings.
						if (tryToParseNumbers && Decimal.TryParse(value, out resultNumeric))
						{
							thisSheet.Cells[row, column].Value = resultNumeric;
							column++;
						}
						else
						{
							thisSheet.Cells[row, column].Value = value;
							column++;
						}
					}
				}
				else
				{
					column++;
				}
			}
		}

		/// <summary>
		/// Same rules as SetValuesInRow, except that each value moves one row down instead of one
		/// column right.
		/// </summary>
		public static void SetValuesInColumn(FileData input, CsvFileType fileType, int row, int column, string[] values, Boolean tryToParseNumbers, Boolean fieldsStartWithEqualsAreFormulae, int ? worksheetNumber)
		{
			column = EnsureColumn(column);
			if (fileType == CsvFileType.Csv && worksheetNumber.HasValue && worksheetNumber.Value > 0)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}
			if (!worksheetNumber.HasValue)
			{
				worksheetNumber = 0;
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber.Value > efInput.Worksheets.Count)
			{
				throw new BusinessRuleException("Worksheet " + (worksheetNumber + 1) + " specified, but only " + efInput.Worksheets.Count + " worksheets are in this file");
			}

			Worksheet thisSheet = efInput.Worksheets[worksheetNumber.Value];

			// Empty values still use up a row, so the values keep their positions relative to the
			// starting row.
			foreach (string value in values)
			{
				if (!String.IsNullOrEmpty(value))
				{
					if (fieldsStartWithEqualsAreFormulae && value.StartsWith("="))
					{
						thisSheet.Cells[row, column].Formula = value;
						row++;
					}
					else
					{
						decimal resultNumeric;
						if (tryToParseNumbers && Decimal.TryParse(value, out resultNumeric))
						{
							thisSheet.Cells[row, column].Value = resultNumeric;
							row++;
						}
						else
						{
							thisSheet.Cells[row, column].Value = value;
							row++;
						}
					}
				}
				else
				{
					row++;
				}
			}
		}

		/// <summary>
		/// Writes the text straight into the cell's Formula property; the row is 0-based and the
		/// column 1-based.
		/// </summary>
		public static void SetFormulaValue(FileData input, CsvFileType fileType, int row, int column, string newValue, int? worksheetNumber)
		{
			column = EnsureColumn(column);
			if (fileType == CsvFileType.Csv && worksheetNumber.HasValue && worksheetNumber.Value > 0)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}
			if (!worksheetNumber.HasValue)
			{
				worksheetNumber = 0;
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber.Value > efInput.Worksheets.Count)
			{
				throw new BusinessRuleException("Worksheet " + (worksheetNumber + 1) + " specified, but only " + efInput.Worksheets.Count + " worksheets are in this file");
			}

			Worksheet thisSheet = efInput.Worksheets[worksheetNumber.Value];
			thisSheet.Cells[row, column].Formula = newValue;
		}

		/// <summary>
		/// Returns the formula text stored in the cell, using the same 0-based row and 1-based
		/// column as SetFormulaValue.
		/// </summary>
		public static string GetFormulaValue(FileData input, CsvFileType fileType, int row, int column, int? worksheetNumber)
		{
			column = EnsureColumn(column);
			if (fileType == CsvFileType.Csv && worksheetNumber.HasValue && worksheetNumber.Value > 0)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}
			if (!worksheetNumber.HasValue)
			{
				worksheetNumber = 0;
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber.Value > efInput.Worksheets.Count)
			{
				throw new BusinessRuleException("Worksheet " + (worksheetNumber + 1) + " specified, but only " + efInput.Worksheets.Count + " worksheets are in this file");
			}

			Worksheet thisSheet = efInput.Worksheets[worksheetNumber.Value];
			return thisSheet.Cells[row, column].Formula;
		}

		/// <summary>
		/// Gets a Row from the file.
		/// </summary>
		/// <param name="input">The File to get the value from.</param>
		/// <param name="fileType">The type of file.</param>
		/// <param name="rowNumber">The Row to get the value from. (Zero-Based)</param>
		/// <param name="ignoreFirstRow">If true, the first row will be removed..</param>
		/// <param name="worksheetNumber">The Worksheet to get the value from (0-based index)</param>
		/// <returns>The comma separated values.</returns>
		public static string GetRow(FileData input, CsvFileType fileType, int rowNumber, bool ignoreFirstRow, int worksheetNumber = 0)
		{
			// With ignoreFirstRow set the index moves down by one, so row 0 reads the sheet's
			// second row.
			if (ignoreFirstRow)
			{
				rowNumber++;
			}
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Worksheet thisSheet = efInput.Worksheets[worksheetNumber];

			// The width is the row's own last used column plus one; an empty row gives 0 columns
			// and an empty string.
			var lastCell = thisSheet.Cells.Rows[rowNumber].LastCell?.Column ?? -1;
			int columns = lastCell + 1;
			string returnValue = string.Empty;
			for (int i = 0; i < columns; i++)
			{
				// Values are joined with commas and no quoting, and a null value adds nothing. For
				// example, A = "x", B empty and C = 3 produce "x,,3".
				returnValue += thisSheet.Cells[rowNumber, i].Value;
				if (i < columns - 1)
				{
					returnValue += ",";
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Removes a row from the file.
		/// </summary>
		/// <param name="input">The File to change data in.</param>
		/// <param name="fileType">The type of file.</param>
		/// <param name="rowNumber">The row to delete. (Zero-Based)</param>
		/// <param name="ignoreFirstRow">If true, the first row will be removed.</param>
		/// <param name="worksheetNumber">The Worksheet to delete from (0-based index)</param>
		public static void DeleteRow(FileData input, CsvFileType fileType, int rowNumber, bool ignoreFirstRow, int worksheetNumber = 0)
		{
			// With ignoreFirstRow set, row 0 refers to the sheet's second row. The rows below the
			// deleted one move up by one.
			if (ignoreFirstRow)
			{
				rowNumber++;
			}
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Worksheet thisSheet = efInput.Worksheets[worksheetNumber];
			thisSheet.Cells.DeleteRow(rowNumber);
		}
		/// <summary>
		/// Inserts a row into a file.
		/// </summary>
		/// <param name="input">The File to change data in.</param>
		/// <param name="fileType">The type of file.</param>
		/// <param name="rowNumber">The row to insert below. (1-based)</param>
		/// <param name="worksheetNumber">The Worksheet to insert to (0-based index)</param>
		public static void InsertRow(FileData input, CsvFileType fileType, int rowNumber, bool ignoreFirstRow, int worksheetNumber = 0)
		{
			// Inserts a blank row at the 0-based index rowNumber (plus one with ignoreFirstRow),
			// which places it below the first rowNumber rows. For example, rowNumber 2 adds an
			// empty row after the first two and pushes the old third row down.
			if (ignoreFirstRow)
			{
				rowNumber++;
			}
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Worksheet thisSheet = efInput.Worksheets[worksheetNumber];
			thisSheet.Cells.InsertRow(rowNumber);
		}

		/// <summary>
		/// Gets a value from a spot in the specified file.
		/// </summary>
		/// <typeparam name="T">The type to return.</typeparam>
		/// <param name="input">The File to get the value from.</param>
		/// <param name="fileType">The type of file.</param>
		/// <param name="row">The Row to get the value from. (ZERO-Based)</param>
		/// <param name="column">The Column to get the value from. (1-Based)</param>
		/// <param name="ignoreFirstRow">If true, the first row will be removed..</param>
		/// <param name="worksheetNumber">The Worksheet to get the value from (0-based index)</param>
		/// <returns>The value at the specified spot within the excel file.</returns>
		public static T GetValue<T>(FileData input, CsvFileType fileType, int row, int column, bool ignoreFirstRow = false, int? worksheetNumber = null)
		{
			try
			{
				// Reads the raw cell value through the non-generic overload, which applies the
				// 1-based column and the header offset.
				var typeValue = GetValue(input, fileType, row, column, ignoreFirstRow, worksheetNumber);
				if (typeValue is T)
				{
					return (T)typeValue;
				}

				// Convert.ChangeType does the conversion. A double 2.5 read as int gives 2,
				// because Convert rounds half to even. An empty cell gives null, which converts to
				// null for reference types but throws for value types and is then wrapped below.
				return (T)Convert.ChangeType(typeValue, typeof(T));
			}
			catch (Exception e)
			{
				// The message shows column and row as the caller passed them, with a 1-based
				// column and a row before any header offset.
				string message = $"Error getting {typeof(T).Name} value at [{column}, {row}]";
				// Business-rule failures keep their type so callers can tell them apart; every
				// other failure is wrapped as a LoggedException.
				if (e is BusinessRuleException)
				{
					throw new BusinessRuleException(message, e);
				}
				throw new LoggedException(message, e);
			}
		}

		/// <summary>
		/// Gets a value from a spot in the specified file.
		/// </summary>
		/// <param name="input">The File to get the value from.</param>
		/// <param name="fileType">The type of file.</param>
		/// <param name="row">The Row to get the value from. (ZERO-Based)</param>
		/// <param name="column">The Column to get the value from. (1-Based)</param>
		/// <param name="ignoreFirstRow">If true, the first row will be removed..</param>
		/// <param name="worksheetNumber">The Worksheet to get the value from (0-based index)</param>
		/// <returns>The value at the specified spot within the excel file.</returns>
		public static object GetValue(FileData input, CsvFileType fileType, int row, int column, bool ignoreFirstRow, int? worksheetNumber)
		{
			// The column is converted to 0-based first. The header offset is applied only after
			// the worksheet has been resolved, so row 0 with ignoreFirstRow reads the sheet's
			// second row.
			column = EnsureColumn(column);
			if (fileType == CsvFileType.Csv && worksheetNumber.HasValue && worksheetNumber.Value > 0)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}
			if (!worksheetNumber.HasValue)
			{
				worksheetNumber = 0;
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber.Value > efInput.Worksheets.Count)
			{
				throw new BusinessRuleException("Worksheet " + (worksheetNumber + 1) + " specified, but only " + efInput.Worksheets.Count + " worksheets are in this file");
			}

			Worksheet thisSheet = efInput.Worksheets[worksheetNumber.Value];

			if (ignoreFirstRow)
			{
				row++;
			}
			return thisSheet.Cells[row, column].Value;
		}

		/// <summary>
		/// Sets a value in a given spot within a file.
		/// </summary>
		/// <typeparam name="T">The type of value to set.</typeparam>
		/// <param name="input">The File to change data in.</param>
		/// <param name="fileType">The type of file.</param>
		/// <param name="row">The Row to set the value for (. (ZERO-Based)</param>
		/// <param name="column">The Column to set the value for. (1-Based)</param>
		/// <param name="newValue">The new value.</param>
		/// <param name="worksheetNumber">The Worksheet to set (0-based index)</param>
		public static void SetValue<T>(FileData input, CsvFileType fileType, int row, int column, T newValue, int? worksheetNumber)
		{
			// Resolves the worksheet in the cached workbook, then hands off to the Worksheet
			// overload, which in turn uses the Cell overload for the actual write.
			column = EnsureColumn(column);
			if (fileType == CsvFileType.Csv && worksheetNumber.HasValue && worksheetNumber.Value > 0)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}
			if (!worksheetNumber.HasValue)
			{
				worksheetNumber = 0;
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber.Value > efInput.Worksheets.Count)
			{
				throw new BusinessRuleException("Worksheet " + (worksheetNumber + 1) + " specified, but only " + efInput.Worksheets.Count + " worksheets are in this file");
			}

			Worksheet thisSheet = efInput.Worksheets[worksheetNumber.Value];

			SetValue(thisSheet, row, column, newValue);
		}

		/// <summary>
		/// Writes to the workbook's active worksheet rather than a numbered one.
		/// </summary>
		internal static void SetValue<T>(Workbook file, int row, int column, T value)
		{
			if (file != null)
				SetValue(file.Worksheets[file.Worksheets.ActiveSheetIndex], row, column, value);
		}
		internal static void SetValue<T>(Worksheet worksheet, int row, int col, T value)
		{
			if (worksheet != null)
				SetValue(worksheet.Cells[row, col], value);
		}
		/// <summary>
		/// Tries to store the value as its own type. If Aspose refuses the type with
		/// NotSupportedException, its string form is stored instead.
		/// </summary>
		internal static void SetValue<T>(Cell cell, T value, string format = null)
		{
			if (cell != null)
			{
				try
				{
					cell.Value = value;
				}
				catch (NotSupportedException)
				{
					cell.Value = Convert.ToString(value);
				}
			}
			// An explicit format code becomes the cell's custom number format. Without one, a
			// string value gets the "@" text format, so Excel keeps entries such as "00123" as
			// text instead of turning them into numbers.
			if (!string.IsNullOrEmpty(format))
			{
				Style style = cell.GetStyle();
				style.Custom = format;
				cell.SetStyle(style);
			}
			else if(value is string)
			{
				Style style = cell.GetStyle();
				style.Custom = "@";
				cell.SetStyle(style);
			}
		}

		/// <summary>
		/// Gets an entire row and puts the results into an array.
		/// </summary>
		/// <param name="input">The file to work with</param>
		/// <param name="fileType">The file type</param>
		/// <param name="rowNumber">The row number</param>
		/// <param name="ignoreFirstRow">Whether or not to ignore the first row</param>
		/// <param name="includeEmptyCells">Whether or not to include empty cells</param>
		/// <param name="worksheetNumber">The Worksheet to ignore empty cells from (0-based index)</param>
		/// <returns>An array of string where each element is the value of a cell in that row.</returns>
		public static string[] GetRowAsArray(FileData input, CsvFileType fileType, int rowNumber, bool ignoreFirstRow, bool includeEmptyCells = false, int worksheetNumber = 0)
		{
			// With ignoreFirstRow set, row 0 refers to the sheet's second row.
			if (ignoreFirstRow)
			{
				rowNumber++;
			}
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(input, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Worksheet thisSheet = efInput.Worksheets[worksheetNumber];
			// The array covers columns 0 up to the row's last used column. Without
			// includeEmptyCells, empty cells are left out and later values shift left: A = "x", B
			// empty and C = "y" give {"x", "y"}, and with the flag they give {"x", "", "y"}.
			var lastCell = thisSheet.Cells.Rows[rowNumber].LastCell?.Column ?? -1;
			int columns = lastCell + 1;
			List<string> array = new List<string>();
			for (int i = 0; i < columns; i++)
			{
				Cell cell = thisSheet.Cells[rowNumber, i];
				if (cell.Value != null)
				{
					array.Add(cell.Value.ToString());
				}
				else if (includeEmptyCells)
				{
					array.Add(string.Empty);
				}
			}

            return array.ToArray();
		}

		/// <summary>
		/// Maps each separator value to its single character; a value not listed here gives an
		/// empty string. The Tab case holds a literal tab character.
		/// </summary>
		public static string SeparatorToString(CSVSeparator delimiter)
		{
			String del = "";

			if (delimiter == CSVSeparator.Comma)
			{
				del = ",";
			}
			if (delimiter == CSVSeparator.Dot)
			{
				del = ".";
			}
			if (delimiter == CSVSeparator.Semicolon)
			{
				del = ";";
			}
			if (delimiter == CSVSeparator.Tab)
			{
				del = "	";
			}
			if (delimiter == CSVSeparator.VerticalBar)
			{
				del = "|";
			}
			if (delimiter == CSVSeparator.Tilde)
			{
				del = "~";
			}

			return del;
		}

		/// <summary>
		/// Gets the line count.
		/// </summary>
		/// <param name="input">The File to get the value from.</param>
		/// <param name="fileType">The type of file.</param>
		/// <param name="ignoreFirstRow">If true, the first row will be removed..</param>
		/// <param name="worksheetNumber">The Worksheet to count and get Rowcount (0-based index)</param>
		/// <returns>The number of rows in the excel file.</returns>
		public static int GetLineCount(FileData input, CsvFileType fileType, bool ignoreFirstRow, int? worksheetNumber = null, CSVSeparator separator = CSVSeparator.Comma)
		{
            // The count runs to the last used row, so blank rows between data rows are counted.
            // The separator only matters when this call is the first parse; a workbook already
            // cached on the Tag is used as is.
            var sheetNumber = worksheetNumber ?? 0;
			Workbook efInput = GetFile(input, fileType, separator);

			if (efInput.Worksheets.Count > sheetNumber)
			{
				Worksheet thisSheet = efInput.Worksheets[sheetNumber];
				int count = thisSheet.Cells.MaxRow + 1;
				if (ignoreFirstRow)
				{
					count--;
				}
				return count;
			}

			// -1 marks a worksheet index beyond the workbook's sheet count.
			LOG.Info("Worksheet not found on this spreadsheet, returning -1.");
			return -1;
        }

		/// <summary>
		/// Gets a part of a CSV Row.
		/// </summary>
		/// <param name="row">The Row to analyze.</param>
		/// <param name="columnNumber">The ONE-Based Column to get.</param>
		/// <returns>The value of the cell.</returns>
		public static string GetValueInCsvRow(string row, int columnNumber)
		{
			// Splits on plain commas with no quote handling, and the column is 1-based. For
			// example, "a,b,c" with column 2 gives "b"; a column past the last piece throws
			// IndexOutOfRangeException.
			columnNumber = EnsureColumn(columnNumber);
			string[] current = row.Split(',');

			return current[columnNumber];
		}

		/// <summary>
		/// Replaces a part of a CSV Row.
		/// </summary>
		/// <param name="row">The Row to analyze.</param>
		/// <param name="columnNumber">The ONE-Based Column to replace.</param>
		/// <param name="newValue">the value to set the cell to.</param>
		/// <returns>The new CSV Row.</returns>
		public static string SetValueInCsvRow(string row, int columnNumber, string newValue)
		{
			// The row is split on plain commas, one piece is replaced, and the pieces are rejoined
			// with commas. For example, "a,b,c" with column 3 and "z" gives "a,b,z".
			columnNumber = EnsureColumn(columnNumber);
			string[] current = row.Split(',');
			current[columnNumber] = newValue;
			row = String.Empty;
			for (int i = 0; i < current.Length; i++)
			{
				row += current[i];
				if (i < current.Length - 1)
				{
					row += ",";
				}
			}

			return row;
		}

		/// <summary>
		/// Gets the Aspose Excel File.
		/// </summary>
		/// <param name="input">The file to convert.</param>
		/// <returns>Aspose Excel Object for this file.</returns>
		public static Workbook GetFile(FileData input, CsvFileType fileType, CSVSeparator separator = CSVSeparator.Comma, bool tryToFormatNumbers = false)
		{
			// fileType and separator are used only when no workbook is cached yet; once a workbook
			// is cached, later calls get that instance whatever type they pass.
			ExcelFileHolder holder = input.Tag as ExcelFileHolder;
			// The holder keeps the workbook alive, so unsaved edits are kept. A holder without a
			// workbook falls through and the file is parsed again from its stored bytes.
			if (holder?.ExcelFile is {} excelFile)
			{
				return excelFile;
			}

			// A bare workbook left on the Tag, as ConvertExcelToCsv, ConvertCsvToExcel and
			// SplitExcelColumn leave it, is wrapped in a holder typed with this call's arguments
			// and returned without reparsing.
			if (input.Tag is Workbook workbook)
			{
				input.Tag = new ExcelFileHolder(workbook, fileType, separator);
				return workbook;
			}

			// Nothing is cached yet, so the file is parsed from its bytes and the result is stored
			// for the next call.
			var output = GetExcelFileFromFileData(input, fileType, separator, tryToFormatNumbers);
			input.Tag = new ExcelFileHolder(output, fileType, separator);
			return output;
		}

		/// <summary>
		/// Sets a cell to Bold.
		/// </summary>
		/// <param name="file">The File in question.</param>
		/// <param name="row">The row of the cell.</param>
		/// <param name="col">The column of the cell.</param>
		/// <param name="fileType">The type of the cell.</param>
		/// <param name="separator">In case it is a CSV file, this is the separator.</param>
		/// <param name="worksheetNumber">The Worksheet to Set Bold (0-based index)</param>
		public static void SetBold(FileData file, int row, int col, CsvFileType fileType = CsvFileType.Csv, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			// Row and col are 0-based here and go straight to Cells, unlike the 1-based column of
			// the value methods.
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Cell cell = efInput.Worksheets[worksheetNumber].Cells[row, col];

			// GetStyle returns a style object that takes effect only once it is passed back
			// through SetStyle, so every style change in this class follows this read, modify,
			// write pattern.
			Style format = cell.GetStyle();
			format.Font.IsBold = true;
			cell.SetStyle(format);
		}

		/// <summary>
		/// Sets the cell to Italic.
		/// </summary>
		/// <param name="file">The File in question.</param>
		/// <param name="row">The row of the cell.</param>
		/// <param name="col">The column of the cell.</param>
		/// <param name="fileType">The type of the file.</param>
		/// <param name="separator">The separator. Useful only if its a CSV File.</param>
		/// <param name="worksheetNumber">The Worksheet to Set Italics (0-based index)</param>
		public static void SetItalics(FileData file, int row, int col, CsvFileType fileType = CsvFileType.Csv, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			// Same 0-based row and column and the same style round trip as SetBold, setting italic
			// instead.
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Cell cell = efInput.Worksheets[worksheetNumber].Cells[row, col];

			Style format = cell.GetStyle();
			format.Font.IsItalic = true;
			cell.SetStyle(format);
		}

		/// <summary>
		/// Sets the cell to Underlined text.
		/// </summary>
		/// <param name="file">The File in question.</param>
		/// <param name="row">The row.</param>
		/// <param name="col">The column.</param>
		/// <param name="worksheetNumber">The Worksheet to Set Underlined (0-based index)</param>
		public static void SetUnderlined(FileData file, int row, int col, CsvFileType fileType = CsvFileType.Csv, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			// Applies a single underline through the aliased Aspose FontUnderlineType; row and col
			// are 0-based.
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Cell cell = efInput.Worksheets[worksheetNumber].Cells[row, col];

			Style format = cell.GetStyle();
			format.Font.Underline = FontUnderlineType.Single;
			cell.SetStyle(format);
		}

		/// <summary>
		/// Sets the Background color.
		/// </summary>
		public static void SetBackgroundColor(FileData file, int row, int col, DesignerColor color, CsvFileType fileType = CsvFileType.Csv, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			// Only solid colors are applied; a gradient color leaves the cell unchanged without
			// any error.
			if (color.Type == ThemeGradientType.SolidColor)
			{
				SetBackground(efInput.Worksheets[worksheetNumber], row, col, color);
			}
		}

		/// <summary>
		/// Sets the Background color.
		/// </summary>
		public static void SetBackground(Worksheet worksheet, int row, int col, DesignerColor color)
		{
			// A null worksheet or color makes this a no-op.
			if (worksheet == null)
				return;
			if (color == null)
				return;
			SetBackground(worksheet.Cells[row, col], color);
		}

		/// <summary>
		/// Sets the Background color.
		/// </summary>
		public static void SetBackground(Cell cell, DesignerColor color)
		{
			if (cell != null && color != null)
			{
				Style style = cell.GetStyle();
				// With a solid pattern, the style's ForegroundColor is what fills the cell, so the
				// pattern must be set for the color to show.
				style.Pattern = BackgroundType.Solid;
				style.ForegroundColor = ConverterUtility.ConvertToForeColor(color.ColorName);
				cell.SetStyle(style);
			}
		}

		/// <summary>
		/// Sets the Font color.
		/// </summary>
		public static void SetFontColor(FileData file, int row, int col, DesignerColor color, CsvFileType fileType = CsvFileType.Csv, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			// As with the background, gradient colors are skipped without any error.
			if (color.Type == ThemeGradientType.SolidColor)
			{
				SetFontColor(efInput.Worksheets[worksheetNumber], row, col, color);
			}
		}

		/// <summary>
		/// Sets the Font color.
		/// </summary>
		public static void SetFontColor(Worksheet worksheet, int row, int col, DesignerColor color)
		{
			if (worksheet == null)
				return;
			SetFontColor(worksheet.Cells[row, col], color);
		}

		/// <summary>
		/// Sets the Font color.
		/// </summary>
		public static void SetFontColor(Cell cell, DesignerColor color)
		{
			// A null cell or color leaves the cell unchanged; otherwise only the font color is
			// replaced.
			if (cell != null && color != null)
			{
				Style style = cell.GetStyle();
				style.Font.Color = ConverterUtility.ConvertToForeColor(color.ColorName);
				cell.SetStyle(style);
			}
		}

		/// <summary>
		/// Sets the Borders color.
		/// </summary>
		public static void SetBorders(FileData file, int row, int col, DesignerColor color, bool top = false, bool bottom = false, bool left = false, bool right = false, LineWeight weight = LineWeight.Medium, CsvFileType fileType = CsvFileType.Csv, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0 )
		{
			// Sides are opt-in: with all four flags false nothing is drawn. This overload defaults
			// to Medium weight, while the internal ones default to Light.
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			SetBorders(efInput.Worksheets[worksheetNumber].Cells[row, col], color, top, bottom, left, right, weight);
		}

		/// <summary>
		/// A null cell or an invalid color (null, not solid, or with no name) leaves the cell
		/// unchanged.
		/// </summary>
		internal static void SetBorders(Cell cell, DesignerColor color, bool top = false, bool bottom = false, bool left = false, bool right = false, LineWeight weight = LineWeight.Light)
		{
			if (cell == null)
			{
				return;
			}
			if (!IsDesignerColorValid(color))
			{
				return;
			}

			Style style = cell.GetStyle();

			SetBorders(style, color, top, bottom, left, right, weight);

			cell.SetStyle(style);
		}

		/// <summary>
		/// Sets the chosen sides on a style object without applying it to a cell, so a caller can
		/// reuse the style before calling SetStyle.
		/// </summary>
		internal static void SetBorders(Style style, DesignerColor color, bool top = false, bool bottom = false, bool left = false, bool right = false, LineWeight weight = LineWeight.Light)
		{
			if (style == null)
			{
				return;
			}
			if (!IsDesignerColorValid(color))
			{
				return;
			}

			// Heavy maps to Thick and Light to Thin; any other weight keeps Medium.
			CellBorderType borderType = CellBorderType.Medium;
			if (weight == LineWeight.Heavy)
			{
				borderType = CellBorderType.Thick;
			}
			else if (weight == LineWeight.Light)
			{
				borderType = CellBorderType.Thin;
			}

			// Color names in the "rgb(r, g, b)" form are parsed locally; anything else goes to
			// ColorTranslator.FromHtml, which takes forms such as "#FF0000" or a named color. The
			// prefix test is case-sensitive.
			System.Drawing.Color cellColor = color.ColorName.StartsWith("rgb(")
				? GetColorFromRgbString(color.ColorName)
				: System.Drawing.ColorTranslator.FromHtml(color.ColorName);
			if (top)
			{
				style.SetBorder(BorderType.TopBorder, borderType, cellColor);
			}
			if (bottom)
			{
				style.SetBorder(BorderType.BottomBorder, borderType, cellColor);
			}
			if (left)
			{
				style.SetBorder(BorderType.LeftBorder, borderType, cellColor);
			}
			if (right)
			{
				style.SetBorder(BorderType.RightBorder, borderType, cellColor);
			}
		}

		private static System.Drawing.Color GetColorFromRgbString(string rgbString)
		{
			// The red part runs from the first '(' to the first comma, green between the first and
			// last commas, and blue from the last comma to the last ')'. For example, "rgb(12, 34,
			// 56)" gives "12", " 34" and " 56", which trim to (12, 34, 56). Exactly three parts
			// are expected, and Color.FromArgb throws for parts outside 0 to 255.
			int startIndex = rgbString.IndexOf('(') + 1;
			int endIndex = rgbString.IndexOf(',');
			string redValue = rgbString.Substring(startIndex, endIndex - startIndex);

			startIndex = rgbString.IndexOf(',') + 1;
			endIndex = rgbString.LastIndexOf(',');
			string greenValue = rgbString.Substring(startIndex, endIndex - startIndex);

			startIndex = rgbString.LastIndexOf(',') + 1;
			int paranEnd = rgbString.LastIndexOf(')');
			string blueValue = rgbString.Substring(startIndex, paranEnd - startIndex);

			return System.Drawing.Color.FromArgb(
				int.Parse(redValue.Trim()),
				int.Parse(greenValue.Trim()),
				int.Parse(blueValue.Trim()));
		}

		/// <summary>
		/// Gets the color of the top border.
		/// </summary>
		public static System.Drawing.Color GetTopBorderColor(FileData file, int row, int col, CsvFileType fileType = CsvFileType.Csv, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			// Reads the style currently applied to the cell; a cell with no top border returns
			// whatever color the style reports for that border.
			return efInput.Worksheets[worksheetNumber].Cells[row, col].GetStyle().Borders[BorderType.TopBorder].Color;
		}

		/// <summary>
		/// Gets the color of the Bottom border.
		/// </summary>
		public static System.Drawing.Color GetBottomBorderColor(FileData file, int row, int col, CsvFileType fileType = CsvFileType.Csv, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

            // Bottom-border counterpart of GetTopBorderColor, with the same 0-based row and
            // column.
            return efInput.Worksheets[worksheetNumber].Cells[row, col].GetStyle().Borders[BorderType.BottomBorder].Color;
        }

		/// <summary>
		/// Gets the color of the left border.
		/// </summary>
		public static System.Drawing.Color GetLeftBorderColor(FileData file, int row, int col, CsvFileType fileType = CsvFileType.Csv, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

            // Left-border counterpart of GetTopBorderColor, with the same 0-based row and column.
            return efInput.Worksheets[worksheetNumber].Cells[row, col].GetStyle().Borders[BorderType.LeftBorder].Color;
		}

		/// <summary>
		/// Gets the color of the right border.
		/// </summary>
		public static System.Drawing.Color GetRightBorderColor(FileData file, int row, int col, CsvFileType fileType = CsvFileType.Csv, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

            // Right-border counterpart of GetTopBorderColor, with the same 0-based row and column.
            return efInput.Worksheets[worksheetNumber].Cells[row, col].GetStyle().Borders[BorderType.RightBorder].Color;
		}

		/// <summary>
		/// Sets the Width of a column temporarily.
		/// </summary>
		public static void SetColumnWidth(FileData file, int col, int width, CsvFileType fileType = CsvFileType.Csv, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			// The width is in pixels and col is 0-based.
			SetColumnWidth(efInput.Worksheets[worksheetNumber], col, width);
		}

		internal static void SetColumnWidth(Worksheet worksheet, int col, double widthInPixels)
		{
			if (worksheet == null)
				return;
			// The pixel value is truncated to an integer, so 80.9 becomes 80.
			worksheet.Cells.SetColumnWidthPixel(col, (int)widthInPixels);
		}

		internal static void SetRowHeight(Worksheet worksheet, int row, double heightInPixels)
		{
			if (worksheet == null)
				return;
			// Row height in pixels, truncated the same way as column width.
			worksheet.Cells.SetRowHeightPixel(row, (int)heightInPixels);
		}

		public static void SetHorizontalAlignment(Cell cell, TextAlignment textAlignment)
		{
			// Any alignment not matched below keeps General, which leaves placement to Excel's
			// default for the value type.
			TextAlignmentType alignment = TextAlignmentType.General;

			if (textAlignment == TextAlignment.Left)
			{
				alignment = TextAlignmentType.Left;
			}
			else if (textAlignment == TextAlignment.Right)
			{
				alignment = TextAlignmentType.Right;
			}
			else if (textAlignment == TextAlignment.Center)
			{
				alignment = TextAlignmentType.Center;
			}

			Style style = cell.GetStyle();
			style.HorizontalAlignment = alignment;
			cell.SetStyle(style);
		}

		public static void SetHorizontalAlignment(Cell cell, TemplateHorizontalAlignment templateAlignment)
		{
			TextAlignmentType alignment = TextAlignmentType.General;

			if (templateAlignment == TemplateHorizontalAlignment.Left)
			{
				alignment = TextAlignmentType.Left;
			}
			else if (templateAlignment == TemplateHorizontalAlignment.Right)
			{
				alignment = TextAlignmentType.Right;
			}
			else if (templateAlignment == TemplateHorizontalAlignment.Center)
			{
				alignment = TextAlignmentType.Center;
			}
			else if (templateAlignment == TemplateHorizontalAlignment.Stretch)
			{
				// Stretch has no direct Excel equivalent and is mapped to Justify.
				alignment = TextAlignmentType.Justify;
			}

			Style style = cell.GetStyle();
			style.HorizontalAlignment = alignment;
			cell.SetStyle(style);
		}

		/// <summary>
		/// Turns on text wrapping in the cell's style; the cell must not be null.
		/// </summary>
		public static void SetWrapping(Cell cell)
		{
			Style style = cell.GetStyle();
			style.IsTextWrapped = true;
			cell.SetStyle(style);

		}

		/// <summary>
		/// Increases the Font size by a certain percent.
		/// </summary>
		/// <param name="file">The File in question.</param>
		/// <param name="row">The row.</param>
		/// <param name="col">The column.</param>
		/// <param name="percentToIncrease">The percent to increase by.</param>
		/// <param name="worksheetNumber">The Worksheet to Increase the Font Size (0-based index)</param>
		public static void IncreaseFontSize(FileData file, int row, int col, int percentToIncrease = 100, CsvFileType fileType = CsvFileType.Csv, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			Cell cell = efInput.Worksheets[worksheetNumber].Cells[row, col];

			Style format = cell.GetStyle();

			// The new size is the old size times (1 + percent / 100), truncated. For example, 11
			// pt with 100 gives 22, and 11 pt with 50 gives 16.5, stored as 16.
			format.Font.Size = (int)(format.Font.Size * (1 + percentToIncrease / 100.0));

			cell.SetStyle(format);
		}

		/// <summary>
		/// Sets the font size of the given cell to the given size
		/// </summary>
		public static void SetFontSize(FileData file, int row, int col, int fontSize = 11, CsvFileType fileType = CsvFileType.AutoSelect, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			// The size is checked only after the file has been loaded and the worksheet validated,
			// so a bad worksheet number is reported before a bad size.
			if (fontSize <= 0)
			{
				throw new BusinessRuleException("Font size must be a positive integer.");
			}

			Cell cell = efInput.Worksheets[worksheetNumber].Cells[row, col];

			Style format = cell.GetStyle();
			format.Font.Size = fontSize;
			cell.SetStyle(format);
		}

		/// <summary>
		/// Gets the font size of the given cell.
		/// </summary>
		/// <param name="file"></param>
		/// <param name="row"></param>
		/// <param name="col"></param>
		/// <param name="fileType"></param>
		/// <param name="separator"></param>
		/// <returns></returns>
		public static int GetFontSize(FileData file, int row, int col, CsvFileType fileType = CsvFileType.AutoSelect, CSVSeparator separator = CSVSeparator.Comma, int worksheetNumber = 0)
		{
			if (worksheetNumber < 0)
			{
				throw new BusinessRuleException("Worksheet cannot be negative.");
			}

			Workbook efInput = GetFile(file, fileType);

			if (worksheetNumber > efInput.Worksheets.Count - 1)
			{
				throw new BusinessRuleException($"Worksheet {worksheetNumber} is invalid. Valid worksheet{(efInput.Worksheets.Count == 1 ? " is 0" : $"s are 0 to {efInput.Worksheets.Count - 1}")}.");
			}

			// Reads the font size from the cell's current style, with the same 0-based row and
			// column as the setters.
			return efInput.Worksheets[worksheetNumber].Cells[row, col].GetStyle().Font.Size;
		}

		public static FileInfoData SaveExcelFile(Workbook excelFile, string filePath, Aspose.Cells.SaveFormat format)
		{
			FileInfoData returnData = null;
			// A null workbook writes nothing and returns null.
			if (excelFile != null)
			{
				excelFile.Save(filePath, format);
				returnData = new FileInfoData(new FileInfo(filePath));
			}
			return returnData;
		}

		/// <summary>
		/// Parses FileData bytes into a new workbook without caching it; GetFile is the caller that
		/// caches the result on the Tag.
		/// </summary>
		public static Workbook GetExcelFileFromFileData(FileData input, 
			CsvFileType fileType, 
			CSVSeparator separator, 
			bool tryToFormatNumbers, 
			EncodingType encoding = EncodingType.ASCII, 
			int StartOnRow = 1,
			bool ignoreQuotes = false)
        {
            try
            {
                // Do not remove.  This writes a workbook held in the Tag back into the FileData contents before reading them.
                if (input.Tag is Workbook)
                {
					UpdateFileWithData(input, fileType);
                }

				// The raw bytes back both the Excel loaders and the CSV parser. Every failure,
				// including unreadable content, is rethrown as one BusinessRuleException with the
				// cause attached.
				using (Stream ms = new MemoryStream(input.GetRawContents()))
				{
					Workbook workbook = null;
					switch (fileType)
					{
						// AutoSelect trusts the extension first and falls back to the other Excel
						// format when that load fails. Any extension other than xls or xlsx goes
						// to the CSV parser.
						case CsvFileType.AutoSelect:
							LOG.Debug("File type is set to Auto Select");
							if (input.FileType.Equals("xlsx", StringComparison.OrdinalIgnoreCase))
							{
								try
								{
									LOG.Debug("File has xlsx extension.");
									workbook = new Workbook(ms, new LoadOptions(LoadFormat.Xlsx));
								}
								catch (Exception ex)
								{
									LOG.Info("Import CSV Auto Select thinks this is an xlsx, but that didn't work, so trying it as an xls file.", ex);
									// The failed load has already read part of the stream, so it
									// is rewound before the second attempt.
									ms.Position = 0;
									workbook = new Workbook(ms, new LoadOptions(LoadFormat.Excel97To2003));
								}
							}
							else if (input.FileType.Equals("xls", StringComparison.OrdinalIgnoreCase))
							{
								try
								{
									LOG.Debug("File has xls extension.");
									workbook = new Workbook(ms, new LoadOptions(LoadFormat.Excel97To2003));
								}
								catch (Exception ex)
								{
									LOG.Info("Import CSV Auto Select thinks this is an xls, but that didn't work, so trying it as an xlsx file.", ex);
									ms.Position = 0;
									workbook = new Workbook(ms, new LoadOptions(LoadFormat.Xlsx));
								}
							}
							else
							{
								LOG.Debug("Assuming that this is a CSV file because file type is set to auto and it is not xls or xlsx");
								// The CSV parser takes the byte array itself, not the stream
								// opened above.
								workbook = CSVParser.GetExcelFile(input.GetRawContents(), separator, StartOnRow, tryToFormatNumbers, ignoreQuotes);
							}
							break;
						case CsvFileType.Csv:
							workbook = CSVParser.GetExcelFile(input.GetRawContents(), separator, StartOnRow, tryToFormatNumbers, ignoreQuotes);
							break;
						case CsvFileType.Excel_xls:
							workbook = new Workbook(ms, new LoadOptions(LoadFormat.Excel97To2003));
							break;
						case CsvFileType.Excel_xlsx:
							workbook = new Workbook(ms, new LoadOptions(LoadFormat.Xlsx));
							break;
					}
					// An enum value not handled by the switch leaves the workbook null.
					return workbook;
				}
            }
            catch (Exception ex)
            {
				throw new BusinessRuleException("File Could not be loaded.  This is usually due to XLS/XLSX incompatibility or missing file.  Please check logs.", ex);
            }
		}

        /// <summary>
        /// Turns a 1-based column into a 0-based index, so 1 becomes 0 and 5 becomes 4. Only 0 is
        /// rejected.
        /// </summary>
        private static int EnsureColumn(int columnNumber)
        {
            if (columnNumber == 0)
            {
                throw new LoggedException("In excel files, the first column is 1.  0 is not an acceptable value.");
            }
            columnNumber = columnNumber - 1;
            return columnNumber;
        }

		#region Excel Manipulation Utility Methods

		/// <summary>
		/// This method checks the input excel file for blank rows. If any found, the method removes them from the Excel workbook
		/// </summary>
		/// <param name="efOutput">The Workbook object that to check for blank lines</param>
		private static void RemoveBlankLines(Workbook efOutput)
		{
			// Only the first worksheet is affected; other sheets keep their blank rows.
			if (efOutput != null && efOutput.Worksheets[0] != null)
			{
				efOutput.Worksheets[0].Cells.DeleteBlankRows();
			}
		}

		/// <summary>
		/// This method checks the first row of the specified excel file to remove
		/// </summary>
		/// <param name="efOutput">The Workbook object that to remove the first line from</param>
		private static void RemoveFirstLine(Workbook efOutput)
		{
			// Deletes row 0 of the first worksheet only, and every other row moves up.
			if (efOutput != null && efOutput.Worksheets[0] != null)
			{
				efOutput.Worksheets[0].Cells.DeleteRow(0);
			}
		}

		/// <summary>
		/// This method writes a new Workbook object copied from the one that came in.
		/// </summary>
		/// <param name="efInput">The original Excel obect that we copied from</param>
		/// <returns>A new Excel object that is an exact copy of the input workbook.</returns>
		private static Workbook CloneExcelFile(Workbook efInput)
		{
			// Copy fills a fresh workbook from the source, so edits to the clone leave the source,
			// and anything cached on the source's FileData, unchanged.
			Workbook efReturnWorkbook = new Workbook();
			efReturnWorkbook.Copy(efInput);
			return efReturnWorkbook;
		}

		/// <summary>
		/// Gets the format string for the specified <see cref="DateTimeFormat"/>.
		/// </summary>
		/// <param name="dateTimeFormat">The <see cref="DateTimeFormat"/> that indicates the format of the date and/or time.</param>
		/// <param name="cultureInfo">The culture to use</param>
		/// <returns>The Excel format string</returns>
		public static string GetExcelDateTimeFormatString(DateTimeFormat dateTimeFormat, CultureInfo cultureInfo)
		{
			// A null culture falls back to the invariant culture.
			if (cultureInfo == null)
			{
				cultureInfo = CultureInfo.InvariantCulture;
			}

			DateTimeFormatInfo format = cultureInfo.DateTimeFormat;

			string formatString = null;

			switch (dateTimeFormat)
			{
				case DateTimeFormat.ShortTime:
					formatString = format.ShortTimePattern;
					break;
				case DateTimeFormat.LongTime:
					formatString = format.LongTimePattern;
					break;
				case DateTimeFormat.ShortDate:
					formatString = format.ShortDatePattern;
					break;
				case DateTimeFormat.LongDate:
					formatString = format.LongDatePattern;
					break;
				case DateTimeFormat.ShortDateTime:
					formatString = string.Format("{0} {1}", format.ShortDatePattern, format.ShortTimePattern);
					break;
				case DateTimeFormat.LongDateTime:
					formatString = string.Format("{0} {1}", format.LongDatePattern, format.LongTimePattern);
					break;
				case DateTimeFormat.FullDateTime:
					formatString = format.FullDateTimePattern;
					break;
				case DateTimeFormat.YearMonth:
					formatString = format.YearMonthPattern;
					break;
				case DateTimeFormat.MonthDay:
					formatString = format.MonthDayPattern;
					break;
				case DateTimeFormat.Year:
					formatString = "yyyy";
					break;
				case DateTimeFormat.Month:
					formatString = "MM";
					break;
				case DateTimeFormat.Day:
					formatString = "dd";
					break;
				default:
					formatString = null;
					break;
			}

			if (formatString != null)
			{
				// Every "M" is lowercased because Excel format codes use "m" for months as well as
				// minutes. "tt" becomes "AM/PM" only after that step, so the M in "AM/PM"
				// survives; in the reverse order it would be lowercased.
				formatString = formatString.Replace("M", "m").Replace("tt", "AM/PM");
				// The code is prefixed with the culture's LCID in lowercase hex and ends with an
				// "@" text section. For example, en-US (LCID 1033) with the short date pattern
				// "M/d/yyyy" gives "[$-409]m/d/yyyy;@".
				formatString = string.Format("[$-{0}]{1};@", String.Format("{0:x}", cultureInfo.LCID), formatString);
			}

			return formatString;
		}

		/// <summary>
		/// Gets the format string for the specified <see cref="NumberFormat"/>.
		/// </summary>
		/// <param name="numberFormat">The <see cref="NumberFormat"/> that indicates the format of a number.</param>
		/// <param name="cultureInfo">The culture to use</param>
		/// <returns>The Excel format string</returns>
		public static string GetExcelNumberFormatString(NumberFormat numberFormat, CultureInfo cultureInfo, Type type)
		{
			// A null culture falls back to the invariant culture, and a format not listed in the
			// switch returns null.
			if (cultureInfo == null)
			{
				cultureInfo = CultureInfo.InvariantCulture;
			}

			string formatString = null;

			switch (numberFormat)
			{
				case NumberFormat.General:
					formatString = BuildExcelGeneralNumberFormat(cultureInfo, type);
					break;
				case NumberFormat.Currency:
					formatString = BuildExcelCurrencyFormatString(cultureInfo);
					break;
				case NumberFormat.FixedPoint:
					// FixedPoint ignores the given culture and always uses the invariant culture's
					// grouping and decimal count.
					formatString = BuildExcelNumberFormat(CultureInfo.InvariantCulture);
					break;
				case NumberFormat.Number:
					formatString = BuildExcelNumberFormat(cultureInfo);
					break;
				case NumberFormat.Percent:
					formatString = BuildExcelPercentFormat(cultureInfo);
					break;
			}

			return formatString;
		}

		/// <summary>
		/// A color counts as usable for borders only when it is present, solid and has a name.
		/// </summary>
		private static bool IsDesignerColorValid(DesignerColor designerColor)
		{
			return designerColor != null &&
				designerColor.Type == ThemeGradientType.SolidColor &&
				designerColor.ColorName != null;
		}

		private static string BuildExcelCurrencyFormatString(CultureInfo cultureInfo)
		{
			NumberFormatInfo format = cultureInfo.NumberFormat;

			// Builds the digit mask from the culture's currency grouping and decimal count;
			// right-to-left cultures get the decimals placed first.
			var numberFormat = BuildExcelNumberFormat(format.CurrencyGroupSizes, EXCEL_GROUP_DIGITS_SEPARATOR, format.CurrencyDecimalDigits, EXCEL_DECIAMLS_DIGITS_SEPARATOR, cultureInfo.TextInfo.IsRightToLeft);

			// "n" is replaced before "$", so any "n" inside the currency symbol is not turned into
			// digits. For example, symbol "$", sizes {3}, 2 decimals and positive pattern 0 give
			// "[$$]#,##0.00".
			string positiveFormatString = CURRENCY_POSITIVE_PATTERN_STRINGS[format.CurrencyPositivePattern].Replace("n", numberFormat).Replace("$", string.Format("[${0}]", format.CurrencySymbol));
			string negativeFormatString = CURRENCY_NEGATIVE_PATTERN_STRINGS[format.CurrencyNegativePattern].Replace("n", numberFormat).Replace("$", string.Format("[${0}]", format.CurrencySymbol));

			// Positive and negative codes are joined with ";" into Excel's two-section form.
			return string.Format("{0};{1}", positiveFormatString, negativeFormatString);
		}

		private static string BuildExcelGeneralNumberFormat(CultureInfo cultureInfo, Type type)
		{
			NumberFormatInfo format = cultureInfo.NumberFormat;

			// The type chooses the width of a single digit group, which is 1 by default, and the
			// number of decimals. For int, the size 10 builds "#,#########0".
			int groupDigitsCount = 1;
			int fractionDigitsCount = 0;

            if (type == typeof(Int16) || type == typeof(UInt16))
            {
                groupDigitsCount = 5;
            }
            else if (type == typeof(int) || type == typeof(uint))
			{
				groupDigitsCount = 10;
			}
			else if (type == typeof(ulong))
			{
				groupDigitsCount = 20;
			}
			else if (type == typeof(float))
			{
				//for General mode with float only the first 7 digits are significant: https://msdn.microsoft.com/en-us/library/6bs3y8ze(v=vs.110).aspx
				groupDigitsCount = 7;
			}
			else if (type == typeof(double))
			{
				//for General mode with double only the first 15 digits are significant.
				//But rounding the decimal part of the double, we will need one more digit in some cases
				fractionDigitsCount = 9;
			}
            else if (type == typeof(decimal))
            {
				//decimal values use the same number of fraction digits as double.
				fractionDigitsCount = 9;
			}

            // Only one group size is passed, so the mask has exactly one separator. A type not
            // matched above gets "#,0", and double or decimal gives "#,0.000000000".
            string positiveNumberFormat = BuildExcelNumberFormat(new[] { groupDigitsCount }, EXCEL_GROUP_DIGITS_SEPARATOR, fractionDigitsCount, EXCEL_DECIAMLS_DIGITS_SEPARATOR, cultureInfo.TextInfo.IsRightToLeft);
			// With negative pattern 1 ("-n"), the int case becomes "#,#########0;-#,#########0".
			string negativeFormatString = NUMBER_NEGATIVE_PATTERN_STRINGS[format.NumberNegativePattern].Replace("n", positiveNumberFormat);

			return string.Format("{0};{1}", positiveNumberFormat, negativeFormatString);
		}

		private static string BuildExcelNumberFormat(CultureInfo cultureInfo)
		{
			NumberFormatInfo format = cultureInfo.NumberFormat;

			// Uses the culture's number grouping and decimal count, so a culture with sizes {3}
			// and 2 decimals gives "#,##0.00".
			var numberFormat = BuildExcelNumberFormat(format.NumberGroupSizes, EXCEL_GROUP_DIGITS_SEPARATOR, format.NumberDecimalDigits, EXCEL_DECIAMLS_DIGITS_SEPARATOR, cultureInfo.TextInfo.IsRightToLeft);

			string positiveFormatString = numberFormat;
			// The positive section is the bare mask; only the negative section comes from the
			// culture's pattern.
			string negativeFormatString = NUMBER_NEGATIVE_PATTERN_STRINGS[format.NumberNegativePattern].Replace("n", numberFormat);

			return string.Format("{0};{1}", positiveFormatString, negativeFormatString);
		}

		private static string BuildExcelPercentFormat(CultureInfo cultureInfo)
		{
			NumberFormatInfo format = cultureInfo.NumberFormat;

			string numberFormat = BuildExcelNumberFormat(format.PercentGroupSizes, EXCEL_GROUP_DIGITS_SEPARATOR, format.PercentDecimalDigits, EXCEL_DECIAMLS_DIGITS_SEPARATOR, cultureInfo.TextInfo.IsRightToLeft);

			// The "%" in an Excel format code multiplies the value by 100, so 0.25 displays as
			// 25%. For example, sizes {3}, 2 decimals and pattern 1 give "#,##0.00%".
			string positiveFormatString = PERCENTANGE_POSITIVE_PATTERN_STRINGS[format.PercentPositivePattern].Replace("n", numberFormat);
			string negativeFormatString = PERCENTANGE_NEGATIVE_PATTERN_STRINGS[format.PercentNegativePattern].Replace("n", numberFormat);

			return string.Format("{0};{1}", positiveFormatString, negativeFormatString);
		}

		/// <summary>
		/// Builds a digit mask from group sizes, least-significant group first. For sizes {3} and 2
		/// decimals the groups are "##0" then "#", reversed to "#,##0", giving "#,##0.00". With 0
		/// decimals there is no decimal part, as in "#,##0".
		/// </summary>
		private static string BuildExcelNumberFormat(int[] groupSizes, string groupSeparator, int decimalDigits, string decimalSeparator, bool isRightToLeft)
		{
			List<string> groups = new List<string>();

			// The first size is the units group, ending in "0" so at least one digit always shows,
			// and the other groups are all "#". For example, sizes {3, 2} give "##0" and "##",
			// then "#", reversed and joined as "#,##,##0".
			for (int i = 0; i < groupSizes.Length; i++)
			{
				int digitCount = groupSizes[i];

				if (i == 0)
				{
					groups.Add("0".PadLeft(digitCount, '#'));
				}
				else
				{
					groups.Add("#".PadLeft(digitCount, '#'));
				}
			}

			// The closing "#" group adds one more separator in front of the largest group; with no
			// group sizes at all the mask is just "#".
			groups.Add("#");

			groups.Reverse();

			// Right-to-left cultures swap the order, putting the zeros and decimal separator
			// before the integer part, as in "00.#,##0".
			return string.Format(
				isRightToLeft ? "{2}{1}{0}" : "{0}{1}{2}",
				string.Join(groupSeparator, groups),
				decimalDigits > 0 ? decimalSeparator : string.Empty,
				new string('0', decimalDigits));
		}

		internal static Worksheet GetWorksheetByCaseInsensitiveName(this WorksheetCollection worksheets, string name)
		{
			// Try exact match first (faster case-sensitive lookup)
			Worksheet worksheet = worksheets[name];
			if (worksheet != null)
			{
				return worksheet;
			}
			// Do a case insensitive search through the worksheets
			foreach (Worksheet sheet in worksheets)
			{
				// If several sheets differ only in letter case and none matched exactly, the first
				// one in collection order is returned.
				if (sheet.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return sheet;
				}
			}
			return null;
		}

		/// <summary>
		/// Turns inclusive first and last indices into the start-plus-count form CreateRange takes.
		/// For example, rows 2 to 4 and columns 1 to 3 give a 3 by 3 range starting at (2, 1).
		/// </summary>
		internal static Aspose.Cells.Range CreateRangeFromIndices(this Cells cells, int firstRow, int firstColumn, int lastRow, int lastColumn)
		{
			int rows = lastRow - firstRow + 1;
			int columns = lastColumn - firstColumn + 1;
			return cells.CreateRange(firstRow, firstColumn, rows, columns);
		}

		/// <summary>
		/// Provides RFC 4180 compliant behavior to split a row
		/// of a CSV file according to the configured delimiter
		/// </summary>
		/// <param name="line">the line to split</param>
		/// <param name="delimiter">the <see cref="CSVSeparator" /> to split on</param>
		/// <returns>A string array of cell values</returns>
		public static string[] SplitCsvRow(string line, CSVSeparator delimiter)
		{
			// Maps the separator the same way as SeparatorToString, and an unknown value gives an
			// empty delimiter; the row is then parsed by StringUtils.ParseCSVRow.
			string del = "";

			if (delimiter == CSVSeparator.Comma)
			{
				del = ",";
			}
			if (delimiter == CSVSeparator.Dot)
			{
				del = ".";
			}
			if (delimiter == CSVSeparator.Semicolon)
			{
				del = ";";
			}
			if (delimiter == CSVSeparator.Tab)
			{
				del = "	";
			}
			if (delimiter == CSVSeparator.VerticalBar)
			{
				del = "|";
			}
			if (delimiter == CSVSeparator.Tilde)
			{
				del = "~";
			}

			return StringUtils.ParseCSVRow(line, del);
		}

		#endregion Excel Manipulation Utility Methods


		/// <summary>
		/// The object GetFile stores on FileData.Tag. It keeps the loaded workbook together with
		/// the file type and separator it was created with.
		/// </summary>
		private class ExcelFileHolder : IFileDataProcessTag
		{
			/// <summary>
			/// A strong reference, so the workbook and its unsaved edits stay alive while the
			/// FileData holds this holder.
			/// </summary>
			private readonly Workbook excelFile;
			private readonly CsvFileType fileType;
			private CSVSeparator separator;

			public ExcelFileHolder(Workbook excelFile, CsvFileType fileType, CSVSeparator separator)
			{
				this.excelFile = excelFile;
				this.fileType = fileType;
				this.separator = separator;
			}

			/// <summary>
			/// GetFile reads this to reuse the cached workbook; a null value makes GetFile parse
			/// the bytes again.
			/// </summary>
			public Workbook ExcelFile => excelFile;

			/// <summary>
			/// Saves the workbook cached on data in the type this holder was created with, then
			/// returns the refreshed raw contents.
			/// </summary>
			public byte[] Process(FileData data)
			{
				ExcelUtility.UpdateFileWithData(data, this.fileType);
				return data.GetRawContents();
			}
		}

		/// <summary>
		/// Pairs field names usable in header and footer text with the Excel header codes they
		/// become: &amp;P for page number, &amp;N for total pages, &amp;A for sheet tab name and
		/// &amp;G for a picture placeholder.
		/// </summary>
		private static class AsposeHtmlFieldConstants
		{
			public const string PAGE_NUMBER_KEY = "PageNumber";
			public const string PAGE_NUMBER_SHORTCODE = "&P";
			public const string TOTAL_PAGES_KEY = "TotalNumberOfPages";
			public const string TOTAL_PAGES_SHORTCODE = "&N";
			public const string SHEET_NAME_KEY = "WorksheetTabName";
			public const string SHEET_NAME_SHORTCODE = "&A";
			public const string IMAGE_SHORTCODE = "&G";
		}

		#region Text Splitting Support

		/// <summary>
		/// Only "xlsx" and "xls" (in any letter case) map to Excel types; every other extension is
		/// treated as CSV.
		/// </summary>
		public static CsvFileType ResolveCsvFileTypeAutoSelect(string extension)
		{
			if (extension.Equals("xlsx", StringComparison.OrdinalIgnoreCase))
			{
				return CsvFileType.Excel_xlsx;
			}
			if (extension.Equals("xls", StringComparison.OrdinalIgnoreCase))
			{
				return CsvFileType.Excel_xls;
			}
			return CsvFileType.Csv;
		}

		/// <summary>
		/// One row of cell text; rows read from a spreadsheet can differ in length.
		/// </summary>
		internal class RowData
		{
			public string[] Cells;
		}

		internal static RowData[] GetRowsFromFile(FileData fileData, CsvFileType fileType, bool ignoreEmptyRows, CSVSeparator separator, int? worksheetIndex = null)
		{
			// Both null and zero-length contents are rejected before any parsing.
			if (fileData?.Contents == null || fileData.Contents.Length == 0)
			{
				throw new ArgumentException("FileData missing");
			}

			if (fileType == CsvFileType.AutoSelect)
			{
				fileType = ResolveCsvFileTypeAutoSelect(fileData.FileType);
			}
			switch (fileType)
			{
				case CsvFileType.Csv:
					// The CSV branch decodes Contents as UTF-8 and drops a leading byte-order
					// mark. It reads the stored bytes directly, so edits held only in a cached
					// workbook are not seen here. Each line is then parsed with the chosen
					// separator.
					return CSVParser.SplitLines(Encoding.UTF8.GetString(fileData.Contents).TrimStart('\uFEFF'), '"')
						.Select(line => new RowData() { Cells = StringUtils.ParseCSVRow(line, ExcelUtility.SeparatorToString(separator)) }).ToArray();

				case CsvFileType.Excel_xls:
				case CsvFileType.Excel_xlsx:
					// The Excel branches go through GetFile and so read the cached workbook,
					// including unsaved edits.
					Workbook efFile = ExcelUtility.GetFile(fileData, fileType);
					Worksheet sheet = efFile.Worksheets[worksheetIndex ?? 0];
					List <RowData> returnValue = new List<RowData>();
					int rowCount = sheet.Cells.MaxRow + 1;
					for (int i = 0; i < rowCount; i++)
					{
						// Each row's length is its own last used column plus one, so a row with A
						// and C filled gives three entries with "" for B. A row with no cells
						// gives length 0 and is either skipped or returned as an empty array,
						// depending on ignoreEmptyRows.
						var lastCell = sheet.Cells.Rows[i].LastCell?.Column ?? -1;
						int colCount = lastCell + 1;
						if (ignoreEmptyRows && colCount == 0)
						{
							continue;
						}
						else
						{
							string[] inputs = new string[colCount];
							for (int j = 0; j < colCount; j++)
							{
								inputs[j] = sheet.Cells[i, j].Value?.ToString() ?? "";
							}
							returnValue.Add(new RowData() { Cells = inputs });
						}
					}
					return returnValue.ToArray();
			}
			// Reached only for file types the switch does not handle, since AutoSelect was
			// resolved above.
			return null;
		}

		internal static FileData WriteRowsToFile(RowData[] rows, string filename, CsvFileType fileType, CSVSeparator separator, string worksheetName = null)
		{
			switch (fileType)
			{
				case CsvFileType.Csv:
					// Each cell is escaped for quotes and separators before joining, and
					// AppendLine ends every row, including the last, with Environment.NewLine.
					string sep = ExcelUtility.SeparatorToString(separator);
					var builder = new StringBuilder();
					foreach (var row in rows)
					{
						var rowValues = row.Cells.Select(cell => StringUtils.EscapeCsvQuotesAndSeparators(cell, sep)).ToArray();
						builder.AppendLine(string.Join(sep, rowValues));
					}
					// Encoding.UTF8.GetBytes writes no byte-order mark.
					return new FileData(filename, Encoding.UTF8.GetBytes(builder.ToString()));

				case CsvFileType.Excel_xls:
				case CsvFileType.Excel_xlsx:
					// Starts from one empty sheet named worksheetName, or "Sheet1" when none is
					// given.
					Workbook workbook = new Workbook();
					workbook.Worksheets.Clear();
					workbook.Worksheets.Add(worksheetName ?? "Sheet1");
					FileData fileData;
					using (Stream ms = new MemoryStream())
					{
						if (fileType == CsvFileType.Excel_xls)
						{
							workbook.Save(ms, SaveFormat.Excel97To2003);
						}
						else
						{
							workbook.Save(ms, SaveFormat.Xlsx);
						}
						// The holder on the Tag makes SetValuesInRow below write into this same
						// workbook instead of parsing the empty bytes just saved.
						ExcelFileHolder holder = new ExcelFileHolder(workbook, fileType, separator);
						fileData = new FileData(filename, (ms as MemoryStream).ToArray()) { Tag = holder };
					}
					for (int i = 0; i < rows.Length; i++)
					{
						// Writes from the first column with number and formula parsing off, so
						// every cell is stored as text; empty cells are skipped without shifting
						// later ones.
						SetValuesInRow(fileData, fileType, i, 1, rows[i].Cells, false, false, 0);
					}
					// The bytes saved above hold only the empty sheet, so the filled workbook is
					// saved again into Contents before returning.
					UpdateFileWithData(fileData, fileType);
					return fileData;

				case CsvFileType.AutoSelect:
					throw new ArgumentException("Can't use AutoSelect here");

				default:
					throw new ArgumentException("Unknown fileType");
			}
		}

		/// <summary>
		/// Result of type inference: the column name, the inferred CLR type and whether any empty
		/// value was seen.
		/// </summary>
		public class ColumnDescription
		{
			public Type ColumnType;
			public string ColumnName;
			public bool Nullable;
		}

		/// <summary>
		/// Reads the rows with empty rows skipped, then infers the columns from them.
		/// </summary>
		internal static ColumnDescription[] GetColumnDescriptions(FileData fileData, CsvFileType fileType, bool firstRowIsFieldNames, CSVSeparator separator, int? worksheetIndex = null)
		{
			return GetColumnDescriptions(GetRowsFromFile(fileData, fileType, true, separator, worksheetIndex), firstRowIsFieldNames);
		}

		/// <summary>
		/// The first row fixes the column count and, when firstLineHasNames is set, supplies the
		/// names; otherwise columns are named Field1, Field2 and so on. Every later row must have
		/// that same count. Each column's type starts from its first non-empty value and can only
		/// fall back to string after that.
		/// </summary>
		internal static ColumnDescription[] GetColumnDescriptions(IEnumerable<RowData> rows, bool firstLineHasNames)
		{
			Type[] types = null;
			string[] names = null;
			bool[] nullable = null;
			int rowIndex = 0;
			foreach (var row in rows)
			{
				if (rowIndex == 0)
				{
					types = new Type[row.Cells.Length];
					nullable = new bool[row.Cells.Length];
					if (firstLineHasNames)
					{
						names = row.Cells;
						rowIndex++;
						continue;
					}

					names = Enumerable.Range(1, row.Cells.Length).Select(n => "Field" + n).ToArray();
				}
				else if (types.Length != row.Cells.Length)
				{
					// The row index in the message counts the header row, so the first data row
					// after a header is row 1.
					throw new LoggedException(string.Format("Expected {0} columns but row {1} had {2}", types.Length, rowIndex, row.Cells.Length));
				}

				for (int i = 0; i < row.Cells.Length; i++)
				{
					string value = row.Cells[i];
					// Empty values only mark the column as nullable and never change its type.
					if (string.IsNullOrEmpty(value))
					{
						nullable[i] = true;
						continue;
					}

					// The first value is tried as DateTime, then Boolean, then Decimal, all with
					// the current culture, and string is the fallback.
					if (types[i] == null)
					{
						if (DateTime.TryParse(value, out var date))
						{
							types[i] = typeof(DateTime);
						}
						else if (Boolean.TryParse(value, out var b))
						{
							types[i] = typeof(Boolean);
						}
						else if (Decimal.TryParse(value, out var d))
						{
							types[i] = typeof(Decimal);
						}
						else
						{
							types[i] = typeof(string);
						}
					}
					else if(types[i] == typeof(string))
					{
						// Already the most general type, so skip
					}
					else if(types[i] == typeof(Boolean))
					{
						// A value that does not fit the current type demotes the column straight
						// to string, never to another type. For example, "true", "FALSE", "yes"
						// gives Boolean, then string at "yes".
						if (!Boolean.TryParse(value, out var b))
						{
							types[i] = typeof(string);
						}
					}
					else if(types[i] == typeof(DateTime))
					{
						if (!DateTime.TryParse(value, out var d))
						{
							types[i] = typeof(string);
						}
					}
					else if(types[i] == typeof(Decimal))
					{
						if (!Decimal.TryParse(value, out var d))
						{
							types[i] = typeof(string);
						}
					}
				}
				rowIndex++;
			}
			var columns = new ColumnDescription[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				// A column with only empty values ends up as string.
				if (types[i] == null)
				{
					types[i] = typeof(string);
				}
				// Nullable value types replace Boolean, DateTime and Decimal in columns that had
				// empty values; string is left as is.
				if (nullable[i])
				{
					if (types[i] == typeof(Boolean))
					{
						types[i] = typeof(Boolean?);
					}
					else if (types[i] == typeof(DateTime))
					{
						types[i] = typeof(DateTime?);
					}
					else if (types[i] == typeof(Decimal))
					{
						types[i] = typeof(Decimal?);
					}
				}
				columns[i] = new ColumnDescription()
				{
					ColumnName = names[i],
					ColumnType = types[i],
					Nullable = nullable[i],
				};
			}
			return columns;
		}

		#endregion

		internal static FileData AddWorkSheet(FileData input, CsvFileType fileType, string sheetName, int? worksheetIndex = null)
		{
			if (string.IsNullOrEmpty(sheetName))
			{
				throw new BusinessRuleException("Sheet name is empty or null.");
			}
			if(fileType == CsvFileType.Csv)
			{
				throw new BusinessRuleException("You cannot use worksheets unless you are using xls, xlsx, or auto select for a file type.");
			}

			Workbook efInput = GetFile(input, fileType);
			// Name uniqueness is checked here with exact, case-sensitive comparison.
			if (efInput.Worksheets.Any(sheet => sheet.Name == sheetName))
			{
				throw new BusinessRuleException("Sheet name should be unique, " + sheetName + " is already present.");
			}

			if (!worksheetIndex.HasValue)
			{
				efInput.Worksheets.Add(sheetName);
			}
			else
			{
				// With an index the sheet is inserted at that position, shifting later sheets
				// right; without one it is added at the end. The cached workbook keeps the new
				// sheet as well.
				efInput.Worksheets.Insert(worksheetIndex.Value, SheetType.Worksheet, sheetName);
			}
			byte[] output = GetExcelData(input,efInput, fileType);
			return new FileData(input.FileName, output);
		}

		public static byte[] AddHeaderFooterToExcel(FileData file, CsvFileType fileType,
			ExcelWorksheetHeadersFooters[] ExcelWorksheetHeadersFootersList, IDictionary<string, Object> flowData)
		{
			// The license call is made before any workbook work in each header and footer entry
			// point.
			DocumentManagementMethods.SetLicenseCells();

			Workbook workbook = GetFile(file, fileType);
			foreach (ExcelWorksheetHeadersFooters headersFooters in ExcelWorksheetHeadersFootersList)
			{
				// Each entry targets its own worksheet by index. Existing content is cleared
				// according to that entry's ClearExisting setting before the new sections are
				// written.
				Worksheet sheet = workbook.Worksheets[headersFooters.WorksheetIndex];
				RemoveHeadersFootersFromWorksheet(sheet, headersFooters.ClearExisting);
				SetWorksheetHeaderFooter(sheet.PageSetup, headersFooters, flowData);
			}

			using (var stream = new System.IO.MemoryStream())
			{
				// The result is always xlsx bytes, whatever the input file type was.
				workbook.Save(stream, SaveFormat.Xlsx);
				return stream.ToArray();
			}
		}

		public static byte[] AddHeaderFooterToExcel(FileData file, CsvFileType fileType,
			ExcelWorkbookHeadersFooters ExcelWorksheetHeadersFootersList, IDictionary<string, Object> flowData)
		{
			DocumentManagementMethods.SetLicenseCells();

			Workbook workbook = GetFile(file, fileType);
			// Applies the same header and footer settings to every worksheet in the workbook.
			foreach (Worksheet worksheet in workbook.Worksheets)
			{
				RemoveHeadersFootersFromWorksheet(worksheet, ExcelWorksheetHeadersFootersList.ClearExisting);
				SetWorksheetHeaderFooter(worksheet.PageSetup, ExcelWorksheetHeadersFootersList, flowData);
			}

			using (var stream = new System.IO.MemoryStream())
			{
				workbook.Save(stream, SaveFormat.Xlsx);
				return stream.ToArray();
			}
		}

		private static void SetWorksheetHeaderFooter(PageSetup pageSetup, ExcelWorkbookHeadersFooters headersFooters, IDictionary<string, Object> flowData)
		{
			if (headersFooters != null)
			{
				// The first-page and odd/even flags are set from the settings before any text is
				// written. First-page content is written only when DifferentFirstPage is on.
				if (headersFooters.DifferentFirstPage)
				{
					pageSetup.IsHFDiffFirst = true;
					if (headersFooters.FirstPageHeaderFooter != null)
					{
						SetWorksheetHeaderFooterPieces(pageSetup, true, false, headersFooters.FirstPageHeaderFooter.Header, flowData,
							existingHandler: headersFooters.ClearExisting, appendType: headersFooters.AppendType);
						SetWorksheetHeaderFooterPieces(pageSetup, true, false, headersFooters.FirstPageHeaderFooter.Footer, flowData,
							existingHandler: headersFooters.ClearExisting, appendType: headersFooters.AppendType);
					}

				}
				else
				{
					pageSetup.IsHFDiffFirst = false;
				}
				// With odd and even pages split, the odd-page texts go into the default slots
				// (isFirst and isEven both false) and the even-page texts into the even slots.
				if (headersFooters.DifferentEvenOdd)
				{
					pageSetup.IsHFDiffOddEven = true;

					if (headersFooters.OddPageHeaderFooter != null)
					{
						SetWorksheetHeaderFooterPieces(pageSetup, false, false, headersFooters.OddPageHeaderFooter.Header, flowData,
							existingHandler: headersFooters.ClearExisting, appendType: headersFooters.AppendType);
						SetWorksheetHeaderFooterPieces(pageSetup, false, false, headersFooters.OddPageHeaderFooter.Footer, flowData,
							existingHandler: headersFooters.ClearExisting, appendType: headersFooters.AppendType);
					}
					if (headersFooters.EvenPageHeaderFooter != null)
					{
						SetWorksheetHeaderFooterPieces(pageSetup, false, true, headersFooters.EvenPageHeaderFooter.Header, flowData,
							existingHandler: headersFooters.ClearExisting, appendType: headersFooters.AppendType);
						SetWorksheetHeaderFooterPieces(pageSetup, false, true, headersFooters.EvenPageHeaderFooter.Footer, flowData,
							existingHandler: headersFooters.ClearExisting, appendType: headersFooters.AppendType);
					}
				}
				else
				{
					pageSetup.IsHFDiffOddEven = false;
					// Without the split, DefaultHeaderFooter fills the same default slots that odd
					// pages use.
					if (headersFooters.DefaultHeaderFooter != null)
					{
						SetWorksheetHeaderFooterPieces(pageSetup, false, false, headersFooters.DefaultHeaderFooter.Header, flowData,
							existingHandler: headersFooters.ClearExisting, appendType: headersFooters.AppendType);
						SetWorksheetHeaderFooterPieces(pageSetup, false, false, headersFooters.DefaultHeaderFooter.Footer, flowData,
							existingHandler: headersFooters.ClearExisting, appendType: headersFooters.AppendType);
					}
				}
			}
		}

		private static void SetWorksheetHeaderFooterPieces(PageSetup pageSetup, bool isFirst, bool isEven,
			ExcelHeaderFooterData data, IDictionary<string, Object> flowData, ExistingHeaderFooterHandling existingHandler, AppendHeaderFooterType appendType)
		{
			if (data != null)
			{
				// One data object is either a header or a footer, and its type decides which set
				// of slots its three sections go into.
				bool isHeader = data.GetHeaderFooterType() == ExcelHeaderFooterType.Header;

				// Section indices 0, 1 and 2 are the left, center and right parts of the header or
				// footer.
				SetWorksheetHeaderFooterPiece(pageSetup, isHeader, isFirst, isEven, 0, data.LeftSection, flowData,
					existingHandler: existingHandler, appendType: appendType);
				SetWorksheetHeaderFooterPiece(pageSetup, isHeader, isFirst, isEven, 1, data.CenterSection, flowData,
					existingHandler: existingHandler, appendType: appendType);
				SetWorksheetHeaderFooterPiece(pageSetup, isHeader, isFirst, isEven, 2, data.RightSection, flowData,
					existingHandler: existingHandler, appendType: appendType);
			}
		}

		private static void SetWorksheetHeaderFooterPiece(PageSetup pageSetup, bool isHeader, bool isFirst, bool isEven,
			int piece, ExcelHeaderFooterSection data, IDictionary<string, Object> flowData,
			ExistingHeaderFooterHandling existingHandler, AppendHeaderFooterType appendType)
		{
			if (data != null)
			{
				// Image sections store a picture; all other sections are text, formatted only when
				// FormatText is set.
				if (data.PartType == ExcelHeaderFooterPartType.Image)
				{
					SetWorksheetHeaderFooterImage(pageSetup, isHeader, isFirst, isEven, piece, data.SectionImage, flowData, existingHandler, appendType);
				}
				else
				{
					SetWorksheetHeaderFooterText(pageSetup, isHeader, isFirst, isEven, piece, data.SectionText, flowData, existingHandler: existingHandler, appendType: appendType, setAttributes: true,
						attributes: data.FormatText ? data.TextAttributes : null);
				}
			}
		}

		private static void SetWorksheetHeaderFooterImage(PageSetup pageSetup, bool isHeader, bool isFirst, bool isEven, int piece, ImageInfo image, IDictionary<string, Object> flowData,
			ExistingHeaderFooterHandling existingHandler, AppendHeaderFooterType appendType)
		{
			if (image != null)
			{
				byte[] pictureBytes = ImageInfoHelper.GetByteDataFromImageInfo(image);
				// Empty picture data writes nothing, so the section keeps its existing text.
				if (pictureBytes.Length > 0)
				{
					pageSetup.SetPicture(isFirst, isEven, isHeader, piece, pictureBytes);
					// The picture shows only where the &G code appears in the section text, so
					// that code is written next. mergeFields is off so the code is not run through
					// the HTML merge and conversion.
					SetWorksheetHeaderFooterText(pageSetup, isHeader, isFirst, isEven, piece, AsposeHtmlFieldConstants.IMAGE_SHORTCODE, flowData,
						existingHandler: existingHandler, appendType: appendType, setAttributes: false, attributes: null, mergeFields: false);
				}
			}
		}

		private static void SetWorksheetHeaderFooterText(PageSetup pageSetup, bool isHeader, bool isFirst, bool isEven, int piece, string data, IDictionary<string, Object> flowData,
			ExistingHeaderFooterHandling existingHandler, AppendHeaderFooterType appendType, bool setAttributes, ExcelTextAttributes attributes, bool mergeFields = true)
		{
			// Merging replaces field names with header codes and flow values and converts the HTML
			// to plain text.
			if (mergeFields)
			{
				data = MergeAsposeFields(data, flowData, setAttributes, attributes);
			}

			// Unless everything is being cleared, the section's existing text is read and combined
			// with the new text. When only headers (or only footers) are cleared, the matching
			// existing text stays "", so the new text effectively replaces it.
			if (existingHandler != ExistingHeaderFooterHandling.ClearAll)
			{
				string value = "";
				if (isHeader && existingHandler != ExistingHeaderFooterHandling.ClearHeaders)
				{
					if (isFirst)
					{
						value = pageSetup.GetFirstPageHeader(piece);
					}
					else if (isEven)
					{
						value = pageSetup.GetEvenHeader(piece);
					}
					else
					{
						value = pageSetup.GetHeader(piece);
					}
				}
				else if (!isHeader && existingHandler != ExistingHeaderFooterHandling.ClearFooters)
				{
					if (isFirst)
					{
						value = pageSetup.GetFirstPageFooter(piece);
					}
					else if (isEven)
					{
						value = pageSetup.GetEvenFooter(piece);
					}
					else
					{
						value = pageSetup.GetFooter(piece);
					}
				}

				// AppendBeginning puts the new text in front of the existing text, and any other
				// value puts it after; no separator is added. For example, existing "Draft" and
				// new "Page &P" with AppendBeginning give "Page &PDraft".
				if (appendType == AppendHeaderFooterType.AppendBeginning)
				{
					data = data + value;
				}
				else
				{
					data = value + data;
				}
			}

			// isFirst is checked before isEven, so a first-page call never writes to the even
			// slot.
			if (isHeader)
			{
				if (isFirst)
				{
					pageSetup.SetFirstPageHeader(piece, data);
				}
				else if (isEven)
				{
					pageSetup.SetEvenHeader(piece, data);
				}
				else
				{
					pageSetup.SetHeader(piece, data);
				}
			}
			else
			{
				if (isFirst)
				{
					pageSetup.SetFirstPageFooter(piece, data);
				}
				else if (isEven)
				{
					pageSetup.SetEvenFooter(piece, data);
				}
				else
				{
					pageSetup.SetFooter(piece, data);
				}
			}
		}

		/// <summary>
		/// Built on first use by GetAsposeHtmlFieldsTuple and reused afterwards.
		/// </summary>
		private static (string, string)[] asposeHtmlFieldConstantsDictionary = null;

		private static (string, string)[] GetAsposeHtmlFieldsTuple()
		{
			if (asposeHtmlFieldConstantsDictionary == null)
			{
				asposeHtmlFieldConstantsDictionary = new[]
				{
					(AsposeHtmlFieldConstants.PAGE_NUMBER_KEY, AsposeHtmlFieldConstants.PAGE_NUMBER_SHORTCODE),
					(AsposeHtmlFieldConstants.TOTAL_PAGES_KEY, AsposeHtmlFieldConstants.TOTAL_PAGES_SHORTCODE),
					(AsposeHtmlFieldConstants.SHEET_NAME_KEY, AsposeHtmlFieldConstants.SHEET_NAME_SHORTCODE)
				};
			}
			return asposeHtmlFieldConstantsDictionary;
		}

		internal static string MergeAsposeFields(string html, IDictionary<string, object> flowData, bool setAttributes, ExcelTextAttributes attributes)
		{
			var asposeReplacements = GetAsposeHtmlReplacementDictionary();
			// The built-in field names are combined with flowData. Union drops only pairs equal in
			// both key and value, so flowData must not reuse one of the built-in names with
			// another value, or ToDictionary throws on the duplicate key.
			var allReplacements = asposeReplacements.Union(flowData).ToDictionary(entryKey => entryKey.Key, entryValue => entryValue.Value);
			// Merge the field values into the text
			try
			{
				// If merging throws, the text goes on to conversion unmerged.
				html = MergeDataUtility.GetRawMergedString(html, allReplacements);
			}
			catch (Exception)
			{ }

			// Convert to ASCII
			html = StringUtils.ReplaceHtmlEntities(html);
			// HTML entities are resolved before the markup is turned into plain text.
			string plainText = StringUtils.HtmlToAscii(html, false, false);

			// Set the Aspose field attributes, as per arguments
			if (setAttributes && attributes != null)
			{
				// The attribute string is placed on both sides of the text.
				string attributeString = attributes.ToString();
				plainText = attributeString + plainText + attributeString;
			}
			return plainText;
		}

		/// <summary>
		/// Maps each built-in field name to its header code, typed as object to match the flow data
		/// values it is merged with.
		/// </summary>
		internal static Dictionary<string, object> GetAsposeHtmlReplacementDictionary()
		{
			return GetAsposeHtmlFieldsTuple().ToDictionary(entry => entry.Item1, entry => (object)entry.Item2);
		}

		/// <summary>
		/// Exposes the built-in field names as string-typed merge fields.
		/// </summary>
		public static DataDescription[] GetAsposeFieldsMergeData()
		{
			return GetAsposeHtmlFieldsTuple().Select(asposeField => new DataDescription()
			{
				Type = (QuameVex)typeof(string),
				Name = asposeField.Item1,
			}).ToArray();
		}

		public static byte[] RemoveHeadersFootersFromWorkbook(FileData file, TorveNor.Design.Flow.CoreSteps.StandardSteps.CsvFileType fileType,
			ExistingHeaderFooterHandling handling)
		{
			DocumentManagementMethods.SetLicenseCells();

			Workbook workbook = GetFile(file, fileType);
			// Clears every worksheet and always returns xlsx bytes.
			foreach (Worksheet worksheet in workbook.Worksheets)
			{
				RemoveHeadersFootersFromWorksheet(worksheet, handling);
			}

			using (var stream = new System.IO.MemoryStream())
			{
				workbook.Save(stream, SaveFormat.Xlsx);
				return stream.ToArray();
			}
		}

		public static byte[] RemoveHeadersFootersFromWorkbook(FileData file, CsvFileType fileType,
			int[] worksheetNumbers,
			ExistingHeaderFooterHandling handling)
		{
			DocumentManagementMethods.SetLicenseCells();

			Workbook workbook = GetFile(file, fileType);
			foreach (int worksheetNumber in worksheetNumbers)
			{
				// Each index is handled on its own; an index that fails is ignored and the
				// remaining ones are still processed.
				try
				{
					RemoveHeadersFootersFromWorksheet(workbook.Worksheets[worksheetNumber], handling);
				}
				catch
				{ // Handle bad worksheet number error - just do nothing
				}
			}

			using (var stream = new System.IO.MemoryStream())
			{
				workbook.Save(stream, SaveFormat.Xlsx);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Blanks the left, center and right sections of the chosen headers, footers or both. None
		/// leaves the sheet unchanged.
		/// </summary>
		private static void RemoveHeadersFootersFromWorksheet(Worksheet worksheet, ExistingHeaderFooterHandling handling)
		{
			List<int> values = new List<int>() { 0, 1, 2 };
			if (worksheet != null && handling != ExistingHeaderFooterHandling.None)
			{
				if (handling == ExistingHeaderFooterHandling.ClearAll || handling == ExistingHeaderFooterHandling.ClearHeaders)
				{
					values.ForEach(entry => worksheet.PageSetup.SetHeader(entry, ""));
					// First-page and even-page slots are cleared only when the sheet has those
					// modes turned on; otherwise just the default slots are blanked.
					if (worksheet.PageSetup.IsHFDiffFirst)
					{
						values.ForEach(entry => worksheet.PageSetup.SetFirstPageHeader(entry, ""));
					}
					if (worksheet.PageSetup.IsHFDiffOddEven)
					{
						values.ForEach(entry => worksheet.PageSetup.SetEvenHeader(entry, ""));
					}
				}
				if (handling == ExistingHeaderFooterHandling.ClearAll || handling == ExistingHeaderFooterHandling.ClearFooters)
				{
					values.ForEach(entry => worksheet.PageSetup.SetFooter(entry, ""));
					if (worksheet.PageSetup.IsHFDiffFirst)
					{
						values.ForEach(entry => worksheet.PageSetup.SetFirstPageFooter(entry, ""));
					}
					if (worksheet.PageSetup.IsHFDiffOddEven)
					{
						values.ForEach(entry => worksheet.PageSetup.SetEvenFooter(entry, ""));
					}
				}
			}
		}
	}
}
