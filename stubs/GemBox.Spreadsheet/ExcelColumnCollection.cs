// Stand-in for GemBox.Spreadsheet (not served): the columns of a worksheet, by 0-based index.
using ClosedXML.Excel;

namespace GemBox.Spreadsheet
{
	public class ExcelColumnCollection
	{
		private readonly IXLWorksheet sheet;

		internal ExcelColumnCollection(IXLWorksheet sheet)
		{
			this.sheet = sheet;
		}

		public ExcelColumn this[int index]
		{
			get { return new ExcelColumn(sheet.Column(index + 1)); }
		}
	}
}
