// Stand-in for Aspose.Cells (not served): the fill pattern of a cell.
namespace Aspose.Cells
{
	public enum BackgroundType
	{
		None,
		Solid
	}
}
