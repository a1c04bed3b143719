// Stand-in for Aspose.Cells (not served): the line style of a cell border.
namespace Aspose.Cells
{
	public enum CellBorderType
	{
		None,
		Thin,
		Medium,
		Thick
	}
}
