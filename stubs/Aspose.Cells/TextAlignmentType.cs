// Stand-in for Aspose.Cells (not served): the horizontal or vertical alignment of a cell.
namespace Aspose.Cells
{
	public enum TextAlignmentType
	{
		General,
		Left,
		Center,
		Right,
		Justify,
		Top,
		Bottom
	}
}
