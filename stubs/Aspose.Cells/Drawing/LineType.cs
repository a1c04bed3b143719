// Stand-in for Aspose.Cells (not served): the dash style of a chart line.
namespace Aspose.Cells.Drawing
{
	public enum LineType
	{
		Solid
	}
}
