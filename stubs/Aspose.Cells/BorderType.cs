// Stand-in for Aspose.Cells (not served): the sides of a cell border.
namespace Aspose.Cells
{
	public enum BorderType
	{
		TopBorder,
		BottomBorder,
		LeftBorder,
		RightBorder
	}
}
