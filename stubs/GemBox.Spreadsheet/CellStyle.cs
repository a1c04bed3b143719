// Stand-in for GemBox.Spreadsheet (not served): the style of a cell or range; changes apply at once.
using ClosedXML.Excel;

namespace GemBox.Spreadsheet
{
	public class CellStyle
	{
		private readonly IXLStyle style;

		internal CellStyle(IXLStyle style)
		{
			this.style = style;
		}

		public ExcelFont Font
		{
			get { return new ExcelFont(style.Font); }
		}

		public HorizontalAlignmentStyle HorizontalAlignment
		{
			get
			{
				// Any ClosedXML alignment besides left, center and right reads as General, and any
				// other value sets General. GemBox keeps Fill, Justify and its other alignments as
				// they are.
				switch (style.Alignment.Horizontal)
				{
					case XLAlignmentHorizontalValues.Center:
						return HorizontalAlignmentStyle.Center;
					case XLAlignmentHorizontalValues.Right:
						return HorizontalAlignmentStyle.Right;
					case XLAlignmentHorizontalValues.Left:
						return HorizontalAlignmentStyle.Left;
					default:
						return HorizontalAlignmentStyle.General;
				}
			}
			set
			{
				switch (value)
				{
					case HorizontalAlignmentStyle.Center:
						style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
						break;
					case HorizontalAlignmentStyle.Right:
						style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
						break;
					case HorizontalAlignmentStyle.Left:
						style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
						break;
					default:
						style.Alignment.Horizontal = XLAlignmentHorizontalValues.General;
						break;
				}
			}
		}

		public int Indent
		{
			get { return style.Alignment.Indent; }
			set { style.Alignment.Indent = value; }
		}
	}
}
