// Stand-in for GemBox.Spreadsheet (not served): the font of a cell style; a weight from BoldWeight up is bold.
using ClosedXML.Excel;

namespace GemBox.Spreadsheet
{
	public class ExcelFont
	{
		public const int NormalWeight = 400;
		public const int BoldWeight = 700;

		private readonly IXLFont font;

		internal ExcelFont(IXLFont font)
		{
			this.font = font;
		}

		public int Weight
		{
			get { return font.Bold ? BoldWeight : NormalWeight; }
			set { font.Bold = value >= BoldWeight; }
		}
	}
}
