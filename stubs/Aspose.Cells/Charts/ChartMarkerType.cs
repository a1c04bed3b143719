// Stand-in for Aspose.Cells (not served): the marker symbol of a series.
namespace Aspose.Cells.Charts
{
	public enum ChartMarkerType
	{
		Automatic,
		Circle
	}
}
