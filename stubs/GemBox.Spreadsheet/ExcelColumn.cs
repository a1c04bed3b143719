// Stand-in for GemBox.Spreadsheet (not served): one worksheet column.
using ClosedXML.Excel;

namespace GemBox.Spreadsheet
{
	public class ExcelColumn
	{
		private readonly IXLColumn column;

		internal ExcelColumn(IXLColumn column)
		{
			this.column = column;
		}

		/// <summary>
		/// Sets the width to fit the widest content of the column.
		/// </summary>
		public void AutoFit()
		{
			column.AdjustToContents();
		}
	}
}
