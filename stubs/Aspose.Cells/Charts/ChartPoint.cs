// Stand-in for Aspose.Cells (not served): one point of a series.
using Aspose.Cells.Drawing;

namespace Aspose.Cells.Charts
{
	public class ChartPoint
	{
		internal ChartPoint()
		{
			Area = new Area();
		}

		public Area Area { get; private set; }
	}
}
