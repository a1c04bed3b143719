/*
 * Exposes ExcelUtility's cell styling to flows as steps. Every call passes a comma separator and
 * defaults to AutoSelect file type and worksheet 0. Only SetExcelBorders also writes the result
 * back with UpdateFileWithData.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.StepImplementations;
using NorbeTix.UI.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	/// <summary>
	/// Flow steps that style cells of Excel files, over ExcelUtility. Rows are 0-based and
	/// columns 1-based.
	/// </summary>
	[ShapeImageAndColorProvider(null, "flow step images|excel.svg")]
	[AutoRegisterMethodsOnClass(true, "Data", "Excel and CSV", "Styling")]
	public static class ExcelAndCSVStylingSteps
	{
		public static void SetBorders(FileData file, int row, int col, DesignerColor color, bool top, bool bottom, bool left, bool right, LineWeight weight = LineWeight.Medium, CsvFileType fileType = CsvFileType.AutoSelect, int worksheetNumber = 0)
		{
			// The line weight defaults to Medium. This call makes no UpdateFileWithData call,
			// unlike SetExcelBorders.
			ExcelUtility.SetBorders(file, row, col, color, top, bottom, left, right, weight, fileType, CSVSeparator.Comma, worksheetNumber);
		}

		/// <summary>
		/// SetBorders, followed by writing the workbook back into the file's contents.
		/// </summary>
		public static void SetExcelBorders(FileData file, int row, int col, DesignerColor color, bool top, bool bottom, bool left, bool right, LineWeight weight = LineWeight.Medium, CsvFileType fileType = CsvFileType.AutoSelect, int worksheetNumber = 0)
		{
			ExcelUtility.SetBorders(file, row, col, color, top, bottom, left, right, weight, fileType, CSVSeparator.Comma, worksheetNumber);
			// The write-back must follow the border change so the change is included, and it uses
			// the same file type.
			ExcelUtility.UpdateFileWithData(file, fileType);
		}

		public static void SetFontSize(FileData file, int row, int col, int fontSize, CsvFileType fileType = CsvFileType.AutoSelect, int worksheetNumber = 0)
		{
			// Like SetBorders, this makes no UpdateFileWithData call.
			ExcelUtility.SetFontSize(file, row, col, fontSize, fileType, CSVSeparator.Comma, worksheetNumber);
		}
	}
}
