// Stand-in for Aspose.Cells (not served): the kinds of chart that are written.
namespace Aspose.Cells.Charts
{
	public enum ChartType
	{
		Area,
		Bar,
		BarStacked,
		Bubble,
		Column,
		Doughnut,
		Line,
		LineWithDataMarkers,
		Pie,
		Scatter
	}
}
