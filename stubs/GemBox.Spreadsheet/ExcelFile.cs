// Stand-in for GemBox.Spreadsheet (not served): a workbook, held as a ClosedXML workbook.
using ClosedXML.Excel;

namespace GemBox.Spreadsheet
{
	public class ExcelFile
	{
		private readonly XLWorkbook workbook;

		public ExcelFile()
		{
			workbook = new XLWorkbook();
			Worksheets = new ExcelWorksheetCollection(workbook);
		}

		public ExcelWorksheetCollection Worksheets { get; private set; }
	}
}
