// Stand-in for Aspose.Cells (not served): a copy of a cell's formatting; Cell.SetStyle applies it.
using System.Drawing;

namespace Aspose.Cells
{
	public class Style
	{
		private readonly Workbook workbook;
		private string name;

		public Style()
		{
			Font = new Font();
			Borders = new BorderCollection();
			ForegroundColor = Color.Empty;
			VerticalAlignment = TextAlignmentType.Bottom;
		}

		internal Style(Workbook workbook) : this()
		{
			this.workbook = workbook;
		}

		/// <summary>
		/// The name of a style that the workbook created; Workbook.GetNamedStyle finds it by this name.
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				name = value;
				if (workbook != null && value != null)
					workbook.SetNamedStyle(value, this);
			}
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
	}
}
