// Stand-in for GemBox.Spreadsheet (not served): the worksheets of a workbook.
using ClosedXML.Excel;

namespace GemBox.Spreadsheet
{
	public class ExcelWorksheetCollection
	{
		private readonly XLWorkbook workbook;

		internal ExcelWorksheetCollection(XLWorkbook workbook)
		{
			this.workbook = workbook;
		}

		public int Count
		{
			get { return workbook.Worksheets.Count; }
		}

		public ExcelWorksheet Add(string name)
		{
			return new ExcelWorksheet(workbook.Worksheets.Add(name));
		}
	}
}
