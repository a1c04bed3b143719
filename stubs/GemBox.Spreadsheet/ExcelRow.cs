// Stand-in for GemBox.Spreadsheet (not served): one worksheet row.
using ClosedXML.Excel;

namespace GemBox.Spreadsheet
{
	public class ExcelRow
	{
		private readonly IXLRow row;

		internal ExcelRow(IXLRow row)
		{
			this.row = row;
		}

		/// <summary>
		/// Sets the height to fit the tallest content of the row.
		/// </summary>
		public void AutoFit()
		{
			row.AdjustToContents();
		}
	}
}
