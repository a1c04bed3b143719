// Stand-in for GemBox.Spreadsheet (not served): one border line of a cell style.
using ClosedXML.Excel;

namespace GemBox.Spreadsheet
{
	public class CellBorder
	{
		private readonly IXLBorder border;

		internal CellBorder(IXLBorder border)
		{
			this.border = border;
		}
	}
}
