// Stand-in for Aspose.Cells (not served): the plot area of a chart.
using Aspose.Cells.Drawing;

namespace Aspose.Cells.Charts
{
	public class PlotArea
	{
		public PlotArea()
		{
			Area = new Area();
		}

		public Area Area { get; private set; }
	}
}
