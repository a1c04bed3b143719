// Stand-in for Aspose.Cells (not served): the font of a cell style.
using System.Drawing;

namespace Aspose.Cells
{
	public class Font
	{
		public Font()
		{
			Name = "Calibri";
			Size = 11;
			Color = Color.Empty;
		}

		public string Name { get; set; }

		public bool IsBold { get; set; }

		public bool IsItalic { get; set; }

		public FontUnderlineType Underline { get; set; }

		public int Size { get; set; }

		public Color Color { get; set; }
	}
}
