// Stand-in for GemBox.Spreadsheet (not served): one cell, its value and style.
using ClosedXML.Excel;

namespace GemBox.Spreadsheet
{
	public class ExcelCell
	{
		private readonly IXLCell cell;

		internal ExcelCell(IXLCell cell)
		{
			this.cell = cell;
		}

		public object Value
		{
			get
			{
				XLCellValue value = cell.Value;
				switch (value.Type)
				{
					case XLDataType.Blank:
						return null;
					case XLDataType.Boolean:
						return value.GetBoolean();
					case XLDataType.Number:
						return value.GetNumber();
					case XLDataType.DateTime:
						return value.GetDateTime();
					case XLDataType.TimeSpan:
						return value.GetTimeSpan();
					default:
						return value.ToString();
				}
			}
			set { cell.Value = XLCellValue.FromObject(value); }
		}

		public CellStyle Style
		{
			get { return new CellStyle(cell.Style); }
		}
	}
}
