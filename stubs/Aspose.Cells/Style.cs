// Stand-in for Aspose.Cells (not served): a copy of a cell's formatting; Cell.SetStyle applies it.
using System.Drawing;

namespace Aspose.Cells
{
	public class Style
	{
		public Style()
		{
			Font = new Font();
			Borders = new BorderCollection();
			ForegroundColor = Color.Empty;
			VerticalAlignment = TextAlignmentType.Bottom;
		}

		public Font Font { get; private set; }

		public BorderCollection Borders { get; private set; }

		public BackgroundType Pattern { get; set; }

		public Color ForegroundColor { get; set; }

		public TextAlignmentType HorizontalAlignment { get; set; }

		public TextAlignmentType VerticalAlignment { get; set; }

		public bool IsTextWrapped { get; set; }

		/// <summary>
		/// The number format string, such as "0.00" or "@" for text.
		/// </summary>
		public string Custom { get; set; }

		public void SetBorder(BorderType borderType, CellBorderType lineStyle, Color color)
		{
			Borders[borderType].LineStyle = lineStyle;
			Borders[borderType].Color = color;
		}

		internal Style Clone()
		{
			var clone = (Style)MemberwiseClone();
			clone.Font = Font.Clone();
			clone.Borders = Borders.Clone();
			return clone;
		}
	}
}
