// Stand-in for GemBox.Spreadsheet (not served): a rectangle of cells; indexes are 0-based and relative
// to the range.
using ClosedXML.Excel;

namespace GemBox.Spreadsheet
{
	public class CellRange
	{
		private readonly IXLRange range;

		internal CellRange(IXLRange range)
		{
			this.range = range;
		}

		public ExcelCell this[int row, int column]
		{
			get { return new ExcelCell(range.Cell(row + 1, column + 1)); }
		}

		public CellRange GetSubrangeAbsolute(int firstRow, int firstColumn, int lastRow, int lastColumn)
		{
			var sheet = range.Worksheet;
			return new CellRange(sheet.Range(firstRow + 1, firstColumn + 1, lastRow + 1, lastColumn + 1));
		}

		public bool Merged
		{
			get { return range.IsMerged(); }
			set
			{
				if (value)
					range.Merge();
				else
					range.Unmerge();
			}
		}

		public CellStyle Style
		{
			get { return new CellStyle(range.Style); }
		}
	}
}
