// Stand-in for GemBox.Spreadsheet (not served): one worksheet; rows and columns count from 0.
using ClosedXML.Excel;

namespace GemBox.Spreadsheet
{
	public class ExcelWorksheet
	{
		private readonly IXLWorksheet sheet;

		internal ExcelWorksheet(IXLWorksheet sheet)
		{
			this.sheet = sheet;
			Cells = new CellRange(sheet.Range(1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber));
			Columns = new ExcelColumnCollection(sheet);
		}

		public CellRange Cells { get; private set; }

		public ExcelColumnCollection Columns { get; private set; }

		public void Delete()
		{
			sheet.Delete();
		}
	}
}
