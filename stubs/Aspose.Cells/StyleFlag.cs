// Stand-in for Aspose.Cells (not served): which parts of a style Range.ApplyStyle applies.
namespace Aspose.Cells
{
	public class StyleFlag
	{
		public bool FontBold { get; set; }

		public bool HorizontalAlignment { get; set; }

		public bool VerticalAlignment { get; set; }

		public bool WrapText { get; set; }

		public bool Borders { get; set; }
	}
}
