// Stand-in for Aspose.Cells (not served): where the legend of a chart stands.
namespace Aspose.Cells.Charts
{
	public enum LegendPositionType
	{
		Bottom,
		Left,
		Right,
		Top
	}
}
